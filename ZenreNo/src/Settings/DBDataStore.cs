/*
 * Provides data-access helpers: a SqlConnection cached per HTTP request in
 * HttpContext.Current.Items, language ids from the UI culture and the configured default that
 * become @LCID and @DefLCID, methods that add named int parameters to a SqlCommand, conversion of
 * DateTime columns in filled tables to local time, and chunked reading of binary columns. The
 * connection properties read HttpContext.Current, so they only work inside a request.
 * newConnection builds on myConnection and hands out another connection when the cached one is
 * already open. DefLCID parses Config.DefaultLanguage once per instance and keeps the result in
 * _DefLangID.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Text;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization;
using System.IO;
using ZenreNo.Configuration;
using System.Web.Security;
namespace ZenreNo.Settings
{
    public class DBDataStore
    {
        // Default Constructor
        public DBDataStore() { }


        /// <summary>
        /// Key under which the per-request connection is stored in HttpContext.Current.Items.
        /// </summary>
        private const string strConnection = "SELTATIX_Connection";
        /// <summary>
        /// int.MinValue means DefLCID has not been computed yet for this instance.
        /// </summary>
        private int _DefLangID = int.MinValue;
        /// <summary>
        /// This method provides the ability
        /// to generate a connection for
        /// the inherited classes that call it.
        /// </summary>
        /// <returns>SqlConnection</returns>
        public static SqlConnection CreateStaticConnection()
        {
            return Config.DefSqlConnection;
        }


        public virtual SqlConnection myConnection
        {
            get
            {
                // Returns the connection already stored for this request; if the slot is empty or
                // holds another type, takes Config.DefSqlConnection and stores it so later calls
                // in the same request get the same object. Outside a request HttpContext.Current
                // is null and this throws NullReferenceException.
                object o = HttpContext.Current.Items[strConnection];
                if (o == null || !(o is SqlConnection))
                {
                    SqlConnection _myConnection = Config.DefSqlConnection;
                    HttpContext.Current.Items[strConnection] = _myConnection;
                    return _myConnection;
                }
                return (SqlConnection)o;
            }
        }

        public virtual SqlConnection newConnection
        {
            get
            {
                SqlConnection _myConnection = myConnection;
                // An already open shared connection is not handed out again; a connection from
                // Config.DefSqlConnection is returned instead and is not cached in Items. A closed
                // shared connection is returned as is.
                if (_myConnection.State == ConnectionState.Open)
                {
                    _myConnection = Config.DefSqlConnection;
                }
                return _myConnection;
            }
        }

        protected string Crypt(string str)
        {
            // HashPasswordForStoringInConfigFile with "sha1" returns the SHA-1 digest as an
            // uppercase hex string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "sha1");
        }
        public int LCID
        {
            get
            {
                // A specific culture is reduced to its neutral parent, so en-US (1033) yields en
                // (9) and a neutral culture such as fr gives its own LCID (12).
                if (Thread.CurrentThread.CurrentUICulture.IsNeutralCulture)
                {
                    return Thread.CurrentThread.CurrentUICulture.LCID;
                }
                else
                {
                    return Thread.CurrentThread.CurrentUICulture.Parent.LCID;
                }
            }
        }

        public string TwoLetterISOLanguageName
        {
            get
            {
                if (Thread.CurrentThread.CurrentUICulture.IsNeutralCulture)
                {
                    return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                }
                else
                {
                    return Thread.CurrentThread.CurrentUICulture.Parent.TwoLetterISOLanguageName;
                }
            }
        }

        public string CurrentUICultureName
        {
            get
            {
                // Turns en-US into EN_US; the invariant culture keeps the uppercasing independent
                // of the current culture.
                return Thread.CurrentThread.CurrentUICulture.Name.Replace('-', '_').ToUpper(CultureInfo.InvariantCulture);
            }
        }

        public int DefLCID
        {
            get
            {
                if (_DefLangID != int.MinValue)
                {
                    return _DefLangID;
                }
                // Takes the first ';'-separated entry, the part before its '=', and the first two
                // characters of that as a culture name; for example "it=Italiano;en=English" gives
                // "it" and LCID 16. A null setting, a name shorter than two characters or an
                // unknown culture makes this throw.
                string DL = Config.DefaultLanguage;
                char[] cDL = { ';' };
                char[] cDLL = { '=' };
                string[] defLangs = DL.Split(cDL);
                string DefLang = defLangs[0];
                string[] defLangs2 = DefLang.Split(cDLL);
                System.Globalization.CultureInfo cul = new System.Globalization.CultureInfo(defLangs2[0].Substring(0, 2));
                _DefLangID = cul.LCID;
                return _DefLangID;
            }
        }

        public virtual void AddGlobalizeParameters(SqlCommand myCommand)
        {
            // Tracing happens only when the verbose level of the switch is on.
            if (Diagnostics.DBTraceSwitch.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]DBDataStore AddGlobalizeParameters Called.", Diagnostics.DBTraceSwitch.Sw.Info); }
            SqlParameter parameterCurrentLanguage = new SqlParameter("@LCID", SqlDbType.Int, 4);
            // @LCID is the neutral UI culture of the current thread and @DefLCID the configured
            // default, both sent as 4-byte Int.
            parameterCurrentLanguage.Value = LCID;
            myCommand.Parameters.Add(parameterCurrentLanguage);
            SqlParameter parameterDefaultLanguage = new SqlParameter("@DefLCID", SqlDbType.Int, 4);
            parameterDefaultLanguage.Value = DefLCID;
            myCommand.Parameters.Add(parameterDefaultLanguage);
        }

        /// <summary>
        /// Each Add...Parameters helper adds one Int parameter and returns it so the caller can
        /// still change its value or direction.
        /// </summary>
        public virtual SqlParameter AddPortalIDParameters(SqlCommand myCommand, int PortalID)
        {
            SqlParameter parameterPortalID = new SqlParameter("@PortalID", SqlDbType.Int, 4);
            parameterPortalID.Value = PortalID;
            myCommand.Parameters.Add(parameterPortalID);
            return parameterPortalID;
        }

        public virtual SqlParameter AddPageIDParameters(SqlCommand myCommand, int pageID)
        {
            // The page id is sent under the name @TabID here, whereas AddSitePageIDParameters
            // sends it as @PageID.
            SqlParameter parameterPageID = new SqlParameter("@TabID", SqlDbType.Int, 4);
            parameterPageID.Value = pageID;
            myCommand.Parameters.Add(parameterPageID);
            return parameterPageID;
        }

        public virtual SqlParameter AddSitePageIDParameters(SqlCommand myCommand, int pageID)
        {
            SqlParameter parameterPageID = new SqlParameter("@PageID", SqlDbType.Int, 4);
            parameterPageID.Value = pageID;
            myCommand.Parameters.Add(parameterPageID);
            return parameterPageID;
        }
        public virtual SqlParameter AddModuleIDParameters(SqlCommand myCommand, int moduleID)
        {
            SqlParameter parameterModuleID = new SqlParameter("@ModuleID", SqlDbType.Int, 4);
            parameterModuleID.Value = moduleID;
            myCommand.Parameters.Add(parameterModuleID);
            return parameterModuleID;
        }

        public virtual SqlParameter AddItemIDParameters(SqlCommand myCommand, int itemID)
        {
            SqlParameter parameterItemID = new SqlParameter("@ItemID", SqlDbType.Int, 4);
            parameterItemID.Value = itemID;
            myCommand.Parameters.Add(parameterItemID);
            return parameterItemID;
        }



        /// <summary>
        /// Changes the tables in place and returns the same DataSet; empty tables and tables
        /// without a DateTime column are skipped before CheckDataTableForDates repeats those same
        /// checks itself.
        /// </summary>
        public static DataSet CheckDataSetForDates(DataSet ds)
        {
            Type tDate = typeof(DateTime);
            foreach (DataTable tb in ds.Tables)
            {
                if ((tb.Rows.Count != 0))
                {
                    bool hasDateField = false;
                    foreach (DataColumn col in tb.Columns)
                    {
                        if (col.DataType == tDate)
                        {
                            hasDateField = true;
                            break;
                        }
                    }
                    if (hasDateField)
                    {
                        CheckDataTableForDates(tb);
                    }
                }
            }
            return ds;
        }

        public static DataTable CheckDataTableForDates(DataTable tb)
        {
            Type tDate = typeof(DateTime);
            // Bounds lie ten days inside the DateTime range so ToLocalTime cannot overflow for any
            // time-zone offset; values such as DateTime.MinValue or DateTime.MaxValue fall outside
            // and are left unchanged.
            DateTime minDate = DateTime.MinValue.Date;
            minDate = minDate.AddDays(10);
            DateTime maxDate = DateTime.MaxValue.Date;
            maxDate = maxDate.AddDays(-10);


            if ((tb.Rows.Count == 0))
            {
                return tb;
            }
            bool hasDateField = false;
            foreach (DataColumn col in tb.Columns)
            {
                if (col.DataType == tDate)
                {
                    hasDateField = true;
                    break;
                }
            }
            if (!hasDateField)
            {
                return tb;
            }
            else
            {
                foreach (DataRow row in tb.Rows)
                {
                    foreach (DataColumn col in tb.Columns)
                    {
                        if (col.DataType != tDate)
                            continue;
                        // Null and DBNull cells are skipped because the cast below would throw on
                        // them.
                        if (row[col.ColumnName] != null && row[col.ColumnName] != System.DBNull.Value)
                        {
                            DateTime dt = ((DateTime)row[col.ColumnName]);
                            try
                            {
                                if ((dt >= minDate) && (dt <= maxDate))
                                {
                                    // ToLocalTime treats a value whose Kind is Unspecified as UTC,
                                    // so such values move by the local UTC offset.
                                    row[col.ColumnName] = dt.ToLocalTime();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception is only traced at error level; the cell keeps its
                                // value and the loop goes on with the next column.
                                if (Diagnostics.DBTraceSwitch.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "DBDataStore CheckDataTableForDates tb: {0} Date:{1} ex : {2}", tb.TableName, dt, ex), Diagnostics.DBTraceSwitch.Sw.Info); }
                            }
                        }
                    }
                }
                return tb;
            }
        }

        public byte[] GetFromSqlDataReaderByChunks(SqlDataReader reader, int ordinal)
        {
            // A 100000-byte buffer is reused for each chunk and dataIndex is the offset within the
            // field; a 250000-byte field reads 100000, 100000, 50000, then 0, which ends the loop
            // and yields a 250000-byte array.
            byte[] wholeRead = new byte[100000];
            MemoryStream wholeStream = new MemoryStream();
            int dataIndex = 0;
            long bytesRead;

            // GetBytes throws SqlNullValueException if the field is DBNull, so callers must check
            // for null first.
            while ((bytesRead = reader.GetBytes(ordinal, dataIndex, wholeRead, 0, 100000)) != 0)
            {
                dataIndex = dataIndex + (int)bytesRead;
                wholeStream.Write(wholeRead, 0, (int)bytesRead);
            }
            return wholeStream.ToArray();
        }
    }
}
