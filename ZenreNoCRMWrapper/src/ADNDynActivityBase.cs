/*
 * Gives Dynamics activity entities one shared set of typed accessors over the inherited property
 * store, each getter and setter handing the attribute's schema name to a DynEntity helper. The
 * activityid key backs the primary-key overrides and SetCrmIdProperty, while subject serves as the
 * primary field. Constructors that take a subject assign it only after the base constructor has
 * run. Setting regardingobjectid tags the lookup with whatever DefaultRegardingObjectName holds at
 * that moment, so the regarding entity name has to be chosen before the Guid is assigned.
 */
using System;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Base Class - used as infrastructure for specific Dynamics Activities
    /// </summary>
    public class ADNDynActivityBase : DynEntity
    {
        public ADNDynActivityBase()
            : base() { } 
        /// <summary>
        /// The subject goes through the subject setter into the property store after base(w,
        /// schemaNm) has returned; base itself only receives the schema name.
        /// </summary>
        public ADNDynActivityBase(CRMWrapperBase w, string subj, string schemaNm)
            : base(w, schemaNm)
        {
            subject = subj;
        }
        public ADNDynActivityBase(CRMWrapperBase w, string schemaNm, Guid CrmId)
            : base(w, schemaNm, CrmId) { } 
        /// <summary>
        /// Unlike the overloads taking entName, these pass no entity name to base; this
        /// two-argument form forwards null descriptors and a null column set.
        /// </summary>
        public ADNDynActivityBase(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, e, null, null) { } 
        public ADNDynActivityBase(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, e, prop, s) { } 
        public ADNDynActivityBase(CRMWrapperBase w, string entName, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, entName, e, prop, s) { } 
        /// <summary>
        /// Mirrors the wrapper-based subject constructor, but takes a ResetWrapperHandler in place
        /// of a wrapper instance.
        /// </summary>
        public ADNDynActivityBase(ResetWrapperHandler fn, string subj, string schemaNm)
            : base(fn, schemaNm)
        {
            subject = subj;
        }
        public ADNDynActivityBase(ResetWrapperHandler fn, string schemaNm, Guid CrmId)
			: base(fn, schemaNm, CrmId) { } 
        public ADNDynActivityBase(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, e, null, null) { } 
        public ADNDynActivityBase(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, e, prop, s) { } 
        public ADNDynActivityBase(ResetWrapperHandler fn, string entName, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, entName, e, prop, s) { }

		#region GENERIC ACTIVITY PROPERTIES
		/// <summary>
        /// Specific to Dynamics Activity Entities, this determines the activityid property since has a specific definition
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("task")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("email")]
		[CrmDyn("fax")]
        public Guid activityid
        {
            // Stored as a key property, not as a plain Guid lookup.
            get { return KeyPropertyValue("activityid"); }
            set { AddKeyProperty("activityid", value); }
        }
		/// <summary>
		/// Writes activityid only when the key is absent or holds a different Guid. The ||
		/// short-circuits, so KeyPropertyValue is read only once the key exists. Example: store
		/// holds G and crmId is G, so nothing is written; crmId is H, so activityid becomes H.
		/// </summary>
		protected override void SetCrmIdProperty(Guid crmId) 
        {
			if ((!dicProperty.ContainsKey(
				"activityid"))||(
				KeyPropertyValue("activityid") != crmId)) 
			{
						activityid = crmId;
			}
		}
		public override Guid PrimaryKeyGuidValue
		{
			// Primary key reads and writes go through the same activityid key property.
			get{ return activityid; }
			set{ activityid = value; }
		}
		/// <summary>
		/// abstract Activity primary key is subject
		/// </summary>
		public override string PrimaryFieldName
		{
			get { return "subject"; }
			// Any assigned value is ignored, so the primary field name stays "subject".
			set { }
		}
		public override string PrimaryFieldStringValue
		{
			// Reads and writes of the primary field value go through the subject property.
			get { return subject; }
			set { subject = value; }
		}
		[CrmDyn("letter")]
		[CrmDyn("email")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
        public String subject
        {
            get { return StringPropertyValue("subject"); }
            set { AddStringProperty("subject", value); }
        }

        /// <summary>
        /// Starts as "account", so regarding lookups target accounts unless another accepted name
        /// is set.
        /// </summary>
        protected string _DefaultRegardingObjectName = "account";
        public virtual string DefaultRegardingObjectName
        {
            get { return _DefaultRegardingObjectName; }
            set
            {
                // Only the twelve names listed are accepted. Any other value, including null or a
                // differently cased name, is dropped and the previous name is kept. Example:
                // setting "Contact" leaves "account", while setting "lead" stores "lead".
                switch (value)
                {
                    case "account":
                    case "contact":
                    case "bulkoperation":
                    case "campaign":
                    case "campaignactivity":
                    case "incident":
                    case "contract":
                    case "invoice":
                    case "lead":
                    case "opportunity":
                    case "salesorder":
                    case "quote":
                        _DefaultRegardingObjectName = value;
                        break;
                    default:
                        break;
                }
            }
        }
		[CrmDyn("email")]
		[CrmDyn("phonecall")]
		[CrmDyn("fax")]
		[CrmDyn("letter")]
		[CrmDyn("task")]
		[CrmDyn("appointment")]
        public Guid regardingobjectid
        {
			get { return LookupPropertyValue("regardingobjectid"); }
			// The lookup's entity type is DefaultRegardingObjectName at the time of the call. To
			// reference a contact, set DefaultRegardingObjectName to "contact" first; otherwise
			// the Guid is stored as an account reference.
			set { AddLookupProperty("regardingobjectid", DefaultRegardingObjectName, value); }
        }
        public string regardingobjectType
        {
            // Read-only; gives the entity type recorded on the regardingobjectid lookup.
            get { return LookupPropertyType("regardingobjectid"); }
        }
        public string regardingobjectName
        {
            // Read-only; gives the display name carried by the same lookup.
            get { return LookupPropertyName("regardingobjectid"); }
        }
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("email")]
        public int scheduleddurationminutes
        {
            get { return NumberPropertyValue("scheduleddurationminutes"); }
            set { AddNumberProperty("scheduleddurationminutes", value); }
        }
		[CrmDyn("fax")]
		[CrmDyn("email")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
        public String scheduledend
        {
            // Dates are exposed as strings and passed unchanged to the date-time helpers.
            get { return DateTimePropertyValue("scheduledend"); }
            set { AddDateTimeProperty("scheduledend", value); }
        }
		[CrmDyn("appointment")]
		[CrmDyn("fax")]
		[CrmDyn("letter")]
		[CrmDyn("email")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
        public String scheduledstart
        {
            get { return DateTimePropertyValue("scheduledstart"); }
            set { AddDateTimeProperty("scheduledstart", value); }
        }
		[CrmDyn("email")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
        public int actualdurationminutes
        {
            get { return NumberPropertyValue("actualdurationminutes"); }
            set { AddNumberProperty("actualdurationminutes", value); }
        }
		[CrmDyn("letter")]
		[CrmDyn("email")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
        public String actualend
        {
            get { return DateTimePropertyValue("actualend"); }
            set { AddDateTimeProperty("actualend", value); }
        }
		[CrmDyn("email")]
		[CrmDyn("fax")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
        public String actualstart
        {
            get { return DateTimePropertyValue("actualstart"); }
            set { AddDateTimeProperty("actualstart", value); }
        }
		[CrmDyn("email")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
        public String description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }
		[CrmDyn("task")]
		[CrmDyn("appointment")]
		[CrmDyn("letter")]
		[CrmDyn("fax")]
		[CrmDyn("phonecall")]
		[CrmDyn("email")]
        public int prioritycode
        {
            get { return PicklistPropertyIntValue("prioritycode"); }
            set { AddPicklistProperty("prioritycode", value); }
        }
        public string prioritycodeLabel
        {
            // Read-only label for the same prioritycode picklist whose integer value is exposed
            // above.
            get { return PicklistPropertyLabelValue("prioritycode"); }
        }
		[CrmDyn("letter")]
		[CrmDyn("fax")]
		[CrmDyn("email")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
        public Boolean isbilled
        {
            get { return BooleanPropertyValue("isbilled"); }
            set { AddBooleanProperty("isbilled", value); }
        }
		[CrmDyn("letter")]
		[CrmDyn("email")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("appointment")]
		[CrmDyn("fax")]
        public Boolean isworkflowcreated
        {
            get { return BooleanPropertyValue("isworkflowcreated"); }
            set { AddBooleanProperty("isworkflowcreated", value); }
        }
		[CrmDyn("fax")]
		[CrmDyn("letter")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("email")]
        public Guid serviceid
        {
			get { return LookupPropertyValue("serviceid"); }
			// The lookup target is fixed to the "service" entity.
			set { AddLookupProperty("serviceid", "service", value); }
        }

		#endregion

    }
}
