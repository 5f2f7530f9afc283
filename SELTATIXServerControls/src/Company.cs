/*
 * Reads the licensee's configuration section: Company.GetConfig returns the section, and its
 * Licenses collection gives one licence PIN per Product entry.
 */
namespace SELTATIX.ServerControls
{
    using System.Configuration;

    /// <summary>
    /// The licensee, from the configuration section "Company":
    /// &lt;Company Name=".."&gt;&lt;Licenses&gt;&lt;add Product="&lt;type name&gt;" LicensePIN=".."/&gt;&lt;/Licenses&gt;&lt;/Company&gt;
    /// </summary>
    public class Company : ConfigurationSection
    {
        public static Company GetConfig()
        {
            // The result is null when web.config has no Company section or it is of another type,
            // so callers must check it; unlike EngineConfig.GetConfig, no empty section is
            // supplied.
            return ConfigurationManager.GetSection("Company") as Company;
        }

        [ConfigurationProperty("Name")]
        public string Name { get { return (string)this["Name"]; } }

        [ConfigurationProperty("Licenses")]
        public LicenseKeyCollection Licenses { get { return (LicenseKeyCollection)this["Licenses"]; } }
    }

    public class LicenseKeyCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() { return new LicenseKey(); }
        /// <summary>
        /// Entries are keyed by Product, the type name the licence is for.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) { return ((LicenseKey)element).Product; }
    }

    public class LicenseKey : ConfigurationElement
    {
        [ConfigurationProperty("Product", IsKey = true, IsRequired = true)]
        public string Product { get { return (string)this["Product"]; } }

        [ConfigurationProperty("LicensePIN")]
        public string LicensePIN { get { return (string)this["LicensePIN"]; } }
    }
}
