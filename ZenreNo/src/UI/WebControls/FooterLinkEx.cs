/*
 * Hyperlink control whose target is given as a page ID: setting NavigatePageID stores it in
 * ViewState and rebuilds NavigateUrl through Core.HttpUrlBuilder.BuildUrl. The control hides
 * itself at init when PortalSettings.IsUnderCRM is true.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
    [ToolboxData("<{0}:FooterLinkEx runat=server></{0}:FooterLinkEx>")]
    public class FooterLinkEx : HyperLink
    {
        public   int NavigatePageID
        {
            get
            {
                object o = ViewState["NavigatePageID"];
                // Returns 0 when nothing is stored or the stored value is not an int.
                if (o !=null && o is int)
                    return (int) o;
                return 0;
            }
            set
            {
                ViewState["NavigatePageID"] = value;
                NavigateUrl = Core.HttpUrlBuilder.BuildUrl(value);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            if (CoreTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]FooterLinkEx OnInit BEG IsUnderCRM: {0}", Configuration.PortalSettings.IsUnderCRM), CoreTraceSwitch.Sw.Info);

            // Hidden before base.OnInit runs, so it takes effect for the rest of this page life
            // cycle.
            if (Configuration.PortalSettings.IsUnderCRM)
                Visible = false;

            base.OnInit(e);
            if (CoreTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine("[V]FooterLinkEx OnInit END.", CoreTraceSwitch.Sw.Info);
        }
    }
}
