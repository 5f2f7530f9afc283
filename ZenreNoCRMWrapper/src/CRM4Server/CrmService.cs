// Web-service proxy of the CRM 4.0 CrmService (2007/WebServices), generated style, holding only the
// methods and types the wrapper uses.
namespace ZenreNo.CRMWrapper.CRM4Server {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="CrmServiceSoap", Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmService : SoapHttpClientProtocol {

        private CrmAuthenticationToken crmAuthenticationTokenValueField;

        public CrmAuthenticationToken CrmAuthenticationTokenValue {
            get { return this.crmAuthenticationTokenValueField; }
            set { this.crmAuthenticationTokenValueField = value; }
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Create", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public System.Guid Create(BusinessEntity entity) {
            object[] results = this.Invoke("Create", new object[] { entity });
            return ((System.Guid)(results[0]));
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Retrieve", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public BusinessEntity Retrieve(string entityName, System.Guid id, ColumnSetBase columnSet) {
            object[] results = this.Invoke("Retrieve", new object[] { entityName, id, columnSet });
            return ((BusinessEntity)(results[0]));
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/RetrieveMultiple", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public BusinessEntityCollection RetrieveMultiple(QueryBase query) {
            object[] results = this.Invoke("RetrieveMultiple", new object[] { query });
            return ((BusinessEntityCollection)(results[0]));
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Update", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Update(BusinessEntity entity) {
            this.Invoke("Update", new object[] { entity });
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Delete", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Delete(string entityName, System.Guid id) {
            this.Invoke("Delete", new object[] { entityName, id });
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Execute", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("Response")]
        public Response Execute(Request Request) {
            object[] results = this.Invoke("Execute", new object[] { Request });
            return ((Response)(results[0]));
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Fetch", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string Fetch(string fetchXml) {
            object[] results = this.Invoke("Fetch", new object[] { fetchXml });
            return ((string)(results[0]));
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CoreTypes")]
    [XmlRootAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices", IsNullable=false)]
    public partial class CrmAuthenticationToken : SoapHeader {
        public int AuthenticationType { get; set; }
        public string CrmTicket { get; set; }
        public string OrganizationName { get; set; }
        public System.Guid CallerId { get; set; }
    }

    // ---- CoreTypes (2006) ----

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmBoolean {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public bool Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmDateTime {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlAttributeAttribute()] public string date { get; set; }
        [XmlAttributeAttribute()] public string time { get; set; }
        [XmlTextAttribute()] public string Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmDecimal {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlAttributeAttribute()] public string formattedvalue { get; set; }
        [XmlTextAttribute()] public decimal Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmFloat {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlAttributeAttribute()] public string formattedvalue { get; set; }
        [XmlTextAttribute()] public double Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmMoney {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlAttributeAttribute()] public string formattedvalue { get; set; }
        [XmlTextAttribute()] public decimal Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmNumber {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlAttributeAttribute()] public string formattedvalue { get; set; }
        [XmlTextAttribute()] public int Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    [XmlIncludeAttribute(typeof(Customer))]
    [XmlIncludeAttribute(typeof(Lookup))]
    [XmlIncludeAttribute(typeof(Owner))]
    public abstract partial class CrmReference {
        [XmlAttributeAttribute()] public string type { get; set; }
        [XmlAttributeAttribute()] public string name { get; set; }
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public System.Guid Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Customer : CrmReference {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Lookup : CrmReference {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Owner : CrmReference {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Key {
        [XmlTextAttribute()] public System.Guid Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Picklist {
        [XmlAttributeAttribute()] public string name { get; set; }
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public int Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Status {
        [XmlAttributeAttribute()] public string name { get; set; }
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public int Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class UniqueIdentifier {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public System.Guid Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class EntityNameReference {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public string Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Moniker {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class SecurityPrincipal {
        public SecurityPrincipalType Type { get; set; }
        public System.Guid PrincipalId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum SecurityPrincipalType {
        User,
        Team,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.FlagsAttribute()]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum AccessRights {
        ReadAccess = 1,
        WriteAccess = 2,
        AppendAccess = 4,
        AppendToAccess = 8,
        CreateAccess = 16,
        DeleteAccess = 32,
        ShareAccess = 64,
        AssignAccess = 128,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class RolePrivilege {
    }

    // ---- Query (2006) ----

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    [XmlIncludeAttribute(typeof(QueryExpression))]
    [XmlIncludeAttribute(typeof(QueryByAttribute))]
    public abstract partial class QueryBase {
        public string EntityName { get; set; }
        public ColumnSetBase ColumnSet { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class QueryExpression : QueryBase {
        public bool Distinct { get; set; }
        public PagingInfo PageInfo { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public LinkEntity[] LinkEntities { get; set; }
        public FilterExpression Criteria { get; set; }
        [XmlArrayItemAttribute("Order", IsNullable=false)] public OrderExpression[] Orders { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class QueryByAttribute : QueryBase {
        [XmlArrayItemAttribute("Attribute", IsNullable=false)] public string[] Attributes { get; set; }
        [XmlArrayItemAttribute("Value", IsNullable=false)] public object[] Values { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    [XmlIncludeAttribute(typeof(ColumnSet))]
    [XmlIncludeAttribute(typeof(AllColumns))]
    public abstract partial class ColumnSetBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class ColumnSet : ColumnSetBase {
        [XmlArrayItemAttribute("Attribute", IsNullable=false)] public string[] Attributes { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class AllColumns : ColumnSetBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class PagingInfo {
        public int PageNumber { get; set; }
        public int Count { get; set; }
        public string PagingCookie { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class LinkEntity {
        public string LinkFromAttributeName { get; set; }
        public string LinkFromEntityName { get; set; }
        public string LinkToEntityName { get; set; }
        public string LinkToAttributeName { get; set; }
        public JoinOperator JoinOperator { get; set; }
        public FilterExpression LinkCriteria { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public LinkEntity[] LinkEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class FilterExpression {
        public LogicalOperator FilterOperator { get; set; }
        [XmlArrayItemAttribute("Condition", IsNullable=false)] public ConditionExpression[] Conditions { get; set; }
        [XmlArrayItemAttribute("Filter", IsNullable=false)] public FilterExpression[] Filters { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class ConditionExpression {
        public string AttributeName { get; set; }
        public ConditionOperator Operator { get; set; }
        [XmlArrayItemAttribute("Value", IsNullable=false)] public object[] Values { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public partial class OrderExpression {
        public string AttributeName { get; set; }
        public OrderType OrderType { get; set; }
    }

    // Numbered in the service's order; the wrapper's Internal* query enums are cast to these by number.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum ConditionOperator {
        Equal, NotEqual, GreaterThan, LessThan, GreaterEqual, LessEqual, Like, NotLike, In, NotIn,
        Between, NotBetween, Null, NotNull, Yesterday, Today, Tomorrow, Last7Days, Next7Days,
        LastWeek, ThisWeek, NextWeek, LastMonth, ThisMonth, NextMonth, On, OnOrBefore, OnOrAfter,
        LastYear, ThisYear, NextYear, LastXHours, NextXHours, LastXDays, NextXDays, LastXWeeks,
        NextXWeeks, LastXMonths, NextXMonths, LastXYears, NextXYears, EqualUserId, NotEqualUserId,
        EqualBusinessId, NotEqualBusinessId,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum LogicalOperator {
        And,
        Or,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum JoinOperator {
        Inner,
        LeftOuter,
        Natural,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum OrderType {
        Ascending,
        Descending,
    }
}
