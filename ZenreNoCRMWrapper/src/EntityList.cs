/*
 * Builds a sorted map from entity name to EntityConfig and turns it into list items for display.
 * The names come either from MetadataCache, for all entities, or from the wrapper's own entity
 * list. Constructors store the wrapper, admin setting and flags before building, because the
 * per-entity callback reads them when it creates each EntityConfig. Lookups go through an indexer
 * that yields null rather than throwing for an unknown name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.CRMWrapper.Design;

namespace ZenreNo.CRMWrapper
{
    public class EntityList
    {
        /// <summary>
        /// Keyed by entity name; Add throws ArgumentException on a duplicate key, so a name
        /// delivered twice while building stops the constructor.
        /// </summary>
        private SortedList<string, EntityConfig> _entityList = new SortedList<string, EntityConfig>();
        /// <summary>
        /// Kept unless a flag-taking constructor replaces it, so the two-argument constructor
        /// builds with EntityOnly.
        /// </summary>
        private EntityInternalItems _Flags = EntityInternalItems.EntityOnly;
        private bool _isAdmin;
        private CRMWrapperBase _wrapper;

        public SortedList<string, EntityConfig> entitiesTable
        {
            get { return _entityList; }
        }

        protected bool isAdmin
        {
            get { return _isAdmin; }
        }

        protected EntityInternalItems Flags
        {
            get { return _Flags; }
        }

        protected CRMWrapperBase wrapper
        {
            get { return _wrapper; }
        }

        public EntityList(CRMWrapperBase w, bool isAdm)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            // Builds from all entities, without the custom-only limit.
            BuildEntitiesList(true, false);
        }

        public EntityList(CRMWrapperBase w, EntityInternalItems f, bool isAdm, bool allEntities)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            _Flags = f;
            BuildEntitiesList(allEntities, false);
        }

        public EntityList(CRMWrapperBase w, EntityInternalItems f, bool CustomOnly, bool isAdm, bool allEntities)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            _Flags = f;
            BuildEntitiesList(allEntities, CustomOnly);
        }

        private void BuildEntitiesList(bool allEntities, bool CustomOnly)
        {
            if (allEntities)
            {
                // The list is passed by ref together with the custom-only filter; each entity the
                // cache reports is added through AddEntityToList.
                MetadataCache.BuildEntitiesList(wrapper, Flags, isAdmin, CustomOnly, ref _entityList,
                                                delegate(string s, string dn) { AddEntityToList(s); });
                return;
            }
            // Otherwise only the names the wrapper returns are added, and the custom-only filter
            // is not applied.
            List<string> entities = wrapper.GetEntityList();
            foreach (string entity in entities)
                AddEntityToList(entity);
        }

        private void AddEntityToList(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityList AddEntityToList entityName: {0}.", entityName), CRMTraceSwitch.Sw.Info);

            EntityConfig ec = new EntityConfig(wrapper, entityName, Flags, isAdmin);
            _entityList.Add(entityName, ec);
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityList AddEntityToList entityName: {0} Added.", entityName),
                                CRMTraceSwitch.Sw.Info); 
        }

        public EntityConfig this[string key]
        {
            get
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityList this[{0}]", key),
                                    CRMTraceSwitch.Sw.Info);

                // ContainsKey is checked first, so a missing name gives null instead of
                // KeyNotFoundException; callers must test for null.
                if (_entityList.ContainsKey(key))
                    return _entityList[key];

                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityList this[{0}] not found", key),
                                    CRMTraceSwitch.Sw.Info);

                return null;
            }
            // The SortedList indexer setter adds a new key or replaces an existing value, so
            // unlike building, it does not throw on a duplicate.
            set { _entityList[key] = value; }
        }

        #region Operacion con listas

        /// <summary>
        /// Walks the entries in the list's key order. Each item is labelled with DisplayName,
        /// falling back to entityName when the display name is empty, and an entry with both empty
        /// is skipped. For example, DisplayName "" with entityName "account" gives an item labelled
        /// "account".
        /// </summary>
        public ArrayList ToArrayList()
        {
            ArrayList arr = new ArrayList();
            foreach (KeyValuePair<string, EntityConfig> kv in entitiesTable)
            {
                EntityConfig ec = kv.Value;

                if (ec.DisplayName != String.Empty)
                    arr.Add(new CrmEntityListItem(ec.DisplayName, ec.ObjectTypeCode, ec.entityName));
                else if (ec.entityName != String.Empty)
                    arr.Add(new CrmEntityListItem(ec.entityName, ec.ObjectTypeCode, ec.entityName));
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntityList ToArrayList Count:{0}", arr.Count),
                                CRMTraceSwitch.Sw.Info);

            return arr;
        }

        #endregion
    }
}
