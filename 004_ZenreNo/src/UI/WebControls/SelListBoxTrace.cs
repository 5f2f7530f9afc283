using ZenreNo.Diagnostics;
using Telerik.Web.UI;

namespace ZenreNo.UI.WebControls
{
	/// <summary>
	/// Holds the trace switch used for the SelListBox control's diagnostic output.
	/// </summary>
	public class SelListBoxTrace : TELVELORTraceSwitch
	{
		 public static TELVELORTraceSwitch Sw = new TELVELORTraceSwitch(
	 "SelListBoxTrace", "Trace Switch for SelListBox"); 
	}
}
