using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using ZenreNo.Authentication;
using ZenreNo.Configuration;
using ZenreNo.Core;
using ZenreNo.Settings;

namespace ZenreNo.Site
{
    /// <summary>
    /// The portal application: what runs around each request, and the portal's handling of a
    /// licence failure.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// Each subsystem of the InitSubSystem section is started: its init class is created from
        /// its assembly in bin.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            InitSubSystem iss = InitSubSystem.GetConfig();
            if (iss == null)
                return;
            foreach (InitData d in iss.InitClasses)
                Activator.CreateInstance(Assembly.Load(System.IO.Path.GetFileNameWithoutExtension(d.LoadAssembly)).GetType(d.InitClass, true));
        }

        /// <summary>
        /// The pages and services of the request get the settings of the portal its host names and
        /// of the page it asks for (pageid, set by the rewrite module for friendly URLs).
        /// </summary>
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            string ext = System.IO.Path.GetExtension(Request.FilePath).ToLowerInvariant();
            if (ext == ".aspx" || ext == ".asmx")
                Context.Items["PortalSettings"] = new PortalSettings(Portal.PageID, Request.Url.Host);
        }

        /// <summary>Once the request is authenticated, its portal user (ZenreNoUser) becomes the current user.</summary>
        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            if (Context.Items["PortalSettings"] != null)
                new ZenreNoUser().SetCurrent();
        }

        /// <summary>The request's shared connection (DBDataStore) is closed with the request.</summary>
        protected void Application_EndRequest(object sender, EventArgs e)
        {
            SqlConnection cn = Context.Items["SELTATIX_Connection"] as SqlConnection;
            if (cn != null)
                cn.Dispose();
        }

        /// <summary>
        /// A licence refused while serving the request (LicenseException) is answered as a
        /// SELTATIXNoLicense: logged at its level, then a redirect to its URL, or its status code
        /// when it has none.
        /// </summary>
        protected void Application_Error(object sender, EventArgs e)
        {
            Exception ex = Server.GetLastError();
            while (ex != null && !(ex is LicenseException) && !(ex is SELTATIXNoLicense))
                ex = ex.InnerException;
            if (ex == null)
                return;
            SELTATIXNoLicense nl = ex as SELTATIXNoLicense ?? new SELTATIXNoLicense(Config.SmartErrorRedirect, InternalLogLevel.Fatal, ex.Message, ex);
            Trace.WriteLine(string.Format("[{0}]Global Application_Error {1}: {2}", nl.Level, Request.RawUrl, nl.Message));
            Server.ClearError();
            Response.Clear();
            if (!string.IsNullOrEmpty(nl.RedirectUrl))
                Response.Redirect(nl.RedirectUrl, false);
            else
                Response.StatusCode = (int)nl.StatusCode;
        }
    }
}
