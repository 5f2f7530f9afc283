// Business entities, dynamic-entity properties and enums of the CRM 4.0 CrmService (2007/WebServices),
// generated style, with only the entities and attributes the wrapper reads or writes.
namespace ZenreNo.CRMWrapper.CRM4Server {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(DynamicEntity))]
    [XmlIncludeAttribute(typeof(activitymimeattachment))]
    [XmlIncludeAttribute(typeof(activityparty))]
    [XmlIncludeAttribute(typeof(bulkdeleteoperation))]
    [XmlIncludeAttribute(typeof(calendarrule))]
    [XmlIncludeAttribute(typeof(orderclose))]
    [XmlIncludeAttribute(typeof(organization))]
    [XmlIncludeAttribute(typeof(pluginassembly))]
    [XmlIncludeAttribute(typeof(plugintype))]
    [XmlIncludeAttribute(typeof(privilege))]
    [XmlIncludeAttribute(typeof(quoteclose))]
    [XmlIncludeAttribute(typeof(role))]
    [XmlIncludeAttribute(typeof(systemuser))]
    public abstract partial class BusinessEntity {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DynamicEntity : BusinessEntity {
        [XmlArrayItemAttribute(IsNullable=false)] public Property[] Properties { get; set; }
        [XmlAttributeAttribute()] public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class BusinessEntityCollection {
        [XmlArrayItemAttribute(IsNullable=false)] public BusinessEntity[] BusinessEntities { get; set; }
        [XmlAttributeAttribute()] public string EntityName { get; set; }
        [XmlAttributeAttribute()] public bool MoreRecords { get; set; }
        [XmlAttributeAttribute()] public string PagingCookie { get; set; }
        [XmlAttributeAttribute()] public string Version { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(CrmBooleanProperty))]
    [XmlIncludeAttribute(typeof(CrmDateTimeProperty))]
    [XmlIncludeAttribute(typeof(CrmDecimalProperty))]
    [XmlIncludeAttribute(typeof(CrmFloatProperty))]
    [XmlIncludeAttribute(typeof(CrmMoneyProperty))]
    [XmlIncludeAttribute(typeof(CrmNumberProperty))]
    [XmlIncludeAttribute(typeof(CustomerProperty))]
    [XmlIncludeAttribute(typeof(DynamicEntityArrayProperty))]
    [XmlIncludeAttribute(typeof(EntityNameReferenceProperty))]
    [XmlIncludeAttribute(typeof(KeyProperty))]
    [XmlIncludeAttribute(typeof(LookupProperty))]
    [XmlIncludeAttribute(typeof(OwnerProperty))]
    [XmlIncludeAttribute(typeof(PicklistProperty))]
    [XmlIncludeAttribute(typeof(StateProperty))]
    [XmlIncludeAttribute(typeof(StatusProperty))]
    [XmlIncludeAttribute(typeof(StringProperty))]
    [XmlIncludeAttribute(typeof(UniqueIdentifierProperty))]
    public abstract partial class Property {
        [XmlAttributeAttribute()] public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmBooleanProperty : Property {
        public CrmBoolean Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmDateTimeProperty : Property {
        public CrmDateTime Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmDecimalProperty : Property {
        public CrmDecimal Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmFloatProperty : Property {
        public CrmFloat Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmMoneyProperty : Property {
        public CrmMoney Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmNumberProperty : Property {
        public CrmNumber Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CustomerProperty : Property {
        public Customer Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DynamicEntityArrayProperty : Property {
        [XmlArrayItemAttribute(IsNullable=false)] public DynamicEntity[] Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class EntityNameReferenceProperty : Property {
        public EntityNameReference Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class KeyProperty : Property {
        public Key Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class LookupProperty : Property {
        public Lookup Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class OwnerProperty : Property {
        public Owner Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PicklistProperty : Property {
        public Picklist Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StateProperty : Property {
        public string Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StatusProperty : Property {
        public Status Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StringProperty : Property {
        public string Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class UniqueIdentifierProperty : Property {
        public UniqueIdentifier Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class activitymimeattachment : BusinessEntity {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class activityparty : BusinessEntity {
        public string addressused { get; set; }
        public CrmBoolean donotemail { get; set; }
        public CrmBoolean donotfax { get; set; }
        public CrmBoolean donotphone { get; set; }
        public CrmBoolean donotpostalmail { get; set; }
        public CrmFloat effort { get; set; }
        public Picklist participationtypemask { get; set; }
        public Lookup partyid { get; set; }
        public Lookup resourcespecid { get; set; }
        public CrmDateTime scheduledend { get; set; }
        public CrmDateTime scheduledstart { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class bulkdeleteoperation : BusinessEntity {
        public BulkDeleteOperationStateInfo statecode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class calendarrule : BusinessEntity {
        public Key calendarruleid { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class orderclose : BusinessEntity {
        public string ordernumber { get; set; }
        public Lookup salesorderid { get; set; }
        public string subject { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class organization : BusinessEntity {
        public Lookup basecurrencyid { get; set; }
        public string currencysymbol { get; set; }
        public Picklist fullnameconventioncode { get; set; }
        public CrmNumber languagecode { get; set; }
        public string name { get; set; }
        public UniqueIdentifier reportinggroupid { get; set; }
        public string reportinggroupname { get; set; }
        public string schemanameprefix { get; set; }
        public UniqueIdentifier sqlaccessgroupid { get; set; }
        public string sqlaccessgroupname { get; set; }
        public UniqueIdentifier usergroupid { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class pluginassembly : BusinessEntity {
        public string content { get; set; }
        public string culture { get; set; }
        public string name { get; set; }
        public Key pluginassemblyid { get; set; }
        public string publickeytoken { get; set; }
        public Picklist sourcetype { get; set; }
        public string version { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class plugintype : BusinessEntity {
        public string friendlyname { get; set; }
        public CrmBoolean isworkflowactivity { get; set; }
        public Lookup pluginassemblyid { get; set; }
        public string typename { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class privilege : BusinessEntity {
        public string name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class quoteclose : BusinessEntity {
        public Lookup quoteid { get; set; }
        public string subject { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class role : BusinessEntity {
        public Lookup businessunitid { get; set; }
        public string name { get; set; }
        public Key roleid { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class systemuser : BusinessEntity {
        public string domainname { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class BulkDeleteOperationStateInfo {
        [XmlTextAttribute()] public BulkDeleteOperationState Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SdkMessageProcessingStepRegistration {
        public string Description { get; set; }
        public string FilteringAttributes { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public SdkMessageProcessingStepImageRegistration[] Images { get; set; }
        public int InvocationSource { get; set; }
        public string MessageName { get; set; }
        public int Mode { get; set; }
        public string PluginTypeFriendlyName { get; set; }
        public string PluginTypeName { get; set; }
        public string PrimaryEntityName { get; set; }
        public string SecondaryEntityName { get; set; }
        public int Stage { get; set; }
        public int SupportedDeployment { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SdkMessageProcessingStepImageRegistration {
        public string[] Attributes { get; set; }
        public string EntityAlias { get; set; }
        public int ImageType { get; set; }
        public string MessagePropertyName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum EntityName {
        activitymimeattachment,
        businessunit,
        list,
        pluginassembly,
        role,
        salesliterature,
        systemuser,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum AccountState {
        Active,
        Inactive,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum ContactState {
        Active,
        Inactive,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum LeadState {
        Open,
        Qualified,
        Disqualified,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum BulkDeleteOperationState {
        Ready,
        Suspended,
        Locked,
        Completed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum BulkOperationSource {
        QuickCampaign,
        CampaignActivity,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum EntitySource {
        Account,
        Contact,
        Lead,
        All,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum PropagationOwnershipOptions {
        None,
        Caller,
        ListMemberOwner,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum RollupType {
        None,
        Related,
        Extended,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum RouteType {
        Auto,
        User,
        Queue,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum TargetFieldType {
        All,
        ValidForCreate,
        ValidForUpdate,
    }
}
