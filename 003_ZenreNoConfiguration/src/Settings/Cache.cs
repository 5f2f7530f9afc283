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
                HttpRuntime.Cache.Insert(key, obj, null, DateTime.UtcNow.AddMinutes(minutes), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            public static void Remove(string key) { HttpRuntime.Cache.Remove(key); }
            /// <summary>Removes every entry whose key starts with prefix.</summary>
            public static void RemoveAll(string prefix)
            {
                List<string> keys = new List<string>();
                foreach (DictionaryEntry e in HttpRuntime.Cache)
                {
                    string k = (string)e.Key;
                    if (k.StartsWith(prefix, StringComparison.Ordinal)) keys.Add(k);
                }
                foreach (string k in keys) HttpRuntime.Cache.Remove(k);
            }
        }
    }
}
