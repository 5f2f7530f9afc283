/*
 * Holds the shared constants that the portal code uses as portal and page identifiers, database
 * column and parameter names, settings keys, layout paths and markup fragments, plus a bit-flag
 * enum of page options. Every member of StStr is a compile-time const, so its value is copied into
 * each assembly that reads it, and a change here takes effect elsewhere only after those
 * assemblies are rebuilt. Keys are matched by their text, so callers must go by each value rather
 * than by the member name. Several members share one value. Nothing here holds state or runs code.
 */
using System;

namespace ZenreNo.Configuration
{
    /// <summary>
    /// Common Constants used in the Portal.
    /// </summary>
    public class StStr
    {
        #region Module Definition Guids
        /// <summary>
        /// The add module unique identifier
        /// </summary>
        public const string AddModuleGuid = "{350CED6F-6739-43f3-8BF1-1D95187CA0BF}";
        /// <summary>
        /// The login module unique identifier
        /// </summary>
        public const string LoginModuleGuid = "{B5998A2C-77C3-4e4c-B025-4358E00AE8D9}";
        /// <summary>
        /// The language switcher unique identifier
        /// </summary>
        public const string LanguageSwitcherGuid = "{25E3290E-3B9A-4302-9384-9CA01243C00F}";
        /// <summary>
        /// The modules definitions unique identifier
        /// </summary>
        public const string ModulesDefinitionsGuid = "{5E0DB0C7-FD54-4F55-ACF5-6ECF0EFA59C0}";
        /// <summary>
        /// The site settings unique identifier
        /// </summary>
        public const string SiteSettingsGuid = "{EBBB01B1-FBB5-4E79-8FC4-59BCA1D0554E}";
        /// <summary>
        /// The portal pages manager unique identifier
        /// </summary>
        public const string PortalPagesManagerGuid = "{1C575D94-70FC-4A83-80C3-2087F726CBB3}";
        /// <summary>
        /// The CRM field localizer module unique identifier
        /// </summary>
        public const string CrmFieldLocalizerGuid = "{B4734DDE-DDC8-41fe-B19F-34CEF1523C55}";
        /// <summary>
        /// The announcements unique identifier
        /// </summary>
        public const string AnnouncementsGuid = "{CE55A821-2449-4903-BA1A-EC16DB93F8DB}";
        /// <summary>
        /// The announcement runtime unique identifier
        /// </summary>
        public const string AnnouncementRtGuid = "{9C20B03F-B385-48c1-B01E-6D3076FA2ECC}";
        /// <summary>
        /// The RSS reader unique identifier
        /// </summary>
        public const string RssReaderGuid = "{26C1FA26-0181-4b22-A2D1-6E206599C04D}";

        #endregion

        #region Portal Branch constants 
        /// <summary>
        /// <para>Portal Branch Constants.</para>
        /// </summary>
        public const int DefaultPortalID = 0;
        /// <summary>
        /// DefaultPortalID is 0 while the three branch ids are negative and distinct (-2, -3 and
        /// -1), so plain equality tells each apart from the default and from each other;
        /// PageRecyclerPortalID is the one nearest zero even though it is declared last.
        /// </summary>
        public const int CommonPortalID = -2;
        public const int ReservedPagesPortalID = -3;
        public const int PageRecyclerPortalID = -1;
        /// <summary>
        /// Area and group names are plain strings compared by value; Area_ZenreNo and Group_ZenreNo
        /// carry their own member name as text, while the rest use words or short codes.
        /// </summary>
        public const string Area_ZenreNo = "Area_ZenreNo";
        public const string Group_ZenreNo = "Group_ZenreNo";
        public const string Area_Workplace = "Workplace";
        public const string Group_MyWork = "MyWork";
        public const string Group_Customers = "Customers";
        /// <summary>
        /// Sales, Marketing, Service and Settings each use one string for both the area and the
        /// group (both sales constants are "SFA"), so code holding only the text cannot tell
        /// whether it came from the area or the group constant.
        /// </summary>
        public const string Area_Sales = "SFA";
        public const string Group_Sales = "SFA";
        public const string Area_Marketing = "MA";
        public const string Group_Marketing = "MA";
        public const string Area_Service = "CS";
        public const string Group_Service = "CS";
        /// <summary>
        /// Group_Scheduling has no matching area constant in this class.
        /// </summary>
        public const string Group_Scheduling = "SM";
        public const string Area_Settings = "Settings";
        public const string Group_Settings = "Settings";
        public const string Area_ResourceCenter = "ResourceCenter";
        /// <summary>
        /// Group_ResourceCenter holds "Settings", the same text as Group_Settings, so anything
        /// grouped by this value lands in the same group as the settings items.
        /// </summary>
        public const string Group_ResourceCenter = "Settings";

        #endregion

        #region Page constants
        /// <summary>
        /// <para>Page Constants.</para>
        /// </summary>
        public const int HomePageID = 1;
        /// <summary>
        /// WelcomePageID, HomePageID and PageWelcomeID all equal 1, so a comparison against any of
        /// them matches the same page, and two of them cannot be case labels in one switch because
        /// duplicate case values do not compile.
        /// </summary>
        public const int WelcomePageID = 1;
        /// <summary>
        /// These page ids step by 10 from 10 to 70, and each value is repeated under a Page...ID
        /// name further down; AdminPageID and PageAdminID are both 10, and ReportsPageID and
        /// PageReportsID are both 70.
        /// </summary>
        public const int AdminPageID = 10;
        public const int UsersPageID = 20;
        public const int CrmPagesPageID = 30;
        public const int WebPagesPageID = 40;
        public const int IFramePagesPageID = 50;
        public const int SepPageID = 60;
        public const int ReportsPageID = 70;

