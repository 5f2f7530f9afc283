-- Every stored procedure the code calls, under the names it calls them (without "dbo.").
-- Parameters carry the callers' names without "@" (see README.md for how calls reach them).
-- Parameters share names with columns, and a bare name means the parameter: columns are always
-- written with their table's alias.
DELIMITER //

-- ===== Module definitions (ModulesDB, PortalsDB) =====

CREATE PROCEDURE adn_GetModuleDefinitionsLock(IN GeneralModDefID CHAR(36))
  SELECT g.Locked FROM GeneralModuleDefinitions g WHERE g.GeneralModDefID = GeneralModDefID//

CREATE PROCEDURE adn_SwitchModuleDefinitionsLock(IN GeneralModDefID CHAR(36))
  UPDATE GeneralModuleDefinitions g SET g.Locked = NOT g.Locked WHERE g.GeneralModDefID = GeneralModDefID//

CREATE PROCEDURE adn_GetModuleDefinitions()
  SELECT g.* FROM GeneralModuleDefinitions g ORDER BY g.FriendlyName//

CREATE PROCEDURE adn_GetSingleModuleDefinition(IN GeneralModDefID CHAR(36))
  SELECT g.* FROM GeneralModuleDefinitions g WHERE g.GeneralModDefID = GeneralModDefID//

CREATE PROCEDURE adn_AddGeneralModuleDefinitions(IN GeneralModDefID CHAR(36), IN FriendlyName VARCHAR(128),
  IN DesktopSrc VARCHAR(256), IN AssemblyName VARCHAR(50), IN ClassName VARCHAR(128), IN Category VARCHAR(128),
  IN `Usage` VARCHAR(1024), IN Admin BOOLEAN, IN VersionType INT)
  INSERT INTO GeneralModuleDefinitions (GeneralModDefID, FriendlyName, DesktopSrc, AssemblyName, ClassName, Category, `Usage`, Admin, VersionType)
  VALUES (GeneralModDefID, FriendlyName, DesktopSrc, AssemblyName, ClassName, Category, `Usage`, Admin, VersionType)//

CREATE PROCEDURE adn_UpdateGeneralModuleDefinitions(IN GeneralModDefID CHAR(36), IN FriendlyName VARCHAR(128),
  IN DesktopSrc VARCHAR(256), IN AssemblyName VARCHAR(50), IN ClassName VARCHAR(128), IN Category VARCHAR(128),
  IN Admin BOOLEAN, IN `Usage` VARCHAR(1024), IN VersionType INT)
  UPDATE GeneralModuleDefinitions g SET g.FriendlyName = FriendlyName, g.DesktopSrc = DesktopSrc, g.AssemblyName = AssemblyName,
    g.ClassName = ClassName, g.Category = Category, g.Admin = Admin, g.`Usage` = `Usage`, g.VersionType = VersionType
  WHERE g.GeneralModDefID = GeneralModDefID//

-- Here @ModuleDefID is the general definition's GUID.
CREATE PROCEDURE adn_DeleteModuleDefinition(IN ModuleDefID CHAR(36))
  DELETE FROM GeneralModuleDefinitions WHERE GeneralModDefID = ModuleDefID//

CREATE PROCEDURE adn_GetModuleDefinitionsByDefId(IN ModuleDefID INT)
  SELECT d.ModuleDefID, d.PortalID, g.* FROM ModuleDefinitions d
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID WHERE d.ModuleDefID = ModuleDefID//

-- The GUID of the general definition named FriendlyName (the OUT is named @ModuleID by the callers).
CREATE PROCEDURE adn_GetGeneralModuleDefinitionByName(IN FriendlyName VARCHAR(128), OUT ModuleID CHAR(36))
  SELECT g.GeneralModDefID INTO ModuleID FROM GeneralModuleDefinitions g WHERE g.FriendlyName = FriendlyName LIMIT 1//

CREATE PROCEDURE telvelor_GetGeneralModuleDefinitionByName(IN FriendlyName VARCHAR(128), OUT ModuleID CHAR(36))
  CALL adn_GetGeneralModuleDefinitionByName(FriendlyName, ModuleID)//

-- The definition GUID of a module.
CREATE PROCEDURE adn_GetGuid(IN ModuleID INT)
  SELECT v.GeneralModDefID FROM ModuleConfig v WHERE v.ModuleID = ModuleID//

CREATE PROCEDURE adn_GetModuleDefinitionByID(IN ModuleID INT)
  SELECT v.ModuleDefID, v.GeneralModDefID, v.FriendlyName, v.DesktopSrc FROM ModuleConfig v WHERE v.ModuleID = ModuleID//

CREATE PROCEDURE adn_GetModulesByDefId(IN ModuleDefID INT)
  SELECT v.* FROM ModuleConfig v WHERE v.ModuleDefID = ModuleDefID//

-- The portal's definition id for a general definition GUID (OUT @ModuleID).
CREATE PROCEDURE adn_GetModuleDefinitionByGuid(IN Guid CHAR(36), IN PortalID INT, OUT ModuleID INT)
  SELECT d.ModuleDefID INTO ModuleID FROM ModuleDefinitions d WHERE d.GeneralModDefID = Guid AND d.PortalID = PortalID//

CREATE PROCEDURE adn_GetModuleDefinitionByName(IN FriendlyName VARCHAR(128), IN PortalID INT, OUT ModuleID INT)
  SELECT d.ModuleDefID INTO ModuleID FROM ModuleDefinitions d
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID
  WHERE g.FriendlyName = FriendlyName AND d.PortalID = PortalID LIMIT 1//

-- The modules built on a general definition (here @ModuleID is that definition's GUID).
CREATE PROCEDURE adn_GetModuleInUse(IN ModuleID CHAR(36))
  SELECT v.ModuleID, v.ModuleTitle, v.TabID, v.PortalID FROM ModuleConfig v WHERE v.GeneralModDefID = ModuleID//

CREATE PROCEDURE adn_GetCurrentModuleDefinitions(IN PortalID INT)
  SELECT d.ModuleDefID, d.PortalID, g.* FROM ModuleDefinitions d
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID
  WHERE d.PortalID = PortalID ORDER BY g.FriendlyName//

CREATE PROCEDURE telvelor_GetCurrentModuleDefinitions(IN PortalID INT)
  CALL adn_GetCurrentModuleDefinitions(PortalID)//

CREATE PROCEDURE adn_GetCurrentModuleDefinitionsByCategory(IN PortalID INT, IN Category VARCHAR(128))
  SELECT d.ModuleDefID, d.PortalID, g.* FROM ModuleDefinitions d
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID
  WHERE d.PortalID = PortalID AND g.Category = Category ORDER BY g.FriendlyName//

CREATE PROCEDURE adn_GetCurrentModuleCategories(IN PortalID INT)
  SELECT DISTINCT g.Category FROM ModuleDefinitions d
  JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = d.GeneralModDefID
  WHERE d.PortalID = PortalID ORDER BY g.Category//

-- Enables (ischecked) or disables a general definition for a portal.
CREATE PROCEDURE adn_UpdateModuleDefinitions(IN GeneralModDefID CHAR(36), IN PortalID INT, IN ischecked BOOLEAN)
BEGIN
  IF ischecked THEN
    INSERT INTO ModuleDefinitions (PortalID, GeneralModDefID)
    SELECT PortalID, GeneralModDefID FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM ModuleDefinitions d WHERE d.PortalID = PortalID AND d.GeneralModDefID = GeneralModDefID);
  ELSE
    DELETE FROM ModuleDefinitions WHERE ModuleDefinitions.PortalID = PortalID AND ModuleDefinitions.GeneralModDefID = GeneralModDefID;
  END IF;
END//

-- ===== Modules (ModulesDB) =====

CREATE PROCEDURE adn_GetModuleConfigurationForIndividualModule(IN ModuleID INT)
  SELECT v.* FROM ModuleConfig v WHERE v.ModuleID = ModuleID//

CREATE PROCEDURE adn_AddModule(OUT ModuleID INT, IN ModuleDefID INT, IN TabID INT, IN ModuleOrder INT,
  IN ModuleSettingsID INT, IN ModuleTitle VARCHAR(256), IN PaneName VARCHAR(256), IN CacheTime INT,
  IN EditRoles VARCHAR(512), IN ViewRoles VARCHAR(512), IN AddRoles VARCHAR(512), IN DeleteRoles VARCHAR(512),
  IN PropertiesRoles VARCHAR(512), IN MoveModuleRoles VARCHAR(512), IN DeleteModuleRoles VARCHAR(512),
  IN ShowEveryWhere BOOLEAN, IN SupportCollapsable BOOLEAN)
BEGIN
  INSERT INTO Modules (ModuleDefID, TabID, ModuleOrder, ModuleSettingsID, ModuleTitle, PaneName, CacheTime,
    AuthorizedEditRoles, AuthorizedViewRoles, AuthorizedAddRoles, AuthorizedDeleteRoles, AuthorizedPropertiesRoles,
    AuthorizedMoveModuleRoles, AuthorizedDeleteModuleRoles, ShowEveryWhere, SupportCollapsable)
  VALUES (ModuleDefID, TabID, ModuleOrder, ModuleSettingsID, ModuleTitle, PaneName, CacheTime,
    EditRoles, ViewRoles, AddRoles, DeleteRoles, PropertiesRoles, MoveModuleRoles, DeleteModuleRoles,
    ShowEveryWhere, SupportCollapsable);
  SET ModuleID = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_UpdateModule(IN ModuleID INT, IN TabID INT, IN ModuleOrder INT, IN ModuleSettingsID INT,
  IN ModuleTitle VARCHAR(256), IN PaneName VARCHAR(256), IN CacheTime INT,
  IN EditRoles VARCHAR(512), IN ViewRoles VARCHAR(512), IN AddRoles VARCHAR(512), IN DeleteRoles VARCHAR(512),
  IN PropertiesRoles VARCHAR(512), IN MoveModuleRoles VARCHAR(512), IN DeleteModuleRoles VARCHAR(512),
  IN ShowEveryWhere BOOLEAN, IN SupportCollapsable BOOLEAN)
  UPDATE Modules m SET m.TabID = TabID, m.ModuleOrder = ModuleOrder, m.ModuleSettingsID = ModuleSettingsID,
    m.ModuleTitle = ModuleTitle, m.PaneName = PaneName, m.CacheTime = CacheTime,
    m.AuthorizedEditRoles = EditRoles, m.AuthorizedViewRoles = ViewRoles, m.AuthorizedAddRoles = AddRoles,
    m.AuthorizedDeleteRoles = DeleteRoles, m.AuthorizedPropertiesRoles = PropertiesRoles,
    m.AuthorizedMoveModuleRoles = MoveModuleRoles, m.AuthorizedDeleteModuleRoles = DeleteModuleRoles,
    m.ShowEveryWhere = ShowEveryWhere, m.SupportCollapsable = SupportCollapsable
  WHERE m.ModuleID = ModuleID//

CREATE PROCEDURE adn_UpdateModuleSettingsID(IN ModuleID INT, IN ModuleSettingsID INT)
  UPDATE Modules m SET m.ModuleSettingsID = ModuleSettingsID WHERE m.ModuleID = ModuleID//

