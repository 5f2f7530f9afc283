using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Permissions;
using System.ServiceModel;                     // for later ASMX (instead of SQLXML)
using System.ServiceModel.Web;                 // for later ASMX (instead of SQLXML)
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
  /// Wrapper for Salesorderdetail Dynamic entity performing the following :
  /// <list type="bullet">
  /// <item><description>property accessor for system and custom attributes</description></item>
  /// <item><description>CRUD operation</description></item>
  /// <item><description>call to actions</description></item>
  /// <item><description>helper</description></item></list>
  /// 
  /// <para>2015-04-11 Modif:</para>
  /// <para>- Add FindByOrderProduct method</para>
  /// </summary>
  /// 
  public class ADNDynSalesOrderDetail: ADNDynSalesDetailBase
  {
    /// <summary>
    /// The static constructor runs once, before first use of this type, and creating an Ftor
    /// registers this class's constructor factory; if it is removed, the wrapper cannot build
    /// salesorderdetail records as this type.
    /// </summary>
    static ADNDynSalesOrderDetail() { new Ftor(); }  // Add Ctor's factory to the CRM wrapper

    #region CTORs
    /// <summary>
    /// Constructor with no parameter. Useful for not pre-loaded entity.
    /// </summary>
    public ADNDynSalesOrderDetail()
      : base()
    { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="w">wrapper</param>
    public ADNDynSalesOrderDetail(CRMWrapperBase w)
      : base(w, "salesorderdetail")
    { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    public ADNDynSalesOrderDetail(ResetWrapperHandler fn)
      : base(fn, "salesorderdetail")
    { }
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynSalesOrderDetail(
      CRMWrapperBase w,
      System.Guid /*!*/CrmId
    ) : base(w, "salesorderdetail", CrmId) {}
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynSalesOrderDetail(
      ResetWrapperHandler fn,
      System.Guid /*!*/CrmId
    ) : base(fn, "salesorderdetail", CrmId) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    public ADNDynSalesOrderDetail(
      CRMWrapperBase w, 
      InternalDynamicEntity /*!*/e
    ) : base(w, "salesorderdetail", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    public ADNDynSalesOrderDetail(
      ResetWrapperHandler fn, 
      InternalDynamicEntity /*!*/e
    ) : base(fn, "salesorderdetail", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynSalesOrderDetail(
      CRMWrapperBase w,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(w, "salesorderdetail", e, prop, s) { }
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynSalesOrderDetail(
      ResetWrapperHandler fn,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(fn, "salesorderdetail", e, prop, s) { }
    #endregion

    #region Properties

    /// <summary>
    /// Unique identifier for entity instances
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public System.Guid salesorderdetailid {
      get { return KeyPropertyValue("salesorderdetailid"); }
      set { AddKeyProperty("salesorderdetailid", value); }
    }
    /// <summary>
    /// Assigns the key only when none is stored yet or the stored key differs, so an equal key is
    /// not added again.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId)
    {
      if(
        // keep false if the current Primary Key property is valid and has the same value than the CRM Id
        !dicProperty.ContainsKey("salesorderdetailid") || KeyPropertyValue("salesorderdetailid") != crmId
      )
        salesorderdetailid = crmId;
    }
    /// <summary>
    /// The generic primary key maps onto salesorderdetailid, so reading or writing either one
    /// touches the same stored value.
    /// </summary>
    public override System.Guid PrimaryKeyGuidValue
    {
      get { return salesorderdetailid; }
      set { salesorderdetailid = value; }
    }
    #endregion

    #region Dynamic Entity Property definitions
    /// <summary>
    /// Copied
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public bool iscopied {
      get { return BooleanPropertyValue("iscopied"); }
      set { AddBooleanProperty("iscopied", value); }
    }

    /// <summary>
    /// Unique identifier for Sales Order with which the sales order product is associated.
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public System.Guid salesorderid {
      // A lookup to the salesorder entity; the setter records the target entity name along with
      // the Guid.
      get { return LookupPropertyValue("salesorderid"); }
      set { AddLookupProperty("salesorderid", "salesorder",value); }
    }

    /// <summary>
    /// Type the quantity of the sales order product that is back ordered.
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public decimal quantitybackordered {
      // Quantities are read and written through the money accessors, so they go through the same
      // decimal conversion as amounts.
      get { return MoneyPropertyValue("quantitybackordered"); }
      set { AddMoneyProperty("quantitybackordered", value); }
    }

    /// <summary>
    /// Type the quantity of the sales order product that is canceled.
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public decimal quantitycancelled {
      get { return MoneyPropertyValue("quantitycancelled"); }
      set { AddMoneyProperty("quantitycancelled", value); }
    }

    /// <summary>
    /// Type the quantity of the sales order product that is shipped.
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public decimal quantityshipped {
      get { return MoneyPropertyValue("quantityshipped"); }
      set { AddMoneyProperty("quantityshipped", value); }
    }

    /// <summary>
    /// Shows whether the price list associated with the sales order product is locked.
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public bool salesorderispricelocked {
      get { return BooleanPropertyValue("salesorderispricelocked"); }
      set { AddBooleanProperty("salesorderispricelocked", value); }
    }

    /// <summary>
    /// Choose the status of the sales order product.
    /// /// 
    /// Active,Invoiced,Canceled,Fulfilled
    /// </summary>
    [CrmDyn("salesorderdetail")]
    public int salesorderstatecode {
      // Read-only: there is no setter, so the order line's state can be read here but never
      // written through this wrapper.
      get { return PicklistPropertyIntValue("salesorderstatecode"); }
    }

    #endregion

    #region Method

    /// <summary>
    /// Find an order line b the product.
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="quantity">The line quantity.</param>
    /// <param name="price">The line Price.</param>
    /// <param name="prodID">destination product guid.</param>
    /// <param name="orderID">destination order guid.</param>
    /// <returns>True if the order line exist, otherwise false.</returns>
    public bool FindByOrderProduct(
      ResetWrapperHandler fn, 
      System.Guid orderID,
      System.Guid prodID,
      decimal quantity,
      decimal price
    ) {

      // Trace output is built only when verbose tracing is on, so the formatting costs nothing
      // otherwise.
      if(CRMDynTraceSwitch.Sw.TraceVerbose)
        Trace.WriteLine(
          string.Format(
            CultureInfo.InvariantCulture,
            "[V]ADNDynSalesOrderDetail FindByOrderProduct BEG orderID: {0}, prodID: {1}, quantity: {2}, price: {3}", orderID, prodID, quantity, price
          ),
          CRMDynTraceSwitch.Sw.Info
        );
      try {
        // CTOR and target
        //
        GenericDynQueryMultiple<ADNDynSalesOrderDetail> eMultiple = new GenericDynQueryMultiple<ADNDynSalesOrderDetail>(wrapper, fn, "salesorderdetail");
        // Order and product are matched on the server; quantity and price are not part of the
        // query and are compared in memory below.
        InternalQueryExpression query   = new InternalQueryExpression();
        query.EntityName                = "salesorderdetail";

        InternalAllColumns allColumns   = new InternalAllColumns();  
        InternalFilterExpression filter = new InternalFilterExpression();
        
        InternalConditionExpression condOrder = new InternalConditionExpression();
        condOrder.AttributeName = "salesorderid";
        condOrder.Operator      = InternalConditionOperator.Equal;
        // The Guids are passed as their string form here, unlike the price-list lookup, which
        // passes Guid objects.
        condOrder.Values        = new string[] { orderID.ToString() }; 

		    InternalConditionExpression condProduct = new InternalConditionExpression();
	    	condProduct.AttributeName = "productid";
	    	condProduct.Operator  = InternalConditionOperator.Equal;
	    	condProduct.Values  = new string[] { prodID.ToString() }; 

        filter.Conditions = new InternalConditionExpression[]{ condOrder, condProduct };

        query.ColumnSet = allColumns;
        query.Criteria = filter;

        // Always runs the admin retrieve; this method has no isAdmin switch.
        InternalBusinessEntityCollection entities = eMultiple.adminRetrieve(query);
        ADNDynSalesOrderDetail eFound = null;

        bool found = false;

        // With no rows the loop is skipped and the method returns false, leaving this instance's
        // properties unchanged.
        if(eMultiple.RetrievedCount>0)
          wrapper.Util.ExecForEachDynamicEntity(
            entities,
            de => {
              eFound = new ADNDynSalesOrderDetail(wrapper, de);
              // Exact decimal equality: a line whose price differs only in the last digit, such as
              // 10.00 against 10.001, is not a match.
              if (eFound.quantity == quantity && eFound.priceperunit == price)
              {
                // Copies the matched record's fields into this instance, so after a true result
                // this object represents that order line.
                wrapper.FillDicProperties(de, null, dicProperty);    // fetch local dic 
                found = true;

                if(CRMDynTraceSwitch.Sw.TraceVerbose)
                  Trace.WriteLine(
                    string.Format(
                      CultureInfo.InvariantCulture,
                      "[V]ADNDynSalesOrderDetail FindByOrderProduct found."
                    ),
                    CRMDynTraceSwitch.Sw.Info
                  );
                // Returning false ends the enumeration, so only the first line matching quantity
                // and price is taken; returning true moves on to the next record.
                return false; // Stop fisrt record
              }
              else
                return true;
            }
          );
        return found;
      }
      catch (System.Exception e) {
        // The error is traced with the order and product ids, then rethrown unchanged to the
        // caller.
        if(CRMDynTraceSwitch.Sw.TraceError)
          Trace.WriteLine(
            string.Format(
              CultureInfo.InvariantCulture, 
              "[E]ADNDynSalesOrderDetail FindByOrderProduct orderID: {0}, prodID: {1}, ex: {2}", orderID, prodID, e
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
      public Ftor() : base("salesorderdetail") { }
      public override System.Type DynType {
        get { return typeof (ADNDynSalesOrderDetail); }
      }
      public override string DynTypename {
        get { return "salesorderdetail"; }
      }
      
      public override DynEntity Build() {
        return new ADNDynSalesOrderDetail();
      }
      public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
        // The column set is passed as null, so the entity is built from the descriptors alone.
        return new ADNDynSalesOrderDetail(w, dEntity, wproperties, null);
      }
      public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
        // The primary field value is ignored; an empty salesorderdetail wrapper is returned.
        return new ADNDynSalesOrderDetail(w);
      }
      public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue) {
        return new ADNDynSalesOrderDetail(w, PrimaryKeyValue);
      }
    }
    #endregion

  }
}
