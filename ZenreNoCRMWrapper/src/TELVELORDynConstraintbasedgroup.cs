/*
 * Wraps the CRM constraintbasedgroup entity as a DynEntity subclass whose typed properties map to
 * named attributes through base-class helpers. A nested Ftor factory, created by the static
 * constructor, builds instances empty, from a wrapper plus an id or a name, or from an existing
 * InternalDynamicEntity. Constructors take either a CRMWrapperBase or a ResetWrapperHandler and
 * always pass the fixed entity name to the base. The key is constraintbasedgroupid, and the
 * primary field is name, which the string constructors fill in.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
/// <summary>Constraint-based Group Wrapper Class</summary>
// <Summary>
// <para>
// <para>Container for users, teams, and resources. </para>
// </para>
// </Summary>
		public class TELVELORDynConstraintbasedgroup : DynEntity
		{
		/// <summary>
		/// No owner property, but the entity has a business unit attribute, exposed below as the
		/// businessunitid lookup.
		/// </summary>
		public override bool HasOwnerProperty	{ get { return false; } }										
		public override bool HasBusinessUnitProperty	{ get { return true; } }											
	
			#region Constructors

			/// <summary>
			/// Executes once on first use of the type; the Ftor is discarded, so any lasting effect
			/// comes from the DFactor base constructor.
			/// </summary>
			static TELVELORDynConstraintbasedgroup()  
				{new TELVELORDynConstraintbasedgroup.Ftor();}

			protected class Ftor : DynEntity.DFactor 
			{ 
				public Ftor(): base("constraintbasedgroup"){	}
				public override System.Type DynType { get { return typeof(TELVELORDynConstraintbasedgroup);}}
				public override string DynTypename { get { return "constraintbasedgroup";}}
				public override DynEntity Build(){ return new TELVELORDynConstraintbasedgroup();}
				public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties){ return new TELVELORDynConstraintbasedgroup(w, dEntity, wproperties,null);}
				public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue){ return new TELVELORDynConstraintbasedgroup(w, PrimaryFieldValue);}
				public override DynEntity Build(CRMWrapperBase w,Guid PrimaryKeyValue){ return new TELVELORDynConstraintbasedgroup(w, PrimaryKeyValue);}
			}
			public TELVELORDynConstraintbasedgroup () : base() {}

			/// <summary>
			/// Only the exact empty string is skipped, so a null PrimaryFieldValue still reaches
			/// the name setter. Example: "Support" becomes the name attribute, while "" leaves name
			/// unset.
			/// </summary>
			public TELVELORDynConstraintbasedgroup (CRMWrapperBase w,string PrimaryFieldValue):
				base(w, "constraintbasedgroup") { if (PrimaryFieldValue != string.Empty) name = PrimaryFieldValue;  }

			public TELVELORDynConstraintbasedgroup (CRMWrapperBase w,Guid CrmId):
				base(w,"constraintbasedgroup", CrmId) { }

			public TELVELORDynConstraintbasedgroup (CRMWrapperBase w, InternalDynamicEntity e):
				base(w,"constraintbasedgroup", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynConstraintbasedgroup (CRMWrapperBase w,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(w,"constraintbasedgroup", e, prop, s) { }

			/// <summary>
			/// Same rule as the wrapper-based constructor: any value other than string.Empty is
			/// written to name.
			/// </summary>
			public TELVELORDynConstraintbasedgroup (ResetWrapperHandler fn,string PrimaryFieldValue):
				base(fn, "constraintbasedgroup") { if (PrimaryFieldValue != string.Empty) name = PrimaryFieldValue;}

			public TELVELORDynConstraintbasedgroup (ResetWrapperHandler fn,Guid CrmId):
				base(fn,"constraintbasedgroup", CrmId) { }

			public TELVELORDynConstraintbasedgroup (ResetWrapperHandler fn, InternalDynamicEntity e):
				base(fn,"constraintbasedgroup", e, (PropertyDescriptorCollection) null, (InternalColumnSet)null) { }

			public TELVELORDynConstraintbasedgroup (ResetWrapperHandler fn,InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):
				base(fn,"constraintbasedgroup", e, prop, s) { }
			#endregion

			#region Primary key
			[CrmDyn("constraintbasedgroup")]
			public Guid constraintbasedgroupid
			{ 
				get {return KeyPropertyValue("constraintbasedgroupid"); }
				set {AddKeyProperty("constraintbasedgroupid", value); }
			}

			/// <summary>
			/// Skips the write when the stored key already equals crmId; a missing key or a
			/// different Guid goes through the property setter to AddKeyProperty.
			/// </summary>
			protected override void SetCrmIdProperty(Guid crmId)
			{ 
				if ((!dicProperty.ContainsKey("constraintbasedgroupid")||KeyPropertyValue("constraintbasedgroupid") != crmId )) constraintbasedgroupid = crmId;
			}

			public override Guid PrimaryKeyGuidValue
			{ 
				get {  return constraintbasedgroupid; }
				set {  constraintbasedgroupid = value; }
			}
			#endregion

			#region Primary field
			/// <summary>
			/// The setter ignores its value, so the primary field name stays "name";
			/// PrimaryFieldStringValue reads and writes that same attribute.
			/// </summary>
			public override string PrimaryFieldName { get {return "name";} set { } }
			public override string PrimaryFieldStringValue { get {return name; } set { name = value; } }
			#endregion

			#region Properties

			[CrmDyn("constraintbasedgroup")]
			public Guid businessunitid
			{ 
				get { return LookupPropertyValue("businessunitid"); }
				set { AddLookupProperty("businessunitid", "businessunit", value ); }
			}

			/// <summary>
			/// Read-only display name taken from the businessunitid lookup; unlike the stored
			/// attributes it carries no CrmDyn attribute.
			/// </summary>
			public String businessunitName { get { return LookupPropertyName("businessunitid"); } }

			[CrmDyn("constraintbasedgroup")]
			public String constraints
			{ 
				get {return StringPropertyValue("constraints"); }
				set {AddStringProperty("constraints", value); }
			}
			[CrmDyn("constraintbasedgroup")]
			public String description
			{ 
				get {return StringPropertyValue("description"); }
				set {AddStringProperty("description", value); }
			}
			/// <summary>
			/// A picklist stored as its integer option value; grouptypecodeLabel reads the label of
			/// the same attribute and cannot be set.
			/// </summary>
			[CrmDyn("constraintbasedgroup")]
			public Int32 grouptypecode
			{ 
				get { return PicklistPropertyIntValue("grouptypecode"); }
				set { AddPicklistProperty("grouptypecode", value); }
			}

			[CrmDyn("constraintbasedgroup")]
			public String grouptypecodeLabel { get { return PicklistPropertyLabelValue("grouptypecode"); } }

			[CrmDyn("constraintbasedgroup")]
			public override  String name
			{ 
				get { return StringPropertyValue("name"); }
				set { AddStringProperty("name", value); }
			}
			/// <summary>
			/// Has only a getter here, so the organization lookup can be read but not assigned
			/// through this class.
			/// </summary>
			[CrmDyn("constraintbasedgroup")]
			public override Guid organizationid
			{ 
				get { return LookupPropertyValue("organizationid"); }
			}

		#endregion

		} // End of class TELVELORDynConstraintbasedgroup
}
