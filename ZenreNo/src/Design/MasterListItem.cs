using System;

using ZenreNo.Configuration;

namespace ZenreNo.Design
{
    /// <summary>
    /// ME Master List Item.
    /// Implements a View that may have 2 possible designs (optional).
    /// </summary>
    public class MasterListItem : IComparable
    {
        #region Private members
        /// <summary>
        /// Name of the ME Master List Item
        /// </summary>
        private string _name = string.Empty;
        /// <summary>
        /// Origin of the ME Master List Item
        /// </summary>
        private ItemOrigin _origin = ItemOrigin.Public;
        /// <summary>
        /// ASPX Designer Name of the ME Master List Item
        /// </summary>
        private string _WebPath = string.Empty;
        #endregion
        #region Properties
        /// <summary>
        /// Name of the ME Master List Item
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
        /// <summary>
        /// Origin of the ME Master List Item
        /// </summary>
        public ItemOrigin Origin
        {
            get
            {
                return _origin;
            }
            set
            {
                _origin = value;
            }
        }
        /// <summary>
        /// ASPX Designer Name of the ME Master List Item
        /// </summary>
        /// <remarks>
        /// This is saved so we don't need to recreate this
        /// information every time it is needed.
        /// </remarks>
        public string WebPath
        {
            get
            {
                return _WebPath;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Builds a new mEdge Master List Item from Name and web path
        /// </summary>
        /// <param name="nm">Name</param>
        /// <param name="gwebpath">Web path of the folder holding the master file</param>
        /// <param name="org">Origin</param>
        public MasterListItem(string nm, string gwebpath, ItemOrigin org)
        {
            _name = nm;
            _origin = org;
            // The web path stays empty when the name or the folder is missing, and all such items
            // sort together.
            if (!String.IsNullOrEmpty(nm) && !String.IsNullOrEmpty(gwebpath))
            {
                string vnPath = Settings.Path.RemoveTrailingSlash(gwebpath);
                // For example, folder "/Design/Masters/" with name "Main" gives
                // "/Design/Masters/Main.master".
                _WebPath = String.Format("{0}/{1}.master", vnPath, nm);
            }
        }
        #endregion
        #region IComparable Member
        /// <summary>
        /// Defines how to sort two mEdge Master List Items
        /// </summary>
        /// <param name="value">Compared object</param>
        /// <returns>Comparison of the web paths, or -1 when value is not a master list item</returns>
        public int CompareTo(object value)
        {
            // Items are ordered by web path, with an ordinal-insensitive culture comparison of the
            // strings.
            if (value is MasterListItem)
            {
                return this.WebPath.CompareTo(((MasterListItem)value).WebPath);
            }
            // Any other object, null included, is reported as greater than this item, so the
            // comparison is not symmetric for mixed lists.
            return -1;
        }
        #endregion
    }
}
