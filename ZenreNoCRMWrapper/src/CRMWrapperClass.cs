/*
 * Wraps two CRM entities, "product" and "userquery", as typed classes over a dynamic entity. Each
 * property reads and writes one attribute by name through helpers inherited from DynEntity or
 * TELVELORDynXmlView, and lookup, picklist and money attributes add companion name or label
 * getters. The product class hands kit and substitute changes to wrapper.Util. It also builds
 * linked query expressions that return related products as a list. Each class has a nested DFactor
 * subclass that maps its entity name to its constructors, and a static constructor creates that
 * factory once.
 */
using System;
using System.ComponentModel; // PropertyDescriptorConllection
using System.Collections.Generic;
using System.Globalization;
using System.Web.Services.Protocols;
using System.Security.Principal;
using System.Diagnostics;



namespace ZenreNo.CRMWrapper {
/// <summary>
/// Typed view of the CRM "product" entity; it declares neither an owner nor a business unit
/// attribute, so the two Has... overrides below both return false.
/// </summary>
public class TELVELORDynProduct : DynEntity {
    /// <summary>
    /// A static constructor runs once, before the first instance is created or a static member is
    /// used; it builds one Ftor, so whatever DFactor's constructor does with "product" happens at
    /// that point, and no reference to the object is kept here.
    /// </summary>
    static TELVELORDynProduct()
    { new Ftor(); } // fire ctor
    public override bool HasOwnerProperty {
        get { return false; } // needed for base query
    }
    public override bool HasBusinessUnitProperty {
        get { return false; } 
    }

	/// <summary>
	/// Parameterless form, used by Ftor.Build(), gives an entity that has no wrapper, entity name
	/// or id passed from this class.
	/// </summary>
	public TELVELORDynProduct() :base() {}
	/// <summary>
	/// Constructors come in pairs, one taking a CRMWrapperBase and one a ResetWrapperHandler; the
	/// string overloads run the base constructor first and then put the given primary field value
	/// into name.
	/// </summary>
	public TELVELORDynProduct(CRMWrapperBase w, string PrimaryFiedlValue) :base(w, "product") {
		this.name = PrimaryFiedlValue; 
	}
	public TELVELORDynProduct(ResetWrapperHandler fn, string PrimaryFiedlValue) :base(fn, "product") {
		this.name = PrimaryFiedlValue; 
	}
	/// <summary>
	/// Guid overloads hand the id to the base constructor together with the entity name; what is
	/// done with it there belongs to DynEntity.
	/// </summary>
	public TELVELORDynProduct(CRMWrapperBase w, Guid CrmId) :base(w, "product", CrmId) { }
	public TELVELORDynProduct(ResetWrapperHandler fn, Guid CrmId) :base(fn, "product", CrmId) { }
	/// <summary>
	/// Overloads without descriptors pass a null descriptor collection and a null column set; the
	/// four-argument forms let callers such as GetSubstitutes pass one descriptor collection on to
	/// many entities.
	/// </summary>
	public TELVELORDynProduct(CRMWrapperBase w, InternalDynamicEntity e) :base(w, "product", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null) { }
	public TELVELORDynProduct(ResetWrapperHandler fn, InternalDynamicEntity e) :base(fn, "product", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null) { }
	public TELVELORDynProduct(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) :base(w, "product", e, prop, s) { }
	public TELVELORDynProduct(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) :base(fn, "product", e, prop, s) { }

