using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Permissions;
using System.ServiceModel;			         // for later ASMX (instead of SQLXML)
using System.ServiceModel.Web;			       // for later ASMX (instead of SQLXML)
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Globalization;

#region Using CRM 4.0 services
#endregion

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
  /// <summary>
  /// Wrapper for Productpricelevel Dynamic entity performing the following :
  /// 
  /// <list type="bullet">
  /// <item><description>property accessor for system and custom attributes</description></item>
  /// <item><description>CRUD operation</description></item>
  /// <item><description>call to actions</description></item>
  /// <item><description>helper</description></item></list>
  /// 
  /// <para>2015-12-01 Modif:</para>
  /// <para>- replace new string() by string.Empty</para>
  /// </summary>
  /// 
  public class ADNDynProductPricelevel : DynEntity
  {
    /// <summary>
    /// The static constructor registers this class's factory with the wrapper the first time the
    /// type is used.
    /// </summary>
    static ADNDynProductPricelevel() { new Ftor(); }  // Add Ctor's factory to the CRM wrapper
    
    #region CTORs
    /// <summary>
    /// Specifie si l'entité possède un champs primaire à renseigner. 
    /// Cette propriété est utilisée par le Wrapper lors des opérations de 
    /// création pour le test des paramètres requis.
    /// </summary>
    public override bool HasPrimaryField { get { return false; } }
    /// <summary>
    /// A price-list entry has no owner, owning user or business unit, so these flags report false
    /// for every ownership attribute.
    /// </summary>
    public override bool HasOwnerProperty { get { return false; } }
    public override bool HasOwninguser { get { return false; } }
    public override bool HasBusinessUnitProperty { get { return false; } }
    public override bool HasOwningBusinessUnitProperty { get { return false; } }
    public override bool OwningbusinessunitAsUniqueIdentifier { get { return false; } }


    /// <summary>
    /// Constructor with no parameter. Useful for not pre-loaded entity.
    /// </summary>
    public ADNDynProductPricelevel()
      : base()
    { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="w">wrapper</param>
    public ADNDynProductPricelevel(CRMWrapperBase w)
      : base(w, "productpricelevel")
    { }
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynProductPricelevel(
      CRMWrapperBase w,
      System.Guid /*!*/CrmId
    ) : base(w, "productpricelevel", CrmId) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    public ADNDynProductPricelevel(
      CRMWrapperBase w, 
      InternalDynamicEntity /*!*/e
    ) : base(w, "productpricelevel", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynProductPricelevel(
      CRMWrapperBase w,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(w, "productpricelevel", e, prop, s) { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    public ADNDynProductPricelevel(ResetWrapperHandler fn)
      : base(fn, "productpricelevel")
    { }
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynProductPricelevel(
      ResetWrapperHandler fn,
      System.Guid /*!*/CrmId
    ) : base(fn, "productpricelevel", CrmId) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    public ADNDynProductPricelevel(
      ResetWrapperHandler fn, 
      InternalDynamicEntity /*!*/e
    ) : base(fn, "productpricelevel", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynProductPricelevel(
      ResetWrapperHandler fn,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(fn, "productpricelevel", e, prop, s) { }
    #endregion

    #region Properties

    /// <summary>
    /// Unique identifier for entity instances
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid productpricelevelid
    {
      get { return KeyPropertyValue("productpricelevelid"); }
      set { AddKeyProperty("productpricelevelid", value); }
    }
    /// <summary>
    /// The key is assigned only when it is absent or differs from the CRM id, so an equal stored
    /// key is left alone.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId)
    {
      if(
        // keep false if the current Primary Key property is valid and has the same value than the CRM Id
        !dicProperty.ContainsKey("productpricelevelid") || KeyPropertyValue("productpricelevelid") != crmId
      )
        productpricelevelid = crmId;
    }
    public override System.Guid PrimaryKeyGuidValue
    {
      get { return productpricelevelid; }
      set { productpricelevelid = value; }
    }

    #endregion

    #region Dynamic Entity Property definitions

    /// <summary>
    /// Currency exchange rate.
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal exchangerate
    {
      get { return DecimalPropertyValue("exchangerate"); }
      set { AddDecimalProperty("exchangerate", value); }
    }
    /// <summary>
    /// Untyped 
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid transactioncurrencyid
    {
      get { return LookupPropertyValue("transactioncurrencyid"); }
      set { AddLookupProperty("transactioncurrencyid", "transactioncurrency", value); }
    }
    /// <summary>Gets the transactioncurrencyName </summary>
    public string transactioncurrencyName
    { get { return (LookupPropertyName("transactioncurrencyid")); } }

    /// <summary>
    /// Discount list of the price list item
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid discounttypeid
    {
      // Optional lookups return Guid.Empty when the attribute was not loaded, instead of reading a
      // missing entry.
      get { return (ContainsKey("discounttypeid")) ? LookupPropertyValue("discounttypeid") : System.Guid.Empty; }
      set { AddLookupProperty("discounttypeid", "discounttype", value); }
    }
    /// <summary>Gets the discounttypeName </summary>
    public string discounttypeName { 
      get { return (ContainsKey("discounttypeid")) ? LookupPropertyName("discounttypeid") : string.Empty; } }

    /// <summary>
    /// Product of the price list item
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid productid
    {
      // Unlike discounttypeid, this getter has no presence check, so it relies on productid having
      // been loaded.
      get { return LookupPropertyValue("productid"); }
      set { AddLookupProperty("productid", "product", value); }
    }
    /// <summary>Gets the productName </summary>
    public string productName {
      get { return (ContainsKey("productid")) ? LookupPropertyName("productid") : string.Empty; } }

    /// <summary>
    /// Unit Group to which the Unit belongs
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid uomscheduleid
    {
      get { return (ContainsKey("uomscheduleid")) ? LookupPropertyValue("uomscheduleid") : System.Guid.Empty; }
      set { AddLookupProperty("uomscheduleid", "uomschedule", value); }
    }
    /// <summary>Gets the uomscheduleName </summary>
    public string uomscheduleName
    {  get {
        return (ContainsKey("uomscheduleid")) ? LookupPropertyName("uomscheduleid") : string.Empty; } }

    /// <summary>
    /// The Unit
    /// </summary>
    [CrmDyn("productpricelevel")]
    public System.Guid uomid
    {
      get { return (ContainsKey("uomid")) ? LookupPropertyValue("uomid") : System.Guid.Empty; }
      set { AddLookupProperty("uomid", "uom", value); }
    }
    /// <summary>Gets the uomName </summary>
    public string uomName
    {  get {
        return (ContainsKey("uomid")) ? LookupPropertyName("uomid") : string.Empty; } }

    /// <summary>
    /// Rounding amount.
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal roundingoptionamount
    {
      // Returns 0 when the rounding amount was not loaded, so an absent value cannot be told apart
      // from a real zero.
      get { return (dicProperty.ContainsKey("roundingoptionamount")) ? MoneyPropertyValue("roundingoptionamount") : new decimal(0); }
      set { AddMoneyProperty("roundingoptionamount", value); }
    }
    /// <summary>
    /// Untyped 
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal roundingoptionamount_base
    {
      // Read-only base-currency amount; no setter is exposed.
      get { return (dicProperty.ContainsKey("roundingoptionamount_base")) ? MoneyPropertyValue("roundingoptionamount_base") : new decimal(0); }
    }
    /// <summary>
    /// Percentage to be added or subtracted.
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal percentage
    {
      get { return (dicProperty.ContainsKey("percentage")) ? DecimalPropertyValue("percentage") : new decimal(0); }
      set { AddDecimalProperty("percentage", value); }
    }
    /// <summary>
    /// Select the rounding method for prices.
    /// 
    /// En attente de fermeture cas,null,None,Round Up,Round Down,Round To,Not Specified
    /// </summary>
    [CrmDyn("productpricelevel")]
    public int roundingpolicycode
    {
      get { return PicklistPropertyIntValue("roundingpolicycode"); }
      set { AddPicklistProperty("roundingpolicycode", value); }
    }
    /// <summary>
    /// Gives the picklist label for the stored code, next to the integer value returned by
    /// roundingpolicycode.
    /// </summary>
    public string roundingpolicycodeLabel { get { return (PicklistPropertyLabelValue("roundingpolicycode")); } }
    /// <summary>
    /// Select the value to which the rounding option will apply.
    /// 
    /// En attente de fermeture cas,null,Decimal,Whole number,0.5,5,10
    /// </summary>
    [CrmDyn("productpricelevel")]
    public int roundingoptioncode
    {
      get { return PicklistPropertyIntValue("roundingoptioncode"); }
      set { AddPicklistProperty("roundingoptioncode", value); }
    }
    public string roundingoptioncodeLabel { get { return (PicklistPropertyLabelValue("roundingoptioncode")); } }
    /// <summary>
    /// Select the quantity control method, either fractional or whole number, can be purchased or sold.
    /// 
    /// En attente de fermetures des cas,cas,null,Whole,Whole and Fractional,Discrete
    /// </summary>
    [CrmDyn("productpricelevel")]
    public int quantitysellingcode
    {
      get { return PicklistPropertyIntValue("quantitysellingcode"); }
      set { AddPicklistProperty("quantitysellingcode", value); }
    }
    public string quantitysellingcodeLabel {
      get { return PicklistPropertyLabelValue("quantitysellingcode"); } }
    /// <summary>
    /// Select the method used to calculate the amount for this product line (either Per Unit or manual).
    /// 
    /// En attente de fermeture cas,Per Unit,Per Product,Manual
    /// </summary>
    [CrmDyn("productpricelevel")]
    public int pricingmethodcode
    {
      get { return PicklistPropertyIntValue("pricingmethodcode"); }
      set { AddPicklistProperty("pricingmethodcode", value); }
    }
    public string pricingmethodcodeLabel { get {
        return PicklistPropertyLabelValue("pricingmethodcode"); } }
    /// <summary>
    /// Standard scheduled charge rate for the item.
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal amount
    {
      // Returns 0 when the amount was not loaded, so callers cannot tell a missing price from a
      // zero price.
      get { return (ContainsKey("amount")) ? MoneyPropertyValue("amount") : new decimal(0); }
      set { AddMoneyProperty("amount", value); }
    }
   
    /// <summary>
    /// Untyped 
    /// </summary>
    [CrmDyn("productpricelevel")]
    public decimal amount_base
    {
      get { return (ContainsKey("amount_base")) ? MoneyPropertyValue("amount_base") : new decimal(0); }
    }
    [CrmDyn("productpricelevel")]
    public System.Guid pricelevelid
    {
      get {
        // No presence check here either, unlike pricelevelName, which falls back to an empty
        // string.
        return LookupPropertyValue("pricelevelid"); }
      set {
        AddLookupProperty("pricelevelid", "pricelevel", value); }
    }
    /// <summary>Gets the pricelevelName </summary>
    public string pricelevelName { get {
        return (ContainsKey("pricelevelid")) ? LookupPropertyName("pricelevelid") : string.Empty; } }
    /// <summary>
    /// Find the pricelevel product for the pricelevel id and product id
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="plID">destination price level guid.</param>
    /// <param name="prodID">destination product guid.</param>
    /// <param name="UnitID">destination unit guid.</param>
    /// <param name="isAdmin">isAdmin</param>
    /// <returns>True if the product price level exists, otherwise false.</returns>
    public bool FindByPricelevelProduct(
      ResetWrapperHandler fn,
      System.Guid plID,
      System.Guid prodID,
      System.Guid UnitID,
      bool isAdmin
    ) {
      // Verbose trace of the search keys, built only when that switch is on.
      if(CRMDynTraceSwitch.Sw.TraceVerbose)
        Trace.WriteLine(
          string.Format(
            CultureInfo.InvariantCulture, 
            "[V]DynEntity FindByPricelevelProduct BEG plID: {0}, prodID: {1}, UnitID: {2}, isAdmin: {3}.", 
            plID, prodID, UnitID, isAdmin
          ),
          CRMDynTraceSwitch.Sw.Info
        );
      try {
        // CTOR and target
        //
        GenericDynQueryMultiple<ADNDynProductPricelevel> eMultiple = new GenericDynQueryMultiple<ADNDynProductPricelevel>(wrapper, fn, "productpricelevel");
        InternalQueryExpression query = new InternalQueryExpression();
        query.EntityName              = "productpricelevel";
        // query selction
        //
        InternalAllColumns allColumns = new InternalAllColumns();  
        InternalFilterExpression filter = new InternalFilterExpression();

        InternalConditionExpression condProduct = new InternalConditionExpression();
				condProduct.AttributeName = "pricelevelid";
				condProduct.Operator  = InternalConditionOperator.Equal;
				// The Guids are passed as objects, unlike the order-line search, which passes them
				// as strings.
				condProduct.Values  = new object[] { plID };

        InternalConditionExpression condCategory = new InternalConditionExpression();
				condCategory.AttributeName = "productid";
				condCategory.Operator  = InternalConditionOperator.Equal;
				condCategory.Values  = new object[] { prodID };

        InternalConditionExpression condUnit = new InternalConditionExpression();
        condUnit.AttributeName = "uomid";
        condUnit.Operator = InternalConditionOperator.Equal;
        condUnit.Values = new object[] { UnitID };

        // All three conditions must match: price list, product and unit of measure.
        filter.Conditions = new InternalConditionExpression[]{ condProduct, condCategory, condUnit };

        query.ColumnSet = allColumns;
        query.Criteria = filter;

        // enumerate the entities retrieved and build strongly typed entities
        InternalBusinessEntityCollection entities = (isAdmin) ? eMultiple.adminRetrieve(query) : eMultiple.Retrieve(query);
        ADNDynProductPricelevel eFound = null;

        bool found = false;

        // With no rows found the method returns false and this instance keeps its previous fields.
        if(eMultiple.RetrievedCount>0)
          wrapper.Util.ExecForEachDynamicEntity(
            entities,
            de => {
              eFound = new ADNDynProductPricelevel(wrapper, de);
              // The first row's fields are loaded into this instance; eFound is built but not
              // returned by this method.
              wrapper.FillDicProperties(de, null, dicProperty);    // fetch local dic 
              found = true;
              if(CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                  string.Format(
                    CultureInfo.InvariantCulture, 
                    "[V]ADNDynProductPricelevel FindByPricelevelProduct found."
                  ),
                  CRMDynTraceSwitch.Sw.Info
                ); 
              // Returning false stops after the first row, so when several rows match, only the
              // first one returned is used.
              return false; // Stop fisrt record
            }
          );
        return found;
      }
      catch (System.Exception e) {
        // The error is traced with the price-list and product ids, then rethrown.
        if(CRMDynTraceSwitch.Sw.TraceError)
          Trace.WriteLine(
            string.Format(
              CultureInfo.InvariantCulture, 
              "[E]ADNDynProductPricelevel FindByPricelevelProduct plID: {0}, prodID: {1}, ex: {2}", plID, prodID, e
            ),
            CRMDynTraceSwitch.Sw.Info
          );
        throw;
      } 
    }
    /// <summary>
    /// Find the pricelevel product for the pricelevel id and product id
    /// </summary>
    /// <param name="wrapper">wrapper</param>
    /// <param name="fn">wrapper factory</param>
    /// <param name="plID">destination price level guid.</param>
    /// <param name="prodID">destination product guid.</param>
    /// <param name="UnitID">destination unit guid.</param>
    /// <param name="isAdmin">isAdmin</param>
    /// <returns>Return the product price level</returns>
    public static ADNDynProductPricelevel FindByPricelevelProduct(
      CRMWrapperBase wrapper,
      ResetWrapperHandler fn,
      System.Guid plID,
      System.Guid prodID,
      System.Guid UnitID,
      bool isAdmin
    ) {

      // The static overload returns a new entity instead of filling this one, and returns null
      // when nothing matches.
      if (CRMDynTraceSwitch.Sw.TraceVerbose)
        Trace.WriteLine(
          string.Format(
            CultureInfo.InvariantCulture,
            "[V]DynEntity FindByPricelevelProduct BEG plID: {0}, prodID: {1}, UnitID: {2}, isAdmin: {3}.",
            plID, prodID, UnitID, isAdmin
          ),
          CRMDynTraceSwitch.Sw.Info
        );

      try
      {
        // CTOR and target
        //
        GenericDynQueryMultiple<ADNDynProductPricelevel> eMultiple = new GenericDynQueryMultiple<ADNDynProductPricelevel>(wrapper, fn, "productpricelevel");
        InternalQueryExpression query = new InternalQueryExpression();
        query.EntityName              = "productpricelevel";
        // query selction
        //
        InternalAllColumns allColumns = new InternalAllColumns();  
        InternalFilterExpression filter = new InternalFilterExpression();

        InternalConditionExpression condProduct = new InternalConditionExpression();
				condProduct.AttributeName = "pricelevelid";
				condProduct.Operator  = InternalConditionOperator.Equal;
				condProduct.Values  = new object[] { plID };

        InternalConditionExpression condCategory = new InternalConditionExpression();
				condCategory.AttributeName = "productid";
				condCategory.Operator  = InternalConditionOperator.Equal;
				condCategory.Values  = new object[] { prodID };

        InternalConditionExpression condUnit = new InternalConditionExpression();
        condUnit.AttributeName = "uomid";
        condUnit.Operator = InternalConditionOperator.Equal;
        condUnit.Values = new object[] { UnitID };


        filter.Conditions = new InternalConditionExpression[]{ condProduct, condCategory, condUnit };

        query.ColumnSet = allColumns;
        query.Criteria = filter;

        // enumerate the entities retrieved and build strongly typed entities
        InternalBusinessEntityCollection entities = (isAdmin) ? eMultiple.adminRetrieve(query) : eMultiple.Retrieve(query);
        ADNDynProductPricelevel eFound = null;

        if(eMultiple.RetrievedCount>0)
          wrapper.Util.ExecForEachDynamicEntity(
            entities,
            de => {
              // When a wrapper factory is given, the entity is built from that factory; otherwise
              // it is built from the wrapper passed in.
              if (fn != null)
              {
                eFound = new ADNDynProductPricelevel(fn, de);
              }
              else
              {
                eFound = new ADNDynProductPricelevel(wrapper, de);
              }

              if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                  string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]ADNDynProductPricelevel FindByPricelevelProduct found."
                  ),
                  CRMDynTraceSwitch.Sw.Info
                ); 
              // Only the first returned row is used.
              return false; // Stop fisrt record
            }
          );
        // Null when no row matched.
        return eFound;
      }
      catch (System.Exception e) {
        if(CRMDynTraceSwitch.Sw.TraceError)
          Trace.WriteLine(
            string.Format(
              CultureInfo.InvariantCulture, 
              "[E]ADNDynProductPricelevel FindByPricelevelProduct plID: {0}, prodID: {1}, ex: {2}", plID, prodID, e
            ),
            CRMDynTraceSwitch.Sw.Info
          );
        throw;
      } 
    }
    #endregion 


    #region Custom Entity Ctor's factory
    /// <summary>
    /// Dynamic Entity's local ctor factory
    /// </summary>
    protected class Ftor: DynEntity.DFactor
    {
      public Ftor() : base("productpricelevel") { }
      public override System.Type DynType {
        get { return typeof (ADNDynProductPricelevel); }
      }
      public override string DynTypename {
        get { return "productpricelevel"; }
      }
      
      public override DynEntity Build() {
        return new ADNDynProductPricelevel();
      }
      public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
        // The column set is passed as null, so the entity is built from the descriptors alone.
        return new ADNDynProductPricelevel(w, dEntity, wproperties, null);
      }
      public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
        // The primary field value is ignored, since a price-list entry has no primary field.
        return new ADNDynProductPricelevel(w);
      }
      public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue) {
        return new ADNDynProductPricelevel(w, PrimaryKeyValue);
      }
    }
    #endregion

  }
}
