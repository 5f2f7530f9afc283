/*
 * Wraps the CRM campaignactivityitem entity as a DynEntity subclass whose typed properties read
 * and write named attributes through base-class helpers. A nested Ftor factory, created by the
 * static constructor, builds instances empty, from a wrapper plus an id or string, or from an
 * existing InternalDynamicEntity. Every constructor passes the fixed name "campaignactivityitem"
 * to the base, together with either a CRMWrapperBase or a ResetWrapperHandler. The primary key is
 * the campaignactivityitemid attribute, and both SetCrmIdProperty and PrimaryKeyGuidValue go
 * through it.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
/// <summary>Campaign Activity Wrapper Class</summary>
// <Summary>
// <para>
// <para>
// Campaign Activity Entity represents a single channel (facsimile/telephone/ letter) in an asynchronous campaign.</para>
// </para>
// </Summary>
		public class TELVELORDynCampaignactivityitem : DynEntity
		{
		/// <summary>
		/// These overrides describe the entity: it has no owner property, has an owning business
		/// unit attribute, and has no primary field, so no name-like attribute backs the string
		/// constructors.
		/// </summary>
		public override bool HasOwnerProperty	{ get { return false; } }										
		public override bool HasOwningBusinessUnitProperty	{ get { return true; } }											
		public override bool HasPrimaryField	{ get { return false; } }										
	
			#region Constructors

			/// <summary>
			/// Runs once, when the type is first used; the Ftor built here is not kept, so its
			/// effect depends on what the DFactor base constructor does with the entity name.
			/// </summary>
			static TELVELORDynCampaignactivityitem()  
				{new TELVELORDynCampaignactivityitem.Ftor();}

			protected class Ftor : DynEntity.DFactor 
			{ 
				public Ftor(): base("campaignactivityitem"){	}
				public override System.Type DynType { get { return typeof(TELVELORDynCampaignactivityitem);}}
				public override string DynTypename { get { return "campaignactivityitem";}}
				public override DynEntity Build(){ return new TELVELORDynCampaignactivityitem();}
				/// <summary>
				/// Passes a null column set, so the built entity behaves like one made by the
				/// four-argument constructor with no column set.
				/// </summary>
				public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties){ return new TELVELORDynCampaignactivityitem(w, dEntity, wproperties,null);}
				public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue){ return new TELVELORDynCampaignactivityitem(w, PrimaryFieldValue);}
				public override DynEntity Build(CRMWrapperBase w,Guid PrimaryKeyValue){ return new TELVELORDynCampaignactivityitem(w, PrimaryKeyValue);}
			}
			public TELVELORDynCampaignactivityitem () : base() {}

			/// <summary>
			/// PrimaryFieldValue is accepted to match the factory signature but discarded, because
			/// this entity has no primary field; the result has no attributes set.
			/// </summary>
			public TELVELORDynCampaignactivityitem (CRMWrapperBase w,string PrimaryFieldValue):
				base(w, "campaignactivityitem") { }

			public TELVELORDynCampaignactivityitem (CRMWrapperBase w,Guid CrmId):
				base(w,"campaignactivityitem", CrmId) { }

			public TELVELORDynCampaignactivityitem (CRMWrapperBase w, InternalDynamicEntity e):
				base(w,"campaignactivityitem", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynCampaignactivityitem (CRMWrapperBase w,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(w,"campaignactivityitem", e, prop, s) { }

			public TELVELORDynCampaignactivityitem (ResetWrapperHandler fn,string PrimaryFieldValue):
				base(fn, "campaignactivityitem") { }

			public TELVELORDynCampaignactivityitem (ResetWrapperHandler fn,Guid CrmId):
				base(fn,"campaignactivityitem", CrmId) { }

			public TELVELORDynCampaignactivityitem (ResetWrapperHandler fn, InternalDynamicEntity e):
				base(fn,"campaignactivityitem", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynCampaignactivityitem (ResetWrapperHandler fn,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(fn,"campaignactivityitem", e, prop, s) { }
			#endregion

			#region Primary key
			[CrmDyn("campaignactivityitem")]
			public Guid campaignactivityitemid
			{ 
				get {return KeyPropertyValue("campaignactivityitemid"); }
				set {AddKeyProperty("campaignactivityitemid", value); }
			}

			/// <summary>
			/// Writes the key only when dicProperty has no campaignactivityitemid entry or holds a
			/// different Guid, so setting the same id twice does not call AddKeyProperty again.
			/// </summary>
			protected override void SetCrmIdProperty(Guid crmId)
			{ 
				if ((!dicProperty.ContainsKey("campaignactivityitemid")||KeyPropertyValue("campaignactivityitemid") != crmId )) campaignactivityitemid = crmId;
			}

			public override Guid PrimaryKeyGuidValue
			{ 
				get {  return campaignactivityitemid; }
				set {  campaignactivityitemid = value; }
			}
			#endregion

			#region Properties

			/// <summary>
			/// Stored as a lookup whose target is the campaignactivity entity, so the setter must
			/// name that entity along with the Guid.
			/// </summary>
			[CrmDyn("campaignactivityitem")]
			public Guid campaignactivityid
			{ 
				get { return LookupPropertyValue("campaignactivityid"); }
				set { AddLookupProperty("campaignactivityid", "campaignactivity", value ); }
			}
			[CrmDyn("campaignactivityitem")]
			public Guid itemid
			{ 
				get {return UniqueIdentifierPropertyValue("itemid"); }
				set {AddUniqueIdentifierProperty("itemid", value); }
			}
			/// <summary>
			/// An entity name reference, so the value is an entity name string rather than a
			/// numeric type code.
			/// </summary>
			[CrmDyn("campaignactivityitem")]
			public string itemobjecttypecode
			{ 
				get { return EntityNameReferencePropertyValue("itemobjecttypecode"); }
				set { AddEntityNameReferenceProperty("itemobjecttypecode", value); }
			}
			/// <summary>
			/// Both owning fields are kept as plain unique identifiers, not lookups, so no target
			/// entity or lookup name is recorded for them.
			/// </summary>
			[CrmDyn("campaignactivityitem")]
			public Guid owningbusinessunit
			{ 
				get {return UniqueIdentifierPropertyValue("owningbusinessunit"); }
				set {AddUniqueIdentifierProperty("owningbusinessunit", value); }
			}
			[CrmDyn("campaignactivityitem")]
			public Guid owninguser
			{ 
				get {return UniqueIdentifierPropertyValue("owninguser"); }
				set {AddUniqueIdentifierProperty("owninguser", value); }
			}

		#endregion

		} // End of class TELVELORDynCampaignactivityitem
}
