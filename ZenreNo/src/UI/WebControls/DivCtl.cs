/*
 * Makes a WebControl render as a div element by overriding TagKey.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZenreNo.UI.WebControls
{
    public class DivCtl : WebControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
    }
}
