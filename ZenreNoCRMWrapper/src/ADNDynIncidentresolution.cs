/*
 * Represents a CRM incident resolution activity as a typed object over the generic DynEntity
 * property store. Every constructor hands the fixed entity name incidentresolution to the base
 * class, together with either a CRMWrapperBase or a ResetWrapperHandler. Each may also be given a
 * subject, an id or an already retrieved InternalDynamicEntity. Each CRM property reads and writes
 * one named entry through the base class's typed Add...Property and ...PropertyValue helpers, so
 * the string in each accessor has to match the CRM attribute name exactly. The nested Ftor factory
 * exposes the same constructors through DFactor's Build overloads, and the static constructor
 * creates one Ftor before the class is first used.
 */
using System;
using System.Web.Services.Protocols;
using System.ComponentModel;
namespace ZenreNo.CRMWrapper
{
    public class ADNDynIncidentresolution : DynEntity
    {
        /// <summary>
        /// Runs once, before the first instance or static access. The new Ftor is not stored, so
        /// whatever this achieves happens inside the DFactor base constructor it calls with
        /// incidentresolution.
        /// </summary>
        static ADNDynIncidentresolution()
        {

            new ADNDynIncidentresolution.Ftor();
        }

        /// <summary>
        /// True because this entity declares an owningbusinessunit lookup among the CRM properties
        /// below.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Produces an entity with no wrapper, id or entity name passed in; Ftor.Build() with no
        /// arguments relies on it.
        /// </summary>
        public ADNDynIncidentresolution()
            : base()
        {
        }

