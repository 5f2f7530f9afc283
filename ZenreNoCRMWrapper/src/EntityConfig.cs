/*
 * Wraps the metadata of one CRM entity. It loads the entity's attribute dictionary and its three
 * relationship lists during construction, reusing entries from the application cache when the key
 * matches. The full metadata object is fetched lazily through MetadataCache the first time a
 * member needs it. Every field read (names, types, masks, validity flags, relation ends) is
 * delegated to wrapper.Util, and this class adds filtering, column building and row filling on
 * top. Every constructor assigns the wrapper, entity name and flags before calling
 * GetAttributeFields and then GetRelations, because both loaders build their cache keys and
 * metadata requests from those fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Xml.Serialization;
using ZenreNo.Settings;
using ZenreNo.Security;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
    #region class EntityConfig
    /// <summary>
    /// Holds one entity's settings (flags, required level, display mask, admin mode) together with
    /// the attribute and relation data they select. It also offers builders that turn that data
    /// into DataSet schemas, filtered attribute rows, name lists, typed content columns and
    /// localized row values.
    /// </summary>
    public class EntityConfig
    {
        #region Member Variables
        /// <summary>
        /// Attribute metadata keyed by attribute key, kept in key order by SortedList. On a cache
        /// hit GetAttributeFields replaces this reference with the instance returned by the cache.
        /// It stays empty when includeAttributes is false.
        /// </summary>
        protected SortedList<string, InternalAttributeMetadata> _attributesDic = new SortedList<string, InternalAttributeMetadata>();
        /// <summary>
        /// The three relation lists are filled by GetRelations. On a cache hit they are replaced
        /// wholesale by the instances stored in the cached array. They stay empty when
        /// includeRelations is false, and FindPotentialLookupEntities then finds nothing.
        /// </summary>
        protected List<InternalRelationMetadata> _One2ManyRelationList = new List<InternalRelationMetadata>();
        protected List<InternalRelationMetadata> _Many2OneRelationList = new List<InternalRelationMetadata>();
        protected List<InternalRelationMetadata> _Many2ManyRelationList = new List<InternalRelationMetadata>();
        /// <summary>
        /// These initializers are the values an instance keeps when a shorter constructor overload
        /// leaves the field unset: flags All, the SystemRequired/Required/ReadOnly level,
        /// ValidForRead true and the display mask combination below. The defaults for level and
        /// mask still end up in the attribute cache key.
        /// </summary>
        private EntityInternalItems _entityFlags = EntityInternalItems.All;
        private AttributeInternalRequiredLevel _requiredLevel = AttributeInternalRequiredLevel.SystemRequired | AttributeInternalRequiredLevel.Required | AttributeInternalRequiredLevel.ReadOnly;
        private bool _ValidForRead = true;
        private InternalDisplayMasks _DisplayMask =
            (InternalDisplayMasks.None |
            InternalDisplayMasks.PrimaryName |
            InternalDisplayMasks.ValidForAdvancedFind |
            InternalDisplayMasks.ValidForForm |
            InternalDisplayMasks.ValidForGrid |
            InternalDisplayMasks.RequiredForForm |
            InternalDisplayMasks.RequiredForGrid);
        /// <summary>
        /// Set once by every constructor and used both as the metadata request argument and as the
        /// first segment of both cache keys.
        /// </summary>
        private string _entityName = null;
        /// <summary>
        /// Forced to true by the two-argument constructor. It is part of the metadata request and
        /// of both cache keys, so admin and non-admin configurations never share cached data.
        /// </summary>
        private bool _isAdmin;

        /// <summary>
        /// Every metadata extraction in this class goes through wrapper.Util, and the wrapper's
        /// OrganizationName and CrmVersion also enter the cache keys. It must be assigned before
        /// the loaders run.
        /// </summary>
        private CRMWrapperBase _wrapper;
        /// <summary>
        /// Null until the entityMetaData getter first asks MetadataCache. When both caches hit
        /// during construction, nothing here triggers the fetch until a later member needs
        /// metadata.
        /// </summary>
        private EntityInternalMetadata _entityMetaData = null;
        #endregion

        #region Properties
        public SortedList<string, InternalAttributeMetadata> attributesDic { get { return _attributesDic; } }
        /// <summary>
        /// The relation list properties are private. Outside code reaches relations only through
        /// the lookup methods below, and most of those query metadata through wrapper.Util rather
        /// than reading these lists.
        /// </summary>
        private List<InternalRelationMetadata> One2ManyRelationList { get { return _One2ManyRelationList; } }
        private List<InternalRelationMetadata> Many2OneRelationList { get { return _Many2OneRelationList; } }
        private List<InternalRelationMetadata> Many2ManyRelationList { get { return _Many2ManyRelationList; } }
        public string entityName { get { return _entityName; } }
        public bool isAdmin { get { return _isAdmin; } }
        protected CRMWrapperBase wrapper { get { return _wrapper; } }
        public EntityInternalItems entityFlags { get { return _entityFlags; } }
        /// <summary>
        /// The equality test against All is separate from the bit test, so All counts as including
        /// attributes whatever bits it is built from. A value with only other bits set makes
        /// GetAttributeFields return without loading anything.
        /// </summary>
        public bool includeAttributes { get { return (entityFlags == EntityInternalItems.All) || ((entityFlags & EntityInternalItems.IncludeAttributes) == EntityInternalItems.IncludeAttributes); } }
        /// <summary>
        /// Same rule as includeAttributes, for the IncludeRelationships bit. When this is false,
        /// GetRelations skips both the cache and the metadata walk.
        /// </summary>
        public bool includeRelations { get { return (entityFlags == EntityInternalItems.All) || ((entityFlags & EntityInternalItems.IncludeRelationships) == EntityInternalItems.IncludeRelationships); } }
        /// <summary>
        /// Same rule for the IncludePrivileges bit. Nothing in this class reads it; it only exposes
        /// the setting.
        /// </summary>
        public bool includePrivileges { get { return (entityFlags == EntityInternalItems.All) || ((entityFlags & EntityInternalItems.IncludePrivileges) == EntityInternalItems.IncludePrivileges); } }
        public AttributeInternalRequiredLevel requiredLevel { get { return _requiredLevel; } }
        public bool ValidForRead { get { return _ValidForRead; } }
        public InternalDisplayMasks DisplayMask { get { return _DisplayMask; } }
        /// <summary>
        /// Lazily fetched metadata for this entity, requested with the instance's flags and admin
        /// mode. Every Extract/Iterate/Get call on wrapper.Util receives this value.
        /// </summary>
        public EntityInternalMetadata entityMetaData
        {
            get
            {
                // The fetch runs only while the field is null. A null result from MetadataCache is
                // stored as null, so the next access asks again instead of remembering the miss.
                if (_entityMetaData == null)
                    _entityMetaData = MetadataCache.GetEntityMetadata(wrapper, _entityName, entityFlags, isAdmin);
                return _entityMetaData;
            }
        }
        /// <summary>
        /// Re-extracted from metadata on every read, with no local copy. The row builders below
        /// read it once per inserted row, and each read also writes a verbose trace line when
        /// tracing is on.
        /// </summary>
        public int ObjectTypeCode
        {
            get
            {
                int i = wrapper.Util.ExtractObjectTypeCode(entityMetaData);
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityConfig ObjectTypeCode GET entityName: {0}, ObjectTypeCode: {1}", entityName, i), CRMQueryTraceSwitch.Sw.Info);
                return i;
            }

        }
        /// <summary>
        /// Read from metadata on each access. InsertDataSet stores it in the Entities table's
        /// displayName column.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return wrapper.Util.ExtractDisplayName(entityMetaData); ;
            }

        }
        /// <summary>
        /// Name of the entity's primary key attribute as extracted from metadata on each access.
        /// Nothing in this class reads it.
        /// </summary>
        public string PrimaryKey
        {
            get
            {
                return wrapper.Util.ExtractPrimaryKeyName(entityMetaData);
            }
        }
        /// <summary>
        /// Name of the entity's primary field as extracted from metadata on each access. Nothing in
        /// this class reads it.
        /// </summary>
        public string PrimaryField
        {
            get
            {
                return wrapper.Util.ExtractPrimaryFieldName(entityMetaData);
            }

        }
        #endregion

        #region Constructors
        /// <summary>
        /// Fullest overload: every setting comes from the caller. Loading runs inside the
        /// constructor, so a finished instance already holds its attributes and relations.
        /// Construction can also reach MetadataCache and the application cache, and any exception
        /// from those surfaces here.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName, EntityInternalItems f, AttributeInternalRequiredLevel reqLev, bool isAdm, InternalDisplayMasks displayMask, bool validForRead)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}, isAdmin: {1}, Flags: {2}, requiredLevel: {3}, DisplayMask: [{4}], ValidForRead: [{5}]", entName, isAdm, f, reqLev, displayMask, validForRead), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = isAdm;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = f;
            _requiredLevel = reqLev;
            _DisplayMask = displayMask;
            _ValidForRead = validForRead;
            // Attributes load before relations. The two loaders are independent, but whichever
            // first misses its cache triggers the lazy metadata fetch.
            GetAttributeFields();
            GetRelations();
        }
        /// <summary>
        /// Same as the fullest overload except that ValidForRead keeps its field default of true.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName, EntityInternalItems f, AttributeInternalRequiredLevel reqLev, bool isAdm, InternalDisplayMasks displayMask)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}, isAdmin: {1}, Flags: {2}, requiredLevel: {3}, DisplayMask: [{4}]", entName, isAdm, f, reqLev, displayMask), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = isAdm;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = f;
            _requiredLevel = reqLev;
            _DisplayMask = displayMask;
            GetAttributeFields();
            GetRelations();
        }
        /// <summary>
        /// DisplayMask and ValidForRead keep their field defaults. The default mask still goes into
        /// the attribute cache key.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName, EntityInternalItems f, AttributeInternalRequiredLevel reqLev, bool isAdm)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}, isAdmin: {1}, Flags: {2}, requiredLevel: {3}", entName, isAdm, f, reqLev), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = isAdm;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = f;
            _requiredLevel = reqLev;
            GetAttributeFields();
            GetRelations();
        }
        /// <summary>
        /// requiredLevel, DisplayMask and ValidForRead keep their field defaults, so two instances
        /// built this way for the same entity, admin mode and flags compute identical cache keys.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName, EntityInternalItems f, bool isAdm)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}, isAdmin: {1}, Flags: {2}", entName, isAdm, f), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = isAdm;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = f;
            GetAttributeFields();
            GetRelations();
        }
        /// <summary>
        /// Flags are forced to All, so both attributes and relations are loaded regardless of any
        /// other setting.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName, bool isAdm)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}, isAdmin: {1}", entName, isAdm), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = isAdm;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = EntityInternalItems.All;
            GetAttributeFields();
            GetRelations();
        }
        /// <summary>
        /// Shortest overload: admin mode is forced to true and flags to All. This combination gets
        /// its own cache entries, separate from non-admin ones.
        /// </summary>
        public EntityConfig(CRMWrapperBase w, string entName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig Constructor Entity:{0}", entName), CRMQueryTraceSwitch.Sw.Info);
            _isAdmin = true;
            _wrapper = w;
            _entityName = entName;
            _entityFlags = EntityInternalItems.All;
            GetAttributeFields();
            GetRelations();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Fills the attribute dictionary for the current settings. It reuses a cached dictionary
        /// when one is stored under the same composite key; otherwise it walks the metadata through
        /// wrapper.Util.IterateAttributs and stores the result in the cache.
        /// </summary>
        private void GetAttributeFields()
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig GetAttributeFields Entity:{0}, parameter displayMask: [{1}]",
                        entityName,
                        DisplayMask), CRMQueryTraceSwitch.Sw.Info);

            // With attributes excluded the dictionary stays empty. The string indexer then returns
            // null for every key, and CreateContentTable(tb) adds no columns.
            if (!includeAttributes)
                return;

            // Check cache first
            #region Get From Cache
            string cacheKey =
                String.Format(
                    "CONFIG_ATT_KEY_{0}_{1}_{2}_{3}_{4}_{5}_{6}",
                    entityName,
                    entityFlags,
                    requiredLevel,
                    DisplayMask,
                    isAdmin,
                    wrapper.OrganizationName,
                    wrapper.CrmVersion);

            // Spaces and commas become underscores, so a flags value that formats as "A, B"
            // contributes the segment "A__B". Every setting in the key is part of its identity, so
            // instances that differ in any of them get separate cache entries.
            cacheKey = cacheKey.Replace(' ', '_')
                .Replace(',', '_')
                ;
            // The direct cast requires anything stored under this key to be a SortedList of this
            // exact type. A null result means no entry and falls through to a fresh load.
            SortedList<string, InternalAttributeMetadata> attDic =
                (SortedList<string, InternalAttributeMetadata>)(Cache.CurrentCache.Get(cacheKey));
            if (attDic != null)
            {
                // The cached instance becomes this object's dictionary as is. Later writes through
                // the string indexer go to that same object.
                this._attributesDic = attDic;
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String
                            .Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig GetAttributeFields match key: {0}",
                            cacheKey),
                        CRMQueryTraceSwitch.Sw.Info);

                // Returning here skips the metadata walk. If relations also hit the cache, the
                // metadata object is not fetched during construction.
                return;
            }
            #endregion

            // The dictionary is cleared first so the callback below starts from an empty
            // SortedList.
            attributesDic.Clear();
            // Each key/value pair that the utility reports through the callback is added with
            // SortedList.Add. A key reported twice throws ArgumentException and aborts
            // construction before anything is cached.
            wrapper.Util.IterateAttributs(entityName, entityMetaData, attributesDic,
                delegate(string k, InternalAttributeMetadata val)
                {
                    attributesDic.Add(k, val);
                }
                );

            #region Insert in cache
            // The freshly filled dictionary object is what goes into the cache, and it is kept for
            // Config.CRMMetadataCacheTime.
            Cache.CurrentCache.InsertMinutes(cacheKey, attributesDic, Config.CRMMetadataCacheTime);
            #endregion

        }
        /// <summary>
        /// Fills the one-to-many, many-to-one and many-to-many lists for this entity. It reuses a
        /// cached three-element array when present; otherwise it walks the metadata three times
        /// through wrapper.Util and caches the result.
        /// </summary>
        private void GetRelations()
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        "[V]EntityConfig GetRelations BEG"),
                        CRMQueryTraceSwitch.Sw.Info);

            // With relations excluded, all three lists stay empty. The relation lookup methods
            // still work, because they query metadata directly.
            if (!includeRelations)
                return;

            // Check cache first
            #region Get From Cache
            string cacheKey =
                String.Format(
                "CONFIG_REL_KEY_{0}_{1}_{2}_{3}_{4}",
                entityName,
                entityFlags,
                isAdmin,
                wrapper.OrganizationName,
                wrapper.CrmVersion);

            // This key omits requiredLevel and DisplayMask, so configurations that differ only in
            // those settings share one relations entry. The same underscore substitution as the
            // attribute key applies.
            cacheKey = cacheKey
                .Replace(' ', '_')
                .Replace(',', '_')
                ;

            // The cached value is an object array laid out as [one-to-many, many-to-one,
            // many-to-many]. A null result means a fresh load follows.
            object[] check =
                (object[])Cache.CurrentCache.Get(cacheKey);
            if (check != null)
            {
                // The indexes must match the array built before the cache insert at the end of
                // this method. Swapping either side silently mixes relation kinds.
                this._One2ManyRelationList = (List<InternalRelationMetadata>)check[0];
                this._Many2OneRelationList = (List<InternalRelationMetadata>)check[1];
                this._Many2ManyRelationList = (List<InternalRelationMetadata>)check[2];

                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String
                            .Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig GetRelations match key: {0}",
                            cacheKey),
                        CRMQueryTraceSwitch.Sw.Info);

                // Early return on a hit: no metadata is walked, and the count traces below are not
                // written.
                return;
            }
            #endregion

            #region One to Many Relations

            // Each list is cleared, then filled through its callback. The list is also passed to
            // the utility alongside the callback, as the attribute load does.
            One2ManyRelationList.Clear();
            wrapper.Util.IterateOne2ManyRelations(entityName, entityMetaData, One2ManyRelationList,
                delegate(InternalRelationMetadata val)
                {
                    One2ManyRelationList.Add(val);
                }
                );

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String
                        .Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig GetRelations One2ManyRelationDic Count: {0}",
                        One2ManyRelationList.Count),
                    CRMQueryTraceSwitch.Sw.Info);

            #endregion

            #region Many to One Relations

            // Get many-to-one relations
            Many2OneRelationList.Clear();
            // Many-to-one relations are the only list this class reads directly, in
            // FindPotentialLookupEntities.
            wrapper.Util.IterateMany2OneRelations(entityName, entityMetaData, Many2OneRelationList,
                delegate(InternalRelationMetadata val)
                {
                    Many2OneRelationList.Add(val);
                }
                );

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String
                        .Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig GetRelations Many2OneRelationList Count: {0}",
                        Many2OneRelationList.Count),
                    CRMQueryTraceSwitch.Sw.Info);

            #endregion

            #region Many to Many Relations

            Many2ManyRelationList.Clear();
            // The many-to-many list is filled the same way. Its count appears only in the final
            // trace.
            wrapper.Util.IterateMany2ManyRelations(entityName, entityMetaData, Many2ManyRelationList,
                delegate(InternalRelationMetadata val)
                {
                    Many2ManyRelationList.Add( val);
                }
                );
            #endregion

            // insert in cache
            check = new object[] { One2ManyRelationList, Many2OneRelationList, Many2ManyRelationList };
            // The array order here is the one the hit path above reads back. The lists themselves
            // are cached for Config.CRMMetadataCacheTime.
            Cache.CurrentCache.InsertMinutes(cacheKey, check, Config.CRMMetadataCacheTime);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String
                        .Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig GetRelations END Many2ManyRelationDic Count: {0}",
                        Many2ManyRelationList.Count),
                    CRMQueryTraceSwitch.Sw.Info);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Looks an attribute up by dictionary key. The key is compared by SortedList with the
        /// default string comparer. A missing key returns null rather than throwing, and the
        /// AttField*(string, …) helpers pass that null on to wrapper.Util.
        /// </summary>
        public InternalAttributeMetadata this[string key]
        {
            get
            {
                // ContainsKey guards the indexer read, because SortedList's indexer throws
                // KeyNotFoundException for absent keys.
                if (attributesDic.ContainsKey(key))
                    return attributesDic[key];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig this[{0}] not found",
                        key),
                    CRMQueryTraceSwitch.Sw.Info);
                return null;
            }
            set
            {
                // The SortedList indexer adds the key when absent and replaces the value when
                // present. Either way it changes the dictionary object that was taken from, or
                // handed to, the cache.
                attributesDic[key] = value;
            }
        }

        /// <summary>
        /// Positional access goes straight to the metadata, not to attributesDic. Position i
        /// follows the metadata's order, not the dictionary's key order, and it works even when
        /// attributes were excluded by the flags.
        /// </summary>
        public InternalAttributeMetadata this[int i]
        {
            get
            {
                return wrapper.Util.ExtractAttribute(entityMetaData, i);
            }
        }

        /// <summary>
        /// The count comes from the metadata, not from attributesDic. Loops that use it pair with
        /// the positional indexer, so index and count always refer to the same source.
        /// </summary>
        public int AttributeCount
        {
            get
            {
                return wrapper.Util.ExtractAttributeCount(entityMetaData);
            }
        }


        /// <summary>
        /// The caller supplies the entity name, while the metadata searched is always this
        /// instance's. The relation-field helpers pass entityName here. A null result is logged
        /// when verbose tracing is on and returned unchanged.
        /// </summary>
        public InternalRelationMetadata One2ManyRelation(string entity, string attribute)
        {
            InternalRelationMetadata val = wrapper.Util.GetOne2ManyRelation(entity, entityMetaData, attribute);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose && val == null)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig One2ManyRelation not found entity:{0}, attribute: {1}",
                        entity, attribute),
                    CRMQueryTraceSwitch.Sw.Info);

            return val;
        }

        /// <summary>
        /// First asks for a non-self relation on the given lookup attribute (last argument false).
        /// Only if that returns null does it retry with true, so a non-self match always wins over
        /// a self-referencing one.
        /// </summary>
        public InternalRelationMetadata Many2OneRelation(string attribute)
        {
            InternalRelationMetadata val = wrapper.Util.GetMany2OneRelation(entityName, entityMetaData, attribute, false);

            // The fallback covers lookup attributes whose relation points back to this same
            // entity.
            if (val == null)
                val = wrapper.Util.GetMany2OneRelation(entityName, entityMetaData        , attribute, true); // try to look also own relationship

            if (CRMQueryTraceSwitch.Sw.TraceVerbose && val == null)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig Many2OneRelation not found entity:{0}, attribute: {1}",
                        entityName, attribute),
                    CRMQueryTraceSwitch.Sw.Info);

            return val;
        }

        /// <summary>
        /// Returns whatever count wrapper.Util reports for this attribute. The verbose trace is
        /// written on every call, whatever the count.
        /// </summary>
        public int Many2OneRelationCount(string attribute)
        {
            int val = wrapper.Util.GetMany2OneRelationCount(entityName, entityMetaData, attribute);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig Many2OneRelation not found entity:{0}, attribute: {1}",
                        entityName, attribute),
                    CRMQueryTraceSwitch.Sw.Info);

            return val;
        }

        /// <summary>
        /// Searches self relations only (last argument true), with no attempt at the non-self
        /// lookup that Many2OneRelation makes first.
        /// </summary>
        public InternalRelationMetadata Many2OneSelfRelation(string attribute)
        {
            InternalRelationMetadata val = wrapper.Util.GetMany2OneRelation(entityName, entityMetaData, attribute, true);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose && val == null)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig Many2OneRelation not found entity:{0}, attribute: {1}, self: {2}",
                        entityName, attribute, true),
                    CRMQueryTraceSwitch.Sw.Info);

            return val;
        }

        /// <summary>
        /// As with One2ManyRelation, the entity name comes from the caller while the metadata is
        /// this instance's. A null result is traced and returned.
        /// </summary>
        public InternalRelationMetadata Many2ManyRelation(string entity, string attribute)
        {
            InternalRelationMetadata val = wrapper.Util.GetMany2ManyRelation(entity, entityMetaData, attribute);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose && val == null)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig Many2ManyRelation not found entity:{0}, attribute: {1}",
                        entity, attribute),
                    CRMQueryTraceSwitch.Sw.Info);

            return val;
        }

        /// <summary>
        /// Walks the cached many-to-one list and asks wrapper.Util which entity each relation maps
        /// the lookup name to. Every result that differs from string.Empty is collected in list
        /// order, without deduplication, so two relations naming the same entity give two entries.
        /// The result is empty when relations were excluded.
        /// </summary>
        public List<string> FindPotentialLookupEntities(string lookupname)
        {
            List<string> entNames = new List<string>();

            // Cerchiamo tra i ManyToOne
            foreach (InternalRelationMetadata val in Many2OneRelationList)
            {
                string ent = wrapper.Util.ExtractLookupEntityFromMany2OneRelation(entityName, val, lookupname);

                if (ent != string.Empty)
                {
                    entNames.Add(ent);
                }
            }

            return entNames;
        }

        /// <summary>
        /// Resolves the lookup through Many2OneRelation (non-self first, then self). It then reads
        /// the ReferencedEntity field, asking for it as a OneToMany relation. A null relation is
        /// passed on to wrapper.Util as is.
        /// </summary>
        public string FindLookupEntity(string lookupname)
        {
            // Ragioniamo su relazioni ManyToOne
            InternalRelationMetadata val = this.Many2OneRelation(lookupname);

            return wrapper.Util.ExtractRelationFieldAsString(val, 
                InternalEntityRelationshipType.OneToMany,
                InternalRelationField.ReferencedEntity);
        }

        /// <summary>
        /// Same as FindLookupEntity but restricted to self relations through Many2OneSelfRelation.
        /// </summary>
        public string FindSelfLookupEntity(string lookupname)
        {
            // Ragioniamo su relazioni ManyToOne
            InternalRelationMetadata val = this.Many2OneSelfRelation(lookupname);

            return wrapper.Util.ExtractRelationFieldAsString(val,
                InternalEntityRelationshipType.OneToMany,
                InternalRelationField.ReferencedEntity);
        }



        /// <summary>
        /// Builds an HTML table with one row per attribute position from 0 to AttributeCount - 1.
        /// Rows carry the name, display name and required level as tr attributes, and the cell text
        /// is the display name.
        /// </summary>
        private string BuildhtmlTable()
        {
            StringBuilder entities = new StringBuilder();
            entities.Append("<table cellSpacing=\"0\" cellPadding=\"2\" width=\"100%\">");

            int rows = this.AttributeCount;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig BuildhtmlTable AttributeCount :{0}", rows),
                    CRMQueryTraceSwitch.Sw.Info);

            for (int i = 0; i < rows; i++)
            {
                // The inline handlers name client-side functions (selectRow, MoveToOtherList,
                // HandleKeyDown) that the page hosting this markup must provide. selected starts
                // at 0 for every row.
                entities.AppendFormat("<tr name=\"{0}\" label=\"{1}\" req=\"{2}\" selected=\"0\" onclick=\"selectRow(true);\" ondblclick=\"MoveToOtherList();\" onkeydown=\"HandleKeyDown()\">",
                    this.AttFieldAsString(i, InternalAttributeFields.Name),
                    this.AttFieldAsString(i, InternalAttributeFields.DisplayName),
                    this.AttFieldAsInt(i, InternalAttributeFields.RequiredLevel)
                    );
                entities.AppendFormat("<td class=\"sel\" noWrap>{0}</td></tr>",
                    this.AttFieldAsString(i, InternalAttributeFields.DisplayName));


            }
            entities.Append("</table>");

            return entities.ToString();
        }
        #endregion

        #region Attribute Fields
        /// <summary>
        /// Positional field readers: this[AttId] reads the attribute straight from the metadata, so
        /// valid positions run from 0 to AttributeCount - 1.
        /// </summary>
        public string AttFieldAsString(int AttId, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsString(this[AttId], fieldName);
        }

        public int AttFieldAsInt(int AttId, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsInt(this[AttId], fieldName);
        }

        public bool AttFieldAsBool(int AttId, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsBool(this[AttId], fieldName);
        }

        /// <summary>
        /// Keyed field readers: this[key] uses attributesDic, so a key missing from the dictionary
        /// hands null to wrapper.Util.
        /// </summary>
        public string AttFieldAsString(string key, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsString(this[key], fieldName);
        }

        public int AttFieldAsInt(string key, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsInt(this[key], fieldName);
        }

        public bool AttFieldAsBool(string key, InternalAttributeFields fieldName)
        {
            return wrapper.Util.ExtractAttributeFieldAsBool(this[key], fieldName);
        }

        #endregion

        #region Relations Fields

        /// <summary>
        /// One-to-many relation fields are looked up with this entity's own name as the entity
        /// argument. The relation type passed to the extractor is OneToMany.
        /// </summary>
        public string One2ManyFieldAsString(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsString(
                this.One2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        public int One2ManyFieldAsInt(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsInt(
                this.One2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        public bool One2ManyFieldAsBool(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsBool(
                this.One2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        /// <summary>
        /// Many-to-one relation fields go through Many2OneRelation, with its self-relation
        /// fallback, but are extracted as OneToMany, the same type FindLookupEntity uses.
        /// </summary>
        public string Many2OneFieldAsString(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsString(
                this.Many2OneRelation(key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        public int Many2OneFieldAsInt(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsInt(
                this.Many2OneRelation(key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        public bool Many2OneFieldAsBool(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsBool(
                this.Many2OneRelation(key), 
                InternalEntityRelationshipType.OneToMany, fieldName);
        }

        /// <summary>
        /// Many-to-many relation fields are looked up with this entity's name and extracted with
        /// the ManyToMany type.
        /// </summary>
        public string Many2ManyFieldAsString(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsString(
                this.Many2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.ManyToMany, fieldName);
        }

        public int Many2ManyFieldAsInt(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsInt(
                this.Many2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.ManyToMany, fieldName);
        }

        public bool Many2ManyFieldAsBool(string key, InternalRelationField fieldName)
        {
            return wrapper.Util.ExtractRelationFieldAsBool(
                this.Many2ManyRelation(entityName, key), 
                InternalEntityRelationshipType.ManyToMany, fieldName);
        }

        #endregion

        #region Dataset Stuff
        /// <summary>
        /// Builds an empty two-table schema: Entities (one row per entity) and Attributes (one row
        /// per attribute). Fill it with InsertDataSet, once per entity.
        /// </summary>
        public static System.Data.DataSet CreateDataSet()
        {
            // Create two new DataTable instances.
            System.Data.DataSet ds = new System.Data.DataSet();

            // Create DataTable #1
            System.Data.DataTable tbEntities = CreateEntitiesTable();
            // Entities is added first; the relation below takes its first column as the parent.
            ds.Tables.Add(tbEntities);

            System.Data.DataTable tbAttributes = CreateAttributesTable();
            ds.Tables.Add(tbAttributes);

            System.Data.DataColumn parentCol =
                tbEntities.Columns[0];
            System.Data.DataColumn childCol =
                tbAttributes.Columns[0];
            // The relation links Entities.typeCode (parent) to Attributes.typeCode (child).
            // DataRelationCollection.Add(parent, child) also creates constraints by default, so an
            // attribute row whose typeCode has no entity row is rejected. Entity rows must be
            // inserted first.
            ds.Relations.Add(parentCol, childCol);

            return ds;
        }

        /// <summary>
        /// Entity table schema: typeCode, schemaName and displayName. The column order matters
        /// because CreateDataSet links through Columns[0].
        /// </summary>
        public static System.Data.DataTable CreateEntitiesTable()
        {
            // Create new DataTable instance.
            System.Data.DataTable tb = new System.Data.DataTable("Entities");

            // Column 1 entityType.
            System.Data.DataColumn colEntityType =
                tb.Columns.Add("typeCode", typeof(int));

            System.Data.DataColumn colSchemaName =
                tb.Columns.Add("schemaName", typeof(string));
            tb.Columns.Add("displayName", typeof(string));

            // typeCode is the key, so adding the same entity twice to one DataSet throws a
            // ConstraintException.
            tb.PrimaryKey = new System.Data.DataColumn[] { colEntityType };

            return tb;
        }

        /// <summary>
        /// Attribute table schema. typeCode must stay at index 0 for the relation in CreateDataSet,
        /// and the column names match the Contains checks in InsertAttributesInTable.
        /// </summary>
        public static System.Data.DataTable CreateAttributesTable()
        {
            // Create new DataTable instance.
            System.Data.DataTable tb = new System.Data.DataTable("Attributes");

            System.Data.DataColumn colEntityType =
                tb.Columns.Add("typeCode", typeof(int));
            System.Data.DataColumn colSchemaName =
                tb.Columns.Add("schemaName", typeof(string));
            tb.Columns.Add("displayName", typeof(string));
            tb.Columns.Add("displayMask", typeof(int));
            tb.Columns.Add("labelName", typeof(string));
            tb.Columns.Add("requiredLevel", typeof(int));
            tb.Columns.Add("type", typeof(string));
            tb.Columns.Add("intType", typeof(int));
            tb.Columns.Add("Description", typeof(string));
            tb.Columns.Add("IsCustomField", typeof(bool));
            tb.Columns.Add("DefaultValue", typeof(string));
            tb.Columns.Add("ValidForCreate", typeof(bool));
            tb.Columns.Add("ValidForRead", typeof(bool));
            tb.Columns.Add("ValidForUpdate", typeof(bool));
            tb.Columns.Add("AttributeOf", typeof(string));

            // The composite key (typeCode, schemaName) allows one row per attribute name within
            // each entity.
            tb.PrimaryKey = new System.Data.DataColumn[] { colEntityType, colSchemaName };

            return tb;
        }

        /// <summary>
        /// Adds this entity's row to Entities, then its filtered attributes to Attributes. The
        /// DataSet must come from CreateDataSet, or at least contain both named tables, because a
        /// missing table yields null and the first NewRow call fails.
        /// </summary>
        public System.Data.DataSet InsertDataSet(System.Data.DataSet ds, bool includeAttributeOf, bool filterNullDisplayName, bool filterValidForRead, bool filterValidForCreate, bool filterValidForUpdate)
        {
            System.Data.DataTable tbEntities = ds.Tables["Entities"];
            System.Data.DataTable tbAttributes = ds.Tables["Attributes"];

            // The entity row is added before any attribute row so that the relation constraint
            // finds its parent.
            System.Data.DataRow rw = tbEntities.NewRow();
            rw["typeCode"] = this.ObjectTypeCode;
            rw["schemaName"] = this.entityName;
            rw["displayName"] = this.DisplayName;
            tbEntities.Rows.Add(rw);

            // A fixed mask is used here, not this.DisplayMask. It adds ObjectTypeCode and leaves
            // out ValidForGrid compared with the field default.
            InternalDisplayMasks m =
                (InternalDisplayMasks.None |
                InternalDisplayMasks.PrimaryName |
                InternalDisplayMasks.ObjectTypeCode |
                InternalDisplayMasks.ValidForAdvancedFind |
                InternalDisplayMasks.ValidForForm |
                InternalDisplayMasks.RequiredForForm |
                InternalDisplayMasks.RequiredForGrid);

            // The caller's filter flags pass through unchanged. Only the mask is chosen by this
            // method.
            InsertAttributesInTable(tbAttributes, m, includeAttributeOf, filterNullDisplayName, filterValidForRead, filterValidForCreate, filterValidForUpdate);

            return ds;
        }

        /// <summary>
        /// Appends one row per attribute position that survives the filters. Checks run in this
        /// order: the AttributeOf exclusion, the wrapper.Util.CheckBit test of Mask against the
        /// attribute's own mask, the optional empty-display-name filter, then the optional read,
        /// create and update filters. Only columns the table actually has are written, so any table
        /// shape works. The same table is returned.
        /// </summary>
        public System.Data.DataTable InsertAttributesInTable(System.Data.DataTable tb, InternalDisplayMasks Mask, bool includeAttributeOf, bool filterNullDisplayName, bool filterValidForRead, bool filterValidForCreate, bool filterValidForUpdate)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig InsertAttributesInTable includeAttributeOf: {0}, filterNullDisplayName: {1}, filterValidForRead: {2}, filterValidForCreate: {3}, filterValidForUpdate: {4}",
                        includeAttributeOf, filterNullDisplayName, filterValidForRead, filterValidForCreate, filterValidForUpdate), CRMQueryTraceSwitch.Sw.Info);

            // The attribute count comes from the metadata, so positions here match the positional
            // AttFieldAs* readers used in the loop.
            int rows = this.AttributeCount;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig InsertAttributesInTable AttributeCount :{0}", rows),
                    CRMQueryTraceSwitch.Sw.Info);

            // All fields are read up front for each position, even for attributes that a filter
            // later skips.
            for (int i = 0; i < rows; i++)
            {
                string attributeName = this.AttFieldAsString(i, InternalAttributeFields.Name);
                string displayName = this.AttFieldAsString(i, InternalAttributeFields.DisplayName);
                string description = this.AttFieldAsString(i, InternalAttributeFields.Description);
                string defaultValue = this.AttFieldAsString(i, InternalAttributeFields.DefaultValue);
                string attributeof = this.AttFieldAsString(i, InternalAttributeFields.AttributeOf);
                int attType = this.AttFieldAsInt(i, InternalAttributeFields.Type);
                string attTypeAsString = this.AttFieldAsString(i, InternalAttributeFields.Type);
                // The display mask is read as an int and cast to the flags enum, ready for
                // CheckBit and for storage as an int column.
                InternalDisplayMasks DMask = (InternalDisplayMasks)this.AttFieldAsInt(i, InternalAttributeFields.DisplayMask);
                int requiredLevel = this.AttFieldAsInt(i, InternalAttributeFields.RequiredLevel);
                bool isCustom = this.AttFieldAsBool(i, InternalAttributeFields.IsCustomField);
                bool validRead = this.AttFieldAsBool(i, InternalAttributeFields.ValidForRead);
                bool validCreate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForCreate);
                bool validUpdate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForUpdate);

                // This detailed dump is gated by CRMMetaTrace, not by the query switch used
                // elsewhere, so it can be switched on separately.
                if (CRMMetaTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable Name: {0}, DisplayMask: {1}, Type: {2}", attributeName, DMask, attTypeAsString),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable SchemaName:{0}", this.AttFieldAsString(i, InternalAttributeFields.SchemaName)),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable AggregateOf:{0}", this.AttFieldAsString(i, InternalAttributeFields.AggregateOf)),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable AttributeOf:{0}", attributeof),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable CalculationOf:{0}", this.AttFieldAsString(i, InternalAttributeFields.CalculationOf)),
                        CRMQueryTraceSwitch.Sw.Info);
                }

                // Filtri
                if (!includeAttributeOf && !string.IsNullOrEmpty(attributeof))
                {
                    // With includeAttributeOf false, any attribute that reports a non-empty
                    // AttributeOf value is skipped before the mask test.
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable avoided Name: {0} attribute of: {1}", attributeName, attributeof),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }

                // Whether the attribute's mask fits the requested Mask is decided by
                // wrapper.Util.CheckBit. A false result drops the attribute whatever the other
                // flags say.
                bool check = wrapper.Util.CheckBit(Mask, DMask);
                if (!check)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Check false for: {0}, DisplayMask: {1}", attributeName, DMask),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                // When filterNullDisplayName is true, an attribute with a null or empty display
                // name is dropped. That also means the displayName fallback below never applies in
                // that mode.
                if (filterNullDisplayName && string.IsNullOrEmpty(displayName))
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable att.DisplayName null for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                // Each validity filter only applies when its flag is true. With all three false,
                // read, create and update validity never exclude anything.
                if (filterValidForRead && !validRead)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForRead for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForCreate && !validCreate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForCreate for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForUpdate && !validUpdate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForUpdate for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }


                // Inseriamo !
                System.Data.DataRow rw = tb.NewRow();

                // Each value is written only if the target table has a column of that name. A
                // table from CreateAttributesTable takes all of them, while a narrower caller
                // table simply gets fewer values.
                if (tb.Columns.Contains("typeCode"))
                    rw["typeCode"] = this.ObjectTypeCode;
                if (tb.Columns.Contains("schemaName"))
                    rw["schemaName"] = attributeName;
                // The displayName column falls back to the attribute name when the display name is
                // empty, while labelName below keeps the raw, possibly empty, value.
                if (tb.Columns.Contains("displayName"))
                    rw["displayName"] = (string.IsNullOrEmpty(displayName) ? attributeName : displayName);
                if (tb.Columns.Contains("displayMask"))
                    rw["displayMask"] = (int)DMask;
                if (tb.Columns.Contains("labelName"))
                    rw["labelName"] = displayName;
                if (tb.Columns.Contains("requiredLevel"))
                    rw["requiredLevel"] = requiredLevel;
                if (tb.Columns.Contains("intType"))
                    rw["intType"] = attType;
                if (tb.Columns.Contains("type"))
                    rw["type"] = attTypeAsString;
                if (tb.Columns.Contains("Description"))
                    rw["Description"] = description;
                if (tb.Columns.Contains("IsCustomField"))
                    rw["IsCustomField"] = isCustom;
                if (tb.Columns.Contains("DefaultValue"))
                    rw["DefaultValue"] = defaultValue;
                if (tb.Columns.Contains("ValidForCreate"))
                    rw["ValidForCreate"] = validCreate;
                if (tb.Columns.Contains("ValidForRead"))
                    rw["ValidForRead"] = validRead;
                if (tb.Columns.Contains("ValidForUpdate"))
                    rw["ValidForUpdate"] = validUpdate;
                if (tb.Columns.Contains("AttributeOf"))
                    rw["AttributeOf"] = attributeof;

                // Rows.Add enforces the table's constraints. With the CreateAttributesTable key, a
                // second row with the same typeCode and schemaName throws, and under CreateDataSet
                // the Entities parent row must already exist.
                tb.Rows.Add(rw);



            } // for i rows

            return tb;


        }

        /// <summary>
        /// Overload that keeps only attributes of type tp. It always drops AttributeOf attributes
        /// and those with an empty display name, then applies the mask and the optional validity
        /// filters. Unlike the other overload it never writes the AttributeOf column.
        /// </summary>
        public System.Data.DataTable InsertAttributesInTable(System.Data.DataTable tb, InternalDisplayMasks Mask, bool filterValidForRead, bool filterValidForCreate, bool filterValidForUpdate, AttributeInternalType tp)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig InsertAttributesInTable filterValidForRead: {0}, filterValidForCreate: {1}, filterValidForUpdate: {2}, AttributeType: {3}",
                        filterValidForRead, filterValidForCreate, filterValidForUpdate, tp), CRMQueryTraceSwitch.Sw.Info);

            int rows = this.AttributeCount;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig InsertAttributesInTable AttributeCount :{0}", rows),
                    CRMQueryTraceSwitch.Sw.Info);

            for (int i = 0; i < rows; i++)
            {
                string attributeName = this.AttFieldAsString(i, InternalAttributeFields.Name);
                string displayName = this.AttFieldAsString(i, InternalAttributeFields.DisplayName);
                string description = this.AttFieldAsString(i, InternalAttributeFields.Description);
                string defaultValue = this.AttFieldAsString(i, InternalAttributeFields.DefaultValue);
                string attributeof = this.AttFieldAsString(i, InternalAttributeFields.AttributeOf);
                // The type compared against tp comes from the AttributeType field, while the type
                // string and the other overload's intType use the Type field.
                AttributeInternalType attType = (AttributeInternalType)this.AttFieldAsInt(i, InternalAttributeFields.AttributeType);
                string attTypeAsString = this.AttFieldAsString(i, InternalAttributeFields.Type);

                // The type, AttributeOf and display-name checks run before the remaining fields
                // are read, so skipped attributes cost fewer extractions.
                if (attType != tp)
                    continue;

                if (!string.IsNullOrEmpty(attributeof))
                    continue;
                if (string.IsNullOrEmpty(displayName))
                    continue;
                

                InternalDisplayMasks DMask = (InternalDisplayMasks)this.AttFieldAsInt(i, InternalAttributeFields.DisplayMask);

                bool check = wrapper.Util.CheckBit(Mask, DMask);
                if (!check)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Check false for: {0}, DisplayMask: {1}", attributeName, DMask),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }

                // These fields are read only for attributes that passed the type and mask checks.
                int requiredLevel = this.AttFieldAsInt(i, InternalAttributeFields.RequiredLevel);
                bool isCustom = this.AttFieldAsBool(i, InternalAttributeFields.IsCustomField);
                bool validRead = this.AttFieldAsBool(i, InternalAttributeFields.ValidForRead);
                bool validCreate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForCreate);
                bool validUpdate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForUpdate);

                if (CRMMetaTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable Name: {0}, DisplayMask: {1}, Type: {2}", attributeName, DMask, attTypeAsString),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable SchemaName:{0}", this.AttFieldAsString(i, InternalAttributeFields.SchemaName)),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable AggregateOf:{0}", this.AttFieldAsString(i, InternalAttributeFields.AggregateOf)),
                        CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig InsertAttributesInTable AttributeOf:{0}", attributeof),
                        CRMQueryTraceSwitch.Sw.Info);
                }

                if (filterValidForRead && !validRead)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForRead for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForCreate && !validCreate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForCreate for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForUpdate && !validUpdate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForUpdate for: {0}", attributeName),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }

                // Inseriamo !
                System.Data.DataRow rw = tb.NewRow();

                if (tb.Columns.Contains("typeCode"))
                    rw["typeCode"] = this.ObjectTypeCode;
                if (tb.Columns.Contains("schemaName"))
                    rw["schemaName"] = attributeName;
                // Because empty display names were already dropped above, this always stores the
                // display name itself.
                if (tb.Columns.Contains("displayName"))
                    rw["displayName"] = (string.IsNullOrEmpty(displayName) ? attributeName : displayName);
                if (tb.Columns.Contains("displayMask"))
                    rw["displayMask"] = (int)DMask;
                if (tb.Columns.Contains("labelName"))
                    rw["labelName"] = displayName;
                if (tb.Columns.Contains("requiredLevel"))
                    rw["requiredLevel"] = requiredLevel;
                if (tb.Columns.Contains("type"))
                    rw["type"] = attTypeAsString;
                // intType receives the AttributeType-based value compared against tp, not the Type
                // field that the first overload stores.
                if (tb.Columns.Contains("intType"))
                    rw["intType"] = attType;
                if (tb.Columns.Contains("Description"))
                    rw["Description"] = description;
                if (tb.Columns.Contains("IsCustomField"))
                    rw["IsCustomField"] = isCustom;
                if (tb.Columns.Contains("DefaultValue"))
                    rw["DefaultValue"] = defaultValue;
                if (tb.Columns.Contains("ValidForCreate"))
                    rw["ValidForCreate"] = validCreate;
                if (tb.Columns.Contains("ValidForRead"))
                    rw["ValidForRead"] = validRead;
                if (tb.Columns.Contains("ValidForUpdate"))
                    rw["ValidForUpdate"] = validUpdate;

                tb.Rows.Add(rw);



            } // for i rows

            return tb;


        }


        /// <summary>
        /// Returns the names of attributes that pass the mask test and have a display name, plus
        /// the optional validity filters, each name followed by ';'. For example, two passing
        /// attributes "a" and "b" give "a;b;" with a trailing separator, and none give an empty
        /// string.
        /// </summary>
        public string ExtractAttributesByFlag(InternalDisplayMasks Mask, bool filterValidForRead, bool filterValidForCreate, bool filterValidForUpdate)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig ExtractAttributesByFlag Mask: {0}, filterValidForRead: {1}, filterValidForCreate: {2}, filterValidForUpdate: {3}",
                        Mask, filterValidForRead, filterValidForCreate, filterValidForUpdate), CRMQueryTraceSwitch.Sw.Info);

            StringBuilder entities = new StringBuilder();

            int rows = this.AttributeCount;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig ExtractAttributesByFlag AttributeCount :{0}", rows),
                    CRMQueryTraceSwitch.Sw.Info);
            for (int i = 0; i < rows; i++)
            {
                // Positions come from the metadata, as in the table builders. Name is used here,
                // not SchemaName.
                InternalDisplayMasks DMask = (InternalDisplayMasks)this.AttFieldAsInt(i, InternalAttributeFields.DisplayMask);

                string name = this.AttFieldAsString(i, InternalAttributeFields.Name);
                string displayName = this.AttFieldAsString(i, InternalAttributeFields.DisplayName);
                bool validRead = this.AttFieldAsBool(i, InternalAttributeFields.ValidForRead);
                bool validCreate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForCreate);
                bool validUpdate = this.AttFieldAsBool(i, InternalAttributeFields.ValidForUpdate);

                bool check = wrapper.Util.CheckBit(Mask, DMask);
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                            "[V]EntityConfig ExtractAttributesByFlag attribute i=[{0}], name:[{1}], check [{2}], displayName=[{3}], displayMask=[{4}]",
                            i, name, check, displayName, DMask),
                        CRMQueryTraceSwitch.Sw.Info);

                // A failed mask check and an empty display name are rejected together, with one
                // trace message, before any validity filter is tried.
                if (!check || string.IsNullOrEmpty(displayName))
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Flags not Ok for: {0}", name),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForRead && !validRead)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForRead for: {0}", name),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForCreate && !validCreate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForCreate for: {0}", name),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }
                if (filterValidForUpdate && !validUpdate)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig InsertAttributesInTable Not ValidForUpdate for: {0}", name),
                            CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }

                // The name is appended with its separator immediately, so the output keeps
                // metadata order and repeats any name the metadata reports twice.
                entities.AppendFormat("{0};", name);


            } // for i rows

            string strRet = entities.ToString();
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig ExtractAttributesByFlag strRet: {0}", strRet), CRMQueryTraceSwitch.Sw.Info);
            return strRet;
        }
        #endregion

        #region Attribute Values

        /// <summary>
        /// Creates a new table named after the entity and adds either the requested columns or, for
        /// a null or empty array, a column per attribute.
        /// </summary>
        public System.Data.DataTable CreateContentTable(string[] colArr)
        {
            System.Data.DataTable tb = new System.Data.DataTable(entityName);
            return CreateContentTable(tb,colArr);
        }

        /// <summary>
        /// Adds one column group per dictionary key in SortedList key order, through AddColumn.
        /// Attributes that AddColumn rejects (not valid for read, or an unknown type) add nothing
        /// and are skipped silently.
        /// </summary>
        public System.Data.DataTable CreateContentTable(System.Data.DataTable tb)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig CreateContentTable BEG attributesDic.Keys.Count: {0}", attributesDic.Keys.Count), CRMQueryTraceSwitch.Sw.Info);

            foreach (string key in attributesDic.Keys)
            {
                AddColumn(tb, key);
            } // For keys

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig CreateContentTable END Count: {0}", tb.Columns.Count), CRMQueryTraceSwitch.Sw.Info);
            return tb;
        }


        /// <summary>
        /// Adds columns only for the requested attribute names, in the order of colArr.
        /// </summary>
        public System.Data.DataTable CreateContentTable(System.Data.DataTable tb, string[] colArr)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig CreateContentTable BEG colArr == null: {0}, attributesDic.Keys.Count: {1}",colArr == null, attributesDic.Keys.Count), CRMQueryTraceSwitch.Sw.Info);

            // A null or empty request means every attribute, through the overload above.
            if (colArr == null || colArr.Length == 0)
                return CreateContentTable(tb);

            // For each requested name, every dictionary key is scanned and its Name field
            // compared. The cost is colArr.Length × key count field extractions.
            for (int i = 0; i < colArr.Length; i++)
            {
                bool find = false;

                foreach (string key in attributesDic.Keys)
                {
                    string name = this.AttFieldAsString(key, InternalAttributeFields.Name);
                    // The comparison is ordinal and case-sensitive, so a requested name must match
                    // the metadata Name exactly.
                    if (colArr[i] != name)
                        continue;

                    // A column is added for every key whose Name matches. A name listed twice in
                    // colArr, or shared by two keys, makes DataColumnCollection.Add throw
                    // DuplicateNameException on the second attempt. find only records whether any
                    // match produced a column, for the trace.
                    if (AddColumn(tb, key) != null) 
                        find = true;
                } // For keys

                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig CreateContentTable col: {0}, found: {1}", colArr[i], find), CRMQueryTraceSwitch.Sw.Info);
            } // for i

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig CreateContentTable END Count: {0}", tb.Columns.Count), CRMQueryTraceSwitch.Sw.Info);
            return tb;
        }

        /// <summary>
        /// Adds the column, or column group, for one attribute key and returns the main column, or
        /// null when nothing was added. The main column is named after the attribute's Name field
        /// and typed by its attribute type. Some types first get helper string columns with
        /// suffixes, all added before the main column.
        /// </summary>
        public System.Data.DataColumn AddColumn(System.Data.DataTable tb, string key)
        {
            string name = this.AttFieldAsString(key, InternalAttributeFields.Name);
            string displayName = this.AttFieldAsString(key, InternalAttributeFields.DisplayName);
            string stringType = this.AttFieldAsString(key, InternalAttributeFields.Type);
            int iType = this.AttFieldAsInt(key, InternalAttributeFields.Type);
            InternalDisplayMasks DMask = (InternalDisplayMasks)this.AttFieldAsInt(key, InternalAttributeFields.DisplayMask);
            bool ValidForRead = this.AttFieldAsBool(key, InternalAttributeFields.ValidForRead);
            

            AttributeInternalType attType = (AttributeInternalType)iType;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig AddColumn BEG name: {0}, displayName: {1}, Type: {2}, IType: {3}, ValidForRead: {4}, DisplayMask: {5}", name, displayName, stringType, attType, ValidForRead, DMask), CRMQueryTraceSwitch.Sw.Info);

            // Any attribute whose display mask carries ObjectTypeCode, and a Picklist named
            // "objecttypecode", is treated as EntityNameReference. That gives a single string
            // column instead of an int plus a "__typecode" helper.
            if (((DMask & InternalDisplayMasks.ObjectTypeCode) == InternalDisplayMasks.ObjectTypeCode)
                || ((name == "objecttypecode") && (attType == AttributeInternalType.Picklist))
                )
            {
                // Forziamo la visione di objectTypeCode come entityNameReference
                AttributeInternalType old = attType;
                attType = AttributeInternalType.EntityNameReference;
                

                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig AddColumn changing type for Key: {0}, name: {1}, from : {2}, to : {3}", key, name, old, attType), CRMQueryTraceSwitch.Sw.Info);
            }

            // The read-validity check runs after the type override, and rejects the attribute
            // before any column is created, so the table is left untouched.
            if (!ValidForRead)
            {
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                            "[V]EntityConfig AddColumn invalid for read : {0}, name: {1}", stringType, name), CRMQueryTraceSwitch.Sw.Info);
                return null;
            }

            System.Data.DataColumn cd = null;

            // Each case decides the helper columns and the main column's CLR type. For example, a
            // Money attribute "x" adds "x__formatted" (string) and then "x" (decimal).
            switch (attType)
            {
                case AttributeInternalType.Float:
                    // Numeric types (Float, Integer, Decimal, Money) pair the typed value with a
                    // "__formatted" string column.
                    tb.Columns.Add(name + "__formatted", typeof(string));
                    cd = tb.Columns.Add(name, typeof(float));
                    break;
                case AttributeInternalType.Integer:
                    tb.Columns.Add(name + "__formatted", typeof(string));
                    cd = tb.Columns.Add(name, typeof(int));
                    break;
                // Picklist and Status keep the int value plus a "__typecode" string column.
                case AttributeInternalType.Picklist:
                case AttributeInternalType.Status:
                    tb.Columns.Add(name + "__typecode", typeof(string));
                    cd = tb.Columns.Add(name, typeof(int));
                    break;
                case AttributeInternalType.Decimal:
                    tb.Columns.Add(name + "__formatted", typeof(string));
                    cd = tb.Columns.Add(name, typeof(decimal));
                    break;
                case AttributeInternalType.Memo:
                // These types map to one plain string column with no helpers, including an
                // objecttypecode attribute rerouted above.
                case AttributeInternalType.State:
                case AttributeInternalType.String:
                case AttributeInternalType.Virtual:
                case AttributeInternalType.EntityNameReference:
                    cd = tb.Columns.Add(name, typeof(string));
                    break;
                // DateTime gets separate "__date" and "__time" string columns next to the typed
                // DateTime value.
                case AttributeInternalType.DateTime:
                    tb.Columns.Add(name + "__date", typeof(string));
                    tb.Columns.Add(name + "__time", typeof(string));
                    cd = tb.Columns.Add(name, typeof(System.DateTime));
                    break;
                case AttributeInternalType.Money:
                    tb.Columns.Add(name + "__formatted", typeof(string));
                    cd = tb.Columns.Add(name, typeof(decimal));
                    break;
                case AttributeInternalType.Boolean:
                    cd = tb.Columns.Add(name, typeof(bool));
                    break;
                case AttributeInternalType.PrimaryKey:
                case AttributeInternalType.UniqueIdentifier:
                    cd = tb.Columns.Add(name, typeof(System.Guid));
                    break;
                // Reference types (Customer, Lookup, Owner) hold the Guid in the main column, plus
                // "__typecode" and "__val" string columns, three columns in all.
                case AttributeInternalType.Customer:
                case AttributeInternalType.Lookup:
                case AttributeInternalType.Owner:
                    tb.Columns.Add(name + "__typecode", typeof(string));
                    tb.Columns.Add(name + "__val", typeof(string));
                    cd = tb.Columns.Add(name, typeof(System.Guid));
                    break;
                // Any type not listed is rejected with an error trace and no columns, and the null
                // return counts as "not found" in CreateContentTable.
                default:
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[E]EntityConfig AddColumn missing type : {0}, name: {1}", stringType, name), CRMQueryTraceSwitch.Sw.Info);
                    return null;

            } // Switch
            if (cd == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[E]EntityConfig AddColumn COLUMN NOT added to table : {0}", name), CRMQueryTraceSwitch.Sw.Info);
                return null;
            }
            // The caption is only set for a non-empty display name. Otherwise DataColumn keeps its
            // default caption, the column name.
            if (!string.IsNullOrEmpty(displayName))
                cd.Caption = displayName;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig AddColumn column added : {0}", name), CRMQueryTraceSwitch.Sw.Info);

            // The key is set only when tb.PrimaryKey is null and this attribute's display mask has
            // the PrimaryName bit.
            if (tb.PrimaryKey == null)
            {
                if ((DMask & InternalDisplayMasks.PrimaryName) == InternalDisplayMasks.PrimaryName)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig AddColumn PrimaryKey with: {0}", name), CRMQueryTraceSwitch.Sw.Info);
                    // Setting PrimaryKey makes the column unique and disallows nulls, so rows
                    // later added with repeated or missing values in it throw.
                    tb.PrimaryKey = new System.Data.DataColumn[] { cd };

                }

            }

            return cd;
        }
        #endregion

        #region Localization

        /// <summary>
        /// Runs LocalizeColumn for every dictionary key in key order. Only String and Memo
        /// attributes are affected, so other columns in the row stay as they are.
        /// </summary>
        public void LocalizeColumns(DynEntity dyn, System.Data.DataRow rw, int LCID)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig LocalizeColums BEG attributesDic.Keys.Count: {0}", attributesDic.Keys.Count), CRMQueryTraceSwitch.Sw.Info);

            foreach (string key in attributesDic.Keys)
                this.LocalizeColumn(dyn, rw, key, LCID);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig LocalizeColums END"), CRMQueryTraceSwitch.Sw.Info);

        }

        /// <summary>
        /// Localizes only the requested attribute names, matched against the Name field exactly as
        /// CreateContentTable matches them. A null or empty array means all keys, through the
        /// overload above.
        /// </summary>
        public void LocalizeColumns(DynEntity dyn, System.Data.DataRow rw, string[] colArr, int LCID)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig LocalizeColumns BEG colArr == null: {0}, attributesDic.Keys.Count: {1}", colArr == null, attributesDic.Keys.Count), CRMQueryTraceSwitch.Sw.Info);

            if (colArr == null || colArr.Length == 0)
            {
                LocalizeColumns(dyn, rw, LCID);
                return;
            }

            for (int i = 0; i < colArr.Length; i++)
            {
                bool find = false;

                foreach (string key in attributesDic.Keys)
                {
                    string name = this.AttFieldAsString(key, InternalAttributeFields.Name);
                    if (colArr[i] != name)
                        continue;

                    // find holds the result of the last matching key only, so with several keys
                    // sharing a name, an earlier success can be overwritten by a later miss in the
                    // trace.
                    find = this.LocalizeColumn(dyn, rw, key, LCID);
                } // For keys

                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "[V]EntityConfig LocalizeColumns col: {0}, found: {1}", colArr[i], find), CRMQueryTraceSwitch.Sw.Info);
            } // for i

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]EntityConfig LocalizeColumns END"), CRMQueryTraceSwitch.Sw.Info);

        }

        /// <summary>
        /// Localizes one attribute value in the row. It returns true only when an event handler
        /// reported a localized value and that value was written. Non-text types return false
        /// without raising the event.
        /// </summary>
        public bool LocalizeColumn(DynEntity dyn, System.Data.DataRow rw, string key, int LCID)
        {
            // The type comes from the keyed reader, so a key missing from attributesDic passes
            // null to wrapper.Util.
            int iType = this.AttFieldAsInt(key, InternalAttributeFields.Type);
            AttributeInternalType attType = (AttributeInternalType)iType;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]EntityConfig LocalizeColumn BEG key: {0}, Type: {1}, LCID: {2}", key, attType, LCID), CRMQueryTraceSwitch.Sw.Info);

            switch (attType)
            {
                // Only Memo and String attributes are candidates for localization. Every other
                // type reaches the final return false.
                case AttributeInternalType.Memo:
                case AttributeInternalType.String:
                    DynEntityLocalizeArgs a = new DynEntityLocalizeArgs(dyn, key, LCID);
                    // The request goes out through the DynEntity event with the entity, key and
                    // LCID. Whatever handler runs must set Found and LocalizedValue on the same
                    // args object, because both are read back below.
                    dyn.OnDynEntityEvent(dyn, a);

                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "[V]EntityConfig LocalizeColumn Found: {0}, LocalizedValue: {1}.", a.Found, a.LocalizedValue), CRMDynTraceSwitch.Sw.Info);

                    // The value is written to the row column named by the dictionary key, so the
                    // row needs a column under that key. The row is left untouched when nothing
                    // was found.
                    if (a.Found)
                        rw[key] = a.LocalizedValue;

                    return a.Found;

            }
            // Reached for every non-text attribute type.
            return false;
        }

        #endregion
    }
    #endregion
}
