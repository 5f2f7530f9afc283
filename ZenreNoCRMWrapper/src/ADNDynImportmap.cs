/*
 * Represents one "importmap" record as a DynEntity, with typed accessors that read and write the
 * base class property store through string, picklist, boolean and lookup helpers. The constructors
 * take either a CRMWrapperBase or a ResetWrapperHandler and start from nothing, a name, a record
 * Guid, or an InternalDynamicEntity with optional property descriptors and column set. importmapid
 * serves as the primary key and name as the primary field, and both are exposed to the base class
 * through the primary key and primary field overrides. The entity reports an owning business unit
 * property and carries lookups for the owning unit and user. The nested Ftor creates instances
 * through the same constructors, and the static constructor creates one Ftor.
 */
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Importmap dynamic class .
    /// <br>Good usage rule 1 : avoid direct access to properties with SetProperty or GetPropertyValue. Prefer getter and setter methods.</br>
    /// <br>Good usage rule 2 : this class represents a crm object. If you delete it, remove it from datasets and then send it to crm using the update method from your wrapper.</br>
    /// </summary>
    public class ADNDynImportmap : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance is made or a static member is used. The Ftor
        /// created here is discarded, so only its DFactor constructor, called with "importmap", has
        /// any effect.
        /// </summary>
        static ADNDynImportmap()
        {
            Ftor fact = new Ftor();
        }

        /// <summary>
        /// Fixed at true, and this class also defines the matching owningbusinessunit lookup
        /// further down.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        public ADNDynImportmap()
            : base()
        {
        }

        /// <summary>
        /// The name is set only when the argument differs from string.Empty. A null argument is not
        /// equal to string.Empty, so it still reaches the name setter.
        /// </summary>
        public ADNDynImportmap  (CRMWrapperBase w, string PrimaryFieldValue)
              : base(w, "importmap")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        public ADNDynImportmap(CRMWrapperBase w, Guid CrmId)
              : base(w, "importmap", CrmId)
        {
        }
		/// <summary>
		/// Passes null for the property descriptors and column set. The next overload passes them
		/// through instead.
		/// </summary>
		public ADNDynImportmap(CRMWrapperBase w, InternalDynamicEntity e)
              : base(w, "importmap", e, null, null)
        {
        }
		public ADNDynImportmap(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(w, "importmap", e, prop, s)
        {
        }

        /// <summary>
        /// Same construction paths as above, but the base receives a ResetWrapperHandler instead of
        /// a wrapper.
        /// </summary>
        public ADNDynImportmap(ResetWrapperHandler fn, string PrimaryFieldValue)
              : base(fn, "importmap")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        public ADNDynImportmap(ResetWrapperHandler fn, Guid CrmId)
              : base(fn, "importmap", CrmId)
        {
        }
		public ADNDynImportmap(ResetWrapperHandler fn, InternalDynamicEntity e)
              : base(fn, "importmap", e, null, null)
        {
        }
		public ADNDynImportmap(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
              : base(fn, "importmap", e, prop, s)
        {
        }

        // Normalized name get access
        
        [CrmDyn("importmap")]
        public Guid importmapid
        {
            // Uses the base class key helpers, which are separate from the lookup helpers used by
            // the Guid fields below.
            get { return KeyPropertyValue("importmapid"); }
            set { AddKeyProperty("importmapid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Thanks to short-circuiting, KeyPropertyValue is read only when the key is present.
            // Example: if the key already holds crmId, nothing is written; if the key is missing
            // or holds another Guid, AddKeyProperty stores crmId.
            if ((!dicProperty.ContainsKey("importmapid")) || (KeyPropertyValue("importmapid") != crmId))
                importmapid = crmId;
        }

        /// <summary>
        /// Reads and writes importmapid, so assigning this property replaces the record id.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return importmapid; }
            set { importmapid = value; }
        }
        public override string PrimaryFieldName
        {
            get { return "name"; }
            // The setter does nothing, so this property returns "name" even after an assignment.
            set { }
        }
        /// <summary>
        /// Routes to the name property, keeping it consistent with PrimaryFieldName.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
            set { name = value; }
        }

        #region object properties access methods

        
		[CrmDyn("importmap")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }
        
		/// <summary>
		/// Stores the integer value. importmaptypeLabel reads the label for the same property, and
		/// it has no setter or CrmDyn attribute.
		/// </summary>
		[CrmDyn("importmap")]
        public int importmaptype
        {
            get { return PicklistPropertyIntValue("importmaptype"); }
            set { AddPicklistProperty("importmaptype", value); }
        }

        public string importmaptypeLabel
        {
            get { return PicklistPropertyLabelValue("importmaptype"); }
        }
        
		[CrmDyn("importmap")]
        public bool isvalidforimport
        {
            get { return BooleanPropertyValue("isvalidforimport"); }
            set { AddBooleanProperty("isvalidforimport", value); }
        }
        
		[CrmDyn("importmap")]
        public bool iswizardcreated
        {
            get { return BooleanPropertyValue("iswizardcreated"); }
            set { AddBooleanProperty("iswizardcreated", value); }
        }
        
		/// <summary>
		/// Overrides a base member and keeps the value in the string store under "name", the field
		/// used for the primary field.
		/// </summary>
		[CrmDyn("importmap")]
        public override string name
        {
            get { return StringPropertyValue("name"); }
            set { AddStringProperty("name", value); }
        }
        
		/// <summary>
		/// The setter stores the Guid together with the entity name "businessunit".
		/// </summary>
		[CrmDyn("importmap")]
        public Guid owningbusinessunit
        {
            get { return LookupPropertyValue("owningbusinessunit"); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }
        
		/// <summary>
		/// The setter stores the Guid together with the entity name "systemuser".
		/// </summary>
		[CrmDyn("importmap")]
        public Guid owninguser
        {
            get { return LookupPropertyValue("owninguser"); }
            set { AddLookupProperty("owninguser", "systemuser", value); }
        }
        
		[CrmDyn("importmap")]
        public string source
        {
            get { return StringPropertyValue("source"); }
            set { AddStringProperty("source", value); }
        }
        
		[CrmDyn("importmap")]
        public string sourceuseridentifierforsourcecrmuserlink
        {
            get { return StringPropertyValue("sourceuseridentifierforsourcecrmuserlink"); }
            set { AddStringProperty("sourceuseridentifierforsourcecrmuserlink", value); }
        }
        
		[CrmDyn("importmap")]
        public string sourceuseridentifierforsourcedatasourceuserlink
        {
            get { return StringPropertyValue("sourceuseridentifierforsourcedatasourceuserlink"); }
            set { AddStringProperty("sourceuseridentifierforsourcedatasourceuserlink", value); }
        }
        
		/// <summary>
		/// Stored as a picklist integer, not as an entity name string. targetentityLabel returns
		/// the label for the same property.
		/// </summary>
		[CrmDyn("importmap")]
        public int targetentity
        {
            get { return PicklistPropertyIntValue("targetentity"); }
            set { AddPicklistProperty("targetentity", value); }
        }

        public string targetentityLabel
        {
            get { return PicklistPropertyLabelValue("targetentity"); }
        }
        
		[CrmDyn("importmap")]
        public string targetuseridentifierforsourcecrmuserlink
        {
            get { return StringPropertyValue("targetuseridentifierforsourcecrmuserlink"); }
            set { AddStringProperty("targetuseridentifierforsourcecrmuserlink", value); }
        }
        #endregion

        // Object Factory ------------------------------------------------------------

        protected class Ftor : DFactor
        {
            /// <summary>
            /// Gives DFactor the name "importmap", which matches DynTypename.
            /// </summary>
            public Ftor()
                : base("importmap")
            {
            }

            public override Type DynType { get { return typeof(ADNDynImportmap); } }
            public override string DynTypename { get { return "importmap"; } }

            /// <summary>
            /// Calls the parameterless constructor, which passes no wrapper or entity name to the
            /// base.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynImportmap();
            }
            /// <summary>
            /// The column set argument is null, so only the entity and property descriptors are
            /// passed on.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynImportmap(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// An empty string yields an instance with no name set, as in the constructor this
            /// calls.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynImportmap(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynImportmap(w, PrimaryKeyValue);
            }
        }
    }
}