CREATE PROCEDURE adn_DeleteModuleToRecycler(IN ModuleID INT, IN DeletedBy VARCHAR(250), IN DateDeleted DATETIME)
  UPDATE Modules m SET m.DeletedBy = DeletedBy, m.DateDeleted = DateDeleted WHERE m.ModuleID = ModuleID//

CREATE PROCEDURE adn_DeleteModule(IN ModuleID INT)
  DELETE FROM Modules WHERE Modules.ModuleID = ModuleID//

CREATE PROCEDURE adn_UpdateModuleViewRole(IN ModuleID INT, IN ViewRoles VARCHAR(512))
  UPDATE Modules m SET m.AuthorizedViewRoles = ViewRoles WHERE m.ModuleID = ModuleID//

CREATE PROCEDURE adn_UpdateModuleOrder(IN ModuleID INT, IN ModuleOrder INT, IN PaneName VARCHAR(256))
  UPDATE Modules m SET m.ModuleOrder = ModuleOrder, m.PaneName = PaneName WHERE m.ModuleID = ModuleID//

CREATE PROCEDURE adn_GetPageModules(IN TabID INT)
  SELECT v.* FROM ModuleConfig v WHERE v.TabID = TabID AND v.DateDeleted IS NULL ORDER BY v.PaneName, v.ModuleOrder//

-- ModTitle is "page/module title".
CREATE PROCEDURE adn_GetModulesSinglePortal(IN PortalID INT)
  SELECT v.ModuleID, CONCAT(t.TabName, '/', v.ModuleTitle) AS ModTitle FROM ModuleConfig v
  JOIN Tabs t ON t.TabID = v.TabID WHERE t.PortalID = PortalID AND v.DateDeleted IS NULL ORDER BY t.TabOrder, v.ModuleOrder//

CREATE PROCEDURE adn_FindModulesByGuid(IN Guid CHAR(36), IN PortalID INT)
  SELECT v.ModuleID, CONCAT(t.TabName, '/', v.ModuleTitle) AS ModTitle FROM ModuleConfig v
  JOIN Tabs t ON t.TabID = v.TabID
  WHERE t.PortalID = PortalID AND v.GeneralModDefID = Guid AND v.DateDeleted IS NULL ORDER BY t.TabOrder, v.ModuleOrder//

-- Read by position: column 2 'unused' marks the "no module" row whose title the caller localizes.
CREATE PROCEDURE adn_GetModulesAllPortals()
  SELECT 0 AS ModuleID, 'NO_MODULE' AS ModTitle, 'unused' AS PortalAlias
  UNION ALL
  SELECT v.ModuleID, CONCAT(p.PortalAlias, '/', t.TabName, '/', v.ModuleTitle), p.PortalAlias FROM ModuleConfig v
  JOIN Tabs t ON t.TabID = v.TabID JOIN Portals p ON p.PortalID = t.PortalID WHERE v.DateDeleted IS NULL//

CREATE PROCEDURE adn_GetModulesByName(IN moduleName VARCHAR(128), IN PortalID INT)
  SELECT v.* FROM ModuleConfig v WHERE v.FriendlyName = moduleName AND v.PortalID = PortalID AND v.DateDeleted IS NULL//

CREATE PROCEDURE adn_GetModulesWithDefIDInTab(IN PortalID INT, IN TabID INT, IN GeneralModDefID CHAR(36))
  SELECT v.* FROM ModuleConfig v
  WHERE v.PortalID = PortalID AND v.TabID = TabID AND v.GeneralModDefID = GeneralModDefID AND v.DateDeleted IS NULL//

-- Column 1 is read as the definition GUID.
CREATE PROCEDURE adn_GetModulesInTab(IN TabID INT, IN PortalID INT)
  SELECT v.ModuleID, v.GeneralModDefID, v.ModuleTitle FROM ModuleConfig v
  WHERE v.TabID = TabID AND v.PortalID = PortalID AND v.DateDeleted IS NULL//

-- ===== Module settings (ModulesDB) =====

CREATE PROCEDURE adn_GetModuleSettings(IN ModuleID INT)
  SELECT s.SettingName, s.SettingValue, s.ModuleID FROM ModuleSettings s WHERE s.ModuleID = ModuleID//

CREATE PROCEDURE adn_GetModuleSettingsGroup(IN ModuleID INT, IN SettingGroup INT)
  SELECT s.SettingName, s.SettingValue, s.ModuleID FROM ModuleSettings s
  WHERE s.ModuleID = ModuleID AND s.SettingGroup = SettingGroup//

CREATE PROCEDURE adn_GetModuleUserSettings(IN ModuleID INT, IN UserID CHAR(36))
  SELECT s.SettingName, s.SettingValue, s.ModuleID FROM ModuleUserSettings s
  WHERE s.ModuleID = ModuleID AND s.UserID = UserID//

CREATE PROCEDURE adn_GetModuleUserSettingsGroup(IN ModuleID INT, IN UserID CHAR(36), IN SettingGroup INT)
  SELECT s.SettingName, s.SettingValue, s.ModuleID FROM ModuleUserSettings s
  WHERE s.ModuleID = ModuleID AND s.UserID = UserID AND s.SettingGroup = SettingGroup//

CREATE PROCEDURE adn_GetModuleSingleSetting(IN ModuleID INT, IN SettingName VARCHAR(50), OUT SettingValue VARCHAR(1500))
  SELECT s.SettingValue INTO SettingValue FROM ModuleSettings s WHERE s.ModuleID = ModuleID AND s.SettingName = SettingName//

CREATE PROCEDURE adn_UpdateModuleSetting(IN ModuleID INT, IN SettingName VARCHAR(50), IN SettingValue VARCHAR(1500), IN SettingGroup INT)
  INSERT INTO ModuleSettings (ModuleID, SettingName, SettingValue, SettingGroup)
  VALUES (ModuleID, SettingName, SettingValue, SettingGroup)
  ON DUPLICATE KEY UPDATE SettingValue = VALUES(SettingValue), SettingGroup = VALUES(SettingGroup)//

CREATE PROCEDURE adn_UpdateModuleUserSetting(IN ModuleID INT, IN UserID CHAR(36), IN SettingName VARCHAR(50),
  IN SettingValue VARCHAR(1500), IN SettingGroup INT)
  INSERT INTO ModuleUserSettings (ModuleID, UserID, SettingName, SettingValue, SettingGroup)
  VALUES (ModuleID, UserID, SettingName, SettingValue, SettingGroup)
  ON DUPLICATE KEY UPDATE SettingValue = VALUES(SettingValue), SettingGroup = VALUES(SettingGroup)//

-- ===== Pages (PagesDB, PortalsDB) =====
-- Page lists carry the PageStrip columns. A portal sees its own pages and the common ones (-2);
-- the admin portal's procedures (adn_GetAllPortalTabs, adn_GetTabSettings) add the reserved ones (-3).
-- Titles are kept in one language: @PortalLanguage is accepted as given.

CREATE PROCEDURE adn_AddTab(IN PortalID INT, IN ParentTabID INT, IN TabName VARCHAR(50), IN TabSkinID VARCHAR(50),
  IN TabOrder INT, IN NbPanes INT, IN Width0 INT, IN Width1 INT, IN Width2 INT, IN Width3 INT, IN Width4 INT,
  IN AuthorizedRoles VARCHAR(512), OUT TabID INT)
BEGIN
  INSERT INTO Tabs (PortalID, ParentTabID, TabName, PageTitle, TabSkinID, TabOrder, NbPanes, Width0, Width1, Width2, Width3, Width4, AuthorizedRoles)
  VALUES (PortalID, ParentTabID, TabName, TabName, TabSkinID, TabOrder, NbPanes, Width0, Width1, Width2, Width3, Width4, AuthorizedRoles);
  SET TabID = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_DeleteTab(IN TabID INT)
  DELETE FROM Tabs WHERE Tabs.TabID = TabID//

CREATE PROCEDURE adn_RecoverPage(IN TabID INT, IN NewPortalID INT, IN NewParentPageID INT, IN TabLayout INT)
  UPDATE Tabs t SET t.PortalID = NewPortalID, t.ParentTabID = NewParentPageID, t.TabLayout = TabLayout WHERE t.TabID = TabID//

CREATE PROCEDURE adn_UpdateTab(IN PortalID INT, IN TabID INT, IN ParentTabID INT, IN TabName VARCHAR(50),
  IN TabSkinID VARCHAR(50), IN TabOrder INT, IN NbPanes INT, IN Width0 INT, IN Width1 INT, IN Width2 INT,
  IN Width3 INT, IN Width4 INT, IN AuthorizedRoles VARCHAR(512))
  UPDATE Tabs t SET t.ParentTabID = ParentTabID, t.TabName = TabName, t.TabSkinID = TabSkinID, t.TabOrder = TabOrder,
    t.NbPanes = NbPanes, t.Width0 = Width0, t.Width1 = Width1, t.Width2 = Width2, t.Width3 = Width3, t.Width4 = Width4,
    t.AuthorizedRoles = AuthorizedRoles
  WHERE t.TabID = TabID AND t.PortalID = PortalID//

CREATE PROCEDURE adn_UpdateTabOrder(IN TabID INT, IN TabOrder INT)
  UPDATE Tabs t SET t.TabOrder = TabOrder WHERE t.TabID = TabID//

CREATE PROCEDURE adn_UpdateTabName(IN TabID INT, IN TabName VARCHAR(50))
  UPDATE Tabs t SET t.TabName = TabName WHERE t.TabID = TabID//

CREATE PROCEDURE adn_UpdateTabParent(IN PortalID INT, IN TabID INT, IN ParentTabID INT)
  UPDATE Tabs t SET t.ParentTabID = ParentTabID WHERE t.TabID = TabID AND t.PortalID = PortalID//

CREATE PROCEDURE adn_UpdatePagePanes(IN TabID INT, IN NbPanes INT, IN Width0 INT, IN Width1 INT, IN Width2 INT, IN Width3 INT, IN Width4 INT)
  UPDATE Tabs t SET t.NbPanes = NbPanes, t.Width0 = Width0, t.Width1 = Width1, t.Width2 = Width2, t.Width3 = Width3, t.Width4 = Width4
  WHERE t.TabID = TabID//

CREATE PROCEDURE adn_GetAllPortalPages(IN PortalID INT, IN PortalLanguage VARCHAR(12))
  SELECT v.* FROM PageStrip v WHERE v.PortalID IN (PortalID, -2) ORDER BY v.ParentTabID, v.TabOrder, v.TabID//

CREATE PROCEDURE adn_GetAllPortalTabs(IN PortalID INT, IN PortalLanguage VARCHAR(12))
  SELECT v.* FROM PageStrip v WHERE v.PortalID IN (PortalID, -2, -3) ORDER BY v.ParentTabID, v.TabOrder, v.TabID//

CREATE PROCEDURE telvelor_GetTabsByPortal(IN PortalID INT)
  SELECT v.* FROM PageStrip v WHERE v.PortalID = PortalID ORDER BY v.ParentTabID, v.TabOrder, v.TabID//

