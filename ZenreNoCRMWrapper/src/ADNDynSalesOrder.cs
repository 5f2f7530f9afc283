/*
 * Wraps a CRM salesorder record as a typed object on top of the shared sales base, covering order
 * dates, priority, submit status, business unit and owner. Beyond attribute access, it drives the
 * order's lifecycle through wrapper.Util: fulfil, cancel, submit, set active with a pending
 * status, and convert to an invoice. It creates the order together with its child entities in one
 * compound call. It also builds emails to the order's customer, either from scratch or from a
 * template, choosing the customer by the inherited customerType and customerid and linking each
 * mail back to the order through salesorderid. The nested Ftor, created once by the static
 * constructor, supplies the factory methods for "salesorder".
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper {
    //--------------------------------------------------------------
	///ADNDynSalesOrder
    public class ADNDynSalesOrder : ADNDynSalesBase {

        // So that our static constructor is called before any of the 
        // code in this type is executed.
        static ADNDynSalesOrder() {
            // Jeff Richter's Canonical Simple Implementation of the Pervasive Factor Pattern
            // see http://msdn.microsoft.com/en-us/magazine/cc163738.aspx
            // MSDN Magazine March 2005
            // see also http://www.wintellect.com/Titles/CLR_via_csharp_second_edition.aspx
            // We only need a single instance of this depicted web service factory class
            // Create the one instance of this type that the PersistenceFactory-derived type needs to use
            new Ftor();
        }

        public ADNDynSalesOrder() : base() {
        }

        /// Create from scratch
        public ADNDynSalesOrder(CRMWrapperBase w, string PrimaryFiedlValue) : 
           base(w, "salesorder") {
           // Sets name unconditionally, so an empty string is stored as an empty name rather than
           // skipped.
           name = PrimaryFiedlValue;
        }
        
        /// From database
        public ADNDynSalesOrder(CRMWrapperBase w, Guid CrmId) : base(w, "salesorder", CrmId) {
        }

        public ADNDynSalesOrder(CRMWrapperBase w, InternalDynamicEntity e) : base(w, "salesorder", e, null, null) {
        }

        public ADNDynSalesOrder(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, 
            InternalColumnSet s) : base(w, "salesorder", e, prop, s) {
        }

        /// Create from scratch with reset handler
        public ADNDynSalesOrder(ResetWrapperHandler fn, string PrimaryFiedlValue) : 
           base(fn, "salesorder") {
           name = PrimaryFiedlValue;
        }
        
        /// From database with reset handler
        public ADNDynSalesOrder(ResetWrapperHandler fn, Guid CrmId) : base(fn, "salesorder", CrmId) {
        }

        /// From database with reset handler
        public ADNDynSalesOrder(ResetWrapperHandler fn, InternalDynamicEntity e) : base(fn, "salesorder", e, null, null) {
        }

        /// From database with reset handler
        public ADNDynSalesOrder(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, 
            InternalColumnSet s) : base(fn, "salesorder", e, prop, s) {
        }

        [CrmDyn("salesorder")]
        public Guid salesorderid {
            get {
                return KeyPropertyValue("salesorderid");
            }
            set {
                AddKeyProperty("salesorderid", value);
            }
        }
        
        /// <summary>
        /// Rewrites salesorderid only when it is missing or differs from crmId, so repeated calls
        /// with the same id leave the dictionary as it is.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId) {
            if (dicProperty.ContainsKey("salesorderid") && KeyPropertyValue("salesorderid") == crmId)
                return;
            salesorderid = crmId;
        }        

        /// <summary>
        /// Gives generic base-class code access to salesorderid as the entity's key.
        /// </summary>
        public override Guid PrimaryKeyGuidValue {
            get {
                return this.salesorderid;
            }
            set {
                this.salesorderid = value;
            }
        }
        

        [CrmDyn("salesorder")]
        public int prioritycode {
            get {
                return PicklistPropertyIntValue("prioritycode");
            }
            set {
                AddPicklistProperty("prioritycode", value);
            }
        }
        /// <summary>
        /// Checks for the key first and returns an empty string when no priority is stored, so the
        /// label lookup runs only on an attribute that exists.
        /// </summary>
        public string prioritycodeLabel {
            get {
                if(this.ContainsKey("prioritycode")) {
                    return PicklistPropertyLabelValue("prioritycode");
                } else {
                    return string.Empty;
                }
                
            }
        }
        
        /// <summary>
        /// The date getters in this class return an empty string when the attribute is absent,
        /// instead of reading a missing key.
        /// </summary>
        [CrmDyn("salesorder")]
        public string requestdeliveryby {
            get {
                if (ContainsKey("requestdeliveryby"))
                    return DateTimePropertyValue("requestdeliveryby");
                return string.Empty;
            }
            set {
                AddDateTimeProperty("requestdeliveryby", value);
            }
        }
        // note!: if the field is empty return CRMUtil.minDateTime
        public DateTime requestdeliverybyLocalDate {
            // Uses CRMUtil.minDateTime as the marker for "no date", so callers compare against it
            // rather than checking for null. When a value is present, DateTimePropertyDate is
            // called with true.
            get {
                if (ContainsKey("requestdeliveryby"))
                    return DateTimePropertyDate("requestdeliveryby", true);
                return CRMUtil.minDateTime;
            }
        }
        
        [CrmDyn("salesorder")]
        public string datefulfilled {
            get {
                if (ContainsKey("datefulfilled"))
                    return DateTimePropertyValue("datefulfilled");
                return string.Empty;
            }
            set {
                AddDateTimeProperty("datefulfilled", value);
            }
        }
        // note!: if the field is empty return CRMUtil.minDateTime
        public DateTime datefulfilledLocalDate {
            get {
                if (ContainsKey("datefulfilled"))
                    return DateTimePropertyDate("datefulfilled", true);
                return CRMUtil.minDateTime;
            }
        }
        
        [CrmDyn("salesorder")]
        public string submitdate {
            get {
                if (ContainsKey("submitdate"))
                    return DateTimePropertyValue("submitdate");
                return string.Empty;
            }
            set {
                AddDateTimeProperty("submitdate", value);
            }
        }
        [CrmDyn("salesorder")]
        public bool ispricelocked {
            get {
                return BooleanPropertyValue("ispricelocked");
            }
            set {
                AddBooleanProperty("ispricelocked", value);
            }
        }
        
        [CrmDyn("salesorder")]
        public string ordernumber {
            get {
                return StringPropertyValue("ordernumber");
            }
            set {
                AddStringProperty("ordernumber", value);
            }
        }
        
        /// <summary>
        /// A plain integer attribute read and written through the number helpers, kept separate
        /// from the text held in submitstatusdescription.
        /// </summary>
        [CrmDyn("salesorder")]
        public int submitstatus {
            get {
                return NumberPropertyValue("submitstatus");
            }
            set {
                AddNumberProperty("submitstatus", value);
            }
        }
        
        [CrmDyn("salesorder")]
        public string submitstatusdescription {
            get {
                return StringPropertyValue("submitstatusdescription");
            }
            set {
                AddStringProperty("submitstatusdescription", value);
            }
        }
        
        /// <summary>
        /// Lookup to the owning business unit; the setter records the target entity name
        /// "businessunit".
        /// </summary>
        [CrmDyn("salesorder")]
        public Guid owningbusinessunit {
            get {
                return LookupPropertyValue("owningbusinessunit");
            }
            set {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }
        
        /// <summary>
        /// Overrides the base owner. The getter yields Guid.Empty when no owner is stored, and the
        /// setter always records the owner as a systemuser.
        /// </summary>
        [CrmDyn("salesorder")]
        public override Guid ownerid {
            get {
                if (ContainsKey("ownerid"))
                    return OwnerPropertyValue("ownerid");
                return Guid.Empty;
            }
            set {
                AddOwnerProperty("ownerid", "systemuser", value);
            }
        }
        

        
        /// <summary>
        /// State changes are delegated to wrapper.Util and act on this order; FulFill and Cancel
        /// pass the caller's status code and comment straight through.
        /// </summary>
        public void FulFill(int eStatus, string comment) {
            wrapper.Util.FulfillOrder(this, eStatus, comment);
        }
        public void Cancel(int eStatus, string comment) {
            wrapper.Util.CancelOrder(this, eStatus, comment);
        }
        /// <summary>
        /// Moves the order to state Submitted (1), passing -1 as the status argument to
        /// SetStateOperation.
        /// </summary>
        public void Submit() {
            wrapper.Util.SetStateOperation("salesorder", this.salesorderid, (int)InternalSalesOrderState.Submitted, -1);
        }
        /// <summary>
        /// Sets state Active (0) together with status code 2.
        /// </summary>
        public void ActivePending() {
            // status 2: pending
            wrapper.Util.SetStateOperation("salesorder", this.salesorderid, (int)InternalSalesOrderState.Active, 2);
        }
        /// <summary>
        /// Returns the invoice that wrapper.Util produces from this order, handing cols through
        /// unchanged.
        /// </summary>
        public ADNDynInvoice ConvertToInvoice(InternalColumnSet cols) {
            return wrapper.Util.ConvertOrderToInvoice(this, cols);
        }
        
        /// <summary>
        /// Creates this order and the childs entities in one adminCreateCompound call, stores the
        /// returned id in EntityID, then reloads the order with adminRetrieve. EntityID is set
        /// first because adminRetrieve takes no id argument. Any failure is traced and rethrown, so
        /// no id is returned on error.
        /// </summary>
        public virtual Guid Save(List<DynEntity> childs) {
            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                    "[V]ADNDynSalesOrder Save BEG Order name: {0}", name), CRMDynTraceSwitch.Sw.Info);
            Guid id = Guid.Empty;
            try {
                id = wrapper.adminCreateCompound(this, childs);
                this.EntityID = id;
                this.adminRetrieve();
            } catch(Exception ex) {
                if (CRMDynTraceSwitch.Sw.TraceError) 
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[E]ADNDynSalesOrder Save ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                throw;
            } 
            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                    "[V]ADNDynSalesOrder Save END Id: {0}", id), CRMDynTraceSwitch.Sw.Info);
            return id;
        }
        /// <summary>
        /// Builds an HTML email to the order's customer, creates it and optionally sends it,
        /// returning true only when every step succeeds. Every exception is traced and turned into
        /// false, so a failure after adminCreate reports false even though the email record was
        /// already created.
        /// </summary>
        public virtual bool SendMail(ResetWrapperHandler fn, string subject, string body, bool send) {
            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                    Trace.WriteLine("[V]ADNDynSalesOrder SendMail BEG.", CRMDynTraceSwitch.Sw.Info);
            try {
                TELVELORDynCustomer customer = null;
                // Only account and contact customers are handled; any other customerType returns
                // false before any email is built.
                switch (customerType) {
                    case "account": 
                        customer = DynEntity.GetFromCache<TELVELORDynAccount>("account", 
                            wrapper, fn, this.customerid, true);
                        break;
                    case "contact": 
                        customer = DynEntity.GetFromCache<TELVELORDynContact>("contact", 
                            wrapper, fn, this.customerid, true);
                        break;
                    default:
                        return false;
                }
                // The email starts from the subject alone and takes its owner from the current
                // user before the body is set.
                ADNDynEmail email = new ADNDynEmail(fn, subject);
                // who email by
                email.SetOwnerFromUserId();
                email.description = body;
                
                // The recipient is the customer's emailaddress1. The sender is the current user
                // (wrapper.userId) with their internalemailaddress, and both records are fetched
                // through the cache.
                email.AddDest(customer, customer.emailaddress1);
		        ADNDynSystemUser sender = DynEntity.GetFromCache<ADNDynSystemUser>(
		            "systemuser", wrapper, fn, wrapper.userId, true);
                email.AddSender(sender, sender.internalemailaddress); 
                
                // Sets the direction flag and the HTML mime type, links the mail to this order as
                // its regarding object, and fixes its priority at 2.
                email.directioncode = true;        
                email.mimetype = "text/html";
                email.sender = sender.internalemailaddress;
                email.DefaultRegardingObjectName = "salesorder";
                email.regardingobjectid = this.salesorderid;
                email.prioritycode = 2; 
                if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                    "[V]ADNDynSalesOrder SendMail to customer: '{0}', sender: '{1}'.", 
                            customer.emailaddress1, sender.internalemailaddress), 
                    CRMDynTraceSwitch.Sw.Info);
                // The email record is created first, and Send(true) runs only when send is true,
                // so send=false leaves a created but unsent email.
                email.adminCreate();
                if (send)
                    email.Send(true);
            } catch (Exception ex) {
                if (CRMDynTraceSwitch.Sw.TraceError) 
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[E]ADNDynSalesOrder SendMail ex: '{0}'.", ex), 
                        CRMDynTraceSwitch.Sw.Info);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Template variant: the email comes from InstantiateTemplate for the customer, takes this
        /// order's priority, and has mailOwner as both sender and owner. It returns false for
        /// unsupported customer types and for any exception.
        /// </summary>
        public bool SendMailWithTemplate(ResetWrapperHandler fn, ADNDynTemplate dynTemp, 
            ADNDynSystemUser mailOwner, string body, bool send) {
            if (CRMDynTraceSwitch.Sw.TraceVerbose) 
                Trace.WriteLine("[V]ADNDynSalesOrder SendMailWithTemplate BEG.", 
                    CRMDynTraceSwitch.Sw.Info);
            try {
                TELVELORDynCustomer customer = null;
                switch (customerType) {
                    case "account": 
                        customer = DynEntity.GetFromCache<TELVELORDynAccount>("account", 
                            wrapper, fn, this.customerid, true);
                        break;
                    case "contact": 
                        customer = DynEntity.GetFromCache<TELVELORDynContact>("contact", 
                            wrapper, fn, this.customerid, true);
                        break;
                    default:
                        return false;
                }
                ADNDynEmail email = wrapper.Util.InstantiateTemplate(dynTemp, customer, true);
                email.prioritycode = this.prioritycode;
                if (CRMDynTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[V]ADNDynSalesOrder SendMailWithTemplate.description: [{0}].", 
                        email.description), CRMDynTraceSwitch.Sw.Info);
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[V]ADNDynSalesOrder SendMailWithTemplate.subject: [{0}].", 
                        email.subject), CRMDynTraceSwitch.Sw.Info);
                }
                email.AddDest(customer);
                email.AddSender(mailOwner);      
                email.DefaultRegardingObjectName = "salesorder";
                email.regardingobjectid = this.salesorderid;
                // who email owner/creator
                email.ownerid = mailOwner.systemuserid;
                // The caller's body replaces every "<BODY>" marker in the template text; without a
                // marker it is appended at the end. Example: "Dear X,<BODY>Regards" with body
                // "Shipped" becomes "Dear X,ShippedRegards". Contains is case-sensitive, so
                // "<body>" does not count as a marker. A null description throws here, and the
                // method then returns false.
                if (email.description.Contains("<BODY>")) {
                    email.description = email.description.Replace("<BODY>", body);
                } else {
                    email.description += body;
                }
                email.adminCreate();
                if (send)
                    email.Send(true);
            } catch (Exception ex) {
                if (CRMDynTraceSwitch.Sw.TraceError) 
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                        "[E]ADNDynSalesOrder SendMailWithTemplate ex: '{0}'.", ex), 
                        CRMDynTraceSwitch.Sw.Info);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// State codes are cast to int for SetStateOperation: Submit uses Submitted and
        /// ActivePending uses Active.
        /// </summary>
        public enum InternalSalesOrderState {
            Active = 0,		
            Submitted = 1,		
            Canceled = 2,		
            Fulfilled = 3,		
            Invoiced = 4		
        }
        
        /// <summary>
        /// Factory for salesorder objects; its string overload goes through the constructor that
        /// sets name.
        /// </summary>
        protected class Ftor : DynEntity.DFactor {
            // Our type's static constructor calls this constructor to create
            // the one instance of this type that the store's read-only 
            // Factory property will return to its caller
            // This constructor, registers this factory in the base class's
            // puiblicStaticPropertyDeslist.
            public Ftor() : base("salesorder") {}
            
            public override Type DynType { get { return typeof(ADNDynSalesOrder); } }
            public override string DynTypename { get { return "salesorder"; } }
            public override DynEntity Build() {
                return new ADNDynSalesOrder();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
                return new ADNDynSalesOrder(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
                return new ADNDynSalesOrder(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
                return new ADNDynSalesOrder(w, PrimaryKeyValue);
            }
        }
    }
}
