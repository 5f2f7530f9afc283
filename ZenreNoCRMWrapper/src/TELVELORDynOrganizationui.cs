/*
 * Wraps the CRM organizationui entity as a DynEntity subclass; its attributes include form, field
 * and preview XML strings, icon strings, and customization-level and version numbers. A nested
 * Ftor factory built by the static constructor creates instances, and every constructor passes the
 * fixed name "organizationui" with either a CRMWrapperBase or a ResetWrapperHandler. The primary
 * key is the formid attribute rather than one named after the entity, and SetCrmIdProperty and
 * PrimaryKeyGuidValue both go through it. Typed properties read and write attributes by name
 * through base helpers.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
/// <summary>Organization UI Definitions Wrapper Class</summary>
// <Summary>
// <para>
// <para>
// Stores the user interface definitions of the organization</para>
// </para>
// </Summary>
		public class TELVELORDynOrganizationui : DynEntity
		{
		/// <summary>
		/// No owner property and no primary field, so the string handed to the constructors is not
		/// stored anywhere.
		/// </summary>
		public override bool HasOwnerProperty	{ get { return false; } }										
		public override bool HasPrimaryField	{ get { return false; } }										
	
			#region Constructors

			/// <summary>
			/// Runs once, when the type is first used; the Ftor instance is not kept, so its effect
			/// depends on the DFactor base constructor.
			/// </summary>
			static TELVELORDynOrganizationui()  
				{new TELVELORDynOrganizationui.Ftor();}

			protected class Ftor : DynEntity.DFactor 
			{ 
				public Ftor(): base("organizationui"){	}
				public override System.Type DynType { get { return typeof(TELVELORDynOrganizationui);}}
				public override string DynTypename { get { return "organizationui";}}
				public override DynEntity Build(){ return new TELVELORDynOrganizationui();}
				/// <summary>
				/// The column set is passed as null, matching the four-argument constructor called
				/// without one.
				/// </summary>
				public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties){ return new TELVELORDynOrganizationui(w, dEntity, wproperties,null);}
				public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue){ return new TELVELORDynOrganizationui(w, PrimaryFieldValue);}
				public override DynEntity Build(CRMWrapperBase w,Guid PrimaryKeyValue){ return new TELVELORDynOrganizationui(w, PrimaryKeyValue);}
			}
			public TELVELORDynOrganizationui () : base() {}

			/// <summary>
			/// PrimaryFieldValue is discarded because this entity has no primary field; only the
			/// wrapper and entity name reach the base.
			/// </summary>
			public TELVELORDynOrganizationui (CRMWrapperBase w,string PrimaryFieldValue):
				base(w, "organizationui") { }

			public TELVELORDynOrganizationui (CRMWrapperBase w,Guid CrmId):
				base(w,"organizationui", CrmId) { }

			public TELVELORDynOrganizationui (CRMWrapperBase w, InternalDynamicEntity e):
				base(w,"organizationui", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynOrganizationui (CRMWrapperBase w,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(w,"organizationui", e, prop, s) { }

			public TELVELORDynOrganizationui (ResetWrapperHandler fn,string PrimaryFieldValue):
				base(fn, "organizationui") { }

			public TELVELORDynOrganizationui (ResetWrapperHandler fn,Guid CrmId):
				base(fn,"organizationui", CrmId) { }

			public TELVELORDynOrganizationui (ResetWrapperHandler fn, InternalDynamicEntity e):
				base(fn,"organizationui", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynOrganizationui (ResetWrapperHandler fn,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(fn,"organizationui", e, prop, s) { }
			#endregion

			#region Primary key
			/// <summary>
			/// The key attribute is formid, which is distinct from formidunique below, a separate
			/// unique identifier attribute.
			/// </summary>
			[CrmDyn("organizationui")]
			public Guid formid
			{ 
				get {return KeyPropertyValue("formid"); }
				set {AddKeyProperty("formid", value); }
			}

			/// <summary>
			/// Writes formid only when it is absent from dicProperty or differs from crmId, so
			/// repeating the same id does not call AddKeyProperty again.
			/// </summary>
			protected override void SetCrmIdProperty(Guid crmId)
			{ 
				if ((!dicProperty.ContainsKey("formid")||KeyPropertyValue("formid") != crmId )) formid = crmId;
			}

			public override Guid PrimaryKeyGuidValue
			{ 
				get {  return formid; }
				set {  formid = value; }
			}
			#endregion

			#region Properties

			/// <summary>
			/// Plain integer attributes read through the number helpers, not picklists, so unlike
			/// picklist fields they have no label counterpart.
			/// </summary>
			[CrmDyn("organizationui")]
			public Int32 customizationlevel
			{ 
				get {return NumberPropertyValue("customizationlevel"); }
				set {AddNumberProperty("customizationlevel", value); }
			}
			/// <summary>
			/// Holds raw XML text as a string; nothing in this class parses or checks it.
			/// </summary>
			[CrmDyn("organizationui")]
			public String fieldxml
			{ 
				get {return StringPropertyValue("fieldxml"); }
				set {AddStringProperty("fieldxml", value); }
			}
			[CrmDyn("organizationui")]
			public Guid formidunique
			{ 
				get {return UniqueIdentifierPropertyValue("formidunique"); }
				set {AddUniqueIdentifierProperty("formidunique", value); }
			}
			[CrmDyn("organizationui")]
			public String formxml
			{ 
				get {return StringPropertyValue("formxml"); }
				set {AddStringProperty("formxml", value); }
			}
			[CrmDyn("organizationui")]
			public String gridicon
			{ 
				get {return StringPropertyValue("gridicon"); }
				set {AddStringProperty("gridicon", value); }
			}
			/// <summary>
			/// Stored through the boolean helpers, so it maps to a true or false attribute rather
			/// than a picklist.
			/// </summary>
			[CrmDyn("organizationui")]
			public Boolean inproduction
			{ 
				get {return BooleanPropertyValue("inproduction"); }
				set {AddBooleanProperty("inproduction", value); }
			}
			[CrmDyn("organizationui")]
			public String largeentityicon
			{ 
				get {return StringPropertyValue("largeentityicon"); }
				set {AddStringProperty("largeentityicon", value); }
			}
			[CrmDyn("organizationui")]
			public string objecttypecode
			{ 
				// Holds an entity name as a string, not the numeric code from TELVELORTypeCodes.
				get { return EntityNameReferencePropertyValue("objecttypecode"); }
				set { AddEntityNameReferenceProperty("objecttypecode", value); }
			}
			/// <summary>
			/// Get-only override, so the organization lookup can be read but not assigned through
			/// this class.
			/// </summary>
			[CrmDyn("organizationui")]
			public override Guid organizationid
			{ 
				get { return LookupPropertyValue("organizationid"); }
			}

			[CrmDyn("organizationui")]
			public String outlookshortcuticon
			{ 
				get {return StringPropertyValue("outlookshortcuticon"); }
				set {AddStringProperty("outlookshortcuticon", value); }
			}
			/// <summary>
			/// Like fieldxml and formxml, the preview definitions are kept as unparsed strings.
			/// </summary>
			[CrmDyn("organizationui")]
			public String previewcolumnsetxml
			{ 
				get {return StringPropertyValue("previewcolumnsetxml"); }
				set {AddStringProperty("previewcolumnsetxml", value); }
			}
			[CrmDyn("organizationui")]
			public String previewxml
			{ 
				get {return StringPropertyValue("previewxml"); }
				set {AddStringProperty("previewxml", value); }
			}
			[CrmDyn("organizationui")]
			public Int32 version
			{ 
				get {return NumberPropertyValue("version"); }
				set {AddNumberProperty("version", value); }
			}
		#endregion

		} // End of class TELVELORDynOrganizationui
}
