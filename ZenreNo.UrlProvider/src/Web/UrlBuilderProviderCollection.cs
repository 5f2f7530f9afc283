/*
 * Restricts a provider collection to UrlBuilderProvider instances and returns them already typed
 * through the name indexer.
 */
using System;
using System.Configuration.Provider;
using System.Globalization;
using System.Diagnostics;

namespace ZenreNo.Web
{
    public class UrlBuilderProviderCollection : ProviderCollection
    {
        #region Indexer
        /// <summary>
        /// Hides the base indexer; the cast cannot fail because Add admits only UrlBuilderProvider.
        /// </summary>
        new public UrlBuilderProvider this[string name] { get { return ((UrlBuilderProvider)base[name]); } }
        #endregion

        #region Overrides
        public override void Add(ProviderBase provider)
        {
            if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                             , "[V]UrlBuilderProvider Add BEG provider.Name: {0}", provider == null ? null : provider.Name), ProviderTraceSwitch.Sw.Info);

            if (provider == null)
                throw new ArgumentNullException("provider");

            // Any other ProviderBase subtype is refused with ArgumentException before reaching the
            // base collection.
            if (!(provider is UrlBuilderProvider))
                throw new ArgumentException("Invalid provider type", "provider");

            base.Add(provider);
        }
        #endregion
    }
}
