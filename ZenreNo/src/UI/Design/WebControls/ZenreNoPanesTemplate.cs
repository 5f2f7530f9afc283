/*
 * A control whose children get IDs scoped under it, as an INamingContainer; it keeps the
 * ZenreNoPanesBase passed to its constructor.
 */
#region Using directives

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Diagnostics;
using ZenreNo.UI.WebControls;

#endregion

namespace ZenreNo.UI.Design.WebControls
{
    public class ZenreNoPanesTemplate : Control, INamingContainer
    {

        ZenreNoPanesBase parent;

        public ZenreNoPanesTemplate(ZenreNoPanesBase wparent)
        {
            parent = wparent;
        }
    }
}
