/*
 * Models a query on the library side: entity name, column set, distinct flag, paging, joined
 * entities, nested filter criteria and ordering. It mirrors the query types in the CRM3Server and
 * CRM4Server namespaces so that one query object can be turned into either server's type. Each
 * class carries a TypeConverter attribute, and every explicit cast looks that converter up with
 * TypeDescriptor.GetConverter on the internal type and calls ConvertTo in both directions.
 * Converting out passes the internal object with a server destination type, and converting in
 * passes the server object with the internal type as destination, so each converter must accept
 * server objects as the value in ConvertTo. The casts hold no mapping logic: a converter result of
 * another type makes the cast throw InvalidCastException, and a null result becomes null.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Base class for internal query interface 
    /// </summary>
    [TypeConverter(typeof(TypeConverterQueryExpression))]
    public abstract class InternalQueryBase
    {
        /// <summary>
        /// Backing fields have no validation: both start null, and the setters store whatever they
        /// are given, including null, which then reaches the converter as is.
        /// </summary>
        private string entityNameField;
        /// <summary>
        /// Typed as the column-set base type; the column-set converter, asked for
        /// InternalColumnSetBase, produces an InternalColumnSet or an InternalAllColumns depending
        /// on the server object it is given.
        /// </summary>
        private InternalColumnSetBase columnSetField;

        /// <summary>
        /// Plain pass-through property; the entity name is not checked for empty or null here.
        /// </summary>
        public string EntityName
        {
            get
            {
                return this.entityNameField;
            }
            set
            {
                this.entityNameField = value;
            }
        }

        public InternalColumnSetBase ColumnSet
        {
            get
            {
                return this.columnSetField;
            }
            set
            {
                this.columnSetField = value;
            }
        }

        /// <summary>
        /// The class is abstract, so val is in practice a subclass instance, but the converter is
        /// looked up on InternalQueryBase, so the attribute on this class decides which converter
        /// runs; a null val is handed to ConvertTo unchanged.
        /// </summary>
        public static explicit operator CRM3Server.QueryBase(InternalQueryBase val)
        {
            return ((CRM3Server.QueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryBase)).ConvertTo(val, typeof(CRM3Server.QueryBase)))));
        }

        /// <summary>
        /// The reverse direction also calls ConvertTo, not ConvertFrom, with the server object as
        /// value and the internal type as destination.
        /// </summary>
        public static explicit operator InternalQueryBase(CRM3Server.QueryBase val)
        {
            return ((InternalQueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryBase)).ConvertTo(val, typeof(InternalQueryBase)))));
        }

        /// <summary>
        /// Same converter as the CRM3Server cast above; only the destination type passed to
        /// ConvertTo differs, so the converter alone decides how the two server shapes are built.
        /// </summary>
        public static explicit operator CRM4Server.QueryBase(InternalQueryBase val)
        {
            return ((CRM4Server.QueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryBase)).ConvertTo(val, typeof(CRM4Server.QueryBase)))));
        }

        /// <summary>
        /// Inbound CRM4Server counterpart; if the converter does not return an
        /// InternalQueryBase-compatible object, the cast throws InvalidCastException.
        /// </summary>
        public static explicit operator InternalQueryBase(CRM4Server.QueryBase val)
        {
            return ((InternalQueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryBase)).ConvertTo(val, typeof(InternalQueryBase)))));
        }
   }

    [TypeConverter(typeof(TypeConverterQueryExpression))]
    public class InternalQueryExpression : InternalQueryBase
    {

        /// <summary>
        /// All fields below start at their type defaults, false for distinctField and null for the
        /// rest, so an unset PageInfo, LinkEntities, Criteria or Orders reaches the converter as
        /// null.
        /// </summary>
        private bool distinctField;

        private InternalPagingInfo pageInfoField;

        /// <summary>
        /// Top-level joins; each InternalLinkEntity can hold its own LinkEntities, so joins form a
        /// tree of any depth below this array.
        /// </summary>
        private InternalLinkEntity[] linkEntitiesField;

        private InternalFilterExpression criteriaField;

        /// <summary>
        /// Kept in the order given; nothing here sorts, merges or removes duplicate attribute
        /// names.
        /// </summary>
        private InternalOrderExpression[] ordersField;

        public bool Distinct
        {
            get
            {
                return this.distinctField;
            }
            set
            {
                this.distinctField = value;
            }
        }

        public InternalPagingInfo PageInfo
        {
            get
            {
                return this.pageInfoField;
            }
            set
            {
                this.pageInfoField = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, not a copy, so changing an element through
        /// it changes this query.
        /// </summary>
        public InternalLinkEntity[] LinkEntities
        {
            get
            {
                return this.linkEntitiesField;
            }
            set
            {
                this.linkEntitiesField = value;
            }
        }

        /// <summary>
        /// Root of the filter tree; a null value means no criteria object is passed to the
        /// converter.
        /// </summary>
        public InternalFilterExpression Criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        public InternalOrderExpression[] Orders
        {
            get
            {
                return this.ordersField;
            }
            set
            {
                this.ordersField = value;
            }
        }

        /// <summary>
        /// Same lookup as the QueryBase cast below; only the requested destination type differs, so
        /// whether both casts yield the same kind of object is up to the converter.
        /// </summary>
        public static explicit operator CRM3Server.QueryExpression(InternalQueryExpression val)
        {
            return ((CRM3Server.QueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(CRM3Server.QueryExpression)))));
        }

        public static explicit operator CRM4Server.QueryExpression(InternalQueryExpression val)
        {
            return ((CRM4Server.QueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(CRM4Server.QueryExpression)))));
        }

        /// <summary>
        /// A cast from a variable typed InternalQueryExpression binds here rather than to the
        /// base-class operator, because C# picks the conversion whose source type is most specific;
        /// both operators reach TypeConverterQueryExpression, since each class names it in its
        /// attribute.
        /// </summary>
        public static explicit operator CRM3Server.QueryBase(InternalQueryExpression val)
        {
            return ((CRM3Server.QueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(CRM3Server.QueryBase)))));
        }

        public static explicit operator CRM4Server.QueryBase(InternalQueryExpression val)
        {
            return ((CRM4Server.QueryBase)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(CRM4Server.QueryBase)))));
        }

        /// <summary>
        /// The incoming server object is given to ConvertTo as the value, with
        /// InternalQueryExpression as the destination.
        /// </summary>
        public static explicit operator InternalQueryExpression(CRM3Server.QueryExpression val)
        {
            return ((InternalQueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(InternalQueryExpression)))));
        }

        public static explicit operator InternalQueryExpression(CRM4Server.QueryExpression val)
        {
            return ((InternalQueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(InternalQueryExpression)))));
        }

        /// <summary>
        /// Takes a server QueryBase, so the converter receives whatever runtime object val holds;
        /// if its result is not an InternalQueryExpression, the cast throws InvalidCastException.
        /// </summary>
        public static explicit operator InternalQueryExpression(CRM3Server.QueryBase val)
        {
            return ((InternalQueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(InternalQueryExpression)))));
        }

        public static explicit operator InternalQueryExpression(CRM4Server.QueryBase val)
        {
            return ((InternalQueryExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalQueryExpression)).ConvertTo(val, typeof(InternalQueryExpression)))));
        }
   }

    [TypeConverter(typeof(TypeConverterPagingInfo))]
    public class InternalPagingInfo
    {
        /// <summary>
        /// No range checks: PageNumber and Count accept zero or negative values, and the three
        /// fields start as 0, 0 and null.
        /// </summary>
        private int pageNumberField;

        private int countField;

        /// <summary>
        /// Stored and returned unchanged; this class never reads or builds its content.
        /// </summary>
        private string pagingCookieField;

        public int PageNumber
        {
            get
            {
                return this.pageNumberField;
            }
            set
            {
                this.pageNumberField = value;
            }
        }

        public int Count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        public string PagingCookie
        {
            get
            {
                return this.pagingCookieField;
            }
            set
            {
                this.pagingCookieField = value;
            }
        }

        /// <summary>
        /// Looks up the converter named in this class's own attribute, independent of the query
        /// converter, so paging can be converted by itself.
        /// </summary>
        public static explicit operator CRM3Server.PagingInfo(InternalPagingInfo val)
        {
            return ((CRM3Server.PagingInfo)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalPagingInfo)).ConvertTo(val, typeof(CRM3Server.PagingInfo)))));
        }

        /// <summary>
        /// Inbound cast: the server paging object is the value and InternalPagingInfo is the
        /// destination given to ConvertTo.
        /// </summary>
        public static explicit operator InternalPagingInfo(CRM3Server.PagingInfo val)
        {
            return ((InternalPagingInfo)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalPagingInfo)).ConvertTo(val, typeof(InternalPagingInfo)))));
        }

        public static explicit operator CRM4Server.PagingInfo(InternalPagingInfo val)
        {
            return ((CRM4Server.PagingInfo)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalPagingInfo)).ConvertTo(val, typeof(CRM4Server.PagingInfo)))));
        }

        public static explicit operator InternalPagingInfo(CRM4Server.PagingInfo val)
        {
            return ((InternalPagingInfo)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalPagingInfo)).ConvertTo(val, typeof(InternalPagingInfo)))));
        }
   }

    [TypeConverter(typeof(TypeConverterLinkEntity))]
    public class InternalLinkEntity
    {
        /// <summary>
        /// The four name fields are plain strings, start null, have no checks, and go to the
        /// converter exactly as set.
        /// </summary>
        private string linkFromAttributeNameField;

        private string linkFromEntityNameField;

        private string linkToEntityNameField;

        private string linkToAttributeNameField;

        /// <summary>
        /// An enum-typed field starts at the enum's zero value until it is set.
        /// </summary>
        private InternalJoinOperator joinOperatorField;

        private InternalFilterExpression linkCriteriaField;

        /// <summary>
        /// Nested joins of this entity; converting a whole tree requires the converter to descend
        /// through this array at each level.
        /// </summary>
        private InternalLinkEntity[] linkEntitiesField;

        public string LinkFromAttributeName
        {
            get
            {
                return this.linkFromAttributeNameField;
            }
            set
            {
                this.linkFromAttributeNameField = value;
            }
        }

        public string LinkFromEntityName
        {
            get
            {
                return this.linkFromEntityNameField;
            }
            set
            {
                this.linkFromEntityNameField = value;
            }
        }

        public string LinkToEntityName
        {
            get
            {
                return this.linkToEntityNameField;
            }
            set
            {
                this.linkToEntityNameField = value;
            }
        }

        public string LinkToAttributeName
        {
            get
            {
                return this.linkToAttributeNameField;
            }
            set
            {
                this.linkToAttributeNameField = value;
            }
        }

        public InternalJoinOperator JoinOperator
        {
            get
            {
                return this.joinOperatorField;
            }
            set
            {
                this.joinOperatorField = value;
            }
        }

        public InternalFilterExpression LinkCriteria
        {
            get
            {
                return this.linkCriteriaField;
            }
            set
            {
                this.linkCriteriaField = value;
            }
        }

        public InternalLinkEntity[] LinkEntities
        {
            get
            {
                return this.linkEntitiesField;
            }
            set
            {
                this.linkEntitiesField = value;
            }
        }

        /// <summary>
        /// Outbound cast of one join node through the converter named in this class's attribute.
        /// </summary>
        public static explicit operator CRM3Server.LinkEntity(InternalLinkEntity val)
        {
            return ((CRM3Server.LinkEntity)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalLinkEntity)).ConvertTo(val, typeof(CRM3Server.LinkEntity)))));
        }

        public static explicit operator InternalLinkEntity(CRM3Server.LinkEntity val)
        {
            return ((InternalLinkEntity)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalLinkEntity)).ConvertTo(val, typeof(InternalLinkEntity)))));
        }

        public static explicit operator CRM4Server.LinkEntity(InternalLinkEntity val)
        {
            return ((CRM4Server.LinkEntity)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalLinkEntity)).ConvertTo(val, typeof(CRM4Server.LinkEntity)))));
        }

        /// <summary>
        /// Inbound CRM4Server counterpart; a null val is passed to ConvertTo as is.
        /// </summary>
        public static explicit operator InternalLinkEntity(CRM4Server.LinkEntity val)
        {
            return ((InternalLinkEntity)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalLinkEntity)).ConvertTo(val, typeof(InternalLinkEntity)))));
        }
   }

    [TypeConverter(typeof(TypeConverterFilterExpression))]
    public class InternalFilterExpression
    {
        /// <summary>
        /// Starts at the enum's zero value; it applies to this node's own Conditions and Filters.
        /// </summary>
        private InternalLogicalOperator filterOperatorField;

        /// <summary>
        /// Conditions and Filters may both be null, both set, or either one alone; this class
        /// enforces none of these.
        /// </summary>
        private InternalConditionExpression[] conditionsField;

        /// <summary>
        /// Child filters make the criteria a tree. Example: a filter with two conditions and one
        /// child filter holding three more places the child's three conditions in a group nested
        /// under the first two.
        /// </summary>
        private InternalFilterExpression[] filtersField;

        public InternalLogicalOperator FilterOperator
        {
            get
            {
                return this.filterOperatorField;
            }
            set
            {
                this.filterOperatorField = value;
            }
        }

        public InternalConditionExpression[] Conditions
        {
            get
            {
                return this.conditionsField;
            }
            set
            {
                this.conditionsField = value;
            }
        }

        public InternalFilterExpression[] Filters
        {
            get
            {
                return this.filtersField;
            }
            set
            {
                this.filtersField = value;
            }
        }

        /// <summary>
        /// Outbound cast of one filter node; the converter named in the attribute handles the
        /// nested arrays.
        /// </summary>
        public static explicit operator CRM3Server.FilterExpression(InternalFilterExpression val)
        {
            return ((CRM3Server.FilterExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalFilterExpression)).ConvertTo(val, typeof(CRM3Server.FilterExpression)))));
        }

        public static explicit operator InternalFilterExpression(CRM3Server.FilterExpression val)
        {
            return ((InternalFilterExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalFilterExpression)).ConvertTo(val, typeof(InternalFilterExpression)))));
        }

        public static explicit operator CRM4Server.FilterExpression(InternalFilterExpression val)
        {
            return ((CRM4Server.FilterExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalFilterExpression)).ConvertTo(val, typeof(CRM4Server.FilterExpression)))));
        }

        public static explicit operator InternalFilterExpression(CRM4Server.FilterExpression val)
        {
            return ((InternalFilterExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalFilterExpression)).ConvertTo(val, typeof(InternalFilterExpression)))));
        }
   }

    [TypeConverter(typeof(TypeConverterConditionExpression))]
    public class InternalConditionExpression
    {
        private string attributeNameField;

        private InternalConditionOperator operatorField;

        /// <summary>
        /// Untyped values, so nothing here checks that their count or types fit the operator; an
        /// empty or null array is stored as is.
        /// </summary>
        private object[] valuesField;

        public string AttributeName
        {
            get
            {
                return this.attributeNameField;
            }
            set
            {
                this.attributeNameField = value;
            }
        }

        public InternalConditionOperator Operator
        {
            get
            {
                return this.operatorField;
            }
            set
            {
                this.operatorField = value;
            }
        }

        public object[] Values
        {
            get
            {
                return this.valuesField;
            }
            set
            {
                this.valuesField = value;
            }
        }

        /// <summary>
        /// Outbound cast of a single condition through the converter named in this class's
        /// attribute.
        /// </summary>
        public static explicit operator CRM3Server.ConditionExpression(InternalConditionExpression val)
        {
            return ((CRM3Server.ConditionExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalConditionExpression)).ConvertTo(val, typeof(CRM3Server.ConditionExpression)))));
        }

        public static explicit operator InternalConditionExpression(CRM3Server.ConditionExpression val)
        {
            return ((InternalConditionExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalConditionExpression)).ConvertTo(val, typeof(InternalConditionExpression)))));
        }

        public static explicit operator CRM4Server.ConditionExpression(InternalConditionExpression val)
        {
            return ((CRM4Server.ConditionExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalConditionExpression)).ConvertTo(val, typeof(CRM4Server.ConditionExpression)))));
        }

        public static explicit operator InternalConditionExpression(CRM4Server.ConditionExpression val)
        {
            return ((InternalConditionExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalConditionExpression)).ConvertTo(val, typeof(InternalConditionExpression)))));
        }
   }

    [TypeConverter(typeof(TypeConverterOrderExpression))]
    public class InternalOrderExpression
    {
        private string attributeNameField;

        /// <summary>
        /// Starts at the enum's zero value, so an order created without setting this uses that
        /// value.
        /// </summary>
        private InternalOrderType orderTypeField;

        public string AttributeName
        {
            get
            {
                return this.attributeNameField;
            }
            set
            {
                this.attributeNameField = value;
            }
        }

        public InternalOrderType OrderType
        {
            get
            {
                return this.orderTypeField;
            }
            set
            {
                this.orderTypeField = value;
            }
        }

        /// <summary>
        /// Outbound cast of one ordering entry through the converter named in this class's
        /// attribute.
        /// </summary>
        public static explicit operator CRM3Server.OrderExpression(InternalOrderExpression val)
        {
            return ((CRM3Server.OrderExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalOrderExpression)).ConvertTo(val, typeof(CRM3Server.OrderExpression)))));
        }

        public static explicit operator InternalOrderExpression(CRM3Server.OrderExpression val)
        {
            return ((InternalOrderExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalOrderExpression)).ConvertTo(val, typeof(InternalOrderExpression)))));
        }

        public static explicit operator CRM4Server.OrderExpression(InternalOrderExpression val)
        {
            return ((CRM4Server.OrderExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalOrderExpression)).ConvertTo(val, typeof(CRM4Server.OrderExpression)))));
        }

        /// <summary>
        /// Inbound CRM4Server counterpart; the server object is the value passed to ConvertTo.
        /// </summary>
        public static explicit operator InternalOrderExpression(CRM4Server.OrderExpression val)
        {
            return ((InternalOrderExpression)((System.ComponentModel.TypeDescriptor.GetConverter(typeof(InternalOrderExpression)).ConvertTo(val, typeof(InternalOrderExpression)))));
        }
    }
}
