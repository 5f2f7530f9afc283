using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Shared base for quote, order and invoice lines. The entity name comes from the caller, and
    /// every attribute below is tagged for quotedetail, invoicedetail and salesorderdetail alike.
    /// </summary>
    public class ADNDynSalesDetailBase : DynEntity
    {
        /// <summary>
        /// Line items report no primary field, and this class does not override PrimaryFieldName or
        /// PrimaryFieldStringValue.
        /// </summary>
        public override bool HasPrimaryField
        {
            get { return false; }
        }

        /// <summary>
        /// Ownership is carried by owninguser and owningbusinessunit below as plain unique
        /// identifiers, not by an ownerid. These flags and those two properties have to change
        /// together.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }

        public override bool HasOwninguser
        {
            get { return true; }
        }
        
        /// <summary>
        /// No businessunit attribute. Only owningbusinessunit is exposed.
        /// </summary>
        public override bool HasBusinessUnitProperty
        {
            get
            {
                return false;
            }
        }

        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        /// <summary>
        /// Matches owningbusinessunit below, which uses the UniqueIdentifier accessors instead of a
        /// lookup. Turning this off while keeping those accessors, or the reverse, leaves the two
        /// disagreeing.
        /// </summary>
        public override bool OwningbusinessunitAsUniqueIdentifier
        {
            get { return true;}
        }

        /// <summary>
        /// Takes no entity name, unlike every other constructor here.
        /// </summary>
        public ADNDynSalesDetailBase()
            : base()
        {

        }

        /// <summary>
        /// The caller names the line entity. The properties below are tagged only for the three
        /// sales detail entities.
        /// </summary>
        public ADNDynSalesDetailBase(CRMWrapperBase w, string entityName)
            : base(w, entityName)
        {

        }
        /// <summary>
        /// The ResetWrapperHandler overloads mirror the CRMWrapperBase ones one for one.
        /// </summary>
        public ADNDynSalesDetailBase(ResetWrapperHandler fn, string entityName)
            : base(fn, entityName)
        {

        }

        public ADNDynSalesDetailBase(CRMWrapperBase w, string entityName, Guid CrmId)
            : base(w, entityName, CrmId)
        {
        }
        public ADNDynSalesDetailBase(ResetWrapperHandler fn, string entityName, Guid CrmId)
            : base(fn, entityName, CrmId)
        {

        }

        /// <summary>
        /// Wraps a record that is already loaded. prop and s are handed to the base as given.
        /// </summary>
        public ADNDynSalesDetailBase(CRMWrapperBase w, string entName, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, entName, e, prop, s)
        {

        }

        public ADNDynSalesDetailBase(ResetWrapperHandler fn, string entName, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, entName, e, prop, s)
        {

        }

        public ADNDynSalesDetailBase(CRMWrapperBase w, string entName, InternalDynamicEntity e)
            : base(w, entName, e) { }

        public ADNDynSalesDetailBase(ResetWrapperHandler fn, string entName, InternalDynamicEntity e)
            : base(fn, entName, e) { }


        /// <summary>
        /// Number of the line item in the record for quotes. Type: Integer MinValue: 0 MaxValue: 2147483647 Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public int lineitemnumber
        {
            get
            {
                return NumberPropertyValue("lineitemnumber");
            }
            set
            {
                AddNumberProperty("lineitemnumber", value);
            }
        }

        /// <summary>
        /// Projected delivery date for this product or service line item. Type: DateTime
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public string requestdeliveryby
        {

            // Dates travel as strings in both directions. Unlike the opportunity dates, this
            // getter has no presence check, so an absent value reads as whatever
            // DateTimePropertyValue gives for a missing key.
            get
            {
                return DateTimePropertyValue("requestdeliveryby");
            }
            set
            {
                AddDateTimeProperty("requestdeliveryby", value);
            }
        }

        /// <summary>
        /// Exchange rate for the currency associated with the entity with respect to the base currency. Type: Decimal
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal exchangerate
        {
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
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public Guid transactioncurrencyid
        {
            // Lookup to transactioncurrency. transactioncurrencyName reads the display name stored
            // with it.
            get
            {
                return LookupPropertyValue("transactioncurrencyid");
            }
            set
            {
                AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
            }
        }

        public string transactioncurrencyName
        {
            get
            {
                return LookupPropertyName("transactioncurrencyid");
            }
        }


        /// <summary>
        /// Type a description for the line item Type: String Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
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
        /// Select whether the price for the product or service is overridden during quote line item creation. Type: Boolean
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        public bool ispriceoverridden
        {
            // Only stores the flag. This class does not change priceperunit when the flag changes.
            get
            {
                return BooleanPropertyValue("ispriceoverridden");
            }
            set
            {
                AddBooleanProperty("ispriceoverridden", value);
            }
        }


        /// <summary>
        /// Select whether the selected product or service is overridden in the quote line item. Type: Boolean
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public bool isproductoverridden
        {
            get
            {
                return BooleanPropertyValue("isproductoverridden");
            }
            set
            {
                AddBooleanProperty("isproductoverridden", value);
            }
        }


        /// <summary>
        /// Type a description for the quote line item. Type: String  Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        public string productdescription
        {
            get
            {
                return StringPropertyValue("productdescription");
            }
            set
            {
                AddStringProperty("productdescription", value);
            }
        }


        /// <summary>
        /// Select the user responsible for sales for this quote line item. Type: EntityName: systemuser
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public Guid salesrepid
        {
            // Lookup to systemuser. salesrepName gives its stored display name.
            get
            {
                return LookupPropertyValue("salesrepid");
            }
            set
            {
                AddLookupProperty("salesrepid", "systemuser", value);
            }
        }

        public string salesrepName
        {
            get
            {
                return LookupPropertyName("salesrepid");
            }
        }

        /// <summary>
        /// Choose the product associated with this quote line item. Type: EntityName: product
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public Guid productid
        {
            // Lookup to product. productName gives its stored display name.
            get
            {
                return LookupPropertyValue("productid");
            }
            set
            {
                AddLookupProperty("productid", "product", value);
            }
        }

        public string productName
        {
            get
            {
                return LookupPropertyName("productid");
            }
        }

        /// <summary>
        /// Choose the unit for the product or service associated with the quote line item. Type: EntityName: uom
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        public Guid uomid
        {
            // Lookup to uom. uomName gives its stored display name.
            get
            {
                return LookupPropertyValue("uomid");
            }
            set
            {
                AddLookupProperty("uomid", "uom", value);
            }
        }

        public string uomName
        {
            get
            {
                return LookupPropertyName("uomid");
            }
        }
        /// <summary>
        /// Type the number of units of the product or service to be included in the quote line item. Type: Decimal
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal quantity
        {
            // Decimal, so fractional quantities such as 2.5 pass through unchanged.
            get
            {
                return DecimalPropertyValue("quantity");
            }
            set
            {
                AddDecimalProperty("quantity", value);
            }
        }

        /// <summary>
        /// Pricing error code for the quote detail activity, in relation to pricing configuration. Type: Picklist
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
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

        public string pricingerrorcodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("pricingerrorcode");
            }
        }



        /// <summary>
        /// Shows the price as calculated for the product on the quote line item, in the default currency. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal baseamount
        {
            // baseamount has a setter and baseamount_base does not, so only the
            // transaction-currency value can be written.
            get
            {
                return MoneyPropertyValue("baseamount");
            }
            set
            {
                AddMoneyProperty("baseamount", value);
            }
        }


        /// <summary>
        /// Shows the price as calculated for the product line item in the default currency. If currency is not used, shows the product price. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        public decimal baseamount_base
        {

            // Read-only here, like every _base property in this class.
            get
            {
                return MoneyPropertyValue("baseamount_base");
            }
        }



        /// <summary>
        /// Shows the total amount due in the quote line item, in quote currency. Calculated as price per unit times quantity, less line item discount. Read-only. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        public decimal extendedamount
        {
            // The setter only stores the value. Nothing in this class recomputes it from
            // priceperunit, quantity or the discounts. By the rule in the summary, 3 units at
            // 10.00 with a 5.00 manual discount give 25.00.
            get
            {
                return MoneyPropertyValue("extendedamount");
            }
            set
            {
                AddMoneyProperty("extendedamount", value);
            }
        }

        /// <summary>
        /// Shows the total amount due in the quote line item, in the default currency. Calculated as price per unit times quantity, less line item discount. If currency is not used, shows the product price . Read-only. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public decimal extendedamount_base
        {

            get
            {
                return MoneyPropertyValue("extendedamount_base");
            }
        }


        /// <summary>
        /// Type a discount for the quote line item, in quote currency. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        public decimal manualdiscountamount
        {
            // A money amount, not a percentage. A value of 10 means 10 units of the line currency
            // off.
            get
            {
                return MoneyPropertyValue("manualdiscountamount");
            }
            set
            {
                AddMoneyProperty("manualdiscountamount", value);
            }
        }


        /// <summary>
        /// Type a discount for the quote line item, in the default currency. If currency is not used, discount is in the product currency .  Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        public decimal manualdiscountamount_base
        {

            get
            {
                return MoneyPropertyValue("manualdiscountamount_base");
            }
        }



        /// <summary>
        /// Shows the total automatic volume discount for the quote line item, in quote currency. This is the difference between Price per Unit multiplied by Quantity, and the value in the Total column. Type: Money
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal volumediscountamount
        {
            // By the summary's rule, 4 units at 25.00 with a total of 90.00 leave 10.00 here. The
            // setter stores whatever is given and checks it against nothing.
            get
            {
                return MoneyPropertyValue("volumediscountamount");
            }
            set
            {
                AddMoneyProperty("volumediscountamount", value);
            }
        }

        /// <summary>
        /// Shows the total automatic volume discount for the quote line item, in the default currency. If currency is not used, discount is in the product currency. This is the difference between Price per Unit multiplied by Quantity, and the value in the Total column. Type: Money
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal volumediscountamount_base
        {

            get
            {
                return MoneyPropertyValue("volumediscountamount_base");
            }
        }


        /// <summary>
        /// Shows the price per unit of the product or service associated with the quote line item, in quote currency. If no product has been selected, type a price. If the price list associated with the quote has pricing set at the line item level, this field is populated with the price. If quote is part of an accelerated quote, this field is defaulted from the product selected in the Accelerated Quote. If a default price isn't specified for a single line item quote, this field is populated with the product price. Type: Money
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal priceperunit
        {
            // Stored through AddMoneyProperty like the other amounts, in the line's transaction
            // currency.
            get
            {
                return MoneyPropertyValue("priceperunit");
            }
            set
            {
                AddMoneyProperty("priceperunit", value);
            }
        }

        /// <summary>
        /// Shows the price per unit of the product or service associated with the quote line item, in default currency. If currency is not used, price is in product currency. If no product has been selected, type a price. If the price list associated with the quote has pricing set at the line item level, this field is populated with the price. If quote is part of an accelerated quote, this field is defaulted from the product selected in the Accelerated Quote. If a default price isn't specified for a single line item quote, this field is populated with the product price. Type: Money
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public decimal priceperunit_base
        {

            get
            {
                return MoneyPropertyValue("priceperunit_base");
            }
        }


        /// <summary>
        /// Type the tax amount for the quote line item, in quote currency. Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public decimal tax
        {
            // A money amount for the line, not a tax rate.
            get
            {
                return MoneyPropertyValue("tax");
            }
            set
            {
                AddMoneyProperty("tax", value);
            }
        }


        /// <summary>
        /// Type the tax amount for the quote line item, in the default currency. If currency is not used, tax amount is in the product currency .  Type: Money  Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public decimal tax_base
        {

            get
            {
                return MoneyPropertyValue("tax_base");
            }
        }

        /// <summary>
        /// Unique identifier of the user who owns the entity. Type: Uniqueidentifier Nullable: False
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public Guid owninguser
        {
            // Stored as a plain unique identifier, not an owner lookup, to match HasOwnerProperty
            // false and HasOwninguser true.
            get
            {
                return UniqueIdentifierPropertyValue("owninguser");
            }
            set
            {
                AddUniqueIdentifierProperty("owninguser", value);
            }
        }

        /// <summary>
        /// Unique identifier for business unit that owns the entity. Type: Uniqueidentifier Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public Guid owningbusinessunit
        {
            // The UniqueIdentifier accessors here match OwningbusinessunitAsUniqueIdentifier.
            // Opportunity reads the same attribute as a lookup.
            get
            {
                return UniqueIdentifierPropertyValue("owningbusinessunit");
            }
            set
            {
                AddUniqueIdentifierProperty("owningbusinessunit", value);
            }
        }

        /// <summary>
        /// Type the first line of the shipping address for the quote line item. Type: String  Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public string shipto_line1
        {
            get
            {
                return StringPropertyValue("shipto_line1");
            }
            set
            {
                AddStringProperty("shipto_line1", value);
            }
        }

        /// <summary>
        /// Type the second line of the shipping address for the quote line item. Type: String Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public string shipto_line2
        {
            get
            {
                return StringPropertyValue("shipto_line2");
            }
            set
            {
                AddStringProperty("shipto_line2", value);
            }
        }
        /// <summary>
        /// Type the third line of the shipping address for the quote line item. Type: String  Nullable: True
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        public string shipto_line3
        {
            get
            {
                return StringPropertyValue("shipto_line3");
            }
            set
            {
                AddStringProperty("shipto_line3", value);
            }
        }

        /// <summary>
        /// Type the shipping city for the quote line item. Type: String Nullable: True
        /// </summary>

        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public string shipto_city
        {
            get
            {
                return StringPropertyValue("shipto_city");
            }
            set
            {
                AddStringProperty("shipto_city", value);
            }
        }

        /// <summary>
        /// Type the state or province of the quote line item shipping address. Type: String Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        public string shipto_county
        {
            // shipto_county and shipto_stateorprovince are separate attributes, and neither is
            // filled from the other.
            get
            {
                return StringPropertyValue("shipto_county");
            }
            set
            {
                AddStringProperty("shipto_county", value);
            }
        }
        /// <summary>
        /// Type the shipping country or region for the quote line item. Type: String Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public string shipto_country
        {
            get
            {
                return StringPropertyValue("shipto_country");
            }
            set
            {
                AddStringProperty("shipto_country", value);
            }
        }

        /// <summary>
        /// Type the zip code or postal code of the quote line item shipping address. Type: String Nullable: True
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("quotedetail")]
        public string shipto_postalcode
        {
            get
            {
                return StringPropertyValue("shipto_postalcode");
            }
            set
            {
                AddStringProperty("shipto_postalcode", value);
            }
        }

        /// <summary>
        /// Type the fax number associated with the shipping address of the quote line item. Type: String  Nullable: True
        /// </summary>

        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public string shipto_fax
        {
            get
            {
                return StringPropertyValue("shipto_fax");
            }
            set
            {
                AddStringProperty("shipto_fax", value);
            }
        }

        /// <summary>
        /// Type the phone number associated with the shipping address of the quote line item. Type: String Nullable: True
        /// </summary>
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        public string shipto_telephone
        {
            get
            {
                return StringPropertyValue("shipto_telephone");
            }
            set
            {
                AddStringProperty("shipto_telephone", value);
            }
        }

        /// <summary>
        /// Type the descriptive name for the shipping address associated with the quote line item, such as "Corporate Office" or "Field Office". Type: String  Nullable: True
        /// </summary>

        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public string shipto_name
        {
            get
            {
                return StringPropertyValue("shipto_name");
            }
            set
            {
                AddStringProperty("shipto_name", value);
            }
        }

        /// <summary>
        /// Type the state or province of the shipping address associated with the quote line item. Type: String Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        public string shipto_stateorprovince
        {
            get
            {
                return StringPropertyValue("shipto_stateorprovince");
            }
            set
            {
                AddStringProperty("shipto_stateorprovince", value);
            }
        }

        /// <summary>
        /// Type the name of the main contact at the account's site to whom the quote line item should be sent. Type: String Nullable: True
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public string shipto_contactname
        {
            get
            {
                return StringPropertyValue("shipto_contactname");
            }
            set
            {
                AddStringProperty("shipto_contactname", value);
            }
        }

        /// <summary>
        /// Select the freight terms for the quote line item to make sure shipping orders are processed correctly. Type: Picklist Nullable: True
        /// </summary>
        [CrmDyn("invoicedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("quotedetail")]
        public int shipto_freighttermscode
        {
            get
            {
                // Picklist code as an int. Its label comes from shipto_freighttermscodeLabel.
                return PicklistPropertyIntValue("shipto_freighttermscode");
            }
            set
            {
                AddPicklistProperty("shipto_freighttermscode", value);
            }
        }

        /// <summary>
        /// Reads the label without checking whether a code is stored.
        /// </summary>
        public string shipto_freighttermscodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("shipto_freighttermscode");
            }
        }


        /// <summary>
        /// Select whether the customer wants to pick up the product or service instead of having it shipped. If Will Call is selected, any shipping address fields in the quote line item are cleared. Type: Boolean
        /// </summary>
        [CrmDyn("quotedetail")]
        [CrmDyn("salesorderdetail")]
        [CrmDyn("invoicedetail")]
        public bool willcall
        {
            // Storing true only records the flag. The shipping fields above keep whatever values
            // were added to this object.
            get
            {
                return BooleanPropertyValue("willcall");
            }
            set
            {
                AddBooleanProperty("willcall", value);
            }
        }
    }
}
