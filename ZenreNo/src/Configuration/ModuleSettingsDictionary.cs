/*
 * Builds a module's settings by loading its user control from DesktopSrc and filling that
 * control's own settings dictionary from database rows, then optionally overlaying values from a
 * linked settings module. GetModuleSettings looks in the cache first; otherwise it loads the
 * control on a page and calls LoadModuleSettings on its BaseSettings. If ModuleSettingsID is
 * nonzero, it then calls LoadAndMergeDic, which follows the chain of linked modules and folds that
 * module's special setting groups in through Merge. Every database read ends in
 * ReadSettingsFromDB, which only updates keys the dictionary already holds and matches names
 * upper-cased. LoadModuleSettings caches a non-empty result under Cache.Key.ModuleSettings with a
 * dependency on the file at PortalSettings.webConfigPath, while group and user reads never touch
 * the cache.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using ZenreNo.UI.WebControls;
using ZenreNo.UI;
using System.Globalization;


namespace ZenreNo.Configuration
{
    /// <summary>
    /// Dictionary of module settings, loaded from the database and cached per module.
    /// </summary>
    public class ModuleSettingsDictionary : SettingsDictionary
    {
        #region static events

        /// <summary>
        /// Static, so a handler added here receives the event from every instance that calls
        /// OnModuleSettingsCreated.
        /// </summary>
        public static event ModuleSettingsCreatedEventHandler ModuleSettingsCreatedEvent;

        /// <summary>
        /// The null check makes raising the event a no-op when no handler is attached, instead of a
        /// NullReferenceException.
        /// </summary>
        public void OnModuleSettingsCreated(ModuleSettingsCreatedEventArgs e)
        {
            if (ModuleSettingsCreatedEvent != null)
                ModuleSettingsCreatedEvent(e);
        }
        #endregion

        /// <summary>
        /// Stores the item under the upper-cased key, the form ReadSettingsFromDB looks up; an item
        /// with Type None is stamped as a Module setting, and any other Type is kept.
        /// </summary>
        public override void AddUpper(string key, SettingItem value)
        {
            if(value.Type == SettingsType.None)
            value.Type = SettingsType.Module;
            this.Add(key.ToUpper(), value);
        }

        /// <summary>
        /// Unlike AddUpper, the item's own Key is used as given, without upper-casing.
        /// </summary>
        public override void AddSetting(SettingItem value)
        {
            if (value.Type == SettingsType.None)
            value.Type = SettingsType.Module;
            base.Add(value.Key, value);
        }

       
        /// <summary>
        /// Cache-first entry point: a cached dictionary for the module is returned as is, otherwise
        /// a new ADNPage is created only to host the module's control while its settings load.
        /// </summary>
        public static ModuleSettingsDictionary GetModuleSettings(int xmoduleID)
        {
            if (ZenreNo.Settings.Cache.CurrentCache.Exists(ZenreNo.Settings.Cache.Key.ModuleSettings(xmoduleID)))
            {
                if (SettingsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
            string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary GetModuleSettings found in cache ModuleID: {0}", xmoduleID), SettingsTraceSwitch.Sw.Info);

                return (ModuleSettingsDictionary)ZenreNo.Settings.Cache.CurrentCache.Get(ZenreNo.Settings.Cache.Key.ModuleSettings(xmoduleID));
            }
            else
            {
                // The overload's call to LoadModuleSettings caches the result when it holds any
                // items, so later calls take the branch above.
                return GetModuleSettings(xmoduleID, new ADNPage());
            }
        }
        /// <summary>
        /// Populate the module settings by instantiating the module and pulling in settings from the module class
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static ModuleSettingsDictionary GetModuleSettings(int ModuleID, ADNPage page)
        {

            if (SettingsTraceSwitch.Sw.TraceVerbose)
            {

            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                           "[V]ModuleSettingsDictionary GetModuleSettings BEG ModuleID: {0}, PageID: {1} ", ModuleID, page.PageID),
                           SettingsTraceSwitch.Sw.Info);
            }

            // Get Portal Configuration Information
            PortalSettings portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            //Gets the ModuleConfiguration for a particular module
            ModuleConfiguration ModuleConfig = portalSettings.GetModuleConfiguration(ModuleID);

             ModulesDB mcd = new ModulesDB();
             // When the portal settings carry no configuration for this module, one is built
             // directly from the module ID.
             if (ModuleConfig == null)
             {
                 ModuleConfig = new ModuleConfiguration(ModuleID);
             }

                // The path is the application root, a slash and DesktopSrc, e.g. root '/portal'
                // and DesktopSrc 'Modules/Html.ascx' give '/portal/Modules/Html.ascx'.
                string controlPath = Path.ApplicationRoot + "/"
                      + ModuleConfig.DesktopSrc;
                PortalModuleControl portalModule = null;
                try
                {
                    if (ModuleTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]ModuleSettingsDictionary GetModuleSettings LoadControl: {0}.", controlPath), ModuleTraceSwitch.Sw.Info);

                    // The control must derive from PortalModuleControl; a failed load or cast is
                    // traced and rethrown unchanged, so the caller sees the original exception.
                    portalModule = (PortalModuleControl)page.LoadControl(controlPath);
                    portalModule.ModuleBaseConfiguration = ModuleConfig;
                }
                catch (System.Exception ex)
                {

                    if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[E]ModuleSettingsDictionary GetModuleSettings ControlPath:{0}, ex: {1}", controlPath, ex), SettingsTraceSwitch.Sw.Info);

                    throw;

                }

                // Only a StdAuxPage records the loaded control in LoadedModules, keyed by module
                // ID.
                if (page is StdAuxPage)
                {
                    page.LoadedModules.Add(ModuleID, portalModule);
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                        "[V]ModuleSettingsDictionary GetModuleSettings Add module to Page.LoadedModules Count: {0}.", page.LoadedModules.Count), SettingsTraceSwitch.Sw.Info);
                }

            // Assign base settings to the portalModule
             portalModule.Settings = portalModule.BaseSettings;
            // load module settings
            ModuleSettingsDictionary settingsDictionary = portalModule.BaseSettings.LoadModuleSettings(ModuleID);
            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]ModuleSettingsDictionary GetModuleSettings Loaded ModuleID: {0}.", ModuleID), SettingsTraceSwitch.Sw.Info);

            //no linked settings module: nothing to merge
            if (ModuleConfig.ModuleSettingsID == 0)
            {
                if (SettingsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]ModuleSettingsDictionary GetModuleSettings END no merge.", SettingsTraceSwitch.Sw.Info);
                // ModuleSettingsID 0 means no linked settings module, so the module's own values
                // are final. The returned object is the control's BaseSettings itself, because
                // LoadModuleSettings returns this.
                return settingsDictionary;
            }
            //load settings from main module and merge
            settingsDictionary.LoadAndMergeDic(ModuleConfig, page);

            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]ModuleSettingsDictionary GetModuleSettings END.", SettingsTraceSwitch.Sw.Info);

            // The same dictionary is returned after the merge, now holding the linked module's
            // values wherever CouldOverride allowed them.
            return settingsDictionary;
        }

        /// <summary>
        /// Загрузить настройки связанного модуля и провести слияние
        /// </summary>
        /// <param name="moduleConf"></param>
        /// <param name="page"></param>
        public void LoadAndMergeDic(ModuleConfiguration moduleConf, ADNPage page)
        {
            // visitedIds holds every module already reached, so a cycle of links ends the walk
            // instead of looping forever.
            List<int> visitedIds = new List<int>();
            visitedIds.Add(moduleConf.ModuleID);
            // Follows ModuleSettingsID links until one is 0, points to its own module or to a
            // module already visited; the last configuration reached is the one merged. E.g. 5 to
            // 8, 8 to 12, 12 to 0: visited grows to 5, 8, 12 and module 12 is used; for 5 to 8 and
            // 8 back to 5, the walk stops at 8.
            while (moduleConf.ModuleSettingsID != 0 && moduleConf.ModuleID != moduleConf.ModuleSettingsID
                   && !visitedIds.Contains(moduleConf.ModuleSettingsID))
            {
                // Each step rebuilds the configuration from the linked ID, so DesktopSrc below
                // belongs to the last module reached.
                moduleConf = new ModuleConfiguration(moduleConf.ModuleSettingsID);
                visitedIds.Add(moduleConf.ModuleID);
            }


            string controlPath = Path.ApplicationRoot + "/" + moduleConf.DesktopSrc;
            PortalModuleControl portalModule = null;
            try
            {
                if (ModuleTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ModuleSettingsDictionary LoadAndMergeDic LoadControl: {0}.", controlPath), ModuleTraceSwitch.Sw.Info);

                // The linked module's control is loaded only to obtain its BaseSettings and is not
                // recorded in LoadedModules.
                portalModule = (PortalModuleControl)page.LoadControl(controlPath);
                portalModule.ModuleBaseConfiguration = moduleConf;
            }
            catch (System.Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]ModuleSettingsDictionary LoadAndMergeDic ControlPath:{0}, ex: {1}", controlPath, ex), SettingsTraceSwitch.Sw.Info);

                throw;
            }

            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ModuleSettingsDictionary LoadAndMergeDic END ModuleID: {0}.", moduleConf.ModuleID), SettingsTraceSwitch.Sw.Info);

            // LoadModuleSettingsGroup returns this, so moduleSettings is the control's
            // BaseSettings object. The next two calls read SPECIAL_SETTINGS1 and SPECIAL_SETTINGS2
            // rows into that same object, so the merge sees values for all three groups plus every
            // other item BaseSettings holds.
            ModuleSettingsDictionary moduleSettings = portalModule.BaseSettings.LoadModuleSettingsGroup(moduleConf.ModuleID, SettingItemGroup.MODULE_SPECIAL_SETTINGS);

            portalModule.BaseSettings.LoadModuleSettingsGroup(moduleConf.ModuleID, SettingItemGroup.MODULE_SPECIAL_SETTINGS1);
            portalModule.BaseSettings.LoadModuleSettingsGroup(moduleConf.ModuleID, SettingItemGroup.MODULE_SPECIAL_SETTINGS2);

            // useGroup false merges every entry regardless of group, and replaced entries keep
            // this dictionary's Group and Order.
            int mergedCnt = this.Merge(moduleSettings, SettingItemGroup.NONE, false);
            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ModuleSettingsDictionary LoadAndMergeDic END Merged: {0}.", mergedCnt), SettingsTraceSwitch.Sw.Info);
        }


       

        /// <summary>
        /// Loads module settings for module
        /// </summary>
        /// <param name="xmoduleID">Module ID </param>
        /// 
        public ModuleSettingsDictionary LoadModuleSettings(int xmoduleID)
        {
            // Status stays Loading if the database read throws, because the exception is rethrown
            // before Status is set to Loaded.
            Status = SettingsStatus.Loading;

            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[V]ModuleSettingsDictionary LoadModuleSettings BEG count: {0}.", Count), SettingsTraceSwitch.Sw.Info);


            string cacheKey = Cache.Key.ModuleSettings(xmoduleID);

            // Cache hit: values from the cached dictionary are copied into this instance's items,
            // then this instance replaces the cached one.
            if (Cache.CurrentCache.Exists(cacheKey))
            {
                ModuleSettingsDictionary cachedSettings = (ModuleSettingsDictionary)Cache.CurrentCache.Get(cacheKey);
                if (SettingsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
            string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary LoadModuleSettings Found in cache count: {0}", cachedSettings.Count), SettingsTraceSwitch.Sw.Info);

                // Values are applied in the order CreateDependencyList returns; items whose key is
                // absent from the cached dictionary keep their current value.
                List<SettingItem> _itemsDependency = CreateDependencyList();
                for (int i = 0; i < _itemsDependency.Count; i++)
                {
                    SettingItem _item = _itemsDependency[i];
                    _item.Type = SettingsType.Module;
                    _item.ParentDBId = xmoduleID;

                    if (cachedSettings.ContainsKey(_item.Key))
                    {
                        _item.SetValueFromDB(cachedSettings[_item.Key].Value);
                        if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]ModuleSettingsDictionary LoadModuleSettings key: {0} initialized.", _item.Key), SettingsTraceSwitch.Sw.Info);

                    }
                }

                Status = SettingsStatus.Loaded;

                // The old entry is removed and this object inserted under the same key, again with
                // a CacheDependency on the file at PortalSettings.webConfigPath.
                ZenreNo.Settings.Cache.CurrentCache.Remove(cacheKey);
                System.Web.Caching.CacheDependency _dependency = new System.Web.Caching.CacheDependency(PortalSettings.webConfigPath);
                ZenreNo.Settings.Cache.CurrentCache.Insert(cacheKey, this, _dependency);

                return this;
            }

            ModulesDB mcd = new ModulesDB();
            SqlDataReader dr = null;
            try
            {
              
                // Cache miss: the module's rows are read into existing keys, then every item is
                // stamped as a Module setting belonging to xmoduleID.
                dr = mcd.GetModuleSettings(xmoduleID);

                ReadSettingsFromDB(dr);

                foreach (KeyValuePair<string, SettingItem> pair in (ModuleSettingsDictionary)this)
                {
                    SettingItem _item = pair.Value;
                    _item.Type = SettingsType.Module;
                    _item.ParentDBId = xmoduleID;
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary LoadModuleSettings key: {0}, xmoduleID: {1}", pair.Key, xmoduleID), SettingsTraceSwitch.Sw.Info);
                }
            }
            catch (System.Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture,
            "[E]ModuleSettingsDictionary LoadModuleSettings ex : {0}", ex), SettingsTraceSwitch.Sw.Info);

                throw;
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            Status = SettingsStatus.Loaded;

            // An empty dictionary is not cached, so the next call for this module reads the
            // database again.
            if (Count > 0)
            {
                System.Web.Caching.CacheDependency dependency = new System.Web.Caching.CacheDependency(PortalSettings.webConfigPath);
                ZenreNo.Settings.Cache.CurrentCache.Insert(cacheKey, this, dependency);
            }

            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[V]ModuleSettingsDictionary LoadModuleSettings END count: {0}.", Count), SettingsTraceSwitch.Sw.Info);

            return this;
        }


        /// <summary>
        /// Loads module settings of one group for module
        /// </summary>
        /// <param name="xmoduleID">Module ID </param>
        /// 
        public ModuleSettingsDictionary LoadModuleSettingsGroup(int xmoduleID, SettingItemGroup Group)
        {

            // Unlike LoadModuleSettings, this neither consults nor fills the cache and leaves
            // Status untouched.
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[V]ModuleSettingsDictionary LoadModuleSettingsGroup BEG count: {0}, Group : {1}.", Count, Group), SettingsTraceSwitch.Sw.Info);


            ModulesDB mcd = new ModulesDB();
            SqlDataReader dr = null;
            try
            {
                dr = mcd.GetModuleSettingsGroup(xmoduleID, Group);

                ReadSettingsFromDB(dr);

                foreach (KeyValuePair<string, SettingItem> pair in (ModuleSettingsDictionary)this)
                {
                    SettingItem _item = pair.Value;

                    // Only items whose Group equals the requested group are re-stamped; items of
                    // other groups keep their Type and ParentDBId.
                    if (_item.Group == Group)
                    {
                        _item.Type = SettingsType.Module;
                        _item.ParentDBId = xmoduleID;
                        if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary LoadModuleSettingsGroup key: {0}, xmoduleID: {1}", pair.Key, xmoduleID), SettingsTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture,
            "[E]ModuleSettingsDictionary LoadModuleSettingsGroup ex : {0}", ex), SettingsTraceSwitch.Sw.Info);

                throw;
            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[V]ModuleSettingsDictionary LoadModuleSettingsGroup END count: {0}.", Count), SettingsTraceSwitch.Sw.Info);

            return this;
        }

        /// <summary>
        /// Copies entries from dic into this dictionary and returns how many were added or
        /// replaced. With useGroup false every entry is considered; with useGroup true only those
        /// whose Group equals Group. An existing entry with CouldOverride false is never replaced.
        /// Example: this holds A (CouldOverride false) and B (Group G1, Order 3, CouldOverride
        /// true), and dic holds A, B and C with useGroup false. A is skipped, B replaces the old B
        /// but takes G1 and 3, C is added, and 2 is returned.
        /// </summary>
        public int Merge(ModuleSettingsDictionary dic, SettingItemGroup Group, bool useGroup)
        {
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "[V]ModuleSettingsDictionary Merge BEG Group: {0}, useGroup: {1}.", Group, useGroup), SettingsTraceSwitch.Sw.Info);

            int cnt = 0;


            foreach (KeyValuePair<string, SettingItem> pair in dic)
            {
                SettingItem value = pair.Value;
                if (!useGroup || value.Group == Group)
                {
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary Merge found Key: '{0}', Value: '{1}'", value.Key, value.Value), SettingsTraceSwitch.Sw.Info);

                    // A key missing from this dictionary is always accepted, since the
                    // CouldOverride check applies only to an existing entry.
                    if (this.ContainsKey(pair.Key) && !(this[pair.Key]).CouldOverride)
                    {
                        if (SettingsTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary Merge Couldn't override Key: '{0}'.", value.Key), SettingsTraceSwitch.Sw.Info);

                        continue;
                    }
                    // Keeps the replaced item's Group and Order; with useGroup true the incoming
                    // item's Group and Order are kept as they are.
                    if (!useGroup && this.ContainsKey(pair.Key))
                    {
                        SettingItem item = this[pair.Key];
                        value.Group = item.Group;
                        value.Order = item.Order;
                    }
                    this[pair.Key] = value;
                    cnt = cnt + 1;
                }
            }

            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]ModuleSettingsDictionary Merge END Cnt: {0}.", cnt), SettingsTraceSwitch.Sw.Info);
            return cnt;
        }

        /// <summary>
        /// Populate dictionary with config rows from module settings table
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public void ReadSettingsFromDB(SqlDataReader dr)
        {
            // Reads SettingName, SettingValue and ModuleID from each row but only updates keys
            // this dictionary already holds. Rows with an empty name or a DBNull value are
            // skipped, and names present in the data but not here are only traced. Example: with
            // WIDTH holding '100' and no TITLE, rows ('Width','250') and ('Title','Hi') give cnt 2
            // and one change, WIDTH to '250'.
            int cnt = 0;
            // Collects the upper-cased key and new value of each changed item so values are
            // applied after the loop, not row by row. Two rows with the same upper-cased name and
            // a changed value make Add throw ArgumentException.
            Dictionary<string, string> dic_cnt = new Dictionary<string, string>();
            while (dr.Read())
            {
                cnt++;
                string key = (string)dr["SettingName"];
                if (!string.IsNullOrEmpty(key))
                {
                    object _dr_value = dr["SettingValue"];
                    if (_dr_value != System.DBNull.Value)
                    {
                        int _xmoduleID = (int)dr["ModuleID"];
                        string newValue = _dr_value.ToString();

                        // Names are matched upper-cased, so 'Width' and 'WIDTH' from the database
                        // reach the same item.
                        key = key.ToUpper();
                        bool containsKey = this.ContainsKey(key);

                        if (containsKey)
                        {
                            var item = this[key];
                            // An unchanged value is neither recorded nor passed to SetValueFromDB
                            // again.
                            if (!newValue.Equals(item.Value))
                            {
                                if (SettingsTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]ModuleSettingsDictionary ReadSettingsFromDB key: {0}, val: {1}, old val:{2}", key, newValue, item.Value), SettingsTraceSwitch.Sw.Info);

                                item.ParentDBId = _xmoduleID;
                                // Key is rewritten to the upper-cased form so the item.Key lookup
                                // in dic_cnt after the loop finds it.
                                item.Key = key;
                                dic_cnt.Add(key, newValue);
                            }
                        }
                        // A key read from the database but absent here is never added to this
                        // dictionary.
                        if (!containsKey && SettingsTraceSwitch.Sw.TraceVerbose)
                        {
                                Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture,
                    "[V]ModuleSettingsDictionary ReadSettingsFromDB KEY FOUND IN DB BUT NOT IN baseSettings key: {0}, val: {1}", key, newValue), SettingsTraceSwitch.Sw.Info);
                            continue;
                        }
                    }
                }
            }

            // New values are applied in the order CreateDependencyList returns, not the order the
            // rows arrived; when nothing changed, this step is skipped.
            if (dic_cnt.Count > 0)
            {
                List<SettingItem> _itemsDependency = CreateDependencyList();
                for (int i = 0; i < _itemsDependency.Count; i++)
                {
                    var item = _itemsDependency[i];
                    if (dic_cnt.ContainsKey(item.Key))
                    {
                        item.SetValueFromDB(dic_cnt[item.Key]);
                    }
                }
            }
            if (SettingsTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(
                string.Format(CultureInfo.InvariantCulture,
        "[V]ModuleSettingsDictionary ReadSettingsFromDB read from db cnt: {0}, changed: {1}", cnt, dic_cnt.Count), SettingsTraceSwitch.Sw.Info);
        }
        /// <summary>
        /// Loads the module's control from its DesktopSrc and fills that control's
        /// CustomizedUserSettings with the values saved for userID.
        /// </summary>
        public static ModuleSettingsDictionary GetModuleUserSettings(int moduleID, Guid userID, Page page)
        {

            // If the configuration query returns no row, controlPath stays as the application root
            // followed by '/'.
            string controlPath = Path.ApplicationRoot + "/";
            SqlDataReader dr = null;
            try
            {
                dr = new ModulesDB().GetModuleConfigurationForModule(moduleID);

            if (dr.Read())
            {
                    controlPath += dr["DesktopSrc"].ToString();

            }
            }
           
            catch (System.Exception ex)
            {
                if (GlobalTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]ModuleSettingsDictionary GetModuleUserSettings moduleID: {0}, ex: {1}"
                            , moduleID, ex), GlobalTraceSwitch.Sw.Info);

                throw;
            }
            finally
            {
                // IsClosed is checked so a reader that is already closed is not closed again.
                if (dr != null && !dr.IsClosed)
                    dr.Close();
            }
            PortalModuleControlCustom portalModule = null;
            try
            {
                if (ModuleTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ModuleSettingsDictionary GetModuleUserSettings LoadControl : {0}.", controlPath), ModuleTraceSwitch.Sw.Info);

                // The control must be a PortalModuleControlCustom; a failure is rethrown as a new
                // Exception naming the path, with the original as InnerException.
                portalModule = (PortalModuleControlCustom)page.LoadControl(controlPath);
            }
            catch (System.Exception loadControlEx)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]ModuleSettingsDictionary GetModuleUserSettings ControlPath: {0}, ex: {1}", controlPath, loadControlEx), SettingsTraceSwitch.Sw.Info);

                throw new System.Exception(
                     "ModuleConfigurationCustom GetModuleUserSettings there was a problem loading: '"
                    + controlPath + "'", loadControlEx);
            }

            // The returned dictionary is the loaded control's CustomizedUserSettings, filled with
            // the user's saved values.
            return portalModule.CustomizedUserSettings.LoadModuleUserSettings(moduleID, userID);

        }

        /// <summary>
        /// Fills existing keys from the user's saved rows through ReadSettingsFromDB; it does not
        /// re-stamp Type, touch the cache or change Status, and returns this.
        /// </summary>
        public ModuleSettingsDictionary LoadModuleUserSettings(int moduleID, Guid userID)
        {
            ModulesDB mcd = new ModulesDB();
            SqlDataReader dr = null;

            try
            {
                dr = mcd.GetModuleUserSettings(moduleID, userID);

                ReadSettingsFromDB(dr);
            }
            catch (System.Exception ex)
            {
                if (GlobalTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[E]ModuleSettingsDictionary LoadModuleUserSettings moduleID: {0}, ex: {1}"
                    , moduleID, ex), GlobalTraceSwitch.Sw.Info);

                throw;
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                    dr.Close();
            }
            return this;
        }
    }
}
