/*
 * Builds and creates a one-to-many relationship between two CRM entities, together with the lookup
 * attribute on the referencing entity. Callers set the entity names, labels, menu options and
 * cascade rules through validated properties, usually via the constructor. Prepare normalises the
 * relationship and lookup schema names to carry the "adn_" prefix and marks the builder as
 * prepared. Build switches the wrapper's schema prefix to "adn", runs Prepare if it has not run,
 * and may skip creation when the lookup already exists. Otherwise it fills a
 * CreateOneToManyRequest and sends it; the stored response then backs RelationshipId and
 * AttributeId.
 */
namespace ZenreNo.CRMWrapper
{
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.Threading;
    using System.Globalization;
    using ZenreNo.CRMWrapper.CRM4Meta;

    /// <summary>
    /// Class to build One2Many
    /// </summary>
    public class One2ManyRelationBuilder
    {
        #region members

        /// <summary>
        /// When true, creation is skipped if the lookup attribute already exists.
        /// </summary>
        public bool TestExists
        {
            // Defaults to true. When set, Build first asks the wrapper for the lookup attribute on
            // the referencing entity and returns early if the lookup is found.
            get { return _TestExists; }
            set { _TestExists = value; }
        }

        /// <summary>
        /// Gets flag Prepared
        /// </summary>
        public bool Prepared
        {
            // Read-only from outside; only a successful Prepare sets it. Once true, later Prepare
            // calls return an empty string and Build does not call Prepare again.
            get { return _prepared; }
        }

        /// <summary>
        /// Gets or sets SchemaName
        /// </summary>
        public string SchemaName
        {
            get { return _SchemaName; }
            set 
            {
                // The limit is EntitySchemaNameMaxLen (39), and it also applies when Prepare
                // writes back the prefixed name. So an unprefixed name longer than 35 characters
                // passes here but throws once Prepare adds "adn_".
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder SchemaName max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        // The trace category is CRMMetaTrace's Info when its verbose level is on,
                        // otherwise InstallTraceSwitchW's Info. The same pattern is used for every
                        // trace line in this class.
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ? 
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _SchemaName = value; 
            }
        }


        /// <summary>
        /// This entity contains the primary key (Lookup from Referencing to Referenced)
        /// </summary>
        public string ReferencedEntity
        {
            get { return _ReferencedEntity; }
            set 
            {
                // The same 39-character rule as SchemaName applies. The error text repeats the
                // number, so it must change along with EntitySchemaNameMaxLen.
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder ReferencedEntity max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _ReferencedEntity = value; 
            }
        }

        /// <summary>
        /// Gets or sets ReferencingEntity
        /// </summary>
        public string ReferencingEntity
        {
            get { return _ReferencingEntity; }
            set 
            {
                // Build passes this entity to the existence check as the owner of the lookup
                // attribute, and puts it into the relationship metadata as the referencing side.
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder ReferencingEntity max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _ReferencingEntity = value; 
            }
        }

        /// <summary>
        /// Sets option set label language
        /// </summary>
        public int LangCode
        {
            // Holds the LCID used for every label Build creates: the menu label, the lookup
            // display name and the lookup description. It starts as the current thread culture's
            // LCID.
            get { return _langCode; }
            set { _langCode = value; }
        }

