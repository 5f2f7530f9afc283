/*
 * Wraps a CRM "contract" record as a typed DynEntity whose properties read and write named fields
 * through the base class's typed accessors: string, number, date-as-string, picklist, lookup,
 * customer, money, boolean and owner. Instances are created around either a CRMWrapperBase or a
 * ResetWrapperHandler delegate. In each case the instance can be new with a title, bound to an
 * existing id, or built from an InternalDynamicEntity with optional property descriptors and a
 * column set. The nested Ftor ties the entity name "contract" to this class and builds instances
 * through the same constructors. Customer-type fields take their entity type from a default name
 * that must be chosen before the setter runs.
 */
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynContract : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance is made or a static member is used, and creates one
        /// Ftor for "contract". The instance is not stored here, so anything it does comes from the
        /// DFactor base constructor.
        /// </summary>
        static TELVELORDynContract()
        {
            new Ftor();
        }


        /// <summary>
        /// Declares that contracts carry an owningbusinessunit field, which matches the
        /// owningbusinessunit property further down.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty { get { return true; } }

        /// <summary>
        /// Parameterless form used by Ftor.Build(), giving an instance with no wrapper and no field
        /// values.
        /// </summary>
        public TELVELORDynContract() { }

        #region Constructor with Wrapper
        /// <summary>
        /// Creates a new contract through the wrapper. Only a non-empty title is stored, so with ""
        /// the title field is left unset. A null title is not equal to string.Empty and is passed
        /// on to the title setter.
        /// </summary>
        public TELVELORDynContract(CRMWrapperBase w, string contractTitle)
            : base(w, "contract")
        {
            if (contractTitle != string.Empty)
            {
                this.title = contractTitle;
            }
        }

        /// <summary>
        /// Constructeur de liaison avec record crm existant dans le contexte indiqué dans le wrapper
        /// </summary>
        /// <param name="w"></param>
        public TELVELORDynContract(CRMWrapperBase w, Guid CrmId)
            : base(w, "contract", CrmId)
        {
        }
        /// <summary>
        /// Constructeur automatique à partir d'une dynamic entity
        /// </summary>
        /// <param name="w"></param>
        /// <param name="e"></param>
        public TELVELORDynContract(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "contract", e, null, null)
        {
        }
        /// <summary>
        /// Same as the two-argument form, but the caller's property descriptors and column set are
        /// passed to the base. Ftor uses this form with a null column set.
        /// </summary>
        public TELVELORDynContract(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "contract", e, prop, s)
        {
        }
        #endregion

        #region Constructor with delegate
        /// <summary>
        /// Delegate counterpart of the wrapper constructor: the ResetWrapperHandler goes to the
        /// base instead of a CRMWrapperBase, with the same empty-title rule.
        /// </summary>
        public TELVELORDynContract(ResetWrapperHandler fn, string contractTitle)
            : base(fn, "contract")
        {
            if (contractTitle != string.Empty)
            {
                this.title = contractTitle;
            }
        }

        /// <summary>
        /// Constructeur de liaison avec record crm existant dans le contexte indiqué dans le wrapper
        /// </summary>
        /// <param name="fn"></param>
        public TELVELORDynContract(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "contract", CrmId)
        {
        }
        /// <summary>
        /// Constructeur automatique à partir d'une dynamic entity
        /// </summary>
        /// <param name="fn"></param>
        /// <param name="e"></param>
        public TELVELORDynContract(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "contract", e, null, null)
        {
        }
        /// <summary>
        /// Delegate counterpart of the four-argument wrapper constructor.
        /// </summary>
        public TELVELORDynContract(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "contract", e, prop, s)
        {
        }
        #endregion

        #region Enumeration
        /// <summary>
        /// Values for allotmenttypecode. They are explicit and not in declaration order (Case 1,
        /// CoverageDates 3, Time 2), so compare by casting the int; for example
        /// (ContractAllotmentTypeCode)3 is CoverageDates.
        /// </summary>
        public enum ContractAllotmentTypeCode
        {
            Case = 1,
            /// <summary>3 : CoverageDates</summary>
            CoverageDates = 3,
                /// <summary>2 : Time</summary>
            Time = 2
        }
        #endregion

        #region CRM properties
        /// <summary>
        /// Record key, stored through the base key accessors. PrimaryKeyGuidValue and
        /// SetCrmIdProperty both route through this property.
        /// </summary>
        [CrmDyn("contract")]
        public Guid contractid
        {
            get { return this.KeyPropertyValue("contractid"); }
            set { AddKeyProperty("contractid", value); }
        }

        /// <summary>
        /// méthode d'override pour le setteur spécifique de la clé
        /// </summary>
        /// <param name="crmId"></param>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Writes the key only when none is stored yet or the stored one differs, so binding
            // the same id twice does not call AddKeyProperty again.
            if (!dicProperty.ContainsKey("contractid") || this.KeyPropertyValue("contractid") != crmId)
            {
                this.contractid = crmId;
            }
        }

        #region primary field overriding
        /// <summary>
        /// Primary Field Name overriding
        /// </summary>
        public override string PrimaryFieldName
        {
            // The name is fixed to "title"; the empty setter drops any assignment.
            get { return "title"; }
            set { }
        }
        /// <summary>
        /// Primary Field Value overriding
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            // Both reads and writes go through the title property, so PrimaryFieldStringValue and
            // title always agree.
            get { return this.title; }
            set { this.title = value; }
        }
        /// <summary>
        /// Primary Key Value overriding
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            // Delegates to contractid so that generic code which only knows PrimaryKeyGuidValue
            // reaches the contract key.
            get { return this.contractid; }
            set { this.contractid = value; }
        }
        #endregion

        #region string properties
        /// <summary>
        /// Champ title
        /// </summary>
        [CrmDyn("contract")]
        public string title
        {
            get { return this.StringPropertyValue("title"); }
            set { AddStringProperty("title", value); }
        }


        [CrmDyn("contract")]
        public string contractlanguage
        {
            get { return this.StringPropertyValue("contractlanguage"); }
            set { AddStringProperty("contractlanguage", value); }
        }


        [CrmDyn("contract")]
        public string contractnumber
        {
            get { return this.StringPropertyValue("contractnumber"); }
            set { AddStringProperty("contractnumber", value); }
        }


        [CrmDyn("contract")]
        public string effectivitycalendar
        {
            get
            {
                // Returns "" when the field is absent instead of calling StringPropertyValue.
                // Title, contractlanguage, contractnumber and contracttemplateabbreviation call it
                // with no such check.
                if (ContainsKey("effectivitycalendar"))
                {
                    return StringPropertyValue("effectivitycalendar");
                }
                else return string.Empty;
            }
            set { AddStringProperty("effectivitycalendar", value); }
        }


        [CrmDyn("contract")]
        public string contracttemplateabbreviation
        {
            get { return this.StringPropertyValue("contracttemplateabbreviation"); }
            set { AddStringProperty("contracttemplateabbreviation", value); }
        }
        #endregion

        #region int properties
        [CrmDyn("contract")]
        public Int32 duration
        {
            get
            {
                // An absent duration reads as 0, so 0 does not tell an unset field apart from a
                // stored zero.
                if (ContainsKey("duration"))
                {
                    return NumberPropertyValue("duration");
                }
                else return 0;
            }
            set { AddNumberProperty("duration", value); }
        }

        #endregion

        #region datetime properties
        /// <summary>
        /// Champ activeon
        /// </summary>
        [CrmDyn("contract")]
        public String activeon
        {
            // Dates are exposed as strings, both from DateTimePropertyValue and into
            // AddDateTimeProperty. An absent field reads as "", and the same pattern holds for
            // expireson, cancelon, billingstarton and billingendon.
            get
            {
                if (ContainsKey("activeon"))
                {
                    return DateTimePropertyValue("activeon");
                }
                else return string.Empty;
            }
            set { AddDateTimeProperty("activeon", value); }
        }

        /// <summary>
        /// Champ expireson
        /// </summary>
        [CrmDyn("contract")]
        public String expireson
        {
            get
            {
                if (ContainsKey("expireson"))
                {
                    return DateTimePropertyValue("expireson");
                }
                else return string.Empty;
            }
            set { AddDateTimeProperty("expireson", value); }
        }


        [CrmDyn("contract")]
        public String cancelon
        {
            get
            {
                if (ContainsKey("cancelon"))
                {
                    return DateTimePropertyValue("cancelon");
                }
                else return string.Empty;
            }
            set { AddDateTimeProperty("cancelon", value); }
        }


        [CrmDyn("contract")]
        public String billingstarton
        {
            get
            {
                if (ContainsKey("billingstarton"))
                {
                    return DateTimePropertyValue("billingstarton");
                }
                else return string.Empty;
            }
            set { AddDateTimeProperty("billingstarton", value); }
        }

        [CrmDyn("contract")]
        public String billingendon
        {
            get
            {
                if (ContainsKey("billingendon"))
                {
                    return DateTimePropertyValue("billingendon");
                }
                else return string.Empty;
            }
            set { AddDateTimeProperty("billingendon", value); }
        }
        #endregion

        #region picklist properties
        /// <summary>
        /// Holds the numeric option value. The Label companion below reads the text of the same
        /// field, and the same int/label pairing is used for contractservicelevelcode and
        /// billingfrequencycode.
        /// </summary>
        [CrmDyn("contract")]
        public int allotmenttypecode
        {
            get { return this.PicklistPropertyIntValue("allotmenttypecode"); }
            set { AddPicklistProperty("allotmenttypecode", value); }
        }
        /// <summary>
        /// Read-only text for the stored allotmenttypecode option; writing goes only through the
        /// int property.
        /// </summary>
        public string allotmenttypecodeLabel
        {
            get { return this.PicklistPropertyLabelValue("allotmenttypecode"); }
        }

        [CrmDyn("contract")]
        public int contractservicelevelcode
        {
            get { return this.PicklistPropertyIntValue("contractservicelevelcode"); }
            set { AddPicklistProperty("contractservicelevelcode", value); }
        }
        public string contractservicelevelcodeLabel
        {
            get { return this.PicklistPropertyLabelValue("contractservicelevelcode"); }
        }


        [CrmDyn("contract")]
        public int billingfrequencycode
        {
            get { return this.PicklistPropertyIntValue("billingfrequencycode"); }
            set { AddPicklistProperty("billingfrequencycode", value); }
        }
        public string billingfrequencycodeLabel
        {
            get { return this.PicklistPropertyLabelValue("billingfrequencycode"); }
        }
        #endregion

        #region lookup properties
        /// <summary>
        /// Champ originatingcontract
        /// </summary>
        [CrmDyn("contract")]
        public Guid originatingcontract
        {
            get
            {
                // An absent lookup reads as Guid.Empty instead of reaching LookupPropertyValue.
                // The lookup guards below follow the same pattern.
                if (ContainsKey("originatingcontract"))
                {
                    return LookupPropertyValue("originatingcontract");
                }
                else return Guid.Empty;
            }
            // The second argument names the lookup's target entity; here it is another contract
            // record.
            set { AddLookupProperty("originatingcontract", "contract", value); }
        }
        /// <summary>
        /// Name of the referenced record, or "" when the lookup is not stored.
        /// </summary>
        public string originatingcontractName
        {
            get
            {
                if (ContainsKey("originatingcontract"))
                {
                    return LookupPropertyName("originatingcontract");
                }
                else return string.Empty;
            }
        }


        /// <summary>
        /// Champ Serviceaddress
        /// </summary>
        [CrmDyn("contract")]
        public Guid serviceaddress
        {
            get
            {
                if (ContainsKey("serviceaddress"))
                {
                    return LookupPropertyValue("serviceaddress");
                }
                else return Guid.Empty;
            }
            // Both serviceaddress and billtoaddress point at customeraddress records.
            set { AddLookupProperty("serviceaddress", "customeraddress", value); }
        }
        public string serviceaddressName
        {
            get
            {
                if (ContainsKey("serviceaddress"))
                {
                    return LookupPropertyName("serviceaddress");
                }
                else return string.Empty;
            }
        }


        /// <summary>
        /// Champ billtoaddress
        /// </summary>
        [CrmDyn("contract")]
        public Guid billtoaddress
        {
            get
            {
                if (ContainsKey("billtoaddress"))
                {
                    return LookupPropertyValue("billtoaddress");
                }
                else return Guid.Empty;
            }
            set { AddLookupProperty("billtoaddress", "customeraddress", value); }
        }
        public string billtoaddressName
        {
            get
            {
                if (ContainsKey("billtoaddress"))
                {
                    return LookupPropertyName("billtoaddress");
                }
                else return string.Empty;
            }
        }


        [CrmDyn("contract")]
        public Guid contracttemplateid
        {
            get
            {
                if (ContainsKey("contracttemplateid"))
                {
                    return LookupPropertyValue("contracttemplateid");
                }
                else return Guid.Empty;
            }
            set { AddLookupProperty("contracttemplateid", "contracttemplate", value); }
        }
        /// <summary>
        /// Reads the display name of the contracttemplateid lookup. It has no field of its own and
        /// no setter.
        /// </summary>
        [CrmDyn("contract")]
        public string contracttemplateName
        {
            get
            {
                if (ContainsKey("contracttemplateid"))
                {
                    return LookupPropertyName("contracttemplateid");
                }
                else return string.Empty;
            }
        }
        #endregion

        #region customer properties
        /// <summary>
        /// Champ Customerid
        /// </summary>
        [CrmDyn("contract")]
        public Guid customerid
        {
            // Reads the customer id with no ContainsKey check, unlike billingcustomerid.
            get { return this.CustomerPropertyValue("customerid"); }
            // The entity type stored with the id is whatever DefaultCustomerName holds at the
            // moment of assignment. To store a contact, set DefaultCustomerName to "contact"
            // first, or use SetContactCustomerid.
            set { AddCustomerProperty("customerid", DefaultCustomerName, value); }
        }
        /// <summary>
        /// type de customerid (account, contact)
        /// </summary>
        public String customerType
        {
            get { return CustomerPropertyType("customerid"); }
        }

        /// <summary>
        /// Starts as "account", so a bare customerid assignment is typed as an account.
        /// </summary>
        private string _DefaultCustomerName = "account";
        public string DefaultCustomerName
        {
            get { return _DefaultCustomerName; }
            set
            {
                // Only "account" and "contact" are accepted. Any other value, null included,
                // leaves the previous default in place; for example, setting "lead" after
                // "contact" keeps "contact".
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultCustomerName = value;
                        break;
                }
            }
        }
        /// <summary>
        /// méthode d'initialisation contactid pour customerid
        /// </summary>
        /// <param name="contactid"></param>
        public void SetContactCustomerid(Guid contactid)
        {
            // Types the id as a contact regardless of DefaultCustomerName and leaves that default
            // unchanged.
            AddCustomerProperty("customerid", "contact", contactid);
        }


        [CrmDyn("contract")]
        public Guid billingcustomerid
        {
            get
            {
                // An absent billing customer reads as Guid.Empty.
                if (ContainsKey("billingcustomerid"))
                {
                    return this.CustomerPropertyValue("billingcustomerid");
                }
                return Guid.Empty;
            }
            // Typed from DefaultBillingCustomerName, which is kept apart from DefaultCustomerName,
            // so the two customer fields can use different defaults.
            set { AddCustomerProperty("billingcustomerid", DefaultBillingCustomerName, value); }
        }
        /// <summary>
        /// type de billingcustomerid (account, contact)
        /// </summary>
        public String BillingCustomerType
        {
            get
            {
                // Returns "" when no billing customer is stored, instead of asking the base for a
                // type.
                if (ContainsKey("billingcustomerid"))
                {
                    return CustomerPropertyType("billingcustomerid");
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Starts as "account" and follows the same account-or-contact rule as DefaultCustomerName.
        /// </summary>
        private string _DefaultBillingCustomerName = "account";
        public string DefaultBillingCustomerName
        {
            get { return _DefaultBillingCustomerName; }
            set
            {
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultBillingCustomerName = value;
                        break;
                }
            }
        }
        /// <summary>
        /// méthode d'initialisation contactid pour billingcustomerid
        /// </summary>
        /// <param name="contactid"></param>
        public void SetBillingContactCustomerid(Guid contactid)
        {
            // Stores a contact-typed billing customer, bypassing DefaultBillingCustomerName
            // without changing it.
            AddCustomerProperty("billingcustomerid", "contact", contactid);
        }
        #endregion




        [CrmDyn("contract")]
        public decimal exchangerate
        {
            get { return this.DecimalPropertyValue("exchangerate"); }
            set { AddDecimalProperty("exchangerate", value); }
        }


        //transactioncurrencyid lookup
        [CrmDyn("contract")]
        public Guid transactioncurrencyid
        {
            get { return this.LookupPropertyValue("transactioncurrencyid"); }
            // Lookup to a transactioncurrency record; its display name is read through
            // transactioncurrencyName.
            set { AddLookupProperty("transactioncurrencyid", "transactioncurrency", value); }
        }
        public string transactioncurrencyName
        {
            get { return this.LookupPropertyName("transactioncurrencyid"); }
        }


        [CrmDyn("contract")]
        public decimal netprice
        {
            get { return this.MoneyPropertyValue("netprice"); }
            set { AddMoneyProperty("netprice", value); }
        }


        /// <summary>
        /// The _base money fields have only getters, so this class gives no way to write them.
        /// </summary>
        [CrmDyn("contract")]
        public decimal netprice_base
        {
            get { return this.MoneyPropertyValue("netprice_base"); }
        }


        [CrmDyn("contract")]
        public decimal totalprice
        {
            get { return this.MoneyPropertyValue("totalprice"); }
            set { AddMoneyProperty("totalprice", value); }
        }


        [CrmDyn("contract")]
        public decimal totalprice_base
        {
            get { return this.MoneyPropertyValue("totalprice_base"); }
        }


        [CrmDyn("contract")]
        public decimal totaldiscount
        {
            get { return this.MoneyPropertyValue("totaldiscount"); }
            set { AddMoneyProperty("totaldiscount", value); }
        }


        [CrmDyn("contract")]
        public decimal totaldiscount_base
        {
            get { return this.MoneyPropertyValue("totaldiscount_base"); }
        }


        [CrmDyn("contract")]
        public bool usediscountaspercentage
        {
            get { return this.BooleanPropertyValue("usediscountaspercentage"); }
            set { AddBooleanProperty("usediscountaspercentage", value); }
        }



        /// <summary>
        /// Lookup to a businessunit record, matching HasOwningBusinessUnitProperty returning true.
        /// </summary>
        [CrmDyn("contract")]
        public Guid owningbusinessunit
        {
            get
            {
                return this.LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }
        public string owningbusinessunitName { get { return this.LookupPropertyName("owningbusinessunit"); } }

        /// <summary>
        /// Champ OwnerId
        /// </summary>
        [CrmDyn("contract")]
        public override Guid ownerid
        {
            get
            {
                // Overrides the base owner property; an absent owner reads as Guid.Empty.
                if (ContainsKey("ownerid"))
                {
                    return OwnerPropertyValue("ownerid");
                }
                else return Guid.Empty;
            }
            // The owner is always written with the systemuser type; this setter has no path for
            // other owner types.
            set { AddOwnerProperty("ownerid", "systemuser", value); }
        }
        #endregion

        #region Class Ftor
        /// <summary>
        /// Class Ftor
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            /// <summary>
            /// Passes "contract" to DFactor, the same name that DynTypename returns.
            /// </summary>
            public Ftor() : base("contract") { }

            public override Type DynType
            {
                get { return typeof(TELVELORDynContract); }
            }

            public override string DynTypename
            {
                get { return "contract"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynContract();
            }

            /// <summary>
            /// Builds from a fetched dynamic entity with the given descriptors and a null column
            /// set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new TELVELORDynContract(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Treats the string as the title, so the wrapper constructor's empty-title rule
                // applies.
                return new TELVELORDynContract(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Binds to an existing contract by its key.
                return new TELVELORDynContract(w, PrimaryKeyValue);
            }
        }
        #endregion
    }
}
