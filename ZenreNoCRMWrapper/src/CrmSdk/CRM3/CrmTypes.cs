/*
 * Each static factory creates one CRM 3.0 CrmService object, sets its Value and returns it, so a
 * value or property can be built in one expression. Reference values also get the entity type
 * name, and properties get the attribute name. The property factories wrap an already built value
 * with an attribute name. No method keeps state or checks its arguments, and a null string or
 * value is stored as given.
 */
namespace CrmSdk.CRM3 {
    using System;
    using ZenreNo.CRMWrapper.CRM3Server;

    /// <summary>
    /// Builds the CRM 3.0 CrmService value types and properties with their value set.
    /// </summary>
    public sealed class CrmTypes {

        public static CrmBoolean CreateCrmBoolean(bool value) {
            CrmBoolean v = new CrmBoolean();
            v.Value = value;
            return v;
        }

        /// <summary>value is the date in the server's text form, e.g. "2007-05-21T14:30:00".</summary>
        public static CrmDateTime CreateCrmDateTime(string value) {
            CrmDateTime v = new CrmDateTime();
            v.Value = value;
            return v;
        }

        public static CrmDecimal CreateCrmDecimal(decimal value) {
            CrmDecimal v = new CrmDecimal();
            v.Value = value;
            return v;
        }

        /// <summary>CRM 3.0 floats are single precision, so the value is narrowed to float.</summary>
        public static CrmFloat CreateCrmFloat(double value) {
            CrmFloat v = new CrmFloat();
            // The cast rounds to the nearest float: 0.1 becomes about 0.100000001, and a double
            // beyond float range, such as 1e40, becomes infinity.
            v.Value = (float)value;
            return v;
        }

        public static CrmMoney CreateCrmMoney(decimal value) {
            CrmMoney v = new CrmMoney();
            v.Value = value;
            return v;
        }

        public static CrmNumber CreateCrmNumber(int value) {
            CrmNumber v = new CrmNumber();
            v.Value = value;
            return v;
        }

        /// <summary>
        /// type names the entity that the Guid refers to; Lookup and Owner below are built the same
        /// way.
        /// </summary>
        public static Customer CreateCustomer(string type, Guid value) {
            Customer v = new Customer();
            v.type = type;
            v.Value = value;
            return v;
        }

        public static Lookup CreateLookup(string type, Guid value) {
            Lookup v = new Lookup();
            v.type = type;
            v.Value = value;
            return v;
        }

        public static Owner CreateOwner(string type, Guid value) {
            Owner v = new Owner();
            v.type = type;
            v.Value = value;
            return v;
        }

        public static Picklist CreatePicklist(int value) {
            Picklist v = new Picklist();
            v.Value = value;
            return v;
        }

        public static Status CreateStatus(int value) {
            Status v = new Status();
            v.Value = value;
            return v;
        }

        /// <summary>
        /// Key and UniqueIdentifier both wrap a Guid; the two factories differ only in which server
        /// type they build.
        /// </summary>
        public static Key CreateKey(Guid value) {
            Key v = new Key();
            v.Value = value;
            return v;
        }

        public static UniqueIdentifier CreateUniqueIdentifier(Guid value) {
            UniqueIdentifier v = new UniqueIdentifier();
            v.Value = value;
            return v;
        }

        public static EntityNameReference CreateEntityNameReference(string value) {
            EntityNameReference v = new EntityNameReference();
            v.Value = value;
            return v;
        }

        /// <summary>
        /// Each property factory pairs an attribute name with a value built by the factories above,
        /// e.g. CreateLookupProperty(name, CreateLookup(type, id)).
        /// </summary>
        public static CustomerProperty CreateCustomerProperty(string name, Customer value) {
            CustomerProperty p = new CustomerProperty();
            p.Name = name;
            p.Value = value;
            return p;
        }

        public static LookupProperty CreateLookupProperty(string name, Lookup value) {
            LookupProperty p = new LookupProperty();
            p.Name = name;
            p.Value = value;
            return p;
        }

        public static OwnerProperty CreateOwnerProperty(string name, Owner value) {
            OwnerProperty p = new OwnerProperty();
            p.Name = name;
            p.Value = value;
            return p;
        }

        public static PicklistProperty CreatePicklistProperty(string name, Picklist value) {
            PicklistProperty p = new PicklistProperty();
            p.Name = name;
            p.Value = value;
            return p;
        }
    }
}
