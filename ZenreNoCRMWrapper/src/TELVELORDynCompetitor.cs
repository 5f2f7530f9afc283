/*
 * Maps the CRM "competitor" record onto typed properties, each forwarding one attribute name to a
 * DynEntity helper picked by the attribute's kind: string, number, picklist, float, decimal, money
 * or lookup. Two address blocks, address1_ and address2_, repeat the same set of fields under
 * separate attribute names. The constructors mirror each other for a CRMWrapperBase or a
 * ResetWrapperHandler, and each passes "competitor" to the base. The nested Ftor builds instances,
 * and the static constructor creates one Ftor before the class is first used. This type reports no
 * owner property and exposes organizationid as read-only.
 */
using System;
using System.Data;
using System.ComponentModel;
using Microsoft.Win32;
using System.Web;


namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Dynamic Competitor
	/// </summary>
	public  class TELVELORDynCompetitor : DynEntity
	{
		/// <summary>
		/// This runs once, before the first instance or static access. The new Ftor is dropped at
		/// once, so whatever it sets up happens in the DFactor constructor given "competitor".
		/// </summary>
		static TELVELORDynCompetitor() 
		{
			new Ftor();
		}

		/// <summary>
		/// Tells the base that competitor records have no owner property.
		/// </summary>
		public override bool HasOwnerProperty
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// constructor
		/// </summary>
		public TELVELORDynCompetitor() : base(){}
        /// <summary>
        /// Creates a competitor attached to a wrapper, optionally giving it a primary name.
        /// </summary>
        public TELVELORDynCompetitor(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w,"competitor")
		{
			// Only the exact empty string is skipped. A null PrimaryFieldValue still reaches name
			// and is stored through AddStringProperty.
			if (PrimaryFieldValue!=string.Empty)
			{
				this.name  = PrimaryFieldValue;
			}
		}
        public TELVELORDynCompetitor(CRMWrapperBase w, Guid CrmId) : base(w, "competitor", CrmId) {}
        /// <summary>
        /// Wraps an existing entity without property descriptors or a column set, since both are
        /// passed as null.
        /// </summary>
        public TELVELORDynCompetitor(CRMWrapperBase w, InternalDynamicEntity e) : base(w, "competitor", e, null, null) { }
        public TELVELORDynCompetitor(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "competitor", e, prop, s) { }

        /// <summary>
        /// Parallel to the wrapper-based overloads, but the base receives a ResetWrapperHandler
        /// instead; the primary-name check behaves the same way.
        /// </summary>
        public TELVELORDynCompetitor(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "competitor")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.name = PrimaryFieldValue;
            }
        }
        public TELVELORDynCompetitor(ResetWrapperHandler fn, Guid CrmId) : base(fn, "competitor", CrmId) { }
        public TELVELORDynCompetitor(ResetWrapperHandler fn, InternalDynamicEntity e) : base(fn, "competitor", e, null, null) { }
        public TELVELORDynCompetitor(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "competitor", e, prop, s) { }

 		/// <summary>
 		/// This is the primary key, so it goes through KeyPropertyValue and AddKeyProperty rather
 		/// than the helpers used for ordinary attributes.
 		/// </summary>
 		[CrmDyn("competitor")]
		public Guid competitorid
		{
			get{ return KeyPropertyValue ("competitorid");}
			set{ AddKeyProperty ("competitorid", value);}
		}
        protected override void SetCrmIdProperty(Guid crmId)
        {
			// The key is rewritten only when none is stored or the stored value differs.
			// ContainsKey runs first, so a missing key is never read, and setting the same id
			// twice adds nothing.
			if (!dicProperty.ContainsKey("competitorid") || KeyPropertyValue("competitorid") != crmId)
			{
				this.competitorid = crmId;
			}
        }

        /// <summary>
        /// Lets generic base code get and set the key without knowing that it is named
        /// competitorid.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return competitorid; }
			set{ competitorid = value;}
		}

        public override string PrimaryFieldName
        {
            get { return "name"; }
			// Setting the primary field name has no effect, so it always stays "name".
			set
			{ 
			}
		}
        /// <summary>
        /// Another path to the "name" attribute, so this property and name always hold the same
        /// value.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
			set{ name = value;}
		}


		/// <summary>
		/// Picklist attributes hold the integer option value. The matching codename attribute is a
		/// separate string property, and setting one here does not update the other.
		/// </summary>
		[CrmDyn("competitor")]
		public int address1_addresstypecode
		{
			get{ return PicklistPropertyIntValue ("address1_addresstypecode");}
			set{ AddPicklistProperty ("address1_addresstypecode", value);}
		}

		[CrmDyn("competitor")]
		public string address1_addresstypecodename
		{
			get{ return StringPropertyValue ("address1_addresstypecodename");}
			set{ AddStringProperty ("address1_addresstypecodename", value);}
		}

		[CrmDyn("competitor")]
		public string address1_city
		{
			get{ return StringPropertyValue ("address1_city");}
			set{ AddStringProperty ("address1_city", value);}
		}

		[CrmDyn("competitor")]
		public string address1_country
		{
			get{ return StringPropertyValue ("address1_country");}
			set{ AddStringProperty ("address1_country", value);}
		}

		[CrmDyn("competitor")]
		public string address1_county
		{
			get{ return StringPropertyValue ("address1_county");}
			set{ AddStringProperty ("address1_county", value);}
		}

		[CrmDyn("competitor")]
		public string address1_fax
		{
			get{ return StringPropertyValue ("address1_fax");}
			set{ AddStringProperty ("address1_fax", value);}
		}

		/// <summary>
		/// Coordinates are doubles that are written with AddFloatProperty and read back with
		/// DoublePropertyValue.
		/// </summary>
		[CrmDyn("competitor")]
		public double address1_latitude
		{
			get{ return DoublePropertyValue ("address1_latitude");}
			set{ AddFloatProperty ("address1_latitude", value);}
		}

		[CrmDyn("competitor")]
		public string address1_line1
		{
			get{ return StringPropertyValue ("address1_line1");}
			set{ AddStringProperty ("address1_line1", value);}
		}

		[CrmDyn("competitor")]
		public string address1_line2
		{
			get{ return StringPropertyValue ("address1_line2");}
			set{ AddStringProperty ("address1_line2", value);}
		}

		[CrmDyn("competitor")]
		public string address1_line3
		{
			get{ return StringPropertyValue ("address1_line3");}
			set{ AddStringProperty ("address1_line3", value);}
		}

		[CrmDyn("competitor")]
		public double address1_longitude
		{
			get{ return DoublePropertyValue ("address1_longitude");}
			set{ AddFloatProperty ("address1_longitude", value);}
		}

		[CrmDyn("competitor")]
		public string address1_name
		{
			get{ return StringPropertyValue ("address1_name");}
			set{ AddStringProperty ("address1_name", value);}
		}

		[CrmDyn("competitor")]
		public string address1_postalcode
		{
			get{ return StringPropertyValue ("address1_postalcode");}
			set{ AddStringProperty ("address1_postalcode", value);}
		}

		[CrmDyn("competitor")]
		public string address1_postofficebox
		{
			get{ return StringPropertyValue ("address1_postofficebox");}
			set{ AddStringProperty ("address1_postofficebox", value);}
		}

		[CrmDyn("competitor")]
		public int address1_shippingmethodcode
		{
			get{ return PicklistPropertyIntValue ("address1_shippingmethodcode");}
			set{ AddPicklistProperty ("address1_shippingmethodcode", value);}
		}

		[CrmDyn("competitor")]
		public string address1_shippingmethodcodename
		{
			get{ return StringPropertyValue ("address1_shippingmethodcodename");}
			set{ AddStringProperty ("address1_shippingmethodcodename", value);}
		}

		[CrmDyn("competitor")]
		public string address1_stateorprovince
		{
			get{ return StringPropertyValue ("address1_stateorprovince");}
			set{ AddStringProperty ("address1_stateorprovince", value);}
		}

		[CrmDyn("competitor")]
		public string address1_telephone1
		{
			get{ return StringPropertyValue ("address1_telephone1");}
			set{ AddStringProperty ("address1_telephone1", value);}
		}

		[CrmDyn("competitor")]
		public string address1_telephone2
		{
			get{ return StringPropertyValue ("address1_telephone2");}
			set{ AddStringProperty ("address1_telephone2", value);}
		}

		[CrmDyn("competitor")]
		public string address1_telephone3
		{
			get{ return StringPropertyValue ("address1_telephone3");}
			set{ AddStringProperty ("address1_telephone3", value);}
		}

		[CrmDyn("competitor")]
		public string address1_upszone
		{
			get{ return StringPropertyValue ("address1_upszone");}
			set{ AddStringProperty ("address1_upszone", value);}
		}

		/// <summary>
		/// A plain whole number that goes through the number helpers, unlike the picklist codes
		/// above, which use the picklist helpers.
		/// </summary>
		[CrmDyn("competitor")]
		public int address1_utcoffset
		{
			get{ return NumberPropertyValue ("address1_utcoffset");}
			set{ AddNumberProperty ("address1_utcoffset", value);}
		}

		/// <summary>
		/// The address2_ fields repeat the address1_ fields one for one under their own attribute
		/// names. The two blocks share no code, so an edit to one leaves the other unchanged.
		/// </summary>
		[CrmDyn("competitor")]
		public int address2_addresstypecode
		{
			get{ return PicklistPropertyIntValue ("address2_addresstypecode");}
			set{ AddPicklistProperty ("address2_addresstypecode", value);}
		}

		[CrmDyn("competitor")]
		public string address2_addresstypecodename
		{
			get{ return StringPropertyValue ("address2_addresstypecodename");}
			set{ AddStringProperty ("address2_addresstypecodename", value);}
		}

		[CrmDyn("competitor")]
		public string address2_city
		{
			get{ return StringPropertyValue ("address2_city");}
			set{ AddStringProperty ("address2_city", value);}
		}

		[CrmDyn("competitor")]
		public string address2_country
		{
			get{ return StringPropertyValue ("address2_country");}
			set{ AddStringProperty ("address2_country", value);}
		}

		[CrmDyn("competitor")]
		public string address2_county
		{
			get{ return StringPropertyValue ("address2_county");}
			set{ AddStringProperty ("address2_county", value);}
		}

		[CrmDyn("competitor")]
		public string address2_fax
		{
			get{ return StringPropertyValue ("address2_fax");}
			set{ AddStringProperty ("address2_fax", value);}
		}

		[CrmDyn("competitor")]
		public double address2_latitude
		{
			get{ return DoublePropertyValue ("address2_latitude");}
			set{ AddFloatProperty ("address2_latitude", value);}
		}

		[CrmDyn("competitor")]
		public string address2_line1
		{
			get{ return StringPropertyValue ("address2_line1");}
			set{ AddStringProperty ("address2_line1", value);}
		}

		[CrmDyn("competitor")]
		public string address2_line2
		{
			get{ return StringPropertyValue ("address2_line2");}
			set{ AddStringProperty ("address2_line2", value);}
		}

		[CrmDyn("competitor")]
		public string address2_line3
		{
			get{ return StringPropertyValue ("address2_line3");}
			set{ AddStringProperty ("address2_line3", value);}
		}

		[CrmDyn("competitor")]
		public double address2_longitude
		{
			get{ return DoublePropertyValue ("address2_longitude");}
			set{ AddFloatProperty ("address2_longitude", value);}
		}

		[CrmDyn("competitor")]
		public string address2_name
		{
			get{ return StringPropertyValue ("address2_name");}
			set{ AddStringProperty ("address2_name", value);}
		}

		[CrmDyn("competitor")]
		public string address2_postalcode
		{
			get{ return StringPropertyValue ("address2_postalcode");}
			set{ AddStringProperty ("address2_postalcode", value);}
		}

		[CrmDyn("competitor")]
		public string address2_postofficebox
		{
			get{ return StringPropertyValue ("address2_postofficebox");}
			set{ AddStringProperty ("address2_postofficebox", value);}
		}

		[CrmDyn("competitor")]
		public int address2_shippingmethodcode
		{
			get{ return PicklistPropertyIntValue ("address2_shippingmethodcode");}
			set{ AddPicklistProperty ("address2_shippingmethodcode", value);}
		}

		[CrmDyn("competitor")]
		public string address2_shippingmethodcodename
		{
			get{ return StringPropertyValue ("address2_shippingmethodcodename");}
			set{ AddStringProperty ("address2_shippingmethodcodename", value);}
		}

		[CrmDyn("competitor")]
		public string address2_stateorprovince
		{
			get{ return StringPropertyValue ("address2_stateorprovince");}
			set{ AddStringProperty ("address2_stateorprovince", value);}
		}

		[CrmDyn("competitor")]
		public string address2_telephone1
		{
			get{ return StringPropertyValue ("address2_telephone1");}
			set{ AddStringProperty ("address2_telephone1", value);}
		}

		[CrmDyn("competitor")]
		public string address2_telephone2
		{
			get{ return StringPropertyValue ("address2_telephone2");}
			set{ AddStringProperty ("address2_telephone2", value);}
		}

		[CrmDyn("competitor")]
		public string address2_telephone3
		{
			get{ return StringPropertyValue ("address2_telephone3");}
			set{ AddStringProperty ("address2_telephone3", value);}
		}

		[CrmDyn("competitor")]
		public string address2_upszone
		{
			get{ return StringPropertyValue ("address2_upszone");}
			set{ AddStringProperty ("address2_upszone", value);}
		}

		[CrmDyn("competitor")]
		public int address2_utcoffset
		{
			get{ return NumberPropertyValue ("address2_utcoffset");}
			set{ AddNumberProperty ("address2_utcoffset", value);}
		}

		/// <summary>
		/// Goes through the decimal helpers, while the revenue fields below are money attributes
		/// with their own helpers, even though all three surface as decimal.
		/// </summary>
		[CrmDyn("competitor")]
		public decimal exchangerate
		{
			get{ return DecimalPropertyValue ("exchangerate");}
			set{ AddDecimalProperty ("exchangerate", value);}
		}

		[CrmDyn("competitor")]
		public string keyproduct
		{
			get{ return StringPropertyValue ("keyproduct");}
			set{ AddStringProperty ("keyproduct", value);}
		}

		[CrmDyn("competitor")]
		public override string name
		{
			get{ return StringPropertyValue ("name");}
			set{ AddStringProperty ("name", value);}
		}

		[CrmDyn("competitor")]
		public string opportunities
		{
			get{ return StringPropertyValue ("opportunities");}
			set{ AddStringProperty ("opportunities", value);}
		}

		/// <summary>
		/// This override has no setter, so the organization can be read from the record but cannot
		/// be assigned through this property.
		/// </summary>
		[CrmDyn("competitor")]
		public override Guid organizationid
		{
 			get{ return LookupPropertyValue("organizationid");}
		}

		[CrmDyn("competitor")]
		public string overview
		{
			get{ return StringPropertyValue ("overview");}
			set{ AddStringProperty ("overview", value);}
		}

		[CrmDyn("competitor")]
		public string referenceinfourl
		{
			get{ return StringPropertyValue ("referenceinfourl");}
			set{ AddStringProperty ("referenceinfourl", value);}
		}

		/// <summary>
		/// A money attribute exposed as decimal. reportedrevenue_base is stored under its own name
		/// and is not derived from this value in this class.
		/// </summary>
		[CrmDyn("competitor")]
		public decimal reportedrevenue
		{
			get{ return MoneyPropertyValue ("reportedrevenue");}
			set{ AddMoneyProperty ("reportedrevenue", value);}
		}

		[CrmDyn("competitor")]
		public decimal reportedrevenue_base
		{
			get{ return MoneyPropertyValue ("reportedrevenue_base");}
			set{ AddMoneyProperty ("reportedrevenue_base", value);}
		}

		/// <summary>
		/// Stored as a plain number with no range check here, so any int is accepted, including
		/// values outside one to four.
		/// </summary>
		[CrmDyn("competitor")]
		public int reportingquarter
		{
			get{ return NumberPropertyValue ("reportingquarter");}
			set{ AddNumberProperty ("reportingquarter", value);}
		}

		[CrmDyn("competitor")]
		public int reportingyear
		{
			get{ return NumberPropertyValue ("reportingyear");}
			set{ AddNumberProperty ("reportingyear", value);}
		}

		[CrmDyn("competitor")]
		public string stockexchange
		{
			get{ return StringPropertyValue ("stockexchange");}
			set{ AddStringProperty ("stockexchange", value);}
		}

		[CrmDyn("competitor")]
		public string strengths
		{
			get{ return StringPropertyValue ("strengths");}
			set{ AddStringProperty ("strengths", value);}
		}

		[CrmDyn("competitor")]
		public string threats
		{
			get{ return StringPropertyValue ("threats");}
			set{ AddStringProperty ("threats", value);}
		}

		[CrmDyn("competitor")]
		public string tickersymbol
		{
			get{ return StringPropertyValue ("tickersymbol");}
			set{ AddStringProperty ("tickersymbol", value);}
		}

		[CrmDyn("competitor")]
		public int timezoneruleversionnumber
		{
			get{ return NumberPropertyValue ("timezoneruleversionnumber");}
			set{ AddNumberProperty ("timezoneruleversionnumber", value);}
		}

		/// <summary>
		/// The setter names "transactioncurrency" as the lookup's target entity. The property below
		/// returns the lookup's display name and cannot be set.
		/// </summary>
		[CrmDyn("competitor")]
		public Guid transactioncurrencyid { get { return LookupPropertyValue("transactioncurrencyid"); } set { AddLookupProperty("transactioncurrencyid", "transactioncurrency", value); } }
		[CrmDyn("competitor")]
		public string transactioncurrencyidName { get { return LookupPropertyName("transactioncurrencyid"); } }

		[CrmDyn("competitor")]
		public string weaknesses
		{
			get{ return StringPropertyValue ("weaknesses");}
			set{ AddStringProperty ("weaknesses", value);}
		}

		[CrmDyn("competitor")]
		public string websiteurl
		{
			get{ return StringPropertyValue ("websiteurl");}
			set{ AddStringProperty ("websiteurl", value);}
		}

		/// <summary>
		/// Stored through the float helper, and any double is passed on without a range check.
		/// </summary>
		[CrmDyn("competitor")]
		public double winpercentage
		{
			get{ return DoublePropertyValue ("winpercentage");}
			set{ AddFloatProperty ("winpercentage", value);}
		}

		[CrmDyn("competitor")]
		public string yominame
		{
			get{ return StringPropertyValue ("yominame");}
			set{ AddStringProperty ("yominame", value);}
		}
	
		/// <summary>
		/// Factor class for DynEntity.GetByDynType
		/// </summary>
		protected class Ftor : DynEntity.DFactor
		{
			/// <summary>
			/// Constructor: Registers type
			/// </summary>
			public Ftor () : base("competitor") {}

			/// <summary>
			/// returns the System.Type of instance to create
			/// </summary>
			public override Type DynType 
			{
				get{ return typeof (TELVELORDynCompetitor);}
			}

			/// <summary>
			/// returns CRM type name
			/// </summary>
			public override string DynTypename 
			{
				get{ return "competitor";}
			}

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <returns></returns>
			public override DynEntity Build ()
			{
				// Uses the parameterless constructor, so the instance has no wrapper or handler
				// attached.
				return new TELVELORDynCompetitor ();
			}

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <param name="w">wrapper</param>
			/// <param name="dEntity">InternalDynamicEntity</param>
			/// <param name="wproperties">PropertyCollection</param>
			/// <returns></returns>
			public  override DynEntity Build (CRMWrapperBase w , InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				// The column set is left null; the supplied entity and property descriptors are
				// passed on unchanged.
				return new TELVELORDynCompetitor (w, dEntity, wproperties, null);
			}

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <param name="w">wrapper</param>
			/// <param name="PrimaryFieldValue">PrimaryName field value</param>
			/// <returns></returns>
			
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				// Goes through the primary-name constructor, so an empty string leaves name unset
				// while null is still assigned.
				return new TELVELORDynCompetitor(w, PrimaryFieldValue);
			}
			

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <param name="w">wrapper</param>
			/// <param name="PrimaryKeyValue">PrimaryKey field Value</param>
			/// <returns></returns>
			
			public  override DynEntity Build (CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				// Goes through the id constructor, which hands the key to the base together with
				// the entity name "competitor".
				return new TELVELORDynCompetitor (w, PrimaryKeyValue);
			}
		}
	}
}
