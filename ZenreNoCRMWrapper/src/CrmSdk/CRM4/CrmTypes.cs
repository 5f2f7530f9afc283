/*
 * Builds the CRM 4.0 value and property objects used to fill records, each with its value already
 * set, so a caller can write one in a single expression. Every factory creates a new object,
 * assigns its arguments and returns it, without checking or converting anything. The *Property
 * factories pair an attribute name with a value object from the matching value factory, as in
 * CreateLookupProperty(name, CreateLookup(type, id)).
 */
namespace CrmSdk.CRM4 {
    using System;
    using ZenreNo.CRMWrapper.CRM4Server;

    /// <summary>
    /// Factory helpers that build the CRM 4.0 CrmService value and property types with their value set.
    /// </summary>
    public sealed class CrmTypes {

        /// <summary>
        /// Private constructor: the class has only static factories and is never instantiated.
        /// </summary>
        private CrmTypes() { }

        public static CrmBoolean CreateCrmBoolean(bool value) {
            CrmBoolean crmBoolean = new CrmBoolean();
            crmBoolean.Value = value;
            return crmBoolean;
        }

        /// <summary>
        /// The date stays the string given: nothing is parsed or checked here, so the caller must
        /// pass the text form the service expects.
        /// </summary>
        public static CrmDateTime CreateCrmDateTime(string value) {
            CrmDateTime crmDateTime = new CrmDateTime();
            crmDateTime.Value = value;
            return crmDateTime;
        }

        /// <summary>
        /// CreateCrmDecimal and CreateCrmMoney both take a decimal; only the wrapper type differs.
        /// </summary>
        public static CrmDecimal CreateCrmDecimal(decimal value) {
            CrmDecimal crmDecimal = new CrmDecimal();
            crmDecimal.Value = value;
            return crmDecimal;
        }

        public static CrmFloat CreateCrmFloat(double value) {
            CrmFloat crmFloat = new CrmFloat();
            crmFloat.Value = value;
            return crmFloat;
        }

        public static CrmMoney CreateCrmMoney(decimal value) {
            CrmMoney crmMoney = new CrmMoney();
            crmMoney.Value = value;
            return crmMoney;
        }

        public static CrmNumber CreateCrmNumber(int value) {
            CrmNumber crmNumber = new CrmNumber();
            crmNumber.Value = value;
            return crmNumber;
        }

        /// <summary>
        /// The type string names the kind of record the id points to; both are set as given, so a
        /// null type or Guid.Empty passes through unchecked.
        /// </summary>
        public static Customer CreateCustomer(string type, Guid value) {
            Customer customer = new Customer();
            customer.type = type;
            customer.Value = value;
            return customer;
        }

        /// <summary>
        /// Name is the attribute to fill; the value is normally one built by CreateCustomer.
        /// </summary>
        public static CustomerProperty CreateCustomerProperty(string name, Customer value) {
            CustomerProperty property = new CustomerProperty();
            property.Name = name;
            property.Value = value;
            return property;
        }

        public static EntityNameReference CreateEntityNameReference(string value) {
            EntityNameReference reference = new EntityNameReference();
            reference.Value = value;
            return reference;
        }

        public static Key CreateKey(Guid value) {
            Key key = new Key();
            key.Value = value;
            return key;
        }

        /// <summary>
        /// Same shape as CreateCustomer and CreateOwner: a type string plus the id of the
        /// referenced record.
        /// </summary>
        public static Lookup CreateLookup(string type, Guid value) {
            Lookup lookup = new Lookup();
            lookup.type = type;
            lookup.Value = value;
            return lookup;
        }

        public static LookupProperty CreateLookupProperty(string name, Lookup value) {
            LookupProperty property = new LookupProperty();
            property.Name = name;
            property.Value = value;
            return property;
        }

        public static Owner CreateOwner(string type, Guid value) {
            Owner owner = new Owner();
            owner.type = type;
            owner.Value = value;
            return owner;
        }

        public static OwnerProperty CreateOwnerProperty(string name, Owner value) {
            OwnerProperty property = new OwnerProperty();
            property.Name = name;
            property.Value = value;
            return property;
        }

        /// <summary>
        /// The int is the option code; no check against the attribute's options is made here.
        /// </summary>
        public static Picklist CreatePicklist(int value) {
            Picklist picklist = new Picklist();
            picklist.Value = value;
            return picklist;
        }

        public static PicklistProperty CreatePicklistProperty(string name, Picklist value) {
            PicklistProperty property = new PicklistProperty();
            property.Name = name;
            property.Value = value;
            return property;
        }

        public static Status CreateStatus(int value) {
            Status status = new Status();
            status.Value = value;
            return status;
        }

        /// <summary>
        /// CreateKey and CreateUniqueIdentifier both wrap a bare Guid; pick the one the target
        /// attribute's type requires.
        /// </summary>
        public static UniqueIdentifier CreateUniqueIdentifier(Guid value) {
            UniqueIdentifier identifier = new UniqueIdentifier();
            identifier.Value = value;
            return identifier;
        }
    }
}
