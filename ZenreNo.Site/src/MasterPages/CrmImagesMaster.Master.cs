/*
 * Code-behind for a master page derived from ADNMasterPage; its Page_Load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Resources;

using System.Web.Security;
using ZenreNo.UI;

namespace ZenreNo.MasterPages
{
    public partial class CrmImagesMaster : ADNMasterPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
