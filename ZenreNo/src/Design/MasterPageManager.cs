/*
 * Lists the master page files a portal can use, drawn from an application-wide folder and from a
 * folder under the portal's own path. Each list is read from disk once, filtered, and stored in
 * the application cache under a key built from the physical folder path. A cache dependency on
 * that folder removes the entry when the folder changes. The combined list puts the
 * application-wide entries first and the portal's after them. Physical paths are resolved through
 * the current HTTP context, so the methods that touch the disk need a live request.
 */
using System;
using System.Collections;
using System.Web.Caching;
using System.IO;
using System.Web;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.Diagnostics;
using ZenreNo.Settings;

namespace ZenreNo.Design
{
	public class MasterPageManager
	{
		#region Private Functions and Variables

        private const string strMasterPage = "/MasterPages";
        /// <summary>
        /// Portal-relative segment placed between the application root and the master page folder.
        /// It is set once by the constructor.
        /// </summary>
        private string _portalPath = String.Empty;

		#endregion

		#region Public Functions
        public MasterPageManager(string portalPath)
        {
            _portalPath = portalPath;
        }

        /// <summary>
        /// Removes only the cached list for the application-wide folder, because GetPath resolves
        /// that folder. The portal list entry stays until its folder dependency or the cache
        /// removes it.
        /// </summary>
        public void ClearCacheList()
        {
            lock (typeof(MasterPageManager))
            {
                Settings.Cache.CurrentCache.Remove(Settings.Cache.Key.MasterPageList(GetPath()));
            }
        }

        public static string GetGlobalWebPath()
        {
            return Settings.Path.WebPathCombine(Settings.Path.ApplicationRoot, strMasterPage);
        }

        public string GetPortalWebPath()
        {
            return Settings.Path.WebPathCombine(Settings.Path.ApplicationRoot, _portalPath, strMasterPage);
        }

        /// <summary>
        /// Needs HttpContext.Current. Outside a request it is null, and this throws
        /// NullReferenceException.
        /// </summary>
        public static string GetPath()
        {
            return HttpContext.Current.Server.MapPath(GetGlobalWebPath());
        }
        public string GetPortalPath()
        {
            return HttpContext.Current.Server.MapPath(GetPortalWebPath());
        }

        /// <summary>
        /// The cached public list is cloned before the portal entries are appended, so the cached
        /// list does not grow on each call. AddRange only reads the portal list, so that list is
        /// not copied. The clone is shallow, so its items are shared with the cache.
        /// </summary>
        public ArrayList GetMasterPages()
        {
            ArrayList masterList = (ArrayList)GetPublicMasterPages().Clone();
            ArrayList portalMasterList = GetPrivateMasterPages();

            //concatenate
            masterList.AddRange(portalMasterList);
            return masterList;
        }

        public static ArrayList GetPublicMasterPages()
        {
            ArrayList masterPageList;
            string globalWebPath = GetGlobalWebPath();
            string globalPath = GetPath();
            if (MasterPageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPublicMasterPages Path: {0}", 
					globalPath), 
                    MasterPageTraceSwitch.Sw.Info);
            
