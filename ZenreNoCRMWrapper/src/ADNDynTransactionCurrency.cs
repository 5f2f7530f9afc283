/*
 * Wraps a CRM "transactioncurrency" record as a DynEntity, with typed properties for its name,
 * symbol, ISO code and exchange rate, each kept in the base class's property store under a fixed
 * attribute name. The static constructor creates a Ftor that builds instances from a wrapper plus
 * a name, a Guid or a retrieved entity. Overrides report no owner or business unit attributes and
 * make currencyname the primary field.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynTransactionCurrency : DynEntity
    {
        /// <summary>
        /// Runs once before first use; the Ftor object is discarded, so its effect rests on the
        /// DFactor base constructor, which is given "transactioncurrency".
        /// </summary>
        static ADNDynTransactionCurrency()
        {
            new ADNDynTransactionCurrency.Ftor();
        }

        protected class Ftor : DFactor
        {
            public Ftor()
                : base("transactioncurrency")
            {
            }
            public override Type DynType { get { return typeof(ADNDynTransactionCurrency); } }

            public override String DynTypename { get { return "transactioncurrency"; } }

            public override DynEntity Build()
            {
                return new ADNDynTransactionCurrency();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynTransactionCurrency(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                return new ADNDynTransactionCurrency(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynTransactionCurrency(w, PrimaryKeyValue);
            }
        }

        /// <summary>
        /// All five flag overrides here return false, unlike ADNDynList, which returns true for
        /// HasOwningBusinessUnitProperty.
        /// </summary>
        public override bool HasOwnerProperty { get { return false; } }

        public override bool HasOwninguser { get { return false; } }

        public override bool HasBusinessUnitProperty { get { return false; } }
        public override bool HasOwningBusinessUnitProperty { get { return false; } }

        public override bool OwningbusinessunitAsUniqueIdentifier { get { return false; } }

        public ADNDynTransactionCurrency()
            : base()
        {
        }

        public ADNDynTransactionCurrency(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "transactioncurrency")
        {
            // A non-empty name becomes currencyname, the primary field; an empty string leaves it
            // unset, and null is passed on to the setter.
            if (PrimaryFiedlValue != String.Empty)
                this.currencyname = PrimaryFiedlValue;
        }

        public ADNDynTransactionCurrency(CRMWrapperBase w, System.Guid CrmId)
            : base(w, "transactioncurrency", CrmId)
        {
        }

        public ADNDynTransactionCurrency(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "transactioncurrency", e, null, null)
        {
        }

        public ADNDynTransactionCurrency(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "transactioncurrency", e, prop, s)
        {
        }

        public ADNDynTransactionCurrency(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "transactioncurrency")
        {
            if (PrimaryFiedlValue != String.Empty)
                this.currencyname = PrimaryFiedlValue;
        }

        public ADNDynTransactionCurrency(ResetWrapperHandler fn, System.Guid CrmId)
            : base(fn, "transactioncurrency", CrmId)
        {
        }

        public ADNDynTransactionCurrency(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "transactioncurrency", e, null, null)
        {
        }

        public ADNDynTransactionCurrency(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "transactioncurrency", e, prop, s)
        {
        }

        [CrmDyn("transactioncurrency")]
        public Guid transactioncurrencyid
        {
            get
            {
                return KeyPropertyValue("transactioncurrencyid");
            }
            set
            {
                AddKeyProperty("transactioncurrencyid", value);
            }
        }

        /// <summary>
        /// Writes the key only when it is missing or different, so repeated calls with the same id
        /// leave the property store unchanged.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (dicProperty.ContainsKey("transactioncurrencyid") == false 
                || KeyPropertyValue("transactioncurrencyid") != crmId)
                this.transactioncurrencyid = crmId;
        }

        /// <summary>
        /// The setter ignores its value, so the primary field name always stays "currencyname".
        /// </summary>
        public override String PrimaryFieldName { get { return "currencyname"; } set { } }
        /// <summary>
        /// Reads and writes go straight to currencyname, so setting the primary field value renames
        /// the currency.
        /// </summary>
        public override String PrimaryFieldStringValue { get { return currencyname; } set { currencyname = value; } }

        /// <summary>
        /// Maps the generic primary key onto transactioncurrencyid in both directions.
        /// </summary>
        public override System.Guid PrimaryKeyGuidValue
        {
            get { return transactioncurrencyid; }
            set { transactioncurrencyid = value; }
        }
        [CrmDyn("transactioncurrency")]
        public string currencyname
        {
            get
            {
                return StringPropertyValue("currencyname");
            }
            set
            {
                AddStringProperty("currencyname", value);
            }
        }
        [CrmDyn("transactioncurrency")]
        public string currencysymbol
        {
            get
            {
                return StringPropertyValue("currencysymbol");
            }
            set
            {
                AddStringProperty("currencysymbol", value);
            }

        }
        [CrmDyn("transactioncurrency")]
        public string isocurrencycode
        {
            get
            {
                return StringPropertyValue("isocurrencycode");
            }
            set
            {
                AddStringProperty("isocurrencycode", value);
            }

        }
        /// <summary>
        /// Stored through the plain decimal accessors, unlike ADNDynList.cost, which uses the money
        /// accessors.
        /// </summary>
        [CrmDyn("transactioncurrency")]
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
    }
}
