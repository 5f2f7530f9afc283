/*
 * Models a discount record directly on DynEntity. The flag overrides report that it has no primary
 * string field and none of the owner or business-unit properties. Its key is discountid, which
 * both PrimaryKeyGuidValue and SetCrmIdProperty route to. The remaining properties are typed views
 * over named entries in the inherited dicProperty store. The static constructor builds the nested
 * Ftor, whose Build overloads produce instances for the type name "discount".
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynDiscount : DynEntity
    {

        /// <summary>
        /// Runs on first use of the type. The instance is dropped, so only the DFactor base
        /// constructor, given "discount", can have an effect.
        /// </summary>
        static ADNDynDiscount()
        {
            Ftor ff = new Ftor();
        }

        #region Fields



        #endregion

        #region Constructors

        /// <summary>
        /// Passes no base arguments; Ftor.Build() uses it for an empty instance.
        /// </summary>
        public ADNDynDiscount()
        { }

        public ADNDynDiscount(CRMWrapperBase w)
            : base(w, "discount") { }

        public ADNDynDiscount(CRMWrapperBase w, Guid CrmId)
            : base(w, "discount", CrmId) { }

        public ADNDynDiscount(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "discount", e, null, null) { }

        public ADNDynDiscount(CRMWrapperBase  w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "discount", e, prop, s) { }
      
        #endregion


        #region Flags Properties

        /// <summary>
        /// All six flags return false, so base code reading them is told this type has no primary
        /// field, owner, owning user or business-unit property.
        /// </summary>
        public override bool HasPrimaryField
        { get { return false;} }

        public override bool HasOwnerProperty
        { get { return false; } }

        public override bool HasOwninguser
        { get { return false; } }

        public override bool HasBusinessUnitProperty
        { get { return false; } }
     
        public override bool HasOwningBusinessUnitProperty
        { get { return false; } }

        public override bool OwningbusinessunitAsUniqueIdentifier
        { get { return false; } }

        #endregion

        #region Properties
        
		[CrmDyn("discount")]
	    public  Guid   discountid {
		    get { return KeyPropertyValue ("discountid"); }
            set { AddKeyProperty("discountid", value); }
	    }

        /// <summary>
        /// Writes discountid only when it is absent or holds a different Guid. Passing the current
        /// id again leaves the store untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("discountid") || KeyPropertyValue("discountid") != crmId) { discountid = crmId; }
        }


	    public override Guid   PrimaryKeyGuidValue {
		    get { return discountid; }
		    set { discountid = value;}
	    }

		[CrmDyn("discount")]
	    public  bool   isamounttype {
		    get { return BooleanPropertyValue("isamounttype"); }
		    set { AddBooleanProperty("isamounttype", value); }
	   } 

		[CrmDyn("discount")]
	    public  decimal   lowquantity {
		    get { return DecimalPropertyValue("lowquantity"); }
		    set { AddDecimalProperty("lowquantity", value); }
	   } 

		[CrmDyn("discount")]
	    public  decimal   highquantity {
		    get { return DecimalPropertyValue("highquantity"); }
		    set { AddDecimalProperty("highquantity", value); }
	   } 

		/// <summary>
		/// Returns 0 when there is no percentage entry, instead of calling DecimalPropertyValue on
		/// a missing key. A discount read back with only amount set therefore shows percentage 0.
		/// </summary>
		[CrmDyn("discount")]
	    public  decimal   percentage {
		    get
            {
                if (dicProperty.ContainsKey("percentage")) return DecimalPropertyValue("percentage");
                return 0; 
            }
		    set { AddDecimalProperty("percentage", value); }
	   } 

		/// <summary>
		/// Stored as a money value but exposed as a decimal. Like percentage, it reads 0 when the
		/// entry is absent.
		/// </summary>
		[CrmDyn("discount")]
	    public  decimal   amount {
		    get
            {
                if (dicProperty.ContainsKey("amount")) return MoneyPropertyValue("amount");
                return 0;    
            }
		    set { AddMoneyProperty("amount", value); }
	   } 

		[CrmDyn("discount")]
	    public  decimal   exchangerate {
		    get { return DecimalPropertyValue("exchangerate"); }
		    set { AddDecimalProperty("exchangerate", value); }
	   } 

		/// <summary>
		/// Lookup whose target type is transactioncurrency. transactioncurrencyName reads the name
		/// held with the same entry.
		/// </summary>
		[CrmDyn("discount")]
	    public  Guid   transactioncurrencyid {
		    get { return LookupPropertyValue("transactioncurrencyid" ); }
		    set { AddLookupProperty("transactioncurrencyid", "transactioncurrency", value); }
	    }

        public string transactioncurrencyName { get { return LookupPropertyName("transactioncurrencyid"); } }

		[CrmDyn("discount")]
	    public  Guid   discounttypeid {
		    get { return LookupPropertyValue("discounttypeid" ); }
		    set { AddLookupProperty("discounttypeid", "discounttype", value); }
	    }

	    #endregion
			
			#region Ftor class for registration
        protected class Ftor : DynEntity.DFactor
        {
            
            public Ftor()
                : base("discount") { }

			public override Type DynType {
				get {return typeof(ADNDynDiscount);}
			}

			public override string DynTypename {
				get { return "discount"; }
			}

			public override DynEntity Build()
			{
			    return new ADNDynDiscount();
			}

			/// <summary>
			/// The column set passed on is null.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
			    return new ADNDynDiscount (w,dEntity,wproperties,null);
			}

			/// <summary>
			/// Ignores the string, consistent with HasPrimaryField being false, and returns an
			/// instance bound only to w.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
			    return new ADNDynDiscount (w);
			}

			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
                return new ADNDynDiscount(w, PrimaryKeyValue);
			}
	    }
        #endregion

    }

}
