/*
 * Holds a name, a path and a numeric ID for one portal entry. Instances sort alphabetically by
 * Name under the current culture and print as their Name, so sorted lists and bound controls show
 * and order them by name.
 */
using System;
using System.Web;
using ZenreNo.Helpers;
using System.IO;

namespace ZenreNo.Configuration
{
    public class PortalItem : IComparable
    {
        public PortalItem()
        {
        }

        private string _name;
        private string _path;
        private int _ID;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// A null argument or any object that isn't a PortalItem makes this return 1, so this item
        /// sorts after it. Two PortalItems compare by Name alone, so items with equal names but
        /// different paths or IDs count as equal.
        /// </summary>
        public int CompareTo(object value)
        {
            PortalItem other = value as PortalItem;
            if (other == null)
                return 1;
            return String.Compare(this.Name, other.Name, StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
