/*
 * Loads the settings saved for one page and copies them onto the setting items from the base
 * class's dependency list. If the cache already holds this page, values are taken from that cached
 * dictionary. Otherwise they are read from the database, where only keys this dictionary already
 * holds with a different value are kept. Either way, this instance is then cached under the page
 * key with a file dependency on the web config path, so changing that file evicts it. The add
 * overrides give items with no type the page type before storing them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Caching;
using System.Data.SqlClient;
using System.Globalization;

using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using static ZenreNo.Settings.Cache;

namespace ZenreNo.Configuration
{
    public class PageSettingsDictionary : SettingsDictionary
    {
		/// <summary>
		/// event raised when page settings were created.
		/// </summary>
		public static event PageSettingsCreatedEventHandler PageSettingsCreatedEvent;

		/// <summary>
		/// Raises the page settings created event.
		/// </summary>
		/// <param name="e"></param>
		public void OnPageSettingsCreated(PageSettingsCreatedEventArgs e)
		{
			// The event is static and may have no subscribers, in which case it is null and
			// nothing is raised.
			if (PageSettingsCreatedEvent != null)
			{
				PageSettingsCreatedEvent(e); //- raise event
			}
		}

        /// <summary>
        /// Stores the item under the upper-cased key, matching the upper-cased names used when
        /// reading from the database.
        /// </summary>
        public override void AddUpper(string key, SettingItem value)
        {
            if(value.Type == SettingsType.None)
                value.Type = SettingsType.Page;
            this.Add(key.ToUpper(), value);
        }

        /// <summary>
        /// Unlike AddUpper, this uses the item's own key unchanged.
        /// </summary>
        public override void AddSetting(SettingItem value)
        {
            if (value.Type == SettingsType.None)
                value.Type = SettingsType.Page;
            this.Add(value.Key, value);
        }

        public PageSettingsDictionary GetPageCustomSettings( int wpageID )
        {
            string CurrentCacheKey = ZenreNo.Settings.Cache.Key.TabSettings(wpageID);
            // Values found below are applied to these items rather than to this dictionary's own
            // entries.
            List<SettingItem> DependencyList = base.CreateDependencyList();
            if (ZenreNo.Settings.Cache.CurrentCache.Exists(CurrentCacheKey))
            {
                if (SettingsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings BEG found in cache pageID: {0}", wpageID),
                        SettingsTraceSwitch.Sw.Info);

                // The cached object is a different dictionary; its values are copied by exact key
                // onto each dependency item, which is marked as a page setting owned by this page
                // ID.
                PageSettingsDictionary ps = (PageSettingsDictionary)ZenreNo.Settings.Cache.CurrentCache.Get(CurrentCacheKey);
                for (int i = 0; i < DependencyList.Count; i++)
                {
                    SettingItem item = DependencyList[i];
                    item.Type = SettingsType.Page;
                    item.ParentDBId = wpageID;
                    if (ps.ContainsKey(item.Key))
                    {
                        item.SetValueFromDB(ps[item.Key].Value);
                        if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings key: {0} initialized.", item.Key),
                                SettingsTraceSwitch.Sw.Info);
                    }
                }
				Status = SettingsStatus.Loaded;
				// The cached dictionary is replaced by this instance, inserted again with a fresh
				// dependency on the web config file.
				ZenreNo.Settings.Cache.CurrentCache.Remove(CurrentCacheKey);
				CacheDependency td = new CacheDependency(PortalSettings.webConfigPath);
				ZenreNo.Settings.Cache.CurrentCache.Insert(CurrentCacheKey, this, td);
                return this;
            }
            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings BEG reading from DB pageID: {0}", wpageID),
                    SettingsTraceSwitch.Sw.Info);

            PagesDB pDB = new PagesDB();
            Dictionary<string, string> DBValues = new Dictionary<string, string>();

            SqlDataReader sqldr = null;
            try
            {
                sqldr = pDB.GetPageCustomSettings(wpageID);
                while (sqldr.Read())
                {
                    // Rows with an empty name or a DBNull value are skipped.
                    string key = (string)sqldr["SettingName"];
                    if (String.IsNullOrEmpty(key))
                        continue;
                    object val = sqldr["SettingValue"];
                    if (val == DBNull.Value)
                        continue;
                    string value = val.ToString();
                    key = key.ToUpper();
                    // Only keys already in this dictionary whose value differs are recorded. For
                    // example, with WIDTH holding "100", a row width=200 records WIDTH→"200",
                    // while width=100 or an unknown name records nothing.
                    if (ContainsKey(key) && !value.Equals(base[key].Value)) 
                    {
                        if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings pageID: {0}, key: {1}, val: {2}, old val:{3}", wpageID, key, value, base[key].Value),
                                SettingsTraceSwitch.Sw.Info);
                        base[key].Key = key;
                        DBValues.Add(key, value);
                    }
                }
                if (SettingsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings Inserting in cache pageID: {0}", wpageID),
                        SettingsTraceSwitch.Sw.Info);
                CacheDependency td = new CacheDependency(PortalSettings.webConfigPath);
                // This instance is cached before the database values are applied to the dependency
                // items.
                ZenreNo.Settings.Cache.CurrentCache.Insert(CurrentCacheKey, this, td);

                // next, run through the dependency list and set the values read from DB
                if (DBValues.Count > 0)
                {
                    // Items are matched by exact key against the upper-cased database names, so an
                    // item whose key is not upper-case gets no value.
                    for (int j = 0; j < DependencyList.Count; j++)
                    {
                        SettingItem item = DependencyList[j];
                        if (DBValues.ContainsKey(item.Key))
                            item.SetValueFromDB(DBValues[item.Key]);
                    }
                }

                Status = SettingsStatus.Loaded;
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[E]PageSettingsDictionary GetPageCustomSettings pageID: {0}, ex : {1}", wpageID, ex),
                        SettingsTraceSwitch.Sw.Info);
                // Rethrowing keeps the original stack trace. Status is then not set to Loaded.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the reader is closed either way.
                if (sqldr != null)
                    sqldr.Close();
            }
            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]PageSettingsDictionary GetPageCustomSettings END pageID: {0}, count:{1}", wpageID, Count),
                    SettingsTraceSwitch.Sw.Info);
            return this;
        }
    }
}
