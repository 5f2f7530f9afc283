/*
 * Turns a target page, page id, module id and extra attributes into a link. Each page's link
 * settings come from its custom settings in the database through GetData. They are kept in the
 * portal cache under "_UrlBuilder_<id>" until Clear removes them or the cache drops them. BuildUrl
 * and the four page queries all read through GetData. Initialize sets the page names from the
 * provider entry; before it runs, the defaults below hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Globalization;
using ZenreNo.Configuration;

namespace ZenreNo.Web
{
	/// <summary>
	/// The default URL builder: a portal page's link is "&lt;app&gt;/[keywords/]&lt;pageid&gt;/&lt;name&gt;.aspx",
	/// the module and custom attributes going into the query string. A page's settings TABLINK (an
	/// explicit link), TABPLACEHOLDER (a menu entry without a page), TABURLKEYWORD and URLPAGENAME
	/// shape its link. Other target pages keep their path and get the page id as "pageid=".
	/// Attributes of the provider entry: defaultPage, loginPage, securePage.
	/// </summary>
	public class TELVELORUrlBuilder : UrlBuilderProvider
	{
		/// <summary>
		/// Defaults that stay when the provider entry has no such attribute.
		/// </summary>
		private string _defaultPage = "Default.aspx";
		private string _loginPage = "Logon.aspx";
		private string _securePage = "Default.aspx";

		private class PageUrlData
		{
			public string Link = string.Empty, Keyword = string.Empty, PageName = string.Empty;
			public bool Placeholder;
		}

		public override void Initialize(string name, NameValueCollection config)
		{
			base.Initialize(name, config);
			// Only a missing attribute keeps the default; an empty value replaces it with "".
			_defaultPage = config["defaultPage"] ?? _defaultPage;
			_loginPage = config["loginPage"] ?? _loginPage;
			_securePage = config["securePage"] ?? _securePage;
		}

		public override string DefaultPage { get { return _defaultPage; } }
		public override string LoginPage { get { return _loginPage; } }
		public override string SecurePage { get { return _securePage; } }
		public override string DefaultSplitter { get { return "__"; } }

		public override string BuildUrl(string targetPage, bool KeepTargetPage, DynPageLoc PageLoc, int tabID, int modID,
			CultureInfo culture, string customAttributes, string currentAlias, string urlKeywords)
		{
			// A Login or Secure location overrides whatever target the caller passed; only a
			// Normal location with no target falls back to the default page.
			if (PageLoc == DynPageLoc.Login)
				targetPage = "~/" + LoginPage;
			else if (PageLoc == DynPageLoc.Secure)
				targetPage = "~/" + SecurePage;
			else if (string.IsNullOrEmpty(targetPage))
				targetPage = "~/" + DefaultPage;

			// Module id comes first, then the attributes with any leading '?' or '&' stripped:
			// module 5 and "?a=1" give "mid=5&a=1".
			string query = modID > 0 ? "mid=" + modID : string.Empty;
			if (!string.IsNullOrEmpty(customAttributes))
				query = query.Length == 0 ? customAttributes.TrimStart('?', '&') : query + "&" + customAttributes.TrimStart('?', '&');

			// Null for targets not starting with "~/", which are then used exactly as given.
			string file = targetPage.StartsWith("~/") ? targetPage.Substring(2) : null;
			string url;
			// The short form needs a positive page id, no KeepTargetPage and a file in the
			// application root: "~/Default.aspx" takes it, "~/sub/x.aspx" does not.
			if (tabID > 0 && !KeepTargetPage && file != null && file.IndexOf('/') == -1)
			{
				PageUrlData data = GetData(tabID);
				// An explicit link or a placeholder ends the method here, so "mid=" and the custom
				// attributes are left out.
				if (data.Link.Length != 0)
					return data.Link;
				if (data.Placeholder)
					return string.Empty;
				// The page name replaces only the default page; any other root file keeps its own
				// name.
				string name = string.Equals(file, DefaultPage, StringComparison.OrdinalIgnoreCase) && data.PageName.Length != 0 ? data.PageName : file;
				string keywords = string.IsNullOrEmpty(urlKeywords) ? data.Keyword : urlKeywords;
				// Root "/app", keyword "shop", page 12 and Default.aspx give
				// "/app/shop/12/Default.aspx"; root "" without a keyword gives "/12/Default.aspx".
				url = ZenreNo.Settings.Path.ApplicationRoot + "/" + (keywords.Length == 0 ? string.Empty : keywords.Trim('/') + "/") + tabID + "/" + name;
			}
			else
			{
				url = file == null ? targetPage : ZenreNo.Settings.Path.ApplicationRoot + "/" + file;
				if (tabID > 0)
					query = query.Length == 0 ? "pageid=" + tabID : "pageid=" + tabID + "&" + query;
			}
			// A target that already has a query, such as "x.aspx?a=1", gets the rest after '&'.
			return query.Length == 0 ? url : url + (url.IndexOf('?') == -1 ? "?" : "&") + query;
		}

		public override void Clear(int tabID)
		{
			// The next GetData for this page reads its settings from the database again.
			ZenreNo.Settings.Cache.CurrentCache.Remove(CacheKey(tabID));
		}

		public override bool IsPlaceholder(int tabID) { return GetData(tabID).Placeholder; }
		public override string TabLink(int tabID) { return GetData(tabID).Link; }
		public override string UrlKeyword(int tabID) { return GetData(tabID).Keyword; }
		public override string UrlPageName(int tabID) { return GetData(tabID).PageName; }

		private static string CacheKey(int tabID)
		{
			return "_UrlBuilder_" + tabID;
		}

		/// <summary>The page's link settings, read once from its custom settings and kept in the cache.</summary>
		private PageUrlData GetData(int tabID)
		{
			string key = CacheKey(tabID);
			// A miss, whether never read or evicted, leads to a fresh read below.
			PageUrlData data = (PageUrlData)ZenreNo.Settings.Cache.CurrentCache.Get(key);
			if (data != null)
				return data;
			data = new PageUrlData();
			SqlDataReader dr = null;
			try
			{
				dr = new PagesDB().GetPageCustomSettings(tabID);
				while (dr.Read())
				{
					object v = dr["SettingValue"];
					string val = v == DBNull.Value ? string.Empty : v.ToString().Trim();
					// Names are upper-cased before matching, so stored names match in any case;
					// unknown names are skipped.
					switch (((string)dr["SettingName"]).ToUpperInvariant())
					{
						case StStr.TabLink: data.Link = val; break;
						// Only "true" in any case marks a placeholder; "1" or "yes" leave it
						// false.
						case StStr.TabPlaceholder: data.Placeholder = string.Equals(val, bool.TrueString, StringComparison.OrdinalIgnoreCase); break;
						case StStr.TabUrlKeyword: data.Keyword = val; break;
						case StStr.UrlPageName:
							// "about" becomes "about.aspx", while "about.ASPX" and "" stay as they
							// are.
							data.PageName = val.Length == 0 || val.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) ? val : val + ".aspx";
							break;
					}
				}
			}
			finally
			{
				// The reader is closed even when a read or a cast throws; then nothing is cached
				// and the exception goes on to the caller.
				if (dr != null)
					dr.Close();
			}
			// A page without settings is cached too, as empty data, so it is not read again on
			// each link.
			ZenreNo.Settings.Cache.CurrentCache.InsertLong(key, data);
			return data;
		}
	}
}