CREATE PROCEDURE adn_GetPortalPage(IN TabID INT, IN PortalLanguage VARCHAR(12))
  SELECT v.* FROM PageStrip v WHERE v.TabID = TabID//

-- The portal's pages in tree order, with their depth (NestLevel, 0 for the top pages).
CREATE PROCEDURE adn_GetTabsFlat(IN PortalID INT)
  WITH RECURSIVE tree AS (
    SELECT t.TabID, 0 AS NestLevel, CAST(CONCAT(LPAD(t.TabOrder, 10, '0'), LPAD(t.TabID, 10, '0')) AS CHAR(2000)) AS Path
    FROM Tabs t WHERE t.PortalID = PortalID AND COALESCE(t.ParentTabID, 0) = 0
    UNION ALL
    SELECT c.TabID, tree.NestLevel + 1, CONCAT(tree.Path, LPAD(c.TabOrder, 10, '0'), LPAD(c.TabID, 10, '0'))
    FROM Tabs c JOIN tree ON c.ParentTabID = tree.TabID WHERE c.PortalID = PortalID)
  SELECT v.*, tree.NestLevel FROM tree JOIN PageStrip v ON v.TabID = tree.TabID ORDER BY tree.Path//

-- Run as the text "dbo.adn_GetPageTree <portalID>".
CREATE PROCEDURE adn_GetPageTree(IN PortalID INT)
  CALL adn_GetTabsFlat(PortalID)//

CREATE PROCEDURE adn_GetPageByParentID(IN PortalID INT, IN ParentTabID INT, IN TabName VARCHAR(50))
  SELECT t.TabID FROM Tabs t
  WHERE t.PortalID = PortalID AND COALESCE(t.ParentTabID, 0) = ParentTabID AND t.TabName = TabName ORDER BY t.TabID LIMIT 1//

CREATE PROCEDURE adn_GetPagesParentTabID(IN PortalID INT, IN TabID INT)
  SELECT COALESCE(t.ParentTabID, 0) AS ParentTabID FROM Tabs t WHERE t.TabID = TabID AND t.PortalID = PortalID//

CREATE PROCEDURE adn_GetPageTabOrder(IN PortalID INT, IN TabID INT)
  SELECT t.TabOrder FROM Tabs t WHERE t.TabID = TabID AND t.PortalID = PortalID//

CREATE PROCEDURE adn_GetTabsinTab(IN PortalID INT, IN TabID INT)
  SELECT v.* FROM PageStrip v WHERE v.PortalID = PortalID AND COALESCE(v.ParentTabID, 0) = TabID ORDER BY v.TabOrder, v.TabID//

-- The pages that may become the parent of TabID: all the portal's pages but TabID and its descendants.
CREATE PROCEDURE adn_GetTabsParent(IN PortalID INT, IN TabID INT)
  WITH RECURSIVE sub AS (
    SELECT TabID AS TabID
    UNION
    SELECT c.TabID FROM Tabs c JOIN sub ON c.ParentTabID = sub.TabID)
  SELECT v.* FROM PageStrip v WHERE v.PortalID = PortalID AND v.TabID NOT IN (SELECT sub.TabID FROM sub)
  ORDER BY v.ParentTabID, v.TabOrder, v.TabID//

-- The sub-pages of TabID.
CREATE PROCEDURE adn_GetTabSettings(IN PortalID INT, IN TabID INT, IN PortalLanguage VARCHAR(12))
  SELECT v.* FROM PageStrip v WHERE v.PortalID IN (PortalID, -2, -3) AND v.ParentTabID = TabID ORDER BY v.TabOrder, v.TabID//

CREATE PROCEDURE adn_GetPageSettings(IN PortalID INT, IN TabID INT, IN PortalLanguage VARCHAR(12))
  SELECT v.* FROM PageStrip v WHERE v.PortalID IN (PortalID, -2) AND v.ParentTabID = TabID ORDER BY v.TabOrder, v.TabID//

CREATE PROCEDURE adn_GetUrlName(IN TabID INT)
  SELECT t.TabID, t.UrlName FROM Tabs t WHERE t.TabID = TabID//

CREATE PROCEDURE adn_UpdateUrlName(IN TabID INT, IN UrlName VARCHAR(50))
  UPDATE Tabs t SET t.UrlName = UrlName WHERE t.TabID = TabID//

CREATE PROCEDURE adn_UpdateUrlAndLayout(IN TabID INT, IN UrlName VARCHAR(50), IN TabLayout INT)
  UPDATE Tabs t SET t.UrlName = UrlName, t.TabLayout = TabLayout WHERE t.TabID = TabID//

CREATE PROCEDURE adn_GetAllUrlNameByPortal(IN PortalID INT)
  SELECT t.TabID, t.PortalID, t.UrlName FROM Tabs t WHERE t.PortalID = PortalID AND t.UrlName IS NOT NULL//

CREATE PROCEDURE adn_GetAllUrlName()
  SELECT t.TabID, t.PortalID, t.UrlName FROM Tabs t WHERE t.UrlName IS NOT NULL//

-- The pages holding a login module ({B5998A2C-77C3-4e4c-B025-4358E00AE8D9}).
CREATE PROCEDURE adn_GetAllLoginPages(IN PortalID INT)
  SELECT DISTINCT t.TabID, t.TabName FROM Tabs t JOIN ModuleConfig v ON v.TabID = t.TabID
  WHERE t.PortalID = PortalID AND v.GeneralModDefID = 'b5998a2c-77c3-4e4c-b025-4358e00ae8d9' AND v.DateDeleted IS NULL//

-- The pages having any of the TabLayout flag bits.
CREATE PROCEDURE adn_GetAllPagesByFlag(IN PortalID INT, IN TabLayout INT)
  SELECT v.* FROM PageStrip v WHERE v.PortalID = PortalID AND (v.TabLayout & TabLayout) <> 0 ORDER BY v.TabOrder, v.TabID//

CREATE PROCEDURE adn_GetTabCustomSettings(IN TabID INT)
  SELECT s.SettingName, s.SettingValue FROM TabSettings s WHERE s.TabID = TabID//

CREATE PROCEDURE adn_GetTabSingleCustomSetting(IN TabID INT, IN SettingName VARCHAR(50), OUT SettingValue VARCHAR(1500))
  SELECT s.SettingValue INTO SettingValue FROM TabSettings s WHERE s.TabID = TabID AND s.SettingName = SettingName//

CREATE PROCEDURE adn_UpdateTabCustomSettings(IN TabID INT, IN SettingName VARCHAR(50), IN SettingValue VARCHAR(1500))
  INSERT INTO TabSettings (TabID, SettingName, SettingValue) VALUES (TabID, SettingName, SettingValue)
  ON DUPLICATE KEY UPDATE SettingValue = VALUES(SettingValue)//

CREATE PROCEDURE adn_DeleteSiteMap(IN PortalID INT)
  DELETE FROM SiteMap WHERE SiteMap.PortalID = PortalID//

CREATE PROCEDURE adn_AddSiteMapPage(IN PortalID INT, IN PageID INT, IN ParentPageID INT, IN PageOrder INT)
  REPLACE INTO SiteMap (PortalID, PageID, ParentPageID, PageOrder) VALUES (PortalID, PageID, ParentPageID, PageOrder)//

-- ===== Portals (PortalsDB) =====

-- Called by PortalSettings through PortalsDB.GetPortalSettings. It resolves the portal from its
-- alias and the page from @TabID (a page of another portal, or 0, gives the portal's first top
-- page), returns the portal and page values as OUT parameters and two result sets: the portal's
-- pages (as adn_GetAllPortalPages) and the modules shown on the page (as
-- adn_GetModuleConfigurationForIndividualModule, in pane and module order), the page's own and
-- the portal's ShowEveryWhere ones. An unknown alias leaves @PortalID NULL and both sets empty.
CREATE PROCEDURE telvelor_GetPortalSettings(IN PortalAlias VARCHAR(128), INOUT TabID INT, IN PortalLanguage VARCHAR(12),
  OUT PortalID INT, OUT PortalName VARCHAR(128), OUT BaseAlias VARCHAR(128), OUT PortalPath VARCHAR(128),
  OUT TabName VARCHAR(50), OUT PageTitle VARCHAR(200), OUT PageKeyPhrase VARCHAR(50), OUT UrlName VARCHAR(50),
  OUT PortalType INT, OUT TabSkinID VARCHAR(50), OUT TabOrder INT, OUT TabLayout INT, OUT NbPanes INT,
  OUT Width0 INT, OUT Width1 INT, OUT Width2 INT, OUT Width3 INT, OUT Width4 INT, OUT ParentTabID INT,
  OUT AuthRoles VARCHAR(512))
BEGIN
  SELECT p.PortalID, p.PortalName, p.PortalAlias, p.PortalPath, p.PortalType
  INTO PortalID, PortalName, BaseAlias, PortalPath, PortalType
  FROM PortalAliases a JOIN Portals p ON p.PortalID = a.PortalID WHERE a.PortalAlias = PortalAlias;
  IF NOT EXISTS (SELECT 1 FROM Tabs t WHERE t.TabID = TabID AND t.PortalID IN (PortalID, -2, -3)) THEN
    SET TabID = (SELECT t.TabID FROM Tabs t WHERE t.PortalID = PortalID AND COALESCE(t.ParentTabID, 0) = 0
                 ORDER BY t.TabOrder, t.TabID LIMIT 1);
  END IF;
  SELECT t.TabName, t.PageTitle, t.PageKeyPhrase, t.UrlName, t.TabSkinID, t.TabOrder, t.TabLayout, t.NbPanes,
         t.Width0, t.Width1, t.Width2, t.Width3, t.Width4, COALESCE(t.ParentTabID, 0), t.AuthorizedRoles
  INTO TabName, PageTitle, PageKeyPhrase, UrlName, TabSkinID, TabOrder, TabLayout, NbPanes,
       Width0, Width1, Width2, Width3, Width4, ParentTabID, AuthRoles
  FROM Tabs t WHERE t.TabID = TabID;
  CALL adn_GetAllPortalPages(PortalID, PortalLanguage);
  SELECT v.* FROM ModuleConfig v
  WHERE v.DateDeleted IS NULL AND (v.TabID = TabID OR (v.ShowEveryWhere AND v.PortalID = PortalID))
  ORDER BY v.PaneName, v.ModuleOrder, v.ModuleID;
END//

CREATE PROCEDURE telvelor_GetPortalCustomSettings(IN PortalID INT)
  SELECT s.SettingName, s.SettingValue FROM PortalSettings s WHERE s.PortalID = PortalID//

CREATE PROCEDURE telvelor_GetPortalSingleCustomSettingsByAlias(IN PortalAlias VARCHAR(128), IN SettingName VARCHAR(50),
  OUT SettingValue VARCHAR(1500))
  SELECT s.SettingValue INTO SettingValue FROM PortalSettings s JOIN PortalAliases a ON a.PortalID = s.PortalID
  WHERE a.PortalAlias = PortalAlias AND s.SettingName = SettingName//

CREATE PROCEDURE telvelor_GetPortalSingleCustomSettings(IN PortalID INT, IN SettingName VARCHAR(50), OUT SettingValue VARCHAR(1500))
  SELECT s.SettingValue INTO SettingValue FROM PortalSettings s WHERE s.PortalID = PortalID AND s.SettingName = SettingName//

