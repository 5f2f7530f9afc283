/*
 * Wraps the CRM 'account' record as a typed entity on top of the property store it inherits
 * through TELVELORDynCustomer. Each property reads or writes one named attribute through a typed
 * base helper: key, lookup, owner, picklist, string, number, money or boolean. The companion Name,
 * Label and type properties read display data kept under the same attribute. Every constructor
 * forwards the fixed schema name 'account' to the base, together with either a wrapper or a
 * ResetWrapperHandler, and optionally an id, a fetched entity, property descriptors or a column
 * set. The nested Ftor exposes those constructors through DFactor Build overrides, and state
 * changes and name searches are handed to the wrapper's Util object.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// DynEntity for 'account'
    /// </summary>
    public class TELVELORDynAccount : TELVELORDynCustomer
    {
        /// <summary>
        /// Runs once, before the type is first used, and creates one Ftor for 'account'. The
        /// instance is not kept in a variable, so any effect it has comes from inside the DFactor
        /// base constructor.
        /// </summary>
        static TELVELORDynAccount()
        {
            var fAct = new TELVELORDynAccount.Ftor();
        }

        /// <summary>
        /// Return entity schema name (Cannot not set)
        /// </summary>
        public override string SchemaName { get { if (string.IsNullOrEmpty(_SchemaName)) _SchemaName = "account"; return _SchemaName; } set { } }

        /// <summary>
        /// Always returns the Account enum member and reads no stored state, unlike ObjectTypeCode
        /// below, which caches its value in a field.
        /// </summary>
        public override TELVELORTypeCodes ADNTypeCode { get { return TELVELORTypeCodes.Account; } }

        /// <summary>
        /// A stored value of 0 counts as unset and is replaced with the Account enum code on the
        /// first read. The setter discards its argument, so callers cannot change the code.
        /// </summary>
        public override int ObjectTypeCode { get { if (_ObjectTypeCode == 0) _ObjectTypeCode = (int)TELVELORTypeCodes.Account; return _ObjectTypeCode; } set { } }

#pragma warning disable 1591
        /// <summary>
        /// Creates the entity without a wrapper or schema arguments; Ftor.Build() with no arguments
        /// uses this constructor.
        /// </summary>
        public TELVELORDynAccount()
        {
        }
        /// <summary>
        /// The base constructor binds the entity to 'account' first, and only then is wname written
        /// to the name attribute.
        /// </summary>
        public TELVELORDynAccount(CRMWrapperBase w, string wname)
            : base(w, "account")
        {
            this.name = wname;
        }
        /// <summary>
        /// Binds the entity to an existing record id; whatever loading happens is done by the base
        /// constructor.
        /// </summary>
        public TELVELORDynAccount(CRMWrapperBase w, Guid CrmId)
            : base(w, "account", CrmId)
        {
        }
        /// <summary>
        /// Wraps an entity that has already been fetched, passing null for both the property
        /// descriptors and the column set.
        /// </summary>
        public TELVELORDynAccount(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "account", e, null, null)
        {
        }

        public TELVELORDynAccount(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "account", e, prop, s)
        {
        }

        /// <summary>
        /// Works like the wrapper overloads, but takes a ResetWrapperHandler callback in place of a
        /// CRMWrapperBase instance.
        /// </summary>
        public TELVELORDynAccount(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "account", CrmId)
        {
        }
        public TELVELORDynAccount(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "account", e, null, null)
        {
        }

        public TELVELORDynAccount(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "account", e, prop, s)
        {
        }

        // Properties
        [CrmDyn("account")]
        public Guid accountid
        {
            // Primary key of the record, stored as a key-type property under 'accountid'.
            get { return KeyPropertyValue("accountid"); }
            set { AddKeyProperty("accountid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // The id is written only when no 'accountid' entry exists yet or the stored one
            // differs. For example, if the entry already holds crmId, AddKeyProperty is not called
            // again.
            var isSet = (!dicProperty.ContainsKey("accountid") || (KeyPropertyValue("accountid") != crmId));
            if (isSet) accountid = crmId;
        }

        /// <summary>
        /// Routes the generic primary-key accessors to accountid, so reads and writes through
        /// either path touch the same 'accountid' entry.
        /// </summary>
        public override Guid PrimaryKeyGuidValue { get { return accountid; } set { accountid = value; } }

        /// <summary>
        /// 'name' is the primary field. The setter is empty, so the field name cannot be changed.
        /// </summary>
        public override string PrimaryFieldName { get { return "name"; } set { } }
        /// <summary>
        /// Reads and writes go through the name property rather than through a separate store.
        /// </summary>
        public override string PrimaryFieldStringValue { get { return name; } set { name = value; } }


        [CrmDyn("account")]

        public Guid owningbusinessunit
        {
            // Has no presence check, unlike parentaccountid, so what a missing entry returns
            // depends on LookupPropertyValue.
            get { return (LookupPropertyValue("owningbusinessunit")); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }

        [CrmDyn("account")]

        public override Guid ownerid
        {
            // Returns Guid.Empty when ContainsKey reports no 'ownerid' entry. The setter always
            // records the owner as a systemuser.
            get { return (ContainsKey("ownerid") ? OwnerPropertyValue("ownerid") : Guid.Empty); }
            set { AddOwnerProperty("ownerid", "systemuser", value); }
        }

        [CrmDyn("account")]

        public Guid parentaccountid
        {
            // Guarded by dicProperty, so an entity without this attribute yields Guid.Empty. The
            // lookup target is another account.
            get { return (dicProperty.ContainsKey("parentaccountid") ? LookupPropertyValue("parentaccountid") : Guid.Empty); }
            set { AddLookupProperty("parentaccountid", "account", value); }
        }

        [CrmDyn("account")]

        public Guid preferredequipmentid
        {
            get { return (LookupPropertyValue("preferredequipmentid")); }
            set { AddLookupProperty("preferredequipmentid", "equipment", value); }
        }

        /// <summary>
        /// Returns the display name stored with the preferredequipmentid lookup, or String.Empty
        /// when the attribute is absent. It is read-only, because no setter is declared.
        /// </summary>
        public String preferredequipmentidName { get { return (dicProperty.ContainsKey("preferredequipmentid") ? LookupPropertyName("preferredequipmentid") : String.Empty); } }

        [CrmDyn("account")]

        public Guid preferredserviceid
        {
            get { return (LookupPropertyValue("preferredserviceid")); }
            set { AddLookupProperty("preferredserviceid", "service", value); }
        }

        /// <summary>
        /// Follows the same pattern as preferredequipmentidName, but for the service lookup.
        /// </summary>
        public String preferredserviceidName { get { return (dicProperty.ContainsKey("preferredserviceid") ? LookupPropertyName("preferredserviceid") : String.Empty); } }

        [CrmDyn("account")]
        public Guid preferredsystemuserid
        {
            get { return (LookupPropertyValue("preferredsystemuserid")); }
            set { AddLookupProperty("preferredsystemuserid", "systemuser", value); }
        }

        /// <summary>
        /// Follows the same pattern, for the preferred system user lookup.
        /// </summary>
        public String preferredsystemuseridName { get { return (dicProperty.ContainsKey("preferredsystemuserid") ? LookupPropertyName("preferredsystemuserid") : String.Empty); } }

        [CrmDyn("account")]
        public Guid defaultpricelevelid
        {
            // Returns Guid.Empty when ContainsKey finds no 'defaultpricelevelid'. The setter
            // targets the pricelevel entity.
            get { return (ContainsKey("defaultpricelevelid") ? LookupPropertyValue("defaultpricelevelid") : Guid.Empty); }
            set { AddLookupProperty("defaultpricelevelid", "pricelevel", value); }
        }

        /// <summary>
        /// The property name drops the 'id' suffix, but it reads the 'defaultpricelevelid'
        /// attribute.
        /// </summary>
        public String defaultpricelevelName { get { return (dicProperty.ContainsKey("defaultpricelevelid") ? LookupPropertyName("defaultpricelevelid") : String.Empty); } }
        
        [CrmDyn("account")]
        public Int32 paymenttermscode
        {
            // Returns the picklist option as an integer code; the matching text is exposed by
            // paymenttermscodeLabel.
            get { return (PicklistPropertyIntValue("paymenttermscode")); }
            set { AddPicklistProperty("paymenttermscode", value); }
        }
        /// <summary>
        /// Reads the label without a presence check, whereas shippingmethodcodeLabel and
        /// industrycodeLabel call ContainsKey first and return an empty string when the attribute
        /// is absent.
        /// </summary>
        public string paymenttermscodeLabel { get { return (PicklistPropertyLabelValue("paymenttermscode")); } }

        [CrmDyn("account")]
        public Int32 shippingmethodcode
        {
            get { return (PicklistPropertyIntValue("shippingmethodcode")); }
            set { AddPicklistProperty("shippingmethodcode", value); }
        }
        public string shippingmethodcodeLabel { get { return (ContainsKey("shippingmethodcode") ? PicklistPropertyLabelValue("shippingmethodcode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 preferredappointmentdaycode
        {
            get { return (PicklistPropertyIntValue("preferredappointmentdaycode")); }
            set { AddPicklistProperty("preferredappointmentdaycode", value); }
        }
        public string preferredappointmentdaycodeLabel { get { return (PicklistPropertyLabelValue("preferredappointmentdaycode")); } }

        [CrmDyn("account")]
        public Int32 preferredcontactmethodcode
        {
            get { return (PicklistPropertyIntValue("preferredcontactmethodcode")); }
            set { AddPicklistProperty("preferredcontactmethodcode", value); }
        }
        public string preferredcontactmethodcodeLabel { get { return (PicklistPropertyLabelValue("preferredcontactmethodcode")); } }

        [CrmDyn("account")]
        public Int32 industrycode
        {
            get { return (PicklistPropertyIntValue("industrycode")); }
            set { AddPicklistProperty("industrycode", value); }
        }
        public string industrycodeLabel { get { return (ContainsKey("industrycode") ? PicklistPropertyLabelValue("industrycode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 ownershipcode
        {
            get { return (PicklistPropertyIntValue("ownershipcode")); }
            set { AddPicklistProperty("ownershipcode", value); }
        }
        /// <summary>
        /// The property name omits 'code', but it reads the ownershipcode attribute. It returns an
        /// empty string when that attribute is absent.
        /// </summary>
        public string ownershipLabel { get { return (ContainsKey("ownershipcode") ? PicklistPropertyLabelValue("ownershipcode") : string.Empty); } }

        /// <summary>
        /// Entity name used as the lookup target each time primarycontactid is assigned; it
        /// defaults to "contact". Set it before assigning primarycontactid, because the setter
        /// reads it at that moment.
        /// </summary>
        public string DefaultPrimaryContact { get { return _DefaultPrimaryContact; } set { _DefaultPrimaryContact = value; } }
        private string _DefaultPrimaryContact = "contact";


        [CrmDyn("account")]

        /// <summary>
        /// Set or Get the lookup value of the property primarycontactid
        /// </summary>

        public Guid primarycontactid
        {
            // Returns Guid.Empty when dicProperty has no 'primarycontactid' entry.
            get { return (dicProperty.ContainsKey("primarycontactid") ? LookupPropertyValue("primarycontactid") : Guid.Empty); }
            set { AddLookupProperty("primarycontactid", DefaultPrimaryContact, value); }
        }

        /// <summary>
        /// Return the primarycontactid name
        /// </summary>

        public String primarycontactName { get { return (dicProperty.ContainsKey("primarycontactid") ? LookupPropertyName("primarycontactid") : string.Empty); } }

        [CrmDyn("account")]

        /// <summary>
        /// Return the primarycontactid type
        /// </summary>

        public String primarycontacttype
        {
            // Returns an empty string when the attribute is absent; otherwise it returns the type
            // recorded with the lookup entry by LookupPropertyType.
            get { return (dicProperty.ContainsKey("primarycontactid") ? LookupPropertyType("primarycontactid") : string.Empty); }
        }


        [CrmDyn("account")]

        public String accountnumber
        {
            // Has no presence check; the result for a missing attribute depends on
            // StringPropertyValue.
            get { return (StringPropertyValue("accountnumber")); }
            set { AddStringProperty("accountnumber", value); }
        }

        [CrmDyn("account")]

        public String sic
        {
            get { return (StringPropertyValue("sic")); }
            set { AddStringProperty("sic", value); }
        }

        [CrmDyn("account")]

        public Int32 numberofemployees
        {
            // Returns 0 when the attribute is absent, so an unset count and a stored zero read the
            // same through this getter.
            get { return (ContainsKey("numberofemployees") ? NumberPropertyValue("numberofemployees") : 0); }
            set { AddNumberProperty("numberofemployees", value); }
        }

        [CrmDyn("account")]

        /// <summary>
        /// Get or set the value of the credit limit property (omitting specification will use the "Default" currency of the crm user
        /// </summary>

        public Decimal creditlimit
        {
            // Returns 0 when no 'creditlimit' entry exists, so an unset limit and a zero limit
            // cannot be told apart here.
            get { return (ContainsKey("creditlimit") ? MoneyPropertyValue("creditlimit") : 0); }
            set { AddMoneyProperty("creditlimit", value); }
        }

        [CrmDyn("account")]

        /// <summary>
        /// Get the value of the value of the creditlimit property in base currency
        /// </summary>

        public Decimal creditlimit_base
        {
            // Read-only because no setter is declared; it shows a value only when the entity holds
            // a 'creditlimit_base' entry.
            get { return (ContainsKey("creditlimit_base") ? MoneyPropertyValue("creditlimit_base") : 0); }
        }

        [CrmDyn("account")]

        public Boolean creditonhold
        {
            // Has no presence check; what an absent flag returns depends on BooleanPropertyValue.
            get { return (BooleanPropertyValue("creditonhold")); }
            set { AddBooleanProperty("creditonhold", value); }
        }

        [CrmDyn("account")]

        public Decimal marketcap
        {
            get { return (ContainsKey("marketcap") ? MoneyPropertyValue("marketcap") : 0); }
            set { AddMoneyProperty("marketcap", value); }
        }

        [CrmDyn("account")]

        public Decimal marketcap_base
        {
            // Read-only, and returns 0 when the attribute is absent.
            get { return (ContainsKey("marketcap_base") ? MoneyPropertyValue("marketcap_base") : 0); }
        }

        [CrmDyn("account")]

        public Decimal revenue
        {
            get { return (ContainsKey("revenue") ? MoneyPropertyValue("revenue") : 0); }
            set { AddMoneyProperty("revenue", value); }
        }

        [CrmDyn("account")]

        public Decimal revenue_base
        {
            // Read-only, and returns 0 when the attribute is absent.
            get { return (ContainsKey("revenue_base") ? MoneyPropertyValue("revenue_base") : 0); }
        }

        [CrmDyn("account")]
        public Int32 customertypecode
        {
            get { return (PicklistPropertyIntValue("customertypecode")); }
            set { AddPicklistProperty("customertypecode", value); }
        }
        /// <summary>
        /// Like the other guarded labels, returns an empty string instead of calling
        /// PicklistPropertyLabelValue when the attribute is absent.
        /// </summary>
        public string customertypecodeLabel { get { return (ContainsKey("customertypecode") ? PicklistPropertyLabelValue("customertypecode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 customersizecode
        {
            get { return (PicklistPropertyIntValue("customersizecode")); }
            set { AddPicklistProperty("customersizecode", value); }
        }
        public string customersizecodeLabel { get { return (ContainsKey("customersizecode") ? PicklistPropertyLabelValue("customersizecode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 accountcategorycode
        {
            get { return (PicklistPropertyIntValue("accountcategorycode")); }
            set { AddPicklistProperty("accountcategorycode", value); }
        }
        public string accountcategorycodeLabel { get { return (ContainsKey("accountcategorycode") ? PicklistPropertyLabelValue("accountcategorycode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 accountratingcode
        {
            get { return (PicklistPropertyIntValue("accountratingcode")); }
            set { AddPicklistProperty("accountratingcode", value); }
        }
        public string accountratingcodeLabel { get { return (ContainsKey("accountratingcode") ? PicklistPropertyLabelValue("accountratingcode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 accountclassificationcode
        {
            get { return (PicklistPropertyIntValue("accountclassificationcode")); }
            set { AddPicklistProperty("accountclassificationcode", value); }
        }
        public string accountclassificationcodeLabel { get { return (ContainsKey("accountclassificationcode") ? PicklistPropertyLabelValue("accountclassificationcode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 businesstypecode
        {
            get { return (PicklistPropertyIntValue("businesstypecode")); }
            set { AddPicklistProperty("businesstypecode", value); }
        }
        public string businesstypecodeLabel { get { return (ContainsKey("businesstypecode") ? PicklistPropertyLabelValue("businesstypecode") : string.Empty); } }

        [CrmDyn("account")]
        public Int32 territorycode
        {
            get { return (PicklistPropertyIntValue("territorycode")); }
            set { AddPicklistProperty("territorycode", value); }
        }
        public string territorycodeLabel { get { return (ContainsKey("territorycode") ? PicklistPropertyLabelValue("territorycode") : string.Empty); } }

        [CrmDyn("account")]

        public Guid territoryid
        {
            // The lookup targets territory and is read without a presence check, whereas
            // territoryidName does check dicProperty.
            get { return (LookupPropertyValue("territoryid")); }
            set { AddLookupProperty("territoryid", "territory", value); }
        }
        public String territoryidName { get { return (dicProperty.ContainsKey("territoryid") ? LookupPropertyName("territoryid") : String.Empty); } }

        [CrmDyn("account")]

        public String tickersymbol
        {
            get { return (StringPropertyValue("tickersymbol")); }
            set { AddStringProperty("tickersymbol", value); }
        }

        [CrmDyn("account")]

        public String stockexchange
        {
            get { return (StringPropertyValue("stockexchange")); }
            set { AddStringProperty("stockexchange", value); }
        }

        [CrmDyn("account")]

        public String websiteurl
        {
            get { return (StringPropertyValue("websiteurl")); }
            set { AddStringProperty("websiteurl", value); }
        }

        // Enums        
        public enum AccountState
        {
            /// <summary>
            /// State values passed to SetState; the accompanying status code is passed separately
            /// as a plain int.
            /// </summary>
            Active = 0,
            Inactive = 1
        }

        public void SetState(AccountState st, int status, bool isAdmin)
        {
            // Delegates to the wrapper's Util helper with this entity. isAdmin is passed on
            // unchanged, and its effect is decided by that helper.
            wrapper.Util.SetAccountState(this, st, status, isAdmin);
        }

        public static TELVELORDynAccount FindAccountByName(CRMWrapperBase Wrapper, string searchedCompany, bool CreateIfNotFound, ref bool created)
        {
            // Static shortcut to Wrapper.Util.FindAccountByName. Because created is passed by ref,
            // the helper can report back through it, for example when CreateIfNotFound is true.
            return Wrapper.Util.FindAccountByName(searchedCompany, CreateIfNotFound, ref created);
        }
        #pragma warning restore 1591

        /// <summary>
        /// Factory bound to 'account' that maps each DFactor Build overload onto one of this
        /// class's constructors.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("account")
            {
            }

            public override Type DynType
            {
                get { return typeof(TELVELORDynAccount); }
            }

            public override string DynTypename
            {
                get { return "account"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynAccount();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                // Passes null for the column set, so entities built here carry property
                // descriptors but no column set.
                return new TELVELORDynAccount(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // The string becomes the account name through the (wrapper, wname) constructor.
                return new TELVELORDynAccount(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Binds the new entity to an existing account id.
                return new TELVELORDynAccount(w, PrimaryKeyValue);
            }
        }

        /// <summary>
        /// Attribute names of account, for queries.
        /// </summary>
        public static class Property
        {
            /// <summary>
            /// These constants take their values from CrmStr, so they always match whatever CrmStr
            /// defines.
            /// </summary>
            public const string accountid = CrmStr.accountid;
            public const string name = CrmStr.name;
        }
    }
}
