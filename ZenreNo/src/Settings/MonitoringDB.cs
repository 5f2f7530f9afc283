/*
 * Reads and writes monitoring log rows through SQL Server stored procedures. Two query methods
 * fill a DataTable named Monitoring from dbo.adn_GetMonitoringEntriesEx or
 * dbo.adn_GetMonitoringEntries and pass it through CheckDataTableForDates. A third method runs the
 * second procedure and hands back an open SqlDataReader. All three query methods open the shared
 * myConnection member themselves, so one call must finish before the next opens it, and for the
 * reader variant the reader must be closed first. LogEntry writes one row via
 * dbo.adn_AddMonitoringEntry on its own connection, fills in request details when an HTTP request
 * is present, and traces failures instead of rethrowing them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.Diagnostics;
using ZenreNo.Security;
using System.Web;

namespace ZenreNo.Settings
{
	/// <summary>
	/// This class reads and writes the monitoring entries of the DataStore
	/// </summary>
	public class MonitoringDB: DBDataStore
	{
		/// <summary>
		/// Queries the extended procedure. Its filters are int flags rather than bits, and it takes
		/// a CurrentTabs string in place of report type, log type and a single tab ID. Parameters
		/// are bound by name because the command is a stored procedure, so the order they are added
		/// in does not matter to SQL Server. An exception from opening or filling is traced to both
		/// switches and rethrown, and the finally block leaves myConnection closed either way.
		/// </summary>
		public DataTable GetMonitoringStatsEx(DateTime startDate, DateTime endDate, int includePages, int includeRequests, int includeIPAddress, int includeUnderCRM, int includeCallBack, int includeCrawler, string CurrentTabs, string searchData, string IPAddresses, int portalID) {
			// Moves the end bound forward one day, so an end of day D at 00:00 becomes D+1 at
			// 00:00 and all of day D falls before it. This runs outside the try block, so AddDays
			// on DateTime.MaxValue throws ArgumentOutOfRangeException without being traced.
			endDate = endDate.AddDays(1);

			SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetMonitoringEntriesEx", myConnection);
			myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
			// Portal filtering is added through the shared helper, which every method in this
			// class calls with the portalID it was given.
			AddPortalIDParameters(myCommand.SelectCommand, portalID);

			SqlParameter parameterStartDate = new SqlParameter("@StartDate", SqlDbType.DateTime, 8);
			parameterStartDate.Value = startDate;
			myCommand.SelectCommand.Parameters.Add(parameterStartDate);

			SqlParameter parameterEndDate = new SqlParameter("@EndDate", SqlDbType.DateTime, 8);
			parameterEndDate.Value = endDate;
			myCommand.SelectCommand.Parameters.Add(parameterEndDate);

			// NVarChar size 200 caps what is sent, and longer strings are cut to 200 characters. A
			// null string leaves the parameter with no value, which is not the same as SQL NULL
			// (DBNull.Value).
			SqlParameter parameterCurrentTabs = new SqlParameter("@CurrentTabs", SqlDbType.NVarChar, 200);
			parameterCurrentTabs.Value = CurrentTabs;
			myCommand.SelectCommand.Parameters.Add(parameterCurrentTabs);

			SqlParameter parameterSearchData = new SqlParameter("@SearchData", SqlDbType.NVarChar, 200);
			parameterSearchData.Value = searchData;
			myCommand.SelectCommand.Parameters.Add(parameterSearchData);

			SqlParameter parameterIPAddresses = new SqlParameter("@IPAddress", SqlDbType.NVarChar, 200);
			parameterIPAddresses.Value = IPAddresses;
			myCommand.SelectCommand.Parameters.Add(parameterIPAddresses);

			// The include flags go over as Int, so any int the caller passes reaches the procedure
			// unchanged. The non-Ex methods send flags of the same names as Bit.
			SqlParameter parameterIncludePages = new SqlParameter("@IncludePages", SqlDbType.Int);
			parameterIncludePages.Value = includePages;
			myCommand.SelectCommand.Parameters.Add(parameterIncludePages);

			SqlParameter parameterIncludeRequests = new SqlParameter("@IncludeRequests", SqlDbType.Int);
			parameterIncludeRequests.Value = includeRequests;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeRequests);

			SqlParameter parameterIncludeIPAddress = new SqlParameter("@IncludeIPAddress", SqlDbType.Int);
			parameterIncludeIPAddress.Value = includeIPAddress;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeIPAddress);

			SqlParameter parameterIncludeUnderCRM = new SqlParameter("@IncludeUnderCRM", SqlDbType.Int);
			parameterIncludeUnderCRM.Value = includeUnderCRM;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeUnderCRM);

			SqlParameter parameterIncludeCallBack = new SqlParameter("@IncludeCallBack", SqlDbType.Int);
			parameterIncludeCallBack.Value = includeCallBack;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeCallBack);

			SqlParameter parameterIncludeCrawler = new SqlParameter("@IncludeCrawler", SqlDbType.Int);
			parameterIncludeCrawler.Value = includeCrawler;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeCrawler);

			DataTable myTable = new DataTable("Monitoring");

			try
			{
				// Fill would open a closed connection by itself, but because it is opened here,
				// the finally block is what closes it.
				myConnection.Open();
				myCommand.Fill(myTable);
			}
			catch (Exception ex)
			{
				if (MonitoringTrace.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), MonitoringTrace.Sw.Info);
				if (DBTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), DBTraceSwitch.Sw.Info);

				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
			finally
			{
				// Closes only when Open succeeded, so the shared connection is left closed for the
				// next call on this instance.
				if (myConnection.State == ConnectionState.Open)
				{
					myConnection.Close();
				}
			}

			// The caller receives the result of CheckDataTableForDates for the filled table, not
			// myTable directly.
			return CheckDataTableForDates(myTable);
		}

		/// <summary>
		/// Same flow as GetMonitoringStatsEx, but against dbo.adn_GetMonitoringEntries, with report
		/// type, log type, a single tab ID and Bit flags. GetReaderMonitoringStats sends this exact
		/// parameter set to the same procedure, so a parameter added to one should be added to the
		/// other.
		/// </summary>
		public DataTable GetMonitoringStats(DateTime startDate, DateTime endDate, int reportType, int LogType, long currentTabID, bool includeMonitoringPage, bool includeAdminUser, bool includePageRequests, bool includeLogon, bool includeLogoff, bool includeMyIPAddress, bool includeUnderCRM, bool includeCallBack, bool includeCrawler, string searchData, string IPAddresses, int portalID)
		{
			// Same one-day extension as the other two queries, so the table and reader variants
			// see the same range for equal inputs.
			endDate = endDate.AddDays(1);

			SqlDataAdapter myCommand = new SqlDataAdapter("dbo.adn_GetMonitoringEntries", myConnection);
			myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand.SelectCommand, portalID);

			SqlParameter parameterStartDate = new SqlParameter("@StartDate", SqlDbType.DateTime, 8);
			parameterStartDate.Value = startDate;
			myCommand.SelectCommand.Parameters.Add(parameterStartDate);

			SqlParameter parameterEndDate = new SqlParameter("@EndDate", SqlDbType.DateTime, 8);
			parameterEndDate.Value = endDate;
			myCommand.SelectCommand.Parameters.Add(parameterEndDate);

			SqlParameter parameterReportType = new SqlParameter("@ReportType", SqlDbType.Int);
			parameterReportType.Value = reportType;
			myCommand.SelectCommand.Parameters.Add(parameterReportType);

			SqlParameter parameterLogType = new SqlParameter("@LogType", SqlDbType.Int);
			parameterLogType.Value = LogType;
			myCommand.SelectCommand.Parameters.Add(parameterLogType);

			// The tab ID is a long and is sent as BigInt, so it is not narrowed on the way to SQL
			// Server.
			SqlParameter parameter = new SqlParameter("@CurrentTabID", SqlDbType.BigInt, 8);
			parameter.Value = currentTabID;
			myCommand.SelectCommand.Parameters.Add(parameter);

			SqlParameter parameterIncludeMonitorPage = new SqlParameter("@IncludeMonitorPage", SqlDbType.Bit, 1);
			parameterIncludeMonitorPage.Value = includeMonitoringPage;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeMonitorPage);

			SqlParameter parameterIncludeAdminUser = new SqlParameter("@IncludeAdminUser", SqlDbType.Bit, 1);
			parameterIncludeAdminUser.Value = includeAdminUser;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeAdminUser);

			SqlParameter parameterIncludePageRequests = new SqlParameter("@IncludePageRequests", SqlDbType.Bit, 1);
			parameterIncludePageRequests.Value = includePageRequests;
			myCommand.SelectCommand.Parameters.Add(parameterIncludePageRequests);

			SqlParameter parameterIncludeLogon = new SqlParameter("@IncludeLogon", SqlDbType.Bit, 1);
			parameterIncludeLogon.Value = includeLogon;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeLogon);

			SqlParameter parameterIncludeLogoff = new SqlParameter("@IncludeLogoff", SqlDbType.Bit, 1);
			parameterIncludeLogoff.Value = includeLogoff;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeLogoff);

			// The C# name says MyIPAddress, but the SQL name is @IncludeIPAddress, the same name
			// the Ex query uses for its int flag.
			SqlParameter parameterIncludeMyIPAddress = new SqlParameter("@IncludeIPAddress", SqlDbType.Bit, 1);
			parameterIncludeMyIPAddress.Value = includeMyIPAddress;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeMyIPAddress);

			SqlParameter parameterSearchData = new SqlParameter("@SearchData", SqlDbType.NVarChar, 200);
			parameterSearchData.Value = searchData;
			myCommand.SelectCommand.Parameters.Add(parameterSearchData);

			SqlParameter parameterIPAddresses = new SqlParameter("@IPAddress", SqlDbType.NVarChar, 200);
			parameterIPAddresses.Value = IPAddresses;
			myCommand.SelectCommand.Parameters.Add(parameterIPAddresses);

			// These three Bit parameters are created without a size, unlike the ones above. Size
			// is ignored for fixed-length types such as Bit, so what is sent is the same.
			SqlParameter parameterIncludeUnderCRM = new SqlParameter("@IncludeUnderCRM", SqlDbType.Bit);
			parameterIncludeUnderCRM.Value = includeUnderCRM;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeUnderCRM);

			SqlParameter parameterIncludeCallBack = new SqlParameter("@IncludeCallBack", SqlDbType.Bit);
			parameterIncludeCallBack.Value = includeCallBack;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeCallBack);

			SqlParameter parameterIncludeCrawler = new SqlParameter("@IncludeCrawler", SqlDbType.Bit);
			parameterIncludeCrawler.Value = includeCrawler;
			myCommand.SelectCommand.Parameters.Add(parameterIncludeCrawler);

			DataTable myTable = new DataTable("Monitoring");

			try
			{
				myConnection.Open();
				myCommand.Fill(myTable);
			}
			catch (Exception ex)
			{
				if (MonitoringTrace.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), MonitoringTrace.Sw.Info);
				if (DBTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), DBTraceSwitch.Sw.Info);

				throw;
			}
			finally
			{
				if (myConnection.State == ConnectionState.Open)
				{
					myConnection.Close();
				}
			}

			return CheckDataTableForDates(myTable);
		}

		/// <summary>
		/// Builds the same command as GetMonitoringStats but runs it with ExecuteReader instead of
		/// filling a table, so no CheckDataTableForDates pass happens. The caller owns the returned
		/// reader and must close or dispose it, which through CommandBehavior.CloseConnection also
		/// closes myConnection. Until then myConnection stays open, and another call on this
		/// instance that opens it fails with InvalidOperationException.
		/// </summary>
		public SqlDataReader GetReaderMonitoringStats(DateTime startDate, DateTime endDate, int reportType, int LogType, long currentTabID, bool includeMonitoringPage, bool includeAdminUser, bool includePageRequests, bool includeLogon, bool includeLogoff, bool includeMyIPAddress, bool includeUnderCRM, bool includeCallBack, bool includeCrawler, string searchData, string IPAddresses, int portalID)
		{
			endDate = endDate.AddDays(1);

			// A plain SqlCommand is used here, so parameters are added to myCommand itself rather
			// than to an adapter's SelectCommand.
			SqlCommand myCommand = new SqlCommand("dbo.adn_GetMonitoringEntries", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;
			AddPortalIDParameters(myCommand, portalID);

			SqlParameter parameterStartDate = new SqlParameter("@StartDate", SqlDbType.DateTime, 8);
			parameterStartDate.Value = startDate;
			myCommand.Parameters.Add(parameterStartDate);

			SqlParameter parameterEndDate = new SqlParameter("@EndDate", SqlDbType.DateTime, 8);
			parameterEndDate.Value = endDate;
			myCommand.Parameters.Add(parameterEndDate);

			SqlParameter parameterReportType = new SqlParameter("@ReportType", SqlDbType.Int);
			parameterReportType.Value = reportType;
			myCommand.Parameters.Add(parameterReportType);

			SqlParameter parameterLogType = new SqlParameter("@LogType", SqlDbType.Int);
			parameterLogType.Value = LogType;
			myCommand.Parameters.Add(parameterLogType);

			SqlParameter parameter = new SqlParameter("@CurrentTabID", SqlDbType.BigInt, 8);
			parameter.Value = currentTabID;
			myCommand.Parameters.Add(parameter);

			SqlParameter parameterIncludeMonitorPage = new SqlParameter("@IncludeMonitorPage", SqlDbType.Bit, 1);
			parameterIncludeMonitorPage.Value = includeMonitoringPage;
			myCommand.Parameters.Add(parameterIncludeMonitorPage);

			SqlParameter parameterIncludeAdminUser = new SqlParameter("@IncludeAdminUser", SqlDbType.Bit, 1);
			parameterIncludeAdminUser.Value = includeAdminUser;
			myCommand.Parameters.Add(parameterIncludeAdminUser);

			SqlParameter parameterIncludePageRequests = new SqlParameter("@IncludePageRequests", SqlDbType.Bit, 1);
			parameterIncludePageRequests.Value = includePageRequests;
			myCommand.Parameters.Add(parameterIncludePageRequests);

			SqlParameter parameterIncludeLogon = new SqlParameter("@IncludeLogon", SqlDbType.Bit, 1);
			parameterIncludeLogon.Value = includeLogon;
			myCommand.Parameters.Add(parameterIncludeLogon);

			SqlParameter parameterIncludeLogoff = new SqlParameter("@IncludeLogoff", SqlDbType.Bit, 1);
			parameterIncludeLogoff.Value = includeLogoff;
			myCommand.Parameters.Add(parameterIncludeLogoff);

			SqlParameter parameterIncludeMyIPAddress = new SqlParameter("@IncludeIPAddress", SqlDbType.Bit, 1);
			parameterIncludeMyIPAddress.Value = includeMyIPAddress;
			myCommand.Parameters.Add(parameterIncludeMyIPAddress);

			SqlParameter parameterSearchData = new SqlParameter("@SearchData", SqlDbType.NVarChar, 200);
			parameterSearchData.Value = searchData;
			myCommand.Parameters.Add(parameterSearchData);

			SqlParameter parameterIPAddresses = new SqlParameter("@IPAddress", SqlDbType.NVarChar, 200);
			parameterIPAddresses.Value = IPAddresses;
			myCommand.Parameters.Add(parameterIPAddresses);

			SqlParameter parameterIncludeUnderCRM = new SqlParameter("@IncludeUnderCRM", SqlDbType.Bit);
			parameterIncludeUnderCRM.Value = includeUnderCRM;
			myCommand.Parameters.Add(parameterIncludeUnderCRM);

			SqlParameter parameterIncludeCallBack = new SqlParameter("@IncludeCallBack", SqlDbType.Bit);
			parameterIncludeCallBack.Value = includeCallBack;
			myCommand.Parameters.Add(parameterIncludeCallBack);

			SqlParameter parameterIncludeCrawler = new SqlParameter("@IncludeCrawler", SqlDbType.Bit);
			parameterIncludeCrawler.Value = includeCrawler;
			myCommand.Parameters.Add(parameterIncludeCrawler);

			SqlDataReader reader = null;
			try
			{
				myConnection.Open();
				// CloseConnection ties the connection's lifetime to the reader, which is why there
				// is no finally block. Closing the connection here would leave the returned reader
				// unusable.
				reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex)
			{
				if (MonitoringTrace.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), MonitoringTrace.Sw.Info);
				if (DBTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB GetMonitoringStats ex : {0}", ex), DBTraceSwitch.Sw.Info);

				// reader is non-null only if ExecuteReader returned, and closing it also closes
				// the connection through CloseConnection. The State check below covers the case
				// where Open succeeded but ExecuteReader threw.
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}

				if (myConnection.State == ConnectionState.Open)
				{
					myConnection.Close();
				}
				// Rethrows after cleanup, so on failure the caller gets no reader and myConnection
				// is left closed.
				throw;
			}

			return reader;
		}

		/// <summary>
		/// Writes one monitoring row. Every exception from building, opening and executing the
		/// command is caught, traced and swallowed, so the method returns normally and callers
		/// cannot tell whether the row was stored.
		/// </summary>
		public void LogEntry(MonLogType LogType, Guid userID, string userName, int typeCode, Guid CrmUserID, int portalID, int pageID, int ModuleID, int ItemID, Guid CrmItemID, string actionType, string userField, bool isUnderCRM, bool isCallBack)
		{
			if (MonitoringTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format("[V]MonitoringDB LogEntry UID: {0}, typeCode: {1}, CRMID: {2}, PortalID: {3}, pgID: {4}, ModuleID: {5},  itemID: {6}, CrmItemID: {7}, action: {8}, uField: {9}, isUnderCRM: {10}, isCallBack: {11}", userID, typeCode, CrmUserID, portalID, pageID, ModuleID, ItemID, CrmItemID, actionType, userField, isUnderCRM, isCallBack), MonitoringTrace.Sw.Info);
			SqlConnection myCon = null;
			try
			{
				// A page ID of 0 is stored as 1, while any other value, negative ones included, is
				// passed through as given.
				if (pageID == 0)
					pageID = 1;

				// Uses the connection from newConnection rather than myConnection, and the finally
				// block closes only this one.
				myCon = newConnection;
				var myCommand = new SqlCommand("dbo.adn_AddMonitoringEntry", myCon) { CommandType = CommandType.StoredProcedure };

				SqlParameter parameterLogType = new SqlParameter("@LogType", SqlDbType.Int, 4);
				parameterLogType.Value = LogType;
				myCommand.Parameters.Add(parameterLogType);

				SqlParameter parameterUserID = new SqlParameter("@UserID", SqlDbType.UniqueIdentifier);
				parameterUserID.Value = userID;
				myCommand.Parameters.Add(parameterUserID);

				SqlParameter parameterUserName = new SqlParameter("@UserName", SqlDbType.NVarChar, 100);
				parameterUserName.Value = userName;
				myCommand.Parameters.Add(parameterUserName);

				SqlParameter parameterCode = new SqlParameter("@typeCode", SqlDbType.Int, 4);
				parameterCode.Value = typeCode;
				myCommand.Parameters.Add(parameterCode);

				SqlParameter parameterCrmUserID = new SqlParameter("@CrmUserID", SqlDbType.UniqueIdentifier);
				parameterCrmUserID.Value = CrmUserID;
				myCommand.Parameters.Add(parameterCrmUserID);

				AddPortalIDParameters(myCommand, portalID);

				var parameterPageID = new SqlParameter("@PageID", SqlDbType.Int, 4) { Value = pageID};
				myCommand.Parameters.Add(parameterPageID);

				AddModuleIDParameters(myCommand, ModuleID);
				AddItemIDParameters(myCommand, ItemID);

				SqlParameter parameterCrmItemID = new SqlParameter("@CrmItemID", SqlDbType.UniqueIdentifier);
				parameterCrmItemID.Value = CrmItemID;
				myCommand.Parameters.Add(parameterCrmItemID);

				SqlParameter parameterActionType = new SqlParameter("@ActivityType", SqlDbType.NVarChar, 50);
				parameterActionType.Value = actionType;
				myCommand.Parameters.Add(parameterActionType);

				SqlParameter parameterUserField = new SqlParameter("@UserField", SqlDbType.NVarChar, 500);
				parameterUserField.Value = userField;
				myCommand.Parameters.Add(parameterUserField);

				// Referrer, user agent, host address and the browser fields start as empty strings
				// and IsCrawler as false. Rows written without an HTTP request therefore still
				// supply every parameter the procedure receives.
				SqlParameter parameterReferrer = new SqlParameter("@Referrer", SqlDbType.NVarChar, 255);
				parameterReferrer.Value = string.Empty;
				myCommand.Parameters.Add(parameterReferrer);

				SqlParameter parameterUserAgent = new SqlParameter("@UserAgent", SqlDbType.NVarChar, 100) { Value = string.Empty };
				myCommand.Parameters.Add(parameterUserAgent);

				SqlParameter parameterUserHostAddress = new SqlParameter("@UserHostAddress", SqlDbType.NVarChar, 15) { Value = string.Empty };
				myCommand.Parameters.Add(parameterUserHostAddress);

				SqlParameter parameterBrowserType = new SqlParameter("@BrowserType", SqlDbType.NVarChar, 100) { Value = string.Empty };
				myCommand.Parameters.Add(parameterBrowserType);

				SqlParameter parameterBrowserName = new SqlParameter("@BrowserName", SqlDbType.NVarChar, 100) { Value = string.Empty };
				myCommand.Parameters.Add(parameterBrowserName);

				SqlParameter parameterBrowserVersion = new SqlParameter("@BrowserVersion", SqlDbType.NVarChar, 100) { Value = string.Empty };
				myCommand.Parameters.Add(parameterBrowserVersion);

				SqlParameter parameterBrowserPlatform = new SqlParameter("@BrowserPlatform", SqlDbType.NVarChar, 100) { Value = string.Empty };
				myCommand.Parameters.Add(parameterBrowserPlatform);

				var parameterIsUnderCRM = new SqlParameter("@IsUnderCRM", SqlDbType.Bit, 1) { Value = isUnderCRM };
				myCommand.Parameters.Add(parameterIsUnderCRM);

				var parameterIsCrawler = new SqlParameter("@IsCrawler", SqlDbType.Bit, 1) { Value = false };
				myCommand.Parameters.Add(parameterIsCrawler);

				var parameterIsCallBack = new SqlParameter("@isCallBack", SqlDbType.Bit, 1) { Value = isCallBack };
				myCommand.Parameters.Add(parameterIsCallBack);

				// Context should be available in most cases, but the Scheduler does not have access...
				if (HttpContext.Current != null && HttpContext.Current.Request != null)
				{
					// Referrer and user agent keep their empty defaults when the request lacks
					// them, while the host address and browser fields are copied without a null
					// check.
					if (HttpContext.Current.Request.UrlReferrer != null)
						parameterReferrer.Value = HttpContext.Current.Request.UrlReferrer.ToString();

					if (HttpContext.Current.Request.UserAgent != null)
						parameterUserAgent.Value = HttpContext.Current.Request.UserAgent;

					parameterUserHostAddress.Value = HttpContext.Current.Request.UserHostAddress;

					parameterBrowserType.Value = HttpContext.Current.Request.Browser.Type;
					parameterBrowserName.Value = HttpContext.Current.Request.Browser.Browser;
					parameterBrowserVersion.Value = HttpContext.Current.Request.Browser.Version;
					parameterBrowserPlatform.Value = HttpContext.Current.Request.Browser.Platform;
					// Browser.Crawler replaces the false default, so only requests the browser
					// capabilities mark as crawlers are flagged.
					parameterIsCrawler.Value = HttpContext.Current.Request.Browser.Crawler;
				}

				// The connection is opened only after every parameter is built, so a failure while
				// building never opens it.
				myCon.Open();
				myCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				// this is absolutely crucial for operations - we need to diagnose this if it fails so no exception types are excluded including SqlException
				if (MonitoringTrace.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB LogEntry portalID: {0}, ex: {1}", portalID, ex));
				if (DBTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]MonitoringDB LogEntry portalID: {0}, ex: {1}", portalID, ex), DBTraceSwitch.Sw.Info);
			}
			finally
			{
				// myCon stays null if reading newConnection threw, so the null check is needed
				// before looking at State.
				if (myCon != null && myCon.State == ConnectionState.Open)
					myCon.Close();
			}
		}    
	}
}
