// Web-service proxy of the CRM 4.0 CrmDiscoveryService (2007/CrmDiscoveryService), generated style,
// holding only the messages the wrapper sends; RetrieveClientPatchesRequest is in its own file.
namespace ZenreNo.CRMWrapper.CRM4ADDisco {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="CrmDiscoveryServiceSoap", Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class CrmDiscoveryService : SoapHttpClientProtocol {

        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/CrmDiscoveryService/Execute", RequestNamespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService", ResponseNamespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("Response")]
        public Response Execute(Request Request) {
            object[] results = this.Invoke("Execute", new object[] { Request });
            return ((Response)(results[0]));
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    [XmlIncludeAttribute(typeof(RetrieveClientPatchesRequest))]
    [XmlIncludeAttribute(typeof(RetrieveCrmTicketRequest))]
    [XmlIncludeAttribute(typeof(RetrieveOrganizationsRequest))]
    public abstract partial class Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    [XmlIncludeAttribute(typeof(RetrieveCrmTicketResponse))]
    [XmlIncludeAttribute(typeof(RetrieveOrganizationsResponse))]
    public abstract partial class Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveOrganizationsRequest : Request {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string PassportTicket { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveOrganizationsResponse : Response {
        [XmlArrayItemAttribute(IsNullable=false)] public OrganizationDetail[] OrganizationDetails { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveCrmTicketRequest : Request {
        public string OrganizationName { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public string PassportTicket { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveCrmTicketResponse : Response {
        public string CrmTicket { get; set; }
        public string ExpirationDate { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class OrganizationDetail {
        public System.Guid OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string FriendlyName { get; set; }
        public string CrmServiceUrl { get; set; }
        public string CrmMetadataServiceUrl { get; set; }
        public string WebApplicationUrl { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class ClientInfo {
    }
}
