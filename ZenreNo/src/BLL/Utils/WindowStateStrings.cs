/*
 * Groups fixed strings for the minimize, maximize and close buttons of a window as static
 * read-only fields of an empty struct.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZenreNo.Diagnostics;

namespace ZenreNo.BLL.Utils
{
    public struct WindowStateStrings
    {
        public static readonly string ButtonMinLocalized = "SWI_BUTTON_MIN";
        public static readonly string ButtonMaxLocalized = "SWI_BUTTON_MAX";
        /// <summary>
        /// The close button's text key does not share the SWI_BUTTON_ prefix of the other two.
        /// </summary>
        public static readonly string ButtonClosedLocalized = "DELETE";

        public static readonly string ButtonMinName = "Buttons_Min";
        public static readonly string ButtonMaxName = "Buttons_Max";
        public static readonly string ButtonCloseName = "Buttons_Close";
    }
}
