// State enums of the CRM 4.0 CrmService (2007/WebServices) for the price level and transaction currency
// entities, generated style (only what the portal's CRM helper asks for).
namespace ZenreNo.CRMWrapper.CRM4Server {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum PriceLevelState {
        Active,
        Inactive,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum TransactionCurrencyState {
        Active,
        Inactive,
    }
}
