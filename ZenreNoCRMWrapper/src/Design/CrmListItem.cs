/*
 * Pairs a name with a Guid for list display and orders items by name alone, so the ID plays no
 * part when a list of these is sorted.
 */
using System;

namespace ZenreNo.CRMWrapper.Design
{
    public class CrmListItem : IComparable
    {
        #region Fields
        private string _name;
        private Guid _ID;
        #endregion

        #region Constructors
        public CrmListItem(string strname, Guid id)
        {
            this.name = strname;
            this.ID = id;
        }
        #endregion

        #region Properties
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
        #endregion

        #region IComparable Members
        /// <summary>
        /// String.CompareTo compares by the current culture. A null or non-CrmListItem argument
        /// gives -1, and a null name on this item throws NullReferenceException instead of
        /// comparing.
        /// </summary>
        public int CompareTo(object value)
        {
            if (value is CrmListItem)
            {
                // name will be unique, hence comparison based on name.
                return (this.name.CompareTo(((CrmListItem)value).name));
            }
            return (-1);
        }
        #endregion
    }
}
