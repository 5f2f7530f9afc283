using System;

namespace ZenreNo.CRMWrapper
{ 
    #region DynEntity's'
    /// <summary>
    /// 'businessunitnewsarticle'.<br />
    /// 
    /// </summary>
    public class ADNDynAnnouncement : DynEntity
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the first instance or static member of this class is used. It builds a
        /// factory object and discards it, so any effect rests in the DFactor base constructor.
        /// PrepareAnnouncements and every constructor therefore trigger it first.
        /// </summary>
        static ADNDynAnnouncement()
        {
            new ADNDynAnnouncement.Ftor();
        }
        #region HasXXXX

        /// <summary>
        /// These flags are constants for this record type and never depend on loaded data. Only
        /// these three are overridden here, so any other flag keeps the base answer.
        /// </summary>
        public override bool HasOwnerProperty { get { return false; } }
        public override bool HasBusinessUnitProperty { get { return false; } }
        public override bool HasOwningBusinessUnitProperty { get { return false; } }
          
        #endregion

        /// <summary>
        /// Constructor for 'businessunitnewsarticle'
        /// </summary>
        public ADNDynAnnouncement()
        {
        }

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynAnnouncement(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "businessunitnewsarticle") {
                // Only a non-empty title is written. An empty string leaves articletitle unset,
                // while null is not equal to string.Empty and so is passed on to the setter.
                if (PrimaryFiedlValue != string.Empty) {articletitle = PrimaryFiedlValue;}
            }

   
        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="CrmId">Primary key value for the 'businessunitnewsarticle'</param>
        public ADNDynAnnouncement(CRMWrapperBase w, Guid CrmId)
            : base(w, "businessunitnewsarticle", CrmId) {}

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity
        /// </summary> 
        /// <param name="w">Wrapper instance tha adnRetrieves data</param>
        /// <param name="e">'businessunitnewsarticle' instance from which the 'businessunitnewsarticle' instance will be populated</param> 
        public ADNDynAnnouncement(CRMWrapperBase w, InternalDynamicEntity e)
           : base(w, "businessunitnewsarticle", e, null, null) { }

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="e">'businessunitnewsarticle' instance from which the 'businessunitnewsarticle' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynAnnouncement(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
           : base(w, "businessunitnewsarticle", e, prop, s) {}
        
        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynAnnouncement(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "businessunitnewsarticle") {
                // Same rule as the wrapper-based constructor: an empty string skips the
                // assignment, but null does not.
                if (PrimaryFiedlValue != string.Empty) {articletitle = PrimaryFiedlValue;}
           }

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="CrmId">Primary key value for the 'businessunitnewsarticle'</param>
        public ADNDynAnnouncement(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "businessunitnewsarticle", CrmId) { }

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity
        /// </summary> 
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>
        /// <param name="e">'businessunitnewsarticle' instance from which the 'businessunitnewsarticle' instance will be populated</param> 
        public ADNDynAnnouncement(ResetWrapperHandler fn, InternalDynamicEntity e)
           : base(fn, "businessunitnewsarticle", e, null, null) { }

        /// <summary>
        /// Constructor for the 'businessunitnewsarticle' entity
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>  
        /// <param name="e">'businessunitnewsarticle' instance from which the 'businessunitnewsarticle' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynAnnouncement(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
           : base(fn, "businessunitnewsarticle", e, prop, s) { }

        #endregion

        #region Properties       

        /// <summary>
        /// Attribute business unit news article id  <br ></br>
        /// <br>Data type:</br>&nbsp;Primary Key  <br ></br>
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public Guid businessunitnewsarticleid
        {
            // The id goes through the key-property helpers rather than being stored as a plain
            // attribute.
            get { return KeyPropertyValue("businessunitnewsarticleid"); }
            set { AddKeyProperty("businessunitnewsarticleid", value); }
        }

        /// <summary>
        /// Writes the key only when it is absent or differs from crmId. Passing the id already held
        /// leaves the stored property untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId) {
            if (!dicProperty.ContainsKey("businessunitnewsarticleid") || KeyPropertyValue("businessunitnewsarticleid") != crmId) 
                businessunitnewsarticleid = crmId;
           }

        /// <summary>
        /// The setter ignores its value, so the primary field name is always "articletitle".
        /// PrimaryFieldStringValue reads and writes that same attribute.
        /// </summary>
        public override string PrimaryFieldName { get { return "articletitle"; } set {} }
        public override string PrimaryFieldStringValue { get { return articletitle; } set { articletitle = value; } }
        public override Guid PrimaryKeyGuidValue { get { return businessunitnewsarticleid; } set { businessunitnewsarticleid = value; }}
        
        /// <summary>
        /// Attribute Title t <br />
        /// <br>Data type:</br> &nbsp;Single Line of Text &nbsp;Max lenght:&nbsp;500 &nbsp;String Format:&nbsp;Text <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public string articletitle
        {
            get { return StringPropertyValue("articletitle"); }
            set {AddStringProperty("articletitle",value );}
        }
 
