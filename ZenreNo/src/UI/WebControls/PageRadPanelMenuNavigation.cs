/*
 * Builds a navigation grid. It is a table with one cell per top-level page from
 * AuthorizedPageStripDetail, and each cell holds an image and a Telerik RadPanelBar. Child pages
 * appear under each panel either as nested RadPanelItems or as one vertical RadMenu, and an
 * optional SiteMapPath row can follow the grid. InitData builds everything during OnInit on every
 * request, and Rebind clears it and builds it again. The recursive builders share the currentDepth
 * counter and check it against RootSubLevels or SubLevels. Which limit applies depends on
 * CurrentParentPageID, which comes from the query string or ViewState. When FullMenus is false,
 * some links point back to the current page and carry a new CurrentParentPageID.
 */
namespace ZenreNo.UI.WebControls {
	using System;
	using System.Collections;  
	using System.Collections.Generic;  
	using System.Globalization;  
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Security.Principal;
	using System.Security.Permissions;
	using System.Web;
	using Telerik.Web.UI;
	using ZenreNo.Configuration;
	using ZenreNo.Configuration.Settings;
	using ZenreNo.Diagnostics;
	using ZenreNo.Settings;
	using ZenreNo.Security;
	using ZenreNo.Helpers;
	using ZenreNo.Core;
	using System.Configuration;

	public class PageRadPanelMenuNavigation : Table, INavigation, IPortalMenu {
      /// <summary>
      /// Holds every RadPanelBar created by AddMainRadPanel, in creation order. SelectMenuItem
      /// searches these bars, and Rebind empties them before building again.
      /// </summary>
      private List<RadPanelBar> PanelsList = new List<RadPanelBar>(); 
		/// <summary>
		/// Used only by GetPageMetaDescription to read per-page custom settings by key.
		/// </summary>
		PagesDB PgDB = new PagesDB();

		/// <summary>
		/// Reads the PortalSettings stored in HttpContext.Current.Items under "PortalSettings" and
		/// keeps it in the field. While the item is absent the property returns null and reads the
		/// item again on the next access.
		/// </summary>
		private PortalSettings portalSettings {
			get {
				if (_portalSettings == null) {
					_portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
				}
				return _portalSettings;
			}
		}
		private PortalSettings _portalSettings;
		/// <summary>
		/// Nesting depth while the menu is built. It goes up before recursing into a page's
		/// children and down afterwards, so it is 1 while the first level under a top-level page is
		/// built. InitData resets it to 0.
		/// </summary>
		private int currentDepth;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool RadPanelOnly {
			get { return _RadPanelOnly; }
			set { _RadPanelOnly = value; }
		}
		/// <summary>
		/// When true, children become nested RadPanelItems through RecursePanelItem. When false,
		/// they go into a vertical RadMenu through RecurseMainMenu.
		/// </summary>
		private bool _RadPanelOnly = true;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public PanelBarExpandMode ExpandMode {
			get { return _ExpandMode; }
			set { _ExpandMode = value; }
		}
		/// <summary>
		/// Copied onto each RadPanelBar that AddMainRadPanel creates.
		/// </summary>
		private PanelBarExpandMode _ExpandMode;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool TrackClientMouse {
			get { return _TrackClientMouse; }
			set { _TrackClientMouse = value; }
		}
		/// <summary>
		/// When true outside the designer, OnPreRender casts the hosting page to ADNPage and
		/// registers its status script.
		/// </summary>
		private bool _TrackClientMouse = true;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool FullMenus {
			get { return _FullMenus; }
			set { _FullMenus = value; }
		}
		/// <summary>
		/// When false, an item with visible children links to the current page with
		/// CurrentParentPageID set to that item. When true, such an item gets no NavigateUrl of its
		/// own.
		/// </summary>
		private bool _FullMenus = true;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int RootSubLevels {
			get { return _RootSubLevels; }
			set { _RootSubLevels = value; }
		}
		/// <summary>
		/// Depth limit used while isRoot. The check is currentDepth &lt;= RootSubLevels. With 1,
		/// the first child level (depth 1) is shown and grandchildren (depth 2) are cut. With the
		/// default 0, no children are shown at all.
		/// </summary>
		private int _RootSubLevels;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int SubLevels {
			get { return _SubLevels; }
			set { _SubLevels = value; }
		}
		/// <summary>
		/// Same depth limit as RootSubLevels, but applied when CurrentParentPageID is above 0.
		/// </summary>
		private int _SubLevels;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool ShowImages {
			get { return _ShowImages; }
			set { _ShowImages = value; }
		}
		private bool _ShowImages = true;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int PanelCellPadding {
			get { return _PanelCellPadding; }
			set { _PanelCellPadding = value; }
		}
		/// <summary>
		/// Padding and spacing of the inner table that AddMainRadPanel builds around each panel.
		/// </summary>
		private int _PanelCellPadding = 4;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int PanelCellSpacing {
			get { return _PanelCellSpacing; }
			set { _PanelCellSpacing = value; }
		}
		private int _PanelCellSpacing = 4;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public string MenuSkin {
			get { return _MenuSkin; }
			set { _MenuSkin = value; }
		}
		/// <summary>
		/// Becomes the SkinID of the RadMenu in RecurseMainMenu. The panel bars take their Skin
		/// from this control's own SkinID instead.
		/// </summary>
		private string _MenuSkin = string.Empty;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int NbColumns {
			get { return _NbColumns; }
			set { _NbColumns = value; }
		}
		/// <summary>
		/// Number of panel cells per row. Each cell gets 100 / NbColumns percent by integer
		/// division, so 3 columns give 33%. The value must be nonzero, because InitData and
		/// AddMainRadPanel divide and take modulo by it.
		/// </summary>
		private int _NbColumns = 2;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public Unit LargeImgWidth {
			get { return _LargeImgWidth; }
			set { _LargeImgWidth = value; }
		}
		/// <summary>
		/// Width of the image cell beside each panel, applied unless Unit.Empty.
		/// </summary>
		private Unit _LargeImgWidth = new Unit("48px");

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public Unit SmallImgHeight {
			get { return _SmallImgHeight; }
			set { _SmallImgHeight = value; }
		}
		/// <summary>
		/// Height given to nested panel items when ShowImages is on, unless Unit.Empty.
		/// </summary>
		private Unit _SmallImgHeight = Unit.Empty;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public Unit MenuHeight {
			get { return _MenuHeight; }
			set { _MenuHeight = value; }
		}
		/// <summary>
		/// Applied to every grid row and every RadPanelBar when it is not Unit.Empty.
		/// </summary>
		private Unit _MenuHeight = Unit.Empty;

