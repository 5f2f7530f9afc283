/*
 * Wraps objects from the CRM web service proxies in tagged holder classes; Content is typed
 * object, so any proxy object fits, and the subclass tells which kind of object is inside. Every
 * holder derives from InternalBaseData and only stores the given object. The column-set classes
 * differ: they carry their own data and convert to and from the CRM3Server and CRM4Server
 * column-set types. Their explicit casts all delegate to TypeConverterColumnSet through
 * TypeDescriptor.
 */
using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// The base of all holders; the constructor stores the argument as is, with no check for null
    /// or type.
    /// </summary>
    public class InternalBaseData
    {
        /// <summary>
        /// A public field, so callers read or replace the wrapped object directly and cast it back
        /// to the concrete proxy type themselves; a wrong type fails only at that cast.
        /// </summary>
        public object Content;
        public InternalBaseData(object o) { Content = o; }
    }

    #region Metadata

    /// <summary>
    /// Holder kinds for entity, general, attribute and relationship metadata; each adds nothing but
    /// its own type.
    /// </summary>
    public class EntityInternalMetadata : InternalBaseData
    {
        public EntityInternalMetadata(object o) : base(o) { }
    }

    public class InternalMetadata : InternalBaseData
    {
        public InternalMetadata(object o) : base(o) { }
    }

    public class InternalAttributeMetadata : InternalBaseData
    {
        public InternalAttributeMetadata(object o) : base(o) { }
    }

    public class InternalRelationMetadata : InternalBaseData
    {
        public InternalRelationMetadata(object o) : base(o) { }
    }

    #endregion

    #region Properties

    /// <summary>
    /// The base for the typed property holders below, so a method can accept any property holder
    /// while each subclass names a CRM property kind.
    /// </summary>
    public class InternalProperty : InternalBaseData
    {
        public InternalProperty(object o) : base(o) { }
    }

    /// <summary>
    /// One holder per property kind, each only forwarding its object to InternalProperty; adding a
    /// kind takes another one-line class here.
    /// </summary>
    public class StringInternalProperty : InternalProperty { public StringInternalProperty(object o) : base(o) { } }
    public class CrmBooleanInternalProperty : InternalProperty { public CrmBooleanInternalProperty(object o) : base(o) { } }
    public class CrmDateTimeInternalProperty : InternalProperty { public CrmDateTimeInternalProperty(object o) : base(o) { } }
    public class CrmDecimalInternalProperty : InternalProperty { public CrmDecimalInternalProperty(object o) : base(o) { } }
    public class CrmFloatInternalProperty : InternalProperty { public CrmFloatInternalProperty(object o) : base(o) { } }
    public class CrmMoneyInternalProperty : InternalProperty { public CrmMoneyInternalProperty(object o) : base(o) { } }
    public class CrmNumberInternalProperty : InternalProperty { public CrmNumberInternalProperty(object o) : base(o) { } }
    public class CustomerInternalProperty : InternalProperty { public CustomerInternalProperty(object o) : base(o) { } }
    public class DynamicEntityArrayInternalProperty : InternalProperty { public DynamicEntityArrayInternalProperty(object o) : base(o) { } }
    public class EntityNameReferenceInternalProperty : InternalProperty { public EntityNameReferenceInternalProperty(object o) : base(o) { } }
    public class KeyInternalProperty : InternalProperty { public KeyInternalProperty(object o) : base(o) { } }
    public class LookupInternalProperty : InternalProperty { public LookupInternalProperty(object o) : base(o) { } }
    public class CalendarRulesInternalProperty : InternalProperty { public CalendarRulesInternalProperty(object o) : base(o) { } }
    public class OwnerInternalProperty : InternalProperty { public OwnerInternalProperty(object o) : base(o) { } }
    public class PicklistInternalProperty : InternalProperty { public PicklistInternalProperty(object o) : base(o) { } }
    public class StateInternalProperty : InternalProperty { public StateInternalProperty(object o) : base(o) { } }
    public class StatusInternalProperty : InternalProperty { public StatusInternalProperty(object o) : base(o) { } }
    public class UniqueIdentifierInternalProperty : InternalProperty { public UniqueIdentifierInternalProperty(object o) : base(o) { } }

    #endregion

    #region DynamicEntity

    /// <summary>
    /// Holders for a single dynamic entity and for an array of them; the array holder does not
    /// derive from the single one.
    /// </summary>
    public class InternalDynamicEntity : InternalBaseData
    {
        public InternalDynamicEntity(object o) : base(o) { }
    }

    public class InternalDynamicEntityArray : InternalBaseData
    {
        public InternalDynamicEntityArray(object o) : base(o) { }
    }

    #endregion

    #region Role & Privileges

    /// <summary>
    /// Holder for an array of role privileges.
    /// </summary>
    public class InternalRolePrivilegeArray : InternalBaseData {
        public InternalRolePrivilegeArray(object o) : base(o) { }
    }

    #endregion

    #region BusinessEntity

    /// <summary>
    /// The single, array and collection business-entity holders are sibling classes, not subclasses
    /// of one another.
    /// </summary>
    public class InternalBusinessEntity : InternalBaseData
    {
        public InternalBusinessEntity(object o) : base(o) { }
    }

    public class InternalBusinessEntityArray : InternalBaseData
    {
        public InternalBusinessEntityArray(object o) : base(o) { }
    }

    public class InternalBusinessEntityCollection : InternalBaseData
    {
        public InternalBusinessEntityCollection(object o) : base(o) { }
    }

    #endregion

    #region ActivityParty

    public class InternalActivityParty : InternalBaseData
    {
        public InternalActivityParty(object o) : base(o) { }
    }

    #endregion

    #region Messages

    /// <summary>
    /// The retrieve-multiple and update responses derive from InternalResponse, so code that
    /// handles any response can take the base type.
    /// </summary>
    public class InternalResponse : InternalBaseData
    {
        public InternalResponse(object o) : base(o) { }
    }

    public class InternalRetrieveMultipleResponse : InternalResponse
    {
        public InternalRetrieveMultipleResponse(object o) : base(o) { }
    }

    public class InternalUpdateResponse : InternalResponse
    {
        public InternalUpdateResponse(object o) : base(o) { }
    }

    /// <summary>
    /// Request holders follow the same pattern as the responses, with a base and two specific
    /// subclasses.
    /// </summary>
    public class InternalRequest : InternalBaseData
    {
        public InternalRequest(object o) : base(o) { }
    }

    public class InternalRetrieveMultipleRequest : InternalRequest
    {
        public InternalRetrieveMultipleRequest(object o) : base(o) { }
    }

    public class InternalUpdateRequest : InternalRequest
    {
        public InternalUpdateRequest(object o) : base(o) { }
    }

    /// <summary>
    /// The dynamic target derives from InternalTargetCompound and can be passed wherever the base
    /// is expected.
    /// </summary>
    public class InternalTargetCompound : InternalBaseData
    {
        public InternalTargetCompound(object o) : base(o) { }
    }

    public class InternalTargetCompoundDynamic : InternalTargetCompound
    {
        public InternalTargetCompoundDynamic(object o) : base(o) { }
    }

    #endregion

    #region Queries

    /// <summary>
    /// GetConverter finds TypeConverterColumnSet through this attribute. Every cast below hands the
    /// value to it and casts what ConvertTo returns, so a converter result of another type throws
    /// InvalidCastException, and a null result gives null.
    /// </summary>
    [TypeConverter(typeof(TypeConverterColumnSet))]
    public class InternalColumnSetBase
    {
        /// <summary>
        /// Types are written fully qualified because CRM3Server and CRM4Server each declare
        /// ColumnSetBase, AllColumns and ColumnSet, and CRM3Server is also imported.
        /// </summary>
        public static explicit operator ZenreNo.CRMWrapper.CRM3Server.ColumnSetBase(InternalColumnSetBase val)
        {
            return (ZenreNo.CRMWrapper.CRM3Server.ColumnSetBase)TypeDescriptor.GetConverter(typeof(InternalColumnSetBase)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM3Server.ColumnSetBase));
        }

        /// <summary>
        /// The reverse casts call ConvertTo on the internal type's converter with a server object
        /// as the value, so that converter must accept proxy objects as input as well as internal
        /// ones.
        /// </summary>
        public static explicit operator ZenreNo.CRMWrapper.InternalColumnSetBase(ZenreNo.CRMWrapper.CRM3Server.ColumnSetBase val)
        {
            return (ZenreNo.CRMWrapper.InternalColumnSetBase)TypeDescriptor.GetConverter(typeof(InternalColumnSetBase)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalColumnSetBase));
        }

        public static explicit operator ZenreNo.CRMWrapper.CRM4Server.ColumnSetBase(InternalColumnSetBase val)
        {
            return (ZenreNo.CRMWrapper.CRM4Server.ColumnSetBase)TypeDescriptor.GetConverter(typeof(InternalColumnSetBase)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM4Server.ColumnSetBase));
        }

        public static explicit operator ZenreNo.CRMWrapper.InternalColumnSetBase(ZenreNo.CRMWrapper.CRM4Server.ColumnSetBase val)
        {
            return (ZenreNo.CRMWrapper.InternalColumnSetBase)TypeDescriptor.GetConverter(typeof(InternalColumnSetBase)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalColumnSetBase));
        }
    }

    /// <summary>
    /// Carries the same converter attribute, so GetConverter(typeof(InternalAllColumns)) resolves
    /// TypeConverterColumnSet as well.
    /// </summary>
    [TypeConverter(typeof(TypeConverterColumnSet))]
    public class InternalAllColumns : InternalColumnSetBase
    {
        public static explicit operator ZenreNo.CRMWrapper.CRM3Server.AllColumns(InternalAllColumns val)
        {
            return (ZenreNo.CRMWrapper.CRM3Server.AllColumns)TypeDescriptor.GetConverter(typeof(InternalAllColumns)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM3Server.AllColumns));
        }

        public static explicit operator ZenreNo.CRMWrapper.InternalAllColumns(ZenreNo.CRMWrapper.CRM3Server.AllColumns val)
        {
            return (ZenreNo.CRMWrapper.InternalAllColumns)TypeDescriptor.GetConverter(typeof(InternalAllColumns)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalAllColumns));
        }

        public static explicit operator ZenreNo.CRMWrapper.CRM4Server.AllColumns(InternalAllColumns val)
        {
            return (ZenreNo.CRMWrapper.CRM4Server.AllColumns)TypeDescriptor.GetConverter(typeof(InternalAllColumns)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM4Server.AllColumns));
        }

        public static explicit operator ZenreNo.CRMWrapper.InternalAllColumns(ZenreNo.CRMWrapper.CRM4Server.AllColumns val)
        {
            return (ZenreNo.CRMWrapper.InternalAllColumns)TypeDescriptor.GetConverter(typeof(InternalAllColumns)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalAllColumns));
        }
    }

    /// <summary>
    /// Unlike the other column-set types, this one holds data: the names of the attributes to read.
    /// </summary>
    [TypeConverter(typeof(TypeConverterColumnSet))]
    public class InternalColumnSet : InternalColumnSetBase
    {
        private string[] attributesField;
        /// <summary>
        /// XmlSerializer writes each name as an element called Attribute inside the array element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable = false)]
        public string[] Attributes
        {
            // The getter and setter hand out and store the same array reference, so a caller's
            // later changes to the array show in this object.
            get { return this.attributesField; }
            set { this.attributesField = value; }
        }

        /// <summary>
        /// The CRM3Server and CRM4Server targets are separate operators; which one runs is chosen
        /// by the cast's target type.
        /// </summary>
        public static explicit operator ZenreNo.CRMWrapper.CRM3Server.ColumnSet(InternalColumnSet val)
        {
            return (ZenreNo.CRMWrapper.CRM3Server.ColumnSet)TypeDescriptor.GetConverter(typeof(InternalColumnSet)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM3Server.ColumnSet));
        }

        public static explicit operator ZenreNo.CRMWrapper.CRM4Server.ColumnSet(InternalColumnSet val)
        {
            return (ZenreNo.CRMWrapper.CRM4Server.ColumnSet)TypeDescriptor.GetConverter(typeof(InternalColumnSet)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.CRM4Server.ColumnSet));
        }

        /// <summary>
        /// The two source types are distinct overloads, picked by the static type of the argument.
        /// </summary>
        public static explicit operator ZenreNo.CRMWrapper.InternalColumnSet(ZenreNo.CRMWrapper.CRM3Server.ColumnSet val)
        {
            return (ZenreNo.CRMWrapper.InternalColumnSet)TypeDescriptor.GetConverter(typeof(InternalColumnSet)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalColumnSet));
        }

        public static explicit operator ZenreNo.CRMWrapper.InternalColumnSet(ZenreNo.CRMWrapper.CRM4Server.ColumnSet val)
        {
            return (ZenreNo.CRMWrapper.InternalColumnSet)TypeDescriptor.GetConverter(typeof(InternalColumnSet)).ConvertTo(val, typeof(ZenreNo.CRMWrapper.InternalColumnSet));
        }
    }

    #endregion
}
