/*
 * Wraps a CRM invoicedetail record as a typed object on top of the shared sales-detail base. It
 * adds the invoice link, the shipped, cancelled and backordered quantities, the price lock and the
 * tracking fields. The constructors bind the object to a CRMWrapperBase or a ResetWrapperHandler
 * and either start it empty, load it by id, or adopt a retrieved InternalDynamicEntity.
 * FindByInvoiceProduct queries the details of one invoice for one product and copies the first one
 * whose quantity and unit price match into this object's own property dictionary. The nested Ftor,
 * created once by the static constructor, supplies the factory methods for "invoicedetail".
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper {
    //--------------------------------------------------------------
	///ADNDynInvoiceDetail
    public class ADNDynInvoiceDetail : ADNDynSalesDetailBase {

        // So that our static constructor is called before any of the 
        // code in this type is executed.
        static ADNDynInvoiceDetail() {
            // Jeff Richter's Canonical Simple Implementation of the Pervasive Factor Pattern
            // see http://msdn.microsoft.com/en-us/magazine/cc163738.aspx
            // MSDN Magazine March 2005
            // see also http://www.wintellect.com/Titles/CLR_via_csharp_second_edition.aspx
            // We only need a single instance of this depicted web service factory class
            // Create the one instance of this type that the PersistenceFactory-derived type needs to use
            new Ftor();
        }

        public ADNDynInvoiceDetail() : base() {
        }
        /// <summary>
        /// Starts a new, empty invoicedetail; no primary field string is taken or filled.
        /// </summary>
        public ADNDynInvoiceDetail(CRMWrapperBase w) : base(w, "invoicedetail") {
        }
        public ADNDynInvoiceDetail(ResetWrapperHandler fn) : base(fn, "invoicedetail") {
        }
        public ADNDynInvoiceDetail(CRMWrapperBase w, Guid CrmId) : 
            base(w, "invoicedetail", CrmId) {
        }
        /// From database with reset handler
        public ADNDynInvoiceDetail(ResetWrapperHandler fn, Guid CrmId) : 
            base(fn, "invoicedetail", CrmId) {
        }

        public ADNDynInvoiceDetail(CRMWrapperBase w, InternalDynamicEntity e) :
            base(w, "invoicedetail", e, null, null) {
        }
        public ADNDynInvoiceDetail(ResetWrapperHandler fn, InternalDynamicEntity e) :
            base(fn, "invoicedetail", e, null, null) {
        }

        public ADNDynInvoiceDetail(CRMWrapperBase w, InternalDynamicEntity e, 
            PropertyDescriptorCollection prop, InternalColumnSet s) : 
            base(w, "invoicedetail", e, prop, s) {
        }
        public ADNDynInvoiceDetail(ResetWrapperHandler fn, InternalDynamicEntity e, 
            PropertyDescriptorCollection prop, InternalColumnSet s) : 
            base(fn, "invoicedetail", e, prop, s) {
        }

        [CrmDyn("invoicedetail")]
        public Guid invoicedetailid {
            get {
                return KeyPropertyValue("invoicedetailid");
            }
            set {
                AddKeyProperty("invoicedetailid", value);
            }
        }
        
        /// <summary>
        /// Writes the id only when none is stored or the stored one differs; an equal id returns
        /// without touching the dictionary.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId) {
            if (dicProperty.ContainsKey("invoicedetailid") && KeyPropertyValue("invoicedetailid") == crmId)
                return;
            invoicedetailid = crmId;
        }        

        public override Guid PrimaryKeyGuidValue {
            get {
                return this.invoicedetailid;
            }
            set {
                this.invoicedetailid = value;
            }
        }
        
        [CrmDyn("invoicedetail")]
        public bool iscopied {
            get {
                return BooleanPropertyValue("iscopied");
            }
            set {
                AddBooleanProperty("iscopied", value);
            }
        }
        
        /// <summary>
        /// Lookup to the parent invoice; the setter records the target entity name "invoice"
        /// together with the GUID.
        /// </summary>
        [CrmDyn("invoicedetail")]
        public Guid invoiceid {
            get {
                return LookupPropertyValue("invoiceid");
            }
            set {
                AddLookupProperty("invoiceid", "invoice", value);
            }
        }
        
        /// <summary>
        /// The quantity fields go through the money helpers and are held as decimal values.
        /// </summary>
        [CrmDyn("invoicedetail")]
        public decimal quantitybackordered {
            get {
                return MoneyPropertyValue("quantitybackordered");
            }
            set {
                AddMoneyProperty("quantitybackordered", value);
            }
        }
        
        [CrmDyn("invoicedetail")]
        public decimal quantitycancelled {
            get {
                return MoneyPropertyValue("quantitycancelled");
            }
            set {
                AddMoneyProperty("quantitycancelled", value);
            }
        }
        
        [CrmDyn("invoicedetail")]
        public decimal quantityshipped {
            get {
                return MoneyPropertyValue("quantityshipped");
            }
            set {
                AddMoneyProperty("quantityshipped", value);
            }
        }
        
        [CrmDyn("invoicedetail")]
        public bool invoiceispricelocked {
            get {
                return BooleanPropertyValue("invoiceispricelocked");
            }
            set {
                AddBooleanProperty("invoiceispricelocked", value);
            }
        }
        
        /// <summary>
        /// Dates travel as strings through DateTimePropertyValue and AddDateTimeProperty, not as
        /// DateTime values.
        /// </summary>
        [CrmDyn("invoicedetail")]
        public string actualdeliveryon {
            get {
                return DateTimePropertyValue("actualdeliveryon");
            }
            set {
                AddDateTimeProperty("actualdeliveryon", value);
            }
        }
        
        [CrmDyn("invoicedetail")]
        public string shippingtrackingnumber {
            get {
                return StringPropertyValue("shippingtrackingnumber");
            }
            set {
                AddStringProperty("shippingtrackingnumber", value);
            }
        }
        /// <summary>
        /// Getter only: the invoice state is read from the record and cannot be set from this
        /// class.
        /// </summary>
        [CrmDyn("invoicedetail")]
        public int invoicestatecode {
            get {
                return PicklistPropertyIntValue("invoicestatecode");
            }
        }
        
        ///
        // the first invoice product found with the desired data...
        //
        public bool FindByInvoiceProduct(ResetWrapperHandler fn, Guid ivID,
            Guid prodID, decimal quantity, decimal price) {
            // Fills this object from the first invoicedetail of invoice ivID whose product is
            // prodID and whose quantity and priceperunit equal the given values, then returns
            // true. When nothing matches, it returns false and leaves this object's properties
            // unchanged. The search runs through a query helper built with fn, while matches are
            // wrapped and filled using this object's wrapper.
            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
	            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
	                "[V]ADNDynInvoiceDetail FindByInvoiceProduct BEG ivID: {0}, prodID: {1}, quantity: {2}, price: {3}", 
	                ivID, prodID, quantity, price), 
	                CRMDynTraceSwitch.Sw.Info);
            try {
                GenericDynQueryMultiple<ADNDynInvoiceDetail> qMul = 
                    new GenericDynQueryMultiple<ADNDynInvoiceDetail>(wrapper, fn,
                    "invoicedetail");
                
                // The query asks for all columns, so each returned row carries the quantity and
                // price needed for the match check below.
                InternalQueryExpression qe = new InternalQueryExpression();
                qe.EntityName = "invoicedetail";
                InternalAllColumns cols = new InternalAllColumns();
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression conditiond = new InternalConditionExpression();
                conditiond.AttributeName = "invoiceid";
                conditiond.Operator = InternalConditionOperator.Equal;
                // The conditions compare against the GUIDs in string form. The server narrows the
                // rows by invoice and product, while quantity and price are checked here in code.
                conditiond.Values = new string[]{ivID.ToString()};
                InternalConditionExpression productCond = new  InternalConditionExpression();
                productCond.AttributeName = "productid";
                productCond.Operator = InternalConditionOperator.Equal;
                productCond.Values = new string[]{prodID.ToString()};
                filter.Conditions = new InternalConditionExpression[] {conditiond, productCond};
                qe.ColumnSet = cols;
                qe.Criteria = filter;
                
                // adminRetrieve sets RetrievedCount on the helper, and that count is checked
                // before iterating.
                InternalBusinessEntityCollection res = qMul.adminRetrieve(qe);
                bool found = false;
                if (qMul.RetrievedCount > 0) {
                    // The delegate's return value drives the loop: true moves on to the next
                    // entity and false stops it. Example: two rows hold the product at price 10,
                    // with quantities 1 and 3. Asking for quantity 3 at price 10 skips the first
                    // row, copies the second and stops.
                    wrapper.Util.ExecForEachDynamicEntity(res, delegate(InternalDynamicEntity de) {
                        ADNDynInvoiceDetail invDet = new ADNDynInvoiceDetail(wrapper, de, null, null);
                        // Decimal equality compares values, so 2.0 and 2.00 match; there is no
                        // tolerance, so 2.001 does not match 2.
                        if (invDet.quantity == quantity && invDet.priceperunit == price) {
                            // Copies the matched entity's attributes into this object's own
                            // dicProperty; invDet is only a temporary object used for the
                            // comparison.
                            wrapper.FillDicProperties(de, null, this.dicProperty);
                            found = true;
                            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                                Trace.WriteLine("[V]ADNDynInvoiceDetail FindByInvoiceProduct found.", 
                                    CRMDynTraceSwitch.Sw.Info);
                            return false; // exit
                        }
                        return true;
                    });
                }
                return found;
            } catch(Exception ex) {
                // Failures are traced with the invoice and product ids and then rethrown
                // unchanged, so callers see the original exception.
                if (CRMDynTraceSwitch.Sw.TraceError) 
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[E]ADNDynInvoiceDetail FindByInvoiceProduct ivID: {0}, prodID: {1}, ex: {2}", 
                        ivID, prodID, ex), CRMDynTraceSwitch.Sw.Info);
                throw;
            }
        }

        /// <summary>
        /// Factory for invoicedetail objects, created by the static constructor. Each Build
        /// overload maps to one of the CRMWrapperBase constructors.
        /// </summary>
        protected class Ftor : DynEntity.DFactor {
            // Our type's static constructor calls this constructor to create
            // the one instance of this type that the store's read-only 
            // Factory property will return to its caller
            // This constructor, registers this factory in the base class's
            // puiblicStaticPropertyDeslist.
            public Ftor() : base("invoicedetail") {}
            
            public override Type DynType { get { return typeof(ADNDynInvoiceDetail); } }
            public override string DynTypename { get { return "invoicedetail"; } }
            public override DynEntity Build() {
                return new ADNDynInvoiceDetail();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, 
                PropertyDescriptorCollection wproperties) {
                return new ADNDynInvoiceDetail(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
                return new ADNDynInvoiceDetail(w);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
                return new ADNDynInvoiceDetail(w, PrimaryKeyValue);
            }
        }
    }
}
