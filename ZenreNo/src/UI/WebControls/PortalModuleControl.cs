using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using ZenreNo.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.Helpers;
using ZenreNo.Security;

namespace ZenreNo.UI.WebControls
{
	public class ModuleEventArgs : EventArgs
	{
		/// <summary>Set by a handler to stop the update.</summary>
		public bool Cancel;
	}

	public delegate void PortalModuleEventHandler(object sender, ModuleEventArgs e);

	/// <summary>
	/// Base of the portal's modules (user controls): the module's configuration on its page, its
	/// settings (the defaults its initializer declares, with the values stored for the module) and
	/// what installing the module's definition runs.
	/// </summary>
	public class PortalModuleControl : UserControl, ISettingsOwner
	{
		/// <summary>Who provides a kind of module.</summary>
		public enum VersionType
		{
			Built_In,
			Custom
		}

		private ModuleConfiguration _moduleConfiguration;
		protected ModuleSettingsDictionary _baseSettings;
		private ModuleSettingsDictionary _settings;

		public int PortalID { get; set; }
		public bool ReadOnly { get; set; }

		/// <summary>Raised when the page asks its modules to save (the CRM form's save).</summary>
		public event PortalModuleEventHandler ADNUpdateModule;

		/// <summary>Declares the module's default settings when it is made: the CRM modules read _baseSettings from their Page_PreInit on.</summary>
		public PortalModuleControl()
		{
			_baseSettings = new ModuleSettingsDictionary();
			InitPortalModuleControl(_baseSettings);
		}

		/// <summary>The module as placed on its page; setting it forgets the settings read for another one.</summary>
		public ModuleConfiguration ModuleBaseConfiguration
		{
			get { return _moduleConfiguration; }
			set
			{
				_moduleConfiguration = value;
				_settings = null;
			}
		}

		public int ModuleID
		{
			get { return _moduleConfiguration == null ? 0 : _moduleConfiguration.ModuleID; }
		}

		public PortalSettings portalSettings
		{
			get { return (PortalSettings)HttpContext.Current.Items["PortalSettings"]; }
		}

		/// <summary>The initializer that declared this module's default settings.</summary>
		protected ISettingsInitializer PortalModuleInitializer { get; set; }

		/// <summary>Declares the module's settings with their defaults; a kind of module puts its own initializer.</summary>
		public virtual void InitPortalModuleControl(ModuleSettingsDictionary bSettings)
		{
			PortalModuleInitializer = new PortalModuleControlSI(bSettings, this);
		}

		/// <summary>The module's settings with their defaults only.</summary>
		public ModuleSettingsDictionary BaseSettings
		{
			get
			{
				if (_baseSettings == null)
				{
					_baseSettings = new ModuleSettingsDictionary();
					InitPortalModuleControl(_baseSettings);
				}
				return _baseSettings;
			}
		}

		/// <summary>The module's settings with the values stored for it (and for the module it takes its settings from).</summary>
		public ModuleSettingsDictionary Settings
		{
			get
			{
				if (_settings == null)
				{
					_settings = BaseSettings.LoadModuleSettings(ModuleID);
					if (_moduleConfiguration != null && _moduleConfiguration.ModuleSettingsID != 0)
						_settings.LoadAndMergeDic(_moduleConfiguration, (ADNPage)Page);
				}
				return _settings;
			}
			set { _settings = value; }
		}

		/// <summary>The title in the content language (MODULESETTINGS_TITLE_xx_XX), else the module's title.</summary>
		public string TitleText
		{
			get
			{
				string title = _moduleConfiguration == null ? string.Empty : _moduleConfiguration.ModuleTitle;
				CultureInfo c = portalSettings == null ? CultureInfo.CurrentUICulture : portalSettings.PortalContentLanguage;
				Settings.StringValue("MODULESETTINGS_TITLE_" + c.Name.ToUpperInvariant().Replace('-', '_'), ref title);
				return title;
			}
		}

		/// <summary>The id of the kind of module (its definition).</summary>
		public virtual Guid GuidID
		{
			get { return Guid.Empty; }
		}

		public virtual string Category
		{
			get { return string.Empty; }
		}

		public virtual string CategoryName
		{
			get { return LocalizeHelper.Localize(Category, Category); }
		}

		public virtual bool AdminModule
		{
			get { return false; }
		}

		public virtual VersionType ModuleType
		{
			get { return VersionType.Custom; }
		}

		/// <summary>Whether the module layout is drawn around the module.</summary>
		public virtual bool ApplyLayout
		{
			get { return Settings["MODULESETTINGS_APPLY_MODULELAYOUT"].ToBool(); }
		}

		/// <summary>Whether the user may add items to the module.</summary>
		public virtual bool CanAdd
		{
			get { return !ReadOnly && _moduleConfiguration != null && PortalSecurity.IsUserInRoles(_moduleConfiguration.AuthorizedAddRoles); }
		}

		private global::ZenreNo.Core.ZenreNo _adn;

		/// <summary>Whether the portal's licence is valid (as for the page).</summary>
		protected virtual bool CheckLicense
		{
			get
			{
				if (_adn == null)
					_adn = new global::ZenreNo.Core.ZenreNo();
				return _adn.License.IsValid;
			}
		}

		/// <summary>Whether the portal runs on a demo licence.</summary>
		public virtual bool IsDemo
		{
			get
			{
				if (_adn == null)
					_adn = new global::ZenreNo.Core.ZenreNo();
				return _adn.DemoMode;
			}
		}