	// Primary Key CRM property type: uniqueidentifier
	[CrmDyn("product")]
        public Guid productid {
		// Reads the key attribute through KeyPropertyValue; writes go through AddKeyProperty, so
		// PrimaryKeyGuidValue and SetCrmIdProperty also end up here.
		get { 
		  return this.KeyPropertyValue("productid");
                }
		set { 
		  this.AddKeyProperty("productid",value);
		}
	}
    /// <summary>
    /// Writes productid only when dicProperty has no "productid" entry or holds a different Guid;
    /// for example, if it already holds G and crmId is G, nothing is written and the dictionary is
    /// left unchanged.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId) {
        if (!dicProperty.ContainsKey("productid") 
             || KeyPropertyValue("productid") != crmId)
        {
            productid = crmId;
        }

    }
	/// <summary>
	/// The primary field is fixed as "name"; the empty setter discards any assignment, so this
	/// getter's result never changes.
	/// </summary>
	public override string PrimaryFieldName {
		get { return "name"; }
		set {}
	}
	/// <summary>
	/// Maps the generic primary field onto name in both directions, so base code that works only
	/// with PrimaryFieldStringValue reads and writes the product name.
	/// </summary>
	public override string PrimaryFieldStringValue {
		get { return name; }
		set { name = value; }
	}
	/// <summary>
	/// Aliases productid, so setting the generic primary key also goes through AddKeyProperty.
	/// </summary>
	public override Guid PrimaryKeyGuidValue {
		get { 
		  return productid;
                }
		set { 
		  productid = value;
		}
	}

    // type of CRM property: decimal
    [CrmDyn("product")]
    public decimal exchangerate {
        // Read without a ContainsKey guard, unlike quantityonhand below; the result when the
        // attribute is absent is decided by DecimalPropertyValue.
        get {
            return DecimalPropertyValue("exchangerate");
        }
        set {
            this.AddDecimalProperty("exchangerate", value);
        }
    }  // Exchange Rate (Target Currency Precision="4" MinValue="0" MaxValue="10000000000")
    // Exchange Rate Target Currency Precision="4" MinValue="0" MaxValue="10000000000"

    // type of CRM property: type of Lookup
    [CrmDyn("product")]
    public Guid defaultuomid {
        // Guarded lookup: returns Guid.Empty when the attribute is not in the entity, for example
        // when it was not loaded, instead of calling LookupPropertyValue.
        get {
            if (ContainsKey("defaultuomid"))
                return LookupPropertyValue("defaultuomid");
            else
                return Guid.Empty;
        }
    // Passes the target entity name "uom" with the id, so the stored lookup records which entity
    // type it points to.
    set {
      this.AddLookupProperty("defaultuomid", "uom", value);
    }
    }

    /// <summary>
    /// Read-only companion that gives the lookup's name text through LookupPropertyName, or
    /// string.Empty under the same guard as the id.
    /// </summary>
    public string defaultuomName {
        get {
            if (ContainsKey("defaultuomid"))
                return LookupPropertyName("defaultuomid");
            else
                return string.Empty;
        }
    }
    // type of CRM property: type of Lookup
    [CrmDyn("product")]
    public Guid defaultuomscheduleid {
        get {
            if (ContainsKey("defaultuomscheduleid"))
                return LookupPropertyValue("defaultuomscheduleid");
            else
                return Guid.Empty;
        }
      // Target entity for this lookup is "uomschedule".
      set {
        this.AddLookupProperty("defaultuomscheduleid", "uomschedule", value);
      }
    }

    public string defaultuomscheduleName {
        get {
            if (ContainsKey("defaultuomscheduleid"))
                return LookupPropertyName("defaultuomscheduleid");
            else
                return string.Empty;
        }
    }
    // type of CRM property: type of Lookup
    [CrmDyn("product")]
    public Guid transactioncurrencyid {
        // Unlike defaultuomid, this getter and transactioncurrencyName read the lookup without a
        // ContainsKey check, so a missing attribute is handled by LookupPropertyValue and
        // LookupPropertyName.
        get {
            return LookupPropertyValue("transactioncurrencyid");
        }
    set {
      this.AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
    }
    }  // Currency (Target Entity = "transactioncurrency")

    public string transactioncurrencyName {
        get {
            return LookupPropertyName("transactioncurrencyid");
        }
    }
    // type of CRM property: String
    [CrmDyn("product")]
    public string description {
        // String attributes are read through StringPropertyValue without a guard and written
        // through AddStringProperty.
        get {
            return StringPropertyValue("description");
        }
        set {
            this.AddStringProperty("description", value);
        }
    }  // Description MaxLength="2000"
    // type of CRM property: bool
    [CrmDyn("product")]
    public bool iskit {
        // iskit has no ContainsKey guard, unlike isstockitem below.
        get {
            return BooleanPropertyValue("iskit");
        }
        set {
            this.AddBooleanProperty("iskit", value);
        }
    }  // Collection Enabled

