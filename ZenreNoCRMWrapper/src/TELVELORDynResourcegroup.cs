/*
 * Wraps the resourcegroup entity as a DynEntity whose primary field is name and whose key is
 * resourcegroupid. The static constructor creates the nested factory once. Its Build overloads
 * forward to the constructors, passing a string value on as the name. The class reports a business
 * unit attribute but no owner, and exposes grouptypecode both as its stored integer and as its
 * label.
 */
using System;
using System.Xml.Xsl;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
	#region TELVELORDynResourcegroup
	/// <summary>
	///TELVELORDynResourcegroup
	/// </summary>
	public class TELVELORDynResourcegroup	:	DynEntity
	{
		#region class DFactor
		/// <summary>
		/// Factory for resourcegroup; each Build overload calls the constructor with matching
		/// arguments, leaving the column set null where an entity is given.
		/// </summary>
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor()
				: base("resourcegroup") {}
			public override Type DynType
			{
				get { return typeof(TELVELORDynResourcegroup); }
			}
			// DynTypename
			public override string DynTypename
			{
				get { return "resourcegroup"; }
			}
			public override DynEntity Build()
			{
				return new TELVELORDynResourcegroup();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynResourcegroup(w,dEntity,wproperties,null);
			}
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynResourcegroup(w, PrimaryFieldValue);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynResourcegroup(w,PrimaryKeyValue);
			}
		}
		#endregion
		
		public override bool HasOwnerProperty { get { return false; } }
		public override bool HasBusinessUnitProperty { get { return true; } }
		
		static TELVELORDynResourcegroup() { new Ftor(); }
		public TELVELORDynResourcegroup() : base() {  }
		/// <summary>
		/// Only a non-empty value is stored as name; an empty string gives a group with no name
		/// set.
		/// </summary>
		public TELVELORDynResourcegroup(CRMWrapperBase w, string PrimaryFieldValue) : base(w,"resourcegroup")
		{
			if (PrimaryFieldValue != string.Empty) { name = PrimaryFieldValue; } 
		}
		public TELVELORDynResourcegroup(CRMWrapperBase w, Guid CrmId) : base(w,"resourcegroup", CrmId)
		{
		}
		public TELVELORDynResourcegroup(CRMWrapperBase w, InternalDynamicEntity e) : this(w, e, null, null) {}
		public TELVELORDynResourcegroup(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "resourcegroup", e, prop, s) {}
		
		public TELVELORDynResourcegroup(ResetWrapperHandler fn, string PrimaryFieldValue)
			: base(fn,"resourcegroup")
		{
			if (PrimaryFieldValue != string.Empty) { name = PrimaryFieldValue; } 
		}
		public TELVELORDynResourcegroup(ResetWrapperHandler fn, Guid CrmId) : base(fn,"resourcegroup", CrmId)
		{
		}
		public TELVELORDynResourcegroup(ResetWrapperHandler fn, InternalDynamicEntity e) : this(fn, e, null, null)
		{
		}
		public TELVELORDynResourcegroup(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "resourcegroup", e, prop, s) {}
		
		#region properties
		
		[CrmDyn("resourcegroup")]
		public Guid resourcegroupid
		{
			get { return KeyPropertyValue("resourcegroupid"); }
			set { AddKeyProperty("resourcegroupid", value); }
		}
		
		protected override void SetCrmIdProperty(Guid crmId)
		{
			// The key is rewritten only when it is absent or different from crmId.
			if (!dicProperty.ContainsKey("resourcegroupid")  || KeyPropertyValue("resourcegroupid") != crmId ) { resourcegroupid = crmId; }
		}
		public override Guid PrimaryKeyGuidValue { get { return resourcegroupid; } set { resourcegroupid = value; } }
		
		// name est la primary_field de resourcegroup
		public override string PrimaryFieldName { get { return "name"; } set { } }
		public override string PrimaryFieldStringValue { get { return name; } set { name = value; } }
		
		[CrmDyn("resourcegroup")]
		public Guid businessunitid
		{
			get { return LookupPropertyValue("businessunitid"); }
			set { AddLookupProperty("businessunitid", "businessunit", value); }
		}
		
		[CrmDyn("resourcegroup")]
		public int grouptypecode
		{
			get { return PicklistPropertyIntValue("grouptypecode"); }
			set { AddPicklistProperty("grouptypecode", value); }
		}
		
		[CrmDyn("resourcegroup")]
		public string grouptypecodeLabel
		{
			// Label of the same grouptypecode picklist; it is read-only, so the group type is
			// changed through grouptypecode.
			get { return PicklistPropertyLabelValue("grouptypecode"); }
		}
		
		[CrmDyn("resourcegroup")]
		public override string name
		{
			get { return StringPropertyValue("name"); }
			set { AddStringProperty("name", value); }
		}
		
		[CrmDyn("resourcegroup")]
		public string objecttypecode
		{
			get { return EntityNameReferencePropertyValue("objecttypecode"); }
			// Any string is stored as given, unlike the filtered objecttypecode setter on queue
			// items.
			set { AddEntityNameReferenceProperty("objecttypecode", value); }
		}
		
		[CrmDyn("resourcegroup")]
		public override Guid organizationid
		{
			// Read-only, and reads the lookup without a ContainsKey check.
			get { return LookupPropertyValue("organizationid"); }
		}
		
		#endregion

	}
	#endregion
}