		/// <summary>Run by the page when it loads the module, before the page's own PreInit ends.</summary>
		public virtual void Page_PreInit(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(AddUrl) && AddButton == null && CanAdd)
			{
				string query = "mid=" + ModuleID + (Request.QueryString.Count > 0 ? "&" + Request.QueryString : string.Empty);
				AddButton = new System.Web.UI.WebControls.HyperLink { Text = LocalizeHelper.Localize(AddText, AddText), NavigateUrl = global::ZenreNo.Core.HttpUrlBuilder.BuildUrl(AddUrl, query) };
				Controls.AddAt(0, AddButton);
			}
		}

		public virtual void OnADNUpdateModule(EventArgs e)
		{
			if (ADNUpdateModule != null)
				ADNUpdateModule(this, new ModuleEventArgs());
		}

		/// <summary>The languages of the portal, led by the invariant culture when asked.</summary>
		public static CultureInfo[] GetLanguageList(bool addInvariantCulture)
		{
			PortalSettings ps = HttpContext.Current == null ? null : (PortalSettings)HttpContext.Current.Items["PortalSettings"];
			string list = ps == null ? ZenreNo.Settings.Config.DefaultLanguage : ps.CustomSettings[StStr.SiteSettingsLangList].Value;
			List<CultureInfo> res = new List<CultureInfo>(PortalSettings.ParseLanguages(list));
			if (addInvariantCulture)
				res.Insert(0, CultureInfo.InvariantCulture);
			return res.ToArray();
		}

		// Installing the module's definition: a kind of module overrides what it needs.
		public virtual void Install(IDictionary stateSaver, bool backupCustomizations, bool publish) { }
		public virtual void ReInstall(IDictionary stateSaver, bool backupCustomizations, bool publish) { }
		public virtual void Uninstall(IDictionary stateSaver, bool backupCustomizations, bool publish) { }
		public virtual void PostInstall(IDictionary stateSaver, bool install, bool backupCustomizations, bool publish) { }
		public virtual void Commit(IDictionary stateSaver) { }
		public virtual void Rollback(IDictionary stateSaver) { }

		/// <summary>The resource group of the module's own settings; a kind of module names its own.</summary>
		public virtual string ExtendedResourcesGroup
		{
			get { return string.Empty; }
		}

		/// <summary>The kind of module (definition id) whose settings this one may take; none by default.</summary>
		public virtual Guid ModuleSettingsFilterGuid
		{
			get { return Guid.Empty; }
		}

		// The roles written for the pages and modules a module creates.
		public string DBAllUser = ZenreNo.Settings.Config.InternallAllUsersRole;
		public string DBAllUser2 = ZenreNo.Settings.Config.InternallAllUsersRole + ";";
		public string DBAdmin2 = ZenreNo.Settings.Config.InternalAdminRole + ";";

		/// <summary>The portal page holding the module.</summary>
		public ADNPage ADNPage
		{
			get { return Page as ADNPage; }
		}

		public bool IsInAsyncPostBack
		{
			get { return ADNPage != null && ADNPage.IsInAsyncPostBack; }
		}

		/// <summary>The module whose settings this one takes (0: its own).</summary>
		public int ModuleSettingsID
		{
			get { return _moduleConfiguration == null ? 0 : _moduleConfiguration.ModuleSettingsID; }
		}

		public bool UseSettingsFromAnotherModule
		{
			get { return ModuleSettingsID != 0; }
		}

		public bool IsEditable
		{
			get { return !ReadOnly && _moduleConfiguration != null && PortalSecurity.IsUserInRoles(_moduleConfiguration.AuthorizedEditRoles); }
		}

		public bool IsDeletable
		{
			get { return !ReadOnly && _moduleConfiguration != null && PortalSecurity.IsUserInRoles(_moduleConfiguration.AuthorizedDeleteRoles); }
		}

		/// <summary>The validation group of the module's update button ("updateBtn"), which raises ADNUpdateModule.</summary>
		public string ValidationGroup
		{
			get { return (string)ViewState["ValidationGroup"] ?? string.Empty; }
			set { ViewState["ValidationGroup"] = value; }
		}

		/// <summary>The text (resource key) and page of the module's Add link, set before Page_PreInit builds it.</summary>
		public string AddText { get; set; }
		public string AddUrl { get; set; }
		/// <summary>The Add link, first in the module, when the user may add (built by Page_PreInit); it opens AddUrl for this module with the page's query.</summary>
		public Control AddButton { get; private set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			System.Web.UI.WebControls.IButtonControl update = FindControl("updateBtn") as System.Web.UI.WebControls.IButtonControl;
			if (update != null)
			{
				update.ValidationGroup = ValidationGroup;
				update.Click += delegate { OnADNUpdateModule(EventArgs.Empty); };
			}
		}

		// The dock layout of a module's docks: the stand-in's docks keep no positions to restore or store.
		protected void DockWindowLayout_LoadDockLayout(object sender, Telerik.Web.UI.DockLayoutEventArgs e) { }
		protected void DockWindowLayout_SaveDockLayout(object sender, Telerik.Web.UI.DockLayoutEventArgs e) { }
	}

	/// <summary>A module with settings of its own per user (CustomizedUserSettings, declared by the module).</summary>
	public class PortalModuleControlCustom : PortalModuleControl
	{
		private readonly ModuleSettingsDictionary _customizedUserSettings = new ModuleSettingsDictionary();

		public ModuleSettingsDictionary CustomizedUserSettings
		{
			get { return _customizedUserSettings; }
		}
	}
}
