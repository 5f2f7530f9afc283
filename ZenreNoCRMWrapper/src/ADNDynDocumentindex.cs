/*
 * Represents one "documentindex" record as a DynEntity, with typed getters and setters that read
 * and write the base class property store through its key, lookup, picklist, boolean and string
 * helpers. An instance is built from either a CRMWrapperBase or a ResetWrapperHandler, and starts
 * empty, from a title, from a record Guid, or from an InternalDynamicEntity with optional property
 * descriptors and column set. The primary key and primary field overrides go through
 * documentindexid and title, so the base class can reach those two fields through its generic
 * members. The nested Ftor creates instances through the same constructors, and the static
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
    /// Documentindex dynamic class .
    /// <br>Good usage rule 1 : avoid direct access to properties with SetProperty or GetPropertyValue. Prefer getter and setter methods.</br>
    /// <br>Good usage rule 2 : this class represents a crm object. If you delete it, remove it from datasets and then send it to crm using the update method from your wrapper.</br>
    /// </summary>
    public class ADNDynDocumentindex : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance is made or a static member is used. The Ftor object
        /// is not stored, so any effect comes from the DFactor constructor it calls with
        /// "documentindex".
        /// </summary>
        static ADNDynDocumentindex()
        {
            Ftor fact = new Ftor();
        }

        /// <summary>
        /// Fixed at false, so the result never depends on what fields were loaded.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get { return false; }
        }

        public ADNDynDocumentindex()
            : base()
        {
        }

        /// <summary>
        /// Only a non-empty value is written to title, so string.Empty leaves the field unset. Null
        /// is not equal to string.Empty, so a null argument still goes to the title setter.
        /// </summary>
        public ADNDynDocumentindex  (CRMWrapperBase w, string PrimaryFieldValue)
              : base(w, "documentindex")
        {
            if (PrimaryFieldValue != string.Empty)
                title = PrimaryFieldValue;
        }

        public ADNDynDocumentindex(CRMWrapperBase w, Guid CrmId)
              : base(w, "documentindex", CrmId)
        {
        }
		/// <summary>
		/// Passes null for the property descriptors and column set, unlike the four-argument
		/// overload below.
		/// </summary>
		public ADNDynDocumentindex(CRMWrapperBase w, InternalDynamicEntity e)
              : base(w, "documentindex", e, null, null)
        {
        }
		public ADNDynDocumentindex(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(w, "documentindex", e, prop, s)
        {
        }

        /// <summary>
        /// Mirrors the CRMWrapperBase overloads above but takes a ResetWrapperHandler, and the same
        /// empty-string check applies to the title.
        /// </summary>
        public ADNDynDocumentindex(ResetWrapperHandler fn, string PrimaryFieldValue)
              : base(fn, "documentindex")
        {
            if (PrimaryFieldValue != string.Empty)
                title = PrimaryFieldValue;
        }

        public ADNDynDocumentindex(ResetWrapperHandler fn, Guid CrmId)
              : base(fn, "documentindex", CrmId)
        {
        }
		public ADNDynDocumentindex(ResetWrapperHandler fn, InternalDynamicEntity e)
              : base(fn, "documentindex", e, null, null)
        {
        }
		public ADNDynDocumentindex(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(fn, "documentindex", e, prop, s)
        {
        }

        // Normalized name get access
        
        [CrmDyn("documentindex")]
        public Guid documentindexid
        {
            // The record Guid goes through the base class key helpers rather than the lookup
            // helpers used for the other Guid fields.
            get { return KeyPropertyValue("documentindexid"); }
            set { AddKeyProperty("documentindexid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // ContainsKey is tested first, so KeyPropertyValue is only read when the key exists.
            // If the key already holds crmId, the setter is skipped; otherwise AddKeyProperty
            // stores the new id.
            if ((!dicProperty.ContainsKey("documentindexid")) || (KeyPropertyValue("documentindexid") != crmId))
                documentindexid = crmId;
        }

        /// <summary>
        /// Aliases documentindexid, so assigning this property changes the record id itself.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return documentindexid; }
            set { documentindexid = value; }
        }
        public override string PrimaryFieldName
        {
            get { return "title"; }
            // Assignments are ignored, so the name stays "title" and matches the field used by
            // PrimaryFieldStringValue below.
            set { }
        }
        public override string PrimaryFieldStringValue
        {
            get { return title; }
            set { title = value; }
        }

        #region object properties access methods

        
		/// <summary>
		/// The setter stores the Guid together with the target entity name "salesliteratureitem".
		/// </summary>
		[CrmDyn("documentindex")]
        public Guid documentid
        {
            get { return LookupPropertyValue("documentid"); }
            set { AddLookupProperty("documentid", "salesliteratureitem", value); }
        }
        
		[CrmDyn("documentindex")]
        public int documenttypecode
        {
            // Holds the picklist's integer value. documenttypecodeLabel reads the label of the
            // same property, and it has no setter and no CrmDyn attribute.
            get { return PicklistPropertyIntValue("documenttypecode"); }
            set { AddPicklistProperty("documenttypecode", value); }
        }

        public string documenttypecodeLabel
        {
            get { return PicklistPropertyLabelValue("documenttypecode"); }
        }
        
		[CrmDyn("documentindex")]
        public bool ispublished
        {
            get { return BooleanPropertyValue("ispublished"); }
            set { AddBooleanProperty("ispublished", value); }
        }
        
		[CrmDyn("documentindex")]
        public string keywords
        {
            get { return StringPropertyValue("keywords"); }
            set { AddStringProperty("keywords", value); }
        }
        
		[CrmDyn("documentindex")]
        public string location
        {
            get { return StringPropertyValue("location"); }
            set { AddStringProperty("location", value); }
        }
        
		[CrmDyn("documentindex")]
        public string number
        {
            get { return StringPropertyValue("number"); }
            set { AddStringProperty("number", value); }
        }
        
		/// <summary>
		/// Overrides a base member with a getter only, so the organization lookup can be read
		/// through this class but not assigned.
		/// </summary>
		[CrmDyn("documentindex")]
        public override Guid organizationid
        {
            get { return LookupPropertyValue("organizationid"); }
        }
        
		[CrmDyn("documentindex")]
        public string searchtext
        {
            get { return StringPropertyValue("searchtext"); }
            set { AddStringProperty("searchtext", value); }
        }
        
		/// <summary>
		/// The setter stores the Guid together with the target entity name "subject".
		/// </summary>
		[CrmDyn("documentindex")]
        public Guid subjectid
        {
            get { return LookupPropertyValue("subjectid"); }
            set { AddLookupProperty("subjectid", "subject", value); }
        }
        
		[CrmDyn("documentindex")]
        public string title
        {
            get { return StringPropertyValue("title"); }
            set { AddStringProperty("title", value); }
        }
        #endregion

        // Object Factory ------------------------------------------------------------

        protected class Ftor : DFactor
        {
            /// <summary>
            /// Passes "documentindex" to DFactor, the same name that DynTypename returns.
            /// </summary>
            public Ftor()
                : base("documentindex")
            {
            }

            public override Type DynType { get { return typeof(ADNDynDocumentindex); } }
            public override string DynTypename { get { return "documentindex"; } }

            /// <summary>
            /// Calls the parameterless constructor, which gives the base neither a wrapper nor an
            /// entity name.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynDocumentindex();
            }
            /// <summary>
            /// Passes null for the column set, so the built entity gets only the entity and the
            /// property descriptors.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynDocumentindex(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// The same empty-string rule for the title applies here as in the constructor this
            /// calls.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynDocumentindex(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynDocumentindex(w, PrimaryKeyValue);
            }
        }
    }
}
