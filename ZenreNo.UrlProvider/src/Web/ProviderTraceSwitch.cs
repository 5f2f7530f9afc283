/*
 * Holds one static trace switch, "UrlBuilderProviderTrace", that the provider classes here check
 * before tracing.
 */
namespace ZenreNo.Web
{
    public class ProviderTraceSwitch
    {
        #region Public Properties
        public static TELVELORTraceSwitchP Sw = new TELVELORTraceSwitchP("UrlBuilderProviderTrace", "Trace Switch for all UrlBuilderProvider related functions");
        #endregion
    }
}
