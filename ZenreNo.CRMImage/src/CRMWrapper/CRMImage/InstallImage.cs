using System;
using System.Collections;
using System.Diagnostics;
using ZenreNo.Diagnostics;
using System.Globalization;

namespace ZenreNo.CRMWrapper.CRMImage
{
	/// <summary>
	/// Image install class meant to be called from the framework.
	/// </summary>
	public class InstallImage : InstallDynEntity
	{

        public override DynEntity NewEntity(string schemaName, CRMWrapperBase wrapper)
        {
           

            if (InstallTraceSwitch.Sw.TraceVerbose)
            {
                    Trace.WriteLine("[V]InstallImage NewEntity CALLED", ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info);
            }

          
            // Every schema name yields the same image entity type. The schema name is not passed
            // on.
            return new ADNDynImage(wrapper, String.Empty);
        }


		/// <summary>
		/// Used to install the image entity, overidden.
		/// </summary>
		/// <param name="stateSaver">Used to preserve default dynamic properties values</param>
		/// <param name="wrapper">The CRM or dummy wrapper</param>
		/// <param name="dynEnt">The image entity corresponding to the image schema info</param>
		/// <returns>True when install successful.</returns>
        public override bool InstallInCrmServer(int PortalID, bool isMainPortal, IDictionary stateSaver, CRMWrapperBase wrapper, DynEntity dynEnt, bool publishCustom, bool publishSiteMap, bool publishIsv)
        {
            if (InstallTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]InstallImage InstallInCrmServer BEG", ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info);
            }

            // All install work is left to the base class. This override only traces before and
            // after it, and returns the base result unchanged.
            bool ret = base.InstallInCrmServer(PortalID, isMainPortal, stateSaver, wrapper, dynEnt, publishCustom, publishSiteMap, publishIsv);

            if (InstallTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]InstallImage InstallInCrmServer END ret: {0}.", ret), ZenreNo.Diagnostics.InstallTraceSwitch.Sw.Info);
            }

            return ret;
        }

    }
}