        /// <summary>
        /// Tool page ids step by 100 from 100 to 700; UsersToolsPageID shares the value 700 with
        /// PageAdminUsersID below.
        /// </summary>
        public const int PortalsToolsPageID = 100;
        public const int SiteSettingsPageID = 200;
        public const int ModulesToolsPageID = 300;
        public const int PagesToolsPageID = 400;
        public const int SiteToolsPageID = 500;
        public const int CrmToolsPageID = 600;
        public const int UsersToolsPageID = 700;

        public const int PageWelcomeID = 1;
        /// <summary>
        /// RegisterPageID through PageEditProfileID count up by one from 21 to 26, just above
        /// UsersPageID (20) and below CrmPagesPageID (30).
        /// </summary>
        public const int RegisterPageID = 21;
        public const int LoginPageID = 22;
        public const int PageLogoffID = 23;
        public const int PageChangePwdID = 24;
        public const int PageRecoverPwdID = 25;
        public const int PageEditProfileID = 26;

        /// <summary>
        /// strPageAdminID is the text form of PageAdminID (10) but is not computed from it, because
        /// a const string cannot call int.ToString(); if either value changes, the other must be
        /// edited by hand to match.
        /// </summary>
        public const string strPageAdminID = "10";
        public const int PageAdminID = 10;
        public const int PageUsersID = 20;
        public const int PageCrmID = 30;
        /// <summary>
        /// strPageWebID is likewise the hand-written text of PageWebID (40), and the two must be
        /// kept equal.
        /// </summary>
        public const string strPageWebID = "40";
        public const int PageWebID = 40;
        public const int PageIFrameID = 50;
        public const int PageSepID = 60;
        public const int PageReportsID = 70;

        /// <summary>
        /// PageAdminUsersID, PageDemoCRMID and PageDemoWebID step by 100 after the tool ids;
        /// PageDefaultWelcome, at 1001, is the largest page id in this class.
        /// </summary>
        public const int PageAdminUsersID = 700;
        public const int PageDemoCRMID = 800;
        public const int PageDemoWebID = 900;
        public const int PageDefaultWelcome = 1001;

        //**** Custom Web Pages reserved ID's

        public const int PageImageManMenuID = 950;
        /// <summary>
        /// The menu ids from 950 to 969 are consecutive: counting PageImageManMenuID as entry 1,
        /// entry N has the value 949 + N, so PagePackage4MenuID is 949 + 4 = 953 and
        /// PagePackage20MenuID is 949 + 20 = 969.
        /// </summary>
        public const int PageECommerceMenuID = 951;
        public const int PageEMailingMenuID = 952;
        public const int PagePackage4MenuID = 953;
        public const int PagePackage5MenuID = 954;
        public const int PagePackage6MenuID = 955;
        public const int PagePackage7MenuID = 956;
        public const int PagePackage8MenuID = 957;
        public const int PagePackage9MenuID = 958;
        public const int PagePackage10MenuID = 959;
        public const int PagePackage11MenuID = 960;
        public const int PagePackage12MenuID = 961;
        public const int PagePackage13MenuID = 962;
        public const int PagePackage14MenuID = 963;
        public const int PagePackage15MenuID = 964;
        public const int PagePackage16MenuID = 965;
        public const int PagePackage17MenuID = 966;
        public const int PagePackage18MenuID = 967;
        public const int PagePackage19MenuID = 968;
        public const int PagePackage20MenuID = 969;

        /// <summary>
        /// The next block starts at 980, leaving 970 to 979 unassigned in this class; PageCRMImage
        /// is 980 and PageAddCRMImage is 981.
        /// </summary>
        public const int PageCRMImage = 980;
        public const int PageAddCRMImage = 981;
        public const int PageReservedPackage3 = 982;
        /// <summary>
        /// The ecommerce tool ids run consecutively from 983 to 991, one per page, in declaration
        /// order.
        /// </summary>
        public const int PageECommerceTools = 983;
        public const int PageECommerceProviders = 984;
        public const int PageECommerceProductCaegories = 985;
        public const int PageECommerceTaxesManager = 986;
        public const int PageECommerceDownload = 987;
        public const int PageECommerceDownLoadManager = 988;
        public const int PageECommerceUsersDowbnload = 989;
        public const int PageECommerceProductDownload = 990;
        public const int PageECommerceSelling = 991;
        public const int PageReservedPackage13 = 992;
        /// <summary>
        /// The two e-mailing ids, 993 and 994, follow PageReservedPackage13 at 992.
        /// </summary>
        public const int PageEMailingTemplateEditor = 993;
        public const int PageEMailingBulkSend = 994;
        public const int PageReservedPackage16 = 995;
        public const int PageReservedPackage17 = 996;
        public const int PageReservedPackage18 = 987;
        public const int PageReservedPackage19 = 988;
        public const int PageReservedPackage20 = 989;

        /// <summary>
        /// These two ecommerce ids are small values, 11 and 12, lying between PageAdminID (10) and
        /// PageUsersID (20) rather than in the 980s block with the other ecommerce pages.
        /// </summary>
        public const int PageECommerceEndTransac = 11;
        public const int PageECommerceLogin = 12;

        //** Not Assigned
        public const int PageIDNotAssigned = 0;
        /// <summary>
        /// All three not-assigned markers are 0, so a stored page, module or parent id of 0 reads
        /// as not set; the smallest real page id in this class is 1.
        /// </summary>
        public const int ModuleIDNotAssigned = 0;
        public const int parentDBIdNotSet = 0;
        #endregion


        #region XML constants

        /// <summary>
        /// XML values
        /// </summary>
        public const string XMLFriendlyName = "FriendlyName";
        /// <summary>
        /// XMLFriendlyName and XMLUsage have the same text, character for character, as
        /// DBFriendlyName and DBUsage further down.
        /// </summary>
        public const string XMLDesktopSource = "DesktopSource";
        public const string XMLUsage = "Usage";

        #endregion

        #region ADO DB Constants

