/*
 * Defines a builder that creates a CRM many-to-many relationship, plus two dynamic-entity wrappers
 * for the "queue" and "discounttype" entities. The builder's properties hold length-checked names,
 * a language code and menu settings for each side. Build copies them into a ManyToManyMetadata
 * object, wraps that in a CreateManyToManyRequest and runs it through a CrmWrapper4, keeping the
 * response so ManyToManyRelationshipId can report the new id. Each DynEntity subclass exposes CRM
 * attributes as typed properties that read and write the base class's property store by attribute
 * name. A static constructor creates each wrapper's nested DFactor subclass, whose Build overloads
 * make a wrapper from nothing, a fetched entity, a primary field value or a key.
 */
using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper.CRM4Meta;
using System.Xml.XPath;
using System.Threading;
using System.Globalization;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Mutable builder. The constructor sets the schema name, both entity names and the language.
    /// Set IntersectEntitySchemaName and any menu options before calling Build, then read
    /// ManyToManyRelationshipId afterwards.
    /// </summary>
    public class Many2ManyRelationBuilder
    {
        /// <summary>
        /// Stays null until a Build call actually executes the request through a CrmWrapper4. A
        /// later Build that sends nothing, or that throws before the assignment, leaves the earlier
        /// response in place.
        /// </summary>
        private CreateManyToManyResponse manyToManyResponse;
        /// <summary>
        /// Reads the id from the stored response. It is therefore Guid.Empty before the first
        /// executed Build, and after that it keeps the last created id even across later calls that
        /// send nothing.
        /// </summary>
        public Guid ManyToManyRelationshipId
        {
            get
            {
                if (manyToManyResponse != null)
                    return manyToManyResponse.ManyToManyRelationshipId.Value;

                return Guid.Empty;
            }
        }
        /// <summary>
        /// Length limits for the setters. SchemaName, both entity logical names and the intersect
        /// name are all checked against EntitySchemaNameMaxLen, so a 39-character name is stored
        /// and a 40-character one throws ArgumentException.
        /// </summary>
        public const int AttributeSchemaNameMaxLen = 41;
        public const int EntityDisplayNameMaxLen = 82;
        public const int EntitySchemaNameMaxLen = 39;
        public const int RelationshipSchemaNameMaxLen = 41;

        /// <summary>
        /// One metadata object per builder, reused by every Build call. Each call overwrites the
        /// fields it sets, so the latest property values are what get sent.
        /// </summary>
        private ManyToManyMetadata manyToManyRelationship = new ManyToManyMetadata();
        protected string _SchemaName = String.Empty;
        public string SchemaName
        {
            get { return _SchemaName; }
            // Checks the length before storing, so on failure the previous value is kept. A null
            // value fails at the Length read with NullReferenceException rather than
            // ArgumentException, and nothing is traced in that case.
            set 
            {
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    String sErr = "[E]MetaDataBuilder SchemaName max len is 39.";
                    // Trace.WriteLine treats its second argument as the category. The category
                    // comes from CRMMetaTrace when its switch is verbose and from
                    // InstallTraceSwitchW otherwise, but whether to trace at all depends only on
                    // CRMMetaTrace's error level.
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }
                _SchemaName = value; 
            }
        }

        protected string _Entity1LogicalName = String.Empty;
        public string Entity1LogicalName
        {
            get { return _Entity1LogicalName; }
            // Same length rule, failure behaviour and trace path as SchemaName. Build copies the
            // value into the metadata's Entity1LogicalName.
            set
            {
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    String sErr = "[E]Many2ManyRelationBuilder SchemaName max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }
                _Entity1LogicalName = value;
            }
        }
        protected string _Entity2LogicalName = String.Empty;
        public string Entity2LogicalName
        {
            get { return _Entity2LogicalName; }
            // Same checks as Entity1LogicalName. Build copies the value into the metadata's
            // Entity2LogicalName.
            set
            {
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    String sErr = "[E]Many2ManyRelationBuilder SchemaName max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }
                _Entity2LogicalName = value;
            }
        }
        protected string _IntersectEntitySchemaName = String.Empty;
        public string IntersectEntitySchemaName
        {
            get { return _IntersectEntitySchemaName; }
            // The constructor does not set this, so it stays the empty string unless assigned
            // before Build. Build puts it on the request unchanged.
            set
            {
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    String sErr = "[E]Many2ManyRelationBuilder SchemaName max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }

                _IntersectEntitySchemaName = value;
            }
        }

        /// <summary>
        /// Defaults to the LCID of the culture of the thread that creates the builder, for example
        /// 1033 under en-US. The constructor replaces it unless given -1, and Build uses it for
        /// both menu labels.
        /// </summary>
        private int _langCode = Thread.CurrentThread.CurrentCulture.LCID;
        public int LangCode
        {
            get { return _langCode; }
            set { _langCode = value; }
        }
        //Entity 1
        private AssociatedMenuBehavior _Entity1AssociatedMenuBehavior = AssociatedMenuBehavior.UseLabel;
        /// <summary>
        /// Stored as the CRM4Meta enum but exposed as the Internal enum. Casts between enum types
        /// convert by underlying number, so each member of both enums must have matching values.
        /// The default is UseLabel.
        /// </summary>
        public InternalAssociatedMenuBehavior Entity1AssociatedMenuBehavior
        {
            get { return (InternalAssociatedMenuBehavior)_Entity1AssociatedMenuBehavior; }
            set { _Entity1AssociatedMenuBehavior = (AssociatedMenuBehavior)value; }
        }
        protected string _Entity1AssociatedMenuLabel = String.Empty;
        public string Entity1AssociatedMenuLabel
        {
            get { return _Entity1AssociatedMenuLabel; }
            set
            {
                // Labels up to 200 characters are accepted, so 200 passes and 201 throws. Build
                // turns the stored text into a single-language label using LangCode.
                if (value.Length > 200)
                {
                    String sErr = "[E]Many2ManyRelationBuilder Entity1AssociatedMenuLabel max len is 200.";
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }

                _Entity1AssociatedMenuLabel = value;
            }
        }
        /// <summary>
        /// Starts at 10000 when the caller never sets an order. Build wraps the value in a new
        /// CrmNumber and does not range-check it.
        /// </summary>
        protected Int32 _Entity1AssociatedMenuOrder = 10000;
        public Int32 Entity1AssociatedMenuOrder
        {
            get { return _Entity1AssociatedMenuOrder; }
            set { _Entity1AssociatedMenuOrder = value; }
        }

        /// <summary>
        /// Has no initializer, so it holds the enum's default, the value zero, until set. Build
        /// sends that value as is.
        /// </summary>
        private AssociatedMenuGroup _Entity1AssociatedMenuGroup;
        public InternalAssociatedMenuGroup Entity1AssociatedMenuGroup
        {
            get { return (InternalAssociatedMenuGroup)_Entity1AssociatedMenuGroup; }
            set { _Entity1AssociatedMenuGroup = (AssociatedMenuGroup)value; }
        }

        //Entity 2
        private AssociatedMenuBehavior _Entity2AssociatedMenuBehavior = AssociatedMenuBehavior.UseLabel;
        /// <summary>
        /// Entity 2 mirrors entity 1: the same UseLabel default, the 200-character label limit,
        /// order 10000 and the same numeric enum casts. Build fills the Entity2 side of the
        /// metadata from these fields.
        /// </summary>
        public InternalAssociatedMenuBehavior Entity2AssociatedMenuBehavior
        {
            get { return (InternalAssociatedMenuBehavior)_Entity2AssociatedMenuBehavior; }
            set { _Entity2AssociatedMenuBehavior = (AssociatedMenuBehavior)value; }
        }

        protected string _Entity2AssociatedMenuLabel = String.Empty;
        public string Entity2AssociatedMenuLabel
        {
            get { return _Entity2AssociatedMenuLabel; }
            set
            {
                if (value.Length > 200)
                {
                    String sErr = "[E]Many2ManyRelationBuilder Entity2AssociatedMenuLabel max len is 200.";
                    if (CRMMetaTrace.Sw.TraceError)
                        Trace.WriteLine(sErr, CRMMetaTrace.Sw.TraceVerbose
                            ? CRMMetaTrace.Sw.Info
                            : InstallTraceSwitchW.Sw.Info);

                    throw new ArgumentException(sErr);
                }

                _Entity2AssociatedMenuLabel = value;
            }
        }
        protected Int32 _Entity2AssociatedMenuOrder = 10000;
        public Int32 Entity2AssociatedMenuOrder
        {
            get { return _Entity2AssociatedMenuOrder; }
            set { _Entity2AssociatedMenuOrder = value; }
        }

        private AssociatedMenuGroup _Entity2AssociatedMenuGroup;
        public InternalAssociatedMenuGroup Entity2AssociatedMenuGroup
        {
            get { return (InternalAssociatedMenuGroup)_Entity2AssociatedMenuGroup; }
            set { _Entity2AssociatedMenuGroup = (AssociatedMenuGroup)value; }
        }

        /// <summary>
        /// Assigns through the property setters, so an over-long or null name throws here. The
        /// names are checked in order, so a bad schemaName fails before either entity name is
        /// examined.
        /// </summary>
        public Many2ManyRelationBuilder(string schemaName, string entity1LogicalName, string entity2LogicalName, int langCode)
        {
            // The start message is formatted only when either switch is verbose, so no string work
            // is done otherwise.
            if (CRMMetaTrace.Sw.TraceVerbose ||
                InstallTraceSwitchW.Sw.TraceVerbose)
            {
                String sMsg = String.Format(CultureInfo.InvariantCulture,
                    "[V]Many2ManyRelationBuilder Ctor BEG SchemaName: {0}, Entity1: {1}, Entity2: {2}, LangCode: {3}", schemaName, entity1LogicalName, entity2LogicalName, langCode);

                Trace.WriteLine(sMsg, CRMMetaTrace.Sw.TraceVerbose
                    ? CRMMetaTrace.Sw.Info
                    : InstallTraceSwitchW.Sw.Info);
            }

            this.SchemaName = schemaName;
            this.Entity1LogicalName = entity1LogicalName;
            this.Entity2LogicalName = entity2LogicalName;

            // -1 keeps the thread-culture default. Any other value, including 0, replaces it
            // without validation.
            if (langCode != -1)
                this._langCode = langCode;

        }

        /// <summary>
        /// Fills the shared metadata from the current properties and wraps it with the intersect
        /// name in a create request. Only when wrapper4 is a CrmWrapper4 is the request executed
        /// via adminMetaExecuteRaw and the response stored. For any other wrapper, including null,
        /// nothing is sent and no error is raised. Exceptions, including a failed cast of the
        /// result to CreateManyToManyResponse, are traced and rethrown.
        /// </summary>
        public void Build(CRMWrapperBase wrapper4, bool publish)
        {
            String description = String.Format("Created by ZenreNo on {0}.", DateTime.Now);
            try
            {
                manyToManyRelationship.SchemaName = SchemaName;
                manyToManyRelationship.Entity1LogicalName = Entity1LogicalName;

                // Each side's behavior, group and order go into freshly created holder objects.
                // Their values come from the private CRM4Meta-typed fields, so no cast back from
                // the Internal enums is needed here.
                manyToManyRelationship.Entity1AssociatedMenuBehavior = new CrmAssociatedMenuBehavior();
                manyToManyRelationship.Entity1AssociatedMenuBehavior.Value = _Entity1AssociatedMenuBehavior;
                manyToManyRelationship.Entity1AssociatedMenuGroup = new CrmAssociatedMenuGroup();
                manyToManyRelationship.Entity1AssociatedMenuGroup.Value = _Entity1AssociatedMenuGroup;
                // Both sides use the same LangCode, so both menu labels are sent in one language.
                // An empty label string is passed to CreateSingleLabel as is.
                manyToManyRelationship.Entity1AssociatedMenuLabel = CRMUtil4.CreateSingleLabel(Entity1AssociatedMenuLabel, LangCode);
                manyToManyRelationship.Entity1AssociatedMenuOrder = new CrmNumber();
                manyToManyRelationship.Entity1AssociatedMenuOrder.Value = Entity1AssociatedMenuOrder;

                manyToManyRelationship.Entity2LogicalName = Entity2LogicalName;

                manyToManyRelationship.Entity2AssociatedMenuBehavior = new CrmAssociatedMenuBehavior();
                manyToManyRelationship.Entity2AssociatedMenuBehavior.Value = _Entity2AssociatedMenuBehavior;
                manyToManyRelationship.Entity2AssociatedMenuGroup = new CrmAssociatedMenuGroup();
                manyToManyRelationship.Entity2AssociatedMenuGroup.Value = _Entity2AssociatedMenuGroup;
                manyToManyRelationship.Entity2AssociatedMenuLabel = CRMUtil4.CreateSingleLabel(Entity2AssociatedMenuLabel, LangCode);
                manyToManyRelationship.Entity2AssociatedMenuOrder = new CrmNumber();
                manyToManyRelationship.Entity2AssociatedMenuOrder.Value = Entity2AssociatedMenuOrder;


                // The request carries the intersect name separately from the relationship
                // metadata, which holds the schema name and both sides' settings.
                CreateManyToManyRequest req = new CreateManyToManyRequest();
                req.IntersectEntitySchemaName = IntersectEntitySchemaName;
                req.ManyToManyRelationship = manyToManyRelationship;

                // An "is" check is false for null as well as for other wrapper types, which is why
                // such calls return quietly. The cast of the result throws InvalidCastException if
                // another response type comes back.
                if( wrapper4 is CrmWrapper4 )
                    manyToManyResponse = (CreateManyToManyResponse)((CrmWrapper4)wrapper4).adminMetaExecuteRaw(req);
            
            }
            catch (Exception e)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    String sMsg = String.Format(CultureInfo.InvariantCulture,
                        "[E]Many2ManyRelationBuilder Build ex: {0}", e);

                    Trace.WriteLine(sMsg, CRMMetaTrace.Sw.TraceVerbose
                        ? CRMMetaTrace.Sw.Info
                        : InstallTraceSwitchW.Sw.Info);
                }

                // "throw;" rethrows the original exception object, so callers see the original
                // stack trace after the trace line is written.
                throw;
            }
        }
    }


    /// <summary>
    /// Typed view of a "queue" record. Each attribute property is tagged with CrmDyn("queue") and
    /// forwards to the base class's accessors keyed by the attribute's name.
    /// </summary>
    public class ADNDynQueue : DynEntity
    {
        /// <summary>
        /// A queue reports no owner property but does report a business unit, which matches the
        /// businessunitid lookup further down.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }
        public override bool HasBusinessUnitProperty
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Used by Ftor.Build() with no arguments. It relies on the base parameterless constructor,
        /// so no entity name is passed from here.
        /// </summary>
        public ADNDynQueue()
        {
        }
        /// <summary>
        /// An empty string leaves name unset. Any other value, including null, is stored as the
        /// name through AddStringProperty.
        /// </summary>
        public ADNDynQueue(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "queue")
        {
            if (PrimaryFiedlValue != string.Empty)
            {
                this.name = PrimaryFiedlValue;
            }
        }
        public ADNDynQueue(CRMWrapperBase w, Guid CrmId)
            : base(w, "queue", CrmId)
        {
        }
        /// <summary>
        /// Wraps an already fetched dynamic entity, passing null for both the property descriptors
        /// and the column set.
        /// </summary>
        public ADNDynQueue(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "queue", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null)
        {
        }
        public ADNDynQueue(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "queue", e, prop, s)
        {
        }

        /// <summary>
        /// The ResetWrapperHandler overloads mirror the wrapper-based ones, giving the base class
        /// the handler instead of a wrapper instance.
        /// </summary>
        public ADNDynQueue(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "queue")
        {
            if (PrimaryFiedlValue != string.Empty)
            {
                this.name = PrimaryFiedlValue;
            }
        }

        public ADNDynQueue(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "queue", CrmId)
        {
        }
        public ADNDynQueue(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "queue", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null)
        {
        }
        public ADNDynQueue(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "queue", e, prop, s)
        {
        }



        /// <summary>
        /// Primary key of the queue, held as a key property under "queueid".
        /// </summary>
        [CrmDyn("queue")]
        public Guid queueid
        {
            get
            {
                return this.KeyPropertyValue("queueid");
            }
            set
            {
                this.AddKeyProperty("queueid", value);
            }
        }

        /// <summary>
        /// Writes the key only when it is missing or differs from crmId, so setting the same id
        /// again does not re-add the key property.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (false == dicProperty.ContainsKey("queueid") ||
                this.KeyPropertyValue("queueid") != crmId)
            {
                queueid = crmId;
            }
        }

        /// <summary>
        /// The setter ignores its value, so the primary field name is always "name".
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "name";
            }
            set
            {
            }
        }

        /// <summary>
        /// This and PrimaryKeyGuidValue route the base class's generic primary accessors to name
        /// and queueid.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.queueid;
            }
            set
            {
                this.queueid = value;
            }
        }

        [CrmDyn("queue")]
        public override string name
        {
            get
            {
                return this.StringPropertyValue("name");
            }
            set
            {
                this.AddStringProperty("name", value);
            }
        }

        [CrmDyn("queue")]
        public string description
        {
            get
            {
                return this.StringPropertyValue("description");
            }
            set
            {
                this.AddStringProperty("description", value);
            }
        }

        [CrmDyn("queue")]
        public string emailaddress
        {
            get
            {
                return this.StringPropertyValue("emailaddress");
            }
            set
            {
                this.AddStringProperty("emailaddress", value);
            }
        }

        [CrmDyn("queue")]
        public string emailpassword
        {
            get
            {
                return this.StringPropertyValue("emailpassword");
            }
            set
            {
                this.AddStringProperty("emailpassword", value);
            }
        }
      
        [CrmDyn("queue")]
        public string emailusername
        {
            get
            {
                return this.StringPropertyValue("emailusername");
            }
            set
            {
                this.AddStringProperty("emailusername", value);
            }
        }
              
        [CrmDyn("queue")]
        public bool allowemailcredentials
        {
            get
            {
                return this.BooleanPropertyValue("allowemailcredentials");
            }
            set
            {
                this.AddBooleanProperty("allowemailcredentials", value);
            }
        }

        [CrmDyn("queue")]
        public bool ignoreunsolicitedemail
        {
            get
            {
                return this.BooleanPropertyValue("ignoreunsolicitedemail");
            }
            set
            {
                this.AddBooleanProperty("ignoreunsolicitedemail", value);
            }
        }

        /// <summary>
        /// Picklists are read and written as integers. The companion Label property gives the
        /// display text for the stored value.
        /// </summary>
        [CrmDyn("queue")]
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
        /// Returns the empty string when the record lacks the attribute instead of calling
        /// PicklistPropertyLabelValue. The other Label and Name properties in this class follow the
        /// same pattern.
        /// </summary>
        public string incomingemaildeliverymethodLabel
        {
            get
            {
                if (this.ContainsKey("incomingemaildeliverymethod"))
                {
                    return this.PicklistPropertyLabelValue("incomingemaildeliverymethod");
                }

                return string.Empty;
            }
        }
      

        [CrmDyn("queue")]
        public int incomingemailfilteringmethod
        {
            get
            {
                return this.PicklistPropertyIntValue("incomingemailfilteringmethod");
            }
            set
            {
                this.AddPicklistProperty("incomingemailfilteringmethod", value);
            }
        }
        public string incomingemailfilteringmethodLabel
        {
            get
            {
                if (this.ContainsKey("incomingemailfilteringmethod"))
                {
                    return this.PicklistPropertyLabelValue("incomingemailfilteringmethod");
                }

                return string.Empty;
            }
        }
        
        [CrmDyn("queue")]
        public bool isfaxqueue
        {
            get
            {
                return this.BooleanPropertyValue("isfaxqueue");
            }
            set
            {
                this.AddBooleanProperty("isfaxqueue", value);
            }
        }

        [CrmDyn("queue")]
        public int outgoingemaildeliverymethod
        {
            get
            {
                return this.PicklistPropertyIntValue("outgoingemaildeliverymethod");
            }
            set
            {
                this.AddPicklistProperty("outgoingemaildeliverymethod", value);
            }
        }
        public string outgoingemaildeliverymethodLabel
        {
            get
            {
                if (this.ContainsKey("outgoingemaildeliverymethod"))
                {
                    return this.PicklistPropertyLabelValue("outgoingemaildeliverymethod");
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// The setter names "systemuser" as the lookup's target entity. primaryuserName returns the
        /// related record's name, or the empty string when the attribute is absent.
        /// </summary>
        [CrmDyn("queue")]
        public Guid primaryuserid
        {
            get
            {
                return this.LookupPropertyValue("primaryuserid");
            }
            set
            {
                this.AddLookupProperty("primaryuserid", "systemuser", value);
            }
        }
        public string primaryuserName
        {
            get
            {
                if (this.ContainsKey("primaryuserid"))
                {
                    return this.LookupPropertyName("primaryuserid");
                }

                return string.Empty;
            }
        }
        
        /// <summary>
        /// Unlike the picklists, this getter checks for the attribute first and returns 0 when it
        /// is missing.
        /// </summary>
        [CrmDyn("queue")]
        public int queuesemantics
        {
            get
            {
                if (this.ContainsKey("queuesemantics"))
                {
                    return this.NumberPropertyValue("queuesemantics");
                }

                return 0;
            }
            set
            {
                this.AddNumberProperty("queuesemantics", value);
            }
        }
        
        [CrmDyn("queue")]
        public int queuetypecode
        {
            get
            {
                return this.PicklistPropertyIntValue("queuetypecode");
            }
            set
            {
                this.AddPicklistProperty("queuetypecode", value);
            }
        }
        public string queuetypecodeLabel
        {
            get
            {
                if (this.ContainsKey("queuetypecode"))
                {
                    return this.PicklistPropertyLabelValue("queuetypecode");
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Read-only override. It returns Guid.Empty when the record carries no organizationid;
        /// organizationName likewise returns the empty string.
        /// </summary>
        [CrmDyn("queue")]
        public override Guid organizationid
        {
            get
            {
                if (this.ContainsKey("organizationid"))
                {
                    return this.LookupPropertyValue("organizationid");
                }
                return Guid.Empty;
            }
            
        }

        public override string organizationName
        {
            get
            {
                if (this.ContainsKey("organizationid"))
                {
                    return this.LookupPropertyName("organizationid");
                }
                return string.Empty;
            }

        }

        /// <summary>
        /// The setter names "businessunit" as the lookup target, matching HasBusinessUnitProperty
        /// returning true.
        /// </summary>
        [CrmDyn("queue")]
        public Guid businessunitid
        {
            get
            {
                return this.LookupPropertyValue("businessunitid");
            }
            set
            {
                this.AddLookupProperty("businessunitid", "businessunit", value);
            }
        }
        /// <summary>
        /// Tagged with CrmDyn but read-only, because its value comes from the businessunitid
        /// lookup.
        /// </summary>
        [CrmDyn("queue")]
        public string businessunitName
        {
            get
            {
                if (this.ContainsKey("businessunitid"))
                {
                    return this.LookupPropertyName("businessunitid");
                }

                return string.Empty;
            }
        }
       
        


        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. The Ftor
        /// instance is discarded, so the only effect is whatever the DFactor base constructor does
        /// with the "queue" name.
        /// </summary>
        static ADNDynQueue()
        {
            Ftor f = new Ftor();
        }

        /// <summary>
        /// Factory whose Build overloads create a queue wrapper from nothing, from a fetched entity
        /// with property descriptors, from a name or from an id.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("queue")
            {}

            public override string DynTypename
            {
                get
                {
                    return "queue";
                }
            }
            public override System.Type DynType
            {
                get
                {
                    return typeof(ADNDynQueue);
                }
            }

            public override DynEntity Build()
            {
                return new ADNDynQueue();
            }

            /// <summary>
            /// Passes null for the column set, so only the supplied property descriptors accompany
            /// the fetched entity.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynQueue(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynQueue(w,PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynQueue(w, PrimaryKeyValue);
            }
            
        }
    }

    /// <summary>
    /// Typed view of a "discounttype" record that follows ADNDynQueue's pattern. It reports no
    /// owner, no owning user and no business unit, and adds an amount flag, a currency lookup and a
    /// description.
    /// </summary>
    public class ADNDynDiscountType : DynEntity
    {
        #region properties Overrides
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }
        public override bool HasOwninguser
        {
            get
            {
                return false;
            }
        }
        public override bool HasBusinessUnitProperty
        {
            get
            {
                return false;
            }
        }
        public override bool OwningbusinessunitAsUniqueIdentifier
        {
            get
            {
                return false;
            }
        }
        #endregion

        public ADNDynDiscountType()
        {
        }
        /// <summary>
        /// An empty discountName leaves name unset. Unlike the queue, this class has no
        /// ResetWrapperHandler constructor that takes a name.
        /// </summary>
        public ADNDynDiscountType(CRMWrapperBase w, string discountName)
            : base(w, "discounttype")
        {
            if (discountName != string.Empty)
            {
                this.name = discountName;
            }
        }
        public ADNDynDiscountType(CRMWrapperBase w, Guid CrmId)
            : base(w, "discounttype", CrmId)
        {
        }
        public ADNDynDiscountType(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "discounttype", CrmId)
        {
        }
        public ADNDynDiscountType(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "discounttype", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null)
        {
        }
        public ADNDynDiscountType(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "discounttype", e, (PropertyDescriptorCollection)null, (InternalColumnSet)null)
        {
        }
        public ADNDynDiscountType(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "discounttype", e, prop, s)
        {
        }

        public ADNDynDiscountType(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "discounttype", e, prop, s)
        {
        }

        #region primary key
        [CrmDyn("discounttype")]
        public Guid discounttypeid
        {
            get
            {
                return this.KeyPropertyValue("discounttypeid");
            }
            set
            {
                this.AddKeyProperty("discounttypeid", value);
            }
        }

        /// <summary>
        /// Same rule as the queue's key: the key property is written only when it is missing or
        /// differs from crmId.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (false == dicProperty.ContainsKey("discounttypeid") ||
                this.KeyPropertyValue("discounttypeid") != crmId)
            {
                discounttypeid = crmId;
            }
        }
        #endregion

        #region PrimaryField
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return this.discounttypeid;
            }
            set
            {
                this.discounttypeid = value;
            }
        }
        /// <summary>
        /// Every entity has primary field
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "name";
            }
            set
            {
            }
        }
        /// <summary>
        ///  Entity primary field value
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        #endregion


        [CrmDyn("discounttype")]
        public bool isamounttype
        {
            get
            {
                return BooleanPropertyValue("isamounttype");
            }
            set
            {
                AddBooleanProperty("isamounttype", value);
            }
        }

        /// <summary>
        /// The setter names "transactioncurrency" as the lookup's target entity.
        /// </summary>
        [CrmDyn("discounttype")]
        public Guid transactioncurrencyid
        {
            get
            {
                return LookupPropertyValue("transactioncurrencyid");
            }
            set
            {
                this.AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
            }
        }
        /// <summary>
        /// Reads the lookup name without a ContainsKey check, so for a missing attribute it returns
        /// whatever LookupPropertyName gives. The queue's name properties check first.
        /// </summary>
        public string transactioncurrencyName
        {
            get
            {
                return this.LookupPropertyName("transactioncurrencyid");
            }
        }

        [CrmDyn("discounttype")]
        public string description
        {
            get
            {
                return this.StringPropertyValue("description");
            }
            set
            {
                this.AddStringProperty("description", value);
            }
        }

        /// <summary>
        /// Runs once before first use. The discarded Ftor's only effect is whatever the DFactor
        /// base constructor does with "discounttype".
        /// </summary>
        static ADNDynDiscountType()
        {
            Ftor f = new Ftor();
        }

        /// <summary>
        /// Factory mirroring the queue's: it builds an empty wrapper, one from a fetched entity
        /// with descriptors, one from a name, or one from an id.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("discounttype")
            {}
            
            public override string DynTypename
            {
                get
                {
                    return "discounttype";
                }
            }
            public override System.Type DynType
            {
                get
                {
                    return typeof(ADNDynDiscountType);
                }
            }
            
            public override DynEntity Build()
            {
                return new ADNDynDiscountType();
            }
            
            /// <summary>
            /// Passes null for the column set, as the queue factory does.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynDiscountType(w, dEntity, wproperties, null);
            }
            
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynDiscountType(w, PrimaryFieldValue);
            }
            
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynDiscountType(w, PrimaryKeyValue);
            }

           
        }
    }
}
