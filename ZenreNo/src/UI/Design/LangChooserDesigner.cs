/*
 * Supplies design-surface HTML for a LangChooser by rendering the control itself into a string. A
 * render failure is traced and rethrown to the designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;

namespace ZenreNo.UI.Design
{
    public class LangChooserDesigner : System.Web.UI.Design.ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            try
            {
                // The cast throws InvalidCastException if this designer is attached to another
                // component; like any render error, it goes through the catch below.
                ZenreNo.UI.WebControls.LangChooser c = (ZenreNo.UI.WebControls.LangChooser)this.Component;

                StringWriter sw = new StringWriter(CultureInfo.CurrentUICulture);
                HtmlTextWriter tw = new HtmlTextWriter(sw);
                c.RenderControl(tw);
                // The result is whatever RenderControl wrote, including the control's own outer
                // tag.
                return sw.ToString();
            }
            catch(Exception exc)
            {
                if(Diagnostics.GlobalTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "LangChooserDesigner GetDesignTimeHtml ex : {0}", exc), Diagnostics.GlobalTraceSwitch.Sw.Info);
                }
                throw;
            }
        }
    }
}
