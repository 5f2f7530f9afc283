/*
 * Gives typed access to an "orderclose" record held by DynEntity, keyed by activityid with subject
 * as its primary field. Each property reads or writes one attribute by logical name, through a
 * base helper for its kind. Date attributes are exposed as strings through the DateTime helpers.
 * Constructors take either a CRMWrapperBase or a ResetWrapperHandler and pass "orderclose" to the
 * base. The nested Ftor, created by the static constructor on first use, builds instances through
 * DFactor overrides. The class reports an owning business unit property.
 */
using System;
using System.ComponentModel;

using ZenreNo.CRMWrapper.CRM4Server;


namespace ZenreNo.CRMWrapper
{
	public class TELVELORDynOrderclose : DynEntity
	{
		/// <summary>
		/// The new Ftor is discarded at once, so any effect comes from the DFactor base
		/// constructor, which receives "orderclose". This runs before the first instance is made or
		/// a static member is used.
		/// </summary>
		static TELVELORDynOrderclose() { new Ftor(); }

		/// <summary>
		/// Unlike the equipment wrapper, HasOwnerProperty and HasBusinessUnitProperty are not
		/// overridden here, so their base values apply.
		/// </summary>
		public override bool HasOwningBusinessUnitProperty { get { return true; } }

		public TELVELORDynOrderclose()
			: base()
		{
		}

		public TELVELORDynOrderclose(CRMWrapperBase w, String PrimaryFieldValue)
			: base(w, "orderclose")
		{
			// An empty subject leaves the attribute unset. Null differs from String.Empty, so null
			// is still passed to the subject setter.
			if (PrimaryFieldValue != String.Empty)
				subject = PrimaryFieldValue;
		}

		public TELVELORDynOrderclose(CRMWrapperBase w, Guid CrmId)
			: base(w, "orderclose", CrmId)
		{
			return;
		}

		/// <summary>
		/// Passes null for the property descriptors and the column set, so the base receives only
		/// the entity.
		/// </summary>
		public TELVELORDynOrderclose(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "orderclose", e, null, null)
		{
		}

		public TELVELORDynOrderclose(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "orderclose", e, prop, s)
		{
		}

		/// <summary>
		/// Mirrors the CRMWrapperBase constructors but with a ResetWrapperHandler; none of the Ftor
		/// Build overloads reach these.
		/// </summary>
		public TELVELORDynOrderclose(ResetWrapperHandler fn, String PrimaryFieldValue)
			: base(fn, "orderclose")
		{
			if (PrimaryFieldValue != String.Empty)
				subject = PrimaryFieldValue;
		}

		public TELVELORDynOrderclose(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "orderclose", CrmId)
		{
			return;
		}

		public TELVELORDynOrderclose(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "orderclose", e, null, null)
		{
		}

