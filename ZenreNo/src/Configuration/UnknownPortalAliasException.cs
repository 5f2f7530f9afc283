using System;
using System.Web;
using System.Data.SqlClient;
using System.Web.Caching;
using System.Security.Permissions;

using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using static ZenreNo.Settings.Cache;


namespace ZenreNo.Configuration
{
    /// <summary>
    /// This Exception is thrown when the no matching portal can be found for a host header.
    /// </summary>
    [Serializable]
    public class UnknownPortalAliasException : Exception
    {
        // Exception members
        public string PortalAlias = String.Empty;

        /// <param name="portalAlias"></param>
        public UnknownPortalAliasException(string portalAlias)
        {
            // PortalAlias holds the alias that had no matching portal.
            this.PortalAlias = portalAlias;
        }

        /// <param name="portalAlias"></param>
        /// <param name="message"></param>
        public UnknownPortalAliasException(string portalAlias, string message) : base(message)
        {
            this.PortalAlias = portalAlias;
        }

        /// <param name="portalAlias"></param>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public UnknownPortalAliasException(string portalAlias, string message, Exception inner) : base(message, inner)
        {
            this.PortalAlias = portalAlias;
        }
	} // UnknownPortalAlias
}