    [CrmDyn("product")]
    public bool isstockitem {
        // The && short-circuits: when "isstockitem" is absent the getter returns false and
        // BooleanPropertyValue is never called.
        get {
            return ContainsKey("isstockitem") 
                && BooleanPropertyValue("isstockitem");
        }
        set {
            this.AddBooleanProperty("isstockitem", value);
        }
    }
    // type of CRM property: Picklist
    [CrmDyn("product")]
    public int producttypecode {
        // Picklist value as its integer option; producttypecodeLabel below reads the label of the
        // same attribute and has no setter.
        get {
            return PicklistPropertyIntValue("producttypecode");
        }
        set {
            this.AddPicklistProperty("producttypecode", value);
        }
    }

    public string producttypecodeLabel {
        get {
            return PicklistPropertyLabelValue("producttypecode");
        }
    }


    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal currentcost {
        // Money getters return 0 when the attribute is absent, so a caller cannot tell a missing
        // cost from a zero cost.
        get {
            if (ContainsKey("currentcost"))
                return MoneyPropertyValue("currentcost");
            else
                return 0;
        }
        set {
            this.AddMoneyProperty("currentcost", value);
        }
    }

    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal currentcost_base {
        // Base-currency amounts have only a getter, so their values come only from an entity
        // loaded into this object; absent gives 0.
        get {
            if (ContainsKey("currentcost_base"))
                return MoneyPropertyValue("currentcost_base");
            else
                return 0;
        }
    }

    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal standardcost {
        get {
            if (ContainsKey("standardcost"))
                return MoneyPropertyValue("standardcost");
            else
                return 0;
        }
        set {
            this.AddMoneyProperty("standardcost", value);
        }
    }

    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal standardcost_base {
        get {
            if (ContainsKey("standardcost_base"))
                return MoneyPropertyValue("standardcost_base");
            else
                return 0;
        }
    }

    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal price {
        get {
            if (ContainsKey("price"))
                return MoneyPropertyValue("price");
            else
                return 0;
        }
        set {
            this.AddMoneyProperty("price", value);
        }
    }

    // type of CRM property: type of Money
    [CrmDyn("product")]
    public decimal price_base {
        get {
            if (ContainsKey("price_base"))
                return MoneyPropertyValue("price_base");
            else
                return 0;
        }
    }

    // type of CRM property: type of Lookup
    [CrmDyn("product")]
    public Guid pricelevelid {
        get {
            if (ContainsKey("pricelevelid"))
                return LookupPropertyValue("pricelevelid");
            else
                return Guid.Empty;
        }
      // Target entity for this lookup is "pricelevel".
      set {
        this.AddLookupProperty("pricelevelid", "pricelevel", value);
      }
    }

    public string pricelevelName {
        get {
            if (ContainsKey("pricelevelid"))
                return LookupPropertyName("pricelevelid");
            else
                return string.Empty;
        }
    }
    // type of CRM property: type of Lookup
    [CrmDyn("product")]
    public Guid subjectid {
        // The id getter has no guard, while subjectName checks ContainsKey and gives string.Empty
        // when the attribute is absent.
        get {
            return LookupPropertyValue("subjectid");
        }
      set {
        this.AddLookupProperty("subjectid", "subject", value);
      }
    }  // Subject (Target Entity = "subject")

