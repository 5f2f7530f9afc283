/*
 * Data access for general module definitions, module instances on pages, and module and per-user
 * module settings, all through SQL Server stored procedures. Each method names one procedure from
 * the constants below, sets CommandType.StoredProcedure, adds typed parameters, opens a connection
 * and runs it. Any failure is written to a trace switch and rethrown. Results come back in three
 * ways: open SqlDataReaders tied to their connection by CommandBehavior.CloseConnection,
 * DataTables filled by SqlDataAdapter, or values read from output parameters. The methods share
 * the instance connection myConnection, so many reader methods switch to a fresh SqlConnection
 * from Config.ConnectionString when it is already open. GetModuleGuid caches its result, and
 * several update methods remove the ModuleSettings cache entry of the module they change.
 */
namespace ZenreNo.Configuration {

    #region Using Directives
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Security.Principal;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using ZenreNo.Security;
    using ZenreNo.Helpers;
    using ZenreNo.Diagnostics;

    #endregion

    /// <summary>
    /// Data access for module definitions, modules and their settings.
    /// </summary>
    public class ModulesDB : ZenreNo.Settings.DBDataStore {

        #region Constants

        /// <summary>
        /// Localization key used by GetModulesAllPortals; the localized text replaces the title of
        /// the first row whose third column reads unused.
        /// </summary>
        private const string strNoModule = "NO_MODULE";

        /// <summary>
        /// ExistModuleProductsInPage is the method that runs this procedure, with a page ID and a
        /// portal ID.
        /// </summary>
        private const string strGetModulesInPage = "dbo.adn_GetModulesInTab";
        /// <summary>
        /// The string is passed unchanged as the command text with CommandType.StoredProcedure, so
        /// renaming a procedure in the database means editing the matching constant here.
        /// </summary>
        private const string strAddGeneralModuleDefinitions = "dbo.adn_AddGeneralModuleDefinitions";
        private const string strAddModule = "dbo.adn_AddModule";
        private const string strDeleteModuleToRecycler = "dbo.adn_DeleteModuleToRecycler";
        private const string strDeleteModule = "dbo.adn_DeleteModule";
        private const string strDeleteModuleDefinition = "dbo.adn_DeleteModuleDefinition";
        private const string strFindModulesByGuid = "dbo.adn_FindModulesByGuid";
        private const string strGetGeneralModuleDefinitionByName = "dbo.adn_GetGeneralModuleDefinitionByName";
        private const string strGetModuleDefinitionByGuid = "dbo.adn_GetModuleDefinitionByGuid";
        private const string strGetModuleDefinitionByName = "dbo.adn_GetModuleDefinitionByName";
        private const string strGetModuleDefinitionsByDefId = "dbo.adn_GetModuleDefinitionsByDefId";
        /// <summary>
        /// Used by GetModulesSinglePortal, and also by FindModulesByGuid when that method is given
        /// Guid.Empty.
        /// </summary>
        private const string strGetModulesSinglePortal = "dbo.adn_GetModulesSinglePortal";
        private const string strGetCurrentModuleDefinitions = "dbo.adn_GetCurrentModuleDefinitions";
        private const string strGetCurrentModuleDefinitionsByCategory = "dbo.adn_GetCurrentModuleDefinitionsByCategory";
        private const string strGetCurrentModuleCategories = "dbo.adn_GetCurrentModuleCategories";
        private const string strGetSingleModuleDefinition = "dbo.adn_GetSingleModuleDefinition";
        private const string strGetModulesWithDefIDInTab = "dbo.adn_GetModulesWithDefIDInTab";
        private const string strGetModulesByDefId = "dbo.adn_GetModulesByDefId";

        // Module Definition Locks
        private const string strGetModuleDefinitionsLock = "dbo.adn_GetModuleDefinitionsLock";
        /// <summary>
        /// Run by SwitchModuleDefinitionsLock; GetModuleDefinitionsLock reads the state back.
        /// </summary>
        private const string strSwitchModuleDefinitionsLock = "dbo.adn_SwitchModuleDefinitionsLock";

        private const string strGetModuleDefinitions = "dbo.adn_GetModuleDefinitions";
        private const string strUpdateGeneralModuleDefinitions = "dbo.adn_UpdateGeneralModuleDefinitions";

        /// <summary>
        /// Run by GetModuleGuid, whose result is cached per module ID.
        /// </summary>
        private const string strGetGuid = "dbo.adn_GetGuid";

        private const string strGetModuleDefinitionByID = "dbo.adn_GetModuleDefinitionByID";

        private const string strGetModuleInUse = "dbo.adn_GetModuleInUse";

        private const string strUpdateModuleDefinitions = "dbo.adn_UpdateModuleDefinitions";

        /// <summary>
        /// Run by GetModuleConfigurationForModule, which returns the rows as an open reader.
        /// </summary>
        private const string strGetModuleConfigurationForIndividualModule = "dbo.adn_GetModuleConfigurationForIndividualModule";

        private const string strUpdateModule = "dbo.adn_UpdateModule";

        private const string strUpdateModuleSettingsID = "dbo.adn_UpdateModuleSettingsID";
        private const string strUpdateModuleViewRole = "dbo.adn_UpdateModuleViewRole";
        private const string strUpdateModuleOrder = "dbo.adn_UpdateModuleOrder";

        private const string strGetPageModules = "dbo.adn_GetPageModules";

        private const string strGetModulesAllPortals = "dbo.adn_GetModulesAllPortals";
        private const string strGetModulesByName = "dbo.adn_GetModulesByName";

        /// <summary>
        /// These four read procedures are each used by one of the settings reader methods near the
        /// end of the class.
        /// </summary>
        private const string strGetModuleSettings = "dbo.adn_GetModuleSettings";
        private const string strGetModuleSettingsGroup = "dbo.adn_GetModuleSettingsGroup";

        private const string strGetModuleUserSettings = "dbo.adn_GetModuleUserSettings";
        private const string strGetModuleUserSettingsGroup = "dbo.adn_GetModuleUserSettingsGroup";

        private const string strGetModuleSingleSetting = "dbo.adn_GetModuleSingleSetting";

        /// <summary>
        /// The write procedures for shared and per-user settings both receive the setting name
        /// upper-cased by the calling method.
        /// </summary>
        private const string strUpdateModuleSetting = "dbo.adn_UpdateModuleSetting";
        private const string strUpdateModuleUserSetting = "dbo.adn_UpdateModuleUserSetting";

        #endregion

        #region Module Definition Lock

