/*
 * Holds one module's placement, caching and permission data, filled from a database row. Both data
 * constructors hand a SqlDataReader to ReadData, which copies columns into the public fields and
 * role properties. One constructor takes a reader the caller already has. The other fetches the
 * row by module id through ModulesDB and always closes its reader. Each role property falls back,
 * on read, to a default built from Config when its stored value is null or empty. EntityName is
 * fetched lazily from a module setting. The static GetModuleLoadingPath resolves a module
 * definition's DesktopSrc to a web path under the application root.
 */
namespace ZenreNo.Configuration
{
    using ZenreNo.Diagnostics;
    using ZenreNo.Settings;
    using System;
    using System.Collections;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Web;

    /// <summary>
    /// Summary description for ModuleConfiguration.
    /// </summary>
    [Serializable]
    public class ModuleConfiguration
    {
        #region Attributes

        /// <summary>
        /// ModuleID
        /// </summary>
        public int ModuleID;
        /// <summary>
        /// The PaneName (cf. the layout)
        /// </summary>
        public string PaneName = "no pane";

        /// <summary>
        /// Title of the module.
        /// </summary>
        public string ModuleTitle = string.Empty;

        /// <summary>
        /// Description : Is the module sharable between differents portals ?
        /// </summary>
        public bool ShowEveryWhere;

        /// <summary>
        /// The Module Definition ID
        /// </summary>
        public int ModuleDefID;

        /// <summary>
        /// Desktop source file
        /// </summary>
        public string DesktopSrc = string.Empty;

