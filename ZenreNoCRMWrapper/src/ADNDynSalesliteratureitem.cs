/*
 * Wraps three CRM entity types, salesliteratureitem, organizationstatistic and customeraddress, as
 * typed classes whose properties read and write attributes by schema name through the base-class
 * property helpers. Each class's static constructor creates its nested Ftor once, passing the
 * entity name to the DFactor base. Ftor's Build overloads create instances from nothing, from a
 * fetched InternalDynamicEntity, from a primary field value or from a Guid. The sales literature
 * item class also runs queries. ReadForGrid and ReadAll build an InternalQueryExpression limited
 * to items that have a file name and hand it to GenericDynQueryMultiple, and GetParent loads the
 * parent sales literature through the shared cache.
 */
using System;
using System.Collections.Generic;

using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;



    using System.Diagnostics;
    using System.Globalization;

    
    /// <summary>
    /// 'salesliteratureitem'.<br />
    /// Sales literature item.
    /// </summary>
    public class ADNDynSalesliteratureitem : ADNDynCommonDoc
    { 
     
        /// <summary>
        /// Column list for the extended grid view: 18 attribute names, a superset of the compact
        /// list below, adding fields such as keywords, mimetype, organizationid and the created and
        /// modified audit fields. Every ReadForGrid call with extendedView true uses this array.
        /// </summary>
        private static string[] ExsalesliteratureitemAttributes;
        /// <summary>
        /// Column list for the compact grid view, seven names in all: the key, title, abstract,
        /// author, file name, file size and the parent lookup.
        /// </summary>
        private static string[] salesliteratureitemAttributes;
        
        /// <summary>
        /// Runs once, before the first use of the type, so both column arrays are filled before
        /// ReadForGrid can read them and the factory exists before any instance is built.
        /// </summary>
        static ADNDynSalesliteratureitem()
        {
            ExsalesliteratureitemAttributes = new string[] { "salesliteratureitemid", "title", "abstract", "authorname", "keywords", "iscustomerviewable", "attacheddocumenturl", "mimetype", "filetypecode", "filename", "filesize", "salesliteratureid", "organizationid", "importsequencenumber", "modifiedby", "modifiedon", "createdby", "createdon" };
            salesliteratureitemAttributes = new string[] { "salesliteratureitemid", "title", "abstract", "authorname", "filename", "filesize", "salesliteratureid" };
            
            // The Ftor instance is not stored in a field here. Whatever it does happens in its
            // constructor, which passes the entity name to the DFactor base.
            new Ftor();
        }
        
        /// <summary>
        /// Returns false for this entity, and no owner property is declared below.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 'EntityName'.
        /// </summary>
        public override string SchemaName
        {
            get
            {
                // Fills the cached schema name on first read. Later reads return the stored value,
                // and a null or empty value is filled again on the next read.
                if (string.IsNullOrEmpty(_SchemaName))
                {
                    _SchemaName = @"salesliteratureitem";
                }
                return _SchemaName;
            }
            set
            {
            }
        }

        /// <summary>
        /// 'EntityTypeCode'.
        /// </summary>
        public override TELVELORTypeCodes ADNTypeCode
        {
            get
            {
                // Fixed type code, taken straight from the enumeration on every call with no
                // caching, unlike ObjectTypeCode below.
                return TELVELORTypeCodes.SalesLiteratureItem;
            }
        }

        /// <summary>
        /// 'ObjectTypeCode'.
        /// </summary>
        public override int ObjectTypeCode
        {
            get
            {
                // Zero means not yet set. The first read stores the integer value of
                // TELVELORTypeCodes.SalesLiteratureItem, and each later read returns that cached
                // number, so ADNTypeCode and this property name the same code, once as the enum
                // and once as an int.
                if (_ObjectTypeCode ==0)
                {
                    _ObjectTypeCode = (int)TELVELORTypeCodes.SalesLiteratureItem;
                }
                return _ObjectTypeCode;
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Parameterless constructor used by Ftor.Build() with no arguments. No wrapper, entity
        /// name or record id is passed in here.
        /// </summary>
        public ADNDynSalesliteratureitem()
        {
        }
        
        /// <summary>
        /// Creates an entity bound to a wrapper. A non-empty PrimaryFieldValue is written to title,
        /// the primary field. Only string.Empty skips the write, so a null value is still passed on
        /// to the title setter.
        /// </summary>
        public ADNDynSalesliteratureitem(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, @"salesliteratureitem")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.title = PrimaryFieldValue;
            }
        }
        
        /// <summary>
        /// Binds the new object to an existing record by its CRM Guid, which the base constructor
        /// receives together with the entity name.
        /// </summary>
        public ADNDynSalesliteratureitem(CRMWrapperBase w, System.Guid CrmId)
             : base(w, @"salesliteratureitem", CrmId)
        {
        }
        
        /// <summary>
        /// Wraps an already fetched InternalDynamicEntity, passing null for both the property
        /// descriptors and the column set.
        /// </summary>
        public ADNDynSalesliteratureitem(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, @"salesliteratureitem", e, null, null)
        {
        }
        
        /// <summary>
        /// Wraps a fetched entity together with property descriptors and the column set used to
        /// read it. Ftor's three-argument Build calls this with a null column set.
        /// </summary>
        public ADNDynSalesliteratureitem(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, @"salesliteratureitem", e, prop, s)
        {
        }
        
        /// <summary>
        /// Takes a ResetWrapperHandler instead of a CRMWrapperBase. The title is set under the same
        /// rule: only string.Empty skips the assignment.
        /// </summary>
        public ADNDynSalesliteratureitem(ResetWrapperHandler fn, string PrimaryFieldValue, bool ForCreate)
            : base(fn, @"salesliteratureitem")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.title = PrimaryFieldValue;
            }
        }
        
        /// <summary>
        /// This and the next two ResetWrapperHandler constructors mirror the Guid, entity and
        /// entity-with-descriptors wrapper constructors above, forwarding the same arguments to the
        /// base.
        /// </summary>
        public ADNDynSalesliteratureitem(ResetWrapperHandler fn, System.Guid CrmId)
             : base(fn, @"salesliteratureitem", CrmId)
        {
        }
        
        public ADNDynSalesliteratureitem(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, @"salesliteratureitem", e, null, null)
        {
        }
        
        public ADNDynSalesliteratureitem(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, @"salesliteratureitem", e, prop, s)
        {
        }

        /// <summary>
        /// 'salesliteratureitemId'.<br />
        /// Unique identifier.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public System.Guid salesliteratureitemid
        {
            get
            {
                // Reads the key through KeyPropertyValue. PrimaryKeyGuidValue and SetCrmIdProperty
                // both go through this property, so all key access meets here.
                return KeyPropertyValue("salesliteratureitemid");
            }
            set
            {
                // Stores the key through AddKeyProperty under the schema attribute name
                // salesliteratureitemid.
                AddKeyProperty(@"salesliteratureitemid", value);
            }
        }

        /// <summary>
        /// Writes the id only when dicProperty has no salesliteratureitemid entry or holds a
        /// different Guid. Example: if the entry holds id A, passing A does nothing, while passing
        /// B calls the setter, which stores B through AddKeyProperty.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!this.dicProperty.ContainsKey("salesliteratureitemid")|| KeyPropertyValue("salesliteratureitemid") != crmId)
            {
                salesliteratureitemid = crmId;
            }
        }
        
        /// <summary>
        /// Gives code that works on any DynEntity access to the key. Get and set both go through
        /// salesliteratureitemid, so the two names always report the same Guid.
        /// </summary>
        public override System.Guid PrimaryKeyGuidValue
        {
            get
            {
                return salesliteratureitemid;
            }
            set
            {
                this.salesliteratureitemid = value;
            }
        }

        /// <summary>
        /// 'PrimaryField'.
        /// </summary>
        public override string PrimaryFieldName
        {
            // Names title as the primary field. PrimaryFieldStringValue reads and writes the same
            // attribute, and the string constructors fill it.
            get
            {
                return "title";
            }
            set
            {
            }
        }

        /// <summary>
        /// 'PrimaryField'.<br />
        /// A field that represents primary name attribute for this entity.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            // Forwards to title, so a value set here is the same value the title property and the
            // grid's title column show.
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// 'Abstract'.<br />
        /// This is the abstract of the sales literature item. It is typically used to show internal users a brief summary of the sales literature item.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string wabstract
        {
            // The property is called wabstract, but it reads and writes the attribute named
            // abstract, which is the name used in both grid column lists.
            get
            {
                return StringPropertyValue("abstract");
                
            }
            set
            {
                AddStringProperty(@"abstract", value);
            }
        }

        /// <summary>
        /// 'AttachedDocumentURL'.<br />
        /// Holds the link to an external document associated with this sales literature product. It shows the hyperlink of the external attachment. Select the hyperlink to open the attached document in a new browser window.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string attacheddocumenturl
        {
            // String attribute stored as given. It appears only in the extended grid column list,
            // so a compact ReadForGrid leaves it out.
            get
            {
                return StringPropertyValue("attacheddocumenturl");
                
            }
            set
            {
                AddStringProperty(@"attacheddocumenturl", value);
            }
        }

        /// <summary>
        /// 'AuthorName'.<br />
        /// Shows the name of the author of the sales literature item.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string authorname
        {
            get
            {
                return StringPropertyValue("authorname");
                
            }
            set
            {
                AddStringProperty(@"authorname", value);
            }
        }

        /// <summary>
        /// 'DocumentBody'.<br />
        /// Not used in Microsoft Dynamics CRM.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string documentbody
        {
            // documentbody is in neither grid column list, so ReadForGrid never requests it.
            // ReadAll asks for all columns instead.
            get
            {
                return StringPropertyValue("documentbody");
                
            }
            set
            {
                AddStringProperty(@"documentbody", value);
            }
        }

        /// <summary>
        /// 'FileTypeCode'.<br />
        /// Type of the sales literature item.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public int filetypecode
        {
            // Returns the picklist's integer value. filetypecodeLabel below reads the display
            // label for the same attribute.
            get
            {
                return PicklistPropertyIntValue("filetypecode");
                
            }
            set
            {
                AddPicklistProperty(@"filetypecode", value);
            }
        }

        /// <summary>
        /// Read-only label for filetypecode, taken from PicklistPropertyLabelValue. It has no
        /// setter, so a change goes through filetypecode.
        /// </summary>
        public string filetypecodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("filetypecode");
            }
        }

        /// <summary>
        /// 'IsCustomerViewable'.<br />
        /// To view a sales literature item from the Portal, this value must be true.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public bool iscustomerviewable
        {
            get
            {
                // Boolean flag on the item itself. ReadAll's restrict2CustomerView filter tests
                // the parent sales literature's iscustomerviewable through the link entity, not
                // this field.
                return BooleanPropertyValue("iscustomerviewable");
                
            }
            set
            {
                AddBooleanProperty(@"iscustomerviewable", value);
            }
        }

        /// <summary>
        /// 'Keywords'.<br />
        /// This is the keyword describing the context of the sales literature item. It is typically used to show the sales literature item search keywords used to search for this sales literature item.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string keywords
        {
            get
            {
                return StringPropertyValue("keywords");
                
            }
            set
            {
                AddStringProperty(@"keywords", value);
            }
        }

        /// <summary>
        /// 'OrganizationId'.<br />
        /// Unique identifier for Organization associated with the sales literature item
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public override System.Guid organizationid
        {
            // Read-only override with a getter only. The value comes from the record's data and
            // cannot be assigned through this class.
            get
            {
                return UniqueIdentifierPropertyValue("organizationid");
                
            }
            
        }

        /// <summary>
        /// 'Parent Sales Literature Id'.<br />
        /// Holds the sales literature item associated with the Marketing Literature entity.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public System.Guid salesliteratureid
        {
            get
            {
                // Lookup to the parent sales literature record. The setter records salesliterature
                // as the target entity, and GetParent uses this id to load the parent.
                return LookupPropertyValue("salesliteratureid");
                
            }
            set
            {
                AddLookupProperty(@"salesliteratureid", @"salesliterature", value);
            }
        }

        /// <summary>
        /// Display name of the parent lookup, read from the same salesliteratureid attribute rather
        /// than from a separate field.
        /// </summary>
        public string salesliteratureName
        {
            get
            {
                return LookupPropertyName("salesliteratureid");
            }
        }

        /// <summary>
        /// 'Title'.<br />
        /// Shows the title of the literature item.
        /// </summary>
        [CrmDyn(@"salesliteratureitem")]
        public string title
        {
            // Primary field. PrimaryFieldStringValue and the string constructors all go through
            // this property.
            get
            {
                return StringPropertyValue("title");
                
            }
            set
            {
                AddStringProperty(@"title", value);
            }
        }


        /// <summary>
        ///  GetParent
        /// </summary>
        public ADNDynSalesLiterature GetParent(ResetWrapperHandler fn)
        {
            
            // GetParent loads the parent sales literature with DynEntity.GetFromCache, keyed by
            // the current salesliteratureid and using this entity's wrapper and the given
            // ResetWrapperHandler. The start trace logs the id being looked up.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem GetParent BEG salesliteratureid: {0}.",salesliteratureid), CRMDynTraceSwitch.Sw.Info);
            }

            // The object from the cache call is returned as given. The end trace logs its
            // Retrieved flag under the word found.
            ADNDynSalesLiterature self = DynEntity.GetFromCache<ADNDynSalesLiterature>(@"salesliterature",wrapper,fn,salesliteratureid);
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem GetParent END found: {0}.",self.Retrieved), CRMDynTraceSwitch.Sw.Info);
            }
                
            return self;                    
        }
        
        /// <summary>
        ///  ReadForGrid
        /// </summary>
        
        static public System.Data.DataTable ReadForGrid(CRMWrapperBase wrapper, ResetWrapperHandler fn,bool extendedView)
        {
            // ReadForGrid returns a DataTable of the salesliteratureitem records that have a file
            // name, with the columns chosen by extendedView. Example: false asks for the seven
            // compact columns, true for the eighteen extended ones.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem ReadForGrid BEG extendedView: {0}.",extendedView), CRMDynTraceSwitch.Sw.Info);
            }
            
            // Stays null until the query returns. On failure the exception is rethrown, so the end
            // trace and the return run only after a result has been assigned.
            System.Data.DataTable ADNret = null;

            try
            {            
                // The entity name set here is the same name later given to
                // GenericDynQueryMultiple, salesliteratureitem.
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = @"salesliteratureitem";

                InternalColumnSet cSet = new InternalColumnSet();
                InternalFilterExpression filter = new InternalFilterExpression();                

                // Chooses the column list: true selects the 18-name extended array, false the
                // 7-name compact one.
                if (extendedView)
                {
                    cSet.Attributes = ExsalesliteratureitemAttributes;
                }
                else
                {
                    cSet.Attributes = salesliteratureitemAttributes;
                }
                // Condition that keeps only records whose filename is not null. NotNull takes no
                // operand, so Values is an empty array.
                InternalConditionExpression filter2 = new InternalConditionExpression();
                {
                    filter2.AttributeName = "filename";
                    filter2.Operator = InternalConditionOperator.NotNull;
                    filter2.Values = new object[0];
                }
                // The filter holds this single condition, so no other restriction applies to the
                // grid query.
                filter.Conditions = new InternalConditionExpression[] { filter2 };

                query.ColumnSet = cSet;
                query.Criteria = filter;
                
                // The query runner is created for the same entity with the caller's wrapper and
                // handler. The DataTable from retrieveDatatable becomes the method's result.
                GenericDynQueryMultiple<ADNDynSalesliteratureitem> qM = new GenericDynQueryMultiple<ADNDynSalesliteratureitem>(wrapper,fn,"salesliteratureitem");

                ADNret = qM.retrieveDatatable(query);
            }
            catch (Exception ex)
            {
                // Errors are logged only when the TraceError flag is on. A bare throw rethrows the
                // same exception with its original stack trace, so callers still see the failure.
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[E]ADNDynSalesliteratureitem ReadForGrid ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                // Logs the row count of the returned table once the query has completed.
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem ReadForGrid END Count: {0}", ADNret.Rows.Count), CRMDynTraceSwitch.Sw.Info);
            }

            return ADNret;           
        }


        /// <summary>
        ///  ReadAll.
        /// </summary>

        
        static public System.Collections.Generic.SortedList<System.Guid,ADNDynSalesliteratureitem> ReadAll(CRMWrapperBase wrapper, ResetWrapperHandler fn,bool restrict2CustomerView)
        {
            // ReadAll returns the salesliteratureitem records that have a file name, with all
            // columns, as a SortedList keyed by Guid. When restrict2CustomerView is true, the
            // query also joins to the parent sales literature and keeps only items whose parent
            // has iscustomerviewable equal to true.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem ReadAll BEG restrict2CustomerView: {0}.",restrict2CustomerView), CRMDynTraceSwitch.Sw.Info);
            }
            
            System.Collections.Generic.SortedList<System.Guid,ADNDynSalesliteratureitem> ADNret=null;

            try
            {            
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = @"salesliteratureitem";

                
                InternalFilterExpression filter = new InternalFilterExpression();
    
                // Same not-null filename condition as ReadForGrid, so both methods see the same
                // records when no link is added.
                InternalConditionExpression filter2 = new InternalConditionExpression();
                {
                    filter2.AttributeName = "filename";
                    filter2.Operator = InternalConditionOperator.NotNull;
                    filter2.Values = new object[0];
                }

                // The link is added only for restricted reads. Without it, query.LinkEntities is
                // left unassigned here and no parent record is consulted.
                if (restrict2CustomerView)
                {
                    // Joins from the item's salesliteratureid to the parent's salesliteratureid.
                    // LinkCriteria applies to the parent side of the join.
                    InternalLinkEntity iLink = new InternalLinkEntity();
                    iLink.LinkFromEntityName = "salesliteratureitem";
                    iLink.LinkFromAttributeName = "salesliteratureid";
                    iLink.LinkToEntityName = "salesliterature";
                    iLink.LinkToAttributeName = "salesliteratureid";

                    iLink.LinkCriteria = new InternalFilterExpression();
                    InternalConditionExpression filter3 = new InternalConditionExpression();
                    {
                        filter3.AttributeName = "iscustomerviewable";
                        filter3.Operator = InternalConditionOperator.Equal;
                        // The operand is given as the string true in a string array, while the
                        // NotNull conditions use an empty object array.
                        filter3.Values = new string[] {"true"};
                    }
                    iLink.LinkCriteria.Conditions = new InternalConditionExpression[] { filter3 };
                    query.LinkEntities = new InternalLinkEntity[] { iLink };
                }
             

                // The filename condition is attached after the optional link is built. Both are
                // only assigned to the query object before it runs, so their order does not change
                // the query.
                filter.Conditions = new InternalConditionExpression[] { filter2 };
                // InternalAllColumns asks for every attribute instead of a fixed list, so ReadAll
                // requests fields such as documentbody that ReadForGrid never does.
                query.ColumnSet = new InternalAllColumns();
                query.Criteria = filter;
                
                GenericDynQueryMultiple<ADNDynSalesliteratureitem> qM = new GenericDynQueryMultiple<ADNDynSalesliteratureitem>(wrapper,fn,"salesliteratureitem");

                // retrieveSortedList returns the results keyed by Guid, and the end trace then
                // reads ADNret.Count.
                ADNret = qM.retrieveSortedList(query);                                                
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[E]ADNDynSalesliteratureitem ReadAll ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]ADNDynSalesliteratureitem ReadAll END Count: {0}", ADNret.Count), CRMDynTraceSwitch.Sw.Info);
            }

    
            return ADNret;           
        }

        /// <summary>
        /// Nested factory for this entity type. It reports the CLR type and the entity name, and
        /// its Build overloads call the matching constructors, so code holding a DFactor can create
        /// ADNDynSalesliteratureitem objects without naming the class.
        /// </summary>
        protected class Ftor : DFactor
        {
            /// <summary>
            /// Passes the entity name to the DFactor base constructor. This is the instance the
            /// static constructor creates.
            /// </summary>
            public Ftor()
                : base(@"salesliteratureitem")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynSalesliteratureitem); }
            }

            public override string DynTypename
            {
                get { return @"salesliteratureitem"; }
            }

            /// <summary>
            /// Uses the parameterless constructor, so no wrapper or record is passed to the new
            /// object.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynSalesliteratureitem();
            }

            /// <summary>
            /// Forwards the entity data and property descriptors to the four-argument constructor,
            /// with a null column set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                return new ADNDynSalesliteratureitem(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// Goes through the string constructor, so a non-empty PrimaryFieldValue becomes the
            /// title.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynSalesliteratureitem(w, PrimaryFieldValue);
            }

            /// <summary>
            /// Goes through the Guid constructor, binding the new object to an existing record id.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue)
            {
                return new ADNDynSalesliteratureitem(w, PrimaryKeyValue);
            }
        }

    }
    

    /// <summary>
    /// 'organizationstatistic'.<br />
    /// Organization data object used for compiling dashboard chart statistics.
    /// </summary>
    public class ADNDynOrganizationstatistic : DynEntity
    { 
     
        /// <summary>
        /// Runs once before the first use of the type and creates the nested Ftor for
        /// organizationstatistic, as in the class above.
        /// </summary>
        static ADNDynOrganizationstatistic()
        {
            
            new Ftor();
        }
        
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false. This entity declares no primary field, so no PrimaryFieldName or
        /// PrimaryFieldStringValue overrides appear below.
        /// </summary>
        public override bool HasPrimaryField
        {
            get
            {
                return false;
            }
        }
        
        public ADNDynOrganizationstatistic()
        {
        }
        
        /// <summary>
        /// PrimaryFieldValue is not stored. With no primary field, this constructor only passes the
        /// entity name to the base, so Ftor's Build(w, string) yields an entity with no attribute
        /// taken from that string.
        /// </summary>
        public ADNDynOrganizationstatistic(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, @"organizationstatistic")
        {
        }
        
        public ADNDynOrganizationstatistic(CRMWrapperBase w, System.Guid CrmId)
             : base(w, @"organizationstatistic", CrmId)
        {
        }
        
        public ADNDynOrganizationstatistic(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, @"organizationstatistic", e, null, null)
        {
        }
        
        public ADNDynOrganizationstatistic(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, @"organizationstatistic", e, prop, s)
        {
        }
        
        /// <summary>
        /// The ResetWrapperHandler string constructor likewise passes only the entity name and
        /// leaves PrimaryFieldValue unused.
        /// </summary>
        public ADNDynOrganizationstatistic(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, @"organizationstatistic")
        {
        }
        
        public ADNDynOrganizationstatistic(ResetWrapperHandler fn, System.Guid CrmId)
             : base(fn, @"organizationstatistic", CrmId)
        {
        }
        
        public ADNDynOrganizationstatistic(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, @"organizationstatistic", e, null, null)
        {
        }
        
        public ADNDynOrganizationstatistic(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, @"organizationstatistic", e, prop, s)
        {
        }

        /// <summary>
        /// 'OrganizationStatisticId'.<br />
        /// Unique identifier for the organization data.
        /// </summary>
        [CrmDyn(@"organizationstatistic")]
        public System.Guid organizationstatisticid
        {
            get
            {
                // Key read and written through the key helpers. SetCrmIdProperty and
                // PrimaryKeyGuidValue both go through this property.
                return KeyPropertyValue("organizationstatisticid");
            }
            set
            {
                AddKeyProperty(@"organizationstatisticid", value);
            }
        }

        /// <summary>
        /// Same rule as the other classes: the key is written only when the entry is missing or
        /// holds a different Guid. Passing the Guid already stored leaves dicProperty unchanged.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!this.dicProperty.ContainsKey("organizationstatisticid")|| KeyPropertyValue("organizationstatisticid") != crmId)
            {
                organizationstatisticid = crmId;
            }
        }
        
        public override System.Guid PrimaryKeyGuidValue
        {
            get
            {
                return organizationstatisticid;
            }
            set
            {
                this.organizationstatisticid = value;
            }
        }

        /// <summary>
        /// 'Hour'.<br />
        /// Hour in a day for which to get a dashboard chart statistic.
        /// </summary>
        [CrmDyn(@"organizationstatistic")]
        public int hour
        {
            get
            {
                // Whole-number attribute read through NumberPropertyValue and written through
                // AddNumberProperty, as are statistictype and statisticvalue below.
                return NumberPropertyValue("hour");
                
            }
            set
            {
                AddNumberProperty(@"hour", value);
            }
        }

        /// <summary>
        /// 'ServerName'.<br />
        /// Not used in Microsoft Dynamics CRM.
        /// </summary>
        [CrmDyn(@"organizationstatistic")]
        public string servername
        {
            get
            {
                return StringPropertyValue("servername");
                
            }
            set
            {
                AddStringProperty(@"servername", value);
            }
        }

        /// <summary>
        /// 'StatisticType'.<br />
        /// Statistic type for which to get chart dashboard data: 1 – Sales funnel, 2 – SLA compliance, 3 – Top sales,  4 –Outlook e-mail.
        /// </summary>
        [CrmDyn(@"organizationstatistic")]
        public int statistictype
        {
            get
            {
                // The type codes are stored through the number helpers rather than as a picklist,
                // so this class has no label property for them.
                return NumberPropertyValue("statistictype");
                
            }
            set
            {
                AddNumberProperty(@"statistictype", value);
            }
        }

        /// <summary>
        /// 'StatisticValue'.<br />
        /// The actual value of the dashboard chart statistic.
        /// </summary>
        [CrmDyn(@"organizationstatistic")]
        public int statisticvalue
        {
            get
            {
                return NumberPropertyValue("statisticvalue");
                
            }
            set
            {
                AddNumberProperty(@"statisticvalue", value);
            }
        }


        /// <summary>
        /// Factory matching the sales literature item's Ftor. Build(w, string) calls the string
        /// constructor, which drops the value.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base(@"organizationstatistic")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynOrganizationstatistic); }
            }

            public override string DynTypename
            {
                get { return @"organizationstatistic"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynOrganizationstatistic();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                // Forwards the entity data and property descriptors to the four-argument
                // constructor, with a null column set.
                return new ADNDynOrganizationstatistic(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynOrganizationstatistic(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue)
            {
                return new ADNDynOrganizationstatistic(w, PrimaryKeyValue);
            }
        }

    }
    

    /// <summary>
    /// 'customeraddress'.<br />
    /// Stores customer addresses and address details, such as street, city, state or province, zip code, and country.
    /// </summary>
    public class ADNDynCustomeraddress : DynEntity
    { 
     
        /// <summary>
        /// Creates the nested Ftor once, before the first use of the type.
        /// </summary>
        static ADNDynCustomeraddress()
        {
            
            new Ftor();
        }
        
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true while HasOwnerProperty returns false. The owning business unit and owning
        /// user are exposed as the lookups owningbusinessunit and owninguser further down.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        {
            get
            {
                return true;
            }
        }
        
        public ADNDynCustomeraddress()
        {
        }
        
        /// <summary>
        /// A non-empty PrimaryFieldValue is written to name, the primary field. Only string.Empty
        /// skips it, so a null value reaches the name setter.
        /// </summary>
        public ADNDynCustomeraddress(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, @"customeraddress")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.name = PrimaryFieldValue;
            }
        }
        
        public ADNDynCustomeraddress(CRMWrapperBase w, System.Guid CrmId)
             : base(w, @"customeraddress", CrmId)
        {
        }
        
        public ADNDynCustomeraddress(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, @"customeraddress", e, null, null)
        {
        }
        
        public ADNDynCustomeraddress(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, @"customeraddress", e, prop, s)
        {
        }
        
        /// <summary>
        /// ResetWrapperHandler counterpart of the constructor above, with the same empty-string
        /// rule for name.
        /// </summary>
        public ADNDynCustomeraddress(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, @"customeraddress")
        {
            if (PrimaryFieldValue != string.Empty)
            {
                this.name = PrimaryFieldValue;
            }
        }
        
        public ADNDynCustomeraddress(ResetWrapperHandler fn, System.Guid CrmId)
             : base(fn, @"customeraddress", CrmId)
        {
        }
        
        public ADNDynCustomeraddress(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, @"customeraddress", e, null, null)
        {
        }
        
        public ADNDynCustomeraddress(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, @"customeraddress", e, prop, s)
        {
        }

        /// <summary>
        /// 'CustomerAddressId'.<br />
        /// Unique identifier for customer address associated with the entity.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public System.Guid customeraddressid
        {
            get
            {
                return KeyPropertyValue("customeraddressid");
            }
            set
            {
                AddKeyProperty(@"customeraddressid", value);
            }
        }

        /// <summary>
        /// Writes the id only when no customeraddressid entry exists or the stored Guid differs. An
        /// equal Guid leaves dicProperty alone.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!this.dicProperty.ContainsKey("customeraddressid")|| KeyPropertyValue("customeraddressid") != crmId)
            {
                customeraddressid = crmId;
            }
        }
        
        public override System.Guid PrimaryKeyGuidValue
        {
            get
            {
                return customeraddressid;
            }
            set
            {
                this.customeraddressid = value;
            }
        }

        /// <summary>
        /// 'PrimaryField'.
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                // The primary field is name, shared with PrimaryFieldStringValue and the string
                // constructors.
                return "name";
            }
            set
            {
            }
        }

        /// <summary>
        /// 'PrimaryField'.<br />
        /// A field that represents primary name attribute for this entity.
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

        /// <summary>
        /// 'AddressNumber'.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int addressnumber
        {
            get
            {
                // Numeric attribute read through NumberPropertyValue. Unlike the code fields
                // below, it has no label property.
                return NumberPropertyValue("addressnumber");
                
            }
            set
            {
                AddNumberProperty(@"addressnumber", value);
            }
        }

        /// <summary>
        /// 'AddressTypeCode'.<br />
        /// Select the type of address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int addresstypecode
        {
            get
            {
                // Picklist integer. addresstypecodeLabel below reads its display label from the
                // same attribute.
                return PicklistPropertyIntValue("addresstypecode");
                
            }
            set
            {
                AddPicklistProperty(@"addresstypecode", value);
            }
        }

        /// <summary>
        /// Label properties such as this one carry the CrmDyn attribute but have only a getter, so
        /// they can be read and never assigned.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string addresstypecodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("addresstypecode");
            }
        }

        /// <summary>
        /// 'City'.<br />
        /// Type the city for the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string city
        {
            get
            {
                return StringPropertyValue("city");
                
            }
            set
            {
                AddStringProperty(@"city", value);
            }
        }

        /// <summary>
        /// 'Country'.<br />
        /// Type the country or region for the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string country
        {
            get
            {
                return StringPropertyValue("country");
                
            }
            set
            {
                AddStringProperty(@"country", value);
            }
        }

        /// <summary>
        /// 'County'.<br />
        /// Type the county for the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string county
        {
            get
            {
                return StringPropertyValue("county");
                
            }
            set
            {
                AddStringProperty(@"county", value);
            }
        }

        /// <summary>
        /// 'Fax'.<br />
        /// Type the fax number associated with the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string fax
        {
            get
            {
                return StringPropertyValue("fax");
                
            }
            set
            {
                AddStringProperty(@"fax", value);
            }
        }

        /// <summary>
        /// 'FreightTermsCode'.<br />
        /// Select the freight terms for the address to make sure shipping orders are processed correctly.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int freighttermscode
        {
            get
            {
                // Picklist for freight terms. The value and its label come from the same
                // attribute, freighttermscode.
                return PicklistPropertyIntValue("freighttermscode");
                
            }
            set
            {
                AddPicklistProperty(@"freighttermscode", value);
            }
        }

        [CrmDyn(@"customeraddress")]
        public string freighttermscodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("freighttermscode");
            }
        }

        /// <summary>
        /// 'Latitude'.<br />
        /// Type the latitude value for the address for use in mapping and other applications.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public double latitude
        {
            get
            {
                // Read as a double through DoublePropertyValue but stored through
                // AddFloatProperty. Longitude uses the same pair of helpers.
                return DoublePropertyValue("latitude");
                
            }
            set
            {
                AddFloatProperty(@"latitude", value);
            }
        }

        /// <summary>
        /// 'Line1'.<br />
        /// Type the first line of the customer's address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string line1
        {
            get
            {
                return StringPropertyValue("line1");
                
            }
            set
            {
                AddStringProperty(@"line1", value);
            }
        }

        /// <summary>
        /// 'Line2'.<br />
        /// Type the second line of the customer's address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string line2
        {
            get
            {
                return StringPropertyValue("line2");
                
            }
            set
            {
                AddStringProperty(@"line2", value);
            }
        }

        /// <summary>
        /// 'Line3'.<br />
        /// Type the third line of the customer's address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string line3
        {
            get
            {
                return StringPropertyValue("line3");
                
            }
            set
            {
                AddStringProperty(@"line3", value);
            }
        }

        /// <summary>
        /// 'Longitude'.<br />
        /// Type the longitude value for the address for use in mapping and other applications.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public double longitude
        {
            get
            {
                return DoublePropertyValue("longitude");
                
            }
            set
            {
                AddFloatProperty(@"longitude", value);
            }
        }

        /// <summary>
        /// 'Name'.<br />
        /// Type the friendly name (label) for the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public override string name
        {
            // Overrides the base class's name member and maps it to the name attribute, the
            // entity's primary field.
            get
            {
                return StringPropertyValue("name");
                
            }
            set
            {
                AddStringProperty(@"name", value);
            }
        }

        /// <summary>
        /// 'ObjectTypeCode'.<br />
        /// Unique entity name.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string objecttypecode
        {
            get
            {
                // Returns the entity type name of the parent record as a string. parentid's setter
                // reads it to decide the lookup's target entity.
                return EntityNameReferencePropertyValue("objecttypecode");
                
            }
            set
            {
                // Only account, contact and lead are stored. Any other value, including null,
                // matches no case and leaves the attribute as it was. Example: setting contact
                // stores it, while setting opportunity changes nothing.
                switch(value)
                {
                    case @"account":
                    case @"contact":
                    case @"lead":
                    
                        AddEntityNameReferenceProperty(@"objecttypecode", value);
                    break;
                }
            }
        }

        /// <summary>
        /// 'OwningBusinessUnit'.<br />
        /// Unique identifier for the business unit that owns the record
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public System.Guid owningbusinessunit
        {
            get
            {
                // Lookup to the owning business unit. The setter records businessunit as its
                // target entity.
                return LookupPropertyValue("owningbusinessunit");
                
            }
            set
            {
                AddLookupProperty(@"owningbusinessunit", @"businessunit", value);
            }
        }

        /// <summary>
        /// 'OwningUser'.
        /// Owner Id
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public System.Guid owninguser
        {
            get
            {
                // Lookup to the owning user, with systemuser recorded as the target entity.
                return LookupPropertyValue("owninguser");
                
            }
            set
            {
                AddLookupProperty(@"owninguser", @"systemuser", value);
            }
        }

        /// <summary>
        /// 'ParentId'.<br />
        /// Unique identifier for the entity instance.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public System.Guid parentid
        {
            get
            {
                // Lookup whose target entity is not fixed in code. It is chosen when the value is
                // set.
                return LookupPropertyValue("parentid");
                
            }
            set
            {
                // The target entity comes from the current objecttypecode, so set objecttypecode
                // first. Example: after objecttypecode is set to account, assigning parentid
                // records the Guid as an account lookup. The objecttypecode setter does not
                // rewrite parentid when it changes later.
                AddLookupProperty(@"parentid", objecttypecode, value);
            }
        }

        /// <summary>
        /// 'PostalCode'.<br />
        /// Type the ZIP Code or postal code for the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string postalcode
        {
            get
            {
                return StringPropertyValue("postalcode");
                
            }
            set
            {
                AddStringProperty(@"postalcode", value);
            }
        }

        /// <summary>
        /// 'PostOfficeBox'.<br />
        /// Type the post office box number of the customer's address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string postofficebox
        {
            get
            {
                return StringPropertyValue("postofficebox");
                
            }
            set
            {
                AddStringProperty(@"postofficebox", value);
            }
        }

        /// <summary>
        /// 'PrimaryContactName'.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string primarycontactname
        {
            get
            {
                return StringPropertyValue("primarycontactname");
                
            }
            set
            {
                AddStringProperty(@"primarycontactname", value);
            }
        }

        /// <summary>
        /// 'ShippingMethodCode'.<br />
        /// Select a shipping method for deliveries sent to this address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int shippingmethodcode
        {
            get
            {
                // Picklist integer. shippingmethodcodeLabel reads its display label from the same
                // attribute.
                return PicklistPropertyIntValue("shippingmethodcode");
                
            }
            set
            {
                AddPicklistProperty(@"shippingmethodcode", value);
            }
        }

        [CrmDyn(@"customeraddress")]
        public string shippingmethodcodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("shippingmethodcode");
            }
        }

        /// <summary>
        /// 'StateOrProvince'.<br />
        /// Type the state or province of the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string stateorprovince
        {
            get
            {
                return StringPropertyValue("stateorprovince");
                
            }
            set
            {
                AddStringProperty(@"stateorprovince", value);
            }
        }

        /// <summary>
        /// 'Telephone1'.<br />
        /// Type the main phone number associated with the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string telephone1
        {
            get
            {
                return StringPropertyValue("telephone1");
                
            }
            set
            {
                AddStringProperty(@"telephone1", value);
            }
        }

        /// <summary>
        /// 'Telephone2'.<br />
        /// Type the second phone number associated with the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string telephone2
        {
            get
            {
                return StringPropertyValue("telephone2");
                
            }
            set
            {
                AddStringProperty(@"telephone2", value);
            }
        }

        /// <summary>
        /// 'Telephone3'.<br />
        /// Type an alternate phone number associated with the address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string telephone3
        {
            get
            {
                return StringPropertyValue("telephone3");
                
            }
            set
            {
                AddStringProperty(@"telephone3", value);
            }
        }

        /// <summary>
        /// 'TimeZoneRuleVersionNumber'.<br />
        /// For internal use only.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int timezoneruleversionnumber
        {
            get
            {
                // Plain number, read and written through the same helpers as addressnumber and
                // utcoffset.
                return NumberPropertyValue("timezoneruleversionnumber");
                
            }
            set
            {
                AddNumberProperty(@"timezoneruleversionnumber", value);
            }
        }

        /// <summary>
        /// 'UPSZone'.<br />
        /// Type the UPS zone of the address to make sure shipping charges are calculated correctly and deliveries are made promptly, if shipped by UPS.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public string upszone
        {
            get
            {
                return StringPropertyValue("upszone");
                
            }
            set
            {
                AddStringProperty(@"upszone", value);
            }
        }

        /// <summary>
        /// 'UTCOffset'.<br />
        /// Select the time zone, or UTC offset, for this address so that other people can reference it when they contact someone at this address.
        /// </summary>
        [CrmDyn(@"customeraddress")]
        public int utcoffset
        {
            get
            {
                // Stored as a whole number through the number helpers. No conversion to or from a
                // time span is made here.
                return NumberPropertyValue("utcoffset");
                
            }
            set
            {
                AddNumberProperty(@"utcoffset", value);
            }
        }


        /// <summary>
        /// Factory for customeraddress. Build(w, string) goes through the string constructor, so a
        /// non-empty value becomes name.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base(@"customeraddress")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynCustomeraddress); }
            }

            public override string DynTypename
            {
                get { return @"customeraddress"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynCustomeraddress();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                // Forwards the entity data and property descriptors to the four-argument
                // constructor, with a null column set.
                return new ADNDynCustomeraddress(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynCustomeraddress(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue)
            {
                return new ADNDynCustomeraddress(w, PrimaryKeyValue);
            }
        }

    }
    
}
