using System;
using System.Data;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// The records of a query or rollup result as a DataTable: the columns are those EntityConfig
    /// builds for the entity (or only the query's columns), with their __formatted, __typecode,
    /// __val, __date and __time companions, and one row per record, localized like the entities.
    /// </summary>
    public class GenericCrmTable<T> : DataTable where T : DynEntity, new()
    {
        public GenericCrmTable(CRMWrapperBase w, ResetWrapperHandler fn, InternalBusinessEntityCollection crmEntities, InternalQueryExpression qe)
        {
            string entityName = (qe != null) ? qe.EntityName : w.Util.ExtractEntityName(crmEntities);
            TableName = entityName;
            EntityConfig config = new EntityConfig(w, entityName);
            InternalColumnSet cols = (qe != null) ? qe.ColumnSet as InternalColumnSet : null;
            string[] colArr = (cols != null) ? cols.Attributes : null;
            config.CreateContentTable(this, colArr);
            // Rows are keyed on the record id, not on the primary name, which needs not be unique.
            string pk = w.Util.ExtractPrimaryKeyName(config.entityMetaData);
            PrimaryKey = Columns.Contains(pk) ? new DataColumn[] { Columns[pk] } : new DataColumn[0];
            System.ComponentModel.PropertyDescriptorCollection pdc = w.StaticCreatePropertyDescriptorCollection(config.entityMetaData);
            bool localize = w.UseFieldLocalizer && w.ShouldLocalize;

            w.Util.ExecForEachDynamicEntity(crmEntities, delegate(InternalDynamicEntity de)
            {
                T e = new T();
                if (fn != null)
                    e.InitTemplate(fn, de, pdc, cols);
                else
                    e.InitTemplate(w, de, pdc, cols);
                DataRow rw = NewRow();
                w.Util.ExecForEachDynamicEntityProperty(e, (nm, val, val2, val3, tp) =>
                {
                    switch (tp)
                    {
                        case AttributeInternalType.Float:
                        case AttributeInternalType.Integer:
                        case AttributeInternalType.Decimal:
                        case AttributeInternalType.Money:
                            SetCell(rw, nm + CrmStr.InternalRowFormat, val2);
                            break;
                        case AttributeInternalType.Picklist:
                        case AttributeInternalType.Status:
                            SetCell(rw, nm + CrmStr.InternalRowTypecode, val2);
                            break;
                        case AttributeInternalType.DateTime:
                            SetCell(rw, nm + CrmStr.InternalRowDate, val2);
                            SetCell(rw, nm + CrmStr.InternalRowTime, val3);
                            string s = val as string;
                            val = string.IsNullOrEmpty(s) ? null : (object)CRMUtil.ConvertDateFromCrm(s, false);
                            break;
                        case AttributeInternalType.Customer:
                        case AttributeInternalType.Lookup:
                        case AttributeInternalType.Owner:
                            SetCell(rw, nm + CrmStr.InternalRowTypecode, val2);
                            SetCell(rw, nm + CrmStr.InternalRowVal, val3);
                            break;
                    }
                    SetCell(rw, nm, val);
                    return true;
                });
                if (localize)
                    config.LocalizeColumns(e, rw, colArr, w.RequestUserBaseLCID);
                Rows.Add(rw);
                return true;
            });
        }

        /// <summary>
        /// Fills the cell when the table has that column; a null value leaves it DBNull.
        /// </summary>
        static void SetCell(DataRow rw, string col, object val)
        {
            if (val != null && rw.Table.Columns.Contains(col))
                rw[col] = Convert.ChangeType(val, rw.Table.Columns[col].DataType, CultureInfo.InvariantCulture);
        }
    }
}