        /// <summary>
        /// Reads the lock flag of one general definition from the first column of the first row. A
        /// null result or a DBNull fails the unboxing to bool inside the try. That failure is
        /// traced and rethrown, not reported as false.
        /// </summary>
        public bool GetModuleDefinitionsLock(Guid GeneralModDefID) {
            SqlCommand myCommand = new SqlCommand(strGetModuleDefinitionsLock, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            bool retVal = false;

            try {
                myConnection.Open();

                // ExecuteScalar returns an object, and the direct cast needs the procedure to
                // return a real bit or boolean value.
                retVal = (bool)myCommand.ExecuteScalar();
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitionsLock GeneralModDefID: {0}, ex : {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                // The finally closes myConnection on success and on failure, so the next method
                // that opens the shared connection finds it closed.
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Runs the switch procedure for the definition and returns nothing. Callers who need the
        /// resulting state read it with GetModuleDefinitionsLock afterwards.
        /// </summary>
        public void SwitchModuleDefinitionsLock(Guid GeneralModDefID) {
            SqlCommand myCommand = new SqlCommand(strSwitchModuleDefinitionsLock, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            try {
                myConnection.Open();

                myCommand.ExecuteNonQuery();
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB SwitchModuleDefinitionsLock GeneralModDefID: {0}, ex : {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }
        }

        #endregion

        #region General Module Definition

        /// <summary>
        /// Returns all general module definitions
        /// </summary>
        public SqlDataReader GetModuleDefinitions() {

            // The reader is returned still open, and CloseConnection ties myConnection to it. The
            // caller must close or dispose the reader. Until then, any method here that opens
            // myConnection directly throws, because opening an already open SqlConnection is an
            // error.
            SqlCommand myCommand = new SqlCommand(strGetModuleDefinitions, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                // result is assigned only when ExecuteReader succeeds, so here it is normally
                // still null. The explicit close below is what releases myConnection after a
                // failed Open or execute.
                if (result != null)
                    result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open)
                    myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitions ex: {0}", ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;

        }

        /// <summary>
        /// Same contract as GetModuleDefinitions: the returned reader holds myConnection open until
        /// the caller closes it.
        /// </summary>
        public SqlDataReader GetSingleModuleDefinition(Guid GeneralModDefID) {

            SqlCommand myCommand = new SqlCommand(strGetSingleModuleDefinition, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null)
                    result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open)
                    myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetSingleModuleDefinition: {0}, ex: {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;

        }

        /// <summary>
        /// Inserts a general definition under a GUID chosen by the caller. AssemblyName, ClassName
        /// and Usage are cut to their declared widths before sending. FriendlyName, DesktopSrc and
        /// Category are sent as given. The three truncated strings must be non-null, because their
        /// Length is read.
        /// </summary>
        public void AddGeneralModuleDefinitions(Guid GeneralModDefID, string FriendlyName, string DesktopSrc, string AssemblyName, string ClassName, string Category, bool Admin,
            string Usage, int VersionType) {

            SqlCommand myCommand = new SqlCommand(strAddGeneralModuleDefinitions, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
            parameterFriendlyName.Value = FriendlyName;
            myCommand.Parameters.Add(parameterFriendlyName);

            SqlParameter parameterDesktopSrc = new SqlParameter("@DesktopSrc", SqlDbType.NVarChar, 256);
            parameterDesktopSrc.Value = DesktopSrc;
            myCommand.Parameters.Add(parameterDesktopSrc);

            SqlParameter parameterAssemblyName = new SqlParameter("@AssemblyName", SqlDbType.VarChar, 50);
            // Example: a 60-character assembly name is sent as its first 50 characters. A name of
            // exactly 50 characters is sent unchanged, because the test is strictly greater than
            // 50.
            parameterAssemblyName.Value = (AssemblyName.Length > 50) ? AssemblyName.Substring(0, 50) : AssemblyName;
            myCommand.Parameters.Add(parameterAssemblyName);

            SqlParameter parameterClassName = new SqlParameter("@ClassName", SqlDbType.NVarChar, 128);
            parameterClassName.Value = (ClassName.Length > 128) ? ClassName.Substring(0, 128) : ClassName;
            myCommand.Parameters.Add(parameterClassName);

            SqlParameter parameterCategory = new SqlParameter("@Category", SqlDbType.NVarChar, 128);
            parameterCategory.Value = Category;
            myCommand.Parameters.Add(parameterCategory);

            SqlParameter parameterUsage = new SqlParameter("@Usage", SqlDbType.NVarChar, 1024);
            // Same rule for Usage at 1024 characters: 1030 characters become the first 1024, and
            // an empty string passes through as empty.
            parameterUsage.Value = Usage.Length > 1024 ? Usage.Substring(0, 1024) : Usage;
            myCommand.Parameters.Add(parameterUsage);

            SqlParameter parameterAdmin = new SqlParameter("@Admin", SqlDbType.Bit);
            parameterAdmin.Value = Admin;
            myCommand.Parameters.Add(parameterAdmin);

            SqlParameter parameterVersionType = new SqlParameter("@VersionType", SqlDbType.Int);
            parameterVersionType.Value = VersionType;
            myCommand.Parameters.Add(parameterVersionType);

            try {
                myConnection.Open();

                myCommand.ExecuteNonQuery();
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB AddGeneralModuleDefinitions: {0}, ex: {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }
        }

        /// <summary>
        /// Sends the same fields as AddGeneralModuleDefinitions for an existing GUID. Here only
        /// Usage is cut to its width; AssemblyName and ClassName are sent at their full length.
        /// Usage must be non-null because its Length is read.
        /// </summary>
        public void UpdateGeneralModuleDefinitions(Guid GeneralModDefID, string FriendlyName, string DesktopSrc, string AssemblyName, string ClassName,
            string Category, bool Admin, string Usage, int VersionType) {

            // The using block disposes the command. The connection is only closed in the finally,
            // not disposed, so myConnection stays usable for later calls.
            using (SqlCommand myCommand = new SqlCommand(strUpdateGeneralModuleDefinitions, myConnection)) {

                // Mark the Command as a stored procedure //
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
                parameterGeneralModDefID.Value = GeneralModDefID;
                myCommand.Parameters.Add(parameterGeneralModDefID);

                SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
                parameterFriendlyName.Value = FriendlyName;
                myCommand.Parameters.Add(parameterFriendlyName);

                SqlParameter parameterDesktopSrc = new SqlParameter("@DesktopSrc", SqlDbType.NVarChar, 256);
                parameterDesktopSrc.Value = DesktopSrc;
                myCommand.Parameters.Add(parameterDesktopSrc);

                SqlParameter parameterAssemblyName = new SqlParameter("@AssemblyName", SqlDbType.VarChar, 50);
                parameterAssemblyName.Value = AssemblyName;
                myCommand.Parameters.Add(parameterAssemblyName);

                SqlParameter parameterClassName = new SqlParameter("@ClassName", SqlDbType.NVarChar, 128);
                parameterClassName.Value = ClassName;
                myCommand.Parameters.Add(parameterClassName);

                SqlParameter parameterCategory = new SqlParameter("@Category", SqlDbType.NVarChar, 128);
                parameterCategory.Value = Category;
                myCommand.Parameters.Add(parameterCategory);

                SqlParameter parameterAdmin = new SqlParameter("@Admin", SqlDbType.Bit);
                parameterAdmin.Value = Admin;
                myCommand.Parameters.Add(parameterAdmin);

                SqlParameter parameterUsage = new SqlParameter("@Usage", SqlDbType.NVarChar, 1024);
                // Truncation keeps Usage within the 1024 characters declared for @Usage.
                parameterUsage.Value = Usage.Length > 1024 ? Usage.Substring(0, 1024) : Usage;
                myCommand.Parameters.Add(parameterUsage);

                SqlParameter parameterVersionType = new SqlParameter("@VersionType", SqlDbType.Int);
                parameterVersionType.Value = VersionType;
                myCommand.Parameters.Add(parameterVersionType);

                try {
                    myConnection.Open();

                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateGeneralModuleDefinitions: {0}, ex: {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }
        }

        public void DeleteModuleDefinition(Guid defID) {

            using (SqlCommand myCommand = new SqlCommand(strDeleteModuleDefinition, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                SqlParameter parameterModuleDefID = new SqlParameter("@ModuleDefID", SqlDbType.UniqueIdentifier);
                parameterModuleDefID.Value = defID;
                myCommand.Parameters.Add(parameterModuleDefID);

                try {
                    myConnection.Open();

                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB DeleteModuleDefinition: {0}, ex: {1}", defID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Return modules of a definition
        /// </summary>
        /// <param name="moduleDefId"></param>
        public SqlDataReader GetModuleDefinitionsByDefId(int moduleDefId) {

            // When myConnection is already open, for example held by an earlier reader that has
            // not been closed, a separate connection is built from Config.ConnectionString. The
            // returned reader then owns whichever connection was chosen and closes it through
            // CloseConnection.
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            SqlCommand myCommand = new SqlCommand(strGetModuleDefinitionsByDefId, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterModuleDefId = new SqlParameter("@ModuleDefID", SqlDbType.Int);
            parameterModuleDefId.Value = moduleDefId;
            myCommand.Parameters.Add(parameterModuleDefId);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                // The trace is written before cleanup. The close only applies to the connection
                // picked above, so a myConnection held by someone else is left alone.
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitionsByDefId ex: {0}", ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        public Guid GetGeneralModuleDefinitionByName(string moduleName) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetGeneralModuleDefinitionByName, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
                parameterFriendlyName.Value = moduleName;
                myCommand.Parameters.Add(parameterFriendlyName);

                // Output parameters need no value; ExecuteNonQuery fills Value once the procedure
                // returns.
                SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.UniqueIdentifier);
                parameterModuleID.Direction = ParameterDirection.Output;
                myCommand.Parameters.Add(parameterModuleID);

                try {
                    myConnection.Open();

                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetGeneralModuleDefinitionByName:{0}, ex: {1}", moduleName, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }

                // An output left unset comes back as DBNull, whose ToString is empty, so that case
                // goes to the else branch and raises ArgumentException. A non-empty value is
                // parsed again from its string form, and text that is not a GUID makes the
                // constructor throw, which is traced and rethrown.
                if (parameterModuleID.Value != null && parameterModuleID.Value.ToString().Length > 0) {
                    try {
                        return new Guid(parameterModuleID.Value.ToString());
                    } catch (Exception ex) {
                        if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetGeneralModuleDefinitionByName parameterModuleID.Value: '{0}' seems not a valid GUID, ex: {1}", parameterModuleID.Value, ex), DBTraceSwitch.Sw.Info);
                        throw;
                    }
                } else {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine("[E]ModulesDB GetGeneralModuleDefinitionByName null GUID.", DBTraceSwitch.Sw.Info);
                    throw new ArgumentException("[E]ModulesDB GetGeneralModuleDefinitionByName null GUID.", "GUID");
                }
            }
        }

        /// <summary>
        /// Returns the GUID of a module instance, served from the cache when present, so repeated
        /// lookups for the same module ID reach the database once.
        /// </summary>
        public Guid GetModuleGuid(int moduleID) {

            string key = ZenreNo.Settings.Cache.Key.ModuleSettingsGUID(moduleID);
            // On a hit the cached object is unboxed straight to Guid and no connection is opened.
            if (ZenreNo.Settings.Cache.CurrentCache.Get(key) != null) {
                if (SettingsTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetModuleGuid found in cache moduleID: {0}", moduleID), SettingsTraceSwitch.Sw.Info);
                }
                return (Guid)ZenreNo.Settings.Cache.CurrentCache.Get(key);
            }

            // Guid.Empty stands for no row or a NULL first column. It is cached like any other
            // value, so a module without a GUID is not queried again until the cache entry is
            // removed.
            Guid result = Guid.Empty;
            
            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetGuid, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                AddModuleIDParameters(myCommand, moduleID);

                SqlDataReader drdRs = null;
                try {
                    myConnection.Open();

                    // The reader is closed in the finally, which also closes myConnection through
                    // CloseConnection. The extra state check below covers a failed Open or
                    // execute.
                    drdRs = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    if (drdRs.Read()) {
                        // Only the first row is read; any further rows are ignored.
                        if (!drdRs.IsDBNull(0))
                            result = drdRs.GetGuid(0);
                    }

                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleGuid ModuleID: {0}, ex: {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (drdRs != null) drdRs.Close();

                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }

                // Insert runs only after the finally has completed normally; a failed query
                // rethrows first, so a failure is never cached.
                ZenreNo.Settings.Cache.CurrentCache.Insert(key, result);
            }

            return result;
        }

        /// <summary>
        /// Given a ModuleID it fetches the ModuleDefinition
        /// </summary>
        /// <param name="xmoduleID"></param>
        /// <returns>Sql Data Reader Object</returns>
        public SqlDataReader GetModuleDefinitionByID(int xmoduleID) {

            // Same fallback as GetModuleDefinitionsByDefId: a fresh connection is used when
            // myConnection is busy, and the returned reader owns it.
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetModuleDefinitionByID, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, xmoduleID);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitionByID ex: {0}", ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }
            return result;
        }

        /// <summary>
        /// Unlike the methods that check first, this one always opens myConnection. Any reader
        /// still holding it from an earlier call must be closed before this call, or Open throws.
        /// </summary>
        public SqlDataReader GetModulesByDefId(int ModDefID) {

            SqlCommand myCommand = new SqlCommand(strGetModulesByDefId, myConnection);

            // Mark the Command as a stored procedure //
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterDefID = new SqlParameter("@ModuleDefID", SqlDbType.Int, 4);
            parameterDefID.Value = ModDefID;
            myCommand.Parameters.Add(parameterDefID);

            // Execute the command
            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModulesByDefId ModDefID: {0}, ex : {1}", ModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        public int GetModuleDefinitionByGuid(int portalID, Guid guid) {

            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            
            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetModuleDefinitionByGuid, connection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC

                SqlParameter prmGuid = new SqlParameter("@Guid", SqlDbType.UniqueIdentifier);
                prmGuid.Value = guid;
                myCommand.Parameters.Add(prmGuid);

                AddPortalIDParameters(myCommand, portalID);

                SqlParameter prmModuleID = new SqlParameter("@ModuleID", SqlDbType.Int, 4);
                prmModuleID.Direction = ParameterDirection.Output;
                myCommand.Parameters.Add(prmModuleID);

                // -1 is only the starting value. A failed execute, or a cast of a DBNull output,
                // throws inside the try and is rethrown, so the method either returns the output
                // value or throws.
                int moduleID = -1;
                try {
                    connection.Open();

                    myCommand.ExecuteNonQuery();
                    // The cast sits inside the try, so a DBNull output surfaces as a traced
                    // InvalidCastException.
                    moduleID = (int)(prmModuleID.Value);
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitionByGuid Guid:{0}, ex : {1}", guid, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                }

                return moduleID;
            }
        }

        public SqlDataReader GetModuleInUse(Guid defID) {

            SqlCommand myCommand = new SqlCommand(strGetModuleInUse, myConnection);

            // Mark the Command as a stored Procedure
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.UniqueIdentifier);
            parameterModuleID.Value = defID;
            myCommand.Parameters.Add(parameterModuleID);

            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleInUse:{0}, ex : {1}", defID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns the current definitions of one portal as an open reader on myConnection. The
        /// caller must close it before another direct-connection method runs.
        /// </summary>
        public SqlDataReader GetCurrentModuleDefinitions(int portalID) {

            
            SqlCommand myCommand = new SqlCommand(strGetCurrentModuleDefinitions, myConnection);

            // Mark the Command as a stored Procedure
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, portalID);

            SqlDataReader result = null;
            try {
                myConnection.Open();
                
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetCurrentModuleDefinitions PortalID:{0}, ex : {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Narrows GetCurrentModuleDefinitions to one category, sent as NVarChar of up to 128
        /// characters.
        /// </summary>
        public SqlDataReader GetCurrentModuleDefinitionsByCategory(int portalID, string category) {

            SqlCommand myCommand = new SqlCommand(strGetCurrentModuleDefinitionsByCategory, myConnection);

            // Mark the Command as a stored Procedure
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, portalID);

            SqlParameter parameterCategory = new SqlParameter("@Category", SqlDbType.NVarChar, 128);
            parameterCategory.Value = category;
            myCommand.Parameters.Add(parameterCategory);

            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetCurrentModuleDefinitions PortalID:{0}, ex : {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Reader form of the category list; GetCurrentModuleCategoriesTb runs the same procedure
        /// but buffers the rows.
        /// </summary>
        public SqlDataReader GetCurrentModuleCategories(int portalID) {

            SqlCommand myCommand = new SqlCommand(strGetCurrentModuleCategories, myConnection);

            // Mark the Command as a stored Procedure
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, portalID);


            // Execute the command
            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetCurrentModuleCategories PortalID:{0}, ex : {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Runs the same procedure as GetCurrentModuleCategories, but copies the rows into a
        /// DataTable. Nothing stays open after return, and the caller has no reader to close.
        /// </summary>
        public System.Data.DataTable GetCurrentModuleCategoriesTb(int portalID) {
    
            SqlDataAdapter objAdapter = new SqlDataAdapter(strGetCurrentModuleCategories, myConnection);
            objAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;

            AddPortalIDParameters(objAdapter.SelectCommand, portalID);

            DataTable dt = new DataTable();
            try {
                // Fill opens myConnection itself when it is closed and closes it again afterwards.
                // The finally below only has an effect when the connection was already open on
                // entry.
                objAdapter.Fill(dt);

                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetCurrentModuleCategoriesTb Count: {0}", dt.Rows.Count), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                }
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetCurrentModuleCategoriesTb PortalID: {0}, ex : {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            return dt;

        }

        /// <summary>
        /// Uses newConnection, not myConnection, for opening, executing and closing. The ischecked
        /// flag is passed through as a bit together with the definition GUID and the portal.
        /// </summary>
        public void UpdateModuleDefinitions(Guid GeneralModDefID, int portalID, bool ischecked) {

            SqlConnection conn = newConnection;

            SqlCommand myCommand = new SqlCommand(strUpdateModuleDefinitions, conn);

            // Mark the Command as a stored procedure //
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            AddPortalIDParameters(myCommand, portalID);

            SqlParameter parameterIsChecked = new SqlParameter("@ischecked", SqlDbType.Bit);
            parameterIsChecked.Value = ischecked;
            myCommand.Parameters.Add(parameterIsChecked);

            try {
                conn.Open();

                myCommand.ExecuteNonQuery();
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModuleDefinitions: {0}, ex : {1}", GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                // The connection taken from newConnection is closed here whether or not the
                // procedure succeeded.
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
            }
        }

        public int GetModuleDefinitionByName(int portalID, string moduleName) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetModuleDefinitionByName, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC

                SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
                parameterFriendlyName.Value = moduleName;
                myCommand.Parameters.Add(parameterFriendlyName);

                AddPortalIDParameters(myCommand, portalID);

                SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.Int, 4);
                parameterModuleID.Direction = ParameterDirection.Output;
                myCommand.Parameters.Add(parameterModuleID);

                try {
                    myConnection.Open();

                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleDefinitionByName:{0}, ex : {1}", moduleName, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }

                return (int)parameterModuleID.Value;
            }
        }

        #endregion

        #region Module

        /// <summary>
        /// Given a ModuleID it fetches the ModuleDefinition
        /// </summary>
        /// <returns>Sql Data Reader Object</returns>
        public SqlDataReader GetModuleConfigurationForModule(int ModuleID) {

            SqlDataReader drdConfigurationInfo = null;
            // drdConfigurationInfo stays null unless ExecuteReader succeeds; on failure nothing is
            // returned and the exception is rethrown.
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetModuleConfigurationForIndividualModule, connection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                AddModuleIDParameters(myCommand, ModuleID);

                try {
                    connection.Open();

                    drdConfigurationInfo = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleConfigurationForModule ex : {0}", ex), DBTraceSwitch.Sw.Info);

                    if (drdConfigurationInfo != null)
                        drdConfigurationInfo.Close();

                    if (connection.State == System.Data.ConnectionState.Open)
                        connection.Close();

                    throw;
                }
            }

            return drdConfigurationInfo;
        }

        public int AddModule(int PageID, int moduleOrder, int ModuleSettingsID, string paneName, string title, int moduleDefID, int cacheTime, string editRoles,
            string viewRoles, string addRoles, string deleteRoles, string PropertiesRoles, string moveModuleRoles, string deleteModuleRoles,
            bool showEveryWhere, bool supportCollapsable) {

            // Uses a fresh connection when myConnection is open, so an insert can run while a page
            // reader from another method is still being read.
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strAddModule, connection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // SqlClient binds stored-procedure parameters by name, so adding the output
                // parameter first does not affect how the procedure receives the inputs.
                SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.Int);
                parameterModuleID.Direction = ParameterDirection.Output;
                myCommand.Parameters.Add(parameterModuleID);

                // Add Parameters to SPROC
                SqlParameter parameterModuleDefID = new SqlParameter("@ModuleDefID", SqlDbType.Int);
                parameterModuleDefID.Value = moduleDefID;
                myCommand.Parameters.Add(parameterModuleDefID);

                AddPageIDParameters(myCommand, PageID);

                SqlParameter parameterModuleOrder = new SqlParameter("@ModuleOrder", SqlDbType.Int);
                parameterModuleOrder.Value = moduleOrder;
                myCommand.Parameters.Add(parameterModuleOrder);

                SqlParameter parameterModuleSettingID = new SqlParameter("@ModuleSettingsID", SqlDbType.Int);
                parameterModuleSettingID.Value = ModuleSettingsID;
                myCommand.Parameters.Add(parameterModuleSettingID);

                SqlParameter parameterTitle = new SqlParameter("@ModuleTitle", SqlDbType.NVarChar, 256);
                parameterTitle.Value = title;
                myCommand.Parameters.Add(parameterTitle);

                SqlParameter parameterPaneName = new SqlParameter("@PaneName", SqlDbType.NVarChar, 50);
                parameterPaneName.Value = paneName;
                myCommand.Parameters.Add(parameterPaneName);

                SqlParameter parameterCacheTime = new SqlParameter("@CacheTime", SqlDbType.Int, 4);
                parameterCacheTime.Value = cacheTime;
                myCommand.Parameters.Add(parameterCacheTime);

                SqlParameter parameterEditRole = new SqlParameter("@EditRoles", SqlDbType.NVarChar, 512);
                parameterEditRole.Value = editRoles;
                myCommand.Parameters.Add(parameterEditRole);

                SqlParameter parameterViewRole = new SqlParameter("@ViewRoles", SqlDbType.NVarChar, 512);
                parameterViewRole.Value = viewRoles;
                myCommand.Parameters.Add(parameterViewRole);

                SqlParameter parameterAddRole = new SqlParameter("@AddRoles", SqlDbType.NVarChar, 512);
                parameterAddRole.Value = addRoles;
                myCommand.Parameters.Add(parameterAddRole);

                SqlParameter parameterDeleteRole = new SqlParameter("@DeleteRoles", SqlDbType.NVarChar, 512);
                parameterDeleteRole.Value = deleteRoles;
                myCommand.Parameters.Add(parameterDeleteRole);

                SqlParameter parameterPropertiesRoles = new SqlParameter("@PropertiesRoles", SqlDbType.NVarChar, 512);
                parameterPropertiesRoles.Value = PropertiesRoles;
                myCommand.Parameters.Add(parameterPropertiesRoles);

                SqlParameter parameterMoveModuleRoles = new SqlParameter("@MoveModuleRoles", SqlDbType.NVarChar, 512);
                parameterMoveModuleRoles.Value = moveModuleRoles;
                myCommand.Parameters.Add(parameterMoveModuleRoles);

                SqlParameter parameterDeleteModuleRoles = new SqlParameter("@DeleteModuleRoles", SqlDbType.NVarChar, 512);
                parameterDeleteModuleRoles.Value = deleteModuleRoles;
                myCommand.Parameters.Add(parameterDeleteModuleRoles);

                SqlParameter parameterShowEveryWhere = new SqlParameter("@ShowEveryWhere", SqlDbType.Bit, 1);
                parameterShowEveryWhere.Value = showEveryWhere;
                myCommand.Parameters.Add(parameterShowEveryWhere);

                SqlParameter parameterSupportCollapsable = new SqlParameter("@SupportCollapsable", SqlDbType.Bit, 1);
                parameterSupportCollapsable.Value = supportCollapsable;
                myCommand.Parameters.Add(parameterSupportCollapsable);

                try {
                    connection.Open();

                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB AddModule:{0}, ex : {1}", moduleDefID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                }

                // The new ID is read after the connection is closed; output values stay available
                // on the parameter once execution has finished.
                return (int)parameterModuleID.Value;
            }
        }

        /// <summary>
        /// Sends page, order, settings ID, pane, title, cache time, every role list and both flags
        /// for one existing module. On success it drops the ModuleSettings cache entry of moduleID.
        /// </summary>
        public int UpdateModule(int PageID, int moduleID, int moduleOrder, int ModuleSettingsID, string paneName, string title, int cacheTime, string editRoles,
            string viewRoles, string addRoles, string deleteRoles, string PropertiesRoles, string moveModuleRoles, string deleteModuleRoles,
            bool showEveryWhere, bool supportCollapsable) {

            
            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strUpdateModule, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;
                
                // Add Parameters to SPROC
                SqlParameter parameterModuleID = AddModuleIDParameters(myCommand, moduleID);
                
                AddPageIDParameters(myCommand, PageID);

                SqlParameter parameterModuleOrder = new SqlParameter("@ModuleOrder", SqlDbType.Int, 4);
                parameterModuleOrder.Value = moduleOrder;
                myCommand.Parameters.Add(parameterModuleOrder);

                SqlParameter parameterModuleSettingsID = new SqlParameter("@ModuleSettingsID", SqlDbType.Int);
                parameterModuleSettingsID.Value = ModuleSettingsID;
                myCommand.Parameters.Add(parameterModuleSettingsID);

                SqlParameter parameterTitle = new SqlParameter("@ModuleTitle", SqlDbType.NVarChar, 256);
                parameterTitle.Value = title;
                myCommand.Parameters.Add(parameterTitle);

                SqlParameter parameterPaneName = new SqlParameter("@PaneName", SqlDbType.NVarChar, 256);
                parameterPaneName.Value = paneName;
                myCommand.Parameters.Add(parameterPaneName);

                SqlParameter parameterCacheTime = new SqlParameter("@CacheTime", SqlDbType.Int, 4);
                parameterCacheTime.Value = cacheTime;
                myCommand.Parameters.Add(parameterCacheTime);

                SqlParameter parameterEditRole = new SqlParameter("@EditRoles", SqlDbType.NVarChar, 256);
                parameterEditRole.Value = editRoles;
                myCommand.Parameters.Add(parameterEditRole);

                SqlParameter parameterViewRole = new SqlParameter("@ViewRoles", SqlDbType.NVarChar, 256);
                parameterViewRole.Value = viewRoles;
                myCommand.Parameters.Add(parameterViewRole);

                SqlParameter parameterAddRole = new SqlParameter("@AddRoles", SqlDbType.NVarChar, 256);
                parameterAddRole.Value = addRoles;
                myCommand.Parameters.Add(parameterAddRole);
                
                SqlParameter parameterDeleteRole = new SqlParameter("@DeleteRoles", SqlDbType.NVarChar, 256);
                parameterDeleteRole.Value = deleteRoles;
                myCommand.Parameters.Add(parameterDeleteRole);
                
                SqlParameter parameterPropertiesRoles = new SqlParameter("@PropertiesRoles", SqlDbType.NVarChar, 256);
                parameterPropertiesRoles.Value = PropertiesRoles;
                myCommand.Parameters.Add(parameterPropertiesRoles);
                
                SqlParameter parameterMoveModuleRoles = new SqlParameter("@MoveModuleRoles", SqlDbType.NVarChar, 256);
                parameterMoveModuleRoles.Value = moveModuleRoles;
                myCommand.Parameters.Add(parameterMoveModuleRoles);
                
                SqlParameter parameterDeleteModuleRoles = new SqlParameter("@DeleteModuleRoles", SqlDbType.NVarChar, 256);
                parameterDeleteModuleRoles.Value = deleteModuleRoles;
                myCommand.Parameters.Add(parameterDeleteModuleRoles);
                
                SqlParameter parameterShowEveryWhere = new SqlParameter("@ShowEveryWhere", SqlDbType.Bit, 1);
                parameterShowEveryWhere.Value = showEveryWhere;
                myCommand.Parameters.Add(parameterShowEveryWhere);

                SqlParameter parameterSupportCollapsable = new SqlParameter("@SupportCollapsable", SqlDbType.Bit, 1);
                parameterSupportCollapsable.Value = supportCollapsable;
                myCommand.Parameters.Add(parameterSupportCollapsable);

                try {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();

                    // The removal sits inside the try after ExecuteNonQuery, so a failed update
                    // leaves the cached settings untouched.
                    ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.ModuleSettings(moduleID));
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModule:{0}, ex : {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
                return (int)parameterModuleID.Value;
            }
        }

        ///<summary>
        ///Update the ModuleSettingsID of a module
        ///</summary>
        public void UpdateModuleSettingsID(int moduleID, int ModuleSettingsID) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strUpdateModuleSettingsID, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                AddModuleIDParameters(myCommand, moduleID);

                // Only the settings link is changed, and the ModuleSettings cache entry is removed
                // after success in the same way as UpdateModule.
                SqlParameter parameterModuleSettingsID = new SqlParameter("@ModuleSettingsID", SqlDbType.Int);
                parameterModuleSettingsID.Value = ModuleSettingsID;
                myCommand.Parameters.Add(parameterModuleSettingsID);

                try {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();

                    ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.ModuleSettings(moduleID));
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModuleSettingsID ModuleID: {0}, ex: {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Delete a module by ModuleID, to the recycler when the portal uses it
        /// </summary>
        /// <param name="moduleID"></param>
        /// <param name="modGuid"></param>
        public void DeleteModule(int moduleID, Guid modGuid) {

            // get the portalsettings from the current context
            PortalSettings _portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            // The SITESETTINGS_USE_RECYCLER custom setting chooses the procedure. The recycler
            // variant also receives who deleted the module and when; the plain variant gets only
            // the module ID.
            bool useReceycler = _portalSettings.CustomSettings["SITESETTINGS_USE_RECYCLER"].ToBool();

            // Modules of this definition never go to the recycler
            if (useReceycler) {
                // Example: with the recycler on and modGuid equal to this fixed value, the plain
                // strDeleteModule call is made without @DeletedBy or @DateDeleted. For any other
                // GUID the portal setting alone decides.
                if (modGuid == new Guid("{350CED6F-6739-43f3-8BF1-1D95187CA0BF}")) {
                    useReceycler = false;
                }
            }

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(useReceycler ? strDeleteModuleToRecycler : strDeleteModule, myConnection)) {
                
                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                AddModuleIDParameters(myCommand, moduleID);

                if (useReceycler) {
                    SqlParameter parameterDeletedBy = new SqlParameter("@DeletedBy", SqlDbType.NVarChar, 250);
                    // CurrentIdentity must be a GenericIdentity. Any other identity type makes
                    // this cast throw InvalidCastException before the command runs.
                    parameterDeletedBy.Value = ((GenericIdentity)PortalSettings.CurrentIdentity).Name;
                    myCommand.Parameters.Add(parameterDeletedBy);

                    SqlParameter parameterDateDeleted = new SqlParameter("@DateDeleted", SqlDbType.DateTime, 8);
                    // DateTime.Now records the web server's local time, not UTC.
                    parameterDateDeleted.Value = DateTime.Now;
                    myCommand.Parameters.Add(parameterDateDeleted);
                }

                try {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB DeleteModule:{0}, ex : {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Update The View Role
        /// </summary>
        /// <param name="moduleID">The moduleID</param>
        /// <param name="viewRoles">The new roles</param>
        public void UpdateModuleViewRole(int moduleID, string viewRoles) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strUpdateModuleViewRole, myConnection)) {

                // Mark the Command as a stored procedure
                myCommand.CommandType = CommandType.StoredProcedure;

                AddModuleIDParameters(myCommand, moduleID);

                // Only the view role list is sent, as NVarChar of up to 256 characters; the other
                // role lists are not passed.
                SqlParameter parameterViewRole = new SqlParameter("@ViewRoles", SqlDbType.NVarChar, 256);
                parameterViewRole.Value = viewRoles;
                myCommand.Parameters.Add(parameterViewRole);

                try {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();

                    // The module's cached settings are removed after a successful update, so the
                    // next settings read reflects the new roles.
                    ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.ModuleSettings(moduleID));
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModuleViewRole:{0}, ex : {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Updates the order and the pane of a module
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="ModuleOrder"></param>
        /// <param name="pane"></param>
        public void UpdateModuleOrder(int ModuleID, int ModuleOrder, string pane) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strUpdateModuleOrder, myConnection)) {

                myCommand.CommandType = CommandType.StoredProcedure;

                // Order and pane are sent together, so moving a module to another pane and setting
                // its position within that pane is one procedure call.
                AddModuleIDParameters(myCommand, ModuleID);

                SqlParameter parameterOrder = new SqlParameter("@ModuleOrder", SqlDbType.Int, 4);
                parameterOrder.Value = ModuleOrder;
                myCommand.Parameters.Add(parameterOrder);

                SqlParameter parameterPane = new SqlParameter("@PaneName", SqlDbType.NVarChar, 256);
                parameterPane.Value = pane;
                myCommand.Parameters.Add(parameterPane);

                try {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModuleOrder:{0}, ex : {1}", ModuleID, ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }
            }

        }

        /// <summary>
        /// Returns the modules of a page
        /// </summary>
        /// <param name="PageID"></param>
        public SqlDataReader GetPageModules(int PageID) {

            // A fresh connection is used when myConnection is already open. The reader returned to
            // the caller owns the connection it was opened on.
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }
            
            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetPageModules, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPageIDParameters(myCommand, PageID);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetPageModules ex : {0}", ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns the modules of a portal
        /// </summary>
        /// <param name="PortalID"></param>
        public System.Data.DataTable GetModulesSinglePortal(int PortalID) {

            // Traces the start of the call so that a verbose log shows the portal ID before any
            // database error appears.
            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetModulesSinglePortal BEG PortalID : {0}", PortalID), DBTraceSwitch.Sw.Info);
            }

            // The rows are buffered in a DataTable, so the caller can iterate freely without
            // holding a connection.
            SqlDataAdapter objAdapter = new SqlDataAdapter(strGetModulesSinglePortal, myConnection);
            objAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;

            AddPortalIDParameters(objAdapter.SelectCommand, PortalID);

            DataTable dt = new DataTable();
            try {
                objAdapter.Fill(dt);

                if (DBTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetModulesSinglePortal Table Count: {0}", dt.Rows.Count), DBTraceSwitch.Sw.Info);
                }
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModulesSinglePortal PortalID: {0}, ex : {1}", PortalID, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            return dt;
        }

        /// <summary>
        /// Returns the modules of all portals, the unused entry gets a localized title
        /// </summary>
        public System.Data.DataTable GetModulesAllPortals() {

            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine("[V]ModulesDB GetModulesAllPortals BEG", DBTraceSwitch.Sw.Info);
            }

            // Same buffered pattern as GetModulesSinglePortal, but with no parameters: all portals
            // are read in one call.
            SqlDataAdapter objAdapter = new SqlDataAdapter(strGetModulesAllPortals, myConnection);
            objAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;

            DataTable dt = new DataTable();
            try {
                objAdapter.Fill(dt);
                if (DBTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetModulesAllPortals Table Count: {0}", dt.Rows.Count), DBTraceSwitch.Sw.Info);
                }
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModulesAllPortals ex : {0}", ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            // The localized text is looked up once, after the connection is closed, and reused for
            // the replacement below.
            string module2Find = LocalizeHelper.Localize(strNoModule);

            // Columns are read by position: the third column (index 2) is compared
            // case-insensitively with unused, and the second (index 1) receives the localized
            // title. Example: a row reading UNUSED gets its title set to the localized NO_MODULE
            // text, and the loop stops there.
            foreach (DataRow dr in dt.Rows) {
                if (dr[2].ToString().ToLower(CultureInfo.InvariantCulture) == "unused") {
                    dr[1] = module2Find;
                    // break means only the first matching row is renamed; any later unused rows
                    // keep their titles.
                    break;
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the modules of a portal with the given definition GUID, or all modules of the portal when the GUID is empty
        /// </summary>
        /// <param name="portalID"></param>
        /// <param name="guid"></param>
        /// <param name="moduleID2Exclude"></param>
        public ArrayList FindModulesByGuid(int portalID, Guid guid, int moduleID2Exclude) {

            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB FindModulesByGuid BEG portalID: {0}, guid: {1}, moduleID2Exclude: {2}", portalID, guid, moduleID2Exclude), DBTraceSwitch.Sw.Info);
            }

            string strCommand = strFindModulesByGuid;
            // Guid.Empty switches to the single-portal procedure, which takes no @Guid, so the
            // GUID parameter is added only for the search procedure below.
            if (guid == Guid.Empty) {
                strCommand = strGetModulesSinglePortal;
            }
            SqlCommand myCommand = new SqlCommand(strCommand, myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            if (guid != Guid.Empty) {
                SqlParameter prmGuid = new SqlParameter("@Guid", SqlDbType.UniqueIdentifier);
                prmGuid.Value = guid;
                myCommand.Parameters.Add(prmGuid);
            }

            AddPortalIDParameters(myCommand, portalID);

            ArrayList itemList = new ArrayList();
            SqlDataReader drdRs = null;
            try {
                myConnection.Open();

                drdRs = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                ModuleItem item = null;
                // Each row is read by column name: ModTitle as string and ModuleID as int. A NULL
                // in either column fails the cast and rethrows after tracing.
                while (drdRs.Read()) {
                    item = new ModuleItem();
                    item.Title = (string)drdRs["ModTitle"];
                    item.ID = (int)drdRs["ModuleID"];
                    // Example: rows with IDs 5, 7 and 9 and moduleID2Exclude 7 give a list of 5
                    // and 9. An ID that matches no row excludes nothing.
                    if (item.ID != moduleID2Exclude) {
                        itemList.Add(item);
                    }
                }
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB FindModulesByGuid  ex : {0}", ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (drdRs != null) drdRs.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB FindModulesByGuid END Count: {0}.", itemList.Count), DBTraceSwitch.Sw.Info);
            }

            return itemList;
        }

        public SqlDataReader GetModulesByName(string moduleName, int portalID) {

            SqlCommand myCommand = new SqlCommand(strGetModulesByName, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterModuleName = new SqlParameter("@moduleName", SqlDbType.NVarChar, 128);
            parameterModuleName.Value = moduleName;
            myCommand.Parameters.Add(parameterModuleName);

            AddPortalIDParameters(myCommand, portalID);

            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModulesByName: {0}, ex : {1}", moduleName, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Filters modules by portal, page and general definition GUID, and returns an open reader
        /// on myConnection.
        /// </summary>
        public SqlDataReader GetModulesWithDefIDInTab(int portalID, int pageID, Guid GeneralModDefID) {

            SqlCommand myCommand = new SqlCommand(strGetModulesWithDefIDInTab, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            AddPortalIDParameters(myCommand, portalID);
            AddPageIDParameters(myCommand, pageID);

            SqlParameter parameterGeneralModDefID = new SqlParameter("@GeneralModDefID", SqlDbType.UniqueIdentifier);
            parameterGeneralModDefID.Value = GeneralModDefID;
            myCommand.Parameters.Add(parameterGeneralModDefID);

            // Execute the command
            SqlDataReader result = null;
            try {
                myConnection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (result != null) result.Close();

                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();

                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModulesWithDefIDInTab PortalID: {0}, GeneralModDefID: {1}, ex : {2}", portalID, GeneralModDefID, ex), DBTraceSwitch.Sw.Info);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Reports whether any module on the page has a fixed definition GUID in the second column
        /// (index 1) of the procedure's rows.
        /// </summary>
        public bool ExistModuleProductsInPage(int PageID, int portalID) {

            // Create Instance of Connection and Command Object
            using (SqlCommand myCommand = new SqlCommand(strGetModulesInPage, myConnection)) {

                // Mark the Command as a SPROC
                myCommand.CommandType = CommandType.StoredProcedure;

                AddPageIDParameters(myCommand, PageID);

                AddPortalIDParameters(myCommand, portalID);

                SqlDataReader drdRs = null;
                // The GUID is built once per call and compared with each row until one matches.
                Guid productGuid = new Guid("{EC24FABD-FB16-4978-8C81-1ADD39792377}");
                bool found = false;
                try {
                    myConnection.Open();
                    drdRs = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                    // The loop ends at the first match or at the end of the rows. An empty page
                    // returns false.
                    while (drdRs.Read() && !found) {
                        // GetGuid needs a non-NULL uniqueidentifier in column 1; a NULL there
                        // throws and is rethrown after tracing.
                        if (productGuid.Equals(drdRs.GetGuid(1)))
                        {
                            found = true;
                        }
                    }

                } catch (Exception ex) {
                    if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB ExistModuleProductsInTab  ex : {0}", ex), DBTraceSwitch.Sw.Info);
                    throw;
                } finally {
                    if (drdRs != null) drdRs.Close();

                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                }

                return found;
            }
        }

        /// <summary>
        /// Get permissions
        /// </summary>
        /// <param name="moduleID">The moduleID</param>
        /// <param name="procedureName">The procedure name</param>
        /// <param name="parameterRol">The parameter name</param>
        /// <returns>Permissions</returns>
        public string GetPermissions(int moduleID, string procedureName, string parameterRol) {

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(procedureName, myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, moduleID);

            // Two output parameters are registered. @AccessRoles is filled by the procedure but
            // not read back; only the parameter named by parameterRol supplies the result.
            SqlParameter parameterAccessRoles = new SqlParameter("@AccessRoles", SqlDbType.NVarChar, 256);
            parameterAccessRoles.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterAccessRoles);

            // The parameter name comes from the caller, so procedureName and parameterRol must
            // match a real procedure and one of its output parameters.
            SqlParameter parameterRolValue = new SqlParameter(parameterRol, SqlDbType.NVarChar, 256);
            parameterRolValue.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterRolValue);

            string permissions = string.Empty;
            try {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // A DBNull output turns into an empty string through ToString, so no roles and an
                // unset value look the same to the caller.
                permissions = parameterRolValue.Value.ToString();

                if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleDB getPermissions  moduleID: {0}, Proc: {1}, Role: {2}, ret: '{3}'", moduleID, procedureName, parameterRol, permissions), SecurityTraceSwitch.Sw.Info);
            } catch (Exception ex) {
                // The error line is written when either the security or the database switch
                // enables errors, and its category joins both switch names.
                if (SecurityTraceSwitch.Sw.TraceError || DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "[E]ModuleDB getPermissions  moduleID: {0}, Proc: {1}, Role: {2}, ex: {3}", moduleID, procedureName, parameterRol, ex), DBTraceSwitch.Sw.Info + "-" + SecurityTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
            }

            return permissions;
        }

        /// <summary>
        /// Returns all shared settings of one module as an open reader, on a fresh connection when
        /// myConnection is busy.
        /// </summary>
        public SqlDataReader GetModuleSettings(int moduleID) {
            SqlConnection connection = myConnection;
            if (myConnection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetModuleSettings, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, moduleID);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleSettings moduleID: {0}, ex : {1}", moduleID, ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        /// <summary>
        /// Same as GetModuleSettings, limited to one setting group.
        /// </summary>
        public SqlDataReader GetModuleSettingsGroup(int moduleID, SettingItemGroup Group) {
            SqlConnection connection = myConnection;
            if (myConnection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetModuleSettingsGroup, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, moduleID);

            SqlParameter parameterGroup = new SqlParameter("@SettingGroup", SqlDbType.Int);
            // The enum is sent as its underlying int, so the numbering of SettingItemGroup must
            // match the values stored in the database.
            parameterGroup.Value = (int)Group;
            myCommand.Parameters.Add(parameterGroup);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleSettingsGroup moduleID: {0}, Group: {1}, ex : {2}", moduleID, Group, ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        /// <summary>
        /// Per-user settings of a module, keyed by module ID and user GUID; the caller closes the
        /// returned reader.
        /// </summary>
        public SqlDataReader GetModuleUserSettings(int moduleID, Guid userID) {
            SqlConnection connection = myConnection;
            if (myConnection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetModuleUserSettings, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, moduleID);

            SqlParameter parameterUserID = new SqlParameter("@UserID", SqlDbType.UniqueIdentifier);
            parameterUserID.Value = userID;
            myCommand.Parameters.Add(parameterUserID);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleUserSettings ex : {0}", ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        /// <summary>
        /// Combines the per-user filter with a setting group; the group is sent as an int, as in
        /// GetModuleSettingsGroup.
        /// </summary>
        public SqlDataReader GetModuleUserSettingsGroup(int moduleID, Guid userID, SettingItemGroup Group) {
            SqlConnection connection = myConnection;
            if (myConnection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strGetModuleUserSettingsGroup, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, moduleID);

            SqlParameter parameterUserID = new SqlParameter("@UserID", SqlDbType.UniqueIdentifier);
            parameterUserID.Value = userID;
            myCommand.Parameters.Add(parameterUserID);

            SqlParameter parameterGroup = new SqlParameter("@SettingGroup", SqlDbType.Int);
            parameterGroup.Value = (int)Group;
            myCommand.Parameters.Add(parameterGroup);

            SqlDataReader result = null;
            try {
                connection.Open();

                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetModuleUserSettings ex : {0}", ex), DBTraceSwitch.Sw.Info);
                if (result != null) result.Close();

                if (connection.State == System.Data.ConnectionState.Open) connection.Close();

                throw;
            }

            return result;
        }

        /// <summary>
        /// Reads one named setting through an output parameter and returns it as a string, with no
        /// reader to close.
        /// </summary>
        public string GetSingleSettings(int xmoduleID, string SettingName) {
            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            SqlCommand myCommand = new SqlCommand(strGetModuleSingleSetting, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, xmoduleID);

            SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
            parameterSettingName.Value = SettingName;
            myCommand.Parameters.Add(parameterSettingName);

            // The output is sized 1500 characters, matching the width UpdateModuleSetting uses
            // when it writes values.
            SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
            parameterSettingValue.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterSettingValue);

            string result = string.Empty;
            try {
                connection.Open();

                myCommand.ExecuteNonQuery();

                // A missing setting comes back as DBNull and leaves result as string.Empty, so the
                // caller cannot tell a missing setting from an empty one.
                if (parameterSettingValue.Value != DBNull.Value) {
                    result = (string)parameterSettingValue.Value;
                }
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB GetSingleSettings ModuleID : {0}, SettingName: {1}, ex : {2}", xmoduleID, SettingName, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (connection.State == System.Data.ConnectionState.Open) connection.Close();
            }
            
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB GetSingleSettings ModuleID: {0}, result: [{1}]", xmoduleID, result), ModuleTraceSwitch.Sw.Info);
            }
            return result;
        }

        /// <summary>
        /// Writes one shared setting and then drops the module's ModuleSettings cache entry so
        /// cached readers reload.
        /// </summary>
        public void UpdateModuleSetting(int xmoduleID, string key, string value, int Group) {

            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB UpdateModuleSetting xmoduleID: {0}, key: [{1}], value: [{2}]", xmoduleID, key, value), DBTraceSwitch.Sw.Info);
            }

            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // Create Instance of Connection and Command Object
            SqlCommand myCommand = new SqlCommand(strUpdateModuleSetting, connection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddModuleIDParameters(myCommand, xmoduleID);

            SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
            // ToUpper uses the current culture. Example: a key of pageSize is stored as PAGESIZE,
            // so readers must look it up in upper case.
            parameterSettingName.Value = key.ToUpper();
            myCommand.Parameters.Add(parameterSettingName);

            SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
            parameterSettingValue.Value = value;
            myCommand.Parameters.Add(parameterSettingValue);

            SqlParameter parameterSettingGroup = new SqlParameter("@SettingGroup", SqlDbType.Int);
            parameterSettingGroup.Value = Group;
            myCommand.Parameters.Add(parameterSettingGroup);

            try {
                connection.Open();

                myCommand.ExecuteNonQuery();
            } catch (Exception ex) {
                if (DBTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB UpdateModuleSetting xmoduleID : {0}, key : {1}, ex : {2}", xmoduleID, key, ex), DBTraceSwitch.Sw.Info);
                throw;
            } finally {
                if (connection.State == System.Data.ConnectionState.Open) connection.Close();
            }

            // Reached only when the write succeeded, because the catch rethrows before this line.
            ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.ModuleSettings(xmoduleID));
        }

        /// <summary>
        /// Writes one per-user setting with the same upper-casing and widths as
        /// UpdateModuleSetting; no cache entry is removed.
        /// </summary>
        public void UpdateUserModuleSetting(int moduleID, Guid userID, string key, string value, int Group) {

            if (DBTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModulesDB UpdateUserModuleSetting moduleID: {0}, UserID: {1}, key: [{2}], value: [{3}]", moduleID, userID, key, value), DBTraceSwitch.Sw.Info);
            }

            SqlConnection connection = myConnection;
            if (connection.State == ConnectionState.Open) {
                connection = new SqlConnection(ZenreNo.Settings.Config.ConnectionString);
            }

            // The outer try also covers building the command, so a null key failing in ToUpper is
            // traced on the global switch like a database error.
            try {
                using (SqlCommand myCommand = new SqlCommand(strUpdateModuleUserSetting, connection)) {

                    // Mark the Command as a SPROC
                    myCommand.CommandType = CommandType.StoredProcedure;

                    // Add Parameters to SPROC
                    AddModuleIDParameters(myCommand, moduleID);

                    SqlParameter parameterUserID = new SqlParameter("@UserID", SqlDbType.UniqueIdentifier);
                    parameterUserID.Value = userID;
                    myCommand.Parameters.Add(parameterUserID);

                    SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
                    parameterSettingName.Value = key.ToUpper();
                    myCommand.Parameters.Add(parameterSettingName);

                    SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
                    parameterSettingValue.Value = value;
                    myCommand.Parameters.Add(parameterSettingValue);

                    SqlParameter parameterSettingGroup = new SqlParameter("@SettingGroup", SqlDbType.Int);
                    parameterSettingGroup.Value = Group;
                    myCommand.Parameters.Add(parameterSettingGroup);

                    connection.Open();

                    myCommand.ExecuteNonQuery();
                }
            } catch (Exception ex) {
                if (GlobalTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModulesDB  UpdateUSerModuleSetting moduleID: {0}, ex: {1}", moduleID, ex), GlobalTraceSwitch.Sw.Info);
                throw;
            } finally {
                // Any state other than Closed leads to Close here, which also covers a connection
                // whose Open did not complete.
                if (connection.State != System.Data.ConnectionState.Closed) connection.Close();
            }
        }

        #endregion
    }
}
