/*
 * Builds the portal a request is for and serves its settings. The page-and-alias constructor reads
 * the portal's language list and picks one from the browser's languages. It then runs one stored
 * procedure: its result sets give the page list and the active page's modules, and its output
 * parameters give the portal and the active page. The portal's custom settings are built lazily on
 * first use from the static BaseSettings table and then replaced by the portal's stored
 * dictionary. Most string and flag properties read through that dictionary. The static members
 * read the current HTTP context (user, identity, active module) or the shared cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.Core;
using ZenreNo.Design;
using ZenreNo.Diagnostics;
using ZenreNo.Security;
using ZenreNo.Settings;
using ZenreNo.UI.DataTypes;
using ZenreNo.UI.WebControls;

namespace ZenreNo.Configuration
{
	/// <summary>
	/// The portal a request is for: built once per request from the portal alias (host) and the
	/// page id by dbo.telvelor_GetPortalSettings, and kept in HttpContext.Items["PortalSettings"].
	/// It carries the portal, its pages, the active page with its modules, and the portal's
	/// custom settings (SITESETTINGS_*).
	/// </summary>
	public class PortalSettings
	{
		/// <summary>
		/// The command is created with this procedure name and handed to GetPortalSettings; the
		/// output parameters read after the reader closes are those of this same command object.
		/// </summary>
		public const string GetPortalSettingsProcedure = "dbo.telvelor_GetPortalSettings";

		public int PortalID;
		public string PortalAlias = string.Empty;
		public string BaseAlias = string.Empty;
		public string PortalName = string.Empty;
		public string PortalPath = string.Empty;
		public PageSettings ActivePageSettings;
		public PageStripDetailsList DesktopPages;
		public CultureInfo PortalContentLanguage;
		public CultureInfo PortalUILanguage;
		public CultureInfo PortalDataFormattingCulture;
		/// <summary>
		/// Stays null until CustomSettings is first read, then holds the portal's dictionary for
		/// the life of this object.
		/// </summary>
		private PortalSettingsDictionary _customSettings;
		/// <summary>
		/// Filled only through AddPortalMenu, which keeps each menu once.
		/// </summary>
		private readonly List<IPortalMenu> _portalMenus = new List<IPortalMenu>();

		/// <summary>
		/// The settings of the request: the portal reached under portalAlias, on page pageID (the
		/// portal's first page when 0 or unknown). Pages are read in the request's language, chosen
		/// among the portal's languages from the browser's.
		/// </summary>
		public PortalSettings(int pageID, string portalAlias)
		{
			PortalsDB pdb = new PortalsDB();
			// An empty or wholly unparseable list falls back to Config.DefaultLanguage inside
			// ParseLanguages, so this array is usually not empty.
			CultureInfo[] languages = ParseLanguages(pdb.GetLanguageList(portalAlias));
			PortalContentLanguage = ChooseLanguage(languages);
			PortalUILanguage = PortalContentLanguage;
			// Only the UI culture is switched to the portal language below; number and date
			// formatting keep the thread's current culture.
			PortalDataFormattingCulture = Thread.CurrentThread.CurrentCulture;
			// This changes the thread's UI culture for the rest of the request, not just for this
			// object.
			Thread.CurrentThread.CurrentUICulture = PortalUILanguage;

			SqlCommand cmd = new SqlCommand(GetPortalSettingsProcedure, pdb.myConnection);
			List<ModuleConfiguration> modules = new List<ModuleConfiguration>();
			// The language goes to the procedure in upper case with '_' for '-', so "fr-FR" is
			// sent as "FR_FR".
			using (SqlDataReader dr = pdb.GetPortalSettings(pageID, portalAlias, PortalContentLanguage.Name.Replace('-', '_').ToUpperInvariant(), cmd))
			{
				// first the portal's pages, then the active page's modules
				DesktopPages = new PageStripDetailsList(dr, string.Empty);
				// The second result set holds the active page's modules; without it the module
				// list stays empty.
				if (dr.NextResult())
				{
					while (dr.Read())
						modules.Add(new ModuleConfiguration(dr, false));
				}
			}
			// In ADO.NET, output parameters hold their values only once the data reader is closed,
			// which is why they are read after the using block and not inside it.
			SqlParameterCollection p = cmd.Parameters;
			// A DBNull portal id marks an unknown alias; the pages and modules already read are
			// dropped with the exception.
			if (p["@PortalID"].Value == DBNull.Value)
				throw new UnknownPortalAliasException("Unknown portal alias: " + portalAlias);
			PortalID = (int)p["@PortalID"].Value;
			PortalAlias = portalAlias;
			PortalName = DBCrmEntity.Str(p["@PortalName"].Value);
			BaseAlias = DBCrmEntity.Str(p["@BaseAlias"].Value);
			PortalPath = DBCrmEntity.Str(p["@PortalPath"].Value);
			ActivePageSettings = new PageSettings();
			ActivePageSettings.PageID = (int)p["@TabID"].Value;
			// A DBNull parent becomes 0, the same value GetRootPage treats as a top-level page.
			ActivePageSettings.ParentPageID = p["@ParentTabID"].Value == DBNull.Value ? 0 : (int)p["@ParentTabID"].Value;
			ActivePageSettings.PageName = DBCrmEntity.Str(p["@TabName"].Value);
			ActivePageSettings.PageKeyPhrase = DBCrmEntity.Str(p["@PageKeyPhrase"].Value);
			ActivePageSettings.AuthorizedRoles = DBCrmEntity.Str(p["@AuthRoles"].Value);
			ActivePageSettings.Modules = modules;
			// Reading CurrentLayout builds CustomSettings, which needs PortalID, so this call must
			// stay after PortalID is set.
			DesktopPages.ResetLayouts(CurrentLayout);
		}

		/// <summary>The settings of a portal given by its id, without a request's page.</summary>
		public PortalSettings(int portalID)
		{
			// This constructor loads no pages, so ActivePageSettings and DesktopPages stay null;
			// GetModuleConfiguration then returns null and GetCurrentPageTheme returns the portal
			// theme.
			DBPortal portal = new PortalsDB().GetPortalObj(portalID);
			if (portal == null)
				throw new ArgumentOutOfRangeException("portalID", portalID, "Unknown portal");
			PortalID = portal.PortalId;
			// Base alias and display name are both taken from the alias here, unlike the request
			// constructor, which reads them from the database.
			PortalAlias = BaseAlias = PortalName = portal.PortalAlias;
			PortalPath = portal.PortalPath;
			// The languages come from the thread as it is, not from the portal's list, and the
			// thread's cultures are left unchanged.
			PortalContentLanguage = PortalUILanguage = Thread.CurrentThread.CurrentUICulture;
			PortalDataFormattingCulture = Thread.CurrentThread.CurrentCulture;
		}

		/// <summary>"en-US=English;fr-FR" gives en-US and fr-FR.</summary>
		internal static CultureInfo[] ParseLanguages(string list)
		{
			List<CultureInfo> res = new List<CultureInfo>();
			// Each ';'-separated part is cut at '=' and the culture name before it is trimmed; for
			// "en-US=English;xx-bad;fr-FR" the result is en-US and fr-FR.
			foreach (string part in (list ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				try
				{
					// An unknown culture name throws an ArgumentException
					// (CultureNotFoundException derives from it), which is swallowed so that only
					// that part is skipped.
					res.Add(CultureInfo.GetCultureInfo(part.Split('=')[0].Trim()));
				}
				catch (ArgumentException)
				{
				}
			}
			// The comparison with the default stops the retry from recursing when the default list
			// itself yields nothing; in that case an empty array is returned.
			if (res.Count == 0 && list != Config.DefaultLanguage)
				return ParseLanguages(Config.DefaultLanguage);
			return res.ToArray();
		}

		/// <summary>The first of the browser's languages the portal has, else the portal's first language.</summary>
		private static CultureInfo ChooseLanguage(CultureInfo[] languages)
		{
			// Outside a request there are no browser languages, so the portal's first language is
			// used.
			string[] wanted = HttpContext.Current == null ? null : HttpContext.Current.Request.UserLanguages;
			if (wanted != null)
			{
				foreach (string w in wanted)
				{
					// The quality part is dropped: "fr;q=0.9" gives "fr".
					string name = w.Split(';')[0].Trim();
					// A browser entry matches either a full culture name or a two-letter code.
					// With portal languages en-US and fr-FR, browser languages "fr-CH" then "fr"
					// match nothing on "fr-CH" and then match fr-FR through its code "fr".
					foreach (CultureInfo c in languages)
						if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.TwoLetterISOLanguageName, name, StringComparison.OrdinalIgnoreCase))
							return c;
				}
			}
			// With no portal languages at all, the invariant culture is used.
			return languages.Length > 0 ? languages[0] : CultureInfo.InvariantCulture;
		}

		#region static members

		/// <summary>The site's web.config, which the cached settings depend on.</summary>
		public static string webConfigPath
		{
			// Outside ASP.NET the app path is null, so the AppDomain's base directory is used
			// instead.
			get { return System.IO.Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "web.config"); }
		}

		public static string ProductVersion
		{
			get { return typeof(PortalSettings).Assembly.GetName().Version.ToString(); }
		}

		/// <summary>The user of the request (set by the authentication part), or null.</summary>
		public static IZenreNoUser CurrentUser
		{
			// The 'as' cast gives null both when no user was stored and when the stored object is
			// of another type.
			get { return HttpContext.Current == null ? null : HttpContext.Current.Items["CurrentUser"] as IZenreNoUser; }
		}

		public static bool IsCurrentUserNull
		{
			get { return CurrentUser == null; }
		}

		public static bool IsCurrentUserSELTATIXPrincipal
		{
			// True only when there is a request and its principal is of that exact class or a
			// subclass.
			get { return HttpContext.Current != null && HttpContext.Current.User is SELTATIXPrincipal; }
		}

		/// <summary>The portal identity of the request's user, or null.</summary>
		public static ZenreNoIdentity CurrentIdentity
		{
			get
			{
				IPrincipal user = HttpContext.Current == null ? null : HttpContext.Current.User;
				return user == null ? null : user.Identity as ZenreNoIdentity;
			}
		}

		/// <summary>Whether the request comes from inside the CRM.</summary>
		public static bool IsUnderCRM
		{
			get { return PortalSecurity.Wrapper.IsUnderCRM; }
		}

		/// <summary>The module the request works on.</summary>
		public static int TheActiveModule
		{
			// Needs a current HTTP context; when nothing was stored for the request it reads as 0.
			get { object o = HttpContext.Current.Items["TheActiveModule"]; return o == null ? 0 : (int)o; }
			set { HttpContext.Current.Items["TheActiveModule"] = value; }
		}

		/// <summary>Drops the cached portal settings of every portal.</summary>
		public static void FlushPortalSettingsCache()
		{
			// Both groups are cleared together, so the next CustomSettings read rebuilds the base
			// settings as well as each portal's values.
			ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_PortalSettings_");
			ZenreNo.Settings.Cache.CurrentCache.RemoveAll("_PortalBaseSettings_");
		}

		/// <summary>The top-level page above the active page (the page itself when it is top-level).</summary>
		public static PageStripDetails GetRootPage(PageSettings activePage, PageStripDetailsList pages)
		{
			// Returns null when the active page is not in the list.
			PageStripDetails found = pages.Find(p => p.PageID == activePage.PageID);
			// Walks up parent links until a top-level page (parent 0): with page 12 under page 5
			// under the root, the result is page 5.
			while (found != null && found.ParentPageID != 0)
			{
				PageStripDetails parent = pages.Find(p => p.PageID == found.ParentPageID);
				// A parent missing from the list ends the walk, and the highest page found so far
				// is returned.
				if (parent == null)
					break;
				found = parent;
			}
			return found;
		}

		#endregion

		/// <summary>The portal's settings: every SITESETTINGS_* with its default, and the values stored for the portal.</summary>
		public PortalSettingsDictionary CustomSettings
		{
			get
			{
				if (_customSettings == null)
				{
					// A fresh default dictionary is built for each PortalSettings object; the
					// created event lets other parts add their own settings before the stored
					// values are applied.
					PortalSettingsDictionary d = GetPortalBaseSettings();
					d.OnPortalSettingsCreated(new PortalSettingsCreatedEventArgs(d));
					string baseKey = ZenreNo.Settings.Cache.Key.PortalBaseSettings(PortalID);
					// The marker holds the current UTC time, and its dependency on web.config
					// drops it whenever that file changes.
					if (!ZenreNo.Settings.Cache.CurrentCache.Exists(baseKey))
						ZenreNo.Settings.Cache.CurrentCache.InsertLong(baseKey, DateTime.UtcNow, new CacheDependency(webConfigPath));
					// The dictionary kept is the one GetPortalCustomSettings returns, with the
					// portal's stored values for the keys.
					_customSettings = d.GetPortalCustomSettings(PortalID);
				}
				return _customSettings;
			}
		}

		private string Setting(string key)
		{
			// v starts empty and is replaced only by what StringValue writes, so a missing value
			// reads as an empty string.
			string v = string.Empty;
			CustomSettings.StringValue(key, ref v);
			return v;
		}

		public AuthenticationMode AuthMode { get { return Config.AuthenticationMode; } }
		public string CurrentTheme { get { return Setting(StStr.SiteTheme2); } }
		public string DefaultCrmTheme { get { return Setting(StStr.SiteCrmTheme2); } }
		public bool NoLayoutUnderCrm { get { return CustomSettings.IsOkKey(StStr.SiteSettingsCRMNoLayout); } }
		public bool UseStyleSheetTheme { get { return CustomSettings.IsOkKey(StStr.SiteUSeStyleSheetTheme); } }
		public bool AllowCustomModulesLayout { get { return CustomSettings.IsOkKey(StStr.SiteAllowCustomModulesLayout); } }
		public bool PortalIsSecured { get { return CustomSettings.IsOkKey(StStr.SiteSettingsPortalIsSecured); } }
		/// <summary>
		/// Empty entries are dropped, so "admin;;files" gives two folders and an empty setting
		/// gives none.
		/// </summary>
		public string[] PortalSecuredDirs { get { return Setting(StStr.SiteSettingsPortalSecuredDirs).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries); } }
		public string MasterPageFile { get { return Setting(StStr.SiteMasterPageFile); } }
		public string CurrentLayout { get { return Setting(StStr.SiteSettingsPageLayout); } }

		/// <summary>The web folder of the current page layout ("&lt;app&gt;/Design/DesktopLayouts/&lt;layout&gt;/").</summary>
		public string PortalLayoutPath { get { return PagesLayoutManager.GlobalLayoutsWebPath + "/" + CurrentLayout + "/"; } }

		public string PortalTitle
		{
			// An empty title setting falls back to the portal name.
			get { string t = Setting(StStr.SiteSettingsPageTitle); return t.Length == 0 ? PortalName : t; }
		}

		/// <summary>The link of the edit-profile page set for the portal, or "" when there is none.</summary>
		public string DefaultEditProfilePageUrl
		{
			// A page is linked only when IntValue reports that an integer page id was found.
			get { int id = 0; return CustomSettings.IntValue(StStr.SiteDefaultEditProfilePage, ref id) ? HttpUrlBuilder.BuildUrl(id) : string.Empty; }
		}

		public string DefaultImageVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultImageFolder); } }
		public string DefaultMediaVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultMediaFolder); } }
		public string DefaultFlashVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultFlashFolder); } }
		public string DefaultSilverlightVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultSilverlightFolder); } }
		public string DefaultDocumentVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultDocumentsFolder); } }
		public string DefaultTemplateVirtualPath { get { return PortalFolder(StStr.SiteSettingsDefaultTemplatesFolder); } }

		/// <summary>A folder of the portal's own folder, as a web path.</summary>
		private string PortalFolder(string key)
		{
			// Joins the application root, the portal's folder and the folder setting, which is
			// "images" by default for the image folder.
			return ZenreNo.Settings.Path.WebPathCombine(ZenreNo.Settings.Path.ApplicationRoot, PortalPath, Setting(key));
		}

		/// <summary>The theme of the active page: its PAGE_CUSTOMTHEME, else the portal's.</summary>
		public string GetCurrentPageTheme()
		{
			string theme = CurrentTheme;
			// With no active page, or one with id 0, the page setting is not read and the portal
			// theme stands.
			if (ActivePageSettings != null && ActivePageSettings.PageID > 0)
				ActivePageSettings.Settings.StringValue(StStr.PageCustomTheme, ref theme);
			return theme;
		}

		public string CurrentPageTheme { get { return GetCurrentPageTheme(); } }

		/// <summary>
		/// The menu images of the page theme (App_Themes/&lt;theme&gt;/MenuImages, small ones in its
		/// Small sub-folder), by file name without extension.
		/// </summary>
		public Hashtable GetSkinImageMenu(bool small)
		{
			// With theme "Default" and small set, the folder is
			// "~/App_Themes/Default/MenuImages/Small".
			string web = "~/App_Themes/" + GetCurrentPageTheme() + "/MenuImages" + (small ? "/Small" : string.Empty);
			string key = "_SkinImageMenu_" + web;
			// Tables are cached per folder path, so every theme and size has its own entry.
			Hashtable tb = (Hashtable)ZenreNo.Settings.Cache.CurrentCache.Get(key);
			if (tb == null)
			{
				// Keys ignore case; two files with the same base name but different extensions
				// leave only the one listed last.
				tb = new Hashtable(StringComparer.OrdinalIgnoreCase);
				string dir = HttpContext.Current.Server.MapPath(web);
				if (Directory.Exists(dir))
				{
					foreach (string f in Directory.GetFiles(dir))
						tb[System.IO.Path.GetFileNameWithoutExtension(f)] = VirtualPathUtility.ToAbsolute(web + "/" + System.IO.Path.GetFileName(f));
				}
				// The dependency on the folder drops the cached table when its contents change.
				ZenreNo.Settings.Cache.CurrentCache.InsertLong(key, tb, new CacheDependency(dir));
			}
			return tb;
		}

		/// <summary>Notes a menu of the request's page, so that it can be rebound with the others.</summary>
		public void AddPortalMenu(IPortalMenu menu)
		{
			// A menu already noted is not added again.
			if (!_portalMenus.Contains(menu))
				_portalMenus.Add(menu);
		}

		/// <summary>A module of the active page, or null when it is not on the page.</summary>
		public ModuleConfiguration GetModuleConfiguration(int moduleID)
		{
			// Returns the first module with this id.
			return ActivePageSettings == null ? null : ActivePageSettings.Modules.Find(m => m.ModuleID == moduleID);
		}

		/// <summary>Every portal setting with its default; the created event lets other parts add theirs.</summary>
		private static PortalSettingsDictionary GetPortalBaseSettings()
		{
			PortalSettingsDictionary d = new PortalSettingsDictionary();
			foreach (object[] s in BaseSettings)
			{
				SettingItemGroup group = (SettingItemGroup)s[2];
				// A bool default makes a check-box setting and any other default a text setting;
				// the default editor key is then switched to the HTML editor type.
				BaseDataType dt = s[1] is bool ? new BooleanDataType() : (BaseDataType)new StringDataType();
				if ((string)s[0] == StStr.SiteSettingsDefaultEditor)
					dt = new HtmlEditorDataType();
				// The default becomes the item's text value, so a bool default is stored as
				// "False" or "True".
				SettingItem si = new SettingItem((string)s[0], dt, s[1].ToString());
				si.Group = group;
				// Order is the group base plus 10 times the items already in d: with eight items
				// before it, the page-layout row gets 110000 + 80 = 110080.
				si.Order = (int)group + 10 * d.Count;
				// The English name is the key itself, so ExName shows the key when no localized
				// text exists.
				si.EnglishName = (string)s[0];
				d.AddSetting(si);
			}
			return d;
		}

		/// <summary>Key, default (a bool for a yes/no setting) and group of each portal setting.</summary>
		private static readonly object[][] BaseSettings =
		{
			new object[] { StStr.SiteTheme2, "Default", SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteCrmTheme2, "Default", SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsCRMNoLayout, false, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteUSeStyleSheetTheme, false, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsCombineCss, false, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsCompressCss, false, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsCacheCssOnClient, false, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsLogo, string.Empty, SettingItemGroup.THEME_SETTINGS },
			new object[] { StStr.SiteSettingsPageLayout, "Default", SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteMasterPageFile, string.Empty, SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteModulesLayout, "Default", SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteModulesLayoutAlt, "Default", SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteAllowCustomModulesLayout, false, SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteSettingsShowModuleArrows, true, SettingItemGroup.LAYOUT_SETTINGS },
			new object[] { StStr.SiteAllowNewRegistration, true, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteDefaultLoginPage, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteDefaultRegisterPage, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteDefaultEditProfilePage, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteRegisterType, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteOnRegisterSendTo, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteOnRegisterSendFrom, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteSettingsPortalIsSecured, false, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteSettingsPortalSecuredDirs, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteSettingsSecuredByScript, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteTermsOfService, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteConfidentiality, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteLicense, string.Empty, SettingItemGroup.SECURITY_USER_SETTINGS },
			new object[] { StStr.SiteSettingsLangList, Config.DefaultLanguage, SettingItemGroup.CULTURE_SETTINGS },
			new object[] { StStr.SiteSettingsCountryFilter, string.Empty, SettingItemGroup.CULTURE_SETTINGS },
			new object[] { StStr.SiteSettingsGoogleTranslate, false, SettingItemGroup.CULTURE_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultEditor, HtmlEditorDataType.FCKeditor, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsEditorWidth, "100%", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsEditorHeight, "300px", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultImageFolder, "images", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultMediaFolder, "media", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultFlashFolder, "flash", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultSilverlightFolder, "silverlight", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultDocumentsFolder, "documents", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultDocumentsWebPath, string.Empty, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultTemplatesFolder, "templates", SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsDefaultCrmBackupFolder, StStr.DefaultCrmBackupFolder, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsUseRecycler, false, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsUseCacheManager, false, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsPublicSiteUrl, string.Empty, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsSmtpOk, false, SettingItemGroup.SETTING_MANAGT_SETTINGS },
			new object[] { StStr.SiteSettingsPageTitle, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageKeyPhrase, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaKeywords, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaDescription, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaRobots, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaEncoding, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaExpires, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsPageMetaRefresh, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsIE8BrowserMode, string.Empty, SettingItemGroup.META_SETTINGS },
			new object[] { StStr.SiteSettingsCRMNUseFieldLocalizer, false, SettingItemGroup.CRM_SETTINGS }
		};
	}
}
