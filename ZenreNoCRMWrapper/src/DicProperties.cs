using System.Collections.Generic;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// SortedList of IProperty by LogicalName
    /// </summary>
    public class DicProperties : SortedDictionary<string, InternalProperty>
    {
        /// <summary>
        /// Sorted by logical name, so enumeration order is alphabetical and each name appears at
        /// most once.
        /// </summary>
        public DicProperties()
        {
        } // End Constructor

    } // End Class
}
