using System;
using System.Xml.Serialization;

namespace  ZenreNo.Design
{
    /// <summary>
    /// Simple class to store a sortable, displayable name.
    /// </summary>
    public class NameListItem : IComparable
    {
        private string _name;

        public NameListItem(string nm)
        {
            _name = nm;
        }

        /// <summary>
        /// Displayable name
        /// </summary>
        public string Name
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

        /// <summary>
        /// Sort via a string comparison of the Name property
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int CompareTo(object value)
        {
            NameListItem other = value as NameListItem;
            // A null or non-NameListItem argument compares as a null name. string.Compare puts
            // null before any string and follows the current culture, so null names sort first.
            return string.Compare(Name, other == null ? null : other.Name);
        }
    }
}
