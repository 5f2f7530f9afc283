-- The portal's tables (MariaDB). GUIDs are CHAR(36), bits BOOLEAN, role lists ';'-terminated.
-- Page/tab 0 is the root; PortalID -1 is the page recycler, -2 the common pages, -3 the reserved ones.

CREATE TABLE Portals (
  PortalID    INT NOT NULL PRIMARY KEY,
  PortalAlias VARCHAR(128) NOT NULL,
  PortalName  VARCHAR(128) NOT NULL,
  PortalPath  VARCHAR(128) NULL,
  PortalType  INT NOT NULL DEFAULT 0
);

CREATE TABLE PortalAliases (
  PortalAlias VARCHAR(128) NOT NULL PRIMARY KEY,
  PortalID    INT NOT NULL,
  FOREIGN KEY (PortalID) REFERENCES Portals (PortalID) ON DELETE CASCADE
);

CREATE TABLE PortalSettings (
  PortalID     INT NOT NULL,
  SettingName  VARCHAR(50) NOT NULL,
  SettingValue VARCHAR(1500) NULL,
  PRIMARY KEY (PortalID, SettingName),
  FOREIGN KEY (PortalID) REFERENCES Portals (PortalID) ON DELETE CASCADE
);

-- TabLayout holds the page flags bits. Ids below 1000 are left to the built-in pages.
CREATE TABLE Tabs (
  TabID           INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PortalID        INT NOT NULL,
  ParentTabID     INT NULL,
  TabName         VARCHAR(50) NOT NULL,
  PageTitle       VARCHAR(200) NOT NULL DEFAULT '',
  PageKeyPhrase   VARCHAR(50) NOT NULL DEFAULT '',
  TabSkinID       VARCHAR(50) NULL,
  TabOrder        INT NOT NULL DEFAULT 0,
  TabLayout       INT NULL DEFAULT 0,
  NbPanes         INT NOT NULL DEFAULT 3,
  Width0          INT NOT NULL DEFAULT 0,
  Width1          INT NOT NULL DEFAULT 0,
  Width2          INT NOT NULL DEFAULT 0,
  Width3          INT NOT NULL DEFAULT 0,
  Width4          INT NOT NULL DEFAULT 0,
  AuthorizedRoles VARCHAR(512) NOT NULL DEFAULT '',
  UrlName         VARCHAR(50) NULL,
  KEY (PortalID, ParentTabID)
) AUTO_INCREMENT = 1000;

CREATE TABLE TabSettings (
  TabID        INT NOT NULL,
  SettingName  VARCHAR(50) NOT NULL,
  SettingValue VARCHAR(1500) NULL,
  PRIMARY KEY (TabID, SettingName),
  FOREIGN KEY (TabID) REFERENCES Tabs (TabID) ON DELETE CASCADE
);

CREATE TABLE SiteMap (
  PortalID     INT NOT NULL,
  PageID       INT NOT NULL,
  ParentPageID INT NOT NULL,
  PageOrder    INT NOT NULL,
  PRIMARY KEY (PortalID, PageID)
);

CREATE TABLE GeneralModuleDefinitions (
  GeneralModDefID CHAR(36) NOT NULL PRIMARY KEY,
  FriendlyName    VARCHAR(128) NOT NULL,
  DesktopSrc      VARCHAR(256) NOT NULL,
  AssemblyName    VARCHAR(50) NULL,
  ClassName       VARCHAR(128) NULL,
  Category        VARCHAR(128) NULL,
  `Usage`         VARCHAR(1024) NULL,
  Admin           BOOLEAN NOT NULL DEFAULT 0,
  VersionType     INT NOT NULL DEFAULT 0,
  Locked          BOOLEAN NOT NULL DEFAULT 0
);

-- A general definition enabled for one portal.
CREATE TABLE ModuleDefinitions (
  ModuleDefID     INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PortalID        INT NOT NULL,
  GeneralModDefID CHAR(36) NOT NULL,
  UNIQUE (PortalID, GeneralModDefID),
  FOREIGN KEY (GeneralModDefID) REFERENCES GeneralModuleDefinitions (GeneralModDefID) ON DELETE CASCADE
);

