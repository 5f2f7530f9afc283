/*
 * Builds the credentials, discovery endpoint and CRM web-service proxies that the wrapper uses
 * when it talks to CRM through the AD discovery endpoint, and works out which CRM system user the
 * current web request maps to. Admin credentials come from the service-account settings. They
 * drive the discovery proxy, the organization list, file downloads and the admin proxies. User
 * credentials come from the Windows security context, from a forms ZenreNoIdentity, or from the
 * default service account. FindOrganization fills the URLs and names that InitAdminService and
 * InitServices read, so it has to run first. On its first read, impersonateUser resolves the
 * request's CRM user and may switch userId and sysUser to that user before InitServices sets the
 * CallerId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Web;
using System.Web.Configuration;
using System.Web.Services.Protocols;

using ZenreNo.CRMWrapper.CRM4ADDisco;
using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.Security;
using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper.Authentication
{
    /// <summary>
    /// Overrides the base authentication hooks using NetworkCredential-based credentials for both
    /// the admin side and the user side. The base fields _CrmDisco and _Organizations and the admin
    /// and user proxy fields are filled lazily here, and each value is reused once it exists.
    /// </summary>
    public class AD : CrmAuthenticationBase
    {
        /// <summary>
        /// Cached on the first read of userCredentials. Its concrete type decides whether
        /// InitServices can log a user name.
        /// </summary>
        protected ICredentials _userCredentials;
        /// <summary>
        /// Admin NetworkCredential built from the service-account settings and reused for the
        /// lifetime of the instance.
        /// </summary>
        protected ICredentials _adminCredentials;
        /// <summary>
        /// Becomes true once impersonateUser has run its lookup. Later reads then return
        /// _impersonateUser without calling CRM or raising the event again.
        /// </summary>
        protected bool _impersonateChecked = false;
        /// <summary>
        /// Result of the impersonation check. It stays false unless the resolved CRM user differs
        /// from _userId.
        /// </summary>
        protected bool _impersonateUser = false;
        /// <summary>
        /// CRM system user resolved for the current request by GetCurrentUser. Once it is non-null,
        /// later calls to GetCurrentUser return it straight away.
        /// </summary>
        protected ADNDynSystemUser _dbUser2;
        /// <summary>
        /// Receives the previous _userId when impersonation switches userId to _dbUserId. Otherwise
        /// it stays Guid.Empty.
        /// </summary>
        protected Guid _runningUserId = Guid.Empty;
        /// <summary>
        /// systemuserid of _dbUser2. While it is Guid.Empty, no user was found and impersonation is
        /// not turned on.
        /// </summary>
        protected Guid _dbUserId = Guid.Empty;

        public override string UrlDisco
        {
            get { return String.Format("http://{0}:{1}/mscrmservices/2007/AD/CrmDiscoveryService.asmx", this.DiscoServerName, this.Port); }
        }

        /// <summary>
        /// Object accessor of the Crm 4 Discovery service
        /// </summary>
        public override CrmDiscoveryService CrmDisco
        {
            get
            {
                // The discovery proxy is created once and then reused. It authenticates with
                // adminCredentials, not with the caller's credentials, so organization discovery
                // does not depend on who is logged on.
                if (_CrmDisco == null)
                {
                    _CrmDisco = new CrmDiscoveryService();
                    // Default credentials are switched off so that the explicit admin credentials
                    // assigned next are the ones sent with each request.
                    _CrmDisco.UseDefaultCredentials = false;
                    _CrmDisco.Credentials = this.adminCredentials;
                    _CrmDisco.Url = this.UrlDisco;
                }
                return _CrmDisco;
            }
        }

        /// <summary>
        /// Credentials of the person using the site, passed by InitServices to both user proxies.
        /// The getter picks them according to the configured ASP.NET authentication mode.
        /// </summary>
        public ICredentials userCredentials
        {
            get
            {
                // Resolved once per instance. If the mode is neither Windows nor Forms, no branch
                // assigns the field, so null is returned and the whole lookup runs again on the
                // next read.
                if (_userCredentials == null)
                {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD userCredentials GET BEG.", CRMTraceSwitch.Sw.Info); }
                    try
                    {
                        var authenticationMode = Config.AuthenticationMode;
                        if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD userCredentials authenticationMode: {0}", authenticationMode), CRMTraceSwitch.Sw.Info); }
                        if (authenticationMode == AuthenticationMode.Windows)
                        {
                            // Windows mode uses the credentials of the security context the
                            // request is running under.
                            _userCredentials = CredentialCache.DefaultCredentials;
                        }
                        else if (authenticationMode == AuthenticationMode.Forms)
                        {               
                            // Crm4WS always impersonate : if  the runnngUser is SELTATIX_User must be replace by 
                            // the authenticated user.
                            if (System.Web.HttpContext.Current.Request.IsAuthenticated
                                && ( System.Web.HttpContext.Current.User.Identity is ZenreNoIdentity))
                            {
                                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD userCredentials Forms Mode, IsAuthenticated true.", CRMTraceSwitch.Sw.Info); }
                                // Forms mode gives the user's own credentials only when the
                                // request is authenticated and its identity is a ZenreNoIdentity.
                                // The cast cannot fail because the type test above has passed.
                                var identity = (ZenreNoIdentity) System.Web.HttpContext.Current.User.Identity;
                                _userCredentials = identity.Credentials;
                            }
                            else          
                            {                 
                                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format("[V]AD userCredentials Forms Mode not authenticated getting credentials from default values to allow logon: {0}-{1}-{2}.", Config.CRMDefaultAccount, CRMServiceDefaultAccount, "*****", CRMServiceDefaultDomain), CRMTraceSwitch.Sw.Info); }
                                // An anonymous request, or a forms identity of another type, falls
                                // back to the default service account from the settings. This lets
                                // the logon page itself reach CRM before anyone has signed in.
                                _userCredentials = new NetworkCredential(CRMServiceDefaultAccount, CRMServiceDefaultPassword, CRMServiceDefaultDomain);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = String.Format(CultureInfo.InvariantCulture, "[E]AD userCredentials ex: {0}", ex);
                        if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                        // Any failure is traced and rethrown wrapped in CRMWrapperException, and
                        // the cache stays null. In forms mode with no current HttpContext, that
                        // failure is the null dereference. Because the cache stays null, the next
                        // read tries again.
                        throw new CRMWrapperException(msg, ex);
                    }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD userCredentials END.", CRMTraceSwitch.Sw.Info); }
                }
                return _userCredentials;
            }
        }

        /// <summary>
        /// Service-account credentials shared by the discovery proxy, DownLoadFile and the three
        /// proxies created in InitAdminService.
        /// </summary>
        public ICredentials adminCredentials
        {
            get
            {
                // Built once from CRMServiceAccount, CRMServicePassword and CRMServiceDomain. The
                // trace line writes the password as ***** rather than its value.
                if (_adminCredentials == null)
                {
                    try
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD adminCredentials Account : {0}, Pwd :{1}, Domain :{2}", CRMServiceAccount, "*****", CRMServiceDomain), CRMTraceSwitch.Sw.Info); }
                        _adminCredentials = new NetworkCredential(CRMServiceAccount, CRMServicePassword, CRMServiceDomain);
                    }
                    catch (Exception ex)
                    {
                        string msg = String.Format(CultureInfo.InvariantCulture, "[E]AD adminCredentials ex: {0}", ex);
                        if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                        throw new CRMWrapperException(msg, ex);
                    }
                }
                return _adminCredentials;
            }
        }

        /// <summary>
        /// Uses a WebClient class in order to retrieve attachments in CRM direcly via IIS without the CRM Webservices,
        /// with the admin credentials.
        /// </summary>
        /// <param name="url">Url of the File</param>
        /// <param name="OkDownload">Set to true when the download succeeded</param>
        /// <returns>The downloaded bytes, or null on failure.</returns>
        public override byte[] DownLoadFile(string url, ref Boolean OkDownload)
        {
            // The result is null and OkDownload is false unless DownloadData completes. Failures
            // are only traced and never thrown, so callers must test OkDownload or check the
            // result for null.
            byte[] res = null;
            OkDownload = false;
            try
            {
                WebClient webClient = new WebClient();
                // The file is fetched with the admin account whichever user is logged on. The
                // user's own credentials play no part in the download.
                webClient.Credentials = adminCredentials;
                res = webClient.DownloadData(url);
                OkDownload = true;
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD DownLoadFile url '{0}', ex: {1}.", url, ex), CRMDynTraceSwitch.Sw.Info); }
            }

            return res;
        }

        /// <summary>
        /// Some time you need to validate if a user can log on.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="login"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public override Boolean IsUserOk4Crm(string domain, string login, string pwd)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD IsUserOk4Crm BEG.", CRMTraceSwitch.Sw.Info); }
            // Stays false unless the WhoAmI request returns without an exception.
            Boolean res = false;
            try
            {
                WhoAmIRequest whoReq = new WhoAmIRequest();
                NetworkCredential myCredentials = new NetworkCredential(login, pwd, domain);
                // Single-use proxy built from the supplied domain, login and password, without
                // pre-authentication. It targets the ServiceUrl and OrganizationName set by
                // FindOrganization and is never cached.
                Crm4WebService service = new Crm4WebService(ServiceUrl, false,
                    myCredentials,
                    OrganizationName);
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD IsUserCredentialsOk Service Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info); }

                // WhoAmI needs nothing beyond a valid logon, so completing it proves the
                // credentials work. Any exception, whether an authentication failure or a SOAP
                // fault, ends in the catch below, is traced and gives false instead of
                // propagating.
                service.ExecuteRaw(whoReq);
                res = true;
            }
            catch (Exception ex)
            {
                string msg = String.Format("[E]AD IsUserOk4Crm ex: {0}.", ex);
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD IsUserOk4Crm END: {0}", res), CRMTraceSwitch.Sw.Info); }
            return res;
        }

        /// <summary>
        /// FindOrganization from organization friendly name
        /// </summary>
        /// <param name="orgName"></param>
        /// <returns></returns>
        public override Boolean FindOrganization(string orgName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD FindOrganization BEG orgName: {0}.", orgName), CRMTraceSwitch.Sw.Info); }
            // Linear scan of Organizations, which on first use triggers the discovery call.
            // Matching uses OrganizationName with the case-sensitive, ordinal string.Equals, not
            // FriendlyName.
            foreach (OrganizationDetail od in Organizations)
            {
                if (od.OrganizationName.Equals(orgName))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD FindOrganization found orgName: {0}, CrmServiceUrl: {1}, CrmMetadataServiceUrl: {2}.", orgName, od.CrmServiceUrl, od.CrmMetadataServiceUrl), CRMTraceSwitch.Sw.Info); }
                    // The first match copies its names, id and all three URLs into the shared
                    // state read by InitAdminService, InitServices and IsUserOk4Crm. If nothing
                    // matches, no state changes and false is returned.
                    Organization = od;
                    OrganizationName = od.OrganizationName;
                    OrganizationFriendlyName = od.FriendlyName;
                    ServiceUrl = od.CrmServiceUrl;
                    MetaDataServiceUrl = od.CrmMetadataServiceUrl;
                    WebApplicationUrl = od.WebApplicationUrl;
                    OrganizationId = od.OrganizationId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lazily filled list of organizations reported by the discovery service, shared with
        /// FindOrganization.
        /// </summary>
        public override List<OrganizationDetail> Organizations
        {
            get
            {
                // An empty list is treated like a null one, so a discovery call that found no
                // organizations is repeated on the next read.
                if (_Organizations == null || _Organizations.Count == 0)
                {
                    try
                    {
                        // The list is replaced before the call. If Execute throws, the cached
                        // value is an empty list, which makes the next read retry discovery.
                        _Organizations = new List<OrganizationDetail>();

                        RetrieveOrganizationsRequest request = new RetrieveOrganizationsRequest();

                        // Goes through CrmDisco, so discovery always runs with the admin
                        // credentials.
                        RetrieveOrganizationsResponse response = (RetrieveOrganizationsResponse)CrmDisco.Execute(request);

                        foreach (OrganizationDetail org in response.OrganizationDetails)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD Organizations GET found Organization: {0}", org.OrganizationName), CRMTraceSwitch.Sw.Info); }
                            _Organizations.Add(org);
                        }
                        if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD Organizations GET Count: {0}", _Organizations.Count), CRMTraceSwitch.Sw.Info); }
                    }
                    catch (Exception ex)
                    {
                        string msg = String.Format("[E]AD Organizations GET ex: {0}", ex);
                        if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                        throw new CRMWrapperException(msg, ex);
                    }
                }
                return _Organizations;
            }
        }

        /// <summary>
        /// Initialise admin services to call Crm 4 WebServices
        /// </summary>
        public override void InitAdminService(Boolean UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService BEG.", CRMTraceSwitch.Sw.Info); }

            #region adminService
            // Each of the three admin proxies is built only while still null. Repeated calls are
            // therefore cheap and never replace existing proxies, and a changed UsePreAuthenticate
            // has no effect once they exist.
            if (_adminAdminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitAdminService adminAdminService START OrganizationName: {0}.", OrganizationName), CRMTraceSwitch.Sw.Info); }
                try
                {
                    // Needs ServiceUrl and OrganizationName from FindOrganization.
                    // UsePreAuthenticate is applied only to this proxy among the admin ones.
                    _adminAdminService = new Crm4WebService(ServiceUrl, UsePreAuthenticate, adminCredentials, OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitAdminService _adminAdminService Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info); }
                }
                catch (SoapException sx)
                {
                    // A SOAP fault carries the CRM error text in Detail, so that text is appended
                    // to the logged message before the fault is wrapped.
                    string excMsgAdminService = String.Format("[E]AD InitAdminService adminAdminService sx : {0}-{1}", sx, sx.Detail.InnerText);
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgAdminService, CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException(excMsgAdminService, sx);
                }
                catch (CRMWrapperException)
                {
                    // A CRMWrapperException, such as one thrown by adminCredentials, passes
                    // through unchanged. Otherwise the general catch below would wrap it a second
                    // time.
                    throw;
                }
                catch (Exception ex)
                {
                    string excMsgAdminService = String.Format("[E]AD InitAdminService adminAdminService ex: {0}", ex);
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgAdminService, CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException(excMsgAdminService, ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService adminAdminService END ok", CRMTraceSwitch.Sw.Info); }
            }

            if (_adminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService _adminService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // _adminService is taken from the adminAdminService accessor rather than built
                    // as a separate proxy here.
                    _adminService = adminAdminService;

                    // When verbose tracing is on, this line also reads adminUserId, so that
                    // accessor runs at this point.
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitAdminService _adminService.CallerIdValue : {0}", adminUserId), CRMTraceSwitch.Sw.Info); }
                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitAdminService adminService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("adminService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitAdminService adminService ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("adminService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService _adminService end", CRMTraceSwitch.Sw.Info); }
            }

            if (_adminMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService _adminMetaService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // The metadata proxy always pre-authenticates, whatever UsePreAuthenticate
                    // says. It targets the MetaDataServiceUrl set by FindOrganization.
                    _adminMetaService = new Crm4MetadataWebService(MetaDataServiceUrl, true, adminCredentials, OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService _adminMetaService Ok", CRMTraceSwitch.Sw.Info); }
                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitAdminService _adminMetaService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("adminMetaService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitAdminService _adminMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("adminMetaService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService _adminMetaService end", CRMTraceSwitch.Sw.Info); }
            }
            #endregion adminService

            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitAdminService END Ok", CRMTraceSwitch.Sw.Info); }
        }

        /// <summary>
        /// Builds the two user-side proxies and then applies impersonation. Like InitAdminService,
        /// it relies on FindOrganization having set the URLs and OrganizationName, and it creates
        /// each proxy only once.
        /// </summary>
        public override void InitServices(Boolean UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices BEG.", CRMTraceSwitch.Sw.Info); }

            // Service UserService
            if (_userService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices _userService START", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // The user service proxy is always created without pre-authentication. Reading
                    // userCredentials here resolves and caches the credentials if that has not
                    // happened yet.
                    _userService = new Crm4WebService(ServiceUrl, false, userCredentials, OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitServices _userService Ok url: {0}, OrganizationName: {1}", ServiceUrl, OrganizationName), CRMTraceSwitch.Sw.Info);

                        // Only NetworkCredential exposes UserName. Any other ICredentials is
                        // logged with just its type name.
                        if (_userCredentials is NetworkCredential)
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitServices _userService Ok userCredentials: {0}, UserName: '{1}'", _userCredentials, ((NetworkCredential)_userCredentials).UserName), CRMTraceSwitch.Sw.Info);
                        }
                        else
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitServices _userService Ok userCredentials: {0}, unknown UserName", _userCredentials), CRMTraceSwitch.Sw.Info);
                        }
                    }
                }
                catch (SoapException sx)
                {
                    string excMsgUserService = String.Format("[E]AD InitServices userService ex: {0}-{1}", sx, sx.Detail.InnerText);
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgUserService, CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException(excMsgUserService, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    string excMsgUserService = String.Format("[E]AD InitServices userService ex: {0}", ex);
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgUserService, CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException(excMsgUserService, ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices _userService END", CRMTraceSwitch.Sw.Info); }
            }

            // Service userMetaService
            if (_userMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices _userMetaService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // Unlike the user service proxy, this metadata proxy follows the caller's
                    // UsePreAuthenticate value.
                    _userMetaService = new Crm4MetadataWebService(MetaDataServiceUrl, UsePreAuthenticate, userCredentials, OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitServices _userMetaService Ok url: {0}", MetaDataServiceUrl), CRMTraceSwitch.Sw.Info); }
                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitServices _userMetaService sx : {0}-{1}", sx, sx.Detail.InnerText),CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("userMetaService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD InitServices _userMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                    throw new CRMWrapperException("userMetaService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices _userMetaService end", CRMTraceSwitch.Sw.Info); }
            }

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices impersonate test start.", CRMTraceSwitch.Sw.Info); }
                // Reading impersonateUser runs the one-time user lookup. This has to follow
                // creation of _userService, because when the result is true the CallerId on that
                // proxy is set to userId, which the lookup has just switched to the resolved CRM
                // user.
                if (impersonateUser)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices impersonate true.", CRMTraceSwitch.Sw.Info); }
                    ((Crm4WebService)_userService).CrmAuthenticationTokenValue.CallerId = userId;
                }
                // When verbose tracing is on, this line reads impersonateUser a second time. By
                // then the cached answer is returned.
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD InitServices impersonateUser: {0}, userId: {1}, userName: {2}", impersonateUser, _userId, userName), CRMTraceSwitch.Sw.Info); }
            }
            catch (SoapException sx)
            {
                string excMsgService = String.Format("[E]AD InitServices ex: {0}-{1}", sx, sx.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgService, CRMTraceSwitch.Sw.Info); }
                throw new CRMWrapperException(excMsgService, sx);
            }
            catch (CRMWrapperException)
            {
                // A CRMWrapperException from the lookup is rethrown as is. Other failures are
                // wrapped in one, so callers of InitServices see only CRMWrapperException from
                // this block.
                throw;
            }
            catch (Exception ex)
            {
                string excMsgService = String.Format("[E]AD InitServices ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(excMsgService, CRMTraceSwitch.Sw.Info); }
                throw new CRMWrapperException(excMsgService, ex);
            }

            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD InitServices END Ok", CRMTraceSwitch.Sw.Info); }
        }
        #region impersonateUser implementation
        /// <summary>
        /// Reports whether the impersonation lookup has already run, without triggering it.
        /// </summary>
        public  Boolean impersonateChecked
        {
            get
            {
                return _impersonateChecked;
            }
        }
        /// <summary>
        /// Look into CRM 4.0 if 'runningUser' force impersonation in web services calls.
        /// If yes, the _CrmUserName is set to this value and impersonateUser set to true
        /// </summary>
        protected Boolean impersonateUser
        {
            get
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD impersonateUser _impersonateChecked: {0}", _impersonateChecked), CRMTraceSwitch.Sw.Info); }

                // After the first read, the cached answer is returned and no lookup, CRM call or
                // event takes place.
                if (_impersonateChecked)
                {
                    return _impersonateUser;
                }
                {
                    // Fills _dbUser2 and _dbUserId for the request's identity. The return value is
                    // ignored because both results are kept in fields.
                    GetCurrentUser();

                    // Mais l'utilisateur en cours peut-être différent de l'utilisateur running : _userId ci-dessous.
                    // dans ce cas on ne regarde pas l'indicateur du runningUserId dans CRM
                    try
                    {
                        GetUser();
                    }
                    catch (Exception ex)
                    {
                        // A failure in GetUser is traced and swallowed. The comparison below then
                        // uses whatever _userId holds at that point.
                        if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD impersonateUser GetUser ex: {0}.", ex), CRMTraceSwitch.Sw.Info); }
                    }
                }
                // If the current Sys User if different of sysUser. Look into CRM 4.0 if 'runningUser' force impersonation
                // in web services calls.
                if (_dbUserId != Guid.Empty && _dbUserId != _userId)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD impersonateUser _dbUserId: {0} != _userId {1}", _dbUserId, _userId), CRMTraceSwitch.Sw.Info); }
                    // For example, the request identity resolves to CRM user A (_dbUserId) while
                    // _userId holds running user B. B is saved in _runningUserId, userId and
                    // sysUser switch to A, and the flag becomes true. If no CRM user was found or
                    // the two ids match, nothing changes and the flag stays false.
                    _runningUserId = _userId;
                    userId = _dbUserId;
                    sysUser = _dbUser2;
                    _impersonateUser = true;
                }
                // Marked as checked even when GetUser failed or no user was found, so this
                // instance never repeats the lookup.
                _impersonateChecked = true;
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD impersonateUser : {0}", _impersonateUser), CRMTraceSwitch.Sw.Info); }

                // We should notify any property changed : in this case impersonateUser may have changed SysUser attribute
                CrmWrapperEventArgs evt = new CrmWrapperEventArgs(this, wrapperEventType.SysUserSet);
                // SysUserSet is raised once, on the first read, whether or not impersonation
                // changed anything. Listeners can use it to refresh values derived from sysUser.
                Wrapper.OnCrmWrapperEvent(evt);

                return _impersonateUser;
            }
        }
        /// <summary>
        /// Finds the CRM system user for the current request and caches it in _dbUser2 and
        /// _dbUserId. It first tries the impersonation id carried by a ZenreNoIdentity. It then
        /// tries a domain\login name taken from the identity or, in forms mode when no name is
        /// available, from the default service account. It returns null when every attempt fails.
        /// </summary>
        private ADNDynSystemUser GetCurrentUser()
        {
            // Once a user has been found, the request context is not read again for this instance.
            if (_dbUser2 != null)
            {
                return _dbUser2;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser BEG HttpContext.Current not null: {0}", HttpContext.Current != null), CRMTraceSwitch.Sw.Info); }

            string crmNamelocal = String.Empty;
            Guid userId = Guid.Empty;
            System.Security.Principal.IIdentity identity = null;

            if (SecurityTraceSwitch.Sw.TraceVerbose
                    ||AuthenticationTrace.Sw.TraceVerbose )
            {
                string trc = String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser Config.AuthenticationMode: {0}, Request.IsAuthenticated: {1}.",Config.AuthenticationMode, HttpContext.Current.Request.IsAuthenticated);
                Trace.WriteLine(trc, SecurityTraceSwitch.Sw.TraceVerbose ? SecurityTraceSwitch.Sw.Info :AuthenticationTrace.Sw.Info);
            }

            // An unauthenticated request skips both branches, leaving the local id and name empty.
            // In forms mode that leads to the default account below; in Windows mode the method
            // returns null.
            if (HttpContext.Current.Request.IsAuthenticated)
            {
                if (Config.AuthenticationMode == AuthenticationMode.Forms)
                {
                    identity = HttpContext.Current.User.Identity;
                    // Starts from the plain identity name. A ZenreNoIdentity then replaces it with
                    // its impersonation id and domain\login.
                    crmNamelocal = identity.Name;
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser CrmName set from HttpContext.Current.User.Identity: {0}, CrmName: {1}", HttpContext.Current.User.Identity, HttpContext.Current.User.Identity.Name), CRMTraceSwitch.Sw.Info); }

                    // We got it from AddNiceIdentity created from a Cookie token content by 
                    // global.asax
                    if (identity is ZenreNoIdentity)
                    {
                        ZenreNoIdentity idCrmlocal = (ZenreNoIdentity)identity;
                        userId = idCrmlocal.CrmImpersonateId;
                        // For example, domain CORP and login jdoe give CORP\jdoe. This is the name
                        // passed to GetUserByDomainName2 if the id lookup finds nothing.
                        crmNamelocal = String.Format("{0}\\{1}", idCrmlocal.CrmImpersonateDomain, idCrmlocal.CrmImpersonateLogin);
                        if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser get userId from IIdentity: {0}", userId), CRMTraceSwitch.Sw.Info); }
                    }
                }
                else if (Config.AuthenticationMode == AuthenticationMode.Windows)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser AuthenticationMode.Windows: Current.User is SELTATIXPrincipal: {0}.", HttpContext.Current.User is SELTATIXPrincipal), CRMTraceSwitch.Sw.Info); }
                    // Get from session identity
                    // This came in ADNWindowsAuthentication HttpModule
                    if (HttpContext.Current.User is SELTATIXPrincipal)
                    {
                        try
                        {
                            // Reads this.userId, the instance member, not the local userId
                            // declared above. The local one stays Guid.Empty on this Windows path.
                            // The value read is stored on the principal's identity through
                            // SetCrmId.
                            Guid crmId = this.userId;

                            if (SecurityTraceSwitch.Sw.TraceVerbose
                                    || AuthenticationTrace.Sw.TraceVerbose)
                            {
                                string trc = String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser setting PelsavioIdentity CrmId : {0}", crmId);
                                Trace.WriteLine(trc, SecurityTraceSwitch.Sw.TraceVerbose ? SecurityTraceSwitch.Sw.Info : AuthenticationTrace.Sw.Info);
                            }
                            // On le met en session car àprès les valeurs sont 
                            // catchées par  la propriété userId ci-dessus et 
                            // c'est la session qui devient maitresse.
                            ((SELTATIXPrincipal)HttpContext.Current.User).ZenreNoIdentity.SetCrmId(crmId, 8);
                        }
                        catch (SoapException sx)
                        {
                            // A failure to store the id is only traced, and the name lookup below
                            // still runs.
                            if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD GetCurrentUser SetCrmId ex: {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info); }
                        }
                        catch (Exception ex)
                        {
                            if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD GetCurrentUser SetCrmId ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                        }
                    }
                    // On the Windows path the lookup is always by identity name, because the local
                    // userId is never set here.
                    crmNamelocal = HttpContext.Current.User.Identity.Name;
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser CrmName set from LogonUserIdentity.Name: {0}", crmNamelocal), CRMTraceSwitch.Sw.Info); }
                }
            }
            // The id lookup takes priority when an id is present. If it finds no user, control
            // falls through to the name lookup.
            if (userId != Guid.Empty)
            {
                _dbUser2 = GetUserById2(userId);
                if (_dbUser2 != null)
                {
                    _dbUserId = _dbUser2.systemuserid;
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser END Ok from userId: {0}, CrmName: {1}", userId, _dbUser2.domainname), CRMTraceSwitch.Sw.Info); }

                    return _dbUser2;
                }
            }

            // We have to handle the case AuthenticationMode == AuthenticationMode.Forms
            if (Config.AuthenticationMode == AuthenticationMode.Forms
                    && String.IsNullOrEmpty(crmNamelocal))
            {
                // Here we used The default account stored in web.config
                // It replace the windows process account.
                crmNamelocal= String.Format("{0}\\{1}", CRMServiceDefaultDomain, CRMServiceDefaultAccount);
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser taking default identity to retrieve user CrmName: {0}", crmNamelocal), CRMTraceSwitch.Sw.Info); }
            }

            // For example, in forms mode with no usable name, default domain CORP and default
            // account svc give CORP\svc, so the service account's CRM user becomes the current
            // user.
            if (!String.IsNullOrEmpty(crmNamelocal))
            {
                _dbUser2 = GetUserByDomainName2(crmNamelocal);
                if (_dbUser2 != null)
                {
                    _dbUserId = _dbUser2.systemuserid;
                    if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]AD GetCurrentUser END Ok with domainName: dbUser2.domainname: {0}, CrmName : {1}, dbUserId: {2}", _dbUser2.domainname, crmNamelocal, _dbUserId), CRMTraceSwitch.Sw.Info); }

                    return _dbUser2;
                }
            }
            // Reached only when neither lookup found a user or no name was available. _dbUserId
            // keeps its previous value.
            if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]AD GetCurrentUser null."), CRMTraceSwitch.Sw.Info); }
            return null;
        }
        #endregion impersonateUser implementation

        /// <summary>
        /// Hands the wrapper to the base class. Every credential, proxy and user lookup is deferred
        /// until it is first used.
        /// </summary>
        public AD(CrmWrapper4 wrp) : base(wrp) 
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]AD Ctor Called",CRMTraceSwitch.Sw.Info); }
        }
    } 
}