        /// <summary>
        /// Can the module be collapsed
        /// </summary>
        public bool SupportCollapsable;
        /// <summary>
        /// is admin module
        /// </summary>
        public bool Admin;
        /// <summary>
        /// Tab ID
        /// </summary>
        public int PageID;
        /// <summary>
        /// Cache Time 
        /// </summary>
        public int CacheTime; 
        /// <summary>
        /// Is the module cacheable?
        /// </summary>
        public bool Cacheable;
        /// <summary>
        /// Module order index
        /// </summary>
        public int ModuleOrder;
        /// <summary>
        /// Entity name of the crm entity this module handle.
        /// </summary>
        public string EntityName
        {
            // The value is fetched from the database only when the cached value is null or empty
            // and ModuleID is not 0; an unconfigured instance with ModuleID 0 returns the empty
            // string without any query.
            get
            {
                if (string.IsNullOrEmpty(this._EntityName) && this.ModuleID != 0)
                {
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleConfiguration EntityName GET _EntityName null loading module moduleID: {0}", ModuleID), SettingsTraceSwitch.Sw.Info);
                    }
                    // If the setting comes back null or empty, the cache stays empty, so every
                    // later read of EntityName queries ModulesDB again.
                    this._EntityName = new ModulesDB().GetSingleSettings(ModuleID, "MODULESETTINGS_CRM_ENTITYNAME_SETTINGS");
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleConfiguration EntityName GET found: [{0}]", this._EntityName), SettingsTraceSwitch.Sw.Info);
                    }

                }
                return this._EntityName;
            }
        }
        /// <summary>
        /// ModuleSettingsID
        /// 26/01/2005
        /// </summary>
        public int ModuleSettingsID;

        /// <summary>
        /// Guid of the module
        /// </summary>
        public Guid GuidID = Guid.Empty;

        /// <summary>
        /// Built on first use as the admin role name followed by ";" (a role "Admins" gives
        /// "Admins;") and cached in _strAdmin for this instance.
        /// </summary>
        private string strAdmin
        {
            get
            {
                if (_strAdmin == string.Empty)
                {
                    _strAdmin = Config.InternalAdminRole + ";";
                }
                return _strAdmin;
            }
        }

        /// <summary>
        /// Same lazy pattern as strAdmin, using the all-users role name plus ";"; only
        /// AuthorizedViewRoles falls back to it.
        /// </summary>
        private string DBAllUser2
        {
            get
            {
                if (_DBAllUser2 == string.Empty)
                {
                    _DBAllUser2 = Config.InternallAllUsersRole + ";";
                }
                return _DBAllUser2;
            }

        }

        /// <summary>
        /// An empty backing string means "not built yet" for the two default role strings above.
        /// </summary>
        private string _strAdmin = string.Empty;
        private string _DBAllUser2 = string.Empty;

        /// <summary>
        /// Empty means "not set"; the public getters replace an empty or null value with the
        /// matching default on the next read.
        /// </summary>
        private string _AuthorizedEditRoles = string.Empty;
        private string _AuthorizedViewRoles = string.Empty;
        private string _AuthorizedAddRoles = string.Empty;
        private string _AuthorizedDeleteRoles = string.Empty;
        private string _AuthorizedPropertiesRoles = string.Empty;
        private string _AuthorizedDeleteModuleRoles = string.Empty;
        private string _AuthorizedMoveModuleRoles = string.Empty;
        private string _EntityName = string.Empty;

        #region property getter setters

        /// <summary>
        /// AuthorizedEditRoles /UI Roles User for Editing
        /// </summary>
        public string AuthorizedEditRoles
        {
            get
            {
                // Assigning null or an empty string through the setter does not clear the roles:
                // the next read stores and returns the admin default instead.
                if (String.IsNullOrEmpty(_AuthorizedEditRoles))
                {
                    _AuthorizedEditRoles = strAdmin;
                }
                return _AuthorizedEditRoles;
            }
            set
            {
                _AuthorizedEditRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedViewRoles /UI Roles User for Rights to see
        /// </summary>
        public string AuthorizedViewRoles
        {
            get
            {
                // View rights are the one role set that defaults to all users rather than to the
                // admin role.
                if (String.IsNullOrEmpty(_AuthorizedViewRoles))
                {
                    _AuthorizedViewRoles = DBAllUser2;
                }
                return _AuthorizedViewRoles;
            }
            set
            {
                _AuthorizedViewRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedAddRoles /UI Roles User for Adding in Module
        /// </summary>
        public string AuthorizedAddRoles
        {
            get
            {
                // Add, delete, properties, delete-module and move-module roles all share the
                // edit-role fallback to the admin role string.
                if (String.IsNullOrEmpty(_AuthorizedAddRoles))
                {
                    _AuthorizedAddRoles = strAdmin;
                }
                return _AuthorizedAddRoles;
            }
            set
            {
                _AuthorizedAddRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedDeleteRoles /UI Roles User for Deleting in Module
        /// </summary>
        public string AuthorizedDeleteRoles
        {
            get
            {
                if (String.IsNullOrEmpty(this._AuthorizedDeleteRoles))
                {
                    _AuthorizedDeleteRoles = strAdmin;
                }
                return _AuthorizedDeleteRoles;
            }
            set
            {
                _AuthorizedDeleteRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedPropertiesRoles /UI Roles User for Changing Properties in Module
        /// </summary>
        public string AuthorizedPropertiesRoles
        {
            get
            {
                if (string.IsNullOrEmpty(_AuthorizedPropertiesRoles))
                {
                    _AuthorizedPropertiesRoles = strAdmin;
                }
                return _AuthorizedPropertiesRoles;

            }
            set
            {
                _AuthorizedPropertiesRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedDeleteModuleRoles /UI Roles User for Deleting the Module itself
        /// </summary>
        public string AuthorizedDeleteModuleRoles
        {
            get
            {
                if (String.IsNullOrEmpty(_AuthorizedDeleteModuleRoles))
                {
                    _AuthorizedDeleteModuleRoles = strAdmin;
                }
                return _AuthorizedDeleteModuleRoles;
            }
            set
            {
                _AuthorizedDeleteModuleRoles = value;
            }
        }
        /// <summary>
        /// AuthorizedMoveModuleRoles /UI Roles User for Moving Module
        /// </summary>
        public string AuthorizedMoveModuleRoles
        {
            get
            {
                if (String.IsNullOrEmpty(_AuthorizedMoveModuleRoles))
                {
                    _AuthorizedMoveModuleRoles = strAdmin;
                }
                return _AuthorizedMoveModuleRoles;

            }
            set
            {
                _AuthorizedMoveModuleRoles = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Needs a current HTTP request; the cast yields null when Items has no "PortalSettings"
        /// entry.
        /// </summary>
        private PortalSettings portalSettings
        {
            get
            {
                return (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            }
        }

        #region public methods
        /// <summary>
        /// Default Ctor
        /// </summary>
        public ModuleConfiguration()
        {
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ModuleConfiguration Ctor no parameters.", SettingsTraceSwitch.Sw.Info);
            }
        }
        /// <summary>
        /// Create a module configuration with a given Reader or read a given table after a query.
        /// </summary>
        /// <param name="dr">The Sql Reader to read</param>
        /// <param name="doReadOnReader">wether to read on reader after or not</param>
        public ModuleConfiguration(SqlDataReader dr, bool doReadOnReader)
        {
            // dr must not be null, since HasRows is read before ReadData; this constructor does
            // not close the reader, so the caller keeps ownership of it.
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleConfiguration Ctor BEG SqlDataReader HasRows: {0}.", dr.HasRows), SettingsTraceSwitch.Sw.Info);
            }
            // With doReadOnReader false the caller must already have positioned the reader on a
            // row; with true, ReadData advances to the first row itself.
            this.ReadData(dr, doReadOnReader);
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ModuleConfiguration Ctor END.", SettingsTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Create a ModuleConfiguration for a given Module.
        /// </summary>
        /// <param name="ModuleID"></param>
        public ModuleConfiguration(int ModuleID)
        {
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleConfiguration Ctor BEG ModuleID: {0}.", ModuleID), SettingsTraceSwitch.Sw.Info);
            }
            // Declared outside the try so the finally block can close whatever reader was opened,
            // even when ReadData throws.
            SqlDataReader reader = null;
            try
            {
                reader = new ModulesDB().GetModuleConfigurationForModule(ModuleID);
                // Passing true makes ReadData call Read, so an id with no matching row ends in the
                // "no record found" exception.
                ReadData(reader, true);
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModuleConfiguration Ctor  ModuleID: {0}, ex: {1}", ModuleID, ex), SettingsTraceSwitch.Sw.Info);
                }
                // Rethrown after logging, so callers get the original exception with its stack
                // trace.
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ModuleConfiguration Ctor END.", SettingsTraceSwitch.Sw.Info);
            }

        }

        /// <summary>
        /// Copies one row into this instance. Integer and text columns are cast directly, so a
        /// DBNull in ModuleID, ModuleDefID, TabID, PaneName, ModuleTitle, CacheTime, ModuleOrder or
        /// ModuleSettingsID throws an InvalidCastException. Cacheable, GuidID and CacheDependency
        /// are not touched here.
        /// </summary>
        public void ReadData(SqlDataReader result, bool doReadOnReader)
        {
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleConfiguration ReadData SqlDataReader HasRows: {0}.", result.HasRows), SettingsTraceSwitch.Sw.Info);
            }
            // Short-circuit: when doReadOnReader is false, Read is not called and the current row
            // is used as is.
            if (!doReadOnReader || result.Read())
            {
                object columnValue = null;
                try
                {
                    ModuleID = (int)result["ModuleID"];
                    ModuleDefID = (int)result["ModuleDefID"];
                    DesktopSrc = result["DesktopSrc"].ToString();
                    // Admin goes through text, so the column's string form must parse as a boolean
                    // ("True" or "False", any case), or FormatException is thrown.
                    Admin = bool.Parse(result["Admin"].ToString());
                    // The TabID column feeds PageID.
                    PageID = (int)result["TabID"];
                    PaneName = (string)result["PaneName"];
                    ModuleTitle = (string)result["ModuleTitle"];
                    columnValue = result["AuthorizedEditRoles"];
                    // A NULL role column becomes the empty string, which the property getter later
                    // turns into its default role string.
                    AuthorizedEditRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedViewRoles"];
                    AuthorizedViewRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedAddRoles"];
                    AuthorizedAddRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedDeleteRoles"];
                    AuthorizedDeleteRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedPropertiesRoles"];
                    AuthorizedPropertiesRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedMoveModuleRoles"];
                    AuthorizedMoveModuleRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    columnValue = result["AuthorizedDeleteModuleRoles"];
                    AuthorizedDeleteModuleRoles = Convert.IsDBNull(columnValue) ? string.Empty : (string)columnValue;
                    // SupportCollapsable and ShowEveryWhere may be absent from the result set:
                    // reading a missing column throws, and the catch treats it as DBNull, so the
                    // flag becomes false.
                    try
                    {
                        columnValue = result["SupportCollapsable"];
                    }
                    catch
                    {
                        columnValue = DBNull.Value;
                    }

                    // A present, non-null column is unboxed directly, so it must hold a SQL bit.
                    SupportCollapsable = DBNull.Value != columnValue ? (bool)columnValue : false;

                    try
                    {
                        columnValue = result["ShowEveryWhere"];
                    }
                    catch
                    {
                        columnValue = DBNull.Value;
                    }

                    ShowEveryWhere = DBNull.Value != columnValue ? (bool)columnValue : false;
                    CacheTime = (int)result["CacheTime"];
                    ModuleOrder = (int)result["ModuleOrder"];
                    ModuleSettingsID = (int)result["ModuleSettingsID"];
                }
                catch (Exception ex)
                {
                    if (SettingsTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModuleConfiguration ReadData error reading data from reader ex: {0}", ex), SettingsTraceSwitch.Sw.Info);
                    }
                    // Any column or cast error is logged, then rethrown unchanged.
                    throw;
                }
            }
            else
            {
                // ModuleID here is whatever this instance held before the read: the requested id
                // is not stored, so a new instance reports 0.
                string err = string.Format(("[E]ModuleConfiguration ReadData no record found ModuleID: {0}"), ModuleID);
                if (SettingsTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(err, SettingsTraceSwitch.Sw.Info);
                }
                throw new Exception(err);
            }
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ModuleConfiguration ReadData END.", SettingsTraceSwitch.Sw.Info);
            }
        }
        #endregion
        #region cache dependency stuff

        /// <summary>
        /// CacheDependency
        /// </summary>
        public ArrayList CacheDependency = new ArrayList();

        /// <summary>
        /// Path to load the module definition's desktop source
        /// </summary>
        /// <param name="xmoduleID"></param>
        /// <returns></returns>
        public static string GetModuleLoadingPath(int xmoduleID)
        {
            // Returns the empty string when the definition query yields no row.
            string loadingPath = string.Empty;
            SqlDataReader reader = null;
            try
            {
                reader = new ModulesDB().GetModuleDefinitionByID(xmoduleID);
                // Only the first row is used; any further rows are ignored.
                if (reader.Read())
                {
                    // DesktopSrc is taken as text and joined to the application root by
                    // Path.WebPathCombine.
                    loadingPath = Path.WebPathCombine(Path.ApplicationRoot, reader["DesktopSrc"].ToString());
                }
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModuleConfiguration GetModuleLoadingPath xmoduleID: {0} ex : {1}", xmoduleID, ex), SettingsTraceSwitch.Sw.Info);
                }
                throw;
            }
            finally
            {
                // The reader is closed on success and on failure; a failed lookup is logged and
                // rethrown, not turned into an empty path.
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return loadingPath;
        }
        #endregion
    }
}
