// CRM 3.0 CrmService web-service proxy (generated style), SOAP 1.1 document/literal, namespace
// http://schemas.microsoft.com/crm/2006/WebServices, with only the operations the wrapper calls.
namespace ZenreNo.CRMWrapper.CRM3Server {
    using System;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Each method posts through SoapHttpClientProtocol.Invoke, which finds the method by the name
    /// it is given and takes the SOAPAction and wrapper element names from its SoapDocumentMethod
    /// attribute. The string passed to Invoke must therefore match the name of the method calling
    /// it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CrmServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmService : SoapHttpClientProtocol {

        /// <summary>
        /// Every method names this field in its SoapHeader attribute, so the CallerId it holds at
        /// call time goes into the header. It is one field per proxy instance, so all calls on the
        /// same instance share whatever it holds.
        /// </summary>
        public CallerId CallerIdValue;

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Create", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("CreateResult")]
        public Guid Create(BusinessEntity entity) {
            object[] results = this.Invoke("Create", new object[] { entity });
            // results[0] holds the value read from the CreateResult element, unboxed here to Guid.
            return ((Guid)(results[0]));
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Retrieve", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetrieveResult")]
        public BusinessEntity Retrieve(string entityName, Guid id, ColumnSetBase columnSet) {
            object[] results = this.Invoke("Retrieve", new object[] { entityName, id, columnSet });
            // The concrete type of the result comes from the xsi:type inside RetrieveResult. It
            // must be one of BusinessEntity's listed subclasses, or reading fails.
            return ((BusinessEntity)(results[0]));
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveMultiple", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetrieveMultipleResult")]
        public BusinessEntityCollection RetrieveMultiple(QueryBase query) {
            object[] results = this.Invoke("RetrieveMultiple", new object[] { query });
            return ((BusinessEntityCollection)(results[0]));
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Update", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Update(BusinessEntity entity) {
            // Update returns nothing, so Invoke's result array is ignored. A SOAP fault surfaces
            // as an exception thrown from Invoke.
            this.Invoke("Update", new object[] { entity });
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Delete", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Delete(string entityName, Guid id) {
            this.Invoke("Delete", new object[] { entityName, id });
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Execute", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("Response")]
        public Response Execute(Request Request) {
            // The Request subclass is written with its xsi:type from Request's XmlInclude list.
            // The caller must cast the returned Response to the subclass that matches the request,
            // for example WhoAmIResponse for a WhoAmIRequest.
            object[] results = this.Invoke("Execute", new object[] { Request });
            return ((Response)(results[0]));
        }

        [SoapHeader("CallerIdValue")]
        [SoapDocumentMethod("http://schemas.microsoft.com/crm/2006/WebServices/Fetch", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("FetchResult")]
        public string Fetch(string fetchXml) {
            // The FetchXML query goes out as a string and the result comes back as a string.
            // Neither is parsed here.
            object[] results = this.Invoke("Fetch", new object[] { fetchXml });
            return ((string)(results[0]));
        }
    }
}
