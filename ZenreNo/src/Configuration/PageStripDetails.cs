/*
 * Defines page metadata used by navigation menus, plus a sorted table of setting-group names.
 * PageStripDetails carries a page's identity, parent, ordering, flags and labels as public fields
 * that XmlSerializer writes as attributes of a MenuItem element. Alias properties share those same
 * fields. Its Pages property loads the child page list through PageSettings and keeps it in the
 * shared cache under a per-portal, per-page key, so later reads reuse it until the global pages
 * dependency drops it. CompareTo orders pages by PageOrder, and PageItem adds a nesting depth for
 * nested listings.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Xml.Serialization;

using ZenreNo.Configuration.Settings;
using ZenreNo.Diagnostics;
using static ZenreNo.Settings.Cache;

#region Page Strip Details

namespace ZenreNo.Configuration {

    /// <summary>
    /// A simple class defining the group paint configuration
    /// </summary>
    public class SettingItemGroups : System.Collections.Generic.SortedDictionary<int, string> {

        /// <summary>
        /// Built once when the type is first used; each further construction builds an equal but
        /// separate table.
        /// </summary>
        public static SettingItemGroups AllGroups = new SettingItemGroups();

        /// <summary>
        /// Group status settings
        /// </summary>        
        public SettingItemGroups() {
            // Entries stay sorted by key, not by the order of these calls, so when enumerated, 1
            // (MODULE_SPECIAL_SETTINGS) comes right after 0 and 150000 comes after 140000. Add
            // throws on a repeated key, so each new group needs an unused number.
            Add(0, "None");
		    Add(100000, "THEME_SETTINGS");
            Add(110000, "LAYOUT_SETTINGS");
    		Add(115000, "ADVANCED_LAYOUT_SETTINGS");
            Add(150000, "SETTING_MANAGT_SETTINGS");
            Add(120000, "SECURITY_USER_SETTINGS");
            Add(130000, "CULTURE_SETTINGS");
            Add(140000, "BUTTON_DISPLAY_SETTINGS");
            Add(1, "MODULE_SPECIAL_SETTINGS");
            Add(160000, "META_SETTINGS");
            Add(170000, "MISC_SETTINGS");
            Add(180000, "NAVIGATION_SETTINGS");
            Add(1000000, "CUSTOM_USER_SETTINGS");
			Add(200000, "CRM_SETTINGS"); 
		    Add(300000, "CRM_ECOMMERCE_SETTINGS");
            Add(400000, "CRM_IMAGE_SETTINGS");
            Add(410000, "CRM_ADDRESS_SETTINGS");
            
            // Logs the entry count, 17 here, only when the settings trace switch is at verbose
            // level.
            SettingsTraceSwitch sw = SettingsTraceSwitch.Sw;
            if (sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[V]SettingItemGroups AllGroups created count: {0}",
                    Count), sw.Info);
            }
        }
        
    }

    /// <summary>
    ///     PageStripDetails holds information 
    ///     about nav and a lot about a page
    /// </summary>
    [XmlType(TypeName = "MenuItem")]
    public class PageStripDetails : IComparable {
        #region declarations

        /// <summary>
        /// These public fields, plus PageID and PortalID below, are what XmlSerializer writes as
        /// attributes. Some attribute names differ from the field names, e.g. AuthorizedRoles is
        /// written as AuthRoles and PageName as Label.
        /// </summary>
        [XmlAttribute("AuthRoles")]
        public string AuthorizedRoles = string.Empty;
        [XmlAttribute("ParentPageID")]
        public int ParentPageID;
        [XmlAttribute("PageLayout")]
        public string PageLayout = string.Empty;
        [XmlAttribute("PageImage")]
        public string PageImage = string.Empty;
        [XmlAttribute("PageIndex")]
        public int PageIndex;
        [XmlAttribute("PageOrder")]
        public int PageOrder;
        [XmlAttribute("Flags")]
        public TELVELORPageFlags Flags;
        /// <summary>
        /// Holds number of enabled modules on the page.
        /// A page without modules can't be displayed in menus.
        /// </summary>
        [XmlAttribute("nbModules")]
        public int nbModules;
        [XmlAttribute("Label")]
        public string PageName = string.Empty;
        [XmlAttribute("PageTitle")]
        public string PageTitle = string.Empty;
		[XmlAttribute("PageKeyPhrase")]
		public string PageKeyPhrase = string.Empty;
		[XmlAttribute("UrlName")]
        public string UrlName = string.Empty;
        /// <summary>
        /// Backing fields shared by PageID and ID, and by PortalID, so both properties in the ID
        /// pair read and write the same value.
        /// </summary>
        private int _pageID;
        private int _portalID;

        #endregion declarations

        #region properties


        [XmlAttribute("ID")]
        public int PageID {
            get { return _pageID; }
            set { _pageID = value; }
        }
        [XmlAttribute("PortalID")]
        public int PortalID {
            get { return _portalID; }
            set { _portalID = value; }
        }

        /// <summary>
        /// True when the page belongs to the common portal rather than to a single portal.
        /// </summary>
        public bool isCommonPage {
            get {
                return PortalID == StStr.CommonPortalID;
            }
        }

        /// <summary>
        /// Nullable because the answer depends on the current request: null outside a request or
        /// when the request holds no PortalSettings, otherwise whether the page's portal matches
        /// the request's portal.
        /// </summary>
        public bool? isOwnedPage {
            get {
                if (HttpContext.Current == null) {
                    return null;
                }
                PortalSettings pSettings = (PortalSettings) 
                    HttpContext.Current.Items["PortalSettings"];
                if (pSettings == null) {
                    return null;
                }
                return PortalID == pSettings.PortalID;
            }
        }

        /// <summary>
        /// Order, Name, ID and ParentTabID are aliases: setting Order to 5 also makes PageOrder 5,
        /// and the same holds for the other pairs.
        /// </summary>
        public int Order {
            get { return PageOrder; }
            set { PageOrder = value; }
        }
                
        public string Name {
            get { return PageName; }
            set { PageName = value; }
        }

        public int ID {
            get { return _pageID; }
            set { _pageID = value; }
        }

        public int ParentTabID {
            get { return ParentPageID; }
            set { ParentPageID = value; }
        }

        /// <summary>
        /// real content
        /// </summary>
        [XmlArray(ElementName = "MenuGroup", IsNullable = false)]
        public PageStripDetailsList Pages {
            get {
                // A common-portal page has no portal of its own, so its child list is loaded and
                // cached under the portal of the current request. Each portal therefore gets its
                // own copy instead of sharing one entry.
                int portalForKey = PortalID;
                if(PortalID == StStr.CommonPortalID) {
                    PortalSettings pSettings = (PortalSettings)
                        HttpContext.Current.Items["PortalSettings"];
                    if(pSettings != null) {
                        portalForKey = pSettings.PortalID;
                    }
                }
                // The key combines portal and page, so each page has one cached child list per
                // portal.
                string key = Key.TabNavigationSettings(portalForKey, _pageID);
                            
                PageStripDetailsList retVal;
                bool exists = CurrentCache.Exists(key);
                NavTraceSwitch navSwitch = NavTraceSwitch.Sw;
                if (navSwitch.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture, "[V]PageStripDetail Pages GET found in cache: {0}, PortalID: {1}, PageID: {2}",
                        exists, portalForKey, _pageID), navSwitch.Info);
                }
                // On a miss the list is built by PageSettings and stored with the global pages
                // dependency, so once that dependency is invalidated the next read rebuilds it.
                if (!exists) {
                    retVal = PageSettings.GetPageSettingsPagesBox(portalForKey, _pageID);
                                        
                    CurrentCache.Insert(key, retVal,
                        CurrentCache.GlobalPagesDependency());
                } else {
                    retVal = (PageStripDetailsList)CurrentCache.Get(key);
                }
                return retVal;
            }
        }

        #endregion properties

        #region IComparable Members

        /// <summary>
        /// Orders pages by PageOrder alone, so sorting puts lower values first: a page with 10
        /// compared to one with 20 returns -1. Any page is greater than null, and an object that is
        /// not a PageStripDetails makes the cast throw.
        /// </summary>
        public int CompareTo(object value) {
            if (value == null) {
                return 1;
            }

            int otherValue = ((PageStripDetails) value).PageOrder;
            if (PageOrder == otherValue) {
                return 0;
            } else if (PageOrder < otherValue) {
                return -1;
            } else if (PageOrder > otherValue) {
                return 1;
            } else {
                return 0;
            }
        }

        #endregion

        #region new helper properties

        /// <summary>
        /// Is this page a menu item
        /// </summary>
        public bool OkForMenus {
            get {
                // Flags is a bit set; the page counts as menu-suitable unless every bit of
                // NotOkForMenu is set.
                return ((Flags & TELVELORPageFlags.NotOkForMenu) != TELVELORPageFlags.NotOkForMenu);
            }
        }

        /// <summary>
        /// Is this page a form-only page
        /// </summary>
        public bool FormsOnly {
            get {
                // This and the checks below are true only when all bits of the named flag are set,
                // whatever the other flags hold.
                return ((Flags & TELVELORPageFlags.OnlyFormsAuthentication) == TELVELORPageFlags.OnlyFormsAuthentication);
            }
        }

        /// <summary>
        /// Marks whether this is only visible
        /// when authenticated
        /// </summary>
        public bool AuthenticatedOnly {
            get {
                return ((Flags & TELVELORPageFlags.OnlyAuthenticated) == TELVELORPageFlags.OnlyAuthenticated);
            }
        }

        /// <summary>
        /// Is this page a login page
        /// </summary>
        public bool LoginPage {
            get {
                return ((Flags & TELVELORPageFlags.IsLoginPage) == TELVELORPageFlags.IsLoginPage);
            }
        }

        public bool RegisterPage {
            get {
                return ((Flags & TELVELORPageFlags.IsRegisterPage) == TELVELORPageFlags.IsRegisterPage);
            }
        }

        #endregion
    }

    /// <summary>
    /// Add a very small class that allows an NestLevel to be added
    ///   without breaking compatability
    /// </summary>
    public class PageItem : PageStripDetails {

        /// <summary>
        /// Depth of the page in a nested listing; it stays 0 until set.
        /// </summary>
        private int _nestLevel;

        public int NestLevel {
            get { return _nestLevel; }
            set { _nestLevel = value; }
        }

    }
}

#endregion Page Strip Details
