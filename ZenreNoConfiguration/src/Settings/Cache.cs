/*
 * Thin static layer over the ASP.NET runtime cache with fixed absolute lifetimes and prefix-built
 * keys for portal data. Entries expire at a fixed UTC time (10 minutes, 60 minutes or 24 hours),
 * not on a sliding window, and the dependency overloads attach a CacheDependency so entries can be
 * dropped together. Page-tree entries share one marker key: GlobalPagesDependency creates the
 * marker if needed and returns a dependency on it, and RemoveGlobalPagesCacheKey deletes it,
 * evicting every entry inserted with such a dependency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;

namespace ZenreNo.Settings
{
    /// <summary>
    /// The application cache (HttpRuntime.Cache, so it also works outside a request).
    /// </summary>
    public static class Cache
    {
        public static class CurrentCache
        {
            public static bool Exists(string key) { return HttpRuntime.Cache[key] != null; }
            public static object Get(string key) { return HttpRuntime.Cache[key]; }
            public static void Insert(string key, object obj) { InsertMinutes(key, obj, 10); }
            public static void InsertLong(string key, object obj) { InsertMinutes(key, obj, 60); }
            public static void InsertMinutes(string key, object obj, int minutes)
            {
                // Insert replaces any entry under the same key; expiry is absolute from UtcNow,
                // e.g. 10 minutes at 12:00 UTC drops the entry at 12:10 however often it is read.
                HttpRuntime.Cache.Insert(key, obj, null, DateTime.UtcNow.AddMinutes(minutes), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            public static void Remove(string key) { HttpRuntime.Cache.Remove(key); }
            /// <summary>Removes every entry whose key starts with prefix.</summary>
            public static void RemoveAll(string prefix)
            {
                // Matching keys are collected first and removed in a second loop, so the cache is
                // not changed while it is enumerated; matching is ordinal and case-sensitive.
                List<string> keys = new List<string>();
                foreach (DictionaryEntry e in HttpRuntime.Cache)
                {
                    string k = (string)e.Key;
                    if (k.StartsWith(prefix, StringComparison.Ordinal)) keys.Add(k);
                }
                foreach (string k in keys) HttpRuntime.Cache.Remove(k);
            }
            // Portal core (ZenreNo): inserts with a dependency, and the global pages key that every
            // page-tree entry depends on.
            public static void Insert(string key, object obj, CacheDependency dep) { HttpRuntime.Cache.Insert(key, obj, dep, DateTime.UtcNow.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration); }
            public static void InsertLong(string key, object obj, CacheDependency dep) { HttpRuntime.Cache.Insert(key, obj, dep, DateTime.UtcNow.AddMinutes(60), System.Web.Caching.Cache.NoSlidingExpiration); }
            /// <summary>
            /// 24 hours, for entries that otherwise go only when their dependency fires.
            /// </summary>
            public static void InsertVLong(string key, object obj, CacheDependency dep) { HttpRuntime.Cache.Insert(key, obj, dep, DateTime.UtcNow.AddHours(24), System.Web.Caching.Cache.NoSlidingExpiration); }
            private const string GlobalPagesKey = "_GlobalPages";
            /// <summary>A dependency that fires when RemoveGlobalPagesCacheKey is called.</summary>
            public static CacheDependency GlobalPagesDependency()
            {
                // The marker must exist before the dependency is made: a CacheDependency on a
                // missing key counts as already changed, and the dependent entry would be dropped
                // at once.
                if (HttpRuntime.Cache[GlobalPagesKey] == null)
                    HttpRuntime.Cache.Insert(GlobalPagesKey, DateTime.UtcNow);
                // A new dependency is returned on each call, because one CacheDependency can be
                // attached to only one cache entry.
                return new CacheDependency(null, new string[] { GlobalPagesKey });
            }
            /// <summary>
            /// Removing the marker invalidates all entries made with GlobalPagesDependency; the
            /// next call to GlobalPagesDependency inserts a fresh marker.
            /// </summary>
            public static void RemoveGlobalPagesCacheKey() { HttpRuntime.Cache.Remove(GlobalPagesKey); }
        }

        /// <summary>Cache keys of the portal core (ZenreNo).</summary>
        public static class Key
        {
            /// <summary>
            /// Each key is a fixed prefix plus the ids, e.g. ModuleSettings(42) gives
            /// "_ModuleSettings_42" and TabNavigationSettings(1, 7) gives
            /// "_PageNavigationSettings_1_7"; since RemoveAll matches by prefix,
            /// RemoveAll("_ModuleSettings_1") would also remove module 12's entry.
            /// </summary>
            public static string ModuleSettings(int moduleID) { return "_ModuleSettings_" + moduleID; }
            public static string ModuleSettingsGUID(int moduleID) { return "_ModuleSettingsGUID_" + moduleID; }
            public static string TabSettings(int pageID) { return "_TabSettings_" + pageID; }
            public static string TabNavigationSettings(int portalID, int pageID) { return "_PageNavigationSettings_" + portalID + "_" + pageID; }
            public static string MasterPageList(string path) { return "_MasterPageList_" + path; }
            public static string PortalSettings(int portalID) { return "_PortalSettings_" + portalID; }
            public static string PortalBaseSettings(int portalID) { return "_PortalBaseSettings_" + portalID; }
        }
    }
}
