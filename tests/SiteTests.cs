using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using Xunit;

namespace ZenreNo.Tests
{
    // The portal as start.sh serves it (001_ZenreNo/src behind nginx on 127.0.0.1:$PORT).
    public class SiteTests
    {
        static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";

        static HttpWebResponse Get(string path, string host = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(Site + path);
            if (host != null) req.Host = host;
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
            using (var r = Get("", "nosuch.example")) // no portal under that alias: the page is never reached
                Assert.Equal(HttpStatusCode.InternalServerError, r.StatusCode);
        }

        [Fact]
        public void ThemeCssIsServedCombinedAndCompressed()
        {
            var req = (HttpWebRequest)WebRequest.Create(Site + "adncss.axd?t=Default&p=1");
            req.Headers["Accept-Encoding"] = "gzip";
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var css = new StreamReader(new GZipStream(resp.GetResponseStream(), CompressionMode.Decompress)))
            {
                Assert.Equal("gzip", resp.Headers["Content-Encoding"]);
                string text = css.ReadToEnd();
                Assert.Contains(".CommandButton", text);     // App_Themes/Default/Default.css
                Assert.Contains(".SettingsTableRow", text);  // App_Themes/Default/Controls/Settings.css
            }
            Assert.Equal("", new WebClient().DownloadString(Site + "adncss.axd?t=../bin")); // nothing outside App_Themes
        }
    }
}
