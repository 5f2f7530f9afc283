/*
 * The first test reads a provider section from a temp config file and instantiates its providers
 * into a typed collection. It then checks which provider came out as the default and what that
 * collection rejects. The second test hosts an application in a temp directory that uses the
 * site's own web.config. Inside that domain, SiteHost builds a page link and runs it back through
 * the rewrite engine.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using SELTATIX.RulesEngine.Core;
using ZenreNo.Core;
using ZenreNo.Configuration.Provider;
using ZenreNo.Web;
using Xunit;

namespace ZenreNo.Tests
{
    public class UrlProviderTests
    {
        /// <summary>
        /// This stub only exists to be loaded by type: BuildUrl returns its first argument
        /// unchanged, and the other members return fixed values.
        /// </summary>
        public class Builder : UrlBuilderProvider
        {
            public override string BuildUrl(string t, bool k, DynPageLoc l, int tab, int mod, CultureInfo c, string a, string al, string kw) { return t; }
            public override void Clear(int tabID) { }
            public override bool IsPlaceholder(int tabID) { return false; }
            public override string TabLink(int tabID) { return null; }
            public override string UrlKeyword(int tabID) { return null; }
            public override string UrlPageName(int tabID) { return null; }
            public override string DefaultPage { get { return "Default.aspx"; } }
            public override string LoginPage { get { return null; } }
            public override string SecurePage { get { return null; } }
            public override string DefaultSplitter { get { return "__"; } }
        }

        [Fact]
        public void ProviderLoadedFromItsSection()
        {
            string file = Path.GetTempFileName();
            // Both the section and the provider are named by assembly-qualified type, so the
            // configuration system can load them from the test assembly.
            File.WriteAllText(file, "<configuration><configSections><section name='urlService' type='" + typeof(UrlServiceSection).AssemblyQualifiedName
                + "'/></configSections><urlService><providers><add name='TELVELORUrlBuilder' type='" + typeof(Builder).AssemblyQualifiedName
                + "'/></providers></urlService></configuration>");
            var cfg = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            var section = (UrlServiceSection)cfg.GetSection("urlService");
            var providers = new UrlBuilderProviderCollection();
            ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(UrlBuilderProvider));
            File.Delete(file);

            // Assert.IsType passes only if the section's default provider name matches the one
            // entry added above.
            UrlBuilderProvider p = providers[section.DefaultProvider];
            Assert.IsType<Builder>(p);
            // The file gives no description attribute, so this text comes from the provider's own
            // initialization.
            Assert.Equal("Url Builder Provider", p.Description);
            // The collection takes only providers of the builder type, so an unrelated provider is
            // refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => providers.Add(new System.Web.XmlSiteMapProvider()));
        }

        /// <summary>A host with the site's own web.config (ZenreNo.Site/src): its urlBuilder section and its rewrite rules.</summary>
        public class SiteHost : MarshalByRefObject
        {
            public string Link(int pageID)
            {
                // Link runs outside any request, so a fake request is set as the current context
                // for the calls below.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
                // back starts as a copy of url, and Execute, taking it by ref, replaces it with
                // the rewritten target; url keeps the built link.
                string url = HttpUrlBuilder.BuildUrl(pageID), back = url;
                new Engine(null).Execute(ref back);
                return url + " " + back;
            }
        }

        // The site's links: HttpUrlBuilder through the provider its web.config names gives page 1's friendly URL,
        // which the site's rewrite rule sends back to Default.aspx with its pageid.
        [Fact]
        public void SiteBuildsAPageLinkThatItsRewriteRuleSendsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "site" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(f, Path.Combine(dir, "bin", Path.GetFileName(f)));
            // PortalSite.Site points at the site's folder, and its web.config brings the url
            // builder section and the rewrite rules.
            File.Copy(Path.Combine(PortalSite.Site, "web.config"), Path.Combine(dir, "web.config"));
            // Page 1's link is "/1/Default.aspx", and the rule turns it into
            // "/Default.aspx?pageid=1"; Link joins the two with a space.
            try { Assert.Equal("/1/Default.aspx /Default.aspx?pageid=1", ((SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", dir)).Link(1)); }
            finally { Directory.Delete(dir, true); }
        }
    }
}
