using System;

namespace ZenreNo.CRMWrapper
{ 
    #region DynEntity's'
    /// <summary>
    /// 'uom'.<br />
    /// 
    /// </summary>
    public class ADNDynUom : DynEntity
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the class, and builds a factory object that is then
        /// discarded. Any effect of this rests in the DFactor base constructor.
        /// </summary>
        static ADNDynUom()
        {
            new ADNDynUom.Ftor();
        }
        #region HasXXXX

        /// <summary>
        /// Five constant flags that never depend on loaded data.
        /// OwningbusinessunitAsUniqueIdentifier is overridden here and not in the other two record
        /// wrappers.
        /// </summary>
        public override bool HasOwnerProperty { get { return false; } }
        public override bool HasOwninguser { get { return false; } }
        public override bool HasBusinessUnitProperty { get { return false; } }
        public override bool HasOwningBusinessUnitProperty { get { return false; } }
        public override bool OwningbusinessunitAsUniqueIdentifier { get { return false; } }

        #endregion

        /// <summary>
        /// Constructor for 'uom'
        /// </summary>
        public ADNDynUom()
        {
        }

        /// <summary>
        /// Constructor for the 'uom' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynUom(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "uom")
        {
            // An empty string leaves name unset, while null still reaches the setter.
            if (PrimaryFiedlValue != string.Empty) name = PrimaryFiedlValue; 
        }



        /// <summary>
        /// Constructor for the 'uom' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="PrimaryFiedlValue">Primary fiedl value</param>
        public ADNDynUom(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "uom")
        {
            // Same rule as above: only a value other than string.Empty is assigned.
            if (PrimaryFiedlValue != string.Empty) name = PrimaryFiedlValue;
        }

        /// <summary>
        /// Constructor for the 'uom' entity 
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="CrmId">Primary key value for the 'uom'</param>
        public ADNDynUom(CRMWrapperBase w, Guid CrmId)
            : base(w, "uom", CrmId) { }

        /// <summary>
        /// Constructor for the 'uom' entity 
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param> 
        /// <param name="CrmId">Primary key value for the 'uom'</param>
        public ADNDynUom(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "uom", CrmId) { }

        /// <summary>
        /// Constructor for the 'uom' entity
        /// </summary> 
        /// <param name="w">Wrapper instance tha adnRetrieves data</param>
        /// <param name="e">'uom' instance from which the 'uom' instance will be populated</param> 
        public ADNDynUom(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "uom", e, null, null) { }

        /// <summary>
        /// Constructor for the 'uom' entity
        /// </summary>
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>  
        /// <param name="e">'uom' instance from which the 'uom' instance will be populated</param> 
        public ADNDynUom(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "uom", e, null, null) { }


        /// <summary>
        /// Constructor for the 'uom' entity
        /// </summary>
        /// <param name="w">Wrapper instance tha adnRetrieves data</param> 
        /// <param name="e">'uom' instance from which the 'uom' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynUom(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "uom", e, prop, s) { }

        /// <summary>
        /// Constructor for the 'uom' entity
        /// </summary> 
        /// <param name="fn">Instance handle the method that perfolm the actual retrieves data<br />Usually the wrapper <br>This instance and the creator MUST use the SAME WRAPPER</br> /// </param>
        /// <param name="e">'uom' instance from which the 'uom' instance will be populated</param>
        /// <param name="prop">Property collection for crm types</param>
        /// <param name="s">Selected attributes</param>
        public ADNDynUom(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "uom", e, prop, s) { }

        #endregion

        #region Properties       
  
        /// <summary>
        /// Attribute uom id  <br ></br>
        /// <br>Data type:</br>&nbsp;Primary Key  <br ></br>
        /// </summary>
        [CrmDyn("uom")]
        public Guid uomid
        {
            get { return KeyPropertyValue("uomid"); }
            set { AddKeyProperty("uomid", value); }
        }
        protected override void SetCrmIdProperty(Guid crmId) {
            // Writes the key only when it is absent or different, so re-applying the same id
            // changes nothing.
            if (!dicProperty.ContainsKey("uomid") || KeyPropertyValue("uomid") != crmId) uomid = crmId;
        }

        public override string PrimaryFieldName { get { return "name"; } set { } }
        public override string PrimaryFieldStringValue { get { return name; } set { name = value; } }
        public override Guid PrimaryKeyGuidValue { get { return uomid; } set { uomid = value; } }

