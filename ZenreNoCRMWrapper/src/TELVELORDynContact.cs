/*
 * Wraps one "contact" record as a typed object: each property reads or writes a named attribute
 * through typed accessors inherited from TELVELORDynCustomer, which keeps the values in a property
 * dictionary. Setters for lookups also record the target entity name, such as "equipment",
 * "service" or "systemuser", and most lookup and picklist attributes have a read-only companion
 * that returns the lookup's name or the picklist's label. A static constructor creates the nested
 * factory for the "contact" name, and that factory builds instances from nothing, from a loaded
 * entity, or from an id. Changing state and finding contacts by name are handed to wrapper.Util.
 * Loading the parent customer builds an account or a contact, chosen by the customer type stored
 * with parentcustomerid.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Diagnostics;


namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynContact : TELVELORDynCustomer
    {
        #region Internal Settings

        /// <summary>
        /// Runs once, before the first use of this class, and creates one Ftor whose base
        /// constructor receives "contact". The object is not stored here, so any lasting effect of
        /// this step comes from the DFactor constructor.
        /// </summary>
        static TELVELORDynContact()
        {
            new Ftor();
        }

        /// <summary>
        /// Entity type recorded with parentcustomerid when that lookup is set. It starts as
        /// "account" and can only be changed to "account" or "contact" through
        /// DefaultParentCustomerName.
        /// </summary>
        private string _DefaultParentCustomerName = "account";

        #endregion
        #region Constructor

        /// <summary>
        /// Unlike the other constructors, this one passes no wrapper and no "contact" name to the
        /// base. Ftor.Build() with no arguments uses it.
        /// </summary>
        public TELVELORDynContact()
        {
        }

        public TELVELORDynContact(CRMWrapperBase w)
            : base(w, "contact")
        {
        }

        /// <summary>
        /// A null or empty name is skipped, so that attribute is never added to the dictionary,
        /// rather than being stored as an empty string. For example, ("", "Smith") adds only
        /// lastname.
        /// </summary>
        public TELVELORDynContact(CRMWrapperBase w, string firstName, string lastName)
            : base(w, "contact")
        {
            if (!String.IsNullOrEmpty(firstName))
                this.firstname = firstName;

            if (!String.IsNullOrEmpty(lastName))
                this.lastname = lastName;
        }

        public TELVELORDynContact(CRMWrapperBase w, Guid CrmId)
            : base(w, "contact", CrmId)
        {
        }
        public TELVELORDynContact(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "contact", e, null, null)
        {
        }
        public TELVELORDynContact(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "contact", e, prop, s)
        {
        }

        /// <summary>
        /// Same name handling as the wrapper overload above, but the base receives a
        /// ResetWrapperHandler instead of a CRMWrapperBase.
        /// </summary>
        public TELVELORDynContact(ResetWrapperHandler fn, string firstName, string lastName)
            : base(fn, "contact")
        {
            if (!String.IsNullOrEmpty(firstName))
                this.firstname = firstName;

            if (!String.IsNullOrEmpty(lastName))
                this.lastname = lastName;
        }

        public TELVELORDynContact(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "contact", CrmId)
        {
        }
        public TELVELORDynContact(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "contact", e, null, null)
        {
        }
        public TELVELORDynContact(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "contact", e, prop, s)
        {
        }

        /// <summary>
        /// This factory ties the "contact" entity name to this class. Each Build overload creates a
        /// TELVELORDynContact from nothing, from a loaded entity, or from an id.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor() : base("contact")
            {
            }

            public override Type DynType
            {
                get { return typeof(TELVELORDynContact); }
            }

            public override string DynTypename
            {
                get { return "contact"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynContact();
            }
            /// <summary>
            /// The entity and its property descriptors are passed on, and the column set is always
            /// null.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                return new TELVELORDynContact(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new TELVELORDynContact(w);
            }
            /// <summary>
            /// Returns a contact that carries only its id. Loading the record's attributes is left
            /// to the caller.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new TELVELORDynContact(w, PrimaryKeyValue);
            }
        }

        #endregion

        #region Contact attributes

        [CrmDyn("contact")]
        public Guid contactid
        {
            // contactid is the key attribute, so it goes through the key accessors rather than the
            // lookup or string ones.
            get { return KeyPropertyValue("contactid"); }
            set { AddKeyProperty("contactid", value); }
        }

		/// <summary>
		/// Writes contactid only when the key is absent or holds a different Guid, which avoids
		/// re-adding an identical key. For example, if the dictionary already holds id G and crmId
		/// is G, nothing is written; if crmId is H, contactid is set to H.
		/// </summary>
		protected override void SetCrmIdProperty(System.Guid crmId)
		{
			if (!this.dicProperty.ContainsKey("contactid") || this.KeyPropertyValue("contactid") != crmId)
                this.contactid = crmId;

			}

        #region Primary Field
        /// <summary>
        /// Maps the base class's generic primary key onto contactid, so code working on any entity
        /// reads and writes this contact's id.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return this.contactid; }
            set { contactid = value; }
        }

        /// <summary>
        /// The setter discards its value, so the primary field name is always "fullname".
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "fullname"; }
            set { }
        }

        /// <summary>
        /// fullname is not declared in this class. Reads and writes go to that inherited property,
        /// so the primary field string is the contact's full name.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return this.fullname; }
            set { this.fullname = value; }
        }
        #endregion

        [CrmDyn("contact")]
        public string firstname
        {
            get { return StringPropertyValue("firstname"); }
            set { AddStringProperty("firstname", value); }
        }
        [CrmDyn("contact")]
        public string lastname
        {
            get { return StringPropertyValue("lastname"); }
            set { AddStringProperty("lastname", value); }
        }
        [CrmDyn("contact")]
        public string nickname
        {
            get { return StringPropertyValue("nickname"); }
            set { AddStringProperty("nickname", value); }
        }
        [CrmDyn("contact")]
        public string salutation
        {
            get { return StringPropertyValue("salutation"); }
            set { AddStringProperty("salutation", value); }
        }

        /// <summary>
        /// Any value other than "account" or "contact", including null, is ignored without error,
        /// and the previous value is kept. Set this before assigning parentcustomerid, because that
        /// setter reads it at the moment of assignment.
        /// </summary>
        public string DefaultParentCustomerName
        {
            get { return _DefaultParentCustomerName; }
            set { switch (value) { case "account": case "contact": _DefaultParentCustomerName = value; break; } }
        }

        /// <summary>
        /// The getter returns Guid.Empty when the attribute was never set or loaded, instead of
        /// calling the customer accessor. The setter records the Guid with the type held in
        /// DefaultParentCustomerName. For example, after DefaultParentCustomerName = "contact",
        /// parentcustomerid = G stores G as a contact customer.
        /// </summary>
        [CrmDyn("contact")]
        public Guid parentcustomerid
        {
            get
            {
                if (dicProperty.ContainsKey("parentcustomerid"))
                    return CustomerPropertyValue("parentcustomerid");
                return Guid.Empty;
            }
            set { AddCustomerProperty("parentcustomerid", DefaultParentCustomerName, value); }
        }

        /// <summary>
        /// Returns the display name of the parent customer, or string.Empty when parentcustomerid
        /// is absent from the dictionary.
        /// </summary>
        public string parentcustomerName
        {
            get
            {
                if (dicProperty.ContainsKey("parentcustomerid"))
                    return CustomerPropertyName("parentcustomerid");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the entity type stored with parentcustomerid, or string.Empty when it is absent.
        /// RetrieveCustomer switches on this value.
        /// </summary>
        public string parentCustomerType
        {
            get
            {
                if (dicProperty.ContainsKey("parentcustomerid"))
                    return CustomerPropertyType("parentcustomerid");
                return string.Empty;
            }
        }
        /// <summary>
        /// Lookup to an "equipment" record. The getter calls the lookup accessor without checking
        /// whether the attribute is present.
        /// </summary>
        [CrmDyn("contact")]
        public Guid preferredequipmentid
        {
            get { return LookupPropertyValue("preferredequipmentid"); }
            set { AddLookupProperty("preferredequipmentid", "equipment", value); }
        }
        /// <summary>
        /// Returns string.Empty instead of calling the name accessor when preferredequipmentid is
        /// not in the dictionary. The two Name properties below follow the same pattern.
        /// </summary>
        public string preferredequipmentidName
        {
            get
            {
                if (dicProperty.ContainsKey("preferredequipmentid"))
                    return LookupPropertyName("preferredequipmentid");
                return string.Empty;
            }
        }
        [CrmDyn("contact")]
        public Guid preferredserviceid
        {
            get { return LookupPropertyValue("preferredserviceid"); }
            set { AddLookupProperty("preferredserviceid", "service", value); }
        }
        public string preferredserviceidName
        {
            get
            {
                if (dicProperty.ContainsKey("preferredserviceid"))
                    return LookupPropertyName("preferredserviceid");
                return string.Empty;
            }
        }
        [CrmDyn("contact")]
        public Guid preferredsystemuserid
        {
            get { return LookupPropertyValue("preferredsystemuserid"); }
            set { AddLookupProperty("preferredsystemuserid", "systemuser", value); }
        }
        public string preferredsystemuseridName
        {
            get
            {
                if (dicProperty.ContainsKey("preferredsystemuserid"))
                    return LookupPropertyName("preferredsystemuserid");
                return string.Empty;
            }
        }
        /// <summary>
        /// Unlike the preferred* lookups, this getter checks ContainsKey first and returns
        /// Guid.Empty when the attribute is missing. The setter targets "pricelevel".
        /// </summary>
        [CrmDyn("contact")]
        public Guid defaultpricelevelid
        {
            get
            {
                if (ContainsKey("defaultpricelevelid"))
                    return LookupPropertyValue("defaultpricelevelid");
                return Guid.Empty;
            }
            set { AddLookupProperty("defaultpricelevelid", "pricelevel", value); }
        }
        public string defaultpricelevelName
        {
            get
            {
                if (dicProperty.ContainsKey("defaultpricelevelid"))
                    return LookupPropertyName("defaultpricelevelid");
                return string.Empty;
            }
        }
        [CrmDyn("contact")]
        public string employeeid
        {
            get { return StringPropertyValue("employeeid"); }
            set { AddStringProperty("employeeid", value); }
        }
        [CrmDyn("contact")]
        public string mobilephone
        {
            get { return StringPropertyValue("mobilephone"); }
            set { AddStringProperty("mobilephone", value); }
        }
        [CrmDyn("contact")]
        public string jobtitle
        {
            get { return StringPropertyValue("jobtitle"); }
            set { AddStringProperty("jobtitle", value); }
        }
        /// <summary>
        /// Stored and returned as a plain string through the string accessors, not as a date type,
        /// so any formatting is up to the caller.
        /// </summary>
        [CrmDyn("contact")]
        public string birthdate
        {
            get { return StringPropertyValue("birthdate"); }
            set { AddStringProperty("birthdate", value); }
        }
        [CrmDyn("contact")]
        public string suffix
        {
            get { return StringPropertyValue("suffix"); }
            set { AddStringProperty("suffix", value); }
        }
        [CrmDyn("contact")]
        public string spousesname
        {
            get { return StringPropertyValue("spousesname"); }
            set { AddStringProperty("spousesname", value); }
        }
        [CrmDyn("contact")]
        public string assistantname
        {
            get { return StringPropertyValue("assistantname"); }
            set { AddStringProperty("assistantname", value); }
        }
        [CrmDyn("contact")]
        public string assistantphone
        {
            get { return StringPropertyValue("assistantphone"); }
            set { AddStringProperty("assistantphone", value); }
        }
        [CrmDyn("contact")]
        public string department
        {
            get { return StringPropertyValue("department"); }
            set { AddStringProperty("department", value); }
        }
        [CrmDyn("contact")]
        public string externaluseridentifier
        {
            get { return StringPropertyValue("externaluseridentifier"); }
            set { AddStringProperty("externaluseridentifier", value); }
        }
        [CrmDyn("contact")]
        public string governmentid
        {
            get { return StringPropertyValue("governmentid"); }
            set { AddStringProperty("governmentid", value); }
        }
        [CrmDyn("contact")]
        public string websiteurl
        {
            get { return StringPropertyValue("websiteurl"); }
            set { AddStringProperty("websiteurl", value); }
        }
        [CrmDyn("contact")]
        public string ftpsiteurl
        {
            get { return StringPropertyValue("ftpsiteurl"); }
            set { AddStringProperty("ftpsiteurl", value); }
        }
        [CrmDyn("contact")]
        public string pager
        {
            get { return StringPropertyValue("pager"); }
            set { AddStringProperty("pager", value); }
        }
        /// <summary>
        /// Picklist attributes are written as their integer code. The matching Label property reads
        /// the display text for that code.
        /// </summary>
        [CrmDyn("contact")]
        public int territorycode
        {
            get { return PicklistPropertyIntValue("territorycode"); }
            set { AddPicklistProperty("territorycode", value); }
        }
        /// <summary>
        /// Returns string.Empty when territorycode is absent, instead of asking for a label.
        /// </summary>
        public string territorycodeLabel
        {
            get
            {
                if (ContainsKey("territorycode"))
                    return PicklistPropertyLabelValue("territorycode");
                return string.Empty;
            }
        }

        [CrmDyn("contact")]
        public bool isbackofficecustomer
        {
            get { return BooleanPropertyValue("isbackofficecustomer"); }
            set { AddBooleanProperty("isbackofficecustomer", value); }
        }
        /// <summary>
        /// Returns 0 when the attribute is absent, so a missing value and an explicit zero read the
        /// same.
        /// </summary>
        [CrmDyn("contact")]
        public int numberofchildren
        {
            get
            {
                if (ContainsKey("numberofchildren"))
                    return NumberPropertyValue("numberofchildren");
                return 0;
            }
            set { AddNumberProperty("numberofchildren", value); }
        }
        /// <summary>
        /// Money getters here return 0 when the attribute is absent, so an unset amount cannot be
        /// told apart from a zero amount. The three money properties below behave the same way.
        /// </summary>
        [CrmDyn("contact")]
        public decimal annualincome
        {
            get
            {
                if (ContainsKey("annualincome"))
                    return MoneyPropertyValue("annualincome");
                return (decimal)0;
            }
            set { AddMoneyProperty("annualincome", value); }
        }
        [CrmDyn("contact")]
        public decimal annualincome_base
        {
            get
            {
                if (ContainsKey("annualincome_base"))
                    return MoneyPropertyValue("annualincome_base");
                return (decimal)0;
            }
            set { AddMoneyProperty("annualincome_base", value); }
        }
        [CrmDyn("contact")]
        public decimal creditlimit
        {
            get
            {
                if (ContainsKey("creditlimit"))
                    return MoneyPropertyValue("creditlimit");
                return (decimal)0;
            }
            set { AddMoneyProperty("creditlimit", value); }
        }
        [CrmDyn("contact")]
        public decimal creditlimit_base
        {
            get
            {
                if (ContainsKey("creditlimit_base"))
                    return MoneyPropertyValue("creditlimit_base");
                return (decimal)0;
            }
            set { AddMoneyProperty("creditlimit_base", value); }
        }
        [CrmDyn("contact")]
        public bool creditonhold
        {
            get { return BooleanPropertyValue("creditonhold"); }
            set { AddBooleanProperty("creditonhold", value); }
        }
        [CrmDyn("contact")]
        public int paymenttermscode
        {
            get { return PicklistPropertyIntValue("paymenttermscode"); }
            set { AddPicklistProperty("paymenttermscode", value); }
        }
        public string paymenttermscodeLabel
        {
            get { return PicklistPropertyLabelValue("paymenttermscode"); }
        }
        [CrmDyn("contact")]
        public int shippingmethodcode
        {
            get { return PicklistPropertyIntValue("shippingmethodcode"); }
            set { AddPicklistProperty("shippingmethodcode", value); }
        }
        /// <summary>
        /// Guarded like territorycodeLabel: string.Empty when shippingmethodcode has not been set
        /// or loaded.
        /// </summary>
        public string shippingmethodcodeLabel
        {
            get
            {
                if (ContainsKey("shippingmethodcode"))
                    return PicklistPropertyLabelValue("shippingmethodcode");
                return string.Empty;
            }
        }
        [CrmDyn("contact")]
        public int preferredappointmentdaycode
        {
            get { return PicklistPropertyIntValue("preferredappointmentdaycode"); }
            set { AddPicklistProperty("preferredappointmentdaycode", value); }
        }
        public string preferredappointmentdaycodeLabel
        {
            get { return PicklistPropertyLabelValue("preferredappointmentdaycode"); }
        }
        [CrmDyn("contact")]
        public int preferredappointmenttimecode
        {
            get { return PicklistPropertyIntValue("preferredappointmenttimecode"); }
            set { AddPicklistProperty("preferredappointmenttimecode", value); }
        }
        public string preferredappointmenttimecodeLabel
        {
            get { return PicklistPropertyLabelValue("preferredappointmenttimecode"); }
        }
        [CrmDyn("contact")]
        public int preferredcontactmethodcode
        {
            get { return PicklistPropertyIntValue("preferredcontactmethodcode"); }
            set { AddPicklistProperty("preferredcontactmethodcode", value); }
        }
        public string preferredcontactmethodcodeLabel
        {
            get { return PicklistPropertyLabelValue("preferredcontactmethodcode"); }
        }
        [CrmDyn("contact")]
        public int gendercode
        {
            get { return PicklistPropertyIntValue("gendercode"); }
            set { AddPicklistProperty("gendercode", value); }
        }
        public string gendercodeLabel
        {
            get { return PicklistPropertyLabelValue("gendercode"); }
        }
        [CrmDyn("contact")]
        public int familystatuscode
        {
            get { return PicklistPropertyIntValue("familystatuscode"); }
            set { AddPicklistProperty("familystatuscode", value); }
        }
        public string familystatuscodeLabel
        {
            get { return PicklistPropertyLabelValue("familystatuscode"); }
        }
        [CrmDyn("contact")]
        public int haschildrencode
        {
            get { return PicklistPropertyIntValue("haschildrencode"); }
            set { AddPicklistProperty("haschildrencode", value); }
        }
        public string haschildrencodeLabel
        {
            get { return PicklistPropertyLabelValue("haschildrencode"); }
        }
        [CrmDyn("contact")]
        public int educationcode
        {
            get { return PicklistPropertyIntValue("educationcode"); }
            set { AddPicklistProperty("educationcode", value); }
        }
        public string educationcodeLabel
        {
            get { return PicklistPropertyLabelValue("educationcode"); }
        }
        [CrmDyn("contact")]
        public int accountrolecode
        {
            get { return PicklistPropertyIntValue("accountrolecode"); }
            set { AddPicklistProperty("accountrolecode", value); }
        }
        public string accountrolecodeLabel
        {
            get { return PicklistPropertyLabelValue("accountrolecode"); }
        }
        [CrmDyn("contact")]
        public int customertypecode
        {
            get { return PicklistPropertyIntValue("customertypecode"); }
            set { AddPicklistProperty("customertypecode", value); }
        }
        /// <summary>
        /// string.Empty when customertypecode is absent. customersizecodeLabel below uses the same
        /// check.
        /// </summary>
        public string customertypecodeLabel
        {
            get
            {
                if (ContainsKey("customertypecode"))
                    return PicklistPropertyLabelValue("customertypecode");
                return string.Empty;
            }
        }
        [CrmDyn("contact")]
        public int customersizecode
        {
            get { return PicklistPropertyIntValue("customersizecode"); }
            set { AddPicklistProperty("customersizecode", value); }
        }
        public string customersizecodeLabel
        {
            get
            {
                if (ContainsKey("customersizecode"))
                    return PicklistPropertyLabelValue("customersizecode");
                return string.Empty;
            }
        }

        /// <summary>
        /// Lookup to a "businessunit" record, read through the lookup accessor without a presence
        /// check.
        /// </summary>
        [CrmDyn("contact")]
        public Guid owningbusinessunit
        {
            get { return LookupPropertyValue("owningbusinessunit"); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }


        /// <summary>
        /// Overrides the base ownerid. The getter returns Guid.Empty when no owner is stored, and
        /// the setter always records the owner with entity type "systemuser".
        /// </summary>
        [CrmDyn("contact")]
        public override Guid ownerid
        {
            get
            {
                if (ContainsKey("ownerid"))
                    return OwnerPropertyValue("ownerid");
                return Guid.Empty;
            }
            set { AddOwnerProperty("ownerid", "systemuser", value); }
        }
        #endregion
        #region Business methos specific

        /// <summary>
        /// The state to set is passed to wrapper.Util.SetContactState together with a status code
        /// and an admin flag. The contact passes itself as the target record.
        /// </summary>
        public enum ContactState { Active, Inactive}
        public void SetState(ContactState st, int status, bool isAdmin)
        {
            this.wrapper.Util.SetContactState(this, st, status, isAdmin);
        }

        /// <summary>
        /// Builds a new wrapper object for the parent customer and loads it with adminRetrieve. The
        /// entity type stored with parentcustomerid decides whether an account or a contact is
        /// built. Any other type, including the string.Empty returned when no parent is set,
        /// returns null. Tracing happens only when CRMDynTraceSwitch.Sw.TraceVerbose is on.
        /// </summary>
        public TELVELORDynCustomer RetrieveCustomer()
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]TELVELORDynContact RetrieveCustomer BEG Entity: {0}, customerid: {1}",
                    parentCustomerType, parentcustomerid), CRMDynTraceSwitch.Sw.Info);
            // For example, if parentCustomerType is "account" and parentcustomerid is G, an
            // account with id G is built, loaded and returned.
            switch (parentCustomerType)
            {
                case "account":
                    TELVELORDynAccount acc = new TELVELORDynAccount(this.wrapper, parentcustomerid);
                    acc.adminRetrieve();
                    if (acc != null)
                    {
                        if (CRMDynTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(
                                CultureInfo.InvariantCulture,
                                "[V]TELVELORDynContact RetrieveCustomer found account: {0}-{1}",
                                acc.name, acc.accountid), CRMDynTraceSwitch.Sw.Info);
                        return acc;
                    }
                    break;
                case "contact":
                    // A parent of type "contact" is built and loaded as another instance of this
                    // same class.
                    TELVELORDynContact c = new TELVELORDynContact(this.wrapper, parentcustomerid);
                    c.adminRetrieve();
                    if (c != null)
                    {
                        if (CRMDynTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(
                                CultureInfo.InvariantCulture,
                                "[V]TELVELORDynContact RetrieveCustomer found contact: {0}-{1}",
                                c.lastname, c.contactid), CRMDynTraceSwitch.Sw.Info);
                        return c;
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The caller's created value goes in through the local v, and whatever Util sets is copied
        /// back afterwards. If Util throws, created keeps its incoming value, because the copy-back
        /// is skipped.
        /// </summary>
        public static TELVELORDynContact FindContactByName(
            CRMWrapperBase Wrapper, string fullName, bool CreateIfNotFound, ref bool created)
        {
            bool v = created;
            TELVELORDynContact result = Wrapper.Util.FindContactByName(fullName, CreateIfNotFound, ref v);
            created = v;
            return result;
        }

        /// <summary>
        /// Same ref handling as the fullName overload, but the search is by separate first and last
        /// names.
        /// </summary>
        public static TELVELORDynContact FindContactByName(
            CRMWrapperBase Wrapper, string firstName, string lastName, bool CreateIfNotFound, ref bool created)
        {
            bool v = created;
            TELVELORDynContact result = Wrapper.Util.FindContactByName(
                firstName, lastName, CreateIfNotFound, ref v);
            created = v;
            return result;
        }
        #endregion

        /// <summary>
        /// Attribute names of contact, for queries.
        /// </summary>
        public static class Property
        {
            public const string contactid = CrmStr.contactid;
            public const string firstname = CrmStr.firstname;
            public const string lastname = CrmStr.lastname;
            public const string fullname = CrmStr.fullname;
        }
    }
}