        /// <summary>
        /// Database key constants.
        /// </summary>
        public const string DBLCID = "LCID";
        public const string DBDefLCID = "DefLCID";
        public const string DBModuleID = "ModuleID";
        public const string DBModuleDefID = "ModuleDefID";
        public const string DBModuleTitle = "ModuleTitle";
        /// <summary>
        /// PortalID and DBPortalID both hold "PortalID", so either name yields the same key.
        /// </summary>
        public const string PortalID = "PortalID";
        /// <summary>
        /// The DBSite... keys use Page text ("PageID", "ParentPageID", "PageOrder"), while
        /// DBPageID, DBParentPageID and DBPageOrder use Tab text ("TabID", "ParentTabID",
        /// "TabOrder"); go by the value, not the member name, when choosing one.
        /// </summary>
        public const string DBSitePageID = "PageID";
        public const string DBSiteParentPageID = "ParentPageID";
        public const string DBSitePageOrder = "PageOrder";
        public const string DBPageID = "TabID";
        /// <summary>
        /// "nbModules" is the only key in this group whose text starts in lower case, so any
        /// case-sensitive lookup must use it exactly as written.
        /// </summary>
        public const string DBPageNbModules = "nbModules";
        public const string DBParentPageID = "ParentTabID";
        public const string DBPackageName = "PackageName";
        public const string DBRelease = "Release";
        public const string DBVersion = "Version";
        public const string DBReleaseDate = "ReleaseDate";
        /// <summary>
        /// DBPageName, DBPageLayout and DBPageSkin also map to Tab text: "TabName", "TabLayout" and
        /// "TabSkinID".
        /// </summary>
        public const string DBPageName = "TabName";
        public const string DBPageTitle = "PageTitle";
        public const string DBPageKeyPhrase = "PageKeyPhrase";
        public const string DBPageOrder = "TabOrder";
        public const string DBPageLayout = "TabLayout";
        public const string DBAuthRoles = "AuthorizedRoles";
        public const string DBUrlName = "UrlName";
        public const string DBPageSkin = "TabSkinID";
        public const string DBNestLevel = "NestLevel";

        /// <summary>
        /// The portal keys pair with parameters of the same text plus @; ATOldPortalAlias, further
        /// down, has no DB key here.
        /// </summary>
        public const string DBPortalName = "PortalName";
        public const string DBBaseAlias = "BaseAlias";
        public const string DBPortalAlias = "PortalAlias";
        public const string DBPortalPath = "PortalPath";
        public const string DBCrmServer = "CrmServer";
        public const string DBCrmOrganization = "CrmOrganization";
        public const string DBPortalType = "PortalType";

        public const string DBSettingName = "SettingName";
        public const string DBSettingValue = "SettingValue";
        public const string DBSettingGroup = "SettingGroup";
        /// <summary>
        /// The Authorized...Roles keys and the shorter ...Roles keys below are different texts; for
        /// example, DBAuthorizedViewRoles is "AuthorizedViewRoles" and DBViewRoles is "ViewRoles",
        /// so one cannot stand in for the other.
        /// </summary>
        public const string DBAuthorizedViewRoles = "AuthorizedViewRoles";
        public const string DBAuthorizedEditRoles = "AuthorizedEditRoles";
        public const string DBAuthorizedAddRoles = "AuthorizedAddRoles";
        public const string DBAuthorizedDeleteRoles = "AuthorizedDeleteRoles";
        public const string DBAuthorizedPropertiesRoles = "AuthorizedPropertiesRoles";
        public const string DBAuthorizedMoveModuleRoles = "AuthorizedMoveModuleRoles";
        public const string DBAuthorizedDeleteModuleRoles = "AuthorizedDeleteModuleRoles";
        public const string DBSupportCollapsable = "SupportCollapsable";
        public const string DBShowEveryWhere = "ShowEveryWhere";
        public const string DBCacheTime = "CacheTime";
        public const string DBModuleOrder = "ModuleOrder";
        public const string DBAdmin = "Admin";
        public const string DBVersionType = "VersionType";
        public const string DBPaneName = "PaneName";
        public const string DBModuleSettingsID = "ModuleSettingsID";
        public const string DBAddRoles = "AddRoles";
        public const string DBApprovalRoles = "ApprovalRoles";
        public const string DBAssemblyName = "AssemblyName";
        public const string DBClassName = "ClassName";
        public const string DBCategory = "Category";
        public const string DBDeleteModuleRoles = "DeleteModuleRoles";
        public const string DBDeleteRoles = "DeleteRoles";
        public const string DBDesktopSrc = "DesktopSrc";
        public const string DBEditRoles = "EditRoles";
        public const string DBFriendlyName = "FriendlyName";
        public const string DBGeneralModDefID = "GeneralModDefID";
        public const string DBLock = "Lock";
        public const string DBGuid = "Guid";
        public const string DBMoveModuleRoles = "MoveModuleRoles";
        public const string DBPortalID = "PortalID";
        public const string DBPropertiesRoles = "PropertiesRoles";
        public const string DBViewRoles = "ViewRoles";
        public const string DBUsage = "Usage";
        public const string DBAccessRoles = "AccessRoles";

        #region SQL Parms

        /// <summary>
        /// Database parameters.
        /// </summary>
        public const string ATReturnValue = "@ReturnValue";
        public const string ATPortalID = "@PortalID";
        public const string ATPortalName = "@PortalName";
        public const string ATBaseAlias = "@BaseAlias";
        public const string ATPortalPath = "@PortalPath";
        public const string ATCrmServer = "@CrmServer";
        public const string ATCrmOrganization = "@CrmOrganization";
        public const string ATPortalType = "@PortalType";

        public const string ATParentPageID = "@ParentTabID";
        public const string ATPageOrder = "@TabOrder";
        public const string ATTabLayout = "@TabLayout";
        /// <summary>
        /// ATNbPanes sits beside five separate width names, ATWidth0 to ATWidth4, so a sixth width
        /// would need a new constant.
        /// </summary>
        public const string ATNbPanes = "@NbPanes";
        public const string ATWidth0 = "@Width0";
        public const string ATWidth1 = "@Width1";
        public const string ATWidth2 = "@Width2";
        public const string ATWidth3 = "@Width3";
        public const string ATWidth4 = "@Width4";
        public const string ATAuthRoles = "@AuthRoles";

