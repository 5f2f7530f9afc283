using System.Data.SqlClient;
using Xunit;
using ZenreNo.Configuration;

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
                var ps = new PortalSettings(1, "localhost");
                return ps.PortalID + " " + ps.PortalAlias + " " + ps.PortalName + " " + ps.ActivePageSettings.PageID + " " + ps.ActivePageSettings.PageName;
            }));
        }

        [Fact]
        public void MissingRowsGiveNullOrSqlException()
        {
            Assert.Equal("True False", PortalSite.Get().Call(() =>
                (new CrmDB().GetCrmServerObj(999) == null) + " " + new CrmDB().ExistCrmEntity("adn_none", "1.0")));
            Assert.Throws<SqlException>(() => PortalSite.Get().Call(() => { new CrmDB().AddCrmServerEntity(999, 1, "1.0"); return ""; }));
        }
    }
}
