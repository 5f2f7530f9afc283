using System;
using System.ComponentModel;
namespace ZenreNo.CRMWrapper {
#pragma warning disable 618 // Check obsolete item usage


   /// <summary>
   /// Typed wrapper over a CRM "businessunit" record. Every field lives in the base property
   /// dictionary under its CRM attribute name, so each string literal in this class has to match
   /// the schema name exactly. The same entity name is passed by every constructor and by the
   /// factory below, and all of them must stay in agreement.
   /// </summary>
   public class ADNDynBusinessUnit : DynEntity
    {
        /// <summary>
        /// A static constructor runs once per type, before the first instance is built or a static
        /// member is touched. The Ftor instance is discarded at once, so only what the DFactor base
        /// constructor does with it matters. None of that happens before this class is first used.
        /// </summary>
        static ADNDynBusinessUnit()
        {
            new Ftor();
        }

        /// <summary>
        /// Business units report neither an owner field nor a business unit field of their own, so
        /// the base class is told not to expect them.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get { return false; }
        }

        public override bool HasBusinessUnitProperty
        {
          get { return false; }
        }

  #region Ctor
        /// <summary>
        /// Entity name used as the target type whenever calendarid is written. It starts as
        /// "calendar" and can only change through DefaultCalendarName, which accepts only a fixed
        /// set of names.
        /// </summary>
        private string _DefaultCalendarName = "calendar";

        public ADNDynBusinessUnit()
           : base() { }

        public ADNDynBusinessUnit(CRMWrapperBase w, Guid CrmId)
           : base(w, "businessunit", CrmId) { }

        /// <summary>
        /// The name is written even when the given value is empty. The subject constructors skip an
        /// empty title instead.
        /// </summary>
        public ADNDynBusinessUnit(CRMWrapperBase w, string PrimaryFiedlValue)
           : base(w, "businessunit")
        {
            this.name = PrimaryFiedlValue;
        }

        public ADNDynBusinessUnit(CRMWrapperBase w,
       InternalDynamicEntity dEntity)
           : base(w, "businessunit", dEntity, null, null) { }

        public ADNDynBusinessUnit(CRMWrapperBase w,
       InternalDynamicEntity dEntity,
       PropertyDescriptorCollection prop,
       InternalColumnSet s)
           : base(w, "businessunit", dEntity, prop, s) { }

       /// <summary>
       /// Each wrapper-based constructor has a twin that takes a ResetWrapperHandler instead. The
       /// entity name and the other arguments passed to the base are the same.
       /// </summary>
       public ADNDynBusinessUnit(ResetWrapperHandler fn, Guid CrmId)
           : base(fn, "businessunit",  CrmId) { }

       public ADNDynBusinessUnit(ResetWrapperHandler fn, string PrimaryFiedlValue)
           : base(fn, "businessunit")
       {
           this.name = PrimaryFiedlValue;
       }

       public ADNDynBusinessUnit(ResetWrapperHandler fn,
      InternalDynamicEntity dEntity)
           : base(fn,  "businessunit", dEntity, null, null) { }

       public ADNDynBusinessUnit(ResetWrapperHandler fn,
      InternalDynamicEntity dEntity,
      PropertyDescriptorCollection prop,
      InternalColumnSet s)
           : base(fn,  "businessunit", dEntity, prop, s) { }

        #endregion

