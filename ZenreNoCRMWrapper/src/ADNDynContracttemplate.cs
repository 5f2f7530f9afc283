/*
 * Wraps a CRM contracttemplate record as a typed object. Each public property reads or writes one
 * attribute in the property dictionary held by DynEntity, through the typed helpers for keys,
 * strings, picklists, booleans and lookups. The constructors bind the object to either a
 * CRMWrapperBase or a ResetWrapperHandler. They then start it empty, load it by id, or adopt an
 * InternalDynamicEntity that was already retrieved. The static constructor builds the nested Ftor
 * once, so the "contracttemplate" factory exists before any instance is made, and Ftor's Build
 * overloads map back onto these constructors.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper {
    //--------------------------------------------------------------
    ///ADNDynContracttemplate
    public class ADNDynContracttemplate : DynEntity {
        // So that our static constructor is called before any of the 
        // code in this type is executed.
        static ADNDynContracttemplate() {
            // Jeff Richter's Canonical Simple Implementation of the Pervasive Factor Pattern
            // see http://msdn.microsoft.com/en-us/magazine/cc163738.aspx
            // MSDN Magazine March 2005
            // see also http://www.wintellect.com/Titles/CLR_via_csharp_second_edition.aspx
            // We only need a single instance of this depicted web service factory class
            // Create the one instance of this type that the PersistenceFactory-derived type needs to use
            new Ftor();
        }
        /// <summary>
        /// Tells the base class that this entity has no owner attribute; accordingly, no ownerid
        /// property is declared in this class.
        /// </summary>
        public override bool HasOwnerProperty {
            get { return false; }
        }

        /// <summary>
        /// This parameterless form is what Ftor.Build() uses to make a blank instance.
        /// </summary>
        public ADNDynContracttemplate():base() {
        }
        public ADNDynContracttemplate(CRMWrapperBase w, string PrimaryFieldValue) : 
            base(w, "contracttemplate") {
            // An empty string leaves name unset, so no name attribute is added at all. Null is not
            // equal to string.Empty, so a null value passes this check and AddStringProperty
            // receives null.
            if (PrimaryFieldValue != string.Empty) {
                name = PrimaryFieldValue;
            }
        }
        public ADNDynContracttemplate(CRMWrapperBase w, Guid CrmId) : 
            base(w, "contracttemplate", CrmId) {
        }

        /// <summary>
        /// Adopts an entity that was already retrieved; the two nulls pass no property descriptors
        /// and no column set to the base.
        /// </summary>
        public ADNDynContracttemplate(CRMWrapperBase w, InternalDynamicEntity e) : 
            base(w, "contracttemplate", e, null, null) {
        }
        public ADNDynContracttemplate(CRMWrapperBase w, InternalDynamicEntity e, 
            PropertyDescriptorCollection prop, InternalColumnSet s) :
            base(w, "contracttemplate", e, prop, s) {
        }
        
        public ADNDynContracttemplate(ResetWrapperHandler fn, string PrimaryFieldValue) : 
            base(fn, "contracttemplate") {
            if (PrimaryFieldValue != string.Empty) {
                name = PrimaryFieldValue;
            }
        }
        // From database
        public ADNDynContracttemplate(ResetWrapperHandler fn, Guid CrmId) : 
            base(fn, "contracttemplate", CrmId) {
        }
        // From database
        public ADNDynContracttemplate(ResetWrapperHandler fn, InternalDynamicEntity e) : 
            base(fn, "contracttemplate", e, null, null) {
        }
        public ADNDynContracttemplate(ResetWrapperHandler fn, InternalDynamicEntity e, 
            PropertyDescriptorCollection prop, InternalColumnSet s) :
            base(fn, "contracttemplate", e, prop, s) {
        }        
        
        /// <summary>
        /// Primary key attribute; the getter reads the key stored in the property dictionary rather
        /// than any separate field.
        /// </summary>
        [CrmDyn("contracttemplate")]
        public Guid contracttemplateid {
            get {
                return KeyPropertyValue("contracttemplateid");
            }
            set {
                AddKeyProperty("contracttemplateid", value);
            }
        }
        
        /// <summary>
        /// Skips the write when the dictionary already holds this exact id, so a repeated call
        /// leaves the stored key untouched. Otherwise the contracttemplateid setter adds the key
        /// through AddKeyProperty. Example: if the stored key is X and crmId is X, the method
        /// returns at once; if the key is absent or is Y, X is written.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId) {
            if (dicProperty.ContainsKey("contracttemplateid") && 
                KeyPropertyValue("contracttemplateid") == crmId)
                return;
            contracttemplateid = crmId;
        }        

        /// <summary>
        /// Lets generic base-class code get and set the id without knowing that the attribute is
        /// called contracttemplateid.
        /// </summary>
        public override Guid PrimaryKeyGuidValue {
            get {
                return this.contracttemplateid;
            }
            set {
                this.contracttemplateid = value;
            }
        }
        /// <summary>
        /// The setter ignores its value, so the primary field name stays "name" whatever is
        /// assigned.
        /// </summary>
        public override string PrimaryFieldName { 
            get {
                return "name";
            }
            set {
            }
        }

        /// <summary>
        /// Routes the generic primary field string onto the name attribute, which is the same
        /// attribute the PrimaryFieldValue constructors fill.
        /// </summary>
        public override string PrimaryFieldStringValue { 
            get {
                return name;
            }
            set {
                name = value;
            }
        }
       
        [CrmDyn("contracttemplate")]
        public string abbreviation {
            get {
                return StringPropertyValue("abbreviation");
            }
            set {
                AddStringProperty("abbreviation", value);
            }
        }
        
        /// <summary>
        /// Stores the picklist option as its integer value; allotmenttypecodeLabel reads the
        /// display label of the same attribute.
        /// </summary>
        [CrmDyn("contracttemplate")]
        public int allotmenttypecode {
            get {
                return PicklistPropertyIntValue("allotmenttypecode");
            }
            set {
                AddPicklistProperty("allotmenttypecode", value);
            }
        }
        /// <summary>
        /// Read-only label companion; unlike the integer property it mirrors, it carries no CrmDyn
        /// attribute.
        /// </summary>
        public string allotmenttypecodeLabel {
            get {
                return PicklistPropertyLabelValue("allotmenttypecode");
            }
        }
        
        [CrmDyn("contracttemplate")]
        public int billingfrequencycode {
            get {
                return PicklistPropertyIntValue("billingfrequencycode");
            }
            set {
                AddPicklistProperty("billingfrequencycode", value);
            }
        }
        public string billingfrequencycodeLabel {
            get {
                return PicklistPropertyLabelValue("billingfrequencycode");
            }
        }
        
        [CrmDyn("contracttemplate")]
        public int contractservicelevelcode {
            get {
                return PicklistPropertyIntValue("contractservicelevelcode");
            }
            set {
                AddPicklistProperty("contractservicelevelcode", value);
            }
        }
        public string contractservicelevelcodeLabel {
            get {
                return PicklistPropertyLabelValue("contractservicelevelcode");
            }
        }
        
        [CrmDyn("contracttemplate")]
        public string description {
            get {
                return StringPropertyValue("description");
            }
            set {
                AddStringProperty("description", value);
            }
        }
        
        [CrmDyn("contracttemplate")]
        public string effectivitycalendar {
            get {
                return StringPropertyValue("effectivitycalendar");
            }
            set {
                AddStringProperty("effectivitycalendar", value);
            }
        }
        
        /// <summary>
        /// the contracttemplate "name"
		/// </summary>
        [CrmDyn("contracttemplate")]
        public override string name {
            get {
                return StringPropertyValue("name");
            }
            set {
                AddStringProperty("name", value);
            }
        }
        
        /// <summary>
        /// Getter only: the organization lookup can be read through this class but not set.
        /// </summary>
        [CrmDyn("contracttemplate")]
        public override Guid organizationid {
            get {
                return LookupPropertyValue("organizationid");
            }
        }
        
        [CrmDyn("contracttemplate")]
        public bool usediscountaspercentage {
            get {
                return BooleanPropertyValue("usediscountaspercentage");
            }
            set {
                AddBooleanProperty("usediscountaspercentage", value);
            }
        }
        
        /// <summary>
        /// Factory that lets the base class create contracttemplate objects without naming this
        /// type. Each Build overload forwards to a matching CRMWrapperBase constructor.
        /// </summary>
        protected class Ftor : DynEntity.DFactor {
            // Our type's static constructor calls this constructor to create
            // the one instance of this type that the store's read-only 
            // Factory property will return to its caller
            // This constructor, registers this factory in the base class's
            // puiblicStaticPropertyDeslist.
            public Ftor() : base("contracttemplate") {}
            
            public override Type DynType { get { return typeof(ADNDynContracttemplate); } }
            public override string DynTypename { get { return "contracttemplate"; } }
            public override DynEntity Build() {
                return new ADNDynContracttemplate();
            }
            /// <summary>
            /// Passes null as the column set, so entities built here carry the given property
            /// descriptors but no column set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, 
                PropertyDescriptorCollection wproperties) {
                return new ADNDynContracttemplate(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
                return new ADNDynContracttemplate(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
                return new ADNDynContracttemplate(w, PrimaryKeyValue);
            }
        }
    }
}
