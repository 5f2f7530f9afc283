/*
 * Wraps a CRM "listmember" record that links a list to one member entity, with no primary field,
 * owner or business unit. The member link entityid is written as a lookup whose target type comes
 * from DefaultEntityName. DefaultEntityName starts as "account" and accepts only four entity
 * names. Constructors and the nested Ftor follow the shared pattern, except that no constructor
 * takes a primary field value.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper {
	public class TELVELORDynListMember :DynEntity {

		static TELVELORDynListMember() {
			new Ftor();
		}

		public override bool HasPrimaryField {
			get { return false; }
		}

		public override bool HasOwnerProperty {
			get { return false; }
		}

		public override bool HasBusinessUnitProperty {
			get { return false; }
		}
		/// <summary>
		/// Lookup target type used by the entityid setter; it changes only through
		/// DefaultEntityName.
		/// </summary>
		private string _DefaultEntityName = "account";

		public TELVELORDynListMember() { }

		public TELVELORDynListMember(CRMWrapperBase w) : base(w, "listmember") {}

		public TELVELORDynListMember(CRMWrapperBase w, Guid CrmId) : base(w, "listmember", CrmId) { }


		public TELVELORDynListMember(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "listmember", e,null,null) { }

		public TELVELORDynListMember(CRMWrapperBase w, InternalDynamicEntity e,
				PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "listmember", e, prop, s) { }

		public TELVELORDynListMember(ResetWrapperHandler fn) : base(fn, "listmember") {}

		public TELVELORDynListMember(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "listmember", CrmId) {}


		public TELVELORDynListMember(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "listmember", e, null, null) { }

		public TELVELORDynListMember(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop,
				InternalColumnSet s)
			: base(fn, "listmember", e, prop, s) { }

		[CrmDyn("listmember")]
		public Guid listmemberid {
			get { return KeyPropertyValue("listmemberid"); }
			set { AddKeyProperty("listmemberid", value); }
		}

		protected override void SetCrmIdProperty(Guid crmId) {
			if (!dicProperty.ContainsKey("listmemberid") || (KeyPropertyValue("listmemberid") != crmId)) {
				listmemberid = crmId;
			}
		}

		public override Guid PrimaryKeyGuidValue {
			get { return listmemberid; }
			set { listmemberid = value; }
		}


		public string DefaultEntityName {
			get {
				return _DefaultEntityName;
			}
			// Only "account", "contact", "systemuser" and "lead" are accepted. Any other value,
			// including null, returns without change; for example, assigning "customer" leaves the
			// previous name in place.
			set {
				switch (value) {
					case "account":
					case "contact":
					case "systemuser":
					case "lead":
						_DefaultEntityName = value;
						break;
					default:
						return;
				}
			}
		}
		[CrmDyn("listmember")]
		public Guid listid {
			get { return LookupPropertyValue("listid");}
			set { AddLookupProperty("listid","list", value); }
		}

		public string listName {
			// Returns string.Empty when no listid lookup is present.
			get { if (ContainsKey("listid")) return LookupPropertyName("listid"); return string.Empty; } 
		}

		[CrmDyn("listmember")]
		public Guid entityid { //account, customer,contatc systemuser //lookup
			get { return LookupPropertyValue("entityid");}
			// The target type is read at the moment of assignment, so DefaultEntityName must be
			// set first. For example, setting DefaultEntityName to "lead" and then entityid to g
			// records g as a lead. Setting entityid first records it under whatever name was
			// current, "account" by default.
			set { AddLookupProperty("entityid",DefaultEntityName, value); }
		}

		public string entityName {
			get { if (ContainsKey("entityid")) return LookupPropertyName("entityid"); return string.Empty; }
		}

		[CrmDyn("listmember")]
		public string entitytype {
			get { return StringPropertyValue("entitytype"); }
			set { AddStringProperty("entitytype", value); }
		}


		protected class Ftor : DynEntity.DFactor {
			public Ftor() : base("listmember") { }

			public override Type DynType {
				get { return typeof(TELVELORDynListMember); }
			}

			public override string DynTypename {
				get { return "listmember"; }
			}

			public override DynEntity Build() {
				return new TELVELORDynListMember();
			}

			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
				return new TELVELORDynListMember(w, dEntity, wproperties, null);
			}

			/// <summary>
			/// The string is ignored because this entity has no primary field; the result is a new
			/// list member bound to w.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
				return new TELVELORDynListMember(w);
			}

			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
				return new TELVELORDynListMember(w, PrimaryKeyValue);
			}

		}
	}
}
