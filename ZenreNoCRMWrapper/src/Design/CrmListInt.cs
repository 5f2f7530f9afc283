/*
 * Pairs a name with an int and orders items by name alone, so two items with the same name compare
 * as 0 whatever their values.
 */
using System;

namespace ZenreNo.CRMWrapper.Design
{
    public class CrmListInt : IComparable
    {
        /// <summary>
        /// Starts as empty rather than null, though the constructor then overwrites it with
        /// whatever is passed, null included.
        /// </summary>
        private string _name=string.Empty;
        public string name
        {
            get { return _name; }
            set { _name = value;}
        }

        private int _val;
        public int val
        {
            get { return _val; }
            set { _val = value; }
        }

        public CrmListInt(string n, int v)
        {
            this.name = n;
            this.val = v;
        }

        #region IComparable Members
        public int CompareTo(object value)
        {
            if (value is CrmListInt)
            {
                // name will be unique, hence comparison based on name.
                return (this.name.CompareTo(((CrmListInt)value).name));
            }
            return (-1);
        }
        #endregion
    }
}
