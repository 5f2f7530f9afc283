/*
 * Extends TraceSwitch with a default name and an Info string, such as "LicenseTrace-Verbose",
 * which the licensing trace calls pass as their category.
 */
namespace SELTATIX.ServerControls
{
    using System.ComponentModel;
    using System.Diagnostics;

	/// <summary>
	/// Specifies a switch that works with the Trace class.
	/// </summary>
	public class TELVELORTraceSwitch0 : TraceSwitch
    {
        public TELVELORTraceSwitch0() : base("DefaultTrace0", "Trace Switch for Default methods")
        {
        }
        public TELVELORTraceSwitch0( string nm, string des) : base(nm, des)
		{
		}

        public string Info
        {
            get
            {
                return string.Format( "{0}-{1}" , DisplayName, Level);
            }
        }
    }
}