CREATE PROCEDURE telvelor_UpdatePortalSetting(IN PortalID INT, IN SettingName VARCHAR(50), IN SettingValue VARCHAR(1500))
  INSERT INTO PortalSettings (PortalID, SettingName, SettingValue) VALUES (PortalID, SettingName, SettingValue)
  ON DUPLICATE KEY UPDATE SettingValue = VALUES(SettingValue)//

CREATE PROCEDURE telvelor_GetPortalSettingsLangList(IN PortalAlias VARCHAR(128))
  SELECT s.SettingValue FROM PortalSettings s JOIN PortalAliases a ON a.PortalID = s.PortalID
  WHERE a.PortalAlias = PortalAlias AND s.SettingName = 'SITESETTINGS_LANGLIST'//

CREATE PROCEDURE telvelor_GetPortals()
  SELECT p.* FROM Portals p ORDER BY p.PortalID//

CREATE PROCEDURE telvelor_GetPortalByPortalID(IN PortalID INT)
  SELECT p.* FROM Portals p WHERE p.PortalID = PortalID//

CREATE PROCEDURE telvelor_AddPortal2(IN PortalAlias VARCHAR(128), IN PortalName VARCHAR(128), IN PortalPath VARCHAR(128),
  IN PortalType INT, OUT PortalID INT)
BEGIN
  SET PortalID = (SELECT COALESCE(MAX(p.PortalID), -1) + 1 FROM Portals p);
  INSERT INTO Portals (PortalID, PortalAlias, PortalName, PortalPath, PortalType) VALUES (PortalID, PortalAlias, PortalName, PortalPath, PortalType);
  INSERT INTO PortalAliases (PortalAlias, PortalID) VALUES (PortalAlias, PortalID);
END//

CREATE PROCEDURE telvelor_UpdatePortal2(IN PortalID INT, IN PortalName VARCHAR(128), IN PortalPath VARCHAR(128), IN PortalType INT)
  UPDATE Portals p SET p.PortalName = PortalName, p.PortalPath = PortalPath, p.PortalType = PortalType WHERE p.PortalID = PortalID//

CREATE PROCEDURE telvelor_DeletePortal(IN PortalID INT)
BEGIN
  DELETE FROM Tabs WHERE Tabs.PortalID = PortalID;
  DELETE FROM PortalCrmServers WHERE PortalCrmServers.PortalID = PortalID;
  DELETE FROM Portals WHERE Portals.PortalID = PortalID;
END//

CREATE PROCEDURE telvelor_AddPortalAlias(IN PortalID INT, IN PortalAlias VARCHAR(128))
  INSERT INTO PortalAliases (PortalAlias, PortalID) VALUES (PortalAlias, PortalID)//

CREATE PROCEDURE telvelor_UpdatePortalAlias(IN PortalID INT, IN OldPortalAlias VARCHAR(128), IN PortalAlias VARCHAR(128))
BEGIN
  UPDATE PortalAliases a SET a.PortalAlias = PortalAlias WHERE a.PortalID = PortalID AND a.PortalAlias = OldPortalAlias;
  UPDATE Portals p SET p.PortalAlias = PortalAlias WHERE p.PortalID = PortalID AND p.PortalAlias = OldPortalAlias;
END//

CREATE PROCEDURE telvelor_DeletePortalAlias(IN PortalID INT, IN PortalAlias VARCHAR(128))
  DELETE FROM PortalAliases WHERE PortalAliases.PortalID = PortalID AND PortalAliases.PortalAlias = PortalAlias//

CREATE PROCEDURE telvelor_GetPortalAlias(IN PortalID INT)
  SELECT a.PortalAlias, a.PortalID FROM PortalAliases a WHERE a.PortalID = PortalID ORDER BY a.PortalAlias//

-- The caller reads the return status, which the SQL Server stand-in takes from @ReturnValue: the
-- portal id, -1 for an unknown alias.
CREATE PROCEDURE telvelor_GetPortalFromAlias(IN PortalAlias VARCHAR(128))
  SET @ReturnValue = COALESCE((SELECT a.PortalID FROM PortalAliases a WHERE a.PortalAlias = PortalAlias), -1)//

CREATE PROCEDURE telvelor_GetPortalCrmServer(IN PortalID INT)
  SELECT s.*, l.PortalID, l.IsMainPortal FROM PortalCrmServers l JOIN CrmServers s ON s.CrmServerID = l.CrmServerID
  WHERE l.PortalID = PortalID ORDER BY l.IsMainPortal DESC, s.CrmServerID//

-- ===== CRM entities and servers (CrmDB) =====
-- Exist*By<X> procedures count the links of X (CountExist) and the links of the other Xs (CountOther).

CREATE PROCEDURE adn_ExistCrmEntity(IN SchemaName VARCHAR(128), IN EntityVersion VARCHAR(16), OUT Found BOOLEAN)
  SET Found = EXISTS (SELECT 1 FROM CrmEntities e WHERE e.SchemaName = SchemaName AND e.EntityVersion = EntityVersion)//

CREATE PROCEDURE adn_GetCrmEntity(IN EntityID INT)
  SELECT e.* FROM CrmEntities e WHERE e.EntityID = EntityID//

CREATE PROCEDURE adn_GetCrmEntityBySchemaName(IN SchemaName VARCHAR(128), IN EntityVersion VARCHAR(16))
  SELECT e.* FROM CrmEntities e WHERE e.SchemaName = SchemaName AND e.EntityVersion = EntityVersion//

CREATE PROCEDURE adn_GetAllCrmEntity()
  SELECT e.* FROM CrmEntities e ORDER BY e.EntityID//

CREATE PROCEDURE adn_GetAllCrmEntityPackages()
  SELECT DISTINCT e.PackageName FROM CrmEntities e ORDER BY e.PackageName//

CREATE PROCEDURE adn_AddCrmEntity(OUT EntityID INT, IN SchemaName VARCHAR(128), IN EntityVersion VARCHAR(16),
  IN FriendlyName VARCHAR(128), IN InitClass VARCHAR(128), IN LoadAssembly VARCHAR(128), IN PackageName VARCHAR(50),
  IN NeedCreateBuilder BOOLEAN, IN NeedExtendBuilder BOOLEAN, IN NeedUIBuilder BOOLEAN)
BEGIN
  INSERT INTO CrmEntities (SchemaName, EntityVersion, FriendlyName, InitClass, LoadAssembly, PackageName, NeedCreateBuilder, NeedExtendBuilder, NeedUIBuilder)
  VALUES (SchemaName, EntityVersion, FriendlyName, InitClass, LoadAssembly, PackageName, NeedCreateBuilder, NeedExtendBuilder, NeedUIBuilder);
  SET EntityID = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_UpdateCrmEntity(IN EntityID INT, IN SchemaName VARCHAR(128), IN EntityVersion VARCHAR(16),
  IN FriendlyName VARCHAR(128), IN InitClass VARCHAR(128), IN LoadAssembly VARCHAR(128), IN PackageName VARCHAR(50),
  IN NeedCreateBuilder BOOLEAN, IN NeedExtendBuilder BOOLEAN, IN NeedUIBuilder BOOLEAN)
  UPDATE CrmEntities e SET e.SchemaName = SchemaName, e.EntityVersion = EntityVersion, e.FriendlyName = FriendlyName,
    e.InitClass = InitClass, e.LoadAssembly = LoadAssembly, e.PackageName = PackageName,
    e.NeedCreateBuilder = NeedCreateBuilder, e.NeedExtendBuilder = NeedExtendBuilder, e.NeedUIBuilder = NeedUIBuilder
  WHERE e.EntityID = EntityID//

CREATE PROCEDURE adn_DeleteCrmEntity(IN EntityID INT)
  DELETE FROM CrmEntities WHERE CrmEntities.EntityID = EntityID//

CREATE PROCEDURE adn_GetEntitiesByModule(IN ModuleDefId CHAR(36))
  SELECT e.* FROM ModuleEntities me JOIN CrmEntities e ON e.EntityID = me.EntityID WHERE me.ModuleDefId = ModuleDefId//

CREATE PROCEDURE adn_GetModulesByEntity(IN EntityID INT)
  SELECT me.EntityID, me.ModuleDefId, g.FriendlyName, g.DesktopSrc FROM ModuleEntities me
  LEFT JOIN GeneralModuleDefinitions g ON g.GeneralModDefID = me.ModuleDefId WHERE me.EntityID = EntityID//

CREATE PROCEDURE adn_AddModuleEntity(IN EntityID INT, IN ModuleDefId CHAR(36))
  INSERT INTO ModuleEntities (EntityID, ModuleDefId) VALUES (EntityID, ModuleDefId)//

CREATE PROCEDURE adn_DeleteModuleEntity(IN EntityID INT, IN ModuleDefId CHAR(36))
  DELETE FROM ModuleEntities WHERE ModuleEntities.EntityID = EntityID AND ModuleEntities.ModuleDefId = ModuleDefId//

CREATE PROCEDURE adn_ExistModulesByCrmEntity(IN EntityID INT, OUT CountExist INT, OUT CountOther INT)
BEGIN
  SELECT COUNT(*) INTO CountExist FROM ModuleEntities me WHERE me.EntityID = EntityID;
  SELECT COUNT(*) INTO CountOther FROM ModuleEntities me WHERE me.EntityID <> EntityID;
END//

CREATE PROCEDURE adn_ExistCrmServerEntity(IN EntityID INT, IN CrmServerId INT, OUT Found BOOLEAN)
  SET Found = EXISTS (SELECT 1 FROM CrmServerEntities se WHERE se.EntityID = EntityID AND se.CrmServerID = CrmServerId)//

CREATE PROCEDURE adn_ExistCrmEntityByCrmServer(IN CrmServerId INT, OUT CountExist INT, OUT CountOther INT)
BEGIN
  SELECT COUNT(*) INTO CountExist FROM CrmServerEntities se WHERE se.CrmServerID = CrmServerId;
  SELECT COUNT(*) INTO CountOther FROM CrmServerEntities se WHERE se.CrmServerID <> CrmServerId;
END//

CREATE PROCEDURE adn_ExistCrmServerByCrmEntity(IN EntityID INT, OUT CountExist INT, OUT CountOther INT)
BEGIN
  SELECT COUNT(*) INTO CountExist FROM CrmServerEntities se WHERE se.EntityID = EntityID;
  SELECT COUNT(*) INTO CountOther FROM CrmServerEntities se WHERE se.EntityID <> EntityID;
END//

CREATE PROCEDURE adn_GetCrmServerEntity(IN CrmServerId INT, IN EntityID INT)
  SELECT se.CrmServerID, se.InstalledVersion, e.* FROM CrmServerEntities se JOIN CrmEntities e ON e.EntityID = se.EntityID
  WHERE se.CrmServerID = CrmServerId AND se.EntityID = EntityID//

CREATE PROCEDURE adn_GetEntitiesByCrmServer(IN CrmServerId INT)
  SELECT se.CrmServerID, se.InstalledVersion, e.* FROM CrmServerEntities se JOIN CrmEntities e ON e.EntityID = se.EntityID
  WHERE se.CrmServerID = CrmServerId ORDER BY e.EntityID//

