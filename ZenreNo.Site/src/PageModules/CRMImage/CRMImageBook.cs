/*
 * Renders a paged gallery of image-book entries. Each row from the image database is shown by a
 * user control loaded from a configured layout path and given a metadata bag describing the row.
 * Page_Load configures the pager on the first request and then calls BindData on every request.
 * BindData resets the per-bind counters, opens a reader and binds it to the DataList. The DataList
 * raises ItemDataBound once per row; that handler builds the item control and updates the shared
 * rowCount and imageItemID fields, which BindData then hands back to the pager. Delete commands
 * from items arrive through ItemCommand and end in a rebind of the current page.
 */
namespace ZenreNo.PageModules.CRMImage
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Drawing;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Reflection;

    using Telerik.Web.UI;

    using ZenreNo.CRMWrapper;
    using ZenreNo.CRMImage.UI.WebControls;
    using ZenreNo.CRMImage.UI;
    using ZenreNo.Web;
    using ZenreNo.Settings.CRMImage;
    using ZenreNo.Settings;
    using ZenreNo.Configuration;
    using ZenreNo.Diagnostics;
    using ZenreNo.UI.WebControls; using ZenreNo.CRMImage;

    /// <summary>
    ///		CRMImageBook
    /// </summary>
    public class CRMImageBook : PortalCrmImageModuleControl
    {
        //module version GUID
        public override Guid GuidID { get { return new Guid("{661EC290-CADF-4341-976F-854D366B0C3B}"); } }
        //CRMImageBook Module GUID
        public override Guid ModuleSettingsFilterGuid { get { return CRMImageGuidId; } }
              
        protected RadFormDecorator FormDecorator1;
        protected System.Web.UI.ScriptManagerProxy SCMPCRMImageBook;
        protected RadToolTipManager RadToolTipManager1;
        protected System.Web.UI.WebControls.DataList dlPictures;
        protected ZenreNo.UI.WebControls.Paging pgPictures;
        protected RadAjaxManagerProxy RAMPCRMImageBook;

        /// <summary>
        /// Per-instance data access object used for both paged reads and deletes.
        /// </summary>
        private CRMImageDB ImageDB = new CRMImageDB();
        /// <summary>
        /// Total shown by the pager; reset to 0 by BindData and filled in by ItemDataBound while
        /// the DataList binds.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Running 1-based item number across pages; BindData sets its start and ItemDataBound
        /// advances it once per row.
        /// </summary>
        private int imageItemID = 1;
        /// <summary>
        /// Returned by ModuleSettingsFilterGuid.
        /// </summary>
        private Guid CRMImageGuidId = new Guid("{D76D2022-5C9F-4923-B187-A65D9DC04A06}");

        private string _layoutModule = string.Empty;
        /// <summary>
        /// Path of the user control that renders one gallery item; built from the IMAGELAYOUT
        /// setting on first read and cached for the instance.
        /// </summary>
        private string layoutModule
        {
            get
            {
                // The built path always contains the modules prefix, so it is never empty after
                // the first read and is not rebuilt.
                if (String.IsNullOrEmpty(_layoutModule))
                {
                    _layoutModule = Config.ModulesPath + "/CRMImageBook/Layout/" + Settings["IMAGELAYOUT"].Value;
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook layoutModule: {0}", _layoutModule), CrmImageTrace.Sw.Info);
                }
                return _layoutModule;
            }
        }

        private string _layoutThumbnailModule = string.Empty;
        /// <summary>
        /// Thumbnail layout path built from the THUMBNAILLAYOUT setting and cached the same way as
        /// layoutModule.
        /// </summary>
        private string layoutThumbnailModule
        {
            get
            {
                if (String.IsNullOrEmpty(_layoutThumbnailModule))
                {
                    _layoutThumbnailModule = Config.ModulesPath + "/CRMImageBook/Layout/Thumbnails" + Settings["THUMBNAILLAYOUT"].Value;
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook layoutThumbnailModule: {0}", _layoutThumbnailModule), CrmImageTrace.Sw.Info);
                }
                return _layoutThumbnailModule;
            }
        }

        private string _AlbumPath = string.Empty;
        /// <summary>
        /// Album folder passed to every item; chosen on first read and cached for the lifetime of
        /// this control instance.
        /// </summary>
        public string AlbumPath
        {
            get
            {
                if (String.IsNullOrEmpty(_AlbumPath))
                {
                    // When CUSTOM_ALBUMPATH is true the module's own ALBUMPATH wins; otherwise the
                    // portal-wide ALBUMPATH is used.
                    if (Settings["CUSTOM_ALBUMPATH"].ToBool())
                        _AlbumPath = Settings["ALBUMPATH"].FullPath;
                    else
                        _AlbumPath = portalSettings.CustomSettings["ALBUMPATH"].FullPath;

                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImage AlbumPath GET cached: {0}", _AlbumPath), CrmImageTrace.Sw.Info);
                }

                return _AlbumPath;
            }
        }

        public CRMImageBook()
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBook Ctor Called.", ModuleTraceSwitch.Sw.Info);
        }

        public override String ExtendedResourcesGroup { get { return "CRMIMAGEBOOK"; } }

        public override void InitPortalModuleControl(ZenreNo.Configuration.ModuleSettingsDictionary bSettings)
        {
            // Wraps the supplied settings dictionary together with this control in a
            // CRMImageBookSI initializer.
            this.PortalModuleInitializer = new CRMImageBookSI(bSettings, this);
            
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook Page_Load IsPostBack: {0}, IsInAsyncPostBack: {1}, PageNumber: {2}.", IsPostBack, IsInAsyncPostBack, pgPictures.PageNumber), CrmImageTrace.Sw.Info); 

            // Pager setup runs only on the first request; on postbacks the pager keeps its page
            // number from the earlier request.
            if (!IsPostBack)
            {
                //Exit if not attach to Image Module
                if (ModuleSettingsID == 0)
                {
                    // Inserts a text message just before the DataList, in the same parent, and
                    // skips binding entirely.
                    dlPictures.Parent.Controls.AddAt(dlPictures.Parent.Controls.IndexOf(dlPictures), new System.Web.UI.LiteralControl("Not attached to module image"));

                    return;
                }

                // Int32.Parse throws if PICTURESPERPAGE holds a non-numeric value; a missing key
                // gives 10 per page.
                pgPictures.RecordsPerPage = Settings.ContainsKey("PICTURESPERPAGE")
                                              ? Int32.Parse(Settings["PICTURESPERPAGE"].Value)
                                              : 10;
                // Lets a caller open the gallery on a given page; each item carries the same name,
                // ParentPageNum, in its metadata with the current page.
                var pageNumber = Request.QueryString["ParentPageNum"];
                if (!String.IsNullOrEmpty(pageNumber))
                    pgPictures.PageNumber = Int32.Parse(pageNumber.ToString());
            }

            // Binding also happens on postbacks because the item controls are added dynamically
            // and must be recreated on each request. After a pager move, Page_Changed binds again
            // with the new page.
            if (ModuleSettingsID != 0)
                BindData(pgPictures.PageNumber);
        }

        private void Page_Changed(object sender, System.EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook Page_Changed PageNumber: {0}.", pgPictures.PageNumber), CrmImageTrace.Sw.Info);

            // Raised by the pager's OnMove event; rebinds using the page number the pager now
            // holds.
            BindData(pgPictures.PageNumber);
        }
        
        private void CRMImageBook_ItemDataBound(object sender, System.Web.UI.WebControls.DataListItemEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound BEG IsUnderCRM: {0}, IsInAsyncPostBack: {1}.", IsUnderCRM, IsInAsyncPostBack), CrmImageTrace.Sw.Info); 

            try
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound BEG IsUnderCRM : {0}, layoutModule: {1}.", IsUnderCRM, layoutModule), CrmImageTrace.Sw.Info); 

                // A fresh item control is loaded for each row, so every row gets its own settings
                // and metadata.
                CRMImageBookItem crmbookitem = (CRMImageBookItem)Page.LoadControl(layoutModule);

                crmbookitem.ThumbnailLayout = Settings["THUMBNAILLAYOUT"].Value;

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound ThumbnailLayout set: {0}.", crmbookitem.ThumbnailLayout), CrmImageTrace.Sw.Info);

                // Defaults are horizontal direction and 1 column unless REPEATDIRECTION or
                // REPEATCOLUMNS is configured; the direction setting is cast straight from its
                // integer value.
                crmbookitem.RepeatDirection = RepeatDirection.Horizontal;
                if (Settings.ContainsKey("REPEATDIRECTION"))
                   crmbookitem.RepeatDirection = (RepeatDirection)Settings["REPEATDIRECTION"].ToInt();

                crmbookitem.RepeatColumns = 1;
                if (Settings.ContainsKey("REPEATCOLUMNS"))
                    crmbookitem.RepeatColumns = Settings["REPEATCOLUMNS"].ToInt();

                crmbookitem.RecordsPerPage = Settings.ContainsKey("PICTURESPERPAGEDETAIL")
                                              ? Settings["PICTURESPERPAGEDETAIL"].ToInt()
                                              : 10;

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound CRMBookItem.RepeatColumns: {0}.", crmbookitem.RepeatColumns), CrmImageTrace.Sw.Info); 

                // A DataList bound to a SqlDataReader enumerates rows as DbDataRecord objects,
                // which is what this cast relies on.
                var dr = (DbDataRecord)e.Item.DataItem;

                // In the paged query each row carries the overall total in RecordCount, so only
                // the first row is read; under CRM the rows are counted one by one instead.
                // Example: 3 CRM rows give rowCount 3.
                if (!IsUnderCRM)
                {
                    if (rowCount == 0)
                        rowCount = (int)dr["RecordCount"];
                }
                else
                    rowCount++;

                ImageMetaData imetadata = new ImageMetaData();
                imetadata.CreateElement("AlbumPath", AlbumPath);

                imetadata.CreateElement("EntityName", EntityName);
                
                var crmEntId = (Guid)dr["CRMId"];
                imetadata.CreateElement("CRMId", crmEntId.ToString());

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound CRMEntId: {0}.", crmEntId), CrmImageTrace.Sw.Info);

                var crmEntityName = dr["EntityName"].ToString().Trim();
                imetadata.CreateElement("DBEntityName", crmEntityName);

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound DBCrmEntity: {0}, EntityDisplayProperty: {1}.", crmEntityName, EntityDisplayProperty), CrmImageTrace.Sw.Info); 

                // Defaults to the entity name stored in the database row; it is replaced below
                // only if the CRM record can be retrieved.
                imetadata.CreateElement("AttachedName", crmEntityName);
                if (!string.IsNullOrEmpty(crmEntityName))
                {
                    try
                    {
                        // A failure here, for example a missing record, is logged and swallowed,
                        // so the item still renders with the database entity name.
                        var crmEntity = new DynEntity(Wrapper, crmEntityName, crmEntId);

                        if (crmEntity.Retrieve())
                        {
                            if (CrmImageTrace.Sw.TraceVerbose)
                                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook CRMImageBook_ItemDataBound CRMEntName: {0}, EntityDisplayProperty: {1}.", crmEntityName, EntityDisplayProperty), CrmImageTrace.Sw.Info);
                                
                            // A configured display property takes precedence; otherwise the
                            // entity's primary field text is used.
                            if(!string.IsNullOrEmpty(EntityDisplayProperty))
                                imetadata.SetMetadata("AttachedName", crmEntity.StringPropertyValue(EntityDisplayProperty));
                            else 
                                imetadata.SetMetadata("AttachedName", crmEntity.PrimaryFieldStringValue);
                        }
                    }
                    catch(Exception ex)
                    {
                       if (CrmImageTrace.Sw.TraceError)
                           System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBook CRMImageBook_ItemDataBound CRMEntName: {0}, EntityDisplayProperty: {1}, ex: {2}.", crmEntityName, EntityDisplayProperty, ex), CrmImageTrace.Sw.Info); 
                    }
                }

                imetadata.CreateElement("ModuleID", ModuleID.ToString());
                imetadata.CreateElement("IsEditable", IsEditable.ToString());
                imetadata.CreateElement("IsDeletable", IsDeletable.ToString());
                imetadata.CreateElement("RequestEntityName", crmEntityName);
                imetadata.CreateElement("EntityID", crmEntId.ToString());
                // Example: on page 3 with 10 per page, BindData starts numbering at 21, so the
                // items get ItemID 21, 22 and so on.
                imetadata.CreateElement("ItemID", imageItemID.ToString());

                imageItemID++;

                imetadata.CreateElement("ItemCrmID", crmEntId.ToString());

                imetadata.CreateElement("IsUnderCRM", IsUnderCRM.ToString());

                imetadata.CreateElement("ParentPageNum", pgPictures.PageNumber.ToString());

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine("[V]CRMImageBook CRMImageBook_ItemDataBound setting metadata.", CrmImageTrace.Sw.Info);

                crmbookitem.Metadata = imetadata;

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine("[V]CRMImageBook CRMImageBook_ItemDataBound adding to control.", CrmImageTrace.Sw.Info);

                // Adding the control to the DataList item is what makes it render; if any earlier
                // step throws, the outer catch logs the error and the row stays empty.
                e.Item.Controls.Add(crmbookitem);

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine("[V]CRMImageBook CRMImageBook_ItemDataBound END.", CrmImageTrace.Sw.Info);
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBook CRMImageBook_ItemDataBound ex : {0}.", ex), CrmImageTrace.Sw.Info);
            }

            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImageBook CRMImageBook_ItemDataBound END.", CrmImageTrace.Sw.Info);
        }

        private void BindData(int wpage)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook BindData BEG Page: {0}, RecordsPerPage: {1}, IsInAsyncPostBack: {2}, IsUnderCRM: {3}.", wpage, pgPictures.RecordsPerPage, IsInAsyncPostBack, IsUnderCRM), CrmImageTrace.Sw.Info);

            SqlDataReader reader = null;

            // Numbering starts at the first item of the requested page: with 10 per page, page 1
            // gives 1 and page 2 gives 11.
            imageItemID = 1 + pgPictures.RecordsPerPage * (wpage - 1);
            rowCount = 0;

            int ImageLibId = Settings["IMAGE_IMAGELIBID"].ToInt();
            try
            {
                // Under CRM the rows come from the entity named by RequestEntityTypename and
                // EntityID, and wpage is not passed to this query; otherwise the library set in
                // IMAGE_IMAGELIBID is read one page at a time.
                if (IsUnderCRM)
                    reader = ImageDB.GetCRMImageBookNb(RequestEntityTypename, EntityID);
                else
                    reader = ImageDB.GetCRMAllImageBookPaged(ImageLibId, wpage, pgPictures.RecordsPerPage);

                var hasRows = reader.HasRows;

                dlPictures.DataSource = reader;
                // DataBind runs ItemDataBound for every row synchronously, so rowCount is complete
                // by the time it is copied to the pager.
                dlPictures.DataBind();

                pgPictures.RecordCount = rowCount;
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBook BindData ex :{0}", ex), CrmImageTrace.Sw.Info);
                // The error is logged and rethrown so the page request fails instead of showing a
                // partial list.
                throw;
            }
            finally
            {
                // The reader is closed on both success and failure; the item controls have already
                // copied what they need from each row.
                if (reader != null)
                    reader.Close();
            }
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook BindData END rowCount: {0}.", rowCount), CrmImageTrace.Sw.Info); 
        }

        /// <summary>
        /// The argument has the form identifier;guid;integer, for example "a;{guid};12", which is
        /// passed to the delete call as ident, CRM id and image id.
        /// </summary>
        private void DeleteImage(String arg)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook DeleteImage args: {0}, IsDeletable: {1}", arg, IsDeletable), CrmImageTrace.Sw.Info); 

            // Does nothing, not even a rebind, when the user may not delete.
            if (!IsDeletable)
                return;

            try
            {    
                        
                // Fewer than three parts, a malformed Guid or a non-numeric id throws here; the
                // error is logged and rethrown, so no rebind happens.
                String[] parImage = arg.Split(new char[] { ';' });

                var ident = parImage[0];
                var crm = new Guid(parImage[1]);
                int imageID = Int32.Parse(parImage[2]);

                ImageDB.DeleteCRMImageBook(ident, crm, imageID);
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookEdit DeleteImage ex :{0}", ex), CrmImageTrace.Sw.Info);
                throw;
            }

            // Rebinds the current page so the deleted entry disappears and the pager total is
            // recalculated.
            BindData(pgPictures.PageNumber);
        }

        private void dlPictures_ItemCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBook dlPictures_ItemCommand CommandEventArgs CommandName: {0}, CommandArgument: {1}", e.CommandName, e.CommandArgument), CrmImageTrace.Sw.Info); 

            // Only the DeleteImage command is handled; every other command name is ignored.
            if (e.CommandName == "DeleteImage")
                DeleteImage(e.CommandArgument.ToString());

            return;
        }
       
        public override void Page_PreInit(object sender, System.EventArgs e)
        {
            // Under CRM the add button text and the URL of the add page are assigned before
            // base.Page_PreInit runs, so they are already set when it executes.
            if (IsUnderCRM)
            {
                AddText = "ADD";
                AddUrl = ZenreNo.Settings.Config.ModulesPath + "/CRMImageBook/CRMImageBookAdd.aspx";
            }
            base.Page_PreInit(sender, e);
        }
        #region Web Form Designer generated code
        
        /// <summary>
        /// OnInit
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Event handlers are attached before base.OnInit, so they are in place before the Load
            // event fires.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Load += new System.EventHandler(this.Page_Load);
            dlPictures.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.CRMImageBook_ItemDataBound);
            pgPictures.OnMove += new System.EventHandler(this.Page_Changed);
            dlPictures.ItemCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.dlPictures_ItemCommand);
        }
        #endregion
    }
}
