/*
 * Connects to an online CRM service that signs users in through Live ID tickets. A Live ID ticket
 * comes from LiveIdTicketManager and is exchanged at the discovery service (CrmDiscoveryService)
 * for a CRM ticket. That CRM ticket is then passed to the Crm4WebService and
 * Crm4MetadataWebService wrappers. Admin tickets use the service account, and user tickets use the
 * Forms-authenticated identity or the default account. Both kinds are cached in fields, and an
 * empty string means "not fetched yet". FindOrganization should run before InitAdminService and
 * InitServices, because it fills in ServiceUrl, MetaDataServiceUrl and OrganizationName, which
 * they read. FindOrganization also clears the cached admin tickets and retries when discovery
 * reports the fault code held in EXPIRED_AUTH_TICKET.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Web.Services.Protocols;
using ZenreNo.CRMWrapper.CRM4ADDisco;
using ZenreNo.CRMWrapper.CRM4Server;
using System.Web;

using ZenreNo.Security;
using System.Diagnostics;
using System.Web.Configuration;
using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper.Authentication
{
    public class Online : CrmAuthenticationBase
    {
        protected string _userWlidTicket = String.Empty;

        /// <summary>
        /// The Live ID ticket last obtained by the userCrmTicket getter; it stays empty until that
        /// getter has run once.
        /// </summary>
        public string userWlidTicket { get { return _userWlidTicket; } }

        /// <summary>
        /// Sent as the device password on every Live ID ticket request made by RetrieveWLIDTicket;
        /// it can be replaced through devicePassword before the first ticket is fetched.
        /// </summary>
        private string _devicePassword = "user-supplied-device-pswd";
        protected string _adminWlidTicket = string.Empty;

        /// <summary>
        /// Fetched lazily with the service account credentials. Because an empty string marks "not
        /// fetched", FindOrganization forces a new request by resetting the field to empty, and an
        /// empty result from Live ID is requested again on the next read.
        /// </summary>
        public string adminWlidTicket
        {
            get
            {
                if (_adminWlidTicket == string.Empty)
                {
                    _adminWlidTicket = RetrieveWLIDTicket(CRMServiceAccount, CRMServicePassword);
                }

                return _adminWlidTicket;
            }
        }
        protected string _adminCrmTicket = string.Empty;

        /// <summary>
        /// Reading this may start two requests: first a Live ID ticket through adminWlidTicket,
        /// then the CRM ticket exchange. The same call writes the expiry into
        /// _adminCrmTicketExpirationDate by reference.
        /// </summary>
        public string adminCrmTicket
        {
            get
            {
                if (_adminCrmTicket == string.Empty)
                {
                    _adminCrmTicket = RetrieveCrmTicket(adminWlidTicket, ref _adminCrmTicketExpirationDate);
                }
                return _adminCrmTicket;
            }
        }
        /// <summary>
        /// Holds the expiry string exactly as the discovery response gave it, without parsing; it
        /// stays empty until the first admin CRM ticket is obtained.
        /// </summary>
        protected String _adminCrmTicketExpirationDate = String.Empty;
        public String adminCrmTicketExpirationDate { get { return _adminCrmTicketExpirationDate; } }

        /// <summary>
        /// Builds the discovery endpoint from CRMOnlineHostname with a fixed HTTPS path, so the
        /// hostname must be set before the first discovery call.
        /// </summary>
        public override String UrlDisco
        {
            get { return String.Format("https://{0}/MSCRMServices/2007/Passport/CrmDiscoveryService.asmx", CRMOnlineHostname); }
        }

        /// <summary>
        /// Created once per instance. Its URL is copied from UrlDisco at first access, so later
        /// changes to CRMOnlineHostname do not reach an existing discovery client.
        /// </summary>
        public override CrmDiscoveryService CrmDisco
        {
            get
            {
                if (_CrmDisco == null)
                {
                    _CrmDisco = new CrmDiscoveryService();
                    _CrmDisco.Url = UrlDisco;
                }
                return _CrmDisco;
            }
        }

        public String devicePassword
        {
            get { return _devicePassword; }
            set { _devicePassword = value; }
        }


        /// <summary>
        /// Read from Config once, when the instance is constructed.
        /// </summary>
        private String _CRMOnlineHostname = Config.CRMOnlineHostname;

        public String CRMOnlineHostname
        {
            get { return _CRMOnlineHostname; }
            set { this._CRMOnlineHostname = value; }
        }

        /// <summary>
        /// Read by FindOrganization as an exclusive bound on its attempt counter. With the default
        /// 5, the counter takes the values 1 to 4, so there are at most four passes.
        /// </summary>
        private int _MaxRetries = 5;

        public int MaxRetries
        {
            get { return _MaxRetries; }
            set { _MaxRetries = value; }
        }

        /// <summary>
        /// Checks credentials by running the whole ticket chain and a WhoAmI call as that user. The
        /// login is handed to Live ID exactly as given, and the domain argument is not read. The
        /// result is true only if every step completes without an exception.
        /// </summary>
        public override bool IsUserOk4Crm(string domain, string login, string pwd)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]Online IsUserOk4Crm BEG.", 
                        CRMTraceSwitch.Sw.Info);
            }
            bool ok = false;
            try
            {
                WhoAmIRequest wAmIRequest = new WhoAmIRequest();
                string wlidTicket = RetrieveWLIDTicket(login, pwd);
                string expirationDate = string.Empty;
                string CrmTicket = RetrieveCrmTicket(wlidTicket, ref expirationDate);
		// An empty CRM ticket leaves ok false without contacting the CRM service.
		if (!String.IsNullOrEmpty(CrmTicket))
                {
                    Crm4WebService userService = new Crm4WebService(this.ServiceUrl, false,
                            MakeToken(CrmTicket), this.OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online IsUserCredentialsOk Service Ok url: {0}", ServiceUrl),
                                CRMTraceSwitch.Sw.Info);
                    }

                    // The response is ignored; all that matters is that the call returns without
                    // throwing.
                    userService.ExecuteRaw(wAmIRequest);
                    ok = true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, from Live ID, discovery or the WhoAmI call, is logged and turned
                // into false, so callers cannot tell rejected credentials from a network fault.
                string msg = String.Format("[E]Online IsUserOk4Crm ex: {0}.", ex);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online IsUserOk4Crm END: {0}", ok)
                    , CRMTraceSwitch.Sw.Info);
            }
            return ok;
        }

        protected string _userCrmTicket = string.Empty;
        protected string _userCrmTicketExpirationDate = string.Empty;

        /// <summary>
        /// Obtained once and cached. Both InitServices blocks read it, so only one pair of ticket
        /// requests happens. If an attempt fails, the field stays empty and the next read tries
        /// again.
        /// </summary>
        public string userCrmTicket
        {
            get
            {
                if (_userCrmTicket == string.Empty)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine("[V]Online userCrmTicket GET BEG.", CRMTraceSwitch.Sw.Info);
                    try
                    {
                        AuthenticationMode authenticationMode = Config.AuthenticationMode;
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online userCrmTicket authenticationMode: {0}", authenticationMode), CRMTraceSwitch.Sw.Info);
                        // Only Forms mode is accepted. The exception thrown here is caught below
                        // and wrapped a second time in CRMWrapperException.
                        if (authenticationMode != AuthenticationMode.Forms) throw new CRMWrapperException("ZenreNo is in Windows authentication, this is not valid for Online");
                        // Needs HttpContext.Current. Outside a web request the null reference is
                        // caught below and surfaces as CRMWrapperException.
                        if (HttpContext.Current.Request.IsAuthenticated && HttpContext.Current.User.Identity is ZenreNoIdentity)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine("[V]Online userCrmTicket Forms Mode, IsAuthenticated true.", CRMTraceSwitch.Sw.Info);
                            /// Read the parameter from the cookie created after loging in        
                            ZenreNoIdentity an = (ZenreNoIdentity)HttpContext.Current.User.Identity;
                            this._userWlidTicket = RetrieveWLIDTicket(
                                String.Format("{0}\\{1}", an.CrmImpersonateDomain, an.CrmImpersonateLogin),
                                an.CrmImpersonatePwd);
                            this._userCrmTicket = RetrieveCrmTicket(_userWlidTicket, ref _userCrmTicketExpirationDate);
                        }
                        else
                        {
                            // A request that is unauthenticated, or whose identity is not a
                            // ZenreNoIdentity, uses the configured default account. That lets
                            // pages shown before login still reach CRM.
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(String.Format("[V]Online userCrmTicket Forms Mode not authenticated getting credentials from default values to allow logon: {0}-{1}.", CRMServiceDefaultAccount, CRMServiceDefaultDomain), CRMTraceSwitch.Sw.Info);
                            this._userWlidTicket = RetrieveWLIDTicket(String.Format("{0}\\{1}",
                                    CRMServiceDefaultDomain, CRMServiceDefaultAccount),
                                    CRMServiceDefaultPassword);
                            this._userCrmTicket = RetrieveCrmTicket(_userWlidTicket, ref _userCrmTicketExpirationDate);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = String.Format(CultureInfo.InvariantCulture, "[E]Online userCrmTicket ex: {0}", ex);
                        if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                        // The original exception is kept as the inner exception. Callers see only
                        // CRMWrapperException, with the trace text as its message.
                        throw new CRMWrapperException(msg, ex);
                    }
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format("[V]Online userCrmTicket END ticket empty: {0}.", String.IsNullOrEmpty(_userCrmTicket)), CRMTraceSwitch.Sw.Info);
                return _userCrmTicket;
            }
        }

        /// <summary>
        /// These three values are passed unchanged to LiveIdTicketManager.RetrieveTicket for every
        /// ticket request, together with the device password.
        /// </summary>
        private const string policy = "MBI_SSL";
        private const string partner = "crm.dynamics.com";
        private const LiveIdTicketManager.LiveIdEnvironment environment = LiveIdTicketManager.LiveIdEnvironment.PROD;

        /// <summary>
        /// Returns whatever LiveIdTicketManager gives back, which may be empty. SOAP faults and
        /// other errors are traced and rethrown with their original stack, so callers handle them,
        /// not this method.
        /// </summary>
        public string RetrieveWLIDTicket(String userName, String pwd)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format("[V]Online RetrieveWLIDTicket BEG userName: '{0}'.", userName), CRMTraceSwitch.Sw.Info);
            }
            string wlidTicket = String.Empty;
            try
            {
                wlidTicket = LiveIdTicketManager.RetrieveTicket(_devicePassword, partner, userName, pwd, policy, environment);

                // At verbose level only whether a ticket was returned is written to the trace.
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine(String.Format("[V]Online RetrieveWLIDTicket END wlidTicket empty: {0}.", String.IsNullOrEmpty(wlidTicket)), CRMTraceSwitch.Sw.Info); }
            }
            catch (SoapException sex)
            {
                string msg = String.Format("[E]Online RetrieveWLIDTicket sex: {0}.", sex);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                string msg = String.Format("[E]Online RetrieveWLIDTicket ex: {0}.", ex);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                throw;
            }
            return wlidTicket;
        }

        /// <summary>
        /// Exchanges a Live ID ticket for a CRM ticket for the current OrganizationName through the
        /// discovery service. ExpirationDate is written only when the request succeeds, so on
        /// failure the caller's variable keeps its old value. Every exception is traced and
        /// rethrown unchanged.
        /// </summary>
        public string RetrieveCrmTicket(string wlidTicket, ref string ExpirationDate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online RetrieveCrmTicket BEG wlidTicket empty: {0}.", String.IsNullOrEmpty(wlidTicket)), CRMTraceSwitch.Sw.Info);
            }
            string CrmTicket = String.Empty;
            try
            {
                RetrieveCrmTicketRequest ctRequest = new RetrieveCrmTicketRequest();
                ctRequest.OrganizationName = this.OrganizationName;
                ctRequest.PassportTicket = wlidTicket;
                // CrmDisco is created here on first use if it does not exist yet.
                RetrieveCrmTicketResponse ctResponse = (RetrieveCrmTicketResponse)CrmDisco.Execute(ctRequest);
                CrmTicket = ctResponse.CrmTicket;
                ExpirationDate = ctResponse.ExpirationDate;
            }
            catch (Exception ex)
            {
                string msg = String.Format("[E]Online RetrieveCrmTicket ex: {0}.", ex);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online RetrieveCrmTicket END ticket empty: {0}.", String.IsNullOrEmpty(CrmTicket)), CRMTraceSwitch.Sw.Info);
            }
            return CrmTicket;
        }

        /// <summary>
        /// Wraps a CRM ticket and the current OrganizationName in a CRM authentication token.
        /// IsUserOk4Crm uses it when it builds a service for a user who is not cached.
        /// </summary>
        public CrmAuthenticationToken MakeToken(string CrmTicket)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online MakeToken BEG CrmTicket empty: {0}.", String.IsNullOrEmpty(CrmTicket)), CRMTraceSwitch.Sw.Info);
            }
            return new CrmAuthenticationToken() { AuthenticationType = 1, CrmTicket = CrmTicket, OrganizationName = this.OrganizationName };
        }

        /// <summary>
        /// Searches the organizations visible to the service account for an exact name match. On a
        /// match it copies that organization's URLs, id and names into the shared state read later
        /// by InitAdminService and InitServices. Only faults carrying the expired-ticket code lead
        /// to a retry, and every other fault is rethrown.
        /// </summary>
        public override Boolean FindOrganization(String orgName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online FindOrganization BEG orgName: '{0}'.", orgName), CRMTraceSwitch.Sw.Info);
            }

            // Reading the property here fetches the admin Live ID ticket before the loop starts,
            // so a failed sign-in escapes directly instead of going through the retry handling.
            String wlidTicket = this.adminWlidTicket;

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online FindOrganization adminWlidTicket empty: {0}.", String.IsNullOrEmpty(wlidTicket)), CRMTraceSwitch.Sw.Info);
            }

            int intentos = 1;
            while (intentos < this.MaxRetries)
            {
                try
                {
                    foreach (OrganizationDetail org in Organizations)
                    {
                        // String.Equals with a single argument compares ordinally and is case
                        // sensitive, so "Org" does not match "org".
                        if (org.OrganizationName.Equals(orgName))
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online FindOrganization found orgName: {0}, CrmServiceUrl: {1}, CrmMetadataServiceUrl: {2}.", orgName, org.CrmServiceUrl, org.CrmMetadataServiceUrl), CRMTraceSwitch.Sw.Info);
                            }
                            // Organization, ServiceUrl, MetaDataServiceUrl, WebApplicationUrl and
                            // OrganizationId all come from the same OrganizationDetail, so they
                            // stay consistent with one another.
                            Organization = org;
                            this.OrganizationName = org.OrganizationName;
                            OrganizationFriendlyName = org.FriendlyName;
                            this.ServiceUrl = org.CrmServiceUrl;
                            this.MetaDataServiceUrl = org.CrmMetadataServiceUrl;
                            this.WebApplicationUrl = org.WebApplicationUrl;
                            this.OrganizationId = org.OrganizationId;
                            return true;
                        }
                    }
                    // The list was read in full with no match, so the loop ends without retrying
                    // and the method returns false.
                    break;
                }
                catch (SoapException exsoap)
                {
                    string msg = String.Format("[E]Online FindOrganization sex: {0}.", exsoap);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, 
                            CRMTraceSwitch.Sw.Info);
                    // Clearing both cached admin tickets makes the next pass ask Live ID and
                    // discovery again. Any other fault code is rethrown at once.
                    if (GetErrorCode(exsoap.Detail) == EXPIRED_AUTH_TICKET)
                    {
                        _adminWlidTicket = string.Empty;
                        _adminCrmTicket = string.Empty;
                        ++intentos;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (CRMWrapperException exwrp)
                {
                    // The Organizations getter wraps discovery failures in CRMWrapperException, so
                    // the SOAP fault has to be found in InnerException to detect the
                    // expired-ticket code.
                    SoapException exsoap = exwrp.InnerException as SoapException;
                    if (exsoap != null && exsoap.Detail != null && GetErrorCode(exsoap.Detail) == EXPIRED_AUTH_TICKET)
                    {
                        _adminWlidTicket = string.Empty;
                        _adminCrmTicket = string.Empty;
                        ++intentos;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions of any other type are traced and rethrown without a retry.
                    string msg = String.Format("[E]Online FindOrganization ex: {0}.", ex);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw;
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online FindOrganization END NOT FOUND orgName: '{0}'.", orgName), CRMTraceSwitch.Sw.Info);
            }

            return false;
        }
        /// <summary>
        /// Searches the whole document of the fault detail for the first element named code, at any
        /// depth, and returns its text. If there is none it returns an empty string, which never
        /// matches the expired-ticket code.
        /// </summary>
        private static string GetErrorCode(XmlNode errorInfo)
        {
            XmlNode faultCodeNode = errorInfo.SelectSingleNode("//code");
            if (faultCodeNode != null)
            {
                return faultCodeNode.InnerText;
            }

            return string.Empty;
        }
        /// <summary>
        /// Get Organization Detail using Credentials from user
        /// Single sign on requires authentication from Service account
        /// This is not required inOffline - Windows Authenticated
        /// </summary>
        public override List<OrganizationDetail> Organizations
        {
            get
            {
                // An empty list counts as not loaded. The field is set to a new empty list before
                // the request, so a failed request leaves it empty and the next read queries
                // discovery again.
                if (_Organizations == null || _Organizations.Count == 0)
                {
                    try
                    {
                        _Organizations = new List<OrganizationDetail>();
                        RetrieveOrganizationsRequest orgsRequest = new RetrieveOrganizationsRequest();
                        // Organizations are listed with the service account's Live ID ticket and
                        // not the user's, so single sign-on works the same for every user.
                        orgsRequest.PassportTicket = this.adminWlidTicket;
                        RetrieveOrganizationsResponse orgsResponse = (RetrieveOrganizationsResponse)CrmDisco.Execute(orgsRequest);
                        foreach (OrganizationDetail org in orgsResponse.OrganizationDetails)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online Organizations GET found Organization: {0}", org.OrganizationName), CRMTraceSwitch.Sw.Info);
                            _Organizations.Add(org);
                        }
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online Organizations GET Count: {0}", _Organizations.Count), CRMTraceSwitch.Sw.Info);
                    }
                    catch (Exception ex)
                    {
                        String msg = String.Format("[E]Online Organizations GET ex: {0}", ex);
                        if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                        // The original exception is kept as the inner exception, which
                        // FindOrganization uses to detect the expired-ticket fault.
                        throw new CRMWrapperException(msg, ex);
                    }
                }
                return _Organizations;
            }
        }

        public Online(CrmWrapper4 wrp) : base(wrp)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]Online Ctor Called",
                                                CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Builds the admin CRM and metadata service wrappers from adminCrmTicket, using
        /// ServiceUrl, MetaDataServiceUrl and OrganizationName as FindOrganization left them. Each
        /// block runs only while its field is null, so calling the method again changes nothing
        /// once all three are set.
        /// </summary>
        public override void InitAdminService(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            { Trace.WriteLine("[V]Online InitAdminService BEG.", CRMTraceSwitch.Sw.Info); }
            #region AdminService
            if (_adminAdminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online InitAdminService adminAdminService START OrganizationName: {0}", OrganizationName), CRMTraceSwitch.Sw.Info);
                }
                try
                {
                    // Reading adminCrmTicket here may start both the Live ID request and the CRM
                    // ticket request.
                    this._adminAdminService = new Crm4WebService(this.ServiceUrl, UsePreAuthenticate,
                            this.adminCrmTicket, this.OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online InitAdminService _adminAdminService Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException ex)
                {
                    string msg = string.Format("[E]Online InitAdminService adminAdminService sx : {0}-{1}", ex,
                                               ex.Detail.InnerText);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(msg, ex);
                }
                catch (CRMWrapperException)
                {
                    // A CRMWrapperException is already wrapped and traced, so it passes straight
                    // through instead of being wrapped again by the general catch below.
                    throw;
                }
                catch (Exception ex)
                {
                    string msg = string.Format("[E]Online InitAdminService adminAdminService ex: {0}", ex);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(msg, ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine(String.Format("[V]Online InitAdminService adminAdminService END ok"), CRMTraceSwitch.Sw.Info); }
            }

            if (_adminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitAdminService _adminService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // _adminService is taken from the adminAdminService property rather than being
                    // built separately.
                    _adminService = adminAdminService;
                }
                catch (SoapException ex)
                {
                    string msg = String.Format(CultureInfo.InvariantCulture, "[E]Online InitAdminService adminService sx : {0}-{1}", ex,
                                               ex.Detail.InnerText);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(msg, ex);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]Online InitAdminService adminService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException("adminService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitAdminService _adminService end", CRMTraceSwitch.Sw.Info); }
            }
            #endregion

            #region Metadata
            if (_adminMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitAdminService _adminMetaService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // The metadata service always receives true for its second argument, whatever
                    // UsePreAuthenticate says.
                    this._adminMetaService = new Crm4MetadataWebService(this.MetaDataServiceUrl, 
                            true, this.adminCrmTicket, this.OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]Online InitAdminService _adminMetaService Ok", CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]Online InitAdminService _adminMetaService sx : {0}-{1}", ex,
                                                        ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException("adminMetaService soap: " + ex.Detail.InnerText, ex);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                                        "[E]Online InitAdminService _adminMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException("adminMetaService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitAdminService _adminMetaService end", CRMTraceSwitch.Sw.Info); }

            }
            #endregion

            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]Online InitAdminService END Ok", CRMTraceSwitch.Sw.Info); }
        }

        /// <summary>
        /// Builds the user's CRM and metadata service wrappers from the cached userCrmTicket.
        /// UsePreAuthenticate is passed through to both. A block is skipped when its field is
        /// already set.
        /// </summary>
        public override void InitServices(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            { Trace.WriteLine("[V]Online InitServices BEG.", CRMTraceSwitch.Sw.Info); }
            #region UserService
            if (_userService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]Online InitServices _userService START", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // The first read of userCrmTicket performs the Live ID and CRM ticket requests
                    // for the current web identity.
                    this._userService = new Crm4WebService(this.ServiceUrl, UsePreAuthenticate, 
                            this.userCrmTicket, this.OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online InitServices _userService Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException ex)
                {
                    string msg = String.Format("[E]Online InitServices userService ex: {0}-{1}", ex,
                                               ex.Detail.InnerText);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(msg, ex);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    string msg = String.Format("[E]Online InitServices userService ex: {0}", ex);
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException(msg, ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitServices _userService END", CRMTraceSwitch.Sw.Info); }
            }
            #endregion

            #region UserMetadataService
            if (_userMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                { Trace.WriteLine("[V]Online InitServices _userMetaService start", CRMTraceSwitch.Sw.Info); }
                try
                {
                    // This reuses the ticket cached by the block above, so no second Live ID
                    // request is made.
                    this._userMetaService = new Crm4MetadataWebService(this.MetaDataServiceUrl,
                            UsePreAuthenticate, this.userCrmTicket, this.OrganizationName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]Online InitServices _userMetaService Ok url: {0}", MetaDataServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]Online InitServices _userMetaService sx : {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException("userMetaService soap: " + ex.Detail.InnerText, ex);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]Online InitServices _userMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    throw new CRMWrapperException("userMetaService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]Online InitServices _userMetaService end", CRMTraceSwitch.Sw.Info); }
            }
            #endregion
            
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]Online InitServices END Ok", CRMTraceSwitch.Sw.Info); }
        }

        /// <summary>
        /// The SOAP fault code that FindOrganization treats as an expired admin ticket: when it
        /// appears, the cached admin tickets are cleared and the search runs again.
        /// </summary>
        private static string EXPIRED_AUTH_TICKET = "8004A101";
    }
}