CREATE PROCEDURE adn_GetCrmServersByEntity(IN EntityID INT)
  SELECT se.EntityID, se.InstalledVersion, s.* FROM CrmServerEntities se JOIN CrmServers s ON s.CrmServerID = se.CrmServerID
  WHERE se.EntityID = EntityID ORDER BY s.CrmServerID//

CREATE PROCEDURE adn_AddCrmServerEntity(IN EntityID INT, IN CrmServerId INT, IN InstalledVersion VARCHAR(16))
  INSERT INTO CrmServerEntities (EntityID, CrmServerID, InstalledVersion) VALUES (EntityID, CrmServerId, InstalledVersion)//

CREATE PROCEDURE adn_UpdateCrmServerEntity(IN EntityID INT, IN CrmServerId INT, IN InstalledVersion VARCHAR(16))
  UPDATE CrmServerEntities se SET se.InstalledVersion = InstalledVersion WHERE se.EntityID = EntityID AND se.CrmServerID = CrmServerId//

CREATE PROCEDURE adn_DeleteCrmServerEntity(IN EntityID INT, IN CrmServerId INT)
  DELETE FROM CrmServerEntities WHERE CrmServerEntities.EntityID = EntityID AND CrmServerEntities.CrmServerID = CrmServerId//

-- MainPortalID is the portal linked as main (-1 when none).
CREATE PROCEDURE adn_GetCrmServer(IN CrmServerID INT)
  SELECT s.*, COALESCE((SELECT MIN(l.PortalID) FROM PortalCrmServers l WHERE l.CrmServerID = s.CrmServerID AND l.IsMainPortal), -1) AS MainPortalID
  FROM CrmServers s WHERE s.CrmServerID = CrmServerID//

CREATE PROCEDURE adn_GetAllCrmServer()
  SELECT s.* FROM CrmServers s ORDER BY s.CrmServerID//

CREATE PROCEDURE adn_AddCrmServer(OUT CrmServerID INT, IN FriendlyName VARCHAR(128), IN CrmVersion INT,
  IN AuthenticationType INT, IN UsePreAuthenticate BOOLEAN, IN Organization VARCHAR(256), IN DiscoServer VARCHAR(256),
  IN DiscoServerPort INT, IN Server3 VARCHAR(256), IN ServiceAccount VARCHAR(128), IN ServicePassword VARCHAR(128),
  IN ServiceDomain VARCHAR(128), IN PrivAccount VARCHAR(128), IN PrivPassword VARCHAR(128), IN PrivDomain VARCHAR(128),
  IN DefaultAccount VARCHAR(128), IN DefaultAccountPassword VARCHAR(128), IN DefaultAccountDomain VARCHAR(128),
  IN AdminRoleName VARCHAR(128))
BEGIN
  INSERT INTO CrmServers (FriendlyName, CrmVersion, AuthenticationType, UsePreAuthenticate, Organization, DiscoServer,
    DiscoServerPort, Server3, ServiceAccount, ServicePassword, ServiceDomain, PrivAccount, PrivPassword, PrivDomain,
    DefaultAccount, DefaultAccountPassword, DefaultAccountDomain, AdminRoleName)
  VALUES (FriendlyName, CrmVersion, AuthenticationType, UsePreAuthenticate, Organization, DiscoServer,
    DiscoServerPort, Server3, ServiceAccount, ServicePassword, ServiceDomain, PrivAccount, PrivPassword, PrivDomain,
    DefaultAccount, DefaultAccountPassword, DefaultAccountDomain, AdminRoleName);
  SET CrmServerID = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_UpdateCrmServer(IN CrmServerID INT, IN FriendlyName VARCHAR(128), IN CrmVersion INT,
  IN AuthenticationType INT, IN UsePreAuthenticate BOOLEAN, IN Organization VARCHAR(256), IN DiscoServer VARCHAR(256),
  IN DiscoServerPort INT, IN Server3 VARCHAR(256), IN ServiceAccount VARCHAR(128), IN ServicePassword VARCHAR(128),
  IN ServiceDomain VARCHAR(128), IN PrivAccount VARCHAR(128), IN PrivPassword VARCHAR(128), IN PrivDomain VARCHAR(128),
  IN DefaultAccount VARCHAR(128), IN DefaultAccountPassword VARCHAR(128), IN DefaultAccountDomain VARCHAR(128),
  IN AdminRoleName VARCHAR(128))
  UPDATE CrmServers s SET s.FriendlyName = FriendlyName, s.CrmVersion = CrmVersion, s.AuthenticationType = AuthenticationType,
    s.UsePreAuthenticate = UsePreAuthenticate, s.Organization = Organization, s.DiscoServer = DiscoServer,
    s.DiscoServerPort = DiscoServerPort, s.Server3 = Server3, s.ServiceAccount = ServiceAccount,
    s.ServicePassword = ServicePassword, s.ServiceDomain = ServiceDomain, s.PrivAccount = PrivAccount,
    s.PrivPassword = PrivPassword, s.PrivDomain = PrivDomain, s.DefaultAccount = DefaultAccount,
    s.DefaultAccountPassword = DefaultAccountPassword, s.DefaultAccountDomain = DefaultAccountDomain,
    s.AdminRoleName = AdminRoleName
  WHERE s.CrmServerID = CrmServerID//

CREATE PROCEDURE adn_DeleteCrmServer(IN CrmServerID INT)
  DELETE FROM CrmServers WHERE CrmServers.CrmServerID = CrmServerID//

-- The portal's main server, else its first one.
CREATE PROCEDURE adn_GetFirstCrmServerByPortal(IN PortalID INT, OUT CrmServerID INT)
  SELECT l.CrmServerID INTO CrmServerID FROM PortalCrmServers l WHERE l.PortalID = PortalID
  ORDER BY l.IsMainPortal DESC, l.CrmServerID LIMIT 1//

CREATE PROCEDURE adn_GetCrmServerByPortal(IN PortalID INT)
  CALL telvelor_GetPortalCrmServer(PortalID)//

CREATE PROCEDURE adn_GetPortalsByCrmServer(IN CrmServerID INT)
  SELECT p.*, l.CrmServerID, l.IsMainPortal FROM PortalCrmServers l JOIN Portals p ON p.PortalID = l.PortalID
  WHERE l.CrmServerID = CrmServerID ORDER BY p.PortalID//

CREATE PROCEDURE adn_ExistPortalsByCrmServer(IN CrmServerId INT, OUT CountExist INT, OUT CountOther INT)
BEGIN
  SELECT COUNT(*) INTO CountExist FROM PortalCrmServers l WHERE l.CrmServerID = CrmServerId;
  SELECT COUNT(*) INTO CountOther FROM PortalCrmServers l WHERE l.CrmServerID <> CrmServerId;
END//

CREATE PROCEDURE adn_ExistCrmServersByPortal(IN PortalID INT, OUT CountExist INT, OUT CountOther INT)
BEGIN
  SELECT COUNT(*) INTO CountExist FROM PortalCrmServers l WHERE l.PortalID = PortalID;
  SELECT COUNT(*) INTO CountOther FROM PortalCrmServers l WHERE l.PortalID <> PortalID;
END//

CREATE PROCEDURE adn_UpdateCrmServerMainPortal(IN CrmServerID INT, IN PortalID INT)
  UPDATE PortalCrmServers l SET l.IsMainPortal = (l.PortalID = PortalID) WHERE l.CrmServerID = CrmServerID//

CREATE PROCEDURE adn_AddPortalCrmServer(IN CrmServerID INT, IN IsMainPortal BOOLEAN, IN PortalID INT)
  INSERT INTO PortalCrmServers (CrmServerID, PortalID, IsMainPortal) VALUES (CrmServerID, PortalID, IsMainPortal)//

CREATE PROCEDURE adn_DeletePortalCrmServer(IN CrmServerID INT, IN PortalID INT)
  DELETE FROM PortalCrmServers WHERE PortalCrmServers.CrmServerID = CrmServerID AND PortalCrmServers.PortalID = PortalID//

-- Gives a Windows group a database role on SQL Server. MariaDB here has neither, so there is
-- nothing to grant.
CREATE PROCEDURE adn_GrantAccess(IN login VARCHAR(256), IN role VARCHAR(256))
BEGIN
END//

-- ===== Field localizer (FieldLocalizerDB) =====
-- A globalized value is read in the current language (LCID), else in the default one (DefLCID).

CREATE PROCEDURE adn_GetFieldLocalizerDesc(IN FieldId INT)
  SELECT d.* FROM FieldLocalizerDesc d WHERE d.FieldId = FieldId//

CREATE PROCEDURE adn_GetFieldLocalizerDescByPortal(IN PortalID INT)
  SELECT d.* FROM FieldLocalizerDesc d WHERE d.PortalID = PortalID ORDER BY d.TypeName, d.Fieldname//

CREATE PROCEDURE adn_GetFieldLocalizerDescByEntity(IN PortalID INT, IN typeName VARCHAR(100))
  SELECT d.* FROM FieldLocalizerDesc d WHERE d.PortalID = PortalID AND d.TypeName = typeName ORDER BY d.Fieldname//

CREATE PROCEDURE adn_GetFieldLocalizerDescByEntityField(IN PortalID INT, IN typeName VARCHAR(100), IN fieldName VARCHAR(100))
  SELECT d.* FROM FieldLocalizerDesc d WHERE d.PortalID = PortalID AND d.TypeName = typeName AND d.Fieldname = fieldName//

CREATE PROCEDURE adn_DeleteFieldLocalizerDesc(IN FieldId INT)
  DELETE FROM FieldLocalizerDesc WHERE FieldLocalizerDesc.FieldId = FieldId//

-- Updates the description FieldId, or adds it when there is none and returns the new id.
CREATE PROCEDURE adn_UpdateFieldLocalizerDesc(IN PortalID INT, INOUT FieldId INT, IN TypeName VARCHAR(100),
  IN Fieldname VARCHAR(100), IN FieldType INT, IN FieldFlags INT, IN FieldLenght INT, IN DisplaySize INT)
BEGIN
  IF EXISTS (SELECT 1 FROM FieldLocalizerDesc d WHERE d.FieldId = FieldId) THEN
    UPDATE FieldLocalizerDesc d SET d.PortalID = PortalID, d.TypeName = TypeName, d.Fieldname = Fieldname,
      d.FieldType = FieldType, d.FieldFlags = FieldFlags, d.FieldLenght = FieldLenght, d.DisplaySize = DisplaySize
    WHERE d.FieldId = FieldId;
  ELSE
    INSERT INTO FieldLocalizerDesc (PortalID, TypeName, Fieldname, FieldType, FieldFlags, FieldLenght, DisplaySize)
    VALUES (PortalID, TypeName, Fieldname, FieldType, FieldFlags, FieldLenght, DisplaySize);
    SET FieldId = LAST_INSERT_ID();
  END IF;
END//

