// CRM 3.0 MetadataService proxy types (generated style) of namespace
// http://schemas.microsoft.com/crm/2006/Metadata that CRM3BaseMetadata.cs names but does not hold,
// with the members the wrapper uses. Enums read from the server's answers keep every value the
// server sends, so that an answer always deserializes.
namespace ZenreNo.CRMWrapper.CRM3Meta {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// XmlSerializer writes combined values as space-separated member names. For example,
    /// IncludeAttributes|IncludePrivileges (2|4 = 6) becomes "IncludeAttributes IncludePrivileges".
    /// All is its own bit 16, not the union 1|2|4|8 = 15 of the others.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [Flags]
    public enum MetadataFlags {
        EntitiesOnly = 1, IncludeAttributes = 2, IncludePrivileges = 4, IncludeRelationships = 8, All = 16,
    }

    /// <summary>
    /// Has the same bit values as MetadataFlags, with EntityOnly in place of EntitiesOnly. The XML
    /// carries the names, not the numbers.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [Flags]
    public enum EntityFlags {
        EntityOnly = 1, IncludeAttributes = 2, IncludePrivileges = 4, IncludeRelationships = 8, All = 16,
    }

    /// <summary>
    /// Each member is a separate bit from 1 to 32. A combination such as UserOwned|BusinessParented
    /// is 2|32 = 34 and is written as both names.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [Flags]
    public enum OwnershipTypes {
        None = 1, UserOwned = 2, TeamOwned = 4, BusinessOwned = 8, OrgOwned = 16, BusinessParented = 32,
    }

