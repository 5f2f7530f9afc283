/*
 * Holds one static trace switch, named LicenseTrace, that the licensing classes check before
 * writing their trace lines.
 */
using System.Diagnostics;


namespace SELTATIX.ServerControls
{
    public class LicenseTraceSwitch
    {
        public LicenseTraceSwitch()
        {
        }

        public static TELVELORTraceSwitch0 Sw = new TELVELORTraceSwitch0("LicenseTrace", "Trace Switch for licensing system");
    }
}