        public const string ATUrlName = "@UrlName";
        public const string ATPackageName = "@PackageName";
        public const string ATRelease = "@Release";
        public const string ATVersion = "@Version";
        public const string ATReleaseDate = "@ReleaseDate";
        public const string ATPageName = "@TabName";
        public const string ATPageTitle = "@PageTitle";
        public const string ATPageKeyPhrase = "@PageKeyPhrase";
        public const string ATPageSkin = "@TabSkinID";
        public const string ATSitePageID = "@PageID";
        public const string ATPageID = "@TabID";
        public const string ATAuthorizedRoles = "@AuthorizedRoles";

        public const string ATPortalAlias = "@PortalAlias";
        /// <summary>
        /// ATOldPortalAlias differs from ATPortalAlias, so both names can be added to one command
        /// without clashing.
        /// </summary>
        public const string ATOldPortalAlias = "@OldPortalAlias";
        public const string ATPortalLanguage = "@PortalLanguage";
        public const string ATLCID = "@LCID";
        public const string ATDefLCID = "@DefLCID";

        public const string ATModuleID = "@ModuleID";
        /// <summary>
        /// ATItemID, ATCrmItemID and ATUserID have no DB key counterparts in this class.
        /// </summary>
        public const string ATItemID = "@ItemID";
        public const string ATCrmItemID = "@CrmItemID";
        public const string ATSettingName = "@SettingName";
        public const string ATSettingValue = "@SettingValue";
        public const string ATSettingGroup = "@SettingGroup";
        public const string ATUserID = "@UserID";
        public const string ATAuthorizedViewRoles = "@AuthorizedViewRoles";
        public const string ATAuthorizedEditRoles = "@AuthorizedEditRoles";
        public const string ATAuthorizedAddRoles = "@AuthorizedAddRoles";
        public const string ATAuthorizedDeleteRoles = "@AuthorizedDeleteRoles";
        public const string ATAuthorizedPropertiesRoles = "@AuthorizedPropertiesRoles";
        public const string ATAuthorizedMoveModuleRoles = "@AuthorizedMoveModuleRoles";
        public const string ATAuthorizedDeleteModuleRoles = "@AuthorizedDeleteModuleRoles";
        public const string ATSupportCollapsable = "@SupportCollapsable";
        public const string ATShowEveryWhere = "@ShowEveryWhere";
        public const string ATCacheTime = "@CacheTime";
        public const string ATModuleOrder = "@ModuleOrder";
        /// <summary>
        /// ATmoduleName has a lower-case m after the @ and no DB counterpart; keep the text exactly
        /// as written.
        /// </summary>
        public const string ATmoduleName = "@moduleName";
        public const string ATAdmin = "@Admin";
        public const string ATVersionType = "@VersionType";
        public const string ATPaneName = "@PaneName";
        public const string ATModuleSettingsID = "@ModuleSettingsID";
        public const string ATAddRoles = "@AddRoles";
        public const string ATApprovalRoles = "@ApprovalRoles";
        public const string ATAssemblyName = "@AssemblyName";
        public const string ATClassName = "@ClassName";
        public const string ATCategory = "@Category";
        public const string ATDeleteModuleRoles = "@DeleteModuleRoles";
        public const string ATDeleteRoles = "@DeleteRoles";
        public const string ATDesktopSrc = "@DesktopSrc";
        public const string ATEditRoles = "@EditRoles";
        public const string ATFriendlyName = "@FriendlyName";
        public const string ATGeneralModDefID = "@GeneralModDefID";
        public const string ATLock = "@Lock";
        public const string ATGuid = "@Guid";
        public const string ATModuleDefID = "@ModuleDefID";
        public const string ATModuleTitle = "@ModuleTitle";
        public const string ATMoveModuleRoles = "@MoveModuleRoles";
        public const string ATPropertiesRoles = "@PropertiesRoles";
        public const string ATViewRoles = "@ViewRoles";
        public const string ATUsage = "@Usage";
        public const string ATAccessRoles = "@AccessRoles";

        #endregion

        #endregion

        #region Settings constants
        /// <summary>
        /// <para>Site Settings Constants.</para>
        /// </summary>
        public const string Editor = "EDITOR";
        /// <summary>
        /// Width, Height, Editor and GoogleTranslate are short keys without the SITESETTINGS_
        /// prefix; the site-level keys below are separate strings and are not built from these.
        /// </summary>
        public const string Width = "WIDTH";
        public const string Height = "HEIGHT";
        /// <summary>
        /// SiteSettingsGoogleTranslate below holds this same text after "SITESETTINGS_", written
        /// out in full.
        /// </summary>
        public const string GoogleTranslate = "GOGGLE_TRANSLATE";

        public const string MODULE_IMAGE_FOLDER = "MODULE_IMAGE_FOLDER";

        /// <summary>
        /// Each SITESETTINGS_ key is written out in full rather than joined from a shared prefix,
        /// so changing the prefix means editing every one of them.
        /// </summary>
        public const string SiteSettingsLogo = "SITESETTINGS_LOGO";