        /// <summary>
        /// Attribute urltest t <br />
        /// <br>Data type:</br> &nbsp;Single Line of Text &nbsp;Max lenght:&nbsp;400 &nbsp;String Format:&nbsp;URL <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public string articleurl
        {
            get { return StringPropertyValue("articleurl"); }
            set {AddStringProperty("articleurl",value );}
        }

        /// <summary>
        /// Attribute Content t <br />
        /// <br>Data type:</br> &nbsp;Multiple Lines of Text &nbsp;Max lenght:&nbsp;1000000 &nbsp;String Format:&nbsp;Text Area <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public string newsarticle
        {
            get { return StringPropertyValue("newsarticle"); }
            set {AddStringProperty("newsarticle",value );}
        }

        /// <summary>
        /// Attribute Blog or web article t <br />
        /// <br>Data type:</br> &nbsp;Option Set <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public int articletypecode
        {
            get { return PicklistPropertyIntValue("articletypecode"); }
            set {AddPicklistProperty("articletypecode",value );}
        }
        /// <summary>
        /// Read-only label for the stored option value. It changes only when articletypecode is
        /// set.
        /// </summary>
        public string articletypecodeLabel { get { return PicklistPropertyLabelValue("articletypecode"); } }

        /// <summary>
        /// Attribute Post on  t <br />
        /// <br>Data type:</br> &nbsp;Read Only Date and Time <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public string activeon
        {
            // There is no setter, so this date is only filled from retrieved data. The UTC and
            // local getters below read the same attribute and differ only in the flag they pass:
            // false for UTC, true for local.
            get { return DateTimePropertyValue("activeon"); }
        }
        public DateTime activeonUTCDate { get { return DateTimePropertyDate("activeon",false); } }
        public DateTime activeonLocalDate { get { return DateTimePropertyDate("activeon",true); } }
        
        /// <summary>
        /// Attribute Event over t <br />
        /// <br>Data type:</br> &nbsp;Read Only Date and Time <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public string activeuntil
        {
            // Read-only in the same way as activeon, with the same false/true flag for the UTC and
            // local getters.
            get { return DateTimePropertyValue("activeuntil"); }
        }
        public DateTime activeuntilUTCDate { get { return DateTimePropertyDate("activeuntil",false); } }
        public DateTime activeuntilLocalDate { get { return DateTimePropertyDate("activeuntil",true); } }

        /// <summary>
        /// Attribute Show on Portal homepage  t <br />
        /// <br>Data type:</br> &nbsp;Two Options  <br /> 
        /// </summary>
        [CrmDyn("businessunitnewsarticle")]
        public bool showonhomepage
        {
            get { return BooleanPropertyValue("showonhomepage"); }
            set {AddBooleanProperty("showonhomepage",value );}
        }



        #endregion
        #region Query Overload

        /// <summary>
        /// Fetches every column of the announcements whose activeuntil is on or after the moment of
        /// the call. It runs the query through adminRetrieve and hands each result to fn via
        /// Wrapper.Util.ExecForEachDynamicEntity. rfn is used only to build the query helper.
        /// </summary>
        public static void PrepareAnnouncements(CRMWrapperBase Wrapper, ResetWrapperHandler rfn, DynamicEntityDelegate fn){                
            GenericDynQueryMultiple<ADNDynAnnouncement> gd = 
                new GenericDynQueryMultiple<ADNDynAnnouncement>(Wrapper, rfn,"businessunitnewsarticle");
            

            InternalQueryExpression qe = null;
            // Read once, in local time, so the query uses a single timestamp.
            DateTime n = DateTime.Now;

            qe = new InternalQueryExpression();
            qe.EntityName = "businessunitnewsarticle";

            InternalAllColumns internalAllColumns = new InternalAllColumns();           
            InternalFilterExpression internalFilterExpression = new InternalFilterExpression();
            InternalConditionExpression internalConditionExpression = new InternalConditionExpression();
            internalConditionExpression.AttributeName = "activeuntil";
            internalConditionExpression.Operator = InternalConditionOperator.OnOrAfter;
            internalConditionExpression.Values = new string[] { n.ToString("s") };
            // The filter holds this one condition only, so no other attribute narrows the result.
            internalFilterExpression.Conditions = new InternalConditionExpression[] {internalConditionExpression};

            
            qe.ColumnSet = internalAllColumns;
            qe.Criteria = internalFilterExpression;           
            InternalBusinessEntityCollection CollectionCamp = gd.adminRetrieve(qe);
            Wrapper.Util.ExecForEachDynamicEntity(CollectionCamp, fn);

                
        }


        #endregion
        #region Factory
        protected class Ftor : DFactor {
            public Ftor()
                : base("businessunitnewsarticle") { }

            public override Type DynType { get { return typeof(ADNDynAnnouncement); } }
            public override string DynTypename { get { return "businessunitnewsarticle"; } }
            public override DynEntity Build() { return new ADNDynAnnouncement(); }
            /// <summary>
            /// The column-set argument is always null here. A caller that needs a selected column
            /// set has to call the four-argument constructor directly.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties) { return new ADNDynAnnouncement(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynAnnouncement(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynAnnouncement(w, PrimaryKeyValue); }
        }
        #endregion
    }
    #endregion
}
