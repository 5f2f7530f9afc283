/*
 * Exposes a configuration section that holds a "providers" list of provider settings and a
 * "defaultProvider" name, both read and written through the ConfigurationSection indexer. Each
 * accessor writes a verbose trace line through the shared ProviderTraceSwitch, only when that
 * switch is at Verbose level.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.Web;

namespace ZenreNo.Configuration.Provider
{
    public class UrlServiceSection : ConfigurationSection
    {
        #region Public Properties
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get
            {
                if (ProviderTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]UrlServiceSection Providers GET BEG.", ProviderTraceSwitch.Sw.Info);

                // The "providers" child element is returned as a ProviderSettingsCollection, whose
                // entries carry each provider's name, type and extra attributes.
                var res = (ProviderSettingsCollection)base["providers"];

                if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                             , "[V]UrlServiceSection Providers GET END Count: {0}.", res.Count)
                             , ProviderTraceSwitch.Sw.Info);
                return res;
            }
        }

        /// <summary>
        /// If the attribute is absent the value is "TELVELORUrlBuilder"; the validator rejects an
        /// empty string because MinLength is 1.
        /// </summary>
        [ConfigurationProperty("defaultProvider", DefaultValue = "TELVELORUrlBuilder"),
         StringValidator(MinLength = 1)]
        public string DefaultProvider
        {
            get
            {
                var ro = (string)this["defaultProvider"];
                if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                            , "[V]UrlServiceSection DefaultProvider GET BEG: '{0}'.", ro), ProviderTraceSwitch.Sw.Info);
                return ro;
            }
            set
            {
                if (ProviderTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
                    , "[V]UrlServiceSection DefaultProvider SET BEG value: '{0}'.", value), ProviderTraceSwitch.Sw.Info);
                this["defaultProvider"] = value;
            }
        }
        #endregion
    }
}
