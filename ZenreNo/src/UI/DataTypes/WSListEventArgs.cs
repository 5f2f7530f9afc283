/*
 * Packages an entity name and a value as event data; the constructor stores both strings as given,
 * and handlers read the public fields directly.
 */
using System;
using System.Web;

using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Web.UI;
using System.Xml.Serialization;


using ZenreNo.Settings;
using ZenreNo.Security;


using ZenreNo.Diagnostics;
using System.Web.Caching;
using ZenreNo.Helpers;



namespace ZenreNo.UI.DataTypes
{
    using System;
    public class WSListEventArgs : EventArgs
    {
        public String entityName;
        public String Val;
        /// <summary>
        /// Null arguments are stored unchanged.
        /// </summary>
        public WSListEventArgs(string entName, string val) {
            entityName = entName;
            Val = val;
        }
    }
}
