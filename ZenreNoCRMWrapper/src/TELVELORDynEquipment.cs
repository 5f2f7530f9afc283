/*
 * Gives typed access to an "equipment" record held by the DynEntity base. Each property reads or
 * writes one attribute by its logical name, through a base helper matched to the attribute kind:
 * key, lookup, string, boolean or number. Constructors come in two sets, one taking a
 * CRMWrapperBase and one a ResetWrapperHandler, and all pass the entity name "equipment" to the
 * base. The nested Ftor builds instances through DFactor overrides, and the static constructor
 * creates one the first time the class is used. The class reports a business unit property but no
 * owner property.
 */
using System;
using System.ComponentModel;

using ZenreNo.CRMWrapper.CRM4Server;


namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynEquipment : DynEntity
    {
        /// <summary>
        /// The new Ftor is not kept, so any lasting effect comes from the DFactor base constructor,
        /// which receives "equipment". As a static constructor, it runs before the first instance
        /// is made or a static member is used.
        /// </summary>
        static TELVELORDynEquipment() { new Ftor(); }
        public override bool HasOwnerProperty { get { return false; } }
        public override bool HasBusinessUnitProperty { get { return true; } }

        public TELVELORDynEquipment()
            : base()
        {
        }

        public TELVELORDynEquipment(CRMWrapperBase w, String PrimaryFieldValue)
            : base(w, "equipment")
        {
            // An empty string leaves name unset. Null is not equal to String.Empty, so null is
            // still passed to the name setter.
            if (PrimaryFieldValue != String.Empty)
                name = PrimaryFieldValue;
        }

        public TELVELORDynEquipment(CRMWrapperBase w, Guid CrmId)
            : base(w, "equipment", CrmId)
        {
            return;
        }

        /// <summary>
        /// Passes null for both the property descriptors and the column set, so the base receives
        /// only the entity.
        /// </summary>
        public TELVELORDynEquipment(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "equipment", e, null, null)
        {
        }

        public TELVELORDynEquipment(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "equipment", e, prop, s)
        {
        }

        /// <summary>
        /// Mirrors the CRMWrapperBase constructors but hands the base a ResetWrapperHandler; the
        /// Ftor factory below never calls these.
        /// </summary>
        public TELVELORDynEquipment(ResetWrapperHandler fn, String PrimaryFieldValue)
            : base(fn, "equipment")
        {
            if (PrimaryFieldValue != String.Empty)
                name = PrimaryFieldValue;
        }

        public TELVELORDynEquipment(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "equipment", CrmId)
        {
            return;
        }

        public TELVELORDynEquipment(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "equipment", e, null, null)
        {
        }

        public TELVELORDynEquipment(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "equipment", e, prop, s)
        {
        }

        [CrmDynAttribute("equipment")]
        public System.Guid equipmentid
        {
            get { return KeyPropertyValue("equipmentid"); }
            set { AddKeyProperty("equipmentid", value); }
        }
        /// <summary>
        /// Writes equipmentid only when the key is missing from dicProperty or holds another Guid.
        /// With key G already stored, passing G does nothing, while passing H replaces it through
        /// AddKeyProperty.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("equipmentid") || KeyPropertyValue("equipmentid") != crmId)
                equipmentid = crmId;
        }
        public override System.Guid PrimaryKeyGuidValue
        {
            get { return equipmentid; }
            set { equipmentid = value; }
        }
        /// <summary>
        /// The setter discards any value, so this is always "name", the same attribute that
        /// PrimaryFieldStringValue reads and writes.
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "name"; }
            set { }
        }
        public override string PrimaryFieldStringValue
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Lookup setters pass the attribute name and the target entity, here businessunit.
        /// businessunitName reads the name held with the same lookup and has no setter.
        /// </summary>
        [CrmDynAttribute("equipment")]
        public System.Guid businessunitid
        {
            get { return LookupPropertyValue("businessunitid"); }
            set { AddLookupProperty("businessunitid", "businessunit", value); }
        }

        [CrmDynAttribute("equipment")]
        public System.String businessunitName
        {
            get { return LookupPropertyName("businessunitid"); }
        }

        [CrmDynAttribute("equipment")]
        public System.Guid calendarid
        {
            get { return LookupPropertyValue("calendarid"); }
            set { AddLookupProperty("calendarid", "calendar", value); }
        }
        /// <summary>
        /// calendarName and siteName are read-only; each takes the name stored with its lookup
        /// attribute.
        /// </summary>
        public System.String calendarName
        {
            get { return LookupPropertyName("calendarid"); }
        }

        [CrmDynAttribute("equipment")]
        public System.Boolean displayinserviceviews
        {
            get { return BooleanPropertyValue("displayinserviceviews"); }
            set { AddBooleanProperty("displayinserviceviews", value); }
        }

        [CrmDynAttribute("equipment")]
        public System.String emailaddress
        {
            get { return StringPropertyValue("emailaddress"); }
            set { AddStringProperty("emailaddress", value); }
        }

        [CrmDynAttribute("equipment")]
        public System.Boolean isdisabled
        {
            get { return BooleanPropertyValue("isdisabled"); }
            set { AddBooleanProperty("isdisabled", value); }
        }

        [CrmDynAttribute("equipment")]
        public override System.String name
        {
            get { return StringPropertyValue("name"); }
            set { AddStringProperty("name", value); }
        }

        /// <summary>
        /// Overridden with only a getter, so organizationid can be read through this class but not
        /// assigned.
        /// </summary>
        [CrmDynAttribute("equipment")]
        public override System.Guid organizationid
        {
            get { return LookupPropertyValue("organizationid"); }
        }

        [CrmDynAttribute("equipment")]
        public System.Guid siteid
        {
            get { return LookupPropertyValue("siteid"); }
            set { AddLookupProperty("siteid", "site", value); }
        }
        public System.String siteName
        {
            get { return LookupPropertyName("siteid"); }
        }

        [CrmDynAttribute("equipment")]
        public System.String skills
        {
            get { return StringPropertyValue("skills"); }
            set { AddStringProperty("skills", value); }
        }

        /// <summary>
        /// Stored as a number attribute through AddNumberProperty; no range check is made here.
        /// </summary>
        [CrmDynAttribute("equipment")]
        public int timezonecode
        {
            get { return NumberPropertyValue("timezonecode"); }
            set { AddNumberProperty("timezonecode", value); }
        }

        [CrmDynAttribute("equipment")]
        public int timezoneruleversionnumber
        {
            get { return NumberPropertyValue("timezoneruleversionnumber"); }
            set { AddNumberProperty("timezoneruleversionnumber", value); }
        }

        /// <summary>
        /// Each Build overload maps to one constructor: the parameterless one, the
        /// entity-plus-descriptors one with a null column set, the primary field string one and the
        /// Guid one. All of them take a CRMWrapperBase.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("equipment") { }

            public override System.Type DynType { get { return typeof(TELVELORDynEquipment); } }
            public override string DynTypename { get { return "equipment"; } }
            public override DynEntity Build()
            {
                return new TELVELORDynEquipment();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                return new TELVELORDynEquipment(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                return new TELVELORDynEquipment(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new TELVELORDynEquipment(w, PrimaryKeyValue);
            }
        }
    }
}
