/*
 * Holds a display name, an integer type code and an entity name for one list entry. Ordering uses
 * only the display name, so typeCode and entityName play no part when a list of these is sorted.
 */
using System;

namespace ZenreNo.CRMWrapper.Design
{
    public class CrmEntityListItem : IComparable
    {
        #region Fields
        private string _displayName;
        private Int32 _typeCode;
        private string _entityName;
        #endregion

        #region Constructors
        public CrmEntityListItem(string displayNm, Int32 typeCd, string entityNm)
        {
            _displayName = displayNm;
            _typeCode = typeCd;
            _entityName = entityNm;
        }
        #endregion

        #region Properties

        public string displayName
        {
            get
            {
                return (_displayName);
            }
            set
            {
                _displayName = value;
            }
        }

        public Int32 typeCode
        {
            get
            {
                return (_typeCode);
            }
            set
            {
                _typeCode = value;
            }
        }

        public string entityName
        {
            get
            {
                return (_entityName);
            }
            set
            {
                _entityName = value;
            }
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Uses String.CompareTo, which compares by the current culture: "Account" against
        /// "Contact" gives a negative result. Any other object, including null, returns -1, placing
        /// this item first. A null displayName on this item throws NullReferenceException.
        /// </summary>
        public int CompareTo(object value)
        {
            if (value is CrmEntityListItem)
            {
                // Display Name will be unique, hence comparison based on display name.
                return (this.displayName.CompareTo(((CrmEntityListItem)value).displayName));
            }
            return (-1);
        }

        #endregion
    }
}
