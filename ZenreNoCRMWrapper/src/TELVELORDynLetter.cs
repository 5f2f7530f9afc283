/*
 * Represents a CRM "letter" activity whose sender, recipient, cc and bcc parties are collected in
 * four in-memory lists before creation. AddSender, AddDest, Addcc and Addbcc turn any DynEntity
 * into an activity party holding that entity's schema name and key. Just before handing the letter
 * to the wrapper, internalCreate converts each non-empty list into an InternalDynamicEntityArray
 * property. Parties added through the lists must therefore be in place before the record is
 * created; the from, to, cc and bcc properties can also be set directly.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynLetter :ADNDynActivity {
			static TELVELORDynLetter() {
				new Ftor();
			}
			/// <summary>
			/// These lists are public and mutable. Their entries become the matching array
			/// properties only when internalCreate runs.
			/// </summary>
			public List<TELVELORDynActivityParty> fromList = new List<TELVELORDynActivityParty>();
			public List<TELVELORDynActivityParty> toList = new List<TELVELORDynActivityParty>();
			public List<TELVELORDynActivityParty> bccList = new List<TELVELORDynActivityParty>();
			public List<TELVELORDynActivityParty> ccList = new List<TELVELORDynActivityParty>();

		public TELVELORDynLetter() { }

		public TELVELORDynLetter(CRMWrapperBase w,string subj) : base(w,subj, "letter") {}
		/// <summary>
		/// Sets the body and adds exactly one sender and one recipient. More parties can be added
		/// with the Add methods before creation.
		/// </summary>
		public TELVELORDynLetter(CRMWrapperBase w, string subj, string body, DynEntity sender, DynEntity dest) : base(w, subj, "letter") {
			description = body;
			AddSender(sender);
			AddDest(dest);
		}

		public TELVELORDynLetter(CRMWrapperBase w, Guid CrmId) : base(w, "letter", CrmId) { }


		public TELVELORDynLetter(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "letter", e,null,null) { }

		public TELVELORDynLetter(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "letter", e, prop, s) { }


		public TELVELORDynLetter(ResetWrapperHandler fn, string subj, bool ForCreate) : base(fn, subj, "letter") {}
		public TELVELORDynLetter(ResetWrapperHandler fn, string subj, string body, DynEntity sender, DynEntity dest) : base(fn, subj, "letter") {
			description = body;
			AddSender(sender);
			AddDest(dest);
		}

		public TELVELORDynLetter(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "letter", CrmId) { }


		public TELVELORDynLetter(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "letter", e, null, null) { }

		public TELVELORDynLetter(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "letter", e, prop, s) { }

		[CrmDyn("letter")]
		public string address {
			get { return StringPropertyValue("address"); }
			set { AddStringProperty("address", value); }
		}

		[CrmDyn("letter")]
		public bool directioncode {
			get { return BooleanPropertyValue("directioncode"); }
			set { AddBooleanProperty("directioncode", value); }
		}

		/// <summary>
		/// The party copies ent's key at the moment of this call, since Guid is a value type. A
		/// later change to ent's key is not reflected in the party.
		/// </summary>
		public void AddSender(DynEntity ent) {
			TELVELORDynActivityParty me = new TELVELORDynActivityParty(wrapper);
			me.DefaultPartyName = ent.SchemaName;
			me.partyid = ent.PrimaryKeyGuidValue;
			fromList.Add(me);
		}

		/// <summary>
		/// Built the same way as in AddSender but appended to toList; Addcc and Addbcc below differ
		/// only in the target list.
		/// </summary>
		public void AddDest(DynEntity ent) {
			TELVELORDynActivityParty me = new TELVELORDynActivityParty(wrapper);
			me.DefaultPartyName = ent.SchemaName;
			me.partyid = ent.PrimaryKeyGuidValue;
			toList.Add(me);
		}

		public void Addcc(DynEntity ent) {
			TELVELORDynActivityParty me = new TELVELORDynActivityParty(wrapper);
			me.DefaultPartyName = ent.SchemaName;
			me.partyid = ent.PrimaryKeyGuidValue;
			ccList.Add(me);
		}

		public void Addbcc(DynEntity ent) {
			TELVELORDynActivityParty me = new TELVELORDynActivityParty(wrapper);
			me.DefaultPartyName = ent.SchemaName;
			me.partyid = ent.PrimaryKeyGuidValue;
			bccList.Add(me);
		}

		[CrmDyn("letter")]
		public InternalDynamicEntityArray bcc {
			get { return DynamicEntityArrayProperty("bcc"); }
			set { AddDynamicEntityArrayProperty("bcc", value); }
		}

		[CrmDyn("letter")]
		public InternalDynamicEntityArray cc {
			get { return DynamicEntityArrayProperty("cc"); }
			set { AddDynamicEntityArrayProperty("cc", value); }
		}

		[CrmDyn("letter")]
		public InternalDynamicEntityArray from {
			get { return DynamicEntityArrayProperty("from"); }
			set { AddDynamicEntityArrayProperty("from", value); }
		}

		[CrmDyn("letter")]
		public InternalDynamicEntityArray to {
			get { return DynamicEntityArrayProperty("to"); }
			set { AddDynamicEntityArrayProperty("to", value); }
		}

		[CrmDyn("letter")]
		public override Guid ownerid {
			get {
				// Returns Guid.Empty when no ownerid is present, instead of reading the owner
				// property.
				if (ContainsKey("ownerid"))
					return OwnerPropertyValue("ownerid"); return Guid.Empty;
			}
			// The owner is always written as a systemuser reference.
			set { AddOwnerProperty("ownerid", "systemuser", value); }
		}


		/// <summary>
		/// Both missing-party checks only trace an error, and only when the trace switch allows it.
		/// Creation continues either way.
		/// </summary>
		protected override Guid internalCreate(bool isAdmin) {
			if (fromList.Count == 0 && !dicProperty.ContainsKey("from"))
				if (CRMDynTraceSwitch.Sw.TraceError)
					Trace.WriteLine("[E]TELVELORDynLetter internalCreate 'From' list empty", CRMDynTraceSwitch.Sw.Info);
			if (toList.Count == 0 && !dicProperty.ContainsKey("to"))
				if (CRMDynTraceSwitch.Sw.TraceError)
					Trace.WriteLine("[E]TELVELORDynLetter internalCreate 'To' list empty", CRMDynTraceSwitch.Sw.Info);
			// A non-empty list is written with AddDynamicEntityArrayProperty after any direct
			// assignment of from. An empty list leaves a directly set from untouched, which is why
			// the check above also tests dicProperty.
			if (fromList.Count > 0) {
				InternalDynamicEntityArray fromarr = wrapper.Util.MakeDynamicArray(fromList);
				AddDynamicEntityArrayProperty("from", fromarr);
			}
			if (toList.Count > 0) {
				InternalDynamicEntityArray toarr = wrapper.Util.MakeDynamicArray(toList);
				AddDynamicEntityArrayProperty("to", toarr);
			}
			if (ccList.Count > 0) {
				InternalDynamicEntityArray ccarr = wrapper.Util.MakeDynamicArray(ccList);
				AddDynamicEntityArrayProperty("cc", ccarr);
			}
			if (bccList.Count > 0) {
				InternalDynamicEntityArray bccarr = wrapper.Util.MakeDynamicArray(bccList);
				AddDynamicEntityArrayProperty("bcc", bccarr);
			}
			// Called only after the party arrays have been added, so the wrapper receives them as
			// properties of this entity.
			return wrapper.CreateFromDynEntity(this,isAdmin); 
		}

		protected class Ftor : DynEntity.DFactor {
		public Ftor() : base("letter") { }

		public override Type DynType {
			get { return typeof(TELVELORDynLetter); }
		}

		public override string DynTypename {
			get { return "letter"; }
		}

		public override DynEntity Build() {
			return new TELVELORDynLetter();
		}

		public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
			return new TELVELORDynLetter(w,dEntity,wproperties,null);
		}

		/// <summary>
		/// The string becomes the letter's subject through the two-argument constructor.
		/// </summary>
		public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
			return new TELVELORDynLetter(w,PrimaryFieldValue);
		}

		public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
			return new TELVELORDynLetter(w,PrimaryKeyValue);
		}

	}

	}

}
