/*
 * Shows a paged, sortable, category-filtered gallery of image records in a DataList, and lets
 * users delete an image. Page_Load reads the layout settings and query-string options on first
 * load. Every request and every combo, pager or delete event then ends in BindData. BindData asks
 * CRMImageDB for one page and drives the ItemDataBound handler, which builds a CRMImageItem per
 * row. Each built item is held back until the next row arrives, so it can be given the ids of both
 * neighbours before it is added and given tooltips. Sort key, sort direction and category filter
 * survive postbacks in ViewState. Deletion removes the database row, then the CRM entity and the
 * image files, and rebinds.
 */
namespace ZenreNo.PageModules.CRMImage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;
    using ZenreNo.Security;
    using ZenreNo.UI;
    using ZenreNo.UI.WebControls;
    using ZenreNo.CRMWrapper;
    using ZenreNo.CRMWrapper.CRMImage;
    using ZenreNo.Configuration;
    using ZenreNo.Helpers;
    using ZenreNo.CRMWrapper.Design;
    using ZenreNo.Settings;


    // Telerik
    using Telerik.Web.UI;
    using ZenreNo.CRMImage;
    using ZenreNo.CRMImage.UI.WebControls;
    using ZenreNo.Settings.CRMImage;

    /// <summary>
    ///		Summary description for CRMImage.
    /// </summary>
    public class CRMImage : ZenreNo.CRMImage.UI.WebControls.PortalCrmImageModuleControl
    {
        protected RadFormDecorator FormDecorator1;
        protected ScriptManagerProxy SCMPCRMImage;
        protected RadToolTipManager RadToolTipManager1;
        protected RadDockLayout RadDockLayout1;
        protected RadDock GridDock;
        protected Literal Literal2;
        protected RadComboBox RadComboCat;
        protected Literal Literal3;
        protected RadComboBox RadComboSort;
        protected RadComboBox RadComboDir;
        /// <summary>
        /// Renders the current page of image rows; its layout comes from module settings in
        /// Page_Load, and each row's content is a CRMImageItem added during binding.
        /// </summary>
        protected DataList dlPictures;
        /// <summary>
        /// Pager holding the current page number, the records per page and the total record count
        /// that BindData and DeleteImage read and update.
        /// </summary>
        protected Paging pgPictures;
        protected RadAjaxManagerProxy RAMPCRMImage;

        /// <summary>
        /// Total number of records over all pages, taken from the RecordCount column of the first
        /// bound row and copied into pgPictures.RecordCount; reset to 0 by each BindData.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// CRMImageItem built for the last bound row and not yet added to the page; it waits for
        /// the next row so it can receive that row's id as NextImageDBID.
        /// </summary>
        private CRMImageItem PrevCRMImgItem;
        /// <summary>
        /// DataListItem that PrevCRMImgItem belongs to; always set together with PrevCRMImgItem so
        /// the pending item is added to its own row.
        /// </summary>
        private DataListItem PrevItem;

        /// <summary>
        /// Running display number passed to each CRMImageItem; BindData sets its start from the
        /// page number so numbering continues across pages.
        /// </summary>
        private int imageItemID = 1;
        /// <summary>
        /// ImageId of the row bound just before the current one, or empty at the start of a page;
        /// used for both the previous link of the current item and the next link of the pending
        /// one.
        /// </summary>
        private string _PreviousImageDBID = string.Empty;
        /// <summary>
        /// Cached path of the layout control, built lazily by layoutModule.
        /// </summary>
        private string _layoutModule = string.Empty;
        /// <summary>
        /// Cached album folder path, built lazily by AlbumPath.
        /// </summary>
        private string _AlbumPath = string.Empty;
        /// <summary>
        /// Constructor does no setup beyond verbose tracing; all state is initialised by field
        /// initialisers and the page life cycle.
        /// </summary>
        public CRMImage()
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage Ctor BEG.", CrmImageTrace.Sw.Info);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage Ctor END.", CrmImageTrace.Sw.Info);
        }

        #region PortalCrmImageModuleControl method implementations

        /// <summary>
        /// Fixed identifier of this module type; the same Guid is returned on every get.
        /// </summary>
        public override Guid GuidID
        {
            get { return new Guid("{D76D2022-5C9F-4923-B187-A65D9DC04A06}"); }
        }

        public override bool DependsFromCustomCrmEntities
        {
            get { return true; }
        }

        /// <summary>
        /// A new list is built on every get, so callers may change it without affecting later
        /// calls; it names the single custom entity adn_image at version 1.0.
        /// </summary>
        public override SortedList<string, string> RelatedCustomEntities
        {
            get
            {
                SortedList<string, string> customEntities = new SortedList<string, string>();
                customEntities.Add("adn_image",                 "1.0");
                return customEntities;
            }
        }

        public override string ExtendedResourcesGroup
        {
            get { return "CRMIMAGE"; }
        }

        /// <summary>
        /// Hands the module settings and this control to a CRMImageSI instance, which becomes the
        /// module's initializer.
        /// </summary>
        public override void InitPortalModuleControl(ModuleSettingsDictionary bSettings)
        {
            PortalModuleInitializer = new CRMImageSI(bSettings, this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Path of the user control used to render each image, made of the modules path, the
        /// CRMImage layout folder and the THUMBNAILLAYOUT setting; computed once per control
        /// instance.
        /// </summary>
        public string layoutModule
        {
            get
            {
                if (string.IsNullOrEmpty(_layoutModule))
                {
                    // The setting value is appended as is, so it must name a control file inside
                    // the Layout folder for Page.LoadControl to succeed.
                    _layoutModule = Config.ModulesPath + "/CRMImage/Layout/" + Settings["THUMBNAILLAYOUT"].Value;
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                      "[V]CRMImage layoutModule GET cached: {0}",
                                                      _layoutModule)
                                                      , CrmImageTrace.Sw.Info);
                }
                return _layoutModule;
            }
        }

        /// <summary>
        /// Folder holding the image files, computed once per control instance.
        /// </summary>
        public string AlbumPath
        {
            get
            {
                if (string.IsNullOrEmpty(_AlbumPath))
                {
                    // When the module's CUSTOM_ALBUMPATH setting is true the module's own
                    // ALBUMPATH is used; otherwise the portal-wide ALBUMPATH custom setting is
                    // used.
                    if (Settings["CUSTOM_ALBUMPATH"].ToBool())
                    {
                        _AlbumPath = Settings["ALBUMPATH"].FullPath;
                    }
                    else
                    {
                        _AlbumPath = portalSettings.CustomSettings["ALBUMPATH"].FullPath;
                    }
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                      "[V]CRMImage AlbumPath GET cached: {0}",
                                                      _AlbumPath)
                                                      , CrmImageTrace.Sw.Info);
                }
                return _AlbumPath;
            }
        }

        /// <summary>
        /// Column used to order images, kept in ViewState so it survives postbacks; defaults to
        /// ImageId and is only set from values that IsSortKey accepts.
        /// </summary>
        public string SortKey
        {
            get
            {
                object o = ViewState["SortKey"];
                if (o == null)
                {
                    ViewState["SortKey"] = o = "ImageId";
                }
                return (string)o;
            }
            set
            {
                ViewState["SortKey"] = value;
            }
        }

        /// <summary>
        /// Sort direction appended after SortKey in the order expression, kept in ViewState;
        /// defaults to ASC.
        /// </summary>
        public string SortDir
        {
            get
            {
                object o = ViewState["SortDir"];
                if (o == null)
                {
                    ViewState["SortDir"] = o = "ASC";
                }
                return (string)o;
            }
            set
            {
                ViewState["SortDir"] = value;
            }
        }

        /// <summary>
        /// Category filter kept in ViewState; the default -1 matches the All categories entry that
        /// FillCatCombo inserts.
        /// </summary>
        public int CatFilter
        {
            get
            {
                object o = ViewState["CatFilter"];
                if (o == null)
                {
                    ViewState["CatFilter"] = o = -1;
                }
                return (int)o;
            }
            set
            {
                ViewState["CatFilter"] = value;
            }
        }

        #endregion


        #region Page_Load
        /// <summary>
        /// Applies settings and query-string options only on the first request, because on
        /// postbacks the DataList, pager and ViewState already carry them; binding runs on every
        /// request.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            string qsParameter;
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage Page_Load IsPostBack: {0}, IsInAsyncPostBack: {1}, PageNumber: {2}.",
                                              IsPostBack,
                                              IsInAsyncPostBack,
                                              pgPictures.PageNumber),
                                              CrmImageTrace.Sw.Info);
            // Missing settings fall back to repeat direction 1, one column and 10 pictures per
            // page; int.Parse throws if a present setting is not a whole number.
            if (!IsPostBack)
            {
                //REPEATDIRECTION
                dlPictures.RepeatDirection = (RepeatDirection)(Settings.ContainsKey("REPEATDIRECTION") ? int.Parse(Settings["REPEATDIRECTION"].Value) : 1);
                //REPEATCOLUMNS
                dlPictures.RepeatColumns = Settings.ContainsKey("REPEATCOLUMNS") ? int.Parse(Settings["REPEATCOLUMNS"].Value) : 1;
                //PICTURESPERPAGE
                pgPictures.RecordsPerPage = Settings.ContainsKey("PICTURESPERPAGE") ? int.Parse(Settings["PICTURESPERPAGE"].Value) : 10;

                // Query-string CatId, SortKey and PageNum let a link open the gallery on a given
                // category, order and page; CatId and PageNum must be numeric or int.Parse throws.
                qsParameter = Request.QueryString["CatId"];
                if (!string.IsNullOrEmpty(qsParameter))
                {
                    CatFilter = int.Parse(qsParameter.ToString());
                }

                qsParameter = Request.QueryString["SortKey"];
                // The requested sort key is ignored unless IsSortKey accepts it, so SortKey keeps
                // its ViewState value or the ImageId default.
                if (!string.IsNullOrEmpty(qsParameter) && IsSortKey(qsParameter))
                {
                    SortKey = qsParameter.ToString();
                }

                qsParameter = Request.QueryString["PageNum"];
                if (!string.IsNullOrEmpty(qsParameter))
                {
                    pgPictures.PageNumber = int.Parse(qsParameter.ToString());
                }

                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                              "[V]CRMImage Page_Load CatFilter: {0}, SortKey: {1}, PageNumber: {2}.",
                                                              CatFilter,
                                                              SortKey,
                                                              pgPictures.PageNumber),
                                                              CrmImageTrace.Sw.Info);
                // Filled after CatFilter is read from the query string so the combo shows the
                // requested category as selected.
                FillCatCombo();
            }
            // Binds with the page number from the pager, which was set from PageNum above on the
            // first request.
            BindData(pgPictures.PageNumber);
        }

        /// <summary>
        /// Loads the adn_category pick list of adn_image into the category combo, with an All
        /// categories entry at the top.
        /// </summary>
        private void FillCatCombo()
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage FillCatCombo BEG.", CrmImageTrace.Sw.Info);
            ArrayList categories = GetPickListArray("adn_category", "adn_image");
            // The -1 value of this entry is the same as the CatFilter default, so no filter shows
            // as All categories.
            CrmListInt AllCategory = new CrmListInt("All categories", -1);
            categories.Insert(0, AllCategory);
            RadComboCat.DataSource = categories;
            RadComboCat.DataValueField = "val";
            RadComboCat.DataTextField = "name";
            RadComboCat.DataBind();
            // Selects the entry whose value matches the current filter, converted to string to
            // compare with the bound values.
            RadComboCat.SelectedValue = CatFilter.ToString();
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                          "[V]CRMImage FillCatCombo END Count: {0}, CatFilter: {1}.",
                                                          categories.Count,
                                                          CatFilter),
                                                          CrmImageTrace.Sw.Info);
        }
        #endregion

        #region Page_Changed
        /// <summary>
        /// Handles the pager's move event; the DataList's controls are cleared before rebinding the
        /// page now held by pgPictures.
        /// </summary>
        private void Page_Changed(Object sender, EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage Page_Changed BEG PageNumber: {0}.",
                                              pgPictures.PageNumber),
                                              CrmImageTrace.Sw.Info);

            dlPictures.Controls.Clear();
            BindData(pgPictures.PageNumber);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage Page_Changed END.",
                                CrmImageTrace.Sw.Info);

        }
        #endregion

        /// <summary>
        /// Only the DeleteImage command is handled; its argument is the image id, which DeleteImage
        /// parses as an int.
        /// </summary>
        private void dlPictures_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage dlPictures_ItemCommand BEG CommandName: {0}, CommandArgument: {1}",
                                              e.CommandName,
                                              e.CommandArgument)
                                              ,CrmImageTrace.Sw.Info);
            if (e.CommandName == "DeleteImage")
            {
                DeleteImage(e.CommandArgument.ToString());
            }

            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage dlPictures_ItemCommand END CommandName: {0}, CommandArgument: {1}",
                                              e.CommandName,
                                              e.CommandArgument)
                                              , CrmImageTrace.Sw.Info);

        }

        #region RadCombo events
        /// <summary>
        /// Stores the chosen direction and rebinds the current page with the new order.
        /// </summary>
        private void RadComboDir_SelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage RadComboDir_SelectedIndexChanged Value: {0}",
                                              e.Value)
                                              ,CrmImageTrace.Sw.Info);
            SortDir = e.Value;
            BindData(pgPictures.PageNumber);
        }

        /// <summary>
        /// A value that IsSortKey rejects leaves SortKey unchanged, but the current page is still
        /// rebound.
        /// </summary>
        private void RadComboSort_SelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage RadComboSort_SelectedIndexChanged Value: {0}",
                                              e.Value)
                                              , CrmImageTrace.Sw.Info);
            if (IsSortKey(e.Value))
            {
                SortKey = e.Value;
            }
            BindData(pgPictures.PageNumber);
        }

        /// <summary>
        /// Accepts ImageId, the default key, or any value that is an item of the sort combo; for
        /// example a query-string SortKey of Caption is used only if the combo has an item with
        /// that value.
        /// </summary>
        private bool IsSortKey(string key)
        {
            return key == "ImageId" || RadComboSort.FindItemByValue(key) != null;
        }

        /// <summary>
        /// The combo value must be numeric, which holds for the val fields bound in FillCatCombo.
        /// </summary>
        private void RadComboCat_SelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage RadComboCat_SelectedIndexChanged Value: {0}",
                                              e.Value)
                                              , CrmImageTrace.Sw.Info);
            CatFilter = int.Parse(e.Value);
            // Reset in order to always start from the beginning
            pgPictures.PageNumber = 1;
            BindData(pgPictures.PageNumber);
        }
        #endregion

        #region DataList events
        /// <summary>
        /// Gives each DataList item the fixed ID Itm_ plus its index, so child ClientIDs are the
        /// same each time the list is built and the tooltips and AJAX settings keyed on them keep
        /// matching; header and footer items get Itm_-1.
        /// </summary>
        private void dlPictures_ItemCreated(object sender, DataListItemEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage dlPictures_ItemCreated BEG IsUnderCRM: {0}, IsInAsyncPostBack: {1}, ItemIndex: {2}, Item.ItemType: {3}, Item.ID: {4}, Item.HasControls: {5}.",
                                              IsUnderCRM,
                                              IsInAsyncPostBack,
                                              e.Item.ItemIndex,
                                              e.Item.ItemType,
                                              e.Item.ID,
                                              e.Item.HasControls())
                                              ,CrmImageTrace.Sw.Info);

            // The ID is set when the item is created, before any child control has been added to
            // it.
            e.Item.ID = String.Format("Itm_{0}", e.Item.ItemIndex);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage dlPictures_ItemCreated END Item.ID: {0}.",
                                              e.Item.ID)
                                              , CrmImageTrace.Sw.Info);
        }

        /// <summary>
        /// Adds tooltips and client behaviour to one CRMImageItem; it is called only after the item
        /// has been placed in its DataListItem, so the ClientIDs read here include the item's final
        /// naming containers.
        /// </summary>
        private void AddToolTipImage(CRMImageItem ImgItem)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage AddToolTipImage BEG ImgItem.ID: {0}, ClientID: {1}.",
                                              ImgItem.ID,
                                              ImgItem.ClientID)
                                              , CrmImageTrace.Sw.Info);
            // The image is registered with RadToolTipManager1 by its ClientID, with the modified
            // image URL as the value passed with it.
            Image img = (Image)ImgItem.FindControl("CrmImg");
            if (!Object.Equals(img, null))
            {
                string url = ImgItem.imageModifiedSrc;
                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[V]CRMImage AddToolTipImage img.ClientID: {0}, url: {1}.",
                                                  img.ClientID,
                                                  url), CrmImageTrace.Sw.Info);

                RadToolTipManager1.TargetControls.Add(img.ClientID, url, true);
            }
            // The delete button gets a localized client-side confirmation, a tooltip naming the
            // image caption and AJAX settings.
            ImageButton BtnDelImage = (ImageButton)ImgItem.FindControl("BtnDelImage");
            if (!Object.Equals(BtnDelImage, null))
            {
                string confirmTitle = LocalizeHelper.Localize("CONFIRM_DELETE", "Confirm Delete");
                string okButtonText = LocalizeHelper.Localize("DELETE", "Delete");
                ADNPage.setClientConfirmAttributes(BtnDelImage, confirmTitle, okButtonText);

                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", BtnDelImage.ID);
                tt.IsClientID = true;
                tt.TargetControlID = BtnDelImage.ClientID;
                tt.Position = ToolTipPosition.BottomRight;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                // Each tooltip is inserted into the target's parent at the target's own index, so
                // it sits just before the control it describes.
                BtnDelImage.Parent.Controls.AddAt(BtnDelImage.Parent.Controls.IndexOf(BtnDelImage), tt);
                tt.Text = String.Format("Delete {0}", ImgItem.imageCaption);

                ((ADNPage)Page).AddAjaxSetting(BtnDelImage, ((ADNPage)Page).LoadedModules[ModuleID]); ;

                // Adding the tooltip manager as an AJAX target of the delete button lets it be
                // refreshed together with the module, since BindData clears and refills its target
                // list after a delete.
                if (RadToolTipManager1 != null)
                {
                    ((ADNPage)Page).AddAjaxSetting(BtnDelImage, RadToolTipManager1);
                }
            }

            // Edit, caption, category and description controls are optional in the layout; each
            // gets a tooltip only when FindControl finds it.
            Control imgEdit = ImgItem.FindControl("ImgEdit");
            if (!Object.Equals(imgEdit, null))
            {
                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", imgEdit.ID);
                tt.TargetControlID = imgEdit.ClientID;
                tt.IsClientID = true;
                tt.Position = ToolTipPosition.BottomRight;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                imgEdit.Parent.Controls.AddAt(imgEdit.Parent.Controls.IndexOf(imgEdit), tt);
                tt.Text = String.Format("Edit {0}", ImgItem.imageCaption);
            }

            Control imgCaption = ImgItem.FindControl("imgCaption");
            // The caption tooltip shows the short description and is skipped when that description
            // is empty.
            if (!Object.Equals(imgCaption, null) && ImgItem.imageShortDescription != string.Empty)
            {
                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", imgCaption.ID);
                tt.TargetControlID = imgCaption.ClientID;
                tt.IsClientID = true;
                tt.Position = ToolTipPosition.Center;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                imgCaption.Parent.Controls.AddAt(imgCaption.Parent.Controls.IndexOf(imgCaption), tt);
                tt.Text = ImgItem.imageShortDescription;
            }

            // The category tooltip shows the category name: the item's category value is matched
            // against the values in RadComboCat, and if no item matches, the tooltip has no text.
            Control imgCategory = ImgItem.FindControl("imgCategory");
            if (!Object.Equals(imgCategory, null))
            {
                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", imgCategory.ID);
                tt.TargetControlID = imgCategory.ClientID;
                tt.IsClientID = true;
                tt.Position = ToolTipPosition.Center;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                imgCategory.Parent.Controls.AddAt(imgCategory.Parent.Controls.IndexOf(imgCategory), tt);
                string cat = ImgItem.imageCategory;
                foreach (RadComboBoxItem item in RadComboCat.Items)
                {
                    if (item.Value == cat)
                    {
                        tt.Text = item.Text;
                        break;
                    }
                }
            }

            // Both description tooltips repeat their own description text and are skipped when it
            // is empty.
            Control imgShortDescription = ImgItem.FindControl("imgShortDescription");
            if (!Object.Equals(imgShortDescription, null) && ImgItem.imageShortDescription != string.Empty)
            {
                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", imgShortDescription.ID);
                tt.TargetControlID = imgShortDescription.ClientID;
                tt.IsClientID = true;
                tt.Position = ToolTipPosition.Center;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                imgShortDescription.Parent.Controls.AddAt(imgShortDescription.Parent.Controls.IndexOf(imgShortDescription), tt);
                tt.Text = ImgItem.imageShortDescription;
            }

            Control imgLongDescription = ImgItem.FindControl("imgLongDescription");
            if (!Object.Equals(imgLongDescription, null) && ImgItem.imageLongDescription != string.Empty)
            {
                RadToolTip tt = new RadToolTip();
                tt.ID = String.Format("tt_{0}", imgLongDescription.ID);
                tt.TargetControlID = imgLongDescription.ClientID;
                tt.IsClientID = true;
                tt.Position = ToolTipPosition.Center;
                tt.RelativeTo = ToolTipRelativeDisplay.Element;
                tt.ContentScrolling = ToolTipScrolling.Default;
                imgLongDescription.Parent.Controls.AddAt(imgLongDescription.Parent.Controls.IndexOf(imgLongDescription), tt);
                tt.Text = ImgItem.imageLongDescription;

            }

        }

        /// <summary>
        /// Builds a CRMImageItem for each bound row but adds the item of the previous row instead,
        /// one step behind, because an item can be completed only once the next row's ImageId is
        /// known. BindData adds the last pending item after DataBind returns.
        /// </summary>
        private void CRMImage_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage CRMImage_ItemDataBound BEG IsUnderCRM: {0}, IsInAsyncPostBack: {1}, ItemIndex: {2}, Item.ItemType: {3}, Item.ID: {4}, Item.HasControls: {5}.",
                                              IsUnderCRM,
                                              IsInAsyncPostBack,
                                              e.Item.ItemIndex,
                                              e.Item.ItemType,
                                              e.Item.ID,
                                              e.Item.HasControls())
                                              , CrmImageTrace.Sw.Info);

            try
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[V]CRMImage CRMImage_ItemDataBound LoadControl: {0}.",
                                                  layoutModule)
                                                  , CrmImageTrace.Sw.Info);
                // Loads a new instance of the layout control from layoutModule for every row.
                CRMImageItem ImgItem = (CRMImageItem)Page.LoadControl(layoutModule);
                DbDataRecord item = (DbDataRecord)e.Item.DataItem;
                // The row is read as a DbDataRecord because the DataList is bound to a
                // SqlDataReader; imageItemID is post-incremented, so on page 3 with 10 per page
                // the rows get 21, 22 and so on.
                ImgItem.BindFromDB(item, AlbumPath, imageItemID++, IsEditable, IsDeletable, RequestEntityTypename, EntityName, ModuleID, e.Item.ItemIndex, pgPictures.PageNumber, CatFilter, SortKey);
                // The total count is read from the first row only; later rows skip the read while
                // rowCount is nonzero.
                if (rowCount == 0)
                {
                    rowCount = (int)item["RecordCount"];
                }
                // The first row of a page gets no previous link, because BindData resets
                // _PreviousImageDBID before binding; links never cross page boundaries.
                if (_PreviousImageDBID != string.Empty)
                {
                    ImgItem.AddMetadataElement("PreviousImageDBID", _PreviousImageDBID);
                }
                // From here _PreviousImageDBID holds this row's id, which is both the next link of
                // the pending item and the previous link of the following row.
                _PreviousImageDBID = (item["ImageId"]).ToString();

                // With rows A, B, C: binding B completes A with Next=B and adds it; binding C
                // completes B; C remains pending for BindData.
                if (PrevCRMImgItem != null)
                {
                    PrevCRMImgItem.AddMetadataElement("NextImageDBID", _PreviousImageDBID);
                    // Added to its DataListItem before DataBind and AddToolTipImage so that
                    // binding and ClientIDs work inside the final control tree.
                    PrevItem.Controls.Add(PrevCRMImgItem);
                    PrevCRMImgItem.DataBind();
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                      "[V]CRMImage CRMImage_ItemDataBound PrevCRMImgItem added to PrevItem.ID: {0}.",
                                                      PrevItem.ID)
                                                      , CrmImageTrace.Sw.Info);
                    AddToolTipImage(PrevCRMImgItem);
                }
                // The current item becomes the pending one, remembered together with its row.
                PrevCRMImgItem = ImgItem;
                PrevItem = e.Item;

            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage CRMImage_ItemDataBound ex : {0}.",
                                                 ex)
                                                 , CrmImageTrace.Sw.Info);
                // Errors are traced and rethrown, so a bad layout path or row stops the whole
                // bind.
                throw;
            }

            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage CRMImage_ItemDataBound END.", CrmImageTrace.Sw.Info);
        }
        #endregion

        /// <summary>
        ///	This routine will retrieve the records from the database and then 
        ///	bind them to the DataList
        /// </summary>
        private void BindData(int page)
        {
            
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage BindData BEG Page: {0}, RecordsPerPage: {1}, IsInAsyncPostBack: {2}, IsUnderCRM: {3}.",
                                              page,
                                              pgPictures.RecordsPerPage,
                                              IsInAsyncPostBack,
                                              IsUnderCRM)
                                              , CrmImageTrace.Sw.Info);

            SqlDataReader MyDataReader = null;

            // Numbering starts after all earlier pages: page 1 starts at 1, and page 3 with 10 per
            // page starts at 21.
            imageItemID = 1 + pgPictures.RecordsPerPage * (page - 1);
            rowCount = 0;
            // The image library id comes from the IMAGE_IMAGELIBID module setting.
            int lib = Settings["IMAGE_IMAGELIBID"].ToInt();
            try
            {
                CRMImageDB cmdSample = new CRMImageDB();
                // Requests one page of the chosen library, filtered by CatFilter, with the order
                // expression built as key and direction, for example ImageId ASC.
                MyDataReader = cmdSample.GetAllCRMImagesPagedEx(lib, page, pgPictures.RecordsPerPage, CatFilter, SortKey + " " + SortDir);
                // When no reader is returned nothing is bound, and the pager's record count keeps
                // its previous value.
                if (MyDataReader != null)
                {
                    // The chaining state and the tooltip targets are reset so nothing from an
                    // earlier bind in the same request leaks into this one.
                    _PreviousImageDBID = string.Empty;
                    PrevCRMImgItem = null;
                    PrevItem = null;
                    RadToolTipManager1.TargetControls.Clear();
                    dlPictures.DataSource = MyDataReader;
                    dlPictures.DataKeyField = "ImageId";
                    dlPictures.DataBind();
                    // Adds the last row's item, which the ItemDataBound handler leaves pending; it
                    // gets no NextImageDBID because no row follows on this page.
                    if (PrevCRMImgItem != null)
                    {
                        PrevItem.Controls.Add(PrevCRMImgItem);
                        PrevCRMImgItem.DataBind();
                        if (CrmImageTrace.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                                      "[V]CRMImage BindData PrevCRMImgItem added to PrevItem.ID: {0}.",
                                                                      PrevItem.ID)
                                                                      , CrmImageTrace.Sw.Info);
                        AddToolTipImage(PrevCRMImgItem);
                    }

                    // An empty page leaves rowCount at 0, so the pager records no images.
                    pgPictures.RecordCount = rowCount;
                    if (CrmImageTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                      "[V]CRMImage BindData RecordCount: {0}.",
                                                      rowCount)
                                                      , CrmImageTrace.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage BindData ex: {0}",
                                                 ex)
                                                 , CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                // The reader is closed on success and on error alike.
                if (MyDataReader != null) MyDataReader.Close();
            }

            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage BindData END rowCount: {0}.",
                                              rowCount)
                                              , CrmImageTrace.Sw.Info);
        }


        /// <summary>
        /// Deletes one image by id, doing nothing unless the module is deletable. The database row
        /// is removed first and any failure there is rethrown, so nothing else is removed. The CRM
        /// entity and the two files are then removed, and their failures are only traced.
        /// </summary>
        private void DeleteImage(string arg)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage DeleteImage args: {0}, IsDeletable: {1}",
                                              arg,
                                              IsDeletable)
                                              , CrmImageTrace.Sw.Info);

            if (IsDeletable == false) {
                return;
            }
            SqlDataReader MyDataReader = null;
            CRMImageDB cmdSample = new CRMImageDB();
            int id = int.Parse(arg);
            // The directory separator is appended so the file names read from the metadata can be
            // joined by plain concatenation.
            string absoluteAlbumPath = Server.MapPath(AlbumPath) + System.IO.Path.DirectorySeparatorChar;
            string modifiedFilename = string.Empty;
            string thumbnailFilename = string.Empty;
            Guid CrmImageId = Guid.Empty;
            try
            {
                // Reads the image record to learn its CRM id and the modified and thumbnail file
                // names from its metadata XML; if no row is found these stay empty.
                MyDataReader = cmdSample.GetCRMImage(id);
                if (MyDataReader.Read())
                {
                    CrmImageId = (Guid)MyDataReader["CrmImageId"];
                    ZenreNo.CRMImage.UI.ImageMetaData docAddress = new ZenreNo.CRMImage.UI.ImageMetaData();
                    docAddress.LoadXml((string)MyDataReader["MetadataXml"]);
                    modifiedFilename = docAddress.GetMetadata("ModifiedFilename");
                    thumbnailFilename = docAddress.GetMetadata("ThumbnailFilename");
                }
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage DeleteImage ex :{0}",
                                                 ex)
                                                 , CrmImageTrace.Sw.Info);
                throw;
            }
            finally
            {
                if (MyDataReader != null) MyDataReader.Close();
            }

            try
            {
                // Removing the row must succeed before any CRM or file cleanup starts.
                cmdSample.DeleteCRMImage(id);
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage DeleteImage ex :{0}",
                                                 ex)
                                                 , CrmImageTrace.Sw.Info);
                throw;
            }

            // The CRM entity is deleted only when the record had a CRM id; Guid.Empty means there
            // is none.
            if (CrmImageId != Guid.Empty)
            {
                try
                {
                    // Get an instance to the dynamic entity proxy and removes it from CRM
                    ADNDynImage crmImageEntity = new ADNDynImage(Security.PortalSecurity.Wrapper, CrmImageId);
                    crmImageEntity.Delete();
                }
                catch (Exception ex)
                {
                    //Nothing that the user has to know so far, just internal logging for now.
                    if (CrmImageTrace.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                      "[E]CRMImage DeleteImage Delete TELVELORDynImage ex :{0}",
                                                      ex)
                                                      , CrmImageTrace.Sw.Info);
                }
            }
            // Both files are deleted in one try, so a failure on the modified file skips the
            // thumbnail deletion; any error is only traced.
            try
            {
                File.Delete(absoluteAlbumPath + modifiedFilename);
                File.Delete(absoluteAlbumPath + thumbnailFilename);

            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage DeleteImage Error deleting physical files ex :{0}",
                                                  ex)
                                                  , CrmImageTrace.Sw.Info);
                // Not that relevant. just log it
            }
            // The page number is kept from before the count is lowered, so the check below can
            // tell whether the current page has disappeared.
            int oldPgNumber = pgPictures.PageNumber;
            pgPictures.RecordCount--;
            // The test uses <, so the page number drops only when the current page no longer
            // exists after the delete.
            if (pgPictures.PageCount < oldPgNumber)
            {
                pgPictures.PageNumber--;
                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[V]CRMImage DeleteImage oldPgNumber: {0}, PageNumber: {1}",
                                                  oldPgNumber,
                                                  pgPictures.PageNumber)
                                                  , CrmImageTrace.Sw.Info);
            }
            // Rebinds on the possibly lowered page number, which also rebuilds the neighbour links
            // and tooltips.
            BindData(pgPictures.PageNumber);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage DeleteImage END", CrmImageTrace.Sw.Info);
        }

        /// <summary>
        /// Handles dock commands by tracing the command name and reading the DataList's selected
        /// item; it returns when none is selected.
        /// </summary>
        private void GridDock_Command(object sender, DockCommandEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMImage GridDock_Command BEG name: {0}.",
                                              e.Command.Name)
                                              , CrmImageTrace.Sw.Info);

            DataListItem selItem = dlPictures.SelectedItem;
            if (selItem == null)
                return;
        }

        /// <summary>
        /// AddText and AddUrl are set before the base handler runs, so they are already set when it
        /// executes; AddUrl points to CRMImageEdit.aspx under the modules path.
        /// </summary>
        public override void Page_PreInit(object sender, System.EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage Page_PreInit BEG.", CrmImageTrace.Sw.Info);
            AddText = "ADD";
            AddUrl = Config.ModulesPath + "/CRMImage/CRMImageEdit.aspx";
            base.Page_PreInit(sender, e);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage Page_PreInit END.", CrmImageTrace.Sw.Info);
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load, DataList, pager, combo and
        /// dock handlers are attached before those events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage OnInit BEG.", CrmImageTrace.Sw.Info);
            InitializeComponent();
            base.OnInit(e);
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]CRMImage OnInit END.", CrmImageTrace.Sw.Info);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                this.dlPictures.ItemCreated += new System.Web.UI.WebControls.DataListItemEventHandler(this.dlPictures_ItemCreated);
                this.dlPictures.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.CRMImage_ItemDataBound);
                this.dlPictures.ItemCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.dlPictures_ItemCommand);
                this.pgPictures.OnMove += new System.EventHandler(Page_Changed);
                this.Load += new System.EventHandler(this.Page_Load);
                this.RadComboDir.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.RadComboDir_SelectedIndexChanged);
                this.RadComboSort.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.RadComboSort_SelectedIndexChanged);
                this.RadComboCat.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.RadComboCat_SelectedIndexChanged);
                this.GridDock.Command += new Telerik.Web.UI.DockCommandEventHandler(GridDock_Command);
                this.RadDockLayout1.LoadDockLayout += new Telerik.Web.UI.DockLayoutEventHandler(DockWindowLayout_LoadDockLayout);
                this.RadDockLayout1.SaveDockLayout += new Telerik.Web.UI.DockLayoutEventHandler(DockWindowLayout_SaveDockLayout);
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMImage InitializeComponent ex: {0}.",
                                                  ex)
                                                  , CrmImageTrace.Sw.Info);
                throw;
            }
        }
        #endregion

    }
}
