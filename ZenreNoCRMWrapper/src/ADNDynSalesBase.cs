/*
 * Holds the fields shared by the quote, invoice and sales order entities; the CrmDyn attributes on
 * each property name those three entities. Every property is a thin accessor over inherited typed
 * helpers keyed by CRM attribute name, so reads and writes go to the entity's property dictionary.
 * The _base money fields and label properties have no setters and only expose loaded data. The
 * primary field is fixed to "name". Customer handling is spread over several members: the
 * customerid setter takes its target entity type from DefaultCustomerName, SetContactCustomerid
 * forces a contact, and RetrieveCustomer reads the stored customer type to load the matching
 * account, contact or lead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
    // ////////////////////////////////////////////////////////////////////////
    // ADNDynSalesBase: class to manage sales base entity
    //
    public class ADNDynSalesBase : DynEntity
    {
        /// <summary>
        /// Always true for these sales entities, so every derived class reports an owning business
        /// unit attribute.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        /// <summary>
        /// Target entity type used by the customerid setter; it starts as "account" and can only be
        /// changed to "account" or "contact" through DefaultCustomerName.
        /// </summary>
        string _DefaultCustomerName = "account";

        #region Constructors
        public ADNDynSalesBase()
            : base()
        {
        }

        public ADNDynSalesBase(CRMWrapperBase w, string entity)
            : base(w, entity)
        {
        }

        public ADNDynSalesBase(CRMWrapperBase w, string entity, Guid CrmId)
            : base(w, entity, CrmId)
        {
        }

        /// <summary>
        /// Builds the object from an already retrieved dynamic entity; prop and s are passed
        /// through to DynEntity unchanged.
        /// </summary>
        public ADNDynSalesBase(CRMWrapperBase w, string entName, InternalDynamicEntity e,
            PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, entName, e, prop, s)
        {
        }

        public ADNDynSalesBase(ResetWrapperHandler fn, string entity)
            : base(fn, entity)
        {
        }

        public ADNDynSalesBase(ResetWrapperHandler fn, string entity, Guid CrmId)
            : base(fn, entity, CrmId)
        {
        }

        public ADNDynSalesBase(ResetWrapperHandler fn, string entName, InternalDynamicEntity e,
            PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, entName, e, prop, s)
        {
        }
        #endregion Constructors

        /// <summary>
        /// The primary field name is fixed, and the setter discards any value assigned to it.
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "name"; }
            set { return; }
        }

        /// <summary>
        /// Maps the generic primary field value onto the name member, so derived constructors that
        /// set name also set the primary field.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The three CrmDyn attributes mark the property as present on all three sales entities,
        /// the same pattern as every mapped property below.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public decimal exchangerate
        {
            get { return this.DecimalPropertyValue("exchangerate"); }
            set { this.AddDecimalProperty("exchangerate", value); }
        }

        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public Guid transactioncurrencyid
        {
            get { return this.LookupPropertyValue("transactioncurrencyid"); }
            set { this.AddLookupProperty("transactioncurrencyid", "transactioncurrency", value); }
        }
        /// <summary>
        /// Reads the display name stored with the transactioncurrencyid lookup, not its Guid.
        /// </summary>
        public string transactioncurrencyName
        {
            get { return this.LookupPropertyName("transactioncurrencyid"); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string description
        {
            get { return this.StringPropertyValue("description"); }
            set { this.AddStringProperty("description", value); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public bool willcall
        {
            get { return this.BooleanPropertyValue("willcall"); }
            set { this.AddBooleanProperty("willcall", value); }
        }

        /// <summary>
        /// Picklists are stored and set as integer option values; the matching Label property reads
        /// the text for the stored value.
        /// </summary>
        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public int freighttermscode
        {
            get { return this.PicklistPropertyIntValue("freighttermscode"); }
            set { this.AddPicklistProperty("freighttermscode", value); }
        }
        public string freighttermscodeLabel
        {
            get { return this.PicklistPropertyLabelValue("freighttermscode"); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public int paymenttermscode
        {
            get { return this.PicklistPropertyIntValue("paymenttermscode"); }
            set { this.AddPicklistProperty("paymenttermscode", value); }
        }
        public string paymenttermscodeLabel
        {
            get { return this.PicklistPropertyLabelValue("paymenttermscode"); }
        }

        /// <summary>
        /// Has a setter like the other picklists, even though it is read through the same integer
        /// accessor.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public int pricingerrorcode
        {
            get { return this.PicklistPropertyIntValue("pricingerrorcode"); }
            set { this.AddPicklistProperty("pricingerrorcode", value); }
        }
        public string pricingerrorcodeLabel
        {
            get { return this.PicklistPropertyLabelValue("pricingerrorcode"); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public int shippingmethodcode
        {
            get { return this.PicklistPropertyIntValue("shippingmethodcode"); }
            set { this.AddPicklistProperty("shippingmethodcode", value); }
        }
        public string shippingmethodcodeLabel
        {
            get { return this.PicklistPropertyLabelValue("shippingmethodcode"); }
        }

        /// <summary>
        /// Money fields go through the Money helpers, while rates and percentages use the Decimal
        /// helpers.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public decimal discountamount
        {
            get { return this.MoneyPropertyValue("discountamount"); }
            set { this.AddMoneyProperty("discountamount", value); }
        }
        /// <summary>
        /// The _base variants have no setter, so they only hold values loaded from CRM.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public decimal discountamount_base
        {
            get { return this.MoneyPropertyValue("discountamount_base"); }
        }

        /// <summary>
        /// A percentage, so it uses the plain decimal helpers rather than the money ones.
        /// </summary>
        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public decimal discountpercentage
        {
            get { return this.DecimalPropertyValue("discountpercentage"); }
            set { this.AddDecimalProperty("discountpercentage", value); }
        }

        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal freightamount
        {
            get { return this.MoneyPropertyValue("freightamount"); }
            set { this.AddMoneyProperty("freightamount", value); }
        }
        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal freightamount_base
        {
            get { return this.MoneyPropertyValue("freightamount_base"); }
        }

        /// <summary>
        /// Total amount of the document; set like the other money fields, with a read-only _base
        /// twin below.
        /// </summary>
        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public decimal totalamount
        {
            get { return this.MoneyPropertyValue("totalamount"); }
            set { this.AddMoneyProperty("totalamount", value); }
        }
        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal totalamount_base
        {
            get { return this.MoneyPropertyValue("totalamount_base"); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public decimal totalamountlessfreight
        {
            get { return this.MoneyPropertyValue("totalamountlessfreight"); }
            set { this.AddMoneyProperty("totalamountlessfreight", value); }
        }
        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal totalamountlessfreight_base
        {
            get { return this.MoneyPropertyValue("totalamountlessfreight_base"); }
        }

        /// <summary>
        /// Discount totals follow the same money pattern: a settable value plus a read-only _base
        /// twin.
        /// </summary>
        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal totaldiscountamount
        {
            get { return this.MoneyPropertyValue("totaldiscountamount"); }
            set { this.AddMoneyProperty("totaldiscountamount", value); }
        }
        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public decimal totaldiscountamount_base
        {
            get { return this.MoneyPropertyValue("totaldiscountamount_base"); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public decimal totallineitemamount
        {
            get { return this.MoneyPropertyValue("totallineitemamount"); }
            set { this.AddMoneyProperty("totallineitemamount", value); }
        }
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public decimal totallineitemamount_base
        {
            get { return this.MoneyPropertyValue("totallineitemamount_base"); }
        }

        [CrmDyn("invoice"), CrmDyn("quote"), CrmDyn("salesorder")]
        public decimal totallineitemdiscountamount
        {
            get { return this.MoneyPropertyValue("totallineitemdiscountamount"); }
            set { this.AddMoneyProperty("totallineitemdiscountamount", value); }
        }
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public decimal totallineitemdiscountamount_base
        {
            get { return this.MoneyPropertyValue("totallineitemdiscountamount_base"); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public decimal totaltax
        {
            get { return this.MoneyPropertyValue("totaltax"); }
            set { this.AddMoneyProperty("totaltax", value); }
        }
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public decimal totaltax_base
        {
            get { return this.MoneyPropertyValue("totaltax_base"); }
        }

        /// <summary>
        /// Lookup whose target entity is "opportunity", shared by all three sales entities.
        /// </summary>
        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public Guid opportunityid
        {
            get { return this.LookupPropertyValue("opportunityid"); }
            set { this.AddLookupProperty("opportunityid", "opportunity", value); }
        }

        /// <summary>
        /// Lookup whose target entity is "pricelevel"; pricelevelName below reads its display name.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public Guid pricelevelid
        {
            get { return this.LookupPropertyValue("pricelevelid"); }
            set { this.AddLookupProperty("pricelevelid", "pricelevel", value); }
        }
        /// <summary>
        /// Returns String.Empty when the entry is absent, so LookupPropertyName is only called on
        /// an existing lookup.
        /// </summary>
        public string pricelevelName
        {
            get { 
                if(ContainsKey("pricelevelid"))
                    return this.LookupPropertyName("pricelevelid");
                return String.Empty;
            }
        }

        /// <summary>
        /// The setter ignores anything other than the exact, case-sensitive strings "account" and
        /// "contact". Example: "Contact" or "lead" leaves the value as it was. A change affects
        /// only later assignments to customerid, not one already stored.
        /// </summary>
        public string DefaultCustomerName
        {
            get { return _DefaultCustomerName; }
            set { 
                if(value == "account" || value == "contact")
                    _DefaultCustomerName = value;
            }
        }

        /// <summary>
        /// The entity type is taken from DefaultCustomerName at the moment of assignment, so
        /// DefaultCustomerName must be set first. Example: setting DefaultCustomerName to "contact"
        /// and then customerid to G stores G as a contact customer.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public Guid customerid
        {
            get { return this.CustomerPropertyValue("customerid"); }
            set { this.AddCustomerProperty("customerid", DefaultCustomerName, value); }
        }
        /// <summary>
        /// Returns the entity type recorded on the customerid entry; RetrieveCustomer chooses which
        /// record to load from this value.
        /// </summary>
        public string customerType
        {
            get { return this.CustomerPropertyType("customerid"); }
        }
        /// <summary>
        /// Stores the customer as a contact without consulting or changing DefaultCustomerName.
        /// </summary>
        public void SetContactCustomerid(Guid contactid)
        {
            AddCustomerProperty("customerid", "contact", contactid);
        }

        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public Guid campaignid
        {
            // Returns Guid.Empty when no campaign is set, so the lookup helper is only called on
            // an existing entry.
            get { return (ContainsKey("campaignid") == true )? LookupPropertyValue("campaignid") : Guid.Empty; }
            set { this.AddLookupProperty("campaignid", "campaign", value); }
        }
        /// <summary>
        /// Returns String.Empty when the campaign lookup is absent.
        /// </summary>
        public string campaignName
        {
            get {
                if (ContainsKey("campaignid"))
                    return this.LookupPropertyName("campaignid");
                return String.Empty;
            }
        }

        /// <summary>
        /// The bill-to address fields are all plain strings with no validation or length checks
        /// here.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public string billto_line1
        {
            get { return StringPropertyValue("billto_line1"); }
            set { this.AddStringProperty("billto_line1", value); }
        }

        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public string billto_line2
        {
            get { return StringPropertyValue("billto_line2"); }
            set { this.AddStringProperty("billto_line2", value); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public string billto_line3
        {
            get { return StringPropertyValue("billto_line3"); }
            set { this.AddStringProperty("billto_line3", value); }
        }

        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public string billto_city
        {
            get { return StringPropertyValue("billto_city"); }
            set { this.AddStringProperty("billto_city", value); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public string billto_county
        {
            get { return StringPropertyValue("billto_county"); }
            set { this.AddStringProperty("billto_county", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string billto_country
        {
            get { return StringPropertyValue("billto_country"); }
            set { this.AddStringProperty("billto_country", value); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public string billto_postalcode
        {
            get { return StringPropertyValue("billto_postalcode"); }
            set { this.AddStringProperty("billto_postalcode", value); }
        }

        [CrmDyn("quote"), CrmDyn("salesorder"), CrmDyn("invoice")]
        public string billto_fax
        {
            get { return StringPropertyValue("billto_fax"); }
            set { this.AddStringProperty("billto_fax", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string billto_telephone
        {
            get { return StringPropertyValue("billto_telephone"); }
            set { this.AddStringProperty("billto_telephone", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string billto_name
        {
            get { return StringPropertyValue("billto_name"); }
            set { this.AddStringProperty("billto_name", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string billto_stateorprovince
        {
            get { return StringPropertyValue("billto_stateorprovince"); }
            set { this.AddStringProperty("billto_stateorprovince", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string billto_contactname
        {
            get { return StringPropertyValue("billto_contactname"); }
            set { this.AddStringProperty("billto_contactname", value); }
        }

        /// <summary>
        /// The ship-to fields mirror the bill-to fields one for one.
        /// </summary>
        [CrmDyn("quote"), CrmDyn("invoice"), CrmDyn("salesorder")]
        public string shipto_line1
        {
            get { return StringPropertyValue("shipto_line1"); }
            set { this.AddStringProperty("shipto_line1", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string shipto_line2
        {
            get { return StringPropertyValue("shipto_line2"); }
            set { this.AddStringProperty("shipto_line2", value); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public string shipto_line3
        {
            get { return StringPropertyValue("shipto_line3"); }
            set { this.AddStringProperty("shipto_line3", value); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public string shipto_city
        {
            get { return StringPropertyValue("shipto_city"); }
            set { this.AddStringProperty("shipto_city", value); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public string shipto_county
        {
            get { return StringPropertyValue("shipto_county"); }
            set { this.AddStringProperty("shipto_county", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string shipto_country
        {
            get { return StringPropertyValue("shipto_country"); }
            set { this.AddStringProperty("shipto_country", value); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public string shipto_postalcode
        {
            get { return StringPropertyValue("shipto_postalcode"); }
            set { this.AddStringProperty("shipto_postalcode", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string shipto_fax
        {
            get { return StringPropertyValue("shipto_fax"); }
            set { this.AddStringProperty("shipto_fax", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string shipto_telephone
        {
            get { return StringPropertyValue("shipto_telephone"); }
            set { this.AddStringProperty("shipto_telephone", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("invoice"), CrmDyn("quote")]
        public string shipto_name
        {
            get { return StringPropertyValue("shipto_name"); }
            set { this.AddStringProperty("shipto_name", value); }
        }

        [CrmDyn("salesorder"), CrmDyn("quote"), CrmDyn("invoice")]
        public string shipto_stateorprovince
        {
            get { return StringPropertyValue("shipto_stateorprovince"); }
            set { this.AddStringProperty("shipto_stateorprovince", value); }
        }

        [CrmDyn("invoice"), CrmDyn("salesorder"), CrmDyn("quote")]
        public string shipto_contactname
        {
            get { return StringPropertyValue("shipto_contactname"); }
            set { this.AddStringProperty("shipto_contactname", value); }
        }

        /// <summary>
        /// Reads the display name of the owningbusinessunit lookup entry directly; the Guid
        /// property itself is declared by the derived entity.
        /// </summary>
        public string owningbusinessunitName
        {
            get { return this.LookupPropertyName("owningbusinessunit"); }
        }

        /// <summary>
        /// Loads the full customer record named by customerid and customerType and returns it as a
        /// TELVELORDynCustomer. Each recognised type builds its wrapper with this object's wrapper
        /// and the customer Guid, calls adminRetrieve, traces, and returns the object. Exceptions
        /// from adminRetrieve are not caught and propagate. Any other customerType gives null.
        /// </summary>
        public TELVELORDynCustomer RetrieveCustomer()
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynSalesBase RetrieveCustomer BEG Entity: {0}, customerid: {1}",
                    customerType, customerid),
                    CRMDynTraceSwitch.Sw.Info);

            // The switch compares strings exactly and is case-sensitive. Example: "Account"
            // matches no case, so null is returned.
            switch (customerType)
            {
                case "account":
                    {
                        // customerid is read again here, so the Guid comes from the current
                        // dictionary entry.
                        TELVELORDynAccount account = new TELVELORDynAccount(wrapper, customerid);
                        account.adminRetrieve();
                        if (account != null)
                        {
							if (CRMDynTraceSwitch.Sw.TraceVerbose)
								Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
									"[V]ADNDynSalesBase RetrieveCustomer found account: {0}-{1}",
									account.name, account.accountid),
									CRMDynTraceSwitch.Sw.Info);

							return account;
                        }                            
               
                        break;
                    }
                case "contact":
                    {
                        // Same steps as the account branch, with contact fields used in the trace
                        // message.
                        TELVELORDynContact contact = new TELVELORDynContact(wrapper, customerid);
                        contact.adminRetrieve();
                        if (contact != null)
                        {
							if (CRMDynTraceSwitch.Sw.TraceVerbose)
								Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
									"[V]ADNDynSalesBase RetrieveCustomer found contact: {0}-{1}",
									contact.lastname, contact.contactid),
									CRMDynTraceSwitch.Sw.Info);

							return contact;
                        }

                        break;
                    }
                case "lead":
                    {
                        // DefaultCustomerName never accepts "lead", so this branch serves customer
                        // entries whose type was set by other means, such as data loaded from CRM.
                        ADNDynLead lead = new ADNDynLead(wrapper, customerid);
                        lead.adminRetrieve();
                        if (lead != null)
                        {
							if (CRMDynTraceSwitch.Sw.TraceVerbose)
								Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
									"[V]ADNDynSalesBase RetrieveCustomer found lead: {0}-{1}",
									lead.lastname, lead.leadid),
									CRMDynTraceSwitch.Sw.Info);

							return lead;
                        }

                        break;
                    }
            }
            // Reached for a customerType that is empty or matches none of "account", "contact" and
            // "lead".
            return null;
        }

    }
}
