using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Description of DynEntity.
	/// </summary>
	public class DynEntity : CustomTypeDescriptor
	{
		/// <summary>
    /// local LocalPropertyDescriptor sub class
		/// </summary>
		public class LocalPropertyDescriptor: PropertyDescriptor
		{
			private Type _valueType;
			
      public LocalPropertyDescriptor(String name, 
																						Type valueType) : base(name, new Attribute[0]) 
			{
				_valueType=valueType;
			}
			
      public override bool CanResetValue(Object component) 
			{
				return(false);
			}
			
      public override Object GetValue(Object component) 
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
										"[V]DynEntity LocalPropertyDescriptor.GetValue BEG ((DynEntity)component)={0} "+
										"name=[{1}] valuetype:[{2}]",((DynEntity)component).SchemaName,this.Name,_valueType),
					CRMDynTraceSwitch.Sw.Info);

				Object val=null;
				
				try 
				{
					// Values are looked up by descriptor name in the entity's dictionary, and the
					// wrapper reads them. A missing key gives String.Empty for string-typed
					// descriptors and null for any other type, so value-type columns show as empty
					// rather than as a default number.
					if(((DynEntity)component).dicProperty.ContainsKey(this.Name)) 
					{
						InternalProperty p = 
							((DynEntity)component).dicProperty[this.Name];
					
						val = ((DynEntity)component).wrapper.GetPropertyValue(p);
					} 
					else 
					{
						if(_valueType == typeof(String)) val=String.Empty;
					}
				} 
				catch(Exception gpvex)
				{
					string mss=String.Format("[V]DynEntity LocalPropertyDescriptor.GetValue name=[{0}] valuetype:[{1}] ex: {2}",
						this.Name,_valueType,gpvex);
					
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(mss,
																CRMDynTraceSwitch.Sw.Info);
					// Any failure while reading is rethrown as CRMWrapperException. The original
					// exception is kept as the inner exception, and the descriptor name and type
					// are in the message.
					throw new CRMWrapperException(mss,gpvex);
				}
				
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity LocalPropertyDescriptor.GetValue name: {0}, valuetype: {1}, Value: {2}",
					this.Name,_valueType,val)
					,CRMDynTraceSwitch.Sw.Info);
				
				return val;
			}
			
      public override void ResetValue(Object component) 
			{
				throw new NotSupportedException();
			}
			
      public override void SetValue(Object component, 
																	  Object value) 
			{
				throw new NotSupportedException();
			}
			
      public override bool ShouldSerializeValue(Object component) 
			{
				return(false);
			}
			
      public override Type ComponentType 
			{
				get { return typeof(DynEntity); }
			}
			
			/// <summary>
			/// These descriptors are read-only. SetValue and ResetValue throw, so binding can
			/// display values but not write them back.
			/// </summary>
			public override bool IsReadOnly
			{
				get { return true; }
			}
			
      public override Type PropertyType 
			{
				get { return _valueType; }
			}
		}

		/// <summary>
		/// abstract factory class DFactor
		/// </summary>
		protected abstract class DFactor 
		{
			/// <summary>
			///abstract  DynType property define
			/// </summary>
			public abstract Type DynType { get; }
			/// <summary>
			/// abstract DynTypename property define
			/// </summary>
			public abstract String DynTypename { get; }
			/// <summary>
			/// The value is stored here, but registration and lookups use the key in DynTypes.
			/// </summary>
			private String entityName;
			
			public abstract DynEntity Build();
			public abstract DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity,PropertyDescriptorCollection wproperties);
			public abstract DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue);
			public abstract DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue);
			
			/// <summary>
			/// sole Ctor
			/// </summary>
			/// <param name="nm"></param>
			public DFactor(String nm) 
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DFactor Ctor BEG entityName: {0}, DynType: {1}.",nm,DynType.Name)
					,CRMDynTraceSwitch.Sw.Info);
					
					entityName=nm;
				// Add would throw on a duplicate key, so existing names are overwritten through
				// the indexer instead.
				bool exists=DynTypes.ContainsKey(nm);
				if(!exists)
				{
					DynTypes.Add(nm,this);
				}
				else
				{
					DynTypes[nm] = this;
				}
				
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DFactor Ctor END entityName: {0}, {1}.",nm,exists?"changed":"added")
					,CRMDynTraceSwitch.Sw.Info);
			}
		}
		//////////////////////////////////////////////////////////////////////////////////
		// properties
		public virtual DynDevVersion ADNDynVersion	{ 	get 	{		return _ADNDynVersion;		}	}
		/// <summary>
		/// virtual property ADNTypeCode
		/// </summary>
		/// <value></value>
		public virtual TELVELORTypeCodes ADNTypeCode
		{
			get 
			{
				return TELVELORTypeCodes.unknown;
			}
		}
		/// <summary>
		/// Each instance reports the version set here unless a subclass replaces the field or
		/// overrides ADNDynVersion.
		/// </summary>
		protected DynDevVersion _ADNDynVersion=new DynDevVersion() 
					{Major=1,Minor=0,Comment="First Entity Version 01/01/2010"};
		
		/// <summary>
		/// ADNCreationDate DateTime property (read only)
    /// MUST NOT ever be overriden
		/// </summary>
		/// <value></value>
		public DateTime ADNCreationDate 
		{
			get 
			{
				return _ADNCreationDate;
			}
		}
		/// <summary>
		/// Taken in UTC when the object is built, not when the record was created in CRM.
		/// </summary>
		private DateTime _ADNCreationDate=DateTime.UtcNow;
		
    // private member to hold key value pairs
		private DicProperties _dicProperty = new DicProperties();

  	/// <summary>
		/// dicProperty DicProperties property (read only)
		/// </summary>
		public DicProperties dicProperty
		{
			get 
			{
				return _dicProperty;
			}
		}
    /// <summary>
    /// Returns a collection of the dictionary keys.
    /// </summary>
    public SortedDictionary<string, InternalProperty>.KeyCollection Keys
    {
      get 
			{ 
				return _dicProperty.Keys; 
			}
    }
  
    /// <summary>
    /// Returns a collection of the dictionary values.
    /// </summary>
    public SortedDictionary<string, InternalProperty>.ValueCollection Values
    {
      get 
			{ 
				return _dicProperty.Values;
			}
    }
    /// <summary>
    /// Returns the number of items in the dictionary.
    /// </summary>
    public int Count
    {
      get 
			{ 
				return _dicProperty.Count; 
			}
    }
    /// <summary>
    /// Get/set value for the dictionary.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public InternalProperty this[string key]
    {
      get 
			{ 
				if (dicProperty.ContainsKey(key))
				{
					return dicProperty[key]; 
				}
				else
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity this[{0}] not found",key),CRMDynTraceSwitch.Sw.Info);
					// A missing key gives null, not an exception.
					return null;
				}
			}
      set 
			{ 
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity this[{0}] set to [{1}]",key,value),CRMDynTraceSwitch.Sw.Info);
				// Replaces any existing entry for the key and adds it if absent. Assigning null
				// stores null.
				dicProperty[key] = value; 
			}
    }
		
		/// <summary>
		/// true when a reset wrapper handler is attached
		/// </summary>
		/// <value></value>
		public bool IsResetWrapperhandled
		{
			get { return ResetWrapperEvent != null; }
		}
    // CRMWrapperBase wrapper
		private CRMWrapperBase _wrapper = null;
		
		/// <summary>
		/// CRMWrapperBase wrapper property
		/// </summary>
		public CRMWrapperBase wrapper
		{
			get 
			{ 
				// Every read of the wrapper first raises ResetWrapperEvent. A handler can then
				// swap in a current wrapper through SetWrapper before it is returned. Keep this
				// order, and be aware that a handler which reads this.wrapper will raise the event
				// again.
				OnResetWrapperEvent();
				return _wrapper;
			}
		}

		private Guid _id = Guid.Empty;
		/// <summary>
		/// EntityID Guid property
		/// </summary>
		public Guid EntityID
		{
			get { return _id; }
			set
			{
				// The field and the key property are kept in step. A subclass that overrides
				// SetCrmIdProperty must keep that true, because PrimaryKeyGuidValue reads the
				// property and not this field.
				_id = value;
				this.SetCrmIdProperty(_id);
			}
		}
		
		/// <summary>
		/// virtual boolean
		/// </summary>
		/// <value></value>
		public virtual bool CanCreate
		{
			get 
			{
				return true;
			}
		}
		/// <summary>
		/// check if this Entity has a primaryField
		/// </summary>
		/// <value>Guid</value>
		public virtual bool HasPrimaryField
		{
			get
			{
				return !String.IsNullOrEmpty(PrimaryFieldName);
			}
		}
		
		protected string _PrimaryFieldName=string.Empty;
		/// <summary>
		/// virtual property PrimaryFieldName
		/// </summary>
		/// <value></value>
		public virtual string PrimaryFieldName
		{
			get 
			{
				// An empty name is treated as not loaded yet. An entity whose metadata really has
				// no primary field asks the metadata on every read.
				if(string.IsNullOrEmpty(_PrimaryFieldName))
				{
					_PrimaryFieldName = wrapper.Util.ExtractPrimaryFieldName(EntityMData);
				}
				return _PrimaryFieldName;
			}
			set 
			{
				// null is ignored, so the cached name cannot be cleared through this setter.
				// Assigning an empty string makes the next read query the metadata again.
				if(value!=null)
				{
					_PrimaryFieldName=value;
				}
			}
		}
		/// <summary>
		/// check if the DYnEntity has a primary Key wrapper
		/// </summary>
		/// <value></value>
		public virtual bool HasPrimaryKey
		{
			get 
			{
				return !String.IsNullOrEmpty(PrimaryKeyName);
			}
		}
		
		protected string _PrimaryKeyName=string.Empty;
		/// <summary>
		/// virtual property PrimaryKeyName
		/// </summary>
		/// <value></value>
		public virtual string PrimaryKeyName
		{
			get 
			{
				if(string.IsNullOrEmpty(_PrimaryKeyName))
				{
					_PrimaryKeyName = wrapper.Util.ExtractPrimaryKeyName(EntityMData);
				}
				return _PrimaryKeyName;
			}
			set 
			{
				if(value!=null)
				{
					_PrimaryKeyName=value;
				}
			}
		}

    
		protected string _SchemaName=string.Empty;
    /// <summary>
    /// virtual property SchemaName
    /// </summary>
    /// <value></value>
		public virtual string SchemaName
		{
      get 
      {
        if(string.IsNullOrEmpty(_SchemaName))
        {
          _SchemaName = wrapper.Util.ExtractSchemaName(EntityMData);
        }
        return _SchemaName;
      }
      set 
      {
        if(value!=null)
        {
          _SchemaName=value;
        }
      }
		}
		

    protected string _DisplayName=string.Empty;
    /// <summary>
    /// virtual property DisplayName
    /// </summary>
    /// <value></value>
		public virtual string DisplayName
		{
      get 
      {
        if(string.IsNullOrEmpty(_DisplayName))
        {
          _DisplayName = wrapper.Util.ExtractDisplayName(EntityMData);
        }
        return _DisplayName;
      }
      set 
      {
        if(value!=null)
        {
          _DisplayName=value;
        }
      }
		}
    
    private string _DisplayCollectionName=string.Empty;
    /// <summary>
    /// DisplayCollectionName string property
    /// </summary>
    public string DisplayCollectionName
    {
      get 
      {
        if(string.IsNullOrEmpty(_DisplayCollectionName))
        {
          _DisplayCollectionName = 
						wrapper.Util.ExtractDisplayCollectionName(EntityMData);
        }
        return _DisplayCollectionName;
      }
      set 
      {
        if(value!=null)
        {
          _DisplayCollectionName=value;
        }
      }
    }
    
    private string _MetaDataEntityDescription=string.Empty;
    /// <summary>
    /// MetaDataEntityDescription string property
    /// </summary>
    public string MetaDataEntityDescription
    {
      get 
      {
        if(string.IsNullOrEmpty(_MetaDataEntityDescription))
        {
          _MetaDataEntityDescription =
            wrapper.Util.ExtractDescription(EntityMData);
        }
        return _MetaDataEntityDescription;
      }
      set 
      {
        if(value!=null)
        {
          _MetaDataEntityDescription=value;
        }
      }
    }

    public string DBAllUser=ZenreNo.Settings.Config.InternallAllUsersRole;
    /// <summary>
    /// The same role names with a trailing semicolon, ready to be joined into role lists that use
    /// ";" as the separator.
    /// </summary>
    public string DBAllUser2=ZenreNo.Settings.Config.InternallAllUsersRole+";";
    public string CRMAdmin=ZenreNo.Settings.Config.CRMAdminRole;
    public string DBAdmin=ZenreNo.Settings.Config.InternalAdminRole;
    public string DBAdmin2=ZenreNo.Settings.Config.InternalAdminRole+";";

    protected int _ObjectTypeCode=0;
    /// <summary>
    /// virtual ObjectTypeCode property
    /// </summary>
    /// <value></value>
		public virtual int ObjectTypeCode
		{
			get 
			{
        // 0 means not loaded yet. Any real type code is nonzero, so once loaded the metadata is
        // not read again.
        if (_ObjectTypeCode==0)
        {
				_ObjectTypeCode = wrapper.Util.ExtractObjectTypeCode(EntityMData);
        }
        return _ObjectTypeCode;
			}
			set 
			{
				_ObjectTypeCode=value;
			}
		}
		
    /// <summary>
    /// virtual PrimaryFieldStringValue string property
    /// </summary>
    /// <value></value>
		public virtual string PrimaryFieldStringValue
		{
      get 
      {
        // let filter out wrong setting of those Entities that haven't one
        // use HasPrimaryField to check before using this property.
        if(HasPrimaryField)
        {
					return this.StringPropertyValue(this.PrimaryFieldName);
        }
        else
        {
          // if none return empty string
          return String.Empty;
        }
      }
      set 
      {
        // let filter out wrong setting of those Entities that haven't one
        // test before setting the value
        if(HasPrimaryField)
        {
					AddStringProperty(this.PrimaryFieldName,value);
        }
        else
        {
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						"[E]DynEntity PrimaryFieldStringValue SET PrimaryFieldName empty."
						,CRMDynTraceSwitch.Sw.Info);
					throw new ArgumentException(
						"[E]DynEntity PrimaryFieldStringValue SET PrimaryFieldName empty.");
        }
      }
		}
    /// <summary>
    /// virtual PrimaryKeyGuidValue Guid property
    /// </summary>
    /// <value></value>
		public virtual Guid PrimaryKeyGuidValue
		{
      get 
      {
        // let filter out wrong setting of those Entities that haven't one
        // use HasPrimaryKey to check before using this property.
        if(HasPrimaryKey && 
					this.dicProperty.ContainsKey(this.PrimaryKeyName))
        {
					return this.KeyPropertyValue(this.PrimaryKeyName);
        }
        else
        {
          // if none return empty Guid
          return Guid.Empty;
        }
      }
      set 
      {
        // let filter out wrong setting of those Entities that haven't one
        // test before setting the value
        if(HasPrimaryKey)
        {
					this.AddKeyProperty(this.PrimaryKeyName,value);
        }
        else
        {
          if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						"[E]DynEntity PrimaryKeyGuidValue SET PrimaryKeyName empty."
						,CRMDynTraceSwitch.Sw.Info);
					throw new ArgumentException(
						"[E]DynEntity PrimaryKeyGuidValue SET PrimaryKeyName empty.");
        }
      }
		}
    /// <summary>
    /// name string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public virtual string name
    {
      get 
      {
        return this.StringPropertyValue("name");
      }
      set 
      {
        AddStringProperty("name",value);
      }
    }
    /// <summary>
    /// adn_name string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public virtual string adn_name
    {
      get 
      {
        return this.StringPropertyValue("adn_name");
      }
      set 
      {
        AddStringProperty("adn_name",value);
      }
    }
    /// <summary>
    /// fullname string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public string fullname
    {
      get 
      {
        return this.StringPropertyValue("fullname");
      }
      set 
      {
	      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity SET fullname, SchemaName [{0}], fullname value: [{1}]",SchemaName, value),
          CRMDynTraceSwitch.Sw.Info);
        AddStringProperty("fullname",value);
      }
    }
    /// <summary>
    /// importsequencenumber int property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>int value of attribute or -1</returns>
    [CrmDyn("all")]
    public int importsequencenumber
    {
      get 
      {
        // check the overridden value
        if(this.ContainsKey("importsequencenumber"))  
        {
          return this.NumberPropertyValue("importsequencenumber");
        }
        else
        {
          return -1;
        }
      }
      set 
      {
        AddNumberProperty("importsequencenumber",value);
      }
    }
    /// <summary>
    /// overriddencreatedon DateTime property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public string overriddencreatedon
    {
      get 
      {
        // check the owner value
        if(this.ContainsKey("overriddencreatedon"))  
        {
          return DateTimePropertyValue("overriddencreatedon");
        }
        else
        {
          return string.Empty;
        }
      }
    }
		
    /// <summary>
    /// virtual ownerid Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty Guid</returns>
    [CrmDyn("all")]
    public virtual Guid ownerid
    {
      get 
      {
        // check the owner value
        if(this.ContainsKey("ownerid"))  
        {
          return this.OwnerPropertyValue("ownerid");
        }
        else
        {
          return Guid.Empty;
        }
      }
      set 
      {
				// The owner type is fixed to "systemuser", so a team or other owner cannot be set
				// through this property.
				AddOwnerProperty("ownerid","systemuser",value);
      }
    }

    /// <summary>
    /// ownername string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string ownerName 
		{
			get 
			{
        // check the owner value
        if(this.ContainsKey("ownerid"))  
        {
          return this.OwnerPropertyName("ownerid");
        }
        else
        {
          return string.Empty;
        }
			}
		}
    
		/// <summary>
    /// ownerType string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string ownerType 
		{
			get 
			{
        // check the owner value
        if(this.ContainsKey("ownerid"))  
        {
          return this.OwnerPropertyType("ownerid");
        }
        else
        {
          return string.Empty;
        }
			}
		}
    /// <summary>
    /// virtual organizationid Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty Guid</returns>
    [CrmDyn("all")]
    public virtual Guid organizationid
    {
      get 
      {
        // check the organizationid value
        if(this.ContainsKey("organizationid"))  
        {
          return LookupPropertyValue("organizationid");
        }
        return Guid.Empty;
      }
    }
    /// <summary>
    /// virtual organizationName string property
    /// </summary>
    /// <returns>name or empty string</returns>
		public virtual string organizationName
		{
      get 
      {
        if(this.ContainsKey("organizationid"))  
        {
          return LookupPropertyName("organizationid");
        }
        else
        {
          return string.Empty;
        }
      }
		}
    /// <summary>
    /// utcconversiontimezonecode int property
    /// </summary>
    /// <returns></returns>
		public int utcconversiontimezonecode 
		{
			get 
			{
				return NumberPropertyValue("utcconversiontimezonecode");
			}
		}

    /// <summary>
    /// versionnumber string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public string versionnumber
    {
      get 
      {
        return this.StringPropertyValue("versionnumber");
      }
    }
    //read only props
    /// <summary>
    /// createdon string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>string value (in crmtime) of attribute or empty string</returns>
    [CrmDyn("all")]
    public string createdon
    {
      get 
      {
        // Returned as the wrapper's string form of the date; the typed values are in the UTC and
        // Local properties below.
        return DateTimePropertyValue("createdon");
      }
    }
    /// <summary>
    /// createdonUTCDate pproperty
		/// Date of creation as UTC time
    /// </summary>
		public DateTime createdonUTCDate
		{
			get
			{
				// false keeps the CRM value in UTC; the local variant below asks the wrapper to
				// convert to user time.
				return DateTimePropertyDate("createdon",false);
			}
		}
    /// <summary>
    /// createdonLocalDate pproperty
		/// Date of creation as user time
    /// </summary>
		public DateTime createdonLocalDate
		{
			get
			{
				return DateTimePropertyDate("createdon",true);
			}
		}
    /// <summary>
    /// createdby Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public Guid createdby
    {
      get 
      {
        return this.LookupPropertyValue("createdby");
      }
    }
    /// <summary>
    /// createdbyName string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string createdbyName
		{
      get 
      {
        return this.LookupPropertyName("createdby");
      }
		}
    /// <summary>
    /// createdbyYomiName string property
    /// CrmDyn("constraintbasedgroup") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("constraintbasedgroup")]
    public string createdbyYomiName
    {
      get 
      {
        return this.LookupPropertyName("createdby");
      }
    }
    /// <summary>
    /// createdonbehalfby Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public Guid createdonbehalfby
    {
      get 
      {
        return this.LookupPropertyValue("createdonbehalfby");
      }
    }
    /// <summary>
    /// createdonbehalfbyName string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string createdonbehalfbyName
		{
      get 
      {
        return this.LookupPropertyName("createdonbehalfby");
      }
		}
    /// <summary>
    /// modifiedon string property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public string modifiedon
    {
      get 
      {
        return DateTimePropertyValue("modifiedon");
      }
    }
    /// <summary>
    /// modifiedonUTCDate pproperty
		/// Date of modifiedon as UTC time
    /// </summary>
		public DateTime modifiedonUTCDate
		{
			get
			{
				return DateTimePropertyDate("modifiedon",false);
			}
		}
    /// <summary>
    /// modifiedonLocalDate pproperty
		/// Date of modifiedon as user time
    /// </summary>
		public DateTime modifiedonLocalDate
		{
			get
			{
				return DateTimePropertyDate("modifiedon",true);
			}
		}
    /// <summary>
    /// modifiedby Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
    public Guid modifiedby
    {
      get 
      {
        return LookupPropertyValue("modifiedby");
      }
    }
    /// <summary>
    /// modifiedbyName string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string modifiedbyName
		{
      get 
      {
        return LookupPropertyName("modifiedby");
      }
		}
    /// <summary>
    /// modifiedbyYomiName string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string modifiedbyYomiName
		{
			get 
			{
        return this.LookupPropertyName("modifiedby");
			}
		}
    /// <summary>
    /// modifiedonbehalfby Guid property
    /// CrmDyn("all") attribute
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
    [CrmDyn("all")]
		public Guid modifiedonbehalfby
		{
			get 
			{
				return this.LookupPropertyValue("modifiedonbehalfby");
			}
    }
    /// <summary>
    /// modifiedonbehalfbyName string property
    /// </summary>
    /// <returns>value of attribute or empty string</returns>
		public string modifiedonbehalfbyName
		{
			get 
			{
				return this.LookupPropertyName("modifiedonbehalfby");
			}
		}

    /// <summary>
    /// workflowsuspended property
    /// CrmDyn("all") attribute
    /// </summary>
    [CrmDyn("all")]
    public bool workflowsuspended
    {
      get 
      {
        return BooleanPropertyValue("workflowsuspended");
      }
      set 
      {
        AddBooleanProperty("workflowsuspended",value);
      }
    }

		// Status and State are almost the same thing
    /// <summary>
    /// statuscode int property
    /// CrmDyn("all") attribute
    /// </summary>
    [CrmDyn("all")]
    public int statuscode
    {
      get 
      {
        return StatusPropertyIntValue("statuscode");
      }
      set 
      {
        AddStatusProperty("statuscode",value);
      }
    }
    /// <summary>
    /// statuscodeName string property
    /// </summary>
    public string statuscodeName
    {
      get 
      {
        return StatusPropertyNameValue("statuscode");
      }
    }
    /// <summary>
    /// virtual statecode string property
    /// CrmDyn("all") attribute
    /// </summary>
    [CrmDyn("all")]
    public virtual string statecode
    {
      get 
      {
        return StatePropertyValue("statecode");
      }
      set 
      {
        AddStateProperty("statecode",value);
      }
    }
    
		/// <summary>
    /// deletionstatecode int property
    /// CrmDyn("all") attribute
    /// </summary>
    [CrmDyn("all")]
    public int deletionstatecode
    {
      get 
      {
				return NumberPropertyValue("deletionstatecode");
      }
      set 
      {
        AddNumberProperty("deletionstatecode",value);
      }
    }

    /// <summary>
    /// static PropertyDescriptorCollection Factory
    /// </summary>
    public static PropertyDescriptorCollection CreatePropertyDescriptorFromAttributes(Type ADNDynType)
    {
	      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture, 
          "[V]CRMWrapper3 CreatePropertyDescriptorFromAttributes BEG Type: {0}."
          ,ADNDynType),CRMDynTraceSwitch.Sw.Info);

 			LocalPropertyDescriptor[] props=null;
			
			// Names are kept sorted, so the descriptors come out in name order whatever order
			// reflection returns them in. Add throws ArgumentException if two public properties
			// share a name, for example one hidden with "new".
			SortedList<String,Type> sList=new SortedList<string,Type>();
      // Only public instance properties are considered. Static and non-public ones never become
      // descriptors, even if they carry the attribute.
      PropertyInfo[] pList = ADNDynType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        
			foreach(PropertyInfo pi in pList)
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture, 
					"[V]CRMWrapper3 CreatePropertyDescriptorFromAttributes Property Name: {0}."
					,pi.Name),CRMDynTraceSwitch.Sw.Info);
				
				Attribute[] pflist=Attribute.GetCustomAttributes(pi);
				
				foreach(Attribute pfi in pflist)
				{
					// The type must match exactly, so attributes derived from CrmDynAttribute do
					// not count. Only the first matching attribute on a property is used; the
					// Entity value is traced and otherwise ignored.
					if(pfi.GetType()==typeof(CrmDynAttribute))
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture, 
							"[V]CRMWrapper3 CreatePropertyDescriptorFromAttributes Property Name: {0}, Entity: {1}, Type: {2}."
							,pi.Name,((CrmDynAttribute)pfi).Entity,pi.PropertyType)	
							,CRMDynTraceSwitch.Sw.Info);
						
						sList.Add(pi.Name,pi.PropertyType);
						break;
					}
				}
			}
				
			props=new LocalPropertyDescriptor[sList.Count];
			int i = 0;
			foreach(KeyValuePair<String,Type> kvp in sList)
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture, 
						"[V]CRMWrapper3 CreatePropertyDescriptorCollection Attribute  i={0}, Name: {1}, Type: {2}."
						,i,kvp.Key,kvp.Value)	
						,CRMDynTraceSwitch.Sw.Info);
				props[i++]=new LocalPropertyDescriptor(kvp.Key,kvp.Value);
			}
			
	      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture, 
          "[V]CRMWrapper3 CreatePropertyDescriptorFromAttributes END Type: {0}, count: {1}."
          ,ADNDynType,i),CRMDynTraceSwitch.Sw.Info);
        
			return new PropertyDescriptorCollection(props);
    }
    
		/// <summary>
    /// get the entity metadata from local cache
    /// </summary>
    public EntityInternalMetadata EntityMData
		{
			get 
			{
				// lazy instantiation
				if(_entityMData == null)
				{
          // Metadata is fetched once, with all items, the first time it is needed, and cached on
          // the instance. It is looked up by SchemaName, so the schema must be set before anything
          // reads metadata.
          _entityMData = wrapper.adminRetrieveEntityMetadata(this.SchemaName,EntityInternalItems.All);
				}
				
				return _entityMData;
			}
			set 
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity EntityMData SET SchemaName: {0}",SchemaName),CRMDynTraceSwitch.Sw.Info);
				
				_entityMData = value;
			}
		}

    // internal member to hold entity metadata from wrapper, created once!
		private EntityInternalMetadata _entityMData;

		/// <summary>
		/// get the property descriptor collection from local cache or the schema
		/// </summary>
    public PropertyDescriptorCollection PropertyDescriptorCollection
		{
			get 
			{
				// The cached descriptors are rebuilt when there are none yet, or when the
				// dictionary now holds more properties than there are descriptors. If properties
				// are removed, or swapped for others while the count stays the same, the old
				// collection is kept.
				if(_propertyDescriptors==null 
					|| dicProperty.Count>_propertyDescriptors.Count)
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
										"[V]DynEntity PropertyDescriptorCollection Get BEG SchemaName: {0}, "+
										"dicProperty.Count: {1}",
										SchemaName,dicProperty.Count),
						CRMDynTraceSwitch.Sw.Info);

					// The last argument is true only when the dictionary already holds values.
					// With an empty entity it is false, so the wrapper is not asked to build from
					// present values.
					_propertyDescriptors = 
						wrapper.CreatePropertyDescriptorCollection(EntityMData,
																						dicProperty,dicProperty.Count>0);
				}
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity PropertyDescriptorCollection Get END SchemaName: {0}, dicProperty.Count: {1},_propertyDescriptors.Count: {2}",
					SchemaName,dicProperty.Count,_propertyDescriptors.Count)
					,CRMDynTraceSwitch.Sw.Info);
				return _propertyDescriptors;
			}
			set 
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity PropertyDescriptorCollection SET SchemaName: {0}, dicProperty.Count: {1},_propertyDescriptors.Count: {2}",
          SchemaName,dicProperty.Count,value==null?0:value.Count)
          ,CRMDynTraceSwitch.Sw.Info);
				_propertyDescriptors = value;
			}
		}

    // internal member to hold pproperty descriptor collection from local cache or schema
		private PropertyDescriptorCollection  _propertyDescriptors;
    
		// methods
    #region public overrides methods of the CustomTypeDescriptor overrides
    /// <summary>
    /// overriden GetPropertyOwner allows reflection
    /// </summary>
    /// <param name="pd"></param>
    /// <returns>the owner of the property descriptor</returns>
		public override object GetPropertyOwner(PropertyDescriptor pd) 
		{
			// All descriptors report this entity as their owner, so the descriptors read values
			// from it.
			return  this;
		}

    /// <summary>
    /// overriden GetProperties returns real properties collection
    /// </summary>
    /// <param name="attributes"></param>
    /// <returns>property decriptors</returns>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) 
		{
			// The attribute filter is ignored and the full collection is always returned.
			return PropertyDescriptorCollection;
		}

    /// <summary>
    /// overriden GetProperties returns real properties collection
    /// </summary>
    /// <returns>property decriptors</returns>
    public override PropertyDescriptorCollection GetProperties()
    {
			return PropertyDescriptorCollection;
    }
    #endregion

		/// <summary>
		/// Check if this entity has an Owner Property
		/// </summary>
		/// <value></value>
    public virtual bool HasOwnerProperty
		{
			get { return true; }
		}
    /// <summary>
    /// Check if this entity has a Owninguser Property
    /// </summary>
    /// <value></value>
    public virtual bool HasOwninguser
    {
      get { return false; }
    }
    /// <summary>
    /// Check if this entity has a Owningbusinessunit Property
    /// </summary>
    /// <value></value>
    public virtual bool HasBusinessUnitProperty
    {
      get { return false; }
    }
    /// <summary>
    /// Check if this entity has a Owningbusinessunit Property
    /// </summary>
    /// <value></value>
    public virtual bool HasOwningBusinessUnitProperty
    {
      get { return false; }
    }
		/// <summary>
		///  for Owninguser Property 
		/// </summary>
		/// <value></value>
    public virtual bool OwningbusinessunitAsUniqueIdentifier
		{
			get { return false; }
		}
		// Cache utilities
		/// <summary>
		/// GetCackeKey static wrapper function
		/// </summary>
		/// <param name="entName"></param>
		/// <param name="CrmId"></param>
		/// <param name="wrapper"></param>
		/// <returns></returns>
		public static string GetCackeKey(string entName, Guid CrmId,CRMWrapperBase wrapper)
		{
			// The key combines entity name, id, CRM version and organisation. The same record seen
			// through wrappers for different organisations or versions is therefore cached
			// separately. Example: entity "account", an id, version 4 and organisation "Org1" give
			// "account_<id>_4_Org1".
			string key=string.Format("{0}_{1}_{2}_{3}",entName,CrmId,wrapper.CrmVersion,wrapper.OrganizationName);
			if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity GetCackeKey CALLED result: '{0}'.",key),
			                                                     CRMDynCacheTrace.Sw.Info);
			return key;
		}
		/// <summary>
		/// isInCache Check function
		/// </summary>
		/// <returns></returns>
		public bool isInCache()
		{
			// The key uses PrimaryKeyGuidValue, not EntityID. An entity whose key property has not
			// been filled gives Guid.Empty in the key.
			string key=DynEntity.GetCackeKey(SchemaName,PrimaryKeyGuidValue,wrapper);
			return ZenreNo.Settings.Cache.CurrentCache.Exists(key);
		}
		/// <summary>
		/// ResetCache Check function
		/// </summary>
		/// <param name="InsertIfNotIn"></param>
		/// <returns></returns>
		public bool ResetCache(bool InsertIfNotIn)
		{
			string Entity_Name=SchemaName;
			Guid CrmId=PrimaryKeyGuidValue;
			if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity ResetCache BEG Entity_Name: {0}, CrmId: {1}",Entity_Name,CrmId),
			                                                     CRMDynCacheTrace.Sw.Info);

			string key=DynEntity.GetCackeKey(SchemaName,PrimaryKeyGuidValue,wrapper);
			bool wasIn=ZenreNo.Settings.Cache.CurrentCache.Exists(key);
			// The entity is written back only if the caller asks for insertion or an older copy is
			// already cached. Otherwise nothing changes and false is returned.
			if(InsertIfNotIn || wasIn)
			{
				// Anything placed in the cache is marked as retrieved, even if it was never read
				// from CRM.
				this.Retrieved=true;
				// The old entry is removed before inserting, so the new instance replaces it
				// rather than sitting beside it.
				if(wasIn) ZenreNo.Settings.Cache.CurrentCache.Remove(key);
				ZenreNo.Settings.Cache.CurrentCache.InsertLong(key,this);
				return true;
			}
			return false;
		}
		/// <summary>
		/// static GetFromCache
    /// this function need not to know the crm Wrapper type used
		/// </summary>
		/// <typeparam name="TDyn"></typeparam>
		/// <param name="entName"></param>
		/// <param name="wrapper"></param>
		/// <param name="fn"></param>
		/// <param name="CrmId"></param>
		/// <returns></returns>
    public static TDyn GetFromCache<TDyn>(string entName,CRMWrapperBase wrapper,
		                                   ResetWrapperHandler fn, Guid CrmId) 
			where TDyn: DynEntity, new()
		{
			return GetFromCache<TDyn>(entName,wrapper, fn,  CrmId,true);
		}
		/// <summary>
		/// static GetFromCache
		/// </summary>
		/// <typeparam name="TDyn"></typeparam>
		/// <param name="entName"></param>
		/// <param name="wrapper"></param>
		/// <param name="fn"></param>
		/// <param name="CrmId"></param>
		/// <param name="isAdmin"></param>
		/// <returns></returns>
    public static TDyn GetFromCache<TDyn>(string entName,CRMWrapperBase wrapper,
       ResetWrapperHandler fn, Guid CrmId,bool isAdmin) 
		where TDyn: DynEntity, new()
    {
      if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture, 
        "[V]DynEntity GetFromCache BEG Entity_Name: {0}, CrmId: {1}, time: {2}",
        entName,CrmId,DateTime.Now)
       ,CRMDynCacheTrace.Sw.Info);
			string key=DynEntity.GetCackeKey(entName,CrmId,wrapper);
			if(ZenreNo.Settings.Cache.CurrentCache.Exists(key))
			{
      if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity GetFromCache FOUND in cache.",
       CRMDynCacheTrace.Sw.Info);
				// A cached object of a different DynEntity subclass under the same key makes this
				// cast throw InvalidCastException.
				return (TDyn)ZenreNo.Settings.Cache.CurrentCache.Get(key);
			}
			else
			{
			  if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(
			    "[V]DynEntity GetFromCache NOT FOUND in cache.",
			    CRMDynCacheTrace.Sw.Info);
	      // retrieve the data from CRM
	      TDyn ret =new TDyn();
        ret.SchemaName=entName;
	      // The handler is attached before any wrapper access, because this instance has no
	      // wrapper of its own.
	      ret.ResetWrapperEvent +=fn;        
	      
	      // Setting EntityID also writes the primary key property, which Retrieve needs in order
	      // to find the record.
	      ret.EntityID=CrmId;
	
			  bool retval=isAdmin?ret.adminRetrieve():ret.Retrieve();
			  // Only a successful retrieve is cached. A failed one is still returned, with
			  // Retrieved false and mostly empty properties.
			  if(retval)
			  {
			    ZenreNo.Settings.Cache.CurrentCache.InsertLong(key,ret);
			  }
      if(CRMDynCacheTrace.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
         "[V]DynEntity GetFromCache END inserted in cache: {0}, key: {1}, time: {2}",
         retval,key,DateTime.Now),
       CRMDynCacheTrace.Sw.Info);
			    
	      return ret;
			}
    }

		///////////////////////////////////////////////////////////////////////
		// VARIOUS
    // normal constructor
    /// <summary>
    /// Ctor from crm wrapper and entity name
    /// </summary>
    /// <param name="w"></param>
    /// <param name="entity_name"></param>
    public DynEntity(CRMWrapperBase w, String entity_name) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture, 
        "[V]DynEntity Create Ctor BEG Entity_Name: {0}.",entity_name),
		    CRMDynTraceSwitch.Sw.Info);
      SchemaName=entity_name;
      _wrapper=w;
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from wrapper handler and entity name
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="entity_name"></param>
    public DynEntity(ResetWrapperHandler fn,String entity_name) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Create Ctor with ResetWrapper BEG Entity_Name: {0}",entity_name),
		    CRMDynTraceSwitch.Sw.Info);
      SchemaName=entity_name;
      ResetWrapperEvent +=fn;
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Set Owner if wrapper is initialized as user
    /// </summary>
		public virtual void SetOwnerFromUserId()
		{
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity SetOwnerFromUserId BEG SchemaName: {0},"
        +"HasOwnerProperty: {1},HasBusinessUnitProperty: {2}",
        SchemaName,HasOwnerProperty,HasBusinessUnitProperty),
		    CRMDynTraceSwitch.Sw.Info);

			// instantiate owner id
			if(HasOwnerProperty && wrapper.isInitialized)
			{
				// The owner is set only when the entity has an owner property and the wrapper has
				// been initialised. Otherwise it is left unchanged. The setter always records the
				// owner as a systemuser.
				ownerid= wrapper.userId;
			}
			
			/////////////////////////////////////////////////////
			// owningbusinessunit is not set up cause 
			// it is calculated from the owner id 
			/////////////////////////////////////////////////////
		}
    // retrieve constructors
    /// <summary>
    /// Ctor from crm wrapper, entity name and Guid
    /// </summary>
    /// <param name="w"></param>
    /// <param name="entity_name"></param>
    /// <param name="CrmId"></param>
    public DynEntity(CRMWrapperBase w, String entity_name, Guid CrmId)
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Retrieve Ctor BEG name: {0}, CrmId: {1}",entity_name,CrmId)
		    ,CRMDynTraceSwitch.Sw.Info);
      SchemaName=entity_name;
      _wrapper=w;
			// These constructors assign the field directly and do not call SetCrmIdProperty.
			// PrimaryKeyGuidValue stays Guid.Empty until EntityID is set or a retrieve fills the
			// key.
			_id=CrmId;
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from wrapper handler, entity name and Guid
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="entity_name"></param>
    /// <param name="CrmId"></param>
    public DynEntity(ResetWrapperHandler fn,String entity_name, Guid CrmId) 
    {
 	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Retrieve Ctor with ResetWrapper BEG name: {0}, CrmId: {1}"
        ,entity_name,CrmId),
		    CRMDynTraceSwitch.Sw.Info);
			SchemaName=entity_name;
      ResetWrapperEvent +=fn;
			_id=CrmId;
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from crm wrapper, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
    /// <param name="w"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public DynEntity(CRMWrapperBase w, InternalDynamicEntity dEntity, 
																		PropertyDescriptorCollection wcolumnDescriptors,
																		InternalColumnSet ColSel) 
    {
  	  if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor from InternalDynamicEntity BEG.",
        CRMDynTraceSwitch.Sw.Info);
			SchemaName= w.GetEntityName(dEntity);
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Ctor DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			_wrapper=w;
			
			
			// The dictionary is filled from the dynamic entity. The descriptors passed in are used
			// without checking them against those columns, and they are rebuilt later only if the
			// dictionary holds more entries than the descriptors do.
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			_propertyDescriptors = wcolumnDescriptors;
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from crm wrapper, entity name, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
    /// <param name="w"></param>
		/// <param name="entName"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public DynEntity(CRMWrapperBase w, string entName, InternalDynamicEntity dEntity, 
																		PropertyDescriptorCollection wcolumnDescriptors,
																		InternalColumnSet ColSel) 
    {
  	  if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor from InternalDynamicEntity BEG.",
        CRMDynTraceSwitch.Sw.Info);
			SchemaName= entName;
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Ctor DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			_wrapper=w;
			
			
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			_propertyDescriptors = wcolumnDescriptors;
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from wrapper handler, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public DynEntity(ResetWrapperHandler fn, InternalDynamicEntity dEntity, 
																		PropertyDescriptorCollection wcolumnDescriptors,
																		InternalColumnSet ColSel) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor with ResetWrapper from InternalDynamicEntity BEG.",
		    CRMDynTraceSwitch.Sw.Info);

			// With no handler, nothing would ever set the wrapper, and the next line would
			// dereference null.
			if(fn == null)
			{
				if(CRMDynTraceSwitch.Sw.TraceError) Trace.WriteLine(
					"[E]DynEntity Ctor from InternalDynamicEntity ResetWrapperHandler null.",
						CRMDynTraceSwitch.Sw.Info);
				throw new Exception(
					"[E]DynEntity Ctor from InternalDynamicEntity ResetWrapperHandler null.");
			}
			
			ResetWrapperEvent +=fn;
			// The handler is attached before the wrapper is read. That way the reset event can
			// provide the wrapper, because this constructor never assigns _wrapper itself. This is
			// why a null handler is rejected just above.
			CRMWrapperBase w=wrapper;
			SchemaName= w.GetEntityName(dEntity);
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Ctor DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			_propertyDescriptors = wcolumnDescriptors;
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from Wrapper handler, entity name, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
		/// <param name="fn"></param>
		/// <param name="entName"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public DynEntity(ResetWrapperHandler fn, string entName, InternalDynamicEntity dEntity, 
																		PropertyDescriptorCollection wcolumnDescriptors,
																		InternalColumnSet ColSel) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor from InternalDynamicEntity BEG.",
		    CRMDynTraceSwitch.Sw.Info);

			if(fn == null)
			{
				if(CRMDynTraceSwitch.Sw.TraceError) Trace.WriteLine(
					"[E]DynEntity Ctor from InternalDynamicEntity ResetWrapperHandler null.",
						CRMDynTraceSwitch.Sw.Info);
				throw new Exception(
					"[E]DynEntity Ctor from InternalDynamicEntity ResetWrapperHandler null.");
			}
			
			ResetWrapperEvent +=fn;
			CRMWrapperBase w=wrapper;
			SchemaName= entName;
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Ctor DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			_propertyDescriptors = wcolumnDescriptors;
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Ctor END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from crm wrapper, entity name and CrmDynamicEntity, with no descriptors and all its columns
    /// </summary>
    public DynEntity(CRMWrapperBase w, string entName, InternalDynamicEntity dEntity)
      : this(w, entName, dEntity, null, null) { }
    /// <summary>
    /// Ctor from wrapper handler, entity name and CrmDynamicEntity, with no descriptors and all its columns
    /// </summary>
    public DynEntity(ResetWrapperHandler fn, string entName, InternalDynamicEntity dEntity)
      : this(fn, entName, dEntity, null, null) { }
    ///////////////////////////////////////////
    //  Templates Ctor and Init
    /// <summary>
    ///   not usable ctor for templates, it is needed cause
    ///   templates may not have any args.
    /// </summary>
	  /// <remarks>you MUST use InitTemplate() funcion after a factory call</remarks>
		public DynEntity()
		{
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity Empty Ctor from templates called.",
        CRMDynTraceSwitch.Sw.Info);
		}
    /// <summary>
    /// Ctor from crm wrapper, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
    /// <param name="w"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public void InitTemplate(CRMWrapperBase w, InternalDynamicEntity dEntity, 
														PropertyDescriptorCollection wcolumnDescriptors,
														InternalColumnSet ColSel) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity InitTemplate BEG.",
        CRMDynTraceSwitch.Sw.Info);
      
			_wrapper=w;
			
			SchemaName= w.GetEntityName(dEntity);
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity InitTemplate DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			// A descriptor collection supplied by the caller is used as it is. Only when none is
			// given is one built from metadata, and it is built after the dictionary has been
			// filled.
			_propertyDescriptors = wcolumnDescriptors !=null ? wcolumnDescriptors:
							wrapper.CreatePropertyDescriptorCollection(EntityMData,dicProperty, false);
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity InitTemplate END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// Ctor from wrapper handler, CrmDynamicEntity and PropertyDescriptorCollection
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="dEntity"></param>
    /// <param name="wcolumnDescriptors"></param>
		/// <param name="ColSel"></param>
    public void InitTemplate(ResetWrapperHandler fn, InternalDynamicEntity dEntity, 
														PropertyDescriptorCollection wcolumnDescriptors,
														InternalColumnSet ColSel) 
    {
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity InitTemplate BEG.",
		    CRMDynTraceSwitch.Sw.Info);

			if(fn == null)
			{
				if(CRMDynTraceSwitch.Sw.TraceError) Trace.WriteLine(
					"[E]DynEntity InitTemplate from InternalDynamicEntity ResetWrapperHandler null.",
						CRMDynTraceSwitch.Sw.Info);
				throw new Exception(
					"[E]DynEntity InitTemplate from InternalDynamicEntity ResetWrapperHandler null.");
			}
			
			ResetWrapperEvent +=fn;
			CRMWrapperBase w=wrapper;
			SchemaName= w.GetEntityName(dEntity);
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity InitTemplate DynamicEntity SchemaName: {0}",SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			w.FillDicProperties(dEntity,ColSel,dicProperty);
			_propertyDescriptors = wcolumnDescriptors !=
            null ? wcolumnDescriptors: 
							wrapper.CreatePropertyDescriptorCollection(EntityMData,dicProperty,false);
			
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity InitTemplate END.",
		    CRMDynTraceSwitch.Sw.Info);
    }
    /// <summary>
    /// static Factory from CrmDynamicEntity with a reset wrapper handler
    /// </summary>
    /// <param name="w"></param>
    /// <param name="fn"></param>
    /// <param name="dEntity"></param>
    /// <param name="wproperties"></param>
    /// <returns></returns>
    public static DynEntity CreateFromDynamicEntity(CRMWrapperBase w,
																			ResetWrapperHandler fn,
																			InternalDynamicEntity dEntity, 
																			PropertyDescriptorCollection wproperties)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity CreateFromDynamicEntity with ResetWrapper BEG.",
        CRMDynTraceSwitch.Sw.Info);

			DynEntity ret=CreateFromDynamicEntity(w,dEntity,wproperties);
        
			// Attaching a handler is optional here. Without one the entity keeps the wrapper it
			// was built with.
			if(fn!=null)
			{
				ret.ResetWrapperEvent+=fn;
			}
        
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity CreateFromDynamicEntity with ResetWrapper END.",
        CRMDynTraceSwitch.Sw.Info);

			return ret;
    }
    /// <summary>
    /// static query finder, uses the specific DynEntity type for the schema
    /// </summary>
    /// <param name="Wrapper"></param>
    /// <param name="SchemaName"></param>
    /// <param name="qe"></param>
    /// <param name="fn"></param>
    /// <param name="cnt"></param>
    /// <param name="onlyOne"></param>
    /// <param name="Results"></param>
    /// <returns></returns>
    public static DynEntity FindEntityByQuery(CRMWrapperBase Wrapper, string SchemaName, InternalQueryExpression qe,
                                              ResetWrapperHandler fn, ref int cnt, bool onlyOne, List<DynEntity> Results)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity FindEntityByQuery BEG SchemaName: {0}.",SchemaName),
        CRMDynTraceSwitch.Sw.Info);

      int count=0;
      DynEntity dyn=null;
      // Registered factories take priority over the fixed switch below. A registered type for,
      // say, "account" replaces ADNDynAccount in query results.
      if(DynTypes.ContainsKey(SchemaName))
      {
        Type utilType=Wrapper.Util.GetType();
        if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity FindEntityByQuery found Type : {0}.",utilType.Name),
          CRMDynTraceSwitch.Sw.Info);
        MethodInfo genericMethod=utilType.GetMethod("FindEntityByQuery");
        if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity FindEntityByQuery found Method : {0}.",genericMethod.Name),
          CRMDynTraceSwitch.Sw.Info);
        // Closes the util class's generic FindEntityByQuery over the CLR type that the registered
        // factory gives for this schema. The method is looked up by name, so there must be exactly
        // one public method with that name on the util type.
        MethodInfo typedMethod=genericMethod.MakeGenericMethod(new Type[]{DynTypes[SchemaName].DynType});
        if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity FindEntityByQuery constructed Method : {0}.",typedMethod.Name),
          CRMDynTraceSwitch.Sw.Info);
        object[] args=new object[]{SchemaName,qe,fn,count,onlyOne,Results};
        // MethodInfo.Invoke writes ref parameters back into the args array. The count therefore
        // has to be read back from args[3], not from the local variable.
        dyn=(DynEntity)typedMethod.Invoke(Wrapper.Util,args);
        count=(int)args[3];
        if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity FindEntityByQuery END call dyn == null: {0}, count: {1}.",dyn==null,count),
          CRMDynTraceSwitch.Sw.Info);
        cnt=count;
        return dyn;
      }
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity FindEntityByQuery not foun in DynTypes SchemaName: {0}.",SchemaName),
        CRMDynTraceSwitch.Sw.Info);

      switch(SchemaName)
      {
      case "account":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynAccount>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "contact":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynContact>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "lead":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynLead>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "incident":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynIncident>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "systemuser":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynSystemUser>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "product":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynProduct>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "discount":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynDiscount>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "discounttype":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynDiscountType>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "salesorder":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynSalesOrder>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "salesorderdetail":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynSalesOrderDetail>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "quote":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynQuote>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "quotedetail":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynQuoteDetail>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "invoice":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynInvoice>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "invoicedetail":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynInvoiceDetail>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "pricelevel":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynPricelevel>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "productpricelevel":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynProductPricelevel>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "activitypointer":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynActivityPointer>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "appointment":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynAppointment>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "phonecall":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynPhoneCall>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "email":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynEmail>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "letter":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynLetter>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "opportunity":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynOpportunity>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "customerrelationship":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynCustomerRelationShip>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "contract":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynContract>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "subject":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynSubject>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "kbarticle":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynKbArticle>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "territory":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynTerritory>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "uom":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynUom>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "uomschedule":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynUomSchedule>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "transactioncurrency":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynTransactionCurrency>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "list":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynList>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "listmember":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynListMember>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "annotation":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynAnnotation>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "campaignactivity":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynCampaignActivity>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "campaignresponse":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynCampaignResponse>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "salesliterature":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynSalesLiterature>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "businessunitnewsarticle":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynAnnouncement>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "calendar":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynCalendar>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "queue":
        dyn=Wrapper.Util.FindEntityByQuery<ADNDynQueue>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      case "queueitem":
        dyn=Wrapper.Util.FindEntityByQuery<TELVELORDynQueueItem>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      // Schemas that are neither registered nor listed here come back as plain DynEntity
      // instances.
      default:
        dyn=Wrapper.Util.FindEntityByQuery<DynEntity>(SchemaName,qe,fn,ref count,onlyOne,Results);
        break;
      }
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity FindEntityByQuery END call dyn == null: {0}, count: {1}.",dyn==null,count),
        CRMDynTraceSwitch.Sw.Info);
      cnt=count;
      return dyn;
    }
    //////////////////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////////////////
		// DynTypes sorted list
    /// <summary>
    /// static Ctor to unlock all the specific DynEntity definitions
    /// </summary>
		protected static SortedList<String,DynEntity.DFactor> DynTypes=new SortedList<string, DynEntity.DFactor>();
		/// <summary>
		/// Runs once, before the first use of DynEntity. It looks in this assembly for every
		/// DynEntity subclass that declares a non-public nested type called "Ftor". For each one
		/// found it calls the subclass's parameterless constructor. That forces the subclass's
		/// static initialisation to run, and any DFactor built there registers itself in DynTypes.
		/// Without this, the factories below would find no entry and would fall back to a plain
		/// DynEntity. A subclass with an Ftor but no public parameterless constructor makes
		/// GetConstructor return null. The Invoke call then throws, and the whole DynEntity type
		/// fails to initialise.
		/// </summary>
		static DynEntity()
		{
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity static Ctor BEG.",
        CRMDynTraceSwitch.Sw.Info);

			// scan our assembly for types 
			Assembly ThisAssembly = Assembly.GetExecutingAssembly();
			// Only types in the executing assembly are scanned. Subclasses declared in other
			// assemblies are never registered here.
			foreach(Type typ in ThisAssembly.GetTypes())
			{
				if (typ.IsSubclassOf(typeof(DynEntity)) && typ.IsClass)
				{
					// scan for intermediary class
					Type inter=typ.GetNestedType("Ftor",BindingFlags.NonPublic);
					bool noInter=(inter==null);

	    		if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity static Ctor found Name: {0}, Intermediary class: {1}.",
						typ.Name,noInter),CRMDynTraceSwitch.Sw.Info);
					
					// The object built by this call is thrown away. It is made only so that the
					// subclass's static members, including its Ftor, get created.
					if(!noInter)
					{
						/////////////  work around executing the nested static constructor of DFactor
						// Get the constructor info
						ConstructorInfo typeConstructor = typ.GetConstructor(Type.EmptyTypes);
						// Call the constructor 
						typeConstructor.Invoke(new object[] {});

	    			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity static Ctor after invoke Name: {0}.",
							typ.Name),CRMDynTraceSwitch.Sw.Info);
					}
				}
			}
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity static Ctor END.",
        CRMDynTraceSwitch.Sw.Info);
		}
    /// <summary>
    /// static Factory from CrmDynamicEntity
    /// </summary>
    /// <param name="w"></param>
    /// <param name="dEntity"></param>
    /// <param name="wproperties"></param>
    /// <returns></returns>
    public static DynEntity CreateFromDynamicEntity(CRMWrapperBase w, 
																			InternalDynamicEntity dEntity, 
																			PropertyDescriptorCollection wproperties)
	  {
	  	// The registry is searched by the schema name that the util reads from the dynamic entity,
	  	// not by the wrapper's GetEntityName.
	  	string eName=w.Util.ExtractSchemaName(dEntity);
	  	
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateFromDynamicEntity BEG entity : {0}.",eName),
        CRMDynTraceSwitch.Sw.Info);
	  	
			// When a factory is registered for the schema, it decides which subclass is built.
			if(DynTypes.ContainsKey(eName))
			{
				DFactor fr=DynTypes[eName];
				
		    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity CreateFromDynamicEntity found in DynTypes "+
					"entity : {0}, DynTypename: {1}, Type: {2}.",
					eName,fr.DynTypename,fr.DynType.Name),
						CRMDynTraceSwitch.Sw.Info);
						
				return fr.Build(w,dEntity,wproperties);
			}
					
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity CreateFromDynamicEntity not found in DynTypes, return DynEntity: {0}.",eName)
				,CRMDynTraceSwitch.Sw.Info);

			// not found, return a generic DynEntity
			return new DynEntity(w,dEntity,wproperties,null);
		}
    /// <summary>
    /// static Factory just to specify schema
    /// </summary>
    /// <param name="w"></param>
    /// <param name="fn"></param>
    /// <param name="schemaName"></param>
    /// <param name="ForCreate"></param>
    /// <returns></returns>
    public static DynEntity CreateEmptyDynamicEntity(CRMWrapperBase w,
		                                               ResetWrapperHandler fn,
																								 string schemaName,
                                                 bool ForCreate)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity with ResetWrapper BEG entity : {0}."
				,schemaName),
        CRMDynTraceSwitch.Sw.Info);

			DynEntity ret=CreateEmptyDynamicEntity(w,schemaName);
        
			if(fn!=null)
			{
				ret.ResetWrapperEvent+=fn;
			}
        
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity with ResetWrapper END entity : {0}.",
		    schemaName),
        CRMDynTraceSwitch.Sw.Info);

			return ret;
    }
    /// <summary>
    /// static Factory just to specify schema
    /// </summary>
    /// <param name="w"></param>
    /// <param name="schemaName"></param>
    /// <returns></returns>
    public static DynEntity CreateEmptyDynamicEntity(CRMWrapperBase w, string schemaName) 
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity BEG  entity : {0}."
				,schemaName),
        CRMDynTraceSwitch.Sw.Info);

      if(DynTypes.ContainsKey(schemaName))
      {
      DFactor fr=DynTypes[schemaName];
        
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity found in DynTypes "+
        "entity : {0}, DynTypename: {1}, Type: {2}.",
        schemaName,fr.DynTypename,fr.DynType.Name),
          CRMDynTraceSwitch.Sw.Info);

        // Empty-entity factories are given an empty primary field value, not null.
        return fr.Build(w,string.Empty);
      }
            
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity not found in DynTypes "+
        "return DynEntity for: {0}.",schemaName)
        ,CRMDynTraceSwitch.Sw.Info);

      // not found, return a generic DynEntity
      return new DynEntity(w,schemaName);
    }
    /// <summary>
    /// static Factory with specification of both the schema and the Primary Key 
    /// </summary>
    /// <param name="w"></param>
    /// <param name="fn"></param>
    /// <param name="schemaName"></param>
	  /// <param name="PrimaryKeyValue"></param>
    /// <returns></returns>
    public static DynEntity Create2RetrieveDynamicEntity(CRMWrapperBase w,
																											ResetWrapperHandler fn,
		                                                           string schemaName,
			                                                         Guid PrimaryKeyValue)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity with ResetWrapper BEG entity : {0}."
				,schemaName),
        CRMDynTraceSwitch.Sw.Info);

			// The factory builds the entity first, and the handler is attached afterwards. Build
			// must therefore work with the wrapper it is given.
			DynEntity ret=Create2RetrieveDynamicEntity(w,schemaName,PrimaryKeyValue);
        
			if(fn!=null)
			{
				ret.ResetWrapperEvent+=fn;
			}
        
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CreateEmptyDynamicEntity with ResetWrapper END entity : {0}.",
		    schemaName),
        CRMDynTraceSwitch.Sw.Info);

			return ret;
    }
    /// <summary>
    /// static Factory with specification of both the schema and the Primary Key 
    /// </summary>
    /// <param name="w"></param>
    /// <param name="schemaName"></param>
	  /// <param name="PrimaryKeyValue"></param>
    /// <returns></returns>
    public static DynEntity Create2RetrieveDynamicEntity(CRMWrapperBase w,
                                                           string schemaName,
                                                           Guid PrimaryKeyValue) 
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Create2RetrieveDynamicEntity BEG entity : {0}."
				,schemaName),
        CRMDynTraceSwitch.Sw.Info);

      if(DynTypes.ContainsKey(schemaName))
      {
      DFactor fr=DynTypes[schemaName];
        
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Create2RetrieveDynamicEntity found in DynTypes "+
        "entity : {0}, DynTypename: {1}, Type: {2}.",
        schemaName,fr.DynTypename,fr.DynType.Name),
          CRMDynTraceSwitch.Sw.Info);

        // For a registered type the factory decides how the key is stored. For the generic
        // fallback the id goes only into the EntityID field.
        return fr.Build(w,PrimaryKeyValue);
      }
            
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Create2RetrieveDynamicEntity not found in DynTypes "+
        "return DynEntity for: {0}.",schemaName)
        ,CRMDynTraceSwitch.Sw.Info);

      // not found, return a generic DynEntity
      return new DynEntity(w,schemaName,PrimaryKeyValue);
    }
    /////////////////////////////////////////////////////////////////
    /// <summary>
    /// virtual Check for Zenreno menu extension
    /// </summary>
    /// <value></value>
    public virtual bool HasZenreNoMenuExtension 
    {
      get { return false; }
    }

    /// <summary>
    /// virtual CompleteSiteMap method to implemente the changes in the portal sitemap
    /// </summary>
    /// <param name="PortalID"></param>
    /// <param name="stateSaver"></param>
    /// <param name="publishCustom"></param>
    /// <param name="publishSiteMap"></param>
    /// <param name="publishIsv"></param>
    /// <returns></returns>
    public virtual bool CompleteSiteMap(int PortalID,IDictionary stateSaver, bool publishCustom, 
			                                  bool publishSiteMap, bool publishIsv)
    {
      return true;
    }
    /// <summary>
    /// virtual Check for form customization
    /// </summary>
    /// <value></value>
    public virtual bool HasFormCustomizer
    {
      get { return false; }
    }
    /// <summary>
    /// virtual check for iFrameBuilder
    /// </summary>
    /// <value></value>
    public virtual bool HasIFrameBuilder
    {
      get { return false; }
    }
    /// <summary>
    /// virtual Check for iFrame Guid
    /// </summary>
    public virtual Guid IFrameGuid
    {
      get { return Guid.Empty; }
    }
    /// <summary>
    /// virtual Check for Builders
    /// </summary>
    /// <value></value>
    public virtual bool HasBuilder
    {
	    get { return false; }
    }
    /// <summary>
    /// virtual Check for entity creation
    /// </summary>
    /// <value></value>
    public virtual bool shouldCreateEntity
    {
	    get { return true; }
    }
    /// <summary>
    /// virtual The real builder list
    /// </summary>
    public virtual List<MetaDataBuilder> Builder
    {
	    get { return null; }
    }
    /// <summary>
    /// virtual Check for dependency in creation
    /// </summary>
    /// <value></value>
    public virtual bool DependsFromOtherEntities
    {
	    get { return false; }
    }
    /// <summary>
    /// virtual List of global optionset names
    /// </summary>
    public virtual SortedList<int, string> DependsFrom
    {
	    get { return null; }
    }

    /// <summary>
    /// virtual CustomizeForm Automation
    /// </summary>
    /// <param name="stateSaver"></param>
    /// <param name="publishCustom"></param>
    /// <param name="publishSiteMap"></param>
    /// <param name="publishIsv"></param>
    /// <returns></returns>
    public virtual bool CustomizeForm(IDictionary stateSaver,bool publishCustom, 
                        bool publishSiteMap, bool publishIsv)
    {
      return false;
    }
    /// <summary>
    /// virtual automation for iframe insertion
    /// </summary>
    /// <param name="PortalID"></param>
    /// <param name="stateSaver"></param>
    /// <param name="publishCustom"></param>
    /// <param name="publishSiteMap"></param>
    /// <param name="publishIsv"></param>
    /// <returns></returns>
    public virtual bool InsertIFrame(int PortalID,IDictionary stateSaver,
			bool publishCustom, 
			bool publishSiteMap, 
			bool publishIsv)
    {
      return false;
    }
    /// <summary>
    /// virtual deinstallation of temporary objects
    /// </summary>
    public virtual bool HasEntities2Uninstall
    {
	    get { return false; }
    }

    /// <summary>
    /// DynEntityEvent static event declaration
    /// </summary>
		public static event CrmDynEntityEventHandler DynEntityEvent;
    /// <summary>
    /// ResetWrapperEvent instance event declaration
    /// </summary>
		public event ResetWrapperHandler ResetWrapperEvent;
    /// <summary>
    /// OnDynEntityEvent method that activate it
    /// </summary>
    /// <param name="s"></param>
    /// <param name="e"></param>
  	public void OnDynEntityEvent(DynEntity s, DynEntityEventArgs e)
    {
			bool defined=(DynEntityEvent!=null);
	    if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity OnDynEntityEvent BEG handlerDefined: {0}.",defined),
				CRMDynTraceSwitch.Sw.Info);

      // DynEntityEvent is static, so one handler sees the events of every DynEntity instance in
      // the AppDomain.
      if(DynEntityEvent!=null) DynEntityEvent(s,e);
    }

    /// <summary>
    /// 'private' method to activate the handlers
    /// </summary>
    public void OnResetWrapperEvent()
    {
			bool defined=(ResetWrapperEvent!=null);

      if(CRMDynWrapperTrace.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity OnResetWrapperEvent BEG handlerDefined: {0}.",defined),
        CRMDynWrapperTrace.Sw.Info);

			if(defined) ResetWrapperEvent(this);
    }

    /// <summary>
		/// public method to set reset wrapper
    /// </summary>
    /// <param name="w"></param>
    /// <returns>the old defined wrapper or null</returns>
    public CRMWrapperBase SetWrapper(CRMWrapperBase w)
    {
      if(CRMDynWrapperTrace.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity SetWrapper BEG old=new: {0}."
        ,_wrapper!=null && w.Equals(_wrapper)),
        CRMDynWrapperTrace.Sw.Info);

        CRMWrapperBase ret=_wrapper;
        // Replaces the wrapper unconditionally and returns the previous one. The old value can be
        // null.
        _wrapper=w;
            
        return ret;
    }
    
    /// <summary>
    /// public method to set reset wrapper
    /// </summary>
    /// <param name="w"></param>
    /// <returns>true if the wrapper is defined and identical</returns>
    public bool HasWrapper(CRMWrapperBase w)
    {
      // Compares by Equals. A null argument throws when a wrapper is already set.
      bool ret=_wrapper!=null && w.Equals(_wrapper);
      
			if(CRMDynWrapperTrace.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity SetWrapper HasWrapper old=new: {0}.",ret),
        CRMDynWrapperTrace.Sw.Info);

        return ret;
    }

		///////////////////////////////////////////////////////////////////////
		// LOCALIZED STUFF
		/// <summary>
		/// UseFieldLocalizer property
		/// </summary>
		public bool UseFieldLocalizer
		{
			get { return _UseFieldLocalizer;}
			set { _UseFieldLocalizer=value;}
		}
		private bool _UseFieldLocalizer=false;
		

		/// <summary>
		/// StringPropertyValueEx string property
		/// </summary>
		/// <param name="key"></param>
		/// <param name="LCID"></param>
		/// <returns></returns>
		public string StringPropertyValueEx(string key, int LCID)
		{
			string value=string.Empty;
			// first try to trap the event 
			DynEntityLocalizeArgs a=
				new DynEntityLocalizeArgs(this,key,LCID);
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity StringPropertyValueEx BEG key: {0}, LCID: {1}.",
				key,LCID),
				CRMDynTraceSwitch.Sw.Info);
			
			// first call
			OnDynEntityEvent(this,a);
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity StringPropertyValueEx Found: {0}, LocalizedValue: {1}.",
				a.Found,a.LocalizedValue),
				CRMDynTraceSwitch.Sw.Info);
			if(a.Found)
			{
				value=a.LocalizedValue;
				if(!a.GetCrmValue)
				{
					// we are done
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity StringPropertyValueEx END result: {0}.",
						value),
						CRMDynTraceSwitch.Sw.Info);
					return value;
				}
			}
			
			// now try get a value from entity
			bool found=ContainsKey(key);
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity StringPropertyValueEx ContainsKey: {0}.",
				found),
				CRMDynTraceSwitch.Sw.Info);
			// If no handler answered, GetCrmValue is whatever DynEntityLocalizeArgs starts with.
			// The stored value is used only when that flag is true and the key exists; otherwise
			// the result stays String.Empty.
			if(found && a.GetCrmValue)
			{
				value=this.wrapper.StringPropertyValue(key,  dicProperty);
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity StringPropertyValueEx PropertyValue: {0}.",
					value),
					CRMDynTraceSwitch.Sw.Info);
				// second call only if we found an entry
				if(a.Found)
				{
					a.Value=value;
					OnDynEntityEvent(this,a);
					value=a.LocalizedValue;
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity StringPropertyValueEx second call LocalizedValue: {0}.",
							a.LocalizedValue),
						CRMDynTraceSwitch.Sw.Info);
				}
			}

			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity StringPropertyValueEx END result: {0}.",
				value),
				CRMDynTraceSwitch.Sw.Info);

			return value;
		}

		
		/// <summary>
		/// AddStringProperty method
		/// </summary>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
    public StringInternalProperty AddStringProperty(string key, string val)
		{
			return wrapper.AddStringProperty(key,val,dicProperty);
		}
		
    /// <summary>
		/// AddBooleanProperty method
		/// </summary>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
    public CrmBooleanInternalProperty AddBooleanProperty(string key, bool val)
		{
			return wrapper.AddBooleanProperty(key,val,dicProperty);
		}
    /// <summary>
		/// AddDateTimeProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmDateTimeInternalProperty AddDateTimeProperty(string name, string value)
		{
			return wrapper.AddDateTimeProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddDateTimeProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <param name="isUserTime"></param>
		/// <returns></returns>
    public CrmDateTimeInternalProperty AddDateTimeProperty(string name, DateTime value, bool isUserTime)
		{
			return wrapper.AddDateTimeProperty(name,value,isUserTime, dicProperty);
		}
    /// <summary>
		/// AddDecimalProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmDecimalInternalProperty AddDecimalProperty(string name, decimal value)
		{
			return wrapper.AddDecimalProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddFloatProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmFloatInternalProperty AddFloatProperty(string name, double value)
		{
			return wrapper.AddFloatProperty(name,value, this.dicProperty);
		}
    /// <summary>
		/// AddDoubleProperty  method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmFloatInternalProperty AddDoubleProperty(string name, double value)
		{
			// A double is stored in the same float property kind as AddFloatProperty.
			return wrapper.AddFloatProperty(name,value,this.dicProperty);
		}
    /// <summary>
    /// AddFloatProperty method
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
		/// <returns></returns>
    public CrmFloatInternalProperty AddFloatProperty(string name, float value)
		{
			return wrapper.AddFloatProperty(name,value,this.dicProperty);
		}

    /// <summary>
		/// AddMoneyProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmMoneyInternalProperty AddMoneyProperty(string name, decimal value)
		{
			return wrapper.AddMoneyProperty(name,value, this.dicProperty);
		}
    	/// <summary>
		/// AddNumberProperty function
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CrmNumberInternalProperty AddNumberProperty(string name, int value)
		{
			return wrapper.AddNumberProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddCustomerProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CustomerInternalProperty AddCustomerProperty(string name, string type, Guid value)
		{
			return wrapper.AddCustomerProperty(name,type,value,dicProperty);
		}
    /// <summary>
		/// AddDynamicEntityArrayProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public DynamicEntityArrayInternalProperty AddDynamicEntityArrayProperty(string name, InternalDynamicEntityArray value)
		{
			return wrapper.AddDynamicEntityArrayProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddEntityNameReferenceProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public EntityNameReferenceInternalProperty AddEntityNameReferenceProperty(string name, string value)
		{
			return wrapper.AddEntityNameReferenceProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddKeyProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public KeyInternalProperty AddKeyProperty(string name, Guid value)
		{
			return wrapper.AddKeyProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddLookupProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public LookupInternalProperty AddLookupProperty(string name, string type, Guid value)
		{
			return wrapper.AddLookupProperty(name,type,value,dicProperty);
		}
    /// <summary>
		/// AddCalendarRulesProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public CalendarRulesInternalProperty AddCalendarRulesProperty(string name, Object value)
		{
			return wrapper.AddCalendarRulesProperty(name,value, this.dicProperty);
		}
    /// <summary>
		/// AddOwnerProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public OwnerInternalProperty AddOwnerProperty(string name, string type, Guid value)
		{
			return wrapper.AddOwnerProperty(name,type,value,dicProperty);
		}
    /// <summary>
		/// AddPicklistProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public PicklistInternalProperty AddPicklistProperty(string name, int value)
		{
			return wrapper.AddPicklistProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddStateProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public StateInternalProperty AddStateProperty(string name, string value)
		{
			return wrapper.AddStateProperty(name,value,dicProperty);
		}
    /// <summary>
		/// AddStatusProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public StatusInternalProperty AddStatusProperty(string name, int value)
		{
			return wrapper.AddStatusProperty(name, value,dicProperty);
		}
    /// <summary>
		/// AddUniqueIdentifierProperty method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
    public UniqueIdentifierInternalProperty AddUniqueIdentifierProperty(string name, Guid value)
		{
			return wrapper.AddUniqueIdentifierProperty(name,value,dicProperty);
		}
    /// <summary>
    /// ContainsKey method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ContainsKey(string key)
		{
			return dicProperty.ContainsKey(key);
		}
    /// <summary>
    /// StringPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string StringPropertyValue(string key)
		{
			// Localisation applies when either the wrapper or this entity enables it, and the
			// wrapper must also report ShouldLocalize. The language used is the request user's
			// base LCID.
			if(this.wrapper.UseFieldLocalizer
				||this.UseFieldLocalizer)
      {
        if(this.wrapper.ShouldLocalize)
        {
			    return StringPropertyValueEx(key,this.wrapper.RequestUserBaseLCID);
        }
			}
      if (ContainsKey(key))
			{
				return wrapper.StringPropertyValue(key,dicProperty);
			}
			else
			{
				return String.Empty;
			}
		}
    /// <summary>
    /// IsBooleanPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsBooleanPropertyValueNull(string key)
		{
			return wrapper.IsBooleanPropertyValueNull(key,dicProperty);
		}
    
		/// <summary>
    /// BooleanPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool BooleanPropertyValue(string key)
		{
			return wrapper.BooleanPropertyValue(key,dicProperty);
		}
    /// <summary>
    /// DateTimePropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string DateTimePropertyValue(string key)
		{
			return wrapper.DateTimePropertyValue(key,dicProperty);
		}
    /// <summary>
    /// DateTimePropertyDate date type accessor
    /// </summary>
    /// <param name="key"></param>
		/// <param name="toUserTime"></param>
		/// <returns></returns>
    public DateTime DateTimePropertyDate(string key, bool toUserTime)
		{
			return this.wrapper.DateTimePropertyDate(key,dicProperty,toUserTime);
		}
		/// <summary>
    /// IsDecimalPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsDecimalPropertyValueNull(string key)
		{
			// A missing column counts as null, and the wrapper is asked only for columns that are
			// present.
			if(ContainsKey(key))
			{
				return wrapper.IsDecimalPropertyValueNull(key,dicProperty);
			}
			else
			{
				return true;
			}
		}
    /// <summary>
    /// DecimalPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public decimal DecimalPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.DecimalPropertyValue(key,dicProperty);
			}
			else
			{
				// A missing column reads as 0, the same as a stored zero. Use
				// IsDecimalPropertyValueNull to tell them apart.
				return 0;
			}
		}
    /// <summary>
    /// IsFloatPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool IsFloatPropertyValueNull(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.IsFloatPropertyValueNull(key,dicProperty);
			}
			else
			{
				return true;
			}
		}

    /// <summary>
		/// non CRM4  FloatPropertyValue method
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
    [Obsolete("Use DoubleProperty to avoid loosing precision in crm 4")]
    public float FloatPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.FloatPropertyValue(key,dicProperty);
			}
			else
			{
				return 0;
			}
		}
    /// <summary>
		/// DoublePropertyValue method
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
    public double DoublePropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.DoublePropertyValue(key,dicProperty);
			}
			else
			{
				return 0;
			}
		}
    /// <summary>
    /// IsMoneyPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsMoneyPropertyValueNull(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.IsMoneyPropertyValueNull(key,dicProperty);
			}
			else
			{
				return true;
			}
		}
    
		/// <summary>
    /// MoneyPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public decimal MoneyPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.MoneyPropertyValue(key,dicProperty);
			}
			else
			{
				return 0;
			}
		}
    /// <summary>
    /// IsNumberPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsNumberPropertyValueNull(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.IsNumberPropertyValueNull(key,dicProperty);
			}
			else
			{
				return true;
			}
		}
    /// <summary>
    /// NumberPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public int NumberPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.NumberPropertyValue(key,dicProperty);
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
    /// IsUniqueIdentifierPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsUniqueIdentifierPropertyValueNull(string key)
		{
			return wrapper.IsUniqueIdentifierPropertyValueNull(key,dicProperty);
		}
    /// <summary>
    /// UniqueIdentifierPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Guid UniqueIdentifierPropertyValue(string key)
		{
			return wrapper.UniqueIdentifierPropertyValue(key,dicProperty);
		}
    /// <summary>
    /// IsPicklistPropertyIntValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool IsPicklistPropertyIntValueNull(string key)
		{
			return wrapper.IsPicklistPropertyIntValueNull(key,dicProperty);
		}
    /// <summary>
    /// PicklistPropertyIntValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public int PicklistPropertyIntValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.PicklistPropertyIntValue(key,dicProperty);
			}
			else
			{
				// -1 is returned for a missing option set column, because 0 can be a valid option.
				return -1;
			}
		}
    /// <summary>
    /// PicklistPropertyNameValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string PicklistPropertyNameValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.PicklistPropertyNameValue(key,dicProperty);
			}
			else
			{
				return string.Empty;
			}
		}
    /// <summary>
    /// PicklistPropertyLabelValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string PicklistPropertyLabelValue(string key)
    {
      if (ContainsKey(key))
      {
				int val=this.PicklistPropertyIntValue(key);
        // The label is read for the current integer value. A column that exists but has no value
        // is looked up as whatever PicklistPropertyIntValue returns for it.
        return wrapper.Util.PickListData(key,this.SchemaName,val);
      }
      else
      {
        return string.Empty;
      }
    }
    /// <summary>
    /// EntityNameReferencePropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string EntityNameReferencePropertyValue(string key)
		{
			return wrapper.EntityNameReferencePropertyValue(key,dicProperty);
		}
    /// <summary>
    /// KeyPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Guid KeyPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.KeyPropertyValue(key,dicProperty);
			}
			else
			{
				return Guid.Empty;
			}
		}
    /// <summary>
    /// IsLookupPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsLookupPropertyValueNull(string key)
		{
			return wrapper.IsLookupPropertyValueNull(key,dicProperty);
		}
    
		/// <summary>
    /// LookupPropertyType method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string LookupPropertyType(string key)
		{
			return wrapper.LookupPropertyType(key,dicProperty);
		}
    /// <summary>
    /// LookupPropertyName property
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string LookupPropertyName(string key)
		{
			return wrapper.LookupPropertyName(key,dicProperty);
		}
    /// <summary>
    /// LookupPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Guid LookupPropertyValue(string key)
		{
			return wrapper.LookupPropertyValue(key,dicProperty);
		}

    /// <summary>
    /// CalendarRulesPropertyValue
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Object CalendarRulesPropertyValue(string key)
		{
			return wrapper.CalendarRulesPropertyValue(key,dicProperty);
		}
    /// <summary>
    /// CalendarRulesPropertyLength
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dic"></param>
    /// <returns></returns>
    public int CalendarRulesPropertyLength(string key, DicProperties dic)
    {
      // The dictionary argument is not used; this entity's own dictionary is read.
      return wrapper.CalendarRulesPropertyLength(key,dicProperty);
    }
    /// <summary>
    /// CalendarRulesPropertyAtIndex
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dic"></param>
    /// <param name="idx"></param>
    /// <returns></returns>
    public Object CalendarRulesPropertyAtIndex(string key, DicProperties dic, int idx)
    {
      return wrapper.CalendarRulesPropertyAtIndex(key,dicProperty,idx);
    }
    /// <summary>
    /// CalendarRulesPropertyLookupAtIndex
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dic"></param>
    /// <param name="idx"></param>
    /// <returns></returns>
    public Guid CalendarRulesPropertyLookupAtIndex(string key, DicProperties dic, int idx)
    {
      return wrapper.CalendarRulesPropertyLookupAtIndex(key,dicProperty,idx);
    }

    /// <summary>
    /// IsOwnerPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsOwnerPropertyValueNull(string key)
		{
			return wrapper.IsOwnerPropertyValueNull(key,dicProperty);
		}
    /// <summary>
    /// OwnerPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Guid OwnerPropertyValue(string key)
		{
			if(ContainsKey(key))
			{
				return wrapper.OwnerPropertyValue(key,dicProperty);
			}
			else
			{
				return Guid.Empty;
			}
		}
    /// <summary>
    /// OwnerPropertyName method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string OwnerPropertyName(string key)
		{
			return wrapper.OwnerPropertyName(key,dicProperty);
		}
    /// <summary>
    /// OwnerPropertyType method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string OwnerPropertyType(string key)
		{
			return wrapper.OwnerPropertyType(key,dicProperty);
		}
    /// <summary>
    /// IsCustomerPropertyValueNull method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public bool IsCustomerPropertyValueNull(string key)
		{
			return wrapper.IsCustomerPropertyValueNull(key,dicProperty);
		}
    /// <summary>
    /// CustomerPropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public Guid CustomerPropertyValue(string key)
		{
			return wrapper.CustomerPropertyValue(key,dicProperty);
		}
    /// <summary>
    /// CustomerPropertyName method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string CustomerPropertyName(string key)
		{
			return wrapper.CustomerPropertyName(key,dicProperty);
		}
    /// <summary>
    /// CustomerPropertyType method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string CustomerPropertyType(string key)
		{
			return wrapper.CustomerPropertyType(key,dicProperty);
		}
    /// <summary>
    /// DynamicEntityArrayProperty method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public InternalDynamicEntityArray DynamicEntityArrayProperty(string key)
		{
			if (ContainsKey(key)) 
			{
				return wrapper.DynamicEntityArrayProperty(key,dicProperty);
			}
			else
			{
				return null;
			}
		}

    /// <summary>
    /// StatePropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string StatePropertyValue(string key)
		{
			return wrapper.StatePropertyValue(key,dicProperty);
		}

    /// <summary>
    /// IncidentStatePropertyValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string IncidentStatePropertyValue(string key)
		{
			return wrapper.IncidentStatePropertyValue(key,dicProperty);
		}

    /// <summary>
    /// StatePropertyNameValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string StatePropertyNameValue(string key)
		{
			return wrapper.StatePropertyNameValue(key,dicProperty);
		}

    /// <summary>
    /// StatusPropertyIntValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public int StatusPropertyIntValue(string key)
		{
			return wrapper.StatusPropertyIntValue(key,dicProperty);
		}
    /// <summary>
    /// StatusPropertyNameValue method
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
		public string StatusPropertyNameValue(string key)
		{
			return wrapper.StatusPropertyNameValue(key,dicProperty);
		}

    /// <summary>
    /// SetCrmIdProperty virtual method
    /// </summary>
    /// <param name="crmId"></param>
		virtual protected void SetCrmIdProperty(Guid crmId)
		{
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity SetCrmIdProperty NOT Defined using PrimaryKeyName: {0}.",PrimaryKeyName),
        CRMDynTraceSwitch.Sw.Info);
			// The key property is written only when it is missing or differs. Setting the same id
			// again leaves the existing property object in the dictionary untouched.
			if(!dicProperty.ContainsKey(PrimaryKeyName)
				||  KeyPropertyValue(PrimaryKeyName) !=crmId)
			{
				AddKeyProperty(PrimaryKeyName,crmId);
			}
		}
						
		///////////////////////////////////////////////////////////////////////
		// CRUD 
    /// <summary>
    /// virtual Create method
    /// call wrapper.CreateFromDynEntity
    /// </summary>
    /// <returns></returns>
		virtual public Guid Create() 
		{
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Create SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalCreate(false);
		}
    /// <summary>
    /// virtual adminCreate method
    /// call wrapper.CreateFromDynEntity
    /// </summary>
    /// <returns></returns>
		virtual public Guid adminCreate() 
		{
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminCreate SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalCreate(true);
		}
    /// <summary>
    /// virtual internalCreate method
    /// call wrapper.CreateFromDynEntity
    /// for specialization
    /// </summary>
    /// <returns></returns>
    virtual protected Guid internalCreate(bool isAdmin) 
		{
      // Subclasses override this to add steps before or after the wrapper creates the record;
      // isAdmin picks the privileged path.
      return wrapper.CreateFromDynEntity(this,isAdmin);
		}
		///////////////////////////////////////////////////////////////////	
		// COPY/UPDATE
    /// <summary>
    /// CopyTo method
    /// copy from 'this' to dest then updates
    /// </summary>
    /// <param name="dest"></param>
    /// <param name="doUpdate"></param>
		/// <param name="ownerChanged"></param>
    /// <returns></returns>
    public bool CopyTo(DynEntity dest, bool doUpdate, ref bool ownerChanged)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CopyTo BEG SchemaName: {0}, dest.SchemaName: {1}, doUpdate: {2}",
				SchemaName,dest.SchemaName,doUpdate),
        CRMDynTraceSwitch.Sw.Info);
				
			// Copying between different entity types is refused. The result is false, and
			// ownerChanged is left as the caller passed it.
			if(SchemaName!=dest.SchemaName) return false;
			bool HighChange=false;
			bool ownChanged=false;
			
			// Each scalar column of this entity is written into dest. Reference columns (Lookup,
			// Customer, UniqueIdentifier, Owner) are never copied, only compared. Virtual and
			// CalendarRules columns are skipped.
			wrapper.Util.ExecForEachDynamicEntityProperty(this, 
				(string Nm,Object Vl,Object val2, Object val3,AttributeInternalType tp) =>
					{
						switch(tp)
						{
						case AttributeInternalType.Float:
							// Float columns can hold a double or a float. The runtime type picks
							// the overload, so unboxing to the wrong type cannot occur.
							if(Vl is double)
							{
								dest.AddFloatProperty(Nm,(double)Vl);
							}
							else
							{
								dest.AddFloatProperty(Nm,(float)Vl);
							}
							break;
						case AttributeInternalType.Picklist:
							dest.AddPicklistProperty(Nm,(int)Vl);
							break;
						case AttributeInternalType.String:
							dest.AddStringProperty(Nm,(string)Vl);
							break;
						case AttributeInternalType.DateTime:
							dest.AddDateTimeProperty(Nm,(string)Vl);
							break;
						case AttributeInternalType.Boolean:
							dest.AddBooleanProperty(Nm,(bool)Vl);
							break;
						case AttributeInternalType.Memo:
							dest.AddStringProperty(Nm,(string)Vl);
							break;
						case AttributeInternalType.Money:
							dest.AddMoneyProperty(Nm,(decimal)Vl);
							break;
						case AttributeInternalType.Lookup:
							// A reference only counts as a high change when dest already has that
							// column with a different id. A column missing from dest is never
							// flagged.
							if(dest.ContainsKey(Nm) && dest.LookupPropertyValue(Nm)!=(Guid)Vl)
							{
								HighChange=true;
							}
							break;
						case AttributeInternalType.Customer:
							if(dest.ContainsKey(Nm) && dest.CustomerPropertyValue(Nm)!=(Guid)Vl)
							{
								HighChange=true;
							}
							break;
						case AttributeInternalType.UniqueIdentifier:
							if(dest.ContainsKey(Nm) && dest.UniqueIdentifierPropertyValue(Nm)!=(Guid)Vl)
							{
								HighChange=true;
							}
							break;
						// Owner differences are reported through ownerChanged, not through the
						// return value. That lets the caller reassign separately.
						case AttributeInternalType.Owner:
							if(dest.ContainsKey(Nm) && dest.OwnerPropertyValue(Nm)!=(Guid)Vl)
							{
								ownChanged=true;
							}
							break;
						case AttributeInternalType.Virtual:
							break;
						case AttributeInternalType.CalendarRules:
							break;
						}
						return true;
					}
				);
      // The update runs without admin rights, and only after all values have been copied.
      if(doUpdate)
			{
			  dest.internalUpdate(false);
			}
			ownerChanged=ownChanged;
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity CopyTo END HighChange: {0}, ownerChanged: {1}.",
				HighChange,ownerChanged),
        CRMDynTraceSwitch.Sw.Info);
			// True means at least one reference column differs between the two. Those differences
			// are not written by this copy.
			return HighChange;
    }
    
		/// <summary>
		/// FastCopyTo method
		/// no high change discovery...
		/// calls internalUpdate(false) if doUpdate==true
		/// </summary>
		/// <param name="dest"></param>
		/// <param name="doUpdate"></param>
    public void FastCopyTo(DynEntity dest, bool doUpdate)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity FastCopyTo BEG SchemaName: {0}, dest.SchemaName: {1}, doUpdate: {2}",
				SchemaName,dest.SchemaName,doUpdate),
        CRMDynTraceSwitch.Sw.Info);
				
			// Different entity types are skipped silently.
			if(SchemaName!=dest.SchemaName) return;
			
			foreach(string s in this.dicProperty.Keys)
			{
				// Every entry is copied, references included, overwriting dest's entries of the
				// same name. No change detection is done.
				dest[s]=this.dicProperty[s];
			}

      if(doUpdate)
			{
			  dest.internalUpdate(false);
			}
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        "[V]DynEntity FastCopyTo END.",
        CRMDynTraceSwitch.Sw.Info);
    }

    /// <summary>
    /// Update method
    /// </summary>
    public void Update()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Update BEG SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			this.internalUpdate(false);
    }
		
    /// <summary>
    /// adminUpdate method
    /// </summary>
    public void adminUpdate()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminUpdate SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			this.internalUpdate(true);
    }

    /// <summary>
    /// internalUpdate virtual method
    /// </summary>
    /// <param name="isAdmin"></param>
    virtual protected void internalUpdate(bool isAdmin)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity internalUpdate BEG SchemaName: {0}, isAdmin: {1}",this.SchemaName,isAdmin),
        CRMDynTraceSwitch.Sw.Info);
      
			// All properties in the dictionary are sent; no change tracking is kept here.
			wrapper.UpdateFromDynEntity(this,isAdmin);
      
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity internalUpdate END updated SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
    }
		///////////////////////////////////////////////////////////////////////
		// DELETE  
    /// <summary>
    /// Delete method
    /// </summary>
    public void Delete()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Delete BEG SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			this.internalDelete(false);
    }
    /// <summary>
    /// adminDelete method
    /// </summary>
    public void adminDelete()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminDelete END SchemaName: {0}",this.SchemaName),
        CRMDynTraceSwitch.Sw.Info);
			this.internalDelete(true);
    }
    /// <summary>
    /// internalDelete virtual method
    /// </summary>
    /// <param name="isAdmin"></param>
    virtual protected void internalDelete(bool isAdmin)
		{
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity internalDelete BEG SchemaName: {0}, isAdmin: {1}",this.SchemaName,isAdmin),
				CRMDynTraceSwitch.Sw.Info);

			// The record is identified from this entity's properties, so the key must be set
			// before deleting.
			wrapper.DeleteFromDynEntity(this,isAdmin);

			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				"[V]DynEntity internalDelete END deleted SchemaName: {0}",
				this.SchemaName),
				CRMDynTraceSwitch.Sw.Info);
		}
		///////////////////////////////////////////////////////////////////////
		// RETRIEVE
    /// <summary>
    /// true when the entity has been retrieved or cached
    /// </summary>
		public bool Retrieved;
    /// <summary>
    /// Retrieve method
    /// </summary>
    /// <returns></returns>
    public bool Retrieve()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Retrieve BEG SchemaName: {0}, EntityID: {1}",
				this.SchemaName,this.EntityID),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalRetrieve(false);
    }
    /// <summary>
    /// adminRetrieve method
    /// </summary>
    /// <returns></returns>
    public bool adminRetrieve()
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminRetrieve BEG SchemaName: {0}, EntityID: {1}",
				this.SchemaName,this.EntityID),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalRetrieve(true);
    }
    /// <summary>
    /// Retrieve specific columns method
    /// </summary>
		/// <param name="cols"></param>
    /// <returns></returns>
    public bool Retrieve(InternalColumnSet cols)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Retrieve BEG SchemaName: {0}, EntityID: {1}, cols.Lenght: {2}",
				this.SchemaName,this.EntityID,
				(cols==null)?0:cols.Attributes.Length),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalRetrieve(cols,false);
    }
    /// <summary>
    /// adminRetrieve specific columns method
    /// </summary>
		/// <param name="cols"></param>
    /// <returns></returns>
    public bool adminRetrieve(InternalColumnSet cols)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminRetrieve BEG SchemaName: {0}, EntityID: {1}, cols.Lenght: {2}",
				this.SchemaName,this.EntityID,
				(cols==null)?0:cols.Attributes.Length),
        CRMDynTraceSwitch.Sw.Info);
			return this.internalRetrieve(cols,true);
    }
    
    /// <summary>
    /// internalRetrieve virtual method
    /// </summary>
    /// <param name="isAdmin"></param>
    /// <returns></returns>
		virtual protected bool internalRetrieve(bool isAdmin)
		{
			// Retrieved reflects the last retrieve attempt, so a failed reread clears a previous
			// success.
			this.Retrieved=wrapper.RetrieveFromDynEntity(this,isAdmin);
			return Retrieved;
		}

    /// <summary>
    /// internalRetrieve virtual specific columns method
    /// </summary>
		/// <param name="cols"></param>
    /// <param name="isAdmin"></param>
    /// <returns></returns>
		virtual protected bool internalRetrieve(InternalColumnSet cols, bool isAdmin)
		{
			this.Retrieved=wrapper.RetrieveFromDynEntity(this,cols,isAdmin);
			return Retrieved;
		}
		///////////////////////////////////////////////////////////////////////
		// ASSIGN/REASSIGN
		/// <summary>
		/// Assign method use wrapper properties
		/// </summary>
		/// <param name="userId"></param>
		public void Assign(Guid userId)
		{
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity Assign BEG SchemaName: {0}, userId: {1}",
				this.SchemaName,userId),
        CRMDynTraceSwitch.Sw.Info);
			this.internalAssign(userId,false);
		}
    /// <summary>
    /// adminAssign method use wrapper properties
    /// </summary>
    /// <param name="userId"></param>
    public void adminAssign(Guid userId)
		{
			if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity adminAssign BEG SchemaName: {0}, userId: {1}",
				this.SchemaName,userId),
        CRMDynTraceSwitch.Sw.Info);
			this.internalAssign(userId,true);
		}
    /// <summary>
    /// internalAssign virtual method
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="isAdmin"></param>
    virtual protected void internalAssign(Guid userId,bool isAdmin)
		{
			// Ownership is changed in CRM only. The local ownerid property is not updated by this
			// call.
			wrapper.AssignFromDynEntity(this,userId,isAdmin);
		}

    /// <summary>
    /// Function to retrieve Lookups
    /// </summary>
    public static DynEntity RetrieveLookup(CRMWrapperBase Wrapper, string SchemaName, EntityConfig TConfig, string Name, Guid Val, object val3)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity RetrieveLookup BEG Entity: {0}, Lookup Name: {1}",
				SchemaName,Name),
        CRMDynTraceSwitch.Sw.Info);

			// Tries every entity the lookup may point to, in the order the configuration returns
			// them. The first entity whose admin retrieve succeeds with this id wins; null means
			// none matched.
			List<string> entList=TConfig.FindPotentialLookupEntities(Name);
			foreach(string enti in entList)
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity RetrieveLookup trying entity: '{0}'",
					enti),
					CRMDynTraceSwitch.Sw.Info);
					
				switch(enti)
				{
				// The first pass only handles the four types that have dedicated classes. They are
				// therefore tried before any generic type, whatever their position in the list.
				case "account":
					// val3 is passed on to the account and system user constructors as a string. A
					// non-string value makes this cast throw.
					TELVELORDynAccount ac=new TELVELORDynAccount(Wrapper, (string)val3);
					ac.EntityID=Val;
					if(ac.adminRetrieve() && ac!=null)
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity RetrieveLookup found account: {0}-{1}",
							ac.name,ac.accountid),
							CRMDynTraceSwitch.Sw.Info);
						return ac;
					}
					break;
				case "contact":
					TELVELORDynContact ct=new TELVELORDynContact(Wrapper, string.Empty, string.Empty);
					ct.EntityID=Val;
					if(ct.adminRetrieve() && ct!=null)
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity RetrieveLookup found contact: {0}-{1}",
							ct.lastname,ct.contactid),
							CRMDynTraceSwitch.Sw.Info);
						return ct;
					}
					break;
				case "lead":
					ADNDynLead le=new ADNDynLead(Wrapper, string.Empty, string.Empty);
					le.EntityID=Val;
					if(le.adminRetrieve() && le!=null)
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity RetrieveLookup found lead: {0}-{1}",
							le.lastname,le.leadid),
							CRMDynTraceSwitch.Sw.Info);
						return le;
					}
					break;
				case "systemuser":
					ADNDynSystemUser su=new ADNDynSystemUser(Wrapper, (string)val3);
					su.EntityID=Val;
					if(su.adminRetrieve() && su!=null)
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity RetrieveLookup found systemuser: {0}, Val: {1}",
							su.fullname,Val),
							CRMDynTraceSwitch.Sw.Info);
						return su;
					}
					break;
				}
			}
			
			foreach(string enti in entList)
			{
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity RetrieveLookup trying entity : '{0}'",enti),
					CRMDynTraceSwitch.Sw.Info);
					
				switch(enti)
				{
				case "lead":
				case "account":
				case "contact":
				case "systemuser":
					// These four were already tried in the first pass and are skipped here.
					break;
				default:
					// The factory picks a registered subclass for the schema if one exists,
					// otherwise a plain DynEntity.
					DynEntity dah=Create2RetrieveDynamicEntity(Wrapper, enti, Val);
					if(dah.adminRetrieve() && dah!=null)
					{
						if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]DynEntity RetrieveLookup found entity: '{0}'-'{1}'",
							dah.PrimaryFieldStringValue,dah.PrimaryKeyGuidValue),
							CRMDynTraceSwitch.Sw.Info);
						return dah;
					}
					break;
				}
			}
			return null;
    }

    /// <summary>
    /// Function to retrieve Customers
    /// </summary>
    public static DynEntity RetrieveCustomer(CRMWrapperBase Wrapper, string SchemaName, string Name, Guid Val, string otp, object val3)
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity RetrieveCustomer Entity: {0}, Customer Name: {1}, Customer entity: {2}",
				SchemaName,Name,otp),
        CRMDynTraceSwitch.Sw.Info);

			// The customer's entity type comes from otp, so exactly one type is tried. Account,
			// contact and lead are returned even when the admin retrieve fails. Only other types
			// return null on failure.
			switch(otp)
			{
			case "account":
				TELVELORDynAccount ac=new TELVELORDynAccount(Wrapper, (string)val3);
				ac.EntityID=Val;
				ac.adminRetrieve();
				if(ac!=null)
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity RetrieveCustomer found account: {0}-{1}",
						ac.name,ac.accountid),
						CRMDynTraceSwitch.Sw.Info);
					return ac;
				}
				break;
			case "contact":
				TELVELORDynContact ct=new TELVELORDynContact(Wrapper, string.Empty, string.Empty);
				ct.EntityID=Val;
				ct.adminRetrieve();
				if(ct!=null)
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity RetrieveCustomer found contact: {0}-{1}",
						ct.lastname,ct.contactid),
						CRMDynTraceSwitch.Sw.Info);
					return ct;
				}
				break;
			case "lead":
				ADNDynLead le=new ADNDynLead(Wrapper, string.Empty, string.Empty);
				le.EntityID=Val;
				le.adminRetrieve();
				if(le!=null)
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity RetrieveCustomer found lead: {0}-{1}",
						le.lastname,le.leadid),
						CRMDynTraceSwitch.Sw.Info);
					return le;
				}
				break;
			default:
				if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]DynEntity RetrieveCustomer entity: '{0}', trying name: {1}",otp,Name),
					CRMDynTraceSwitch.Sw.Info);
				// Other customer types use a plain DynEntity, not the registered factory.
				DynEntity dah=new DynEntity(Wrapper,otp, Val);
				if(dah.adminRetrieve())
				{
					if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]DynEntity RetrieveCustomer found entity: '{0}'-'{1}'",
						dah.PrimaryFieldStringValue,dah.EntityID),
						CRMDynTraceSwitch.Sw.Info);
					return dah;
				}
				break;
			}
			return null;
    }
		
    /// <summary>
    /// Function to retrieve an owner
    /// </summary>
    public static ADNDynSystemUser FindOwner(CRMWrapperBase Wrapper,
                                              Guid Val,
                                              string flName) 
    {
			// flName is passed to the system user constructor unchanged. null is returned when no
			// user with this id can be read with admin rights.
			ADNDynSystemUser su=new ADNDynSystemUser(Wrapper,flName);
			su.EntityID=Val;
			if(su.adminRetrieve())
      {
        if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
          String.Format(CultureInfo.InvariantCulture,
          "[V]DynEntity FindOwner found systemuser: {0}",su.fullname),
          CRMDynTraceSwitch.Sw.Info);

        return su;
      }
			return null;
    }
    /// <summary>
    /// Function to test a uniqueidentifier is an user 
    /// </summary>
    /// <param name="Wrapper"></param>
    /// <param name="propertyname"></param>
    /// <param name="SchemaName"></param>
    /// <param name="Val"></param>
    /// <returns></returns>
    public static DynEntity FindUniqueIdentifier(CRMWrapperBase Wrapper, 
                                                string propertyname,
                                                string SchemaName,
                                                Guid Val) 
    {
      if(CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
        String.Format(CultureInfo.InvariantCulture,
        "[V]DynEntity FindUniqueIdentifier BEG propertyname: {0}, SchemaName: {1}, Val: {2}",
        propertyname,SchemaName,Val),
        CRMDynTraceSwitch.Sw.Info);

      // Despite its description, this reads any entity type given by SchemaName with admin rights.
      // null means no record with that id exists for that type.
      DynEntity ret=new DynEntity(Wrapper,SchemaName,Val);
			if(!ret.adminRetrieve()) return null;
			return ret;
    }

    /// <summary>
    /// Serialize the object using the wrapper (xml excluded)
    /// </summary>
    /// <returns></returns>
    public string Serialize()
    {
      // The wrapper decides the format, and Deserialize must be called with a wrapper that can
      // read it.
      return wrapper.Serialize(this);
    }
    /// <summary>
    /// Deserialize the object using the wrapper (xml excluded)
    /// </summary>
    /// <returns></returns>
    public static T Deserialize<T>(CRMWrapperBase w,ResetWrapperHandler fn,
			string xml) where T: DynEntity, new()
    {
      // fn is attached to the new instance so it can obtain a wrapper later.
      return w.Deserialize<T>(fn,xml);
    }

    /// <summary>
    /// Update the entity switching to a byEntity specific code
    /// </summary>
    /// <returns></returns>
    public DynEntity ConvertTo(string targetEntity,ResetWrapperHandler fn, bool isAdmin)
    {
      // The wrapper creates a record of targetEntity from this one and returns its id. The new
      // record is then read back with the same rights flag and returned. Whether that read
      // succeeded has to be checked through Retrieved.
      Guid ret=wrapper.InitializeFrom(this,targetEntity,isAdmin);
      DynEntity retd=Create2RetrieveDynamicEntity(wrapper,fn,targetEntity,ret);
      if(isAdmin)
      {
        retd.adminRetrieve();
      }
      else
      {
        retd.Retrieve();
      }
      return retd;
    }
    /// <summary>
    /// Enumerate the valid values for optionset/pickllist
    /// </summary>
    /// <param name="attName"></param>
    /// <returns></returns>
    public SortedList<int,string> SortedIntListFromPickList(string attName)
    {
      return 
			wrapper.Util.SortedIntListFromPickList(attName,SchemaName);
    }
		/// <summary>
		/// Enumerate
		/// </summary>
		/// <param name="attName"></param>
		/// <returns></returns>
    public SortedList<string,int> SortedStringListFromPickList(string attName)
    {
			return wrapper.Util.SortedStringListFromPickList(attName,SchemaName);
    }
    /// <summary>
    /// Get a string from a pick list value
    /// </summary>
    /// <param name="attName"></param>
    /// <returns></returns>
    public string PickListValueFromInt(string attName,int val)
    {
      SortedList<int,string> Lst=SortedIntListFromPickList(attName);
      
			if(Lst.ContainsKey(val))
			{
				return Lst[val];
			}
			// Values not in the option set give an empty string.
			return string.Empty;
    }
    //////////////////////////////////////////////
    //////////////////////////////////////////////
    /// <summary>
    /// Get an int from a pick list value name string
    /// </summary>
    /// <param name="attName"></param>
    /// <returns></returns>
    public int PickListValueFromString(string attName,string val)
    {
			var Lst=wrapper.Util.SortedStringListFromPickList(attName,SchemaName);
      
			if(Lst.ContainsKey(val))
			{
				return Lst[val];
			}
			// A label that is not in the list gives 0, which callers cannot tell apart from a real
			// option 0.
			return 0;
    } 
	}
}
