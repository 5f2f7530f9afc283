/*
 * Provides static helpers around the ASP.NET application cache. Remove asks a remote utilities web
 * service, found through the current portal's settings, to drop a key. MakeCacheTb copies every
 * local HttpRuntime.Cache entry into a DataTable for display. Both write verbose trace lines
 * through CacheManagerTrace.Sw, under its Info category, when its warning level is on. Remove
 * needs HttpContext.Current and a PortalSettings object stored in the request's Items; MakeCacheTb
 * reads the cache directly and needs no request.
 */
namespace ZenreNo.Helpers
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using System.Web;
    using System.Collections;
    using System.Collections.Generic;
    using ZenreNo.Configuration;
    using ZenreNo.Configuration.Settings;
    using ZenreNo.Country;
    using ZenreNo.CRMWrapper;
    using ZenreNo.Design;
    using ZenreNo.Diagnostics;
    using ZenreNo.Settings;

    /// <summary>
    /// The CacheHelper class is a proxy that masks the thread synchronization 
    /// when accessing to global cache 
    /// Anyway some methods need to be adapted to access the specified domain
    /// </summary>
    public class CacheHelper
    {
        #region Public Methods
        /// <summary>
        /// Remove a specified key from cache 
        /// </summary>
        /// <param name="key">Item key to be removed</param>
        /// <param name="RemoveAll">True to recursively remove all sub items, like a CRM.</param>
        public static void Remove(string key, bool RemoveAll)
        {
            // The BEG and END lines are written only when the switch's warning level is enabled,
            // even though they are tagged [V].
            if (CacheManagerTrace.Sw.TraceWarning)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CacheHelper Remove BEG key: {0}, RemoveAll: {1}.",
                            key, RemoveAll),
                    CacheManagerTrace.Sw.Info);
            }

            // Outside a web request there are no portal settings to read, so the removal is
            // skipped silently. The same happens when the portal's SITESETTINGS_USE_CACHEMANAGER
            // setting converts to false.
            if (HttpContext.Current == null) return;
            // PortalSettings must already be stored in the request's Items under this key. Its
            // CustomSettings supply both the on/off flag and the service URL.
            PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            if (!ps.CustomSettings["SITESETTINGS_USE_CACHEMANAGER"].ToBool())
                return;

            try
            {
                // The remote service is reached through a proxy whose URL is the public site URL
                // setting, with surrounding whitespace trimmed, followed by
                // /services/utilities.asmx. For a setting of " site " the target becomes
                // "site/services/utilities.asmx".
                ZenreNo.Utilities.Utilities s = new ZenreNo.Utilities.Utilities();
                string url = ps.CustomSettings["SITESETTINGS_PUBLICSITE_URL"].ToString().Trim() +
                             "/services/utilities.asmx";
                if (CacheManagerTrace.Sw.TraceWarning)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CacheHelper Remove url: {0}, NetworkCredentials: '{1}'.",
                        url, CredentialCache.DefaultNetworkCredentials == null
                                               ? string.Empty
                                               : CredentialCache.DefaultNetworkCredentials.UserName),
                    CacheManagerTrace.Sw.Info);
                }
                s.Url = url;
                // The proxy authenticates with the process's default credentials. The remote
                // Remove receives Config.CacheHandShake together with the key and the unchanged
                // RemoveAll flag.
                s.Credentials = CredentialCache.DefaultCredentials;
                s.Remove(Config.CacheHandShake, key, RemoveAll);
            }
            catch (Exception ex)
            {
                // Any exception from building the URL or calling the service ends here. It is
                // traced at error level and not rethrown, so callers cannot tell whether the
                // removal happened.
                if (CacheManagerTrace.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[E]CacheHelper Remove ex: {0}.", ex),
                        CacheManagerTrace.Sw.Info);
                }
            }

            if (CacheManagerTrace.Sw.TraceWarning)
            {
                Trace.WriteLine("[V]CacheHelper Remove END.", CacheManagerTrace.Sw.Info);
            }
        }

        #endregion

        /// <summary>
        /// Builds a snapshot table with one row per cache entry. Each row holds the Key, an Area
        /// (Global, CRM or Portal), the runtime type name, a Size whose meaning depends on the
        /// value type, and a short text Value. ShowDetail switches several branches from a count
        /// summary to a full listing of their items.
        /// </summary>
        public static DataTable MakeCacheTb(bool ShowDetail)
        {
            if (CacheManagerTrace.Sw.TraceWarning)
            {
                Trace.WriteLine("[V]CacheHelper MakeCacheTb BEG.",
                                CacheManagerTrace.Sw.Info);
            }
            var cacheTb = new DataTable("CacheTb");
            var keyColumn = cacheTb.Columns.Add("Key", typeof(string));
            cacheTb.Columns.Add("Area", typeof(string));
            cacheTb.Columns.Add("Type", typeof(string));
            cacheTb.Columns.Add("Size", typeof(int));
            cacheTb.Columns.Add("Value", typeof(string));
            // Key is the primary key. Cache keys are unique strings, so adding one row per entry
            // does not collide.
            cacheTb.PrimaryKey = new DataColumn[] { keyColumn };

            if (CacheManagerTrace.Sw.TraceWarning)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]CacheHelper MakeCacheTb Count: {0}.", 
                                HttpRuntime.Cache.Count),
                                CacheManagerTrace.Sw.Info);
            }
            // Each entry starts with Area set to Global. The type branches below are tested in
            // order, and the first match fills Size and Value; several of them also overwrite
            // Area.
            foreach (DictionaryEntry entry in HttpRuntime.Cache)
            {
                DataRow entryRow = cacheTb.NewRow();
                string key = (string)entry.Key;
                entryRow["Key"] = key;
                // HttpRuntime.Cache does not hold null values, so GetType always has an object to
                // work on here.
                Type type = entry.Value.GetType();
                entryRow["Type"] = type.Name;
                entryRow["Area"] = "Global";
                if (CacheManagerTrace.Sw.TraceWarning)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[V]CacheHelper MakeCacheTb Type : {0}.",
                                    type.Name),
                                    CacheManagerTrace.Sw.Info);
                }

                // Keys containing this text are marked CRM before the type checks. A later branch
                // that sets Area to Portal replaces that mark; for example, such a key holding a
                // DataTable ends up as Portal.
                if (key.IndexOf("CRM_CurrentOganization") != -1)
                {
                    entryRow["Area"] = "CRM";
                }

                if (entry.Value is string)
                {
                    // Strings report their character count and show at most their first 200
                    // characters. A 500-character string gets Size 500 and a 200-character Value.
                    int size = ((string)entry.Value).Length;
                    entryRow["Size"] = size;
                    entryRow["Value"] = size > 200 ? ((string)entry.Value).Substring(0, 200) : (string)entry.Value;
                }
                else if (entry.Value is int)
                {
                    // Int values get the fixed Size 2 rather than a measured one.
                    int size = 2;
                    entryRow["Size"] = size;
                    entryRow["Value"] = entry.Value.ToString();
                }
                else if (entry.Value is PageStripDetails)
                {
                    // Single portal objects use Size 1 and a one-line summary of their fields.
                    entryRow["Area"] = "Portal";
                    var psd = entry.Value as PageStripDetails;
                    entryRow["Size"] = 1;
                    entryRow["Value"] = string.Format("ID: {0}, PageName: {1}, Flags: {2}, ParentPageID: {3}, PortalID: {4}, UrlName: {5}.",
                                                psd.PageID, psd.PageName, psd.Flags, psd.ParentPageID, psd.PortalID, psd.UrlName);
                }
                else if (entry.Value is ModulesLayout)
                {
                    entryRow["Area"] = "Portal";
                    var ml = entry.Value as ModulesLayout;
                    entryRow["Size"] = 1;
                    entryRow["Value"] = string.Format("ModulesLayout Name: {0}, FileName: {1}, ThemeParts: {2}.",
                                                ml.Name, ml.ModulesLayoutFileName, ml.ThemeParts.Count);
                }
                else if (entry.Value is DataTable)
                {
                    entryRow["Area"] = "Portal";
                    var dt = entry.Value as DataTable;
                    // For a DataTable, Size is its row count and Value gives the table name and
                    // its column count. A table named Pages with 6 columns shows "Pages Columns:
                    // 6".
                    entryRow["Size"] = dt.Rows.Count;
                    entryRow["Value"] = string.Format("{0} Columns: {1}", dt.TableName, dt.Columns.Count);
                }
                else if (entry.Value is Dictionary<string, string>)
                {
                    entryRow["Area"] = "Portal";
                    var dict = entry.Value as Dictionary<string, string>;
                    entryRow["Size"] = dict.Count;
                    var sb = new StringBuilder();
                    // With ShowDetail, every key/value pair is listed, each followed by <br /> so
                    // it lands on its own line when the Value is rendered as HTML. Otherwise only
                    // the count is shown.
                    if (ShowDetail)
                    {
                        foreach (var item in dict.Keys)
                        {
                            sb.AppendFormat("{0}: {1},<br />", item, dict[item]);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("Count: {0}", dict.Count);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is Hashtable)
                {
                    entryRow["Area"] = "Portal";
                    var dict = entry.Value as Hashtable;
                    entryRow["Size"] = dict.Count;
                    var sb = new StringBuilder();
                    if (ShowDetail)
                    {
                        foreach (DictionaryEntry item in dict)
                        {
                            sb.AppendFormat("{0}: {1},<br />", item.Key, item.Value);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("Count: {0}", dict.Count);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is PageStripDetailsList)
                {
                    entryRow["Area"] = "Portal";
                    var dict = entry.Value as PageStripDetailsList;
                    entryRow["Size"] = dict.Count;
                    var sb = new StringBuilder();
                    // Page lists are always enumerated. ShowDetail only chooses between full field
                    // listings and short "ID-PageName, " pairs.
                    foreach (PageStripDetails item in dict)
                    {
                        if (ShowDetail)
                        {
                            sb.AppendFormat("ID: {0}, PageName: {1}, Flags: {2}, ParentPageID: {3}, PortalID: {4}, UrlName: {5},<br />",
                                                item.PageID, item.PageName, item.Flags, item.ParentPageID, item.PortalID, item.UrlName);
                        }
                        else
                        {
                            sb.AppendFormat("{0}-{1}, ",
                                                item.PageID, item.PageName);
                        }
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is string[])
                {
                    entryRow["Area"] = "Portal";
                    var array = entry.Value as string[];
                    entryRow["Size"] = array.Length;
                    var sb = new StringBuilder();
                    foreach (var item in array)
                    {
                        sb.AppendFormat("{0}, ", item);
                    }
                    // Drops the final ", " separator: for {"a","b"} the builder holds "a, b, " and
                    // becomes "a, b". An empty array leaves the builder empty, so the trim is
                    // skipped.
                    if (sb.Length > 2)
                    {
                        sb.Remove(sb.Length - 2, 2);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is CountryInfo[])
                {
                    entryRow["Area"] = "Portal";
                    var ci = entry.Value as CountryInfo[];
                    entryRow["Size"] = ci.Length;
                    var sb = new StringBuilder();
                    if (ShowDetail)
                    {
                        foreach (var item in ci)
                        {
                            sb.AppendFormat("{0}: {1} - {2},<br />", item.EnglishName, item.CountryCode,
                                item.TwoLetterISOCountryName);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("Count: {0}.", ci.Length);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is ArrayList)
                {
                    entryRow["Area"] = "Portal";
                    var al = entry.Value as ArrayList;
                    entryRow["Size"] = al.Count;
                    var sb = new StringBuilder();
                    // Items are named according to their known type, and anything else falls back
                    // to ToString. Strings are prefixed "string:", and MasterListItem also adds
                    // its WebPath.
                    foreach (var item in al)
                    {
                        if (item is string)
                            sb.AppendFormat("string: {0}, ", item as string);
                        else if (item is NameListItem)
                            sb.AppendFormat("{0}, ", (item as NameListItem).Name);
                        else if (item is ModulesLayoutItem)
                            sb.AppendFormat("{0}, ", (item as ModulesLayoutItem).Name);
                        else if (item is LayoutItem)
                            sb.AppendFormat("{0}, ", (item as LayoutItem).Name);
                        else if (item is MasterListItem)
                            sb.AppendFormat("{0}-{1}, ", (item as MasterListItem).Name, (item as MasterListItem).WebPath);
                        else
                            sb.AppendFormat("{0}, ", item.ToString());
                    }
                    if (sb.Length > 2)
                    {
                        sb.Remove(sb.Length - 2, 2);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is PortalSettingsDictionary)
                {
                    entryRow["Area"] = "Portal";
                    var settings = entry.Value as PortalSettingsDictionary;
                    entryRow["Size"] = settings.Count;
                    var sb = new StringBuilder();
                    if (ShowDetail)
                    {
                        foreach (SettingItem item in settings.Values)
                        {
                            sb.AppendFormat("{0}: {1},<br />", item.Key, item.Value);
                        }
                    }
                    else
                    {
                        // The three settings-dictionary summaries show the count and the
                        // dictionary's ADNCreationDate converted to local time.
                        sb.AppendFormat("Count: {0}, Created on {1}.",
                                        settings.Count, settings.ADNCreationDate.ToLocalTime());
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is PageSettingsDictionary)
                {
                    entryRow["Area"] = "Portal";
                    var settings = entry.Value as PageSettingsDictionary;
                    entryRow["Size"] = settings.Count;
                    var sb = new StringBuilder();
                    if (ShowDetail)
                    {
                        foreach (SettingItem item in settings.Values)
                        {
                            sb.AppendFormat("{0}: {1},<br />", item.Key, item.Value);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("Count: {0}, Created on {1}.",
                                        settings.Count, settings.ADNCreationDate.ToLocalTime());
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is ModuleSettingsDictionary)
                {
                    entryRow["Area"] = "Portal";
                    var settings = entry.Value as ModuleSettingsDictionary;
                    entryRow["Size"] = settings.Count;
                    var sb = new StringBuilder();
                    if (ShowDetail)
                    {
                        foreach (SettingItem item in settings.Values)
                        {
                            sb.AppendFormat("{0}: {1},<br />", item.Key, item.Value);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("Count: {0}, Created on {1}.",
                                        settings.Count, settings.ADNCreationDate.ToLocalTime());
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is DynEntity)
                {
                    entryRow["Area"] = "CRM";
                    var entity = entry.Value as DynEntity;
                    // A CRM entity's Size is the number of entries in its property dictionary. The
                    // primary field is appended only when the entity reports one.
                    var size = entity.dicProperty.Count;
                    entryRow["Size"] = size;
                    var sb = new StringBuilder();
                    sb.AppendFormat("EntityName: {0}, Created: {1}", entity.SchemaName,
                                        entity.ADNCreationDate.ToLocalTime());
                    if (entity.HasPrimaryField)
                    {
                        sb.AppendFormat("<br />{0}: {1}, ", entity.PrimaryFieldName, entity.PrimaryFieldStringValue);
                    }
                    entryRow["Value"] = sb.ToString();
                    if (CacheManagerTrace.Sw.TraceWarning)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                        "[V]CacheHelper MakeCacheTb DynEntity : {0}.", sb.ToString()),
                                            CacheManagerTrace.Sw.Info);
                    }
                }
                else if (entry.Value is SortedList<string, InternalAttributeMetadata>)
                {
                    entryRow["Area"] = "CRM";
                    var aMetadata = entry.Value as SortedList<string, InternalAttributeMetadata>;
                    int size = aMetadata.Count;
                    entryRow["Size"] = size;
                    var sb = new StringBuilder();
                    sb.AppendFormat("Count: {0}.", aMetadata.Count);
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is CRMFieldDescList)
                {
                    entryRow["Area"] = "CRM";
                    var settings = entry.Value as CRMFieldDescList;
                    entryRow["Size"] = settings.Count;
                    var sb = new StringBuilder();
                    foreach (CRMLocFieldDesc item in settings.Values)
                    {
                        sb.AppendFormat("{0}: {1},<br />", item.FieldId, item.Fieldname);
                    }
                    // Removes the trailing ",<br />", which is 7 characters long, so the test
                    // requires at least 7. For example, "1: Name,<br />" becomes "1: Name".
                    if (sb.Length > 6)
                    {
                        sb.Remove(sb.Length - 7, 7);
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is InternalBusinessEntityArray)
                {
                    entryRow["Area"] = "CRM";
                    var array = entry.Value as InternalBusinessEntityArray;
                    var sb = new StringBuilder();
                    int count = 0;
                    // The entity array is walked through a callback that records the content type
                    // of the first entity it receives and counts every call. The callback returns
                    // true each time, and Size becomes the number of calls made.
                    ZenreNo.Security.PortalSecurity.Wrapper.Util.ExecForEachBusinessEntity(array,
                        delegate(InternalBusinessEntity be)
                        {
                            if (count == 0)
                            {
                                sb.AppendFormat("Type: {0}.", be.Content.GetType().Name);
                            }
                            count++;
                            return true;
                        }
                        );
                    entryRow["Size"] = count;
                    entryRow["Value"] = sb.ToString();
                }
                else if (entry.Value is object[])
                {
                    // string[] and CountryInfo[] values also match object[] through array
                    // covariance. They reach their own branches only because those are tested
                    // earlier, so those checks must stay ahead of this one.
                    entryRow["Area"] = "CRM";
                    var array = entry.Value as object[];
                    var size = array.Length;
                    entryRow["Size"] = size;
                    var sb = new StringBuilder();
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] is List<InternalRelationMetadata>)
                        {
                            var relDesc = array[i] as List<InternalRelationMetadata>;
                            // Relation lists and ArrayLists are shown as "count-first item". The
                            // second part is empty when the list has no elements, so an empty list
                            // gives "0-, ".
                            sb.AppendFormat("{0}-{1}, ",
                                    relDesc.Count,
                                    relDesc.Count > 0 ? relDesc[0].Content.ToString() : string.Empty);
                        }
                        else if (array[i] is ArrayList)
                        {
                            var aList = array[i] as ArrayList;
                            sb.AppendFormat("{0}-{1}, ",
                                    aList.Count,
                                    aList.Count > 0 ? aList[0].ToString() : string.Empty);
                        }
                        else if (array[i] is string)
                        {
                            // String elements are labelled Timestamp. Any other element is written
                            // through its ToString after a Type label.
                            sb.AppendFormat("Timestamp: {0} ,", array[i]);
                        }
                        else
                        {
                            sb.AppendFormat("Type: {0} ,", array[i]);
                        }
                    }
                    entryRow["Value"] = sb.ToString();
                }
                else if (type.IsArray)
                {
                    // Get Rank (number of Dimentions)
                    int rank = type.GetArrayRank();
                    // Find Type of Items
                    Type ElementsType = type.GetElementType();
                    // Arrays that reach this branch get Size and Value only when their element
                    // type is string, with the first element used as Value. Other element types
                    // leave both columns DBNull.
                    if (ElementsType == typeof(string))
                    {
                        entryRow["Size"] = ((string[])entry.Value).Length;
                        entryRow["Value"] = ((string[])entry.Value)[0];
                    }
                }
                else
                {
                    // Anything unrecognized gets Size -1, and its ToString is cut to 200
                    // characters.
                    var objString = entry.Value.ToString();
                    entryRow["Size"] = -1;
                    entryRow["Value"] = objString.Length > 200 ? objString.Substring(0, 200) : objString;
                }

                cacheTb.Rows.Add(entryRow);
            }

            if (CacheManagerTrace.Sw.TraceWarning)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]CacheHelper MakeCacheTb END Rows.Count: {0}.",
                                cacheTb.Rows.Count),
                                CacheManagerTrace.Sw.Info);
            }
            return cacheTb;
        }
    }
}
