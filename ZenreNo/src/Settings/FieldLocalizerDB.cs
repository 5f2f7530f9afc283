/*
 * Wraps a set of SQL Server stored procedures that read, update and delete field descriptions and
 * their globalized values, scoped by field id, portal, entity type name, record id or field name.
 * Each method takes a new connection from the inherited newConnection, builds a stored-procedure
 * command and adds its parameters, some through inherited helpers. The read methods open the
 * connection and hand back a live SqlDataReader whose connection closes when the caller closes the
 * reader. The write methods run ExecuteNonQuery and close the connection themselves in a finally
 * block. Every failure is traced when the error switch is on and then rethrown unchanged.
 */
namespace ZenreNo.Settings
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Globalization;
	

	/// <summary>
	/// The class holds no fields of its own. Every method gets a fresh connection from the
	/// inherited newConnection, so calls share no connection or transaction and may be made in any
	/// order.
	/// </summary>
	public class FieldLocalizerDB : DBDataStore
	{

       #region Get
       
       /// <summary>
       /// Returns the rows of adn_GetFieldLocalizerDesc for one field id as an open reader. The
       /// caller owns that reader and must close or dispose it; because of
       /// CommandBehavior.CloseConnection, doing so also closes the connection opened here.
       /// </summary>
       public SqlDataReader GetFieldLocalizerDesc(int FieldId)
       {
           SqlConnection myConnection = newConnection;
           SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerDesc", myConnection);
           myCommand.CommandType = CommandType.StoredProcedure;
           // Size 4 matches the fixed width of an int and has no effect on the value sent.
           SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int, 4);
           parameterFieldId.Value = FieldId;
           myCommand.Parameters.Add(parameterFieldId);

           SqlDataReader dataReader = null;
           try
           {
               // Opening inside the try means a failed open is logged and rethrown the same way as
               // a failed query.
               myConnection.Open();
               // CloseConnection ties the connection's lifetime to the reader. The method returns
               // before any row is read, so it cannot close the connection itself.
               dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
           }
           catch (Exception ex)
           {
               // Logging happens only when the trace switch enables error output. The message is
               // formatted with the invariant culture, so the numbers in it read the same under
               // every server locale.
               if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                   System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerDesc FieldId: {0}, ex: {1}", FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);            
               if (dataReader !=null)
                    dataReader.Close();
               // Without this close, a failed ExecuteReader would leave the opened connection with
               // no owner, since no reader exists to close it.
               if (myConnection.State == ConnectionState.Open)
                   myConnection.Close();
               // A bare throw rethrows the original exception with its stack trace, so callers see
               // the database error rather than a wrapped one.
               throw;
           }
           return dataReader;
       }

       /// <summary>
       /// Follows the same reader contract as GetFieldLocalizerDesc but is scoped by portal. The
       /// portal parameter comes from the inherited AddPortalIDParameters helper instead of being
       /// built here.
       /// </summary>
       public SqlDataReader GetFieldLocalizerDescByPortal(int PortalId)
       {
           SqlConnection myConnection = newConnection;
           SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerDescByPortal", myConnection);
           myCommand.CommandType = CommandType.StoredProcedure;
           AddPortalIDParameters(myCommand, PortalId);

           SqlDataReader dataReader = null;
           try
           {
               myConnection.Open();
               dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
           }
           catch (Exception ex)
           {
               if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                   System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerDescByPortal PortalId: {0}, ex: {1}", PortalId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
               if (dataReader != null)
                   dataReader.Close();
               if (myConnection.State == ConnectionState.Open)
                   myConnection.Close();
               throw;
           }
           return dataReader;
       }

       /// <summary>
       /// Filters by portal and entity type name. typeName is sent as NVarChar(100), and
       /// SqlParameter truncates a longer string to 100 characters. Two names that differ only
       /// after character 100 therefore select the same rows.
       /// </summary>
       public SqlDataReader GetFieldLocalizerDescByEntity(int PortalId, string typeName)
       {
           SqlConnection myConnection = newConnection;
           SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerDescByEntity", myConnection);
           myCommand.CommandType = CommandType.StoredProcedure;
           AddPortalIDParameters(myCommand, PortalId);
           SqlParameter parametertypeName = new SqlParameter("@typeName", SqlDbType.NVarChar, 100);
           parametertypeName.Value = typeName;
           myCommand.Parameters.Add(parametertypeName);
                            
           SqlDataReader dataReader = null;
           try
           {
               myConnection.Open();
               dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
           }
           catch (Exception ex)
           {
               if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                   System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerDescByEntity PortalId: {0}, typeName: {1}, ex: {2}", PortalId, typeName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
               if (dataReader != null)
                   dataReader.Close();
               if (myConnection.State == ConnectionState.Open)
                   myConnection.Close();
               throw;
           }
           return dataReader;
       }

       /// <summary>
       /// Narrows the entity lookup to one field name, and both strings share the same
       /// 100-character limit. The parameters are matched by name because the command is a stored
       /// procedure, so the order they are added in does not matter.
       /// </summary>
       public SqlDataReader GetFieldLocalizerDescByEntityField(int PortalId, string typeName, string fieldName)
       {
           SqlConnection myConnection = newConnection;
           SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerDescByEntityField", myConnection);
           myCommand.CommandType = CommandType.StoredProcedure;
           AddPortalIDParameters(myCommand, PortalId);
           SqlParameter parametertypeName = new SqlParameter("@typeName", SqlDbType.NVarChar, 100);
           parametertypeName.Value = typeName;
           myCommand.Parameters.Add(parametertypeName);

           SqlParameter parameterfieldName = new SqlParameter("@fieldName", SqlDbType.NVarChar, 100);
           parameterfieldName.Value = fieldName;
           myCommand.Parameters.Add(parameterfieldName);

           SqlDataReader dataReader = null;
           try
           {
               myConnection.Open();
               dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
           }
           catch (Exception ex)
           {
               if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                   System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerDescByEntityField PortalId: {0}, typeName: {1}, fieldName: {2}, ex: {3}", PortalId, typeName, fieldName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
               if (dataReader != null)
                   dataReader.Close();
               if (myConnection.State == ConnectionState.Open)
                   myConnection.Close();
               throw;
           }
           return dataReader;
       }
       #endregion
      
       #region Delete

       /// <summary>
       /// Runs adn_DeleteFieldLocalizerDesc for one field id. The row count from ExecuteNonQuery is
       /// discarded, so a caller cannot tell from here whether any row was removed.
       /// </summary>
       public void DeleteFieldLocalizerDesc(int FieldId)
       {
           SqlConnection myConnection = newConnection;
           SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteFieldLocalizerDesc", myConnection);
           myCommand.CommandType = CommandType.StoredProcedure;
           SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int, 4);
           parameterFieldId.Value = FieldId;
           myCommand.Parameters.Add(parameterFieldId);           
           try
           {
               myConnection.Open();
               myCommand.ExecuteNonQuery();
           }
           catch (Exception ex)
           {
               if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                   System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB DeleteFieldLocalizerDesc  FieldId: {0}, ex: {1}", FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
               throw;
           }
           finally
           {
               // The finally block closes the connection on both paths, including after the catch
               // has logged and rethrown, so non-query calls never leave a connection for the
               // caller to release.
               if (myConnection.State == ConnectionState.Open)
                   myConnection.Close();
           }
       }

       #endregion

       #region Update

       public int UpdateFieldLocalizerDesc(int FieldId,int PortalId, string TypeName
           ,string Fieldname,int FieldType, int FieldFlags, int FieldLenght, int DisplaySize)
		{
			SqlConnection myConnection = newConnection;
			SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateFieldLocalizerDesc", myConnection);	    
			myCommand.CommandType = CommandType.StoredProcedure;
            
            // The portal parameter is added before @FieldId. This is harmless because
            // stored-procedure parameters are matched by name.
            AddPortalIDParameters(myCommand, PortalId);

			SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int);
            parameterFieldId.Value = FieldId;
            // InputOutput makes the procedure's final value of @FieldId readable from
            // parameterFieldId.Value after ExecuteNonQuery returns.
            parameterFieldId.Direction = ParameterDirection.InputOutput;
			myCommand.Parameters.Add(parameterFieldId);

            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);

            SqlParameter parameterFieldname = new SqlParameter("@Fieldname", SqlDbType.NVarChar, 100);
            parameterFieldname.Value = Fieldname;
            myCommand.Parameters.Add(parameterFieldname);

            SqlParameter parameterFieldType = new SqlParameter("@FieldType", SqlDbType.Int);
            parameterFieldType.Value = FieldType;
            myCommand.Parameters.Add(parameterFieldType);

            SqlParameter parameterFieldflags = new SqlParameter("@FieldFlags", SqlDbType.Int);
            parameterFieldflags.Value = FieldFlags;
            myCommand.Parameters.Add(parameterFieldflags);

            // The parameter name is spelled @FieldLenght and must match the procedure's own
            // spelling exactly, since binding is by name.
            SqlParameter parameterFieldLenght = new SqlParameter("@FieldLenght", SqlDbType.Int);
            parameterFieldLenght.Value = FieldLenght;
            myCommand.Parameters.Add(parameterFieldLenght);

            SqlParameter parameterDisplaySize = new SqlParameter("@DisplaySize", SqlDbType.Int);
            parameterDisplaySize.Value = DisplaySize;
            myCommand.Parameters.Add(parameterDisplaySize);
            

			int ret_val = -1;
			try
			{
                myConnection.Open();
				myCommand.ExecuteNonQuery();
                // The cast needs an int in the output value. If the procedure leaves NULL there,
                // the cast throws InvalidCastException, which is logged and rethrown like any
                // database error.
                ret_val = (int)parameterFieldId.Value;

			}
			catch (Exception ex)
			{
				if (Diagnostics.DBTraceSwitch.Sw.TraceError)
					System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB UpdateFieldLocalizerDesc FieldId: {0}, ex: {1}", FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
				throw;
			}

			finally
			{
				// Closing in finally runs after a rethrow as well as after success, so the
				// connection is released before ret_val is returned or the exception leaves the
				// method.
				if (myConnection.State == ConnectionState.Open) 
					myConnection.Close(); 
			}
			return ret_val;
        }

        #endregion 

        #region Get Globalized

        /// <summary>
        /// Reads globalized field values for one portal. AddGlobalizeParameters is called first on
        /// the same command, then the portal parameter is added; the reader contract is the same as
        /// for the description getters.
        /// </summary>
        public SqlDataReader GetFieldLocalizerGlobalizedByPortal(int PortalId)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerGlobalizedByPortal", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            AddPortalIDParameters(myCommand, PortalId);
            
            SqlDataReader dataReader = null;
            try
            {
                myConnection.Open();
                dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerGlobalizedByPortal PortalId: {0}, ex: {1}", PortalId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                if (dataReader != null)
                    dataReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return dataReader;
        }

        /// <summary>
        /// Returns globalized values for one entity type name, with no portal or record id
        /// parameter. TypeName is limited to 100 characters like the other type-name parameters.
        /// </summary>
        public SqlDataReader GetFieldLocalizerGlobalizedByEntityAll(string TypeName)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerGlobalizedByEntityAll", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);
            
            SqlDataReader dataReader = null;
            try
            {
                myConnection.Open();
                dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerGlobalizedByEntityAll TypeName: {0}, ex: {1}", TypeName, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                if (dataReader != null)
                    dataReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return dataReader;
        }
        
        public SqlDataReader GetFieldLocalizerGlobalizedByEntity(string TypeName,Guid CrmID)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetFieldLocalizerGlobalizedByEntity", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);
            SqlParameter parameterCrmID = new SqlParameter("@CrmID", SqlDbType.UniqueIdentifier);
            parameterCrmID.Value = CrmID;
            myCommand.Parameters.Add(parameterCrmID);
            SqlDataReader dataReader = null;
            try
            {
                myConnection.Open();
                dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetFieldLocalizerGlobalizedByEntity TypeName: {0}, CrmID: {1}, ex: {2}", TypeName, CrmID, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                if (dataReader != null)
                    dataReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return dataReader;            
        }

        /// <summary>
        /// Narrows the lookup to one field of one record. The caller gets a reader even when no row
        /// matches and must still close it to release the connection.
        /// </summary>
        public SqlDataReader GetSingleFieldLocalizerGlobalized(string TypeName, Guid CrmID,int FieldId)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_GetSingleFieldLocalizerGlobalized", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);
            SqlParameter parameterCrmID = new SqlParameter("@CrmID", SqlDbType.UniqueIdentifier);
            parameterCrmID.Value = CrmID;
            myCommand.Parameters.Add(parameterCrmID);
            SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int);
            parameterFieldId.Value = FieldId;
            myCommand.Parameters.Add(parameterFieldId);
            SqlDataReader dataReader = null;
            try
            {
                myConnection.Open();
                dataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB GetSingleFieldLocalizerGlobalized TypeName: {0}, CrmID: {1}, FieldId: {2}, ex: {3}", TypeName, CrmID, FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                if (dataReader != null)
                    dataReader.Close();
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return dataReader;
        }




        #endregion

        #region Update Globalized
        /// <summary>
        /// Writes a short and a long globalized value for one field of one record through
        /// adn_UpdateFieldLocalizerGlobalized. Nothing is returned, so success is signalled only by
        /// the absence of an exception.
        /// </summary>
        public void UpdateFieldLocalizerGlobalized(string TypeName, Guid CrmID, int FieldId, string ShortValue, string LongValue)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateFieldLocalizerGlobalized", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);
            SqlParameter parameterCrmID = new SqlParameter("@CrmID", SqlDbType.UniqueIdentifier);
            parameterCrmID.Value = CrmID;
            myCommand.Parameters.Add(parameterCrmID);
            SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int);
            parameterFieldId.Value = FieldId;
            myCommand.Parameters.Add(parameterFieldId);
            // The parameter size caps ShortValue at 2000 characters, and a longer string is
            // truncated rather than rejected.
            SqlParameter parameterShortValue = new SqlParameter("@ShortValue", SqlDbType.NVarChar, 2000);
            parameterShortValue.Value = ShortValue;
            myCommand.Parameters.Add(parameterShortValue);

            // The long value's parameter size follows its actual length, so the value is sent
            // whole instead of being cut at a fixed limit. For example, a 5000-character LongValue
            // gives an NVarChar size of 5000, while a null or empty value gives 0.
            int LongValueLen = string.IsNullOrEmpty(LongValue) ? 0 : LongValue.Length;

            SqlParameter parameterLongValue = new SqlParameter("@LongValue", SqlDbType.NVarChar, LongValueLen);
            parameterLongValue.Value = LongValue;
            myCommand.Parameters.Add(parameterLongValue);

            try
            {
                myConnection.Open();

                myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Only FieldId is written to the trace here, unlike the delete method below, which
                // also logs the type name and record id.
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB UpdateFieldLocalizerGlobalized  FieldId: {0}, ex: {1}", FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }

            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }
        #endregion 

              
        #region Delete Globalized

        /// <summary>
        /// Removes the globalized value identified by type name, record id and field id. Like the
        /// other non-query methods, it closes its own connection in finally and rethrows any
        /// failure after logging all three keys.
        /// </summary>
        public void DeleteFieldLocalizerGlobalized(string TypeName, Guid CrmID, int FieldId)
        {
            SqlConnection myConnection = newConnection;
            SqlCommand myCommand = new SqlCommand("dbo.adn_DeleteFieldLocalizerGlobalized", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            AddGlobalizeParameters(myCommand);
            SqlParameter parameterTypeName = new SqlParameter("@TypeName", SqlDbType.NVarChar, 100);
            parameterTypeName.Value = TypeName;
            myCommand.Parameters.Add(parameterTypeName);
            SqlParameter parameterCrmID = new SqlParameter("@CrmID", SqlDbType.UniqueIdentifier);
            parameterCrmID.Value = CrmID;
            myCommand.Parameters.Add(parameterCrmID);
            SqlParameter parameterFieldId = new SqlParameter("@FieldId", SqlDbType.Int);
            parameterFieldId.Value = FieldId;
            myCommand.Parameters.Add(parameterFieldId);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (Diagnostics.DBTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]FieldLocalizerDB DeleteFieldLocalizerGlobalized TypeName: {0}, CrmID: {1}, FieldId: {2}, ex: {3}", TypeName, CrmID, FieldId, ex), Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        #endregion 

      


	}
}
