namespace ZenreNo.CRMWrapper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime;
    using System.Xml.Serialization;

    /// <summary>
    /// 'activitymimeattachment'.<br />
    /// Represents an object associated to one element (typically an e-mail) and stores an attachment related to that activity, such as a Microsoft Word document containing a sales quote or an image of a whitepaper.
    /// </summary>
    public class ADNDynActivitymimeattachment : ADNDynCommonDoc
    {
        private static string[] ExactivitymimeattachmentAttributes;

        private static string[] activitymimeattachmentAttributes;

        #region Constructors
        static ADNDynActivitymimeattachment()
        {
            // activitymimeattachment
            ExactivitymimeattachmentAttributes = new string[] {
                "activitymimeattachmentid",
                "subject",
                "attachmentnumber",
                "body",
                "activityid",
                "mimetype",
                "filename",
                "filesize"};
            activitymimeattachmentAttributes = new string[] {
                "activitymimeattachmentid",
                "subject",
                "attachmentnumber",
                "body",
                "activityid",
                "filename",
                "filesize"};
            new Ftor();
        }

        #endregion 
        // activitymimeattachment

        #region Properties

        public override bool HasOwnerProperty { get { return false; } }
        public override bool HasOwningBusinessUnitProperty { get { return true; } }

        public override string SchemaName
        {
            get
            {
                if (String.IsNullOrEmpty(_SchemaName))
                {
                    _SchemaName = "activitymimeattachment";
                }
                return _SchemaName;
            }
            set { ; }
        }
        public override TELVELORTypeCodes ADNTypeCode { get { return TELVELORTypeCodes.ActivityMimeAttachment; } }
        public override Int32 ObjectTypeCode
        {
            get
            {
                if (_ObjectTypeCode == 0)
                {

                    _ObjectTypeCode = (int)TELVELORTypeCodes.ActivityMimeAttachment;
                }
                return _ObjectTypeCode;
            }
            set { ; }
        }
        #endregion


        #region Protected Class
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("activitymimeattachment")
            {
            }
            public override Type DynType { get { return typeof(ADNDynActivitymimeattachment); } }
            public override String DynTypename { get { return "activitymimeattachment"; } }
            public override DynEntity Build()
            {
                return new ADNDynActivitymimeattachment();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynActivitymimeattachment(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                return new ADNDynActivitymimeattachment(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynActivitymimeattachment(w, PrimaryKeyValue);
            }
        }

        #endregion

        #region CONSTRUCTOR

        public ADNDynActivitymimeattachment()
            : base()
        {
        }

        public ADNDynActivitymimeattachment(CRMWrapperBase w, String PrimaryFieldValue)
            : base(w, "activitymimeattachment")
        {
            if (PrimaryFieldValue != String.Empty)
            {
                this.filename = PrimaryFieldValue;
            }
        }

        public ADNDynActivitymimeattachment(CRMWrapperBase w, Guid CrmId)
            : base(w, "activitymimeattachment", CrmId)
        {
        }
        public ADNDynActivitymimeattachment(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "activitymimeattachment", e, null, null)
        {
        }

        public ADNDynActivitymimeattachment(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "activitymimeattachment", e, prop, s)
        {
        }



        public ADNDynActivitymimeattachment(ResetWrapperHandler fn, String PrimaryFieldValue)
            : base(fn, "activitymimeattachment")
        {
            if (PrimaryFieldValue != String.Empty)
            {
                this.filename = PrimaryFieldValue;
            }
        }

        public ADNDynActivitymimeattachment(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "activitymimeattachment", CrmId)
        {
        }
        public ADNDynActivitymimeattachment(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "activitymimeattachment", e, null, null)
        {
        }

        public ADNDynActivitymimeattachment(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "activitymimeattachment", e, prop, s)
        {
        }



        #endregion // CONSTRUCTOR

        #region Generated Properties


        /// <summary>
        /// 'ActivityMimeAttachmentId'.<br />
        /// Unique identifier of the email attachment entity instance.
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public Guid activitymimeattachmentid
        {
            get
            {
                #region CODEsec

                return KeyPropertyValue("activitymimeattachmentid");

                #endregion //CODE
            }
            set
            {
                AddKeyProperty("activitymimeattachmentid", value);
            }
        }
        /// <summary>
        ///  Dyn Constructor helper
        /// </summary>
        /// <param name="crmId"></param>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("activitymimeattachmentid") || KeyPropertyValue("activitymimeattachmentid") != crmId)
            {
                this.activitymimeattachmentid = crmId;
            }
        }
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.activitymimeattachmentid;
            }
            set
            {
                this.activitymimeattachmentid = value;
            }
        }
        public override String PrimaryFieldName
        {
            get
            {
                return "filename";
            }
            set { ; }
        }
        public override String PrimaryFieldStringValue
        {
            get
            {
                return this.filename;
            }
            set
            {
                this.filename = value;
            }
        }

        /// <summary>
        /// 'ActivityId'.<br />
        /// Unique identifier of the activity with which the attachment is associated.
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public Guid activityid
        {
            get
            {
                #region CODEsec

                return LookupPropertyValue("activityid");

                #endregion //CODE
            }
            set
            {
                AddLookupProperty("activityid", CrmStr.activity, value);
            }
        }
        /// <summary>
        /// 'AttachmentNumber'.<br />
        /// Number for the attachment.
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public Int32 attachmentnumber
        {
            get
            {
                #region CODEsec

                return NumberPropertyValue("attachmentnumber");

                #endregion //CODE
            }
            set
            {
                AddNumberProperty("attachmentnumber", value);
            }
        }
        /// <summary>
        /// 'Body'.<br />
        /// Attachment body.
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public String body
        {
            get
            {
                #region CODEsec

                return StringPropertyValue("body");

                #endregion //CODE
            }
            set
            {
                AddStringProperty("body", value);
            }
        }
        /// <summary>
        /// 'OwningBuId'.<br />
        /// Unique identifier for Business Unit with which the objecttypecode is associated.<br />
        /// (ADN It wraps the crm property OwningBusinessUnit)
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public Guid owningbusinessunit
        {
            get
            {
                #region CODEsec

                return LookupPropertyValue("owningbusinessunit");

                #endregion //CODE
            }
            set
            {
                AddLookupProperty("owningbusinessunit", CrmStr.businessunit, value);
            }
        }
        /// <summary>
        /// 'OwnerId'.<br />
        /// Owner Id
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public Guid owninguser
        {
            get
            {
                #region CODEsec

                return LookupPropertyValue("owninguser");

                #endregion //CODE
            }
            set
            {
                AddLookupProperty("owninguser", CrmStr.systemuser, value);
            }
        }
        /// <summary>
        /// 'Subject'.<br />
        /// Type the attachment file name.
        /// </summary>
        [CrmDyn("activitymimeattachment")]
        public String subject
        {
            get
            {
                #region CODEsec

                return StringPropertyValue("subject");

                #endregion //CODE
            }
            set
            {
                AddStringProperty("subject", value);
            }
        }


        /// <summary>
        /// Returns a Datatable for Grid
        /// </summary>
        /// <param name="wrapper">wrapper which performs the query</param>
        /// <param name="fn">Handler to rebind reading avoiding security </param>
        /// <returns>DataTable listing attachments</returns>
        public static DataTable ReadForGrid(CRMWrapperBase wrapper, ResetWrapperHandler fn, Boolean extendedView)
        {
            #region Trace
#if TRACE
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                String tmp = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ADNDynActivitymimeattachment ReadForGrid BEG extendedView: {0}.",
                    extendedView);
                System.Diagnostics.Trace.WriteLine(tmp, CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
#endif
            #endregion
            DataTable bList = null;
            try
            {
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = CrmStr.activitymimeattachment;
                InternalColumnSet cl = new InternalColumnSet();
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression conditionPrimaryName = new InternalConditionExpression();
                if (extendedView)
                {
                    cl.Attributes = ADNDynActivitymimeattachment.ExactivitymimeattachmentAttributes;
                }
                else
                {
                    cl.Attributes = ADNDynActivitymimeattachment.activitymimeattachmentAttributes;
                }

                conditionPrimaryName.AttributeName = "filename";
                conditionPrimaryName.Operator = InternalConditionOperator.NotNull;
                conditionPrimaryName.Values = new object[] { };
                filter.Conditions = new InternalConditionExpression[] { conditionPrimaryName };
                query.ColumnSet = cl;
                query.Criteria = filter;
                GenericDynQueryMultiple<ADNDynActivitymimeattachment> queryToBase = new GenericDynQueryMultiple<ADNDynActivitymimeattachment>(wrapper, fn, CrmStr.activitymimeattachment);
                bList = queryToBase.retrieveDatatable(query);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                          "[E]ADNDynActivitymimeattachment ReadForGrid ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            #region Trace
#if TRACE
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string trace = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ADNDynActivitymimeattachment ReadForGrid END Count: {0}", bList.Rows.Count);
                System.Diagnostics.Trace.WriteLine(trace, CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
#endif
            #endregion
            return bList;
        }

        /// <summary>
        /// Returns a SORTEDLIST of items for performance.
        /// </summary>
        /// <param name="wrapper">wrapper which performs the query</param>
        /// <param name="fn">Handler to rebind reading avoiding security </param>
        /// <returns>SortedList Guid-&gt; ADNDynActivitymimeattachment</returns>
        public static SortedList<Guid, ADNDynActivitymimeattachment> ReadAll(CRMWrapperBase wrapper, ResetWrapperHandler fn)
        {
            #region Trace
#if TRACE
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ADNDynActivitymimeattachment ReadAll BEG.", CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
#endif
            #endregion
            SortedList<Guid, ADNDynActivitymimeattachment> b = null;
            try
            {
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = CrmStr.activitymimeattachment;
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression conditionPrimaryName = new InternalConditionExpression();

                conditionPrimaryName.AttributeName = "filename";
                conditionPrimaryName.Operator = InternalConditionOperator.NotNull;
                conditionPrimaryName.Values = new object[] { };
                filter.Conditions = new InternalConditionExpression[] { conditionPrimaryName };
                query.ColumnSet = new InternalAllColumns();
                query.Criteria = filter;
                GenericDynQueryMultiple<ADNDynActivitymimeattachment> queryToBase = new GenericDynQueryMultiple<ADNDynActivitymimeattachment>(wrapper, fn, CrmStr.activitymimeattachment);
                b = queryToBase.retrieveSortedList(query);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                          "[E]ADNDynActivitymimeattachment ReadAll ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            #region Trace
#if TRACE
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string trace = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ADNDynActivitymimeattachment ReadAll END Count: {0}", b.Count);
                System.Diagnostics.Trace.WriteLine(trace, CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
#endif
            #endregion
            return b;
        }


        #endregion
    }
}