        public const string CustomLayout = "CUSTOMLAYOUT";
        public const string PageModuleCustomLayout = "PAGE_MODULE_CUSTOM_LAYOUT";
        public const string PageModuleCustomLayoutAlt = "PAGE_MODULE_CUSTOM_LAYOUT_ALT";
        public const string PageCustomTheme = "PAGE_CUSTOMTHEME";
        /// <summary>
        /// UseStyleSheetTheme ("CUSTOMUSESTYLESHEETTHEME") and SiteUSeStyleSheetTheme
        /// ("SITESETTINGS_USE_STYLESHEET_THEME") are different keys.
        /// </summary>
        public const string UseStyleSheetTheme = "CUSTOMUSESTYLESHEETTHEME";
        public const string CustomMenuImage = "CUSTOMMENUIMAGE";
        public const string SiteSettingsPageLayout = "SITESETTINGS_PAGE_LAYOUT";
        public const string SiteMasterPageFile = "SITESETTINGS_MASTERPAGEFILE";
        public const string SiteModulesLayout = "SITESETTINGS_MODULELAYOUT";
        public const string SiteModulesLayoutAlt = "SITESETTINGS_ALT_MODULELAYOUT";
        public const string SiteTheme2 = "SITESETTINGS_THEME_NET2";
        public const string SiteCrmTheme2 = "SITESETTINGS_THEME_CRM_NET2";
        public const string SiteSettingsCRMNoLayout = "SITESETTINGS_THEME_CRM_NOLAYOUT";
        public const string SiteSettingsCRMNUseFieldLocalizer = "SITESETTINGS_CRM_FIELD_LOCALIZER";
        public const string SiteUSeStyleSheetTheme = "SITESETTINGS_USE_STYLESHEET_THEME";
        public const string SiteAllowCustomModulesLayout = "SITESETTINGS_ALLOW_CUSTOM_MODULELAYOUT";
        public const string SiteAllowNewRegistration = "SITESETTINGS_ALLOW_NEW_REGISTRATION";
        public const string SiteDefaultLoginPage = "SITESETTINGS_DEFAULT_LOGIN_PAGE";
        public const string SiteDefaultRegisterPage = "SITESETTINGS_DEFAULT_REGISTER_PAGE";
        public const string SiteDefaultEditProfilePage = "SITESETTINGS_DEFAULT_EDITPROFILE_PAGE";
        public const string SiteRegisterType = "SITESETTINGS_REGISTER_TYPE";
        public const string SiteOnRegisterSendTo = "SITESETTINGS_ON_REGISTER_SEND_TO";
        public const string SiteOnRegisterSendFrom = "SITESETTINGS_ON_REGISTER_SEND_FROM";
        public const string SiteSettingsLangList = "SITESETTINGS_LANGLIST";
        public const string SiteSettingsDefaultEditor = "SITESETTINGS_DEFAULT_EDITOR";
        public const string SiteSettingsEditorWidth = "SITESETTINGS_EDITOR_WIDTH";
        public const string SiteSettingsEditorHeight = "SITESETTINGS_EDITOR_HEIGHT";
        public const string SiteSettingsGoogleTranslate = "SITESETTINGS_GOGGLE_TRANSLATE";
        /// <summary>
        /// Each of the seven SITESETTINGS_DEFAULT_..._FOLDER keys here has a matching
        /// Default...Folder value of "default" in the data-binding region; the DOCUMENT_WEBPATH key
        /// has none.
        /// </summary>
        public const string SiteSettingsDefaultCrmBackupFolder = "SITESETTINGS_DEFAULT_CRMBACKUP_FOLDER";
        public const string SiteSettingsDefaultImageFolder = "SITESETTINGS_DEFAULT_IMAGE_FOLDER";
        public const string SiteSettingsDefaultMediaFolder = "SITESETTINGS_DEFAULT_MEDIA_FOLDER";
        public const string SiteSettingsDefaultFlashFolder = "SITESETTINGS_DEFAULT_FLASH_FOLDER";
        public const string SiteSettingsDefaultSilverlightFolder = "SITESETTINGS_DEFAULT_SILVERLIGHT_FOLDER";
        public const string SiteSettingsDefaultDocumentsWebPath = "SITESETTINGS_DEFAULT_DOCUMENT_WEBPATH";
        public const string SiteSettingsDefaultDocumentsFolder = "SITESETTINGS_DEFAULT_DOCUMENT_FOLDER";
        public const string SiteSettingsDefaultTemplatesFolder = "SITESETTINGS_DEFAULT_TEMPLATE_FOLDER";
        public const string SiteSettingsShowModuleArrows = "SITESETTINGS_SHOW_MODULE_ARROWS";
        public const string SiteSettingsUseRecycler = "SITESETTINGS_USE_RECYCLER";
        public const string SiteSettingsUseCacheManager = "SITESETTINGS_USE_CACHEMANAGER";
        public const string SiteSettingsPublicSiteUrl = "SITESETTINGS_PUBLICSITE_URL";

        public const string SiteTermsOfService = "SITESETTINGS_TERMS_OF_SERVICE_PAGE";
        public const string SiteConfidentiality = "SITESETTINGS_CONFIDENTIALITY_PAGE";
        public const string SiteLicense = "SITESETTINGS_LICENSE_PAGE";

        public const string SiteSettingsPortalIsSecured = "SITESETTINGS_PORTAL_IS_SECURED";
        public const string SiteSettingsPortalSecuredDirs = "SITESETTINGS_PORTAL_SECURED_DIRS";
        public const string SiteSettingsSecuredByScript = "SITESETTINGS_PORTAL_SECUREDBY_SCRIPT";
        public const string SiteSettingsPageTitle = "SITESETTINGS_PAGE_TITLE";
        public const string SiteSettingsIE8BrowserMode = "SITESETTINGS_PAGE_IE8BROWSERMODE";
        public const string SiteSettingsPageMetaKeywords = "SITESETTINGS_PAGE_META_KEYWORDS";
        public const string SiteSettingsPageMetaDescription = "SITESETTINGS_PAGE_META_DESCRIPTION";
        public const string SiteSettingsPageMetaRobots = "SITESETTINGS_PAGE_META_ROBOTS";
        public const string SiteSettingsPageMetaEncoding = "SITESETTINGS_PAGE_META_ENCODING";
        public const string SiteSettingsPageMetaExpires = "SITESETTINGS_PAGE_META_EXPIRES";
        public const string SiteSettingsPageMetaRefresh = "SITESETTINGS_PAGE_META_REFRESH";
        public const string SiteSettingsSmtpOk = "SITESETTINGS_SMTP_OK";
        public const string SiteSettingsCountryFilter = "SITESETTINGS_COUNTRY_FILTER";

