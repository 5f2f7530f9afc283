/*
 * Wraps a CRM record of the entity type "import" as a typed object whose properties all read and
 * write through inherited typed accessors keyed by attribute name, such as
 * StringPropertyValue/AddStringProperty. Every constructor passes "import" to the DynEntity base.
 * Each one either starts empty, sets the name, loads by key Guid, or wraps an
 * InternalDynamicEntity, and it takes either a CRMWrapperBase or a ResetWrapperHandler. The record
 * key is stored under "importid" and is surfaced through PrimaryKeyGuidValue and SetCrmIdProperty.
 * The static constructor creates the nested Ftor, whose Build overloads map one to one onto these
 * constructors.
 */
#region Using Directives

using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper;
using System.Linq.Expressions;

#endregion

namespace ZenreNo.CRMWrapper
{
    public class ADNDynImport : DynEntity
    
    {
		#region Constructors
		/// <summary>
		/// Runs once, before the first instance is created or any static member is used. The new
		/// Ftor is not kept, so this line matters only for what the Ftor constructor and its
		/// DFactor base do with "import".
		/// </summary>
		static ADNDynImport()
        {
            new Ftor();
        }
        
        /// <summary>
        /// Fixed at true for this entity type, which declares an owningbusinessunit lookup among
        /// its properties below.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get
            {
                return true;
            }
        }

        
        public
         ADNDynImport()
        
            : base()
        {
        }

        public
         ADNDynImport(CRMWrapperBase w,String PrimaryFieldValue)
        
            : base(w, "import")
        {
            // An empty string leaves name unset, so no "name" attribute is added. A null argument
            // is not equal to String.Empty, so it still reaches the name setter.
            if (PrimaryFieldValue != String.Empty)
            {
                name = PrimaryFieldValue;
            }
        }

        public
         ADNDynImport(CRMWrapperBase w,Guid CrmId)
        
            : base(w, "import", CrmId)
        {
        }

        public
         ADNDynImport(CRMWrapperBase w,InternalDynamicEntity e)
         : this(w,e, null,null)
        
        {
        }

        public
         ADNDynImport(CRMWrapperBase w,InternalDynamicEntity e, PropertyDescriptorCollection prop,InternalColumnSet s)
        
            : base(w, "import", e, prop, s)
        {
        }

        /// <summary>
        /// Mirrors the CRMWrapperBase constructors above, including the empty-string check on the
        /// name, but hands the base a ResetWrapperHandler instead of a wrapper instance.
        /// </summary>
        public
         ADNDynImport(ResetWrapperHandler fn,String PrimaryFieldValue)
        
            : base(fn, "import")
        {
            if (PrimaryFieldValue != String.Empty)
            {
                name = PrimaryFieldValue;
            }
        }

        public
         ADNDynImport(ResetWrapperHandler fn,Guid CrmId)
        
            : base(fn, "import", CrmId)
        {
        }

        public
         ADNDynImport(ResetWrapperHandler fn,InternalDynamicEntity e)
         : this(fn,e, null,null)
        
        {
        }

        public
         ADNDynImport(ResetWrapperHandler fn,InternalDynamicEntity e, PropertyDescriptorCollection prop,InternalColumnSet s)
        
            : base(fn, "import", e, prop, s)
        {
        }
        #endregion
        #region Properties

		// GUID properties

        [CrmDyn("import")]
        public
         Guid importid
        
        
        {
            get
            {
                return KeyPropertyValue("importid");
            }
            set
            {
                AddKeyProperty("importid", value);
            }
        }

        protected 
        
         override void SetCrmIdProperty(Guid crmId)
        {

            // Writes the key only when it is absent or different, so repeating the same Guid does
            // not call AddKeyProperty again. The ContainsKey test runs first and short-circuits,
            // so KeyPropertyValue is read only once "importid" exists.
            if (!dicProperty.ContainsKey("importid") || (KeyPropertyValue("importid") != crmId))
            {
                importid = crmId;
            }
        }


        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return importid;
            }
            set
            {
                importid = value;
            }
        }

        /// <summary>
        /// The setter discards its value, so the primary field name is always "name" and stays
        /// consistent with PrimaryFieldStringValue below.
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "name";
            }
            set
            {
            }

        }
        public override string PrimaryFieldStringValue
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        // Other properties

        [CrmDyn("import")]
        public
         String emailaddress
        
        
        {
            get
            {
                return StringPropertyValue("emailaddress");
            }
            set
            {
                AddStringProperty("emailaddress", value);
            }
        }

        [CrmDyn("import")]
        public
         Boolean isimport
        
        
        {
            get
            {
                return BooleanPropertyValue("isimport");
            }
            set
            {
                AddBooleanProperty("isimport", value);
            }
        }

        [CrmDyn("import")]
        public
         Int32 modecode
        
        
        {
            get
            {
                return PicklistPropertyIntValue("modecode");
            }
            set
            {
                AddPicklistProperty("modecode", value);
            }
        }

        
        /// <summary>
        /// Read-only label for whatever picklist value is stored under "modecode". Unlike the lead
        /// wrapper's label properties, it does not check first whether the attribute exists.
        /// </summary>
        public string modecodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("modecode");
            }
        }

        [CrmDyn("import")]
        public
        override String name
        
        
        {
            get
            {
                return StringPropertyValue("name");
            }
            set
            {
                AddStringProperty("name", value);
            }
        }

        [CrmDyn("import")]
        public
         Guid owningbusinessunit
        
        
        {
            get
            {
                return LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                // Stores a lookup whose target entity type is "businessunit". That is why
                // HasOwningBusinessUnitProperty above returns true.
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }

        [CrmDyn("import")]
        public
         Guid owninguser
        
        
        {
            get
            {
                return LookupPropertyValue("owninguser");
            }
            set
            {
                AddLookupProperty("owninguser", "systemuser", value);
            }
        }

        [CrmDyn("import")]
        public
         Boolean sendnotification
        
        
        {
            get
            {
                return BooleanPropertyValue("sendnotification");
            }
            set
            {
                AddBooleanProperty("sendnotification", value);
            }
        }

        [CrmDyn("import")]
        public
         Int32 sequence
        
        
        {
            get
            {
                return NumberPropertyValue("sequence");
            }
            set
            {
                AddNumberProperty("sequence", value);
            }
        }
        #endregion
    
	    #region Factory class
	    /// <summary>
	    /// Factory for "import" records that hands out new ADNDynImport instances. The
	    /// three-argument Build passes a null column set, and the string Build goes through the
	    /// name constructor, so an empty string yields an unnamed record.
	    /// </summary>
	    protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("import")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynImport); }
            }

            public override string DynTypename
            {
                get
                {
                    return "import";
                }
            }

            public override DynEntity Build()
            {
                return new ADNDynImport();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynImport(w, dEntity, wproperties,null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynImport(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynImport(w, PrimaryKeyValue);
            }
 

        }
        #endregion
    }

}
