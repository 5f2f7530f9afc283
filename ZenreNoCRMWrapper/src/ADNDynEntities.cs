/*
 * Presents two CRM record types, "importjob" and "systemuser", as typed C# properties over the
 * generic property store held by DynEntity. Each getter and setter passes the attribute's logical
 * name to a base helper chosen by value kind: key, string, date, number, picklist, lookup or
 * float. Each class has a static constructor that creates its nested Ftor. Ftor reports the CLR
 * type and logical name, and its Build overloads call the matching public constructors. The
 * system-user class also tests CRM roles through the wrapper and offers static finders that
 * forward to Wrapper.Util.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.Settings;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper
{
  /// <summary>
  /// Typed wrapper for an "importjob" record. It reports no owner and no primary field, so the
  /// importjobid Guid is the only identifying value it exposes.
  /// </summary>
  public class ADNDynImportjob : DynEntity
  {
    /// <summary>
    /// Runs once, before the first instance or static member of this class is used. The new Ftor is
    /// not stored here, so any effect comes from its base constructor, which receives the entity
    /// name "importjob".
    /// </summary>
    static  ADNDynImportjob()
    {
      new Ftor();
    }

    /// <summary>
    /// Overrides the base answer so import jobs are treated as having no owner attribute.
    /// </summary>
    public override bool HasOwnerProperty
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// No primary name field is declared for this entity, although name is still exposed below as
    /// an ordinary string attribute.
    /// </summary>
    public override bool HasPrimaryField
    {
      get {
        return false;
      }
    }



    /// <summary>
    /// Parameterless form used by Ftor.Build(); no wrapper and no entity name reach the base.
    /// </summary>
    public ADNDynImportjob()
      : base()
    {
    }

    /// <summary>
    /// Every wrapper-based overload passes the fixed logical name "importjob". They differ only in
    /// what else the base receives: nothing, a key Guid, an existing InternalDynamicEntity, or that
    /// entity plus a descriptor collection and a column set.
    /// </summary>
    public ADNDynImportjob(CRMWrapperBase w, string PrimaryFieldValue)
      : base(w, "importjob")
    {
    }

    public ADNDynImportjob(CRMWrapperBase w, Guid CrmId)
      : base(w, "importjob", CrmId)
    {
    }

    public ADNDynImportjob(CRMWrapperBase w, InternalDynamicEntity e)
      : base(w, "importjob", e)
    {
    }

    public ADNDynImportjob(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
      : base(w, "importjob", e, prop, s)
    {
    }

    /// <summary>
    /// These overloads mirror the CRMWrapperBase ones, with a ResetWrapperHandler passed to the
    /// base in place of a wrapper instance.
    /// </summary>
    public ADNDynImportjob(ResetWrapperHandler fn, string PrimaryFieldValue)
      : base(fn, "importjob")
    {
    }

    public ADNDynImportjob(ResetWrapperHandler fn, Guid CrmId)
      : base(fn, "importjob", CrmId)
    {
    }

    public ADNDynImportjob(ResetWrapperHandler fn, InternalDynamicEntity e)
      : base(fn, "importjob", e)
    {
    }

    public ADNDynImportjob(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
      : base(fn, "importjob", e, prop, s)
    {
    }

    #region Dynamic Properties
    #region Primary Key
    /// <summary>
    /// importjob.importjobid
    /// </summary>
    [CrmDyn("importjob")]
    public Guid importjobid
    {
      get
      {
        // The key is kept under "importjobid" in the same property store as the other attributes
        // and is read and written through the base key helpers.
        return this.KeyPropertyValue("importjobid");
      }
      set
      {
        this.AddKeyProperty("importjobid", value);
      }
    }

    protected override void SetCrmIdProperty(Guid crmId)
    {
      // Writes the key only when none is stored yet or the stored Guid differs. With G already
      // stored, passing G does nothing, so AddKeyProperty is not called again; passing H sets
      // importjobid to H.
      if (!dicProperty.ContainsKey("importjobid") || this.KeyPropertyValue("importjobid") != crmId)
      {
        this.importjobid = crmId;
      }
    }

    /// <summary>
    /// Lets base code read and set the key without knowing the attribute name, by aliasing
    /// importjobid.
    /// </summary>
    public override Guid PrimaryKeyGuidValue
    {
      get
      {
        return this.importjobid;
      }
      set
      {
        this.importjobid = value;
      }
    }

    #endregion

    /// <summary>
    /// importjob.completedon
    /// </summary>
    [CrmDyn("importjob")]
    public string completedon
    {
      get
      {
        // Date-time attributes surface as strings here: DateTimePropertyValue produces the text
        // and AddDateTimeProperty takes it back, so the format is whatever those helpers use.
        return this.DateTimePropertyValue("completedon");
      }
      set
      {
        this.AddDateTimeProperty("completedon", value);
      }
    }

    /// <summary>
    /// importjob.data
    /// </summary>
    [CrmDyn("importjob")]
    public string data
    {
      get
      {
        return this.StringPropertyValue("data");
      }
      set
      {
        this.AddStringProperty("data", value);
      }
    }

    /// <summary>
    /// importjob.name
    /// </summary>
    [CrmDyn("importjob")]
    public override string name
    {
      get
      {
        // Overrides the base name member and maps it onto the "name" attribute of the record.
        return this.StringPropertyValue("name");
      }
      set
      {
        this.AddStringProperty("name", value);
      }
    }

    /// <summary>
    /// importjob.startedon
    /// </summary>
    [CrmDyn("importjob")]
    public string startedon
    {
      get
      {
        // Read and written the same way as completedon, as a string through the date-time helpers.
        return this.DateTimePropertyValue("startedon");
      }
      set
      {
        this.AddDateTimeProperty("startedon", value);
      }
    }

    /// <summary>
    /// importjob.timezoneruleversionnumber
    /// </summary>
    [CrmDyn("importjob")]
    public int timezoneruleversionnumber
    {
      get
      {
        // Whole-number attribute carried as int through NumberPropertyValue and AddNumberProperty.
        return this.NumberPropertyValue("timezoneruleversionnumber");
      }
      set
      {
        this.AddNumberProperty("timezoneruleversionnumber", value);
      }
    }

    #endregion

    #region Factor class
    /// <summary>
    /// Nested factory deriving from DynEntity.DFactor and built with "importjob". Each Build
    /// overload forwards to the ADNDynImportjob constructor with the same arguments.
    /// </summary>
    protected class Ftor : DynEntity.DFactor
    {
      public Ftor()
        : base("importjob")
      {
      }

      #region IFactory Membres

      public override Type DynType
      {
        get
        {
          return typeof(ADNDynImportjob);
        }
      }

      public override string DynTypename
      {
        get { return "importjob"; }
      }

      /// <summary>
      /// Returns an empty instance through the parameterless constructor.
      /// </summary>
      public override DynEntity Build()
      {
        return new ADNDynImportjob();
      }


      /// <summary>
      /// Passes null as the column set, so instances built from an existing record and its
      /// descriptors carry no column set.
      /// </summary>
      public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
      {
        return new ADNDynImportjob(w, dEntity, wproperties, null);
      }

      public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
      {
        return new ADNDynImportjob(w, PrimaryFieldValue);
      }

      /// <summary>
      /// Builds an instance bound to the wrapper and identified only by its key Guid.
      /// </summary>
      public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
      {
        return new ADNDynImportjob(w, PrimaryKeyValue);
      }



      #endregion

    }
    #endregion
  }
}

namespace ZenreNo.CRMWrapper
{
  /// <summary>
  /// Typed wrapper for a "systemuser" record. It has fullname as primary field, fixed type codes,
  /// address attributes, role tests against CRM and static finder helpers.
  /// </summary>
  public class ADNDynSystemUser : DynEntity
  {
    /// <summary>
    /// Same pattern as the import job: runs once per type, and the unstored Ftor receives
    /// "systemuser" in its base constructor.
    /// </summary>
    static ADNDynSystemUser()
    {
      new Ftor();
    }

    public ADNDynSystemUser()
      : base()
    {
    }

    /// <summary>
    /// After base construction with "systemuser", the given text is stored as fullname, which
    /// PrimaryFieldName declares as the primary field.
    /// </summary>
    public ADNDynSystemUser(CRMWrapperBase w,string PrimaryFiedlValue)
      : base(w, "systemuser")
    {
      this.fullname = PrimaryFiedlValue;
    }

    public ADNDynSystemUser(CRMWrapperBase w, Guid PrimaryKeyValue)
      : base(w, "systemuser", PrimaryKeyValue)
    {
    }

    public ADNDynSystemUser(CRMWrapperBase w, InternalDynamicEntity e)
      : base(w, "systemuser", e)
    {
    }

    public ADNDynSystemUser(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
      : base(w, "systemuser", e, prop, s)
    {
    }

    /// <summary>
    /// Handler-based twin of the string constructor; it also stores the value as fullname.
    /// </summary>
    public ADNDynSystemUser(ResetWrapperHandler fn, string PrimaryFiedlValue)
      : base(fn, "systemuser")
    {
      this.fullname = PrimaryFiedlValue;
    }

    public ADNDynSystemUser(ResetWrapperHandler fn, Guid PrimaryKeyValue)
      : base(fn, "systemuser", PrimaryKeyValue)
    {
    }

    public ADNDynSystemUser(ResetWrapperHandler fn, InternalDynamicEntity e)
      : base(fn, "systemuser", e)
    {
    }

    public ADNDynSystemUser(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
      : base(fn, "systemuser", e, prop, s)
    {
    }

    #region Dynamic Properties

    /// <summary>
    /// Always reports 8. The setter discards its value, so the code cannot be changed through this
    /// property.
    /// </summary>
    public override int ObjectTypeCode
    {
        get { return 8; }
        set {/* do nothing */ }
    }
    /// <summary>
    /// Fixed to TELVELORTypeCodes.SystemUser for every instance.
    /// </summary>
    public override TELVELORTypeCodes ADNTypeCode
    {
        get { return TELVELORTypeCodes.SystemUser; }
    }

    #region Primary Key
    /// <summary>
    /// systemuser.systemuserid
    /// </summary>
    [CrmDyn("systemuser")]
    public Guid systemuserid
    {
      get
      {
        // The key is kept under "systemuserid" and goes through the base key helpers, like
        // importjobid.
        return this.KeyPropertyValue("systemuserid");
      }
      set
      {
        this.AddKeyProperty("systemuserid", value);
      }
    }

    /// <summary>
    /// systemuser.lastname
    /// </summary>
    [CrmDyn("systemuser")]
    public string lastname
    {
      get
      {
        return this.StringPropertyValue("lastname");
      }
      set
      {
        this.AddStringProperty("lastname", value);
      }
    }

    /// <summary>
    /// systemuser.firstname
    /// </summary>
    [CrmDyn("systemuser")]
    public string firstname
    {
      get
      {
        return this.StringPropertyValue("firstname");
      }
      set
      {
        this.AddStringProperty("firstname", value);
      }
    }

    protected override void SetCrmIdProperty(Guid crmId)
    {
      // Writes the key only when it is missing or differs from crmId, so setting the same Guid
      // twice does not call AddKeyProperty again.
      if (!dicProperty.ContainsKey("systemuserid") || this.KeyPropertyValue("systemuserid") != crmId)
      {
        this.systemuserid = crmId;
      }
    }

    /// <summary>
    /// Aliases systemuserid so base code can reach the key without the attribute name.
    /// </summary>
    public override Guid PrimaryKeyGuidValue
    {
      get
      {
        return this.systemuserid;
      }
      set
      {
        this.systemuserid = value;
      }
    }

    /// <summary>
    /// Always "fullname"; assignments are ignored, so the primary field name cannot be changed per
    /// instance.
    /// </summary>
    public override string PrimaryFieldName
    {
      get
      {
        return "fullname";
      }
      set
      {/* do nothing here */}
    }

    /// <summary>
    /// Reads and writes fullname, so base code that sets the primary field value updates the same
    /// attribute the string constructors fill.
    /// </summary>
    public override string PrimaryFieldStringValue
    {
      get
      {
        return fullname;
      }
      set
      {
        this.fullname = value;
      }
    }

    #endregion

    /// <summary>
    /// systemuser.nickname
    /// </summary>
    [CrmDyn("systemuser")]
    public string nickname
    {
      get
      {
        return this.StringPropertyValue("nickname");
      }
      set
      {
        this.AddStringProperty("nickname", value);
      }
    }

    /// <summary> 
    /// systemuser.middlename 
    /// </summary> 
    [CrmDyn("systemuser")]
    public string middlename
    {
      get
      {
        return this.StringPropertyValue("middlename");
      }
      set
      {
        this.AddStringProperty("middlename", value);
      }
    }

    /// <summary>
    /// systemuser.businessunitid
    /// </summary>
    [CrmDyn("systemuser")]
    public Guid businessunitid
    {
      get
      {
        // The getter yields the Guid of the referenced record. The setter records the lookup with
        // target entity "businessunit", which the lookup needs along with the Guid.
        return LookupPropertyValue("businessunitid");
      }
      set
      {
        this.AddLookupProperty("businessunitid", "businessunit", value);
      }
    }
    /// <summary>
    /// Read-only helper, not marked CrmDyn. It returns string.Empty when no businessunitid property
    /// is held; otherwise it returns the name stored with the lookup by LookupPropertyName.
    /// </summary>
    public string businessunitName
    {
      get
      {
        if (this.ContainsKey("businessunitid"))
        {
          return LookupPropertyName("businessunitid");
        }
        else
          return string.Empty;
      }
    }
    /// <summary>
    /// systemuser.jobtitle
    /// </summary>
    [CrmDyn("systemuser")]
    public string jobtitle
    {
      get
      {
        return this.StringPropertyValue("jobtitle");
      }
      set
      {
        this.AddStringProperty("jobtitle", value);
      }
    }

    /// <summary>
    /// systemuser.mobilephone
    /// </summary>
    [CrmDyn("systemuser")]
    public string mobilephone
    {
      get
      {
        return this.StringPropertyValue("mobilephone");
      }
      set
      {
        this.AddStringProperty("mobilephone", value);
      }
    }

    /// <summary>
    /// systemuser.domainname
    /// </summary>
    [CrmDyn("systemuser")]
    public string domainname
    {
      get
      {
        return this.StringPropertyValue("domainname");
      }
      set
      {
        this.AddStringProperty("domainname", value);
      }
    }

    /// <summary>
    /// systemuser.accessmode
    /// </summary>
    [CrmDyn("systemuser")]
    public int accessmode
    {
      get
      {
        // Picklist attributes are carried as their int option value through the picklist helpers.
        return this.PicklistPropertyIntValue("accessmode");
      }
      set
      {
        this.AddPicklistProperty("accessmode", value);
      }
    }

    /// <summary>
    /// systemuser.internalemailaddress
    /// </summary>
    [CrmDyn("systemuser")]
    public string internalemailaddress
    {
      get
      {
        return this.StringPropertyValue("internalemailaddress");
      }
      set
      {
        this.AddStringProperty("internalemailaddress", value);
      }
    }

    /// <summary>
    /// systemuser.incomingemaildeliverymethod
    /// </summary>
    [CrmDyn("systemuser")]
    public int incomingemaildeliverymethod
    {
      get
      {
        return this.PicklistPropertyIntValue("incomingemaildeliverymethod");
      }
      set
      {
        this.AddPicklistProperty("incomingemaildeliverymethod", value);
      }
    }

    /// <summary>
    /// Forwards to Wrapper.Util with only the domain name; the three-argument
    /// FindSystemUserByDomainName below also passes the All flag.
    /// </summary>
    public static ADNDynSystemUser GetUserByDomainName(CRMWrapperBase Wrapper, string domainName)
    {
        return Wrapper.Util.FindSystemUserByDomainName(domainName);
    }
    /// <summary>
    /// systemuser.address1_addresstypecode
    /// </summary>
    [CrmDyn("systemuser")]
    public int address1_addresstypecode
    {
      get
      {
        return this.PicklistPropertyIntValue("address1_addresstypecode");
      }
      set
      {
        this.AddPicklistProperty("address1_addresstypecode", value);
      }
    }

    /// <summary>
    /// systemuser.address1_shippingmethodcode
    /// </summary>
    [CrmDyn("systemuser")]
    public int address1_shippingmethodcode
    {
      get
      {
        return this.PicklistPropertyIntValue("address1_shippingmethodcode");
      }
      set
      {
        this.AddPicklistProperty("address1_shippingmethodcode", value);
      }
    }	/// <summary>
    /// systemuser.address1_name
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_name
    {
      get
      {
        return this.StringPropertyValue("address1_name");
      }
      set
      {
        this.AddStringProperty("address1_name", value);
      }
    }

    /// <summary>
    /// systemuser.address1_telephone1
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_telephone1
    {
      get
      {
        return this.StringPropertyValue("address1_telephone1");
      }
      set
      {
        this.AddStringProperty("address1_telephone1", value);
      }
    }

    /// <summary>
    /// systemuser.address1_telephone2
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_telephone2
    {
      get
      {
        return this.StringPropertyValue("address1_telephone2");
      }
      set
      {
        this.AddStringProperty("address1_telephone2", value);
      }
    }

    /// <summary>
    /// systemuser.address1_telephone3
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_telephone3
    {
      get
      {
        return this.StringPropertyValue("address1_telephone3");
      }
      set
      {
        this.AddStringProperty("address1_telephone3", value);
      }
    }

    /// <summary>
    /// systemuser.address1_fax
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_fax
    {
      get
      {
        return this.StringPropertyValue("address1_fax");
      }
      set
      {
        this.AddStringProperty("address1_fax", value);
      }
    }

    /// <summary>
    /// systemuser.address1_line1
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_line1
    {
      get
      {
        return this.StringPropertyValue("address1_line1");
      }
      set
      {
        this.AddStringProperty("address1_line1", value);
      }
    }

    /// <summary>
    /// systemuser.address1_line2
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_line2
    {
      get
      {
        return this.StringPropertyValue("address1_line2");
      }
      set
      {
        this.AddStringProperty("address1_line2", value);
      }
    }

    /// <summary>
    /// systemuser.address1_line3
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_line3
    {
      get
      {
        return this.StringPropertyValue("address1_line3");
      }
      set
      {
        this.AddStringProperty("address1_line3", value);
      }
    }

    /// <summary>
    /// systemuser.address1_country
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_country
    {
      get
      {
        return this.StringPropertyValue("address1_country");
      }
      set
      {
        this.AddStringProperty("address1_country", value);
      }
    }

    /// <summary>
    /// systemuser.address1_county
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_county
    {
      get
      {
        return this.StringPropertyValue("address1_county");
      }
      set
      {
        this.AddStringProperty("address1_county", value);
      }
    }

    /// <summary>
    /// systemuser.address1_postalcode
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_postalcode
    {
      get
      {
        return this.StringPropertyValue("address1_postalcode");
      }
      set
      {
        this.AddStringProperty("address1_postalcode", value);
      }
    }

    /// <summary>
    /// systemuser.address1_city
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_city
    {
      get
      {
        return this.StringPropertyValue("address1_city");
      }
      set
      {
        this.AddStringProperty("address1_city", value);
      }
    }

    /// <summary>
    /// systemuser.address1_stateorprovince
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_stateorprovince
    {
      get
      {
        return this.StringPropertyValue("address1_stateorprovince");
      }
      set
      {
        this.AddStringProperty("address1_stateorprovince", value);
      }
    }

    /// <summary>
    /// systemuser.address1_upszone
    /// </summary>
    [CrmDyn("systemuser")]
    public string address1_upszone
    {
      get
      {
        return this.StringPropertyValue("address1_upszone");
      }
      set
      {
        this.AddStringProperty("address1_upszone", value);
      }
    }	/// <summary>
    /// systemuser.address1_longitude
    /// </summary>
    [CrmDyn("systemuser")]
    public double address1_longitude
    {
      get
      {
        // Coordinates are read as double through DoublePropertyValue but written through
        // AddFloatProperty.
        return this.DoublePropertyValue("address1_longitude");
      }
      set
      {
        this.AddFloatProperty("address1_longitude", value);
      }
    }

    /// <summary>
    /// systemuser.address1_latitude
    /// </summary>
    [CrmDyn("systemuser")]
    public double address1_latitude
    {
      get
      {
        return this.DoublePropertyValue("address1_latitude");
      }
      set
      {
        this.AddFloatProperty("address1_latitude", value);
      }
    }

    /// <summary>
    /// systemuser.address2_addresstypecode
    /// </summary>
    [CrmDyn("systemuser")]
    public int address2_addresstypecode
    {
      get
      {
        return this.PicklistPropertyIntValue("address2_addresstypecode");
      }
      set
      {
        this.AddPicklistProperty("address2_addresstypecode", value);
      }
    }

    /// <summary>
    /// systemuser.address2_shippingmethodcode
    /// </summary>
    [CrmDyn("systemuser")]
    public int address2_shippingmethodcode
    {
      get
      {
        return this.PicklistPropertyIntValue("address2_shippingmethodcode");
      }
      set
      {
        this.AddPicklistProperty("address2_shippingmethodcode", value);
      }
    }	/// <summary>
    /// systemuser.address2_name
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_name
    {
      get
      {
        return this.StringPropertyValue("address2_name");
      }
      set
      {
        this.AddStringProperty("address2_name", value);
      }
    }

    /// <summary>
    /// systemuser.address2_telephone1
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_telephone1
    {
      get
      {
        return this.StringPropertyValue("address2_telephone1");
      }
      set
      {
        this.AddStringProperty("address2_telephone1", value);
      }
    }

    /// <summary>
    /// systemuser.address2_telephone2
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_telephone2
    {
      get
      {
        return this.StringPropertyValue("address2_telephone2");
      }
      set
      {
        this.AddStringProperty("address2_telephone2", value);
      }
    }

    /// <summary>
    /// systemuser.address2_telephone3
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_telephone3
    {
      get
      {
        return this.StringPropertyValue("address2_telephone3");
      }
      set
      {
        this.AddStringProperty("address2_telephone3", value);
      }
    }

    /// <summary>
    /// systemuser.address2_fax
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_fax
    {
      get
      {
        return this.StringPropertyValue("address2_fax");
      }
      set
      {
        this.AddStringProperty("address2_fax", value);
      }
    }

    /// <summary>
    /// systemuser.address2_line1
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_line1
    {
      get
      {
        return this.StringPropertyValue("address2_line1");
      }
      set
      {
        this.AddStringProperty("address2_line1", value);
      }
    }

    /// <summary>
    /// systemuser.address2_line2
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_line2
    {
      get
      {
        return this.StringPropertyValue("address2_line2");
      }
      set
      {
        this.AddStringProperty("address2_line2", value);
      }
    }

    /// <summary>
    /// systemuser.address2_line3
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_line3
    {
      get
      {
        return this.StringPropertyValue("address2_line3");
      }
      set
      {
        this.AddStringProperty("address2_line3", value);
      }
    }

    /// <summary>
    /// systemuser.address2_country
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_country
    {
      get
      {
        return this.StringPropertyValue("address2_country");
      }
      set
      {
        this.AddStringProperty("address2_country", value);
      }
    }

    /// <summary>
    /// systemuser.address2_county
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_county
    {
      get
      {
        return this.StringPropertyValue("address2_county");
      }
      set
      {
        this.AddStringProperty("address2_county", value);
      }
    }

    /// <summary>
    /// systemuser.address2_postalcode
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_postalcode
    {
      get
      {
        return this.StringPropertyValue("address2_postalcode");
      }
      set
      {
        this.AddStringProperty("address2_postalcode", value);
      }
    }

    /// <summary>
    /// systemuser.address2_city
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_city
    {
      get
      {
        return this.StringPropertyValue("address2_city");
      }
      set
      {
        this.AddStringProperty("address2_city", value);
      }
    }

    /// <summary>
    /// systemuser.address2_stateorprovince
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_stateorprovince
    {
      get
      {
        return this.StringPropertyValue("address2_stateorprovince");
      }
      set
      {
        this.AddStringProperty("address2_stateorprovince", value);
      }
    }

    /// <summary>
    /// systemuser.address2_upszone
    /// </summary>
    [CrmDyn("systemuser")]
    public string address2_upszone
    {
      get
      {
        return this.StringPropertyValue("address2_upszone");
      }
      set
      {
        this.AddStringProperty("address2_upszone", value);
      }
    }	/// <summary>
    /// systemuser.address2_longitude
    /// </summary>
    [CrmDyn("systemuser")]
    public double address2_longitude
    {
      get
      {
        // Same double-read, float-write pairing as the first address's coordinates.
        return this.DoublePropertyValue("address2_longitude");
      }
      set
      {
        this.AddFloatProperty("address2_longitude", value);
      }
    }

    /// <summary>
    /// systemuser.address2_latitude
    /// </summary>
    [CrmDyn("systemuser")]
    public double address2_latitude
    {
      get
      {
        return this.DoublePropertyValue("address2_latitude");
      }
      set
      {
        this.AddFloatProperty("address2_latitude", value);
      }
    }

    #endregion


    /// <summary>
    /// Asks the wrapper whether the user identified by this instance's systemuserid holds
    /// role2Test. Entry and result are traced only when the CRMTrace switch is at Verbose, with the
    /// switch's Info text as category.
    /// </summary>
    public bool IsInCRMRole(string role2Test)
    {
      // Checking TraceVerbose first skips building the message when verbose tracing is off.
      if (CRMTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ADNDynSystemUser IsInCRMRole BEG role2Test: {0}.", role2Test), CRMTraceSwitch.Sw.Info);
      }
      // On test dans les roles CRM
      bool ok = this.wrapper.IsInCRMUserRoles(role2Test, this.systemuserid);
      if (CRMTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ADNDynSystemUser IsInCRMRole END role: {0}, ret: {1}", role2Test, ok), CRMTraceSwitch.Sw.Info);
      }
      return ok;
    }
    /// <summary>
    /// Returns true as soon as one entry of the semicolon-separated list matches. For "A; X;" where
    /// X equals Config.InternalAdminRole: "A" is tested through IsInCRMRole; if that fails, X is
    /// tested as Config.CRMAdminRole; the empty entry after the last semicolon is skipped.
    /// </summary>
    public bool IsUserInRoles(string roles)
    {
      // Null or empty input gives false at once, before any config read or trace.
      if(String.IsNullOrEmpty(roles))
      {
        return false;
      }
      
      bool ok = false;
      // strings de référence
      string AlluserRole = Config.InternallAllUsersRole;
      // Role names are read from Config on every call. The == comparisons below are ordinal and
      // case-sensitive.
      string CrmAdminRole = Config.CRMAdminRole;
            string internalAdminRole = Config.InternalAdminRole;
      // moteur de test
      string[] listRolesTest = roles.Split(';');
      string role2Test;
      // The loop breaks on the first match, so later entries cause no further CRM role queries.
      foreach (string roleString in listRolesTest)
      {
        // Trimming makes "A; B" test "B" rather than " B".
        role2Test = roleString.Trim();
        // On vire une ogue de fin en trop
                if (String.IsNullOrEmpty(role2Test)) continue;

                // Admin optimisation
                if (role2Test == internalAdminRole)
                    role2Test = CrmAdminRole;
                // Roles optimisation
        if (role2Test == AlluserRole || IsInCRMRole(role2Test))
        {
          ok = true;
          break;
        }
      }
      // The end trace reports the whole list and the final result; each CRM query is traced
      // separately inside IsInCRMRole.
      if (CRMTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ADNDynSystemUser IsUserInroles END roles: '{0}', ret: {1}", roles, ok), CRMTraceSwitch.Sw.Info);
      }
      return ok;
    }

    #region static
    /// <summary>
    /// Forwards to Wrapper.Util with a local copy of created and writes it back only after the call
    /// returns. If the call throws, the caller's flag keeps its earlier value.
    /// </summary>
    public static ADNDynSystemUser FindSystemUserByFirstLastName(CRMWrapperBase Wrapper, string firstName, String lastName, bool CreateIfNotFound, ref bool created)
    {
      bool cr = created;
      ADNDynSystemUser toRet = Wrapper.Util.FindSystemUserByFirstLastName(firstName, lastName, CreateIfNotFound, ref cr);
      created = cr;
      return toRet;
    }
    /// <summary>
    /// Same copy-and-write-back handling of created as the first/last name finder, with a single
    /// full name instead.
    /// </summary>
    public static ADNDynSystemUser FindSystemUserByName(CRMWrapperBase Wrapper, string fullName, bool CreateIfNotFound, ref bool created)
    {
      bool cr = created;
      ADNDynSystemUser toRet = Wrapper.Util.FindSystemUserByName(fullName, CreateIfNotFound, ref cr);
      created = cr;
      return toRet;
    }
    
    /// <summary>
    /// Forwards the domain name and the All flag unchanged to Wrapper.Util.
    /// </summary>
    public static ADNDynSystemUser FindSystemUserByDomainName(CRMWrapperBase Wrapper, string domainName, bool All)
    {
      return Wrapper.Util.FindSystemUserByDomainName(domainName, All);
    }

    #endregion
    #region Factor class
    /// <summary>
    /// Nested factory for "systemuser"; each Build overload forwards to the matching
    /// ADNDynSystemUser constructor.
    /// </summary>
    protected class Ftor : DynEntity.DFactor
    {
      public Ftor()
        : base("systemuser")
      {
      }

      #region IFactory Membres

      public override Type DynType
      {
        get
        {
          return typeof(ADNDynSystemUser);
        }
      }

      public override string DynTypename
      {
        get { return "systemuser"; }
      }

      public override DynEntity Build()
      {
        return new ADNDynSystemUser();
      }


      /// <summary>
      /// As with import jobs, a null column set is passed when building from an existing record.
      /// </summary>
      public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
      {
        return new ADNDynSystemUser(w, dEntity, wproperties, null);
      }

      /// <summary>
      /// Goes through the string constructor, so the value ends up in fullname.
      /// </summary>
      public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
      {
        return new ADNDynSystemUser(w, PrimaryFieldValue);
      }

      public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
      {
        return new ADNDynSystemUser(w, PrimaryKeyValue);
      }



      #endregion

    }
    #endregion



  }
}
