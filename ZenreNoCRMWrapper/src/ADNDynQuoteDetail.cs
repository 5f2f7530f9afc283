/*
 * Wraps a CRM "quotedetail" record, a line of a quote, following the same pattern as the quote
 * wrapper: a factory that the static constructor creates once, constructors that pass
 * "quotedetail" to ADNDynSalesDetailBase, and a key entry shared by quotedetailid,
 * SetCrmIdProperty and PrimaryKeyGuidValue. It adds a lookup to the parent quote and a read-only
 * state code. FindByQuoteProduct runs a query for the lines of one quote that carry one product.
 * It then walks the results and stops at the first line whose inherited quantity and priceperunit
 * equal the arguments. That line's attributes are copied into this object's own property
 * dictionary, so a successful search turns this object into the matching line.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
    // ////////////////////////////////////////////////////////////////////////
    // ADNDynQuoteDetail: class to manage quote detail entity
    //
    public class ADNDynQuoteDetail : ADNDynSalesDetailBase
    {
        /// <summary>
        /// Creates the factory once and discards it, so any effect of this step lies in the DFactor
        /// constructor that receives "quotedetail".
        /// </summary>
        static ADNDynQuoteDetail() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("quotedetail")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynQuoteDetail); }
            }
            public override string DynTypename
            {
                get { return "quotedetail"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynQuoteDetail();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynQuoteDetail(w, dEntity, wproperties, null);
            }
            /// <summary>
            /// A quote line has no name-based constructor, so PrimaryFieldValue is ignored and an
            /// empty line bound to the wrapper is returned.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynQuoteDetail(w);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)       
            {
                return new ADNDynQuoteDetail(w, PrimaryKeyValue);
            }
        }

        #region Constructors
        public ADNDynQuoteDetail()
            : base()
        {}

        public ADNDynQuoteDetail(CRMWrapperBase w)
            : base(w, "quotedetail")
        {
        }
        public ADNDynQuoteDetail(ResetWrapperHandler fn)
            : base(fn, "quotedetail")
        {
        }

        public ADNDynQuoteDetail(CRMWrapperBase w, Guid CrmId)
            : base(w, "quotedetail", CrmId)
        {
        }
        public ADNDynQuoteDetail(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "quotedetail", CrmId)
        {
        }

        public ADNDynQuoteDetail(CRMWrapperBase w, InternalDynamicEntity e)
            : this(w, e, null, null)
        {
        }
        public ADNDynQuoteDetail(ResetWrapperHandler fn, InternalDynamicEntity e)
            : this(fn, e, null, null)
        {
        }

        public ADNDynQuoteDetail(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "quotedetail", e, prop, s)
        {
        }
        public ADNDynQuoteDetail(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "quotedetail", e, prop, s)
        {
        }
        #endregion Constructors

        [CrmDyn("quotedetail")]
        public Guid quotedetailid
        {
            get { return this.KeyPropertyValue("quotedetailid"); }
            set { this.AddKeyProperty("quotedetailid", value); }
        }
        /// <summary>
        /// Writes the key only when it is missing or differs from crmId, so repeating the same id
        /// leaves the entry untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if(this.dicProperty.ContainsKey("quotedetailid") == false || 
                this.KeyPropertyValue("quotedetailid") != crmId)
                this.quotedetailid = crmId;
        }
        public override Guid PrimaryKeyGuidValue
        {
            get { return quotedetailid; }
            set { quotedetailid = value; }
        }

        /// <summary>
        /// Links the line to its parent quote through a lookup whose target entity is "quote".
        /// </summary>
        [CrmDyn("quotedetail")]
        public Guid quoteid
        {
            get { return this.LookupPropertyValue("quoteid"); }
            set { this.AddLookupProperty("quoteid", "quote", value); }
        }

        /// <summary>
        /// Has no setter, so this value can only arrive with data loaded from CRM.
        /// </summary>
        [CrmDyn("quotedetail")]
        public int quotestatecode
        {
            get { return this.PicklistPropertyIntValue("quotestatecode"); }
        }

        /// <summary>
        /// Returns true when a line of quote quoteID for product prodID has exactly the given
        /// quantity and price, and false when the query returns no rows or no row matches; on false
        /// this object's dictionary is left unchanged. Example: with lines (quantity 2, price
        /// 10.00) and (quantity 5, price 10.00), a call with 5 and 10.00 matches the second line.
        /// Any exception is traced and rethrown.
        /// </summary>
        public bool FindByQuoteProduct(ResetWrapperHandler fn, 
            Guid quoteID, Guid prodID, decimal quantity, decimal price)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynQuoteDetail FindByQuoteProduct BEG quoteID: {0}, prodID: {1}, quantity: {2}, price: {3}",
                    quoteID, prodID, quantity, price),
                    CRMDynTraceSwitch.Sw.Info);

            try
            {
                // The query uses this object's wrapper together with the caller's fn handler.
                GenericDynQueryMultiple<ADNDynQuoteDetail> query =
                    new GenericDynQueryMultiple<ADNDynQuoteDetail>(wrapper, fn, "quotedetail");
                InternalQueryExpression queryExp = new InternalQueryExpression();
                queryExp.EntityName = "quotedetail";

                // All columns are requested so that each returned record carries quantity and
                // priceperunit for the comparison and a full attribute set for copying.
                InternalAllColumns schema = new InternalAllColumns();      // all columns of select

                InternalFilterExpression filter = new InternalFilterExpression();

                // Both conditions are placed in a single filter, one on the parent quote and one
                // on the product.
                InternalConditionExpression quoteCond = new InternalConditionExpression();
                quoteCond.AttributeName = "quoteid";
                quoteCond.Operator = InternalConditionOperator.Equal;
                // Guid.ToString produces the hyphenated 32-digit form, which is the value the
                // condition compares against.
                quoteCond.Values = new string[] { quoteID.ToString() };

                InternalConditionExpression prodCond = new InternalConditionExpression();
                prodCond.AttributeName = "productid";
                prodCond.Operator = InternalConditionOperator.Equal;
                prodCond.Values = new string[] { prodID.ToString() };

                filter.Conditions = new InternalConditionExpression[] { quoteCond, prodCond };

                queryExp.ColumnSet = schema;
                queryExp.Criteria = filter;

                // The number of rows read is checked through query.RetrievedCount, not through the
                // returned collection.
                InternalBusinessEntityCollection iBEC = query.adminRetrieve(queryExp);

                ADNDynQuoteDetail qdExist = null;
                bool found = false;
                if (query.RetrievedCount > 0)
                {
                    // The delegate runs once per returned record. A return value of true moves on
                    // to the next record, so only the first match is used.
                    this.wrapper.Util.ExecForEachDynamicEntity(iBEC,
                        delegate(InternalDynamicEntity de)
                        {
                            // A temporary wrapper is built for each record only to read its typed
                            // quantity and price. The comparison is exact decimal equality, which
                            // ignores scale, so 10.0 equals 10.00 but 10.001 does not.
                            qdExist = new ADNDynQuoteDetail(wrapper, de, null, null);

                            if (qdExist.quantity == quantity &&
                                qdExist.priceperunit == price)
                            {
                                // custom properties dictionary
                                wrapper.FillDicProperties(de, 
                                    null, this.dicProperty);

                                // The captured local is the only way the match leaves the delegate
                                // and reaches the method's return value.
                                found = true;

                                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                        "[V]ADNDynQuoteDetail FindByQuoteProduct found."),
                                        CRMDynTraceSwitch.Sw.Info);

                                return false; // stop exec delegate
                            }
                            return true; // continue
                        } );
                }

                // Still false here when no rows came back or no row matched both quantity and
                // price.
                return found;
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynQuoteDetail FindByQuoteProduct quoteID: {0}, prodID: {1}, ex: {2}",
                        quoteID, prodID, ex),
                        CRMDynTraceSwitch.Sw.Info);

                // A bare throw rethrows the caught exception with its original stack trace after
                // the error has been traced.
                throw;
            }
        }
    }
}