            // Each physical folder path gives its own cache key, so the public and portal lists
            // are cached separately.
            if (!Settings.Cache.CurrentCache.Exists(Settings.Cache.Key.MasterPageList(globalPath)))
            {
                masterPageList = new ArrayList();

                string[] strMasterPages;

                // A missing folder gives an empty list, and that empty list is still cached below.
                if (Directory.Exists(globalPath))
                {
                    strMasterPages = Directory.GetFiles(globalPath, "*.master", SearchOption.TopDirectoryOnly);
                }
                else
                {
                    strMasterPages = new string[0];
                }

                for (int i = 0; i < strMasterPages.Length; i++)
                {
                    string masterPageFile = strMasterPages[i];
                    // The test runs on the lower-cased file name, extension included, and matches
                    // anywhere in it. "MyHelp.master" and "Terror.master" are both left out, while
                    // "Site.master" is kept under the name "Site".
                    string lowerName = System.IO.Path.GetFileName(masterPageFile).ToLower();
                    // No help or error pages are allowed
                    if (lowerName.IndexOf("help") == -1 && lowerName.IndexOf("error") == -1)
                    {
                        MasterListItem item = new MasterListItem(System.IO.Path.GetFileNameWithoutExtension(masterPageFile), globalWebPath, ItemOrigin.Public);
                        masterPageList.Add(item);
                        if (MasterPageTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                                String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPublicMasterPages adding : {0}", item.Name),
                                MasterPageTraceSwitch.Sw.Info);
                    }
                }

                // The CacheDependency on the folder lets a change in that folder remove this
                // entry, so the next call rescans the disk.
                Settings.Cache.CurrentCache.InsertLong(Settings.Cache.Key.MasterPageList(globalPath), masterPageList, new CacheDependency(globalPath));
            }
            else
            {
                // Later calls return the cached list itself, not a copy, so a caller that changes
                // it changes the cached entry. GetMasterPages clones it before appending.
                masterPageList = (ArrayList)Settings.Cache.CurrentCache.Get(Settings.Cache.Key.MasterPageList(globalPath));
            }
            if (MasterPageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPublicMasterPages Count : {0}", masterPageList.Count),
                    MasterPageTraceSwitch.Sw.Info);
            return masterPageList;
        }
        /// <summary>
        /// Follows the same steps as GetPublicMasterPages on the portal folder. Its items are
        /// tagged with the Portal origin and carry the portal web path.
        /// </summary>
        public ArrayList GetPrivateMasterPages()
        {
            ArrayList masterPageList;
            string portalWebPath = GetPortalWebPath();
            // Get current PortalLayoutPath
            string portalPath = GetPortalPath();

            if (MasterPageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPrivateMasterPages PortalLayoutPath: {0}", portalPath),
                    MasterPageTraceSwitch.Sw.Info);

            if (!Settings.Cache.CurrentCache.Exists(Settings.Cache.Key.MasterPageList(portalPath)))
            {
                masterPageList = new ArrayList();

                string[] strMasterPages;

                if (Directory.Exists(portalPath))
                {
                    strMasterPages =
                        Directory.GetFiles(portalPath, "*.master", SearchOption.TopDirectoryOnly);
                }
                else
                {
                    strMasterPages = new string[0];
                }

                // GetUpperBound(0) is -1 for an empty array, so the loop body does not run when
                // the folder is missing or holds no master files.
                for (int i = 0; i <= (strMasterPages.GetUpperBound(0)); i++)
                {
                    string masterPageFile = strMasterPages[i];
                    string lowerName = System.IO.Path.GetFileName(masterPageFile).ToLower();
                    // No help or error pages are allowed
                    if (lowerName.IndexOf("help") == -1 && lowerName.IndexOf("error") == -1)
                    {
                        MasterListItem item = new MasterListItem(System.IO.Path.GetFileNameWithoutExtension(masterPageFile), portalWebPath, ItemOrigin.Portal);
                        masterPageList.Add(item);
                        if (MasterPageTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(
                                String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPrivateMasterPages adding : {0}", item.Name),
                                MasterPageTraceSwitch.Sw.Info);
                    }
                }

                Settings.Cache.CurrentCache.InsertLong(Settings.Cache.Key.MasterPageList(portalPath), masterPageList, new CacheDependency(portalPath));
            }
            else
            {
                masterPageList = (ArrayList)Settings.Cache.CurrentCache.Get(Settings.Cache.Key.MasterPageList(portalPath));
            }
            if (MasterPageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]MasterPageManager GetPrivateMasterPages Count : {0}", masterPageList.Count),
                    MasterPageTraceSwitch.Sw.Info);
            return masterPageList;
        }
		#endregion
	}
}
