/*
 * Builds image list items for the portal from database rows enriched with CRM data.
 * CRMImageListItemDAL opens a reader from CRMImageDB and passes each row to
 * CRMImageListItem.InitializeFromReader. That method takes ids and the short description from
 * columns and other text from the row's metadata XML, then overlays name, owner, business unit and
 * creation date from a cached CRM entity. Items whose CRM lookup throws keep _isOk false and are
 * left out of the library list. That list is cached for five minutes for each pair of CRM id and
 * library id.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.Helpers;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMImage;

using ZenreNo.Security;

namespace ZenreNo.Settings.CRMImage
    {
    public class CRMImageListItem
        {
        private int _ImageId;
        private String _adn_name = String.Empty;
        private Guid _CrmImageId;
        private String _ImageUrl = String.Empty;
        private String _shortDescription = String.Empty;
        private String _longDescription = String.Empty;
        private String _owner = String.Empty;
        private String _bu = String.Empty;
        /// <summary>
        /// Stays MinValue unless the CRM entity is retrieved in InitializeFromReader.
        /// </summary>
        private DateTime _createdOn = DateTime.MinValue;
        /// <summary>
        /// Set true only at the end of InitializeFromReader when the CRM lookup did not throw; an
        /// item that was never initialized, or whose lookup failed, keeps false, and the library
        /// listing drops it.
        /// </summary>
        public bool _isOk;

        public CRMImageListItem()
            {
            }

        /// <summary>
        /// Fills only id, name, CRM id, URL and short description, writing the fields directly so
        /// the null guards of the properties are bypassed; the other fields keep their defaults and
        /// _isOk stays false.
        /// </summary>
        public CRMImageListItem(int wImageId, string wadn_name, Guid wCrmImageId, string wImageUrl, string wShortDescription)
            {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageListItem Ctor wImageId: {0}, wadn_name: {1}, wCrmImageId: {2}, wImageUrl: {3}, wShortDescription: {4}.",
                    wImageId, wadn_name, wCrmImageId, wImageUrl, wShortDescription), CrmImageTrace.Sw.Info);
            _ImageId = wImageId;
            _adn_name = wadn_name;
            _CrmImageId = wCrmImageId;
            _ImageUrl = wImageUrl;
            _shortDescription = wShortDescription;
            }

        public int ImageId
            {
            set { _ImageId = value; }
            get { return _ImageId; }
            }

        public string adn_name
            {
            set { _adn_name = value; }
            get { return _adn_name; }
            }

        public string ShortDescription
            {
            set
                {
                // A null value is ignored, so the property keeps its previous value, which starts
                // as an empty string; LongDescription, businessUnit and owner follow the same
                // rule.
                if (value != null)
                    _shortDescription = value;
                }
            get { return _shortDescription; }
            }

        public string LongDescription
            {
            set
                {
                if (value != null)
                    _longDescription = value;
                }
            get { return _longDescription; }
            }

        public string businessUnit
            {
            set
                {
                if (value != null)
                    _bu = value;
                }
            get { return _bu; }
            }

        public string owner
            {
            set
                {
                if (value != null)
                    _owner = value;
                }
            get { return _owner; }
            }

        public DateTime createdOn
            {
            set { _createdOn = value; }
            get { return _createdOn; }
            }

        public Guid CrmImageId
            {
            set { _CrmImageId = value; }
            get { return _CrmImageId; }
            }

        public string ImageUrl
            {
            set { _ImageUrl = value; }
            get { return _ImageUrl; }
            }

        /// <summary>
        /// Handed to DynEntity.GetFromCache as a ResetWrapperHandler; it attaches the current
        /// PortalSecurity.Wrapper to the entity only when the entity does not already hold it.
        /// </summary>
        protected virtual void ResetWrapper(DynEntity dynEnt)
            {
            CRMWrapperBase wr = PortalSecurity.Wrapper;
            if (!dynEnt.HasWrapper(wr))
                dynEnt.SetWrapper(wr);
            }

        /// <summary>
        /// Reads the reader's current row, so the caller must call Read first and remains
        /// responsible for closing the reader.
        /// </summary>
        public void InitializeFromReader(SqlDataReader reader)
            {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageListItem InitializeFromReader BEG at : {0}.",
                    DateTime.UtcNow), CrmImageTrace.Sw.Info);
            ZenreNo.CRMImage.UI.ImageMetaData wConfig = new ZenreNo.CRMImage.UI.ImageMetaData();
            // MetadataXml, ShortDescription and CrmImageId are cast directly, so a DBNull in any
            // of them throws, and that exception is not caught here.
            wConfig.LoadXml((string)reader["MetadataXml"]);

            ImageId = Convert.ToInt32(reader["ImageId"]);
            // Caption only gives a first value; the CRM name replaces it below when the entity is
            // retrieved.
            adn_name = wConfig.GetMetadata("Caption");
            ShortDescription = (string)reader["ShortDescription"];
            CrmImageId = (Guid)reader["CrmImageId"];
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageListItem InitializeFromReader ImageId: '{0}', ShortDescription: '{1}', CrmImageId: '{2}'.",
                    ImageId, ShortDescription, CrmImageId), CrmImageTrace.Sw.Info);
            ImageUrl = wConfig.GetMetadata("ThumbnailFilename");

            LongDescription = wConfig.GetMetadata("LongDescription");
            //Populee champs manquants
            try
                {
                //Retrieve Dyn Obj from CRM
                ZenreNo.CRMWrapper.CRMImage.ADNDynImage dynImg = DynEntity.GetFromCache<ZenreNo.CRMWrapper.CRMImage.ADNDynImage>(
                                                                "adn_image",
                                                                PortalSecurity.Wrapper,
                                                                new ResetWrapperHandler(ResetWrapper),
                                                                CrmImageId,
                                                                true
                                                                );
                // If the entity comes back with Retrieved false, the metadata values stay and the
                // item still counts as ok.
                if (dynImg.Retrieved)
                    {
                    adn_name = dynImg.adn_name;
                    owner = dynImg.ownerName;
                    businessUnit = dynImg.owningbusinessunitName;
                    createdOn = dynImg.createdonLocalDate;
                    if (CrmImageTrace.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]CRMImageListItem InitializeFromReader Retrieved from CRM adn_name: {0}, owner: {1}, businessUnit: {2}, createdOn: {3}.",
                            adn_name, owner, businessUnit, createdOn), CrmImageTrace.Sw.Info);
                    }
                }
            catch (Exception ex)
                {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageListItem InitializeFromReader Retrieve from CRM failed ex : {0}.",
                        ex), CrmImageTrace.Sw.Info);
                // Returning here skips setting _isOk, so the item keeps its metadata values but is
                // treated as failed.
                return;
                }
            _isOk = true;

            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageListItem InitializeFromReader END.", CrmImageTrace.Sw.Info);
            }

        }

    public class CRMImageListItemDAL
        {

        public static CRMImageListItem getImage(object anID)
            {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageListItemDAL getImage anID: {0}.",
                    anID), CrmImageTrace.Sw.Info);
            int id = -1;
            // An int is used as is; anything else is parsed from its text, so "42" gives 42, while
            // "abc" throws FormatException and a null anID throws on ToString, and both are traced
            // and rethrown.
            if (anID is int)
                id = (int)anID;
            else
                {
                try
                    {
                    id = int.Parse(anID.ToString());
                    }
                catch (Exception ex)
                    {
                    if (CrmImageTrace.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[E]CRMImageListItemDAL getImage anID: {0}, ex: {1}",
                            anID, ex), CrmImageTrace.Sw.Info);
                    throw;
                    }
                }

            // Delegates to the int overload, which returns a single item.
            return getImages(id);
            }

        public static CRMImageListItem getImages(int ImageId)
            {

            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageListItemDAL getImages ImageId: {0}", ImageId), CrmImageTrace.Sw.Info);
            // Returned even when no row matches, so an unknown id yields an empty item with
            // ImageId 0 and _isOk false rather than null.
            CRMImageListItem ev = new CRMImageListItem();
            SqlDataReader dr = null;
            try
                {
                dr = new CRMImageDB().GetCRMImage(ImageId);
                // Only the first row is read; any further rows are ignored.
                if (dr.Read())
                    {
                    ev.InitializeFromReader(dr);
                    }
                }
            catch (Exception ex)
                {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageListItemDAL GetImages ImageId: {0}, ex: {1}",
                        ImageId, ex), CrmImageTrace.Sw.Info);
                throw;
                }
            finally
                {
                // The reader is closed on success and on error; dr is still null if GetCRMImage
                // threw.
                if (dr != null)
                    dr.Close();
                }
            return ev;
            }

        public static void updateImage(CRMImageListItem ne)
            {
            }

        public static void deleteImage(CRMImageListItem ne)
            {
            }


        public static List<CRMImageListItem> getImages(Guid CRMId, int ImageLibId)
            {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageListItemDAL List<CRMImageListItem> getImages enter CRMId: {0}.",
                    CRMId), CrmImageTrace.Sw.Info);
            // The key combines both arguments, so library 3 and library 4 of the same CRM id are
            // cached as separate entries.
            string ck = String.Format("CRMAllImages_{0}_{1}", CRMId, ImageLibId);
            if (Cache.CurrentCache.Exists(ck))
                {
                if (CrmImageTrace.Sw.TraceVerbose)
                    Trace.WriteLine("[V]CRMImageListItemDAL List<CRMImageListItem> getImages found in cache.", CrmImageTrace.Sw.Info);
                // A cache hit returns without touching the database, so new or changed images
                // appear only after the entry expires.
                return (List<CRMImageListItem>)Cache.CurrentCache.Get(ck);
                }
            List<CRMImageListItem> _INewsEvents = new List<CRMImageListItem>();
            SqlDataReader dr = null;
            try
                {
                dr = new CRMImageDB().GetAllCRMImagesEx(CRMId, ImageLibId);
                while (dr.Read())
                    {
                    CRMImageListItem ne = new CRMImageListItem();
                    ne.InitializeFromReader(dr);
                    if (CrmImageTrace.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]CRMImageListItemDAL List<CRMImageListItem> getImages reading item adn_name: '{0}'.",
                            ne.adn_name), CrmImageTrace.Sw.Info);
                    // Rows whose CRM lookup threw are skipped instead of failing the whole list.
                    if (ne._isOk)
                        {
                        _INewsEvents.Add(ne);
                        }
                    }
                // Stored only after every row has been read, and an empty list is stored as well;
                // if reading throws, nothing is cached and the exception is rethrown after
                // tracing.
                ZenreNo.Settings.Cache.CurrentCache.InsertMinutes(ck, _INewsEvents, 5);
                }
            catch (Exception ex)
                {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageListItemDAL List<CRMImageListItem> getImages ex: {0}",
                        ex), CrmImageTrace.Sw.Info);
                throw;
                }
            finally
                {
                // Closes the reader on both paths; dr stays null if GetAllCRMImagesEx threw.
                if (dr != null)
                    dr.Close();
                }
            return _INewsEvents;
            }



        }
    }
