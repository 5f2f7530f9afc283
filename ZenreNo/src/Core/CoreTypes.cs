using System;
using System.Web;
using ZenreNo.Settings;

namespace ZenreNo.Core
{
	/// <summary>The request as the portal reads it.</summary>
	public static class Portal
	{
		/// <summary>The page id of the request ("pageid"), 0 when it has none.</summary>
		public static int PageID
		{
			get
			{
				int id;
				string s = HttpContext.Current == null ? null : HttpContext.Current.Request.Params["pageid"];
				return int.TryParse(s, out id) ? id : 0;
			}
		}
	}

	/// <summary>A page request to record in the monitoring log.</summary>
	public class PageRequestEventArgs : EventArgs
	{
		public readonly Guid UserID;
		public readonly string UserName;
		public readonly int TypeCode;
		public readonly Guid CrmID;
		public readonly int PortalID;
		public readonly int PageID;
		public readonly string UserData;
		public readonly bool IsUnderCRM;
		public readonly bool IsCallBack;

		public PageRequestEventArgs(Guid userID, string userName, int typeCode, Guid crmID, int portalID, int pageID, string userData, bool isUnderCRM, bool isCallBack)
		{
			UserID = userID;
			UserName = userName;
			TypeCode = typeCode;
			CrmID = crmID;
			PortalID = portalID;
			PageID = pageID;
			UserData = userData;
			IsUnderCRM = isUnderCRM;
			IsCallBack = isCallBack;
		}
	}

	/// <summary>Writes the monitoring log.</summary>
	public class MonitoringObject
	{
		public void LogEntry(PageRequestEventArgs e)
		{
			new MonitoringDB().LogEntry(MonLogType.PageRequest, e.UserID, e.UserName, e.TypeCode, e.CrmID, e.PortalID, e.PageID, 0, 0, Guid.Empty,
				"PageRequest", e.UserData, e.IsUnderCRM, e.IsCallBack);
		}
	}

	/// <summary>What the application sets up once.</summary>
	public static class InitApplication
	{
		/// <summary>The monitoring log, null when Config.IsMonitoringEnabled is off.</summary>
		public static readonly MonitoringObject MonInitObject = Config.IsMonitoringEnabled ? new MonitoringObject() : null;
	}
}