CREATE PROCEDURE adn_GetFieldLocalizerGlobalizedByPortal(IN LCID INT, IN DefLCID INT, IN PortalID INT)
  SELECT d.*, g.LCID, g.CrmID, g.ShortValue, g.LongValue FROM FieldLocalizerGlobalized g
  JOIN FieldLocalizerDesc d ON d.FieldId = g.FieldId
  WHERE d.PortalID = PortalID AND (g.LCID = LCID OR (g.LCID = DefLCID AND NOT EXISTS (SELECT 1 FROM FieldLocalizerGlobalized x
    WHERE x.LCID = LCID AND x.TypeName = g.TypeName AND x.CrmID = g.CrmID AND x.FieldId = g.FieldId)))//

CREATE PROCEDURE adn_GetFieldLocalizerGlobalizedByEntityAll(IN LCID INT, IN DefLCID INT, IN TypeName VARCHAR(100))
  SELECT d.*, g.LCID, g.CrmID, g.ShortValue, g.LongValue FROM FieldLocalizerGlobalized g
  JOIN FieldLocalizerDesc d ON d.FieldId = g.FieldId
  WHERE g.TypeName = TypeName AND (g.LCID = LCID OR (g.LCID = DefLCID AND NOT EXISTS (SELECT 1 FROM FieldLocalizerGlobalized x
    WHERE x.LCID = LCID AND x.TypeName = g.TypeName AND x.CrmID = g.CrmID AND x.FieldId = g.FieldId)))//

CREATE PROCEDURE adn_GetFieldLocalizerGlobalizedByEntity(IN LCID INT, IN DefLCID INT, IN TypeName VARCHAR(100), IN CrmID CHAR(36))
  SELECT d.*, g.LCID, g.CrmID, g.ShortValue, g.LongValue FROM FieldLocalizerGlobalized g
  JOIN FieldLocalizerDesc d ON d.FieldId = g.FieldId
  WHERE g.TypeName = TypeName AND g.CrmID = CrmID AND (g.LCID = LCID OR (g.LCID = DefLCID AND NOT EXISTS (SELECT 1 FROM FieldLocalizerGlobalized x
    WHERE x.LCID = LCID AND x.TypeName = g.TypeName AND x.CrmID = g.CrmID AND x.FieldId = g.FieldId)))//

CREATE PROCEDURE adn_GetSingleFieldLocalizerGlobalized(IN LCID INT, IN DefLCID INT, IN TypeName VARCHAR(100), IN CrmID CHAR(36), IN FieldId INT)
  SELECT d.*, g.LCID, g.CrmID, g.ShortValue, g.LongValue FROM FieldLocalizerGlobalized g
  JOIN FieldLocalizerDesc d ON d.FieldId = g.FieldId
  WHERE g.TypeName = TypeName AND g.CrmID = CrmID AND g.FieldId = FieldId AND g.LCID IN (LCID, DefLCID)
  ORDER BY g.LCID = LCID DESC LIMIT 1//

CREATE PROCEDURE adn_UpdateFieldLocalizerGlobalized(IN LCID INT, IN DefLCID INT, IN TypeName VARCHAR(100), IN CrmID CHAR(36),
  IN FieldId INT, IN ShortValue VARCHAR(2000), IN LongValue LONGTEXT)
  INSERT INTO FieldLocalizerGlobalized (LCID, TypeName, CrmID, FieldId, ShortValue, LongValue)
  VALUES (LCID, TypeName, CrmID, FieldId, ShortValue, LongValue)
  ON DUPLICATE KEY UPDATE ShortValue = VALUES(ShortValue), LongValue = VALUES(LongValue)//

CREATE PROCEDURE adn_DeleteFieldLocalizerGlobalized(IN LCID INT, IN DefLCID INT, IN TypeName VARCHAR(100), IN CrmID CHAR(36), IN FieldId INT)
  DELETE FROM FieldLocalizerGlobalized WHERE FieldLocalizerGlobalized.LCID = LCID AND FieldLocalizerGlobalized.TypeName = TypeName
    AND FieldLocalizerGlobalized.CrmID = CrmID AND FieldLocalizerGlobalized.FieldId = FieldId//

-- ===== Magic urls (MagicUrlsDB) =====
-- Globalized reads take the current language's text (LCID), else the default one's, else the base row's.

CREATE PROCEDURE adn_AddMagicUrls(OUT ItemID INT, IN PortalID INT, IN MagicKey VARCHAR(128), IN MagicValue VARCHAR(512),
  IN MagicComment VARCHAR(512), IN MagicScheduleDay INT, IN MagicScheduleHours INT)
BEGIN
  INSERT INTO MagicUrls (PortalID, MagicKey, MagicValue, MagicComment, MagicScheduleDay, MagicScheduleHours)
  VALUES (PortalID, MagicKey, MagicValue, MagicComment, MagicScheduleDay, MagicScheduleHours);
  SET ItemID = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_GetAllMagicUrls()
  SELECT m.* FROM MagicUrls m ORDER BY m.PortalID, m.MagicKey//

CREATE PROCEDURE adn_GetMagicUrls(IN PortalID INT)
  SELECT m.* FROM MagicUrls m WHERE m.PortalID = PortalID ORDER BY m.MagicKey//

CREATE PROCEDURE adn_GetSingleMagicUrls(IN ItemID INT)
  SELECT m.* FROM MagicUrls m WHERE m.ItemID = ItemID//

CREATE PROCEDURE adn_DeleteMagicUrls(IN ItemID INT)
  DELETE FROM MagicUrls WHERE MagicUrls.ItemID = ItemID//

CREATE PROCEDURE adn_UpdateMagicUrls(IN ItemID INT, IN MagicKey VARCHAR(128), IN MagicValue VARCHAR(512),
  IN MagicComment VARCHAR(512), IN MagicScheduleDay INT, IN MagicScheduleHours INT)
  UPDATE MagicUrls m SET m.MagicKey = MagicKey, m.MagicValue = MagicValue, m.MagicComment = MagicComment,
    m.MagicScheduleDay = MagicScheduleDay, m.MagicScheduleHours = MagicScheduleHours
  WHERE m.ItemID = ItemID//

CREATE PROCEDURE adn_GetAllMagicUrlsGlobalized(IN LCID INT, IN DefLCID INT)
  SELECT m.ItemID, m.PortalID, COALESCE(l.MagicKey, dl.MagicKey, m.MagicKey) AS MagicKey,
    COALESCE(l.MagicValue, dl.MagicValue, m.MagicValue) AS MagicValue, COALESCE(l.MagicComment, dl.MagicComment, m.MagicComment) AS MagicComment,
    COALESCE(l.MagicScheduleDay, dl.MagicScheduleDay, m.MagicScheduleDay) AS MagicScheduleDay,
    COALESCE(l.MagicScheduleHours, dl.MagicScheduleHours, m.MagicScheduleHours) AS MagicScheduleHours
  FROM MagicUrls m LEFT JOIN MagicUrlsGlobalized l ON l.ItemID = m.ItemID AND l.LCID = LCID
  LEFT JOIN MagicUrlsGlobalized dl ON dl.ItemID = m.ItemID AND dl.LCID = DefLCID
  ORDER BY m.PortalID, m.ItemID//

CREATE PROCEDURE adn_GetMagicUrlsGlobalized(IN LCID INT, IN DefLCID INT, IN PortalID INT)
  SELECT m.ItemID, m.PortalID, COALESCE(l.MagicKey, dl.MagicKey, m.MagicKey) AS MagicKey,
    COALESCE(l.MagicValue, dl.MagicValue, m.MagicValue) AS MagicValue, COALESCE(l.MagicComment, dl.MagicComment, m.MagicComment) AS MagicComment,
    COALESCE(l.MagicScheduleDay, dl.MagicScheduleDay, m.MagicScheduleDay) AS MagicScheduleDay,
    COALESCE(l.MagicScheduleHours, dl.MagicScheduleHours, m.MagicScheduleHours) AS MagicScheduleHours
  FROM MagicUrls m LEFT JOIN MagicUrlsGlobalized l ON l.ItemID = m.ItemID AND l.LCID = LCID
  LEFT JOIN MagicUrlsGlobalized dl ON dl.ItemID = m.ItemID AND dl.LCID = DefLCID
  WHERE m.PortalID = PortalID ORDER BY m.ItemID//

CREATE PROCEDURE adn_GetSingleMagicUrlsGlobalized(IN ItemID INT, IN LCID INT, IN DefLCID INT)
  SELECT m.ItemID, m.PortalID, COALESCE(l.MagicKey, dl.MagicKey, m.MagicKey) AS MagicKey,
    COALESCE(l.MagicValue, dl.MagicValue, m.MagicValue) AS MagicValue, COALESCE(l.MagicComment, dl.MagicComment, m.MagicComment) AS MagicComment,
    COALESCE(l.MagicScheduleDay, dl.MagicScheduleDay, m.MagicScheduleDay) AS MagicScheduleDay,
    COALESCE(l.MagicScheduleHours, dl.MagicScheduleHours, m.MagicScheduleHours) AS MagicScheduleHours
  FROM MagicUrls m LEFT JOIN MagicUrlsGlobalized l ON l.ItemID = m.ItemID AND l.LCID = LCID
  LEFT JOIN MagicUrlsGlobalized dl ON dl.ItemID = m.ItemID AND dl.LCID = DefLCID
  WHERE m.ItemID = ItemID//

CREATE PROCEDURE adn_UpdateMagicUrlsGlobalized(IN ItemID INT, IN LCID INT, IN DefLCID INT, IN MagicKey VARCHAR(128),
  IN MagicValue VARCHAR(512), IN MagicComment VARCHAR(512), IN MagicScheduleDay INT, IN MagicScheduleHours INT)
  INSERT INTO MagicUrlsGlobalized (ItemID, LCID, MagicKey, MagicValue, MagicComment, MagicScheduleDay, MagicScheduleHours)
  VALUES (ItemID, LCID, MagicKey, MagicValue, MagicComment, MagicScheduleDay, MagicScheduleHours)
  ON DUPLICATE KEY UPDATE MagicKey = VALUES(MagicKey), MagicValue = VALUES(MagicValue), MagicComment = VALUES(MagicComment),
    MagicScheduleDay = VALUES(MagicScheduleDay), MagicScheduleHours = VALUES(MagicScheduleHours)//

CREATE PROCEDURE adn_DeleteMagicUrlsGlobalized(IN ItemID INT)
  DELETE FROM MagicUrlsGlobalized WHERE MagicUrlsGlobalized.ItemID = ItemID//

-- ===== Monitoring (MonitoringDB) =====
-- Entries of the portal in [StartDate, EndDate), without the addresses in IPAddress (a ';' or ','
-- list) unless IncludeIPAddress, without CRM, callback or crawler requests unless included, and
-- matching SearchData in the user, activity or user field when it is given. The report and log
-- type choices are left to the caller.

CREATE PROCEDURE adn_GetMonitoringEntries(IN PortalID INT, IN StartDate DATETIME, IN EndDate DATETIME, IN ReportType INT,
  IN LogType INT, IN CurrentTabID BIGINT, IN IncludeMonitorPage BOOLEAN, IN IncludeAdminUser BOOLEAN,
  IN IncludePageRequests BOOLEAN, IN IncludeLogon BOOLEAN, IN IncludeLogoff BOOLEAN, IN IncludeIPAddress BOOLEAN,
  IN SearchData VARCHAR(200), IN IPAddress VARCHAR(200), IN IncludeUnderCRM BOOLEAN, IN IncludeCallBack BOOLEAN,
  IN IncludeCrawler BOOLEAN)
