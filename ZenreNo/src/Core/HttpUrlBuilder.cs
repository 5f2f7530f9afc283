/*
 * Builds the portal's links by passing every overload to one URL builder provider that all
 * requests share. The provider is made on the first read of Provider, from the "urlBuilder"
 * configuration section or, without one, as a TELVELORUrlBuilder with its own defaults. The
 * overloads fill in the default page "~/<DefaultPage>", page id 0 and empty attributes. The
 * private core then adds the thread's UI culture and the alias from
 * HttpContext.Items["PortalSettings"]. Clear passes straight to the same provider.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using ZenreNo.Configuration;
using ZenreNo.Configuration.Provider;
using ZenreNo.Web;

namespace ZenreNo.Core
{
	/// <summary>
	/// Builds the portal's links through the URL builder provider named by the "urlBuilder"
	/// section of web.config (the default TELVELORUrlBuilder when there is none).
	/// </summary>
	public static class HttpUrlBuilder
	{
		/// <summary>
		/// Assigned only inside the lock in Provider and never cleared in this class, so the first
		/// provider built serves every later call.
		/// </summary>
		private static UrlBuilderProvider _provider;
		private static readonly object _lock = new object();

		public static UrlBuilderProvider Provider
		{
			get
			{
				// The outer check skips the lock once a provider exists; the inner check stops two
				// threads that both saw null from building two providers.
				if (_provider == null)
				{
					lock (_lock)
					{
						if (_provider == null)
						{
							UrlServiceSection section = ConfigurationManager.GetSection("urlBuilder") as UrlServiceSection;
							UrlBuilderProvider p;
							if (section == null)
							{
								p = new TELVELORUrlBuilder();
								// An empty config keeps the builder's own defaults, Default.aspx
								// for the default and secure pages and Logon.aspx for the login
								// page.
								p.Initialize("TELVELORUrlBuilder", new System.Collections.Specialized.NameValueCollection());
							}
							else
							{
								UrlBuilderProviderCollection providers = new UrlBuilderProviderCollection();
								ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(UrlBuilderProvider));
								// An unknown default name throws before _provider is set, so the
								// next read of Provider tries the whole setup again.
								p = providers[section.DefaultProvider];
								if (p == null)
									throw new ConfigurationErrorsException("[E]HttpUrlBuilder no url builder provider named " + section.DefaultProvider);
							}
							_provider = p;
						}
					}
				}
				return _provider;
			}
		}

		/// <summary>The portal's home page.</summary>
		public static string BuildUrl()
		{
			return BuildUrl(0);
		}

		public static string BuildUrl(int pageID)
		{
			// With the TELVELORUrlBuilder and page id 0, this gives "<app>/Default.aspx" with no
			// query.
			return BuildUrl("~/" + Provider.DefaultPage, pageID, string.Empty);
		}

		public static string BuildUrl(string targetPage)
		{
			return BuildUrl(targetPage, 0, string.Empty);
		}

		public static string BuildUrl(string targetPage, int pageID)
		{
			return BuildUrl(targetPage, pageID, string.Empty);
		}

		public static string BuildUrl(string targetPage, string customAttributes)
		{
			return BuildUrl(targetPage, 0, customAttributes);
		}

		public static string BuildUrlWithCustomAttributes(int pageID, string customAttributes)
		{
			return BuildUrl("~/" + Provider.DefaultPage, pageID, customAttributes);
		}

		private static string BuildUrl(string targetPage, int pageID, string customAttributes)
		{
			PortalSettings ps = HttpContext.Current == null ? null : (PortalSettings)HttpContext.Current.Items["PortalSettings"];
			// KeepTargetPage false lets the provider swap a root-level target for the page's own
			// link; module id 0 adds no "mid=".
			return Provider.BuildUrl(targetPage, false, DynPageLoc.Normal, pageID, 0, Thread.CurrentThread.CurrentUICulture,
				customAttributes, ps == null ? string.Empty : ps.PortalAlias, string.Empty);
		}

		/// <summary>An absolute link to a page of the portal reached under the given alias (host).</summary>
		public static string BuildPortalUrl(string portalAlias, int pageID)
		{
			string path = Provider.BuildUrl("~/" + Provider.DefaultPage, false, DynPageLoc.Normal, pageID, 0,
				Thread.CurrentThread.CurrentUICulture, string.Empty, portalAlias, string.Empty);
			string scheme = HttpContext.Current == null ? Uri.UriSchemeHttp : HttpContext.Current.Request.Url.Scheme;
			return scheme + "://" + portalAlias + path;
		}

		/// <summary>Forgets what was kept for building the page's links.</summary>
		public static void Clear(int pageID)
		{
			Provider.Clear(pageID);
		}
	}
}
