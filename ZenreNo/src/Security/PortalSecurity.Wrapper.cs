/*
 * Gives each request one CRM wrapper, kept in HttpContext.Items under "PortalSecurityWrapper" and
 * built from the first CRM server of the request's portal. The permission checks ask that wrapper
 * about rights on an entity, so the first check of a request may build it. Each call needs a
 * current HttpContext and PortalSettings in Items, or it fails with a NullReferenceException.
 */
using System;
using System.Web;
using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;

namespace ZenreNo.Security
{
	public static partial class PortalSecurity
	{
		private const string WrapperKey = "PortalSecurityWrapper";

		/// <summary>
		/// The CRM wrapper of the request's portal, built once per request on the portal's first
		/// CRM server (a CrmWrapper3 on its Server3 URL for a version 3 server, else a CrmWrapper4)
		/// and initialized for the request's user.
		/// </summary>
		public static CRMWrapperBase Wrapper
		{
			get
			{
				HttpContext ctx = HttpContext.Current;
				// The "as" cast gives null when the key is missing, which leads to a new build.
				CRMWrapperBase w = ctx.Items[WrapperKey] as CRMWrapperBase;
				if (w == null)
				{
					PortalSettings ps = (PortalSettings)ctx.Items["PortalSettings"];
					CrmDB db = new CrmDB();
					// Items lasts for one request only, so each request reads the server row
					// again.
					DBCrmServer srv = db.GetCrmServerObj(db.GetFirstCrmServerByPortal(ps.PortalID));
					// Only version 3 uses the Server3 address; any other version gets a
					// CrmWrapper4 built from the organization and discovery server.
					if (srv.CrmVersion == 3)
						w = new CrmWrapper3(srv.Server3, srv.ServiceAccount, srv.ServicePassword, srv.ServiceDomain, srv.DefaultAccount, srv.DefaultPassword,
							srv.DefaultDomain, srv.PrivAccount, srv.PrivPassword, srv.PrivDomain);
					else
						w = new CrmWrapper4(srv.Organization, srv.DiscoServer, srv.DiscoServerPort, (TELVELORAuthenticationType)srv.AuthenticationType,
							srv.ServiceAccount, srv.ServicePassword, srv.ServiceDomain, srv.DefaultAccount, srv.DefaultPassword, srv.DefaultDomain,
							srv.PrivAccount, srv.PrivPassword, srv.PrivDomain, srv.UsePreAuthenticate);
					// Initialized before it is stored; if Initialize throws, nothing is kept and
					// the next read builds it again.
					w.Initialize(srv.UsePreAuthenticate);
					ctx.Items[WrapperKey] = w;
				}
				return w;
			}
		}

		public static bool HasViewPermissions(string entityName) { return Wrapper.HasPermissions(entityName, SELTATIXRights.ReadAccess); }
		public static bool HasAddPermissions(string entityName) { return Wrapper.HasPermissions(entityName, SELTATIXRights.AddAccess); }
		public static bool HasUpdatePermissions(string entityName) { return Wrapper.HasPermissions(entityName, SELTATIXRights.WriteAccess); }
		public static bool HasDeletePermissions(string entityName) { return Wrapper.HasPermissions(entityName, SELTATIXRights.DeleteAccess); }
		/// <summary>
		/// Properties rights map to AdminAccess; view, add, update and delete map to read, add,
		/// write and delete access.
		/// </summary>
		public static bool HasPropertiesPermissions(string entityName) { return Wrapper.HasPermissions(entityName, SELTATIXRights.AdminAccess); }
	}
}
