using System;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web;

namespace SELTATIX.RulesEngine.Core
{
    /// <summary>
    /// The section "RulesEngine":
    /// &lt;RulesEngine AvoidEndUrlList=".css;.js" AvoidAnyUrlList="/scripts/" CacheTimeoutHours="1" CacheTimeoutMinutes="0"&gt;
    ///   &lt;Rules&gt;&lt;add lookFor="~/(.*/)?(\d+)/[^/]*\.aspx" sendTo="~/Default.aspx?pageid=$2"/&gt;&lt;/Rules&gt;
    /// &lt;/RulesEngine&gt;
    /// lookFor is a regular expression (case ignored) matched against the whole path of the URL,
    /// without its query string; "~/" stands for the application's path.
    /// </summary>
    public class EngineConfig : ConfigurationSection
    {
        /// <summary>The section, or an empty one (no rules) when web.config has none.</summary>
        public static EngineConfig GetConfig()
        {
            return ConfigurationManager.GetSection("RulesEngine") as EngineConfig ?? new EngineConfig();
        }

        [ConfigurationProperty("Rules")]
        public RuleCollection Rules { get { return (RuleCollection)this["Rules"]; } }

        [ConfigurationProperty("AvoidEndUrlList", DefaultValue = ".axd;.ashx;.asmx;.css;.js;.gif;.jpg;.png;.ico")]
        public string AvoidEndUrlList { get { return (string)this["AvoidEndUrlList"]; } }

        [ConfigurationProperty("AvoidAnyUrlList", DefaultValue = "")]
        public string AvoidAnyUrlList { get { return (string)this["AvoidAnyUrlList"]; } }

        [ConfigurationProperty("CacheTimeoutHours", DefaultValue = 1)]
        public int CacheTimeoutHours { get { return (int)this["CacheTimeoutHours"]; } }

        [ConfigurationProperty("CacheTimeoutMinutes", DefaultValue = 0)]
        public int CacheTimeoutMinutes { get { return (int)this["CacheTimeoutMinutes"]; } }
    }

    public class RuleCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() { return new Rule(); }
        protected override object GetElementKey(ConfigurationElement element) { return ((Rule)element).LookFor; }
    }

    public class Rule : ConfigurationElement
    {
        [ConfigurationProperty("lookFor", IsKey = true, IsRequired = true)]
        public string LookFor { get { return (string)this["lookFor"]; } }

        [ConfigurationProperty("sendTo", IsRequired = true)]
        public string SendTo { get { return (string)this["sendTo"]; } }
    }

    /// <summary>
    /// Applies the configured rules, in their order, to a URL.
    /// </summary>
    public class Engine
    {
        private HttpApplication _app;

        public Engine(HttpApplication app)
        {
            _app = app;
        }

        /// <summary>The URL as the browser asked for it, with its query string, also after a rewrite.</summary>
        public static string Getpath(HttpApplication app)
        {
            return app.Request.RawUrl;
        }

        /// <summary>
        /// Rewrites url (the current request's when url is empty) by the first rule whose lookFor
        /// matches its path; the query string is kept. Returns false, url unchanged, when none matches.
        /// </summary>
        public bool Execute(ref string url)
        {
            string input = Resolve(string.IsNullOrEmpty(url) ? Getpath(_app) : url);
            int q = input.IndexOf('?');
            string path = q < 0 ? input : input.Substring(0, q);
            string query = q < 0 ? string.Empty : input.Substring(q + 1);

            foreach (Rule rule in EngineConfig.GetConfig().Rules)
            {
                Regex re = new Regex("^" + Resolve(rule.LookFor) + "$", RegexOptions.IgnoreCase);
                if (!re.IsMatch(path))
                    continue;
                string result = re.Replace(path, Resolve(rule.SendTo));
                if (query.Length > 0)
                    result += (result.IndexOf('?') < 0 ? "?" : "&") + query;
                url = result;
                return true;
            }
            return false;
        }

        /// <summary>"~/" becomes the application's path.</summary>
        private static string Resolve(string url)
        {
            if (!url.StartsWith("~/"))
                return url;
            string root = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.TrimEnd('/') + url.Substring(1);
        }
    }
}