-- A module sent to the recycler keeps its row, with DateDeleted set.
CREATE TABLE Modules (
  ModuleID                    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ModuleDefID                 INT NOT NULL,
  TabID                       INT NOT NULL,
  ModuleOrder                 INT NOT NULL DEFAULT 0,
  ModuleSettingsID            INT NOT NULL DEFAULT 0,
  ModuleTitle                 VARCHAR(256) NOT NULL DEFAULT '',
  PaneName                    VARCHAR(256) NOT NULL DEFAULT 'contentpane',
  CacheTime                   INT NOT NULL DEFAULT 0,
  AuthorizedEditRoles         VARCHAR(512) NULL,
  AuthorizedViewRoles         VARCHAR(512) NULL,
  AuthorizedAddRoles          VARCHAR(512) NULL,
  AuthorizedDeleteRoles       VARCHAR(512) NULL,
  AuthorizedPropertiesRoles   VARCHAR(512) NULL,
  AuthorizedMoveModuleRoles   VARCHAR(512) NULL,
  AuthorizedDeleteModuleRoles VARCHAR(512) NULL,
  ShowEveryWhere              BOOLEAN NOT NULL DEFAULT 0,
  SupportCollapsable          BOOLEAN NOT NULL DEFAULT 0,
  DeletedBy                   VARCHAR(250) NULL,
  DateDeleted                 DATETIME NULL,
  FOREIGN KEY (ModuleDefID) REFERENCES ModuleDefinitions (ModuleDefID) ON DELETE CASCADE,
  FOREIGN KEY (TabID) REFERENCES Tabs (TabID) ON DELETE CASCADE
);

CREATE TABLE ModuleSettings (
  ModuleID     INT NOT NULL,
  SettingName  VARCHAR(50) NOT NULL,
  SettingValue VARCHAR(1500) NULL,
  SettingGroup INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ModuleID, SettingName),
  FOREIGN KEY (ModuleID) REFERENCES Modules (ModuleID) ON DELETE CASCADE
);

CREATE TABLE ModuleUserSettings (
  ModuleID     INT NOT NULL,
  UserID       CHAR(36) NOT NULL,
  SettingName  VARCHAR(50) NOT NULL,
  SettingValue VARCHAR(1500) NULL,
  SettingGroup INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ModuleID, UserID, SettingName),
  FOREIGN KEY (ModuleID) REFERENCES Modules (ModuleID) ON DELETE CASCADE
);

-- Pages and modules with the columns their readers take (PageStripDetailsList, ModuleConfiguration).
-- The readers cast to int: MariaDB types CAST(... AS INT) by its argument's width, so counts go
-- through CHAR(9) to come out as INT, not BIGINT.
CREATE VIEW PageStrip AS
  SELECT t.*, CAST(CAST((SELECT COUNT(*) FROM Modules m WHERE m.TabID = t.TabID AND m.DateDeleted IS NULL) AS CHAR(9)) AS INT) AS nbModules
  FROM Tabs t;

CREATE VIEW ModuleConfig AS
  SELECT m.*, d.PortalID, g.GeneralModDefID, g.FriendlyName, g.DesktopSrc, g.Admin
  FROM Modules m
  JOIN ModuleDefinitions d ON d.ModuleDefID = m.ModuleDefID
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID;

