// CRM 3.0 CrmService proxy types (generated style): the value types of namespace
// http://schemas.microsoft.com/crm/2006/CoreTypes, the dynamic-entity model and the entity classes,
// with only the members the wrapper uses.
namespace ZenreNo.CRMWrapper.CRM3Server {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// CallerId is sent as a SOAP header, not in the body. Every CrmService method names its
    /// CallerIdValue field in a SoapHeader attribute, so the instance stored there is written into
    /// the envelope header of each call made through that proxy.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    [XmlRoot(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes", IsNullable=false)]
    public class CallerId : System.Web.Services.Protocols.SoapHeader {
        /// <summary>
        /// This is the only member of the header. As a Guid it is a value type, so it is always
        /// written as a child element whenever the header itself is sent.
        /// </summary>
        public Guid CallerGuid;
    }

    /// <summary>
    /// The value wrappers split a value into attributes and element text. Fields marked
    /// XmlAttribute become attributes, and the XmlText field becomes the content. So IsNull = false
    /// with Value = true serializes as an element carrying IsNull="false" and the text true.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmBoolean {
        /// <summary>
        /// A bool attribute with no default value is always written by XmlSerializer. Every
        /// CrmBoolean sent therefore states IsNull explicitly, and it is false unless set.
        /// </summary>
        [XmlAttribute] public bool IsNull;
        [XmlText] public bool Value;
    }

    /// <summary>
    /// Unlike the numeric wrappers, CrmDateTime has no IsNull and holds everything as strings. No
    /// date parsing or formatting happens in this proxy, so the text goes out and comes back
    /// exactly as it was set.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmDateTime {
        /// <summary>
        /// XmlSerializer omits a null string attribute, so the date and time attributes appear in
        /// the XML only when they are set.
        /// </summary>
        [XmlAttribute] public string date;
        [XmlAttribute] public string time;
        [XmlText] public string Value;
    }

    /// <summary>
    /// CrmDecimal, CrmFloat, CrmMoney and CrmNumber share one shape: an IsNull flag, an optional
    /// formattedvalue string and a typed value carried as element text.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmDecimal {
        [XmlAttribute] public bool IsNull;
        /// <summary>
        /// When formattedvalue is null, the attribute is left out. It is a plain string, so nothing
        /// here checks it against Value.
        /// </summary>
        [XmlAttribute] public string formattedvalue;
        /// <summary>
        /// Value is a non-nullable decimal, so its text is always written. An empty amount can only
        /// be marked through IsNull, and Value is still sent alongside it, as 0 when never
        /// assigned.
        /// </summary>
        [XmlText] public decimal Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmFloat {
        [XmlAttribute] public bool IsNull;
        [XmlAttribute] public string formattedvalue;
        /// <summary>
        /// CrmFloat holds a float rather than a decimal. Values such as 0.1 are therefore stored
        /// with binary rounding, while CrmDecimal and CrmMoney keep exact decimal digits.
        /// </summary>
        [XmlText] public float Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmMoney {
        [XmlAttribute] public bool IsNull;
        [XmlAttribute] public string formattedvalue;
        [XmlText] public decimal Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CrmNumber {
        [XmlAttribute] public bool IsNull;
        [XmlAttribute] public string formattedvalue;
        /// <summary>
        /// The int is written as plain text. For example, Value = 42 with IsNull left false goes
        /// out as IsNull="false" with the text 42.
        /// </summary>
        [XmlText] public int Value;
    }

    /// <summary>
    /// Customer, Lookup and Owner have the same shape: a reference to another record given by its
    /// Guid as text, with optional type and name string attributes. Their XmlType names differ, and
    /// each property class declares its own wrapper type, so one cannot stand in for another.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Customer {
        /// <summary>
        /// type is a string, not the EntityName enum, so any entity name can be given here. A null
        /// value omits the attribute.
        /// </summary>
        [XmlAttribute] public string type;
        [XmlAttribute] public string name;
        [XmlAttribute] public bool IsNull;
        /// <summary>
        /// The Guid is written as element text. Because it is a value type, it is present even when
        /// IsNull is true.
        /// </summary>
        [XmlText] public Guid Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Lookup {
        [XmlAttribute] public string type;
        [XmlAttribute] public string name;
        [XmlAttribute] public bool IsNull;
        [XmlText] public Guid Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Owner {
        [XmlAttribute] public string type;
        [XmlAttribute] public string name;
        [XmlAttribute] public bool IsNull;
        [XmlText] public Guid Value;
    }

    /// <summary>
    /// Picklist and Status carry an int option value plus an optional name attribute. The number
    /// passes through unchanged in both directions.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Picklist {
        [XmlAttribute] public string name;
        [XmlAttribute] public bool IsNull;
        [XmlText] public int Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Status {
        [XmlAttribute] public string name;
        [XmlAttribute] public bool IsNull;
        [XmlText] public int Value;
    }

    /// <summary>
    /// Key holds only a Guid and has no IsNull. It cannot mark itself empty; an unset Key field (a
    /// null reference) is left out as an element instead.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Key {
        [XmlText] public Guid Value;
    }

    /// <summary>
    /// UniqueIdentifier adds IsNull to the Guid, which Key lacks, so a present element can still be
    /// flagged empty.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class UniqueIdentifier {
        [XmlAttribute] public bool IsNull;
        [XmlText] public Guid Value;
    }

    /// <summary>
    /// EntityNameReference wraps a plain string, so entity names carried this way are free text and
    /// are not limited to the EntityName enum.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class EntityNameReference {
        [XmlText] public string Value;
    }

    /// <summary>
    /// Neither field has XmlAttribute, so Name and Id are written as child elements. A Moniker
    /// names one record by entity name and id. SetStateDynamicEntityRequest, InitializeFromRequest
    /// and SendTemplateRequest use it.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Moniker {
        public string Name;
        public Guid Id;
    }

    /// <summary>
    /// Type and PrincipalId are written as child elements. Because User is member 0 and the only
    /// member, a new SecurityPrincipal already has Type = User.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class SecurityPrincipal {
        public SecurityPrincipalType Type;
        public Guid PrincipalId;
    }

    /// <summary>
    /// XmlSerializer writes an enum by member name and throws for a number that matches no member.
    /// With one member, only 0 can be sent.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum SecurityPrincipalType { User }

    // Cast to InternalCrmAccessRights by number: same bits in the same order.
    [Flags]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum AccessRights {
        /// <summary>
        /// As a Flags enum, it is written as a space-separated list of member names. ReadAccess |
        /// WriteAccess | ShareAccess is 1 + 2 + 64 = 67 and goes out as "ReadAccess WriteAccess
        /// ShareAccess".
        /// </summary>
        ReadAccess = 1, WriteAccess = 2, AppendAccess = 4, AppendToAccess = 8,
        /// <summary>
        /// Each member is a single bit up to 128, so all eight set gives 255. A bit above 128
        /// matches no name and cannot be written.
        /// </summary>
        CreateAccess = 16, DeleteAccess = 32, ShareAccess = 64, AssignAccess = 128,
    }

    /// <summary>
    /// RolePrivilege declares no members. When a response is read, the child elements of each
    /// privilege item are skipped, and only an empty object per item is kept.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class RolePrivilege {
    }

    /// <summary>
    /// Related is member 0 and the only member, so it is also the default, and no other number can
    /// be serialized.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum RollupType { Related }

    // Cast from ZenreNo.CRMWrapper.RouteType by number.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum RouteType { Auto, User, Queue }

    // Numbered as CRMWrapperBase.TargetFieldType.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum TargetFieldType { All, ValidForCreate, ValidForUpdate, ValidForRead }

    // Cast from the wrapper's own state enums by number.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public enum AccountState { Active, Inactive }

    /// <summary>
    /// Active is 0 and Inactive is 1, the same numbering as AccountState.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public enum ContactState { Active, Inactive }

    /// <summary>
    /// The members are Open = 0, Qualified = 1 and Disqualified = 2, and they are written by name.
    /// A number above 2 cast into this enum cannot be serialized.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public enum LeadState { Open, Qualified, Disqualified }

    // Names of the entities the wrapper sends; AddCampaignActivityItem parses an item's schema
    // name (a list or a sales literature) into it.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public enum EntityName { activitymimeattachment, businessunit, list, role, salesliterature, systemuser }

    /// <summary>
    /// BusinessEntity fields are polymorphic. XmlSerializer writes an xsi:type naming the concrete
    /// class and uses it on reading to choose the class. It only knows the subclasses listed here,
    /// so sending or receiving any other type fails with an InvalidOperationException.
    /// </summary>
    [XmlInclude(typeof(DynamicEntity))]
    [XmlInclude(typeof(activitymimeattachment))]
    [XmlInclude(typeof(activityparty))]
    [XmlInclude(typeof(calendarrule))]
    [XmlInclude(typeof(orderclose))]
    [XmlInclude(typeof(organization))]
    [XmlInclude(typeof(privilege))]
    [XmlInclude(typeof(quoteclose))]
    [XmlInclude(typeof(role))]
    [XmlInclude(typeof(systemuser))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class BusinessEntity {
    }

    /// <summary>
    /// RetrieveMultiple returns this collection directly, and several Execute responses embed it as
    /// a field.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class BusinessEntityCollection {
        /// <summary>
        /// Each item is written with the xsi:type of its concrete class from BusinessEntity's list.
        /// With IsNullable = false, null entries are skipped rather than written as nil elements.
        /// </summary>
        [XmlArrayItem(IsNullable=false)] public BusinessEntity[] BusinessEntities;
        [XmlAttribute] public string EntityName;
        /// <summary>
        /// MoreRecords is a bool attribute and so is always present. The string attributes around
        /// it are omitted when null.
        /// </summary>
        [XmlAttribute] public bool MoreRecords;
        [XmlAttribute] public string PagingCookie;
        [XmlAttribute] public string Version;
    }

    /// <summary>
    /// DynamicEntity names its entity in the Name attribute and carries its fields as a Property
    /// list instead of typed members. One class can therefore stand for any entity, including those
    /// without a typed class here.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DynamicEntity : BusinessEntity {
        /// <summary>
        /// Each Property item is written with the xsi:type of its subclass, and that choice decides
        /// the shape of its Value element.
        /// </summary>
        [XmlArrayItem(IsNullable=false)] public Property[] Properties;
        [XmlAttribute] public string Name;
    }

    /// <summary>
    /// The XmlInclude list has one entry for each of the seventeen property classes below. A new
    /// property class has to be added here before a DynamicEntity can carry it.
    /// </summary>
    [XmlInclude(typeof(CrmBooleanProperty))]
    [XmlInclude(typeof(CrmDateTimeProperty))]
    [XmlInclude(typeof(CrmDecimalProperty))]
    [XmlInclude(typeof(CrmFloatProperty))]
    [XmlInclude(typeof(CrmMoneyProperty))]
    [XmlInclude(typeof(CrmNumberProperty))]
    [XmlInclude(typeof(CustomerProperty))]
    [XmlInclude(typeof(DynamicEntityArrayProperty))]
    [XmlInclude(typeof(EntityNameReferenceProperty))]
    [XmlInclude(typeof(KeyProperty))]
    [XmlInclude(typeof(LookupProperty))]
    [XmlInclude(typeof(OwnerProperty))]
    [XmlInclude(typeof(PicklistProperty))]
    [XmlInclude(typeof(StateProperty))]
    [XmlInclude(typeof(StatusProperty))]
    [XmlInclude(typeof(StringProperty))]
    [XmlInclude(typeof(UniqueIdentifierProperty))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class Property {
        /// <summary>
        /// Name is inherited by every property subclass and is written as an attribute. It holds
        /// the attribute name of the entity field that the property sets.
        /// </summary>
        [XmlAttribute] public string Name;
    }

    /// <summary>
    /// Each property class pairs the inherited Name with a Value of the matching wrapper type. When
    /// Value is null, the Value element is left out.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmBooleanProperty : Property { public CrmBoolean Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmDateTimeProperty : Property { public CrmDateTime Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmDecimalProperty : Property { public CrmDecimal Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmFloatProperty : Property { public CrmFloat Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmMoneyProperty : Property { public CrmMoney Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmNumberProperty : Property { public CrmNumber Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CustomerProperty : Property { public Customer Value; }

    /// <summary>
    /// DynamicEntityArrayProperty nests whole DynamicEntity records inside one property, so an
    /// entity can carry a list of other records. Null items are skipped under IsNullable = false.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DynamicEntityArrayProperty : Property {
        [XmlArrayItem(IsNullable=false)] public DynamicEntity[] Value;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class EntityNameReferenceProperty : Property { public EntityNameReference Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class KeyProperty : Property { public Key Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class LookupProperty : Property { public Lookup Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class OwnerProperty : Property { public Owner Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class PicklistProperty : Property { public Picklist Value; }

    /// <summary>
    /// StateProperty holds a plain string. StatusProperty, by contrast, wraps an int in Status, so
    /// a state is sent by name and a status by number.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class StateProperty : Property { public string Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class StatusProperty : Property { public Status Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class StringProperty : Property { public string Value; }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class UniqueIdentifierProperty : Property { public UniqueIdentifier Value; }

    /// <summary>
    /// activitymimeattachment declares no fields. Its listing under BusinessEntity only lets the
    /// type name itself be written or read.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class activitymimeattachment : BusinessEntity {
    }

    /// <summary>
    /// In the typed entity classes, each field becomes an element named after it, in declaration
    /// order. Null fields are omitted, and reordering fields changes the order of the elements
    /// sent.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class activityparty : BusinessEntity {
        public string addressused;
        public CrmBoolean donotemail;
        public CrmBoolean donotfax;
        public CrmFloat effort;
        public Picklist participationtypemask;
        public Lookup partyid;
        public Lookup resourcespecid;
        public CrmDateTime scheduledend;
        public CrmDateTime scheduledstart;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class calendarrule : BusinessEntity {
        public Key calendarruleid;
    }

    /// <summary>
    /// orderclose is the entity that CancelSalesOrderRequest and FulfillSalesOrderRequest carry in
    /// their OrderClose field.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class orderclose : BusinessEntity {
        public string ordernumber;
        public Lookup salesorderid;
        public string subject;
    }

    /// <summary>
    /// organization is a typed entity class whose fields become elements of the same names in this
    /// order. Fields left null are omitted.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class organization : BusinessEntity {
        public string currencysymbol;
        public Picklist fullnameconventioncode;
        public CrmNumber languagecode;
        public string name;
        public Key organizationid;
        public UniqueIdentifier reportinggroupid;
        public string reportinggroupname;
        public string schemanameprefix;
        public UniqueIdentifier sqlaccessgroupid;
        public string sqlaccessgroupname;
        public UniqueIdentifier usergroupid;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class privilege : BusinessEntity {
        public string name;
    }

    /// <summary>
    /// quoteclose is the entity carried in the QuoteClose field of CloseQuoteRequest.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class quoteclose : BusinessEntity {
        public Lookup quoteid;
        public string subject;
    }

    /// <summary>
    /// role names its business unit through a Lookup and its own id through a Key.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class role : BusinessEntity {
        public Lookup businessunitid;
        public string name;
        public Key roleid;
    }

    /// <summary>
    /// systemuser carries only domainname. Other elements of a user record read into this class are
    /// skipped.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class systemuser : BusinessEntity {
        public string domainname;
    }
}
