/*
 * Restricts the add/edit image page to modules whose GUID is listed in AllowedModules. It checks
 * the security cookie first, then the current module's stored GUID.
 */
using System;
using System.Data;               // per dataset
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.Security;
using Telerik.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace ZenreNo.CRMImage.UI
{
	public class SecureImagePage : AddEditImagePage
	{
        protected override void ModuleGuidInCookie()
        {
            // A null list disables the check. A non-null but empty list always ends in
            // AccessDenied, because neither loop runs.
            if (AllowedModules != null)
            {
                string guidsInUse = String.Empty;
                if (Request.Cookies["SELTATIXSecurity"] != null)
                    guidsInUse = Request.Cookies["SELTATIXSecurity"].Value;

                foreach (string mg in AllowedModules)
                {
                    // Matching is a substring search for each uppercased allowed GUID within the
                    // cookie text, which is not uppercased. The cookie may hold several GUIDs, but
                    // they must be in upper case to match.
                    if (guidsInUse.IndexOf(mg.ToUpper()) > -1)
                        return;
                }

                // With ModuleID 0 the database lookup is skipped, and the cookie result alone
                // decides.
                if (this.ModuleID != 0)
                {
                    ModulesDB db = new ModulesDB();
                    guidsInUse = db.GetModuleGuid(this.ModuleID).ToString().ToUpper();

                    foreach (string mg in AllowedModules)
                    {
                        if (PageTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SecureImagePage.ModuleGuidInCookie ModuleID : {0}, guidsInUse : '{1}', mg: '{2}'", this.ModuleID, guidsInUse, mg), PageTraceSwitch.Sw.Info);

                        if (guidsInUse.IndexOf(mg.ToUpper()) > -1)
                            return;
                    }

                }

                if (PageTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SecureImagePage.ModuleGuidInCookie AccessDenied ModuleID : {0}, guidsInUse : {1}", this.ModuleID, guidsInUse), PageTraceSwitch.Sw.Info);
                PortalSecurity.AccessDenied();                
            }
        }
    }
}
