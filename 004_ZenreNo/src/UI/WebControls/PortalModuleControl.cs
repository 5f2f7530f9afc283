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