        /// <summary>
        /// Gets or sets AssociatedMenuLabel.
        /// </summary>
        public string AssociatedMenuLabel
        {
            get { return _AssociatedMenuLabel; }
            set
            {
                // The 200-character limit is written inline instead of using a constant, unlike
                // the schema name checks.
                if (value.Length > 200)
                {
                    string mx = "[E]One2ManyRelationBuilder AssociatedMenuLabel max len is 200.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _AssociatedMenuLabel = value;
            }
        }

        /// <summary>
        /// Gets or sets AssociatedMenuOrder.
        /// </summary>
        public int AssociatedMenuOrder
        {
            // Defaults to 10000 through the field initializer. Build wraps it in a CrmNumber for
            // AssociatedMenuOrder.
            get { return _AssociatedMenuOrder; }
            set { _AssociatedMenuOrder = value; }
        }

        /// <summary>
        /// Gets or sets LookupSchemaName.
        /// </summary>
        public string LookupSchemaName
        {
            get { return _LookupSchemaName; }
            set
            {
                // Prepare rewrites this value to start with "adn_" after removing spaces. The
                // 39-character check then runs again on the prefixed name.
                if (value.Length > EntitySchemaNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder LookupSchemaName max len is 39.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _LookupSchemaName = value;
            }
        }

        /// <summary>
        /// Gets or sets LookupDisplayName.
        /// </summary>
        public string LookupDisplayName
        {
            get { return _LookupDisplayName; }
            set
            {
                // Checked against EntityDisplayNameMaxLen (82). Build turns it into a single label
                // in LangCode.
                if (value.Length > EntityDisplayNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder LookupDisplayName max len is 82.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _LookupDisplayName = value;
            }
        }


        /// <summary>
        /// Gets or sets LookupDisplayCollectionName.
        /// </summary>
        public string LookupDisplayCollectionName
        {
            get { return _LookupDisplayCollectionName; }
            set
            {
                if (value.Length > EntityDisplayNameMaxLen)
                {
                    string mx = "[E]One2ManyRelationBuilder LookupDisplayCollectionName max len is 82.";
                    if (CRMMetaTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                            CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(mx);
                }
                _LookupDisplayCollectionName = value;
            }
        }

        /// <summary>
        /// Gets or sets LookupDescription.
        /// </summary>
        public string LookupDescription
        {
            get { return _LookupDescription; }
            // Has no length check. The constructor replaces a null or empty description with a
            // generated text.
            set { _LookupDescription = value; }
        }

        /// <summary>
        /// Gets or sets MenuBehavior
        /// </summary>
        public InternalAssociatedMenuBehavior MenuBehavior
        {
            // The casts convert by underlying numeric value. InternalAssociatedMenuBehavior and
            // AssociatedMenuBehavior must keep matching values, or the wrong behavior reaches the
            // CRM request.
            get { return (InternalAssociatedMenuBehavior)_AssociatedMenuBehavior; }
            set { _AssociatedMenuBehavior = (AssociatedMenuBehavior)value; }
        }

        /// <summary>
        /// Gets or sets MenuGroup
        /// </summary>
        public InternalAssociatedMenuGroup MenuGroup
        {
            get { return (InternalAssociatedMenuGroup)_AssociatedMenuGroup; }
            // Uses the same value-based cast between the internal and CRM enums as MenuBehavior.
            // The field starts at the default (zero) value of AssociatedMenuGroup.
            set { _AssociatedMenuGroup = (AssociatedMenuGroup)value; }
        }

        /// <summary>
        /// Cascade settings
        /// </summary>
        public CascadeInternalType CascadeAssign
        {
            // Each cascade property converts between CascadeInternalType and CascadeType by
            // numeric value. All five cascade rules start as CascadeType.Cascade.
            get { return (CascadeInternalType)_CascadeAssign; }
            set { _CascadeAssign = (CascadeType)value; }
        }

        /// <summary>
        /// Cascade settings
        /// </summary>
        public CascadeInternalType CascadeDelete
        {
            get { return (CascadeInternalType)_CascadeDelete; }
            set { _CascadeDelete = (CascadeType)value; }
        }

        /// <summary>
        /// Cascade settings
        /// </summary>
        public CascadeInternalType CascadeReparent
        {
            get { return (CascadeInternalType)_CascadeReparent; }
            set { _CascadeReparent = (CascadeType)value; }
        }

        /// <summary>
        /// Cascade settings
        /// </summary>
        public CascadeInternalType CascadeShare
        {
            get { return (CascadeInternalType)_CascadeShare; }
            set { _CascadeShare = (CascadeType)value; }
        }

        /// <summary>
        /// Cascade settings
        /// </summary>
        public CascadeInternalType CascadeUnshare
        {
            get { return (CascadeInternalType)_CascadeUnshare; }
            set { _CascadeUnshare = (CascadeType)value; }
        }

        /// <summary>
        /// Guid from lastexecuteexecution
        /// </summary>
        public Guid RelationshipId
        {
            get
            {
                // Stays Guid.Empty until Build has sent a create request through a CrmWrapper4. A
                // skipped create, or another wrapper type, leaves it unchanged.
                if (this.oneToManyResponse != null)
                {
                    return this.oneToManyResponse.RelationshipId.Value;
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Guid from lastexecuteexecution
        /// </summary>
        public Guid AttributeId
        {
            get
            {
                // Reads the lookup attribute's id from the same stored response as RelationshipId,
                // so the two are set or empty together.
                if (this.oneToManyResponse != null)
                {
                    return this.oneToManyResponse.AttributeId.Value;
                }
                return Guid.Empty;
            }
        }
        #endregion

        #region fields

        /// <summary>
        /// One metadata object is reused for each Build. Build overwrites each of its fields before
        /// sending the request.
        /// </summary>
        private OneToManyMetadata oneToManyRelationship = new OneToManyMetadata();
        /// <summary>
        /// Set only when Build executes the request through a CrmWrapper4. It keeps the last
        /// response across calls.
        /// </summary>
        private CreateOneToManyResponse oneToManyResponse;

        /// <summary>
        /// This entity contains the primary key of related entity	
        /// </summary>
        protected string _ReferencedEntity = string.Empty;

        /// <summary>
        /// 	This entity contains the lookup style field that points to the primary key entity.	
        /// </summary>
        protected string _ReferencingEntity = string.Empty;

        /// <summary>
        /// SchemaName.
        /// </summary>
        protected string _SchemaName = string.Empty;

        /// <summary>
        /// Starts true, so a default builder checks for an existing lookup before creating one.
        /// </summary>
        private bool _TestExists = true;

        /// <summary>
        /// Prepared flag.
        /// </summary>
        private bool _prepared = false;

        /// <summary>
        /// UseLabel is the default, so the menu shows AssociatedMenuLabel unless MenuBehavior is
        /// changed.
        /// </summary>
        private AssociatedMenuBehavior _AssociatedMenuBehavior = AssociatedMenuBehavior.UseLabel;
        private AssociatedMenuGroup _AssociatedMenuGroup;

        /// <summary>
        /// _AssociatedMenuLabel
        /// </summary>
        protected string _AssociatedMenuLabel = string.Empty;

        /// <summary>
        /// Default value.
        /// </summary>
        protected int _AssociatedMenuOrder = 10000;

        /// <summary>
        /// All five cascade fields default to full cascading. Build copies each one into its own
        /// CrmCascadeType.
        /// </summary>
        private CascadeType _CascadeAssign = CascadeType.Cascade;
        private CascadeType _CascadeDelete = CascadeType.Cascade;
        private CascadeType _CascadeReparent = CascadeType.Cascade;
        private CascadeType _CascadeShare = CascadeType.Cascade;
        private CascadeType _CascadeUnshare = CascadeType.Cascade;

        /// <summary>
        /// LookupSchemaName.
        /// </summary>
        private string _LookupSchemaName = string.Empty;
        private string _LookupDisplayName = string.Empty;
        private string _LookupDisplayCollectionName = string.Empty;
        private string _LookupDescription = string.Empty;
        /// <summary>
        /// Captured when the object is built. The constructor keeps it when langCode is -1.
        /// </summary>
        private int _langCode = Thread.CurrentThread.CurrentCulture.LCID;
        #endregion

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="schemaName">SchemaName string.</param>
        /// <param name="referencedEntity">Referenced entity name.</param>
        /// <param name="referencingEntity">Referencing entity name.</param>
        /// <param name="langCode">Lang code.</param>
        /// <param name="lookupSchemaName">Lookup SchemaName.</param>
        /// <param name="lookupDisplayName">Lookup DisplayName.</param>
        /// <param name="lookupDescription">Lookup Description.</param>
        /// <param name="associatedMenuLabel">Associated Menu Label.</param>
        public One2ManyRelationBuilder(
            string schemaName,
            string referencedEntity,
            string referencingEntity,
            int langCode,
            string lookupSchemaName,
            string lookupDisplayName,
            string lookupDescription,
            string associatedMenuLabel
            )
        {
            // Only the first six arguments are traced. The description and menu label are not.
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string mx = string.Format(CultureInfo.InvariantCulture,
                    "[V]One2ManyRelationBuilder Ctor BEG " +
                    "SchemaName: {0}, ReferencedEntity: {1}, ReferencingEntity: {2}, LangCode: {3}, " +
                    "lookupSchemaName: {4}, lookupDisplayName: {5}",
                    schemaName, referencedEntity, referencingEntity, langCode,
                    lookupSchemaName, lookupDisplayName);
                Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ? 
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            // Assigning through the properties runs each length check. An over-long argument
            // throws ArgumentException before the remaining properties are set, and a null
            // argument fails on its Length check.
            SchemaName = schemaName;
            ReferencedEntity = referencedEntity;
            ReferencingEntity = referencingEntity;
            // -1 works as a sentinel for "keep the current culture's LCID". For example, passing
            // 1033 stores 1033, while passing -1 keeps the thread culture's LCID.
            if (langCode != -1)
            {
                _langCode = langCode;
            }
            // The menu label goes through its 200-character check. The lookup names that follow
            // get the 39- and 82-character checks.
            AssociatedMenuLabel = associatedMenuLabel;

            LookupSchemaName = lookupSchemaName;
            LookupDisplayName = lookupDisplayName;
            // Only a non-empty description is kept as given. Anything else is replaced, so
            // LookupDescription is never left empty by the constructor.
            if (!string.IsNullOrEmpty(lookupDescription))
            {
                LookupDescription = lookupDescription;
            }
            else
            {
                // The generated description includes DateTime.Now, formatted with the current
                // culture because no format provider is passed.
                LookupDescription = string.Format("Created by ZenreNo on {0}.", DateTime.Now);
            }
        }

        /// <summary>
        /// Prepare step.
        /// </summary>
        /// <param name="wrapper4">CRM4 class instance.</param>
        /// <param name="useBr">Use <br /></param>
        /// <returns>output string.</returns>
        public virtual string Prepare(CRMWrapperBase wrapper4, bool useBr)
        {
            // Prepare only rewrites SchemaName and LookupSchemaName and builds a summary line. It
            // sends nothing to the server.
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string mx = string.Format(CultureInfo.InvariantCulture,
                    "[V]One2ManyRelationBuilder Prepare BEG " + "_Prepared: {0}", _prepared);
                Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                    CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            // This guard makes repeated calls cheap. It also means names changed after a first
            // Prepare are never re-prefixed or re-summarised.
            if (_prepared)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                // This literal must match the prefix Build sets on the wrapper. Otherwise the
                // names produced here and the prefix used for the request would disagree.
                string zenrenoPrefix = "adn";
                string prevPrefix = wrapper4.SchemaNamePrefix;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[V]One2ManyRelationBuilder Prepare " + "oldPrefix: {0}", prevPrefix);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                //// remove whitespace | add zenrenoPrefix
                string look = SchemaName.Replace(" ", string.Empty);
                // The check is case-sensitive and needs the underscore. For example, "My Rel"
                // becomes "MyRel" and then "adn_MyRel", while "adn_rel" is left as is and
                // "ADN_rel" becomes "adn_ADN_rel".
                if (!look.StartsWith(zenrenoPrefix + "_"))
                {
                    look = string.Format("{0}_{1}", zenrenoPrefix, look);
                }
                // Writing back through the setter re-applies the 39-character limit to the
                // prefixed name. A failure here is caught below, traced and rethrown.
                SchemaName = look;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[V]One2ManyRelationBuilder Prepare " + "SchemaName: {0}", SchemaName);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                // The lookup schema name gets the same steps as SchemaName: spaces removed, then
                // "adn_" added unless already present.
                look = LookupSchemaName.Replace(" ", string.Empty);
                if (!look.StartsWith(zenrenoPrefix + "_"))
                {
                    look = string.Format("{0}_{1}", zenrenoPrefix, look);
                }
                LookupSchemaName = look;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[V]One2ManyRelationBuilder Prepare " + "LookupSchemaName: {0}", 
                        LookupSchemaName);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                string crlf = Environment.NewLine;
                // useBr chooses an HTML line break over Environment.NewLine so the summary can be
                // shown in a web page.
                if (useBr)
                {
                    crlf = "<br />";
                }
                // The returned text is a single line naming the final schema names and the lookup
                // display name, ended by the chosen line break.
                sb.AppendFormat("SchemaName: {0}, lookupSchemaName: {1}, lookupDisplayName: {2}{3}",
                    SchemaName, LookupSchemaName, LookupDisplayName, crlf);
                // The flag is set only after both names have passed their setters. A Prepare that
                // throws leaves the builder unprepared, so Build will try again.
                _prepared = true;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]One2ManyRelationBuilder Prepare END.", 
                        CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[E]AttributeBuilder Prepare ex: {0}", ex);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                // The rethrow keeps the original stack trace. The caller sees the setter's
                // ArgumentException or other failure unchanged.
                throw;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Create the relation and the lookup field.
        /// </summary>
        /// <param name="wrapper4">wrapper.</param>
        /// <param name="publish">Publish flag [obsolete].</param>
        public void Build(CRMWrapperBase wrapper4, bool publish)
        {
            // These two are declared outside the try so the outer catch can restore the wrapper's
            // prefix.
            string prevPrefix = null;
            bool resetPrefix = false;
            try
            {
                string zenrenoPrefix = "adn";
                // Reading SchemaNamePrefix needs a non-null wrapper. Comparing it with Equals
                // below also needs a non-null prefix.
                prevPrefix = wrapper4.SchemaNamePrefix;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[V]One2ManyRelationBuilder Build BEG " + "oldPrefix: {0}", prevPrefix);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }

                resetPrefix = false;
                // Build switches the wrapper's schema prefix to "adn" for the duration of the
                // call. It restores the previous prefix on the skip path, the success path,
                // and in the outer catch when an exception escapes.
                if (!prevPrefix.Equals(zenrenoPrefix))
                {
                    wrapper4.Util.UpdateSchemaPrefix(zenrenoPrefix);
                    resetPrefix = true;
                }

                // Prepare runs after the prefix switch and before the existence check, so the
                // check looks for the already prefixed lookup name.
                if (!_prepared)
                {
                    this.Prepare(wrapper4, false);
                }

                // Any lookup found ends Build early. A CRMNotFoundException or any other failure
                // in the check is only traced, and creation goes ahead.
                if (TestExists)
                {
                    try
                    {
                        // This call's return value is ignored: success of the retrieval alone
                        // counts as "exists".
                        wrapper4.adminRetrieveAttributeMetadata(ReferencingEntity, LookupSchemaName);
                        if (CRMMetaTrace.Sw.TraceVerbose)
                        {
                            string mx = string.Format(CultureInfo.InvariantCulture,
                                "[V]One2ManyRelationBuilder Build " +
                                "END LookupSchemaName: {0} existing in {1} skipping create.",
                                LookupSchemaName, ReferencingEntity);
                            Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                                CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                        }

                        // The early return skips the restore at the end of the try, so the prefix
                        // is put back here before leaving.
                        if (resetPrefix)
                        {
                            wrapper4.Util.UpdateSchemaPrefix(prevPrefix);
                        }
                        return;
                    }
                    catch (CRMNotFoundException )
                    {
                        // A missing attribute is the expected outcome when creating. It is traced
                        // only at verbose level, and Build goes on to create.
                        if (CRMMetaTrace.Sw.TraceVerbose)
                        {
                            Trace.WriteLine("[V]AttributeBuilder Build TestExists doesn't exist.", 
                                CRMMetaTrace.Sw.TraceVerbose ?
                                CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other lookup failures are also traced only at verbose level. Build then
                        // tries the create anyway, which surfaces any real error.
                        if (CRMMetaTrace.Sw.TraceVerbose)
                        {
                            string mx = string.Format(CultureInfo.InvariantCulture,
                                "[V]AttributeBuilder Build TestExists ex : {0}", ex);
                            Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                                CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                        }
                    }
                }

                // The relationship metadata is filled from the prepared names. SchemaName now
                // carries the "adn_" prefix.
                oneToManyRelationship.ReferencedEntity = ReferencedEntity;
                oneToManyRelationship.ReferencingEntity = ReferencingEntity;
                oneToManyRelationship.SchemaName = SchemaName;

                oneToManyRelationship.AssociatedMenuBehavior = new CrmAssociatedMenuBehavior();
                oneToManyRelationship.AssociatedMenuBehavior.Value = _AssociatedMenuBehavior;

                oneToManyRelationship.AssociatedMenuGroup = new CrmAssociatedMenuGroup();
                oneToManyRelationship.AssociatedMenuGroup.Value = _AssociatedMenuGroup;

                // CRMUtil4.CreateSingleLabel builds each label in LangCode. All three labels in
                // this request use the same language.
                oneToManyRelationship.AssociatedMenuLabel = CRMUtil4.CreateSingleLabel(AssociatedMenuLabel, LangCode);

                oneToManyRelationship.AssociatedMenuOrder = new CrmNumber();
                oneToManyRelationship.AssociatedMenuOrder.Value = AssociatedMenuOrder;

                // Each cascade rule gets a new CrmCascadeType wrapper around the stored enum
                // value. No rule is left unset.
                oneToManyRelationship.CascadeAssign = new CrmCascadeType();
                oneToManyRelationship.CascadeAssign.Value = _CascadeAssign;
                oneToManyRelationship.CascadeDelete = new CrmCascadeType();
                oneToManyRelationship.CascadeDelete.Value = _CascadeDelete;
                oneToManyRelationship.CascadeReparent = new CrmCascadeType();
                oneToManyRelationship.CascadeReparent.Value = _CascadeReparent;
                oneToManyRelationship.CascadeShare = new CrmCascadeType();
                oneToManyRelationship.CascadeShare.Value = _CascadeShare;
                oneToManyRelationship.CascadeUnshare = new CrmCascadeType();
                oneToManyRelationship.CascadeUnshare.Value = _CascadeUnshare;


                //lookup
                CreateOneToManyRequest createOneToMany = new CreateOneToManyRequest();

                // The lookup attribute is described in the same request as the relationship, so
                // both are created by one call. It is always optional (RequiredLevel None).
                createOneToMany.Lookup = new LookupAttributeMetadata();
                createOneToMany.Lookup.SchemaName = LookupSchemaName;
                createOneToMany.Lookup.AttributeType = new CrmAttributeType();
                createOneToMany.Lookup.AttributeType.Value = AttributeType.Lookup;
                createOneToMany.Lookup.DisplayName = CRMUtil4.CreateSingleLabel(
                    LookupDisplayName, LangCode);
                createOneToMany.Lookup.RequiredLevel = new CrmAttributeRequiredLevel();
                createOneToMany.Lookup.RequiredLevel.Value = AttributeRequiredLevel.None;
                createOneToMany.Lookup.Description = CRMUtil4.CreateSingleLabel(
                    LookupDescription, LangCode);
                createOneToMany.Lookup.EntityLogicalName = LookupSchemaName;
                createOneToMany.OneToManyRelationship = oneToManyRelationship;
                // Only a CrmWrapper4 sends the request. With any other wrapper, Build ends without
                // creating anything and keeps the previous response.
                if (wrapper4 is CrmWrapper4)
                {
                    oneToManyResponse = (CreateOneToManyResponse)
                        ((CrmWrapper4)wrapper4).adminMetaExecuteRaw(createOneToMany);
                }

                // The success path restores the previous prefix, but only if Build changed it.
                if (resetPrefix)
                {
                    wrapper4.Util.UpdateSchemaPrefix(prevPrefix);
                }
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError)
                {
                    string mx = string.Format(CultureInfo.InvariantCulture,
                        "[E]One2ManyRelationBuilder Build ex: {0}", ex);
                    Trace.WriteLine(mx, CRMMetaTrace.Sw.TraceVerbose ?
                        CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                // When this rethrow is reached after UpdateSchemaPrefix has run, the wrapper's
                // previous prefix is put back first.
                if (resetPrefix)
                {
                    // Restoring before the rethrow keeps the wrapper's prefix the same whether
                    // Build succeeds or fails.
                    wrapper4.Util.UpdateSchemaPrefix(prevPrefix);
                }
                throw;
            }
        }

        /// <summary>
        /// Max SchemaName guid Length
        /// </summary>
        public const int AttributeSchemaNameMaxLen = 41; // "adn_" + schemaName

        /// <summary>
        /// Entity Max DisplayName guid Length
        /// </summary>
        public const int EntityDisplayNameMaxLen = 82; // with labelType

        /// <summary>
        /// Entity Max SchemaName guid Length
        /// </summary>
        public const int EntitySchemaNameMaxLen = 39; // "adn_" + schemaName

        /// <summary>
        /// Relationship Max SchemaName Length
        /// </summary>
        public const int RelationshipSchemaNameMaxLen = 41; // "adn_" + schemaName
    }
}
