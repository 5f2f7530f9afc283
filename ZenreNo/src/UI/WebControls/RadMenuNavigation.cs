using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Resources;
using System.ComponentModel;
using System.Diagnostics;

using Telerik.Web.UI; // Controls

using ZenreNo.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.Security;
using ZenreNo.Helpers;


namespace ZenreNo.UI.WebControls
{
    /// <summary>
    /// Menu control that fills its items from the pages the current visitor may open. A page is
    /// shown only when it is allowed for menus, suits the sign-in mode and login state, and its
    /// roles include the user.
    /// </summary>
    public class RadMenuNavigation : RadMenu, INavigation, IPortalMenu
    {
        /// <summary>
        /// True by default, so the menu hides itself under a CRM form or view unless the markup
        /// sets this to false.
        /// </summary>
        private bool _HideUnderCrm = true;
                /// <summary>
        /// HideUnderCrm can be used to hide a menu when a user is navigating paages under a Crm Control
        /// such as a Form or View.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
        public bool HideUnderCrm
        {
            get
            {
                return _HideUnderCrm;
            }
            set
            {
                _HideUnderCrm = value;
            }
        }
        
        /// <summary>
        /// Read once from HttpContext.Items and then kept for the life of this control. It stays
        /// null if nothing stored "PortalSettings" for the request.
        /// </summary>
        private PortalSettings _portalSettings = null;
        /// <summary>
        /// Stores global portal settings within the current HTTP Context.
        /// </summary>
        protected PortalSettings portalSettings
        {
            get
            {
                if (_portalSettings == null)
                {
                    _portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                }
                return _portalSettings;
            }
        }

        private bool _IsPortalMenus;
        /// <summary>
        /// Defines whether the menu must be registered within the portal
        /// menus definitions.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
        public bool IsPortalMenus
        {
            get
            {
                return _IsPortalMenus;
            }
            set
            {
                _IsPortalMenus = value;
            }
        }
        private bool _TrackClientMouse = true;
        /// <summary>
        /// Determines weither a JavaScript must be injected on mouse over to update the status
        /// bar.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
        public bool TrackClientMouse
        {
            get
            {
                return _TrackClientMouse;
            }
            set
            {
                _TrackClientMouse = value;
            }
        }

        private bool _ShowImages = true;
        /// <summary>
        /// Determines weither an image must be returned from the [Tab] definition.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
        public bool ShowImages
        {
            get
            {
                return _ShowImages;
            }
            set
            {
                _ShowImages = value;
            }
        }


        private bool _useTabNameInUrl;
        /// <summary>
        /// Determines weither we must use TabName in the generated URL, or not.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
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

        private bool _autoBind;
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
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
        /// Defaults to the top-level portal pages. InitData passes this, with ParentPageID, to
        /// AuthorizedPageStripDetail to choose which pages are listed.
        /// </summary>
        private BindOption _bind = BindOption.BindOptionTop;
        /// <summary>
        /// Bind allows to specify the binding option for the navigation control.
        /// </summary>
        [Category("Data"),PersistenceMode(PersistenceMode.Attribute)]
        public BindOption Bind 
        {
            get
            { 
                return _bind; 
            }
            set
            {
                if (_bind != value)
                {
                    _bind = value;
                }
            }
        }

        /// <summary>
        /// -1 means no parent was given. InitData writes back the parent that
        /// AuthorizedPageStripDetail settled on, so after binding this may hold a different value.
        /// </summary>
        private int _definedParentTab = -1;
        /// <summary>
        /// ParentPageID is used in Portal Menus, to define navigation from a page number.
        /// </summary>
        [Category("Data"), PersistenceMode(PersistenceMode.Attribute)]
        public int ParentPageID
        {
            get
            {
                return _definedParentTab;
            }
            set
            {
                if (_definedParentTab != value)
                {
                    _definedParentTab = value;
                }
            }
        }

        public RadMenuNavigation()
        {
            // LoadControl is hooked here, so data binding on first load happens even when no page
            // code wires the event.
            EnableViewState = true;
            Load += new EventHandler(LoadControl);
        }

        public void ResetCache()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation ResetCache BEG Items.Count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            // Only the global pages cache entry is removed. Items already built stay until Rebind
            // or the next request runs InitData.
            Settings.Cache.CurrentCache.RemoveGlobalPagesCacheKey();
        }

        /// <summary>
        /// Rebind is used by the Portal Settings to update the content of the nav control.
        /// </summary>
        public void Rebind()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation Rebind BEG Items.Count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            // Cleared first because InitData only appends. Without this, every Rebind would repeat
            // each entry.
            Items.Clear();

            InitData();

            if (AutoBind)
            {
                DataBind();
            }

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation Rebind END IsPostBack: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Allows callers to determine whether a given page is within the menu.
        /// </summary>
        /// <param name="wPageId">The PageID within the PortalSettings we want to find</param>
        /// <returns>true if an item with this page id is found, otherwise false</returns>
        public bool SelectMenuItem(int wPageId)
        { 
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation SelectMenuItem BEG PageId: {0}.", wPageId), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            // Item values are page ids stored as invariant strings, so a lookup by the id's string
            // finds the item. The method only reports whether the item exists and does not change
            // the selection.
            RadMenuItem menu = FindItemByValue(Convert.ToString(wPageId));
            bool wFind = !(menu == null);

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation SelectMenuItem END found: {0}.", wFind), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            return wFind;
        }

