// The project's settings class (generated style), holding the default CRM 3.0 MetadataService
// address that CRM3Meta.MetadataService starts from; the wrapper sets the real address right after.
namespace ZenreNo.CRMWrapper.Properties {

    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSettingAttribute()]
        [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
        [System.Configuration.DefaultSettingValueAttribute("http://localhost/mscrmservices/2006/metadataservice.asmx")]
        public string CRMWrapper3_CRMMeta_MetadataService {
            get { return ((string)(this["CRMWrapper3_CRMMeta_MetadataService"])); }
        }
    }
}
