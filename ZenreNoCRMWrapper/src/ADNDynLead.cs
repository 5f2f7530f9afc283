/*
 * Wraps a CRM "lead" record as a typed object derived from TELVELORDynCustomer, with each property
 * reading or writing one attribute through inherited typed accessors. Constructors pass "lead" to
 * the base and may fill firstname and lastname. The string-taking Factory Build fills lastname,
 * while the primary field reported to callers is fullname. The customerid setter depends on
 * DefaultCustomerName being set beforehand. Status changes and name searches are delegated to
 * wrapper.Util, and the nested Ftor maps its Build overloads onto the constructors.
 */
#region Using Directives

using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper;
using System.Linq.Expressions;

#endregion

namespace ZenreNo.CRMWrapper
{
    public class ADNDynLead : TELVELORDynCustomer
    {
        #region Constructors
        /// <summary>
        /// Runs once per type before first use. The Ftor created here is not stored, so any effect
        /// comes from its constructor passing "lead" to DFactor.
        /// </summary>
        static ADNDynLead()
        {
            new Ftor();
        }

        public
         ADNDynLead()
        
            : base()
        {
        }

        public
         ADNDynLead(CRMWrapperBase w,Guid CrmId)
        
            : base(w, "lead", CrmId)
        {
        }

        /// <summary>
        /// Reached from Ftor's Build(w, string). Unlike the import wrapper, there is no
        /// empty-string check, so the value is always written to lastname.
        /// </summary>
        public
         ADNDynLead(CRMWrapperBase w,String wlastname)
            : base(w, "lead")
        {
            lastname=wlastname;
        }
        public
         ADNDynLead(CRMWrapperBase w,String wfirstname, String wlastname)
            : base(w, "lead")
        {
            firstname=wfirstname;
            lastname=wlastname;
        }

        public
         ADNDynLead(CRMWrapperBase w,InternalDynamicEntity dEntity)
            : this(w, dEntity, null, null)
        
        {
        }

        public
         ADNDynLead(CRMWrapperBase w,InternalDynamicEntity dEntity, PropertyDescriptorCollection prop, InternalColumnSet s)
        
            : base(w, "lead", dEntity, prop, s)
        {
        }

        public
         ADNDynLead(ResetWrapperHandler fn,Guid CrmId)
        
            : base(fn, "lead", CrmId)
        {
        }

        public
         ADNDynLead(ResetWrapperHandler fn,String wfirstname, String wlastname)
            : base(fn, "lead")
        {
            firstname = wfirstname;
            lastname = wlastname;
        }

        public
         ADNDynLead(ResetWrapperHandler fn,InternalDynamicEntity dEntity)
            : this(fn, dEntity, null, null)
        
        {
        }

        public
         ADNDynLead(ResetWrapperHandler fn,InternalDynamicEntity dEntity, PropertyDescriptorCollection prop, InternalColumnSet s)
        
            : base(fn, "lead", dEntity, prop, s)
        {
        }
        #endregion
        #region Properties

		// GUID properties

        [CrmDyn("lead")]
        public
         Guid leadid
        
        
        {
            get
            {
                return KeyPropertyValue("leadid");
            }
            set
            {
                AddKeyProperty("leadid", value);
            }
        }

        protected 
        
