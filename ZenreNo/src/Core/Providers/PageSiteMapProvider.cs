/*
 * Builds an ASP.NET site map tree of portal pages for the current user and answers lookups by key,
 * URL, parent and children from four hashtables that are filled during the build. BuildSiteMap
 * picks a starting parent page from the Bind option (GetInnerDataSource) and takes that parent's
 * authorized child pages (GetTabs). It then walks each page's Pages list with RecurseNode and
 * registers every node through AddNode. Every lookup calls BuildSiteMap first, so the tree is
 * built lazily and rebuilt when the request's user name changes. Clear, which also runs on a
 * language change, drops the cached tree. Initialize must complete before any lookup, or
 * BuildSiteMap throws, and table writes take the one _lock object.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using ZenreNo.Security;
using System.Web;
using ZenreNo.UI.WebControls;
using System.Web.Security;
using System.Web.Configuration;
using System.Collections.Generic;
using ZenreNo.Diagnostics;
using ZenreNo.Configuration;
using ZenreNo.Settings;
using System.Resources;
namespace ZenreNo.Core.Providers
{
    /// <summary>
    /// Site map provider whose nodes come from the portal's page list. Node keys are page IDs as
    /// strings, so page 12 is found under the key "12".
    /// </summary>
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class PageSiteMapProvider : SiteMapProvider
    {
        #region Private Fields

        // Used for obtaining mutually exclusive locks on shared data.
        internal object _lock = new object();

        /// <summary>
        /// Last PortalSettings seen in the request items, kept so the property can still return it
        /// when no HttpContext is present.
        /// </summary>
        private PortalSettings _portalSettings = null;
        /// <summary>
        /// Chooses which parent page the tree starts under. Initialize sets it from the "Bind"
        /// attribute.
        /// </summary>
        BindOption _bind = BindOption.BindOptionTop;
        /// <summary>
        /// Parent page ID from the "ParentPageID" attribute. The value -1 means none was given, and
        /// BuildSiteMap then roots the tree at key "0".
        /// </summary>
        int _definedParentTab = -1;
        /// <summary>
        /// When true, node URLs carry the sanitized page key phrase as a file name. When false,
        /// they are built from the page ID alone.
        /// </summary>
        bool _useTabNameInUrl = true;
        /// <summary>
        /// Parent page resolved by GetInnerDataSource, with -1 meaning not yet resolved. It is only
        /// assigned while it is -1 and Clear does not touch it, so the first resolved value is
        /// reused by later builds.
        /// </summary>
        int _CurrentParentPageID = -1;

        /// <summary>
        /// Maps a parent node to the SiteMapNodeCollection of its children.
        /// </summary>
        IDictionary _childNodeCollectionTable;
        /// <summary>
        /// Maps a node key (a page ID string) to its node.
        /// </summary>
        IDictionary _keyTable;
        /// <summary>
        /// Maps a node to its parent node. Top-level pages map to rootNode, and rootNode itself has
        /// no entry.
        /// </summary>
        IDictionary _parentNodeTable;
        /// <summary>
        /// Maps a node URL to its node. Keys are compared without regard to case (see UrlTable).
        /// </summary>
        IDictionary _urlTable;

        /// <summary>
        /// Cached root of the built tree. When it is null, BuildSiteMap must build the tree again.
        /// </summary>
        SiteMapNode rootNode = null;
        /// <summary>
        /// The name of the user the tree was built for. The tree holds only that user's pages, so
        /// BuildSiteMap builds it again when a request comes from another user.
        /// </summary>
        string builtForUser = null;
        /// <summary>
        /// Attribute name read in Initialize for the defined parent page.
        /// </summary>
        const string strParentPageID = "ParentPageID";
        
        /// <summary>
        /// Set at the end of Initialize. BuildSiteMap refuses to run while it is false.
        /// </summary>
        private bool _initialized;

        internal string AppDomainAppVirtualPathWithTrailingSlash =
            VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath);

        /// <summary>
        /// Shared result that GetChildNodes returns for nodes with no recorded children.
        /// </summary>
        internal static SiteMapNodeCollection Empty = new SiteMapNodeCollection();

        #endregion

        #region Protected Properties

        /// <summary>
        /// Reads the request's "PortalSettings" item on each access and remembers it. Outside a
        /// request it returns the last value seen, which may be null.
        /// </summary>
        private PortalSettings portalSettings
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    _portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                }
                return _portalSettings;
            }
        }

        public bool UseTabNameInUrl
        {
            get
            {
                return _useTabNameInUrl;
            }
            set
            {
                _useTabNameInUrl = value;
            }
        }

        public BindOption Bind
        {
            get
            {
                return _bind;
            }
            set
            {
                if (_bind != value)
                {
                    _bind = value;
                }
            }
        }

        /// <summary>
        /// Acquire the defind parent tab in pagestrip
        /// </summary>
        public int ParentPageID
        {
            get
            {
                return _definedParentTab;
            }
            set
            {
                if (_definedParentTab != value)
                {
                    _definedParentTab = value;
                }
            }
        }

        /// <summary>
        /// Acquires the current paren page in pagestrip
        /// </summary>
        int CurrentParentPageID
        {
            // Logs each read when verbose tracing is on. GetInnerDataSource reads this value
            // several times per build.
            get
            {
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider CurrentParentPageID _CurrentParentPageID: {0}",
                        _CurrentParentPageID), NavTraceSwitch.Sw.Info);
                }
                return _CurrentParentPageID;
            }
            set
            {
                _CurrentParentPageID = value;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Created on first use with double-checked locking. The outer null test skips the lock
        /// once the table exists, and the inner test stops two threads that both saw null from each
        /// creating a table.
        /// </summary>
        internal IDictionary ChildNodeCollectionTable
        {
            get
            {
                if (_childNodeCollectionTable == null)
                {
                    lock (_lock)
                    {
                        if (_childNodeCollectionTable == null)
                        {
                            _childNodeCollectionTable = new Hashtable();
                        }
                    }
                }
                return _childNodeCollectionTable;
            }
        }

        /// <summary>
        /// Same lazy, double-checked creation as ChildNodeCollectionTable.
        /// </summary>
        internal IDictionary KeyTable
        {
            get
            {
                if (_keyTable == null)
                {
                    lock (_lock)
                    {
                        if (_keyTable == null)
                        {
                            _keyTable = new Hashtable();
                        }
                    }
                }
                return _keyTable;
            }
        }

        /// <summary>
        /// Same lazy, double-checked creation as ChildNodeCollectionTable.
        /// </summary>
        internal IDictionary ParentNodeTable
        {
            get
            {
                if (_parentNodeTable == null)
                {
                    lock (_lock)
                    {
                        if (_parentNodeTable == null)
                        {
                            _parentNodeTable = new Hashtable();
                        }
                    }
                }
                return _parentNodeTable;
            }
        }

        /// <summary>
        /// URL keys compare ordinally and ignore case, so "/Home.aspx" and "/HOME.aspx" find the
        /// same node, and AddNode treats them as duplicates.
        /// </summary>
        internal IDictionary UrlTable
        {
            get
            {
                if (_urlTable == null)
                {
                    lock (_lock)
                    {
                        if (_urlTable == null)
                        {
                            _urlTable = new Hashtable(StringComparer.OrdinalIgnoreCase);
                        }
                    }
                }
                return _urlTable;
            }
        }

        #endregion

        #region IsInitialized

        public virtual bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Reads the provider attributes once. Later calls return at once because IsInitialized is
        /// already true.
        /// </summary>
        public override void Initialize(string name, NameValueCollection attributes)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider Initialize BEG name: {0}, attributes: {1}, IsInitialized: {2}", name, attributes.Count, IsInitialized), NavTraceSwitch.Sw.Info);
            }

            // Repeat calls stop here, so base.Initialize is not called again and the event handler
            // below is not subscribed twice.
            if (IsInitialized)
                return;
            base.Initialize(name, attributes);

            // The Bind text is matched without regard to case, e.g. "BindOptionChildren" or
            // "bindoptionchildren". An unknown text leaves Bind at its current value, which is
            // BindOptionTop by default.
            string cf = attributes["Bind"];
            if (String.IsNullOrEmpty(cf))
            {
                Bind = BindOption.BindOptionTop;
            }
            else
            {
                cf = cf.ToLower();
                if (cf == "bindoptiontop")
                {
                    Bind = BindOption.BindOptionTop;
                }
                else if (cf.ToLower() == "bindoptioncurrentchilds")
                {
                    Bind = BindOption.BindOptionCurrentChilds;
                }
                else if (cf.ToLower() == "bindoptionsubtabsibling")
                {
                    Bind = BindOption.BindOptionSubtabSibling;
                }
                else if (cf.ToLower() == "bindoptionchildren")
                {
                    Bind = BindOption.BindOptionChildren;
                }
                else if (cf.ToLower() == "bindoptionsiblings")
                {
                    Bind = BindOption.BindOptionSiblings;
                }
                else if (cf.ToLower() == "bindoptiondefinedparent")
                {
                    Bind = BindOption.BindOptionDefinedParent;
                }
                else if (cf.ToLower() == "bindoptiontabsibling")
                {
                    Bind = BindOption.BindOptionTabSibling;
                }
            }

            // A missing ParentPageID is only an error for BindOptionDefinedParent. Other bind
            // options keep -1.
            string key = attributes[strParentPageID];
            if (String.IsNullOrEmpty(key))
            {
                if (Bind == BindOption.BindOptionDefinedParent)
                {
                    string message = String.Format("[E]PageSiteMapProvider Initialize bind option BindOptionDefinedParent and no ParentPageID: {0}", Bind);
                    if (NavTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                    }
                    throw new Exception(message);
                }
            }
            else
            {
                // int.Parse throws a FormatException on text such as "abc", which makes Initialize
                // fail.
                ParentPageID = int.Parse(key);
            }

            cf = attributes["UseTabNameInUrl"];
            if (!String.IsNullOrEmpty(cf))
            {
                // bool.Parse accepts "true" or "false" in any case and throws on anything else.
                UseTabNameInUrl = bool.Parse(cf);
            }

            // A language change without a redirect clears the cached tree, so the next lookup
            // rebuilds it.
            LangChooser.ChangeLanguageNoRedirect += new LangChooserEventHandler(LangChooser_ChangeLanguageNoRedirect); 
            
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider Initialize Ok BindOption: {0}, ParentPageID: {1}, UseTabNameInUrl: {2}",
                    Bind, ParentPageID, UseTabNameInUrl), NavTraceSwitch.Sw.Info);
            }

            // Set last, so a throw above leaves the provider uninitialized and a later Initialize
            // call runs the whole setup again.
            _initialized = true;
        }
        #region LangChooser_ChangeLanguageNoRedirect
        void LangChooser_ChangeLanguageNoRedirect(object sender, LangChooserEventArgs e)
        {
            Clear();
        }
        #endregion

        #endregion

        #region Clear

        /// <summary>
        /// Drops the root and empties the four tables under the lock. Tables that were never
        /// created stay null. The next lookup rebuilds the tree through BuildSiteMap.
        /// </summary>
        protected void Clear()
        {
            lock (_lock)
            {
                // With rootNode null, the next BuildSiteMap call rebuilds the tree whatever the
                // user is.
                rootNode = null;

                if (_childNodeCollectionTable != null)
                {
                    _childNodeCollectionTable.Clear();
                }

                if (_urlTable != null)
                {
                    _urlTable.Clear();
                }

                if (_parentNodeTable != null)
                {
                    _parentNodeTable.Clear();
                }

                if (_keyTable != null)
                {
                    _keyTable.Clear();
                }
            }
        }

        #endregion

        #region RootNode

        /// <summary>
        /// Builds the tree on first access under the lock. Later reads by the same user return the
        /// cached root.
        /// </summary>
        public override SiteMapNode RootNode
        {
            get
            {
                return BuildSiteMap();
            }
        }

        /// <summary>
        /// Lets base-class code that asks for the root go through the same build-and-cache path.
        /// </summary>
        protected override SiteMapNode GetRootNodeCore()
        {
            return RootNode;
        }

        #endregion

        #region FindSiteMapNodeFromKey

        public override SiteMapNode FindSiteMapNodeFromKey(string key)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider FindSiteMapNodeFromKey key: {0}", key), NavTraceSwitch.Sw.Info);
            }
            // The key table, once BuildSiteMap has filled it, is tried first. The base lookup is the
            // fallback: it takes the key for a URL and finds the active page.
            BuildSiteMap();
            SiteMapNode node = (SiteMapNode)KeyTable[key];
            if (node == null)
            {
                node = base.FindSiteMapNodeFromKey(key);
            }
            return ReturnNodeIfAccessible(node);
        }

        #endregion

        #region FindSiteMapNode

        /// <summary>
        /// Finds a node from a URL by first pulling a page ID out of it. The URL text itself is
        /// only used for the lookup when no usable ID is found.
        /// </summary>
        public override SiteMapNode FindSiteMapNode(string rawUrl)
        {
            if (rawUrl == null)
                throw new ArgumentNullException("rawUrl");

            rawUrl = rawUrl.Trim();

            // A URL that is blank after trimming yields null rather than an exception.
            if (rawUrl.Length == 0)
            {
                return null;
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider FindSiteMapNode rawUrl: {0}", rawUrl), NavTraceSwitch.Sw.Info);
            }
            String virtualPath = rawUrl;
            int pageId = 0;
            // Query form, e.g. "default.aspx?pageid=12&lang=en": the text after the 7-character
            // "pageid=" is "12&lang=en", which is cut at '&' to "12". int.Parse throws if that
            // text is not a number.
            int queryIndex = rawUrl.IndexOf("pageid=", StringComparison.InvariantCultureIgnoreCase);

            if (queryIndex != -1)
            {
                string id = rawUrl.Substring(queryIndex + 7).Trim();
                int i = id.IndexOf('&');
                if (i != -1)
                {
                    id = id.Substring(0, i);
                }

                pageId = int.Parse(id);

                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider FindSiteMapNode PageId: {0}", pageId), NavTraceSwitch.Sw.Info);
                }
            }
            else
            {
                // Path form, e.g. "/site/45/Home.aspx", splits into three segments. The
                // second-to-last segment, "45", starts with a digit and is parsed as the page ID.
                // With fewer than three segments, no ID is read here.
                String[] ids = rawUrl.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length > 2)
                {
                    String strPageId = ids[ids.Length - 2];
                    if (NavTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]PageSiteMapProvider FindSiteMapNode strPageId: {0}", strPageId), NavTraceSwitch.Sw.Info);
                    }
                    if (Char.IsNumber(strPageId[0]))
                    {                        
                        pageId = Int32.Parse(strPageId);
                        // Marks that an ID was found, so the URL normalization below is skipped.
                        queryIndex = 0;
                        if (NavTraceSwitch.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "[V]PageSiteMapProvider FindSiteMapNode PageId: {0}", pageId), NavTraceSwitch.Sw.Info);
                        }
                    }
                }
            }
            // Reached only when neither form yielded an ID. It builds an absolute virtual path,
            // with any query string put back, for the URL table lookup.
            if (queryIndex == -1)
            {
                // Strip off (and later re-append) query string if there is one. This allows specifying
                // URLs with query strings instead of just ASPX resources.
                // e.g. default.aspx?articleType=A
                queryIndex = rawUrl.IndexOf('?');

                if (queryIndex != -1)
                    virtualPath = rawUrl.Substring(0, queryIndex);

                if (VirtualPathUtility.IsAppRelative(virtualPath))
                    virtualPath = VirtualPathUtility.ToAbsolute(virtualPath);

                if (queryIndex != -1)
                    virtualPath += rawUrl.Substring(queryIndex);
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider FindSiteMapNode virtualPath: {0}", virtualPath), NavTraceSwitch.Sw.Info);
                }
            }

            // An ID of 0 (none found) or -1 falls back to the active page's ID, so a URL without
            // an ID resolves to the page the request is on.
            if (pageId == 0 || pageId == -1)
            {
                if (portalSettings != null && portalSettings.ActivePageSettings != null)
                {
                    pageId = portalSettings.ActivePageSettings.PageID;
                }
            }

            BuildSiteMap();

            // Only an explicit -1 with no active page reaches the URL table. Every other case
            // looks up the key table by ID string, e.g. page 45 is looked up as KeyTable["45"].
            if (pageId == -1)
            {
                return ReturnNodeIfAccessible((SiteMapNode)UrlTable[virtualPath]);
            }

            return ReturnNodeIfAccessible((SiteMapNode)KeyTable[pageId.ToString()]);
        }

        #endregion

        #region GetChildNodes

        /// <summary>
        /// Returns the children that AddNode recorded for a node. When security trimming is on they
        /// are filtered by IsAccessibleToUser. Both paths return a read-only collection.
        /// </summary>
        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            string message;

            if (node == null)
            {
                message = "[E]PageSiteMapProvider GetChildNodes node is null";
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                }
                throw new ArgumentNullException("node", message);
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider GetChildNodes node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            BuildSiteMap();

            // The first lookup uses the exact node object the table was filled with.
            SiteMapNodeCollection nc = (SiteMapNodeCollection)ChildNodeCollectionTable[node];
            if (nc == null)
            {
                // If not found for the node, try finding its clone in the table.
                SiteMapNode cloneNode = (SiteMapNode)KeyTable[node.Key];

                if (cloneNode != null)
                    nc = (SiteMapNodeCollection)ChildNodeCollectionTable[cloneNode];
            }
            if (nc != null)
            {
                // If security trimming is disabled, just return the collection.
                if (!SecurityTrimmingEnabled)
                    return SiteMapNodeCollection.ReadOnly(nc);
                // Each child is tested against the current request's context. Rejected children
                // are left out of this result but stay in the table.
                HttpContext context = HttpContext.Current;

                SiteMapNodeCollection filteredNodes = new SiteMapNodeCollection(nc.Count);
                foreach (SiteMapNode childNode in nc)
                {
                    if (childNode.IsAccessibleToUser(context))
                    {
                        filteredNodes.Add(childNode);
                    }
                }

                return SiteMapNodeCollection.ReadOnly(filteredNodes);
            }

            // An unknown node, or one without children, gets the shared Empty collection.
            return Empty;
        }

        #endregion

        #region GetParentNode

        /// <summary>
        /// Looks up the parent that AddNode recorded, then falls back to the key table and then to
        /// the parent provider.
        /// </summary>
        public override SiteMapNode GetParentNode(SiteMapNode node)
        {
            string message;

            if (node == null)
            {
                message = "[E]PageSiteMapProvider GetParentNode node is null";
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                }
                throw new ArgumentNullException("node", message);
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider GetParentNode node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            BuildSiteMap();

            // Top-level pages return rootNode here. rootNode itself has no entry.
            SiteMapNode parentNode = (SiteMapNode)ParentNodeTable[node];
            if (parentNode == null)
            {
                // If not found for the node, try finding its clone in the table.
                SiteMapNode cloneNode = (SiteMapNode)KeyTable[node.Key];

                if (cloneNode != null)
                    parentNode = (SiteMapNode)ParentNodeTable[cloneNode];
            }

            // In case the parent was not found, traverse to parent providers.
            if (parentNode == null && ParentProvider != null)
                parentNode = ParentProvider.GetParentNode(node);

            // Guard against a node whose parent was itself (e.g. root).
            if (parentNode == node)
                parentNode = null;

            return ReturnNodeIfAccessible(parentNode);
        }

        #endregion

        #region RemoveNode

        /// <summary>
        /// Removes one node from all four tables under the lock, including its entry in its
        /// parent's child collection.
        /// </summary>
        protected override void RemoveNode(SiteMapNode node)
        {
            string message;

            if (node == null)
            {
                message = "[E]PageSiteMapProvider RemoveNode node is null";
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                }
                throw new ArgumentNullException("node", message);
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider RemoveNode node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            lock (_lock)
            {
                // The parent is read before the entry is removed, because it is needed to find the
                // child collection below.
                SiteMapNode parentNode = (SiteMapNode)ParentNodeTable[node];
                if (ParentNodeTable.Contains(node))
                {
                    ParentNodeTable.Remove(node);
                }
                if (parentNode != null)
                {
                    SiteMapNodeCollection snc = (SiteMapNodeCollection)ChildNodeCollectionTable[parentNode];
                    if (snc != null && snc.Contains(node))
                    {
                        snc.Remove(node);
                    }
                }

                string url = node.Url;
                // Nodes with no URL were never put in the URL table, so this empty-URL check
                // matches AddNode.
                if (url != null && url.Length > 0 && UrlTable.Contains(url))
                {
                    UrlTable.Remove(url);
                }

                string key = node.Key;
                if (KeyTable.Contains(key))
                {
                    KeyTable.Remove(key);
                }
            }
        }

        #endregion

        #region ReturnNodeIfAccessible

        internal SiteMapNode ReturnNodeIfAccessible(SiteMapNode node)
        {
            if (node != null)
                return node;
            else
                return null;
        }

        #endregion

        #region BuildSiteMap

        /// <summary>
        /// Builds the whole tree under the lock and returns the cached root after that, until a
        /// request comes from another user. It throws if Initialize has not completed.
        /// </summary>
        public SiteMapNode BuildSiteMap()
        {
            // The lock covers the whole check-and-build, so concurrent requests never see a
            // half-built tree. Clear and AddNode take the same lock again, which works because
            // Monitor locks are reentrant on one thread.
            lock (_lock)
            {
                if (!IsInitialized)
                {
                    if (NavTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine("[E]MenuSiteMapProvider BuildSiteMap BuildSiteMap called incorrectly.", NavTraceSwitch.Sw.Info);
                    throw new Exception("[E]MenuSiteMapProvider BuildSiteMap BuildSiteMap called incorrectly.");
                }

                HttpContext context = HttpContext.Current;
                // With no request or no user, the previous user name is kept, so such calls reuse
                // the cached tree.
                string user = (context != null && context.User != null) ? context.User.Identity.Name : builtForUser;
                // Rebuilds when nothing is cached or the user differs. For example, a tree built
                // for one signed-in user is rebuilt when another user's request arrives.
                if (rootNode == null || user != builtForUser)
                {
                    Clear();
                    // Recorded before the build, so a build that finds no pages still counts as
                    // done for this user.
                    builtForUser = user;
                    int startingTabId = -1;

                    // Returns only the authorized direct children of the parent chosen by Bind.
                    List<PageStripDetails> pages = GetInnerDataSource();

                    if (NavTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]PageSiteMapProvider BuildSiteMap Pages.Cout: {0}", pages.Count), NavTraceSwitch.Sw.Info);
                    }

                    // With no pages, rootNode stays null and the method returns null, so every
                    // later call repeats the build.
                    if (pages.Count <= 0)
                        return null;

                    // Key for the root node: -1 (none defined) becomes 0, otherwise the configured
                    // parent's ID is used.
                    if (ParentPageID == -1) // none defined
                    {
                        startingTabId = 0;
                    }
                    else
                    {
                        startingTabId = ParentPageID;
                    }

                    // These filters apply to top-level pages. RecurseNode applies the same filters
                    // to deeper pages, plus a role check. Roles of top-level pages were already
                    // checked in GetTabs.
                    bool isForms = (Config.AuthenticationMode == AuthenticationMode.Forms);
                    IZenreNoUser cruser = PortalSettings.CurrentUser;
                    bool authenticated = (cruser != null ? !cruser.IsAnonymous : false);

                    // The root node is never passed to AddNode, so it has no key or URL table
                    // entry and no parent.
                    rootNode = new SiteMapNode(this, startingTabId.ToString(), BuildNodeUrl("Site", startingTabId));

                    for (int i = 0; i < pages.Count; i++)
                    {
                        PageStripDetails page = pages[i];
                        if (page.OkForMenus)
                        {
                            // FormsOnly pages appear only under Forms authentication.
                            // AuthenticatedOnly pages appear only for a non-anonymous current
                            // user, and a null user counts as anonymous.
                            if (isForms || (!isForms && !page.FormsOnly))
                            {
                                if (authenticated || (!authenticated && !page.AuthenticatedOnly))
                                {
                                    SiteMapNode node = new SiteMapNode(this, page.PageID.ToString(), BuildNodeUrl(page.PageKeyPhrase, page.PageID),
                                                                          page.PageKeyPhrase, page.PageTitle);
                                    // Each page's children are attached before the page itself is
                                    // registered. A duplicate key or URL anywhere below makes
                                    // AddNode throw, which ends the build.
                                    RecurseNode(page.Pages, node);
                                    AddNode(node, rootNode);
                                }
                            }
                        }
                    }
                }
                return rootNode;
            }
        }

        #endregion

        #region AddNode

        /// <summary>
        /// Registers a node in the key and URL tables and links it under parentNode. A null
        /// parentNode adds the node with no parent.
        /// </summary>
        protected override void AddNode(SiteMapNode node, SiteMapNode parentNode)
        {
            string message;

            if (node == null)
            {
                message = "[E]PageSiteMapProvider AddNode Null Node";

                if (NavTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                }
                throw new ArgumentNullException("node", message);
            }

            lock (_lock)
            {
                bool needUrlKey = false;
                string nodeUrl = node.Url;
                // An empty URL is not indexed by URL. BuildNodeUrl returns one for a page name
                // made of a single non-letter, non-digit character.
                if (!String.IsNullOrEmpty(nodeUrl))
                {
                    // Both duplicate checks run before anything is written, so a rejected node
                    // leaves no partial entries.
                    if (UrlTable[nodeUrl] != null)
                    {
                        message = String.Format("[E]PageSiteMapProvider AddNode url already in dictionary key:{0}",
                            nodeUrl);
                        if (NavTraceSwitch.Sw.TraceError)
                            System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                        throw new InvalidOperationException(message);
                    }

                    needUrlKey = true;
                }

                string key = node.Key;
                if (KeyTable.Contains(key))
                {
                    message = String.Format("[E]PageSiteMapProvider AddNode Key already in dictionary key:{0}", key);
                    if (NavTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                    throw new InvalidOperationException(message);
                }

                // The key entry and then the URL entry are written under the same lock as the
                // checks above.
                KeyTable[key] = node;
                if (needUrlKey)
                    UrlTable[nodeUrl] = node;

                if (parentNode != null)
                {
                    ParentNodeTable[node] = parentNode;

                    // A parent's child collection is created when its first child is added.
                    if (ChildNodeCollectionTable[parentNode] == null)
                        ChildNodeCollectionTable[parentNode] = new SiteMapNodeCollection();

                    ((SiteMapNodeCollection)ChildNodeCollectionTable[parentNode]).Add(node);
                }
            }
        }

        #endregion

        #region RecurseNode

        /// <summary>
        /// Recurses nodes recursively
        /// </summary>
        /// <param name="t">The navigation DataSource</param>
        /// <param name="nd">The current SiteMapNode</param>
        protected SiteMapNode RecurseNode(List<PageStripDetails> t, SiteMapNode nd)
        {
            // An empty child list returns nd unchanged.
            if (t.Count <= 0)
                return nd;

            // Recomputed on each call, that is, once for every node whose children are walked.
            bool isForms = (Config.AuthenticationMode == AuthenticationMode.Forms);
            IZenreNoUser cruser = PortalSettings.CurrentUser;
            bool authenticated = (cruser != null ? !cruser.IsAnonymous : false);

            for (int i = 0; i < t.Count; i++)
            {
                PageStripDetails page = t[i];
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider RecurseNode PageName: {0}, PageID: {1}", page.PageName, page.PageID), NavTraceSwitch.Sw.Info);
                }
                if (page.OkForMenus)
                {
                    if (isForms || (!isForms && !page.FormsOnly))
                    {
                        if (authenticated || (!authenticated && !page.AuthenticatedOnly))
                        {
                            // Unlike the top level, children are checked against AuthorizedRoles
                            // here. A page that fails any check is skipped together with its whole
                            // subtree.
                            if (PortalSecurity.IsUserInRoles(page.AuthorizedRoles))
                            {
                               
                                    SiteMapNode ckd = new SiteMapNode(this, page.PageID.ToString(), BuildNodeUrl(page.PageKeyPhrase, page.PageID),
                                                                          page.PageKeyPhrase, page.PageTitle);
                                    // Depth-first: grandchildren are attached to ckd before ckd is
                                    // added to nd.
                                    RecurseNode(page.Pages, ckd);
                                    AddNode(ckd, nd);
                                    if (NavTraceSwitch.Sw.TraceVerbose)
                                    {
                                        System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                            "[V]PageSiteMapProvider RecursePanelItem Adding Key: {0},", nd.Key), NavTraceSwitch.Sw.Info);
                                    }
                            }
                        }
                    }
                }
            }

            // Returns nd itself. Callers rely on the tables, not on the return value.
            return nd;
        }

        #endregion

        /// <summary>
        /// Example: tab "About Us!" with id 9 becomes "About_Us_", and HttpUrlBuilder builds the
        /// URL from "~/About_Us_.aspx" and 9. When UseTabNameInUrl is false, only the id is passed.
        /// </summary>
        private string BuildNodeUrl(string tab, int id)
        {
            if (!UseTabNameInUrl)
                return HttpUrlBuilder.BuildUrl(id);
            // only from char letter or digit
            string s = string.Empty;
            foreach (char c in tab)
            {
                if (Char.IsLetterOrDigit(c))
                    s += c;
                else
                    s += "_";
            }
            // A name of exactly one non-letter, non-digit character gives "_" and an empty URL,
            // which AddNode leaves out of the URL table.
            if (s == "_")
                return string.Empty;
            string t = HttpUrlBuilder.BuildUrl("~/" + s + ".aspx", id);
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider BuildNodeUrl tab: {0}, id: {1}, url: {2}", tab, id, t), NavTraceSwitch.Sw.Info);
            }

            return t;
        }

        /// <summary>
        /// Resolves CurrentParentPageID from Bind and the active page, then returns that parent's
        /// authorized direct children. It returns null when there is no HttpContext.
        /// </summary>
        protected List<PageStripDetails> GetInnerDataSource()
        {
            List<PageStripDetails> authorizedTabs = null;
            if (HttpContext.Current == null)
                return null;
            try
            {
                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider GetInnerDataSource BindOption: {0}", Bind), NavTraceSwitch.Sw.Info);
                }

                switch (Bind)
                {
                    case BindOption.BindOptionTop:
                        // Top: parent 0, which gives the top-level pages.
                        if (CurrentParentPageID == -1)
                        {
                            CurrentParentPageID = 0;
                        }
                        break;

                    case BindOption.BindOptionCurrentChilds:
                        // CurrentChilds: the root page that GetRootPage finds for the active page
                        // among DesktopPages.
                        if (CurrentParentPageID == -1)
                        {
                            CurrentParentPageID = PortalSettings.GetRootPage(portalSettings.ActivePageSettings,
                                portalSettings.DesktopPages).PageID;
                        }
                        break;

                    case BindOption.BindOptionSubtabSibling:
                    case BindOption.BindOptionSiblings:
                        // Siblings: for active page 7 under parent 3, parent 3 gives page 7 and
                        // its siblings. If page 7 is top-level (parent 0), its own ID is used
                        // instead, which gives its children.
                        if (CurrentParentPageID == -1)
                        {
                            if (portalSettings.ActivePageSettings.ParentPageID == 0)
                            {
                                CurrentParentPageID = portalSettings.ActivePageSettings.PageID;
                            }
                            else
                            {
                                CurrentParentPageID = portalSettings.ActivePageSettings.ParentPageID;
                            }
                        }
                        break;

                    case BindOption.BindOptionChildren:
                    case BindOption.BindOptionTabSibling:
                        // Children and TabSibling: the active page's own ID, which gives its
                        // children.
                        if (CurrentParentPageID == -1)
                        {
                            CurrentParentPageID = portalSettings.ActivePageSettings.PageID;
                        }
                        break;

                    case BindOption.BindOptionDefinedParent:
                        // Repeats the Initialize check, because Bind and ParentPageID have public
                        // setters and can change after Initialize.
                        if (ParentPageID == -1)
                        {
                            string message = String.Format("[E]PageSiteMapProvider GetInnerDataSource bind option BindOptionDefinedParent and no ParentPageID: {0}", Bind);
                            if (NavTraceSwitch.Sw.TraceError)
                            {
                                System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                            }
                            throw new Exception(message);
                        }
                        if (CurrentParentPageID == -1)
                        {
                            CurrentParentPageID = ParentPageID;
                        }
                        break;

                    default:
                        {
                            string message = String.Format("[E]PageSiteMapProvider GetInnerDataSource unknown bind option : {0}", Bind);
                            if (NavTraceSwitch.Sw.TraceError)
                            {
                                System.Diagnostics.Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                            }
                            throw new Exception(message);
                        }
                }

                // Filters the flat DesktopPages list by ParentPageID. Deeper levels come from each
                // page's Pages list in RecurseNode.
                authorizedTabs = GetTabs(CurrentParentPageID, portalSettings.DesktopPages);
            }
            catch (Exception ex)
            {
                if (NavTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]PageSiteMapProvider Bind: {0}, CurrentParentPageID: {1}, GetInnerDataSource ex: {2}",
                        Bind, CurrentParentPageID, ex), NavTraceSwitch.Sw.Info);
                }
                // Rethrows with the original stack after logging, so the error reaches
                // BuildSiteMap's caller.
                throw;
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider GetInnerDataSource authorizedTabs.count: {0}", authorizedTabs.Count), NavTraceSwitch.Sw.Info);
            }
            return authorizedTabs;
        }

        /// <summary>
        /// Keeps the tabs whose ParentPageID equals parentID and whose AuthorizedRoles the current
        /// user is in, in list order. For example, parentID 3 keeps pages 7 and 8 if both sit under
        /// 3 and pass the role check. It does not descend into deeper levels.
        /// </summary>
        private List<PageStripDetails> GetTabs(int parentID, List<PageStripDetails> Tabs)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]PageSiteMapProvider GetTabs parentID: {0}, Count: {1}", parentID, Tabs.Count), NavTraceSwitch.Sw.Info);
            }

            List<PageStripDetails> authorizedTabs = new List<PageStripDetails>();

            for (int i = 0; i < Tabs.Count; i++)
            {
                PageStripDetails tab = Tabs[i];

                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]PageSiteMapProvider GetTabs tab.PageName: {0}, tab.PageId: {1}, ParentPageID: {2}, parentID: {3}",
                        tab.PageName, tab.PageID, tab.ParentPageID, parentID), NavTraceSwitch.Sw.Info);
                }
                // A tab must both sit directly under parentID and pass the role check. A tab whose
                // roles do not match is dropped even when its parent matches.
                if (tab.ParentPageID == parentID && PortalSecurity.IsUserInRoles(tab.AuthorizedRoles))
                {
                    if (NavTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]PageSiteMapProvider GetTabs authorizedTabs.Add tab.PageName: {0}, PageID: {1}", tab.PageName, tab.PageID), NavTraceSwitch.Sw.Info);
                    }

                    authorizedTabs.Add(tab);
                }
            }
            // An empty list when nothing matches, in which case BuildSiteMap returns null.
            return authorizedTabs;
        }
    }
}
