/*
 * Wraps a CRM "calendar" record as a DynEntity. Its fields live in the base class's property store
 * under their attribute names and are read and written through typed helper calls. Constructors
 * start a new record (optionally named), bind to an existing id, or wrap an InternalDynamicEntity
 * that has already been fetched. Each of these routes takes either a CRMWrapperBase or a
 * ResetWrapperHandler. The nested Ftor offers the same construction routes to factory code, and
 * the static constructor instantiates it before the type is first used.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynCalendar :DynEntity {
		/// <summary>
		/// Runs once, before the first instance is created or any static member is used. The Ftor
		/// instance is not kept, so any effect comes from the DFactor base constructor receiving
		/// "calendar".
		/// </summary>
		static TELVELORDynCalendar() {
			new Ftor();
		}

		public override bool HasOwnerProperty {
			get { return false; }
		}

		public override bool HasBusinessUnitProperty {
			get { return true; }
		}

		public TELVELORDynCalendar() { }

		public TELVELORDynCalendar(CRMWrapperBase w, String PrimaryFiedlValue) : base(w, "calendar") {
			// Only an exact empty string skips the assignment. A null argument is not equal to
			// string.Empty, so it is stored as the name.
			if (PrimaryFiedlValue != string.Empty)
				name = PrimaryFiedlValue;
		}

		public TELVELORDynCalendar(CRMWrapperBase w, Guid CrmId) : base(w, "calendar", CrmId) {}


		public TELVELORDynCalendar(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "calendar", e,null,null) { }

		public TELVELORDynCalendar(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "calendar", e, prop, s) { }

		public TELVELORDynCalendar(ResetWrapperHandler fn, string PrimaryFiedlValue) : base(fn, "calendar") {
			if (PrimaryFiedlValue != string.Empty)
				name = PrimaryFiedlValue;
		}

		public TELVELORDynCalendar(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "calendar", CrmId) {}


		public TELVELORDynCalendar(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "calendar", e, null, null) { }

		public TELVELORDynCalendar(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "calendar", e, prop, s) { }

		[CrmDyn("calendar")]
		public Guid calendarid {
			get { return KeyPropertyValue("calendarid"); }
			set { AddKeyProperty("calendarid", value); }
		}

		/// <summary>
		/// Writes the key only when it is absent or differs. Re-applying the same id, for example a
		/// crmId equal to the stored calendarid, leaves the property store untouched.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId) {
			if (!dicProperty.ContainsKey("calendarid") || (KeyPropertyValue("calendarid") != crmId)) {
				calendarid = crmId;
			}
		}

		public override string PrimaryFieldName {
			get { return "name"; }
			// The setter discards assignments, so the primary field stays "name".
			set {}
		}

		public override string PrimaryFieldStringValue {
			get { return name; }
			set { name = value; }
		}

		public override Guid PrimaryKeyGuidValue {
			get { return calendarid; }
			set { calendarid = value; }
		}

		[CrmDyn("calendar")]
		public override string name {
			get { return StringPropertyValue("name"); }
			set { AddStringProperty("name", value); }
		}

		/// <summary>
		/// Unlike the neighbouring properties, this one carries no CrmDyn attribute.
		/// </summary>
		public Guid primaryuserid {
			get { return UniqueIdentifierPropertyValue("primaryuserid"); }
			set { AddUniqueIdentifierProperty("primaryuserid", value); }
		}

		[CrmDyn("calendar")]
		public string description {
			get { return StringPropertyValue("description"); }
			set { AddStringProperty("description", value); }
		}


		[CrmDyn("calendar")]
		public object calendarrules {
			get {
				// Returns null instead of calling CalendarRulesPropertyValue when the record holds
				// no calendarrules entry.
				if (ContainsKey("calendarrules"))
					return CalendarRulesPropertyValue("calendarrules");
				return null; }
			set { AddCalendarRulesProperty("calendarrules", value); }
		}

		[CrmDyn("calendar")]
		public bool isshared {
			get { return BooleanPropertyValue("isshared"); }
			set { AddBooleanProperty("isshared", value); }
		}

		[CrmDyn("calendar")]
		public Guid businessunitid {
			get { return LookupPropertyValue("businessunitid"); }
			set { AddLookupProperty("businessunitid", "businessunit", value); }
		}

		public string businessunitName {
			// Falls back to string.Empty when no businessunitid lookup has been set or loaded.
			get { if (ContainsKey("businessunitid")) return LookupPropertyName("businessunitid"); return string.Empty; }
		}

		protected class Ftor : DynEntity.DFactor {
		public Ftor() : base("calendar") { }

		public override Type DynType {
			get { return typeof(TELVELORDynCalendar); }
		}

		public override string DynTypename {
			get { return "calendar"; }
		}

		public override DynEntity Build() {
			return new TELVELORDynCalendar();
		}

		public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
			return new TELVELORDynCalendar(w,dEntity,wproperties,null);
		}

		public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
			return new TELVELORDynCalendar(w,PrimaryFieldValue);
		}

		public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
			return new TELVELORDynCalendar(w,PrimaryKeyValue);
		}

	}
	}
}
