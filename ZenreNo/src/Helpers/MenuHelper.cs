using System;
using System.Text;
using System.Threading;
using System.Web;
using ZenreNo.Configuration;
using ZenreNo.Core;
using ZenreNo.Web;

namespace ZenreNo.Helpers
{
	/// <summary>Links of the menus.</summary>
	public static class MenuHelper
	{
		/// <summary>
		/// The link of a page as a menu shows it: to the login or secure page when its flags say
		/// so, else named after its key phrase when useTabNameInUrl ("About Us!" gives
		/// About_Us_.aspx).
		/// </summary>
		public static string GiveMeUrl(string pageKeyPhrase, int pageID, TELVELORPageFlags flags, bool useTabNameInUrl)
		{
			UrlBuilderProvider provider = HttpUrlBuilder.Provider;
			DynPageLoc loc = (flags & TELVELORPageFlags.LoginLoc) != 0 ? DynPageLoc.Login
				: (flags & TELVELORPageFlags.SecureLoc) != 0 ? DynPageLoc.Secure : DynPageLoc.Normal;
			string target = "~/" + provider.DefaultPage;
			if (useTabNameInUrl && loc == DynPageLoc.Normal && !string.IsNullOrEmpty(pageKeyPhrase))
			{
				StringBuilder name = new StringBuilder();
				foreach (char c in pageKeyPhrase)
					name.Append(char.IsLetterOrDigit(c) ? c : '_');
				target = "~/" + name + ".aspx";
			}
			PortalSettings ps = HttpContext.Current == null ? null : (PortalSettings)HttpContext.Current.Items["PortalSettings"];
			return provider.BuildUrl(target, (flags & TELVELORPageFlags.KeepTargetPage) != 0, loc, pageID, 0,
				Thread.CurrentThread.CurrentUICulture, string.Empty, ps == null ? string.Empty : ps.PortalAlias, string.Empty);
		}
	}
}
