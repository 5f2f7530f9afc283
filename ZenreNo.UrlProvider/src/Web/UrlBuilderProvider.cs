/*
 * Defines the abstract contract for URL building providers: building a page URL from target page,
 * page location, tab, module, culture, alias and keywords, plus per-tab queries and page name
 * properties. Initialize fills in a default name and description before passing the configuration
 * to ProviderBase.
 */
using System;
using System.Configuration.Provider;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.Web;
using ZenreNo.Settings;
using ZenreNo.Configuration.Provider;
using System.Collections.Specialized;

namespace ZenreNo.Web
{
    public abstract class UrlBuilderProvider : ProviderBase
    {
        #region Consts
        /// <summary>
        /// Used as the provider name when Initialize receives a null or empty name.
        /// </summary>
        private const string providerType = "urlBuilder";
        #endregion

        #region Public Abstract
        public abstract string BuildUrl(string targetPage, bool KeepTargetPage,
            DynPageLoc PageLoc, int tabID, int modID, CultureInfo culture, string customAttributes, string currentAlias, string urlKeywords);
        public abstract void Clear(int tabID);
        public abstract bool IsPlaceholder(int tabID);
        public abstract string TabLink(int tabID);
        public abstract string UrlKeyword(int tabID);
        public abstract string UrlPageName(int tabID);
        #endregion
        #region Public Properties
        public abstract string DefaultPage { get; }
        public abstract string LoginPage { get; }
        public abstract string SecurePage {get;}
        public abstract string DefaultSplitter { get; }
        #endregion
        #region Public methods
        /// <summary>
        /// Derived providers that override this should call it, so the name and description
        /// defaults are applied before ProviderBase stores them.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                         , "[V]UrlBuilderProvider Initialize BEG name: {0}", name), ProviderTraceSwitch.Sw.Info);

            // Checked after the first trace line, which does not read config, and before
            // config.Count is read.
            if (config == null)
                throw new ArgumentNullException("config");
            
            if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format( CultureInfo.InvariantCulture
                , "[V]UrlBuilderProvider Initialize config.Count: {0}", config.Count), ProviderTraceSwitch.Sw.Info);

            if (string.IsNullOrEmpty(name))
                name = providerType;
            // A missing or empty description is replaced; Remove runs first because
            // NameValueCollection.Add on an existing key appends a second value instead of
            // replacing it.
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", "Url Builder Provider");
            }

            // ProviderBase records the name and description here and throws if the provider was
            // already initialized.
            base.Initialize(name, config);

            if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                , "[V]UrlBuilderProvider Initialize END config.Count: {0}",config.Count), ProviderTraceSwitch.Sw.Info);
        }
        #endregion
    }
}