BEGIN
  SELECT e.* FROM Monitoring e
  WHERE e.PortalID = PortalID AND e.ActivityTime >= StartDate AND e.ActivityTime < EndDate
    AND (COALESCE(CurrentTabID, 0) = 0 OR e.PageID = CurrentTabID)
    AND (IncludeIPAddress OR COALESCE(IPAddress, '') = '' OR NOT FIND_IN_SET(e.UserHostAddress, REPLACE(IPAddress, ';', ',')))
    AND (IncludeUnderCRM OR NOT e.IsUnderCRM) AND (IncludeCallBack OR NOT e.IsCallBack) AND (IncludeCrawler OR NOT e.IsCrawler)
    AND (COALESCE(SearchData, '') = '' OR CONCAT_WS(' ', e.UserName, e.ActivityType, e.UserField) LIKE CONCAT('%', SearchData, '%'))
  ORDER BY e.ActivityTime;
END//

-- As adn_GetMonitoringEntries, on the pages of CurrentTabs (a ',' list) when it is given.
CREATE PROCEDURE adn_GetMonitoringEntriesEx(IN PortalID INT, IN StartDate DATETIME, IN EndDate DATETIME,
  IN CurrentTabs VARCHAR(200), IN SearchData VARCHAR(200), IN IPAddress VARCHAR(200), IN IncludePages INT,
  IN IncludeRequests INT, IN IncludeIPAddress INT, IN IncludeUnderCRM INT, IN IncludeCallBack INT, IN IncludeCrawler INT)
BEGIN
  SELECT e.* FROM Monitoring e
  WHERE e.PortalID = PortalID AND e.ActivityTime >= StartDate AND e.ActivityTime < EndDate
    AND (COALESCE(CurrentTabs, '') = '' OR FIND_IN_SET(e.PageID, REPLACE(CurrentTabs, ' ', '')))
    AND (IncludeIPAddress <> 0 OR COALESCE(IPAddress, '') = '' OR NOT FIND_IN_SET(e.UserHostAddress, REPLACE(IPAddress, ';', ',')))
    AND (IncludeUnderCRM <> 0 OR NOT e.IsUnderCRM) AND (IncludeCallBack <> 0 OR NOT e.IsCallBack) AND (IncludeCrawler <> 0 OR NOT e.IsCrawler)
    AND (COALESCE(SearchData, '') = '' OR CONCAT_WS(' ', e.UserName, e.ActivityType, e.UserField) LIKE CONCAT('%', SearchData, '%'))
  ORDER BY e.ActivityTime;
END//

CREATE PROCEDURE adn_AddMonitoringEntry(IN LogType INT, IN UserID CHAR(36), IN UserName VARCHAR(100), IN typeCode INT,
  IN CrmUserID CHAR(36), IN PortalID INT, IN PageID INT, IN ModuleID INT, IN ItemID INT, IN CrmItemID CHAR(36),
  IN ActivityType VARCHAR(50), IN UserField VARCHAR(500), IN Referrer VARCHAR(255), IN UserAgent VARCHAR(100),
  IN UserHostAddress VARCHAR(15), IN BrowserType VARCHAR(100), IN BrowserName VARCHAR(100), IN BrowserVersion VARCHAR(100),
  IN BrowserPlatform VARCHAR(100), IN IsUnderCRM BOOLEAN, IN IsCrawler BOOLEAN, IN isCallBack BOOLEAN)
  INSERT INTO Monitoring (LogType, UserID, UserName, typeCode, CrmUserID, PortalID, PageID, ModuleID, ItemID, CrmItemID,
    ActivityType, UserField, Referrer, UserAgent, UserHostAddress, BrowserType, BrowserName, BrowserVersion, BrowserPlatform,
    IsUnderCRM, IsCrawler, IsCallBack)
  VALUES (LogType, UserID, UserName, typeCode, CrmUserID, PortalID, PageID, ModuleID, ItemID, CrmItemID,
    ActivityType, UserField, Referrer, UserAgent, UserHostAddress, BrowserType, BrowserName, BrowserVersion, BrowserPlatform,
    COALESCE(IsUnderCRM, 0), COALESCE(IsCrawler, 0), COALESCE(isCallBack, 0))//

-- ===== CRM images (ZenreNo.CRMImage CRMImageDB) =====
-- Pages are numbered from 1; paged results carry the total row count in RecordCount.

CREATE PROCEDURE adn_AddCRMImage(OUT ImageId INT, IN imageLibId INT, IN CrmImageId CHAR(36), IN Caption VARCHAR(256),
  IN Category INT, IN Keywords VARCHAR(256), IN CreatedByUser VARCHAR(100), IN CreatedDate DATETIME,
  IN ShortDescription VARCHAR(512), IN MetadataXml LONGTEXT, IN ImagePic1 LONGBLOB, IN ImagePic2 LONGBLOB)
BEGIN
  INSERT INTO CRMImages (ImageLibId, CrmImageId, Caption, Category, Keywords, CreatedByUser, CreatedDate, ShortDescription, MetadataXml, ImagePic1, ImagePic2)
  VALUES (imageLibId, CrmImageId, Caption, Category, Keywords, CreatedByUser, CreatedDate, COALESCE(ShortDescription, ''), MetadataXml, ImagePic1, ImagePic2);
  SET ImageId = LAST_INSERT_ID();
END//

CREATE PROCEDURE adn_GetCRMImage(IN ImageId INT)
  SELECT i.* FROM CRMImages i WHERE i.ImageId = ImageId//

CREATE PROCEDURE adn_GetCRMImageByEntityId(IN CrmImageId CHAR(36))
  SELECT i.* FROM CRMImages i WHERE i.CrmImageId = CrmImageId//

CREATE PROCEDURE adn_GetAllCRMImages()
  SELECT i.* FROM CRMImages i ORDER BY i.ImageId//

-- The library's images not yet in the image book of the CRM record CRMId.
CREATE PROCEDURE adn_GetAllCRMImagesEx(IN CRMId CHAR(36), IN imageLibId INT)
  SELECT i.* FROM CRMImages i
  WHERE i.ImageLibId = imageLibId AND NOT EXISTS (SELECT 1 FROM CRMImageBooks b WHERE b.CRMId = CRMId AND b.ImageId = i.ImageId)
  ORDER BY i.ImageId//

CREATE PROCEDURE adn_GetAllCRMImagesPaged(IN imageLibId INT, IN Page INT, IN RecordsPerPage INT)
  CALL adn_GetAllCRMImagesPagedEx(imageLibId, Page, RecordsPerPage, -1, 'ImageId ASC')//

-- CatId -1 takes every category; SortKey is "<column> ASC|DESC" for ImageId, Caption, Category,
-- CreatedDate or Keywords (the order is picked by value, never built from the text).
CREATE PROCEDURE adn_GetAllCRMImagesPagedEx(IN imageLibId INT, IN Page INT, IN RecordsPerPage INT, IN CatId INT, IN SortKey VARCHAR(50))
BEGIN
  DECLARE total INT;
  DECLARE skip INT DEFAULT (GREATEST(Page, 1) - 1) * RecordsPerPage;
  SELECT COUNT(*) INTO total FROM CRMImages i WHERE i.ImageLibId = imageLibId AND (CatId = -1 OR i.Category = CatId);
  SELECT i.*, total AS RecordCount FROM CRMImages i
  WHERE i.ImageLibId = imageLibId AND (CatId = -1 OR i.Category = CatId)
  ORDER BY CASE WHEN SortKey = 'Caption ASC' THEN i.Caption END ASC, CASE WHEN SortKey = 'Caption DESC' THEN i.Caption END DESC,
    CASE WHEN SortKey = 'Category ASC' THEN i.Category END ASC, CASE WHEN SortKey = 'Category DESC' THEN i.Category END DESC,
    CASE WHEN SortKey = 'CreatedDate ASC' THEN i.CreatedDate END ASC, CASE WHEN SortKey = 'CreatedDate DESC' THEN i.CreatedDate END DESC,
    CASE WHEN SortKey = 'Keywords ASC' THEN i.Keywords END ASC, CASE WHEN SortKey = 'Keywords DESC' THEN i.Keywords END DESC,
    CASE WHEN SortKey LIKE '% DESC' THEN i.ImageId END DESC, i.ImageId ASC
  LIMIT skip, RecordsPerPage;
END//

CREATE PROCEDURE adn_DeleteCRMImage(IN ImageId INT)
  DELETE FROM CRMImages WHERE CRMImages.ImageId = ImageId//

-- Pictures not sent keep their stored value.
CREATE PROCEDURE adn_UpdateCRMImage(IN ImageId INT, IN imageLibId INT, IN CrmImageId CHAR(36), IN Caption VARCHAR(256),
  IN Category INT, IN Keywords VARCHAR(256), IN UpdatedByUser VARCHAR(100), IN ShortDescription VARCHAR(512),
  IN MetadataXml LONGTEXT, IN ImagePic1 LONGBLOB, IN ImagePic2 LONGBLOB)
  UPDATE CRMImages i SET i.ImageLibId = imageLibId, i.CrmImageId = CrmImageId, i.Caption = Caption, i.Category = Category,
    i.Keywords = Keywords, i.UpdatedByUser = UpdatedByUser, i.UpdatedDate = NOW(), i.ShortDescription = COALESCE(ShortDescription, ''),
    i.MetadataXml = MetadataXml, i.ImagePic1 = COALESCE(ImagePic1, i.ImagePic1), i.ImagePic2 = COALESCE(ImagePic2, i.ImagePic2)
  WHERE i.ImageId = ImageId//

CREATE PROCEDURE adn_UpdateCRMImageData(IN ImageId INT, IN Caption VARCHAR(256), IN Category INT, IN MetadataXml LONGTEXT,
  IN UpdatedByUser VARCHAR(100), IN ShortDescription VARCHAR(512), IN Keywords VARCHAR(256))
  UPDATE CRMImages i SET i.Caption = Caption, i.Category = Category, i.MetadataXml = MetadataXml, i.UpdatedByUser = UpdatedByUser,
    i.UpdatedDate = NOW(), i.ShortDescription = COALESCE(ShortDescription, ''), i.Keywords = Keywords
  WHERE i.ImageId = ImageId//

-- Image books: the images attached to the CRM record CRMId of the entity EntityName.

CREATE PROCEDURE adn_AddCRMImageBook(IN EntityName VARCHAR(50), IN CrmId CHAR(36), IN ImageId INT, IN DisplayOrder INT,
  IN ShortDescription VARCHAR(512), IN MetadataXml LONGTEXT)
  INSERT INTO CRMImageBooks (EntityName, CRMId, ImageId, DisplayOrder, ShortDescription, MetadataXml)
  VALUES (TRIM(EntityName), CrmId, ImageId, DisplayOrder, COALESCE(ShortDescription, ''), MetadataXml)//