        public const string SiteSettingsPageKeyPhrase = "SITESETTINGS_PAGE_KEY_PHRASE";
        public const string SiteSettingsCombineCss = "SITESETTINGS_COMBINE_CSS";
        public const string SiteSettingsCompressCss = "SITESETTINGS_COMPRESS_CSS";
        public const string SiteSettingsCacheCssOnClient = "SITESETTINGS_CLIENT_CACHE_CSS";

        /// <summary>
        /// <para>Page Constants.</para>
        /// </summary>
        public const string PageMasterPageFile = "PAGE_CUSTOMMASTERPAGE";
        /// <summary>
        /// Page-level keys carry no prefix, unlike the SITESETTINGS_ keys; PageTitle ("PAGETITLE")
        /// and SiteSettingsPageTitle ("SITESETTINGS_PAGE_TITLE") are separate entries, and both
        /// differ from DBPageTitle ("PageTitle").
        /// </summary>
        public const string TabPlaceholder = "TABPLACEHOLDER";
        public const string TabLink = "TABLINK";
        public const string TabUrlKeyword = "TABURLKEYWORD";
        public const string UrlPageName = "URLPAGENAME";
        public const string PageTitle = "PAGETITLE";
        public const string IE8BrowserMode = "PAGEIE8BROWSERMODE";
        public const string PageMetaKeyWords = "PAGEMETAKEYWORDS";
        /// <summary>
        /// Each _under key is its base key plus a trailing underscore, written out rather than
        /// built from the base; appending "1" gives "PAGEMETAKEYWORDS_1", and editing the base key
        /// leaves this text unchanged.
        /// </summary>
        public const string PageMetaKeyWords_under = "PAGEMETAKEYWORDS_";
        public const string PageMetaDescription = "PAGEMETADESCRIPTION";
        public const string PageMetaDescription_under = "PAGEMETADESCRIPTION_";
        public const string PageMetaExpires = "PAGEMETAEXPIRES";
        public const string PageMetaRobots = "PAGEMETAROBOTS";
        public const string PageMetaRefresh = "PAGEMETAREFRESH";
        public const string PageEncoding = "PAGEENCODING";
        public const string PageKeyPhrase = "PAGEKEYPHRASE";
        public const string PageKeyPhrase_under = "PAGEKEYPHRASE_";
        public const string PageCRMEntityNameSettings = "PAGE_CRM_ENTITYNAME_SETTINGS";

        /// <summary>
        /// <para>Module Settings custom Constants.</para>
        /// </summary>
        public const string ModuleSettingsUseSettingsFrom = "MODULE_USE_SETTINGS_FROM";
        /// <summary>
        /// Module keys start with MODULESETTINGS_, except this one and
        /// ModuleSettingsUseSettingsFrom, which start with MODULE_USE_.
        /// </summary>
        public const string ModuleSettingsUseSettingsModule = "MODULE_USE_SETTINGS_MODULE";
        public const string ModuleSettingsApplyModuleLayout = "MODULESETTINGS_APPLY_MODULELAYOUT";
        public const string ModuleSettingsApplyLayoutNoSkin = "MODULESETTINGS_APPLY_LAYOUT_NOSKIN";
        public const string ModuleSettingsModuleLayoutDefault = "MODULESETTINGS_MODULELAYOUT_DEFAULT";
        public const string ModuleSettingsModuleLayoutAlt = "MODULESETTINGS_MODULELAYOUT_ALT";
        /// <summary>
        /// ModuleSettingsModuleLayout ("MODULESETTINGS_MODULELAYOUT") and
        /// ModuleSettingsModuleModuleLayout ("MODULESETTINGS_MODULE_MODULELAYOUT") are two
        /// different keys.
        /// </summary>
        public const string ModuleSettingsModuleLayout = "MODULESETTINGS_MODULELAYOUT";
        public const string ModuleSettingsModuleModuleLayout = "MODULESETTINGS_MODULE_MODULELAYOUT";
        public const string ModuleSettingsShowTitle = "MODULESETTINGS_SHOW_TITLE";
        public const string ModuleSettingsContentHeight = "MODULESETTINGS_CONTENT_HEIGHT";
        public const string ModuleSettingsContentWidth = "MODULESETTINGS_CONTENT_WIDTH";
        public const string ModuleSettingsContentScrolling = "MODULESETTINGS_CONTENT_SCROLLING";
        public const string ModuleSettingsWidthStretching = "MODULESETTINGS_WIDTH_STRETCHING";
        public const string ModuleSettingsUseInnerDiv = "MODULESETTINGS_USE_INNERDIV";
        public const string ModuleSettingsExtStyle = "MODULESETTINGS_EXTSTYLE";
        public const string ModuleSettingsExtCssClass = "MODULESETTINGS_EXTCSSCLASS";
        public const string ModuleSettingsStyle = "MODULESETTINGS_STYLE";
        public const string ModuleSettingsCssClass = "MODULESETTINGS_CSSCLASS";
        /// <summary>
        /// ModuleSettingsDefaultCssPosition and ModuleSettingsDefaultCssOverflow have no DEFAULT in
        /// their text: "MODULESETTINGS_CSSPOSITION" and "MODULESETTINGS_OVERFLOW".
        /// </summary>
        public const string ModuleSettingsDefaultCssPosition = "MODULESETTINGS_CSSPOSITION";
        public const string ModuleSettingsUseOverflow = "MODULESETTINGS_USE_OVERFLOW";
        public const string ModuleSettingsDefaultCssOverflow = "MODULESETTINGS_OVERFLOW";
        public const string ModuleSettingsButtonDisplay = "MODULESETTINGS_BUTTON_DISPLAY";
        public const string ModuleSettingsShowArrowButtons = "MODULESETTINGS_SHOW_ARROW_BUTTONS";
        public const string ModuleSettingsModuleButtonsAsPopup = "MODULESETTINGS_BUTTONS_AS_POPUP";
        public const string ModuleSettingsShowHelpButton = "MODULESETTINGS_SHOW_HELP_BUTTON";
        public const string ModuleSettingsCulture = "MODULESETTINGS_CULTURE";
        /// <summary>
        /// This key is PageCRMEntityNameSettings with MODULESETTINGS_ in place of PAGE_.
        /// </summary>
        public const string ModuleSettingsCRMEntityNameSettings = "MODULESETTINGS_CRM_ENTITYNAME_SETTINGS";
        public const string ModuleSettingsCRMEntityDisplayProperty = "MODULESETTINGS_CRM_ENTITY_DISPLAY_PROPERTY";
        public const string ModuleSettingsCRMDefault2PageEntityName = "MODULESETTINGS_CRM_DEFAULT_2_PAGE_ENTITYNAME";