         override void SetCrmIdProperty(Guid crmId)
        {

            // Assigns leadid only when it is missing or holds a different Guid. The ContainsKey
            // check short-circuits before KeyPropertyValue is read.
            if (!dicProperty.ContainsKey("leadid") || (KeyPropertyValue("leadid") != crmId))
            {
                leadid = crmId;
            }
        }


        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return leadid;
            }
            set
            {
                leadid = value;
            }
        }

        /// <summary>
        /// The setter ignores its value, so the name is fixed at "fullname".
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "fullname";
            }
            set
            {
            }

        }
        /// <summary>
        /// Exposes fullname as the primary field, even though the name-based constructors fill
        /// firstname and lastname rather than fullname.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get
            {
                return fullname;
            }
            set
            {
                fullname = value;
            }
        }

        // Other properties

        [CrmDyn("lead")]
        public
         String firstname
        
        
        {
            get
            {
                return StringPropertyValue("firstname");
            }
            set
            {
                AddStringProperty("firstname", value);
            }
        }

        [CrmDyn("lead")]
        public
         String lastname
        
        
        {
            get
            {
                return StringPropertyValue("lastname");
            }
            set
            {
                AddStringProperty("lastname", value);
            }
        }

		   
        
        /// <summary>
        /// Entity type used when customerid is assigned through its setter, starting as "account".
        /// </summary>
        private string _DefaultCustomerName = "account";

        public string DefaultCustomerName
        {
            get
            {
                return _DefaultCustomerName;
                
            }
            set
            {
                // Only "account" and "contact" are accepted. Any other value, including null, is
                // silently ignored and the previous value is kept. For example, assigning
                // "systemuser" leaves "account" in place.
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultCustomerName = value;
                        break;
                    default:
                        break;
                }
            }
        }

        [CrmDyn("lead")]
        public
         Guid customerid
        
        
        {
            get
            {
                return CustomerPropertyValue("customerid");
            }
            set
            {
                // The reference type is taken from DefaultCustomerName at the moment of
                // assignment, so set that first. For example, DefaultCustomerName = "contact"
                // followed by customerid = g stores g as a contact reference.
                AddCustomerProperty("customerid", DefaultCustomerName, value);
            }
        }

        
        /// <summary>
        /// Reports the entity type stored with the customerid reference, which may differ from
        /// DefaultCustomerName if the record was loaded or set through SetContactCustomerid.
        /// </summary>
        public string customerType
        {
            get
            {
                return CustomerPropertyType("customerid");
            }
        }

        /// <summary>
        /// Bypasses DefaultCustomerName and always stores the reference with the type "contact".
        /// </summary>
        public void SetContactCustomerid(Guid contactid)
        {
            AddCustomerProperty("customerid", "contact", contactid);
        }

		
        [CrmDyn("lead")]
        public
         String companyname
        
        
        {
            get
            {
                return StringPropertyValue("companyname");
            }
            set
            {
                AddStringProperty("companyname", value);
            }
        }

        [CrmDyn("lead")]
        public
         String jobtitle
        
        
        {
            get
            {
                return StringPropertyValue("jobtitle");
            }
            set
            {
                AddStringProperty("jobtitle", value);
            }
        }

        [CrmDyn("lead")]
        public
         String subject
        
        
        {
            get
            {
                return StringPropertyValue("subject");
            }
            set
            {
                AddStringProperty("subject", value);
            }
        }

        [CrmDyn("lead")]
        public
         String salutation
        
        
        {
            get
            {
                return StringPropertyValue("salutation");
            }
            set
            {
                AddStringProperty("salutation", value);
            }
        }

        [CrmDyn("lead")]
        public
         String mobilephone
        
        
        {
            get
            {
                return StringPropertyValue("mobilephone");
            }
            set
            {
                AddStringProperty("mobilephone", value);
            }
        }

        [CrmDyn("lead")]
        public
         Int32 numberofemployees
        
        
        {
            get
            {
                // Returns 0 when the attribute is absent, so a missing value and an explicit zero
                // look the same to callers.
                if (ContainsKey("numberofemployees"))
                {
                    return NumberPropertyValue("numberofemployees");
                }
                else
                    return 0;
            }
            set
            {
                AddNumberProperty("numberofemployees", value);
            }
        }

        [CrmDyn("lead")]
        public
         Guid campaignid
        
        
        {
            get
            {
                // The property is named campaignid, but it maps to the attribute "adn_campaignid"
                // with the target type "campaign". The name accessor below uses the same
                // attribute.
                return LookupPropertyValue("adn_campaignid");
            }
            set
            {
                AddLookupProperty("adn_campaignid", "campaign", value);
            }
        }

        
        public string campaignName
        {
            get
            {
                return LookupPropertyName("adn_campaignid");
                
            }
        }

        [CrmDyn("lead")]
        public
         Int32 leadsourcecode
        
        
        {
            get
            {
                return PicklistPropertyIntValue("leadsourcecode");
            }
            set
            {
                AddPicklistProperty("leadsourcecode", value);
            }
        }

        
        public string leadsourcecodeLabel
        {
            get
            {
                // Returns an empty string when no leadsourcecode is stored, instead of asking for
                // a label that has no value behind it.
                if (ContainsKey("leadsourcecode"))
                    return PicklistPropertyLabelValue("leadsourcecode");
                else
                    return string.Empty;
            }
        }

        [CrmDyn("lead")]
        public
         Int32 leadqualitycode
        
        
        {
            get
            {
                return PicklistPropertyIntValue("leadqualitycode");
            }
            set
            {
                AddPicklistProperty("leadqualitycode", value);
            }
        }

        
        public string leadqualitycodeLabel
        {
            get
            {
                if (ContainsKey("leadqualitycode"))
                {
                    return PicklistPropertyLabelValue("leadqualitycode");
                }
                else
                    return string.Empty;
            }
        }

        [CrmDyn("lead")]
        public
         Guid owningbusinessunit
        
        
        {
            get
            {
                return LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }

        [CrmDyn("lead")]
        public
        override Guid ownerid
        
        
        {
            get
            {
                // Returns Guid.Empty when no owner is stored. The setter always records the owner
                // with the type "systemuser".
                if (ContainsKey("ownerid"))
                {
                    return OwnerPropertyValue("ownerid");
                }
                else
                    return Guid.Empty;
            }
            set
            {
                AddOwnerProperty("ownerid", "systemuser", value);
            }
        }
	    #endregion

        #region Lead Status Reasons (statecode/statuscode)
        /// <summary>
        /// Delegates to wrapper.Util.SetLeadState, passing this record along with the target state,
        /// status code and isAdmin flag unchanged. The status is a plain int, so callers cast from
        /// the enums below, for example (int)DisqualifiedLead.Lost = 4.
        /// </summary>
        public void SetState(LeadState st, int status, bool isAdmin)
        {
            this.wrapper.Util.SetLeadState(this, st, status, isAdmin); 
        }


        #region Lead Status Reasons
        /// <summary>
        /// Implicit values: Open = 0, Qualified = 1, Disqualified = 2.
        /// </summary>
        public enum LeadState
        {
            Open,
            Qualified,
            Disqualified

        }

        /// <summary>
        /// Contacted follows New, so the codes are New = 1 and Contacted = 2.
        /// </summary>
        public enum OpenLead
        {
            New =1,
            Contacted
        }

        public enum QualifiedLead
        {
            Qualified=3


        }

        /// <summary>
        /// Codes count up from Lost = 4: CannotContact = 5, NoLongerInterested = 6, Canceled = 7.
        /// </summary>
        public enum DisqualifiedLead
        {
            Lost =4 ,
            CannotContact,
            NoLongerInterested,
            Canceled
        }

        #endregion

        public static ADNDynLead FindLeadByName(CRMWrapperBase Wrapper, ADNDynLead wdyn2, bool CreateIfNotFound,ref bool created,DynEntityCopyDelegate fn)
        {
            // The ref flag is copied into a local, passed by ref to Util.FindLeadByName, and then
            // written back. The caller's created therefore ends up with whatever that call set.
            bool w = created;
            ADNDynLead r = Wrapper.Util.FindLeadByName(wdyn2, CreateIfNotFound, ref w, fn);
            created = w;
            return r;
        }

        #endregion

        #region Factory class
	    /// <summary>
	    /// Factory for "lead" records. The three-argument Build passes a null column set, and
	    /// Build(w, string) treats its string as lastname, not as fullname.
	    /// </summary>
	    protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("lead")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynLead); }
            }

            public override string DynTypename
            {
                get
                {
                    return "lead";
                }
            }

            public override DynEntity Build()
            {
                return new ADNDynLead();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynLead(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynLead(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynLead(w, PrimaryKeyValue);
            }
 

        }
        #endregion
    }

}
