/*
 * Wraps the customeropportunityrole record as a typed DynEntity: each property reads or writes one
 * named attribute through the base class's typed Add...Property and ...PropertyValue helpers. The
 * static constructor creates a nested Ftor before the type is first used, and Ftor's Build
 * overloads turn each way of creating a record into a call to one of the constructors. The record
 * has no primary field, so PrimaryFieldName is empty. The customer lookup is stored with a type
 * that is either taken from DefaultCustomerName or forced to contact.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynCustomeropportunityrole : DynEntity
    {

        /// <summary>
        /// Runs once, before the type is first used. The new Ftor is not stored here, so whatever
        /// it achieves happens in the DFactor constructor it calls with the entity name.
        /// </summary>
        static TELVELORDynCustomeropportunityrole()
        {
            new Ftor();
            }
        public override bool HasOwningBusinessUnitProperty { get { return true; } }
        public override bool HasPrimaryField { get { return false; } }
        /// <summary>
        /// Entity type stored with the Guid each time customerid is set. It starts as account and
        /// changes only through DefaultCustomerName.
        /// </summary>
        private String _DefaultCustomerName = "account";
        public TELVELORDynCustomeropportunityrole()
            : base()
        {
        }
        
        /// <summary>
        /// The entity has no primary field, so PrimaryFieldValue is not stored; only the wrapper
        /// and the entity name reach the base constructor.
        /// </summary>
        public   TELVELORDynCustomeropportunityrole(CRMWrapperBase w, String PrimaryFieldValue): base(w, "customeropportunityrole")
        {
        }

        public  TELVELORDynCustomeropportunityrole(CRMWrapperBase w, Guid CrmId)
            : base(w, "customeropportunityrole", CrmId)
        {
        }

        public  TELVELORDynCustomeropportunityrole(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "customeropportunityrole", e)
        {
        }

        public  TELVELORDynCustomeropportunityrole(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "customeropportunityrole", e, prop, s)
        {
        }

        public  TELVELORDynCustomeropportunityrole(ResetWrapperHandler fn, String PrimaryFieldValue)
            : base(fn, "customeropportunityrole")
        {
        }

        public  TELVELORDynCustomeropportunityrole(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "customeropportunityrole", CrmId)
        {
        }

        public  TELVELORDynCustomeropportunityrole(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "customeropportunityrole", e)
        {
        }

        public  TELVELORDynCustomeropportunityrole(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "customeropportunityrole", e, prop, s)
        {
        }
    
        
        [CrmDyn("customeropportunityrole")]
        public Guid customeropportunityroleid {get { return KeyPropertyValue("customeropportunityroleid"); }
        set { AddKeyProperty("customeropportunityroleid", value); }}

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Writes the key only when dicProperty has no customeropportunityroleid entry or holds
            // a different Guid. When the stored Guid already equals crmId, the setter is skipped
            // and AddKeyProperty is not called again for the same value.
            if (!dicProperty.ContainsKey("customeropportunityroleid") || KeyPropertyValue("customeropportunityroleid") != crmId)
                customeropportunityroleid = crmId;
        }

        /// <summary>
        /// Maps the generic primary-key accessor onto customeropportunityroleid, so code working on
        /// any DynEntity reads and writes this key.
        /// </summary>
        public override Guid  PrimaryKeyGuidValue
        {
            get
            {
                return customeropportunityroleid;
            }
            set
            {
                customeropportunityroleid = value;
            }
        }


        public override String PrimaryFieldName
        {
            get
            {
                // plus de champ primaire
                return string.Empty;
            }
            set
            {
                // impossible de modifier le nom d'un champ primaire
            }
        }

        public String DefaultCustomerName
        {
            get
            {
                return _DefaultCustomerName;
            }
            set
            {
                // Only account and contact are accepted. Any other value, null included, is
                // ignored and the previous type stays; for example, setting lead after contact
                // leaves contact.
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultCustomerName = value;
                        break;
                }
            }
        }
        [CrmDyn("customeropportunityrole")]
        public Guid customerid
        {
            get { return CustomerPropertyValue("customerid"); }
            // The Guid is stored with the current DefaultCustomerName as its type, so set
            // DefaultCustomerName first. With contact chosen, customerid = g stores g as a
            // contact; otherwise it is stored as an account.
            set { AddCustomerProperty("customerid",_DefaultCustomerName, value); }
        }

        public String customerType
        {
            // Reads back the type stored with customerid. This can differ from DefaultCustomerName
            // when the value was written by SetContactCustomerid.
            get { return CustomerPropertyType("customerid"); }
        }

        public void SetContactCustomerid(Guid contactid)
        {
            // Bypasses DefaultCustomerName and always tags the Guid as contact, without changing
            // the default that the customerid setter uses.
            AddCustomerProperty("customerid","contact", contactid);
        }
    
    
        [CrmDyn("customeropportunityrole")]
        public String description {get { return StringPropertyValue("description"); }
        set { AddStringProperty("description", value); }}
    
        [CrmDyn("customeropportunityrole")]
        public Guid opportunityid {get { return LookupPropertyValue("opportunityid"); }
        set { AddLookupProperty("opportunityid", "opportunity", value); }}
        public String opportunityName
        {
            get { return LookupPropertyName("opportunityid"); }
        }
    
        [CrmDyn("customeropportunityrole")]
        public Guid opportunityroleid {get { return LookupPropertyValue("opportunityroleid"); }
        set { AddLookupProperty("opportunityroleid", "relationshiprole", value); }}
        public String opportunityroleName
        {
            get { return LookupPropertyName("opportunityroleid"); }
        }
        /// <summary>
        /// Returns the same lookup name as opportunityroleName.
        /// </summary>
        public String opportunityroleidname
        {
            get { return LookupPropertyName("opportunityroleid"); }
        }
        [CrmDyn("customeropportunityrole")]
        public Int32 opportunitystatecode {get { return NumberPropertyValue("opportunitystatecode"); }
        set { AddNumberProperty("opportunitystatecode", value); }}
    
        [CrmDyn("customeropportunityrole")]
        public Int32 opportunitystatuscode {get { return NumberPropertyValue("opportunitystatuscode"); }
        set { AddNumberProperty("opportunitystatuscode", value); }}
    
        [CrmDyn("customeropportunityrole")]
        public Guid owningbusinessunit {get { return LookupPropertyValue("owningbusinessunit"); }
        set { AddLookupProperty("owningbusinessunit", "businessunit", value); }}
    
        [CrmDyn("customeropportunityrole")]
        public Guid owninguser {get { return LookupPropertyValue("owninguser"); }
        set { AddLookupProperty("owninguser", "systemuser", value); }}
    
        [CrmDyn("customeropportunityrole")]
        public Guid uniquedscid {get { return UniqueIdentifierPropertyValue("uniquedscid"); }
        set { AddUniqueIdentifierProperty("uniquedscid", value); }}
    
        /// <summary>
        /// Factory built with the entity name; DynType and DynTypename report this class and that
        /// name.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("customeropportunityrole")
                {
                }
            public override Type DynType { get { return typeof(TELVELORDynCustomeropportunityrole); } }
            public override String DynTypename { get { return "customeropportunityrole"; } }
            public override DynEntity Build()
            {
                return new TELVELORDynCustomeropportunityrole();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                // No column set is available here, so the four-argument constructor receives null
                // for it.
                return new TELVELORDynCustomeropportunityrole(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                return new TELVELORDynCustomeropportunityrole(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new TELVELORDynCustomeropportunityrole(w, PrimaryKeyValue);
            }
        }
    }
}