    // Cast by number to and from AttributeInternalType; Double comes after the shared values.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum AttributeType {
        /// <summary>
        /// Values are implicit and start at 0: Boolean 0, Lookup 7, String 16, CalendarRules 19,
        /// Double 20. Inserting or moving a member shifts every later number and breaks the numeric
        /// casts, while XML still reads by name.
        /// </summary>
        Boolean, Customer, DateTime, Decimal, Float, Integer, Internal, Lookup, Memo, Money, Owner,
        PartyList, Picklist, PrimaryKey, State, Status, String, UniqueIdentifier, Virtual, CalendarRules,
        Double,
    }

    // Cast by number from AttributeInternalRequiredLevel.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum AttributeRequiredLevel { None, SystemRequired, Required, Recommended, ReadOnly }

    // Cast by number to InternalDisplayMasks.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [Flags]
    public enum DisplayMasks {
        /// <summary>
        /// Powers of two from 1 to 128; for example, ValidForForm|ValidForGrid is 16|32 = 48.
        /// Because values are cast by number, each must keep its number.
        /// </summary>
        None = 1, PrimaryName = 2, ObjectTypeCode = 4, ValidForAdvancedFind = 8, ValidForForm = 16,
        ValidForGrid = 32, RequiredForForm = 64, RequiredForGrid = 128,
    }

    /// <summary>
    /// Implicit values run from None at 0 to AppendTo at 8.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum PrivilegeType { None, Create, Read, Write, Delete, Assign, Share, Append, AppendTo }

    /// <summary>
    /// Each XmlInclude lets XmlSerializer accept that subtype's xsi:type wherever AttributeMetadata
    /// is declared. An answer that names a type not listed here fails to deserialize with
    /// InvalidOperationException.
    /// </summary>
    [XmlInclude(typeof(BooleanAttributeMetadata))]
    [XmlInclude(typeof(DateTimeAttributeMetadata))]
    [XmlInclude(typeof(DecimalAttributeMetadata))]
    [XmlInclude(typeof(FloatAttributeMetadata))]
    [XmlInclude(typeof(IntegerAttributeMetadata))]
    [XmlInclude(typeof(MoneyAttributeMetadata))]
    [XmlInclude(typeof(PicklistAttributeMetadata))]
    [XmlInclude(typeof(StateAttributeMetadata))]
    [XmlInclude(typeof(StatusAttributeMetadata))]
    [XmlInclude(typeof(StringAttributeMetadata))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class AttributeMetadata {
        /// <summary>
        /// Public fields map to child elements of the same name. An element missing from the answer
        /// leaves its field at the default: null, false or the 0 value.
        /// </summary>
        public string Name;
        /// <summary>
        /// Read by member name from the XML; only casts in code depend on its number.
        /// </summary>
        public AttributeType Type;
        public string DisplayName;
        public string Description;
        public string AttributeOf;
        public bool IsCustomField;
        public AttributeRequiredLevel RequiredLevel;
        /// <summary>
        /// Arrives as space-separated flag names, which are decoded into the DisplayMasks bits.
        /// </summary>
        public DisplayMasks DisplayMask;
        public bool ValidForCreate;
        public bool ValidForRead;
        public bool ValidForUpdate;
        /// <summary>
        /// Declared as object, so its runtime type follows the element's xsi:type.
        /// </summary>
        public object DefaultValue;
    }

    // Subtypes the server answers with that the wrapper reads only as AttributeMetadata.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class BooleanAttributeMetadata : AttributeMetadata {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class DateTimeAttributeMetadata : AttributeMetadata {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class DecimalAttributeMetadata : AttributeMetadata {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class FloatAttributeMetadata : AttributeMetadata {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class MoneyAttributeMetadata : AttributeMetadata {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class IntegerAttributeMetadata : AttributeMetadata {
        /// <summary>
        /// Plain ints, so a missing element reads as 0.
        /// </summary>
        public int MinValue;
        public int MaxValue;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StringAttributeMetadata : AttributeMetadata {
        /// <summary>
        /// A plain int, so an answer without the element gives 0.
        /// </summary>
        public int MaxLength;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class PicklistAttributeMetadata : AttributeMetadata {
        /// <summary>
        /// Each item is an Option element that may not be nil. State and status metadata reuse the
        /// element name Option with their own item types.
        /// </summary>
        [XmlArrayItem("Option", IsNullable=false)] public Option[] Options;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StateAttributeMetadata : AttributeMetadata {
        [XmlArrayItem("Option", IsNullable=false)] public StateOption[] Options;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StatusAttributeMetadata : AttributeMetadata {
        [XmlArrayItem("Option", IsNullable=false)] public StatusOption[] Options;
    }

    /// <summary>
    /// Lets an Option-typed slot carry a StateOption or StatusOption named through xsi:type.
    /// </summary>
    [XmlInclude(typeof(StateOption))]
    [XmlInclude(typeof(StatusOption))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class Option {
        public int OptionValue;
        public string Description;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StateOption : Option {
        /// <summary>
        /// Present only on state options; XML without it leaves 0.
        /// </summary>
        public int DefaultStatus;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StatusOption : Option {
    }

    /// <summary>
    /// Names the referencing and referenced entity and attribute of one relationship.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class RelationshipMetadata {
        public string Name;
        public bool IsCustomRelationship;
        public string ReferencingEntity;
        public string ReferencingAttribute;
        public string ReferencedEntity;
        public string ReferencedAttribute;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class SecurityPrivilege {
        public string Name;
        public PrivilegeType PrivilegeType;
    }

    /// <summary>
    /// Handler shapes for the proxy's completion events; each receives the matching completed-event
    /// arguments below.
    /// </summary>
    public delegate void RetrieveMetadataCompletedEventHandler(object sender, RetrieveMetadataCompletedEventArgs e);

    public delegate void RetrieveEntityMetadataCompletedEventHandler(object sender, RetrieveEntityMetadataCompletedEventArgs e);

    public delegate void RetrieveAttributeMetadataCompletedEventHandler(object sender, RetrieveAttributeMetadataCompletedEventArgs e);

    public delegate void GetTimestampCompletedEventHandler(object sender, GetTimestampCompletedEventArgs e);

    /// <summary>
    /// Holds the async call's return values. Result reads slot 0 after RaiseExceptionIfNecessary.
    /// That call throws InvalidOperationException when the call was cancelled, and a
    /// TargetInvocationException wrapping Error when it failed.
    /// </summary>
    public class RetrieveMetadataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        /// <summary>
        /// Internal, so only code in this assembly creates these arguments. The base class stores
        /// the error, the cancel flag and the user state.
        /// </summary>
        internal RetrieveMetadataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public Metadata Result {
            get { this.RaiseExceptionIfNecessary(); return ((Metadata)(this.results[0])); }
        }
    }

    /// <summary>
    /// Same pattern as RetrieveMetadataCompletedEventArgs, with slot 0 cast to EntityMetadata. A
    /// value of another type throws InvalidCastException when read.
    /// </summary>
    public class RetrieveEntityMetadataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal RetrieveEntityMetadataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public EntityMetadata Result {
            get { this.RaiseExceptionIfNecessary(); return ((EntityMetadata)(this.results[0])); }
        }
    }

    /// <summary>
    /// Slot 0 is cast to AttributeMetadata, so any included subtype may come back through Result.
    /// </summary>
    public class RetrieveAttributeMetadataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal RetrieveAttributeMetadataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public AttributeMetadata Result {
            get { this.RaiseExceptionIfNecessary(); return ((AttributeMetadata)(this.results[0])); }
        }
    }

    /// <summary>
    /// The timestamp comes back as the string in slot 0, without parsing.
    /// </summary>
    public class GetTimestampCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetTimestampCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public string Result {
            get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); }
        }
    }
}
