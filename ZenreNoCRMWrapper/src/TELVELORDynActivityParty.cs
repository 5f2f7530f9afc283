/*
 * Wraps one activity party record as a DynEntity whose typed properties read and write named
 * attributes through the base class helpers. The static constructor creates the nested factory
 * once, when the type is first used. The factory's Build overloads map each way of obtaining an
 * entity to a matching constructor. Create, update, delete, retrieve and assign each log and then
 * throw. Callers therefore read fields, reach the referenced party through ExtractParty, or
 * convert the record with CreateActivityParty. Set DefaultPartyName before partyid, because the
 * partyid setter reads it as the lookup type.
 */
using System;
using System.Diagnostics;
using System.Xml.Xsl;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
	/* Attention, la gestion des PrimaryField n'a PAS été implémenté sur TELVELORDynActivityParty */
	
	#region TELVELORDynActivityParty
	/// <summary>
	///TELVELORDynActivityParty
	/// </summary>
	public class TELVELORDynActivityParty	:	DynEntity
	{
		#region class DFactor
		/// <summary>
		/// Factory for activityparty; each Build overload returns a new instance through the
		/// constructor that takes the same inputs, passing a null column set where an entity is
		/// given.
		/// </summary>
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor() : base("activityparty") {}
			public override Type DynType
			{
				get { return typeof(TELVELORDynActivityParty); }
			}
			// DynTypename
			public override string DynTypename { get { return "activityparty"; } }
			public override DynEntity Build()
			{
				return new TELVELORDynActivityParty();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynActivityParty(w,dEntity,wproperties,null);
			}
			/// <summary>
			/// The string argument is dropped because this entity has no primary field, so the
			/// result holds only the wrapper.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimFieldVal)
			{
				return new TELVELORDynActivityParty(w);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynActivityParty(w, PrimaryKeyValue);
			}
		}
		#endregion
		
		/// <summary>
		/// Creating the factory here ties its construction to the first use of this type; the
		/// instance is not kept in any field of this class.
		/// </summary>
		static TELVELORDynActivityParty() { new Ftor(); }
		public TELVELORDynActivityParty() : base() {  }
		
		#region constructor / declaration de la properté PrimaryField
		/// <summary>
		/// These four overrides report that the entity has no primary field, no business unit, no
		/// owning business unit and no owner attribute.
		/// </summary>
		public override bool HasPrimaryField
		{
			get { return false; }
		}
		public override bool HasBusinessUnitProperty { get { return false; } }
		public override bool HasOwningBusinessUnitProperty { get { return false; } }
		public override bool HasOwnerProperty { get { return false; } }

		/// <summary>
		/// Lookup type used whenever partyid is written; it starts as account and changes only
		/// through the DefaultPartyName setter.
		/// </summary>
		private string _DefaultPartyName = "account";
		public TELVELORDynActivityParty(CRMWrapperBase w)
			: base(w, "activityparty")
		{
		}
		public TELVELORDynActivityParty(CRMWrapperBase w, Guid CrmId) : base(w,"activityparty", CrmId)
		{
		}
		public TELVELORDynActivityParty(ResetWrapperHandler fn)
			: base(fn,"activityparty")
		{
		}
		public TELVELORDynActivityParty(ResetWrapperHandler fn, Guid CrmId) : base(fn,"activityparty", CrmId)
		{
		}
		public TELVELORDynActivityParty(CRMWrapperBase w, InternalDynamicEntity e) : this(w, e, null, null) {}
		public TELVELORDynActivityParty(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "activityparty", e, prop, s) {}

		public TELVELORDynActivityParty(ResetWrapperHandler fn, InternalDynamicEntity e) : this(fn, e, null, null)
		{
		}
		public TELVELORDynActivityParty(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "activityparty", e, prop, s) {}
		
		#endregion
		
		#region properties
		
		[CrmDyn("activityparty")]
		public Guid activitypartyid
		{
			get { return KeyPropertyValue("activitypartyid"); }
			set { AddKeyProperty("activitypartyid", value); }
		}
		protected override void SetCrmIdProperty(Guid crmId)
		{
			// Writes the key only when it is absent or holds a different Guid, so passing the same
			// id again leaves the stored property untouched.
			if (!dicProperty.ContainsKey("activitypartyid")  || KeyPropertyValue("activitypartyid") != crmId ) { activitypartyid = crmId; }
		}
		public override Guid PrimaryKeyGuidValue { get { return activitypartyid; } set { activitypartyid = value; } }
		
		// DefaultPartyName de type account / systemuser /contact/ lead
		public string DefaultPartyName
		{
			get { return _DefaultPartyName; }
			set
			{
				// Only account, contact, systemuser and lead are accepted. Any other value,
				// including null, matches no case and is ignored, so the previous type stays in
				// force for later partyid writes.
				switch (value)
				{
				case "account":
				case "contact":
				case "systemuser":
				case "lead":
					_DefaultPartyName = value;
					break;
				}
			}
		}

		
		[CrmDyn("activityparty")]
		public Guid partyid
		{
			get
			{
				return LookupPropertyValue("partyid");
			}

			set
			{
				// The lookup type is whatever DefaultPartyName holds at the moment of the write.
				// Setting DefaultPartyName to contact and then partyid stores a contact lookup.
				// Setting partyid first stores it under account, or under the type chosen earlier.
				AddLookupProperty("partyid", DefaultPartyName, value);
			}
		}
		/// <summary>
		/// partyType and partyName read the entity type and the name carried by the partyid lookup
		/// itself, not separate attributes.
		/// </summary>
		public string partyType
		{
			get
			{
				return LookupPropertyType("partyid");
			}
		}

		public string partyName
		{
			get
			{
				return LookupPropertyName("partyid");
			}
		}
		
		[CrmDyn("activityparty")]
		public Guid activityid
		{
			get { return LookupPropertyValue("activityid"); }
			// activityid always targets activitypointer, whatever the concrete activity type is.
			set { AddLookupProperty("activityid", "activitypointer", value); }
		}
		
		[CrmDyn("activityparty")]
		public string addressused
		{
			get { return StringPropertyValue("addressused"); }
			set { AddStringProperty("addressused", value); }
		}
		
		[CrmDyn("activityparty")]
		public Guid resourcespecid
		{
			get { return LookupPropertyValue("resourcespecid"); }
			set { AddLookupProperty("resourcespecid", "resourcespec", value); }
		}
		
		[CrmDyn("activityparty")]
		public string scheduledend
		{
			get { return DateTimePropertyValue("scheduledend"); }
			set { AddDateTimeProperty("scheduledend", value); }
		}
		
		[CrmDyn("activityparty")]
		public string scheduledstart
		{
			get { return DateTimePropertyValue("scheduledstart"); }
			set { AddDateTimeProperty("scheduledstart", value); }
		}
		
		[CrmDyn("activityparty")]
		public bool donotemail
		{
			get { return BooleanPropertyValue("donotemail"); }
			set { AddBooleanProperty("donotemail", value); }
		}
		
		[CrmDyn("activityparty")]
		public bool donotfax
		{
			get { return BooleanPropertyValue("donotfax"); }
			set { AddBooleanProperty("donotfax", value); }
		}
		
		[CrmDyn("activityparty")]
		public bool donotphone
		{
			get { return BooleanPropertyValue("donotphone"); }
			set { AddBooleanProperty("donotphone", value); }
		}
		
		[CrmDyn("activityparty")]
		public bool donotpostalmail
		{
			get { return BooleanPropertyValue("donotpostalmail"); }
			set { AddBooleanProperty("donotpostalmail", value); }
		}
		
		[CrmDyn("activityparty")]
		public double effort
		{
			get { return DoublePropertyValue("effort"); }
			set { AddFloatProperty("effort", value); }
		}
		
		[CrmDyn("activityparty")]
		public int participationtypemask
		{
			get { return PicklistPropertyIntValue("participationtypemask"); }
			set { AddPicklistProperty("participationtypemask", value); }
		}

		// en fonction du type de partyid , cette méthode va extraire la DynEntity facilement afin de pouvoir faire les manipulations classique CRM
		public DynEntity ExtractParty(bool isAdmin)
		{
			// Without a partyid there is nothing to resolve, so null is returned instead of an
			// empty entity.
			if (!ContainsKey("partyid"))
				return null;
			// Builds an entity of the type recorded in the lookup, keyed by partyid; a lookup to a
			// contact, for example, yields a contact entity carrying that Guid.
			DynEntity ext = Create2RetrieveDynamicEntity(wrapper, partyType, partyid);
			// The retrieve runs on the extracted party entity, not on this activity party; isAdmin
			// chooses adminRetrieve over Retrieve.
			if (isAdmin) {ext.adminRetrieve(); } else {ext.Retrieve(); }
			return ext;
		}
		public InternalActivityParty CreateActivityParty()
		{
			// Conversion is handed to the wrapper, which receives this whole entity.
			return wrapper.CreateActivityParty(this);
		}

		#endregion
		/// <summary>
		/// Each internal operation below writes a trace line only when the trace switch has error
		/// tracing enabled, then throws unconditionally, so any path that reaches these overrides
		/// fails for this entity.
		/// </summary>
		protected override Guid internalCreate(bool isAdmin) 
		{
			if(CRMDynTraceSwitch.Sw.TraceError)  
				Trace.WriteLine("[E]TELVELORDynActivityParty Create unvailable on this entity", CRMDynTraceSwitch.Sw.Info) ;
			
			throw new Exception("[E]TELVELORDynActivityParty Create unvailable on this entity") ;
		}
		
		protected override void internalUpdate(bool isAdmin)
		{
			if(CRMDynTraceSwitch.Sw.TraceError) 
				Trace.WriteLine("[E]TELVELORDynActivityParty Update unvailable on this entity", CRMDynTraceSwitch.Sw.Info) ;
			
			throw new Exception("[E]TELVELORDynActivityParty Update unvailable on this entity") ;
		}
		
		protected override void internalDelete(bool isAdmin)
		{
			if(CRMDynTraceSwitch.Sw.TraceError) 
				Trace.WriteLine("[E]TELVELORDynActivityParty Delete unvailable on this entity", CRMDynTraceSwitch.Sw.Info) ;
			
			throw new Exception("[E]TELVELORDynActivityParty Delete unvailable on this entity") ;
		}
		
		protected override bool internalRetrieve(bool isAdmin) 
		{
			if(CRMDynTraceSwitch.Sw.TraceError) 
				Trace.WriteLine("[E]TELVELORDynActivityParty Retrieve unvailable on this entity", CRMDynTraceSwitch.Sw.Info) ;
			
			throw new Exception("[E]TELVELORDynActivityParty Retrieve unvailable on this entity") ;
		}
		
		protected override void internalAssign(Guid userId, bool isAdmin)
		{
			if(CRMDynTraceSwitch.Sw.TraceError) 
				Trace.WriteLine("[E]TELVELORDynActivityParty Assign unvailable on this entity", CRMDynTraceSwitch.Sw.Info) ;
			
			throw new Exception("[E]TELVELORDynActivityParty Assign unvailable on this entity") ;
		}
		
	}
	#endregion
}