    public string subjectName {
        get {
            if (ContainsKey("subjectid"))
                return LookupPropertyName("subjectid");
            else
                return string.Empty;
        }
    }
    // type of CRM property: String
    [CrmDyn("product")]
    public string productnumber {
        get {
            return StringPropertyValue("productnumber");
        }
        set {
            this.AddStringProperty("productnumber", value);
        }
    }  // Product Number MaxLength="100"
    // type of CRM property: String
    [CrmDyn("product")]
    public string suppliername {
        get {
            return StringPropertyValue("suppliername");
        }
        set {
            this.AddStringProperty("suppliername", value);
        }
    }  // Supplier Name MaxLength="200"
    // type of CRM property: String
    [CrmDyn("product")]
    public string vendorname {
        get {
            return StringPropertyValue("vendorname");
        }
        set {
            this.AddStringProperty("vendorname", value);
        }
    }  // Vendor Name MaxLength="100"
    // type of CRM property: String
    [CrmDyn("product")]
    public string vendorpartnumber {
        get {
            return StringPropertyValue("vendorpartnumber");
        }
        set {
            this.AddStringProperty("vendorpartnumber", value);
        }
    }  // Vendor Part Number MaxLength="100"
    // type of CRM property: String
    [CrmDyn("product")]
    public string producturl {
        get {
            return StringPropertyValue("producturl");
        }
        set {
            this.AddStringProperty("producturl", value);
        }
    }  // Product URL MaxLength="200"
    // type of CRM property: int
    [CrmDyn("product")]
    public int quantitydecimal {
        // Integer attribute read through NumberPropertyValue and written through
        // AddNumberProperty; absent gives 0.
        get {
            if (ContainsKey("quantitydecimal"))
                return NumberPropertyValue("quantitydecimal");
            else return 0;
        }
        set {
            this.AddNumberProperty("quantitydecimal", value);
        }
    }  // Quantity Decimal Precision="0" MinValue="0" MaxValue="5"
    // type of CRM property: decimal
    [CrmDyn("product")]
    public decimal quantityonhand {
        // Guarded decimal: absent gives 0, the same pattern as stockvolume and stockweight.
        get {
            if (ContainsKey("quantityonhand"))
                return DecimalPropertyValue("quantityonhand");
            else
                return 0;
        }
        set {
            this.AddDecimalProperty("quantityonhand", value);
        }
    }  // Quantity On Hand Precision="0" MinValue="-100000000000" MaxValue="100000000000"
    // type of CRM property: String
    [CrmDyn("product")]
    public string size {
        get {
            return StringPropertyValue("size");
        }
        set {
            this.AddStringProperty("size", value);
        }
    }  // Size MaxLength="100"
    // type of CRM property: decimal
    [CrmDyn("product")]
    public decimal stockvolume {
        get {
            if (ContainsKey("stockvolume"))
                return DecimalPropertyValue("stockvolume");
            else
                return 0;
        }
        set {
            this.AddDecimalProperty("stockvolume", value);
        }
    }  // Stock Volume Precision="10" MinValue="0" MaxValue="10000000000"
    // type of CRM property: decimal
    [CrmDyn("product")]
    public decimal stockweight {
        get {
            if (ContainsKey("stockweight"))
                return DecimalPropertyValue("stockweight");
            else
                return 0;
        }
        set {
            this.AddDecimalProperty("stockweight", value);
        }
    }  // Stock Weight Precision="10" MinValue="0" MaxValue="10000000000"

    #region KitMethods
    #region AddProductToKit

    /// <summary>
    /// Adds a product to a kit
    /// </summary>
    /// <param name="prd"></param>
    public void AddProductToKit(TELVELORDynProduct prd, bool isAdmin) {
        // Kit changes are delegated to wrapper.Util with this product as the kit; isAdmin is
        // passed through unchanged, and iskit is not checked here.
        wrapper.Util.AddProductToKit(this, prd, isAdmin);
    }
    #endregion
    #region RemoveProductFromKit

    /// <summary>
    /// Removes a product from a kit
    /// </summary>
    /// <param name="prd"></param>
    public void RemoveProductFromKit(TELVELORDynProduct prd, bool isAdmin) {
        wrapper.Util.RemoveProductFromKit(this, prd, isAdmin);
    }
    #endregion
    #region ConvertProductToKit

    /// <summary>
    /// Convert this product to a kit product
    /// </summary>
    public void ConvertProductToKit(bool isAdmin) {
        // Passes this product and isAdmin to wrapper.Util; the change itself and any state this
        // object keeps afterwards are decided there.
        wrapper.Util.ConvertProductToKit(this, isAdmin);
    }
    #endregion
    #region ConvertKitToProduct

