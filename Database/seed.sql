-- One portal (id 0, alias localhost), its home page (1) with one image module (1), the shared
-- admin page 950 (owner -2) that the image module's CRM install puts its pages under, the image
-- module definitions in the tree, and the CRM server record of the CRM stand-in.
-- load.sh sets @crm_host and @crm_port (the stand-in's host and port).

INSERT INTO Portals (PortalID, PortalAlias, PortalName, PortalPath, PortalType) VALUES (0, 'localhost', 'ZenreNo', '_localhost', 0);
INSERT INTO PortalAliases (PortalAlias, PortalID) VALUES ('localhost', 0), ('127.0.0.1', 0);
INSERT INTO PortalSettings (PortalID, SettingName, SettingValue) VALUES (0, 'SITESETTINGS_LANGLIST', 'en-US');

INSERT INTO Tabs (TabID, PortalID, ParentTabID, TabName, PageTitle, TabSkinID, TabOrder, AuthorizedRoles)
VALUES (1, 0, 0, 'Home', 'Home', 'DefaultSkin', 1, 'All Users;'),
  (950, -2, 0, 'Admin', 'Admin', 'DefaultSkin', 950, 'Admins;');

INSERT INTO GeneralModuleDefinitions (GeneralModDefID, FriendlyName, DesktopSrc, AssemblyName, ClassName, Category, Admin) VALUES
  ('d76d2022-5c9f-4923-b187-a65d9dc04a06', 'CRM Image', 'PageModules/CRMImage/CRMImage.ascx', 'ZenreNo.Site', 'ZenreNo.PageModules.CRMImage.CRMImage', 'Image', 0),
  ('02287bdb-1b05-41b4-85c9-3834a8ccce57', 'CRM Image Single', 'PageModules/CRMImage/CrmImageSingle.ascx', 'ZenreNo.Site', 'ZenreNo.PageModules.CRMImage.CRMImageSingle', 'Image', 0),
  ('661ec290-cadf-4341-976f-854d366b0c3b', 'CRM Image Book', 'PageModules/CRMImage/CRMImageBook.ascx', 'ZenreNo.Site', 'ZenreNo.PageModules.CRMImage.CRMImageBook', 'Image', 0),
  ('59490794-4c15-476a-b2ad-1b973258295e', 'CRM Add Image', 'PageModules/CRMAddImage/CRMAddImage.ascx', 'ZenreNo.Site', 'ZenreNo.PageModules.CRMAddImage.CRMAddImage', 'Image', 1);

INSERT INTO ModuleDefinitions (ModuleDefID, PortalID, GeneralModDefID) VALUES
  (1, 0, 'd76d2022-5c9f-4923-b187-a65d9dc04a06'), (2, 0, '02287bdb-1b05-41b4-85c9-3834a8ccce57'),
  (3, 0, '661ec290-cadf-4341-976f-854d366b0c3b'), (4, 0, '59490794-4c15-476a-b2ad-1b973258295e');

INSERT INTO Modules (ModuleID, ModuleDefID, TabID, ModuleOrder, ModuleTitle, PaneName, AuthorizedEditRoles, AuthorizedViewRoles,
  AuthorizedAddRoles, AuthorizedDeleteRoles, AuthorizedPropertiesRoles, AuthorizedMoveModuleRoles, AuthorizedDeleteModuleRoles)
VALUES (1, 1, 1, 1, 'Images', 'contentpane', 'Admins;', 'All Users;', 'Admins;', 'Admins;', 'Admins;', 'Admins;', 'Admins;');

INSERT INTO CrmServers (CrmServerID, FriendlyName, CrmVersion, AuthenticationType, UsePreAuthenticate, Organization, DiscoServer,
  DiscoServerPort, Server3, ServiceAccount, ServicePassword, ServiceDomain, PrivAccount, PrivPassword, PrivDomain,
  DefaultAccount, DefaultAccountPassword, DefaultAccountDomain, AdminRoleName)
VALUES (1, 'CRM stand-in', 4, 0, 0, 'ZenreNo', @crm_host, @crm_port, '', 'crmservice', 'crmservice', 'LOCAL',
  'crmadmin', 'crmadmin', 'LOCAL', 'crmuser', 'crmuser', 'LOCAL', 'System Administrator');
INSERT INTO PortalCrmServers (CrmServerID, PortalID, IsMainPortal) VALUES (1, 0, 1);
