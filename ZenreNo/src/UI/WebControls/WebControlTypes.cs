using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
	/// <summary>An HTML editor the portal's edit pages use.</summary>
	public interface IHtmlEditor
	{
		string ImageFolder { get; set; }
		string TextContent { get; set; }
		string TextNoContent { get; set; }
		bool SupportsTranslator { get; set; }
		Unit Height { get; set; }
		Unit Width { get; set; }
	}

	/// <summary>A menu of the page's portal, rebound when the pages change.</summary>
	public interface IPortalMenu
	{
		void ResetCache();
		void Rebind();
		bool SelectMenuItem(int wPageId);
		Control AjaxControl { get; }
		bool ShouldRegisterInAjaxManager { get; }
	}

	/// <summary>A control that lists the portal's pages.</summary>
	public interface INavigation
	{
		bool UseTabNameInUrl { get; set; }
		bool AutoBind { get; set; }
		BindOption Bind { get; set; }
		int ParentPageID { get; set; }
	}

	/// <summary>The panes control of a page layout.</summary>
	public interface IZenreNoPane
	{
		void InitPanes(Page page);
	}

	public class RadTreeComboPagesTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("RadTreeComboPagesTrace", "Trace Switch for RadTreeComboPages");
	}

	/// <summary>A button of a module's title bar.</summary>
	public class ModuleButton : ImageButton
	{
	}

	/// <summary>The three panes of a page layout (left, content, right), each a panel holding a place holder.</summary>
	public class ZenreNoPanesBase : WebControl, INamingContainer, IZenreNoPane
	{
		public bool UsePanels = true;
		public readonly Panel LeftPane = NewPane("leftpane");
		public readonly Panel ContentPane = NewPane("contentpane");
		public readonly Panel RightPane = NewPane("rightpane");

		private static Panel NewPane(string id)
		{
			Panel p = new Panel();
			p.ID = id + "_pnl";
			p.Controls.Add(new PlaceHolder { ID = id });
			return p;
		}

		protected override void CreateChildControls()
		{
			Controls.Add(LeftPane);
			Controls.Add(ContentPane);
			Controls.Add(RightPane);
		}

		/// <summary>Becomes the page's GlobalPane and puts each module of the active page, that the user may see, in its pane.</summary>
		public void InitPanes(Page page)
		{
			ZenreNo.UI.ADNPage p = (ZenreNo.UI.ADNPage)page;
			p.GlobalPane = this;
			EnsureChildControls();
			foreach (ModuleConfiguration m in p.portalSettings.ActivePageSettings.Modules)
				if (ZenreNo.Security.PortalSecurity.IsUserInRoles(m.AuthorizedViewRoles))
					p.GetPane(m.PaneName).Controls.Add(p.LoadPortalModule(ZenreNo.Settings.Path.ApplicationRoot + "/" + m.DesktopSrc, p.portalSettings.PortalID, m, false));
		}
	}

	public class LangChooserEventArgs : EventArgs
	{
	}

	public delegate void LangChooserEventHandler(object sender, LangChooserEventArgs e);

	/// <summary>
	/// Lets the user choose among the portal's languages; the choice is kept in the
	/// "PortalLanguage" cookie and announced by ChangeLanguageNoRedirect.
	/// </summary>
	public class LangChooser : DropDownList
	{
		public const string LanguageCookie = "PortalLanguage";

		/// <summary>Raised when the language changes on a postback (the page is not redirected).</summary>
		public static event LangChooserEventHandler ChangeLanguageNoRedirect;

		public LangChooser()
		{
			AutoPostBack = true;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (HttpContext.Current == null || Items.Count > 0)
				return;
			foreach (CultureInfo c in PortalModuleControl.GetLanguageList(false))
				Items.Add(new ListItem(c.NativeName, c.Name));
			ListItem cur = Items.FindByValue(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
			if (cur != null)
				cur.Selected = true;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			CultureInfo c = CultureInfo.GetCultureInfo(SelectedValue);
			System.Threading.Thread.CurrentThread.CurrentUICulture = c;
			Page.Response.Cookies.Add(new HttpCookie(LanguageCookie, c.Name));
			if (ChangeLanguageNoRedirect != null)
				ChangeLanguageNoRedirect(this, new LangChooserEventArgs());
		}
	}

	/// <summary>A combo whose items are asked on demand to a web service method.</summary>
	public class RadWSCombo : Telerik.Web.UI.RadComboBox
	{
		public readonly string WebServiceMethod;
		public readonly string WebServicePath;

		public RadWSCombo(string webServiceMethod, string webServicePath)
		{
			WebServiceMethod = webServiceMethod;
			WebServicePath = webServicePath;
			EnableLoadOnDemand = true;
		}
	}

	/// <summary>
	/// A combo of the portal's modules (value: module id). SkipList lists ';'-separated module ids
	/// left out, UnSelectables those shown but not choosable; IncludeAdmin keeps the admin page's modules.
	/// </summary>
	public class RadTreeComboModules : Telerik.Web.UI.RadComboBox
	{
		public bool SelectFirst;
		public bool IncludeAdmin;
		public string SkipList = string.Empty;
		public string UnSelectables = string.Empty;

		public string SelectedTreeViewValue
		{
			get { return SelectedValue; }
			set
			{
				Telerik.Web.UI.RadComboBoxItem it = FindItemByValue(value);
				if (it != null)
					it.Selected = true;
			}
		}

		public override void DataBind()
		{
			PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
			string skip = ";" + SkipList + ";", unselectable = ";" + UnSelectables + ";";
			Items.Clear();
			foreach (DataRow row in new ModulesDB().GetModulesSinglePortal(ps.PortalID).Rows)
			{
				string id = row["ModuleID"].ToString();
				if (skip.Contains(";" + id + ";") || (!IncludeAdmin && row["TabID"] != DBNull.Value && (int)row["TabID"] == StStr.PageAdminID))
					continue;
				Telerik.Web.UI.RadComboBoxItem it = new Telerik.Web.UI.RadComboBoxItem(row["ModTitle"].ToString(), id);
				if (unselectable.Contains(";" + id + ";"))
					it.Attributes["disabled"] = "disabled";
				Items.Add(it);
			}
			if (SelectFirst && SelectedIndex < 0 && Items.Count > 0)
				Items[0].Selected = true;
		}
	}
}