CREATE TABLE CrmEntities (
  EntityID          INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SchemaName        VARCHAR(128) NOT NULL,
  EntityVersion     VARCHAR(16) NOT NULL,
  FriendlyName      VARCHAR(128) NULL,
  InitClass         VARCHAR(128) NULL,
  LoadAssembly      VARCHAR(128) NULL,
  PackageName       VARCHAR(50) NULL,
  NeedCreateBuilder BOOLEAN NOT NULL DEFAULT 0,
  NeedExtendBuilder BOOLEAN NOT NULL DEFAULT 0,
  NeedUIBuilder     BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ModuleEntities (
  EntityID    INT NOT NULL,
  ModuleDefId CHAR(36) NOT NULL,
  PRIMARY KEY (EntityID, ModuleDefId),
  FOREIGN KEY (EntityID) REFERENCES CrmEntities (EntityID) ON DELETE CASCADE
);

CREATE TABLE CrmServers (
  CrmServerID            INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  FriendlyName           VARCHAR(128) NOT NULL,
  CrmVersion             INT NOT NULL DEFAULT 4,
  AuthenticationType     INT NOT NULL DEFAULT 0,
  UsePreAuthenticate     BOOLEAN NOT NULL DEFAULT 0,
  Organization           VARCHAR(256) NULL,
  DiscoServer            VARCHAR(256) NULL,
  DiscoServerPort        INT NOT NULL DEFAULT 80,
  Server3                VARCHAR(256) NULL,
  ServiceAccount         VARCHAR(128) NULL,
  ServicePassword        VARCHAR(128) NULL,
  ServiceDomain          VARCHAR(128) NULL,
  PrivAccount            VARCHAR(128) NULL,
  PrivPassword           VARCHAR(128) NULL,
  PrivDomain             VARCHAR(128) NULL,
  DefaultAccount         VARCHAR(128) NULL,
  DefaultAccountPassword VARCHAR(128) NULL,
  DefaultAccountDomain   VARCHAR(128) NULL,
  AdminRoleName          VARCHAR(128) NULL
);

CREATE TABLE CrmServerEntities (
  EntityID         INT NOT NULL,
  CrmServerID      INT NOT NULL,
  InstalledVersion VARCHAR(16) NULL,
  PRIMARY KEY (EntityID, CrmServerID),
  FOREIGN KEY (EntityID) REFERENCES CrmEntities (EntityID) ON DELETE CASCADE,
  FOREIGN KEY (CrmServerID) REFERENCES CrmServers (CrmServerID) ON DELETE CASCADE
);

CREATE TABLE PortalCrmServers (
  CrmServerID  INT NOT NULL,
  PortalID     INT NOT NULL,
  IsMainPortal BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (CrmServerID, PortalID),
  FOREIGN KEY (CrmServerID) REFERENCES CrmServers (CrmServerID) ON DELETE CASCADE
);

CREATE TABLE FieldLocalizerDesc (
  FieldId     INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PortalID    INT NOT NULL,
  TypeName    VARCHAR(100) NOT NULL,
  Fieldname   VARCHAR(100) NOT NULL,
  FieldType   INT NOT NULL DEFAULT 0,
  FieldFlags  INT NOT NULL DEFAULT 0,
  FieldLenght INT NOT NULL DEFAULT 0,
  DisplaySize INT NOT NULL DEFAULT 0
);

CREATE TABLE FieldLocalizerGlobalized (
  LCID       INT NOT NULL,
  TypeName   VARCHAR(100) NOT NULL,
  CrmID      CHAR(36) NOT NULL,
  FieldId    INT NOT NULL,
  ShortValue VARCHAR(2000) NULL,
  LongValue  LONGTEXT NULL,
  PRIMARY KEY (LCID, TypeName, CrmID, FieldId),
  FOREIGN KEY (FieldId) REFERENCES FieldLocalizerDesc (FieldId) ON DELETE CASCADE
);

CREATE TABLE MagicUrls (
  ItemID             INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PortalID           INT NOT NULL,
  MagicKey           VARCHAR(128) NOT NULL,
  MagicValue         VARCHAR(512) NULL,
  MagicComment       VARCHAR(512) NULL,
  MagicScheduleDay   INT NOT NULL DEFAULT 0,
  MagicScheduleHours INT NOT NULL DEFAULT 0
);

CREATE TABLE MagicUrlsGlobalized (
  ItemID             INT NOT NULL,
  LCID               INT NOT NULL,
  MagicKey           VARCHAR(128) NOT NULL,
  MagicValue         VARCHAR(512) NULL,
  MagicComment       VARCHAR(512) NULL,
  MagicScheduleDay   INT NOT NULL DEFAULT 0,
  MagicScheduleHours INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ItemID, LCID),
  FOREIGN KEY (ItemID) REFERENCES MagicUrls (ItemID) ON DELETE CASCADE
);

