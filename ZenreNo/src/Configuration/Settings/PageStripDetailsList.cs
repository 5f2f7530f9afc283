/*
 * Turns page rows from a SqlDataReader into PageStripDetails objects, or PageItem objects that
 * also carry a nest level, and appends them to this list. The rows come either from a PagesDB
 * query that the list opens and closes itself, or from a reader the caller supplies.
 * AuthorizedPageStripDetail builds on that list to show pages in navigation. It works out a parent
 * page ID from a BindOption and the request's PortalSettings. It then keeps only the direct
 * children of that parent in portalSettings.DesktopPages that the current user may see, and caches
 * the result per user, bind option, IDs, port, content language, portal and active page. Both
 * classes read PortalSettings lazily from the current HttpContext.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Web.Configuration;

using ZenreNo.Diagnostics;
using ZenreNo.Security;
using ZenreNo.Settings;
using ZenreNo.UI.WebControls;

namespace ZenreNo.Configuration.Settings
{
    ///<summary>
    /// A class that represents a collection of PageStripDetails objects.
    ///</summary>
    public class PageStripDetailsList : List<PageStripDetails>
    {
        /// <summary>
        /// Holds the result of the last ReadData call made through a constructor or GetPagesFlat;
        /// it stays false after the parameterless constructor or when the query itself throws
        /// before ReadData runs.
        /// </summary>
        public bool initialized;

        private PortalSettings _portalSettings = null;
        protected PortalSettings portalSettings
        {
            get
            {
                // Read once from the current request's Items under "PortalSettings" and then kept
                // for the life of this list, so the getter needs a live HttpContext on its first
                // call.
                if (_portalSettings == null)
                {
                    _portalSettings = (PortalSettings)System.Web.HttpContext.Current.Items["PortalSettings"];
                }
                return _portalSettings;
            }
        }

        public PageStripDetailsList()
        { }

        public PageStripDetailsList(int portalID, string CurrentLayout)
        {
            // Loads every page of portalID; a failing query is traced and swallowed, so callers
            // must check initialized rather than expect an exception.
            SqlDataReader result = null;
            try
            {
                PagesDB pages = new PagesDB();
                result = pages.GetAllPortalPages(portalID);
                // read all tabs from the database
                initialized = ReadData(result, CurrentLayout, false);
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]PageStripDetailsList Ctor PortalID: {0}, ex: {1}", portalID, ex), SettingsTraceSwitch.Sw.Info);
            }
            finally
            {
                // The reader is closed here because this constructor opened it; the reader-taking
                // constructor leaves closing to its caller.
                if (result != null) result.Close();
            }
        }

        public PageStripDetailsList(SqlDataReader result, string CurrentLayout)
        {
            // Failures inside ReadData are already caught there, so this catch only sees errors
            // raised outside the read loop.
            try
            {
                // read all tabs from the database
                initialized = ReadData(result, CurrentLayout, false);
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]PageStripDetailsList Ctor with SqlDataReader ex: {0}", ex), SettingsTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Appends one entry per remaining row without clearing the list and returns true only when
        /// the whole reader was consumed; if a row fails, the entries added before it stay in the
        /// list and false is returned. isPageItem selects PageItem objects and the extra NestLevel
        /// column.
        /// </summary>
        public bool ReadData(SqlDataReader result, string CurrentLayout, bool isPageItem)
        {
            if (SettingsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PageStripDetailsList ReadData BEG CurrentLayout: '{0}', isPageItem: {1}.", CurrentLayout, isPageItem), SettingsTraceSwitch.Sw.Info);

            bool ret = false;
            try
            {
                // populate the tab collection
                while (result.Read())
                {
                    PageStripDetails p = isPageItem ? new PageItem() : new PageStripDetails();
                    p.PageID = (int)result["TabID"];
                    p.PortalID = (int)result["PortalID"];
                    // A null parent becomes 0, the parent ID that BindOptionTop lists as the top
                    // level.
                    p.ParentPageID = Convert.IsDBNull(result["ParentTabID"]) ? 0 : (int)result["ParentTabID"];
                    p.PageName = (string)result["TabName"];
                    p.PageTitle = (string)result["PageTitle"];
                    p.PageKeyPhrase = (string)result["PageKeyPhrase"];
                    // ToString is used here, so a null TabSkinID gives an empty string instead of
                    // failing a cast.
                    p.PageImage = result["TabSkinID"].ToString().Trim();
                    p.PageOrder = (int)result["TabOrder"];
                    // The layout is not read from the row; every page gets the caller's layout,
                    // which ResetLayouts can later overwrite.
                    p.PageLayout = CurrentLayout;
                    // Flags keeps its default when TabLayout is null.
                    if (result["TabLayout"] != DBNull.Value)
                    {
                        p.Flags = (TELVELORPageFlags)result["TabLayout"];
                    }
                    p.AuthorizedRoles = (string)result["AuthorizedRoles"];

                    if (result["UrlName"] != DBNull.Value)
                    {
                        p.UrlName = ((string)result["UrlName"]);
                    };

                    p.nbModules = (int)result["nbModules"];
                    // NestLevel is read only for PageItem rows, so plain page queries need not
                    // return that column.
                    if (isPageItem)
                        ((PageItem)p).NestLevel = (int)result["NestLevel"];

                    // add the page to the collection
                    Add(p);
                    if (SettingsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PageStripDetailsList ReadData pageID: {0}, PortalID: {1}, PageName: {2}, PageOrder: {3}.", p.PageID, p.PortalID, p.PageName, p.PageOrder), SettingsTraceSwitch.Sw.Info);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]PageStripDetailsList ReadData ex: {0}", ex), SettingsTraceSwitch.Sw.Info);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reset the layout if this is a layout change event (and in XP or 2005/Initalization BasePage)
        /// </summary>
        /// <param name="CurrentLayout"></param>
        public void ResetLayouts(string CurrentLayout)
        {
            // Overwrites the layout of every entry in place; nothing is reloaded.
            foreach (PageStripDetails t in this)
            {
                t.PageLayout = CurrentLayout;
            }
        }

        /// <summary>
        /// Get All portal pages
        /// </summary>
        /// <param name="portalID"></param>
        /// <returns></returns>
        public bool GetPagesFlat(int portalID)
        {
            // Loads the flat page list for portalID as PageItem entries with an empty layout,
            // appending to any entries already present.
            SqlDataReader result = null;
            try
            {
                PagesDB pages = new PagesDB();
                result = pages.GetPagesFlat(portalID);
                // read all tabs from the database
                initialized = ReadData(result, string.Empty, true);
            }
            catch (Exception ex)
            {
                if (SettingsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]PageStripDetailsList Ctor PortalID: {0}, ex: {1}", portalID, ex), SettingsTraceSwitch.Sw.Info);
            }
            finally
            {
                if (result != null) result.Close();
            }
            // If the query throws before ReadData runs, initialized keeps its previous value,
            // which is then returned.
            return initialized;
        }
    }

    /// <summary>
    /// A class that inherits from PageStripDetailsCollection.
    /// Reading a portal tabs and removes all tabs to which the user 
    /// does not have at least viewing permissions.
    /// </summary>
    public class AuthorizedPageStripDetail : PageStripDetailsList
    {
        /// <summary>
        /// The mode that decides how CurrentParentPageID is resolved when it is passed as -1.
        /// </summary>
        private BindOption Bind;
        /// <summary>
        /// -1 means no parent was given; BindOptionDefinedParent requires a real value here.
        /// </summary>
        public int ParentPageID = -1;
        /// <summary>
        /// After the switch below, this holds the page whose children are listed; -1 on entry means
        /// it is worked out from the active page.
        /// </summary>
        public int CurrentParentPageID = -1;

        /// <summary>
        /// Fills the list from cache when possible, otherwise resolves the parent page, filters the
        /// portal's desktop pages into this list and caches this instance.
        /// </summary>
        public AuthorizedPageStripDetail(BindOption Bd, int wParentPageID, int wCurrentParentPageID)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor BindOption: {0}, wParentPageID: {1}, wCurrentParentPageID: {2}", Bd, wParentPageID, wCurrentParentPageID), NavTraceSwitch.Sw.Info);

            // Without a request there is no PortalSettings or user, so the list stays empty and
            // the fields keep their defaults.
            if (System.Web.HttpContext.Current == null)
                return;

            Bind = Bd;
            CurrentParentPageID = wCurrentParentPageID;
            ParentPageID = wParentPageID;

            // The key is built from the IDs as passed, before any -1 is resolved below. Example:
            // user 5, BindOptionTop and both IDs -1 give
            // "_AuthorizedPageStripDetail-5-BindOptionTop--1--1-" followed by port, content
            // language, portal ID and active page ID.
            string CacheKey = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", "_" + typeof(AuthorizedPageStripDetail).Name, PortalSecurity.Wrapper.userId,
                this.Bind.ToString(), this.CurrentParentPageID, this.ParentPageID,
                Config.UrlPort, portalSettings.PortalContentLanguage, portalSettings.PortalID, portalSettings.ActivePageSettings.PageID);
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor CKey: {0}",CacheKey), NavTraceSwitch.Sw.Info);

            // On a hit the cached entries are copied into this new instance, and
            // CurrentParentPageID keeps the value passed in, -1 included.
            if (Cache.CurrentCache.Exists(CacheKey))
            {
                if (NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor found in cache ckey: {0}", CacheKey), NavTraceSwitch.Sw.Info);
                this.AddRange((AuthorizedPageStripDetail)Cache.CurrentCache.Get(CacheKey));
                return;
            }

            try
            {
                // Each case replaces CurrentParentPageID only when it is -1; an explicit value
                // from the caller is used as given.
                switch (this.Bind)
                {
                    // get the children of the root tab
                    case BindOption.BindOptionTop:
                        if (NavTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor GetTabs 0, ActivePage.PageID: {0}", portalSettings.ActivePageSettings.PageID), NavTraceSwitch.Sw.Info);
                        // 0 is the parent ID of top-level pages, because ReadData maps a null
                        // parent to 0.
                        if (this.CurrentParentPageID == -1)
                            this.CurrentParentPageID = 0;
                        break;

                    // get the CurrentParentPageID tab items
                    case BindOption.BindOptionCurrentChilds:
                        if (this.CurrentParentPageID == -1)
                            this.CurrentParentPageID = PortalSettings.GetRootPage(portalSettings.ActivePageSettings, portalSettings.DesktopPages).PageID;
                        if (NavTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor GetTabs CurrentParentPageID : {0}, ActivePage.PageID: {1}", CurrentParentPageID, portalSettings.ActivePageSettings.PageID), NavTraceSwitch.Sw.Info);
                        break;

                    // get the siblings of the active page
                    case BindOption.BindOptionSubtabSibling:
                    case BindOption.BindOptionSiblings:
                        if (this.CurrentParentPageID == -1)
                        {
                            // Example: active page 12 with parent 0 gives 12, so its children are
                            // listed; with parent 7 it gives 7, so page 12 and its siblings are
                            // listed.
                            if (portalSettings.ActivePageSettings.ParentPageID == 0)
                                this.CurrentParentPageID = portalSettings.ActivePageSettings.PageID;
                            else
                                this.CurrentParentPageID = portalSettings.ActivePageSettings.ParentPageID;
                        }
                        if (NavTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor GetTabs currentTabRoot: {0}, ActivePage.PageID: {1}", CurrentParentPageID, portalSettings.ActivePageSettings.PageID), NavTraceSwitch.Sw.Info);
                        break;

                    // return the children of the current tabs
                    case BindOption.BindOptionChildren:
                    case BindOption.BindOptionTabSibling:
                        if (this.CurrentParentPageID == -1)
                            this.CurrentParentPageID = portalSettings.ActivePageSettings.PageID;
                        if (NavTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail Ctor GetTabs currentTabRoot: {0}, ActivePage.PageID: {0}",portalSettings.ActivePageSettings.PageID), NavTraceSwitch.Sw.Info);
                        break;

                    case BindOption.BindOptionDefinedParent:
                        // error your controller must pass the parent page ID when bind option is BindOptionDefinedParent
                        if (this.ParentPageID == -1)
                        {
                            string message = string.Format("[E]AuthorizedPageStripDetail Ctor bind option BindOptionDefinedParent and no ParentPageID: {0}", this.Bind);
                            if (NavTraceSwitch.Sw.TraceError)
                                Trace.WriteLine(message, NavTraceSwitch.Sw.Info);
                            // The catch below traces and rethrows this, so nothing is cached for a
                            // missing parent.
                            throw new Exception(message);
                        }
                        if (this.CurrentParentPageID == -1)
                            this.CurrentParentPageID = this.ParentPageID;
                        break;

                    default:
                        // error
                        {
                            string message = string.Format("[E]AuthorizedPageStripDetail Ctor unknown bind option : {0}", this.Bind);
                            if (NavTraceSwitch.Sw.TraceError)
                                Trace.WriteLine(message, NavTraceSwitch.Sw.Info); 
                            // An unhandled bind option also ends up rethrown by the catch below,
                            // leaving the list empty and uncached.
                            throw new Exception(message);
                        }
                }

                // The source is the full page list in PortalSettings, not a fresh database query.
                GetTabs(this.CurrentParentPageID,portalSettings.DesktopPages);

                // Only a list built without error is cached, and it is this instance that is
                // stored; later hits copy from it.
                Cache.CurrentCache.InsertVLong(CacheKey,this, Cache.CurrentCache.GlobalPagesDependency());
            }
            catch (Exception ex)
            {
                if (NavTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]AuthorizedPageStripDetail Bind: {0}, CurrentParentPageID: {1}, InitDataSource ex: {2}",this.Bind,this.CurrentParentPageID,ex), NavTraceSwitch.Sw.Info);
                // A bare throw keeps the original stack trace after the error is logged.
                throw;
            }
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]AuthorizedPageStripDetail InitDataSource END.",NavTraceSwitch.Sw.Info);
        }

        #region Collection population methods

        /// <summary>
        /// The GetTabs function adds to this collection the authorized child PageStripDetails of parentID.
        ///</summary> 
        private void GetTabs(int parentID, PageStripDetailsList Tabs)
        {
            // Makes a single pass over Tabs, so the result keeps their order; it adds direct
            // children only, with no recursion into grandchildren, and does not clear entries
            // already present.
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail GetTabs BEG parentID: {0}, Count: {1}", parentID, Tabs.Count), NavTraceSwitch.Sw.Info);
            // Checked once before the loop because it depends only on configuration, not on the
            // page.
            bool FormsAuthentication = Config.AuthenticationMode == AuthenticationMode.Forms;

            // iterate through the temporary collection
            for (int i = 0; i < Tabs.Count; i++)
            {
                PageStripDetails crtTab = Tabs[i];
                if (NavTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail GetTabs tab.PageName: {0}, ParentPageID: {1}, parentID: {2}", crtTab.PageName, crtTab.ParentPageID, parentID), NavTraceSwitch.Sw.Info);
                if (crtTab.OkForMenus) // These are not displayed in the pagestrips
                {
                    // Under Forms authentication every page passes this test; under any other mode
                    // pages marked FormsOnly are left out.
                    if ((FormsAuthentication) || !FormsAuthentication && !crtTab.FormsOnly)
                    {
                        // see whether this item is a child of the parent item
                        if (crtTab.ParentPageID == parentID && PortalSecurity.IsUserInRoles(crtTab.AuthorizedRoles))
                        {
                            // if it is – add it
                            if (NavTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail GetTabs authorizedTabs.Add tab.PageName: {0}, PageID: {1}", crtTab.PageName, crtTab.PageID), NavTraceSwitch.Sw.Info);
                            // The same PageStripDetails object is shared with the source list, so
                            // changes made through either list show in both.
                            this.Add(crtTab);
                        }
                    }
                }
            }
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]AuthorizedPageStripDetail GetTabs END Count: {0}",this.Count), NavTraceSwitch.Sw.Info);
        }
        #endregion
    }
}
