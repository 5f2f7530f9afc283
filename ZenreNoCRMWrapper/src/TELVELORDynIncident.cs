namespace ZenreNo.CRMWrapper
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;

	/// <summary>
	/// Implementa l'accesso ad un'entita' Incident di CRM, in stile Dynamic
	/// </summary>
    public class TELVELORDynIncident : DynEntity
	{	
		/// <summary>
		/// The new Ftor is not kept, so this line only matters for what the DFactor base
		/// constructor does with "incident"; a static constructor runs it once, before the type is
		/// first used.
		/// </summary>
		static TELVELORDynIncident()
		{
			new TELVELORDynIncident.Ftor();
		}
		
		#region override
		/// <summary>
		/// Always true for incidents, which matches the owningbusinessunit lookup this class
		/// exposes.
		/// </summary>
		public override bool HasOwningBusinessUnitProperty
		{
			get { return true; }
		}
		#endregion

		#region costruttori
        /// <summary>
        /// Ftor.Build() uses this constructor; it sets neither a wrapper nor an entity name.
        /// </summary>
        public TELVELORDynIncident()
        {
        }

        public TELVELORDynIncident(CRMWrapperBase w, string PrimaryFiedlValue) :
        base(w, "incident")
        {
            // The given value becomes the title, which is this entity's primary field.
            this.title = PrimaryFiedlValue;
        }

        public TELVELORDynIncident(CRMWrapperBase w, Guid CrmId) :
            base(w, "incident", CrmId)
        { }

        public TELVELORDynIncident(CRMWrapperBase w, InternalDynamicEntity e) :
            base(w, "incident", e, null, null)
        { }

        public TELVELORDynIncident(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) :
            base(w, "incident", e, prop, s)
        { }

        public TELVELORDynIncident(ResetWrapperHandler fn, string PrimaryFiedlValue) :
        base(fn, "incident")
        {
            // Same as the wrapper overload, but the base receives a ResetWrapperHandler instead of
            // a wrapper.
            this.title = PrimaryFiedlValue;
        }

        public TELVELORDynIncident(ResetWrapperHandler fn, Guid CrmId):
            base(fn, "incident", CrmId)
        { }

        public TELVELORDynIncident(ResetWrapperHandler fn, InternalDynamicEntity e) :
            base(fn, "incident", e, null, null)
        { }

        public TELVELORDynIncident(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) :
            base(fn, "incident", e, prop, s)
        { }
		
		#endregion

		#region proprieta' Primary Key e Primary Field
		/// <summary>
		/// The identifier of the incident (case). (Guid)
		/// <para>non puo' essere nullo</para>
		/// </summary>
		[CrmDyn("incident")]
        public Guid incidentid
        {
            get { return KeyPropertyValue("incidentid"); }
            set { AddKeyProperty("incidentid", value); }
        }

		/// <summary>
		/// Se non corrisponde a quello della entità, imposta il nuovo id
		/// </summary>
		/// <param name="crmId"></param>
		protected override void SetCrmIdProperty(Guid crmId)
		{
			// ContainsKey is tested first so KeyPropertyValue is read only when the key is
			// present. An id that already matches is not written again.
			if(!dicProperty.ContainsKey("incidentid") || this.KeyPropertyValue("incidentid") != crmId)
				this.incidentid = crmId;
		}
		
        /// <summary>
        /// Reads and writes go through incidentid.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.incidentid;
            }
            set
            {
                this.incidentid = value;
            }
        }

        public override string PrimaryFieldName
        {
            get { return "title"; }
            // The setter ignores its value, so the primary field name is always "title".
            set {}
        }

        /// <summary>
        /// Reads and writes go through title, so changing one changes the other.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return this.title; }
            set { this.title = value; }
        }
		
		#endregion proprieta' Primary Key e Primary Field

		#region proprieta' di sistema
		
		/// <summary>
		/// Type additional information about the case. (String).
		/// </summary>
        [CrmDyn("incident")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }
		
		/// <summary>
		/// Type the case title. (String)
		/// <para>non puo' essere nullo</para>
		/// </summary>
        [CrmDyn("incident")]
        public string title
        {
            get { return StringPropertyValue("title"); }
            set { AddStringProperty("title", value); }
        }

		#region proprieta' personalizzate
        /// <summary>
        /// Starts as "account", so customerid is stored as an account until this is changed.
        /// </summary>
        private string _DefaultCustomerName = "account"; // account | contact
        public string DefaultCustomerName
        {
            get { return _DefaultCustomerName; }
            // Only "account" and "contact" are accepted. Any other value, null included, is
            // ignored without error and the previous value stays.
            set { switch (value)
                { 
                    case "account":
                    case "contact": _DefaultCustomerName = value;
                        break;
                    default: 
                        return;
                }
            }
        }

        [CrmDyn("incident")]
        public Guid customerid
        {
            get { return CustomerPropertyValue("customerid"); }
            // The customer type comes from DefaultCustomerName when this setter runs. Set
            // DefaultCustomerName before customerid, because changing it later does not change a
            // customer already stored.
            set { AddCustomerProperty("customerid", this.DefaultCustomerName, value); }
        }

        public string customerType
        {
            // Read from the stored customer property, so it can differ from DefaultCustomerName,
            // for example on an entity built from retrieved data or after SetContactCustomerid.
            get { return CustomerPropertyType("customerid"); }
        }

        /// <summary>
        /// Always stores the customer as a contact, whatever DefaultCustomerName holds, and leaves
        /// DefaultCustomerName unchanged.
        /// </summary>
        public void SetContactCustomerid(Guid contactid)
		{
			AddCustomerProperty("customerid", "contact", contactid);
		}
		#endregion
		
		/// <summary>
		/// Primary subject of a service case. (Lookup)
		/// <para>non puo' essere nullo</para>
		/// </summary>
        [CrmDyn("incident")]
        public Guid subjectid
        {
            get { return LookupPropertyValue("subjectid"); }
            set { AddLookupProperty("subjectid", "subject", value); }
        }
		
		/// <summary>
		/// Subject name. (Lookup Name)
		/// </summary>
        [CrmDyn("incident")]
        public string subjectName
        {
            // Returns an empty string when subjectid is absent, instead of reading a lookup name
            // that is not there.
            get {
                if (ContainsKey("subjectid"))
                    return LookupPropertyName("subjectid");
                else
                    return string.Empty;
            }
        }
		
		/// <summary>
		/// Ticket number of the case. (String)
		/// </summary>
        [CrmDyn("incident")]
        public string ticketnumber
        {
            get { return StringPropertyValue("ticketnumber"); }
            set { AddStringProperty("ticketnumber", value); }
        }
		
		/// <summary>
		/// Choose the product associated with this case. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid productid
        {
            get { return LookupPropertyValue("productid"); }
            set { AddLookupProperty("productid", "product", value); }
        }
		
		/// <summary>
		/// Type a serial number to identify the specific product. (String)
		/// </summary>
        [CrmDyn("incident")]
        public string productserialnumber
        {
            get { return StringPropertyValue("productserialnumber"); }
            set { AddStringProperty("productserialnumber", value); }
        }
		
		/// <summary>
		/// Choose the secondary contact for the case. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid responsiblecontactid
        {
            get { return LookupPropertyValue("responsiblecontactid"); }
            set { AddLookupProperty("responsiblecontactid", "contact", value); }
        }
		
		/// <summary>
		/// Enter the parent contract line item. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid contractdetailid
        {
            get { return LookupPropertyValue("contractdetailid"); }
            set { AddLookupProperty("contractdetailid", "contractdetail", value); }
        }
		
		/// <summary>
		/// Choose the service contract for the case. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid contractid
        {
            get { return LookupPropertyValue("contractid"); }
            set { AddLookupProperty("contractid", "contract", value); }
        }
		
		/// <summary>
		/// Shows the units actually covered under contract. (Integer)
		/// </summary>
        [CrmDyn("incident")]
        public int actualserviceunits
        {
            get { return NumberPropertyValue("actualserviceunits"); }
            set { AddNumberProperty("actualserviceunits", value); }
        }
		
		/// <summary>
		/// Shows the billed units of the case. (Integer)
		/// </summary>
        [CrmDyn("incident")]
        public int billedserviceunits
        {
            get { return NumberPropertyValue("billedserviceunits"); }
            set { AddNumberProperty("billedserviceunits", value); }
        }
		
		/// <summary>
		/// isdecrementing. (Boolean)
		/// </summary>
        [CrmDyn("incident")]
        public bool isdecrementing
        {
            get { return BooleanPropertyValue("isdecrementing"); }
            set { AddBooleanProperty("isdecrementing", value); }
        }
		
		/// <summary>
		/// Select the knowledge base article that can help solve the case. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid kbarticleid
        {
            get { return LookupPropertyValue("kbarticleid"); }
            set { AddLookupProperty("kbarticleid", "kbarticle", value); }
        }
		
		/// <summary>
		/// Choose the severity of the incident for prioritization and reporting purposes. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int severitycode
        {
            get { return PicklistPropertyIntValue("severitycode"); }
            set { AddPicklistProperty("severitycode", value); }
        }
        public string severitycodeLabel
        {
            get { return PicklistPropertyLabelValue("severitycode"); }
        }
		
		/// <summary>
		/// Select the level of service associated with the contract. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int contractservicelevelcode
        {
            get { return PicklistPropertyIntValue("contractservicelevelcode"); }
            set { AddPicklistProperty("contractservicelevelcode", value); }
        }
        public string contractservicelevelcodeLabel
        {
            get { return PicklistPropertyLabelValue("contractservicelevelcode"); }
        }
		
		/// <summary>
		/// Select the level of customer satisfaction. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int customersatisfactioncode
        {
            get { return PicklistPropertyIntValue("customersatisfactioncode"); }
            set { AddPicklistProperty("customersatisfactioncode", value); }
        }
        public string customersatisfactioncodeLabel
        {
            get { return PicklistPropertyLabelValue("customersatisfactioncode"); }
        }
		
		/// <summary>
		/// Shows the process stage code of the case. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int incidentstagecode
        {
            get { return PicklistPropertyIntValue("incidentstagecode"); }
            set { AddPicklistProperty("incidentstagecode", value); }
        }
        public string incidentstagecodeLabel
        {
            get { return PicklistPropertyLabelValue("incidentstagecode"); }
        }
		
		/// <summary>
		/// Select a priority so that cases can be handled in the appropriate order. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int prioritycode
        {
            get { return PicklistPropertyIntValue("prioritycode"); }
            set { AddPicklistProperty("prioritycode", value); }
        }
        public string prioritycodeLabel
        {
            get { return PicklistPropertyLabelValue("prioritycode"); }
        }
		
		/// <summary>
		/// Select the source of the case, such as phone call, email, or web, to identify the communication origin for reporting and analysis. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int caseorigincode
        {
            get { return PicklistPropertyIntValue("caseorigincode"); }
            set { AddPicklistProperty("caseorigincode", value); }
        }
        public string caseorigincodeLabel
        {
            get { return PicklistPropertyLabelValue("caseorigincode"); }
        }
		
		/// <summary>
		/// Select the category that best describes the type of case, such as Question, Problem, or Request. (Option Set)
		/// </summary>
        [CrmDyn("incident")]
        public int casetypecode
        {
            get { return PicklistPropertyIntValue("casetypecode"); }
            set { AddPicklistProperty("casetypecode", value); }
        }
        public string casetypecodeLabel
        {
            get { return PicklistPropertyLabelValue("casetypecode"); }
        }
		
		/// <summary>
		/// Type date and time when the case must be resolved. (DateTime)
		/// </summary>
        [CrmDyn("incident")]
        public string followupby
        {
            // Exposed as a string, not a DateTime, so callers pass and receive the date as text.
            get { return DateTimePropertyValue("followupby"); }
            set { AddDateTimeProperty("followupby", value); }
        }
		
		/// <summary>
		/// Owning BusinessUnit allocata da CRM in fase di inserimento. (Lookup)
		/// </summary>
        [CrmDyn("incident")]
        public Guid owningbusinessunit
        {
            // Stored as a businessunit lookup.
            get { return LookupPropertyValue("owningbusinessunit"); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }
        public string owningbusinessunitName
        {
            // No presence check is made here, unlike subjectName.
            get { return LookupPropertyName("owningbusinessunit"); }
        }

        /// <summary>
        /// Owner. (Owner)
        /// </summary>
        [CrmDyn("incident")]
        public override Guid ownerid
        {
            get
            {
                // Returns Guid.Empty when no owner is loaded, so callers can test for an owner
                // without a presence check.
                if (ContainsKey("ownerid"))
                    return OwnerPropertyValue("ownerid");
                else
                    return Guid.Empty;
            }
            // The owner is always written as a systemuser.
            set { AddOwnerProperty("ownerid", "systemuser", value); }
        }
		#endregion
		
	    #region metodi	
		#region smistamento dell'incident
		/// <summary>
		/// Smistamento di incident nell'ambito delle sue code asservite
		/// </summary>
		/// <param name="dynQ">Coda di tipo TELVELORDynQueue su cui far operare lo smistamento</param>
		/// <param name="type">tipologia di RouteType da eseguire. <seealso cref="RouteType"/></param>
		/// <param name="isAdmin">Se true il check di accesso alle code avviene con privilegi elevati</param>
        public void Route(ADNDynQueue dynQ, RouteType type, bool isAdmin)
        {
			// All routing work is handed to the wrapper's Util with this incident, the queue, the
			// route type and the admin flag unchanged.
			wrapper.Util.RouteIncident(this, dynQ, type, isAdmin);
        }
        #endregion
		
        #region relazioni
        public TELVELORDynCustomer RetrieveCustomer()
        {
            // Both customerType and customerid are read for the trace only when verbose tracing is
            // on.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]TELVELORDynIncident RetrieveCustomer BEG Entity: {0}, customerid: {1}",
                    this.customerType, this.customerid), CRMDynTraceSwitch.Sw.Info);
            
	        // The type read from the stored customer picks the entity to load. "lead" is handled
	        // here although the setters in this class only write "account" or "contact". Any other
	        // value, null included, falls through to return null.
	        switch (customerType)
	        {
	            case "account":
					// The account is built with this entity's wrapper and the same customerid,
					// then loaded through adminRetrieve.
					TELVELORDynAccount DAccount = new TELVELORDynAccount(this.wrapper, customerid);
					DAccount.adminRetrieve();
					if (DAccount != null)
					{
						if (CRMDynTraceSwitch.Sw.TraceVerbose)
							System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]TELVELORDynIncident RetrieveCustomer found account: {0}-{1}", DAccount.name, DAccount.accountid), CRMDynTraceSwitch.Sw.Info);
						return DAccount;
					}
					break;

				case "contact":
					TELVELORDynContact DContact = new TELVELORDynContact(this.wrapper, customerid);
					DContact.adminRetrieve();
					if (DContact != null)
					{
						if (CRMDynTraceSwitch.Sw.TraceVerbose)
							System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]TELVELORDynIncident RetrieveCustomer found contact: {0}-{1}", DContact.lastname, DContact.contactid), CRMDynTraceSwitch.Sw.Info);
						return DContact;
					}
					break;
					
				case "lead":
					ADNDynLead DLead = new ADNDynLead(this.wrapper, customerid);
					DLead.adminRetrieve();
					if (DLead != null)
					{
						if (CRMDynTraceSwitch.Sw.TraceVerbose)
							System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]TELVELORDynIncident RetrieveCustomer found lead: {0}-{1}", DLead.lastname, DLead.leadid), CRMDynTraceSwitch.Sw.Info);
						return DLead;
					}
					break;
	        }					
			return null;
        }
        #endregion
		#endregion
		
		#region DFactor
		/// <summary>
		/// Maps the entity name "incident" to this class and builds instances for it.
		/// </summary>
		protected class Ftor : DFactor
		{
			public Ftor() : base("incident")
			{}

			public override Type DynType
			{
				get
				{
					return typeof(TELVELORDynIncident);
				}
			}

			public override string DynTypename
			{
				get
				{
					return "incident";
				}
			}

			public override DynEntity Build()
			{
				return new TELVELORDynIncident();
			}

			/// <summary>
			/// The column set passed on is always null.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynIncident(w, dEntity, wproperties, null);
			}

			/// <summary>
			/// The given value becomes the new incident's title.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynIncident(w, PrimaryFieldValue);
			}

			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynIncident(w, PrimaryKeyValue);
			}

		}
		#endregion

    }
}
