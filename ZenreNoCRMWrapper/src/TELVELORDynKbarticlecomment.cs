/*
 * Wraps a CRM "kbarticlecomment" record whose primary field is title. Its other fields are the
 * comment text, a kbarticle lookup and an organizationid that has only a getter. String-based
 * constructors store a non-empty argument as the title, id-based ones bind to an existing record,
 * and entity-based ones wrap a fetched InternalDynamicEntity. The nested Ftor hands these routes
 * to factory code, and the static constructor instantiates it before first use.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynKbarticlecomment :DynEntity {
		static TELVELORDynKbarticlecomment() {
			new Ftor();
		}

		public override bool HasOwnerProperty {
			get { return false; }
		}

		public TELVELORDynKbarticlecomment() { }

		public TELVELORDynKbarticlecomment(CRMWrapperBase w, string PrimaryFieldValue) : base(w, "kbarticlecomment") {
			// A null argument passes this test and is assigned, so only an empty string leaves
			// title unset.
			if (PrimaryFieldValue != string.Empty)
				title = PrimaryFieldValue;
		}

		public TELVELORDynKbarticlecomment(CRMWrapperBase w, Guid CrmId) : base(w, "kbarticlecomment", CrmId) { }


		public TELVELORDynKbarticlecomment(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "kbarticlecomment", e,null,null) { }

		public TELVELORDynKbarticlecomment(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "kbarticlecomment", e, prop, s) { }

		public TELVELORDynKbarticlecomment(ResetWrapperHandler fn, string PrimaryFieldValue) : base(fn, "kbarticlecomment") {
			if (PrimaryFieldValue != string.Empty)
				title = PrimaryFieldValue;
		}

		public TELVELORDynKbarticlecomment(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "kbarticlecomment", CrmId) {}


		public TELVELORDynKbarticlecomment(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "kbarticlecomment", e, null, null) { }

		public TELVELORDynKbarticlecomment(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "kbarticlecomment", e, prop, s) { }

		[CrmDyn("kbarticlecomment")]
		public Guid kbarticlecommentid {
			get { return KeyPropertyValue("kbarticlecommentid"); }
			set { AddKeyProperty("kbarticlecommentid", value); }
		}

		/// <summary>
		/// Writes kbarticlecommentid only when it is missing or different, so setting the id it
		/// already has does nothing.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId) {
			if (!dicProperty.ContainsKey("kbarticlecommentid") || (KeyPropertyValue("kbarticlecommentid") != crmId)) {
				kbarticlecommentid = crmId;
			}
		}

		public override Guid PrimaryKeyGuidValue {
			get { return kbarticlecommentid; }
			set { kbarticlecommentid = value; }
		}

		public override String PrimaryFieldName {
			get { return "title"; }
			// Assignments are ignored, so the primary field name stays "title".
			set {}
		}

		/// <summary>
		/// Reads and writes go straight to the title property, so PrimaryFieldStringValue and title
		/// always agree.
		/// </summary>
		public override String PrimaryFieldStringValue {
			get { return title; }
			set { title = value; }
		}

		[CrmDyn("kbarticlecomment")]
		public string commenttext {
			get { return StringPropertyValue("commenttext"); }
			set { AddStringProperty("commenttext", value); }
		}

		[CrmDyn("kbarticlecomment")]
		public Guid kbarticleid {
			get { return LookupPropertyValue("kbarticleid");}
			// The lookup target is passed as "kbarticle".
			set { AddLookupProperty("kbarticleid","kbarticle", value); }
		}

		/// <summary>
		/// This override supplies only a getter, which reads the value with
		/// UniqueIdentifierPropertyValue.
		/// </summary>
		[CrmDyn("kbarticlecomment")]
		public override Guid organizationid {
			get { return UniqueIdentifierPropertyValue("organizationid"); }
		}

		[CrmDyn("kbarticlecomment")]
		public string title {
			get { return StringPropertyValue("title"); }
			set { AddStringProperty("title", value); }
		}

		protected class Ftor : DynEntity.DFactor {
		public Ftor() : base("kbarticlecomment") { }

		public override Type DynType {
			get { return typeof(TELVELORDynKbarticlecomment); }
		}

		public override string DynTypename {
			get { return "kbarticlecomment"; }
		}

		public override DynEntity Build() {
			return new TELVELORDynKbarticlecomment();
		}

		/// <summary>
		/// The column set argument is passed as null.
		/// </summary>
		public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
			return new TELVELORDynKbarticlecomment(w,dEntity,wproperties,null);
		}

		public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
			return new TELVELORDynKbarticlecomment(w,PrimaryFieldValue);
		}

		public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
			return new TELVELORDynKbarticlecomment(w,PrimaryKeyValue);
		}

	}
	}
}
