/*
 * Checks the data layer's classes against the seeded database: the CRM server and portal rows,
 * what missing rows give, and package releases recorded after their scripts. Each test runs its
 * queries inside PortalSite.Get().Call and joins the values into one string, so a single assertion
 * compares them all.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;
using ZenreNo.Configuration;
using ZenreNo.Helpers;

namespace ZenreNo.Tests
{
    // The DB classes, in the test site's domain, through the SQL Server stand-in to Database/ as start.sh loads it.
    public class DatabaseTests
    {
        [Fact]
        public void SeededCrmServerPointsAtTheCrmStandIn()
        {
            Assert.Equal("127.0.0.1:8080 ZenreNo 4 0 False", PortalSite.Get().Call(() =>
            {
                var db = new CrmDB();
                DBCrmServer s = db.GetCrmServerObj(db.GetFirstCrmServerByPortal(0));
                return s.DiscoServer + ":" + s.DiscoServerPort + " " + s.Organization + " " + s.CrmVersion + " " + s.MainPortalID + " " + s.UsePreAuthenticate;
            }));
        }

        [Fact]
        public void PortalSettingsOfTheSeededPortalAndItsPage()
        {
            Assert.Equal("0 localhost ZenreNo 1 Home", PortalSite.Get().Call(() =>
            {
                // Asked for page 1 on alias localhost, the settings resolve to portal 0 with page
                // 1, Home, active.
                var ps = new PortalSettings(1, "localhost");
                return ps.PortalID + " " + ps.PortalAlias + " " + ps.PortalName + " " + ps.ActivePageSettings.PageID + " " + ps.ActivePageSettings.PageName;
            }));
        }

        [Fact]
        public void MissingRowsGiveNullOrSqlException()
        {
            // An unknown server id gives null and an unknown entity name and version gives false,
            // neither throwing.
            Assert.Equal("True False", PortalSite.Get().Call(() =>
                (new CrmDB().GetCrmServerObj(999) == null) + " " + new CrmDB().ExistCrmEntity("adn_none", "1.0")));
            // Linking to server 999, which has no row, surfaces as a SqlException raised by the
            // database.
            Assert.Throws<SqlException>(() => PortalSite.Get().Call(() => { new CrmDB().AddCrmServerEntity(999, 1, "1.0"); return ""; }));
        }

        // A package install's DB steps in one request, as InstallPackage takes them: a release's script, then the release
        // recorded, for two releases; the package's release list then reads which of its releases are installed (of the
        // recorded release 2, version 1.1: version 1.0 is, 1.2 is not).
        [Fact]
        public void PackageReleasesRecordedAfterTheirScriptsAreListedAsInstalled()
        {
            Assert.Equal("True True True False False", PortalSite.Get().Call(() =>
            {
                // A fixed folder under the temp path; each run overwrites the two files.
                string dir = Path.Combine(Path.GetTempPath(), "zenreno-package");
                Directory.CreateDirectory(dir);
                // Two batches split by GO, so ExecuteScript must handle the separator.
                File.WriteAllText(Path.Combine(dir, "s.sql"), "SELECT 1\nGO\nSELECT 2");
                File.WriteAllText(Path.Combine(dir, "p.xml"), "<Package><Name>TestPackage</Name><ProductName>Test</ProductName><History>"
                    + "<Release><ID>1</ID><Version>1.0</Version></Release><Release><ID>2</ID><Version>1.1</Version></Release>"
                    + "<Release><ID>2</ID><Version>1.0</Version></Release><Release><ID>2</ID><Version>1.2</Version></Release>"
                    + "<Release><ID>3</ID><Version>1.2</Version></Release></History></Package>");
                for (int release = 1; release <= 2; release++)
                {
                    new DBHelper().ExecuteScript(Path.Combine(dir, "s.sql"), true);
                    // Release 1 is recorded as version 1.0 and release 2 as 1.1.
                    new DatabaseDB().AddPackage("TestPackage", release, "1." + (release - 1), new System.DateTime(2020, 1, release));
                }
                DataTable releases = new PackageInstall().BuildInfoTb(Path.Combine(dir, "p.xml"));
                // Rows follow the XML's order; release 3 was never recorded, so its row reads
                // False.
                return string.Join(" ", releases.Rows.Cast<DataRow>().Select(r => r["Installed"]));
            }));
        }
    }
}