-- Puts ImageId in place of OldImageId (the same id to keep it).
CREATE PROCEDURE adn_UpdateCRMImageBook(IN EntityName VARCHAR(50), IN CRMId CHAR(36), IN ImageId INT, IN OldImageId INT,
  IN DisplayOrder INT, IN ShortDescription VARCHAR(512), IN MetadataXml LONGTEXT)
  UPDATE CRMImageBooks b SET b.ImageId = ImageId, b.DisplayOrder = DisplayOrder, b.ShortDescription = COALESCE(ShortDescription, ''),
    b.MetadataXml = MetadataXml
  WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId AND b.ImageId = OldImageId//

CREATE PROCEDURE adn_DeleteAllCRMImageBook(IN EntityName VARCHAR(50), IN CrmId CHAR(36))
  DELETE FROM CRMImageBooks WHERE CRMImageBooks.EntityName = TRIM(EntityName) AND CRMImageBooks.CRMId = CrmId//

CREATE PROCEDURE adn_DeleteCRMImageBook(IN EntityName VARCHAR(50), IN CrmId CHAR(36), IN ImageId INT)
  DELETE FROM CRMImageBooks WHERE CRMImageBooks.EntityName = TRIM(EntityName) AND CRMImageBooks.CRMId = CrmId
    AND CRMImageBooks.ImageId = ImageId//

CREATE PROCEDURE adn_GetSingleCRMImageBook(IN EntityName VARCHAR(50), IN CRMId CHAR(36), IN ImageId INT)
  SELECT b.ImageId, b.ShortDescription, b.DisplayOrder, b.MetadataXml, COALESCE(i.Caption, '') AS Caption, i.Category, i.CrmImageId
  FROM CRMImageBooks b JOIN CRMImages i ON i.ImageId = b.ImageId
  WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId AND b.ImageId = ImageId//

CREATE PROCEDURE adn_GetCRMImageBook(IN EntityName VARCHAR(50), IN CRMId CHAR(36))
  SELECT b.* FROM CRMImageBooks b WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId ORDER BY b.DisplayOrder, b.ImageId//

-- The record's book, with its number of images.
CREATE PROCEDURE adn_GetCRMImageBookNb(IN EntityName VARCHAR(50), IN CRMId CHAR(36))
  SELECT b.CRMId, b.EntityName, CAST(CAST(COUNT(*) AS CHAR(9)) AS INT) AS Nb FROM CRMImageBooks b
  WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId GROUP BY b.CRMId, b.EntityName//

-- The books holding images of the library, a page of them.
CREATE PROCEDURE adn_GetCRMAllImageBookPaged(IN imageLibId INT, IN Page INT, IN RecordsPerPage INT)
BEGIN
  DECLARE total INT;
  DECLARE skip INT DEFAULT (GREATEST(Page, 1) - 1) * RecordsPerPage;
  SELECT COUNT(DISTINCT b.CRMId, b.EntityName) INTO total FROM CRMImageBooks b JOIN CRMImages i ON i.ImageId = b.ImageId
  WHERE i.ImageLibId = imageLibId;
  SELECT b.CRMId, b.EntityName, CAST(CAST(COUNT(*) AS CHAR(9)) AS INT) AS Nb, total AS RecordCount
  FROM CRMImageBooks b JOIN CRMImages i ON i.ImageId = b.ImageId
  WHERE i.ImageLibId = imageLibId GROUP BY b.CRMId, b.EntityName ORDER BY b.EntityName, b.CRMId
  LIMIT skip, RecordsPerPage;
END//

CREATE PROCEDURE adn_GetCRMImageBookFull(IN EntityName VARCHAR(50), IN CRMId CHAR(36))
  SELECT i.ImageId, i.CrmImageId, b.MetadataXml, b.ShortDescription, i.Category, b.DisplayOrder, i.Caption
  FROM CRMImageBooks b JOIN CRMImages i ON i.ImageId = b.ImageId
  WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId ORDER BY b.DisplayOrder, b.ImageId//

CREATE PROCEDURE adn_GetCRMImageBookFullPaged(IN EntityName VARCHAR(50), IN CRMId CHAR(36), IN Page INT, IN RecordsPerPage INT)
BEGIN
  DECLARE total INT;
  DECLARE skip INT DEFAULT (GREATEST(Page, 1) - 1) * RecordsPerPage;
  SELECT COUNT(*) INTO total FROM CRMImageBooks b WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId;
  SELECT i.ImageId, i.CrmImageId, b.MetadataXml, b.ShortDescription, i.Category, b.DisplayOrder, i.Caption, total AS RecordCount
  FROM CRMImageBooks b JOIN CRMImages i ON i.ImageId = b.ImageId
  WHERE b.EntityName = TRIM(EntityName) AND b.CRMId = CRMId ORDER BY b.DisplayOrder, b.ImageId
  LIMIT skip, RecordsPerPage;
END//

-- ===== Profiles (ZenreNoAuthentication ZenreNoProfileProvider) =====

CREATE PROCEDURE adn_UpdateZenreNoProfileActivity(IN PortalID INT, IN CrmCustomerId CHAR(36), IN ProfileName VARCHAR(255), IN IsAnonymous BOOLEAN)
  INSERT INTO ZenreNoProfiles (PortalID, CrmCustomerId, ProfileName, ProfileLastActivityDate, ProfileLastUpdatedDate, ProfileIsAnonymous)
  VALUES (PortalID, CrmCustomerId, ProfileName, UTC_TIMESTAMP(), UTC_TIMESTAMP(), IsAnonymous)
  ON DUPLICATE KEY UPDATE ProfileLastActivityDate = VALUES(ProfileLastActivityDate), ProfileName = VALUES(ProfileName), ProfileIsAnonymous = VALUES(ProfileIsAnonymous)//

CREATE PROCEDURE adn_UpdateZenreNoProfileActivity2(IN PortalID INT, IN CrmCustomerId CHAR(36), IN ProfileName VARCHAR(255), IN IsAnonymous BOOLEAN)
  INSERT INTO ZenreNoProfiles (PortalID, CrmCustomerId, ProfileName, ProfileLastActivityDate, ProfileLastUpdatedDate, ProfileIsAnonymous)
  VALUES (PortalID, CrmCustomerId, ProfileName, UTC_TIMESTAMP(), UTC_TIMESTAMP(), IsAnonymous)
  ON DUPLICATE KEY UPDATE ProfileLastActivityDate = VALUES(ProfileLastActivityDate), ProfileLastUpdatedDate = VALUES(ProfileLastUpdatedDate),
    ProfileName = VALUES(ProfileName), ProfileIsAnonymous = VALUES(ProfileIsAnonymous)//

-- The caller counts the rows deleted, so the DELETE is the last statement.
CREATE PROCEDURE adn_DeleteZenreNoProfile(IN PortalID INT, IN CrmCustomerId CHAR(36))
  DELETE FROM ZenreNoProfiles WHERE ZenreNoProfiles.PortalID = PortalID AND ZenreNoProfiles.CrmCustomerId = CrmCustomerId//

-- Column 0 is the user name. A null IsAnonymous matches both kinds.
CREATE PROCEDURE adn_GetAllZenreNoInactiveProfile(IN PortalID INT, IN LastActivityDate DATETIME, IN IsAnonymous BOOLEAN)
  SELECT p.ProfileName FROM ZenreNoProfiles p
  WHERE p.PortalID = PortalID AND p.ProfileLastActivityDate <= LastActivityDate AND (IsAnonymous IS NULL OR p.ProfileIsAnonymous = IsAnonymous)
    AND p.ProfileName IS NOT NULL//

-- The profile searches (GetProfileInfo): the count, then the profiles. A null filter matches all;
-- UserNameToMatch is a LIKE pattern.
CREATE PROCEDURE adn_FindZenreNoProfiles(IN PortalID INT, IN IsAnonymous BOOLEAN, IN UserNameToMatch VARCHAR(255), IN InactiveSinceDate DATETIME)
BEGIN
  SELECT COUNT(*) FROM ZenreNoProfiles p
  WHERE p.PortalID = PortalID AND p.ProfileName IS NOT NULL AND (IsAnonymous IS NULL OR p.ProfileIsAnonymous = IsAnonymous)
    AND (UserNameToMatch IS NULL OR p.ProfileName LIKE UserNameToMatch) AND (InactiveSinceDate IS NULL OR p.ProfileLastActivityDate <= InactiveSinceDate);
  SELECT p.ProfileName, p.ProfileLastActivityDate, p.ProfileLastUpdatedDate, p.ProfileIsAnonymous FROM ZenreNoProfiles p
  WHERE p.PortalID = PortalID AND p.ProfileName IS NOT NULL AND (IsAnonymous IS NULL OR p.ProfileIsAnonymous = IsAnonymous)
    AND (UserNameToMatch IS NULL OR p.ProfileName LIKE UserNameToMatch) AND (InactiveSinceDate IS NULL OR p.ProfileLastActivityDate <= InactiveSinceDate)
  ORDER BY p.ProfileName;
END//

-- ===== Members (ZenreNoAuthentication ZenreNoMembershipProvider) =====

CREATE PROCEDURE adn_GetZenreNoMember(IN PortalID INT, IN CrmCustomerId CHAR(36))
  SELECT m.Password, m.PasswordQuestion, m.PasswordAnswer, m.LastLoginDate FROM ZenreNoMembers m
  WHERE m.PortalID = PortalID AND m.CrmCustomerId = CrmCustomerId//

-- A null keeps the stored value.
CREATE PROCEDURE adn_UpdateZenreNoMember(IN PortalID INT, IN CrmCustomerId CHAR(36), IN Password VARCHAR(64),
  IN PasswordQuestion VARCHAR(256), IN PasswordAnswer VARCHAR(64), IN LastLoginDate DATETIME)
  INSERT INTO ZenreNoMembers (PortalID, CrmCustomerId, Password, PasswordQuestion, PasswordAnswer, LastLoginDate)
  VALUES (PortalID, CrmCustomerId, Password, PasswordQuestion, PasswordAnswer, LastLoginDate)
  ON DUPLICATE KEY UPDATE ZenreNoMembers.Password = COALESCE(VALUES(Password), ZenreNoMembers.Password),
    ZenreNoMembers.PasswordQuestion = COALESCE(VALUES(PasswordQuestion), ZenreNoMembers.PasswordQuestion),
    ZenreNoMembers.PasswordAnswer = COALESCE(VALUES(PasswordAnswer), ZenreNoMembers.PasswordAnswer),
    ZenreNoMembers.LastLoginDate = COALESCE(VALUES(LastLoginDate), ZenreNoMembers.LastLoginDate)//

-- ===== Packages (ZenreNo PackageInstall, through DatabaseDB) =====

CREATE PROCEDURE adn_GetCurrentPackage(IN PackageName VARCHAR(50))
  SELECT k.`Release`, k.Version, k.ReleaseDate FROM Packages k WHERE k.PackageName = PackageName ORDER BY k.`Release` DESC LIMIT 1//

CREATE PROCEDURE adn_AddPackage(IN PackageName VARCHAR(50), IN `Release` INT, IN Version VARCHAR(50), IN ReleaseDate DATETIME)
  REPLACE INTO Packages (PackageName, `Release`, Version, ReleaseDate) VALUES (PackageName, `Release`, Version, ReleaseDate)//

DELIMITER ;
