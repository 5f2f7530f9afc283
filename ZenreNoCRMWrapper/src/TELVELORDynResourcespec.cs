/*
 * Wraps a CRM "resourcespec" record that is named by its name field and tied to a business unit,
 * with typed accessors for its scheduling fields. Each accessor maps to one attribute in the
 * DynEntity property store through a type-specific helper. For example, businessunitid uses a
 * lookup and objecttypecode an entity-name reference. Constructors create a new record (optionally
 * named), bind to an id, or wrap a fetched InternalDynamicEntity. After the static constructor
 * instantiates it, the nested Ftor offers the same routes to factory code.
 */
using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynResourcespec :DynEntity {
		static TELVELORDynResourcespec() {
			new Ftor();
		}

		public override bool HasOwnerProperty {
			get { return false; }
		}

		public override bool HasBusinessUnitProperty {
			get { return true; }
		}

		public TELVELORDynResourcespec() { }

		public TELVELORDynResourcespec(CRMWrapperBase w, string PrimaryFieldValue) : base(w, "resourcespec") {
			// A null argument is not equal to string.Empty and is assigned, so only an empty
			// string leaves name unset.
			if (PrimaryFieldValue != string.Empty)
				name = PrimaryFieldValue;
		}

		public TELVELORDynResourcespec(CRMWrapperBase w, Guid CrmId) : base(w, "resourcespec", CrmId) { }


		public TELVELORDynResourcespec(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "resourcespec", e,null,null) { }

		public TELVELORDynResourcespec(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "resourcespec", e, prop, s) { }

		public TELVELORDynResourcespec(ResetWrapperHandler fn, string PrimaryFieldValue) : base(fn, "resourcespec") {
			if (PrimaryFieldValue != string.Empty)
				name = PrimaryFieldValue; 
		}

		public TELVELORDynResourcespec(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "resourcespec", CrmId) {}


		public TELVELORDynResourcespec(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "resourcespec", e, null, null) { }

		public TELVELORDynResourcespec(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "resourcespec", e, prop, s) { }

		[CrmDyn("resourcespec")]
		public Guid resourcespecid {
			get { return KeyPropertyValue("resourcespecid"); }
			set { AddKeyProperty("resourcespecid", value); }
		}

		/// <summary>
		/// Writes resourcespecid only when it is absent or different; applying the current id again
		/// changes nothing.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId) {
			if (!dicProperty.ContainsKey("resourcespecid") || (KeyPropertyValue("resourcespecid") != crmId)) {
				resourcespecid = crmId;
			}
		}

		public override Guid PrimaryKeyGuidValue {
			get { return resourcespecid; }
			set { resourcespecid = value; }
		}

		public override string PrimaryFieldName {
			get { return "name"; }
			// Assignments are ignored, so the primary field stays fixed at "name".
			set {}
		}

		public override string PrimaryFieldStringValue {
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Written as a lookup targeting "businessunit"; its display name is exposed through
		/// businessunitName.
		/// </summary>
		[CrmDyn("resourcespec")]
		public Guid businessunitid {
			get { return LookupPropertyValue("businessunitid"); }
			set { AddLookupProperty("businessunitid", "businessunit", value); }
		}


		/// <summary>
		/// Has no setter and returns the display name stored with the businessunitid lookup.
		/// </summary>
		[CrmDyn("resourcespec")]
		public string businessunitName {
			get { return LookupPropertyName("businessunitid"); }
		}

		[CrmDyn("resourcespec")]
		public string constraints {
			get { return StringPropertyValue("constraints"); }
			set { AddStringProperty("constraints", value); }
		}

		[CrmDyn("resourcespec")]
		public string description {
			get { return StringPropertyValue("description"); }
			set { AddStringProperty("description", value);}
		}

		[CrmDyn("resourcespec")]
		public double effortrequired {
			// Read with DoublePropertyValue and written with AddFloatProperty under the same
			// attribute name.
			get { return DoublePropertyValue("effortrequired"); }
			set { AddFloatProperty("effortrequired", value); }
		}

		[CrmDyn("resourcespec")]
		public Guid groupobjectid {
			get { return UniqueIdentifierPropertyValue("groupobjectid"); }
			set { AddUniqueIdentifierProperty("groupobjectid", value); }
		}

		[CrmDyn("resourcespec")]
		public override string name {
			get { return StringPropertyValue("name"); }
			set { AddStringProperty("name", value); }
		}

		[CrmDyn("resourcespec")]
		public string objectiveexpression {
			get { return StringPropertyValue("objectiveexpression"); }
			set { AddStringProperty("objectiveexpression", value); }
		}

		[CrmDyn("resourcespec")]
		public string objecttypecode {
			// Holds an entity name reference as a string rather than as a Guid lookup.
			get { return EntityNameReferencePropertyValue("objecttypecode"); }
			set { AddEntityNameReferenceProperty("objecttypecode", value); }
		}

		/// <summary>
		/// Only a getter is supplied, and it reads organizationid as a lookup value.
		/// </summary>
		[CrmDyn("resourcespec")]
		public override Guid organizationid {
			get { return LookupPropertyValue("organizationid"); }
		}

		[CrmDyn("resourcespec")]
		public int requiredcount {
			// Stored as an integer number property; no range is enforced here.
			get { return NumberPropertyValue("requiredcount"); }
			set { AddNumberProperty("requiredcount", value); }
		}

		[CrmDyn("resourcespec")]
		public bool samesite {
			get { return BooleanPropertyValue("samesite"); }
			set { AddBooleanProperty("samesite", value); }
		}

		protected class Ftor : DynEntity.DFactor {
		public Ftor() : base("resourcespec") { }

		public override Type DynType {
			get { return typeof(TELVELORDynResourcespec); }
		}

		public override string DynTypename {
			get { return "resourcespec"; }
		}

		public override DynEntity Build() {
			return new TELVELORDynResourcespec();
		}

		public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
			// The column set argument is passed as null.
			return new TELVELORDynResourcespec(w,dEntity,wproperties,null);
		}

		public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
			return new TELVELORDynResourcespec(w,PrimaryFieldValue);
		}

		public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
			return new TELVELORDynResourcespec(w,PrimaryKeyValue);
		}

	}
	}
}
