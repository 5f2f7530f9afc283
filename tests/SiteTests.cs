using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using Xunit;

namespace ZenreNo.Tests
{
    // The portal as start.sh serves it (ZenreNo.Site/src behind nginx on 127.0.0.1:$PORT).
    public class SiteTests
    {
        static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";

        static HttpWebResponse Get(string path)
        {
            var req = (HttpWebRequest)WebRequest.Create(Site + path);
            req.AllowAutoRedirect = false;
            try { return (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) { return (HttpWebResponse)e.Response; }
        }

        // No licence key is installed: the portal's page loads the seeded portal, then its licence check
        // fails and the portal answers with SELTATIXNoLicense's redirect.
        [Fact]
        public void PortalPageReachesTheLicenceCheckAndRedirects()
        {
            foreach (string path in new[] { "", "Home/1/default.aspx" }) // root; friendly URL rewritten to Default.aspx?pageid=1
                using (var r = Get(path))
                {
                    Assert.Equal(HttpStatusCode.Found, r.StatusCode);
                    Assert.Equal("/app_support/SmartError.aspx", r.Headers["Location"]);
                }
        }

        // The site's web.config serves the CSS handler at adncss.axd over the Default theme's files.
        [Fact]
        public void ThemeCssIsServedByTheSite()
        {
            string text = new WebClient().DownloadString(Site + "adncss.axd?t=Default");
            Assert.Contains(".CommandButton", text);     // App_Themes/Default/Default.css
            Assert.Contains(".SettingsTableRow", text);  // App_Themes/Default/Controls/Settings.css
        }

        // The image module's tooltip service: a picture stored by CRM id comes back as an <img> under the portal's
        // album (the ALBUMPATH setting that the image module's init class, started from InitSubSystem, adds).
        [Fact]
        public void ImageServiceAnswersJsonWithThePictureUnderTheAlbum()
        {
            Guid crmId = Guid.NewGuid();
            using (var cn = new SqlConnection("Data Source=127.0.0.1,1433;Initial Catalog=zenreno;User ID=sa;Password=anything"))
            using (var add = new SqlCommand("dbo.adn_AddCRMImage", cn) { CommandType = CommandType.StoredProcedure })
            {
                cn.Open();
                var id = add.Parameters.Add("@ImageId", SqlDbType.Int);
                id.Direction = ParameterDirection.Output;
                add.Parameters.AddWithValue("@imageLibId", 1);
                add.Parameters.AddWithValue("@CrmImageId", crmId);
                add.Parameters.AddWithValue("@Category", 0);
                add.Parameters.AddWithValue("@MetadataXml", "<Metadata MV=\"2\"><ModifiedFilename Value=\"big.jpg\"/></Metadata>");
                add.ExecuteNonQuery();
                try
                {
                    var wc = new WebClient();
                    wc.Headers["Content-Type"] = "application/json; charset=utf-8";
                    Assert.Contains("src=\\\"/_localhost/Album/big.jpg\\\"", wc.UploadString(Site + "CRMImage/Service.asmx/GetDBFullSizeImage", "{\"context\":{\"Value\":\"" + crmId + "\"}}"));
                }
                finally
                {
                    var del = new SqlCommand("dbo.adn_DeleteCRMImage", cn) { CommandType = CommandType.StoredProcedure };
                    del.Parameters.AddWithValue("@ImageId", id.Value);
                    del.ExecuteNonQuery();
                }
            }
        }
    }
}