        /// <summary>
        /// Creates a new record through w. The subject is set only when PrimaryFieldValue differs
        /// from string.Empty: an empty string leaves subject unset, while null does not equal
        /// string.Empty and so is passed to the subject setter.
        /// </summary>
        public ADNDynIncidentresolution(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "incidentresolution")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                subject = PrimaryFieldValue;
            }
        }
        /// <summary>
        /// Binds to the existing record whose id is CrmId.
        /// </summary>
        public ADNDynIncidentresolution(CRMWrapperBase w, Guid CrmId)
            : base(w, "incidentresolution", CrmId) { }
        /// <summary>
        /// Wraps an InternalDynamicEntity that has already been retrieved.
        /// </summary>
        public ADNDynIncidentresolution(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "incidentresolution", e) { }
        /// <summary>
        /// Also forwards a property descriptor collection and a column set; Ftor passes null for
        /// the column set.
        /// </summary>
        public ADNDynIncidentresolution(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "incidentresolution", e, prop, s) { }
        /// <summary>
        /// Same as the wrapper-based constructor but takes a ResetWrapperHandler instead of a live
        /// wrapper; the same empty-string rule decides whether subject is set.
        /// </summary>
        public ADNDynIncidentresolution(CRMWrapper.ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "incidentresolution")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                subject = PrimaryFieldValue;
            }
        }
        public ADNDynIncidentresolution(CRMWrapper.ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "incidentresolution", CrmId) { }
        public ADNDynIncidentresolution(CRMWrapper.ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "incidentresolution", e) { }
        public ADNDynIncidentresolution(CRMWrapper.ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "incidentresolution", e, prop, s) { }

        #region CRM Properties

        /// <summary>
        /// The record key, stored through AddKeyProperty rather than as a lookup or plain Guid
        /// field.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Guid activityid
        {
            set
            {
                AddKeyProperty("activityid", value);
            }
            get
            {
                return base.KeyPropertyValue("activityid");
            }
        }
        /// <summary>
        /// Writes activityid only when dicProperty has no activityid entry yet or the stored key
        /// differs. For example, if the entry already holds crmId, the setter is skipped and the
        /// entry is left untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            // ContainsKey is tested first, and the || short-circuits, so KeyPropertyValue is read
            // only when an entry exists.
            if (!dicProperty.ContainsKey("activityid") || KeyPropertyValue("activityid") != crmId)
            {
                activityid = crmId;
            }
        }
        /// <summary>
        /// Maps the generic primary key onto activityid, so this property and activityid read and
        /// write the same entry.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.activityid;
            }
            set
            {
                this.activityid = value;
            }
        }
        /// <summary>
        /// Names subject as the primary field, matching PrimaryFieldStringValue and the
        /// string-taking constructors.
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "subject";
            }
            set
            {
            }
        }
        public override string PrimaryFieldStringValue
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }
        /// <summary>
        /// Durations and counts are Int32 values stored through the number helpers; the same
        /// pattern repeats for the other minute and count fields.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Int32 actualdurationminutes
        {
            set
            {
                AddNumberProperty("actualdurationminutes", value);
            }
            get
            {
                return base.NumberPropertyValue("actualdurationminutes");
            }
        }
        /// <summary>
        /// Date-time values travel as strings in both directions, and any parsing or formatting is
        /// left to AddDateTimeProperty and DateTimePropertyValue.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public string actualend
        {
            set
            {
                AddDateTimeProperty("actualend", value);
            }
            get
            {
                return base.DateTimePropertyValue("actualend");
            }
        }
        [CrmDyn("incidentresolution")]
        public string actualstart
        {
            set
            {
                AddDateTimeProperty("actualstart", value);
            }
            get
            {
                return base.DateTimePropertyValue("actualstart");
            }
        }
        [CrmDyn("incidentresolution")]
        public string category
        {
            set
            {
                AddStringProperty("category", value);
            }
            get
            {
                return base.StringPropertyValue("category");
            }
        }
        [CrmDyn("incidentresolution")]
        public string description
        {
            set
            {
                AddStringProperty("description", value);
            }
            get
            {
                return base.StringPropertyValue("description");
            }
        }
        /// <summary>
        /// Lookup to the incident being resolved; the second argument, incident, names the target
        /// entity type and is passed alongside the id.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Guid incidentid
        {
            set
            {
                AddLookupProperty("incidentid", "incident", value);
            }
            get
            {
                return base.LookupPropertyValue("incidentid");
            }
        }
        /// <summary>
        /// Read-only companion returning the name held with the incidentid lookup. There is no
        /// setter because AddLookupProperty takes only the id and target type.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public string incidentidName
        {
            get
            {
                return base.LookupPropertyName("incidentid");
            }
        }
        /// <summary>
        /// Read-only companion returning the type held with the incidentid lookup.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public string incidentidType
        {
            get
            {
                return base.LookupPropertyType("incidentid");
            }
        }
        [CrmDyn("incidentresolution")]
        public bool isbilled
        {
            set
            {
                AddBooleanProperty("isbilled", value);
            }
            get
            {
                return base.BooleanPropertyValue("isbilled");
            }
        }
        [CrmDyn("incidentresolution")]
        public bool isworkflowcreated
        {
            set
            {
                AddBooleanProperty("isworkflowcreated", value);
            }
            get
            {
                return base.BooleanPropertyValue("isworkflowcreated");
            }
        }
        /// <summary>
        /// Lookup whose target type is businessunit; its presence is why
        /// HasOwningBusinessUnitProperty returns true.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Guid owningbusinessunit
        {
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
            get
            {
                return base.LookupPropertyValue("owningbusinessunit");
            }
        }
        /// <summary>
        /// Lookup whose target type is systemuser.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Guid owninguser
        {
            set
            {
                AddLookupProperty("owninguser", "systemuser", value);
            }
            get
            {
                return base.LookupPropertyValue("owninguser");
            }
        }
        [CrmDyn("incidentresolution")]
        public Int32 scheduleddurationminutes
        {
            set
            {
                AddNumberProperty("scheduleddurationminutes", value);
            }
            get
            {
                return base.NumberPropertyValue("scheduleddurationminutes");
            }
        }
        [CrmDyn("incidentresolution")]
        public string scheduledend
        {
            set
            {
                AddDateTimeProperty("scheduledend", value);
            }
            get
            {
                return base.DateTimePropertyValue("scheduledend");
            }
        }
        [CrmDyn("incidentresolution")]
        public string scheduledstart
        {
            set
            {
                AddDateTimeProperty("scheduledstart", value);
            }
            get
            {
                return base.DateTimePropertyValue("scheduledstart");
            }
        }
        /// <summary>
        /// Lookup whose target type is service.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public Guid serviceid
        {
            set
            {
                AddLookupProperty("serviceid", "service", value);
            }
            get
            {
                return base.LookupPropertyValue("serviceid");
            }
        }
        /// <summary>
        /// Returns the name held with the serviceid lookup. Unlike incidentidName, it carries no
        /// CrmDyn attribute and has no matching type accessor.
        /// </summary>
        public string serviceName
        {
            get
            {
                return base.LookupPropertyName("serviceid");
            }
        }
        [CrmDyn("incidentresolution")]
        public string subcategory
        {
            set
            {
                AddStringProperty("subcategory", value);
            }
            get
            {
                return base.StringPropertyValue("subcategory");
            }
        }
        /// <summary>
        /// The primary field. The string-taking constructors and PrimaryFieldStringValue both read
        /// and write through this property.
        /// </summary>
        [CrmDyn("incidentresolution")]
        public string subject
        {
            set
            {
                AddStringProperty("subject", value);
            }
            get
            {
                return base.StringPropertyValue("subject");
            }
        }
        [CrmDyn("incidentresolution")]
        public Int32 timespent
        {
            set
            {
                AddNumberProperty("timespent", value);
            }
            get
            {
                return base.NumberPropertyValue("timespent");
            }
        }
        [CrmDyn("incidentresolution")]
        public Int32 timezoneruleversionnumber
        {
            set
            {
                AddNumberProperty("timezoneruleversionnumber", value);
            }
            get
            {
                return base.NumberPropertyValue("timezoneruleversionnumber");
            }
        }

        #endregion

        /// <summary>
        /// Factory bound to incidentresolution that lets code holding only a DFactor create this
        /// entity type.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() :
                base("incidentresolution")
            {
            }
            /// <summary>
            /// DynType and DynTypename must stay consistent with this class and with the name given
            /// to the base constructor.
            /// </summary>
            public override Type DynType
            {
                get
                {
                    return typeof(ADNDynIncidentresolution);
                }
            }
            public override string DynTypename
            {
                get
                {
                    return "incidentresolution";
                }
            }
            /// <summary>
            /// Builds an instance through the parameterless constructor, with no wrapper attached.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynIncidentresolution();
            }
            /// <summary>
            /// Wraps a retrieved entity with the given descriptors, passing null for the column
            /// set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynIncidentresolution(w, dEntity, wproperties, null);
            }
            /// <summary>
            /// Delegates to the constructor that sets subject unless the value equals string.Empty.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynIncidentresolution(w, PrimaryFieldValue);
            }
            /// <summary>
            /// Delegates to the constructor that binds to an existing record by id.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynIncidentresolution(w, PrimaryKeyValue);
            }
        }
    }
}
