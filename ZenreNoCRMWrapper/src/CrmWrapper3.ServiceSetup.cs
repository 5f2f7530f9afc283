/*
 * Sets up and uses the CRM 3 SOAP service clients for this wrapper. Credentials are resolved
 * lazily: the user side from the web application's authentication mode and the admin side from the
 * configured service account, and each is kept in a field after its first successful build.
 * InitAdminService and InitServices create the admin, metadata and user clients only while their
 * fields are still null, so repeated calls reuse them; InitServices also applies impersonation to
 * the user service every time it runs. ReadCurrentOrganization queries through the admin service
 * and stores the organization record in the shared cache, while the create-compound and rollup
 * overloads forward to CreateRaw and RollupRaw with a flag choosing user or admin context.
 * Failures are traced and rethrown as CRMWrapperException, with any SOAP fault detail appended.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.Settings;
using ZenreNo.Security;

namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper3 : CRMWrapperBase
    {

        /// <summary>
        /// Loads the organization record into CurrentOrganization, first from the shared cache and
        /// otherwise from the server via the admin service, and caches a fresh result under the
        /// same key so later calls skip the query. It either returns with CurrentOrganization set
        /// or throws CRMWrapperException; no path returns without a value.
        /// </summary>
        protected override void ReadCurrentOrganization()
        {
            try
            {

                // The key string is used as it stands both for this lookup and for the Insert
                // below; changing one without the other would make every call miss the cache.
                if (ZenreNo.Settings.Cache.CurrentCache.Exists("CRM_CurrentOganization"))
                {
                    // The cached object is cast straight back to the CRM 3 organization type, so
                    // anything else stored under this key throws InvalidCastException, which the
                    // general catch wraps.
                    CurrentOrganization = (ZenreNo.CRMWrapper.CRM3Server.organization)ZenreNo.Settings.Cache.CurrentCache.Get("CRM_CurrentOganization");

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ReadCurrentOrganization found in cache _CurrentOrganization: {0}, languagecode: {1}", _CurrentOrganization.name, _CurrentOrganization.languagecode.Value), CRMTraceSwitch.Sw.Info);
                    }

                    return;
                }

                // Builds a RetrieveMultiple over the "organization" entity with all columns and no
                // criteria; only the first entity returned is used.
                ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleRequest multipleRequest = new ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleRequest();
                ZenreNo.CRMWrapper.CRM3Server.QueryExpression sq = new ZenreNo.CRMWrapper.CRM3Server.QueryExpression();
                sq.ColumnSet = new ZenreNo.CRMWrapper.CRM3Server.AllColumns();
                sq.EntityName = "organization";
                multipleRequest.Query = sq;

                //version 3
                ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleResponse multipleResponse = (ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleResponse)(adminAdminService3.ExecuteRaw(multipleRequest));


                // With a null response or a null first entry, control leaves the try and reaches
                // the throw at the end of the method. An empty collection makes the indexer throw
                // instead, and that exception is wrapped by the general catch.
                if (multipleResponse != null && multipleResponse.BusinessEntityCollection.BusinessEntities[0] != null)
                {
                    CurrentOrganization = (ZenreNo.CRMWrapper.CRM3Server.organization)multipleResponse.BusinessEntityCollection.BusinessEntities[0];
                    // Once stored, the cache branch above serves every later call for as long as
                    // the cache keeps the entry.
                    ZenreNo.Settings.Cache.CurrentCache.Insert("CRM_CurrentOganization", CurrentOrganization);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ReadCurrentOrganization _CurrentOrganization: {0}, languagecode: {1}", _CurrentOrganization.name, _CurrentOrganization.languagecode.Value), CRMTraceSwitch.Sw.Info);
                    }

                    return;
                }

            }
            catch (System.Web.Services.Protocols.SoapException sx)
            {
                // Detail carries the server's fault text, so it is appended to the exception's own
                // text to keep the CRM error message in both the trace and the wrapper exception.
                string errDesc = string.Format("[E]CRMWrapper3 ReadCurrentOrganization ex: {0}-{1}", sx, sx.Detail.InnerText);

                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(errDesc, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(errDesc, sx);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string errDesc = string.Format("[E]CRMWrapper3 ReadCurrentOrganization ex: {0}", ex);

                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(errDesc, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(errDesc, ex);
            }

            // Reached only when the query returned nothing usable; these lines sit outside the
            // try, so this exception is not caught and rewrapped by the handlers above.
            if (CRMTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine("[E]CRMWrapper3  ReadCurrentOrganization failed throwing Exception", CRMTraceSwitch.Sw.Info);
            }
            throw new CRMWrapperException("[E]CRMWrapper3  ReadCurrentOrganization failed throwing Exception");
        }


        /// <summary>
        /// Checks a login by sending a WhoAmI request through a separate client built from the
        /// given credentials. Only the AD authentication type performs the check; for Online, SPLA
        /// and any other value the method returns false without contacting the server. Any
        /// exception, such as a rejected login or an unreachable server, is traced and turned into
        /// false rather than thrown.
        /// </summary>
        public override bool IsUserOk4Crm(String domain, String login, String pwd)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMWrapper3 IsUserOk4Crm BEG.", CRMTraceSwitch.Sw.Info);
            }

            // Starts false and becomes true only after the WhoAmI call returns, so every other
            // path, including every caught exception, yields false.
            bool isOK = false;

            try
            {

                ZenreNo.CRMWrapper.CRM3Server.WhoAmIRequest whoAmIRequest = new ZenreNo.CRMWrapper.CRM3Server.WhoAmIRequest();

                switch (AuthenticationType)
                {
                    case TELVELORAuthenticationType.AD:

                        // NetworkCredential takes user name, password and domain in that order,
                        // which is why login comes first and domain last.
                        var theCredential = new System.Net.NetworkCredential(login, pwd, domain);

                        // A dedicated client is used so the check never touches the cached user or
                        // admin services; pre-authentication is off for it.
                        Crm3WebService theService = new Crm3WebService(_url, false, theCredential);

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsUserCredentialsOk Service Ok url: {0}", _url), CRMTraceSwitch.Sw.Info);
                        }

                        // The response is ignored: reaching the next line without an exception is
                        // what marks the credentials as accepted.
                        theService.ExecuteRaw(whoAmIRequest);
                        isOK = true;

                        break;
                    case TELVELORAuthenticationType.Online:
                        break;
                    case TELVELORAuthenticationType.SPLA:
                        break;
                }

            }
            catch (Exception ex)
            {
                string errDesc = string.Format("[E]CRMWrapper3 IsUserOk4Crm ex: {0}.", ex);

                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(errDesc, CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsUserOk4Crm END: {0}", isOK), CRMTraceSwitch.Sw.Info);
            }

            return isOK;
        }

        /// <summary>
        /// Resolves, once per instance, the credentials the user-side services run with, following
        /// the web application's authentication mode. Windows mode uses the default credentials;
        /// Forms mode uses the identity's own credentials when the request is authenticated with a
        /// ZenreNoIdentity, and the configured default service account otherwise. For any other
        /// mode nothing is assigned, so the getter returns null and repeats the check on each call.
        /// </summary>
        public System.Net.ICredentials userCredentials
        {
            get
            {

                // Once a value is stored it is returned for the life of this instance, even if the
                // current request or user changes afterwards.
                if (_userCredentials == null)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]CRMWrapperBase userCredentials GET BEG.", CRMTraceSwitch.Sw.Info);
                    }

                    try
                    {
                        System.Web.Configuration.AuthenticationMode authenticationMode = Config.AuthenticationMode;

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapperBase userCredentials authenticationMode: {0}", authenticationMode), CRMTraceSwitch.Sw.Info);
                        }

                        if (authenticationMode == System.Web.Configuration.AuthenticationMode.Windows)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine("[V]CRMWrapperBase userCredentials Windows Mode, using CredentialCache.", CRMTraceSwitch.Sw.Info);
                            }

                            // DefaultCredentials stand for the security context the code runs
                            // under, so in Windows mode the CRM calls carry whatever identity that
                            // context holds.
                            _userCredentials = System.Net.CredentialCache.DefaultCredentials;
                        }

                        if (authenticationMode == System.Web.Configuration.AuthenticationMode.Forms)
                        {


                            // Both conditions must hold; an authenticated user with any other
                            // identity type falls to the default-account branch. Outside an HTTP
                            // request HttpContext.Current is null, and the resulting exception is
                            // wrapped by the catch below.
                            if (System.Web.HttpContext.Current.Request.IsAuthenticated && System.Web.HttpContext.Current.User.Identity is ZenreNoIdentity)
                            {
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine("[V]CRMWrapperBase userCredentials Forms Mode, IsAuthenticated true.", CRMTraceSwitch.Sw.Info);
                                }

                                ZenreNoIdentity identity = (ZenreNoIdentity)System.Web.HttpContext.Current.User.Identity;

                                // The identity supplies its own credentials, so the user's own CRM
                                // rights apply only when the Forms login produced a
                                // ZenreNoIdentity.
                                _userCredentials = identity.Credentials;
                            }
                            else
                            {
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(string.Format("[V]CRMWrapperBase userCredentials Forms Mode not authenticated getting credentials from default values to allow logon: {0}-{1}-{2}.", Config.CRMDefaultAccount, CRMServiceDefaultAccount, CRMServiceDefaultDomain), CRMTraceSwitch.Sw.Info);
                                }

                                // Unauthenticated Forms requests, and authenticated ones without a
                                // ZenreNoIdentity, reach CRM under the configured default service
                                // account instead of a personal one.
                                _userCredentials = new System.Net.NetworkCredential(CRMServiceDefaultAccount, CRMServiceDefaultPassword, CRMServiceDefaultDomain);

                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapperBase userCredentials ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                        }

                        // Wrapping gives callers one exception type whatever failed while reading
                        // configuration or the HTTP context.
                        throw new CRMWrapperException("CRMWrapperBase userCredentials ex", ex);

                    }

                }


                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapperBase userCredentials END.", CRMTraceSwitch.Sw.Info);
                }
                return _userCredentials;
            }
        }

        /// <summary>
        /// Builds the admin credentials from the configured service account, password and domain on
        /// first use and returns the same object afterwards; InitAdminService passes it to both
        /// admin clients.
        /// </summary>
        public System.Net.ICredentials adminCredentials
        {
            get
            {

                // A failure leaves the field null, so the next read tries to build the credentials
                // again.
                if (_adminCredentials == null)
                {
                    try
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            // Only account and domain are traced; the password is left out of the
                            // message.
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminCredentials Account : {0}, Domain :{1}", CRMServiceAccount, CRMServiceDomain), CRMTraceSwitch.Sw.Info);
                        }

                        _adminCredentials = new System.Net.NetworkCredential(CRMServiceAccount, CRMServicePassword, CRMServiceDomain);


                    }
                    catch (Exception ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 adminCredentials ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                        }

                        throw new CRMWrapperException("adminCredentials ex", ex);

                    }
                }
                return _adminCredentials;
            }
        }

        /// <summary>
        /// Creates the admin-side clients: the admin service, its alias _adminService and the
        /// metadata service. Each is built only while its field is null, so a second call reuses
        /// what exists and a call after a partial failure builds only what is still missing.
        /// _isAdminInitialized is set only after all three steps finish without throwing.
        /// </summary>
        protected override void InitAdminService(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMWrapper3 InitAdminService BEG.", CRMTraceSwitch.Sw.Info);
            }

            if (_adminAdminService == null)
            {
                //adminAdmin service must run with a user with admin role...
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService adminAdminService start.", CRMTraceSwitch.Sw.Info);
                }

                try
                {


                    // UsePreAuthenticate is passed through from the caller here, unlike for the
                    // metadata service below.
                    _adminAdminService = new Crm3WebService(_url, UsePreAuthenticate, adminCredentials);


                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InitAdminService _adminAdminService Ok url: {0}", _url), CRMTraceSwitch.Sw.Info);
                    }

                }
                catch (System.Web.Services.Protocols.SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService adminAdminService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("adminAdminService soap: " + sx.Detail.InnerText, sx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService adminAdminService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("adminAdminService ex", ex);

                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService adminAdminService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_adminService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService _adminService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // _adminService becomes the same object as _adminAdminService, not a second
                    // client, so any header set on one is seen through the other. This step has to
                    // run after the block above so that it does not copy a null.
                    _adminService = _adminAdminService;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        // Only adminUserId is traced; no CallerId is set on the service in this
                        // method.
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InitAdminService _adminService.CallerIdValue : {0}", adminUserId), CRMTraceSwitch.Sw.Info);
                    }

                }
                catch (System.Web.Services.Protocols.SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService adminService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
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
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService adminService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("adminService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService _adminService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_adminMetaService == null)
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService _adminMetaService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // The metadata service uses the separate URL _urlMeta and is always created
                    // with pre-authentication on, whatever UsePreAuthenticate holds.
                    _adminMetaService = new Crm3MetadataWebService(_urlMeta, true, adminCredentials);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]CRMWrapper3 InitAdminService _adminMetaService Ok", CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (System.Web.Services.Protocols.SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService _adminMetaService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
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
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitAdminService _adminMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("adminMetaService ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitAdminService _adminMetaService end", CRMTraceSwitch.Sw.Info);
                }
            }


            // Reached only when none of the three blocks threw; a failure leaves the flag as it
            // was and the exception propagates to the caller.
            this._isAdminInitialized = true;
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMWrapper3 InitAdminService END Ok", CRMTraceSwitch.Sw.Info);
            }

        }

        /// <summary>
        /// Creates the user-side service and metadata clients with userCredentials while their
        /// fields are null, then sets impersonation on the user service. Reading userCredentials
        /// here is what triggers its lazy resolution, so the authentication mode and HTTP context
        /// at the first call decide the credentials for the lifetime of the instance.
        /// _isInitialized is set only after every step succeeds.
        /// </summary>
        protected override void InitServices(bool UsePreAuthenticate)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMWrapper3 InitServices BEG.", CRMTraceSwitch.Sw.Info);
            }

            if (_userService == null)
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitServices _userService start", CRMTraceSwitch.Sw.Info);
                }
                try
                {


                    // Uses the user credentials rather than the admin ones, so calls through this
                    // client run with the rights resolved in userCredentials.
                    _userService = new Crm3WebService(_url, UsePreAuthenticate, userCredentials);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InitServices _userService Ok url: {0}", _url), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (System.Web.Services.Protocols.SoapException snx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices userService ex: {0}-{1}", snx, snx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("userService soap: " + snx.Detail.InnerText, snx);
                }
                catch (CRMWrapperException)
                {
                    throw;
                }
                catch (Exception exi)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices userService ex: {0}", exi), CRMTraceSwitch.Sw.Info);
                    }

                    throw new CRMWrapperException("userService ex", exi);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitServices _userService end", CRMTraceSwitch.Sw.Info);
                }
            }

            if (_userMetaService == null)
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitServices _userMetaService start", CRMTraceSwitch.Sw.Info);
                }

                try
                {
                    // Unlike the admin metadata service, this one honours the caller's
                    // UsePreAuthenticate value.
                    _userMetaService = new Crm3MetadataWebService(_urlMeta, UsePreAuthenticate, userCredentials);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InitServices _userMetaService Ok url: {0}", _urlMeta), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (System.Web.Services.Protocols.SoapException sx)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices _userMetaService sx : {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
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
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices _userMetaService ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("userMetaService ex", ex);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitServices _userMetaService end", CRMTraceSwitch.Sw.Info);
                }

            }

            // This block runs on every call, not only when the clients were just created, so the
            // impersonation setting is reapplied each time InitServices runs.
            try
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]CRMWrapper3 InitServices impersonate test start", CRMTraceSwitch.Sw.Info);
                }

                // When impersonation is off, any CallerIdValue already on the user service is left
                // as it is.
                if (impersonateUser)
                {

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]CRMWrapper3 InitServices impersonate true", CRMTraceSwitch.Sw.Info);
                    }


                    // A new CallerId replaces any previous one, and its CallerGuid is set to
                    // userId so requests through the user service are made on behalf of that user.
                    userService3.CallerIdValue = new ZenreNo.CRMWrapper.CRM3Server.CallerId();
                    userService3.CallerIdValue.CallerGuid = userId;
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InitServices impersonateUser: {0}, userId: {1}, userName:{2}", impersonateUser, _userId, userName), CRMTraceSwitch.Sw.Info);
                }

            }
            catch (System.Web.Services.Protocols.SoapException sx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices ex: {0}-{1}", sx, sx.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("userService soap: " + sx.Detail.InnerText, sx);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 InitServices ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }

                throw new CRMWrapperException("userService ex", ex);
            }

            // Reached only once both clients exist and the impersonation step finished; any throw
            // above leaves the flag unchanged.
            this._isInitialized = true;

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMWrapper3 InitServices END Ok", CRMTraceSwitch.Sw.Info);
            }

        }

        /// <summary>
        /// Creates a parent record and its children in one CompoundCreateRequest in the user's
        /// context and returns the new record's Id. target.Content must hold a CRM 3
        /// TargetCompound; any other object makes the cast throw InvalidCastException.
        /// </summary>
        public override Guid userCreateCompound(InternalTargetCompound target)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 userCreateCompound TargetCompound Type: {0}", target), CRMTraceSwitch.Sw.Info);
            }

            CRM3Server.CompoundCreateRequest theCreateRequest = new ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest();
            theCreateRequest.Target = (CRM3Server.TargetCompound)target.Content;
            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse createResponse = (ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse)CreateRaw(theCreateRequest, false); //as user

            return createResponse.Id;
        }

        /// <summary>
        /// Same as the overload above, but the compound target is built from a DynEntity and its
        /// child entities by MakeTargetCompoundDynamicRaw before being sent in the user's context.
        /// </summary>
        public override Guid userCreateCompound(DynEntity entity, List<DynEntity> childs)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 userCreateCompound TargetCompound entity: {0}", entity.SchemaName), CRMTraceSwitch.Sw.Info);
            }


            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest theCreateRequest = new ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest();
            theCreateRequest.Target = MakeTargetCompoundDynamicRaw(entity, childs);
            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse createResponse = (ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse)CreateRaw(theCreateRequest, false); //as user

            return createResponse.Id;
        }

        /// <summary>
        /// Admin counterpart of userCreateCompound: the request is built the same way and only the
        /// last CreateRaw argument differs, so the creation runs with the admin service's rights.
        /// </summary>
        public override Guid adminCreateCompound(InternalTargetCompound target)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminCreateCompound TargetCompound Type: {0}", target), CRMTraceSwitch.Sw.Info);
            }


            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest theCreateRequest = new ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest();
            theCreateRequest.Target = (CRM3Server.TargetCompound)target.Content;
            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse createResponse = (ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse)CreateRaw(theCreateRequest, true); //as admin

            return createResponse.Id;
        }

        /// <summary>
        /// Admin counterpart of the DynEntity overload; the target comes from
        /// MakeTargetCompoundDynamicRaw and the request is sent with the admin flag set.
        /// </summary>
        public override Guid adminCreateCompound(DynEntity entity, List<DynEntity> childs)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminCreateCompound TargetCompound entity: {0}", entity.SchemaName), CRMTraceSwitch.Sw.Info);
            }


            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest theCreateRequest = new ZenreNo.CRMWrapper.CRM3Server.CompoundCreateRequest();
            theCreateRequest.Target = MakeTargetCompoundDynamicRaw(entity, childs);
            ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse createResponse = (ZenreNo.CRMWrapper.CRM3Server.CompoundCreateResponse)CreateRaw(theCreateRequest, true); //as admin

            return createResponse.Id;
        }

        /// <summary>
        /// Runs a rollup query for the record named by entityNm and Id in the user's context and
        /// wraps the CRM 3 response in an InternalResponse. quer must hold a CRM 3 QueryBase, or
        /// the cast throws; isDynamic is passed straight to RollupRaw.
        /// </summary>
        public override InternalResponse userRollup(string entityNm, Guid Id, InternalQueryBase quer, bool isDynamic)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 userRollup entity: {0}, Id: {1}, isDynamic: {2}", entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);
            }

            CRM3Server.RollupResponse response = RollupRaw(entityNm, Id, (CRM3Server.QueryBase)quer, isDynamic, false);

            return new InternalResponse(response);

        }

        /// <summary>
        /// Takes the entity name and key from the DynEntity's SchemaName and PrimaryKeyGuidValue
        /// and always passes isDynamic as true, in the user's context.
        /// </summary>
        public override InternalResponse userRollup(DynEntity entity, InternalQueryBase quer)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 userRollup dynEntity: {0}, Id: {1}", entity.SchemaName, entity.PrimaryKeyGuidValue), CRMTraceSwitch.Sw.Info);
            }

            CRM3Server.RollupResponse response = RollupRaw(entity.SchemaName, entity.PrimaryKeyGuidValue, (CRM3Server.QueryBase)quer, true, false);

            return new InternalResponse(response);

        }

        /// <summary>
        /// Admin counterpart of userRollup; the final true argument to RollupRaw selects the admin
        /// context.
        /// </summary>
        public override InternalResponse adminRollup(string entityNm, Guid Id, InternalQueryBase quer, bool isDynamic)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminRollup entity: {0}, Id: {1}, isDynamic: {2}", entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);
            }

            CRM3Server.RollupResponse response = RollupRaw(entityNm, Id, (CRM3Server.QueryBase)quer, isDynamic, true);

            return new InternalResponse(response);

        }

        /// <summary>
        /// Admin counterpart of the DynEntity rollup: isDynamic and the admin flag are both true.
        /// </summary>
        public override InternalResponse adminRollup(DynEntity entity, InternalQueryBase quer)
        {

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminRollup dynEntity: {0}, Id: {1}", entity.SchemaName, entity.PrimaryKeyGuidValue), CRMTraceSwitch.Sw.Info);
            }

            CRM3Server.RollupResponse response = RollupRaw(entity.SchemaName, entity.PrimaryKeyGuidValue, (CRM3Server.QueryBase)quer, true, true);

            return new InternalResponse(response);

        }

    }
}
