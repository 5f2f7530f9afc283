/*
 * Renders a CRM entity's image book as a DataList of thumbnail user controls, with optional
 * paging. On Init the list and pager events are wired. On Load the control binds itself, chooses
 * the pager's page (taken from the query string when the request targets this book), registers
 * AJAX update settings and calls BindData. BindData fetches a SqlDataReader of images for
 * RequestEntityName and CRMEntId and binds it; for each row, ItemDataBound loads the layout
 * control, fills it from the record and attaches tooltips. The rowCount and imageItemID fields are
 * shared between BindData and the per-row handler, so BindData resets both before DataBind raises
 * the rows.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;

using System.Globalization;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZenreNo.Core;
using ZenreNo.Diagnostics;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.Settings;
using ZenreNo.Settings.CRMImage;

using Telerik.Web.UI;


using ZenreNo.Helpers;

namespace ZenreNo.CRMImage.UI.WebControls
{
    public class CRMImageBookItem : CRMImageItem
    {
        #region Variables
        /// <summary>
        /// Total number of images for the pager. BindData zeroes it, ItemDataBound fills it while
        /// rows bind, and BindData then copies it into pgPictures.RecordCount.
        /// </summary>
        private int rowCount;
        #endregion

        #region NEWProperty
        /// <summary>
        /// Copied onto DLItems.RepeatDirection each time BindData runs, so a change takes effect on
        /// the next bind.
        /// </summary>
        private RepeatDirection _RepeatDirection;
        public RepeatDirection RepeatDirection
        {
            get { return _RepeatDirection; }
            set { _RepeatDirection = value; }
        }

        /// <summary>
        /// Column count for the DataList, two unless set. Like RepeatDirection, it is applied in
        /// BindData.
        /// </summary>
        private int _RepeatColumns = 2;
        public int RepeatColumns
        {
            get { return _RepeatColumns; }
            set { _RepeatColumns = value; }
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks. It must be assigned before the first read:
        /// an absent key unboxes null and the cast throws.
        /// </summary>
        public int RecordsPerPage
        {
            get
            {
                return (int)this.ViewState["RecordsPerPage"];
            }
            set
            {
                this.ViewState["RecordsPerPage"] = value;
            }
        }

        /// <summary>
        /// Name of the thumbnail layout control file. It is appended to the layout folder path the
        /// first time layoutThumbnailModule is read.
        /// </summary>
        private string _ThumbnailLayout = string.Empty;
        public string ThumbnailLayout
        {
            get
            {
                return this._ThumbnailLayout;
            }
            set
            {
                this._ThumbnailLayout = value;
            }
        }

        /// <summary>
        /// Cache for layoutThumbnailModule. It stays empty until that property is first read.
        /// </summary>
        private string _layoutThumbnailModule = string.Empty;

        /// <summary>
        /// Read from the item metadata on each access; nothing is cached here.
        /// </summary>
        public string DBEntityName
        {
            get
            {
                return GetMetadata("DBEntityName");
            }
        }

        public string AttachedName
        {
            get
            {
                return GetMetadata("AttachedName");
            }
        }

        /// <summary>
        /// Lazily looked up by ID. If FindControl returns null, nothing is cached and the search
        /// runs again on the next access.
        /// </summary>
        private DataList _DLItems;
        public DataList DLItems
        {
            get
            {
                if (_DLItems == null)
                {
                    _DLItems = (DataList)this.FindControl("DLItems");
                }

                return _DLItems;
            }
        }

        /// <summary>
        /// Optional pager. Everywhere in this class a null pager means the whole image book is
        /// shown on one page.
        /// </summary>
        private Paging _pgPictures;
        public Paging pgPictures
        {
            get
            {
                if (_pgPictures == null)
                {
                    _pgPictures = (Paging)this.FindControl("pgPictures");
                }
                return _pgPictures;
            }
        }

        /// <summary>
        /// The book item as a whole never reports itself editable. Per-image edit rights come from
        /// the IsEditable metadata passed to each row.
        /// </summary>
        public override bool ImageIsEditable
        {
            get
            {
                return false;
            }
        }

        public override string StdArgString
        {
            get
            {
                // Builds the query string shared by imageEdit and imageView from eight metadata
                // values in a fixed order, with DBEntityName fifth. The values are inserted as
                // they are, without encoding.
                string ret = String.Format("ImageDBID={0}&ItemCrmID={1}&typename={2}&id={3}&mid={4}&DBEntityName={5}&PageNum={6}&ParentPageNum={7}",
                    GetMetadata("ImageDBID")
                    , GetMetadata("ItemCrmID")
                    , GetMetadata("RequestEntityName")
                    , GetMetadata("EntityID")
                    , GetMetadata("ModuleID")

                    , DBEntityName
                    , GetMetadata("PageNum")
                    , GetMetadata("ParentPageNum")
                );

                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]CRMImageBookItem StdArgString GET: {0}",
                        ret), CrmImageTrace.Sw.Info);
                }
            
                return ret;
            }

        }

        public override string imageEdit
        {
            get
            {
                // The edit page sits under the CRMImageBook modules folder, while the view page at
                // imageView sits under CRMImage. Both receive the same StdArgString arguments.
                return HttpUrlBuilder.BuildUrl(Settings.Config.ModulesPath + "/CRMImageBook/CRMImageBookEdit.aspx"
                    , StdArgString);
            }
        }

        public override string imageView
        {
            get
            {
                return HttpUrlBuilder.BuildUrl(Settings.Config.ModulesPath + "/CRMImage/CRMImageView.aspx"
                    , StdArgString);
            }
        }

        private string layoutThumbnailModule
        {
            get
            {
                // Built only while the cache is empty. Changing ThumbnailLayout after the first
                // read therefore has no effect on the path. An empty ThumbnailLayout still caches
                // a path ending in the Thumbnails folder.
                if (String.IsNullOrEmpty(_layoutThumbnailModule))
                {
                    _layoutThumbnailModule = Settings.Config.ModulesPath
                        + "/CRMImageBook/Layout/Thumbnails/" + ThumbnailLayout;

                    if (ModuleTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]CRMImage layoutModule: {0}"
                            , _layoutThumbnailModule), ModuleTraceSwitch.Sw.Info);
                    }
                }

                return _layoutThumbnailModule;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Load handler wired in InitializeComponent. It binds the control tree, sets up the pager,
        /// registers AJAX targets and then fills the list through BindData.
        /// </summary>
        private void CRMImageBookItem_Load(object sender, EventArgs e)
        {
            // Control.DataBind runs for this control and its children before BindData gives
            // DLItems its reader.
            DataBind();

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem CRMImageBookItem_Load IsPostBack: {0}, IsInAsyncPostBack: {1}, PageNumber: {2}.",
                    IsPostBack, ((ADNPage)this.Page).IsInAsyncPostBack,
                    pgPictures == null ? 0 : pgPictures.PageNumber), CrmImageTrace.Sw.Info);
            }

            if (pgPictures != null)
            {
                // The pager is given the ViewState page size on every load, so RecordsPerPage must
                // already be set at this point.
                pgPictures.RecordsPerPage = RecordsPerPage;

                string parentPageNum = Request.QueryString["PageNum"];
                string myItemCrmID = Request.QueryString["ItemCrmID"];
                // Is this CRMImageBookItem really the one we should page to?
                // PageNum is global to all CRMImageBookItems
                // but ItemCrmID is only defined in ChartForm or CRMImageBook
                if (!String.IsNullOrEmpty(parentPageNum)
                     && !String.IsNullOrEmpty(myItemCrmID) && GetMetadata("ItemCrmID") == myItemCrmID)
                {
                    // Int32.Parse throws on a non-numeric PageNum. For example, with PageNum=3 and
                    // a matching ItemCrmID, only this book jumps to page 3, and other books on the
                    // page keep their own pager state.
                    pgPictures.PageNumber = Int32.Parse(parentPageNum);
                }

            }

            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem CRMImageBookItem_Load DLItems null: {0}, type: {1}",
                    DLItems == null, GetType()), ModuleTraceSwitch.Sw.Info);
            }

            // Without DLItems nothing is bound at all. Both the list and the pager refresh the
            // module on AJAX requests, and the pager also refreshes the tooltip manager so
            // tooltips stay attached to the new items.
            if (DLItems != null)
            {
                ((ADNPage)Page).AddAjaxSetting(DLItems, ((ADNPage)Page).LoadedModules[ModuleID]);

                if (pgPictures != null)
                {
                    ((ADNPage)Page).AddAjaxSetting(pgPictures, ((ADNPage)Page).LoadedModules[ModuleID]);

                    if (RadToolTipManager1 != null)
                    {
                        ((ADNPage)Page).AddAjaxSetting(pgPictures, RadToolTipManager1);
                    }

                    BindData(pgPictures.PageNumber);
                }
                else
                {
                    // No pager: BindData(0) takes the unpaged query, and imageItemID starts at 1.
                    BindData(0);
                }
            }
        }

        /// <summary>
        /// Running number handed to each row's layout control. ItemDataBound post-increments it, so
        /// rows on one page are numbered consecutively.
        /// </summary>
        private int imageItemID = 1;
        /// <summary>
        /// Fetches the images for the given page and binds them to DLItems. ItemDataBound fires
        /// once per record during DLItems.DataBind. Errors are traced and rethrown, and the reader
        /// is always closed.
        /// </summary>
        private void BindData(int wpage)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem BindData BEG Page: {0}, RepeatColumns: {1}.",
                    wpage, RepeatColumns), CrmImageTrace.Sw.Info);
            }

            if (pgPictures != null && CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                  "[V]CRMImageBookItem BindData RecordsPerPage: {0}, pgPictures.RecordsPerPage: {1}.",
                  RecordsPerPage, pgPictures.RecordsPerPage), CrmImageTrace.Sw.Info);
            }

            // First number on the page. For example, with 6 records per page on page 3 the count
            // starts at 1 + 6 * 2 = 13. Without a pager it is always 1.
            imageItemID = pgPictures == null ? 1 : 1 + pgPictures.RecordsPerPage * (wpage - 1);
            // Must be reset before DataBind, because ItemDataBound either takes the total from the
            // first row or counts rows from this zero.
            rowCount = 0;

            SqlDataReader dr = null;
            try
            {
                DLItems.RepeatDirection = RepeatDirection;
                DLItems.RepeatColumns = RepeatColumns;

                CRMImageDB imgDB = new CRMImageDB();
                // With a pager, only the requested page is queried and each record carries a
                // RecordCount column. Without one, the full book is read.
                if (pgPictures != null)
                {
                    dr = imgDB.GetCRMImageBookFullPaged(wpage, pgPictures.RecordsPerPage, RequestEntityName, CRMEntId);
                }
                else
                {
                    dr = imgDB.GetCRMImageBookFull(RequestEntityName, CRMEntId);
                }

                DLItems.DataSource = dr;
                DLItems.DataBind();
                if (pgPictures != null)
                {

                    // Assigned after DataBind, because rowCount is only known once every row has
                    // passed through ItemDataBound.
                    pgPictures.RecordCount = rowCount;
                }
            }
            catch (Exception ex)
            {

                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]CRMImageBook BindData ex :{0}", ex), CrmImageTrace.Sw.Info);
                throw;

            }
            finally
            {
                if (dr != null)
                {
                    // The DataList reads the reader during DataBind, so it is closed only here,
                    // after binding has finished or failed.
                    dr.Close();
                }
            }
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem BindData END rowCount: {0}.",
                    rowCount), CrmImageTrace.Sw.Info);
            }


        }

        #endregion


        /// <summary>
        /// Handles only the DeleteImage command. It packs the request entity name, the CRM entity
        /// id and the row's argument as "name;id;argument" and bubbles a new CommandEventArgs up to
        /// parent controls to handle.
        /// </summary>
        private void DLItems_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem DLItems_ItemCommand CommandEventArgs CommandName: {0}, CommandArgument: {1}",
                    e.CommandName, e.CommandArgument), ModuleTraceSwitch.Sw.Info);
            }


            if (e.CommandName == "DeleteImage")
            {
                string cea = String.Format("{0};{1};{2}",
                                           RequestEntityName, CRMEntId, e.CommandArgument);
                CommandEventArgs cea2 = new CommandEventArgs(e.CommandName, cea);
                this.RaiseBubbleEvent(e.CommandSource, cea2);
            }
        }


        /// <summary>
        /// Cached after the first successful page-wide search. The setter can supply a manager
        /// directly and skip that search.
        /// </summary>
        private RadToolTipManager _RadToolTipManager1;
        public RadToolTipManager RadToolTipManager1
        {
            get
            {
                if (_RadToolTipManager1 == null)
                {
                    _RadToolTipManager1 = (RadToolTipManager) ZenreNo.Web.UI.ChildControlHelper.FindControlRecursive("RadToolTipManager1", this.Page);

                }
                
                return _RadToolTipManager1;
            }
            set { _RadToolTipManager1 = value; }
        }

        /// <summary>
        /// Attaches tooltips to the child controls that the layout control exposes under fixed IDs.
        /// Each absent control is skipped. It runs after the layout control joins the DataList
        /// item, so the ClientID values read here reflect its final place in the tree.
        /// </summary>
        private void AddToolTipImage(CRMImageItem ImgItem)
        {
          
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem AddToolTipImage BEG ImgItem.ID: {0}, ClientID: {1}.",
                    ImgItem.ID, ImgItem.ClientID), CrmImageTrace.Sw.Info);
            }

            Image img = (Image)ImgItem.FindControl("CrmImg");
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem AddToolTipImage img found: {0}, RadToolTipManager: {1}.",
                    !Object.Equals(img, null), !Object.Equals(RadToolTipManager1, null)), CrmImageTrace.Sw.Info);
            }

            // The image is registered as a target of the shared tooltip manager by client ID, with
            // the modified image URL as the target's value.
            if (!object.Equals(img, null) && RadToolTipManager1 != null)
            {

                string url = ImgItem.imageModifiedSrc;
                if (CrmImageTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]CRMImageBookItem AddToolTipImage img.ClientID: {0}, url: {1}.",
                        img.ClientID, url), CrmImageTrace.Sw.Info);
                }

                RadToolTipManager1.TargetControls.Add(img.ClientID, url, true);
                

            }
            
            ImageButton btn = (ImageButton)ImgItem.FindControl("BtnDelImage");
            if (!object.Equals(btn, null))
            {
                // Localized texts with English fallbacks, used for the client-side delete
                // confirmation.
                string title = LocalizeHelper.Localize("CONFIRM_DELETE", "Confirm Delete");
                string button1Text = LocalizeHelper.Localize("DELETE", "Delete");
                ((ADNPage)Page).setClientConfirmAttributes(btn, title, button1Text);

                RadToolTip rtt = new RadToolTip();
                // Tooltip IDs are the target's ID prefixed with "tt_". They stay distinct from
                // each other because the targets have different IDs.
                rtt.ID = String.Format("tt_{0}", btn.ID);

                rtt.IsClientID = true;
                rtt.TargetControlID = btn.ClientID;
             
                rtt.Position = ToolTipPosition.TopCenter;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                // Inserted at the button's index, so the tooltip comes just before the button
                // among its siblings and the button moves one position later.
                btn.Parent.Controls.AddAt(btn.Parent.Controls.IndexOf(btn), rtt);

                rtt.Text = String.Format("Delete {0}", ImgItem.imageCaption);

                ((ADNPage)Page).AddAjaxSetting(btn, ((ADNPage)Page).LoadedModules[ModuleID]);
                // A delete click refreshes the module on AJAX requests and, when present, the
                // tooltip manager.
                if (RadToolTipManager1 != null)
                {
                    ((ADNPage)Page).AddAjaxSetting(btn, RadToolTipManager1);
                }
            }

            // Image Edit
            Control ctrl = ImgItem.FindControl("ImgEdit");
            if (!object.Equals(ctrl, null))
            {
                RadToolTip rtt = new RadToolTip();
                rtt.ID = String.Format("tt_{0}", ctrl.ID);

                rtt.TargetControlID = ctrl.ClientID;
                rtt.IsClientID = true;

                rtt.Position = ToolTipPosition.TopCenter;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                ctrl.Parent.Controls.AddAt(ctrl.Parent.Controls.IndexOf(ctrl), rtt);

                rtt.Text = String.Format("Edit {0}", ImgItem.imageCaption);
            }
            
            // Image Caption
            ctrl = ImgItem.FindControl("imgCaption");
            // The caption's tooltip shows the short description, not the caption, and is left out
            // when that description is empty.
            if (!object.Equals(ctrl, null) && ImgItem.imageShortDescription != string.Empty)
            {
                RadToolTip rtt = new RadToolTip();
                rtt.ID = String.Format("tt_{0}", ctrl.ID);

                rtt.TargetControlID = ctrl.ClientID;
                rtt.IsClientID = true;

                rtt.Position = ToolTipPosition.BottomRight;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                ctrl.Parent.Controls.AddAt(ctrl.Parent.Controls.IndexOf(ctrl), rtt);

                rtt.Text = ImgItem.imageShortDescription;
            }

            // Image Category
            ctrl = ImgItem.FindControl("imgCategory");
            // The category tooltip is added whenever the control exists, even when the category
            // text is empty.
            if (!object.Equals(ctrl, null))
            {
                RadToolTip rtt = new RadToolTip();
                rtt.ID = String.Format("tt_{0}", ctrl.ID);

                rtt.TargetControlID = ctrl.ClientID;
                rtt.IsClientID = true;

                rtt.Position = ToolTipPosition.BottomRight;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                ctrl.Parent.Controls.AddAt(ctrl.Parent.Controls.IndexOf(ctrl), rtt);

                rtt.Text = ImgItem.imageCategoryText;
            }

            // Image shortDescription
            ctrl = ImgItem.FindControl("imgShortDescription");
            if (!object.Equals(ctrl, null) && ImgItem.imageShortDescription != string.Empty)
            {
                RadToolTip rtt = new RadToolTip();
                rtt.ID = String.Format("tt_{0}", ctrl.ID);

                rtt.TargetControlID = ctrl.ClientID;
                rtt.IsClientID = true;

                rtt.Position = ToolTipPosition.BottomRight;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                ctrl.Parent.Controls.AddAt(ctrl.Parent.Controls.IndexOf(ctrl), rtt);

                rtt.Text = ImgItem.imageShortDescription;
            }

            // Image longDescription
            ctrl = ImgItem.FindControl("imgLongDescription");
            // The long description gets a tooltip only when it is non-empty, in the same way as
            // the short description above.
            if (!object.Equals(ctrl, null) && ImgItem.imageLongDescription != string.Empty)
            {
                RadToolTip rtt = new RadToolTip();
                rtt.ID = String.Format("tt_{0}", ctrl.ID);

                rtt.TargetControlID = ctrl.ClientID;
                rtt.IsClientID = true;

                rtt.Position = ToolTipPosition.BottomRight;
                rtt.RelativeTo = ToolTipRelativeDisplay.Element;
                rtt.ContentScrolling = ToolTipScrolling.Auto;

                ctrl.Parent.Controls.AddAt(ctrl.Parent.Controls.IndexOf(ctrl), rtt);

                rtt.Text = ImgItem.imageLongDescription;
            }
        }

        /// <summary>
        /// Runs once per record while DLItems binds. It builds a layout control for the row, passes
        /// it the record and metadata, counts records for the pager, then adds the control to the
        /// item and attaches tooltips. Any exception is traced and rethrown.
        /// </summary>
        protected void DLItems_ItemDataBound(Object sender, DataListItemEventArgs e)
        {
            {
                try
                {
                    // When a DataList is bound to a data reader, each DataItem is a DbDataRecord
                    // for the current row.
                    DbDataRecord dr = (DbDataRecord)e.Item.DataItem;

                    if (ModuleTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]CrmImageBookItem DLItems_ItemDataBound LoadControl: '{0}'."
                            , layoutThumbnailModule), ModuleTraceSwitch.Sw.Info);
                    }

                    // Loads the user control at the cached layout path. The cast throws if that
                    // control is not a CRMImageBookImageItem.
                    CRMImageBookImageItem newLayout = (CRMImageBookImageItem)Page.LoadControl(layoutThumbnailModule);

                    // Boolean.Parse requires the metadata values to be "True" or "False"
                    // (case-insensitive). Any other value, or null, throws and aborts the bind.
                    bool isEditable = Boolean.Parse(GetMetadata("IsEditable"));
                    bool isDeletable = Boolean.Parse(GetMetadata("IsDeletable"));

                    string albumPath = GetMetadata("AlbumPath");


                    // imageItemID++ passes the current number and then advances it for the next
                    // row. The page number is 0 when there is no pager.
                    newLayout.BindFromDB(
                        dr,
                        albumPath,
                        imageItemID++,
                        isEditable,
                        isDeletable,
                        RequestEntityName,
                        EntityName,
                        ModuleID,
                        e.Item.ItemIndex,
                        pgPictures == null ? 0 : pgPictures.PageNumber, -1, "ASC"
                        );
                    // In paged mode the total comes from the RecordCount column of the first
                    // record read. In unpaged mode rows are simply counted, so the total equals
                    // the rows bound.
                    if (pgPictures != null)
                    {
                        if (rowCount == 0)
                        {
                            // The column must hold an int, or the unboxing cast throws. While it
                            // reads 0, the next row reads it again.
                            rowCount = (int)dr["RecordCount"];
                        }

                    }
                    else
                    {
                        rowCount++;
                    }
                    if (ModuleTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]CrmImageBookItem DLItems_ItemDataBound Metadata Version: {0}.",
                            Metadata.Version), ModuleTraceSwitch.Sw.Info);
                    }

                    // DisplayOrder must also be an int column, for the same unboxing reason.
                    newLayout.AddMetadataElement(
                        "DisplayOrder",
                        ((int)dr["DisplayOrder"]).ToString()
                        );

                    newLayout.AddMetadataElement(
                        "ItemCrmID",
                        GetMetadata("ItemCrmID")
                        );

                    newLayout.AddMetadataElement(
                        "ParentPageNum",
                        GetMetadata("ParentPageNum")
                        );



                    // The layout control is bound after its metadata elements are added, so its
                    // data-binding expressions can use them.
                    newLayout.DataBind();


                    // Added before AddToolTipImage so that the layout control's children have
                    // their final ClientID values when tooltips target them.
                    e.Item.Controls.Add(newLayout);

                    

                    AddToolTipImage(newLayout);

                }
                catch (Exception ex)
                {
                    if (ModuleTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[E]CRMImageBookItem DLItems_ItemDataBound ex: {0}",
                            ex), ModuleTraceSwitch.Sw.Info);
                    }
                    throw;

                }
            }

        }

        /// <summary>
        /// Pager move handler. It rebinds at the pager's new page number, and BindData restarts
        /// numbering and the record count for that page.
        /// </summary>
        private void Page_Changed(object sender, EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]CRMImageBookItem Page_Changed PageNumber: {0}.",
                    pgPictures.PageNumber), CrmImageTrace.Sw.Info);
            }

            BindData(pgPictures.PageNumber);
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit and looks up DLItems and pgPictures by ID.
        /// If they are not in the control tree yet, their handlers are never attached, and rows
        /// would bind without ItemDataBound and without the record count.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Raises Init after the handlers are attached, so the Load handler is already in place
            // when Load arrives.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.CRMImageBookItem_Load);
            if (DLItems != null)
            {
                this.DLItems.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.DLItems_ItemDataBound);
                this.DLItems.ItemCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.DLItems_ItemCommand);

                if (pgPictures != null)
                {
                    pgPictures.OnMove += new EventHandler(Page_Changed);
                }

            }
        }
        #endregion

    }
}
