/*
 * Wraps a CRM "clientupdate" record that holds a description and an sqlscript text in the
 * DynEntity property store. It reports no primary field and no owner, so it is created and found
 * only by its clientupdateid key. Construction follows the shared pattern: new, by id, or from a
 * fetched InternalDynamicEntity. Once the static constructor has run, the nested Ftor exposes
 * those routes to factory code.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynClientupdate :DynEntity {
		static TELVELORDynClientupdate() {
			new Ftor();
		}

		public override bool HasOwnerProperty {
			get { return false; }
		}

		public override bool HasPrimaryField {
			get { return false; }
		}

		public TELVELORDynClientupdate() { }

		/// <summary>
		/// The string argument exists so that Ftor's Build(w, string) overload can call this
		/// constructor. It is not stored, because the entity has no primary field.
		/// </summary>
		public TELVELORDynClientupdate(CRMWrapperBase w, string PrimaryFieldValue) : base(w, "clientupdate") {}

		public TELVELORDynClientupdate(CRMWrapperBase w, Guid CrmId) : base(w, "clientupdate", CrmId) { }


		public TELVELORDynClientupdate(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "clientupdate", e,null,null) { }

		public TELVELORDynClientupdate(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "clientupdate", e, prop, s) { }

		public TELVELORDynClientupdate(ResetWrapperHandler fn, string PrimaryFieldValue) : base(fn, "clientupdate") {}

		public TELVELORDynClientupdate(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "clientupdate", CrmId) {}


		public TELVELORDynClientupdate(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "clientupdate", e, null, null) { }

		public TELVELORDynClientupdate(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "clientupdate", e, prop, s) { }

		[CrmDyn("clientupdate")]
		public Guid clientupdateid {
			get { return KeyPropertyValue("clientupdateid"); }
			set { AddKeyProperty("clientupdateid", value); }
		}

		/// <summary>
		/// Skips the write when clientupdateid already holds crmId; otherwise it sets or replaces
		/// the key.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId) {
			if (!dicProperty.ContainsKey("clientupdateid") || (KeyPropertyValue("clientupdateid") != crmId)) {
				clientupdateid = crmId;
			}
		}

		public override Guid PrimaryKeyGuidValue {
			get { return clientupdateid; }
			set { clientupdateid = value; }
		}

		[CrmDyn("clientupdate")]
		public string description {
			get { return StringPropertyValue("description"); }
			set { AddStringProperty("description", value); }
		}

		/// <summary>
		/// Stored and returned as plain text through the string property helpers; nothing here
		/// parses or runs it.
		/// </summary>
		[CrmDyn("clientupdate")]
		public string sqlscript {
			get { return StringPropertyValue("sqlscript"); }
			set { AddStringProperty("sqlscript", value); }
		}

		protected class Ftor : DynEntity.DFactor {
		public Ftor() : base("clientupdate") { }

		public override Type DynType {
			get { return typeof(TELVELORDynClientupdate); }
		}

		public override string DynTypename {
			get { return "clientupdate"; }
		}

		public override DynEntity Build() {
			return new TELVELORDynClientupdate();
		}

		public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
			return new TELVELORDynClientupdate(w,dEntity,wproperties,null);
		}

		/// <summary>
		/// Any string passed here is dropped by the constructor it calls.
		/// </summary>
		public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
			return new TELVELORDynClientupdate(w,PrimaryFieldValue);
		}

		public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
			return new TELVELORDynClientupdate(w,PrimaryKeyValue);
		}

	}
	}
}