    /// <summary>
    /// Convert this kit to a product
    /// </summary>
    public void ConvertKitToProduct(bool isAdmin) {
        wrapper.Util.ConvertKitToProduct(this, isAdmin);
    }
    #endregion
    #endregion

    #region SubstituteMethods
    #region AddSubstituteProduct
    /// <summary>
    /// Adds a substitute product to this product
    /// </summary>
    /// <param name="prd"></param>
    public void AddSubstituteProduct(TELVELORDynProduct prd, bool isAdmin) {
        // Substitute changes are delegated to wrapper.Util with this product first and the
        // substitute second.
        wrapper.Util.AddSubstituteProduct(this, prd, isAdmin);
    }
    #endregion
    #region RemoveSubstituteProduct

    /// <summary>
    /// Removes a substitute product from this product
    /// </summary>
    /// <param name="prd"></param>
    public void RemoveSubstituteProduct(TELVELORDynProduct prd, bool isAdmin) {
        wrapper.Util.RemoveSubstituteProduct(this, prd, isAdmin);
    }
    #endregion

    // THis gets a list of all the products substitutes.
    public List<TELVELORDynProduct> GetSubstitutes(ResetWrapperHandler fn, bool isAdmin) {
        // NOT USING XML VIEWS.
        if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetSubstitutes BEG name: {0}, isAdmin: {1}", name, isAdmin), CRMDynTraceSwitch.Sw.Info);
        // Builds a product query linked through productsubstitute. If this product is P and a
        // productsubstitute row has productid P and substitutedproductid S, product S is returned.
        // The result is a list, empty when nothing matches.
        List<TELVELORDynProduct> l = new List<TELVELORDynProduct>();
        try {
            // The query object takes both the wrapper and the caller's ResetWrapperHandler; it is
            // the only use of fn in this method.
            GenericDynQueryMultiple<TELVELORDynProduct> q = new GenericDynQueryMultiple<TELVELORDynProduct>(wrapper, fn, "product");
            InternalQueryExpression query = new InternalQueryExpression();
            query.EntityName = "product";
            // InternalAllColumns is set as the column set further down, so every attribute of each
            // matched product is requested.
            InternalAllColumns cols = new InternalAllColumns();
            // joined entities
            InternalLinkEntity joinedLink = new InternalLinkEntity();
            // Outer link: joins each queried product's productid to
            // productsubstitute.substitutedproductid, so the products returned are the
            // substitutes.
            joinedLink.LinkFromEntityName = "product";
            joinedLink.LinkFromAttributeName = "productid";
            joinedLink.LinkToEntityName = "productsubstitute";
            joinedLink.LinkToAttributeName = "substitutedproductid";

            // Nested link: goes from productsubstitute.productid back to product.productid, and
            // its criteria below keep only rows whose product is this one.
            InternalLinkEntity joinedLink1 = new InternalLinkEntity();
            joinedLink1.LinkFromEntityName = "productsubstitute";
            joinedLink1.LinkFromAttributeName = "productid";
            joinedLink1.LinkToEntityName = "product";
            joinedLink1.LinkToAttributeName = "productid";
            InternalFilterExpression joinedfilter = new InternalFilterExpression();
            InternalConditionExpression joinedcondition = new InternalConditionExpression();
            //advanced find field
            joinedcondition.AttributeName = "productid";
            //Operator: equals
            joinedcondition.Operator = InternalConditionOperator.Equal;
            //Value Switch
            joinedcondition.Values = new string[] { productid.ToString() }; ;
            // The condition compares productid with this product's id as a string, so productid
            // should hold the saved id before the call.
            joinedLink1.LinkCriteria = joinedfilter;
            joinedfilter.Conditions = new InternalConditionExpression[] { joinedcondition };
            joinedLink.LinkEntities = new InternalLinkEntity[] { joinedLink1 };
            // joined entities 
            query.LinkEntities = new InternalLinkEntity[] { joinedLink };
            query.ColumnSet = cols;
            InternalBusinessEntityCollection ret;
            // isAdmin chooses adminRetrieve over Retrieve; both take the same query expression.
            if (isAdmin)
                ret = q.adminRetrieve(query);
            else
                ret = q.Retrieve(query);
            // Starts as null so that the first entity builds its own descriptor collection; each
            // later entity is given the collection captured from the previous one.
            PropertyDescriptorCollection wproperties = null;

            // EntityConfig is built once per call, and its entityMetaData is assigned to every
            // product built from the results.
            EntityConfig ListMemberTConfig2 = new EntityConfig(wrapper, "product");
            // With no rows the loop is skipped and the empty list is returned.
            if (q.RetrievedCount > 0) {
                wrapper.Util.ExecForEachDynamicEntity(ret,
                    delegate(InternalDynamicEntity de) {
                        // The column set argument is null, the same as Ftor's descriptor Build
                        // overload.
                        TELVELORDynProduct here = new TELVELORDynProduct(wrapper, de, wproperties, null);
                        here.EntityMData = ListMemberTConfig2.entityMetaData;
                        wproperties = here.PropertyDescriptorCollection;
                        l.Add(here);
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetSubstitutes found entity: {0}", here.name), CRMDynTraceSwitch.Sw.Info);
                        return true;
                    }
                );
            }
        } catch(Exception ex) {
            // Errors are traced only when TraceError is on; throw; then rethrows the original
            // exception with its stack trace, so the caller gets no partial list.
            string msg = string.Format("[E]TELVELORDynProduct GetSubstitutes ex : {0}", ex);
            if (CRMDynTraceSwitch.Sw.TraceError)Trace.WriteLine(msg, CRMDynTraceSwitch.Sw.Info);
            throw;
        }

        if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetSubstitutes END found: {0}", l.Count), CRMDynTraceSwitch.Sw.Info);
        return l;
    }
    #endregion

