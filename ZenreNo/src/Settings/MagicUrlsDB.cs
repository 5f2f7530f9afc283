/*
 * Wraps stored procedures that add, read, update and delete magic URL rows, in a plain and a
 * globalized form, on the connection held by the DBDataStore base. Each method builds a
 * stored-procedure command and attaches its parameters, using the base helpers for portal, item
 * and globalize values plus its own typed parameters. It then opens myConnection, runs the call
 * and closes the connection again, so every method relies on that one shared connection being
 * closed when it starts. Table reads pass through CheckDataTableForDates before being returned,
 * while single-row reads return a live SqlDataReader that keeps the connection open until the
 * caller closes it. Every failure is traced when the database error switch allows it and then
 * rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZenreNo.Settings
{
    public class MagicUrlsDB : DBDataStore
    {
        public int AddMagicUrls(int PortalID, string MagicKey, string MagicValue, string MagicComment, int MagicScheduleDay, int MagicScheduleHours)
        {
            SqlCommand myCommand = new SqlCommand("dbo.adn_AddMagicUrls", myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            // Output only, so no value is set here; it is read back after ExecuteNonQuery has run.
            SqlParameter myParam = new SqlParameter("@ItemID", SqlDbType.Int, 4);
            myParam.Direction = ParameterDirection.Output;
            myCommand.Parameters.Add(myParam);

            // The base helper adds the portal parameter; SqlClient binds stored-procedure
            // parameters by name, so the order they are added in does not affect binding.
            this.AddPortalIDParameters(myCommand, PortalID);

            SqlParameter myParam2 = new SqlParameter("@MagicKey", SqlDbType.NVarChar, 128);
            // Truncates to the declared parameter size, so a 200-character key is sent as its
            // first 128 characters and a key of 128 or fewer goes unchanged; the value and comment
            // below follow the same rule at 512.
            myParam2.Value = MagicKey.Length > 128 ? MagicKey.Substring(0, 128) : MagicKey;
            myCommand.Parameters.Add(myParam2);

            SqlParameter myParam3 = new SqlParameter("@MagicValue", SqlDbType.NVarChar, 512);
            myParam3.Value = MagicValue.Length > 512 ? MagicValue.Substring(0, 512) : MagicValue;
            myCommand.Parameters.Add(myParam3);

            SqlParameter myParam4 = new SqlParameter("@MagicComment", SqlDbType.NVarChar, 512);
            myParam4.Value = MagicComment.Length > 512 ? MagicComment.Substring(0, 512) : MagicComment;
            myCommand.Parameters.Add(myParam4);

            SqlParameter myParam5 = new SqlParameter("@MagicScheduleDay", SqlDbType.Int, 4);
            myParam5.Value = MagicScheduleDay;
            myCommand.Parameters.Add(myParam5);

            SqlParameter myParam6 = new SqlParameter("@MagicScheduleHours", SqlDbType.Int, 4);
            myParam6.Value = MagicScheduleHours;
            myCommand.Parameters.Add(myParam6);

            // Every failure inside the try block is rethrown, so callers get either the value read
            // from @ItemID or an exception.
            int retVal = -1;
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Convert.ToInt32 throws InvalidCastException if the output comes back as DBNull;
                // that goes through the catch below and is rethrown like any other failure.
                retVal = Convert.ToInt32(myParam.Value);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB AddMagicUrls  MagicKey:{0} ex : {1}", MagicKey, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);

                // The bare throw keeps the original stack trace after the trace line is written.
                throw;
            }
            finally
            {
                // Closing only when open means a failed Open does not cause a second error here,
                // and the shared connection is left closed for the next call.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return retVal;
        }
        public DataTable GetAllMagicUrls()
        {
            SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetAllMagicUrls", myConnection);
            myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
            DataTable myTable = new DataTable();
            try
            {
                // Fill opens and closes the connection itself when it starts closed, so the
                // finally block below only acts if the connection was already open beforehand.
                myCommand.Fill(myTable);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetMagicUrls  ex : {0}", ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            // The filled table goes through the base CheckDataTableForDates and that result is
            // what the caller receives.
            return CheckDataTableForDates(myTable);
        }
        /// <summary>
        /// Same fill, close and date-check flow as GetAllMagicUrls, with the portal id added to the
        /// select command through the base helper.
        /// </summary>
        public DataTable GetMagicUrls(int PortalID)
        {
            SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetMagicUrls", myConnection);
            myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
            this.AddPortalIDParameters(myCommand.SelectCommand, PortalID);
            DataTable myTable = new DataTable();
            try
            {
                myCommand.Fill(myTable);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetMagicUrls  ex : {0}", ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return CheckDataTableForDates(myTable);
        }

        /// <summary>
        /// Returns an open reader for one item; because it is created with
        /// CommandBehavior.CloseConnection, the shared connection stays open until the caller
        /// closes the reader, and calling Open on it again before then throws
        /// InvalidOperationException.
        /// </summary>
        public SqlDataReader GetSingleMagicUrls(int itemID)
        {
            SqlDataReader myReader = null;

            SqlCommand means = new SqlCommand("dbo.adn_GetSingleMagicUrls", myConnection);
            means.CommandType = CommandType.StoredProcedure;

            this.AddItemIDParameters(means, itemID);
            try
            {
                myConnection.Open();
                myReader = means.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetSingleMagicUrls itemID : {0} \nex : {1}", itemID, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                if (myReader != null) myReader.Close();
                // There is no finally block here, because on success the connection must stay open
                // for the returned reader; it is closed only when the call fails.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return myReader;
        }

        /// <summary>
        /// Deletes by item id alone; no portal value is passed to the procedure, and the
        /// affected-row count from ExecuteNonQuery is discarded.
        /// </summary>
        public void DeleteMagicUrls(int itemID)
        {
            SqlCommand means = new SqlCommand("dbo.adn_DeleteMagicUrls", myConnection);
            means.CommandType = CommandType.StoredProcedure;

            AddItemIDParameters(means, itemID);
            try
            {
                myConnection.Open();
                means.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB DeleteMagicUrls  itemID : {0} \nex : {1}", itemID, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Updates an existing row by item id with the same truncation rules as AddMagicUrls;
        /// nothing is returned, and the affected-row count is discarded.
        /// </summary>
        public void UpdateMagicUrls(int itemID, string MagicKey, string MagicValue, string MagicComment, int MagicScheduleDay, int MagicScheduleHours)
        {
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateMagicUrls", myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            AddItemIDParameters(myCommand, itemID);

            SqlParameter myParam2 = new SqlParameter("@MagicKey", SqlDbType.NVarChar, 128);
            myParam2.Value = MagicKey.Length > 128 ? MagicKey.Substring(0, 128) : MagicKey;
            myCommand.Parameters.Add(myParam2);

            SqlParameter myParam3 = new SqlParameter("@MagicValue", SqlDbType.NVarChar, 512);
            myParam3.Value = MagicValue.Length > 512 ? MagicValue.Substring(0, 512) : MagicValue;
            myCommand.Parameters.Add(myParam3);

            SqlParameter myParam4 = new SqlParameter("@MagicComment", SqlDbType.NVarChar, 512);
            myParam4.Value = MagicComment.Length > 512 ? MagicComment.Substring(0, 512) : MagicComment;
            myCommand.Parameters.Add(myParam4);

            SqlParameter myParam5 = new SqlParameter("@MagicScheduleDay", SqlDbType.Int, 4);
            myParam5.Value = MagicScheduleDay;
            myCommand.Parameters.Add(myParam5);

            SqlParameter myParam6 = new SqlParameter("@MagicScheduleHours", SqlDbType.Int, 4);
            myParam6.Value = MagicScheduleHours;
            myCommand.Parameters.Add(myParam6);

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB UpdateMagicUrls  MagicKey:{0}, ex : {1}", MagicKey, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Globalized counterpart of GetAllMagicUrls; the base AddGlobalizeParameters attaches its
        /// parameters to the select command before Fill runs.
        /// </summary>
        public DataTable GetAllMagicUrlsGlobalized() 
        {
            SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetAllMagicUrlsGlobalized", myConnection);
            myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
            this.AddGlobalizeParameters(myCommand.SelectCommand);

            DataTable table = new DataTable();
            try
            {
                myCommand.Fill(table);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetMagicUrlsGLobalized  ex : {0}", ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
            return CheckDataTableForDates(table);
        }
        /// <summary>
        /// Adds both globalize and portal parameters to the select command, then follows the same
        /// fill, close and date-check flow as the other table reads.
        /// </summary>
        public DataTable GetMagicUrlsGlobalized(int PortalID)
        {
            SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetMagicUrlsGlobalized", myConnection);
            myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
            this.AddGlobalizeParameters(myCommand.SelectCommand);
            this.AddPortalIDParameters(myCommand.SelectCommand, PortalID);
            DataTable table = new DataTable();
            try
            {
                myCommand.Fill(table);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetMagicUrlsGLobalized  ex : {0}", ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return CheckDataTableForDates(table);
        }
        /// <summary>
        /// Same as UpdateMagicUrls but against the globalized procedure, with the globalize
        /// parameters added between the item id and the field values; since binding is by name,
        /// that position only affects the order of the parameter collection.
        /// </summary>
        public void UpdateMagicUrlsGlobalized(int itemID, string MagicKey, string MagicValue, string MagicComment, int MagicScheduleDay, int MagicScheduleHours)
        {
            SqlCommand myCommand = new SqlCommand("dbo.adn_UpdateMagicUrlsGlobalized", myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            AddItemIDParameters(myCommand, itemID);

            this.AddGlobalizeParameters(myCommand);
            
            SqlParameter myParam2 = new SqlParameter("@MagicKey", SqlDbType.NVarChar, 128);
            myParam2.Value = MagicKey.Length > 128 ? MagicKey.Substring(0, 128) : MagicKey;
            myCommand.Parameters.Add(myParam2);

            SqlParameter myParam3 = new SqlParameter("@MagicValue", SqlDbType.NVarChar, 512);
            myParam3.Value = MagicValue.Length > 512 ? MagicValue.Substring(0, 512) : MagicValue;
            myCommand.Parameters.Add(myParam3);

            SqlParameter myParam4 = new SqlParameter("@MagicComment", SqlDbType.NVarChar, 512);
            myParam4.Value = MagicComment.Length > 512 ? MagicComment.Substring(0, 512) : MagicComment;
            myCommand.Parameters.Add(myParam4);

            SqlParameter myParam5 = new SqlParameter("@MagicScheduleDay", SqlDbType.Int, 4);
            myParam5.Value = MagicScheduleDay;
            myCommand.Parameters.Add(myParam5);

            SqlParameter myParam6 = new SqlParameter("@MagicScheduleHours", SqlDbType.Int, 4);
            myParam6.Value = MagicScheduleHours;
            myCommand.Parameters.Add(myParam6);

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB UpdateMagicUrlsGlobalized  MagicKey:{0}, ex : {1}", MagicKey, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Globalized single-row read with the same ownership rule as GetSingleMagicUrls: the
        /// caller must close the returned reader to release the shared connection.
        /// </summary>
        public SqlDataReader GetSingleMagicUrlsGlobalized(int itemID)
        {
            SqlDataReader myReader = null;
            SqlCommand means = new SqlCommand("dbo.adn_GetSingleMagicUrlsGlobalized", myConnection);
            means.CommandType = CommandType.StoredProcedure;

            this.AddItemIDParameters(means, itemID);
            this.AddGlobalizeParameters(means);
            try
            {
                myConnection.Open();
                myReader = means.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB GetSingleMagicUrlsGlobalized itemID : {0} \nex : {1}", itemID, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                if (myReader != null) myReader.Close();
                // On failure no reader owns the connection yet, so it is closed here before the
                // exception is rethrown.
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
                throw;
            }
            return myReader;
        }
        
        
        /// <summary>
        /// Deletes a globalized row by item id only; unlike the other globalized methods it adds no
        /// globalize parameters to its command.
        /// </summary>
        public void DeleteMagicUrlsGlobalized(int itemID)
        {
            SqlCommand means = new SqlCommand("dbo.adn_DeleteMagicUrlsGlobalized", myConnection);
            means.CommandType = CommandType.StoredProcedure;

            AddItemIDParameters(means, itemID);
            try
            {
                myConnection.Open();
                means.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DBTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]MagicUrlsDB DeleteMagicUrlsGlobalized  itemID : {0} \nex : {1}", itemID, ex), ZenreNo.Diagnostics.DBTraceSwitch.Sw.Info);
                throw;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }


    }
}
