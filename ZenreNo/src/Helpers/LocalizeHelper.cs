using System;
using System.Globalization;
using System.Threading;
using System.Web;

namespace ZenreNo.Helpers
{
	/// <summary>
	/// Localized texts from the site's global resources (App_GlobalResources): the portal's own
	/// texts are in the "Resources" class, a module may name its own class(es).
	/// </summary>
	public static class LocalizeHelper
	{
		public const string DefaultResourceFile = "Resources";

		/// <summary>The text under key, or "" when there is none.</summary>
		public static string Localize(string key)
		{
			return Localize(DefaultResourceFile, key, string.Empty);
		}

		public static string Localize(string key, string defaultValue)
		{
			return Localize(DefaultResourceFile, key, defaultValue);
		}

		public static string Localize(string resourceFile, string key, string defaultValue)
		{
			string s = GetResource(resourceFile, key);
			return s ?? defaultValue;
		}

		/// <summary>Looks in resourceFile, then in resourceItem, then gives the default.</summary>
		public static string Localize(string resourceFile, string resourceItem, string key, string defaultValue)
		{
			string s = GetResource(resourceFile, key) ?? GetResource(resourceItem, key);
			return s ?? defaultValue;
		}

		/// <summary>The neutral name of the UI culture ("en" for en-US).</summary>
		public static string GetCurrentNeutralCultureName()
		{
			CultureInfo c = Thread.CurrentThread.CurrentUICulture;
			return c.IsNeutralCulture ? c.Name : c.Parent.Name;
		}

		private static string GetResource(string classKey, string key)
		{
			if (HttpContext.Current == null || string.IsNullOrEmpty(classKey) || string.IsNullOrEmpty(key))
				return null;
			try
			{
				return HttpContext.GetGlobalResourceObject(classKey, key) as string;
			}
			catch (Exception)
			{
				// no such resource class in the site
				return null;
			}
		}
	}
}