CREATE TABLE Monitoring (
  MonitoringID    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ActivityTime    DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LogType         INT NOT NULL,
  UserID          CHAR(36) NULL,
  UserName        VARCHAR(100) NULL,
  typeCode        INT NULL,
  CrmUserID       CHAR(36) NULL,
  PortalID        INT NOT NULL,
  PageID          INT NULL,
  ModuleID        INT NULL,
  ItemID          INT NULL,
  CrmItemID       CHAR(36) NULL,
  ActivityType    VARCHAR(50) NULL,
  UserField       VARCHAR(500) NULL,
  Referrer        VARCHAR(255) NULL,
  UserAgent       VARCHAR(100) NULL,
  UserHostAddress VARCHAR(15) NULL,
  BrowserType     VARCHAR(100) NULL,
  BrowserName     VARCHAR(100) NULL,
  BrowserVersion  VARCHAR(100) NULL,
  BrowserPlatform VARCHAR(100) NULL,
  IsUnderCRM      BOOLEAN NOT NULL DEFAULT 0,
  IsCrawler       BOOLEAN NOT NULL DEFAULT 0,
  IsCallBack      BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE CRMImages (
  ImageId          INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ImageLibId       INT NOT NULL DEFAULT 0,
  CrmImageId       CHAR(36) NULL,
  Caption          VARCHAR(256) NULL,
  Category         INT NOT NULL DEFAULT 0,
  Keywords         VARCHAR(256) NULL,
  CreatedByUser    VARCHAR(100) NULL,
  CreatedDate      DATETIME NULL,
  UpdatedByUser    VARCHAR(100) NULL,
  UpdatedDate      DATETIME NULL,
  ShortDescription VARCHAR(512) NOT NULL DEFAULT '',
  MetadataXml      LONGTEXT NULL,
  ImagePic1        LONGBLOB NULL,
  ImagePic2        LONGBLOB NULL
);

-- The images attached to one CRM record (an image book).
CREATE TABLE CRMImageBooks (
  EntityName       VARCHAR(50) NOT NULL,
  CRMId            CHAR(36) NOT NULL,
  ImageId          INT NOT NULL,
  DisplayOrder     INT NOT NULL DEFAULT 0,
  ShortDescription VARCHAR(512) NOT NULL DEFAULT '',
  MetadataXml      LONGTEXT NULL,
  PRIMARY KEY (EntityName, CRMId, ImageId),
  FOREIGN KEY (ImageId) REFERENCES CRMImages (ImageId) ON DELETE CASCADE
);

CREATE TABLE ZenreNoProfiles (
  PortalID                INT NOT NULL,
  CrmCustomerId           CHAR(36) NOT NULL,
  ProfileName             VARCHAR(255) NULL,
  ProfileLastActivityDate DATETIME NOT NULL,
  ProfileLastUpdatedDate  DATETIME NOT NULL,
  ProfileIsAnonymous      BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (PortalID, CrmCustomerId)
);

-- The credentials of the portal's members (ZenreNoAuthentication ZenreNoMembershipProvider); the rest is their CRM contact.
CREATE TABLE ZenreNoMembers (
  PortalID         INT NOT NULL,
  CrmCustomerId    CHAR(36) NOT NULL,
  Password         VARCHAR(64) NULL,
  PasswordQuestion VARCHAR(256) NULL,
  PasswordAnswer   VARCHAR(64) NULL,
  LastLoginDate    DATETIME NULL,
  PRIMARY KEY (PortalID, CrmCustomerId)
);

CREATE TABLE Packages (
  PackageName VARCHAR(50) NOT NULL,
  `Release`   INT NOT NULL,
  Version     VARCHAR(50) NOT NULL,
  ReleaseDate DATETIME NULL,
  PRIMARY KEY (PackageName, `Release`)
);
