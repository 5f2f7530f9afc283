using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using ZenreNo.Configuration.Settings;
using ZenreNo.UI.DataTypes;
using ZenreNo.UI.WebControls;

namespace ZenreNo.Configuration
{
	/// <summary>
	/// A page of the portal as the request sees it: its row, its modules and its custom settings
	/// (the PAGE* settings, with the values stored for the page).
	/// </summary>
	public class PageSettings
	{
		public int PageID;
		public int ParentPageID;
		public string PageName = string.Empty;
		public string PageKeyPhrase = string.Empty;
		public string AuthorizedRoles = string.Empty;
		public List<ModuleConfiguration> Modules = new List<ModuleConfiguration>();
		private PageSettingsDictionary _settings;

		/// <summary>This page's settings, read on first use.</summary>
		public PageSettingsDictionary Settings
		{
			get
			{
				if (_settings == null)
					_settings = GetPageCustomSettings(PageID);
				return _settings;
			}
		}

		/// <summary>Forgets the settings read, and with resetCache the cached ones too.</summary>
		public void Reset(bool resetCache)
		{
			_settings = null;
			if (resetCache)
				ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.TabSettings(PageID));
		}

		/// <summary>The settings of any page of the portal.</summary>
		public PageSettingsDictionary GetPageCustomSettings(int pageID)
		{
			return GetPageBaseSettings().GetPageCustomSettings(pageID);
		}

		/// <summary>The page settings with their defaults, for a new page.</summary>
		public SettingsDictionary GetDupPageCustomSettings()
		{
			return GetPageBaseSettings();
		}

		/// <summary>The pages under pageID, with what the menus show of them.</summary>
		public static PageStripDetailsList GetPageSettingsPagesBox(int portalID, int pageID)
		{
			SqlDataReader dr = new PagesDB().GetPageSettingsPages(portalID, pageID);
			try
			{
				return new PageStripDetailsList(dr, string.Empty);
			}
			finally
			{
				dr.Close();
			}
		}

		private static readonly string[] ThemeKeys = { StStr.PageCustomTheme, StStr.PageMasterPageFile, StStr.PageModuleCustomLayout, StStr.PageModuleCustomLayoutAlt };
		private static readonly string[] NavigationKeys = { StStr.TabLink, StStr.TabUrlKeyword, StStr.UrlPageName };
		private static readonly string[] MetaKeys = { StStr.PageTitle, StStr.PageKeyPhrase, StStr.PageMetaKeyWords, StStr.PageMetaDescription, StStr.PageMetaRobots,
			StStr.PageMetaExpires, StStr.PageMetaRefresh, StStr.PageEncoding, StStr.IE8BrowserMode };
		private static readonly string[] CultureKeys = { StStr.PageKeyPhrase_under, StStr.PageMetaKeyWords_under, StStr.PageMetaDescription_under };

		/// <summary>Every page setting with its default: theme, navigation, meta (also one per portal language) and CRM.</summary>
		private static PageSettingsDictionary GetPageBaseSettings()
		{
			PageSettingsDictionary d = new PageSettingsDictionary();
			Add(d, ThemeKeys, SettingItemGroup.THEME_SETTINGS);
			Add(d, NavigationKeys, SettingItemGroup.NAVIGATION_SETTINGS);
			SettingItem ph = new SettingItem(StStr.TabPlaceholder, new BooleanDataType());
			ph.Group = SettingItemGroup.NAVIGATION_SETTINGS;
			ph.Order = (int)ph.Group + 100;
			ph.EnglishName = StStr.TabPlaceholder;
			d.AddSetting(ph);
			Add(d, MetaKeys, SettingItemGroup.META_SETTINGS);
			List<string> cultureKeys = new List<string>();
			foreach (CultureInfo c in PortalModuleControl.GetLanguageList(false))
			{
				foreach (string prefix in CultureKeys)
				{
					string k = prefix + c.Name.ToUpperInvariant().Replace('-', '_');
					string n = prefix + c.TwoLetterISOLanguageName.ToUpperInvariant();
					if (!cultureKeys.Contains(k)) cultureKeys.Add(k);
					if (!cultureKeys.Contains(n)) cultureKeys.Add(n);
				}
			}
			Add(d, cultureKeys.ToArray(), SettingItemGroup.CULTURE_SETTINGS);
			Add(d, new string[] { StStr.PageCRMEntityNameSettings }, SettingItemGroup.CRM_SETTINGS);
			d.OnPageSettingsCreated(new PageSettingsCreatedEventArgs(d));
			return d;
		}

		private static void Add(PageSettingsDictionary d, string[] keys, SettingItemGroup group)
		{
			int order = (int)group;
			foreach (string key in keys)
			{
				SettingItem si = new SettingItem(key, new StringDataType());
				si.Group = group;
				si.Order = order += 10;
				si.EnglishName = key;
				d.AddSetting(si);
			}
		}
	}
}
