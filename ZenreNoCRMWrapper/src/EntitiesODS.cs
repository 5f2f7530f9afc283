/*
 * Loads metadata for the entities the wrapper enumerates into one DataSet and serves it to
 * data-bound callers as a table, a count and filtered views. Every constructor stores its settings
 * and then fills the DataSet at once, so the read methods work on what was loaded at construction
 * and never call the wrapper again. Each entity goes through an EntityConfig that writes into the
 * DataSet, whose "Entities" and "Attributes" tables are later read by the typeCode column.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    public class EntitiesODS
    {
        private DataSet EntitiesDs = EntityConfig.CreateDataSet();
        private bool _isAdmin;
        private CRMWrapperBase _wrapper;
        /// <summary>
        /// Only the first constructor replaces _requiredLevel, and only the first two replace
        /// _entityFlags; the other constructors load with these defaults.
        /// </summary>
        private EntityInternalItems _entityFlags = EntityInternalItems.All;
        private AttributeInternalRequiredLevel _requiredLevel = AttributeInternalRequiredLevel.SystemRequired | AttributeInternalRequiredLevel.Required | AttributeInternalRequiredLevel.ReadOnly;

        protected bool isAdmin
        {
            get { return _isAdmin; }
        }

        protected CRMWrapperBase wrapper
        {
            get { return _wrapper; }
        }

        public EntityInternalItems entityFlags
        {
            get { return _entityFlags; }
        }

        public AttributeInternalRequiredLevel requiredLevel
        {
            get { return _requiredLevel; }
        }

        public EntitiesODS(CRMWrapperBase w, EntityInternalItems f, AttributeInternalRequiredLevel reqLevel, bool isAdm)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            _entityFlags = f;
            _requiredLevel = reqLevel;
            // The fields are set before this call because loading reads them through the
            // properties; each overload keeps that order.
            AddEntitiesToDataSet();
        }

        public EntitiesODS(CRMWrapperBase w, EntityInternalItems f, bool isAdm)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            _entityFlags = f;
            AddEntitiesToDataSet();
        }

        public EntitiesODS(CRMWrapperBase w, bool isAdm)
        {
            _wrapper = w;
            _isAdmin = isAdm;
            AddEntitiesToDataSet();
        }

        public EntitiesODS(CRMWrapperBase w)
        {
            _wrapper = w;
            _isAdmin = true;
            AddEntitiesToDataSet();
        }

        private void AddEntitiesToDataSet()
        {
            // The wrapper calls back once per entity; only the schema name is passed on, and the
            // display name argument is dropped.
            wrapper.IterateMetaEntities(entityFlags, isAdmin, false, delegate(string s, string dn) { AddEntityToDataSet(s); });
        }

        private void AddEntityToDataSet(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS AddEntityToDataSet entityName: {0}.", entityName), CRMTraceSwitch.Sw.Info);

            // Built with this instance's flags, required levels and admin setting, so every entity
            // is loaded the same way.
            EntityConfig ec = new EntityConfig(wrapper, entityName, entityFlags, requiredLevel, isAdmin);

            ec.InsertDataSet(EntitiesDs, false, false, false, false, false);

            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS AddEntityToDataSet entityName: {0} Added.", entityName),
                                CRMTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Returns the DataSet's own Entities table rather than a copy, so changes a caller makes
        /// show in later SelectCount and GetEntityName calls; sortColumns must not be null, since
        /// VerifySortColumns lowers it.
        /// </summary>
        public DataTable GetAllEntities(string sortColumns, int startRecord, int maxRecords)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS GetAllEntities sortColumns: {0}, startRecord: {1}, maxRecords: {2}", sortColumns, startRecord, maxRecords),
                                CRMTraceSwitch.Sw.Info);

            VerifySortColumns(sortColumns);

            return EntitiesDs.Tables["Entities"];
        }

        /// <summary>
        /// Scans rows in table order and takes the first whose typeCode matches. On a hit, both ref
        /// strings are set and true is returned; on a miss, they keep their passed values and false
        /// is returned. The casts throw InvalidCastException if a row holds DBNull in typeCode, or
        /// if the matched row holds DBNull in the name columns.
        /// </summary>
        public bool GetEntityName(int typeCode, ref string entityName, ref string entityDisplayName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS GetEntityByTypeCode typeCode: {0}", typeCode), CRMTraceSwitch.Sw.Info);

            DataTable entities = EntitiesDs.Tables["Entities"];

            for (int i = 0; i < entities.Rows.Count; i++)
            {
                DataRow er = entities.Rows[i];
                if ((int)er["typeCode"] == typeCode)
                {
                    entityDisplayName = (string)er["displayName"];
                    entityName = (string)er["schemaName"];
                    return true;
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS GetEntityByTypeCode typeCode not found: {0}", typeCode),
                                CRMTraceSwitch.Sw.Info);
            return false;
        }

        public int SelectCount()
        {
            int count = EntitiesDs.Tables["Entities"].Rows.Count;

            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS VerifySortColumns SelectCount: {0}.", count),
                                CRMTraceSwitch.Sw.Info);

            return count;
        }

        private void VerifySortColumns(string sortColumns)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS VerifySortColumns sortColumns: {0}.", sortColumns),
                                CRMTraceSwitch.Sw.Info);

            // A trailing " desc" in any letter case is cut off; its five characters match the 5
            // subtracted, so "DisplayName DESC" becomes "DisplayName". Only the end is checked, so
            // in "typeCode desc, schemaName" the inner " desc" stays.
            if (sortColumns.ToLowerInvariant().EndsWith(" desc"))
                sortColumns = sortColumns.Substring(0, sortColumns.Length - 5);

            string[] columns = sortColumns.Split(',');
            foreach (string column in columns)
            {
                string c = column.Trim().ToLowerInvariant();
                switch (c)
                {
                    case "displayname":
                        break;
                    case "schemaname":
                        break;
                    case "typecode":
                        break;
                }
            }
        }

        public DataView GetAttributes(int typeCode)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]EntitiesODS GetAttributes typeCode: {0}.", typeCode),
                                CRMTraceSwitch.Sw.Info);

            DataTable attributes = EntitiesDs.Tables["Attributes"];
            // The filter is built from the integer, so typeCode 2 gives "typeCode=2"; the view
            // stays bound to the shared Attributes table and reflects its later changes.
            DataView dv = new DataView(attributes) {RowFilter = String.Format("typeCode={0}", typeCode)};

            return dv;
        }
    }
}
