// CRM 3.0 CrmService proxy types (generated style) of namespace
// http://schemas.microsoft.com/crm/2006/Query, with only the members the wrapper uses.
namespace ZenreNo.CRMWrapper.CRM3Server {
    using System.Xml.Serialization;

    /// <summary>
    /// The XmlInclude attributes let XmlSerializer accept a QueryExpression or QueryByAttribute
    /// wherever a QueryBase field is declared, marking the element with an xsi:type naming the
    /// subclass; a new query subclass has to be listed here as well or serializing it fails.
    /// </summary>
    [XmlInclude(typeof(QueryExpression))]
    [XmlInclude(typeof(QueryByAttribute))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public abstract class QueryBase {
        public string EntityName;
        /// <summary>
        /// Typed as the abstract base, so which columns are asked for depends on the subtype
        /// assigned: an AllColumns instance carries no names, a ColumnSet carries its Attributes
        /// list.
        /// </summary>
        public ColumnSetBase ColumnSet;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class QueryExpression : QueryBase {
        /// <summary>
        /// This bool, like the ints in PagingInfo, has no matching Specified member, so it is
        /// always written, false or 0 included.
        /// </summary>
        public bool Distinct;
        public PagingInfo PageInfo;
        [XmlArrayItem(IsNullable=false)] public LinkEntity[] LinkEntities;
        public FilterExpression Criteria;
        /// <summary>
        /// Each entry is written as an Order element inside Orders; with IsNullable=false a null
        /// entry gets no element.
        /// </summary>
        [XmlArrayItem("Order", IsNullable=false)] public OrderExpression[] Orders;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class QueryByAttribute : QueryBase {
        /// <summary>
        /// Names are written as Attribute elements and the values as Value elements, one per array
        /// entry.
        /// </summary>
        [XmlArrayItem("Attribute", IsNullable=false)] public string[] Attributes;
        [XmlArrayItem("Value", IsNullable=false)] public object[] Values;
    }

    /// <summary>
    /// Both subclasses must stay listed so that either can be assigned to QueryBase.ColumnSet and
    /// still serialize.
    /// </summary>
    [XmlInclude(typeof(AllColumns))]
    [XmlInclude(typeof(ColumnSet))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public abstract class ColumnSetBase {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class AllColumns : ColumnSetBase {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ColumnSet : ColumnSetBase {
        [XmlArrayItem("Attribute", IsNullable=false)] public string[] Attributes;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class PagingInfo {
        public int PageNumber;
        public int Count;
        public string PagingCookie;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class FilterExpression {
        public LogicalOperator FilterOperator;
        [XmlArrayItem("Condition", IsNullable=false)] public ConditionExpression[] Conditions;
        /// <summary>
        /// Filters holds more FilterExpression objects, so criteria can nest to any depth as a
        /// tree.
        /// </summary>
        [XmlArrayItem("Filter", IsNullable=false)] public FilterExpression[] Filters;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ConditionExpression {
        public string AttributeName;
        public ConditionOperator Operator;
        /// <summary>
        /// Typed as object, so each value is written with an xsi:type taken from its runtime type.
        /// </summary>
        [XmlArrayItem("Value", IsNullable=false)] public object[] Values;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class LinkEntity {
        public string LinkFromAttributeName;
        public string LinkFromEntityName;
        public string LinkToEntityName;
        public string LinkToAttributeName;
        public JoinOperator JoinOperator;
        public FilterExpression LinkCriteria;
        /// <summary>
        /// Joins nest the same way, each LinkEntity holding its own LinkEntities.
        /// </summary>
        [XmlArrayItem(IsNullable=false)] public LinkEntity[] LinkEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class OrderExpression {
        public string AttributeName;
        public OrderType OrderType;
    }

    // The enums below are cast by number to and from the wrapper's Internal* query enums
    // (CRM2011-Tipos.cs), so they keep the same members in the same order.
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum LogicalOperator { And, Or }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum JoinOperator { Inner, LeftOuter, Natural }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum OrderType { Ascending, Descending }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum ConditionOperator {
        /// <summary>
        /// No member has an explicit number, so each takes its position from zero: Equal is 0 and
        /// Like is 6. Inserting or moving a member shifts every later number and breaks the casts,
        /// though on the wire members travel by name.
        /// </summary>
        Equal, NotEqual, GreaterThan, LessThan, GreaterEqual, LessEqual, Like, NotLike, In, NotIn,
        Between, NotBetween, Null, NotNull, Yesterday, Today, Tomorrow, Last7Days, Next7Days,
        LastWeek, ThisWeek, NextWeek, LastMonth, ThisMonth, NextMonth, On, OnOrBefore, OnOrAfter,
        LastYear, ThisYear, NextYear, LastXHours, NextXHours, LastXDays, NextXDays, LastXWeeks,
        NextXWeeks, LastXMonths, NextXMonths, LastXYears, NextXYears, EqualUserId, NotEqualUserId,
        EqualBusinessId, NotEqualBusinessId,
    }
}