        /// <summary>
        /// Base unit for the schedule <br/> 
        /// <br>Data type:</br>&nbsp;Two Options  <br /> 
        /// </summary>
        [CrmDyn("uom")]
        public bool isschedulebaseuom 
        {
            get { return BooleanPropertyValue("isschedulebaseuom"); }
            set { AddBooleanProperty("isschedulebaseuom", value); }
        }

  
        /// <summary> 
        /// Base Unit of the Unit <br />
        /// <br>Data type:</br>&nbsp;Lookup &nbsp;E.Type:&nbsp;uom<br />
        /// <br> A lookup may be missing if it it self is the schedule Base </br>
        /// </summary>
        [CrmDyn("uom")]
        public Guid baseuom
        {
            // Returns Guid.Empty when the lookup is absent instead of reading it. A schedule base
            // unit stored without baseuom therefore reads as Guid.Empty.
            get { return ContainsKey("baseuom")? LookupPropertyValue("baseuom"):Guid.Empty; }
            set { AddLookupProperty("baseuom", "uom", value); }
        }


        /// <summary>
        /// Unit Schedule <br/> 
        /// <br>Data type:</br>&nbsp;Lookup &nbsp;E.Type:&nbsp;uomschedule<br />
        /// <br> A lookup may be missing if it it self is the schedule Base </br>
        /// </summary>
        [CrmDyn("uom")]
        public Guid uomscheduleid
        {
            get { return ContainsKey("uomscheduleid") ? LookupPropertyValue("uomscheduleid") : Guid.Empty; }
            set { AddLookupProperty("uomscheduleid", "uomschedule", value); }
        }
        public string uomscheduleName
        {
            // Returns string.Empty, not a lookup read, when the schedule lookup is absent.
            get { return ContainsKey("uomscheduleid") ? LookupPropertyName("uomscheduleid") : string.Empty; }
        }


        /// <summary>
        /// Quantities of the schedule base unit contained in 1 of these unit<br/> 
        /// <br>Data type:</br>&nbsp;Money &nbsp;Format:&nbsp;decimal <br /> 
        /// </summary>
        [CrmDyn("uom")]
        public decimal quantity
        {
            // Held as a Money attribute and read back as a decimal.
            get { return MoneyPropertyValue("quantity"); }
            set { AddMoneyProperty("quantity", value); }
        }

        #region Tree Walk
        /// <summary>
        /// Walk a tree of UOM ( ie units ) to Compute the schedule quantity and get the base unit name and id
        /// </summary>
        /// <param name="uomName">Base UOM name</param>
        /// <param name="baseId">Base UOM id</param>
        /// <returns></returns>      
        public decimal GetBaseQuantity(ref string uomName, ref Guid baseId)
        {
            // Starts from this unit. When it is already the schedule base, or has no baseuom, its
            // own quantity, name and id are returned and nothing is retrieved. Both ref arguments
            // are always overwritten, whatever values were passed in.
            bool findBase = isschedulebaseuom;
            bool tryIndirect = ContainsKey("baseuom");        
            decimal quant = quantity;
            uomName = name;
            baseId = uomid;
            // Ends only when a retrieved unit is the schedule base or has no baseuom. Each pass
            // builds and retrieves, through wrapper, the unit named by the previous unit's baseuom,
            // which costs one round trip per pass.
            ADNDynUom ucurrent = this;
            while (!findBase && tryIndirect != false)
            {
                ADNDynUom uindirect = new ADNDynUom(wrapper,ucurrent.baseuom);
                uindirect.Retrieve(); 
                findBase = uindirect.isschedulebaseuom;
                tryIndirect = uindirect.ContainsKey("baseuom");
                // Multiplies by the retrieved unit's quantity, including the base unit's own.
                // Example: Box has quantity 12 and baseuom Each, and Each is the schedule base
                // with quantity 1. The loop runs once and returns 12 * 1 = 12, with uomName and
                // baseId taken from Each.
                quant *= uindirect.quantity;
                uomName = uindirect.name;
                baseId = uindirect.uomid;
                ucurrent = uindirect;
            }
            return quant;
        }    
        #endregion Tree Walk
        #endregion

        #region Factory
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("uom") { }

            public override Type DynType { get { return typeof(ADNDynUom); } }

            public override string DynTypename { get { return "uom"; } }

            public override DynEntity Build()
            {
                return new ADNDynUom();
            }


            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                return new ADNDynUom(w, dEntity, wproperties,null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynUom(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynUom(w, PrimaryKeyValue);
            }

        }
        #endregion
    }
    #endregion
}