    #region KitMembers
    public List<TELVELORDynProduct> GetKitMembers(ResetWrapperHandler fn, bool isAdmin) {
        // NOT USING XML VIEWS.
        if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetKitMembers BEG name: {0}, isAdmin: {1}", name, isAdmin), CRMDynTraceSwitch.Sw.Info);
        // Same structure as GetSubstitutes, but the links go through productassociation: if this
        // product is P and a row has productid P and associatedproduct K, product K is returned as
        // a kit member.
        List<TELVELORDynProduct> l = new List<TELVELORDynProduct>();
        try {
            GenericDynQueryMultiple<TELVELORDynProduct> q = new GenericDynQueryMultiple<TELVELORDynProduct>(wrapper, fn, "product");
            InternalQueryExpression query = new InternalQueryExpression();
            query.EntityName = "product";
            InternalAllColumns cols = new InternalAllColumns();
            // joined entities
            InternalLinkEntity joinedLink = new InternalLinkEntity();
            joinedLink.LinkFromEntityName = "product";
            joinedLink.LinkFromAttributeName = "productid";
            // The outer join target is productassociation.associatedproduct, so the products
            // returned are the associated members rather than the kit.
            joinedLink.LinkToEntityName = "productassociation";
            joinedLink.LinkToAttributeName = "associatedproduct";

            InternalLinkEntity joinedLink1 = new InternalLinkEntity();
            joinedLink1.LinkFromEntityName = "productassociation";
            joinedLink1.LinkFromAttributeName = "productid";
            joinedLink1.LinkToEntityName = "product";
            joinedLink1.LinkToAttributeName = "productid";
            InternalFilterExpression joinedfilter = new InternalFilterExpression();
            InternalConditionExpression joinedcondition = new InternalConditionExpression();
            //advanced find field
            joinedcondition.AttributeName = "productid";
            //Operator: equals
            joinedcondition.Operator = InternalConditionOperator.Equal;
            //Value Switch
            joinedcondition.Values = new string[] { productid.ToString() }; ;
            joinedLink1.LinkCriteria = joinedfilter;
            joinedfilter.Conditions = new InternalConditionExpression[] { joinedcondition };
            joinedLink.LinkEntities = new InternalLinkEntity[] { joinedLink1 };
            // joined entities 
            query.LinkEntities = new InternalLinkEntity[] { joinedLink };
            query.ColumnSet = cols;
            InternalBusinessEntityCollection ret;
            // isAdmin chooses adminRetrieve over Retrieve, as in GetSubstitutes.
            if(isAdmin)
                ret = q.adminRetrieve(query);
            else
                ret = q.Retrieve(query);
            PropertyDescriptorCollection wproperties = null;
            EntityConfig ListMemberTConfig2 = new EntityConfig(wrapper, "product");
            if (q.RetrievedCount > 0) { 
                wrapper.Util.ExecForEachDynamicEntity(ret,
                delegate(InternalDynamicEntity de) {
                    // As in GetSubstitutes, the descriptor collection captured from the previous
                    // entity is passed on, and the metadata comes from the single EntityConfig
                    // above.
                    TELVELORDynProduct here = new TELVELORDynProduct(wrapper, de, wproperties, null);
                    here.EntityMData = ListMemberTConfig2.entityMetaData;
                    wproperties = here.PropertyDescriptorCollection;
                    l.Add(here);
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetKitMembers found entity: {0}", here.name), CRMDynTraceSwitch.Sw.Info);
                    return true;
                }
                );
            }
        } catch(Exception ex) {
            // Traced when TraceError is on and then rethrown unchanged.
            string msg = string.Format("[E]TELVELORDynProduct GetKitMembers ex : {0}", ex);
            if (CRMDynTraceSwitch.Sw.TraceError)Trace.WriteLine(msg, CRMDynTraceSwitch.Sw.Info);
            throw;
        }
        if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORDynProduct GetKitMembers END found: {0}", l.Count), CRMDynTraceSwitch.Sw.Info);
        return l;
    }
    #endregion

