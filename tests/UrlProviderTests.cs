using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web.Configuration;
using ZenreNo.Configuration.Provider;
using ZenreNo.Web;
using Xunit;

namespace ZenreNo.Tests
{
    public class UrlProviderTests
    {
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
            File.WriteAllText(file, "<configuration><configSections><section name='urlService' type='" + typeof(UrlServiceSection).AssemblyQualifiedName
                + "'/></configSections><urlService><providers><add name='TELVELORUrlBuilder' type='" + typeof(Builder).AssemblyQualifiedName
                + "'/></providers></urlService></configuration>");
            var cfg = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            var section = (UrlServiceSection)cfg.GetSection("urlService");
            var providers = new UrlBuilderProviderCollection();
            ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(UrlBuilderProvider));
            File.Delete(file);

            UrlBuilderProvider p = providers[section.DefaultProvider];
            Assert.IsType<Builder>(p);
            Assert.Equal("Url Builder Provider", p.Description);
            Assert.Throws<ArgumentException>(() => providers.Add(new System.Web.XmlSiteMapProvider()));
        }
    }
}