		[Category("SiteMap"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool ShowSiteMap {
			get { return _ShowSiteMap; }
			set { _ShowSiteMap = value; }
		}
		private bool _ShowSiteMap = true;

		[Category("SiteMap"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public string SiteMapProvider {
			get { return _SiteMapProvider; }
			set { _SiteMapProvider = value; }
		}
		/// <summary>
		/// Provider name passed unchanged to the SiteMapPath built in InitData.
		/// </summary>
		private string _SiteMapProvider = "TELVELORSiteMapMenuProvider";

		[Category("SiteMap"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public string PathSeparator {
			get { return _PathSeparator; }
			set { _PathSeparator = value; }
		}
		private string _PathSeparator = " : ";

		[Category("SiteMap"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public Style PathSeparatorStyle {
			get { return _PathSeparatorStyle; }
			set { _PathSeparatorStyle = value; }
		}
		/// <summary>
		/// Copied into the SiteMapPath only when non-null. The same holds for the three node styles
		/// below.
		/// </summary>
		private Style _PathSeparatorStyle;

		public Style CurrentNodeStyle {
			get { return _CurrentNodeStyle; }
			set { _CurrentNodeStyle = value; }
		}
		private Style _CurrentNodeStyle;

		public Style NodeStyle {
			get { return _NodeStyle; }
			set { _NodeStyle = value; }
		}
		private Style _NodeStyle;

		public Style RootNodeStyle {
			get { return _RootNodeStyle; }
			set { _RootNodeStyle = value; }
		}
		private Style _RootNodeStyle;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool UseTabNameInUrl {
			get { return _useTabNameInUrl; }
			set { _useTabNameInUrl = value; }
		}
		/// <summary>
		/// Passed to MenuHelper.GiveMeUrl whenever a direct page link is built.
		/// </summary>
		private bool _useTabNameInUrl = false;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool AutoBind {
			get { return _autoBind; }
			set { _autoBind = value; }
		}
		/// <summary>
		/// When true, DataBind runs on the first (non-postback) load and after each Rebind.
		/// </summary>
		private bool _autoBind = false;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public BindOption Bind {
			get { return _bind; }
			set {
				if (_bind != value) {
					_bind = value;
				}
			}
		}
		/// <summary>
		/// Passed to AuthorizedPageStripDetail to choose which pages make up the top level.
		/// </summary>
		private BindOption _bind = BindOption.BindOptionTop;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public int ParentPageID {
			get { return _definedParentTab; }
			set {
				if (_definedParentTab != value) {
					_definedParentTab = value;
				}
			}
		}
		/// <summary>
		/// Default -1. InitData replaces it with the ParentPageID that AuthorizedPageStripDetail
		/// returns.
		/// </summary>
		private int _definedParentTab = -1;

		/// <summary>
		/// A CurrentParentPageID value in the query string wins and is copied into ViewState.
		/// Otherwise the ViewState value is used, and on the first read it is seeded with
		/// ParentPageID. The query value must parse as an int, or int.Parse throws.
		/// </summary>
		private int CurrentParentPageID {
			get {
				string c;
				int i;
				if (this.Context != null 
					&& this.Context.Request.QueryString["CurrentParentPageID"] != null) {
					c = this.Context.Request.QueryString["CurrentParentPageID"];
					i = int.Parse(c);
					this.ViewState["CurrentParentPageID"] = i;
					return i;
				}
				object o = this.ViewState["CurrentParentPageID"];
				if (o == null) {
					this.ViewState["CurrentParentPageID"] = ParentPageID;
					o = ParentPageID;
				}
				return (int)o;
			}
			set { this.ViewState["CurrentParentPageID"] = value; }
		}


		/// <summary>
		/// True for any value of 0 or below, including the default -1. It selects RootSubLevels
		/// rather than SubLevels as the depth limit.
		/// </summary>
		private bool isRoot {
			get {
				return CurrentParentPageID <= 0;
			}
		}

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool HideUnderCrm {
			get { return _HideUnderCrm; }
			set { _HideUnderCrm = value; }
		}
		private bool _HideUnderCrm;

		[Category("Data"),
		 PersistenceMode(PersistenceMode.Attribute)]
		public bool IsPortalMenus {
			get { return _IsPortalMenus; }
			set { _IsPortalMenus = value; }
		}
		private bool _IsPortalMenus;
 
		// *********************************************************************
		//
		// public void ResetCache() 
		//    Reset cache for Portal Tabs 
		// 
		// *********************************************************************

		public void ResetCache() {
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation ResetCache BEG Items.Count: {0}.",
						PanelsList.Count),
						NavTraceSwitch.Sw.Info);
			}
			// Only drops the global pages cache key, so the next build reads pages afresh. The
			// controls built so far are left unchanged; call Rebind to rebuild them.
			Cache.CurrentCache.RemoveGlobalPagesCacheKey();
		}

		// *********************************************************************
		//
		// public void Rebind() 
		//    Rebind tree menu Map.
		// 
		// *********************************************************************

		public void Rebind() {
			// Runs in this order: clear every panel bar, clear PanelsList, clear the table rows,
			// then run InitData. Without Rows.Clear the new grid would be appended below the old
			// one.
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation Rebind BEG Items.Count: {0}.",
						PanelsList.Count),
						NavTraceSwitch.Sw.Info);
			}
			foreach (RadPanelBar rpb in PanelsList) {
				rpb.ClearSelectedItems();
				rpb.Items.Clear();
			}
			PanelsList.Clear();
			Rows.Clear();
			InitData();
			if (AutoBind) {
				this.DataBind();
			}
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation Rebind END IsPostBack: {0}.",
						PanelsList.Count),
						NavTraceSwitch.Sw.Info);
			}
		}

