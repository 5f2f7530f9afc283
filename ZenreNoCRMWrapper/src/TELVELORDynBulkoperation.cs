/*
 * Models a CRM bulk operation record, keyed by activityid and using subject as its primary field.
 * CanCreate always reports false and HasOwningBusinessUnitProperty always reports true. Properties
 * map to named attributes through the base helpers; date-times are carried as strings, and the
 * regarding lookup takes its target type from a whitelisted default name. Wait4BulkCompletion
 * re-reads the record once per second, through either the admin or the normal retrieve, until
 * statuscode reaches Completed or the given seconds run out. The nested Ftor exposes the
 * constructors under 'bulkoperation'.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// bulkoperation information.
    /// </summary>
    public class TELVELORDynBulkoperation : DynEntity
    {

        /// <summary>
        /// Runs once per type and creates the factory; the instance is not kept.
        /// </summary>
        static TELVELORDynBulkoperation()
        {
            var fAct = new TELVELORDynBulkoperation.Ftor();
        }

        /// <summary>
        /// Specifies the status of the bulk operation.
        /// </summary>
        public enum BulkOperationStatus
        {
            /// <summary>
            /// Codes compared against statuscode; Wait4BulkCompletion checks only for Completed
            /// (4).
            /// </summary>
            Pending = 1,
            InProgress = 2,
            Aborted = 3,
            Completed = 4,
            Cancelled = 5
        }

        public enum BulkOperationSource
        {
            QuickCampaign = 0, 
            CampaignActivity = 1,
        }

        /// <summary>
        /// Specifies the type of the bulk operation.
        /// </summary>
        public enum BulkOperationType
        {
            CreateActivities = 2,
            SendDirectMail = 3,
            Propagate = 4,
            Execute = 5,
            MiniCampaign = 7
        }

        public enum EntitySource
        {
            Account = 0,
            Contact = 1,
            Lead = 2,
            All = 3,
        }

#pragma warning disable 1591
        // Constructors
        public TELVELORDynBulkoperation()
            : base()
        {
        }

        /// <summary>
        /// Subject is set only when the argument differs from string.Empty. A null argument is not
        /// equal to string.Empty, so it is passed on to subject.
        /// </summary>
        public TELVELORDynBulkoperation(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "bulkoperation")
        {
            if (PrimaryFieldValue != string.Empty) subject = PrimaryFieldValue;
        }

        public TELVELORDynBulkoperation(CRMWrapperBase w, Guid CrmId)
            : base(w, "bulkoperation", CrmId)
        {
        }

        public TELVELORDynBulkoperation(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "bulkoperation", e, null, null)
        {
        }

        public TELVELORDynBulkoperation(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "bulkoperation", e, prop, s)
        {
        }
        /// <summary>
        /// Callback-based counterpart of the string constructor, with the same empty-string check.
        /// </summary>
        public TELVELORDynBulkoperation(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "bulkoperation")
        {
            if (PrimaryFieldValue != string.Empty) subject = PrimaryFieldValue;
        }

        public TELVELORDynBulkoperation(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "bulkoperation", CrmId)
        {
        }

        public TELVELORDynBulkoperation(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "bulkoperation", e, null, null)
        {
        }

        public TELVELORDynBulkoperation(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "bulkoperation", e, prop, s)
        {
        }

        // Properties
        [CrmDyn("bulkoperation")]
        public Guid activityid
        {
            get { return KeyPropertyValue("activityid"); }
            set { AddKeyProperty("activityid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Writes the key only when the entry is absent or differs from crmId.
            var isSet = (!dicProperty.ContainsKey("activityid") || (KeyPropertyValue("activityid") != crmId));
            if (isSet) activityid = crmId;
        }

        public override Guid PrimaryKeyGuidValue { get { return activityid; } set { activityid = value; } }
        public override bool CanCreate { get { return false; /* Unable to manually create bulk operation */ } }
        /// <summary>
        /// Always true, matching the owningbusinessunit property declared below.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty { get { return true; } }
        /// <summary>
        /// subject is the primary field; the empty setter means the field name cannot be changed.
        /// </summary>
        public override string PrimaryFieldName { get { return "subject"; } set { } }
        public override string PrimaryFieldStringValue { get { return subject; } set { subject = value; } }

        [CrmDyn("bulkoperation")]

        public Int32 actualdurationminutes
        {
            get { return (NumberPropertyValue("actualdurationminutes")); }
            set { AddNumberProperty("actualdurationminutes", value); }
        }

        [CrmDyn("bulkoperation")]

        public String actualend
        {
            // Date-times are typed as String here, not DateTime, and go through
            // DateTimePropertyValue and AddDateTimeProperty.
            get { return (DateTimePropertyValue("actualend")); }
            set { AddDateTimeProperty("actualend", value); }
        }

        [CrmDyn("bulkoperation")]

        public String actualstart
        {
            get { return (DateTimePropertyValue("actualstart")); }
            set { AddDateTimeProperty("actualstart", value); }
        }

        [CrmDyn("bulkoperation")]

        public String bulkoperationnumber
        {
            get { return (StringPropertyValue("bulkoperationnumber")); }
            set { AddStringProperty("bulkoperationnumber", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 createdrecordtypecode
        {
            get { return (PicklistPropertyIntValue("createdrecordtypecode")); }
            set { AddPicklistProperty("createdrecordtypecode", value); }
        }

        /// <summary>
        /// Read-only label text for the createdrecordtypecode option.
        /// </summary>
        [CrmDyn("bulkoperation")]
        public string createdrecordtypecodeLabel { get { return (PicklistPropertyLabelValue("createdrecordtypecode")); } }

        [CrmDyn("bulkoperation")]

        public String description
        {
            get { return (StringPropertyValue("description")); }
            set { AddStringProperty("description", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 errornumber
        {
            get { return (NumberPropertyValue("errornumber")); }
            set { AddNumberProperty("errornumber", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 failurecount
        {
            get { return (NumberPropertyValue("failurecount")); }
            set { AddNumberProperty("failurecount", value); }
        }

        [CrmDyn("bulkoperation")]

        public Boolean isbilled
        {
            get { return (BooleanPropertyValue("isbilled")); }
            set { AddBooleanProperty("isbilled", value); }
        }

        [CrmDyn("bulkoperation")]

        public Boolean isworkflowcreated
        {
            get { return (BooleanPropertyValue("isworkflowcreated")); }
            set { AddBooleanProperty("isworkflowcreated", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 operationtypecode
        {
            get { return (PicklistPropertyIntValue("operationtypecode")); }
            set { AddPicklistProperty("operationtypecode", value); }
        }

        [CrmDyn("bulkoperation")]
        public string operationtypecodeLabel { get { return (PicklistPropertyLabelValue("operationtypecode")); } }

        [CrmDyn("bulkoperation")]

        public Guid owningbusinessunit
        {
            get { return (LookupPropertyValue("owningbusinessunit")); }
            set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }

        [CrmDyn("bulkoperation")]

        public Guid owninguser
        {
            get { return (LookupPropertyValue("owninguser")); }
            set { AddLookupProperty("owninguser", "systemuser", value); }
        }

        [CrmDyn("bulkoperation")]

        public String parameters
        {
            get { return (StringPropertyValue("parameters")); }
            set { AddStringProperty("parameters", value); }
        }

        [CrmDyn("bulkoperation")]

        public Guid regardingobjectid
        {
            get { return (LookupPropertyValue("regardingobjectid")); }
            // The target entity type is read from DefaultRegardingObjectName when this setter
            // runs, so set that property first.
            set { AddLookupProperty("regardingobjectid", DefaultRegardingObjectName, value); }
        }

        /// <summary>
        /// These two getters have no presence check, unlike the guarded name getters in the account
        /// class.
        /// </summary>
        public String regardingobjectName { get { return (LookupPropertyName("regardingobjectid")); } }
        public String regardingobjectType { get { return (LookupPropertyType("regardingobjectid")); } }

        /// <summary>
        /// Default lookup target for regardingobjectid; it changes only through the whitelisting
        /// setter below.
        /// </summary>
        private string _DefaultRegardingObjectName = "account";
        public string DefaultRegardingObjectName
        {
            get { return _DefaultRegardingObjectName; }
            set
            {
                // Only the listed entity names are accepted. Any other value, including null or a
                // name that differs only in letter case, falls to default and leaves the previous
                // value in place. For example, assigning "task" keeps "account", so a later
                // regardingobjectid assignment still targets account.
                switch(value)
                {
                    case "account":
                    case "contact":
                    case "bulkoperation":
                    case "campaign":
                    case "incident":
                    case "contract":
                    case "invoice":
                    case "lead":
                    case "opportunity":
                    case "salesorder":
                    case "quote": _DefaultRegardingObjectName = value; break;
                    default:
                        break;
                }
            }
        }

        [CrmDyn("bulkoperation")]

        public Int32 scheduleddurationminutes
        {
            get { return (NumberPropertyValue("scheduleddurationminutes")); }
            set { AddNumberProperty("scheduleddurationminutes", value); }
        }

        [CrmDyn("bulkoperation")]

        public String scheduledend
        {
            // Typed as String, like the other date-time properties.
            get { return (DateTimePropertyValue("scheduledend")); }
            set { AddDateTimeProperty("scheduledend", value); }
        }

        [CrmDyn("bulkoperation")]

        public String scheduledstart
        {
            get { return (DateTimePropertyValue("scheduledstart")); }
            set { AddDateTimeProperty("scheduledstart", value); }
        }

        [CrmDyn("bulkoperation")]

        public Guid serviceid
        {
            get { return (LookupPropertyValue("serviceid")); }
            // The lookup target is always service.
            set { AddLookupProperty("serviceid", "service", value); }
        }

        [CrmDyn("bulkoperation")]

        public String subject
        {
            get { return (StringPropertyValue("subject")); }
            set { AddStringProperty("subject", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 successcount
        {
            get { return (NumberPropertyValue("successcount")); }
            set { AddNumberProperty("successcount", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 targetedrecordtypecode
        {
            get { return (PicklistPropertyIntValue("targetedrecordtypecode")); }
            set { AddPicklistProperty("targetedrecordtypecode", value); }
        }

        [CrmDyn("bulkoperation")]
        public string targetedrecordtypecodeLabel { get { return (PicklistPropertyLabelValue("targetedrecordtypecode")); } }

        [CrmDyn("bulkoperation")]

        public Int32 targetmemberscount
        {
            get { return (NumberPropertyValue("targetmemberscount")); }
            set { AddNumberProperty("targetmemberscount", value); }
        }

        [CrmDyn("bulkoperation")]

        public Int32 timezoneruleversionnumber
        {
            get { return (NumberPropertyValue("timezoneruleversionnumber")); }
            set { AddNumberProperty("timezoneruleversionnumber", value); }
        }

#pragma warning restore 1591
        /// <summary>
        /// Wait the bulk operation to be completed
        /// </summary>
        /// <param name="seconds">Time to wait before returning</param>
        public bool Wait4BulkCompletion(bool isAdmin, int seconds)
        {
            // One retrieve happens before any check, so the status is refreshed even when seconds
            // is 0 or negative and the loop never runs.
            if (isAdmin)
                adminRetrieve();
            else
                Retrieve();
            int sec = seconds;
            // Loops while time remains and the record is not Completed. Aborted and Cancelled do
            // not end the loop, which then continues until sec reaches 0. Example: with seconds =
            // 3 and a record that stays InProgress, there are 1 + 3 retrieves and about 3 seconds
            // of sleep before false is returned.
            while (sec > 0 && statuscode != (int)TELVELORDynBulkoperation.BulkOperationStatus.Completed)
            {
                // Blocks the calling thread for one second per round; the total wait is roughly
                // seconds plus the time the retrieves take.
                System.Threading.Thread.Sleep(1000);
                --sec;
                if (isAdmin)
                    adminRetrieve();
                else
                    Retrieve();
            }
            // Returns true only when the statuscode from the last retrieve equals Completed (4).
            return statuscode == (int) TELVELORDynBulkoperation.BulkOperationStatus.Completed;
        }

        /// <summary>
        /// Factory bound to 'bulkoperation' that maps each DFactor Build overload onto a
        /// constructor.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("bulkoperation")
            {
            }

            public override Type DynType
            {
                get { return typeof(TELVELORDynBulkoperation); }
            }

            public override string DynTypename
            {
                get { return "bulkoperation"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynBulkoperation();
            }
            public override DynEntity Build(CRMWrapperBase w
                , InternalDynamicEntity dEntity
                , PropertyDescriptorCollection wproperties)
            {
                // Passes null for the column set, as the other factories do.
                return new TELVELORDynBulkoperation(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // The string becomes the subject unless it equals string.Empty.
                return new TELVELORDynBulkoperation(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Binds the new entity to an existing activity id.
                return new TELVELORDynBulkoperation(w, PrimaryKeyValue);
            }
        }
    }
}