        #region IPostBackDataHandler Members

        /// <summary>
        /// ICallbackControl.AjaxControl returns a reference to the current control.
        /// </summary>
        public Control AjaxControl
        {
            get
            {
                return this;
            }
        }

        public bool ShouldRegisterInAjaxManager
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Controls methodss
        protected override void OnInit(EventArgs e)
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation OnInit BEG IsPostBack: {0}, AutoBind: {1}, ShowImages: {2}", 
                    this.Page.IsPostBack, this.AutoBind, this.ShowImages), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            // Load Definitions

            if (!DesignMode)
            {

                // InitData overload will deal with the following cases:
                //
                // Bind = [BindOption.BindOptionTop] -> Portal menus, we use content defined
                //      within the portal definitions.
                //
                // Bind = [BindOption.BindOptionMenus] -> from defined parent page
                //
                // Bind = [BindOption.Definition] -> Content is defined within the nav control
                //          definition itself
                InitData();

                // Registration happens after InitData, so the portal gets a menu whose items are
                // already filled. When the control is hidden under CRM it is still registered.
                if (IsPortalMenus)
                {
                    portalSettings.AddPortalMenu(this);
                }
            }

            // Items are built before base.OnInit, so the Telerik menu already has them in its init
            // phase and view state can track them.
            base.OnInit(e);

            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation OnInit END count: {0}.", Items.Count), Diagnostics.NavTraceSwitch.Sw.Info);
            }
        }

        private void LoadControl(Object sender, EventArgs e)
        {
            // Binding runs only on the first GET. On postbacks the items come from OnInit plus
            // view state, and a second DataBind would throw away the client state.
            if (!this.Page.IsPostBack)
            {
                if (AutoBind)
                {
                    this.DataBind();
                }
            }
        }

		/// <summary>
		/// This initializes the data for when it is the primary tabs
        /// depending on what control we're using it will call a different
        /// Init method
        /// </summary>
        protected void InitData()
        {
            if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]MenuNavigation InitData BEG HideUnderCrm: {0}", HideUnderCrm), Diagnostics.NavTraceSwitch.Sw.Info);
            }

            // Under CRM the control is hidden and returns with no items, so SelectMenuItem returns
            // false for every page.
            if (HideUnderCrm)
            {
                if (PortalSettings.IsUnderCRM)
                {
                    this.Visible = false;
                    return; // Control is under crm, hence we hide it to the user
                }
            }

            // -1 asks for no preselected tab.
            int selectedTab = -1;

            AuthorizedPageStripDetail wAuthorizedPages = new AuthorizedPageStripDetail(Bind, ParentPageID, selectedTab);

            // Update ParentPage in case we forced it
            ParentPageID = wAuthorizedPages.ParentPageID;

            // hide those tabs not belonging to the proper url
            bool wIsFormAuthentication = (Settings.Config.AuthenticationMode == AuthenticationMode.Forms);
            IZenreNoUser wZenreNoUser = PortalSettings.CurrentUser;
            // A null current user counts as not signed in, so pages marked AuthenticatedOnly are
            // left out.
            bool wIsUserAuthenticated = (wZenreNoUser != null
                ) ? ! wZenreNoUser.IsAnonymous : false;

            //
            // Loop through each item in the authorised pages collection and look for pages that
            // are of the top tab type . These pages will be displayed in the header of the portal
            //
            for (int i = 0; i < wAuthorizedPages.Count; i++)
            {
                PageStripDetails myPage = wAuthorizedPages[i];

                // When Forms authentication is on, FormsOnly pages are kept. Otherwise they are
                // skipped. Pages marked AuthenticatedOnly are shown only to signed-in users. The
                // role check comes later, in AddMenuItem.
                if (myPage.OkForMenus)
                {
                    // check to see if we are in forms authentication mode, if so then we
                    // do not want to show pages that are only for non-forms users
                    if (wIsFormAuthentication == true || (wIsFormAuthentication == false && myPage.FormsOnly == false))
                    {
                        // we have an authenticated user then make sure they are only seeing
                        // pages that are defined with this restriction.  the same for unauthenticated users
                        if (wIsUserAuthenticated == true || (wIsUserAuthenticated == false && myPage.AuthenticatedOnly == false))
                        {
                            AddMenuItem(myPage);
                        }
                    }
                }
            } // End of for each loop
        }

        /// <summary>
        /// Adds one top-level item and its allowed sub-pages. Pages whose roles do not include the
        /// current user are left out together with all of their sub-pages.
        /// </summary>
        protected virtual void AddMenuItem(PageStripDetails myPage)
        {

            bool blnOkRole = PortalSecurity.IsUserInRoles(myPage.AuthorizedRoles);
			if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
            {
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation AddMenuItem PageName: {0}, PageID: {1}, OkRole: {2}, Roles: {3}", 
                    myPage.PageName, myPage.PageID, blnOkRole, myPage.AuthorizedRoles), Diagnostics.NavTraceSwitch.Sw.Info);
			}
            
            if (blnOkRole)
            {
				RadMenuItem tab = new RadMenuItem(myPage.PageKeyPhrase);
                
				// The home page, id 1, gets the portal name added after its text. For example,
				// "Home" becomes "Home MyPortal". The tooltip copies the text after this change.
				if (myPage.PageID == StStr.HomePageID)
				{
					tab.Text = string.Format("{0} {1}",  myPage.PageKeyPhrase, portalSettings.PortalName);
				}

				tab.ToolTip = tab.Text;
				tab.Value = myPage.PageID.ToString();
                tab.CssClass = "MainItem";

                if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation AddMenuItem PageName: {0}, PageID: {1}", myPage.PageName, myPage.PageID), Diagnostics.NavTraceSwitch.Sw.Info);
                }
                // Children are built before the URL is set, because whether the item gets a URL
                // depends on how many children it has.
                tab = RecurseMenu(myPage.Pages, tab);

                // A page with visible children and no modules gets no URL, so it only opens its
                // sub-menu. A page with id 0, with no visible children, or with modules of its own
                // always gets a link.
                if (myPage.PageID == 0 || tab.Items.Count == 0 || myPage.nbModules > 0)
                {
                    tab.NavigateUrl = MenuHelper.GiveMeUrl(myPage.PageKeyPhrase, myPage.PageID, myPage.Flags, UseTabNameInUrl);
                }
				
				Items.Add(tab);
			
			}
        }

        /// <summary>
        /// Appends the allowed children of t to mn, recursing down the page tree, and returns mn.
        /// An empty list returns mn unchanged. The same filters as InitData apply, with the role
        /// check included at each level.
        /// </summary>
        protected virtual RadMenuItem RecurseMenu(PageStripDetailsList t, RadMenuItem mn)
        {
			if (t.Count > 0)
			{
                // The auth mode and current user are read again at each level of the tree. Their
                // values are the same as those InitData used.
                bool wIsFormAuthentication = (Settings.Config.AuthenticationMode == AuthenticationMode.Forms);
                IZenreNoUser wZenreNoUser = PortalSettings.CurrentUser;
                bool wIsUserAuthenticated = (wZenreNoUser != null
                ) ? !wZenreNoUser.IsAnonymous : false;

				for (int j=0; j < t.Count ; j++) 
				{
					PageStripDetails mySubTab = t[j];

                    if (Diagnostics.NavTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadMenuNavigation RecurseMenu mySubTab.PageName: {0}, PageID: {1}",
                            mySubTab.PageName, mySubTab.PageID), Diagnostics.NavTraceSwitch.Sw.Info);
                    }

                    if (mySubTab.OkForMenus)
                    {
                        // check to see if we are in forms authentication mode, if so then we
                        // do not want to show pages that are only for non-forms users
                        if (wIsFormAuthentication == true || (wIsFormAuthentication == false && mySubTab.FormsOnly == false))
                        {
                            // we have an authenticated user then make sure they are only seeing
                            // pages that are defined with this restriction.  the same for unauthenticated users
                            if (wIsUserAuthenticated == true || (wIsUserAuthenticated == false && mySubTab.AuthenticatedOnly == false))
                            {
                                if (PortalSecurity.IsUserInRoles(mySubTab.AuthorizedRoles))
                                {
                                    // Sub-items keep their default CSS class. Only top-level items
                                    // get "MainItem".
                                    RadMenuItem tabSub = new RadMenuItem(mySubTab.PageKeyPhrase);
                                tabSub.ToolTip = tabSub.Text;
                                tabSub.Value = mySubTab.PageID.ToString();

                                tabSub = RecurseMenu(mySubTab.Pages, tabSub);

                                // Same rule as top-level items, except that page id 0 does not
                                // force a link here.
                                if (tabSub.Items.Count == 0 || mySubTab.nbModules > 0)
                                {
                                    tabSub.NavigateUrl = MenuHelper.GiveMeUrl(mySubTab.PageKeyPhrase, mySubTab.PageID, mySubTab.Flags, UseTabNameInUrl);
                                }

                                mn.Items.Add(tabSub); 
                            }
						}
					}
                }
				} // End of for each strip detail
			}
            return mn;
        }
        protected override void OnPreRender(EventArgs e)
        {
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]RadPanelMenuNavigation OnPreRender BEG IsPostBack: {0}, Visible: {1}", this.Page.IsPostBack, this.Visible), Diagnostics.WebControlsTraceSwitch.Sw.Info);

            }
            // The cast assumes the host page is a ADNPage. Any other page type throws an
            // InvalidCastException here unless TrackClientMouse is set to false.
            if (TrackClientMouse && !DesignMode)
            {
                ((ADNPage)Page).RegisterStatusScript();
            }

            base.OnPreRender(e);
            if (Diagnostics.WebControlsTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]RadPanelMenuNavigation OnPreRender END.", Diagnostics.WebControlsTraceSwitch.Sw.Info);
            }
        }
        #endregion
    } // RadMenuNavigation
}
