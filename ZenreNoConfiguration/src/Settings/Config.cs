/*
 * Exposes the portal's settings as typed static properties, each read from web.config appSettings
 * on every access, with a built-in default when the key is missing or empty. Four private helpers
 * share the work: Get returns the raw string or the default, GetBool and GetInt parse it and fall
 * back to the default on any parse failure, and GetUnit parses a CSS-style length. Nothing is
 * cached in this class. The authentication mode is the one setting read from system.web instead of
 * appSettings.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Web.UI.WebControls;

namespace ZenreNo.Settings
{
    /// <summary>
    /// Application settings, each read from web.config appSettings under its own name.
    /// </summary>
    public static class Config
    {
        static string Get(string name, string def)
        {
            string v = ConfigurationManager.AppSettings[name];
            // An absent key (null) and one set to "" both yield def, so an empty value can never
            // be configured; e.g. ConnectionString with no entry returns string.Empty.
            return string.IsNullOrEmpty(v) ? def : v;
        }
        /// <summary>
        /// Passes null as default so a missing key reaches TryParse as null and fails; e.g. "True"
        /// gives true, while "yes" or "1" gives def.
        /// </summary>
        static bool GetBool(string name, bool def) { bool b; return bool.TryParse(Get(name, null), out b) ? b : def; }
        /// <summary>
        /// e.g. UrlPort "8080" gives 8080, while "80a", a value past int range or a missing key
        /// gives 80.
        /// </summary>
        static int GetInt(string name, int def) { int i; return int.TryParse(Get(name, null), out i) ? i : def; }
        /// <summary>
        /// Unlike the other helpers the default is parsed too, and a malformed configured value
        /// makes Unit.Parse throw instead of falling back; "400px" is 400 pixels and "100%" a
        /// percentage.
        /// </summary>
        static Unit GetUnit(string name, string def) { return Unit.Parse(Get(name, def)); }

        public static string ConnectionString { get { return Get("ConnectionString", string.Empty); } }
        /// <summary>A new connection on each call; the caller opens and closes it.</summary>
        public static SqlConnection DefSqlConnection { get { return new SqlConnection(ConnectionString); } }
        /// <summary>
        /// Defaults to null, not empty as ConnectionString does, so an unset templates database
        /// reads as null.
        /// </summary>
        public static string PortalTemplatesConnectionString { get { return Get("PortalTemplatesConnectionString", null); } }

        /// <summary>The site's mode, from system.web/authentication.</summary>
        public static AuthenticationMode AuthenticationMode
        {
            get
            {
                AuthenticationSection s = WebConfigurationManager.GetSection("system.web/authentication") as AuthenticationSection;
                // When the section can't be read as an AuthenticationSection the mode falls back
                // to Windows.
                return s == null ? AuthenticationMode.Windows : s.Mode;
            }
        }
        public static bool IsAdminPortal { get { return GetBool("IsAdminPortal", false); } }
        public static bool IsMonitoringEnabled { get { return GetBool("IsMonitoringEnabled", false); } }
        /// <summary>
        /// The only flag defaulting to true; it turns false only when the value parses as false.
        /// </summary>
        public static bool UseRadControlsForSettings { get { return GetBool("UseRadControlsForSettings", true); } }
        public static int UrlPort { get { return GetInt("UrlPort", 80); } }
        public static string DefaultLanguage { get { return Get("DefaultLanguage", "en-US"); } }

        public static string InternalAdminRole { get { return Get("InternalAdminRole", "Admins"); } }
        public static string InternallAllUsersRole { get { return Get("InternallAllUsersRole", "All Users"); } }
        public static string CRMAdminRole { get { return Get("CRMAdminRole", "System Administrator"); } }
        /// <summary>Minutes that CRM metadata stays in the cache.</summary>
        public static int CRMMetadataCacheTime { get { return GetInt("CRMMetadataCacheTime", 60); } }
        /// <summary>
        /// The CRM account settings come as login, password and domain triples, each defaulting to
        /// empty; nothing here checks that a triple is complete.
        /// </summary>
        public static string CRMServiceAccount { get { return Get("CRMServiceAccount", string.Empty); } }
        public static string CRMServicePassword { get { return Get("CRMServicePassword", string.Empty); } }
        public static string CRMServiceDomain { get { return Get("CRMServiceDomain", string.Empty); } }
        public static string CRMDefaultAccount { get { return Get("CRMDefaultAccount", string.Empty); } }
        public static string CRMDefaultAccountPassword { get { return Get("CRMDefaultAccountPassword", string.Empty); } }
        public static string CRMDefaultAccountDomain { get { return Get("CRMDefaultAccountDomain", string.Empty); } }
        public static string CRMPrivAccount { get { return Get("CRMPrivAccount", string.Empty); } }
        public static string CRMPrivPassword { get { return Get("CRMPrivPassword", string.Empty); } }
        public static string CRMPrivDomain { get { return Get("CRMPrivDomain", string.Empty); } }
        public static string CRMOnlineHostname { get { return Get("CRMOnlineHostname", string.Empty); } }

        /// <summary>
        /// Values starting with "~/" are application-relative as given; PortalsDirectory and the
        /// page names are returned as bare names.
        /// </summary>
        public static string ModulesPath { get { return Get("ModulesPath", "~/PageModules"); } }
        public static string PortalScriptsPath { get { return Get("PortalScriptsPath", "~/Scripts"); } }
        public static string PortalSpecialImagesPath { get { return Get("PortalSpecialImagesPath", "~/images"); } }
        public static string PortalsDirectory { get { return Get("PortalsDirectory", "Portals"); } }
        public static string PortalLogonDirectory { get { return Get("PortalLogonDirectory", "~/Logon"); } }
        public static string PortalFileExplorerPath { get { return Get("PortalFileExplorerPath", "~/app_support/"); } }
        public static string SmartErrorRedirect { get { return Get("SmartErrorRedirect", "~/app_support/SmartError.aspx"); } }
        public static string ModuleSettingsPage { get { return Get("ModuleSettingsPage", "ModuleSettings.aspx"); } }
        public static string PageLayoutPage { get { return Get("PageLayoutPage", "PageLayout.aspx"); } }
        public static string ModulePropertyPage { get { return Get("ModulePropertyPage", "PropertyPage.aspx"); } }
        public static string ModuleCustomPropertyPage { get { return Get("ModuleCustomPropertyPage", "CustomPropertyPage.aspx"); } }

        public static string TraceListener { get { return Get("TraceListener", "ZenreNo"); } }
        public static string AlternateLogLocation { get { return Get("AlternateLogLocation", string.Empty); } }
        public static string CacheHandShake { get { return Get("CacheHandShake", string.Empty); } }

        /// <summary>
        /// Each grouping size is parsed anew on every read, e.g. a missing
        /// SettingsGroupingTabHeight gives 30px.
        /// </summary>
        public static Unit SettingsGroupingWidth { get { return GetUnit("SettingsGroupingWidth", "100%"); } }
        public static Unit SettingsGroupingHeight { get { return GetUnit("SettingsGroupingHeight", "400px"); } }
        public static Unit SettingsGroupingVertWidth { get { return GetUnit("SettingsGroupingVertWidth", "100%"); } }
        public static Unit SettingsGroupingVertHeight { get { return GetUnit("SettingsGroupingVertHeight", "400px"); } }
        public static Unit SettingsGroupingTabWidth { get { return GetUnit("SettingsGroupingTabWidth", "100%"); } }
        public static Unit SettingsGroupingTabHeight { get { return GetUnit("SettingsGroupingTabHeight", "30px"); } }
        public static Unit SettingsGroupingTabVertWidth { get { return GetUnit("SettingsGroupingTabVertWidth", "150px"); } }
        public static Unit SettingsGroupingTabVertHeight { get { return GetUnit("SettingsGroupingTabVertHeight", "400px"); } }
        /// <summary>
        /// Off unless the value parses as true.
        /// </summary>
        public static bool CRMUsePreAuthenticate { get { return GetBool("CRMUsePreAuthenticate", false); } }
    }
}