        #region Properties
        /// <summary>
        /// Unique identifier of the BusinessUnit
        /// </summary>
        [CrmDyn("businessunit")]
        public System.Guid businessunitid
        {
            get { return KeyPropertyValue("businessunitid"); }
            set { AddKeyProperty("businessunitid", value); }
        }
        /// <summary>
        /// Writes the key only when it is missing or holds a different value, so setting the same
        /// id twice does not rewrite the property. The || short-circuits, so KeyPropertyValue is
        /// read only when the key is already in the dictionary.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("businessunitid") || (KeyPropertyValue("businessunitid") != crmId))
                businessunitid = crmId;
        }

        /// <summary>
        /// The setter discards assignments, so the primary field stays "name" whatever a caller
        /// writes.
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "name"; }
            set { }
        }

        /// <summary>
        /// Reads and writes go straight to the name field. Setting this is the same as setting
        /// name.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public override Guid PrimaryKeyGuidValue
        {
            get { return businessunitid; }
            set { businessunitid = value; }
        }

        /// <summary>
        /// Type the email address for the business unit.
        /// </summary>
        [CrmDyn("businessunit")]
        public string emailaddress
        {
            get { return StringPropertyValue("emailaddress"); }
            set { AddStringProperty("emailaddress", value); }
        }
        /// <summary>
        /// Type the cost center for the business unit for accounting purposes.
        /// </summary>
        [CrmDyn("businessunit")]
        public string costcenter
        {
            get { return StringPropertyValue("costcenter"); }
            set { AddStringProperty("costcenter", value); }
        }
        /// <summary>
        /// Type additional information to describe the business unit, such as an organization chart or other information.
        /// </summary>
        [CrmDyn("businessunit")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }
        /// <summary>
        /// Reason for disabling the current business unit.
        /// </summary>
        [CrmDyn("businessunit")]
        public string disabledreason
        {
            get { return StringPropertyValue("disabledreason"); }
            set { AddStringProperty("disabledreason", value); }
        }
        /// <summary>
        /// Type the division information for the business unit, for example, the region where the business unit is located.
        /// </summary>
        [CrmDyn("businessunit")]
        public string divisionname
        {
            get { return StringPropertyValue("divisionname"); }
            set { AddStringProperty("divisionname", value); }
        }
        /// <summary>
        /// Select the format in which the full name of the business unit is stored and displayed, such as in sort fields in views and reports.
        /// </summary>
        [CrmDyn("businessunit")]
        public string fileasname
        {
            get { return StringPropertyValue("fileasname"); }
            set { AddStringProperty("fileasname", value); }
        }
        /// <summary>
        /// Type the URL for the business unit's FTP site to enable users to access data and share documents.
        /// </summary>
        [CrmDyn("businessunit")]
        public string ftpsiteurl
        {
            get { return StringPropertyValue("ftpsiteurl"); }
            set { AddStringProperty("ftpsiteurl", value); }
        }
        /// <summary>
        /// Information about whether to allow access to the business unit in Microsoft  Dynamics CRM.
        /// </summary>
        [CrmDyn("businessunit")]
        public Boolean isdisabled
        {
            get { return BooleanPropertyValue("isdisabled"); }
            set { AddBooleanProperty("isdisabled", value); }
        }
        public Int32 inheritancemask
        {
            // Returns 0 when the field is absent, so a stored 0 and a missing value look the same
            // to callers. Unlike most fields here, this one carries no CrmDyn attribute.
            get { return (ContainsKey("inheritancemask") ? NumberPropertyValue("inheritancemask") : 0); }
            set { AddNumberProperty("inheritancemask", value); }
        }
        /// <summary>
        /// Type the credit limit of the business unit.This limit is used in financial reporting.
        /// </summary>
        [CrmDyn("businessunit")]
        public Decimal creditlimit
        {
            // An absent credit limit reads as 0, the same as a limit of zero that was actually
            // stored.
            get { return (ContainsKey("creditlimit") ? MoneyPropertyValue("creditlimit") : new decimal(0)); }
            set { AddMoneyProperty("creditlimit", value); }
        }
        /// <summary>
        /// Shows the Credit Limit converted to the system's default base currency.
        /// </summary>
        [CrmDyn("businessunit")]
        public Decimal creditlimit_base
        {
            // Get-only, so this value can only arrive with loaded CRM data; nothing in this
            // wrapper assigns it. Absent reads as 0.
            get { return (ContainsKey("creditlimit_base") ? MoneyPropertyValue("creditlimit_base") : new decimal(0)); }
        }

      public string DefaultCalendarName
        {
            get { return _DefaultCalendarName; }
            set
            {
                // Any name outside these six is dropped without an error, and the previous value
                // stays. For example, assigning "fiscalcalendar" leaves "calendar" in place.
                switch (value)
                {
                    case "annualfiscalcalendar":
                    case "calendar":
                    case "fixedmonthlyfiscalcalendar":
                    case "monthlyfiscalcalendar":
                    case "quarterlyfiscalcalendar":
                    case "semiannualfiscalcalendar":
                        _DefaultCalendarName = value; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// The lookup's target type is taken from DefaultCalendarName at the moment of the set.
        /// DefaultCalendarName therefore has to be assigned before calendarid. Changing it
        /// afterwards does not retag a value that is already stored.
        /// </summary>
        [CrmDyn("businessunit")]
        public System.Guid calendarid
        {
            get { return LookupPropertyValue("calendarid"); }
            set { AddLookupProperty("calendarid", DefaultCalendarName, value); }
        }

        /// <summary>
        /// Read-only: gives the display name held with the calendarid lookup.
        /// </summary>
        public string calendarName 
        { get { return LookupPropertyName("calendarid"); } }

        /// <summary>
        /// Shows the parent business unit of the business unit.
        /// </summary>
        [CrmDyn("businessunit")]
        public System.Guid parentbusinessunitid
        {
            get { return KeyPropertyValue("parentbusinessunitid"); }
            set { AddLookupProperty("parentbusinessunitid", "businessunit", value); }
        }
        public string parentbusinessunitName
        { get { return LookupPropertyName("parentbusinessunitid"); } }
        /// <summary>
        /// Type the URL for a frequently accessed website, such as the one for the parent company.
        /// </summary>
        [CrmDyn("businessunit")]
        public string picture
        {
            get { return StringPropertyValue("picture"); }
            set { AddStringProperty("picture", value); }
        }
        /// <summary>
        /// Type the name of the stock exchange on which the account owner or parent company is traded.
        /// </summary>
        [CrmDyn("businessunit")]
        public string stockexchange
        {
            get { return StringPropertyValue("stockexchange"); }
            set { AddStringProperty("stockexchange", value); }
        }
        /// <summary>
        /// Type the stock exchange symbol for the identifier to track the stock price of the business unit.
        /// </summary>
        [CrmDyn("businessunit")]
        public string tickersymbol
        {
            get { return StringPropertyValue("tickersymbol"); }
            set { AddStringProperty("tickersymbol", value); }
        }
        /// <summary>
        /// Type the URL for the business unit's website.
        /// </summary>
        [CrmDyn("businessunit")]
        public string websiteurl
        {
            get { return StringPropertyValue("websiteurl"); }
            set { AddStringProperty("websiteurl", value); }
        }
        /// <summary>
        /// Shows the time zone code that was in use when the record was created.
        /// </summary>
        [CrmDyn("businessunit")]
        public Int32 utcoffset
        {
            // Absent reads as 0, so a missing offset cannot be told apart from an offset of zero.
            get { return (ContainsKey("utcoffset") ? NumberPropertyValue("utcoffset") : 0); }
            set { AddNumberProperty("utcoffset", value); }
        }
        [CrmDyn("businessunit")]
        public string address1_primarycontactname
        {
            get { return StringPropertyValue("address1_primarycontactname"); }
            set { AddStringProperty("address1_primarycontactname", value); }
        }

        [CrmDyn("businessunit")]
        public Int32 address1_addresstypecode
        {
            // Picklist fields are stored as their integer option value. The readable text comes
            // from the matching Label property, which is read-only.
            get { return PicklistPropertyIntValue("address1_addresstypecode"); }
            set { AddPicklistProperty("address1_addresstypecode", value); }
        }

        public string address1_addresstypecodeLabel
        {
            get
            {
                // An absent code yields an empty string without calling the label lookup at all.
                return (ContainsKey("address1_addresstypecode") ? PicklistPropertyLabelValue("address1_addresstypecode") : string.Empty);
            }
        }

        [CrmDyn("businessunit")]
        public Int32 address1_shippingmethodcode
        {
            get { return PicklistPropertyIntValue("address1_shippingmethodcode"); }
            set { AddPicklistProperty("address1_shippingmethodcode", value); }
        }

        public string address1_shippingmethodcodeLabel
        {
            get
            {
                return (ContainsKey("address1_shippingmethodcode") ? PicklistPropertyLabelValue("address1_shippingmethodcode") : string.Empty);
            }
        }

        /// <summary>
        /// Type a descriptive name for the primary address, such as Corporate Headquarters.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_name
        {
            get { return StringPropertyValue("address1_name"); }
            set { AddStringProperty("address1_name", value); }
        }
        /// <summary>
        /// Type the main phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_telephone1
        {
            get { return StringPropertyValue("address1_telephone1"); }
            set { AddStringProperty("address1_telephone1", value); }
        }
        /// <summary>
        /// Type the secondary phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_telephone2
        {
            get { return StringPropertyValue("address1_telephone2"); }
            set { AddStringProperty("address1_telephone2", value); }
        }
        /// <summary>
        /// Type an alternate phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_telephone3
        {
            get { return StringPropertyValue("address1_telephone3"); }
            set { AddStringProperty("address1_telephone3", value); }
        }
        /// <summary>
        /// Type the fax number.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_fax
        {
            get { return StringPropertyValue("address1_fax"); }
            set { AddStringProperty("address1_fax", value); }
        }
        /// <summary>
        /// Type the first line of the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_line1
        {
            get { return StringPropertyValue("address1_line1"); }
            set { AddStringProperty("address1_line1", value); }
        }
        /// <summary>
        /// Type the second line of the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_line2
        {
            get { return StringPropertyValue("address1_line2"); }
            set { AddStringProperty("address1_line2", value); }
        }
        /// <summary>
        /// Type the third line of the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_line3
        {
            get { return StringPropertyValue("address1_line3"); }
            set { AddStringProperty("address1_line3", value); }
        }
        /// <summary>
        /// Type the country or region for the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_country
        {
            get { return StringPropertyValue("address1_country"); }
            set { AddStringProperty("address1_country", value); }
        }
        /// <summary>
        /// Type the county for the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_county
        {
            get { return StringPropertyValue("address1_county"); }
            set { AddStringProperty("address1_county", value); }
        }
        /// <summary>
        /// Type the ZIP Code or postal code for the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_postalcode
        {
            get { return StringPropertyValue("address1_postalcode"); }
            set { AddStringProperty("address1_postalcode", value); }
        }
        /// <summary>
        /// Type the city for the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_city
        {
            get { return StringPropertyValue("address1_city"); }
            set { AddStringProperty("address1_city", value); }
        }
        /// <summary>
        /// Type the state or province of the primary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_stateorprovince
        {
            get { return StringPropertyValue("address1_stateorprovince"); }
            set { AddStringProperty("address1_stateorprovince", value); }
        }
        /// <summary>
        /// Type the UPS zone of the primary address to make sure shipping charges are calculated correctly and deliveries are made promptly, if shipped by UPS.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address1_upszone
        {
            get { return StringPropertyValue("address1_upszone"); }
            set { AddStringProperty("address1_upszone", value); }
        }
        /// <summary>
        /// Shows the longitude of the business unit's primary address for use in mapping and other applications.
        /// </summary>
        [CrmDyn("businessunit")]
        public Double address1_longitude
        {
            // Written through the float helper and read back through the double helper. If the
            // field type changes, both calls have to change together.
            get { return DoublePropertyValue("address1_longitude"); }
            set { AddFloatProperty("address1_longitude", value); }
        }
        /// <summary>
        /// Shows the latitude of the business unit's primary address for use in mapping and other applications.
        /// </summary>
        [CrmDyn("businessunit")]
        public Double address1_latitude
        {
            get { return DoublePropertyValue("address1_latitude"); }
            set { AddFloatProperty("address1_latitude", value); }
        }
        /// <summary>
        /// Shows the time zone code that was in use when the record was created.
        /// </summary>
        [CrmDyn("businessunit")]
        public Int32 address1_utcoffset
        {
            // Absent reads as 0, the same rule as utcoffset.
            get { return (ContainsKey("address1_utcoffset") ? NumberPropertyValue("address1_utcoffset") : 0); }
            set { AddNumberProperty("address1_utcoffset", value); }
        }
        [CrmDyn("businessunit")]
        public string address2_primarycontactname
        {
            get { return StringPropertyValue("address2_primarycontactname"); }
            set { AddStringProperty("address2_primarycontactname", value); }
        }

        [CrmDyn("businessunit")]
        public Int32 address2_addresstypecode
        {
            get { return PicklistPropertyIntValue("address2_addresstypecode"); }
            set { AddPicklistProperty("address2_addresstypecode", value); }
        }

        [CrmDyn("businessunit")]
        public string address2_addresstypecodeLabel
        {
            get
            {
                return (ContainsKey("address2_addresstypecode") ? PicklistPropertyLabelValue("address2_addresstypecode") : string.Empty);
            }
        }

        [CrmDyn("businessunit")]
        public Int32 address2_shippingmethodcode
        {
            get { return PicklistPropertyIntValue("address2_shippingmethodcode"); }
            set { AddPicklistProperty("address2_shippingmethodcode", value); }
        }

        public string address2_shippingmethodcodeLabel
        {
            get
            {
                return (ContainsKey("address2_shippingmethodcode") ? PicklistPropertyLabelValue("address2_shippingmethodcode") : string.Empty);
            }
        }

        /// <summary>
        /// Type a descriptive name for the secondary address, such as Corporate Headquarters.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_name
        {
            get { return StringPropertyValue("address2_name"); }
            set { AddStringProperty("address2_name", value); }
        }
        /// <summary>
        /// Type the main phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_telephone1
        {
            get { return StringPropertyValue("address2_telephone1"); }
            set { AddStringProperty("address2_telephone1", value); }
        }
        /// <summary>
        /// Type the secondary phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_telephone2
        {
            get { return StringPropertyValue("address2_telephone2"); }
            set { AddStringProperty("address2_telephone2", value); }
        }
        /// <summary>
        /// Type an alternate phone number for the address that is specific to the account.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_telephone3
        {
            get { return StringPropertyValue("address2_telephone3"); }
            set { AddStringProperty("address2_telephone3", value); }
        }
        /// <summary>
        /// Type the fax number for the address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_fax
        {
            get { return StringPropertyValue("address2_fax"); }
            set { AddStringProperty("address2_fax", value); }
        }
        /// <summary>
        /// Type the first line of the primary business unit address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_line1
        {
            get { return StringPropertyValue("address2_line1"); }
            set { AddStringProperty("address2_line1", value); }
        }
        /// <summary>
        /// Type the second line of the primary business unit address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_line2
        {
            get { return StringPropertyValue("address2_line2"); }
            set { AddStringProperty("address2_line2", value); }
        }
        /// <summary>
        /// Type the third line of the primary business unit address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_line3
        {
            get { return StringPropertyValue("address2_line3"); }
            set { AddStringProperty("address2_line3", value); }
        }
        /// <summary>
        /// Type the country or region for the secondary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_country
        {
            get { return StringPropertyValue("address2_country"); }
            set { AddStringProperty("address2_country", value); }
        }
        /// <summary>
        /// Type the county for the secondary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_county
        {
            get { return StringPropertyValue("address2_county"); }
            set { AddStringProperty("address2_county", value); }
        }
        /// <summary>
        /// Type the ZIP Code or postal code for the secondary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_postalcode
        {
            get { return StringPropertyValue("address2_postalcode"); }
            set { AddStringProperty("address2_postalcode", value); }
        }
        /// <summary>
        /// Type the city for the secondary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_city
        {
            get { return StringPropertyValue("address2_city"); }
            set { AddStringProperty("address2_city", value); }
        }
        /// <summary>
        /// Type the state or province of the secondary address.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_stateorprovince
        {
            get { return StringPropertyValue("address2_stateorprovince"); }
            set { AddStringProperty("address2_stateorprovince", value); }
        }
        /// <summary>
        /// Type the UPS zone of the secondary address to make sure shipping charges are calculated correctly and deliveries are made promptly, if shipped by UPS.
        /// </summary>
        [CrmDyn("businessunit")]
        public string address2_upszone
        {
            get { return StringPropertyValue("address2_upszone"); }
            set { AddStringProperty("address2_upszone", value); }
        }
        /// <summary>
        /// Shows the longitude of the business unit's secondary address for use in mapping and other applications.
        /// </summary>
        [CrmDyn("businessunit")]
        public Double address2_longitude
        {
            get { return DoublePropertyValue("address2_longitude"); }
            set { AddFloatProperty("address2_longitude", value); }
        }
        /// <summary>
        /// Shows the latitude of the business unit's secondary address for use in mapping and other applications.
        /// </summary>
        [CrmDyn("businessunit")]
        public Double address2_latitude
        {
            get { return DoublePropertyValue("address2_latitude"); }
            set { AddFloatProperty("address2_latitude", value); }
        }
        /// <summary>
        /// Shows the time zone code that was in use when the record was created.
        /// </summary>
        [CrmDyn("businessunit")]
        public Int32 address2_utcoffset
        {
            // Absent reads as 0, the same rule as the other offsets.
            get { return (ContainsKey("address2_utcoffset") ? NumberPropertyValue("address2_utcoffset") : 0); }
            set { AddNumberProperty("address2_utcoffset", value); }
        }

        #endregion

        #region DFactor
      /// <summary>
      /// Factory that lets the wrapper layer build business units without naming the concrete type.
      /// The name given to the base constructor and the one returned by DynTypename must both stay
      /// "businessunit", matching the entity name used by the constructors.
      /// </summary>
      protected class Ftor : DFactor
        {
            public Ftor() : base("businessunit") { }


            public override Type DynType
            {
                get { return typeof(ADNDynBusinessUnit); }
            }

            public override string DynTypename
            {
                get { return "businessunit"; }
            }

            /// <summary>
            /// Builds an empty wrapper with no CRM wrapper or entity attached.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynBusinessUnit();
            }

            public override DynEntity Build(
                CRMWrapperBase w,
                InternalDynamicEntity dEntity,
                PropertyDescriptorCollection wproperties)
            {
                // The caller's property descriptors are used as given. The column set is always
                // passed as null.
                return new ADNDynBusinessUnit(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Goes through the name constructor, so the value becomes the name field even when
                // it is empty.
                return new ADNDynBusinessUnit(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Goes through the id constructor, so only the key is known until further data is
                // loaded.
                return new ADNDynBusinessUnit(w,PrimaryKeyValue);
            }            
        }
        #endregion
    }

   /// <summary>
   /// Typed wrapper over a CRM "subject" record. As with business units, every literal must match
   /// the CRM attribute name, and "subject" is repeated by the constructors, the parent lookup and
   /// the factory.
   /// </summary>
   public class ADNDynSubject : DynEntity
   {
      /// <summary>
      /// Runs once, before the first use of this type. Only the side effect of constructing the
      /// factory counts; the instance itself is not kept.
      /// </summary>
      static ADNDynSubject()
      {
         new Ftor();
      }

      /// <summary>
      /// Subjects report neither an owner field nor a business unit field, so the base class is
      /// told not to expect them.
      /// </summary>
      public override bool HasOwnerProperty
      {
         get { return false; }
      }

      public override bool HasBusinessUnitProperty
      {
         get { return false; }
      }

      #region Ctor

      public ADNDynSubject()
         : base() { }

      public ADNDynSubject(CRMWrapperBase w, string PrimaryFiedlValue)
         : base(w, "subject")
      {
         // Only an exact empty string is skipped, leaving title unset. A null value passes this
         // test and is handed on to title.
         if (PrimaryFiedlValue != string.Empty)
            this.title = PrimaryFiedlValue;
      }

      public ADNDynSubject(CRMWrapperBase w, Guid CrmId)
         : base(w, "subject", CrmId) { }

      public ADNDynSubject(CRMWrapperBase w, InternalDynamicEntity e)
         : base(w, "subject", e, null, null) { }

      public ADNDynSubject(CRMWrapperBase w, InternalDynamicEntity e,
          System.ComponentModel.PropertyDescriptorCollection prop,
          InternalColumnSet s)
         : base(w, "subject", e, prop, s) { }

      public ADNDynSubject(ResetWrapperHandler fn, string PrimaryFiedlValue)
         : base(fn, "subject")
      {
         // The same empty-string rule as the wrapper-based constructor above.
         if (PrimaryFiedlValue != string.Empty)
            this.title = PrimaryFiedlValue;
      }

      public ADNDynSubject(ResetWrapperHandler fn, Guid CrmId)
         : base(fn, "subject", CrmId) { }

      public ADNDynSubject(ResetWrapperHandler fn, InternalDynamicEntity e)
         : base(fn, "subject", e, null, null) { }

      public ADNDynSubject(ResetWrapperHandler fn, InternalDynamicEntity e,
          System.ComponentModel.PropertyDescriptorCollection prop,
          InternalColumnSet s)
         : base(fn, "subject", e, prop, s) { }

      #endregion

      #region Properties

      [CrmDyn("subject")]
      public System.Guid subjectid
      {
         get { return KeyPropertyValue("subjectid"); }
         set { AddKeyProperty("subjectid", value); }
      }
      /// <summary>
      /// Writes the key only when it is missing or different. The || short-circuits, so
      /// KeyPropertyValue is read only for a key that is already present.
      /// </summary>
      protected override void SetCrmIdProperty(Guid crmId)
      {
         if (!dicProperty.ContainsKey("subjectid") || (KeyPropertyValue("subjectid") != crmId))
            subjectid = crmId;
      }

      /// <summary>
      /// The setter discards assignments, so the primary field stays "title".
      /// </summary>
      public override string PrimaryFieldName
      {
         get { return "title"; }
         set { }
      }

      public override string PrimaryFieldStringValue
      {
         // Reads and writes go straight to title.
         get { return this.title; }
         set { this.title = value; }
      }

      public override Guid PrimaryKeyGuidValue
      {
         get { return subjectid; }
         set { subjectid = value; }
      }

      [CrmDyn("subject")]
      public string title
      {
         get { return StringPropertyValue("title"); }
         set { AddStringProperty("title", value); }
      }
      [CrmDyn("subject")]
      public string description
      {
         get { return StringPropertyValue("description"); }
         set { AddStringProperty("description", value); }
      }

      [CrmDyn("subject")]
      public Guid parentsubject
      {
         // The getter checks for the field first and returns Guid.Empty when no parent is loaded.
         // A top-level subject and an unloaded parent therefore read the same.
         get { return ContainsKey("parentsubject") ? LookupPropertyValue("parentsubject") : Guid.Empty; }
         // The target type is always "subject", so a parent can only be another subject and these
         // records form a hierarchy.
         set { AddLookupProperty("parentsubject", "subject", value); }
      }

      public string parentsubjectName
      {
         // Returns an empty string when no parent is loaded, without calling the name lookup.
         get { return ContainsKey("parentsubject") ? LookupPropertyName("parentsubject") : string.Empty; }
      }

      [CrmDyn("subject")]
      public Int32 featuremask
      {
         // Absent reads as 0, so a stored 0 and a missing mask look the same.
         get { return (ContainsKey("featuremask") ? NumberPropertyValue("featuremask") : 0); }
         set { AddNumberProperty("featuremask", value); }
      }

      #endregion

       #region DFactor
      /// <summary>
      /// Factory for subjects. The base name and DynTypename must both stay "subject".
      /// </summary>
      protected class Ftor : DFactor
       {
           public Ftor() : base("subject") { }


           public override Type DynType
           {
               get { return typeof(ADNDynSubject); }
           }

           public override string DynTypename
           {
               get { return "subject"; }
           }

           public override DynEntity Build()
           {
               return new ADNDynSubject();
           }

           public override DynEntity Build(
               CRMWrapperBase w,
               InternalDynamicEntity dEntity,
               PropertyDescriptorCollection wproperties)
           {
               // Descriptors are passed through as given, and the column set is always null.
               return new ADNDynSubject(w, dEntity, wproperties, null);
           }

           public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
           {
               // Builds by title. Because of the constructor check, an empty string leaves title
               // unset instead of writing it.
               return new ADNDynSubject(w, PrimaryFieldValue);
           }

           public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
           {
               // Builds by id only; no other field is set.
               return new ADNDynSubject(w,PrimaryKeyValue);
           }
       }
       #endregion
    }

    #pragma warning restore 618 // Check obsolete item usage
}
