/*
 * Lets a user pick images from an image library and attach them to one entity, showing a read-only
 * detail view of the current image. The entity, library, entity name and album path live in
 * ViewState and are set by the hosting page. ImageSelectGrid gets its rows from
 * CRMImageListItemDAL.getImages on NeedDataSource. A row click or, failing that, PreRender picks
 * an image and LoadDetail binds its record into DetailsGrid, whose rows are hidden and whose edit
 * form is disabled. SetAction("AddNewProduct") runs InsertSelected, which adds a book entry for
 * each selected row, drops the cached list and rebinds the grid.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using SELTATIX;
using Telerik.Web.UI;
using System.Globalization;
using ZenreNo.CRMImage;
using ZenreNo.CRMImage.UI;
using ZenreNo.Settings;
using ZenreNo.Settings.CRMImage;

namespace ZenreNo.PageModules.CRMImage
{
    public partial class CRMImageBookSelect : System.Web.UI.UserControl
    {
        #region public properties

        /// <summary>
        /// Kept in ViewState so it survives postbacks; GetImageUrl puts it before every image file
        /// name, and it reads as null until the host sets it.
        /// </summary>
        public string AlbumPath
        {
            get { return (string)ViewState["AlbumPath"]; }
            set { ViewState["AlbumPath"] = value; }
        }

        /// <summary>
        /// The getter unboxes straight to int, so reading it before the host assigns a value
        /// throws; it must be set before the grid asks for data or InsertSelected builds its cache
        /// key.
        /// </summary>
        public int ImageLibId
        {
            get { return (int)ViewState["IMAGE_IMAGELIBID"]; }
            set { ViewState["IMAGE_IMAGELIBID"] = value; }
        }

        /// <summary>
        /// Entity name handed to AddCRMImageBook for each inserted image; the setter also traces
        /// the new value.
        /// </summary>
        public string RequestEntityName
        {
            get { return (string)ViewState["RequestEntityName"]; }
            set
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect RequestEntityName SET value: {0}", value), CrmImageTrace.Sw.Info);
                }

                ViewState["RequestEntityName"] = value;
            }
        }

        /// <summary>
        /// Unlike ImageLibId, an unset value does not throw but yields Guid.Empty, which is then
        /// passed to getImages and AddCRMImageBook as is.
        /// </summary>
        public Guid EntityID
        {
            get 
            {
                object ob = ViewState["EntityID"];
                if (ob != null)
                {
                    return (Guid)ob; 
                }
                return Guid.Empty;
            }
            set { ViewState["EntityID"] = value; }
        }

        /// <summary>
        /// Plain field, not ViewState, so it goes back to true on every request unless the host
        /// sets it again; in this class it is only written to the trace.
        /// </summary>
        protected bool _disableEditForm = true;
        public bool DisableEditForm
        {
            get{return _disableEditForm;}
            set { _disableEditForm = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Binding helper that turns a row object into an image URL: a CRMImageListItem gives
        /// AlbumPath + "/" + ImageUrl (AlbumPath "/a" and "x.jpg" give "/a/x.jpg"), a DbDataRecord
        /// gives the ThumbnailFilename read from its MetadataXml, and anything else, null included,
        /// keeps the placeholder path.
        /// </summary>
        public string GetImageUrl(Object ob)
        {
            String url;

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect GetImageUrl ob: {0}", ob), CrmImageTrace.Sw.Info);
            }

            url = Config.PortalSpecialImagesPath + "/ImageNotAvailable.gif";
            if (ob is CRMImageListItem)
            {
                url = AlbumPath + "/" + ((CRMImageListItem)ob).ImageUrl;
            }
            else if (ob is System.Data.Common.DbDataRecord)
            {
                ImageMetaData metadata = new ImageMetaData();
                // The record must carry a MetadataXml column holding a string; the XML is parsed
                // only to read the thumbnail file name.
                metadata.LoadXml((string)((DbDataRecord)ob)["MetadataXml"]);
                url = AlbumPath + "/" + metadata.GetMetadata("ThumbnailFilename");
            }


            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect GetImageUrl url: '{0}'", url), CrmImageTrace.Sw.Info);
            }

            return url;
        }

        /// <summary>
        /// Only list items carry a description; data records, null and any other object give an
        /// empty string.
        /// </summary>
        public string GetShortDescription(Object ob)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect GetShortDescription ob: {0}", ob), CrmImageTrace.Sw.Info);
            }

            if (ob is CRMImageListItem)
            {
                return ((CRMImageListItem)ob).ShortDescription;
            }

            return String.Empty;
        }
        #endregion

        #region methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect Page_Load BEG IsPostBack: {0}", IsPostBack), CrmImageTrace.Sw.Info);
            }

            // Runs on every load so the first DetailsGrid item is put in edit mode and renders its
            // edit form, which DetailsGrid_ItemPreRender then turns into a read-only view.
            DetailsGrid.EditIndexes.Add(0);

            // On postbacks the grids rebuild from ViewState and NeedDataSource instead of a full
            // DataBind.
            if (!IsPostBack) // run only for first time
            {
                DataBind();
            }

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect Page_Load END.", CrmImageTrace.Sw.Info);
            }
        }

        /// <summary>
        /// For each selected row, parses ImageId from the cell text, loads that image record and
        /// adds a book entry from its MetadataXml and ShortDescription. Any exception is traced and
        /// rethrown, so rows handled before the failure stay added while the cache removal and
        /// rebind below are skipped.
        /// </summary>
        public void InsertSelected()
        {
            int id = -1;
            SqlDataReader r = null;

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect InsertSelected BEG Items.Count: {0}", ImageSelectGrid.SelectedItems.Count), CrmImageTrace.Sw.Info);
            }

            // With nothing selected, neither the cache nor the grid is touched.
            if (ImageSelectGrid.SelectedItems.Count <= 0)
            {
                return;
            }

            CRMImageDB images = new CRMImageDB();

            foreach (GridDataItem dataItem in ImageSelectGrid.SelectedItems)
            {
                id = -1;
                r = null;
                try
                {
                    String tmp = dataItem["ImageId"].Text;
                    if (CrmImageTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect InsertSelected ImageId: {0}", tmp), CrmImageTrace.Sw.Info);
                    }
                    // int.Parse throws on text that is not a whole number; the catch below traces
                    // it with id still -1 and rethrows.
                    id = int.Parse(tmp);

                    r = images.GetCRMImage(id);
                    // The result of Read is not checked, so the image must exist; if it does not,
                    // reading the columns throws and ends the loop through the catch.
                    r.Read();

                    images.AddCRMImageBook(
                        RequestEntityName,
                        EntityID,
                        id,
                        0,
                        (string)r["MetadataXml"],
                        (string)r["ShortDescription"]
                        );
                    r.Close();
                }
                catch (Exception ex)
                {
                    if (CrmImageTrace.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookSelect InsertSelected EntityID: {0}, ImageId: {1}, ex: {2}", EntityID, id, ex), CrmImageTrace.Sw.Info);
                    }
                    throw;
                }
                finally
                {
                    if (r != null)
                    {
                        // Covers the failure paths; on success the reader was already closed
                        // above.
                        r.Close();
                    }
                }
            }

            // The cached image list for this entity is removed after inserting, so the next load
            // reads the new images; the key is the one getImages caches under (entity and library).
            String key = String.Format("CRMAllImages_{0}_{1}", EntityID, ImageLibId);
            ZenreNo.Settings.Cache.CurrentCache.Remove(key);

            // refresh grid
            ImageSelectGrid.DataSource = null;
            // Clearing DataSource first makes Rebind raise NeedDataSource again, so the list is
            // fetched afresh after the cache entry was removed.
            ImageSelectGrid.Rebind();


            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect InsertSelected END.", CrmImageTrace.Sw.Info);
            }
        }
        protected void DetailsGrid_ItemUpdated(object source, GridUpdatedEventArgs e)
        {
            // Keeps the detail item showing its edit form after an update.
            e.KeepInEditMode = true;            
        }
        
        /// <summary>
        /// Hooks PreRender on each data item, because its edit form and buttons exist only once the
        /// item is built.
        /// </summary>
        private void DetailsGrid_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                e.Item.PreRender += DetailsGrid_ItemPreRender;                
            }
        }
        /// <summary>
        /// Hides the data row itself and shows only its edit form, with every control disabled and
        /// the Update and Cancel buttons hidden, so the detail reads as a view. The loop casts each
        /// direct child of the edit form to WebControl, so every one must be a WebControl or the
        /// cast throws.
        /// </summary>
        private void DetailsGrid_ItemPreRender(object sender, EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect DetailsGrid_ItemPreRender DisableEditForm: {0}, e: {1}, Items.Count: {2}", DisableEditForm, sender, DetailsGrid.MasterTableView.Items.Count), CrmImageTrace.Sw.Info);
            }

            GridDataItem dataItem = (GridDataItem)sender;
            dataItem.Visible = false;
            GridEditFormItem editItem = dataItem.EditFormItem;

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect DetailsGrid_ItemPreRender editItem.Controls.Count: {0}.", editItem.Controls.Count), CrmImageTrace.Sw.Info);
            }

            // disable all controls
            foreach (WebControl ctrl in editItem.Controls)
            {
                ctrl.Enabled = false;
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect DetailsGrid_ItemPreRender Ctrl ID: '{0}'.", ctrl.ID), CrmImageTrace.Sw.Info);
                }
                
            }

            // remove buttons
            Control ctrlButton = editItem.FindControl("UpdateButton");
            if (ctrlButton != null)
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect DetailsGrid_ItemPreRender updateButton found in editItem: {0}", ctrlButton), CrmImageTrace.Sw.Info);
                }
                ctrlButton.Visible = false;
            }

            ctrlButton = editItem.FindControl("CancelButton");
            if (ctrlButton != null)
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect DetailsGrid_ItemPreRender cancelButton found in editItem.", CrmImageTrace.Sw.Info);
                }
                ctrlButton.Visible = false;
            }

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect DetailsGrid_ItemPreRender END.", CrmImageTrace.Sw.Info);
            }
        }
      
        /// <summary>
        /// Entry point for the host's postback argument; "AddNewProduct" inserts the selected
        /// images and every other value does nothing.
        /// </summary>
        public void SetAction(string eventArgument)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect SetAction eventArg: {0}", eventArgument), CrmImageTrace.Sw.Info);
            }

            switch (eventArgument)
            {
                case "AddNewProduct":
                    InsertSelected();
                    break;
            }
        }
        private void ImageSelectGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect ImageSelectGrid_NeedDataSource BEG EntityID: {0}.", EntityID), CrmImageTrace.Sw.Info);
            }

            // Called on the first bind and after each Rebind; the list is filtered by both entity
            // and library, matching the key InsertSelected removes.
            List<CRMImageListItem> li = CRMImageListItemDAL.getImages(EntityID, ImageLibId);

            ImageSelectGrid.DataSource = li;
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect ImageSelectGrid_NeedDataSource END Count: {0}.", li.Count), CrmImageTrace.Sw.Info);
            }
        }
        /// <summary>
        /// Handles only RowClick on data rows: marks the row selected, reads its ImageId from the
        /// grid's data keys and shows that image in the detail grid.
        /// </summary>
        private void ImageSelectGrid_ItemCommand(object source, GridCommandEventArgs e)
        {
            int ImageId;

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect ImageSelectGrid_ItemCommand BEG CommandName: {0}.", e.CommandName), CrmImageTrace.Sw.Info);
            }

            if (e.CommandName == "RowClick")
            {
                if(e.Item is GridDataItem)
                {
                    // select grid row
                    e.Item.Selected = true;

                    // The data key value must be a boxed int named ImageId, or the cast throws.
                    ImageId = (int)((Hashtable)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex])["ImageId"];
                    if (CrmImageTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect ImageSelectGrid_ItemCommand ImageId: {0}.", ImageId), CrmImageTrace.Sw.Info);
                    }
                    LoadDetail(ImageId);
                    
                }
            }

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect ImageSelectGrid_ItemCommand END.", CrmImageTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Binds the image record into DetailsGrid through a live SqlDataReader. DataBind reads the
        /// whole reader before finally closes it, so binding must stay inside the try. Errors are
        /// traced and rethrown to the caller.
        /// </summary>
        private void LoadDetail(int ImageId)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect LoadDetail BEG ImageId: {0}.", ImageId), CrmImageTrace.Sw.Info);
            }

            SqlDataReader r = null;
            try
            {
                CRMImageDB images = new CRMImageDB();
                r = images.GetCRMImage(ImageId);

                DetailsGrid.DataSource = r;
                DetailsGrid.DataBind();
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookSelect LoadDetail ImageId: {0}, ex: {1}", ImageId, ex), CrmImageTrace.Sw.Info);
                }
                throw;
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect LoadDetail END.", CrmImageTrace.Sw.Info);
            }
        }

        /// <summary>
        /// When nothing is selected and the grid has rows, selects the first row and loads its
        /// detail, so after any fill a detail view is shown; when a row is already selected,
        /// nothing is reloaded here.
        /// </summary>
        private void CRMImageBookSelect_PreRender(object sender, EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect OnInit BEG.", CrmImageTrace.Sw.Info);
            }

            // make sure there is always detail 
            if (ImageSelectGrid.SelectedIndexes.Count == 0 && ImageSelectGrid.Items.Count > 0)
            {
                // select grid row
                ImageSelectGrid.SelectedIndexes.Add(0);

                // Reads the ImageId from the first row's cell text, unlike the row click, which
                // uses the data keys; the cell must hold a whole number.
                int ImageId = int.Parse(((GridEditableItem)ImageSelectGrid.MasterTableView.Items[0])["ImageId"].Text);
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect ImageSelectGrid_ItemCommand ImageId: {0}.", ImageId), CrmImageTrace.Sw.Info);
                }
                LoadDetail(ImageId);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect OnInit BEG.", CrmImageTrace.Sw.Info);
            }

            // Attaches the handlers during Init, before the control's Load event fires, so
            // Page_Load and the grid events are wired in time.
            InitializeComponent();
            base.OnInit(e);

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSelect OnInit END.", CrmImageTrace.Sw.Info);
            }
        }

        /// <summary>
        /// The only place the handlers for load, prerender and both grids are attached; a handler
        /// not listed here is never called.
        /// </summary>
        private void InitializeComponent()
        {
            Load += new System.EventHandler(Page_Load);
            DetailsGrid.ItemCreated += new GridItemEventHandler(DetailsGrid_ItemCreated);
            ImageSelectGrid.NeedDataSource += new GridNeedDataSourceEventHandler(ImageSelectGrid_NeedDataSource);
            ImageSelectGrid.ItemCommand += new GridCommandEventHandler(ImageSelectGrid_ItemCommand);
            PreRender += new EventHandler(CRMImageBookSelect_PreRender);
        }


        #endregion

    }
}