    /// <summary>
    /// This factory builds TELVELORDynProduct instances for the "product" entity name. Build with
    /// descriptors passes a null column set.
    /// </summary>
    protected class Ftor : DFactor {
        /// <summary>
        /// Hands the entity name "product" to DFactor; DynTypename returns the same name.
        /// </summary>
        public Ftor() :base("product") { 
        }
        /// <summary>
        /// The Type that this factory builds, matching the objects created by the Build overloads.
        /// </summary>
        public override Type DynType { 
            get {
                return typeof(TELVELORDynProduct);
            }
        }
        public override string DynTypename {
            get {
                return "product";
            }
        }

        /// <summary>
        /// Build overloads map one to one onto the CRMWrapperBase constructors; none of them uses
        /// the ResetWrapperHandler forms.
        /// </summary>
        public override DynEntity Build()  { 
            return new TELVELORDynProduct();
        }
        public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) { 
            return new TELVELORDynProduct(w, dEntity, wproperties, (InternalColumnSet)null);
        }
        public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { 
            return new TELVELORDynProduct(w, PrimaryFieldValue);
        }
        public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
            return new TELVELORDynProduct(w, PrimaryKeyValue);
        }
    }
}

/// <summary>
/// Typed view of the "userquery" entity, derived from TELVELORDynXmlView; it declares an owning
/// business unit attribute and adds key, owner and business unit lookups.
/// </summary>
public class TELVELORDynUserquery : TELVELORDynXmlView
{
    /// <summary>
    /// Static constructor creates this class's own Ftor once, before the type is first used, as in
    /// the product class.
    /// </summary>
    static TELVELORDynUserquery()
    { new Ftor(); } // fire ctor
    public override bool HasOwningBusinessUnitProperty 
    {
      get { return true; }
    }

    public TELVELORDynUserquery():base() {}

    /// <summary>
    /// name is left unset when PrimaryFieldValue equals string.Empty; a null value is not equal to
    /// it, so null is assigned to name.
    /// </summary>
    public TELVELORDynUserquery(CRMWrapperBase w, string PrimaryFieldValue):base(w, "userquery") {
      if (PrimaryFieldValue != string.Empty ) { 
        this.name = PrimaryFieldValue;
      }
    }

