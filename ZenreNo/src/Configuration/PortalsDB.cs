/*
 * Wraps the portal, alias, setting and module-definition stored procedures behind methods that
 * each build a SqlCommand, open a connection, run it and clean up. Methods that return a
 * SqlDataReader open it with CommandBehavior.CloseConnection, so the caller owns the open
 * connection until it closes the reader. The other methods close the connection in finally before
 * returning a value, DataTable or DBPortal. Most methods use the myConnection property, which may
 * be one cached object for the portal-templates database, so a reader still open from one call
 * keeps that object open; three methods check for that and switch to a separate connection.
 * Failures are traced when the DB trace switch allows, then rethrown, some wrapped in
 * DatabaseUnreachableException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using ZenreNo.Settings;
using ZenreNo.Diagnostics;

namespace ZenreNo.Configuration
{
	/// <summary>
	/// Database access for portals, their aliases and settings
	/// </summary>
	public class PortalsDB : DBDataStore
	{
		/// <summary>
		/// Stays null until myConnection is read while a templates connection string is configured.
		/// After that the same object is returned even if the setting later changes to a different
		/// non-empty value. If the setting becomes empty, the base connection is returned and this
		/// object is left as it is.
		/// </summary>
		private SqlConnection customTemplatesConnection;

		/// <summary>
		/// When a portal-templates connection string is configured, the first read of this property
		/// builds a SqlConnection from it and later reads return that same object. Otherwise it
		/// returns the base class connection. Code in this class that reads myConnection several
		/// times in one method therefore touches one object in either case.
		/// </summary>
		public override SqlConnection myConnection
		{
			get
			{
                string customConnection = Config.PortalTemplatesConnectionString;
                if (string.IsNullOrEmpty(customConnection))
                {
                    return base.myConnection;
                }
                // The cached object is created at most once per PortalsDB instance, so every
                // method on this instance that reads myConnection shares its open or closed state.
                if (customTemplatesConnection == null)
                {
                    customTemplatesConnection = new SqlConnection(customConnection);
                }
                return customTemplatesConnection;
			}
		}

		/// <summary>
		/// Names of the procedures run with CommandType.StoredProcedure. stradn_GetPortals serves
		/// GetPortalsTb, GetPortals and GetTemplates, and strGetPortalByPortalID serves GetPortal,
		/// GetPortalTb and GetPortalObj, so a change to either procedure's result shape reaches all
		/// three callers.
		/// </summary>
		private const string  stradn_GetPortals = "dbo.telvelor_GetPortals";
		private const string  stradn_AddPortalAlias = "dbo.telvelor_AddPortalAlias";
		private const string  stradn_UpdatePortalAlias = "dbo.telvelor_UpdatePortalAlias";
		private const string  stradn_DeletePortalAlias = "dbo.telvelor_DeletePortalAlias";
		private const string  stradn_GetPortalAlias = "dbo.telvelor_GetPortalAlias";
		private const string  stradn_GetPortalFromAlias = "dbo.telvelor_GetPortalFromAlias";
		private const string strGetPortalByPortalID = "dbo.telvelor_GetPortalByPortalID";
        private const string strGetPortalCrmServer = "dbo.telvelor_GetPortalCrmServer";
		private const string strAddPortal2 = "dbo.telvelor_AddPortal2";
		private const string strUpdatePortal2 = "dbo.telvelor_UpdatePortal2";
		private const string strDeletePortal = "dbo.telvelor_DeletePortal";

		/// <summary>
		/// Both are read from Config once, when the instance is constructed, and end with a
		/// semicolon; for example, a role named Admins gives "Admins;". Later changes to Config are
		/// not seen by an existing instance.
		/// </summary>
		private string CRMAdmin = ZenreNo.Settings.Config.InternalAdminRole + ";";
		private string CRMAllUsers = ZenreNo.Settings.Config.InternallAllUsersRole + ";";

		public PortalsDB()
		{
		}

        /// <summary>
        /// Fills the caller's command with the alias, page id and language inputs plus output
        /// parameters for portal and page data, opens myConnection and returns a reader opened with
        /// CommandBehavior.CloseConnection. The command must already carry its procedure name and a
        /// connection, and the method opens myConnection, so that must be the command's connection.
        /// SqlClient fills output parameter values only after the reader is closed, so callers read
        /// rows first, close the reader, then read the outputs.
        /// </summary>
        public SqlDataReader GetPortalSettings(int pageID, string portalAlias, string PortalContentLanguageName, SqlCommand myCommand)
		{
			myCommand.CommandType   = CommandType.StoredProcedure;

			//portal alias, NOT username ! (but keep same param name)
			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			//page id
			SqlParameter parameterPageID = new SqlParameter("@TabID", SqlDbType.Int, 4);
			// InputOutput lets the procedure send back a page id that differs from the one asked
			// for. Callers should read @TabID's Value after closing the reader instead of reusing
			// pageID.
			parameterPageID.Direction = ParameterDirection.InputOutput;
			parameterPageID.Value = pageID;
			myCommand.Parameters.Add(parameterPageID);

            //portal content language name
            SqlParameter parameterPortalLanguage = new SqlParameter("@PortalLanguage", SqlDbType.NVarChar, 12);
            parameterPortalLanguage.Value = PortalContentLanguageName;
            myCommand.Parameters.Add(parameterPortalLanguage);

			//return values
			//portal id
			SqlParameter parameterPortalID = new SqlParameter("@PortalID", SqlDbType.Int, 4);
			// Output parameters send no value in; the Size given to each one caps the value read
			// back. A wider column in the procedure therefore needs a matching size here.
			parameterPortalID.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterPortalID);
			//portal name
			SqlParameter parameterPortalName = new SqlParameter("@PortalName", SqlDbType.NVarChar, 128);
			parameterPortalName.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterPortalName);
			//portalAlias
			SqlParameter parameterBaseAlias = new SqlParameter("@BaseAlias", SqlDbType.NVarChar, 128);
			parameterBaseAlias.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterBaseAlias);
			//CRMRoot
			SqlParameter parameterPortalPath = new SqlParameter("@PortalPath", SqlDbType.NVarChar, 128);
			parameterPortalPath.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterPortalPath);
			//page chosen name
			SqlParameter parameterTabName = new SqlParameter("@TabName", SqlDbType.NVarChar, 50);
			parameterTabName.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterTabName);
            // page title
            SqlParameter parameterTabTitle = new SqlParameter("@PageTitle", SqlDbType.NVarChar, 200);
            parameterTabTitle.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterTabTitle);
            // page keyword
            SqlParameter parameterTabKeyWord = new SqlParameter("@PageKeyPhrase", SqlDbType.NVarChar, 50);
            parameterTabKeyWord.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterTabKeyWord);
			//url name
			SqlParameter parameterURL = new SqlParameter("@UrlName", SqlDbType.NVarChar, 50);
			parameterURL.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterURL);
			//portal type
			SqlParameter parameterType = new SqlParameter("@PortalType", SqlDbType.Int, 4);
			parameterType.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterType);
			//page skin (formerly CRM theme)
			SqlParameter parameterSkin = new SqlParameter("@TabSkinID", SqlDbType.NVarChar, 50);
			parameterSkin.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterSkin);
			//page chosen order
			SqlParameter parameterTabOrder = new SqlParameter("@TabOrder", SqlDbType.Int, 4);
			parameterTabOrder.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterTabOrder);
			//page layout type (1/2/3/4 panes)
			SqlParameter parameterTabLayout = new SqlParameter("@TabLayout", SqlDbType.Int, 4);
			parameterTabLayout.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterTabLayout);
			//nb panes
			SqlParameter parameterNbPanes = new SqlParameter("@NbPanes", SqlDbType.Int, 4);
			parameterNbPanes.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterNbPanes);
            //width pane 0
            SqlParameter parameterWidth0 = new SqlParameter("@Width0", SqlDbType.Int, 4);
			parameterWidth0.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterWidth0);
            //width pane 1
            SqlParameter parameterWidth1 = new SqlParameter("@Width1", SqlDbType.Int, 4);
			parameterWidth1.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterWidth1);
            //width pane 2
            SqlParameter parameterWidth2 = new SqlParameter("@Width2", SqlDbType.Int, 4);
			parameterWidth2.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterWidth2);
            //width pane 3
            SqlParameter parameterWidth3 = new SqlParameter("@Width3", SqlDbType.Int, 4);
			parameterWidth3.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterWidth3);
            //width pane 4
            SqlParameter parameterWidth4 = new SqlParameter("@Width4", SqlDbType.Int, 4);
			parameterWidth4.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterWidth4);
			//parent page id
			SqlParameter parameterParentTabID = new SqlParameter("@ParentTabID", SqlDbType.Int, 4);
			parameterParentTabID.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterParentTabID);

			//page authorized roles
			SqlParameter parameterAuthRoles = new SqlParameter("@AuthRoles", SqlDbType.NVarChar, 512);
			parameterAuthRoles.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterAuthRoles);

			// On success, the returned reader, not this method, is responsible for closing the
			// connection.
			SqlDataReader settingsDataReader = null;

			try
			{
				// The connection is not wrapped in using because it must outlive this method for
				// the returned reader. CommandBehavior.CloseConnection ties its closing to the
				// reader's Close.
				myConnection.Open(); 
				settingsDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                // The message is built before any cleanup, so the trace line and the wrapped
                // exception carry the same text, including the alias and page id that were
                // requested.
                string s = string.Format("[E]PortalsDB GetPortalSettings PortalAlias: '{0}', PageId: {1}, ex: {2}",
                    portalAlias, pageID, ex);
                // Only the trace output depends on the switch. Cleanup and rethrowing happen
                // whether or not tracing is enabled.
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(s, DBTraceSwitch.Sw.Info);
                }

                // isDbOpen is true when the connection was not open at the moment of failure, so
                // the !isDbOpen passed below reports whether it was open. For example, it is false
                // when Open itself failed and true when ExecuteReader failed after opening.
                // GetLanguageList passes the same flag.
                bool isDbOpen = false;
                if (myConnection.State != ConnectionState.Open)
                {
                    isDbOpen = true;
                }
                if ((settingsDataReader != null) && (!settingsDataReader.IsClosed))
                {
                    settingsDataReader.Close();
                }
                // Without this Close, a failed ExecuteReader after a successful Open would leave
                // the connection open with no reader to close it.
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
                // Only SqlException is wrapped. Any other exception, such as an
                // InvalidOperationException, leaves unchanged through throw with its stack trace
                // intact.
                if (ex is SqlException)
                {
                    throw new DatabaseUnreachableException(s, !isDbOpen, ex);
                }
                else
                {
                    throw;
                }
			}
			// The connection stays open after this return; only the caller's Close on the reader
			// releases it.
			return settingsDataReader;
		}

		/// <summary>
		/// Uses the base class's newConnection held in a local that shadows the myConnection
		/// property, so every Open and Close in this method acts on that object alone. The returned
		/// reader closes it when the reader is closed.
		/// </summary>
		public SqlDataReader GetPortalCustomSettings(int templateID)
		{
			SqlConnection myConnection = newConnection;
			SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetPortalCustomSettings", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			// templateID goes through AddPortalIDParameters, the same helper the portal-id methods
			// use, so a template is addressed by the same parameters as a portal.
			AddPortalIDParameters(myCommand, templateID);

			SqlDataReader customDataReader = null;

			try
			{
				myConnection.Open();
                customDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalCustomSettings ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				// On failure the reader is closed if it exists, and the connection is then closed
				// if still open, so nothing stays open when the exception leaves.
				if (customDataReader != null)
					customDataReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
				throw;
			}

			return customDataReader;
		}

		/// <summary>
		/// Returns one setting's value for the portal found by alias. The value arrives through an
		/// output parameter instead of a result set, so ExecuteNonQuery is enough. A database NULL
		/// becomes an empty string, so callers cannot tell NULL from an empty stored value.
		/// </summary>
		public string GetPortalSingleCustomSettingsByAlias(string portalAlias, string settingName)
		{
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PortalDB GetPortalSingleCustomSettingsByAlias portalAlias: {0}, settingName: {1}", 
                        portalAlias, settingName), DBTraceSwitch.Sw.Info);
            }

			// This local shadows the myConnection property, so the state checks in finally look at
			// this connection and not the templates one.
			SqlConnection myConnection = newConnection;
			SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetPortalSingleCustomSettingsByAlias", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 50);
            parameterPortalAlias.Value = portalAlias;
            myCommand.Parameters.Add(parameterPortalAlias);

			SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
			parameterSettingName.Value = settingName;
			myCommand.Parameters.Add(parameterSettingName);
   
			//setting value
			SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
			parameterSettingValue.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterSettingValue);
            
            // Returned unchanged only if the value is DBNull; any failure throws instead of
            // returning this start value.
            string res = string.Empty;
			
			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
				// DBNull is checked before the cast because casting DBNull.Value to string would
				// throw InvalidCastException.
				res = parameterSettingValue.Value == DBNull.Value ? string.Empty : (string)parameterSettingValue.Value;
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalDB GetPortalSingleCustomSettingsByAlias ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				// throw; keeps the original stack trace, and finally still closes the connection
				// on this path.
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			return res;
		}

        /// <summary>
        /// Same pattern as GetPortalSingleCustomSettingsByAlias, but the portal is given by id
        /// through AddPortalIDParameters. It also runs on newConnection and maps NULL to an empty
        /// string.
        /// </summary>
        public string GetPortalSingleCustomSettings(int PortalID, string settingName)
        {
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PortalDB telvelor_GetPortalSingleCustomSettings PortalID: {0}, settingName: {1}", 
                    PortalID, settingName), DBTraceSwitch.Sw.Info);
            }

            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetPortalSingleCustomSettings", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(myCommand, PortalID);

            SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
            parameterSettingName.Value = settingName;
            myCommand.Parameters.Add(parameterSettingName);

            //setting value
            SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
            parameterSettingValue.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterSettingValue);

            string res = string.Empty;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Read only after ExecuteNonQuery returns; output values are not set until the
                // command has finished.
                res = parameterSettingValue.Value == DBNull.Value ? string.Empty : (string)parameterSettingValue.Value;
            }
            catch (Exception ex)
            {
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalDB telvelor_GetPortalSingleCustomSettings ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return res;
        }

		/// <summary>
		/// SqlDataAdapter.Fill opens the connection itself when it finds it closed and closes it
		/// again afterwards, so no explicit Open is needed. The finally closes the connection
		/// whenever it is still open, including when it was open before the call.
		/// </summary>
		public DataTable GetPortalsTb()
		{
			SqlCommand myCommand = new SqlCommand(stradn_GetPortals,myConnection);
			myCommand.CommandType  = CommandType.StoredProcedure;

			SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);
			DataTable myTable = new DataTable();

			try
			{
				myDataAdapter.Fill(myTable);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalsTb ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
                throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			return myTable;
		}

		/// <summary>
		/// Returns every row of the portals procedure as a live reader. The caller must close it to
		/// release the connection, because the method returns right after ExecuteReader.
		/// </summary>
		public SqlDataReader GetPortals()
        {
            SqlCommand myCommand = new SqlCommand(stradn_GetPortals,myConnection);
            myCommand.CommandType  = CommandType.StoredProcedure;

            SqlDataReader portalsDataReader = null;

			try
			{
                myConnection.Open();
                portalsDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortals ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				// Cleanup happens only on the failure path; on success the reader is handed out
				// open.
				if (portalsDataReader != null)
					portalsDataReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
                throw;
			}
			return portalsDataReader;
		}

		/// <summary>
		/// Runs the same procedure as GetPortals, so for the same data its rows are identical to
		/// GetPortals' rows.
		/// </summary>
		[Obsolete("No more used ?")]
        public SqlDataReader GetTemplates()
        {
            SqlCommand myCommand = new SqlCommand(stradn_GetPortals,myConnection);
            myCommand.CommandType  = CommandType.StoredProcedure;

            SqlDataReader templatesDataReader = null;

			try
			{
                myConnection.Open(); 
                templatesDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetTemplates ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				if (templatesDataReader != null)
					templatesDataReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
                throw;
			}
			return templatesDataReader;
		}

		/// <summary>
		/// Returns the reader positioned before the first row of one portal. Unlike GetPortalObj,
		/// the caller must call Read and then close the reader to free the connection.
		/// </summary>
		public SqlDataReader GetPortal(int portalID)
		{
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PortalDB GetPortal PortalID: {0}", portalID), DBTraceSwitch.Sw.Info);
            }

			SqlCommand myCommand = new SqlCommand(strGetPortalByPortalID, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

            SqlDataReader portalDataReader = null;

			try
			{
                myConnection.Open();
                portalDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalDB GetPortal PortalID: {0}, ex: {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
                // IsClosed is checked so that Close is not repeated on a reader that already
                // ended.
                if ((portalDataReader != null) && (!portalDataReader.IsClosed))
                    portalDataReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
                throw;
			}
			return portalDataReader;
		}

		/// <summary>
		/// Loads one portal's rows into a DataTable, so the connection is closed before the method
		/// returns.
		/// </summary>
		public DataTable GetPortalTb(int portalID)
		{
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PortalDB GetPortalTb PortalID: {0}", portalID), DBTraceSwitch.Sw.Info);
            }

			SqlCommand myCommand = new SqlCommand(strGetPortalByPortalID, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);
			// The adapter was built before this call, but it holds the command object itself, so
			// parameters added now are still sent by Fill.
			AddPortalIDParameters(myCommand, portalID);
			DataTable myTable = new DataTable();

			try
			{
				myDataAdapter.Fill(myTable);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalTb ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
                throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			return myTable;
		}

		/// <summary>
		/// Reads at most the first row into a DBPortal and returns null when the procedure yields
		/// no rows. The reader never leaves this method, so all cleanup happens in finally.
		/// </summary>
		public DBPortal GetPortalObj(int portalID)
		{
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PortalDB GetPortalObj PortalID: {0}", portalID), DBTraceSwitch.Sw.Info);
            }

			SqlCommand myCommand = new SqlCommand(strGetPortalByPortalID, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlDataReader myReader = null;
			DBPortal returnPortal = null;

			try
			{
				myConnection.Open();
				myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
				// Any rows after the first are ignored; DBPortal is built from the reader's
				// current row.
				if (myReader.Read() == true)
					returnPortal = new DBPortal(myReader);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalDB GetPortalObj PortalID: {0}, ex: {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
                throw;
			}
			finally
			{
                // Closing the reader also closes the connection because of
                // CommandBehavior.CloseConnection. The state check below covers the case where
                // Open succeeded but ExecuteReader threw, so no reader exists.
                if ((myReader != null) && (!myReader.IsClosed))
                    myReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
			}
			return returnPortal;
		}

        /// <summary>
        /// Same reader pattern as GetPortal, on its own procedure. The caller owns the connection
        /// until it closes the returned reader.
        /// </summary>
        public SqlDataReader GetPortalCrmServer(int portalID)
        {
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PortalDB GetPortalSettings PortalID: {0}", portalID), DBTraceSwitch.Sw.Info);
            }

            SqlCommand myCommand = new SqlCommand(strGetPortalCrmServer, myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddPortalIDParameters(myCommand, portalID);

            SqlDataReader portalDataReader = null;

            try
            {
                myConnection.Open();
                portalDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalDB GetPortalCrmServer PortalID: {0}, ex: {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                }
                if ((portalDataReader != null) && (!portalDataReader.IsClosed))
                    portalDataReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return portalDataReader;
        }

		public int AddPortal2(string portalAlias, string portalName, string portalPath, int PortalType)
		{
			SqlCommand myCommand = new SqlCommand(strAddPortal2, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			SqlParameter parameterPortalName = new SqlParameter("@PortalName", SqlDbType.NVarChar, 128);
			parameterPortalName.Value = portalName;
			myCommand.Parameters.Add(parameterPortalName);

			//CRMRoot root : remove root path
			if (portalPath.IndexOf(Config.PortalsDirectory) > -1)
				portalPath = portalPath.Substring(portalPath.IndexOf(Config.PortalsDirectory) 
									+ Config.PortalsDirectory.Length, portalPath.Length 
									- (portalPath.IndexOf(Config.PortalsDirectory) + Config.PortalsDirectory.Length));

			// By this point portalPath has lost everything up to and including the first
			// occurrence of Config.PortalsDirectory. For example, with "Portals" and
			// "/Portals/site1", IndexOf is 1, the start is 1 + 7 = 8 and the length is 14 - 8 = 6,
			// which gives "/site1". A path that does not contain the directory is stored
			// unchanged.
			SqlParameter parameterPortalPath = new SqlParameter("@PortalPath", SqlDbType.NVarChar, 128);
			parameterPortalPath.Value = portalPath;
			myCommand.Parameters.Add(parameterPortalPath);

			SqlParameter parameterPortalType = new SqlParameter("@PortalType", SqlDbType.Int, 4);
			parameterPortalType.Value = PortalType;
			myCommand.Parameters.Add(parameterPortalType);

			// Output only: the procedure sets the new portal's id here, and it is read after
			// ExecuteNonQuery.
			SqlParameter parameterPortalID = new SqlParameter("@PortalID", SqlDbType.Int, 4);
			parameterPortalID.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterPortalID);

			int intPortalID = -1;

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
				intPortalID = (int) parameterPortalID.Value;
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB AddPortal2 portalAlias: {0}, ex: {1}", portalAlias, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
			return intPortalID;
		}

		/// <summary>
		/// Updates name, path and type for an existing portal id. No alias is sent here; aliases
		/// change through the alias methods below.
		/// </summary>
		public void UpdatePortal2(int portalID, string portalName, string portalPath, int PortalType)
		{
            if (DBTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[E]PortalsDB UpdatePortal2 portalID: {0}, portalName: '{1}', portalPath: '{2}', PortalType: '{3}'",
                         portalID, portalName, portalPath, PortalType), DBTraceSwitch.Sw.Info);
            }

			SqlCommand myCommand = new SqlCommand(strUpdatePortal2, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlParameter parameterPortalName = new SqlParameter("@PortalName", SqlDbType.NVarChar, 128);
			parameterPortalName.Value = portalName;
			myCommand.Parameters.Add(parameterPortalName);

			// remove root path
			string portalAbsPath = Config.PortalsDirectory;
            // Same stripping as in AddPortal2, skipped entirely when PortalsDirectory is null. For
            // example, "Portals/b" with "Portals" gives IndexOf 0, a start of 7 and a length of 9
            // - 7 = 2, which leaves "/b".
            if (portalAbsPath != null && portalPath.IndexOf(portalAbsPath) > -1)
				portalPath = portalPath.Substring(portalPath.IndexOf(portalAbsPath) + portalAbsPath.Length, 
									portalPath.Length - (portalPath.IndexOf(portalAbsPath) + portalAbsPath.Length));

			SqlParameter parameterPortalPath = new SqlParameter("@PortalPath", SqlDbType.NVarChar, 128);
			parameterPortalPath.Value = portalPath;
			myCommand.Parameters.Add(parameterPortalPath);

			SqlParameter parameterPortalType = new SqlParameter("@PortalType", SqlDbType.Int, 4);
			parameterPortalType.Value = PortalType;
			myCommand.Parameters.Add(parameterPortalType);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB UpdatePortal2 ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
		}

		/// <summary>
		/// Runs the delete procedure for the id and returns nothing. Anything the procedure does
		/// not report as an error, such as an id it finds no row for, reaches the caller as a
		/// normal return.
		/// </summary>
		public void DeletePortal(int portalID)
		{
			SqlCommand myCommand = new SqlCommand(strDeletePortal, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB DeletePortal portalID : {0}, ex: {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
		}

		/// <summary>
		/// Adds one more alias to the portal. Any rule about duplicate aliases is enforced by the
		/// procedure, and the error it raises reaches the caller after tracing.
		/// </summary>
		public void AddPortalAlias(int portalID, string portalAlias)
		{
			SqlCommand myCommand = new SqlCommand(stradn_AddPortalAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB AddPortalAlias: {0}, ex: {1}",portalAlias, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
		}

		/// <summary>
		/// Sends both the old and the new alias, so the procedure gets which of the portal's
		/// aliases to replace and what to replace it with.
		/// </summary>
		public void UpdatePortalAlias(int portalID, string oldPortalAlias, string portalAlias)
		{
			SqlCommand myCommand = new SqlCommand(stradn_UpdatePortalAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlParameter parameterOldPortalAlias = new SqlParameter("@OldPortalAlias", SqlDbType.NVarChar, 128);
			parameterOldPortalAlias.Value = oldPortalAlias;
			myCommand.Parameters.Add(parameterOldPortalAlias);

			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB UpdatePortalAlias portalID: {0}, ex: {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
		}

		/// <summary>
		/// Removes the named alias of this portal. As with the other alias methods, the connection
		/// is closed in finally whether the call succeeds or fails.
		/// </summary>
		public void DeletePortalAlias(int portalID, string portalAlias)
		{
			SqlCommand myCommand = new SqlCommand(stradn_DeletePortalAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB DeletePortalAlias portalID: {0}, ex: {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}
		}

		/// <summary>
		/// Same adapter pattern as GetPortalTb. Parameters added after the adapter is built are
		/// still sent because the adapter holds the command itself.
		/// </summary>
		public DataTable GetPortalAliasTb(int portalID)
		{
			SqlCommand myCommand = new SqlCommand(stradn_GetPortalAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);
			AddPortalIDParameters(myCommand, portalID);
			DataTable myTable = new DataTable();

			try
			{
				myDataAdapter.Fill(myTable);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalAliasTb ex: {0}",ex), DBTraceSwitch.Sw.Info);
                }
                throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			return myTable;
		}

		/// <summary>
		/// Returns the portal's aliases as a live reader. The caller must close it to release the
		/// connection.
		/// </summary>
		public SqlDataReader GetPortalAlias(int portalID)
		{
			SqlCommand myCommand = new SqlCommand(stradn_GetPortalAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlDataReader myReader = null;

			try
			{
				myConnection.Open();
				myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalAlias PortalID: {0}, ex: {1}", portalID, ex), DBTraceSwitch.Sw.Info);
                }
				if (myReader != null)
					myReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
				throw;
			}
			return myReader;
		}

		/// <summary>
		/// The portal id is the procedure's RETURN value, read through a ReturnValue parameter,
		/// whose name is not matched against the procedure. ExecuteNonQuery fills it, and a
		/// procedure that ends without an explicit RETURN value gives 0.
		/// </summary>
		public int GetPortalFromAlias(string portalAlias)
		{
			SqlCommand myCommand = new SqlCommand(stradn_GetPortalFromAlias, myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
			parameterPortalAlias.Value = portalAlias;
			myCommand.Parameters.Add(parameterPortalAlias);

			SqlParameter parameterReturnValue = new SqlParameter("@ReturnValue", SqlDbType.Int);
			parameterReturnValue.Direction = ParameterDirection.ReturnValue;
			myCommand.Parameters.Add(parameterReturnValue);

			int intReturnValue = -1;

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
				// The value is read after ExecuteNonQuery, once the return value has been set. If
				// the call fails, the exception is rethrown, so the -1 start value is not
				// returned.
				intReturnValue = (int) parameterReturnValue.Value;
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPortalFromAlias PortalAlias: {0}, ex: {1}", portalAlias, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			return intReturnValue;
		}

		/// <summary>
		/// Module definitions for a template, returned as a live reader. Ownership of the reader
		/// and connection is the same as in GetPortals.
		/// </summary>
		public SqlDataReader GetTemplateModuleDefinitions(int templateID)
		{
			SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetCurrentModuleDefinitions", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, templateID);

            SqlDataReader moduleDefsDataReader = null;

			try
			{
                myConnection.Open();
				moduleDefsDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetTemplateModuleDefinitions ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				if (moduleDefsDataReader != null)
					moduleDefsDataReader.Close();
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
				throw;
			}
			return moduleDefsDataReader;
		}

		public Guid GetGeneralModuleDefinitionByName(string moduleName)
		{
			// For UI issues, all modules used within a portal must have the same GUID.
			// This method looks up a module ID if one exists.

			SqlConnection myConnection = this.myConnection;
			// When myConnection is already open, for example while a reader from another method of
			// this class is still being read, a separate connection built from
			// Config.ConnectionString is used so that the open one is left alone. That separate
			// connection uses the main connection string even when myConnection points at the
			// templates database.
			if (myConnection.State == ConnectionState.Open)
				myConnection = new SqlConnection(Config.ConnectionString);

			SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetGeneralModuleDefinitionByName", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			SqlParameter parameterModuleName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
			parameterModuleName.Value = moduleName;
			myCommand.Parameters.Add(parameterModuleName);

			SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.UniqueIdentifier);
			parameterModuleID.Direction = ParameterDirection.Output;
			myCommand.Parameters.Add(parameterModuleID);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetGeneralModuleDefinitionByName ex: {0}, moduleName {1}", ex, moduleName), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				// Closes whichever connection was chosen above, so a connection created here is
				// not left open.
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			// The cast runs after the connection is closed, in its own try. A NULL @ModuleID
			// arrives as DBNull.Value and makes the cast throw InvalidCastException, which is
			// traced with moduleName and the raw value and then rethrown. A NULL therefore does
			// not come back as Guid.Empty.
			try
			{
				return (Guid) parameterModuleID.Value;
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetGeneralModuleDefinitionByName ex: {0}, moduleName: {1}, ModuleID: {2}",
                         ex, moduleName, parameterModuleID.Value), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
		}

		public SqlDataReader GetPagesByPortal(int templateID)
		{
            SqlConnection myConnection = this.myConnection;
			// Same switch as in GetGeneralModuleDefinitionByName: if myConnection is open, the
			// reader runs on a new connection from Config.ConnectionString. Because of
			// CommandBehavior.CloseConnection, that connection closes when the caller closes the
			// reader.
			if (myConnection.State == ConnectionState.Open)
				myConnection = new SqlConnection(Config.ConnectionString);

            SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetTabsByPortal", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, templateID);

			SqlDataReader pagesDataReader = null;

			try
			{
                myConnection.Open();
				pagesDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetPagesByPortal ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
				if (pagesDataReader != null)
					pagesDataReader.Close();
                // This check looks at the local variable, so on failure it closes whichever of the
                // two connections was actually used.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
				throw;
			}
			return pagesDataReader;
		}

		/// <summary>
		/// Writes one setting for a portal, then calls PortalSettings.FlushPortalSettingsCache so
		/// that later reads see the change. The flush comes after finally and is reached only when
		/// the write succeeds; a failed write rethrows and leaves the cache untouched.
		/// </summary>
		public void UpdatePortalSetting(int portalID, string key, string value)
		{
			SqlConnection myConnection = this.myConnection;
			// The same switch to a separate connection when myConnection is already open, so this
			// write does not interfere with a reader still using it.
			if (myConnection.State == ConnectionState.Open)
				myConnection = new SqlConnection(Config.ConnectionString);

            if (DBTraceSwitch.Sw.TraceVerbose)
		    {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PortalsDB UpdatePortalSetting BEG PortalID:{0}, key: [{1}], val: [{2}]", 
                        portalID, key, value), DBTraceSwitch.Sw.Info);
            }

			SqlCommand myCommand = new SqlCommand("dbo.telvelor_UpdatePortalSetting",myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			//setting name
			SqlParameter parameterSettingName = new SqlParameter("@SettingName", SqlDbType.NVarChar, 50);
			// The key is upper-cased with the current culture before it is sent; for example,
			// "Theme" is stored as "THEME". A lookup by the original mixed-case name matches only
			// if the comparison ignores case.
			parameterSettingName.Value = key.ToUpper();
			myCommand.Parameters.Add(parameterSettingName);

			//setting value
			SqlParameter parameterSettingValue = new SqlParameter("@SettingValue", SqlDbType.NVarChar, 1500);
			parameterSettingValue.Value = value;
			myCommand.Parameters.Add(parameterSettingValue);

			try
			{
				myConnection.Open(); 
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB UpdatePortalSetting : PortalID:{0}, ex {1}",portalID, ex), DBTraceSwitch.Sw.Info);
                }
				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
					myConnection.Close();
			}

			// clear portal settings cache because we've changed setting
			PortalSettings.FlushPortalSettingsCache();

		}

        /// <summary>
        /// get the list of portal languages
        /// </summary>
        /// <param name="portalAlias">portal alias</param>
        /// <returns>list of portal languages as string</returns>
        public string   GetLanguageList(string portalAlias)
        {
            string res = string.Empty;
            // The command runs on myConnection, so this call can use the cached templates
            // connection when that connection string is set.
            SqlCommand myCommand = new SqlCommand("dbo.telvelor_GetPortalSettingsLangList", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parameterPortalAlias = new SqlParameter("@PortalAlias", SqlDbType.NVarChar, 128);
            parameterPortalAlias.Value = portalAlias;
            myCommand.Parameters.Add(parameterPortalAlias);
            try
            {
                myConnection.Open();
                // ExecuteScalar returns the first column of the first row. It returns null when
                // there are no rows, which leaves res empty, and DBNull.Value for a NULL column,
                // whose ToString() is also an empty string.
                object tmpres = myCommand.ExecuteScalar();
                if (tmpres != null)
                {
                    res = tmpres.ToString();
                }
            }
            catch (Exception ex)
            {
                if (DBTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PortalsDB GetLanguageList ex: {0}", ex), DBTraceSwitch.Sw.Info);
                }
                // Every failure, SQL-related or not, is wrapped in DatabaseUnreachableException.
                // The flag records whether the connection was open when the catch ran, false when
                // Open itself failed and true when ExecuteScalar failed afterwards. The finally
                // below still closes the connection.
                throw new DatabaseUnreachableException("[E]PortalsDB GetLanguageList from db failed", myConnection.State == ConnectionState.Open, ex);
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
            return res;
        }
	}
}
