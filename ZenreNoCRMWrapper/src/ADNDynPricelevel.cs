using System;

namespace ZenreNo.CRMWrapper
{ 
    #region DynEntity's'
    /// <summary>
    /// 'pricelevel'.<br />
    /// 
    /// </summary>
    public class ADNDynPricelevel : DynEntity
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the class, and builds a factory object that is then
        /// discarded. Any effect of this rests in the DFactor base constructor.
        /// </summary>
        static ADNDynPricelevel()
        {
            new ADNDynPricelevel.Ftor();
        }
        #region HasXXXX

        /// <summary>
        /// Only the owner and business unit flags are overridden. Every other flag keeps the base
        /// answer.
        /// </summary>
        public override bool HasOwnerProperty { get { return false; } }
        public override bool HasBusinessUnitProperty { get { return false; } }

        #endregion
   
        /// <summary>
        /// Constructor for 'pricelevel'
        /// </summary>
        public ADNDynPricelevel()
        {
        }

        
        /// <summary>
        /// Constructor for the 'pricelevel' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynPricelevel(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "pricelevel") {this.name = PrimaryFiedlValue;}

   
        /// <summary>
        /// Constructor for the 'pricelevel' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynPricelevel(CRMWrapperBase w, string PrimaryFiedlValue) : base(w, "pricelevel") { name = PrimaryFiedlValue; }

        /// <summary>
        /// Constructor for the 'pricelevel' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="CrmId">Primary key value for the 'pricelevel'</param>
        public ADNDynPricelevel(CRMWrapperBase w, Guid CrmId)
            : base(w, "pricelevel", CrmId) { }

        /// <summary>
        /// Constructor for the 'pricelevel' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="CrmId">Primary key value for the 'pricelevel'</param>
        public ADNDynPricelevel(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "pricelevel", CrmId) { }

        /// <summary>
        /// Constructor for the 'pricelevel' entity
        /// </summary> 
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>
        /// <param name="e">'pricelevel' instance from which the 'pricelevel' instance will be populated</param> 
        public ADNDynPricelevel(ResetWrapperHandler fn, InternalDynamicEntity e)
           : base(fn, "pricelevel", e, null, null) { }

        /// <summary>
        /// Constructor for the 'pricelevel' entity
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="e">'pricelevel' instance from which the 'pricelevel' instance will be populated</param> 
        public ADNDynPricelevel(CRMWrapperBase w, InternalDynamicEntity e)
           : base(w, "pricelevel", e, null, null) { }

        /// <summary>
        /// Constructor for the 'pricelevel' entity
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="e">'pricelevel' instance from which the 'pricelevel' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynPricelevel(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
           : base(w, "pricelevel", e, prop, s) { }

        /// <summary>
        /// Constructor for the 'pricelevel' entity
        /// </summary> 
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>
        /// <param name="e">'pricelevel' instance from which the 'pricelevel' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynPricelevel(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
           : base(fn, "pricelevel", e, prop, s) { }

        #endregion

        #region Properties       

        /// <summary>
        /// Attribute price level id  <br ></br>
        /// <br>Data type:</br>&nbsp;Primary Key  <br ></br>
        /// </summary>
        [CrmDyn("pricelevel")]
        public Guid pricelevelid
        {
            get { return KeyPropertyValue("pricelevelid"); }
            set { AddKeyProperty("pricelevelid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId) {
            // Writes the key only when it is absent or differs, so setting the same id again
            // leaves the stored property untouched.
            if (!dicProperty.ContainsKey("pricelevelid") || KeyPropertyValue("pricelevelid") != crmId) 
                pricelevelid = crmId;
           }
        /// <summary>
        /// The string constructors of this class assign name directly, with no check for empty or
        /// null, unlike the other two wrappers.
        /// </summary>
        public override Guid PrimaryKeyGuidValue { get { return pricelevelid; } set { pricelevelid = value; }}

        /// <summary>
        /// Attribute Currency  t <br />
        /// <br>Data type:</br> &nbsp;Lookup &nbsp;E.Type:&nbsp;transactioncurrency<br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public Guid transactioncurrencyid
        {
            // Read without a presence check, so a record lacking a currency gives whatever
            // LookupPropertyValue returns for a missing key.
            get { return LookupPropertyValue("transactioncurrencyid"); }
            set { AddLookupProperty("transactioncurrencyid", "transactioncurrency",value); }
        }
        /// <summary>
        /// Display name carried by the currency lookup. It is read-only and changes only with
        /// transactioncurrencyid.
        /// </summary>
        public string transactioncurrencyName { get { return LookupPropertyName("transactioncurrencyid"); } }
     
        /// <summary>
        /// Attribute Valid from t <br />
        /// <br>Data type:</br> &nbsp;Date and Time <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public string begindate
        {
            // Valid-from and valid-to pass through as strings in both directions. Parsing and
            // formatting are left to the DateTime property helpers.
            get { return DateTimePropertyValue("begindate"); }
            set {AddDateTimeProperty("begindate",value );}
        }

        /// <summary>
        /// Attribute Valid to t <br />
        /// <br>Data type:</br> &nbsp;Date and Time <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public string enddate
        {
            get { return DateTimePropertyValue("enddate"); }
            set {AddDateTimeProperty("enddate",value );}
        }

        /// <summary>
        /// Attribute Description t <br />
        /// <br>Data type:</br> &nbsp;Multiple Lines of Text &nbsp;Max lenght:&nbsp;2000 &nbsp;String Format:&nbsp;Text Area <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set {AddStringProperty("description",value );}
        }

        /// <summary>
        /// Attribute Freight Terms - default t <br />
        /// <br>Data type:</br> &nbsp;Option Set <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public int freighttermscode
        {
            get { return PicklistPropertyIntValue("freighttermscode"); }
            set {AddPicklistProperty("freighttermscode",value );}
        }
        /// <summary>
        /// Each option-set label is read-only and follows the stored integer code, so setting the
        /// code is the only way to change it.
        /// </summary>
        public string freighttermscodeLabel { get { return PicklistPropertyLabelValue("freighttermscode"); } }
        
        /// <summary>
        /// Attribute Payment Method - default t <br />
        /// <br>Data type:</br> &nbsp;Option Set <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public int paymentmethodcode
        {
            get { return PicklistPropertyIntValue("paymentmethodcode"); }
            set {AddPicklistProperty("paymentmethodcode",value );}
        }
        public string paymentmethodcodeLabel { get { return PicklistPropertyLabelValue("paymentmethodcode"); } }
        
        /// <summary>
        /// Attribute Shipping Method - default t <br />
        /// <br>Data type:</br> &nbsp;Option Set <br /> 
        /// </summary>
        [CrmDyn("pricelevel")]
        public int shippingmethodcode
        {
            get { return PicklistPropertyIntValue("shippingmethodcode"); }
            set {AddPicklistProperty("shippingmethodcode",value );}
        }
        public string shippingmethodcodeLabel { get { return PicklistPropertyLabelValue("shippingmethodcode"); } }




        #endregion

        #region Factory
        protected class Ftor : DFactor {
            public Ftor()
                : base("pricelevel") { }

            public override Type DynType { get { return typeof(ADNDynPricelevel); } }
            public override string DynTypename { get { return "pricelevel"; } }
            public override DynEntity Build() { return new ADNDynPricelevel(); }
            /// <summary>
            /// The column-set argument is always null here. A selected column set needs the
            /// four-argument constructor.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties) { return new ADNDynPricelevel(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynPricelevel(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynPricelevel(w, PrimaryKeyValue); }
        }
        #endregion
    }
    #endregion
}
