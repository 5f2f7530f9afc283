/*
 * Maps the CRM "asyncoperation" record onto typed C# properties, each of which reads or writes one
 * named attribute through a DynEntity helper chosen by the attribute's kind (key, string, number,
 * boolean, picklist, lookup, unique identifier or date). The constructors come in two parallel
 * sets, one taking a CRMWrapperBase and one taking a ResetWrapperHandler, and each passes the
 * fixed entity name "asyncoperation" to the base. The nested Ftor reports the type and builds
 * instances. The static constructor creates one Ftor before the class is first used. Date
 * attributes are exposed as strings, not as DateTime.
 */
using System;
using System.Data;
using System.ComponentModel;
using Microsoft.Win32;
using System.Web;


namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Dynamic Asyncoperation
	/// </summary>
	public  class TELVELORDynAsyncoperation : DynEntity
	{
		/// <summary>
		/// This runs once, before the first instance is created or a static member is used. The new
		/// Ftor is not kept, so any lasting effect comes from the DFactor base constructor
		/// receiving "asyncoperation".
		/// </summary>
		static TELVELORDynAsyncoperation() 
		{
			new Ftor();
		}

		/// <summary>
		/// Tells the base that this record carries an owning business unit, which matches the
		/// owningbusinessunit lookup below.
		/// </summary>
		public override bool HasOwningBusinessUnitProperty
		{
			get
			{
				return true;
			}
		}


		/// <summary>
		/// constructor
		/// </summary>
		public TELVELORDynAsyncoperation() : base(){}
        public TELVELORDynAsyncoperation(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w,"asyncoperation")
		{
			// Only the exact empty string is skipped. Null does not equal string.Empty, so a null
			// PrimaryFieldValue is still written to name through AddStringProperty.
			if (PrimaryFieldValue!=string.Empty)
			{
				this.name  = PrimaryFieldValue;
			}
		}
        public TELVELORDynAsyncoperation(CRMWrapperBase w, Guid CrmId) : base(w, "asyncoperation", CrmId) {}
        /// <summary>
        /// Wraps an existing entity without property descriptors or a column set, since null is
        /// passed for both.
        /// </summary>
        public TELVELORDynAsyncoperation(CRMWrapperBase w, InternalDynamicEntity e) : base(w, "asyncoperation", e, null, null) { }
        public TELVELORDynAsyncoperation(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "asyncoperation", e, prop, s) { }

        /// <summary>
        /// Works the same as the CRMWrapperBase overloads, but hands the base a ResetWrapperHandler
        /// instead of a wrapper; the empty-string rule for the primary name is identical.
        /// </summary>
        public TELVELORDynAsyncoperation(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "asyncoperation")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.name = PrimaryFieldValue;
            }
        }
        public TELVELORDynAsyncoperation(ResetWrapperHandler fn, Guid CrmId) : base(fn, "asyncoperation", CrmId) { }
        public TELVELORDynAsyncoperation(ResetWrapperHandler fn, InternalDynamicEntity e) : base(fn, "asyncoperation", e, null, null) { }
        public TELVELORDynAsyncoperation(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "asyncoperation", e, prop, s) { }

 		/// <summary>
 		/// This is the record key, so it goes through KeyPropertyValue and AddKeyProperty rather
 		/// than the unique-identifier helpers used by correlationid.
 		/// </summary>
 		[CrmDyn("asyncoperation")]
		public Guid asyncoperationid
		{
			get{ return KeyPropertyValue ("asyncoperationid");}
			set{ AddKeyProperty ("asyncoperationid", value);}
		}
        protected override void SetCrmIdProperty(Guid crmId)
        {
			// The id is written only when no key is stored yet or the stored key differs.
			// ContainsKey is checked first, so KeyPropertyValue is never asked for an absent key,
			// and an equal id is left untouched.
			if (!dicProperty.ContainsKey("asyncoperationid") || KeyPropertyValue("asyncoperationid") != crmId)
			{
				this.asyncoperationid = crmId;
			}
        }

        /// <summary>
        /// Lets generic base code get and set the key without knowing that it is named
        /// asyncoperationid.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return asyncoperationid; }
			set{ asyncoperationid = value;}
		}

        public override string PrimaryFieldName
        {
            get { return "name"; }
			// Assignments are ignored, so the primary field name always stays "name".
			set
			{ 
			}
		}
        /// <summary>
        /// Reads and writes the same "name" attribute as the name property, so the two always
        /// agree.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
			set{ name = value;}
		}


		/// <summary>
		/// Like every date attribute here, this value travels as a string through
		/// DateTimePropertyValue and AddDateTimeProperty.
		/// </summary>
		[CrmDyn("asyncoperation")]
		public string completedon
		{
			get{ return DateTimePropertyValue ("completedon");}
			set{ AddDateTimeProperty ("completedon", value);}
		}

		[CrmDyn("asyncoperation")]
		public Guid correlationid
		{
			get{ return UniqueIdentifierPropertyValue ("correlationid");}
			set{ AddUniqueIdentifierProperty ("correlationid", value);}
		}

		[CrmDyn("asyncoperation")]
		public string correlationupdatedtime
		{
			get{ return DateTimePropertyValue ("correlationupdatedtime");}
			set{ AddDateTimeProperty ("correlationupdatedtime", value);}
		}

		[CrmDyn("asyncoperation")]
		public string data
		{
			get{ return StringPropertyValue ("data");}
			set{ AddStringProperty ("data", value);}
		}

		[CrmDyn("asyncoperation")]
		public string dependencytoken
		{
			get{ return StringPropertyValue ("dependencytoken");}
			set{ AddStringProperty ("dependencytoken", value);}
		}

		[CrmDyn("asyncoperation")]
		public int depth
		{
			get{ return NumberPropertyValue ("depth");}
			set{ AddNumberProperty ("depth", value);}
		}

		[CrmDyn("asyncoperation")]
		public int errorcode
		{
			get{ return NumberPropertyValue ("errorcode");}
			set{ AddNumberProperty ("errorcode", value);}
		}

		[CrmDyn("asyncoperation")]
		public string hostid
		{
			get{ return StringPropertyValue ("hostid");}
			set{ AddStringProperty ("hostid", value);}
		}

		[CrmDyn("asyncoperation")]
		public bool iswaitingforevent
		{
			get{ return BooleanPropertyValue ("iswaitingforevent");}
			set{ AddBooleanProperty ("iswaitingforevent", value);}
		}

		[CrmDyn("asyncoperation")]
		public string message
		{
			get{ return StringPropertyValue ("message");}
			set{ AddStringProperty ("message", value);}
		}

		[CrmDyn("asyncoperation")]
		public string messagename
		{
			get{ return StringPropertyValue ("messagename");}
			set{ AddStringProperty ("messagename", value);}
		}

		[CrmDyn("asyncoperation")]
		public override string name
		{
			get{ return StringPropertyValue ("name");}
			set{ AddStringProperty ("name", value);}
		}

		[CrmDyn("asyncoperation")]
		public int operationtype
		{
			get{ return PicklistPropertyIntValue ("operationtype");}
			set{ AddPicklistProperty ("operationtype", value);}
		}
		/// <summary>
		/// Read-only companion of operationtype that reads the same attribute but returns its
		/// picklist label instead of the integer.
		/// </summary>
		public string operationtypeLabel { get { return PicklistPropertyLabelValue("operationtype"); } }

		/// <summary>
		/// Lookup setters name the target entity along with the id; here AddLookupProperty is given
		/// "businessunit".
		/// </summary>
		[CrmDyn("asyncoperation")]
		public Guid owningbusinessunit { get { return LookupPropertyValue("owningbusinessunit"); } set { AddLookupProperty("owningbusinessunit", "businessunit", value); } }
		public string businessunitName { get { return LookupPropertyName("owningbusinessunit"); } }

		[CrmDyn("asyncoperation")]
		public Guid owninguser { get { return LookupPropertyValue("owninguser"); } set { AddLookupProperty("owninguser", "systemuser", value); } }
		public string systemuserName { get { return LookupPropertyName("owninguser"); } }

		[CrmDyn("asyncoperation")]
		public string postponeuntil
		{
			get{ return DateTimePropertyValue ("postponeuntil");}
			set{ AddDateTimeProperty ("postponeuntil", value);}
		}

		[CrmDyn("asyncoperation")]
		public string primaryentitytype
		{
			get{ return StringPropertyValue ("primaryentitytype");}
			set{ AddStringProperty ("primaryentitytype", value);}
		}

		[CrmDyn("asyncoperation")]
		public string primaryentitytypename
		{
			get{ return StringPropertyValue ("primaryentitytypename");}
			set{ AddStringProperty ("primaryentitytypename", value);}
		}

		[CrmDyn("asyncoperation")]
		public string recurrencepattern
		{
			get{ return StringPropertyValue ("recurrencepattern");}
			set{ AddStringProperty ("recurrencepattern", value);}
		}

		[CrmDyn("asyncoperation")]
		public string recurrencestarttime
		{
			get{ return DateTimePropertyValue ("recurrencestarttime");}
			set{ AddDateTimeProperty ("recurrencestarttime", value);}
		}

		/// <summary>
		/// Names the target entity used when regardingobjectid is set. It defaults to account and
		/// is exposed through a virtual property.
		/// </summary>
		protected string _DefaultRegardingObjectName="account";
		/// <summary>
		/// Get/set the default Name of Lookup xproperty regardingobjectid (ex "account")
		/// </summary>
		public virtual string DefaultRegardingObjectName
		{
			get { return _DefaultRegardingObjectName; }
			set{ _DefaultRegardingObjectName = value;}
		}
		
		/// <summary>
		/// DefaultRegardingObjectName is read each time this setter runs, so set it first when the
		/// referenced record is not an account.
		/// </summary>
		[CrmDyn("asyncoperation")]
		public Guid regardingobjectid { get { return LookupPropertyValue("regardingobjectid"); } set { AddLookupProperty("regardingobjectid", DefaultRegardingObjectName , value); } }
		/// <summary>
		/// Reads the type stored on the lookup itself rather than returning
		/// DefaultRegardingObjectName.
		/// </summary>
		public string regardingobjectType { get { return LookupPropertyType("regardingobjectid"); } }
		public string regardingobjectName { get { return LookupPropertyName("regardingobjectid"); } }

		[CrmDyn("asyncoperation")]
		public Guid requestid
		{
			get{ return UniqueIdentifierPropertyValue ("requestid");}
			set{ AddUniqueIdentifierProperty ("requestid", value);}
		}

		[CrmDyn("asyncoperation")]
		public int retrycount
		{
			get{ return NumberPropertyValue ("retrycount");}
			set{ AddNumberProperty ("retrycount", value);}
		}

		[CrmDyn("asyncoperation")]
		public string startedon
		{
			get{ return DateTimePropertyValue ("startedon");}
			set{ AddDateTimeProperty ("startedon", value);}
		}

		[CrmDyn("asyncoperation")]
		public int timezoneruleversionnumber
		{
			get{ return NumberPropertyValue ("timezoneruleversionnumber");}
			set{ AddNumberProperty ("timezoneruleversionnumber", value);}
		}

		[CrmDyn("asyncoperation")]
		public Guid workflowactivationid { get { return LookupPropertyValue("workflowactivationid"); } set { AddLookupProperty("workflowactivationid", "workflow", value); } }
		public string workflowactivationName { get { return LookupPropertyName("workflowactivationid"); } }

		[CrmDyn("asyncoperation")]
		public bool workflowisblocked
		{
			get{ return BooleanPropertyValue ("workflowisblocked");}
			set{ AddBooleanProperty ("workflowisblocked", value);}
		}

		[CrmDyn("asyncoperation")]
		public string workflowstagename
		{
			get{ return StringPropertyValue ("workflowstagename");}
			set{ AddStringProperty ("workflowstagename", value);}
		}

		[CrmDyn("asyncoperation")]
		public string workflowstate
		{
			get{ return StringPropertyValue ("workflowstate");}
			set{ AddStringProperty ("workflowstate", value);}
		}
	    
		/// <summary>
		/// Factor class for DynEntity.GetByDynType
		/// </summary>
		protected class Ftor : DynEntity.DFactor
		{
			/// <summary>
			/// Constructor: Registers type
			/// </summary>
			public Ftor () : base("asyncoperation") {}

			/// <summary>
			/// returns the System.Type of instance to create
			/// </summary>
			public override Type DynType 
			{
				get{ return typeof (TELVELORDynAsyncoperation);}
			}

			/// <summary>
			/// returns CRM type name
			/// </summary>
			public override string DynTypename 
			{
				get{ return "asyncoperation";}
			}

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <returns></returns>
			public override DynEntity Build ()
			{
				// Uses the parameterless constructor, so the instance has no wrapper or handler
				// attached.
				return new TELVELORDynAsyncoperation ();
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
				// The column set is passed as null; only the supplied entity and property
				// descriptors are handed on.
				return new TELVELORDynAsyncoperation (w, dEntity, wproperties, null);
			}

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <param name="w">wrapper</param>
			/// <param name="PrimaryFieldValue">PrimaryName field value</param>
			/// <returns></returns>
			
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				// Goes through the primary-name constructor, so an empty PrimaryFieldValue leaves
				// name unset.
				return new TELVELORDynAsyncoperation(w, PrimaryFieldValue);
			}
			

			/// <summary>
			/// Returns a DynEntity instance
			/// </summary>
			/// <param name="w">wrapper</param>
			/// <param name="PrimaryKeyValue">PrimaryKey field Value</param>
			/// <returns></returns>
			
			public  override DynEntity Build (CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynAsyncoperation (w, PrimaryKeyValue);
			}
		}
	}
}
