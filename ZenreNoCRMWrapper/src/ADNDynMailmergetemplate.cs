/*
 * Represents one "mailmergetemplate" record as a DynEntity, whose typed accessors read and write
 * the base class property store through string, number, picklist, boolean and lookup helpers. The
 * constructors take either a CRMWrapperBase or a ResetWrapperHandler and start empty, from a name,
 * from a record Guid, or from an InternalDynamicEntity with optional property descriptors and
 * column set. mailmergetemplateid is the primary key and name is the primary field, and both reach
 * the base class through the primary key and primary field overrides. Integer fields are split
 * between number properties and picklist properties, and each picklist has a read-only label
 * companion. The nested Ftor creates instances through the same constructors, and the static
 * constructor creates one Ftor.
 */
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Mailmergetemplate dynamic class .
    /// <br>Good usage rule 1 : avoid direct access to properties with SetProperty or GetPropertyValue. Prefer getter and setter methods.</br>
    /// <br>Good usage rule 2 : this class represents a crm object. If you delete it, remove it from datasets and then send it to crm using the update method from your wrapper.</br>
    /// </summary>
    public class ADNDynMailmergetemplate : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance or static member access. The Ftor is a local that
        /// is dropped, so only its DFactor constructor, called with "mailmergetemplate", has an
        /// effect.
        /// </summary>
        static ADNDynMailmergetemplate()
        {
            Ftor fact = new Ftor();
        }

        /// <summary>
        /// Fixed at true, and this class also declares the owningbusinessunit lookup it refers to.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        public ADNDynMailmergetemplate()
            : base()
        {
        }

        /// <summary>
        /// Only a value other than string.Empty is copied into name. A null argument is not equal
        /// to string.Empty, so it is still passed to the name setter.
        /// </summary>
        public ADNDynMailmergetemplate  (CRMWrapperBase w, string PrimaryFieldValue)
              : base(w, "mailmergetemplate")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        public ADNDynMailmergetemplate(CRMWrapperBase w, Guid CrmId)
              : base(w, "mailmergetemplate", CrmId)
        {
        }
		/// <summary>
		/// Passes null for both the property descriptors and the column set.
		/// </summary>
		public ADNDynMailmergetemplate(CRMWrapperBase w, InternalDynamicEntity e)
              : base(w, "mailmergetemplate", e, null, null)
        {
        }
		public ADNDynMailmergetemplate(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(w, "mailmergetemplate", e, prop, s)
        {
        }

        /// <summary>
        /// Same construction paths as above, with a ResetWrapperHandler given to the base instead
        /// of a wrapper.
        /// </summary>
        public ADNDynMailmergetemplate(ResetWrapperHandler fn, string PrimaryFieldValue)
              : base(fn, "mailmergetemplate")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        public ADNDynMailmergetemplate(ResetWrapperHandler fn, Guid CrmId)
              : base(fn, "mailmergetemplate", CrmId)
        {
        }
		public ADNDynMailmergetemplate(ResetWrapperHandler fn, InternalDynamicEntity e)
              : base(fn, "mailmergetemplate", e, null, null)
        {
        }
		public ADNDynMailmergetemplate(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(fn, "mailmergetemplate", e, prop, s)
        {
        }

        // Normalized name get access
        
        [CrmDyn("mailmergetemplate")]
        public Guid mailmergetemplateid
        {
            // Uses the base class key helpers, which are distinct from the lookup helpers used by
            // owningbusinessunit and owninguser.
            get { return KeyPropertyValue("mailmergetemplateid"); }
            set { AddKeyProperty("mailmergetemplateid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // The key is written only when it is missing or holds a different Guid. Example: if it
            // already holds crmId, the condition is false and AddKeyProperty is not called again.
            if ((!dicProperty.ContainsKey("mailmergetemplateid")) || (KeyPropertyValue("mailmergetemplateid") != crmId))
                mailmergetemplateid = crmId;
        }

        /// <summary>
        /// Backed by mailmergetemplateid, so setting this property changes the record id.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return mailmergetemplateid; }
            set { mailmergetemplateid = value; }
        }
        public override string PrimaryFieldName
        {
            get { return "name"; }
            // Assignments are discarded, so the property keeps returning "name".
            set { }
        }
        /// <summary>
        /// Reads and writes name, the same field that PrimaryFieldName reports.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
            set { name = value; }
        }

        #region object properties access methods

        
		[CrmDyn("mailmergetemplate")]
        public string body
        {
            get { return StringPropertyValue("body"); }
            set { AddStringProperty("body", value); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public string defaultfilter
        {
            get { return StringPropertyValue("defaultfilter"); }
            set { AddStringProperty("defaultfilter", value); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }
        
		/// <summary>
		/// Picklist integer. documentformatLabel returns the label for the same property, and it
		/// has no setter.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int documentformat
        {
            get { return PicklistPropertyIntValue("documentformat"); }
            set { AddPicklistProperty("documentformat", value); }
        }

        public string documentformatLabel
        {
            get { return PicklistPropertyLabelValue("documentformat"); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public string filename
        {
            get { return StringPropertyValue("filename"); }
            set { AddStringProperty("filename", value); }
        }
        
		/// <summary>
		/// Stored with the number helpers, not the picklist helpers, so this field has no label
		/// companion.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int filesize
        {
            get { return NumberPropertyValue("filesize"); }
            set { AddNumberProperty("filesize", value); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public bool ispersonal
        {
            get { return BooleanPropertyValue("ispersonal"); }
            set { AddBooleanProperty("ispersonal", value); }
        }
        
		/// <summary>
		/// A plain number property, unlike the picklist codes in this class, so it has no label
		/// property.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int languagecode
        {
            get { return NumberPropertyValue("languagecode"); }
            set { AddNumberProperty("languagecode", value); }
        }
        
		/// <summary>
		/// Picklist integer whose label comes from mailmergetypeLabel below.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int mailmergetype
        {
            get { return PicklistPropertyIntValue("mailmergetype"); }
            set { AddPicklistProperty("mailmergetype", value); }
        }

        public string mailmergetypeLabel
        {
            get { return PicklistPropertyLabelValue("mailmergetype"); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public string mimetype
        {
            get { return StringPropertyValue("mimetype"); }
            set { AddStringProperty("mimetype", value); }
        }
        
		/// <summary>
		/// Overrides a base member and keeps the value in the string store under "name".
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public override string name
        {
            get { return StringPropertyValue("name"); }
            set { AddStringProperty("name", value); }
        }
        
		/// <summary>
		/// The setter stores the Guid together with the entity name "businessunit".
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public Guid owningbusinessunit
        {
            get { return LookupPropertyValue("owningbusinessunit"); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }
        
		/// <summary>
		/// The setter stores the Guid together with the entity name "systemuser".
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public Guid owninguser
        {
            get { return LookupPropertyValue("owninguser"); }
            set { AddLookupProperty("owninguser", "systemuser", value); }
        }
        
		[CrmDyn("mailmergetemplate")]
        public string parameterxml
        {
            get { return StringPropertyValue("parameterxml"); }
            set { AddStringProperty("parameterxml", value); }
        }
        
		/// <summary>
		/// Picklist integer, and templatetypecodeLabel reads the label of the same property.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int templatetypecode
        {
            get { return PicklistPropertyIntValue("templatetypecode"); }
            set { AddPicklistProperty("templatetypecode", value); }
        }

        public string templatetypecodeLabel
        {
            get { return PicklistPropertyLabelValue("templatetypecode"); }
        }
        
		/// <summary>
		/// Held with the number helpers as a plain integer.
		/// </summary>
		[CrmDyn("mailmergetemplate")]
        public int timezoneruleversionnumber
        {
            get { return NumberPropertyValue("timezoneruleversionnumber"); }
            set { AddNumberProperty("timezoneruleversionnumber", value); }
        }
        #endregion

        // Object Factory ------------------------------------------------------------

        protected class Ftor : DFactor
        {
            /// <summary>
            /// Passes "mailmergetemplate" to DFactor, the same name returned by DynTypename.
            /// </summary>
            public Ftor()
                : base("mailmergetemplate")
            {
            }

            public override Type DynType { get { return typeof(ADNDynMailmergetemplate); } }
            public override string DynTypename { get { return "mailmergetemplate"; } }

            /// <summary>
            /// Calls the parameterless constructor, which passes no wrapper or entity name to the
            /// base.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynMailmergetemplate();
            }
            /// <summary>
            /// Passes null for the column set, so only the entity and property descriptors are
            /// handed on.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynMailmergetemplate(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// An empty string leaves name unset, as in the constructor this calls.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynMailmergetemplate(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynMailmergetemplate(w, PrimaryKeyValue);
            }
        }
    }
}
