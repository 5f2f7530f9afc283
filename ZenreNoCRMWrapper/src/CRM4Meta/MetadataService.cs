// Web-service proxy of the CRM 4.0 MetadataService (2007/WebServices, core types 2006/CoreTypes),
// generated style, holding only the messages and metadata types the wrapper uses.
namespace ZenreNo.CRMWrapper.CRM4Meta {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="MetadataServiceSoap", Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class MetadataService : SoapHttpClientProtocol {

        private CrmAuthenticationToken crmAuthenticationTokenValueField;

        public CrmAuthenticationToken CrmAuthenticationTokenValue {
            get { return this.crmAuthenticationTokenValueField; }
            set { this.crmAuthenticationTokenValueField = value; }
        }

        [SoapHeaderAttribute("CrmAuthenticationTokenValue")]
        [SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/WebServices/Execute", RequestNamespace="http://schemas.microsoft.com/crm/2007/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2007/WebServices", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("Response")]
        public MetadataServiceResponse Execute(MetadataServiceRequest Request) {
            object[] results = this.Invoke("Execute", new object[] { Request });
            return ((MetadataServiceResponse)(results[0]));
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(CreateAttributeRequest))]
    [XmlIncludeAttribute(typeof(CreateEntityRequest))]
    [XmlIncludeAttribute(typeof(CreateManyToManyRequest))]
    [XmlIncludeAttribute(typeof(CreateOneToManyRequest))]
    [XmlIncludeAttribute(typeof(RetrieveAllEntitiesRequest))]
    [XmlIncludeAttribute(typeof(RetrieveAttributeRequest))]
    [XmlIncludeAttribute(typeof(RetrieveEntityRequest))]
    [XmlIncludeAttribute(typeof(RetrieveTimestampRequest))]
    public abstract partial class MetadataServiceRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(CreateAttributeResponse))]
    [XmlIncludeAttribute(typeof(CreateEntityResponse))]
    [XmlIncludeAttribute(typeof(CreateManyToManyResponse))]
    [XmlIncludeAttribute(typeof(CreateOneToManyResponse))]
    [XmlIncludeAttribute(typeof(RetrieveAllEntitiesResponse))]
    [XmlIncludeAttribute(typeof(RetrieveAttributeResponse))]
    [XmlIncludeAttribute(typeof(RetrieveEntityResponse))]
    [XmlIncludeAttribute(typeof(RetrieveTimestampResponse))]
    public abstract partial class MetadataServiceResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateAttributeRequest : MetadataServiceRequest {
        public string EntityName { get; set; }
        public AttributeMetadata Attribute { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateAttributeResponse : MetadataServiceResponse {
        public Key AttributeId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateEntityRequest : MetadataServiceRequest {
        public EntityMetadata Entity { get; set; }
        public StringAttributeMetadata PrimaryAttribute { get; set; }
        public bool HasActivities { get; set; }
        public bool HasNotes { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateEntityResponse : MetadataServiceResponse {
        public Key EntityId { get; set; }
        public Key AttributeId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateManyToManyRequest : MetadataServiceRequest {
        public ManyToManyMetadata ManyToManyRelationship { get; set; }
        public string IntersectEntitySchemaName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateManyToManyResponse : MetadataServiceResponse {
        public Key ManyToManyRelationshipId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateOneToManyRequest : MetadataServiceRequest {
        public OneToManyMetadata OneToManyRelationship { get; set; }
        public LookupAttributeMetadata Lookup { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateOneToManyResponse : MetadataServiceResponse {
        public Key RelationshipId { get; set; }
        public Key AttributeId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveAllEntitiesRequest : MetadataServiceRequest {
        public MetadataItems MetadataItems { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveAllEntitiesResponse : MetadataServiceResponse {
        [XmlArrayItemAttribute(IsNullable=false)] public CrmMetadata[] CrmMetadata { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveAttributeRequest : MetadataServiceRequest {
        public string EntityLogicalName { get; set; }
        public string LogicalName { get; set; }
        public bool RetrieveAsIfPublished { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveAttributeResponse : MetadataServiceResponse {
        public AttributeMetadata AttributeMetadata { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveEntityRequest : MetadataServiceRequest {
        public string LogicalName { get; set; }
        public EntityItems EntityItems { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveEntityResponse : MetadataServiceResponse {
        public EntityMetadata EntityMetadata { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveTimestampRequest : MetadataServiceRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveTimestampResponse : MetadataServiceResponse {
        public string Timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(EntityMetadata))]
    [XmlIncludeAttribute(typeof(AttributeMetadata))]
    [XmlIncludeAttribute(typeof(RelationshipMetadata))]
    public abstract partial class CrmMetadata {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class EntityMetadata : CrmMetadata {
        [XmlArrayItemAttribute(IsNullable=false)] public AttributeMetadata[] Attributes { get; set; }
        public CrmLabel Description { get; set; }
        public CrmLabel DisplayCollectionName { get; set; }
        public CrmLabel DisplayName { get; set; }
        public CrmBoolean IsCustomEntity { get; set; }
        public string LogicalName { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public ManyToManyMetadata[] ManyToManyRelationships { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public OneToManyMetadata[] ManyToOneRelationships { get; set; }
        public CrmNumber ObjectTypeCode { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public OneToManyMetadata[] OneToManyRelationships { get; set; }
        public CrmOwnershipTypes OwnershipType { get; set; }
        public string PrimaryField { get; set; }
        public string PrimaryKey { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public SecurityPrivilegeMetadata[] Privileges { get; set; }
        public string SchemaName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(BooleanAttributeMetadata))]
    [XmlIncludeAttribute(typeof(DateTimeAttributeMetadata))]
    [XmlIncludeAttribute(typeof(DecimalAttributeMetadata))]
    [XmlIncludeAttribute(typeof(FloatAttributeMetadata))]
    [XmlIncludeAttribute(typeof(IntegerAttributeMetadata))]
    [XmlIncludeAttribute(typeof(LookupAttributeMetadata))]
    [XmlIncludeAttribute(typeof(MemoAttributeMetadata))]
    [XmlIncludeAttribute(typeof(MoneyAttributeMetadata))]
    [XmlIncludeAttribute(typeof(PicklistAttributeMetadata))]
    [XmlIncludeAttribute(typeof(StateAttributeMetadata))]
    [XmlIncludeAttribute(typeof(StatusAttributeMetadata))]
    [XmlIncludeAttribute(typeof(StringAttributeMetadata))]
    public partial class AttributeMetadata : CrmMetadata {
        public CrmAttributeType AttributeType { get; set; }
        public CrmLabel Description { get; set; }
        public CrmDisplayMasks DisplayMask { get; set; }
        public CrmLabel DisplayName { get; set; }
        public string EntityLogicalName { get; set; }
        public CrmBoolean IsCustomField { get; set; }
        public string LogicalName { get; set; }
        public CrmAttributeRequiredLevel RequiredLevel { get; set; }
        public string SchemaName { get; set; }
        public CrmBoolean ValidForCreate { get; set; }
        public CrmBoolean ValidForRead { get; set; }
        public CrmBoolean ValidForUpdate { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class BooleanAttributeMetadata : AttributeMetadata {
        public Option FalseOption { get; set; }
        public Option TrueOption { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DateTimeAttributeMetadata : AttributeMetadata {
        public CrmDateTimeFormat Format { get; set; }
        public CrmImeMode ImeMode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DecimalAttributeMetadata : AttributeMetadata {
        public CrmDouble MaxValue { get; set; }
        public CrmDouble MinValue { get; set; }
        public CrmNumber Precision { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class FloatAttributeMetadata : AttributeMetadata {
        public CrmImeMode ImeMode { get; set; }
        public CrmFloat MaxValue { get; set; }
        public CrmFloat MinValue { get; set; }
        public CrmNumber Precision { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class IntegerAttributeMetadata : AttributeMetadata {
        public CrmIntegerFormat Format { get; set; }
        public CrmNumber MaxValue { get; set; }
        public CrmNumber MinValue { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class LookupAttributeMetadata : AttributeMetadata {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class MemoAttributeMetadata : AttributeMetadata {
        public CrmStringFormat Format { get; set; }
        public CrmImeMode ImeMode { get; set; }
        public CrmNumber MaxLength { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class MoneyAttributeMetadata : AttributeMetadata {
        public CrmImeMode ImeMode { get; set; }
        public CrmDouble MaxValue { get; set; }
        public CrmDouble MinValue { get; set; }
        public CrmNumber Precision { get; set; }
        public CrmNumber PrecisionSource { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PicklistAttributeMetadata : AttributeMetadata {
        [XmlArrayItemAttribute(IsNullable=false)] public Option[] Options { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StateAttributeMetadata : AttributeMetadata {
        [XmlArrayItemAttribute(IsNullable=false)] public StateOption[] Options { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StatusAttributeMetadata : AttributeMetadata {
        [XmlArrayItemAttribute(IsNullable=false)] public StatusOption[] Options { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StringAttributeMetadata : AttributeMetadata {
        public CrmStringFormat Format { get; set; }
        public CrmImeMode ImeMode { get; set; }
        public CrmNumber MaxLength { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(OneToManyMetadata))]
    [XmlIncludeAttribute(typeof(ManyToManyMetadata))]
    public abstract partial class RelationshipMetadata : CrmMetadata {
        public CrmBoolean IsCustomRelationship { get; set; }
        public CrmBoolean IsValidForAdvancedFind { get; set; }
        public EntityRelationshipType RelationshipType { get; set; }
        public string SchemaName { get; set; }
        public SecurityTypes SecurityType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class OneToManyMetadata : RelationshipMetadata {
        public CrmAssociatedMenuBehavior AssociatedMenuBehavior { get; set; }
        public CrmAssociatedMenuGroup AssociatedMenuGroup { get; set; }
        public CrmLabel AssociatedMenuLabel { get; set; }
        public CrmNumber AssociatedMenuOrder { get; set; }
        public CrmCascadeType CascadeAssign { get; set; }
        public CrmCascadeType CascadeDelete { get; set; }
        public CrmCascadeType CascadeMerge { get; set; }
        public CrmCascadeType CascadeReparent { get; set; }
        public CrmCascadeType CascadeShare { get; set; }
        public CrmCascadeType CascadeUnshare { get; set; }
        public string ReferencedAttribute { get; set; }
        public string ReferencedEntity { get; set; }
        public string ReferencingAttribute { get; set; }
        public string ReferencingEntity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ManyToManyMetadata : RelationshipMetadata {
        public CrmAssociatedMenuBehavior Entity1AssociatedMenuBehavior { get; set; }
        public CrmAssociatedMenuGroup Entity1AssociatedMenuGroup { get; set; }
        public CrmLabel Entity1AssociatedMenuLabel { get; set; }
        public CrmNumber Entity1AssociatedMenuOrder { get; set; }
        public string Entity1IntersectAttribute { get; set; }
        public string Entity1LogicalName { get; set; }
        public CrmAssociatedMenuBehavior Entity2AssociatedMenuBehavior { get; set; }
        public CrmAssociatedMenuGroup Entity2AssociatedMenuGroup { get; set; }
        public CrmLabel Entity2AssociatedMenuLabel { get; set; }
        public CrmNumber Entity2AssociatedMenuOrder { get; set; }
        public string Entity2IntersectAttribute { get; set; }
        public string Entity2LogicalName { get; set; }
        public string IntersectEntityName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SecurityPrivilegeMetadata {
        public string Name { get; set; }
        public CrmPrivilegeType PrivilegeType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(StateOption))]
    [XmlIncludeAttribute(typeof(StatusOption))]
    public partial class Option {
        public CrmLabel Label { get; set; }
        public CrmNumber Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StateOption : Option {
        public CrmNumber DefaultStatus { get; set; }
        public string InvariantName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class StatusOption : Option {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmLabel {
        [XmlArrayItemAttribute(IsNullable=false)] public LocLabel[] LocLabels { get; set; }
        public LocLabel UserLocLabel { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class LocLabel {
        public string Label { get; set; }
        public CrmNumber LanguageCode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmAssociatedMenuBehavior {
        [XmlTextAttribute()] public AssociatedMenuBehavior Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmAssociatedMenuGroup {
        [XmlTextAttribute()] public AssociatedMenuGroup Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmAttributeRequiredLevel {
        [XmlTextAttribute()] public AttributeRequiredLevel Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmAttributeType {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public AttributeType Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmCascadeType {
        [XmlTextAttribute()] public CascadeType Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmDateTimeFormat {
        [XmlTextAttribute()] public DateTimeFormat Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmDisplayMasks {
        [XmlTextAttribute()] public DisplayMasks Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmImeMode {
        [XmlTextAttribute()] public ImeMode Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmIntegerFormat {
        [XmlTextAttribute()] public IntegerFormat Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmOwnershipTypes {
        [XmlTextAttribute()] public OwnershipTypes Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmPrivilegeType {
        [XmlTextAttribute()] public PrivilegeType Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CrmStringFormat {
        [XmlTextAttribute()] public StringFormat Value { get; set; }
    }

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
    public partial class CrmDouble {
        [XmlTextAttribute()] public double Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmFloat {
        [XmlTextAttribute()] public double Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class CrmNumber {
        [XmlAttributeAttribute()] public bool IsNull { get; set; }
        [XmlTextAttribute()] public int Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public partial class Key {
        [XmlTextAttribute()] public System.Guid Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum AssociatedMenuBehavior {
        UseCollectionName,
        UseLabel,
        DoNotDisplay,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum AssociatedMenuGroup {
        Details,
        Sales,
        Service,
        Marketing,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum AttributeRequiredLevel {
        None,
        SystemRequired,
        Required,
        Recommended,
        ReadOnly,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum AttributeType {
        Boolean,
        Customer,
        DateTime,
        Decimal,
        Float,
        Integer,
        Internal,
        Lookup,
        Memo,
        Money,
        Owner,
        PartyList,
        Picklist,
        PrimaryKey,
        State,
        Status,
        String,
        UniqueIdentifier,
        Virtual,
        CalendarRules,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum CascadeType {
        NoCascade,
        Cascade,
        Active,
        UserOwned,
        RemoveLink,
        Restrict,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum DateTimeFormat {
        DateOnly,
        DateAndTime,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [System.FlagsAttribute()]
    public enum DisplayMasks {
        None = 1,
        PrimaryName = 2,
        ObjectTypeCode = 4,
        ValidForAdvancedFind = 8,
        ValidForForm = 16,
        ValidForGrid = 32,
        RequiredForForm = 64,
        RequiredForGrid = 128,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [System.FlagsAttribute()]
    public enum EntityItems {
        EntityOnly = 1,
        IncludeAttributes = 2,
        IncludePrivileges = 4,
        IncludeRelationships = 8,
        All = 16,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum EntityRelationshipType {
        OneToMany,
        ManyToMany,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum ImeMode {
        Auto,
        Inactive,
        Active,
        Disabled,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum IntegerFormat {
        None,
        Duration,
        TimeZone,
        Language,
        Locale,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [System.FlagsAttribute()]
    public enum MetadataItems {
        EntitiesOnly = 1,
        IncludeAttributes = 2,
        IncludePrivileges = 4,
        IncludeRelationships = 8,
        All = 16,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [System.FlagsAttribute()]
    public enum OwnershipTypes {
        None = 1,
        UserOwned = 2,
        TeamOwned = 4,
        BusinessOwned = 8,
        OrgOwned = 16,
        BusinessParented = 32,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum PrivilegeType {
        None,
        Create,
        Read,
        Write,
        Delete,
        Assign,
        Share,
        Append,
        AppendTo,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [System.FlagsAttribute()]
    public enum SecurityTypes {
        None = 1,
        Append = 2,
        ParentChild = 4,
        Pointer = 8,
        Inheritance = 16,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public enum StringFormat {
        Email,
        Text,
        TextArea,
        Url,
        TickerSymbol,
        PhoneticGuide,
    }
}
