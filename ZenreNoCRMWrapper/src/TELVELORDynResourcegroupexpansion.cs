/*
 * Wraps the resourcegroupexpansion entity as a DynEntity keyed by resourcegroupexpansionid, with
 * no primary field and no owner. The static constructor creates the nested factory once, and its
 * Build overloads forward to the constructors. The string constructors accept a primary field
 * value but discard it, so Build with a string yields an entity holding only its wrapper and type
 * name. itemid and objectid are kept as plain unique identifiers, not lookups, so no target entity
 * type is stored with them.
 */
using System;
using System.Xml.Xsl;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
	#region TELVELORDynResourcegroupexpansion
	/// <summary>
	///TELVELORDynResourcegroupexpansion
	/// </summary>
	public class TELVELORDynResourcegroupexpansion	:	DynEntity
	{
		#region class DFactor
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor()
				: base("resourcegroupexpansion") {}
			public override Type DynType
			{
				get { return typeof(TELVELORDynResourcegroupexpansion); }
			}
			// DynTypename
			public override string DynTypename
			{
				get { return "resourcegroupexpansion"; }
			}
			public override DynEntity Build()
			{
				return new TELVELORDynResourcegroupexpansion();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynResourcegroupexpansion(w,dEntity,wproperties,null);
			}
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynResourcegroupexpansion(w, PrimaryFieldValue);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynResourcegroupexpansion(w,PrimaryKeyValue);
			}
		}
		#endregion
		
		public override bool HasOwnerProperty { get { return false; } }
		public override bool HasPrimaryField { get { return false; } }
		
		static TELVELORDynResourcegroupexpansion() { new Ftor(); }
		public TELVELORDynResourcegroupexpansion() : base() {  }
		/// <summary>
		/// The value is ignored because there is no primary field to receive it; the
		/// ResetWrapperHandler overload below does the same.
		/// </summary>
		public TELVELORDynResourcegroupexpansion(CRMWrapperBase w, string PrimaryFieldValue) : base(w,"resourcegroupexpansion")
		{
		}
		public TELVELORDynResourcegroupexpansion(CRMWrapperBase w, Guid CrmId) : base(w,"resourcegroupexpansion", CrmId)
		{
		}
		public TELVELORDynResourcegroupexpansion(CRMWrapperBase w, InternalDynamicEntity e) : this(w, e, null, null) {}
		public TELVELORDynResourcegroupexpansion(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "resourcegroupexpansion", e, prop, s) {}
		
		public TELVELORDynResourcegroupexpansion(ResetWrapperHandler fn, string PrimaryFieldValue)
			: base(fn,"resourcegroupexpansion")
		{
		}
		public TELVELORDynResourcegroupexpansion(ResetWrapperHandler fn, Guid CrmId) : base(fn,"resourcegroupexpansion", CrmId)
		{
		}
		public TELVELORDynResourcegroupexpansion(ResetWrapperHandler fn, InternalDynamicEntity e) : this(fn, e, null, null)
		{
		}
		public TELVELORDynResourcegroupexpansion(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "resourcegroupexpansion", e, prop, s) {}
		
		#region properties
		
		[CrmDyn("resourcegroupexpansion")]
		public Guid resourcegroupexpansionid
		{
			get { return KeyPropertyValue("resourcegroupexpansionid"); }
			set { AddKeyProperty("resourcegroupexpansionid", value); }
		}
		
		protected override void SetCrmIdProperty(Guid crmId)
		{
			// Assigns the key only when it is missing or changed, so setting the same Guid twice
			// writes it once.
			if (!dicProperty.ContainsKey("resourcegroupexpansionid")  || KeyPropertyValue("resourcegroupexpansionid") != crmId ) { resourcegroupexpansionid = crmId; }
		}
		public override Guid PrimaryKeyGuidValue { get { return resourcegroupexpansionid; } set { resourcegroupexpansionid = value; } }
		
		[CrmDyn("resourcegroupexpansion")]
		public Guid itemid
		{
			// Stored as a bare Guid, so the type of the referenced record is not kept on this
			// attribute.
			get { return UniqueIdentifierPropertyValue("itemid"); }
			set { AddUniqueIdentifierProperty("itemid", value); }
		}
		
		[CrmDyn("resourcegroupexpansion")]
		public int methodcode
		{
			// Exposed only as the stored integer; no label property is provided for this picklist.
			get { return PicklistPropertyIntValue("methodcode"); }
			set { AddPicklistProperty("methodcode", value); }
		}
		
		[CrmDyn("resourcegroupexpansion")]
		public Guid objectid
		{
			get { return UniqueIdentifierPropertyValue("objectid"); }
			set { AddUniqueIdentifierProperty("objectid", value); }
		}
		
		#endregion

	}
	#endregion
}
