/*
 * Builds a Telerik panel-bar navigation menu from the portal's authorized page list, and adds two
 * small controls that decide their own visibility on each request. RadPanelMenuNavigation fills
 * its Items in OnInit through InitData. InitData filters the top-level pages and hands each one to
 * AddMenuItem, which checks roles and walks the child pages through RecursePanelItem. The Load
 * handler then calls DataBind when AutoBind is set, and Rebind repeats the clear, build and bind
 * steps. The request's PortalSettings is read lazily and kept per control instance. CrmDiv hides
 * itself under CRM, and DemoMark shows itself only on demo pages, rendering localized or formatted
 * text.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Collections;
using System.Resources;
using System.Security.Principal;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Web.Configuration;

using Telerik.Web.UI;
using ZenreNo.Configuration;

using MenuHelper = ZenreNo.Helpers.MenuHelper;
using LocalizeHelper = ZenreNo.Helpers.LocalizeHelper;
using PortalSecurity = ZenreNo.Security.PortalSecurity;

#region PortalNavigation
namespace ZenreNo.UI.WebControls
{
    /// Panel bar navigation menu built from the portal pages
    public class RadPanelMenuNavigation : RadPanelBar, INavigation, IPortalMenu
    {
        /// <summary>
        /// private portal settings variable
        /// </summary>
        private PortalSettings _portalSettings;
        
        /// <summary>
        /// default skin name
        /// </summary>
        private const string strDefaultskin = "defaultskin";

        /// <summary>
        /// portal settings
        /// </summary>
        private PortalSettings portalSettings
        {
            // Reads the PortalSettings stored in HttpContext.Current.Items on first access and
            // caches it for the rest of this control's life. If the item is absent, the field
            // stays null and the lookup is retried on every access.
            get
            {
                // Obtain PortalSettings from Current Context
                if (_portalSettings == null)
                {
                    // An explicit cast, so an object of another type stored under this key throws
                    // InvalidCastException here rather than yielding null.
                    _portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                }
                return _portalSettings;
            }
        }

        /// <summary>
        /// Whether to render TrackClientMouse
        /// </summary>
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool TrackClientMouse
        {
            // Read in OnPreRender: when true outside design mode, the hosting Page is cast to
            // ADNPage so it can register its status script.
            get
            {
                return _TrackClientMouse;
            }
            set
            {
                _TrackClientMouse = value;
            }
        }

        /// <summary>
        /// enable or disable use of skin images for each page
        /// </summary>
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool ShowImages
        {
            // When false, neither AddMenuItem nor RecursePanelItem assigns an ImageUrl, so no item
            // at any level gets an image.
            get
            {
                return this._ShowImages;
            }
            set
            {
                this._ShowImages = value;
            }
        }

        /// <summary>
        /// display image for Frist level and page in top main menu
        /// </summary>
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool FirstImagesOnly
        {
            // Affects child items only; top-level items ignore it. When true, a child gets an
            // image only if ImageOnParents is true and the child has children of its own.
            get
            {
                return this._FirstImagesOnly;
            }
            set
            {
                this._FirstImagesOnly = value;
            }
        }

        /// <summary>
        /// Matters only while FirstImagesOnly is true: it then lets child items that have their own
        /// children receive the small image. With FirstImagesOnly false, every child gets an image
        /// and this flag has no effect.
        /// </summary>
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool ImageOnParents
        {
            get
            {
                return this._ImageOnParents;
            }
            set
            {
                this._ImageOnParents = value;
            }
        }

        /// <summary>
        /// All four flags default to true. A control declared without these attributes therefore
        /// tracks the mouse and shows images on top-level items and on child items that are
        /// parents.
        /// </summary>
        private bool _TrackClientMouse = true;
        private bool _ShowImages = true;
        private bool _FirstImagesOnly = true;
        private bool _ImageOnParents = true;

        private int _ImgWidth;
        /// <summary>
        /// width of image
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public int ImgWidth
        {
            get
            {
                return this._ImgWidth;
            }
            set
            {
                this._ImgWidth = value;
            }
        }

        /// <summary>
        /// Passed unchanged to MenuHelper.GiveMeUrl for every item that receives a NavigateUrl, at
        /// both the top and child levels.
        /// </summary>
        private bool _useTabNameInUrl;
        /// <summary>
        /// whether to use tabname instead of tabid
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public bool UseTabNameInUrl
        {
            get
            {
                return _useTabNameInUrl;
            }
            set
            {
                _useTabNameInUrl = value;
            }
        }

        /// <summary>
        /// Items are built in OnInit whatever this value is. DataBind is called from LoadControl
        /// and Rebind only when it is true.
        /// </summary>
        private bool _autoBind = false;
        /// <summary>
        /// whether to immediatly bind or not
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public bool AutoBind
        {
            get
            {
                return _autoBind;
            }
            set
            {
                _autoBind = value;
            }
        }

        /// <summary>
        /// Whether to render global (all pages) or local menu
        /// </summary>
        [Category("Data")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public BindOption Bind
        {
            get
            {
                return this._bind;
            }
            set
            {
                // Changing Bind after OnInit does not rebuild the items; the new value is used
                // only when InitData runs again through Rebind.
                if(this._bind != value)
                {
                    this._bind = value;
                }
            }
        }

        /// <summary>
        /// Passed together with ParentPageID to AuthorizedPageStripDetail in InitData to choose
        /// which page strip becomes the top level.
        /// </summary>
        private BindOption _bind = BindOption.BindOptionTop;

        /// <summary>
        /// Whether to render on local menu level of parent PageId
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public int ParentPageID
        {
            get
            {
                return this._definedParentTab;
            }
            set
            {
                // As with Bind, a new value has no effect on existing items until InitData runs
                // again.
                if(_definedParentTab != value)
                {
                    this._definedParentTab = value;
                    
                }
            }
        }
        /// <summary>
        /// Starts at -1, but InitData overwrites ParentPageID with the value
        /// AuthorizedPageStripDetail reports. After the first build, this property holds the
        /// resolved parent rather than the declared one.
        /// </summary>
        private int _definedParentTab = -1;

        /// <summary>
        /// Whether to hide under CRM page
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public bool HideUnderCrm
        {
            get
            {
                return this._HideUnderCrm;
            }
            set
            {
                this._HideUnderCrm = value;
            }
        }
        /// <summary>
        /// Defaults to true, so unless the markup says otherwise, InitData hides the whole menu
        /// whenever the portal runs under CRM.
        /// </summary>
        private bool _HideUnderCrm = true;

        /// <summary>
        /// Whether to register in portlasettings
        /// </summary>        
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Data")]
        public bool IsPortalMenus
        {
            get
            {
                return this._IsPortalMenus;
            }
            set
            {
                _IsPortalMenus = value;
            }
        }
        /// <summary>
        /// When true, OnInit registers this control with the portal settings through AddPortalMenu,
        /// after its items are built.
        /// </summary>
        private bool _IsPortalMenus = false;

        /// <summary>
        /// Only drops the global pages cache key and leaves the current Items untouched; Rebind is
        /// what rebuilds the items.
        /// </summary>
        public void ResetCache()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation ResetCache BEG Items.Count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);

            Settings.Cache.CurrentCache.RemoveGlobalPagesCacheKey();
        }

        /// <summary>
        /// Clear and rebind menu items
        /// </summary>
        public void Rebind()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation Rebind BEG Items.Count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);

            // Selection and items are cleared before InitData because InitData only appends with
            // Items.Add. Without Items.Clear, every page would appear twice.
            base.ClearSelectedItems();
            Items.Clear();
            InitData();
            // Mirrors LoadControl: binding follows the rebuild only when AutoBind is set.
            if (AutoBind == true)
            {
                DataBind();
            }

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation Rebind END IsPostBack: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);

        }

        /// <summary>
        /// render the selectd menu item strip
        /// </summary>  
        public bool SelectMenuItem(int wPageId)
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SelectMenuItem BEG PageId: {0}.", wPageId), Diagnostics.NavTraceSwitch.Sw.Info);

            bool m = false;
            // Every item stores its page id as a string in Value, so page 42 is found through the
            // item whose Value is "42". When no item matches, nothing is selected and false is
            // returned.
            RadPanelItem item = FindItemByValue(wPageId.ToString());
            if (item != null)
            {
                item.Selected = true;
                m = true;
            }

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SelectMenuItem END found: {0}.", m), Diagnostics.NavTraceSwitch.Sw.Info);

            return m;
        }

        #region RadAjax support
        /// <summary>
        /// Exposes the control itself to the RadAjax manager; ShouldRegisterInAjaxManager answers
        /// true unconditionally.
        /// </summary>
        public Control AjaxControl
        {
            get { return this; }
        }
        public bool ShouldRegisterInAjaxManager
        {
            get { return true; }
        }
        #endregion

        public RadPanelMenuNavigation()
        {
            // The Load handler is attached in the constructor, so it runs on every request,
            // postback or not.
            Load += new EventHandler(LoadControl);
        }

        /// <summary>
        /// OnInit event.
        /// </summary>        
        protected override void OnInit(EventArgs e)
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation OnInit BEG IsPostBack: {0}, AutoBind: {1}, ShowImages: {2}", Page.IsPostBack, AutoBind, ShowImages), Diagnostics.NavTraceSwitch.Sw.Info);

            // In design mode there is no portal request, so neither the item build nor the
            // portal-menu registration runs.
            if (!DesignMode)
            {
                // Items are built before base.OnInit, so the panel bar's own initialization
                // already sees the populated collection.
                InitData();
                if (IsPortalMenus)
                {
                    portalSettings.AddPortalMenu(this);
                }
            }            
            base.OnInit(e);

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation OnInit END count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
        }

        private void LoadControl(Object sender, EventArgs e)
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation LoadControl BEG IsPostBack: {0}, AutoBind: {1}, ShowImages: {2}", Page.IsPostBack, AutoBind, ShowImages), Diagnostics.NavTraceSwitch.Sw.Info);

            // must call databind for bind control to recursively initiate data binds of child controls
            if (AutoBind)
            {
                // Runs on first loads and postbacks alike whenever AutoBind is true.
                DataBind();
            }

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation LoadControl END IsPostBack: {0}, item.count: {1}", Page.IsPostBack, Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Builds the menu items from the authorized pages.
        /// </summary>
        protected void InitData()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation InitData BEG IsTrackingViewState: {0}.", IsTrackingViewState), Diagnostics.NavTraceSwitch.Sw.Info);

            // hide if show under crm
            if (this.HideUnderCrm == true && PortalSettings.IsUnderCRM == true)
            {
                // Hiding returns before any item is added and before the view-state clearing
                // below, so a hidden menu keeps an empty Items collection.
                this.Visible = false;
                return;
            }
            else
            {
                int wIdLevel = -1;
                ZenreNo.Configuration.Settings.AuthorizedPageStripDetail authorizedPageStripDetails = new ZenreNo.Configuration.Settings.AuthorizedPageStripDetail(Bind, ParentPageID, wIdLevel);
                // The resolved parent id replaces the declared one; see _definedParentTab.
                ParentPageID = authorizedPageStripDetails.ParentPageID;

                bool is_forms = Settings.Config.AuthenticationMode == AuthenticationMode.Forms;
                ZenreNo.Security.IZenreNoUser current_user = PortalSettings.CurrentUser;
                // A missing user and an anonymous user both count as not authenticated, which
                // hides every AuthenticatedOnly page.
                bool IsAuthenticated = (current_user != null) ? !current_user.IsAnonymous : false;

                // Add each tab from the authorized tab strip details to the menu
                for (int i = 0; i < authorizedPageStripDetails.Count; i++)
                {
                    PageStripDetails page = authorizedPageStripDetails[i];
                    
                    // Three filters apply before the role check in AddMenuItem. The page must be
                    // OkForMenus, FormsOnly pages need Forms authentication, and AuthenticatedOnly
                    // pages need a signed-in user. For example, under Windows authentication a
                    // FormsOnly page is skipped even for an authenticated user.
                    if (page.OkForMenus)
                    {
                        if (is_forms || (!is_forms && !page.FormsOnly))
                        {
                            if (IsAuthenticated || (!IsAuthenticated && !page.AuthenticatedOnly))
                            {
                                AddMenuItem(page);
                            }
                        }
                    }
                }
            }
            // When InitData runs after view-state tracking has begun, as through Rebind, the saved
            // child view state is discarded. This keeps it from being applied to the freshly built
            // items.
            if (IsTrackingViewState)
            {
                ClearChildViewState();
            }
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation InitData END IsTrackingViewState: {0}.", IsTrackingViewState), Diagnostics.NavTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Looks up the lowercased image key in the table returned by GetSkinImageMenu; smallImg is
        /// false for top-level items and true for child items. A missing key leaves ImageUrl
        /// unchanged. Any exception is only traced, so a failing lookup leaves the item without an
        /// image instead of stopping the menu build.
        /// </summary>
        private void SetPanelImageUrl(RadPanelItem mn, string wSkinID, bool smallImg)
        {
            try
            {
                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SetPanelImageUrl wSkinID: {0}", wSkinID), Diagnostics.NavTraceSwitch.Sw.Info);

                Hashtable skTb = portalSettings.GetSkinImageMenu(smallImg);
                // A key that is absent from the table reads as null, which makes OkSkin false.
                bool OkSkin = (skTb[wSkinID] != null);
                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SetPanelImageUrl OkSkin: {0}, wSkinID: {1}, skTb.Count: {2}", OkSkin, wSkinID, skTb.Count), Diagnostics.NavTraceSwitch.Sw.Info);

                if (OkSkin)
                {
                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SetPanelImageUrl skTb[wSkinID] : {0}", skTb[wSkinID]), Diagnostics.NavTraceSwitch.Sw.Info);

                    // A stored value that is not a string throws InvalidCastException, which the
                    // catch below absorbs.
                    mn.ImageUrl = (string)skTb[wSkinID];

                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation SetPanelImageUrl mn.ImageUrl: {0}", mn.ImageUrl), Diagnostics.NavTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]RadPanelMenuNavigation SetPanelImageUrl ex: {0}", ex), Diagnostics.NavTraceSwitch.Sw.Info);
            }
        }
        
        protected virtual void AddMenuItem(PageStripDetails myPage)
        {
            // Top-level pages are role-checked here rather than in InitData. An unauthorized page
            // adds nothing, and none of its children are considered either.
            bool is_user_auth = PortalSecurity.IsUserInRoles(myPage.AuthorizedRoles);

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation AddMenuItem PageName: {0}, PageID: {1}, OkRole: {2}, Roles: {3}", myPage.PageName, myPage.PageID, is_user_auth, myPage.AuthorizedRoles), Diagnostics.NavTraceSwitch.Sw.Info);

            if (is_user_auth)
            {
                RadPanelItem panelItem = new RadPanelItem(myPage.PageKeyPhrase);
                // Page 1 gets a two-line caption with the portal name under its key phrase. The
                // tooltip copies the caption, <br /> included.
                if (myPage.PageID == 1)
                {
                    panelItem.Text = String.Format("{0}<br />{1}", myPage.PageKeyPhrase, portalSettings.PortalName);
                }
                panelItem.ToolTip = panelItem.Text;
                if (ShowImages)
                {
                    // An empty image name falls back to the default skin key. Top-level items use
                    // the large image table.
                    string panel_image = myPage.PageImage.ToLower(CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(panel_image))
                    {
                        panel_image = strDefaultskin;
                    }
                    SetPanelImageUrl(panelItem, panel_image, false);
                }
                // The page id stored as text is the key SelectMenuItem searches by.
                panelItem.Value = myPage.PageID.ToString();
                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation AddMenuItem PageName: {0}, PageID: {1}, PageImage: {2}", myPage.PageName, myPage.PageID, myPage.PageImage), Diagnostics.NavTraceSwitch.Sw.Info);

                // recursively add child tabs
                RecursePanelItem(myPage.Pages, panelItem, 1);
                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation AddMenuItem PageName: {0}, Items.Count : {1}", myPage.PageName, panelItem.Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
                // 0 mean workspace
                if (myPage.PageID == 0 || panelItem.Items.Count == 0 || myPage.nbModules > 0)
                {
                    // A top-level item links to its page when it is page 0, has no authorized
                    // children, or holds modules of its own. For example, page 5 with two visible
                    // children and nbModules 0 gets no NavigateUrl and only expands.
                    panelItem.NavigateUrl = MenuHelper.GiveMeUrl(myPage.PageKeyPhrase, myPage.PageID, myPage.Flags, UseTabNameInUrl);
                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation AddMenuItem PageName: {0}, NavigateUrl : {1}", myPage.PageName, panelItem.NavigateUrl), Diagnostics.NavTraceSwitch.Sw.Info);
                }
                // InitData starts from an empty collection, so only the first authorized top-level
                // page is expanded.
                if (Items.Count == 0)
                {
                    panelItem.Expanded = true;
                }
                Items.Add(panelItem);
            }
        }
    
        /// <summary>
        /// Applies the same three filters as InitData plus the role check to each child, then
        /// builds its item and recurses into its own pages before attaching it to mn. Children that
        /// fail any test are dropped along with their whole subtree. Level only grows by one per
        /// depth and appears in tracing. The returned mn is the same item that was passed in.
        /// </summary>
        protected virtual RadPanelItem RecursePanelItem(ZenreNo.Configuration.Settings.PageStripDetailsList t, RadPanelItem mn, int level)
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation RecursePanelItem Count: {0}, level: {1}", t.Count, level), Diagnostics.NavTraceSwitch.Sw.Info);

            if (t.Count > 0)
            {
                bool is_forms = Settings.Config.AuthenticationMode == AuthenticationMode.Forms;

                ZenreNo.Security.IZenreNoUser current_user = PortalSettings.CurrentUser;
                // Authentication mode and user are read again on each call, once per recursion
                // level.
                bool IsAuthenticated = (current_user != null) ? !current_user.IsAnonymous : false;

                for (int i = 0; i < t.Count; i++)
                {
                    PageStripDetails mySubTab = t[i];

                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation RecursePanelItem mySubTab.PageName: {0}, PageID: {1}, mySubTab.OkForMenus: {2}, mySubTab.AuthorizedRoles: {3}", mySubTab.PageName, mySubTab.PageID, mySubTab.OkForMenus, mySubTab.AuthorizedRoles), Diagnostics.NavTraceSwitch.Sw.Info);

                    if (mySubTab.OkForMenus)
                    {
                        if (is_forms || (!is_forms && !mySubTab.FormsOnly))
                        {
                            if (IsAuthenticated || (!IsAuthenticated && !mySubTab.AuthenticatedOnly))
                            {
                                // Only children that current users are authorized to see are added to the tab strip.
                                if (PortalSecurity.IsUserInRoles(mySubTab.AuthorizedRoles))
                                {
                                    // Child captions use only the key phrase; the page 1 caption
                                    // with the portal name exists at the top level alone.
                                    RadPanelItem subNode = new RadPanelItem(mySubTab.PageKeyPhrase);
                                    subNode.ToolTip = subNode.Text;
                                    subNode.Value = mySubTab.PageID.ToString();

                                    // recursively add child pages
                                    RecursePanelItem(mySubTab.Pages, subNode, level + 1);
                                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation RecursePanelItem PageName: {0}, Items.Count : {1}", mySubTab.PageName, subNode.Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);

                                    // tabs with Children are just menu items with no link
                                    if (subNode.Items.Count == 0 || mySubTab.nbModules > 0)
                                    {
                                        // A child links to its page when it has no authorized
                                        // children or has modules. Only such linked children can
                                        // be marked selected for the active page; top-level items
                                        // are never selected here.
                                        subNode.NavigateUrl = MenuHelper.GiveMeUrl(mySubTab.PageKeyPhrase, mySubTab.PageID, mySubTab.Flags, UseTabNameInUrl);
                                        if (mySubTab.PageID == portalSettings.ActivePageSettings.PageID)
                                        {
                                            subNode.Selected = true;
                                        }
                                        if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation RecursePanelItem PageName: {0}, NavigateUrl : {1}", mySubTab.PageName, subNode.NavigateUrl), Diagnostics.NavTraceSwitch.Sw.Info);
                                    }
                                    if (ShowImages)
                                    {
                                        // This test runs after the recursion, so Items.Count
                                        // counts only authorized grandchildren. With the defaults,
                                        // a leaf child gets no image and a child with
                                        // grandchildren gets a small one. Setting FirstImagesOnly
                                        // to false gives every child an image.
                                        if (FirstImagesOnly == false || (ImageOnParents && subNode.Items.Count > 0))
                                        {
                                            string panel_image = mySubTab.PageImage.ToLower(CultureInfo.InvariantCulture);
                                            if (string.IsNullOrEmpty(panel_image))
                                            {
                                                panel_image = strDefaultskin;
                                            }
                                            SetPanelImageUrl(subNode, panel_image, true);
                                        }
                                    }
                                    // Each child is attached only after its own subtree is
                                    // complete, so items are added bottom-up.
                                    mn.Items.Add(subNode);
                                }
                            }
                        }
                    }
                }
            }
            return mn;
        }

        /// <summary>
        /// OnPreRender override to register status bar script.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation OnPreRender BEG IsPostBack: {0}, Visible: {1}", Page.IsPostBack, Visible), Diagnostics.WebControlsTraceSwitch.Sw.Info);

            // The cast throws InvalidCastException when the page is not an ADNPage and
            // TrackClientMouse is left at its default of true.
            if (TrackClientMouse && !DesignMode)
            {
                ((ADNPage)Page).RegisterStatusScript();
            }
            base.OnPreRender(e);

            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]RadPanelMenuNavigation OnPreRender END.", Diagnostics.WebControlsTraceSwitch.Sw.Info);
        }
    } // End of RadPanelMenuNavigation class definition
} // End of ZenreNo.UI.WebControls namespace
#endregion
#region CrmDiv
namespace ZenreNo.UI.WebControls
{
    /// <summary>
    /// A generic HTML element, a div unless another tag name is given, that hides itself during
    /// Init when there is no HTTP context or the portal runs under CRM. In design mode it stays
    /// visible.
    /// </summary>
    public class CrmDiv : HtmlGenericControl
    {
        public CrmDiv()
        {
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CrmDiv Ctor BEG tag div", Diagnostics.WebControlsTraceSwitch.Sw.Info);

            TagName = "div";
        }

        public CrmDiv(string tgNm)
        {
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CrmDiv Ctor BEG tgNm: {0}", tgNm), Diagnostics.WebControlsTraceSwitch.Sw.Info);

            // The tag name is used exactly as passed.
            TagName = tgNm;
        }

        protected override void OnInit(EventArgs e)
        {
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CrmDiv OnInit BEG DesignMode : {0}, PortalSettings.IsUnderCRM: {1}", DesignMode, (!DesignMode && HttpContext.Current != null && PortalSettings.IsUnderCRM)), Diagnostics.WebControlsTraceSwitch.Sw.Info);
            
            if (!DesignMode)
            {
                // Testing HttpContext.Current first means IsUnderCRM is not read when there is no
                // request.
                if (HttpContext.Current == null || PortalSettings.IsUnderCRM == true)
                {
                    Visible = false;
                }
            }
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CrmDiv OnInit END.", Diagnostics.WebControlsTraceSwitch.Sw.Info);
        }

    } // End of CrmDiv class definition
} // End of ZenreNo.UI.WebControls namespace
#endregion
#region DemoMark
namespace ZenreNo.UI.WebControls
{
    /// This control gives the possibility to display a 'Demo' mark on pages of demo portals.
    ///The control is visible on demo portals and hidden on all others.

    public class DemoMark : WebControl
    {
		/// <summary>
		/// Whether to display the demo info of the page instead of the default text.
		/// </summary>
		public bool LicenseInfo
		{
			get
			{
				// An unset value reads as false.
				object requestExpiration = ViewState["LicenseInfo"];
				return (requestExpiration != null && (bool)requestExpiration);
			}
			set
			{
				ViewState["LicenseInfo"] = value;
			}
		}
		public string TextFormat
		{
			get
			{
				object requestExpiration = ViewState["TextFormat"];
				if (requestExpiration != null)
				{
					return (string)requestExpiration;
				}
				// An unset format reads as empty, which keeps the default or demo text in
				// RenderContents.
				return string.Empty;
			}
			set
			{

				ViewState["TextFormat"] = value;
			}
		}

		/// <summary>
		/// DemoMark constructor.
		/// </summary>
		public DemoMark()
			: base(System.Web.UI.HtmlTextWriterTag.Div)
		{
			// With view state off, LicenseInfo and TextFormat are not persisted across postbacks
			// and must be set on each request through markup or code.
			EnableViewState = false;
		}

		/// <summary>
		/// RenderContents override to associate demo account info
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DemoMark RenderContents BEG LicenseInfo: {0}.", LicenseInfo), Diagnostics.WebControlsTraceSwitch.Sw.Info);

			// The localized "DISPLAY_DEMO" text with "Demo" as fallback, replaced by the page's
			// DemoInfo only in the case below.
			string str = LocalizeHelper.Localize("DISPLAY_DEMO", "Demo");
			// The demo info of the page replaces the default "Demo" text only when LicenseInfo is
			// set and the page is a ADNPage.
			if (LicenseInfo && Page is ADNPage)
			{
				str = ((ADNPage)Page).DemoInfo;
			}
			string s = TextFormat;

			// A format containing "{0" but no "{1" wraps the text, so "[{0}]" with "Demo" renders
			// "[Demo]". Any other non-empty format replaces the text literally, braces included.
			// An empty format leaves the text as it is.
			if (s.IndexOf("{0") > -1 && s.IndexOf("{1") == -1)
				str = String.Format(s, str);
			else if (!string.IsNullOrEmpty(s))
				str = s;

			// The text is written as-is, without HTML encoding.
			writer.Write(str);

			if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DemoMark RenderContents END str: {0}.", str), Diagnostics.WebControlsTraceSwitch.Sw.Info);

		}

		/// <summary>
		/// OnInit method to set the control visibility.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// Any page that is not an ADNPage yields null here and hides the mark.
			ADNPage mPg = Page as ADNPage;

			if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DemoMark OnInit BEG ADNPage: {0}.", mPg != null), Diagnostics.WebControlsTraceSwitch.Sw.Info);

			// The control is visible only when the page belongs to a demo portal.
			if (mPg != null && mPg.IsDemo == true)
			{
				Visible = true;
			}
			else
			{
				Visible = false;
			}
			// Visibility is settled before base.OnInit, and a hidden mark never reaches
			// RenderContents.
			base.OnInit(e);

			if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DemoMark OnInit END Visible: {0}.", Visible) , Diagnostics.WebControlsTraceSwitch.Sw.Info);
		}
    }
}
#endregion