		/// <summary>
		/// Searches the panel bars in creation order for an item whose Value is the page ID as
		/// text. The first match is selected and the later bars are not searched. It returns false
		/// when the page was filtered out, cut by a depth limit, or the control was hidden.
		/// </summary>
		public bool SelectMenuItem(int wPageId) {
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation SelectMenuItem BEG PageId: {0}.",
						wPageId),
						NavTraceSwitch.Sw.Info);
			}

			bool found = false;
			RadPanelItem mc;
			foreach (RadPanelBar rpb in PanelsList) {
				mc = rpb.FindItemByValue(wPageId.ToString());
				found = (mc != null);
				if (found) {
					mc.Selected = true;
					break;
				}
			}

			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation SelectMenuItem END found: {0}.",
						found),
						NavTraceSwitch.Sw.Info);
			}
			return found;
		}

		/// <summary>
		/// The control registers itself as its own AJAX target, and ShouldRegisterInAjaxManager
		/// always reports true.
		/// </summary>
		public Control AjaxControl {
			get {
				return this;
			}
		}

		public bool ShouldRegisterInAjaxManager {
			get {
				return true;
			}
		}
 
		// *********************************************************************
		//
		// private void LoadControl(object sender, EventArgs e) 
		//    Set the source for the data and bind the control.
		// 
		// *********************************************************************

		public PageRadPanelMenuNavigation() {
			this.EnableViewState = true;
			// Hooked in the constructor so that LoadControl runs on every Load.
			this.Load += new EventHandler(LoadControl);
		}

		private void LoadControl(object sender, EventArgs e) {
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, 
						"[V]PageRadPanelMenuNavigation LoadControl BEG IsPostBack: {0}, AutoBind: {1}", 
						Page.IsPostBack, AutoBind),
					NavTraceSwitch.Sw.Info);
			}
			// DataBind happens only on the first request. On postbacks this handler binds nothing,
			// though InitData has already rebuilt the controls in OnInit.
			if (!Page.IsPostBack && AutoBind) {
				DataBind();
			}
		}

		// *********************************************************************
		//
		// protected virtual void OnInit(EventArgs e) 
		//   Register the control to receiv the portal data
		// 
		// *********************************************************************

		protected override void OnInit(EventArgs e) {
			// InitData runs before base.OnInit on every request, postbacks included, so the grid
			// and its panels exist from Init onward.
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation OnInit BEG IsPostBack: {0}, AutoBind: {1}, ShowImages: {2}", 
						  Page.IsPostBack, AutoBind, ShowImages),
						NavTraceSwitch.Sw.Info);
			}
			InitData();
			// Registers this control with the portal settings only when IsPortalMenus is set.
			if (IsPortalMenus) {
				portalSettings.AddPortalMenu(this);
			}
			base.OnInit(e);
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation OnInit END PanelsList.count: {0}.",
						PanelsList.Count),
						NavTraceSwitch.Sw.Info);
			}
		}

		// *********************************************************************
		//
		// protected void InitData() 
		//    Calculates the SiteStructure for building the menu.
		// 
		// *********************************************************************

		protected void InitData() {
			// Row layout: top-level pages fill rows of NbColumns cells, the last row is padded
			// with empty cells, and a site map row can follow.
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation InitData BEG HideUnderCrm: {0}", HideUnderCrm),
						NavTraceSwitch.Sw.Info);
			}

			// Hides the control and returns before anything is built. PanelsList then stays empty,
			// so SelectMenuItem returns false.
			if (HideUnderCrm && PortalSettings.IsUnderCRM) {
				Visible = false;
				return; 
			}

			currentDepth = 0;
			// AuthorizedPageStripDetail may resolve different IDs from the ones it is given. Both
			// are written back, so ParentPageID and ViewState hold the resolved values for the
			// next Rebind.
			AuthorizedPageStripDetail authorizedTabs = new AuthorizedPageStripDetail(Bind, ParentPageID, CurrentParentPageID);
			ParentPageID = authorizedTabs.ParentPageID;
			CurrentParentPageID = authorizedTabs.CurrentParentPageID;
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation InitData authorizedTabs.Count: {0}",
						authorizedTabs.Count),
						NavTraceSwitch.Sw.Info);
			}
			TableRow dl1 = new TableRow();
			dl1.VerticalAlign = VerticalAlign.Top;
			if (MenuHeight != Unit.Empty) {
				dl1.Height = MenuHeight;
			}

			// Counts top-level pages that pass the three filters below. A row is closed when c %
			// NbColumns equals NbColumns - 1. With 2 columns that happens after c = 1, 3, 5, and
			// so on.
			int c = 0;
			bool formAuth = (Config.AuthenticationMode == System.Web.Configuration.AuthenticationMode.Forms);
			IZenreNoUser user = PortalSettings.CurrentUser;
			// A null user counts as anonymous.
			bool authenticated = (user != null) ? !user.IsAnonymous : false;

			//  show root menu items
			for (int i = 0; i < authorizedTabs.Count; i++) {
				PageStripDetails myPage = authorizedTabs[i];
				if (myPage.OkForMenus) {
					if (formAuth || !myPage.FormsOnly) {
						if (authenticated || !myPage.AuthenticatedOnly) {
							AddMainRadPanel(i, dl1, myPage);
							if (c % NbColumns == NbColumns - 1) {
								Rows.Add(dl1);
								dl1 = new TableRow();
								dl1.VerticalAlign = VerticalAlign.Top;
								if (MenuHeight != Unit.Empty) {
									dl1.Height = MenuHeight;
								}
							}
							c++;
						}
					}
				}
			}
			// Pads the last partial row. With 5 pages and 2 columns, mod is 1, so one empty cell
			// is added and the row is appended. When mod is 0 the loop has already appended the
			// last row.
			int mod = c % NbColumns;
			if (mod != 0) {
				for (int i = NbColumns - mod; i > 0; i-- ) {
					TableCell dc = new TableCell();
					dl1.Cells.Add(dc);
				}
				Rows.Add(dl1);
			}
			// The site map cell spans all NbColumns columns, on a row of its own.
			if (ShowSiteMap) {
				dl1 = new TableRow();

				TableCell mdc = new TableCell();
				mdc.ColumnSpan = this.NbColumns;

				SiteMapPath sitePath = new SiteMapPath();
				sitePath.PathSeparator = this.PathSeparator;
				sitePath.SiteMapProvider = this.SiteMapProvider;
				if (this.PathSeparatorStyle != null) {
					sitePath.PathSeparatorStyle.CopyFrom(this.PathSeparatorStyle);
				}
				if (this.CurrentNodeStyle != null) {
					sitePath.CurrentNodeStyle.CopyFrom(this.CurrentNodeStyle);
				}
				if (this.NodeStyle != null) {
					sitePath.NodeStyle.CopyFrom(this.NodeStyle);
				}
				if (this.RootNodeStyle != null) {
					sitePath.RootNodeStyle.CopyFrom(this.RootNodeStyle);
				}
				mdc.Controls.Add(sitePath);
				dl1.Cells.Add(mdc);
				Rows.Add(dl1);
			}
		}

		private string CreateLocalUrl(int id) {
			string pageKeyPhrase = portalSettings.ActivePageSettings.PageKeyPhrase;
			string tab = string.Empty;
			char c;
			foreach (char c2 in pageKeyPhrase) {
				c = c2;
				if (char.IsLetterOrDigit(c)) {
					tab = tab + c;
				}
				else {
					tab = tab + "_";
				}
			}

			// Builds the URL of the active page, not of page id, and adds CurrentParentPageID=id.
			// Following it reloads the current page, where the CurrentParentPageID property takes
			// id from the query string.
			string url = HttpUrlBuilder.BuildUrlWithCustomAttributes(
				portalSettings.ActivePageSettings.PageID, string.Format("{0}={1}", "CurrentParentPageID", id));
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation CreateLocalUrl id: {0}, url: {1}",
						id, url),
						NavTraceSwitch.Sw.Info);
			}

			return url;
		}

		/// <summary>
		/// Reads the image table returned by GetSkinImageMenu(false), keyed by the lowercased skin
		/// id. An unknown key leaves ImageUrl unchanged. Any exception is traced and swallowed, so
		/// the menu still renders.
		/// </summary>
		private void SetImageUrl(Image im, string wSkinID) {
			try {
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation SetImageUrl wSkinID: {0}",
							wSkinID),
							NavTraceSwitch.Sw.Info);
				}
				Hashtable skTb = this.portalSettings.GetSkinImageMenu(false);
				bool OkSkin = (skTb[wSkinID] != null);
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation SetImageUrl OkSkin: {0}, wSkinID: {1}, skTb.Count: {2}",
							OkSkin, wSkinID, skTb.Count),
							NavTraceSwitch.Sw.Info);
				}
				if (OkSkin) {
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation SetImageUrl skTb[wSkinID] : {0}",
								skTb[wSkinID]),
								NavTraceSwitch.Sw.Info);
					}
					im.ImageUrl = (string)skTb[wSkinID];
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
								"[V]PageRadPanelMenuNavigation SetImageUrl mn.ImageUrl: {0}",
								im.ImageUrl),
								NavTraceSwitch.Sw.Info);
					}
				}
			}
			catch (Exception ex) {
				if (NavTraceSwitch.Sw.TraceError) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[E]PageRadPanelMenuNavigation SetImageUrl ex: {0}",
							ex),
							NavTraceSwitch.Sw.Info);
				}
			}
		}

		/// <summary>
		/// If the user fails the role check, no cell is added for the page, although InitData still
		/// counts it in c. Otherwise it builds a cell holding a one-row table: the image cell, then
		/// the panel cell. A description row is added when nothing shows under the panel.
		/// </summary>
		protected virtual void AddMainRadPanel(
			int idx, TableRow dl1, PageStripDetails myPage) {
			bool okRole = PortalSecurity.IsUserInRoles(myPage.AuthorizedRoles);
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel PageName: {0}, PageID: {1}, OkRole: {2}, Roles: {3}",
						myPage.PageName, myPage.PageID, okRole, myPage.AuthorizedRoles),
						NavTraceSwitch.Sw.Info);
			}
			if (!okRole) {
				return;
			}

			TableCell dc = new TableCell();
			// Integer percentage, for example 100 / 3 gives "33%".
			string width = string.Format("{0}%", (100 / NbColumns));
			dc.Width = new Unit(width);
			dl1.Cells.Add(dc);
			Table tb = new Table();
			tb.Width = new Unit("100%");

      // use <table> because <div> has problem in IE6/7 with border and position (ie image align top vs middle); no in FF and IE8 browser
			tb.CellPadding = PanelCellPadding;
			tb.CellSpacing = PanelCellSpacing;
			TableRow dl = new TableRow();
			TableCell tcIm = new TableCell();
			tcIm.VerticalAlign = VerticalAlign.Top;

			Image im = new Image();
			// idx is the page's position in authorizedTabs, which keeps image IDs distinct within
			// this control.
			im.ID = string.Format("img_{0}", idx);
			im.ImageAlign = ImageAlign.Baseline;
			// The lowercased PageImage is the lookup key for both image tables. An empty value
			// falls back to "defaultskin".
			string wSkinID = myPage.PageImage.ToLower(CultureInfo.InvariantCulture);
			if (string.IsNullOrEmpty(wSkinID)) {
				wSkinID = "defaultskin";
			}
			SetImageUrl(im, wSkinID);
			tcIm.Controls.Add(im);
			if (LargeImgWidth != Unit.Empty) {
				tcIm.Width = LargeImgWidth;
			}
			dl.Cells.Add(tcIm);

			TableCell tcPN = new TableCell();
			RadPanelBar mn = new RadPanelBar();
      // Added to PanelsList before it is filled, so SelectMenuItem and Rebind reach every bar
      // built.
      PanelsList.Add(mn);
			mn.Skin = this.SkinID;
			mn.ExpandMode = ExpandMode;
			if (MenuHeight != Unit.Empty) {
				mn.Height = MenuHeight;
			}
			// The root item's text is the key phrase. The home page also gets the portal name
			// appended, and the tooltip repeats the final text.
			RadPanelItem rmn = new RadPanelItem(myPage.PageKeyPhrase);
			if (myPage.PageID == StStr.HomePageID) { // Home page is different
				rmn.Text = string.Format("{0} {1}", myPage.PageKeyPhrase, portalSettings.PortalName);
			}
			rmn.ToolTip = rmn.Text;
			// SelectMenuItem matches on this page ID string.
			rmn.Value = myPage.PageID.ToString();
			rmn.Width = new Unit("100%");			
			rmn.Expanded = true;
			mn.Items.Add(rmn);
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel PageName: {0}, PageID: {1}, PageImage: {2}",
						myPage.PageName, myPage.PageID, myPage.PageImage),
						NavTraceSwitch.Sw.Info);
			}
			// Raises the depth to 1 around the child build, so RootSubLevels or SubLevels of 0
			// shows no children.
			currentDepth++;
			// Taken from the raw child count before filtering. A page whose children are all
			// hidden by role or depth is not treated as a leaf.
			bool noSub = (myPage.Pages.Count == 0);
			if (RadPanelOnly) {
				RecursePanelItem(myPage.Pages, rmn);
			}
			else {
				RecurseMainMenu(myPage.Pages, rmn);
			}
			currentDepth--;
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel PageName: {0}, Count: {1}, FullMenus: {2}",
						myPage.PageName, rmn.Items.Count, FullMenus),
						NavTraceSwitch.Sw.Info);
			}
			// Leaf pages link directly to themselves. Pages with children link back through
			// CreateLocalUrl when FullMenus is false. Otherwise the root item has no URL and only
			// holds its children.
			if (noSub) {
				rmn.NavigateUrl = MenuHelper.GiveMeUrl(
					myPage.PageKeyPhrase, myPage.PageID, myPage.Flags, UseTabNameInUrl);
			}
			else if (!FullMenus) {
				rmn.NavigateUrl = CreateLocalUrl(myPage.PageID);
			}

			if (this.ShowImages) {
				// Uses the panel image table (GetSkinImageMenu(true)), separate from the large
				// image set earlier with the false table.
				SetPanelImageUrl(rmn, wSkinID);
			}
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel PageName: {0}, mn.NavigateUrl : {1}",
						myPage.PageName, rmn.NavigateUrl),
						NavTraceSwitch.Sw.Info);
			}
			tcPN.Controls.Add(mn);
			dl.Cells.Add(tcPN);
			tb.Rows.Add(dl);

			// HasMenu is set only by RecurseMainMenu, and only when its RadMenu received at least
			// one item.
			bool noMenu = (rmn.Attributes["HasMenu"] == null);
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel RadPanelOnly: {0}, mn.Items.Count: {1}.", 
						RadPanelOnly, rmn.Items.Count, noMenu),
						NavTraceSwitch.Sw.Info);
			}
			// A description row is added when no children are visible: in panel mode when the root
			// item has no items, in menu mode when no RadMenu was attached. Its first cell is left
			// empty to line up under the image column.
			if ((RadPanelOnly && rmn.Items.Count == 0)
				|| (!RadPanelOnly && noMenu != false)) {

				dl = new TableRow();
				TableCell dc2 = new TableCell();
				dl.Cells.Add(dc2);
				dc2 = new TableCell();
				Label lb = new Label();
				lb.SkinID = "MenuLabel";
				lb.Text = GetPageMetaDescription(myPage.PageID);
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation AddMainRadPanel Label.Text: '{0}'.", 
							lb.Text),
							NavTraceSwitch.Sw.Info);
				}
				dc2.Controls.Add(lb);
				dl.Cells.Add(dc2);
				tb.Rows.Add(dl);
			}
			dc.Controls.Add(tb);
		}

		private string GetPageMetaDescription(int pgID) {
			CultureInfo langCult = portalSettings.PortalContentLanguage;
			// Keys use the upper-cased culture name with hyphens turned into underscores. For
			// "fr-FR" the first key is "PAGEMETADESCRIPTION_FR_FR" and the parent key is
			// "PAGEMETADESCRIPTION_FR".
			string langKey = ("PAGEMETADESCRIPTION_" + langCult.Name.ToUpper().Replace('-', '_'));
			string langKey2 = string.Empty;
			if (!langCult.IsNeutralCulture) {
				langKey2 = ("PAGEMETADESCRIPTION_" + langCult.Parent.Name.ToUpper().Replace('-', '_'));
			}
			// Lookup order: the exact culture, then the parent culture (skipped for neutral
			// cultures), then "PAGEKEYPHRASE". Each later key is tried only while the result is
			// null or empty.
			string res = PgDB.GetPageSingleCustomSettings(pgID, langKey);
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation GetPageMetaDescription PageId: {0}, langKey: {1}, RESULT: '{2}'",
						pgID, langKey, res),
						NavTraceSwitch.Sw.Info);
			}
			if (string.IsNullOrEmpty(res)) {
				if (!langCult.IsNeutralCulture) {
					res = PgDB.GetPageSingleCustomSettings(pgID, langKey2);
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
								"[V]PageRadPanelMenuNavigation GetPageMetaDescription PageId: {0}, langKey2: {1}, RESULT: '{2}'",
								pgID, langKey2, res),
								NavTraceSwitch.Sw.Info);
					}
				}

				if (string.IsNullOrEmpty(res)) {
					langKey = "PAGEKEYPHRASE";
					res = PgDB.GetPageSingleCustomSettings(pgID, langKey);
				}
			}

			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[V]PageRadPanelMenuNavigation GetPageMetaDescription PageId: {0}, langKey: {1}, RESULT: '{2}'",
					pgID, langKey, res),
					NavTraceSwitch.Sw.Info);
			}
			// The final trace shows langKey as "PAGEKEYPHRASE" only when the third lookup ran.
			return res;
		}

		/// <summary>
		/// Same lookup as SetImageUrl, but on the panel image table (true). On a hit it also puts
		/// the image left of the text and resets the tooltip to the item text. Exceptions are
		/// traced and swallowed.
		/// </summary>
		private void SetPanelImageUrl(RadPanelItem mn, string wSkinID) {
			try {
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation SetPanelImageUrl wSkinID: {0}",
							wSkinID),
							NavTraceSwitch.Sw.Info);
				}
				Hashtable skTb = this.portalSettings.GetSkinImageMenu(true);
				bool OkSkin = (skTb[wSkinID] != null);
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation SetPanelImageUrl OkSkin: {0}, wSkinID: {1}, skTb.Count: {2}",
							OkSkin, wSkinID, skTb.Count),
							NavTraceSwitch.Sw.Info);
				}
				if (OkSkin) {
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
								"[V]PageRadPanelMenuNavigation SetPanelImageUrl skTb[wSkinID] : {0}",
								skTb[wSkinID]),
								NavTraceSwitch.Sw.Info);
					}
					mn.ImageUrl = (string)skTb[wSkinID];
					mn.ImagePosition = RadPanelItemImagePosition.Left;
					mn.ToolTip = mn.Text;
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
								"[V]PageRadPanelMenuNavigation SetPanelImageUrl mn.ImageUrl: {0}",
								mn.ImageUrl),
								NavTraceSwitch.Sw.Info);
					}
				}
			}
			catch(Exception ex) {
				if (NavTraceSwitch.Sw.TraceError) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[E]PageRadPanelMenuNavigation SetPanelImageUrl ex: {0}",
							ex),
							NavTraceSwitch.Sw.Info);
				}
			}
		}

		/// <summary>
		/// Adds each child that passes OkForMenus and the role check as a nested RadPanelItem,
		/// recursing while the depth limit allows. The FormsOnly and AuthenticatedOnly filters
		/// apply only at the top level.
		/// </summary>
		protected virtual void RecursePanelItem(
			PageStripDetailsList t, RadPanelItem mn) {
			if (NavTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]PageRadPanelMenuNavigation RecursePanelItem BEG sub pages Count: {0}, SubLevels: {1}, currentDepth: {2}", 
						  t.Count, SubLevels, currentDepth),
					  NavTraceSwitch.Sw.Info);
			}
			// Example with isRoot and RootSubLevels 2: depth 1 and depth 2 levels are added, and
			// the call at depth 3 adds nothing.
			if ((t.Count > 0) && ((isRoot && currentDepth <= RootSubLevels) || (!isRoot && currentDepth <= SubLevels))) {
				for (int i = 0; i < t.Count; i++) {
					PageStripDetails mySubTab = t[i];
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation RecursePanelItem mySubTab.PageName: {0}, PageID: {1}",
							mySubTab.PageName, mySubTab.PageID),
							NavTraceSwitch.Sw.Info);
					}
					if (mySubTab.OkForMenus && PortalSecurity.IsUserInRoles(mySubTab.AuthorizedRoles)) {
						RadPanelItem rmn = new RadPanelItem(mySubTab.PageKeyPhrase);
						rmn.ToolTip = rmn.Text;
						rmn.Value = mySubTab.PageID.ToString();
						// Nested items get images only when ShowImages is on, unlike the root
						// item, which is also gated by ShowImages in AddMainRadPanel.
						if (ShowImages) {
							string wSkinID = mySubTab.PageImage.ToLower(CultureInfo.InvariantCulture);
							if (string.IsNullOrEmpty(wSkinID)) {
								wSkinID = "defaultskin";
							}
							SetPanelImageUrl(rmn, wSkinID);
							if (SmallImgHeight != Unit.Empty) {
								rmn.Height = SmallImgHeight;
							}
						}

						mn.Items.Add(rmn);
						currentDepth++;
						bool noSub = (mySubTab.Pages.Count == 0);

						RecursePanelItem(mySubTab.Pages, rmn);

						currentDepth--;
						// With no visible children, the item links to the page itself when
						// FullMenus is set or the page truly has no children. Otherwise its
						// children exist but are hidden, and it links back through CreateLocalUrl.
						// With visible children and FullMenus off, it links back and starts
						// expanded.
						if (rmn.Items.Count == 0) {
							if (NavTraceSwitch.Sw.TraceVerbose) {
								Trace.WriteLine(
									string.Format(CultureInfo.InvariantCulture,
									"[V]PageRadPanelMenuNavigation RecursePanelItem FullMenu: {0}, Page.Count: {1}",
									  FullMenus, mySubTab.Pages.Count),
									  NavTraceSwitch.Sw.Info);
							}
							if (FullMenus || noSub) {
								rmn.NavigateUrl = MenuHelper.GiveMeUrl(
									mySubTab.PageKeyPhrase, mySubTab.PageID, mySubTab.Flags, UseTabNameInUrl);
							}
							else {
								rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
							}
						}
						else if (!FullMenus) {
							rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
							rmn.Expanded = true;
						}

						if (NavTraceSwitch.Sw.TraceVerbose) {
							Trace.WriteLine(
								string.Format(CultureInfo.InvariantCulture,
									"[V]PageRadPanelMenuNavigation RecursePanelItem Adding RadPanelItem Value: {0}.",
									rmn.Value),
									NavTraceSwitch.Sw.Info);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects all visible children into one vertical RadMenu and recurses through
		/// RecurseMenu. The menu is attached to the panel item's Controls, and HasMenu is marked,
		/// only when it got at least one item.
		/// </summary>
		protected virtual void RecurseMainMenu(
			List<PageStripDetails> t, RadPanelItem mn) {
			if ((t.Count > 0) && ((isRoot && currentDepth <= RootSubLevels) || (!isRoot && currentDepth <= SubLevels))) {
				RadMenu rm = new RadMenu();
				rm.Flow = ItemFlow.Vertical;
				rm.SkinID = this.MenuSkin;
				rm.Width = new Unit("100%");
				for (int i = 0; i < t.Count; i++) {
					PageStripDetails mySubTab = t[i];
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation RecurseMainMenu mySubTab.PageName: {0}, PageID: {1}",
							mySubTab.PageName, mySubTab.PageID),
							NavTraceSwitch.Sw.Info);
					}
					if (mySubTab.OkForMenus && PortalSecurity.IsUserInRoles(mySubTab.AuthorizedRoles)) {
						RadMenuItem rmn = new RadMenuItem(mySubTab.PageKeyPhrase);
						rmn.ToolTip = rmn.Text;
						// Set only on this first menu level; RecurseMenu does not set it on deeper
						// items.
						rmn.Attributes["z-index"] = "-1";
						rmn.Value = mySubTab.PageID.ToString();

						rm.Items.Add(rmn);
						currentDepth++;
						bool noSub = (mySubTab.Pages.Count == 0);
						RecurseMenu(mySubTab.Pages, rmn);
						currentDepth--;
						if (rmn.Items.Count == 0) {
							// Same link rules as RecursePanelItem, except that items with visible
							// children are not expanded here.
							if (FullMenus || noSub) {
								rmn.NavigateUrl = MenuHelper.GiveMeUrl(
									mySubTab.PageKeyPhrase, mySubTab.PageID, mySubTab.Flags, UseTabNameInUrl);
							}
							else {
								rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
							}
						}
						else if (!FullMenus) {
							rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
						}

						if (NavTraceSwitch.Sw.TraceVerbose) {
							Trace.WriteLine(
								string.Format(CultureInfo.InvariantCulture,
									"[V]PageRadPanelMenuNavigation RecurseMainMenu Adding RadMenuItem Value: {0}, to new RadMenu",
									rmn.Value),
									NavTraceSwitch.Sw.Info);
						}
					}
				}
				if (NavTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation RecurseMainMenu Adding RadMenuItem RadMenu.Items.Count",
							rm.Items.Count),
							NavTraceSwitch.Sw.Info);
				}
				if (rm.Items.Count > 0) {
					mn.Attributes["HasMenu"] = "True";
					mn.Controls.Add(rm);
				}
			}
		}

		/// <summary>
		/// Nested RadMenuItem version of the same walk. It applies the same filters, depth limit
		/// and link rules, with no images or expansion.
		/// </summary>
		protected virtual void RecurseMenu(
			List<PageStripDetails> t, RadMenuItem mn) {
			if ((t.Count > 0) && ((isRoot && currentDepth <= RootSubLevels) || (!isRoot && currentDepth <= SubLevels))) {
				for (int i = 0; i < t.Count; i++) {
					PageStripDetails mySubTab = t[i];
					if (NavTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(
							string.Format(CultureInfo.InvariantCulture,
							"[V]PageRadPanelMenuNavigation RecurseMenu PageName: {0}, PageID: {1}, currentDepth: {2}",
								mySubTab.PageName, mySubTab.PageID, currentDepth), NavTraceSwitch.Sw.Info);
					}
					if (mySubTab.OkForMenus && PortalSecurity.IsUserInRoles(mySubTab.AuthorizedRoles)) {
						RadMenuItem rmn = new RadMenuItem(mySubTab.PageKeyPhrase);
						rmn.ToolTip = rmn.Text;
						rmn.Value = mySubTab.PageID.ToString();
						mn.Items.Add(rmn);
						currentDepth++;
						bool noSub = (mySubTab.Pages.Count == 0);
						RecurseMenu(mySubTab.Pages, rmn);
						currentDepth--;
						if (rmn.Items.Count == 0) {
							if (FullMenus || noSub) {
								rmn.NavigateUrl = MenuHelper.GiveMeUrl(
									mySubTab.PageKeyPhrase, mySubTab.PageID, mySubTab.Flags, UseTabNameInUrl);
							}
							else {
								rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
							}
						}
						else if (!FullMenus) {
							rmn.NavigateUrl = CreateLocalUrl(mySubTab.PageID);
						}
					}
				}
			}
		}

		// *********************************************************************
		//
		// protected override void OnPreRender(EventArgs e) 
		//   Register the client status script when mouse tracking is on
		// 
		// *********************************************************************

		protected override void OnPreRender(EventArgs e) {
			// Traces through WebControlsTraceSwitch, while the rest of this control traces through
			// NavTraceSwitch.
			if (WebControlsTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
						"[V]RadPanelMenuNavigation OnPreRender BEG IsPostBack: {0}, Visible: {1}",
						Page.IsPostBack, Visible),
						WebControlsTraceSwitch.Sw.Info);
			}

			// The status script needs the hosting page to be a ADNPage. It is skipped in the
			// designer.
			if (TrackClientMouse && !DesignMode) {
				((ADNPage)this.Page).RegisterStatusScript();
			}
			// The status script is registered before base.OnPreRender runs.
			base.OnPreRender(e);
			if (WebControlsTraceSwitch.Sw.TraceVerbose) {
				Trace.WriteLine(
					"[V]RadPanelMenuNavigation OnPreRender END.",
						WebControlsTraceSwitch.Sw.Info);
			}
		}
	}
}