    public TELVELORDynUserquery(CRMWrapperBase w, Guid CrmId):base(w, "userquery", CrmId) { }
    public TELVELORDynUserquery(CRMWrapperBase w, InternalDynamicEntity e):base(w, "userquery", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null) { }
    public TELVELORDynUserquery(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):base(w, "userquery", e, prop, s) { }

    /// <summary>
    /// Mirrors the CRMWrapperBase string constructor, including the empty-value check.
    /// </summary>
    public TELVELORDynUserquery(ResetWrapperHandler fn, string PrimaryFieldValue):base(fn, "userquery") {
      if (PrimaryFieldValue != string.Empty ) { 
        this.name = PrimaryFieldValue;
      }
    }

    public TELVELORDynUserquery(ResetWrapperHandler fn, Guid CrmId):base(fn, "userquery", CrmId) { }
    public TELVELORDynUserquery(ResetWrapperHandler fn, InternalDynamicEntity e):base(fn, "userquery", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null) { }
    public TELVELORDynUserquery(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s):base(fn, "userquery", e, prop, s) { }

    // Primary Key CRM property type: uniqueidentifier
    [CrmDyn("userquery")]
    public Guid userqueryid
    {
		get { 
		  return this.KeyPropertyValue("userqueryid");
                }
		set { 
		  this.AddKeyProperty("userqueryid",value);
		}
	}
    /// <summary>
    /// Same rule as the product version: userqueryid is written only when the key is absent or
    /// holds a different Guid.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId) {
        if (!dicProperty.ContainsKey("userqueryid") 
             || KeyPropertyValue("userqueryid") != crmId)
        {
            userqueryid = crmId;
        }

    }
	/// <summary>
	/// Aliases userqueryid; this class overrides no primary field name, so that part comes from the
	/// base.
	/// </summary>
	public override Guid PrimaryKeyGuidValue
    {
		get { 
		  return userqueryid;
                }
		set { 
		  userqueryid = value;
		}
	}
    // type of CRM property: type of Lookup
    [CrmDyn("userquery")]
    public Guid owningbusinessunit {
        // Read without a ContainsKey guard; businessunitName below reads the same attribute's
        // name, also unguarded.
        get {
            return LookupPropertyValue("owningbusinessunit");
        }
    set {
      this.AddLookupProperty("owningbusinessunit", "businessunit", value);
    }
    }  // Owning Business Unit (Target Entity = "businessunit")

    public string businessunitName {
        get {
            return LookupPropertyName("owningbusinessunit");
        }
    }
    // type of CRM property: type of Lookup
    [CrmDyn("userquery")]
    public Guid owninguser {
        // Owner lookup targets "systemuser"; systemuserName gives its name without a guard.
        get {
            return LookupPropertyValue("owninguser");
        }
    set {
      this.AddLookupProperty("owninguser", "systemuser", value);
    }
    }  // Owner (Target Entity = "systemuser")

    public string systemuserName {
        get {
            return LookupPropertyName("owninguser");
        }
    }

    /// <summary>
    /// This factory builds TELVELORDynUserquery instances for the "userquery" entity name.
    /// </summary>
    protected class Ftor : DFactor { 
        /// <summary>
        /// Hands "userquery" to DFactor; Build overloads below map onto the CRMWrapperBase
        /// constructors.
        /// </summary>
        public Ftor() :base("userquery") { }
        public override Type DynType { 
            get {
                return typeof(TELVELORDynUserquery);
            }
        }
        public override string DynTypename {
            get {
                return "userquery";
            }
        }

        public override DynEntity Build()  { 
            return new TELVELORDynUserquery();
        }
        /// <summary>
        /// The column set is passed as null, as in the product factory.
        /// </summary>
        public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) { 
            return new TELVELORDynUserquery(w, dEntity, wproperties, (InternalColumnSet)null);
        }
        public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { 
            return new TELVELORDynUserquery(w, PrimaryFieldValue);
        }
        public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) {
            return new TELVELORDynUserquery(w, PrimaryKeyValue);
        }
    }
}
}// namespace
