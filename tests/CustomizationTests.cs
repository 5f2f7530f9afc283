using System;
using System.IO;
using Xunit;
using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;
using ZenreNo.Helpers;

namespace ZenreNo.Tests
{
    // The CRM customisations (forms, site map) through the wrapper's calls, against the CRM stand-in on PORT.
    public class CustomizationTests
    {
        static CrmWrapper4 NewWrapper()
        {
            return new CrmWrapper4("ZenreNo", "127.0.0.1", Port, TELVELORAuthenticationType.AD,
                "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", "", false);
        }
        static int Port { get { return int.Parse(Environment.GetEnvironmentVariable("PORT") ?? "8080"); } }

        // A tab, section and field added to a form through CrmUtil4Form and saved (published) come back in the next
        // export and in the published form.
        [Fact]
        public void FormEditedThroughTheWrapperIsExportedBack()
        {
            var w = NewWrapper();
            string tabName = "Extra " + Guid.NewGuid().ToString("N");
            var form = new CrmUtil4Form(w, "contact");
            ImportExportXml data = form.Init();
            form.AddAttributeInExistingSection(form.AddNewSection(form.AddNewTab(tabName), "Notes"), "nickname", "Nick name", AttributeInternalType.String);
            Assert.True(form.Save(data, true));
            var back = new CrmUtil4Form(w, "contact");
            back.ExportXml();
            Assert.NotNull(back.ExistAttribute(tabName, "Notes", "nickname"));
            Assert.True(back.ExistAttributeInFirstTabAndSection("fullname"));
            Assert.Contains(tabName, back.RetrieveForm());
            // A tab and a section named with an apostrophe, as French labels often are, are found too.
            back.AddNewSection(back.AddNewTab("Onglet d'essai"), "Section d'essai");
            Assert.NotNull(back.ExistSection("Onglet d'essai", "Section d'essai"));
        }

        // The portal's CRM install with its customisations backed up first (the default): the portal's ZenreNo menu in
        // the CRM site map, then the package's adn_image built.
        [Fact]
        public void CrmInstallBacksUpTheCustomizationsAndAddsThePortalMenu()
        {
            Assert.Equal("1 True", PortalSite.Get().Call(() => Install(false)));
        }

        // Then the entity's UI: its form (the image iframe tab, the category field on the first tab) and its site map
        // entry under the portal's menu.
        [Fact]
        public void ImageEntityUIIsInstalledInItsFormAndSiteMap()
        {
            Assert.Equal("1 True True True True", PortalSite.Get().Call(() => Install(true)));
        }

