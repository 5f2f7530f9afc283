using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
using ZenreNo.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.Security;
using ZenreNo.Settings;
using ZenreNo.Helpers;
using ZenreNo.Configuration.Settings;
using ZenreNo.Diagnostics;
using Rewrite.NET;

namespace ZenreNo.Core.Providers
{
    /// <summary>
    /// Enhance the support
    /// 1) ParentPageID
    /// 2) bind option (Top, Current Childs)
    /// 3) UseTabNameInUrl
    /// 
    /// Note: the sitemap is kept in internal memory and takes in account a Parent id.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class MenuSiteMapProvider : SiteMapProvider
    {
        #region Constants
        const string strParentPageID = "ParentPageID";
        #endregion

        #region PortalSettings Related
        /// <summary>
        /// The portal settings
        /// </summary>
        PortalSettings _portalSettings;

        /// <summary>
        /// Gets the portal settings.
        /// </summary>
        /// <value>The portal settings.</value>
        PortalSettings portalSettings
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
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the bind option.  
        /// </summary>
        /// <value>The bind.</value>
        BindOption _bind = BindOption.BindOptionTop;
        public BindOption Bind
        {
            get { return _bind; }
            set
            {
                if (_bind != value)
                {
                    _bind = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the parent page ID.  This is the id of the
        /// node/page that will be the parent (root or ceiling) of the sitemap
        /// </summary>
        /// <value>The parent page ID.</value>
        int _definedParentTab = -1;
        public int ParentPageID
        {
            get { return _definedParentTab; }
            set
            {
                if (_definedParentTab != value)
                {
                    _definedParentTab = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to [use tab name in URL].
        /// </summary>
        /// <value><c>true</c> if [use tab name in URL]; otherwise, <c>false</c>.</value>
        bool _useTabNameInUrl = true;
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

        /// <summary>
        /// The _ current parent page ID
        /// </summary>
        int _CurrentParentPageID = -1;
        /// <summary>
        /// Gets or sets the current parent page ID.  
        /// </summary>
        /// <value>The current parent page ID.</value>
        int CurrentParentPageID
        {
            get
            {
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( string.Format( CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider CurrentParentPageID _CurrentParentPageID: {0}", _CurrentParentPageID ), NavTraceSwitch.Sw.Info );
                }
                return _CurrentParentPageID;
            }
            set
            {
                _CurrentParentPageID = value;
                
            }
        }


        /// <summary>
        /// Gets the child node collection table.
        /// </summary>
        /// <value>The child node collection table.</value>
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
                        } // if
                    } // lock
                } // if

                return _childNodeCollectionTable;
            }
        }
        private Hashtable _childNodeCollectionTable;

        /// <summary>
        /// Gets the key table.
        /// </summary>
        /// <value>The key table.</value>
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
                        } // if
                    } // lock
                } // if
                return _keyTable;
            }
        }
        private Hashtable _keyTable;

        /// <summary>
        /// Gets the node parent table.
        /// </summary>
        /// <value>The node parent table.</value>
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
                        } // if
                    } // lock
                } // if
                return _parentNodeTable;
            }
        }
        private Hashtable _parentNodeTable;

        /// <summary>
        /// Gets the URL table.
        /// </summary>
        /// <value>The URL table.</value>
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
                        } // if
                    } // lock
                } // if
                return _urlTable;
            }
        }
        private Hashtable _urlTable;

        /// <summary>
        /// The root node of the sitemap
        /// </summary>
        private SiteMapNode rootNode;

        /// <summary>
        /// The name of the user the sitemap was built for (it holds only that user's pages)
        /// </summary>
        private string builtForUser;

        /// <summary>
        /// Empty collection returned when a node has no children
        /// </summary>
        internal static SiteMapNodeCollection Empty = new SiteMapNodeCollection();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuSiteMapProvider"/> class.
        /// </summary>
        public MenuSiteMapProvider()
        {
        }
        #endregion

        #region Properities

        // for default sitemap provider properties ----------------
        internal string AppDomainAppVirtualPathWithTrailingSlash = VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath);
        internal object _lock = new object();

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
        public virtual bool IsInitialized
        {
            get { return _initialized; }
        }
        private bool _initialized;

        /// <summary>
        /// Gets the root node of the site map provider.
        /// </summary>
        /// <value>The root node.</value>
        public override SiteMapNode RootNode
        {
            get
            {
                return BuildSiteMap();
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the root node core.
        /// </summary>
        /// <returns></returns>
        protected override SiteMapNode GetRootNodeCore()
        {
            return RootNode;
        }

        /// <summary>
        /// Initializes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="attributes">The attributes.</param>
        public override void Initialize(string name, NameValueCollection attributes)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider Initialize BEG name: {0}, attributes: {1}, IsInitialized: {2}",
                    name, attributes.Count, this.IsInitialized), NavTraceSwitch.Sw.Info);
            }

            if (this.IsInitialized)
                return;

            // Validate page-specific arguments
            base.Initialize(name, attributes);

            // asign Bind Option
            /// default (no bind option is linear (tree))
            string bind = attributes["Bind"];
            if (string.IsNullOrEmpty(bind))
            {
                Bind = BindOption.BindOptionTop;
            }
            else
            {
                bind = bind.ToLower();
                if (bind == "bindoptiontop")
                {
                    Bind = BindOption.BindOptionTop;
                }
                else if (bind == "bindoptioncurrentchilds")
                {
                    Bind = BindOption.BindOptionCurrentChilds;
                }
                else if (bind == "bindoptionsubtabsibling")
                {
                    Bind = BindOption.BindOptionSubtabSibling;
                }
                else if (bind == "bindoptionchildren")
                {
                    Bind = BindOption.BindOptionChildren;
                }
                else if (bind == "bindoptionsiblings")
                {
                    Bind = BindOption.BindOptionSiblings;
                }
                else if (bind == "bindoptiondefinedparent")
                {
                    Bind = BindOption.BindOptionDefinedParent;
                }
                else if (bind == "bindoptiontabsibling")
                {
                    Bind = BindOption.BindOptionTabSibling;
                }
            }

            // asign parent id which the sitemap is built
            /// if bindoption is definedparent and parentid is missing then 
            /// throw an exception.
            string ppid = attributes[strParentPageID];
            if (string.IsNullOrEmpty(ppid))
            {
                if (Bind == BindOption.BindOptionDefinedParent)
                {
                    string bindErrorMessage = string.Format( "[E]MenuSiteMapProvider Initialize bind option BindOptionDefinedParent and no ParentPageID: {0}", Bind );
                    if (NavTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine( bindErrorMessage, NavTraceSwitch.Sw.Info );
                    }
                    throw new Exception( bindErrorMessage );
                }
            }
            else
            {
                ParentPageID = int.Parse(ppid);
            }

            // UseTabNameInUrl
            string useName = attributes["UseTabNameInUrl"];
            if (!String.IsNullOrEmpty(useName))
            {
                UseTabNameInUrl = bool.Parse(useName);
            }

            LangChooser.ChangeLanguageNoRedirect += new LangChooserEventHandler(LangChooser_ChangeLanguageNoRedirect);

            if ( NavTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider Initialize Ok BindOption: {0}, ParentPageID: {1}, UseTabNameInUrl: {2}",
                    Bind, ParentPageID, UseTabNameInUrl), NavTraceSwitch.Sw.Info);
            }

            // Set initialized
            _initialized = true;
        }

        /// <summary>
        /// Langs the chooser_ change language no redirect.
        /// </summary>
        private void LangChooser_ChangeLanguageNoRedirect(object sender, LangChooserEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        protected void Clear()
        {
            lock (_lock)
            {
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
            } // lock
        }

        /// <summary>
        /// Finds the site map node from key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public override SiteMapNode FindSiteMapNodeFromKey(string key)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNodeFromKey key: {0}", key), NavTraceSwitch.Sw.Info);
            }

            // the key table first, once filled (the base lookup takes the key for a url and finds the active page)
            BuildSiteMap();
            SiteMapNode node = (SiteMapNode)KeyTable[key];

            if (node == null)
            {
                node = base.FindSiteMapNodeFromKey(key);
            }

            return ReturnNodeIfAccessible(node);
        }

        /// <summary>
        /// Finds the site map node.
        /// </summary>
        /// <param name="rawUrl">The raw URL.</param>
        /// <returns></returns>
        public override SiteMapNode FindSiteMapNode(string rawUrl)
        {
            // basic parameters checks
            if (rawUrl == null)
            {
                string errMessage = "[E]MenuSiteMapProvider FindSiteMapNode rawUrl null.";
                if ( NavTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                throw new ArgumentNullException( "rawUrl", errMessage );
            } // if

            rawUrl = rawUrl.Trim();
            if (rawUrl.Length == 0)
            {
                string errMessage = "[V]MenuSiteMapProvider FindSiteMapNode rawUrl empty.";
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                return null;
            } // if

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode rawUrl: {0}", rawUrl), NavTraceSwitch.Sw.Info);
            }

            string virtualPath = rawUrl;

            // try to get the ParentPageID either from query string parameter "CurrentParentPageID" or path component before the last one
            int posCurrentParentPageID = -1;
            int currentParentPageID = -1;

            // query string parameter "CurrentParentPageID"
            posCurrentParentPageID = rawUrl.IndexOf("CurrentParentPageID=");
            if (posCurrentParentPageID != -1)
            {
                string idAsText = rawUrl.Substring(posCurrentParentPageID + "CurrentParentPageID=".Length).Trim();
                
                int endIndex = idAsText.IndexOf( '&' );
                if ( endIndex != -1 )
                {
                    idAsText = idAsText.Substring( 0, endIndex );
                }

                currentParentPageID = int.Parse( idAsText );

                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode PageId: {0}", currentParentPageID), NavTraceSwitch.Sw.Info);
                }
            } // if
            else
            {
                // component of the path, the third from the end
                string[] pathSegments = rawUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (pathSegments.Length > 3)
                {
                    string strPageId = pathSegments[pathSegments.Length - 3];
                    if (NavTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode strPageId: {0}", strPageId), NavTraceSwitch.Sw.Info);
                    }

                    // try to match the id which follows the two underscore header __
                    int endIndex = strPageId.IndexOf( "__" );
                    if ( endIndex != -1 )
                    {
                        // remove this header
                        strPageId = strPageId.Substring( endIndex + 2 );

                        if ( Char.IsNumber( strPageId[0] ) )
                        {
                            currentParentPageID = int.Parse( strPageId );
                            posCurrentParentPageID = 0;

                            if ( NavTraceSwitch.Sw.TraceVerbose )
                            {
                                Trace.WriteLine( string.Format( CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode CurrentParentPageID: {0}", currentParentPageID ), NavTraceSwitch.Sw.Info );
                            }
                        } // if
                    } // if
                } // if
            } // else

            // IF not successfull get id from rawUrl pageid=<number>
            if ( posCurrentParentPageID == -1 )
            {
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode ParentPageId not found trying url rewritter rawurl: {0}", rawUrl), NavTraceSwitch.Sw.Info);
                }

                // try from string "pageid=<number>" after url rewritter to get normalized name and parameters
                Rewrite.NET.Rewrite urlRewrite = new Rewrite.NET.Rewrite();
                bool decoded = urlRewrite.DecodeUrl( HttpContext.Current.ApplicationInstance, ref rawUrl );
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( string.Format( CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode ParentPageId after rewritter decoded: {0}, rawurl: {1}", decoded, rawUrl ), NavTraceSwitch.Sw.Info );
                }

                posCurrentParentPageID = rawUrl.IndexOf( "pageid=", StringComparison.InvariantCultureIgnoreCase );
                if ( posCurrentParentPageID != -1 )
                {
                    string idAsText = rawUrl.Substring( posCurrentParentPageID + "pageid=".Length ).Trim();

                    int endIndex = idAsText.IndexOf( '&' );
                    if ( endIndex != -1 )
                    {
                        idAsText = idAsText.Substring( 0, endIndex );
                    }

                    currentParentPageID = int.Parse( idAsText );

                    if ( NavTraceSwitch.Sw.TraceVerbose )
                    {
                        Trace.WriteLine( string.Format( CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode PageId: {0}", currentParentPageID ), NavTraceSwitch.Sw.Info );
                    }
                } // if
            } // if

            if (posCurrentParentPageID == -1)
            {
                posCurrentParentPageID = rawUrl.IndexOf('?');
                if (posCurrentParentPageID != -1)
                {
                    virtualPath = rawUrl.Substring(0, posCurrentParentPageID);
                }

                // check for ~/
                if (VirtualPathUtility.IsAppRelative(virtualPath))
                {
                    virtualPath = VirtualPathUtility.ToAbsolute(virtualPath);
                } // if

                /// add querystring back to virtual path
                if (posCurrentParentPageID != -1)
                {
                    virtualPath += rawUrl.Substring(posCurrentParentPageID);
                }

                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine( string.Format( CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider FindSiteMapNode virtualPath: {0}", virtualPath ), NavTraceSwitch.Sw.Info );
                }
            } // if

            // if the page id is unassigned then assign it the portal pageid value
            if (currentParentPageID == 0 || currentParentPageID == -1)
            {
                if (portalSettings != null && portalSettings.ActivePageSettings != null)
                {
                    currentParentPageID = portalSettings.ActivePageSettings.PageID;
                } // if
            } // if

            /// only runs once but checks everytime, this insures cache remains and is remembered
            /// must be called before accessing the KeyTable thru FindSiteMapNode properties based on URL
            /// or thru ParentPageId applicability
            BuildSiteMap();

            // attempt to lookup pages by path, then other details
            if (currentParentPageID == -1)
            {
                return ReturnNodeIfAccessible((SiteMapNode)UrlTable[virtualPath]);
            }
            else if ( currentParentPageID == 0 )
            {
                return ReturnNodeIfAccessible(this.RootNode);
            }

            // static lookup with parent tab

            return ReturnNodeIfAccessible((SiteMapNode)KeyTable[(currentParentPageID).ToString()]);
        }

        /// <summary>
        /// Gets the child nodes.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            // basic parameters checks
            if (node == null)
            {
                string errMessage = "[E]MenuSiteMapProvider GetChildNodes node is null";
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                throw new ArgumentNullException( "node", errMessage );
            }

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider GetChildNodes node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            BuildSiteMap();

            SiteMapNodeCollection collection = (SiteMapNodeCollection)ChildNodeCollectionTable[node];
            if (collection == null)
            {
                SiteMapNode tempNode = (SiteMapNode)KeyTable[node.Key];
                if (tempNode != null)
                {
                    collection = (SiteMapNodeCollection)ChildNodeCollectionTable[tempNode];
                }
            }

            if (collection != null)
            {
                // no role trimming, just return the _accessible list (from above)
                if (!SecurityTrimmingEnabled) return System.Web.SiteMapNodeCollection.ReadOnly(collection);

                // copy the collection and return the result                
                HttpContext context = HttpContext.Current; // only reference once

                SiteMapNodeCollection tempCollection = new SiteMapNodeCollection(collection.Count);
                foreach (SiteMapNode subNode in collection)
                {
                    if (subNode.IsAccessibleToUser(context))
                    {
                        tempCollection.Add(subNode);
                    }
                } // foreach

                return System.Web.SiteMapNodeCollection.ReadOnly(tempCollection);
            } // if

            // otherwise, no child nodes exist for the caller, so return an empty collection
            return Empty;
        }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public override SiteMapNode GetParentNode(SiteMapNode node)
        {
            // basic parameters checks
            if (node == null)
            {
                string errMessage = "[E]MenuSiteMapProvider GetParentNode node is null";
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                throw new ArgumentNullException( "node", errMessage );
            } // if

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider GetParentNode node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            BuildSiteMap();

            // get the cached parent node reference and if not resolved, attempt to refresh node based on kay and retry
            SiteMapNode parent = (SiteMapNode)ParentNodeTable[node];
            if (parent == null)
            {
                SiteMapNode tempNode = (SiteMapNode)KeyTable[node.Key];
                if (tempNode != null)
                {
                    parent = (SiteMapNode)ParentNodeTable[tempNode];
                }
            } // if

            // check for deeper level provider with sitemap chaining
            if (parent == null && ParentProvider != null)
            {
                parent = ParentProvider.GetParentNode(node);
            } // if

            // if same node references are passed in, then null is the required return value.  This
            // is a restriction of object reference equality, not value equality.
            if (object.ReferenceEquals(parent, node)) parent = null;

            // return the parent node
            return ReturnNodeIfAccessible(parent);
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="node">The node.</param>
        protected override void RemoveNode(SiteMapNode node)
        {
            // basic parameters checks
            if (node == null)
            {
                string errMessage = "[E]MenuSiteMapProvider RemoveNode node is null";
                if ( NavTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                throw new ArgumentNullException( "node", errMessage );
            } // if

            if (NavTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider RemoveNode node.Key: {0}", node.Key), NavTraceSwitch.Sw.Info);
            }

            // use a lock to restrict access from external users (not part of the provider) to this provider
            lock (_lock)
            {
                // get any parent node if you can (node might have been removed from parent)
                SiteMapNode parentNode = (SiteMapNode)ParentNodeTable[node];
                if (ParentNodeTable.Contains(node))
                {
                    ParentNodeTable.Remove(node);
                }

                // remove node from parent ChildNodeCollection if parent is still available            
                if (parentNode != null)
                {
                    SiteMapNodeCollection children = (SiteMapNodeCollection)ChildNodeCollectionTable[parentNode];
                    if (children != null && children.Contains(node))
                    {
                        children.Remove(node);
                    }
                } // if

                // remove node from dictionaries
                string nodeUrl = node.Url;
                if (nodeUrl != null && nodeUrl.Length > 0)
                {
                    if (UrlTable.Contains(nodeUrl))
                    {
                        UrlTable.Remove(nodeUrl);
                    }
                }

                string nodeKey = node.Key;
                if (KeyTable.Contains(nodeKey))
                {
                    KeyTable.Remove(nodeKey);
                }
            } // lock
        }

        /// <summary>
        /// Returns the node if accessible.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        internal SiteMapNode ReturnNodeIfAccessible(SiteMapNode node)
        {
            if (node == null) return null;

            return node;
        }

        /// <summary>
        /// Builds the sitemap in memory when it is not already built for the current user and returns its root node.
        /// The content depends on the authorized pages, the bind option and the current user;
        /// it is cleared when the language changes.
        /// </summary>
        public SiteMapNode BuildSiteMap()
        {
            lock (_lock)
            {
                if (!this.IsInitialized)
                {
                    if (NavTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]MenuSiteMapProvider BuildSiteMap BuildSiteMap called incorrectly.", NavTraceSwitch.Sw.Info);
                    }
                    throw new Exception("[E]MenuSiteMapProvider BuildSiteMap BuildSiteMap called incorrectly.");
                } // if

                HttpContext context = HttpContext.Current;
                string user = (context != null && context.User != null) ? context.User.Identity.Name : builtForUser;
                if (rootNode == null || user != builtForUser)
                {
                    // for AddNode
                    Clear();
                    builtForUser = user;

                    // get settings from persistent storage/db 
                    AuthorizedPageStripDetail authorizedPages = null;

                    int currentParentPageId = 0;

                    authorizedPages = new AuthorizedPageStripDetail(Bind, ParentPageID, CurrentParentPageID);
                    ParentPageID = authorizedPages.ParentPageID;
                    CurrentParentPageID = authorizedPages.CurrentParentPageID;

                    if (NavTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider BuildSiteMap Pages.Cout: {0}", authorizedPages.Count), NavTraceSwitch.Sw.Info);
                    }
                    if (authorizedPages.Count <= 0)
                    {
                        return null;
                    } // if

                    // build sitemap in memory with defined parent
                    bool isFormAuthentication = Config.AuthenticationMode == AuthenticationMode.Forms;

                    IZenreNoUser currentUser = PortalSettings.CurrentUser;
                    bool isUserAuthenticated = currentUser != null ? !currentUser.IsAnonymous : false;

                    if (ParentPageID == -1)
                    {
                        bool rootFound = false;

                        // rootnode exist
                        if (authorizedPages.Count == 1 && authorizedPages[0].OkForMenus)
                        {
                            if (isFormAuthentication || (!isFormAuthentication && !authorizedPages[0].FormsOnly))
                            {
                                if (isUserAuthenticated || (!isUserAuthenticated && !authorizedPages[0].AuthenticatedOnly))
                                {
                                    currentParentPageId = authorizedPages[0].ID;
                                    rootNode = new SiteMapNode(this, currentParentPageId.ToString(), BuildNodeUrl(currentParentPageId), authorizedPages[0].Name, authorizedPages[0].Name);
                                    rootFound = true;
                                }
                            }
                        }

                        if (!rootFound)
                        {
                            // no rootnode
                            currentParentPageId = 0;
                            string rootPageName = LocalizeHelper.Localize("PROV_ROOT_LEVEL", "Root");
                            rootNode = new SiteMapNode(this, currentParentPageId.ToString(), BuildNodeUrl(currentParentPageId), rootPageName, rootPageName);
                        }
                    }
                    else
                    {
                        currentParentPageId = ParentPageID;
                        rootNode = new SiteMapNode(this, currentParentPageId.ToString(), BuildNodeUrl(currentParentPageId), authorizedPages[0].Name, authorizedPages[0].Name);
                    } // if

                    for (int i = 0; i < authorizedPages.Count; i++)
                    {
                        PageStripDetails pageDetail = authorizedPages[i];

                        if (pageDetail.OkForMenus)
                        {
                            if (isFormAuthentication || (!isFormAuthentication && !pageDetail.FormsOnly))
                            {
                                if (isUserAuthenticated || (!isUserAuthenticated && !pageDetail.AuthenticatedOnly))
                                {
                                    SiteMapNode node = null;

                                    if (pageDetail.ID != currentParentPageId)
                                    {
                                        node = new SiteMapNode(this, pageDetail.PageID.ToString(), BuildNodeUrl(pageDetail.PageID), pageDetail.PageKeyPhrase, pageDetail.PageTitle);
                                    }
                                    else
                                    {
                                        node = rootNode;
                                    }

                                    // Store menu item in the TabIndex
                                    RecurseNode(pageDetail.Pages, node);

                                    // add pagies (get tabs into collection)
                                    AddNode(node, rootNode);
                                } // if
                            } // if
                        } // if
                    } // for
                } // if
            } // lock

            return rootNode;
        }


        /// <summary>
        /// Add a node to the menu providers DataSource.
        /// </summary>
        /// <param name="node">The new node to add to the collection.</param>
        /// <param name="parentNode">The Parent SiteMapNode that the new node will be added after.</param>
        protected override void AddNode(SiteMapNode node, SiteMapNode parentNode)
        {
            // basic parameters checks
            if (node == null)
            {
                string errMessage = "[E]MenuSiteMapProvider AddNode Null Node";
                if ( NavTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                }
                throw new ArgumentNullException( "node", errMessage );
            } // if

            // use a lock to restrict access from external users (not part of the provider) to this provider
            lock (_lock)
            {
                // virtual nodes do not always have a url, so check for url if available
                bool hasUrl = false;

                // check url
                string url = node.Url;
                if (!string.IsNullOrEmpty(url)) // NOT VIRTUAL
                {
                    // do not overwite the entry
                    if (UrlTable[url] != null)
                    {
                        string errMessage = string.Format( "[E]MenuSiteMapProvider AddNode url already in dictionary key:{0}", url );
                        if ( NavTraceSwitch.Sw.TraceError )
                        {
                            Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                        }
                        throw new InvalidOperationException( errMessage );
                    } // if
                    hasUrl = true;
                } // if

                // check key
                string key = node.Key;
                if (KeyTable.Contains(key))
                {
                    string errMessage = string.Format( "[E]MenuSiteMapProvider AddNode Key already in dictionary key:{0}", key );
                    if ( NavTraceSwitch.Sw.TraceError )
                    {
                        Trace.WriteLine( errMessage, NavTraceSwitch.Sw.Info );
                    }
                    throw new InvalidOperationException( errMessage );
                } // if

                // add to hashtables cache
                KeyTable[key] = node;

                if (hasUrl)
                {
                    UrlTable[url] = node;
                } // if

                if (parentNode != null)
                {
                    ParentNodeTable[node] = parentNode;
                    if (ChildNodeCollectionTable[parentNode] == null)
                    {
                        ChildNodeCollectionTable[parentNode] = new SiteMapNodeCollection();
                    }
                    ((SiteMapNodeCollection)ChildNodeCollectionTable[parentNode]).Add(node);
                }
            } // lock
        }

        /// <summary>
        /// Recurses the node.  Recurses the tree table nodes (adds title of the page as a sitemap node to the sitemap)
        /// </summary>
        /// <param name="t">The t.</param>
        /// <param name="nd">The nd.</param>
        /// <returns></returns>
        protected SiteMapNode RecurseNode(PageStripDetailsList t, SiteMapNode nd)
        {
            if (t.Count <= 0)
            {
                return nd;
            }

            // Get Current Users Security Mode
            bool isFormAuthentication = Config.AuthenticationMode == AuthenticationMode.Forms;
            IZenreNoUser user = PortalSettings.CurrentUser;
            bool isAnonymousAndAuthenticateChecked = user != null ? !user.IsAnonymous : false;

            // Run down the list of tabs
            for (int i = 0; i < t.Count; i++)
            {
                PageStripDetails pageKeyValuePair = t[i];

                if (NavTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider RecurseNode PageName: {0}, PageID: {1}", pageKeyValuePair.PageName, pageKeyValuePair.PageID), NavTraceSwitch.Sw.Info);
                }

                if (pageKeyValuePair.OkForMenus)
                {
                    // If the tab is not authorized to be seen in form auth context in context, then continue
                    if (isFormAuthentication == true || (isFormAuthentication == false && pageKeyValuePair.FormsOnly == false))
                    {
                        // Check Authentication (Login)
                        if (isAnonymousAndAuthenticateChecked == true || (isAnonymousAndAuthenticateChecked == false && pageKeyValuePair.AuthenticatedOnly == false))
                        {
                            // check the user roles
                            if (PortalSecurity.IsUserInRoles(pageKeyValuePair.AuthorizedRoles))
                            {
                                // Create a new SiteMapNode for the page and pass along the Recursing Container
                                SiteMapNode nodeTab = new SiteMapNode(this, pageKeyValuePair.PageID.ToString(), BuildNodeUrl(pageKeyValuePair.PageID), pageKeyValuePair.PageKeyPhrase, pageKeyValuePair.PageTitle);
                                RecurseNode(pageKeyValuePair.Pages, nodeTab);
                                
                                // add nodeTab to parent node container
                                AddNode(nodeTab, nd);

                                if (NavTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]MenuSiteMapProvider RecursePanelItem Adding Key: {0},", nd.Key), NavTraceSwitch.Sw.Info);
                                }
                            } // if
                        } // if
                        // Otherwise, the user is a guest user and the tab should be skipped
                    } // if
                } // if
            } // for

            // return the container for recursion, root returned if called by build map provider
            return nd;
        }

        /// <summary>
        /// Builds the node URL.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        private string BuildNodeUrl( int id )
        {
            string url = string.Empty;

            if ( id != 0 )
            {
                url = HttpUrlBuilder.BuildUrlWithCustomAttributes( portalSettings.ActivePageSettings.PageID,
                   string.Format( "{0}={1}", "CurrentParentPageID", id ) );
            }
            else
            {
                url = HttpUrlBuilder.BuildUrl( portalSettings.ActivePageSettings.PageID );
            }

            if ( NavTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine( string.Format( CultureInfo.InvariantCulture,
                    "[V]MenuSiteMapProvider BuildNodeUrl id: {0}, url: {1}", id, url ), NavTraceSwitch.Sw.Info );
            }

            return url;
        }
        #endregion
    }
}
