using System;
using System.Web;
using ZenreNo.Settings;

namespace ZenreNo.Security
{
	/// <summary>The user of a request as the portal core sees it (implemented by the authentication part).</summary>
	public interface IZenreNoUser
	{
		bool IsAnonymous { get; }
	}

	/// <summary>Whether a login event is a log in or a log out.</summary>
	public enum LogType
	{
		Login,
		Logout
	}

	/// <summary>The rights of the request's user, and the CRM wrapper the portal works through.</summary>
	public static partial class PortalSecurity
	{
		/// <summary>
		/// Whether the request's user holds one of the ';'-separated roles. The all-users role
		/// always matches; the portal's admin role stands for the CRM admin role.
		/// </summary>
		public static bool IsUserInRoles(string roles)
		{
			if (string.IsNullOrEmpty(roles))
				return false;
			System.Security.Principal.IPrincipal user = HttpContext.Current == null ? null : HttpContext.Current.User;
			foreach (string r in roles.Split(';'))
			{
				string role = r.Trim();
				if (role.Length == 0)
					continue;
				if (role == Config.InternallAllUsersRole)
					return true;
				if (role == Config.InternalAdminRole)
					role = Config.CRMAdminRole;
				if (user != null && user.IsInRole(role))
					return true;
			}
			return false;
		}

		/// <summary>Ends the request with 403 (the user may not see this).</summary>
		public static void AccessDenied()
		{
			throw new HttpException(403, "Access denied");
		}

		/// <summary>Ends the request with 403 (the user may not change this).</summary>
		public static void AccessDeniedEdit()
		{
			throw new HttpException(403, "Edit access denied");
		}
	}
}