        // A group of modules uninstalled in one batch: its module, named in mixed case as the site's are, is loaded and
        // uninstalled.
        [Fact]
        public void ModuleGroupIsUninstalled()
        {
            PortalSite.Write("PageModules/GroupTest/GroupModule.ascx", "<%@ Control Inherits=\"ZenreNo.UI.WebControls.PortalModuleControl\" %>");
            PortalSite.Write("GroupTest.xml", "<Group><Module><FriendlyName>Group test</FriendlyName><DesktopSource>PageModules/GroupTest/GroupModule.ascx</DesktopSource></Module></Group>");
            Assert.Equal("1", PortalSite.Get().Call(() =>
            {
                try
                {
                    System.Web.HttpContext.Current.Items["PortalSettings"] = new PortalSettings(0, "localhost");
                    var w = NewWrapper();
                    w.Initialize(false);
                    w.CrmBackupFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "crm-backup-" + Guid.NewGuid().ToString("N"))).FullName;
                    var uninstalled = new System.Collections.Hashtable();
                    ModuleInstall.UninstallGroup(uninstalled, w, Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "GroupTest.xml"), null);
                    return uninstalled.Count.ToString();
                }
                catch (Exception ex) { return ex.ToString(); }
            }));
        }

        // Runs the install (InstallPortal, InstallCrmServer, and InstallCrmUI when ui) of a package holding adn_image,
        // on a CRM server record of the stand-in on PORT, and tells what it left: the backup files, the menu's entry,
        // and after the UI the form's iframe tab and category field and the entity's site map entry.
        static string Install(bool ui)
        {
            try
            {
                var w = NewWrapper();
                w.Initialize(false);
                w.CrmBackupFolder = Path.Combine(Path.GetTempPath(), "crm-backup-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(w.CrmBackupFolder);
                var db = new CrmDB();
                string package = "Image " + Guid.NewGuid().ToString("N").Substring(0, 8);
                int entity = db.AddCrmEntity("adn_image", "1.0", "Image", "ZenreNo.CRMWrapper.CRMImage.InstallImage", "ZenreNo.CRMImage.dll", package, true, false, true);
                int server = db.AddCrmServer(package, 4, false, "ZenreNo", 0, "127.0.0.1", Port, "", "crmservice", "pwd", "LOCAL", "", "", "", "crmservice", "pwd", "LOCAL", "System Administrator");
                try
                {
                    var installer = new CrmInstaller(package, w, true, true, (m, n) => { }, (n, v) => { });
                    installer.InstallPortal(0, server, true);
                    installer.InstallCrmServer(server);
                    if (ui) installer.InstallCrmUI(0, true, true, true);
                    var map = new CrmUtil4SiteMap(w);
                    map.Init();
                    string s = Directory.GetFiles(w.CrmBackupFolder).Length + " " + (map.Metadata.SelectSingleNode("//SiteMap/SiteMap/Area[@Id='Area_ZenreNo']/Group[@Id='Group_ZenreNo']/SubArea[@Id='adn_zenreno']") != null);
                    if (!ui) return s;
                    var form = new CrmUtil4Form(w, "adn_image") { entityDisplayName = "Image" };
                    form.ExportXml();
                    return s + " " + (form.ExistTab(form.iFrameTabName) != null) + " " + form.ExistAttributeInFirstTabAndSection("adn_category")
                        + " " + (map.Metadata.SelectSingleNode("//SiteMap/SiteMap/Area[@Id='Area_ZenreNo']/Group[@Id='Group_ZenreNo']/SubArea[@Entity='adn_image']") != null);
                }
                finally
                {
                    db.DeleteCrmServerEntity(entity, server);
                    db.DeletePortalCrmServer(server, 0);
                    db.DeleteCrmServer(server);
                    db.DeleteCrmEntity(entity);
                }
            }
            catch (Exception ex) { return ex.ToString(); }
        }

        // A package release through InstallPackage on the seeded CRM server, its InitPackage class missing from its
        // assembly: the install fails and the release is left unrecorded, listed as not installed. Without that
        // installer, and with no progress delegate, as a caller may pass: installed and recorded.
        [Fact]
        public void PackageReleaseIsRecordedOnlyWhenItsInstallSucceeds()
        {
            Assert.Equal("False False True True", PortalSite.Get().Call(() =>
            {
                var w = NewWrapper();
                w.Initialize(false);
                w.CrmBackupFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "crm-backup-" + Guid.NewGuid().ToString("N"))).FullName;
                string file = Path.Combine(w.CrmBackupFolder, "p.xml");
                string installer = "<InitPackage><InitClass>ZenreNo.CRMImage.NoInstaller</InitClass><LoadAssembly>ZenreNo.CRMImage.dll</LoadAssembly></InitPackage>";
                File.WriteAllText(file, "<Package><Name>Pack " + Guid.NewGuid().ToString("N").Substring(0, 8) + "</Name><ProductName>Test</ProductName><History><Release><ID>1</ID>"
                    + "<Version>1.0</Version><Date>2020-01-01</Date>" + installer + "</Release></History></Package>");
                bool done = new PackageInstall().InstallPackage(file, w, 0, new CrmDB().GetFirstCrmServerByPortal(0), (m, n) => { }, (n, v) => { });
                string s = done + " " + new PackageInstall().BuildInfoTb(file).Rows[0]["Installed"];
                File.WriteAllText(file, File.ReadAllText(file).Replace(installer, ""));
                done = new PackageInstall().InstallPackage(file, w, 0, new CrmDB().GetFirstCrmServerByPortal(0), null, (n, v) => { });
                return s + " " + done + " " + new PackageInstall().BuildInfoTb(file).Rows[0]["Installed"];
            }));
        }
    }
}
