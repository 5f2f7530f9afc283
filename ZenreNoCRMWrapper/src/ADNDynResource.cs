using System;
using System.Security.Principal;
using System.Security.Permissions;
using System.ServiceModel;			         // for later ASMX (instead of SQLXML)
using System.ServiceModel.Web;			       // for later ASMX (instead of SQLXML)
using System.ComponentModel;
using System.Web;
using System.Web.Services;

#region Using CRM 4.0 services
#endregion


using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
  /// <summary>
  /// Wrapper for resource Dynamic entity performing the following :
  /// <list type="bullet">
  /// <item><description>property accessor for system and custom attributes</description></item>
  /// <item><description>CRUD operation</description></item>
  /// <item><description>call to actions</description></item>
  /// <item><description>helper</description></item></list>
  /// </summary>
  /// 
  public class ADNDynResource : DynEntity
  {
    /// <summary>
    /// The static constructor registers this class's factory the first time the type is used.
    /// </summary>
    static ADNDynResource() { new Ftor(); }		// Add Ctor's factory to the CRM wrapper

    #region CTORs
    /// <summary>
    /// Specifie si l'entité a une propriété de base IOwner
    /// </summary>
    public override bool HasOwnerProperty { get { return false; } }
    /// <summary>
    /// Resources carry a business unit but no owner, so the wrapper handles ownership through
    /// businessunitid.
    /// </summary>
    public override bool HasBusinessUnitProperty { get { return true; } }
    
    /// <summary>
    /// Constructor with no parameter. Useful for not pre-loaded entity.
    /// </summary>
    public ADNDynResource()
      : base()
    { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Primary key from entity name)
    /// </summary>
    /// <param name="w">wrapper</param>
		/// <param name="PrimaryFieldValue">Primary field value</param>
		public ADNDynResource(CRMWrapperBase w, string PrimaryFieldValue)
			: base(w, "resource")
		{ if (PrimaryFieldValue != string.Empty) name = PrimaryFieldValue; }
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynResource(
      CRMWrapperBase w,
      System.Guid /*!*/CrmId
    ) : base(w, "resource", CrmId) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    public ADNDynResource(
      CRMWrapperBase w, 
      InternalDynamicEntity /*!*/e
    ) : base(w, "resource", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="w">wrapper</param>
    /// <param name="e">DynamicEntity extraction</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynResource(
      CRMWrapperBase w,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(w, "resource", e, prop, s) { }
    /// <summary>
    /// Empty Dynamic Entity constructor (Primary key from entity name)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
		/// <param name="PrimaryFieldValue">Primary field value</param>
		public ADNDynResource(ResetWrapperHandler fn, string PrimaryFieldValue)
			: base(fn, "resource")
		{ if (PrimaryFieldValue != string.Empty) name = PrimaryFieldValue; }
    /// <summary>
    /// Primary key Dynamic Entity constructor (Used in Admin mode)
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="CrmId">primary key</param>
    public ADNDynResource(
      ResetWrapperHandler fn,
      System.Guid /*!*/CrmId
    ) : base(fn, "resource", CrmId) {}
    /// <summary>
    /// Copy Dynamic Entity constructor
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    public ADNDynResource(
      ResetWrapperHandler fn, 
      InternalDynamicEntity /*!*/e
    ) : base(fn, "resource", e) {}
    /// <summary>
    /// Copy Dynamic Entity constructor with user's properties and selected columns
    /// </summary>
    /// <param name="fn">wrapper factory</param>
    /// <param name="e">DynamicEntity extraction.</param>
    /// <param name="prop">User's properties</param>
    /// <param name="s">Selected columns</param>
    public ADNDynResource(
      ResetWrapperHandler fn,
      InternalDynamicEntity /*!*/e,
      PropertyDescriptorCollection /*!*/prop,
      InternalColumnSet /*!*/s
    ) : base(fn, "resource", e, prop, s) { }
    #endregion

    #region Properties

    /// <summary>
    /// Unique identifier for entity instances
    /// </summary>
    [CrmDyn("resource")]
    public System.Guid resourceid {
      get { return KeyPropertyValue("resourceid"); }
      set { AddKeyProperty("resourceid", value); }
    }
    /// <summary>
    /// The key is assigned only when it is missing or differs from the CRM id, so an equal stored
    /// key is left alone.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId)
    {
      if(
        // keep false if the current Primary Key property is valid and has the same value than the CRM Id
        !dicProperty.ContainsKey("resourceid") || KeyPropertyValue("resourceid") != crmId
      )
        resourceid = crmId;
    }
    public override System.Guid PrimaryKeyGuidValue
    {
      get { return resourceid; }
      set { resourceid = value; }
    }

    /// <summary>
    /// Name of the resource in Microsoft Dynamics CRM.
    /// </summary>
    public override string PrimaryFieldName
    {
      // The primary field is always name; the setter does nothing, so this name cannot be changed.
      get { return "name"; }
      set {}
    }
    public override string PrimaryFieldStringValue
    {
      // Reads and writes go through name, so setting the primary field value sets the resource
      // name.
      get { return name; }
      set { name = value; }
    }

#endregion

#region Dynamic Entity Property definitions

    /// <summary>
    /// Unique identifier for the business unit to which the resource is assigned.
    /// </summary>
    [CrmDyn("resource")]
    public System.Guid businessunitid {
      get { return LookupPropertyValue("businessunitid"); }
      set { AddLookupProperty("businessunitid", "businessunit",value); }
    }
    /// <summary>
    /// businessunitName (lookup)
    /// </summary>
    [CrmDyn("resource")]
    public string businessunitName {
      get { return LookupPropertyName("businessunitid"); }
    }

    /// <summary>
    /// Unique identifier of the calendar associated with the resource.
    /// </summary>
    [CrmDyn("resource")]
    public System.Guid calendarid {
      // Stored as a plain unique identifier, not a lookup, so no entity name or display name is
      // kept with it.
      get { return UniqueIdentifierPropertyValue("calendarid"); }
      set { AddUniqueIdentifierProperty("calendarid", value); }
    }

    /// <summary>
    /// Indicates whether the resource should be displayed in Microsoft Dynamics CRM for Phones and other support services.
    /// </summary>
    [CrmDyn("resource")]
    public bool displayinserviceviews {
      get { return BooleanPropertyValue("displayinserviceviews"); }
      set { AddBooleanProperty("displayinserviceviews", value); }
    }

    /// <summary>
    /// Indicates whether the resource is disabled.
    /// </summary>
    [CrmDyn("resource")]
    public bool isdisabled {
      get { return BooleanPropertyValue("isdisabled"); }
      set { AddBooleanProperty("isdisabled", value); }
    }

    /// <summary>
    /// Name of the resource.
    /// </summary>
    [CrmDyn("resource")]
    public override string name {
      get { return StringPropertyValue("name"); }
      set { AddStringProperty("name", value); }
    }

    /// <summary>
    /// Type a value for the Object Type Code field.
    /// </summary>
    [CrmDyn("resource")]
    public string objecttypecode {
      get { return EntityNameReferencePropertyValue("objecttypecode"); }
      set { AddEntityNameReferenceProperty("objecttypecode", value); }
    }

    /// <summary>
    /// Unique identifier for the organization associated with this resource.
    /// </summary>
    [CrmDyn("resource")]
    public override System.Guid organizationid {
      // Read-only: the organization can be read here but not set through this wrapper.
      get { return LookupPropertyValue("organizationid"); }
    }

    /// <summary>
    /// Unique site ID of the resource.
    /// </summary>
    [CrmDyn("resource")]
    public System.Guid siteid {
      get { return LookupPropertyValue("siteid"); }
      set { AddLookupProperty("siteid", "site",value); }
    }
    /// <summary>
    /// siteName (lookup)
    /// </summary>
    [CrmDyn("resource")]
    public string siteName {
      get { return LookupPropertyName("siteid"); }
    }

#endregion

    #region Custom Entity Ctor's factory
    /// <summary>
    /// Dynamic Entity's local ctor factory
    /// </summary>
    protected class Ftor: DynEntity.DFactor
    {
      public Ftor() : base("resource") { }
      public override System.Type DynType {
        get { return typeof (ADNDynResource); }
      }
      public override string DynTypename {
        get { return "resource"; }
      }
      
      public override DynEntity Build() {
        return new ADNDynResource();
      }
      public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties) {
        return new ADNDynResource(w, dEntity, wproperties, null);
      }
      public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) {
        // The string builds a resource whose name is that value; an empty string leaves the name
        // unset.
        return new ADNDynResource(w, PrimaryFieldValue);
      }
      public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue) {
        return new ADNDynResource(w, PrimaryKeyValue);
      }
    }
#endregion

  }
}