        #endregion

        #region Args values

        /// <summary>
        /// <para>Panes Constants.</para>
        /// </summary>
        public const string PanesCount = "PanesCount";

        /// <summary>
        /// <para>Binary Constants.</para>
        /// </summary>
        public const string strFalse = "False";
        /// <summary>
        /// strTrue and strFalse equal the output of bool.ToString(), so text written from a bool
        /// matches them under ordinal comparison, while the lower-case pair does not; bool.Parse
        /// accepts both pairs because it ignores case.
        /// </summary>
        public const string strTrue = "True";
        public const string strSmFalse = "false";
        public const string strSmTrue = "true";

        /// <summary>
        /// <para>Database Null String Constants.</para>
        /// </summary>
        public const string UNKNOWN = "UNKNOWN";
        /// <summary>
        /// UNKNOWN and unknown differ only in case, so an ordinal comparison treats them as
        /// different and an ignore-case comparison treats them as equal.
        /// </summary>
        public const string unknown = "unknown";

        /// <summary>
        /// Role lists are joined with ";", so "A;B".Split(';') yields two entries, while "A;B;"
        /// yields a third, empty entry unless StringSplitOptions.RemoveEmptyEntries is passed.
        /// </summary>
        public const string RoleDelimiter = ";";
        public const string Anonymous = "anonymous";
        /// <summary>
        /// <para>Misc Constants.</para>
        /// </summary>
        public const string PortalPrefix = "SELTATIX_";
        /// <summary>
        /// Const concatenation is resolved at compile time, giving "SELTATIX_WinMgmt". Changing
        /// PortalPrefix also changes this key.
        /// </summary>
        public const string UserWinMgmtIndex = PortalPrefix + "WinMgmt";
        /// <summary>
        /// A cookie path of "/" makes the browser send the cookie with every request to the host
        /// rather than with requests under one folder only.
        /// </summary>
        public const string CookiePath = "/";
        public const string CVS = "CVS";
        /// <summary>
        /// HTML_SPACE is the non-breaking space entity and strBr is a self-closed line break;
        /// written as raw markup they render as a space and a line break, but if HTML-encoded they
        /// show as literal text.
        /// </summary>
        public const string HTML_SPACE = "&nbsp;";
        public const string strBr = "<br />";
        #endregion

        #region DataBinding Constants
        public const string SEPARATOR = "SEPARATOR";
        public const string INTERNAL = "INTERNAL_";
        public const string INTERNAL0 = "INTERNAL_0";
        /// <summary>
        /// INTERNALPARAM is a composite format string: string.Format(INTERNALPARAM, 0) returns
        /// "INTERNAL_0", equal to INTERNAL0 and to INTERNAL + "0", and with 12 it returns
        /// "INTERNAL_12".
        /// </summary>
        public const string INTERNALPARAM = "INTERNAL_{0}";
        public const string DisplayName = "DisplayName";
        /// <summary>
        /// Name/Val and smName/smVal differ only in case, so a case-sensitive binding must use the
        /// pair whose text matches the source.
        /// </summary>
        public const string Name = "Name";
        public const string Val = "Val";
        public const string smName = "name";
        public const string smVal = "val";
        public const string bgID = "ID";

        public const string Normal = "Normal";
        /// <summary>
        /// ADMIN_MOD_CAT, NORMAL_MOD_CAT and CRM_MOD_CAT hold their own names as text, while
        /// NormalModuleCat and CrmModuleCat hold "Normal" and "CRM"; NormalModuleCat has the same
        /// text as Normal.
        /// </summary>
        public const string ADMIN_MOD_CAT = "ADMIN_MOD_CAT";
        public const string NORMAL_MOD_CAT = "NORMAL_MOD_CAT";
        public const string NormalModuleCat = "Normal";
        public const string CRM_MOD_CAT = "CRM_MOD_CAT";
        public const string CrmModuleCat = "CRM";
        public const string WebPath = "WebPath";
        /// <summary>
        /// Every Default...Folder value is the same "default" text, so the value alone does not
        /// tell which folder it belongs to.
        /// </summary>
        public const string DefaultCrmBackupFolder = "default";
        public const string DefaultImageFolder = "default";
        public const string DefaultMediaFolder = "default";
        public const string DefaultFlashFolder = "default";
        public const string DefaultSilverlightFolder = "default";
        public const string DefaultDocumentsFolder = "default";
        /// <summary>
        /// DocumentsBaseFolderName is "Documents", capitalised, unlike the lower-case "default"
        /// values around it.
        /// </summary>
        public const string DocumentsBaseFolderName = "Documents";
        public const string DefaultTemplatesFolder = "default";

        /// <summary>
        /// DefaultLayoutName and DefaultModulesLayout share "Default", capitalised, unlike the
        /// lower-case folder defaults above; AltModulesLayout is "Alt".
        /// </summary>
        public const string DefaultLayoutName = "Default";
        public const string DefaultModulesLayout = "Default";
        public const string AltModulesLayout = "Alt";