		public TELVELORDynOrderclose(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(fn, "orderclose", e, prop, s)
		{
		}

		[CrmDynAttribute("orderclose")]
		public System.Guid activityid
		{
			get { return KeyPropertyValue("activityid"); }
			set { AddKeyProperty("activityid", value); }
		}
		/// <summary>
		/// activityid is written only when it is absent from dicProperty or holds a different Guid.
		/// For example, a stored G and an incoming G skip AddKeyProperty, while an incoming H
		/// replaces it.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId)
		{
			if (!dicProperty.ContainsKey("activityid") || KeyPropertyValue("activityid") != crmId)
				activityid = crmId;
		}
		public override System.Guid PrimaryKeyGuidValue
		{
			get { return activityid; }
			set { activityid = value; }
		}
		/// <summary>
		/// Assignments are dropped, so the name stays "subject", the attribute that
		/// PrimaryFieldStringValue reads and writes.
		/// </summary>
		public override string PrimaryFieldName
		{
			get { return "subject"; }
			set { }
		}
		public override string PrimaryFieldStringValue
		{
			get { return subject; }
			set { subject = value; }
		}

		[CrmDynAttribute("orderclose")]
		public int actualdurationminutes
		{
			get { return NumberPropertyValue("actualdurationminutes"); }
			set { AddNumberProperty("actualdurationminutes", value); }
		}

		/// <summary>
		/// Dates travel as strings through DateTimePropertyValue and AddDateTimeProperty. The text
		/// format is decided by those base helpers, not here, and the same holds for the other
		/// start and end properties.
		/// </summary>
		[CrmDynAttribute("orderclose")]
		public System.String actualend
		{
			get { return DateTimePropertyValue("actualend"); }
			set { AddDateTimeProperty("actualend", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String actualstart
		{
			get { return DateTimePropertyValue("actualstart"); }
			set { AddDateTimeProperty("actualstart", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String category
		{
			get { return StringPropertyValue("category"); }
			set { AddStringProperty("category", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String description
		{
			get { return StringPropertyValue("description"); }
			set { AddStringProperty("description", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.Boolean isbilled
		{
			get { return BooleanPropertyValue("isbilled"); }
			set { AddBooleanProperty("isbilled", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.Boolean isworkflowcreated
		{
			get { return BooleanPropertyValue("isworkflowcreated"); }
			set { AddBooleanProperty("isworkflowcreated", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String ordernumber
		{
			get { return StringPropertyValue("ordernumber"); }
			set { AddStringProperty("ordernumber", value); }
		}

		/// <summary>
		/// owningbusinessunit and owninguser are settable lookups in this class, pointing at
		/// businessunit and systemuser records respectively.
		/// </summary>
		[CrmDynAttribute("orderclose")]
		public System.Guid owningbusinessunit
		{
			get { return LookupPropertyValue("owningbusinessunit"); }
			set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.Guid owninguser
		{
			get { return LookupPropertyValue("owninguser"); }
			set { AddLookupProperty("owninguser", "systemuser", value); }
		}

		[CrmDynAttribute("orderclose")]
		public int revision
		{
			get { return NumberPropertyValue("revision"); }
			set { AddNumberProperty("revision", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.Guid salesorderid
		{
			get { return LookupPropertyValue("salesorderid"); }
			// Like the other lookups here, the second argument is the target entity name.
			set { AddLookupProperty("salesorderid", "salesorder", value); }
		}

		/// <summary>
		/// salesorderName and salesorderType are read-only views of the salesorderid lookup: the
		/// name stored with it, and its type through LookupPropertyType.
		/// </summary>
		[CrmDynAttribute("orderclose")]
		public System.String salesorderName
		{
			get { return LookupPropertyName("salesorderid"); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String salesorderType
		{
			get { return LookupPropertyType("salesorderid"); }
		}

		[CrmDynAttribute("orderclose")]
		public int scheduleddurationminutes
		{
			get { return NumberPropertyValue("scheduleddurationminutes"); }
			set { AddNumberProperty("scheduleddurationminutes", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String scheduledend
		{
			get { return DateTimePropertyValue("scheduledend"); }
			set { AddDateTimeProperty("scheduledend", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String scheduledstart
		{
			get { return DateTimePropertyValue("scheduledstart"); }
			set { AddDateTimeProperty("scheduledstart", value); }
		}

		/// <summary>
		/// A settable lookup whose setter names service as the target entity, read back as a Guid
		/// like the other lookups.
		/// </summary>
		[CrmDynAttribute("orderclose")]
		public System.Guid serviceid
		{
			get { return LookupPropertyValue("serviceid"); }
			set { AddLookupProperty("serviceid", "service", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String subcategory
		{
			get { return StringPropertyValue("subcategory"); }
			set { AddStringProperty("subcategory", value); }
		}

		[CrmDynAttribute("orderclose")]
		public System.String subject
		{
			get { return StringPropertyValue("subject"); }
			set { AddStringProperty("subject", value); }
		}

		[CrmDynAttribute("orderclose")]
		public int timezoneruleversionnumber
		{
			get { return NumberPropertyValue("timezoneruleversionnumber"); }
			set { AddNumberProperty("timezoneruleversionnumber", value); }
		}

		/// <summary>
		/// Each Build overload calls one constructor: the parameterless one, the
		/// entity-plus-descriptors one with a null column set, the subject string one and the Guid
		/// one. All of them use CRMWrapperBase.
		/// </summary>
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor() : base("orderclose") { }

			public override System.Type DynType { get { return typeof(TELVELORDynOrderclose); } }
			public override string DynTypename { get { return "orderclose"; } }
			public override DynEntity Build()
			{
				return new TELVELORDynOrderclose();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynOrderclose(w, dEntity, wproperties, null);
			}
			public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
			{
				return new TELVELORDynOrderclose(w, PrimaryFieldValue);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynOrderclose(w, PrimaryKeyValue);
			}
		}
	}
}
