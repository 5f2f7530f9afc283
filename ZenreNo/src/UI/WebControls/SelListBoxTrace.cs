/*
 * Holds a static trace switch instance created with the name SelListBoxTrace.
 */
using ZenreNo.Diagnostics;
using Telerik.Web.UI;

namespace ZenreNo.UI.WebControls
{
	public class SelListBoxTrace : ADNTraceSwitch
	{
		 public static ADNTraceSwitch Sw = new ADNTraceSwitch(
	 "SelListBoxTrace", "Trace Switch for SelListBox"); 
	}
}
