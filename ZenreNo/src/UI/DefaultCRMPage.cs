/*
 * Base page that gates a portal page on the user's roles, builds its layout from a user control,
 * and reports each request to a monitor. In PreInit the page checks the active page's authorized
 * roles and, when they pass, loads the portal layout's modules control. If that load raises an
 * HttpException, it falls back to the global default layout. The loaded control is renamed after
 * the current layout, placed by the subclass through Add2PlaceHolder, and its first pane child is
 * initialized with this page. OnInit attaches Page_Load, which, when monitoring is on, builds the
 * request's user details according to the authentication mode and passes them to
 * OnPageRequestEvent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Web.Security;
using System.Web.Configuration;

using ZenreNo.Diagnostics;
using ZenreNo.Security;
using ZenreNo.Configuration;
using ZenreNo.Settings;
using ZenreNo.Core;
using ZenreNo.Design;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.CRMWrapper;


namespace ZenreNo.UI
{
    /// <summary>
    /// Summary description for DefaultCRMPage.
    /// </summary>
    public abstract class DefaultCRMPage : CRMPage
    {
        /// <summary>
        /// Subclasses decide where the loaded layout control goes. InitLoadedCtl calls this before
        /// initializing any pane, so panes are initialized only after the control has been handed
        /// over.
        /// </summary>
        protected abstract void Add2PlaceHolder(Control c);

        #region Page Event Handlers

        /// <summary>
        /// Overrided to add the path to the panes to the portalSettings
        /// and concat the folder name to the ID of the control
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="layoutPath"></param>
        private void InitLoadedCtl(Control ctl, string layoutPath)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]DefaultCRMPage InitLoadedCtl BEG", PageTraceSwitch.Sw.Info);

            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage InitLoadedCtl Control before change ID: {0}.", ctl.ID), PageTraceSwitch.Sw.Info);

            // The ID comes from the current layout, not from the path that was loaded.
            // "/Default/Blue" becomes "_Default_Blue" after Replace and "Default_Blue" after
            // TrimStart. The fallback layout therefore gets the same ID as the layout that failed.
            ctl.ID = portalSettings.CurrentLayout.Replace("/", "_").TrimStart('_');

            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage InitLoadedCtl Control after change ID: {0}.", ctl.ID), PageTraceSwitch.Sw.Info);

            Add2PlaceHolder(ctl);

            //get the first Izenrenopane interface
            //in order to initialize it only once
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                Control panePlace = ctl.Controls[i];
                if (panePlace is IZenreNoPane)
                {
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage InitLoadedCtl initialize IZenreNoPane Interface for : {0}.", panePlace.ID), PageTraceSwitch.Sw.Info);

                    ((IZenreNoPane)panePlace).InitPanes(this);
                    // Only the first direct child that implements IZenreNoPane is initialized;
                    // later panes and deeper children are not scanned.
                    break;
                }
            }

            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]DefaultCRMPage InitLoadedCtl END", PageTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Overrided to use the current layout or the default one
        /// </summary>
        private void LoadPage()
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]DefaultCRMPage LoadPage BEG", PageTraceSwitch.Sw.Info);

            // Fallback under the global layouts folder. It is loaded only when loading the portal
            // layout control raises an HttpException.
            string defaultLayoutPath = PagesLayoutManager.GlobalLayoutsWebPath + "/Default/" + "DefaultModulesPage.ascx";
            string modulesTestPath = String.Empty;
            // PortalLayoutPath is joined to the file name with no separator, so it must end with
            // '/' for the path to name a file inside the layout folder.
            try
            {
                // Default to using the current Layout
                modulesTestPath = portalSettings.PortalLayoutPath + "DefaultModulesPage.ascx";
                if (PageTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage LoadPage LoadControl : {0}.", modulesTestPath), PageTraceSwitch.Sw.Info);
                // Only an HttpException from this block triggers the fallback; any other
                // error, including one thrown inside InitLoadedCtl, goes straight to the caller.
                Control layoutCtl = LoadControl(modulesTestPath);
                InitLoadedCtl(layoutCtl, modulesTestPath);
            }
            catch (HttpException ex)
            {
                if (PageTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]DefaultCRMPage LoadPage file : {0}, ex : {1}", modulesTestPath, ex), PageTraceSwitch.Sw.Info);
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]DefaultCRMPage LoadPage reverting to : {0}", defaultLayoutPath), PageTraceSwitch.Sw.Info);
                }
                // Any failure of the fallback load is traced and rethrown, so the page fails when
                // neither layout loads. The first HttpException is only traced.
                try
                {
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage Loadpage retry LoadControl : {0}.", defaultLayoutPath), PageTraceSwitch.Sw.Info);
                    Control layoutCtl = LoadControl(defaultLayoutPath);
                    InitLoadedCtl(layoutCtl, defaultLayoutPath);
                }
                catch (Exception ex2)
                {
                    if (PageTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]DefaultCRMPage LoadPage defaultLayoutPath : {0}, ex : {1}", defaultLayoutPath, ex2), PageTraceSwitch.Sw.Info);
                    throw;
                }
            }
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine("[V]DefaultCRMPage LoadPage END", PageTraceSwitch.Sw.Info);
        }

        #endregion

        #region Override page events

        /// <summary>
        /// Sends the pageload event to the page load monitor only if it is the first time the page is loaded
        /// and monitoring is enabled.
        /// If the page is an aspx page then the control must have an empty constructor otherwise the compiler
        /// generates an exception.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">EventArgs passed from the (ASP.NET) base class.</param>
        /// <seealso cref="IsMonitoring"/>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "[V]DefaultCRMPage Page_Load ActivePageSettings.PageName: {0}, IsMonitoring: {1}.",
                        portalSettings.ActivePageSettings.PageName,
                        IsMonitoring),
                    PageTraceSwitch.Sw.Info);

            //dont monitor if monitor is not defined
            if (!IsMonitoring)
                return;

            // Every exception raised while building or sending the report is traced and rethrown,
            // so a monitoring failure fails the request.
            try
            {
                if (AuthenticationTrace.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(String.Format(
                            CultureInfo.InvariantCulture,
                        "[V]DefaultCRMPage Page_Load portalID: {0}, CurrentUser null: {1}, CurrentUserSELTATIXPrincipal: {2}, AuthenticationMode: {3}.",
                        portalSettings.PortalID,
                        PortalSettings.IsCurrentUserNull,
                        PortalSettings.IsCurrentUserSELTATIXPrincipal,
                        Config.AuthenticationMode),
                        AuthenticationTrace.Sw.Info);

                // A null identity is logged with empty values on the Forms branch and is not
                // logged on the non-Forms branch.
                ZenreNoIdentity currentIdentity =
                    (PortalSettings.IsCurrentUserNull) ?
                    null :
                    PortalSettings.CurrentIdentity;

                // Forms mode has three outcomes: a named identity with a membership record, a
                // named identity without one, and a null or unnamed identity, which is reported as
                // the CRM system user.
                if (Config.AuthenticationMode == AuthenticationMode.Forms)
                {

                    if (currentIdentity != null && !String.IsNullOrEmpty(currentIdentity.Name))
                    {
                        // A null result means the configured membership provider has no record for
                        // that name.
                        MembershipUser user = Membership.GetUser(currentIdentity.Name);
                        if (user != null)
                        {
                            string comment = user.Comment;
                            // The identity is rebuilt from the membership user name and its
                            // Comment. The CRM id and type code sent below are read from this new
                            // identity, and the same comment is sent as the user data.
                            currentIdentity = new ZenreNoIdentity(user.UserName, comment);
                            if (AuthenticationTrace.Sw.TraceVerbose)
                                System.Diagnostics.Trace.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage Page_Load portalID: {0}, Name: {1}, CrmId: {2}", portalSettings.PortalID, user.UserName, currentIdentity.CrmId),
                                    AuthenticationTrace.Sw.Info);
                            // The cast needs ProviderUserKey to be a Guid. Any other key type
                            // throws InvalidCastException, which the catch traces and rethrows.
                            OnPageRequestEvent((Guid)user.ProviderUserKey, user.UserName, currentIdentity.typeCode, currentIdentity.CrmId, portalSettings.PortalID, PageID, comment, IsUnderCRM);
                        }
                        else
                        {
                            // Without a membership record, the original identity's own values are
                            // sent, with its authentication type as the user data.
                            OnPageRequestEvent(currentIdentity.ProviderUserKey, currentIdentity.Name, currentIdentity.typeCode, currentIdentity.CrmId, portalSettings.PortalID, PageID, currentIdentity.AuthenticationType, IsUnderCRM);
                        }
                    }
                    else
                    {
                        // With no usable identity, the request is attributed to the wrapper's user
                        // id with the system user type code. When an identity exists, its
                        // impersonation login becomes the user name. Otherwise empty strings and
                        // Guid.Empty fill those fields.
                        OnPageRequestEvent((currentIdentity == null) ? Guid.Empty : currentIdentity.ProviderUserKey, (currentIdentity == null) ? String.Empty : currentIdentity.CrmImpersonateLogin, (int)CRMUtil.typeCode("systemuser"), Wrapper.userId, portalSettings.PortalID, PageID, (currentIdentity == null) ? String.Empty : currentIdentity.AuthenticationType, IsUnderCRM);
                    }
                }
                else
                {
                    // Outside Forms mode, a request without an identity is not reported.
                    if (currentIdentity == null)
                        return;
                    if (AuthenticationTrace.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage Page_Load authentication Windows portalID: {0}, Name: {1}, CrmId: {2}", portalSettings.PortalID, currentIdentity.Name, currentIdentity.CrmId),
                            AuthenticationTrace.Sw.Info);
                    // On this branch the provider key is always Guid.Empty, and the identity name
                    // is sent both as the user name and as the user data.
                    OnPageRequestEvent(Guid.Empty, currentIdentity.Name, currentIdentity.typeCode, currentIdentity.CrmId, portalSettings.PortalID, PageID, currentIdentity.Name, IsUnderCRM);
                }
            }
            catch (Exception ex)
            {
                if (PageTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]DefaultCRMPage Page_Load portalID: {0}, ex : {1}", portalSettings.PortalID, ex), PageTraceSwitch.Sw.Info);
                throw;
            }
        }

        /// <summary>
        /// Send a PageLoad event to registered delegates
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PID"></param>
        /// <param name="pgID"></param>
        public void OnPageRequestEvent(Guid UID, string userName, int typeCode, Guid CRMID, int PID, int pgID, string userData, bool UnderCRM)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage OnPageRequestEvent isHandlerDefined: {0}, UID: {1}, CRMID: {2}, PID: {3}, pgID: {4}", IsMonitoring, UID, CRMID, PID, pgID),
                    PageTraceSwitch.Sw.Info);

            // The method is public, so it checks monitoring itself. When monitoring is off, it
            // only traces. The logged entry also records whether the request is an asynchronous
            // postback.
            if (IsMonitoring)
            {
                InitApplication.MonInitObject.LogEntry(new PageRequestEventArgs(UID, userName, typeCode, CRMID, PID, pgID, userData, UnderCRM, IsInAsyncPostBack));
            }
        }

        /// <summary>
        /// Initialize the page
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage OnPreInit portalSettings null: {0}.", (portalSettings == null)), PageTraceSwitch.Sw.Info);
                if (portalSettings != null)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage OnPreInit portalSettings.ActivePageSettings null: {0}.", (portalSettings.ActivePageSettings == null)), PageTraceSwitch.Sw.Info);
                    if (portalSettings.ActivePageSettings != null)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DefaultCRMPage OnPreInit portalSettings.ActivePageSettings: {0}.", portalSettings.ActivePageSettings.PageName), PageTraceSwitch.Sw.Info);
                    }
                }
            }

            // The role check dereferences portalSettings.ActivePageSettings, so both must be set
            // by now; the null checks above only guard the trace. The layout is loaded only when
            // the check passes, and base.OnPreInit runs after either branch returns.
            if (!PortalSecurity.IsUserInRoles(portalSettings.ActivePageSettings.AuthorizedRoles))
                PortalSecurity.AccessDenied();
            else
                LoadPage();

            base.OnPreInit(e);
        }

        /// <summary>
        /// Adds the Page load event to the init of the WebControl
        /// </summary>
        /// <param name="e">EventArgs for OnInit</param>
        protected override void OnInit(EventArgs e)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    "[V]DefaultCRMPage OnInit BEG.",
                    PageTraceSwitch.Sw.Info);

            // The Load handler is attached before base.OnInit runs, once for each page instance,
            // so Page_Load fires in the Load stage of this request.
            InitializeComponent();
            base.OnInit(e);

            if (PageTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    "[V]DefaultCRMPage OnInit END.",
                    PageTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// The component initialization
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion
    }
}
