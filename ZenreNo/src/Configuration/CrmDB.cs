/*
 * Wraps SQL Server stored procedures that store CRM entity definitions, CRM server connection
 * records and the links between entities, servers, modules and portals. Each method except
 * GrantAccess builds a SqlCommand or SqlDataAdapter on the inherited myConnection, binds typed
 * parameters by name, runs one procedure and then releases the connection. The exception is the
 * methods that return a SqlDataReader: they hand the still-open connection to the caller until the
 * reader is closed. Insert and existence calls read their answers from output parameters after
 * ExecuteNonQuery, the Obj methods map the first row into DBCrmEntity or DBCrmServer, and the Tb
 * methods buffer rows into a DataTable. Every failure is traced when the error switch allows and
 * then rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZenreNo.Configuration
{
    /// <summary>
    /// Takes myConnection, the AddPortalIDParameters helper and the static CreateStaticConnection
    /// factory from DBDataStore. One connection object serves every method on an instance, so calls
    /// on the same instance must run one at a time. A returned SqlDataReader keeps that connection
    /// open. Until that reader is closed, the next method's Open call throws
    /// InvalidOperationException, because SqlConnection refuses to open twice.
    /// </summary>
    public class CrmDB : ZenreNo.Settings.DBDataStore
    {

        /// <summary>
        /// Does no work of its own; whatever connection setup exists comes from the DBDataStore
        /// base constructor.
        /// </summary>
        public CrmDB() { }

        #region CrmEntity
        public bool ExistCrmEntity(string SchemaName, string EntityVersion)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterSchemaName = new SqlParameter("@SchemaName", SqlDbType.NVarChar, 128);
            // SchemaName is bound as NVarChar with a fixed size of 128. SqlClient sends at most
            // that many characters for a sized variable-length input, so a longer name is matched
            // in shortened form.
            parameterSchemaName.Value = SchemaName;
            myCommand.Parameters.Add(parameterSchemaName);

            SqlParameter parameterEntityVersion = new SqlParameter("@EntityVersion", SqlDbType.NVarChar, 16);
            parameterEntityVersion.Value = EntityVersion;
            myCommand.Parameters.Add(parameterEntityVersion);

            // Output-only bit parameter: nothing is sent for it. Its Value is filled in only after
            // ExecuteNonQuery returns, so it can be read only after the call.
            SqlParameter parameterFound = new SqlParameter("@Found", SqlDbType.Bit);
            parameterFound.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterFound);

            bool Found = false;

            try
            {
                // Open throws if the shared connection is already open, for instance while a
                // reader returned by GetCrmEntity on this instance is still being consumed.
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // The bit arrives as a boxed bool. If the procedure leaves @Found NULL, Value
                // holds DBNull and this unboxing throws InvalidCastException, which the catch
                // below traces and rethrows.
                Found = (bool)parameterFound.Value;
            }
            catch (System.Exception DBEx)
            {
                // The error switch controls only whether a trace line is written; the exception
                // propagates either way.
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // The invariant culture makes numbers in the message format the same whatever
                    // the thread culture. The switch's Info value is passed as the trace category.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB ExistCrmEntity SchemaName: {0}, ex: {1}", SchemaName, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                // A bare throw rethrows the same exception object with its original stack, so
                // callers see the SqlException or cast failure where it arose.
                throw ;
            }
            finally
            {
                // The finally block runs on success and on failure. The state check skips Close
                // when Open never succeeded, so no path through the method leaves the shared
                // connection open.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return Found;
        }

        public int ExistCrmEntityByCrmServer(int CrmServerId, ref int CountOther)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistCrmEntityByCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            // The server key is bound as an int input; both count parameters below are output-only
            // and carry nothing to the server.
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            SqlParameter parameterCountExist = new SqlParameter("@CountExist", SqlDbType.Int);
            parameterCountExist.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountExist);

            SqlParameter parameterCountOther = new SqlParameter("@CountOther", SqlDbType.Int);
            parameterCountOther.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountOther);

            int CountExist = 0;
            // CountOther is zeroed before the try. If Open or the procedure fails, the caller's
            // variable already holds 0 when the exception propagates.
            CountOther = 0;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Both outputs are unboxed to int only after ExecuteNonQuery. A NULL output would
                // arrive as DBNull and fail the cast, which is traced and rethrown like any
                // database error.
                CountExist = (int)parameterCountExist.Value;
                CountOther = (int)parameterCountOther.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // Only CrmServerId and the exception are traced; the counts are not, since on
                    // failure they have not been read.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistCrmEntityByCrmServer CrmServerId: {0}, ex: {1}", CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Closing here releases the connection on both the success and the failure path;
                // the state check avoids acting when Open never succeeded.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            // Only CountExist is the return value; CountOther reaches the caller solely through
            // the ref argument assigned above.
            return CountExist;
        }

        /// <summary>
        /// Return CrmEntity by ID(EntityID)
        /// </summary>
        /// <param name="EntityID">ID(EntityID)</param>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetCrmEntity(int EntityID)
        {
            // The verbose switch is tested before the string is formatted, so no formatting cost
            // is paid when verbose tracing is off.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetCrmEntity CrmEntityD: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The key is bound as an int @EntityID. GetCrmEntityObj sends the same parameter to
            // the same procedure, so both methods see the same row for a given ID.
            SqlParameter parameterCrmEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterCrmEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterCrmEntityID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // CommandBehavior.CloseConnection ties the connection's lifetime to the reader.
                // The method returns with myConnection still open, and closing or disposing the
                // reader closes it. Until the caller does that, any other method on this instance
                // that calls Open will throw, so the reader must be consumed and closed before the
                // next call.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB GetCrmEntity CrmEntityD: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                // Closing an open reader here would also close the connection, through
                // CloseConnection.
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Unlike the non-reader methods there is no finally block. On success the
                // connection must stay open for the returned reader, so it is closed here only on
                // the failure path.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                // After cleanup the original exception is rethrown, so a failed call returns no
                // reader and leaves the connection closed.
                throw ;
            }
            // Return the reader
            return result;
        }

        /// <summary>
        /// Return CrmEntity by SchemaName
        /// </summary>
        /// <param name="SchemaName">SchemaName</param>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetCrmEntityBySchemaName(string SchemaName, string EntityVersion)
        {
            // Only SchemaName is traced; EntityVersion, the second part of the lookup, is not
            // written to either trace line.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetCrmEntityBySchemaName SchemaName: {0}", SchemaName), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmEntityBySchemaName", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterSchemaName = new SqlParameter("@SchemaName", SqlDbType.NVarChar, 128);
            // The name and version are bound with the same sizes ExistCrmEntity uses, so both
            // methods match against the same shortened values when inputs are overlong.
            parameterSchemaName.Value = SchemaName;
            myCommand.Parameters.Add(parameterSchemaName);

            SqlParameter parameterEntityVersion = new SqlParameter("@EntityVersion", SqlDbType.NVarChar, 16);
            parameterEntityVersion.Value = EntityVersion;
            myCommand.Parameters.Add(parameterEntityVersion);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The reader is handed to the caller unread and holds the connection open. Whether
                // zero, one or several rows come back is up to the procedure, and the caller must
                // call Read to find out.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB GetCrmEntityBySchemaName SchemaName: {0}, ex: {1}", SchemaName, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Failure path only: this releases the connection that would otherwise be handed
                // to the caller with the reader.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return CrmEntity by SchemaName
        /// </summary>
        /// <param name="SchemaName">SchemaName</param>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>DBCrmEntity</returns>
        public DBCrmEntity GetCrmEntityBySchemaNameObj(string SchemaName, string EntityVersion)
        {
            // Runs the same adn_GetCrmEntityBySchemaName procedure as GetCrmEntityBySchemaName but
            // consumes the reader itself. The caller gets a detached DBCrmEntity, and the
            // connection is free again when the method returns.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetCrmEntityBySchemaNameObj SchemaName: {0}", SchemaName), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmEntityBySchemaName", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterSchemaName = new SqlParameter("@SchemaName", SqlDbType.NVarChar, 128);
            // Same parameter sizes as the reader variant, so both methods produce identical
            // lookups for the same arguments.
            parameterSchemaName.Value = SchemaName;
            myCommand.Parameters.Add(parameterSchemaName);

            SqlParameter parameterEntityVersion = new SqlParameter("@EntityVersion", SqlDbType.NVarChar, 16);
            parameterEntityVersion.Value = EntityVersion;
            myCommand.Parameters.Add(parameterEntityVersion);

            // Execute the command
            DBCrmEntity result = null;
            // Kept outside the try so the finally block can close whatever reader was created,
            // whether mapping succeeded or threw.
            SqlDataReader rdr = null;
            try
            {
                myConnection.Open();
                // CloseConnection is still used, so closing this reader in finally also closes the
                // connection.
                rdr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // Only the first row is mapped. If the procedure returns several rows for the name
                // and version, the rest are ignored; if it returns none, result stays null and the
                // method returns null.
                if (rdr.Read())
                {
                    // DBCrmEntity is built while the reader is positioned on the first row, before
                    // the finally block closes the reader.
                    result = new DBCrmEntity(rdr);
                }
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB GetCrmEntityBySchemaNameObj SchemaName: {0}, ex: {1}", SchemaName, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                // A failure in the DBCrmEntity constructor also lands in this catch, so mapping
                // errors are traced with the same message as database errors.
                throw ;
            }
            finally
            {
                // Closing the reader closes the connection because of CloseConnection. The state
                // check that follows then matters only when no reader was created, for example
                // when Open succeeded but ExecuteReader threw.
                if (rdr != null)
                {
                    if (!rdr.IsClosed)
                        rdr.Close();
                }
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // Null means no row matched; callers must check for it before using the entity.
            return result;
        }

        /// <summary>
        /// Return CrmEntity by ID(EntityID)
        /// </summary>
        /// <param name="EntityID">ID(EntityID)</param>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>DBCrmEntity</returns>
        public DBCrmEntity GetCrmEntityObj(int EntityID)
        {
            // Verbose tracing is checked before formatting, as in the reader-returning
            // GetCrmEntity.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmEntityObj CrmEntityD: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Same procedure as GetCrmEntity; this variant materializes the row so the caller
            // never holds the shared connection.
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterCrmEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterCrmEntityID.Value = EntityID;
            // The single int key is the only input; adn_GetCrmEntity takes no other parameter
            // here.
            myCommand.Parameters.Add(parameterCrmEntityID);

            // Execute the command
            DBCrmEntity result = null;
            SqlDataReader rdr = null;
            try
            {
                myConnection.Open();
                // Opened with CloseConnection, so the finally block's reader Close also releases
                // myConnection.
                rdr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // Read returns false on an empty result, leaving result null. An unknown EntityID
                // therefore yields null, not an exception.
                if (rdr.Read())
                {
                    // The object is constructed from the reader's current row before the finally
                    // block closes the reader.
                    result = new DBCrmEntity(rdr);
                }
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmEntityObj CrmEntityD: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Runs on every path, so the reader and with it the connection are closed before
                // the method returns or rethrows.
                if (rdr != null)
                {
                    if (!rdr.IsClosed)
                        rdr.Close();
                }
                // Covers the case where the connection opened but ExecuteReader failed, so there
                // is no reader to close it.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Return a collection with all CrmEntity
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetAllCrmEntity()
        {
            // Takes no parameters and returns every row adn_GetAllCrmEntity produces, as a live
            // reader over the shared connection.
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetAllCrmEntity", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // As with the other reader methods, the caller owns the open connection from here
                // until the reader is closed.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmEntity GetAllCrmEntity ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Only the failure path closes the connection; on success it stays open for the
                // returned reader.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // An empty result still returns a reader; the caller sees Read return false at once.
            return result;
        }

        /// <summary>
        /// Return a collection with all CrmEntity
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetAllCrmEntityTb()
        {
            // An adapter built from a procedure name and a connection creates its own
            // SelectCommand with that text. The next line switches that command to StoredProcedure
            // before Fill runs it.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetAllCrmEntity", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Fill opens the connection when it finds it closed and closes it again
                // afterwards, so no explicit Open is needed. If the connection was already open,
                // Fill leaves it open, and the finally block covers that case.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetAllCrmEntityTb ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Closes the connection only if it is still open after Fill, which happens when it
                // was open before the call.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // Return the table
            return dt;
        }

        /// <summary>
        /// Return a collection with all CrmEntity Packages
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetAllCrmEntityPackagesTb()
        {
            // Same adapter pattern as GetAllCrmEntityTb, reading adn_GetAllCrmEntityPackages
            // without parameters.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetAllCrmEntityPackages", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // The whole result is buffered into dt before the method returns, so the caller
                // holds no connection.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB GetAllCrmEntityPackages ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            // An empty result yields an empty table, not null.
            return dt;
        }

        public int AddCrmEntity(string SchemaName, string EntityVersion, string FriendlyName, string InitClass, string LoadAssembly, string PackageName, bool NeedCreateBuilder, bool NeedUpdateBuilder, bool NeedUIBuilder)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            // @EntityID is output-only here. UpdateCrmEntity, DeleteCrmEntity and the link methods
            // later take this same key as an input.
            parameterEntityID.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterSchemaName = new SqlParameter("@SchemaName", SqlDbType.NVarChar, 128);
            parameterSchemaName.Value = SchemaName;
            myCommand.Parameters.Add(parameterSchemaName);

            SqlParameter parameterEntityVersion = new SqlParameter("@EntityVersion", SqlDbType.NVarChar, 16);
            parameterEntityVersion.Value = EntityVersion;
            myCommand.Parameters.Add(parameterEntityVersion);

            SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
            // FriendlyName, InitClass and LoadAssembly share the 128-character limit used for
            // SchemaName; longer values are sent in shortened form.
            parameterFriendlyName.Value = FriendlyName;
            myCommand.Parameters.Add(parameterFriendlyName);

            SqlParameter parameterInitClass = new SqlParameter("@InitClass", SqlDbType.NVarChar, 128);
            parameterInitClass.Value = InitClass;
            myCommand.Parameters.Add(parameterInitClass);

            SqlParameter parameterLoadAssembly = new SqlParameter("@LoadAssembly", SqlDbType.NVarChar, 128);
            parameterLoadAssembly.Value = LoadAssembly;
            myCommand.Parameters.Add(parameterLoadAssembly);

            // PackageName is capped at 50 characters, shorter than the other name fields.
            SqlParameter parameterPackageName = new SqlParameter("@PackageName", SqlDbType.NVarChar, 50);
            parameterPackageName.Value = PackageName;
            myCommand.Parameters.Add(parameterPackageName);

            SqlParameter parameterNeedCreateBuilder = new SqlParameter("@NeedCreateBuilder", SqlDbType.Bit);
            parameterNeedCreateBuilder.Value = NeedCreateBuilder;
            myCommand.Parameters.Add(parameterNeedCreateBuilder);

            SqlParameter parameterNeedExtendBuilder = new SqlParameter("@NeedExtendBuilder", SqlDbType.Bit);
            // The NeedUpdateBuilder argument is sent as the procedure's @NeedExtendBuilder
            // parameter, so the two names refer to the same value.
            parameterNeedExtendBuilder.Value = NeedUpdateBuilder;
            myCommand.Parameters.Add(parameterNeedExtendBuilder);

            SqlParameter parameterNeedUIBuilder = new SqlParameter("@NeedUIBuilder", SqlDbType.Bit);
            // The three flags travel as bits; C# true and false map directly to 1 and 0.
            parameterNeedUIBuilder.Value = NeedUIBuilder;
            myCommand.Parameters.Add(parameterNeedUIBuilder);

            // Execute the command
            int returnValue = -1;
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // The new key is read after ExecuteNonQuery. For example, if the procedure inserts
                // the row and assigns 42, the method returns 42. A NULL output would fail this
                // cast and be rethrown.
                returnValue = (int)parameterEntityID.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // The trace records only SchemaName, which is enough to identify the failed
                    // insert.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB AddCrmEntity SchemaName: {0}, ex: {1}", SchemaName, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Sends the key EntityID and the same nine values AddCrmEntity takes to
        /// adn_UpdateCrmEntity. All nine are sent on every call, so a caller changing one field
        /// still has to supply the current values of the rest.
        /// </summary>
        public void UpdateCrmEntity(int EntityID, string SchemaName, string EntityVersion, string FriendlyName, string InitClass, string LoadAssembly, string PackageName, bool NeedCreateBuilder, bool NeedUpdateBuilder, bool NeedUIBuilder)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            // Here @EntityID is an input selecting the row, not an output as in AddCrmEntity.
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterSchemaName = new SqlParameter("@SchemaName", SqlDbType.NVarChar, 128);
            parameterSchemaName.Value = SchemaName;
            myCommand.Parameters.Add(parameterSchemaName);

            SqlParameter parameterEntityVersion = new SqlParameter("@EntityVersion", SqlDbType.NVarChar, 16);
            parameterEntityVersion.Value = EntityVersion;
            myCommand.Parameters.Add(parameterEntityVersion);

            SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
            parameterFriendlyName.Value = FriendlyName;
            myCommand.Parameters.Add(parameterFriendlyName);

            SqlParameter parameterInitClass = new SqlParameter("@InitClass", SqlDbType.NVarChar, 128);
            parameterInitClass.Value = InitClass;
            myCommand.Parameters.Add(parameterInitClass);

            SqlParameter parameterLoadAssembly = new SqlParameter("@LoadAssembly", SqlDbType.NVarChar, 128);
            parameterLoadAssembly.Value = LoadAssembly;
            myCommand.Parameters.Add(parameterLoadAssembly);

            SqlParameter parameterPackageName = new SqlParameter("@PackageName", SqlDbType.NVarChar, 50);
            parameterPackageName.Value = PackageName;
            myCommand.Parameters.Add(parameterPackageName);

            SqlParameter parameterNeedCreateBuilder = new SqlParameter("@NeedCreateBuilder", SqlDbType.Bit);
            parameterNeedCreateBuilder.Value = NeedCreateBuilder;
            myCommand.Parameters.Add(parameterNeedCreateBuilder);

            SqlParameter parameterNeedExtendBuilder = new SqlParameter("@NeedExtendBuilder", SqlDbType.Bit);
            // As in AddCrmEntity, the NeedUpdateBuilder argument travels as @NeedExtendBuilder.
            parameterNeedExtendBuilder.Value = NeedUpdateBuilder;
            myCommand.Parameters.Add(parameterNeedExtendBuilder);

            SqlParameter parameterNeedUIBuilder = new SqlParameter("@NeedUIBuilder", SqlDbType.Bit);
            parameterNeedUIBuilder.Value = NeedUIBuilder;
            myCommand.Parameters.Add(parameterNeedUIBuilder);

            try
            {
                myConnection.Open();
                // The affected-row count from ExecuteNonQuery is not examined. An EntityID that
                // matches no row completes without an exception here unless the procedure raises
                // one itself.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // The trace identifies the failed update by EntityID alone.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB UpdateCrmEntity EntityID: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Delete a CrmEntity from repository
        /// </summary>
        /// <param name="EntityID">ID(EntityID)</param>
        /// <remarks>
        /// It can be used to delete a CrmEntity.
        /// </remarks>
        public void DeleteCrmEntity(int EntityID)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            // The entity key is the only input. Whether linked module or server rows block or
            // follow the delete is decided by the procedure; the ExistModulesByCrmEntity and
            // ExistCrmServerByCrmEntity counts can be read beforehand.
            parameterCrmEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterCrmEntityID);

            // Execute the command
            try
            {
                myConnection.Open();
                // As with the update, the row count is not checked, so deleting an absent ID
                // raises no error on this side unless the procedure does.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB DeleteCrmEntity EntityID: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Lists the entities linked to a module definition, keyed by a Guid. The returned reader
        /// keeps the shared connection open until the caller closes it.
        /// </summary>
        public SqlDataReader GetEntitiesByModule(Guid ModuleDefId)
        {
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetEntitiesByModule ModuleDefId: {0}", ModuleDefId), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetEntitiesByModule", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The Guid is bound as UniqueIdentifier, which maps directly from System.Guid without
            // conversion.
            SqlParameter parameterModuleDefId = new SqlParameter("@ModuleDefId", SqlDbType.UniqueIdentifier);
            parameterModuleDefId.Value = ModuleDefId;
            myCommand.Parameters.Add(parameterModuleDefId);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The reader goes to the caller unread; closing it also closes myConnection
                // through CloseConnection.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetEntitiesByModule ModuleDefId: {0}, ex: {1}", ModuleDefId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Failure path only: on success the connection must stay open for the reader the
                // method returns.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// The reverse of GetEntitiesByModule: lists the module definitions linked to one entity
        /// key, as a live reader.
        /// </summary>
        public SqlDataReader GetModulesByEntity(int EntityID)
        {
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetModulesByEntity EntityID: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }

            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetModulesByEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The key is bound as an int input to adn_GetModulesByEntity; GetModulesByEntityTb
            // uses the same procedure and parameter.
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The caller must close this reader before making another call on this instance,
                // or the next Open will throw.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetModulesByEntity EntityID: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Releases the connection when Open succeeded but executing the procedure failed.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return a collection with all modules linked to a CrmEntity
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmEntity business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetModulesByEntityTb(int EntityID)
        {
            // Verbose tracing is gated before formatting, as in the reader variant.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetModulesByEntityTb EntityID: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Same procedure as GetModulesByEntity, but the adapter buffers the rows, so no open
            // connection escapes the method.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetModulesByEntity", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            // The parameter is added to the adapter's SelectCommand, which is the command Fill
            // executes.
            myDA.SelectCommand.Parameters.Add(parameterEntityID);

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Fill opens and closes the connection itself when it starts closed; the finally
                // block closes it only if it is still open.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetModulesByEntityTb CrmServerId: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // Return the table
            return dt;
        }

        /// <summary>
        /// Links an entity to a module definition through adn_AddModuleEntity. DeleteModuleEntity
        /// removes the same pair, and GetEntitiesByModule and GetModulesByEntity read the link from
        /// either side.
        /// </summary>
        public void AddModuleEntity(int EntityID, Guid ModuleDefId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddModuleEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterModuleDefId = new SqlParameter("@ModuleDefId", SqlDbType.UniqueIdentifier);
            // The module key travels as a UniqueIdentifier and the entity key as an int; together
            // they identify one link.
            parameterModuleDefId.Value = ModuleDefId;
            myCommand.Parameters.Add(parameterModuleDefId);

            // Execute the command
            try
            {
                myConnection.Open();
                // What happens when the pair already exists is decided by the procedure; any error
                // it raises comes back as an exception after tracing.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // Both keys are traced, since either one alone does not identify the link.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB AddModuleEntity EntityID: {0}, ModuleDefId: {1}, ex: {2}", EntityID, ModuleDefId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Removes the link for exactly this entity and module pair, using the same two parameters
        /// AddModuleEntity sends.
        /// </summary>
        public void DeleteModuleEntity(int EntityID, Guid ModuleDefId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteModuleEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterModuleDefId = new SqlParameter("@ModuleDefId", SqlDbType.UniqueIdentifier);
            parameterModuleDefId.Value = ModuleDefId;
            myCommand.Parameters.Add(parameterModuleDefId);

            // Execute the command
            try
            {
                myConnection.Open();
                // The affected-row count is discarded, so removing a link that is not there is not
                // reported by this method.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB DeleteModuleEntity EntityID: {0}, ModuleDefId: {1}, ex: {2}", EntityID, ModuleDefId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        public int ExistModulesByCrmEntity(int EntityId, ref int CountOther)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistModulesByCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            // The parameter named EntityId is bound to the procedure's @EntityID.
            parameterEntityID.Value = EntityId;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterCountExist = new SqlParameter("@CountExist", SqlDbType.Int);
            parameterCountExist.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountExist);

            SqlParameter parameterCountOther = new SqlParameter("@CountOther", SqlDbType.Int);
            parameterCountOther.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountOther);

            int CountExist = 0;
            // Zeroed before the try, so the caller's variable reads 0 if the call fails and the
            // exception propagates.
            CountOther = 0;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Both counts are unboxed after the call; a NULL output would fail the cast and be
                // rethrown.
                CountExist = (int)parameterCountExist.Value;
                CountOther = (int)parameterCountOther.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistModulesByCrmEntity EntityId: {0}, ex: {1}", EntityId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            // The second count reaches the caller only through the ref argument set above.
            return CountExist;
        }
        #endregion

        #region CrmServerEntity
        public bool ExistCrmServerEntity(int EntityID, int CrmServerId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistCrmServerEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            // Both keys are required to identify the pair; they are matched to the procedure by
            // name.
            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            SqlParameter parameterFound = new SqlParameter("@Found", SqlDbType.Bit);
            parameterFound.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterFound);

            bool Found = false;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Unboxed after ExecuteNonQuery; a NULL @Found would throw InvalidCastException,
                // which is traced and rethrown.
                Found = (bool)parameterFound.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistCrmServerEntity EntityID: {0}, CrmServerId: {1}, ex: {2}", EntityID, CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Released on success and failure alike, since nothing is handed back to the
                // caller.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return Found;
        }

        public int ExistCrmServerByCrmEntity(int EntityId, ref int CountOther)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistCrmServerByCrmEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmEntityId = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterCrmEntityId.Value = EntityId;
            myCommand.Parameters.Add(parameterCrmEntityId);

            SqlParameter parameterCountExist = new SqlParameter("@CountExist", SqlDbType.Int);
            parameterCountExist.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountExist);

            SqlParameter parameterCountOther = new SqlParameter("@CountOther", SqlDbType.Int);
            parameterCountOther.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountOther);

            int CountExist = 0;
            // The caller's CountOther is zeroed before execution, so it holds 0 on any failure.
            CountOther = 0;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                CountExist = (int)parameterCountExist.Value;
                // Read only after the call completes. Output parameter values are not populated
                // while the command is still running.
                CountOther = (int)parameterCountOther.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistCrmServerByCrmEntity EntityId: {0}, ex: {1}", EntityId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return CountExist;
        }

        /// <summary>
        /// Return CrmServerEntity by ID(CrmServerId)
        /// </summary>
        /// <param name="CrmServerId">ID(CrmServerId)</param>
        /// <remarks>
        /// It can be used to retrieve CrmServerEntity business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetCrmServerEntity(int CrmServerId, int EntityID)
        {
            // Only CrmServerId goes to the verbose trace; the EntityID half of the key appears
            // only in the error trace.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServerEntity CrmServerId: {0}", CrmServerId), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmServerEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            // Both halves of the composite key are bound. Their order in Parameters does not
            // matter because stored-procedure parameters are matched by name.
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // Returns a live reader over the link row or rows; the caller must close it to
                // release myConnection.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServerEntity CrmServerId: {0}, EntityID: {1}, ex: {2}", CrmServerId, EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // On failure the connection is closed here, because no reader will reach the
                // caller to close it.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Lists entities linked to a server as a live reader; GetEntitiesByCrmServerTb runs the
        /// same procedure into a table.
        /// </summary>
        public SqlDataReader GetEntitiesByCrmServer(int CrmServerId)
        {
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetEntitiesByCrmServer CrmServerId: {0}", CrmServerId), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetEntitiesByCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The server key is the only input to adn_GetEntitiesByCrmServer.
            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The returned reader owns the open connection until it is closed.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetEntitiesByCrmServer CrmServerId: {0}, ex: {1}", CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Failure path only; the success path leaves the connection open for the reader.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return a collection with all CrmServerEntity
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmServerEntity business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetEntitiesByCrmServerTb(int CrmServerId)
        {
            // Verbose trace gated before formatting, as in the reader variant.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetEntitiesByCrmServerTb CrmServerId: {0}", CrmServerId), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Same procedure as GetEntitiesByCrmServer, but the rows are buffered into a
            // DataTable, so the connection is free again when the method returns.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetEntitiesByCrmServer", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            // Added to SelectCommand so Fill sends it with the procedure call.
            myDA.SelectCommand.Parameters.Add(parameterCrmServerId);

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Fill manages opening and closing when the connection starts closed; the finally
                // block catches the already-open case.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetEntitiesByCrmServerTb CrmServerId: {0}, ex: {1}", CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // Return the table
            return dt;
        }

        /// <summary>
        /// Lists the servers linked to one entity, as a live reader over the shared connection.
        /// </summary>
        public SqlDataReader GetCrmServersByEntity(int EntityID)
        {
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServersByEntity EntityID: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmServersByEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            // The entity key is the single int input to adn_GetCrmServersByEntity.
            myCommand.Parameters.Add(parameterEntityID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The caller must close the reader before further calls on this instance.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServersByEntity EntityID: {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Closes the connection when the procedure failed after Open succeeded.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return a collection with all CrmServerEntity
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CrmServerEntity business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetCrmServersByEntityTb(int EntityID)
        {
            // The verbose message uses the same text as the reader variant, so trace lines from
            // the two methods look alike.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServersByEntity EntityID: {0}", EntityID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Adapter form of GetCrmServersByEntity; Fill materializes every row before the method
            // returns.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetCrmServersByEntity", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myDA.SelectCommand.Parameters.Add(parameterEntityID);

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Rows, or an empty table when nothing is linked, are available after this call
                // without holding a connection.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServersByEntityTb EntityID, {0}, ex: {1}", EntityID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            // Return the table
            return dt;
        }

        /// <summary>
        /// Records that entity EntityID is installed on server CrmServerId at InstalledVersion,
        /// through adn_AddCrmServerEntity. UpdateCrmServerEntity sends the same three values, and
        /// DeleteCrmServerEntity removes the pair.
        /// </summary>
        public void AddCrmServerEntity(int EntityID, int CrmServerId, string InstalledVersion)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddCrmServerEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            // InstalledVersion uses the same 16-character limit as EntityVersion on the entity
            // methods.
            SqlParameter parameterInstalledVersion = new SqlParameter("@InstalledVersion", SqlDbType.NVarChar, 16);
            parameterInstalledVersion.Value = InstalledVersion;
            myCommand.Parameters.Add(parameterInstalledVersion);

            // Execute the command
            try
            {
                myConnection.Open();
                // What the procedure does when the pair already exists is decided in SQL; errors
                // surface as rethrown exceptions.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB AddCrmServerEntity EntityID: {0}, CrmServerId: {1}, ex: {2}", EntityID, CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Sends the entity and server pair with a new InstalledVersion to
        /// adn_UpdateCrmServerEntity; the pair selects the row.
        /// </summary>
        public void UpdateCrmServerEntity(int EntityID, int CrmServerId, string InstalledVersion)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateCrmServerEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            SqlParameter parameterInstalledVersion = new SqlParameter("@InstalledVersion", SqlDbType.NVarChar, 16);
            // The version is capped at 16 characters, as on insert.
            parameterInstalledVersion.Value = InstalledVersion;
            myCommand.Parameters.Add(parameterInstalledVersion);

            // Execute the command
            try
            {
                myConnection.Open();
                // The row count is not checked, so updating a pair with no link row completes
                // silently unless the procedure raises an error.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB UpdateCrmServerEntity EntityID: {0}, CrmServerId: {1}, ex: {2}", EntityID, CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Delete a CrmServerEntity from repository
        /// </summary>
        /// <param name="CrmServerId">ID(CrmServerId)</param>
        /// <remarks>
        /// It can be used to delete a CrmServerEntity.
        /// </remarks>
        public void DeleteCrmServerEntity(int EntityID, int CrmServerId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteCrmServerEntity", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterEntityID = new SqlParameter("@EntityID", SqlDbType.Int);
            // Both keys are sent, so only the link for this pair is targeted; the entity and
            // server records themselves are separate rows handled by DeleteCrmEntity and
            // DeleteCrmServer.
            parameterEntityID.Value = EntityID;
            myCommand.Parameters.Add(parameterEntityID);

            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            // Execute the command
            try
            {
                myConnection.Open();
                // A missing pair is not reported here; the affected-row count is ignored.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB DeleteCrmServerEntity EntityID: {0}, CrmServerId: {1}, ex: {2}", EntityID, CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }
        #endregion

        #region "CRM Server Config"
        /// <summary>
        /// Return CRM Server by ID(CrmServerID)
        /// </summary>
        /// <param name="CrmServerID">ID(CrmServerID)</param>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetCrmServer(int CrmServerID)
        {
            // Verbose trace of the requested server key, gated before formatting.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServer GetCrmServerD: {0}", CrmServerID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The server key is bound as @CrmServerID; GetCrmServerObj sends the same parameter to
            // the same procedure.
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // Returned unread with the connection open; the caller closes the reader to
                // release myConnection.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServer CrmServerD: {0}, ex: {1}", CrmServerID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Failure path only; on success the reader keeps the connection.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return DBCrmServer by ID(CrmServerID)
        /// </summary>
        /// <param name="CrmServerID">ID(CrmServerID)</param>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>DBCrmServer</returns>
        public DBCrmServer GetCrmServerObj(int CrmServerID)
        {
            // Same procedure and parameter as GetCrmServer, but the first row is mapped to a
            // DBCrmServer and the connection is released before returning.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServer GetCrmServerD: {0}", CrmServerID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            DBCrmServer result = null;
            SqlDataReader rdr = null;
            try
            {
                myConnection.Open();
                // CloseConnection means the finally block's reader Close also closes the
                // connection.
                rdr = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // No row leaves result null, so an unknown CrmServerID returns null instead of
                // throwing.
                if (rdr.Read())
                {
                    // DBCrmServer is constructed from the reader's current row; any further rows
                    // are not read.
                    result = new DBCrmServer(rdr);
                }
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB GetCrmServer CrmServerD: {0}, ex: {1}", CrmServerID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Runs on every path, closing the reader and, through it, the connection.
                if (rdr != null)
                {
                    if (!rdr.IsClosed)
                        rdr.Close();
                }
                // Needed only when no reader was created after Open succeeded.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            // Return the object
            return result;
        }

        /// <summary>
        /// Return a collection with all CRM Servers
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetAllCrmServer()
        {
            // Takes no parameters and returns all rows from adn_GetAllCrmServer as a live reader.
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetAllCrmServer", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The caller owns the open connection until it closes this reader.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetAllCrmServer ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Closes the connection on failure, since no reader reaches the caller.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return a collection with all CRM Servers
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetAllCrmServerTb()
        {
            // Adapter form of GetAllCrmServer; the rows are buffered so no connection stays open.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetAllCrmServer", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Fill opens and closes the connection itself when it starts closed.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetAllCrmServerTb ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // An empty server list gives an empty table, not null.
            return dt;
        }

        /// <summary>
        /// Add a CRM Server to the repository regardless of the version of the CRM
        /// </summary>
        /// <remarks>
        /// It can be used to insert CRM Server.
        /// </remarks>
        public int AddCrmServer(string FriendlyName, int CrmVersion, bool UsePreAuthenticate, string Organization, int AuthenticationType, string DiscoServer, int DiscoServerPort, string Server3, string ServiceAccount, string ServicePassword, string ServiceDomain, string PrivAccount, string PrivPassword, string PrivDomain, string DefaultAccount, string DefaultAccountPassword, string DefaultAccountDomain, string AdminRoleName)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            // The new server key comes back in the output-only @CrmServerID, which is read after
            // the call and returned.
            parameterCrmServerID.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCrmServerID);

            SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
            parameterFriendlyName.Value = FriendlyName;
            myCommand.Parameters.Add(parameterFriendlyName);

            // CrmVersion and AuthenticationType are plain ints. The values are passed through
            // unchanged, and their meaning is defined outside this class.
            SqlParameter parameterCrmVersion = new SqlParameter("@CrmVersion", SqlDbType.Int);
            parameterCrmVersion.Value = CrmVersion;
            myCommand.Parameters.Add(parameterCrmVersion);

            SqlParameter parameterAuthenticationType = new SqlParameter("@AuthenticationType", SqlDbType.Int);
            parameterAuthenticationType.Value = AuthenticationType;
            myCommand.Parameters.Add(parameterAuthenticationType);

            SqlParameter parameterUsePreAuthenticate = new SqlParameter("@UsePreAuthenticate", SqlDbType.Bit);
            parameterUsePreAuthenticate.Value = UsePreAuthenticate;
            myCommand.Parameters.Add(parameterUsePreAuthenticate);

            // Organization, DiscoServer and Server3 allow 256 characters; the account, password,
            // domain and role fields are capped at 128.
            SqlParameter parameterOrganization = new SqlParameter("@Organization", SqlDbType.NVarChar, 256);
            parameterOrganization.Value = Organization;
            myCommand.Parameters.Add(parameterOrganization);

            SqlParameter parameterDiscoServer = new SqlParameter("@DiscoServer", SqlDbType.NVarChar, 256);
            parameterDiscoServer.Value = DiscoServer;
            myCommand.Parameters.Add(parameterDiscoServer);

            SqlParameter parameterDiscoServerPort = new SqlParameter("@DiscoServerPort", SqlDbType.Int);
            // The port is an int passed through without a range check, so any value the caller
            // supplies reaches the procedure as given.
            parameterDiscoServerPort.Value = DiscoServerPort;
            myCommand.Parameters.Add(parameterDiscoServerPort);

            SqlParameter parameterServer3 = new SqlParameter("@Server3", SqlDbType.NVarChar, 256);
            // A null Server3 is sent as an empty string; the other string arguments are passed
            // through as given, null included.
            parameterServer3.Value = Server3 == null ? string.Empty : Server3;
            myCommand.Parameters.Add(parameterServer3);

            SqlParameter parameterServiceAccount = new SqlParameter("@ServiceAccount", SqlDbType.NVarChar, 128);
            parameterServiceAccount.Value = ServiceAccount;
            myCommand.Parameters.Add(parameterServiceAccount);

            SqlParameter parameterServicePassword = new SqlParameter("@ServicePassword", SqlDbType.NVarChar, 128);
            // Password values are not transformed here. They reach the procedure exactly as
            // passed, subject to the 128-character limit.
            parameterServicePassword.Value = ServicePassword;
            myCommand.Parameters.Add(parameterServicePassword);

            SqlParameter parameterServiceDomain = new SqlParameter("@ServiceDomain", SqlDbType.NVarChar, 128);
            parameterServiceDomain.Value = ServiceDomain;
            myCommand.Parameters.Add(parameterServiceDomain);

            SqlParameter parameterPrivAccount = new SqlParameter("@PrivAccount", SqlDbType.NVarChar, 128);
            parameterPrivAccount.Value = PrivAccount;
            myCommand.Parameters.Add(parameterPrivAccount);

            SqlParameter parameterPrivPassword = new SqlParameter("@PrivPassword", SqlDbType.NVarChar, 128);
            parameterPrivPassword.Value = PrivPassword;
            myCommand.Parameters.Add(parameterPrivPassword);

            SqlParameter parameterPrivDomain = new SqlParameter("@PrivDomain", SqlDbType.NVarChar, 128);
            parameterPrivDomain.Value = PrivDomain;
            myCommand.Parameters.Add(parameterPrivDomain);

            SqlParameter parameterDefaultAccount = new SqlParameter("@DefaultAccount", SqlDbType.NVarChar, 128);
            parameterDefaultAccount.Value = DefaultAccount;
            myCommand.Parameters.Add(parameterDefaultAccount);

            SqlParameter parameterDefaultAccountPassword = new SqlParameter("@DefaultAccountPassword", SqlDbType.NVarChar, 128);
            parameterDefaultAccountPassword.Value = DefaultAccountPassword;
            myCommand.Parameters.Add(parameterDefaultAccountPassword);

            SqlParameter parameterDefaultAccountDomain = new SqlParameter("@DefaultAccountDomain", SqlDbType.NVarChar, 128);
            parameterDefaultAccountDomain.Value = DefaultAccountDomain;
            myCommand.Parameters.Add(parameterDefaultAccountDomain);

            SqlParameter parameterAdminRoleName = new SqlParameter("@AdminRoleName", SqlDbType.NVarChar, 128);
            parameterAdminRoleName.Value = AdminRoleName;
            myCommand.Parameters.Add(parameterAdminRoleName);

            // Execute the command
            int returnValue = -1;
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // For example, if the procedure inserts the row and sets 7, the method returns 7.
                // A NULL output would fail the cast and be rethrown.
                returnValue = (int)parameterCrmServerID.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // Only FriendlyName and the exception go into the trace, so none of the
                    // account or password arguments appear in the message text.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB AddCrmServer FriendlyName: {0}, ex: {1}", FriendlyName, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Sends the key CrmServerID and all eighteen settings to adn_UpdateCrmServer, with the
        /// same sizes and null handling as AddCrmServer. Here CrmServerID is an input selecting the
        /// row, whereas AddCrmServer receives it as an output.
        /// </summary>
        public void UpdateCrmServer(int CrmServerID, string FriendlyName, int CrmVersion, bool UsePreAuthenticate, string Organization, int AuthenticationType, string DiscoServer, int DiscoServerPort, string Server3, string ServiceAccount, string ServicePassword, string ServiceDomain, string PrivAccount, string PrivPassword, string PrivDomain, string DefaultAccount, string DefaultAccountPassword, string DefaultAccountDomain, string AdminRoleName)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            // An input here, not an output as in AddCrmServer.
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            SqlParameter parameterFriendlyName = new SqlParameter("@FriendlyName", SqlDbType.NVarChar, 128);
            parameterFriendlyName.Value = FriendlyName;
            myCommand.Parameters.Add(parameterFriendlyName);

            SqlParameter parameterCrmVersion = new SqlParameter("@CrmVersion", SqlDbType.Int);
            parameterCrmVersion.Value = CrmVersion;
            myCommand.Parameters.Add(parameterCrmVersion);

            SqlParameter parameterAuthenticationType = new SqlParameter("@AuthenticationType", SqlDbType.Int);
            parameterAuthenticationType.Value = AuthenticationType;
            myCommand.Parameters.Add(parameterAuthenticationType);

            SqlParameter parameterUsePreAuthenticate = new SqlParameter("@UsePreAuthenticate", SqlDbType.Bit);
            parameterUsePreAuthenticate.Value = UsePreAuthenticate;
            myCommand.Parameters.Add(parameterUsePreAuthenticate);

            SqlParameter parameterOrganization = new SqlParameter("@Organization", SqlDbType.NVarChar, 256);
            parameterOrganization.Value = Organization;
            myCommand.Parameters.Add(parameterOrganization);

            SqlParameter parameterDiscoServer = new SqlParameter("@DiscoServer", SqlDbType.NVarChar, 256);
            parameterDiscoServer.Value = DiscoServer;
            myCommand.Parameters.Add(parameterDiscoServer);

            SqlParameter parameterDiscoServerPort = new SqlParameter("@DiscoServerPort", SqlDbType.Int);
            parameterDiscoServerPort.Value = DiscoServerPort;
            myCommand.Parameters.Add(parameterDiscoServerPort);

            SqlParameter parameterServer3 = new SqlParameter("@Server3", SqlDbType.NVarChar, 256);
            // Same null-to-empty rule for Server3 as on insert, so a null argument never reaches
            // this parameter.
            parameterServer3.Value = Server3 == null ? string.Empty : Server3;
            myCommand.Parameters.Add(parameterServer3);

            SqlParameter parameterServiceAccount = new SqlParameter("@ServiceAccount", SqlDbType.NVarChar, 128);
            parameterServiceAccount.Value = ServiceAccount;
            myCommand.Parameters.Add(parameterServiceAccount);

            SqlParameter parameterServicePassword = new SqlParameter("@ServicePassword", SqlDbType.NVarChar, 128);
            parameterServicePassword.Value = ServicePassword;
            myCommand.Parameters.Add(parameterServicePassword);

            SqlParameter parameterServiceDomain = new SqlParameter("@ServiceDomain", SqlDbType.NVarChar, 128);
            parameterServiceDomain.Value = ServiceDomain;
            myCommand.Parameters.Add(parameterServiceDomain);

            SqlParameter parameterPrivAccount = new SqlParameter("@PrivAccount", SqlDbType.NVarChar, 128);
            parameterPrivAccount.Value = PrivAccount;
            myCommand.Parameters.Add(parameterPrivAccount);

            SqlParameter parameterPrivPassword = new SqlParameter("@PrivPassword", SqlDbType.NVarChar, 128);
            parameterPrivPassword.Value = PrivPassword;
            myCommand.Parameters.Add(parameterPrivPassword);

            SqlParameter parameterPrivDomain = new SqlParameter("@PrivDomain", SqlDbType.NVarChar, 128);
            parameterPrivDomain.Value = PrivDomain;
            myCommand.Parameters.Add(parameterPrivDomain);

            SqlParameter parameterDefaultAccount = new SqlParameter("@DefaultAccount", SqlDbType.NVarChar, 128);
            parameterDefaultAccount.Value = DefaultAccount;
            myCommand.Parameters.Add(parameterDefaultAccount);

            SqlParameter parameterDefaultAccountPassword = new SqlParameter("@DefaultAccountPassword", SqlDbType.NVarChar, 128);
            parameterDefaultAccountPassword.Value = DefaultAccountPassword;
            myCommand.Parameters.Add(parameterDefaultAccountPassword);

            SqlParameter parameterDefaultAccountDomain = new SqlParameter("@DefaultAccountDomain", SqlDbType.NVarChar, 128);
            parameterDefaultAccountDomain.Value = DefaultAccountDomain;
            myCommand.Parameters.Add(parameterDefaultAccountDomain);

            SqlParameter parameterAdminRoleName = new SqlParameter("@AdminRoleName", SqlDbType.NVarChar, 128);
            parameterAdminRoleName.Value = AdminRoleName;
            myCommand.Parameters.Add(parameterAdminRoleName);

            // Execute the command
            try
            {
                myConnection.Open();
                // The affected-row count is not checked, so an unknown CrmServerID is not reported
                // unless the procedure raises an error.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    // Only the server key is traced; none of the credential arguments are written.
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB UpdateCrmServerID CrmServerID: {0}, ex: {1}", CrmServerID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Delete a CRM server from the repository
        /// </summary>
        /// <param name="CrmServerID">ID(CrmServerID)</param>
        /// <remarks>
        /// It can be used to delete a CRM server.
        /// </remarks>
        public void DeleteCrmServer(int CrmServerID)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            // The server key is the only input. Whether linked portals or entities block the
            // delete is decided by the procedure; ExistPortalsByCrmServer and
            // ExistCrmEntityByCrmServer can report them beforehand.
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            try
            {
                myConnection.Open();
                // Deleting an absent server completes silently on this side, since the row count
                // is ignored.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB DeleteCrmServer CrmServerID: {0}, ex: {1}", CrmServerID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }
        #endregion

        #region "CRM Server Config By Portal"
        public int GetFirstCrmServerByPortal(int PortalID)
        {
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                // Verbose trace of the portal key, gated before formatting.
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetFirstCrmServerByPortal PortalID: {0}", PortalID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetFirstCrmServerByPortal", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, PortalID);

            // Output-only; the procedure writes the chosen server key into it.
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            int retVal = -1;
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // If the procedure leaves the output NULL, for example when it finds no server for
                // the portal, Value is DBNull and this cast throws. The exception is traced and
                // rethrown.
                retVal = (int)parameterCrmServerID.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetFirstCrmServerByPortal PortalID: {0}, ex: {1}", PortalID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // The key returned here can be passed to GetCrmServer or GetCrmServerObj to load the
            // full record.
            return retVal;
        }

        /// <summary>
        /// Return CRM Server by Portal(PortalID)
        /// </summary>
        /// <param name="PortalID">Portal(PortalID)</param>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetCrmServerByPortal(int PortalID)
        {
            // Lists the servers for a portal as a live reader; the portal parameter is supplied by
            // the inherited helper.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CrmDB GetCrmServerByPortal PortalID: {0}", PortalID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetCrmServerByPortal", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, PortalID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // The caller closes this reader to release the shared connection.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServerByPortal PortalID: {0}, ex: {1}", PortalID, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                // Closing an open reader here would also close the connection through
                // CloseConnection.
                if (result != null)
                {
                    result.Close();
                }
                // Failure-path close; on success the connection stays open for the returned
                // reader.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        /// <summary>
        /// Return a collection with all CRM Servers of a portal
        /// </summary>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetCrmServerByPortalTb(int PortalID)
        {
            // Verbose trace gated before formatting, as in GetCrmServerByPortal.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[V]CrmDB GetCrmServerByPortalTb PortalID: {0}", PortalID), Diagnostics.DBTraceSwitch.Sw.Info);
            }
            // Same procedure as GetCrmServerByPortal, with the rows buffered into a DataTable.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetCrmServerByPortal", myConnection);

            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;

            // The helper adds the portal parameter to the adapter's SelectCommand, which is the
            // command Fill executes.
            AddPortalIDParameters(myDA.SelectCommand, PortalID);

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // Fill handles open and close when the connection starts closed; the finally block
                // covers the already-open case.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetCrmServerByPortalTb ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            // An empty table means the portal has no servers under this procedure.
            return dt;
        }

        /// <summary>
        /// Return a collection with all Portals which are using a CRM Server in a collection form
        /// </summary>
        /// <param name="CrmServerID">ID(CrmServerID)</param>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetPortalsByCrmServer(int CrmServerID)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetPortalsByCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // The server key is the only input to adn_GetPortalsByCrmServer;
            // GetPortalsByCrmServerTb sends the same parameter.
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            SqlDataReader result = null;
            try
            {
                myConnection.Open();
                // Returned unread with the connection open until the caller closes it.
                result = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetPortalsByCrmServer ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                if (result != null)
                {
                    if (!result.IsClosed)
                        result.Close();
                }
                // Closes the connection when execution failed after Open.
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
                throw ;
            }

            // Return the reader
            return result;
        }

        public int ExistPortalsByCrmServer(int CrmServerId, ref int CountOther)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistPortalsByCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerId = new SqlParameter("@CrmServerId", SqlDbType.Int);
            // The server key is bound as @CrmServerId, an int input.
            parameterCrmServerId.Value = CrmServerId;
            myCommand.Parameters.Add(parameterCrmServerId);

            SqlParameter parameterCountExist = new SqlParameter("@CountExist", SqlDbType.Int);
            parameterCountExist.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountExist);

            SqlParameter parameterCountOther = new SqlParameter("@CountOther", SqlDbType.Int);
            parameterCountOther.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountOther);

            int CountExist = 0;
            // Zeroed first, so the caller sees 0 in CountOther if the call throws.
            CountOther = 0;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Both outputs are unboxed after the call; NULL in either would fail the cast and
                // be rethrown.
                CountExist = (int)parameterCountExist.Value;
                CountOther = (int)parameterCountOther.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistPortalsByCrmServer CrmServerId: {0}, ex: {1}", CrmServerId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return CountExist;
        }

        public int ExistCrmServersByPortal(int PortalId, ref int CountOther)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_ExistCrmServersByPortal", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            AddPortalIDParameters(myCommand, PortalId);

            // The count outputs are added after the helper's portal parameter; order does not
            // matter because parameters are matched by name.
            SqlParameter parameterCountExist = new SqlParameter("@CountExist", SqlDbType.Int);
            parameterCountExist.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountExist);

            SqlParameter parameterCountOther = new SqlParameter("@CountOther", SqlDbType.Int);
            parameterCountOther.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(parameterCountOther);

            int CountExist = 0;
            // The caller's CountOther holds 0 if the call fails.
            CountOther = 0;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                CountExist = (int)parameterCountExist.Value;
                // Read after ExecuteNonQuery, when output values have been filled in.
                CountOther = (int)parameterCountOther.Value;
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB ExistCrmServersByPortal PortalId: {0}, ex: {1}", PortalId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }

            return CountExist;
        }

        /// <summary>
        /// Return a collection with all Portals which are using a CRM Server
        /// </summary>
        /// <param name="CrmServerID">ID(CrmServerID)</param>
        /// <remarks>
        /// It can be used to retrieve CRM Server business object details.
        /// </remarks>
        /// <returns>DataTable</returns>
        public DataTable GetPortalsByCrmServerTb(int CrmServerID)
        {
            // Adapter form of GetPortalsByCrmServer; the parameter is attached to SelectCommand so
            // Fill sends it.
            SqlDataAdapter myDA = new SqlDataAdapter("dbo.adn_GetPortalsByCrmServer", myConnection);
            myDA.SelectCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myDA.SelectCommand.Parameters.Add(parameterCrmServerID);

            // Execute the command
            DataTable dt = new DataTable();
            try
            {
                // All rows are buffered before the method returns, so the caller holds no
                // connection.
                myDA.Fill(dt);
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB GetPortalsByCrmServerTb ex: {0}", DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
            return dt;
        }

        /// <summary>
        /// Sends a server key and a portal key to adn_UpdateCrmServerMainPortal. Unlike
        /// AddPortalCrmServer, no IsMainPortal flag is passed, so what changes is decided by the
        /// procedure.
        /// </summary>
        public void UpdateCrmServerMainPortal(int CrmServerID, int PortalId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateCrmServerMainPortal", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);
            // The portal parameter comes from the inherited helper, appended after the server key.
            AddPortalIDParameters(myCommand, PortalId);

            // Execute the command
            try
            {
                myConnection.Open();
                // The affected-row count is not checked, so a pair with no link row is not
                // reported here.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB UpdateCrmServerMainPortal CrmServerID: {0}, PortalId: {1}, ex: {2}", CrmServerID, PortalId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Link a Portal to a CRM Server in the repository
        /// </summary>
        /// <remarks>
        /// It can be used to insert a Portal which is using a CRM Server.
        /// </remarks>
        public void AddPortalCrmServer(int CrmServerID, int PortalId, bool IsMainPortal)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddPortalCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            // The server key is the first input; the portal key is appended by the helper after
            // the flag.
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);

            SqlParameter parameterIsMainPortal = new SqlParameter("@IsMainPortal", SqlDbType.Bit);
            // IsMainPortal travels as a bit alongside the new link.
            parameterIsMainPortal.Value = IsMainPortal;
            myCommand.Parameters.Add(parameterIsMainPortal);

            // Added last; parameter order does not matter for the stored-procedure call.
            AddPortalIDParameters(myCommand, PortalId);

            // Execute the command
            try
            {
                myConnection.Open();
                // Duplicate links are handled, or rejected, by the procedure; any error comes back
                // as a rethrown exception.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CrmDB AddPortalCrmServer CrmServerID: {0}, PortalId: {1}, ex: {2}", CrmServerID, PortalId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Delete the link between a Portal and a CRM Server
        /// </summary>
        /// <remarks>
        /// It can be used to delete a Portal CRM Server link.
        /// </remarks>
        public void DeletePortalCrmServer(int CrmServerID, int PortalId)
        {
            // Create Instance of Command Object
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeletePortalCrmServer", myConnection);

            // Mark the Command as a SPROC
            myCommand.CommandType = CommandType.StoredProcedure;

            // Add Parameters to SPROC
            SqlParameter parameterCrmServerID = new SqlParameter("@CrmServerID", SqlDbType.Int);
            parameterCrmServerID.Value = CrmServerID;
            myCommand.Parameters.Add(parameterCrmServerID);
            // The server and portal keys together select the link to remove.
            AddPortalIDParameters(myCommand, PortalId);

            // Execute the command
            try
            {
                myConnection.Open();
                // The row count is ignored, so removing a missing link is silent on this side.
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception DBEx)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"[E]CrmDB DeletePortalCrmServer CrmServerID: {0}, PortalId: {1}, ex: {2}", CrmServerID, PortalId, DBEx), Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                if ((myConnection.State == ConnectionState.Open))
                {
                    myConnection.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs adn_GrantAccess for a login and role name on a connection created just for this
        /// call by DBDataStore.CreateStaticConnection, not on myConnection. It therefore does not
        /// collide with a reader that another method left open on the shared connection.
        /// </summary>
        public void GrantAccess(string login, string role)
        {
            // A separate SqlConnection owned by this method; it is opened and closed here and is
            // not shared with the other methods.
            SqlConnection newconnection = ZenreNo.Settings.DBDataStore.CreateStaticConnection();
            SqlCommand myCommand = new SqlCommand("dbo.adn_GrantAccess", newconnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // Login and role are both limited to 256 characters.
            SqlParameter parameterlogin = new SqlParameter("@login", SqlDbType.NVarChar, 256);
            parameterlogin.Value = login;
            myCommand.Parameters.Add(parameterlogin);

            SqlParameter parameterrole = new SqlParameter("@role", SqlDbType.NVarChar, 256);
            parameterrole.Value = role;
            myCommand.Parameters.Add(parameterrole);

            try
            {
                // myCommand.Connection is newconnection, so this opens the per-call connection.
                myCommand.Connection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (System.Exception ex6)
            {
                string errorString;
                // This message is formatted with the current culture and is built before the
                // switch check, so the string is created even when error tracing is off.
                errorString = string.Format("[E]CrmInstaller GrantAccess ex : {0}", ex6);
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(errorString, Diagnostics.DBTraceSwitch.Sw.Info);
                }
                throw ;
            }
            finally
            {
                // Only newconnection is closed here; myConnection is not touched by this method.
                if ((newconnection.State == ConnectionState.Open))
                {
                    newconnection.Close();
                }
            }
        }
    }
}
