using System;
using System.Web;

namespace ZenreNo.Settings
{
	/// <summary>
	/// Kind of entry written to the monitoring log (sent to the database as int).
	/// </summary>
	public enum MonLogType
	{
		PageRequest,
		Logon,
		Logoff
	}

	/// <summary>
	/// Web path helpers of the portal.
	/// </summary>
	public static class Path
	{
		/// <summary>
		/// The application's virtual root without a trailing slash ("" for the site root, "/app").
		/// </summary>
		public static string ApplicationRoot
		{
			get { return RemoveTrailingSlash(HttpRuntime.AppDomainAppVirtualPath ?? string.Empty); }
		}

		/// <summary>
		/// Joins web path parts with single slashes: ("/app/", "/x", "y.ascx") gives "/app/x/y.ascx".
		/// </summary>
		public static string WebPathCombine(params string[] parts)
		{
			string res = string.Empty;
			foreach (string p in parts)
			{
				if (string.IsNullOrEmpty(p))
					continue;
				if (res.Length == 0)
					res = p;
				else
					res = res.TrimEnd('/') + "/" + p.TrimStart('/');
			}
			return res;
		}

		public static string RemoveTrailingSlash(string path)
		{
			return path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path;
		}

		/// <summary>
		/// Resolves an app-relative path ("~/x") to an absolute virtual path ("/app/x").
		/// </summary>
		public static string ToAbsolute(string path)
		{
			return path.StartsWith("~") ? VirtualPathUtility.ToAbsolute(path) : path;
		}
	}
}
