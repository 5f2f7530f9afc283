/*
 * Stores a URL setting as text and, when it is read through Val, turns it into an absolute URL for
 * the current HTTP request. The setter keeps app-relative (~/) and root-relative (/) paths exactly
 * as typed and normalizes anything else through Uri, while Value2Save returns that stored text
 * unchanged. The getter resolves relative forms against the request and moves a URL that points at
 * another host onto the current one. It then switches the URL to https or http when its first path
 * segment matches one of the portal's secured directories. ApplicationUrlDataType reuses all of
 * this and changes only the description.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using ZenreNo.Configuration;
using ZenreNo.Core;
using System.Diagnostics;
using System.Web.UI.WebControls;
using ZenreNo.Diagnostics;
using System.Globalization;
using System.Web.UI;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// Defines the Url DataType
    /// </summary>
    public class UrlDataType : BaseDataType
    {
        #region Constructor

        /// <summary>
        /// Creates a Url DataType
        /// </summary>
        public UrlDataType()
        {
            // New instances start with an absolute default, so Val has a parseable URL before
            // anything is assigned.
            InnerDataType = PropertiesDataType.String;
            innerValue = "http://localhost";
        }
        #endregion

        #region Implementation

        #region Value2Save
        /// <summary>
        /// Value to Save to disk
        /// </summary>
        /// <remarks>
        /// Returns the stored value as it is.
        /// </remarks>
        public override string Value2Save
        {
            get
            {
                // Relative forms such as ~/pages/a.aspx are saved unresolved, so the stored
                // setting does not depend on the host or scheme of the request that read it.
                return innerValue;
            }
        }
        #endregion

        #region Val
        /// <summary>
        /// Value property of the object
        /// </summary>
        /// <remarks>
        /// We return the Url in full valid uri with security
        /// normalization attached an some handling of url rules.
        /// </remarks>
        public override string Val
        {
            get
            {
                string result = innerValue;
                if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]UrlDataType Val GET BEG val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                // Without a value, or outside a web request, there is nothing to resolve against,
                // so the stored text is returned as is, even a relative ~/ or / path.
                if (String.IsNullOrEmpty(innerValue) || HttpContext.Current == null) return result;
                Uri curUri = null;
                try
                {

                    if (innerValue.StartsWith("~/"))
                    {
                        string wpt = HttpUrlBuilder.BuildUrl(innerValue);
                        if (wpt.StartsWith("http://"))
                            wpt = wpt.Substring(7);
                        else if (wpt.StartsWith("https://"))
                            wpt = wpt.Substring(8);
                        if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]UrlDataType Val GET wpt: '{0}'", wpt), UrlDataTypeTraceSwitch.Sw.Info);
                        result = HttpContext.Current.Request.Url.Scheme + "://" + wpt;
                        if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]UrlDataType Val GET val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                    }
                    else if (innerValue.StartsWith("/"))
                    {
                        result = HttpContext.Current.Request.Url.Scheme + "://" +
                            HttpContext.Current.Request.Url.Authority + innerValue;
                        if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]UrlDataType Val GET val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                    }
                    // Text that is still relative or malformed makes the Uri constructor throw;
                    // the catch below traces the exception and rethrows it to the caller.
                    curUri = new Uri(result);
                    // Assembling Uri SERVER
                    string sh = curUri.Scheme + "://";
                    // sh1 pairs the stored URL's own scheme with the current request's authority,
                    // so the check below fires only when the host or port differ.
                    string sh1 = sh + HttpContext.Current.Request.Url.Authority;
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET sh: '{0}', sh1: '{1}'", sh, sh1), UrlDataTypeTraceSwitch.Sw.Info);
                    // Cleaning Uri
                    if (!result.StartsWith(sh1))
                    {
                        result = sh1;
                        //SECTION: This only affects the local site!!!
                        if (HttpContext.Current.Request.Url.Authority == "localhost")
                        {
                            for (int i = 0; i < HttpContext.Current.Request.Url.Segments.GetUpperBound(0) && i < 2; i++)
                            {
                                result += HttpContext.Current.Request.Url.Segments[i];
                            }
                        }
                        if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]UrlDataType Val GET Add.PathAndQuery: '{0}'", curUri.PathAndQuery), UrlDataTypeTraceSwitch.Sw.Info);
                        if (result.EndsWith("/") && curUri.PathAndQuery.StartsWith("/"))
                            result += curUri.PathAndQuery.Substring(1);
                        else
                            result += curUri.PathAndQuery;
                        if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]UrlDataType Val GET val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                        curUri = new Uri(result);
                    }
                    // The text comes from Uri, so the scheme and host are in canonical lowercase
                    // form and a bare host gains a trailing slash.
                    result = curUri.ToString();
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);


                }
                catch (Exception _exc)
                {
                    if (UrlDataTypeTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]UrlDataType GET ex : {0}", _exc), UrlDataTypeTraceSwitch.Sw.Info);
                    throw;
                }
                // Do we need to redirect this http(s)?
                PortalSettings portalSettings = null;
                // Portal settings are read from the request's Items under the PortalSettings key.
                // When that entry is absent, no scheme change is made and the URL built above is
                // returned.
                object o = HttpContext.Current.Items["PortalSettings"];
                if (o != null)
                {
                    portalSettings = (PortalSettings)o;
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET PortalIsSecured: {0}", portalSettings.PortalIsSecured), UrlDataTypeTraceSwitch.Sw.Info);
                    string[] secDirs = portalSettings.PortalSecuredDirs;
                    string targetPage = curUri.AbsolutePath.TrimStart('/');
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET targetPage: {0}", targetPage), UrlDataTypeTraceSwitch.Sw.Info);
                    int ix = targetPage.IndexOf('/');
                    if (ix > 0)
                        targetPage = targetPage.Substring(0, ix);
                    string tg = targetPage.ToLower();
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET tg: {0}", tg), UrlDataTypeTraceSwitch.Sw.Info);
                    // HTTP(S)
                    if (portalSettings.PortalIsSecured)
                    {
                        // In a secured portal, the first secured-directory entry that the segment
                        // starts with, compared case-insensitively, forces https. Because this is
                        // a prefix test, an entry admin also matches adminpages. Text with neither
                        // http: nor https: gets https: put in front, and break stops at that first
                        // match.
                        foreach (string str in secDirs)
                        {
                            if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[V]UrlDataType Val GET tg: '{0}', str: '{1}'", tg, str), UrlDataTypeTraceSwitch.Sw.Info);
                            if (tg.StartsWith(str.ToLower()))
                            {
                                if (result.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase))
                                    result = "https" + result.Substring(4);
                                else if (result.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Nothing to do, everything is already like we want!
                                }
                                else
                                    result = "https:" + result;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Outside a secured portal the same directory list works the other way
                        // round: a matching URL is forced to http, so links into those directories
                        // come out as http.
                        foreach (string str in secDirs)
                        {
                            if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[V]UrlDataType Val GET tg: '{0}', str: '{1}'", tg, str), UrlDataTypeTraceSwitch.Sw.Info);
                            if (tg.StartsWith(str.ToLower()))
                            {
                                if (result.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
                                    result = "http" + result.Substring(5);
                                else if (result.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Nothing to do, everything is already like we want!
                                }

                                else
                                    result = "http:" + result;
                                break;
                            }
                        }
                    }
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val GET val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                }
                if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]UrlDataType Val GET END val: '{0}'", result), UrlDataTypeTraceSwitch.Sw.Info);
                return result;
            }
            set
            {
                if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]UrlDataType Val SET value: '{0}'", value), UrlDataTypeTraceSwitch.Sw.Info);
                string strVal = string.Empty;
                try
                {
                    // A null or empty value clears the setting to an empty string, which Val then
                    // returns unchanged.
                    if (!string.IsNullOrEmpty(value))
                    {
                        Uri tmpUri;
                        strVal = value;
                        // Relative paths are stored verbatim for Val to resolve per request.
                        // Anything else must parse as an absolute Uri: text such as page.aspx
                        // throws UriFormatException, which is traced and rethrown, and the
                        // previous value stays in place.
                        if (value.StartsWith("~/") || value.StartsWith("/"))
                            innerValue = value;
                        else
                        {
                            tmpUri = new Uri(strVal);
                            innerValue = tmpUri.ToString();
                        }
                    }
                    else
                    {
                        innerValue = string.Empty;
                    }
                    if (UrlDataTypeTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]UrlDataType Val SET END innerValue: '{0}'", innerValue), UrlDataTypeTraceSwitch.Sw.Info);

                }
                catch (Exception _exc)
                {
                    if (UrlDataTypeTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]UrlDataType Val SET ex : {0}", _exc), UrlDataTypeTraceSwitch.Sw.Info);
                    throw;
                }
            }
        }
        #endregion

        #region Description
        /// <summary>
        /// Description of the Value property
        /// </summary>
        public override string Description
        {
            // The setter also accepts ~/ and / paths, which Val turns into the full form described
            // here.
            get { return "Full valid URI"; }
        }
        #endregion

        #endregion

    }
     /// <summary>
    /// Defines the Application relative Uri DataType
    /// </summary>
    public class ApplicationUrlDataType : UrlDataType
    {
        #region Constructor

        /// <summary>
        /// Creates a Url DataType
        /// </summary>
        public ApplicationUrlDataType()
            : base()
        {
           InnerDataType = PropertiesDataType.String;
        }
        #endregion
        #region Implementation

        #region Description
        /// <summary>
        /// Description of the Value property
        /// </summary>
        public override string Description
        {
            // Only the description differs: storage and resolution are inherited from UrlDataType,
            // so a ~/ path is resolved exactly as in the base class.
            get { return "Url relative to Application"; }
        }
        #endregion

        #endregion
    }
}
