/*
 * Wraps a generic DynEntity as a typed "opportunity" record: each property reads or writes one
 * named attribute through base-class helpers (key, money, date, lookup, picklist, customer, owner)
 * and is tagged CrmDyn("opportunity"). Constructors come in two parallel families, one taking a
 * CRMWrapperBase and one a ResetWrapperHandler, and all pass the fixed entity name "opportunity"
 * to the base. The nested Ftor factory builds instances through those constructors, and the static
 * constructor creates one Ftor before the type is first used. Some getters check ContainsKey first
 * and fall back to an empty string, zero or Guid.Empty, while others call the helper directly.
 * Customer references take their target entity type from DefaultCustomerName, which accepts only
 * "account" or "contact".
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynOpportunity : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used; the Ftor
        /// it creates is not kept, so its only effect is whatever the DFactor base constructor does
        /// with "opportunity".
        /// </summary>
        static ADNDynOpportunity()
        {
            ADNDynOpportunity.Ftor _ftor = new ADNDynOpportunity.Ftor();
        }

        /// <summary>
        /// Tells the base class that this entity carries an owning business unit, which matches the
        /// owningbusinessunit lookup defined below.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        /// <summary>
        /// Target entity type used by the customerid setter; it starts as "account" and changes
        /// only through the DefaultCustomerName setter.
        /// </summary>
        string _DefaultCustomerName = "account";

        /// <summary>
        /// Used by Ftor.Build() with no arguments, so the entity name and wrapper come only from
        /// whatever the base constructor sets.
        /// </summary>
        public ADNDynOpportunity()
            : base()
        {

        }

        /// <summary>
        /// The name is assigned after the base constructor has run, so the primary field is stored
        /// on an entity already bound to "opportunity"; PrimaryFieldStringValue reads it back.
        /// </summary>
        public ADNDynOpportunity(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "opportunity")
        {
            this.name = PrimaryFiedlValue;
        }
        /// <summary>
        /// Identifies the record by its CRM id; how that id is stored or used is left to DynEntity.
        /// </summary>
        public ADNDynOpportunity(CRMWrapperBase w, Guid CrmId)
            : base(w, "opportunity", CrmId)
        {
        }
        /// <summary>
        /// Passes null property descriptors and a null column set, leaving those choices to the
        /// base.
        /// </summary>
        public ADNDynOpportunity(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "opportunity", e, null, null)
        {
        }
        /// <summary>
        /// Ftor.Build(w, dEntity, wproperties) reaches this overload with a null column set.
        /// </summary>
        public ADNDynOpportunity(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "opportunity", e, prop, s)
        {
        }

        /// <summary>
        /// Same as the wrapper-based overload, but the base receives a ResetWrapperHandler instead
        /// of a wrapper instance.
        /// </summary>
        public ADNDynOpportunity(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "opportunity")
        {
            this.name = PrimaryFiedlValue;
        }
        public ADNDynOpportunity(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "opportunity", CrmId)
        {

        }
        public ADNDynOpportunity(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "opportunity", e, null, null)
        {

        }
        public ADNDynOpportunity(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "opportunity", e, prop, s)
        {

        }

        /// <summary>
        /// Primary key attribute, stored through the key-property helpers rather than as an
        /// ordinary uniqueidentifier.
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid opportunityid
        {
            get { return KeyPropertyValue("opportunityid"); }
            set { AddKeyProperty("opportunityid", value); }
        }

        /// <summary>
        /// Writes the key only when it is absent or differs from crmId; because || short-circuits,
        /// KeyPropertyValue is called only when the key already exists, and calling this again with
        /// the same id leaves the key untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("opportunityid") || this.KeyPropertyValue("opportunityid") != crmId)
                opportunityid = crmId;
        }
        /// <summary>
        /// The primary field is always "name"; assignments to this property are ignored.
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "name";
            }
            set
            {

            }
        }

        /// <summary>
        /// Maps the base class's primary-field accessors onto name, so reading or writing either
        /// one affects the same value.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Routes the generic primary key through opportunityid, so a write here goes through
        /// AddKeyProperty.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.opportunityid;
            }
            set
            {
                this.opportunityid = value;
            }
        }

        /// <summary>
        /// Date de clôture estimée Type: DateTime
        /// </summary>
        [CrmDyn("opportunity")]
        public string estimatedclosedate
        {
            // Dates are exposed as strings; an absent attribute gives string.Empty rather than
            // reaching DateTimePropertyValue.
            get
            {
                if (ContainsKey("estimatedclosedate"))
                    return DateTimePropertyValue("estimatedclosedate");
                else
                    return string.Empty;
            }
            set
            {
                // The string is passed unchanged to AddDateTimeProperty, which decides how it is
                // interpreted.
                AddDateTimeProperty("estimatedclosedate", value);
            }
        }

        /// <summary>
        /// Gain estimé sur la balance Type: Money
        /// </summary>
        [CrmDyn("opportunity")]
        public decimal estimatedvalue
        {

            // No presence check here, so an absent attribute yields whatever MoneyPropertyValue
            // returns for it.
            get
            {
                return MoneyPropertyValue("estimatedvalue");
            }
            set
            {
                AddMoneyProperty("estimatedvalue", value);
            }
        }

        /// <summary>
        /// Gain estimé en devise liste de prix par défaut Type: Money
        /// </summary>
        [CrmDyn("opportunity")]
        public decimal estimatedvalue_base
        {

            // The _base amount has a getter only, so it can be read from a loaded entity but not
            // set through this class.
            get
            {
                return MoneyPropertyValue("estimatedvalue_base");
            }
        }

        /// <summary>
        /// Date finale Type: DateTime
        /// </summary>
        [CrmDyn("opportunity")]
        public string actualclosedate
        {
            // Same fallback as estimatedclosedate: string.Empty when the attribute is absent.
            get
            {
                if (ContainsKey("actualclosedate"))
                    return DateTimePropertyValue("actualclosedate");
                else
                    return string.Empty;
            }
            set
            {
                AddDateTimeProperty("actualclosedate", value);
            }
        }

        /// <summary>
        /// Gain réel basé sur la balance Type: Money
        /// </summary>
        [CrmDyn("opportunity")]
        public decimal actualvalue
        {
            // Returns 0 when the attribute is absent, so a missing value and an explicit zero look
            // the same to callers.
            get
            {
                if (ContainsKey("actualvalue"))
                    return MoneyPropertyValue("actualvalue");
                else
                    return 0;
            }
            set
            {
                AddMoneyProperty("actualvalue", value);
            }
        }

        /// <summary>
        /// Gain réel en devise liste de prix par défaut Type: Money
        /// </summary>
        [CrmDyn("opportunity")]
        public decimal actualvalue_base
        {

            // Read-only like estimatedvalue_base.
            get
            {
                return MoneyPropertyValue("actualvalue_base");
            }
        }

        /// <summary>
        /// Taux de change comparé à la devise de base. Type: Decimal Min: 0 Max: 100000000000
        /// </summary>
        [CrmDyn("opportunity")]
        public decimal exchangerate
        {
            // Read and written as a plain decimal, not as money.
            get
            {
                return DecimalPropertyValue("exchangerate");
            }
            set
            {
                AddDecimalProperty("exchangerate", value);
            }
        }

        /// <summary>
        /// Unique identifier of the currency associated with the entity. Type: EntityName: transactioncurrency
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid transactioncurrencyid
        {
            get
            {
                // Returns the referenced record's id; the setter below fixes the target entity to
                // "transactioncurrency".
                return LookupPropertyValue("transactioncurrencyid");
            }
            set
            {
                AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
            }
        }

        /// <summary>
        /// Display name of the currency lookup, read from the same attribute as
        /// transactioncurrencyid.
        /// </summary>
        public string transactioncurrencyName
        {
            get
            {
                return LookupPropertyName("transactioncurrencyid");
            }
        }

        /// <summary>
        /// Description de l'opportunité. Type: String Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public string description
        {
            get
            {
                return StringPropertyValue("description");
            }
            set
            {
                AddStringProperty("description", value);
            }
        }

        /// <summary>
        /// Chance de remporter l'opportunité Type: Picklist Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public int opportunityratingcode
        {
            // Picklists are exchanged as their integer option values; the matching Label property
            // returns the text.
            get
            {
                return PicklistPropertyIntValue("opportunityratingcode");
            }
            set
            {
                AddPicklistProperty("opportunityratingcode", value);
            }
        }

        /// <summary>
        /// Guarded label: string.Empty when no option value is present, otherwise the label
        /// PicklistPropertyLabelValue resolves.
        /// </summary>
        public string opportunityratingcodeLabel
        {
            get
            {
                if (ContainsKey("opportunityratingcode"))
                    return PicklistPropertyLabelValue("opportunityratingcode");
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Pricing error code for the opportunity activity, in relation to pricing configuration. Type: Picklist Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public int pricingerrorcode
        {
            get
            {
                return PicklistPropertyIntValue("pricingerrorcode");
            }
            set
            {
                AddPicklistProperty("pricingerrorcode", value);
            }
        }
        /// <summary>
        /// Same guarded label pattern as opportunityratingcodeLabel.
        /// </summary>
        public string pricingerrorcodeLabel
        {
            get
            {
                if (ContainsKey("pricingerrorcode"))
                    return PicklistPropertyLabelValue("pricingerrorcode");
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unique identifier of the price list associated with this opportunity. Type: EntityName: pricelevel
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid pricelevelid
        {
            // Guid.Empty stands for "no price list" when the attribute is absent; the setter
            // targets the "pricelevel" entity.
            get
            {
                if (ContainsKey("pricelevelid"))
                    return LookupPropertyValue("pricelevelid");
                else
                    return Guid.Empty;
            }
            set
            {
                AddLookupProperty("pricelevelid", "pricelevel", value);
            }
        }

        /// <summary>
        /// Returns string.Empty when the lookup is absent, matching the fallback in pricelevelid.
        /// </summary>
        public string pricelevelName
        {
            get
            {
                if (ContainsKey("pricelevelid"))
                    return LookupPropertyName("pricelevelid");
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Selects which entity type customerid writes reference.
        /// </summary>
        public string DefaultCustomerName
        {
            get
            {
                return _DefaultCustomerName;
            }
            set
            {
                // Only "account" and "contact" are accepted; any other value, null included,
                // reaches default and is ignored, so setting "lead" leaves the previous value,
                // initially "account".
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultCustomerName = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Enter the individual or account that is the basis for the opportunity. Type: Customer //Account, Contact Nullable: False
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid customerid
        {
            // Returns the customer id whatever its type; customerType below tells whether it
            // refers to an account or a contact.
            get
            {
                return CustomerPropertyValue("customerid");
            }
            set
            {
                // The reference type comes from DefaultCustomerName at the time of the write, so a
                // contact id must be preceded by DefaultCustomerName = "contact", or
                // SetContactCustomerid must be used, otherwise it is stored as an account
                // reference.
                AddCustomerProperty("customerid", this.DefaultCustomerName, value);
            }
        }

        /// <summary>
        /// Reports the entity type recorded with the customerid value.
        /// </summary>
        public string customerType
        {
            get
            {
                return CustomerPropertyType("customerid");
            }
        }

        /// <summary>
        /// Always writes a contact reference and leaves DefaultCustomerName unchanged, so a later
        /// write through customerid still uses the default type.
        /// </summary>
        public void SetContactCustomerid(Guid contactid)
        {
            AddCustomerProperty("customerid", "contact", contactid);
        }




        /// <summary>
        /// Select the campaign that generated the marketing lead from an individual or account that became an opportunity. Type: EntityName: campaign
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid campaignid
        {
            // Guid.Empty when no campaign is set; the setter targets the "campaign" entity.
            get
            {
                if (ContainsKey("campaignid"))
                    return LookupPropertyValue("campaignid");
                else
                    return Guid.Empty;
            }
            set
            {
                AddLookupProperty("campaignid", "campaign", value);
            }
        }

        /// <summary>
        /// string.Empty when the campaign lookup is absent.
        /// </summary>
        public string campaignName
        {
            get
            {
                if (ContainsKey("campaignid"))
                    return LookupPropertyName("campaignid");
                else
                    return string.Empty;
            }
        }



        /// <summary>
        /// Close Probability Type: Integer MinValue: 0 MaxValue: 100
        /// </summary>
        [CrmDyn("opportunity")]
        public int closeprobability
        {
            // Stored as an integer number; the range in the summary is not enforced here.
            get
            {
                return NumberPropertyValue("closeprobability");
            }
            set
            {
                AddNumberProperty("closeprobability", value);
            }
        }



        /// <summary>
        /// For internal use only. Type: Boolean
        /// </summary>
        [CrmDyn("opportunity")]
        public bool isrevenuesystemcalculated
        {
            // Boolean attribute, read and written through the base boolean helpers.
            get
            {
                return BooleanPropertyValue("isrevenuesystemcalculated");
            }
            set
            {
                AddBooleanProperty("isrevenuesystemcalculated", value);
            }
        }

        /// <summary>
        /// Enter the priority of this property for follow up. Type: Picklist Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public int prioritycode
        {
            // Integer option value; prioritycodeLabel resolves its text.
            get
            {
                return PicklistPropertyIntValue("prioritycode");
            }
            set
            {
                AddPicklistProperty("prioritycode", value);
            }
        }

        /// <summary>
        /// string.Empty when no priority is set.
        /// </summary>
        public string prioritycodeLabel
        {
            get
            {
                if (ContainsKey("prioritycode"))
                    return PicklistPropertyLabelValue("prioritycode");
                else
                    return string.Empty;
            }
        }


        /// <summary>
        /// Select the stage of the sales process for this opportunity to track progress. Type: Picklist Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public int salesstagecode
        {
            // Integer option value for the sales stage; salesstagecodeLabel resolves its text.
            get
            {
                return PicklistPropertyIntValue("salesstagecode");
            }
            set
            {
                AddPicklistProperty("salesstagecode", value);
            }
        }

        /// <summary>
        /// string.Empty when no sales stage is set.
        /// </summary>
        public string salesstagecodeLabel
        {
            get
            {
                if (ContainsKey("salesstagecode"))
                    return PicklistPropertyLabelValue("salesstagecode");
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unique identifier of the business process flow stage. Type: Uniqueidentifier
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid stepid
        {
            // Stored as a bare uniqueidentifier, not a lookup, so no target entity type is
            // recorded.
            get
            {
                return UniqueIdentifierPropertyValue("stepid");
            }
            set
            {
                AddUniqueIdentifierProperty("stepid", value);
            }
        }

        /// <summary>
        /// Sales process stage within which this opportunity is currently active. This allows the user to classify this opportunity for individual reports. Type: String Nullable: False
        /// </summary>
        [CrmDyn("opportunity")]
        public string stepname
        {
            // Plain string attribute, independent of stepid in this class.
            get
            {
                return StringPropertyValue("stepname");
            }
            set
            {
                AddStringProperty("stepname", value);
            }
        }


        /// <summary>
        /// Unique identifier for the business unit that owns the record Type: EntityName: businessunit Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public Guid owningbusinessunit
        {
            // Stored as a lookup to "businessunit", the attribute announced by
            // HasOwningBusinessUnitProperty.
            get
            {
                return LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }

        /// <summary>
        /// Unguarded: reads the lookup name without checking presence.
        /// </summary>
        public string owningbusinessunitName
        {
            get
            {
                return LookupPropertyName("owningbusinessunit");
            }
        }

        /// <summary>
        /// Owner Id Type: Owner Nullable: True
        /// </summary>
        [CrmDyn("opportunity")]
        public override Guid ownerid
        {
            // Overrides the base owner property; Guid.Empty when absent, and every write records
            // the owner as a "systemuser".
            get
            {
                if (ContainsKey("ownerid"))
                    return OwnerPropertyValue("ownerid");
                else
                    return Guid.Empty;
            }
            set
            {
                AddOwnerProperty("ownerid", "systemuser", value);
            }
        }

        /// <summary>
        /// Factory the base uses to create this type by entity name; each Build overload maps to
        /// one constructor.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("opportunity")
            { }

            /// <summary>
            /// Links the factory to the concrete CLR type it produces.
            /// </summary>
            public override Type DynType
            {
                get
                {
                    return typeof(ADNDynOpportunity);
                }
            }

            /// <summary>
            /// Must match the entity name used in the constructors and the CrmDyn attributes.
            /// </summary>
            public override string DynTypename
            {
                get
                {
                    return "opportunity";
                }
            }

            /// <summary>
            /// Produces an empty instance through the parameterless constructor.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynOpportunity();
            }

            /// <summary>
            /// Wraps an existing entity with the given property descriptors and no column set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynOpportunity(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// Creates an instance whose name is set to PrimaryFieldValue.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynOpportunity(w, PrimaryFieldValue);
            }

            /// <summary>
            /// Creates an instance identified by its primary key.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynOpportunity(w, PrimaryKeyValue);
            }
        }
    }
}
