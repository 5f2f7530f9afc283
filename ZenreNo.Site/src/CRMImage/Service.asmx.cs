/*
 * Script-callable web service methods that return rendered HTML img markup. Each reads the "Value"
 * entry from a dictionary argument. GetFullSizeImage and GetThumbnailImage use that value directly
 * as the image URL. GetDBFullSizeImage instead parses it as a Guid, reads the first matching
 * record through CRMImageDB and binds a CRMImageItem using the portal's ALBUMPATH setting, then
 * renders that item's modified source. All three trace a begin and an end message through the
 * CrmImageTrace switch. ViewManager loads a user control into a new Page, can set one public field
 * on it by reflection, and executes that page through the current server to capture its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using ZenreNo.Configuration;
using ZenreNo.UI.WebControls;

using ZenreNo.Settings.CRMImage;
using System.Data.SqlClient;
using ZenreNo.CRMImage.UI.WebControls;
using System.Data.Common;

namespace ZenreNo.CRMImage
{
    /// <summary>
    /// Summary description for Service
    /// </summary>
    [WebService(Namespace = "http://zenreno.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class Service : System.Web.Services.WebService
    {
        /// <summary>
        /// Reads the per-request "PortalSettings" entry from HttpContext.Items, so it yields null
        /// outside an HTTP request or when no earlier code has stored that entry.
        /// </summary>
        public PortalSettings portalSettings
        {
            get
            {
                if (HttpContext.Current != null)
                    return (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                else
                    return null;
            }
        }

        /// <summary>
        /// GetFullSizeImage
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetFullSizeImage(object context)
        {
            // The argument must be a string-keyed dictionary holding a "Value" entry; a missing
            // key makes the indexer throw, and a non-string value fails the cast.
            var parameters = (IDictionary<string, object>)context;
            string serverRelativeUrl = (string)parameters["Value"];
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetFullSizeImage BEG imageID: {0}.", serverRelativeUrl), CrmImageTrace.Sw.Info);

            // An empty string is traced as an error and then thrown as a general Exception, which
            // ends the call.
            if (serverRelativeUrl == string.Empty)
            {
                string errorMsg = "[E]CRMImageService GetFullSizeImage No Value argument is provided to the webservice!";

                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(errorMsg, CrmImageTrace.Sw.Info);

                throw new Exception(errorMsg);
            }

            // The Image control is rendered on its own, with no page, into a string writer; the
            // onload script centers the tooltip and then clears itself so it runs once.
            Image image = new Image();
            image.ImageUrl = serverRelativeUrl;
            image.Attributes["onload"] = "centerTooltip(this);this.onload = null;";
            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            image.RenderControl(writer);
            // Flushing before ToString ensures any buffered markup has reached the StringWriter.
            writer.Flush();
            string result = sw.ToString();

            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetFullSizeImage END result: {0}.", result), CrmImageTrace.Sw.Info);

            return result;
        }

        /// <summary>
        /// GetThumbnailImage
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetThumbnailImage(object context)
        {
            var parameters = (IDictionary<string, object>)context;
            string serverRelativeUrl = (string)parameters["Value"];
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetThumbnailImage BEG imageID: {0}.", serverRelativeUrl), CrmImageTrace.Sw.Info);

            // Same validation and rendering as GetFullSizeImage; the URL is rendered unchanged,
            // and no resizing happens in this method.
            if (serverRelativeUrl == string.Empty)
            {
                string errorMsg = "[E]CRMImageService GetThumbnailImage No Value argument is provided to the webservice!";

                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(errorMsg, CrmImageTrace.Sw.Info);

                throw new Exception(errorMsg);
            }

            Image image = new Image();
            image.ImageUrl = serverRelativeUrl;
            image.Attributes["onload"] = "centerTooltip(this);this.onload = null;";
            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            image.RenderControl(writer);
            writer.Flush();
            string result = sw.ToString();

            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetThumbnailImage END result: {0}.", result), CrmImageTrace.Sw.Info);

            return result;
        }

        // DATABASE
        /// <summary>
        /// GetDBFullSizeImage
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetDBFullSizeImage(object context)
        {
            var parameters = (IDictionary<string, object>)context;
            string imageID = (string)parameters["Value"];
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetDBFullSizeImage BEG imageID: {0}.", imageID), CrmImageTrace.Sw.Info);

            if (imageID == string.Empty)
            {
                string errorMsg = "[E]CRMImageService GetDBFullSizeImage No Value argument is provided to the webservice!";

                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(errorMsg, CrmImageTrace.Sw.Info);

                throw new Exception(errorMsg);
            }
            // Declared outside the try block so the finally block can close the reader and the
            // bound item stays usable after the block.
            SqlDataReader dr = null;
            CRMImageItem w = null;
            try
            {
                // The Guid constructor throws FormatException for a string that is not a GUID; the
                // catch block below traces that and rethrows it.
                Guid imageCrmId = new Guid(imageID);

                dr = GetImageFromDB(imageCrmId);

                // Only the first row from the reader is used; if the query returns no rows, w
                // stays null.
                DbEnumerator wEnumerator = (DbEnumerator)dr.GetEnumerator();
                if (wEnumerator.MoveNext())
                {
                    DbDataRecord wRecord = (DbDataRecord)wEnumerator.Current;

                    w = new CRMImageItem();
                    // The full album path from the ALBUMPATH custom setting is passed to
                    // BindFromDB, so this step depends on portalSettings being present for the
                    // request.
                    string albumPath = portalSettings.CustomSettings["ALBUMPATH"].FullPath;
                    // BindFromDB
                    w.BindFromDB(wRecord, albumPath, 1, false, false, "adn_image", "adn_image", 0, 1, 0, -1, "");
                }
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageService GetDBFullSizeImage ex: {0}.", ex), CrmImageTrace.Sw.Info);
                // A bare throw rethrows the same exception with its original stack trace after
                // logging it.
                throw;
            }
            finally
            {
                // Closes the reader on both the success path and the failure path.
                if (dr != null)
                    dr.Close();
            }

            Image image = new Image();
            // Renders the bound item's imageModifiedSrc with the same self-clearing onload handler
            // that the URL-based methods use.
            image.ImageUrl = w.imageModifiedSrc;
            image.Attributes["onload"] = "centerTooltip(this);this.onload = null;";
            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            image.RenderControl(writer);
            writer.Flush();
            string result = sw.ToString();

            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageService GetDBFullSizeImage END result: {0}.", result), CrmImageTrace.Sw.Info);

            return result;
        }

        // CRMImageDB

        private SqlDataReader GetImageFromDB(Guid imageCrmId)
        {
            // A new CRMImageDB is created for each lookup; GetDBFullSizeImage closes the returned
            // reader in its finally block.
            CRMImageDB crmImageDB = new CRMImageDB();
            return crmImageDB.GetCRMImageByEntityId(imageCrmId);
        }
    }

    /// <summary>
    /// Summary description for ViewManager
    /// </summary>
    public class ViewManager
    {
        /// <summary>
        /// RenderView
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string RenderView(string path)
        {
            // Passing null data skips the reflection step, so the control is rendered with its own
            // defaults.
            return RenderView(path, null, null);
        }

        /// <summary>
        /// RenderView
        /// </summary>
        /// <param name="path"></param>
        /// <param name="propertyName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string RenderView(string path, string propertyName, object data)
        {
            Page page = new Page();
            // The loaded control is cast to UserControl, so a path that yields any other control
            // type throws InvalidCastException.
            UserControl view = (UserControl)page.LoadControl(path);
            // Convert data object to a known type and set the value on a public field
            if (data != null)
            {
                Type type = view.GetType();
                // Type.GetField with default binding finds public fields only, so the name must
                // match a public field, and data must be assignable to that field's type for
                // SetValue to succeed.
                System.Reflection.FieldInfo field = type.GetField(propertyName);
                if (field != null)
                {
                    field.SetValue(view, data);
                }
                else
                {
                    string errorMsg = string.Format("[E]ViewManager RenderView View file: {0} does not have a public '{1}' property", path, propertyName);
                    if (CrmImageTrace.Sw.TraceError)
                        Trace.WriteLine(errorMsg, CrmImageTrace.Sw.Info);

                    throw new Exception(errorMsg);
                }
            }
            // Have to add control to a page for View.RenderControl to work
            page.Controls.Add(view);
            // Have to use a StringWriter, HttpResonse.Write inserts text at the top of the page
            StringWriter stringWriter = new StringWriter();
            // Server.Execute runs the page through its lifecycle and writes the output into the
            // StringWriter; passing false clears the QueryString and Form collections for the
            // executed page. This call needs a current HttpContext.
            HttpContext.Current.Server.Execute(page, stringWriter, false);
            // Grab the markup from the StringWriter
            return stringWriter.ToString();
        }
    }
}