        public const string ProductVersion = "ProductVersion";
        public const string CodeVersion = "CodeVersion";
        public const string strUrlReferrer = "UrlReferrer";

        public const string strSecurityCookieName = "SELTATIXSecurity";
        #endregion

        #region CurrentContexte and CurabrowsContextContent constants

        /// <summary>
        /// <para>Page Context Constants.</para>
        /// </summary>
        public const string strPortalSettings = "PortalSettings";
        /// <summary>
        /// strPortalSettings_Loading is strPortalSettings plus "_Loading", written out rather than
        /// joined, so editing one leaves the other unchanged.
        /// </summary>
        public const string strPortalSettings_Loading = "PortalSettings_Loading";
        public const string CurrentUser = "CurrentUser";

        /// <summary>
        /// These context keys are lower-case text; strModuleID is "mid", and strPageID "pageid" and
        /// strTabID "tabid" are different keys.
        /// </summary>
        public const string strPageID = "pageid";
        public const string strModuleID = "mid";
        public const string strItemID = "itemid";
        public const string strItemCrmID = "itemcrmid";

        public const string strTabID = "tabid";
        public const string strCurrentParentPageID = "CurrentParentPageID";
        public const string returnPageID = "returnPageID";
        public const string selectedItem = "selectedItem";

        /// <summary>
        /// Both values begin with an underscore, so when joined after another value they read as a
        /// suffix; "12" + AuthorizedPageStripDetail gives "12_AuthorizedPageStripDetail".
        /// </summary>
        public const string AuthorizedPageStripDetail = "_AuthorizedPageStripDetail";
        public const string PageNavigationSettings = "_PageNavigationSettings_";

        #endregion

        #region Portal layout constants
        /// <summary>
        /// <para>Modules layout Constants.</para>
        /// </summary>
        public const string ModulesLayoutFileName = "ModulesLayout.xml";
        /// <summary>
        /// The global and private folder pairs hold identical paths, so these strings alone give
        /// the same location for both; joining gives "/Design/ModulesLayouts" + "/" +
        /// ModulesLayoutFileName = "/Design/ModulesLayouts/ModulesLayout.xml", since the paths have
        /// a leading slash and no trailing one.
        /// </summary>
        public const string ModulesLayoutGlobalFolder = "/Design/ModulesLayouts";
        public const string ModulesLayoutPrivateFolder = "/Design/ModulesLayouts";
        public const string PagesLayoutGlobalFolder = "/Design/PagesLayouts";
        public const string PagesLayoutPrivateFolder = "/Design/PagesLayouts";
        /// <summary>
        /// ModuleLayoutName holds "Name", the same text as the Name constant in the data-binding
        /// region.
        /// </summary>
        public const string ModuleLayoutName = "Name";
        public const string ModuleLayoutMinimizeColor = "MinimizeColor";
        public const string ModuleLayoutCss = "Css";
        public const string ModuleLayoutParts = "LayoutParts";
        public const string ModuleLayoutPart = "Part";
        public const string ModuleLayoutPartHTML = "HTML";
        /// <summary>
        /// The six pane names are lower case and distinct, so a case-sensitive match must use them
        /// exactly.
        /// </summary>
        public const string globalPane = "globalpane";
        public const string leftPane = "leftpane";
        public const string contentPane = "contentpane";
        public const string rightPane = "rightpane";
        public const string headerPane = "headerpane";
        public const string footerPane = "footerpane";

        /// <summary>
        /// Div and Fieldset are lower-case HTML tag names.
        /// </summary>
        public const string Div = "div";
        public const string Fieldset = "fieldset";
        /// <summary>
        /// The four administration skin keys differ only by a trailing digit, and the first has
        /// none.
        /// </summary>
        public const string strAdminSkin = "AdministrationSkin";
        public const string strAdminSkin2 = "AdministrationSkin2";
        public const string strAdminSkin3 = "AdministrationSkin3";
        public const string strAdminSkin4 = "AdministrationSkin4";
        public const string strCRMPagesSkin = "CRMPagesSkin";
        public const string strWebPagesSkin = "WebPagesSkin";
        public const string strModulesSkin = "ModulesSkin";
        public const string strPagesSkin = "PagesSkin";
        public const string strSitesSettingsSkin = "SitesSettingsSkin";
        public const string strPortalManagementSkin = "PortalManagementSkin";
        public const string strParametersSkin = "ParametersSkin";
        public const string strDefaultSkin = "DefaultSkin";
        public const string strRegisterSkin = "RegisterSkin";
        #endregion
    }

    /// <summary>
    /// Each TELVELORPageFlags value after Normal is a distinct power of two, so values combine with
    /// |; for example, IsLoginPage | OnlyFormsAuthentication is 32 + 2 = 34. Test one flag with
    /// (flags &amp; TELVELORPageFlags.SecureLoc) != 0 or HasFlag; HasFlag(Normal) returns true for
    /// every value because Normal is 0.
    /// </summary>
    [Flags]
    public enum TELVELORPageFlags
    {
        /// <summary>
        /// Normal is 0, meaning no bits are set, and it is the value a field of this type holds
        /// before anything is assigned.
        /// </summary>
        Normal = 0,
        NotOkForMenu = 1,
        OnlyFormsAuthentication = 2,
        LoginLoc = 4,
        SecureLoc = 8,
        KeepTargetPage = 16,
        /// <summary>
        /// Removing a flag uses &amp; ~: (IsLoginPage | NotOkForMenu) &amp; ~NotOkForMenu leaves
        /// 32, that is, IsLoginPage alone.
        /// </summary>
        IsLoginPage = 32,
        IsRegisterPage = 64,
        IsEditProfile = 128,
        /// <summary>
        /// OnlyAuthenticated is 256, the highest bit, so all ten values together fit in nine bits
        /// (0 to 511); cast to a byte, this flag becomes 0.
        /// </summary>
        OnlyAuthenticated = 256
    }
}
