/*
 * Gets CRM tickets from a CRM discovery service and uses them to build ticket-authenticated CRM
 * web service and metadata service clients, one set for an admin service account and one for the
 * current web user. The usual order is: Organizations lists the tenant's organizations using the
 * service-account credentials, FindOrganization picks one and stores its name and service URLs,
 * then InitAdminService and InitServices create the clients. Ticket requests send OrganizationName
 * and the clients are built from ServiceUrl and MetaDataServiceUrl, so FindOrganization has to
 * succeed before the Init methods or IsUserOk4Crm are called. Tickets, the discovery proxy, the
 * organization list and the clients are each created on first use and then cached on the instance.
 * A cached ticket is returned as is; its expiration date is only stored for callers to read.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Services.Protocols;

using ZenreNo.Settings;
using ZenreNo.CRMWrapper.CRM4ADDisco;
using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.Security;

namespace ZenreNo.CRMWrapper.Authentication
{
    /// <summary>
    /// Authentication strategy that works only in Forms mode and sends a ticket, rather than
    /// Windows credentials, with every CRM call. All network work is deferred to property reads and
    /// the Init methods.
    /// </summary>
    public class SPLA : CrmAuthenticationBase
    {
        #region Public Long form properties

        /// <summary>
        /// CRM ticket per Admin
        /// </summary>
        public string adminCrmTicket
        {
            get
            {
                // An empty field means no ticket has been fetched yet. Once a non-empty ticket is
                // stored, later reads return it without another discovery call.
                if (_adminCrmTicket == string.Empty)
                {
                    // Uses the base class's service-account domain, login and password. The
                    // expiration field is passed by ref so one call fills both fields. Any
                    // exception from the discovery call reaches the caller unwrapped, unlike in
                    // userCrmTicket.
                    _adminCrmTicket = RetrieveCrmTicket(CRMServiceDomain, CRMServiceAccount, CRMServicePassword, 
                        ref _adminCrmTicketExpirationDate);
                }

                return _adminCrmTicket;
            }
        }

        /// <summary>
        /// Holds the expiration string from the last admin ticket fetch. It stays empty until
        /// adminCrmTicket has been read at least once.
        /// </summary>
        public string adminCrmTicketExpirationDate
        {
            get
            {
                return _adminCrmTicketExpirationDate;
            }
        }

        /// <summary>
        /// CRM ticket for the web user. First try the impersonate credentials, if any then thy the default service credentials
        /// </summary>
        public string userCrmTicket
        {
            get
            {
                // The user ticket is cached on the instance. If the signed-in identity changes
                // after the first read, the old ticket is still returned.
                if (_userCrmTicket == string.Empty)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]SPLA userCrmTicket GET BEG.", CRMTraceSwitch.Sw.Info);
                    }

                    try
                    {
                        // In Windows Authentication mode must chech if we are Impersonating instead
                        AuthenticationMode authenticationMode = Config.AuthenticationMode;

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]SPLA userCrmTicket authenticationMode: {0}", authenticationMode),
                                CRMTraceSwitch.Sw.Info);
                        }

                        // Any mode other than Forms is rejected. The exception thrown here is
                        // caught by the handler below and wrapped again, so callers see it as an
                        // inner exception.
                        if (authenticationMode != AuthenticationMode.Forms)
                        {
                            // == Windows authentication ==
                            throw new CRMWrapperException("ZenreNo is in Windows authentication, this is not valid for SPLA"); 
                        }
                        else
                        {
                            // == FORMS authentication ==

                            // Are we authenticated in ZENRENO?
                            if ( (HttpContext.Current.Request.IsAuthenticated) &&
                                 (HttpContext.Current.User.Identity is ZenreNoIdentity) )
                            {
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine("[V]SPLA userCrmTicket Forms Mode, IsAuthenticated true.", CRMTraceSwitch.Sw.Info);
                                }

                                // The cast cannot fail because the condition above already checked
                                // the identity type.
                                ZenreNoIdentity id = (ZenreNoIdentity)HttpContext.Current.User.Identity;

                                _userCrmTicket = RetrieveCrmTicket(id.CrmImpersonateDomain, id.CrmImpersonateLogin,
                                    id.CrmImpersonatePwd, ref _userCrmTicketExpirationDate);
                            }
                            else
                            {
                                // WARNING: In this mode the onookups will fail in CRM due to privileges

                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    // The message lists the account before the domain, the reverse
                                    // of the order used for the ticket request.
                                    Trace.WriteLine(string.Format(
                                        "[V]SPLA userCrmTicket Forms Mode not authenticated getting credentials from default values to allow logon: {0}-{1}.",
                                        CRMServiceDefaultAccount, CRMServiceDefaultDomain), 
                                        CRMTraceSwitch.Sw.Info);
                                }

                                // Reached for anonymous requests, or when the identity is of
                                // another type. In both cases the shared default account supplies
                                // the ticket.
                                _userCrmTicket = RetrieveCrmTicket(CRMServiceDefaultDomain, CRMServiceDefaultAccount,
                                    CRMServiceDefaultPassword, ref _userCrmTicketExpirationDate);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA userCrmTicket ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                        }

                        // Every failure, including the Forms-mode check, comes out as a
                        // CRMWrapperException. The field stays empty, so the next read tries
                        // again.
                        throw new CRMWrapperException("CRMWrapperBase userCrmTicket ex", ex);
                    }
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA userCrmTicket END.", CRMTraceSwitch.Sw.Info);
                }

                return _userCrmTicket;
            }
        }
        /// <summary>
        /// Holds the expiration string from the last user ticket fetch. It stays empty until
        /// userCrmTicket has been read.
        /// </summary>
        public string userCrmTicketExpirationDate
        {
            get
            {
                return _userCrmTicketExpirationDate;
            }
        }
        #endregion

        #region Public properties
        public override string UrlDisco
        {
            get
            {
                // The URL is always HTTPS with a fixed path; only the host part comes from
                // DiscoServerName.
                return string.Format("https://{0}/mscrmservices/2007/SPLA/CrmDiscoveryService.asmx", DiscoServerName);
            }
        }

        public override CrmDiscoveryService CrmDisco
        {
            get
            {
                // The proxy is built once and its Url is fixed at that point. Later changes to
                // DiscoServerName do not reach an existing proxy.
                if (_CrmDisco == null)
                {
                    _CrmDisco = new CrmDiscoveryService();
                    _CrmDisco.Url = UrlDisco;
                }

                return _CrmDisco;
            }
        }
        #endregion

        #region Protected stuff
        /// <summary>
        /// Retrieves the CRMTicket for a given username/pwd/domain. The expirationDate is populated
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="ExpirationDate"></param>
        /// <returns></returns>
        protected string RetrieveCrmTicket(string domain, string user, string pwd, ref string ExpirationDate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format("[V]SPLA RetrieveCrmTicket BEG domain: {0}, user: {1}.", domain, user),
                    CRMTraceSwitch.Sw.Info);
            }

            // Nothing is caught here. Discovery or cast failures propagate to the caller, which
            // decides whether to wrap them or turn them into a false result.
            RetrieveCrmTicketRequest request = new RetrieveCrmTicketRequest();
            // OrganizationName must already be set, normally by FindOrganization, because the
            // ticket is issued for that organization.
            request.OrganizationName = OrganizationName;
            request.UserId = string.Format(@"{0}\{1}", domain, user);
            request.Password = pwd;
            // The cast assumes the discovery service answers a ticket request with a ticket
            // response; any other response type throws InvalidCastException.
            RetrieveCrmTicketResponse response = (RetrieveCrmTicketResponse)CrmDisco.Execute(request);

            // Handed back through the ref parameter exactly as the service returned it, without
            // parsing.
            ExpirationDate = response.ExpirationDate;

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    string.Format("[V]SPLA RetrieveCrmTicket END ExpirationDate: {0}.", ExpirationDate),
                    CRMTraceSwitch.Sw.Info);
            }

            return response.CrmTicket;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Method that calls the CRM service and check if credentials are valid for the service
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="login"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public override bool IsUserOk4Crm(string domain, string login, string pwd)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA IsUserOk4Crm BEG.", CRMTraceSwitch.Sw.Info);
            }

            // Starts as false, so any exception below leaves the result false rather than
            // throwing.
            bool ret = false;
            try
            {
                // object WhoAmIRequest into the service
                WhoAmIRequest wRequest = new WhoAmIRequest();

                // First retrieve the CRMTicket for the given domain/user/pwd up in this class
                string ExpirationDate = string.Empty;                
                string crmTicket = RetrieveCrmTicket(domain, login, pwd, ref ExpirationDate);

                // A throwaway client built from the candidate's own ticket, with
                // pre-authentication off. It uses the ServiceUrl and OrganizationName chosen by
                // FindOrganization.
                Crm4WebService UserService = new Crm4WebService(ServiceUrl, false, crmTicket, OrganizationName);

                // Trying to do something "safe" to see if no error arises...
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SPLA IsUserCredentialsOk Service Ok url: {0}", ServiceUrl),
                        CRMTraceSwitch.Sw.Info);
                }

                // WhoAmI changes nothing on the server, so a successful call here only shows that
                // the ticket and credentials are accepted.
                UserService.ExecuteRaw(wRequest);

                // Worked so credentials are ok for the CRM Service
                ret = true;
            }
            catch (Exception ex)
            {
                // Failures are only traced; the caller gets false with no detail about whether the
                // ticket fetch or the WhoAmI call failed.
                string txt = string.Format("[E]SPLA IsUserOk4Crm ex: {0}.", ex);

                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]SPLA IsUserOk4Crm END: {0}", ret),
                    CRMTraceSwitch.Sw.Info);
            }

            return ret;
        }

        /// <summary>
        /// Finds an orgName and sets the role variables
        /// </summary>
        /// <param name="orgName"></param>
        /// <returns></returns>
        public override bool FindOrganization(string orgName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]SPLA FindOrganization BEG orgName: {0}.", orgName),
                    CRMTraceSwitch.Sw.Info);
            }

            // Reading Organizations here can trigger a discovery call if the list is not loaded
            // yet. An exception from that call propagates out of this method.
            foreach (OrganizationDetail org in Organizations)
            {
                // Equals is an ordinal, case-sensitive comparison, so names must match exactly.
                // The first match wins.
                if (org.OrganizationName.Equals(orgName))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture,
                                "[V]SPLA FindOrganization found orgName: {0}, CrmServiceUrl: {1}, CrmMetadataServiceUrl: {2}.",
                                orgName, org.CrmServiceUrl, org.CrmMetadataServiceUrl),
                            CRMTraceSwitch.Sw.Info);
                    }

                    // These fields are what the ticket requests and the Init methods use later, so
                    // calling this again with another name redirects clients that are created
                    // afterwards.
                    Organization = org;
                    OrganizationName = org.OrganizationName;
                    OrganizationFriendlyName = org.FriendlyName;

                    ServiceUrl = org.CrmServiceUrl;
                    MetaDataServiceUrl = org.CrmMetadataServiceUrl;
                    WebApplicationUrl = org.WebApplicationUrl;
                    OrganizationId = org.OrganizationId;

                    // Existing clients are not rebuilt when the organization changes; they keep
                    // the URLs and tickets they were created with.
                    return true;
                }
            }

            // No match leaves all organization fields as they were before the call.
            return false;
        }

        /// <summary>
        /// Returns the organization array for the AD tenant
        /// </summary>
        public override List<OrganizationDetail> Organizations
        {
            get
            {
                // An empty list is treated the same as no list, so a tenant that returns zero
                // organizations causes a new discovery call on every read.
                if (_Organizations == null || _Organizations.Count == 0)
                {
                    try
                    {
                        // The list is assigned before the request. If the request throws, the
                        // field is left as an empty list, and the check above makes the next read
                        // retry.
                        _Organizations = new List<OrganizationDetail>();

                        RetrieveOrganizationsRequest request = new RetrieveOrganizationsRequest();
                        // Organizations are listed with the service-account credentials, not the
                        // web user's.
                        request.UserId = string.Format(@"{0}\{1}", _CRMServiceDomain, _CRMServiceAccount);
                        request.Password = _CRMServicePassword;
                        RetrieveOrganizationsResponse response = (RetrieveOrganizationsResponse)CrmDisco.Execute(request);
                        foreach (OrganizationDetail org in response.OrganizationDetails)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(
                                    string.Format(CultureInfo.InvariantCulture, "[V]SPLA Organizations GET found Organization: {0}",
                                        org.OrganizationName),
                                    CRMTraceSwitch.Sw.Info);
                            }

                            _Organizations.Add(org);
                        }

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]SPLA Organizations GET Count: {0}",
                                    _Organizations.Count),
                                CRMTraceSwitch.Sw.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        string txt = string.Format("[E]SPLA Organizations GET ex: {0}", ex);

                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                        }

                        // The trace text, with the full exception, becomes the message of the
                        // wrapper exception.
                        throw new CRMWrapperException(txt, ex);
                    }
                }

                return _Organizations;
            }
        }

        /// <summary>
        /// Inits the Admin services by ticket
        /// </summary>
        /// <param name="UsePreAuthenticate"></param>
        public override void InitAdminService(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA InitAdminService BEG.", CRMTraceSwitch.Sw.Info);
            }

            // Each of the three clients is created only while its field is null, so repeated calls
            // do nothing. UsePreAuthenticate affects only clients created on that call.
            if (_adminAdminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]SPLA InitAdminService adminAdminService START OrganizationName: {0}.", OrganizationName),
                        CRMTraceSwitch.Sw.Info);
                }

                // Method by Ticket
                try
                {
                    // Reading adminCrmTicket may perform the ticket fetch here. Because that
                    // getter does not wrap errors, a discovery SoapException lands in the handler
                    // below.
                    _adminAdminService = new Crm4WebService(ServiceUrl, UsePreAuthenticate, adminCrmTicket, OrganizationName);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SPLA InitAdminService _adminAdminService Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException sx)
                {
                    string txt = string.Format("[E]SPLA InitAdminService adminAdminService sx : {0}-{1}", sx, sx.Detail.InnerText);

                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException(txt, sx);
                }
                catch (CRMWrapperException)
                {
                    // Rethrows CRMWrapperException unchanged so the general handler below does not
                    // wrap it a second time.
                    throw;  // To avoid the raise for sure in next catch
                }
                catch (Exception ex)
                {
                    string txt = string.Format("[E]SPLA InitAdminService adminAdminService ex: {0}", ex);

                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException(txt, ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitAdminService adminAdminService END ok", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_adminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitAdminService _adminService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // we caly the other object
                    _adminService = adminAdminService;

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        // adminUserId is only read for the trace output; no caller id is assigned
                        // to the service in this method.
                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, "[V]SPLA InitAdminService _adminService.CallerIdValue : {0}", adminUserId),
                            CRMTraceSwitch.Sw.Info);
                    }

                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitAdminService adminService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("adminService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitAdminService adminService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("adminService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitAdminService _adminService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_adminMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitAdminService _adminMetaService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // Pre-authentication is always on for the admin metadata client, whatever the
                    // caller passed. It reuses the admin ticket cached by the first client.
                    _adminMetaService = new Crm4MetadataWebService(MetaDataServiceUrl, true, adminCrmTicket, OrganizationName);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]SPLA InitAdminService _adminMetaService Ok", CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitAdminService _adminMetaService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("adminMetaService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitAdminService _adminMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("adminMetaService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitAdminService _adminMetaService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA InitAdminService END Ok", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Inits the user services by ticket
        /// </summary>
        /// <param name="UsePreAuthenticate"></param>
        public override void InitServices(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA InitServices BEG.", CRMTraceSwitch.Sw.Info);
            }

            if (_userService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitServices _userService START", CRMTraceSwitch.Sw.Info);
                }

                // Method by Ticket
                try
                {
                    // userCrmTicket already turns its own failures into CRMWrapperException, so
                    // those pass through the matching handler below unchanged. The SoapException
                    // handler catches failures from the client constructor.
                    _userService = new Crm4WebService(ServiceUrl, UsePreAuthenticate, userCrmTicket, OrganizationName);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SPLA InitServices _userService Ok url: {0}", ServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException sx)
                {
                    string txt = string.Format("[E]SPLA InitServices userService ex: {0}-{1}", sx, sx.Detail.InnerText);

                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException(txt, sx);
                }
                catch (CRMWrapperException)
                {
                    // Keeps an already wrapped error, such as one from the user ticket fetch, from
                    // being wrapped again.
                    throw;  // To avoid the raise for sure in next catch
                }
                catch (Exception ex)
                {
                    string txt = string.Format("[E]SPLA InitServices userService ex: {0}", ex);

                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException(txt, ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitServices _userService END", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_userMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitServices _userMetaService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // Unlike the admin metadata client, this one honours the UsePreAuthenticate
                    // argument. It shares the user ticket cached by the client above.
                    _userMetaService = new Crm4MetadataWebService(MetaDataServiceUrl, UsePreAuthenticate, userCrmTicket, OrganizationName);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SPLA InitServices _userMetaService Ok url: {0}", MetaDataServiceUrl), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitServices _userMetaService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("userMetaService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SPLA InitServices _userMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("userMetaService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SPLA InitServices _userMetaService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA InitServices END Ok", CRMTraceSwitch.Sw.Info);
            }
        }
        #endregion

        #region Protected fields
        /// <summary>
        /// Empty means not yet fetched. Setting a field back to empty makes the matching getter
        /// fetch a new ticket on its next read.
        /// </summary>
        protected string _adminCrmTicket = string.Empty;
        /// <summary>
        /// Filled through the ref parameter of RetrieveCrmTicket at the same time as the admin
        /// ticket.
        /// </summary>
        protected string _adminCrmTicketExpirationDate = string.Empty;
        /// <summary>
        /// Filled by userCrmTicket from either the impersonation credentials or the default
        /// account, whichever the request state selects.
        /// </summary>
        protected string _userCrmTicket = string.Empty;
        protected string _userCrmTicketExpirationDate = string.Empty;
        #endregion

        #region Ctors
        /// <summary>
        /// Constructor
        /// </summary>
        public SPLA(CrmWrapper4 wrp)
            : base(wrp)
        {
            // The constructor only passes the wrapper to the base class and traces; no ticket,
            // proxy or organization list is fetched until first use.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SPLA Ctor Called", CRMTraceSwitch.Sw.Info);
            }
        }
        #endregion
    }
}
