using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Xunit;
using ZenreNo.Country;

namespace ZenreNo.Tests
{
    /// <summary>An ASP.NET host over a temp site folder, shared by the tests that need a request.</summary>
    public class PortalSite : MarshalByRefObject
    {
        static PortalSite _site;
        public static string Root;

        public static PortalSite Get()
        {
            lock (typeof(PortalSite)) return _site ?? Create();
        }

        static PortalSite Create()
        {
            Root = Path.Combine(Path.GetTempPath(), "zenreno-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            // the database that start.sh loads, through the SQL Server stand-in (DatabaseTests)
            File.WriteAllText(Path.Combine(Root, "web.config"), "<configuration><appSettings><add key=\"ConnectionString\" "
                + "value=\"Data Source=127.0.0.1,1433;Initial Catalog=zenreno;User ID=sa;Password=standin\"/></appSettings></configuration>");
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(f, Path.Combine(Root, "bin", Path.GetFileName(f)));
            return _site = (PortalSite)ApplicationHost.CreateApplicationHost(typeof(PortalSite), "/", Root);
        }

        public static void Write(string path, string text)
        {
            string f = Path.Combine(Get().GetRoot(), path);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, text);
        }

        public string GetRoot() { return HttpRuntime.AppDomainAppPath; }

        /// <summary>Runs f in the site's domain, inside a request.</summary>
        public string Call(Func<string> f)
        {
            HttpContext.Current = new HttpContext(new Request("default.aspx", "", null));
            return f();
        }

        /// <summary>Runs the handler on a request; returns the body and the Content-Encoding sent.</summary>
        public byte[] Run(Type handler, string page, string query, string acceptEncoding, out string encoding)
        {
            var wr = new Request(page, query, acceptEncoding);
            var ctx = new HttpContext(wr);
            HttpContext.Current = ctx;
            ((IHttpHandler)Activator.CreateInstance(handler)).ProcessRequest(ctx);
            ctx.Response.Flush();
            encoding = wr.Encoding;
            return wr.Body.ToArray();
        }

        class Request : SimpleWorkerRequest
        {
            public MemoryStream Body = new MemoryStream();
            public string Encoding;
            readonly string _accept;
            public Request(string page, string query, string accept) : base(page, query, TextWriter.Null) { _accept = accept; }
            public override string GetKnownRequestHeader(int index) { return index == HeaderAcceptEncoding ? _accept : base.GetKnownRequestHeader(index); }
            public override void SendKnownResponseHeader(int index, string value) { if (index == HeaderContentEncoding) Encoding = value; }
            public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }
        }
    }

    public class PortalCoreTests
    {
        [Fact]
        public void CssHandlerCombinesThemeAndCompresses()
        {
            PortalSite.Write("css/base.css", "base{}");
            PortalSite.Write("App_Themes/Blue/a.css", "@import url('/css/base.css');a{}");
            PortalSite.Write("App_Themes/Blue/sub/b.css", "b{}");
            string enc;
            byte[] plain = PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=Blue", null, out enc);
            Assert.Equal("b{}base{}a{}", Encoding.UTF8.GetString(plain));
            Assert.Null(enc);
            byte[] zipped = PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=Blue&p=1", "gzip, deflate", out enc);
            Assert.Equal("gzip", enc);
            var unzipped = new StreamReader(new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress)).ReadToEnd();
            Assert.Equal("b{}base{}a{}", unzipped);
            // a theme outside App_Themes gives nothing
            Assert.Empty(PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=../css", null, out enc));
        }

        [Fact]
        public void CountryListSortsAndFilters()
        {
            CountryInfo[] all = CountryInfo.GetCountries(CountryTypes.AllCountries, CountryFields.EnglishName);
            Assert.Contains(all, c => c.Name == "FR" && c.ThreeLetterISOCountryName == "FRA" && c.EnglishName == "France");
            Assert.True(all.Select(c => c.EnglishName).SequenceEqual(all.Select(c => c.EnglishName).OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)));
            // names, ISO3 codes and English names all match; an unknown one is skipped
            CountryInfo[] some = CountryInfo.GetCountries("DEU;France;XX;IT", CountryFields.Name);
            Assert.Equal(new[] { "DE", "FR", "IT" }, some.Select(c => c.Name).ToArray());
        }
    }
}
