/*
 * Wraps the serviceappointment entity on top of ADNDynActivity, adding location, site,
 * subscription and all-day fields to what that base provides. The static constructor creates the
 * nested factory once, and its Build overloads forward to the constructors. The string form passes
 * the value to the base constructor and also, when non-empty, to subject. The entity reports an
 * owning business unit attribute.
 */
using System;
using System.Xml.Xsl;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
	#region TELVELORDynServiceappointment
	/// <summary>
	///TELVELORDynServiceappointment
	/// </summary>
	public class TELVELORDynServiceappointment	:	ADNDynActivity
	{
		#region class DFactor
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor()
				: base("serviceappointment") {}
			public override Type DynType
			{
				get { return typeof(TELVELORDynServiceappointment); }
			}
			// DynTypename
			public override string DynTypename
			{
				get { return "serviceappointment"; }
			}
			public override DynEntity Build()
			{
				return new TELVELORDynServiceappointment();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynServiceappointment(w,dEntity,wproperties,null);
			}
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynServiceappointment(w, PrimaryFieldValue);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynServiceappointment(w,PrimaryKeyValue);
			}
		}
		#endregion
		
		public override bool HasOwningBusinessUnitProperty { get { return true; } }
		
		static TELVELORDynServiceappointment() { new Ftor(); }
		public TELVELORDynServiceappointment() : base() {  }
		/// <summary>
		/// The value reaches the base constructor and is then also written to subject when
		/// non-empty; an empty string leaves subject untouched by this constructor.
		/// </summary>
		public TELVELORDynServiceappointment(CRMWrapperBase w, string PrimaryFieldValue) : base(w,PrimaryFieldValue,"serviceappointment")
		{
			if (PrimaryFieldValue != string.Empty) { subject = PrimaryFieldValue; } 
		}
		public TELVELORDynServiceappointment(CRMWrapperBase w, Guid CrmId) : base(w,"serviceappointment", CrmId)
		{
		}
		public TELVELORDynServiceappointment(CRMWrapperBase w, InternalDynamicEntity e) : this(w, e, null, null) {}
		public TELVELORDynServiceappointment(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "serviceappointment", e, prop, s) {}
		
		public TELVELORDynServiceappointment(ResetWrapperHandler fn, string PrimaryFieldValue)
			: base(fn, PrimaryFieldValue, "serviceappointment")
		{
			if (PrimaryFieldValue != string.Empty) { subject = PrimaryFieldValue; } 
		}
		public TELVELORDynServiceappointment(ResetWrapperHandler fn, Guid CrmId) : base(fn,"serviceappointment", CrmId)
		{
		}
		public TELVELORDynServiceappointment(ResetWrapperHandler fn, InternalDynamicEntity e) : this(fn, e, null, null)
		{
		}
		public TELVELORDynServiceappointment(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "serviceappointment", e, prop, s) {}
		
		#region properties
		
		public bool isalldayevent
		{
			get { return BooleanPropertyValue("isalldayevent"); }
			set { AddBooleanProperty("isalldayevent", value); }
		}
		
		[CrmDyn("serviceappointment")]
		public string location
		{
			get { return StringPropertyValue("location"); }
			set { AddStringProperty("location", value); }
		}
		
		[CrmDyn("serviceappointment")]
		public Guid siteid
		{
			get { return LookupPropertyValue("siteid"); }
			// siteid is written as a lookup whose target type is always site.
			set { AddLookupProperty("siteid", "site", value); }
		}
		
		public string siteName
		{
			// Display name carried by the siteid lookup, not a separate attribute.
			get { return LookupPropertyName("siteid"); }
		}
		
		[CrmDyn("serviceappointment")]
		public Guid subscriptionid
		{
			// Held as a bare unique identifier rather than a lookup, so no target type is stored
			// with it.
			get { return UniqueIdentifierPropertyValue("subscriptionid"); }
			set { AddUniqueIdentifierProperty("subscriptionid", value); }
		}
		
		#endregion

	}
	#endregion
}
