/*
 * Wraps a CRM web service connection for a web application: it works out which CRM system user the
 * current HTTP request should act as, and exposes that user, the admin identity, typed service
 * proxies and organization settings. The user side first learns the service identity through
 * WhoAmI and then compares it with the user found from the request's Forms or Windows identity.
 * When the two differ, userId and sysUser switch to the request's user and the original id is kept
 * as the running user. The admin identity is resolved separately, by WhoAmI on the adminAdmin
 * service followed by InitAdminUser. Most values are fetched lazily and cached in fields, so the
 * first read does the service calls and later reads return the stored result. Defining TRACE keeps
 * the Trace.WriteLine diagnostics here active, each gated by its trace switch level.
 */
#define TRACE
namespace ZenreNo.CRMWrapper
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Services.Protocols;

    using ZenreNo.CRMWrapper.CRM3Server;

    using ZenreNo.Security;
    using ZenreNo.Settings;

    using ADNConfig = ZenreNo.Settings.Config;

    public partial class CrmWrapper3 : CRMWrapperBase
    {

        /// <summary>
        /// Holds the id returned by WhoAmI on the user service until impersonateUser swaps in the
        /// request's user. Guid.Empty means not yet fetched, and the userId getter uses that test
        /// to decide when to call the service.
        /// </summary>
        protected System.Guid _userId = System.Guid.Empty;		// Crm user Id
        /// <summary>
        /// Id of the system user that GetCurrentUser matched from the web request's identity. It
        /// stays Guid.Empty when no match was found, and that keeps impersonateUser from switching
        /// users.
        /// </summary>
        protected System.Guid _dbUserId = System.Guid.Empty;
        /// <summary>
        /// Set by impersonateUser to the WhoAmI id just before userId is replaced, so the service
        /// identity is still known after the switch.
        /// </summary>
        protected System.Guid _runningUserId = System.Guid.Empty;

        /// <summary>
        /// Filled lazily by adminUserId from WhoAmI on the adminAdmin service. InitAdminUser reads
        /// this field directly, so it must hold the id before that method runs.
        /// </summary>
        protected System.Guid _adminUserId = System.Guid.Empty;

        /// <summary>
        /// Cached admin user record loaded by InitAdminUser; adminUserName returns an empty string
        /// while it is null.
        /// </summary>
        protected ADNDynSystemUser _adminSysUser;
        /// <summary>
        /// Cached record for userId. GetUser fills it once and then returns it, and impersonateUser
        /// may replace it with _dbUser2.
        /// </summary>
        protected ADNDynSystemUser _sysUser;
        /// <summary>
        /// Cached user resolved from the HTTP request by GetCurrentUser. A non-null value
        /// short-circuits later calls, while a failed lookup leaves it null so the next call tries
        /// again.
        /// </summary>
        protected ADNDynSystemUser _dbUser2;

        protected ICredentials _userCredentials;
        protected CrmWebService _userService;

        protected ICredentials _adminCredentials;
        protected CrmWebService _adminService;
        protected CrmWebService _adminAdminService;

        protected CRM3Server.organization _CurrentOrganization;

        protected string _url = String.Empty;
        protected string _urlMeta = String.Empty;
        protected string _urlWebApplication = string.Empty;

        /// <summary>
        /// These fields start with configuration values; the overriding properties below read and
        /// write them directly, with no checks.
        /// </summary>
        protected string _CRMServiceAccount = ADNConfig.CRMServiceAccount;
        protected string _CRMServicePassword = ADNConfig.CRMServicePassword;
        protected string _CRMServiceDomain = ADNConfig.CRMServiceDomain;

        protected string _CRMServiceDefaultAccount = ADNConfig.CRMDefaultAccount;
        protected string _CRMServiceDefaultPassword = ADNConfig.CRMDefaultAccountPassword;
        protected string _CRMServiceDefaultDomain = ADNConfig.CRMDefaultAccountDomain;

        protected string _CRMPrivAccount = ADNConfig.CRMPrivAccount;
        protected string _CRMPrivPassword = ADNConfig.CRMPrivPassword;
        protected string _CRMPrivDomain = ADNConfig.CRMPrivDomain;

        protected override string CRMServiceAccount
        {
            get
            {
                return _CRMServiceAccount;
            }
            set
            {
                _CRMServiceAccount = value;
            }
        }

        protected override string CRMServicePassword
        {
            get
            {
                return _CRMServicePassword;
            }
            set
            {
                _CRMServicePassword = value;
            }
        }


        protected override string CRMServiceDomain
        {
            get
            {
                return _CRMServiceDomain;
            }
            set
            {
                _CRMServiceDomain = value;
            }
        }

        protected override string CRMServiceDefaultAccount
        {
            get
            {
                return _CRMServiceDefaultAccount;
            }
            set
            {
                _CRMServiceDefaultAccount = value;
            }
        }

        protected override string CRMServiceDefaultPassword
        {
            get
            {
                return _CRMServiceDefaultPassword;
            }
            set
            {
                _CRMServiceDefaultPassword = value;
            }
        }


        protected override string CRMServiceDefaultDomain
        {
            get
            {
                return _CRMServiceDefaultDomain;
            }
            set
            {
                _CRMServiceDefaultDomain = value;
            }
        }

        protected override string CRMPrivAccount
        {
            get
            {
                return _CRMPrivAccount;
            }
            set
            {
                _CRMPrivAccount = value;
            }
        }

        protected override string CRMPrivPassword
        {
            get
            {
                return _CRMPrivPassword;
            }
            set
            {
                _CRMPrivPassword = value;
            }
        }


        protected override string CRMPrivDomain
        {
            get
            {
                return _CRMPrivDomain;
            }
            set
            {
                _CRMPrivDomain = value;
            }
        }

        protected TELVELORAuthenticationType _AuthenticationType;

        /// <summary>
        /// Stored and returned as set. GetCurrentUser chooses its path from
        /// ADNConfig.AuthenticationMode, not from this property.
        /// </summary>
        public override TELVELORAuthenticationType AuthenticationType
        {
            get { return _AuthenticationType; }
            set { _AuthenticationType = value; }
        }


        /// <summary>
        /// Hands every URL and credential to the base constructor, then creates the CRM 3 utility
        /// object and the admin service before raising Constructed. Handlers therefore see a
        /// wrapper whose Util and admin service setup have already run. The CRMUsePreAuthenticate
        /// setting is passed to InitAdminService unchanged.
        /// </summary>
        public CrmWrapper3(string wurl,
            string CRMServiceAccount,
                string CRMServicePassword,
                string CRMServiceDomain,

                string CRMDefaultAccount,
                string CRMDefaultAccountPwd,
                string CRMDefaultAccountDn,

                string CRMPrivAccount,
                string CRMPrivPassword,
                string CRMPrivDomain
            )
            : base(
            wurl,
            CRMServiceAccount,
                CRMServicePassword,
                CRMServiceDomain,

                CRMDefaultAccount,
                CRMDefaultAccountPwd,
                CRMDefaultAccountDn,

                CRMPrivAccount,
                CRMPrivPassword,
                CRMPrivDomain
            )
        {

            this.Util = new CRMUtil3(this);
            this.InitAdminService(ADNConfig.CRMUsePreAuthenticate);

            CrmWrapperEventArgs ev = new CrmWrapperEventArgs(this, wrapperEventType.Constructed);
            OnCrmWrapperEvent(ev);
        }

        /// <summary>
        /// Reads the _sysUser field rather than the sysUser property, so it never triggers a lookup
        /// and returns an empty string until a user has been loaded.
        /// </summary>
        public override string userName
        {
            get
            {
                if (this._sysUser != null)
                {
                    return this._sysUser.domainname;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Like userName, reads only the cached field and gives Guid.Empty until a user record is
        /// loaded.
        /// </summary>
        public override System.Guid businessUnitId
        {
            get
            {
                if (this._sysUser != null)
                {
                    return this._sysUser.businessunitid;
                }
                return System.Guid.Empty;
            }
        }

        #region User infos
        /// <summary>
        /// Becomes true after the first full run of the impersonateUser getter, whether or not a
        /// switch happened; nothing here resets it.
        /// </summary>
        protected bool _impersonateChecked = false;
        public bool impersonateChecked
        {
            get { return _impersonateChecked; }
        }

        protected bool _impersonateUser = false;
        /// <summary>
        /// Decides once per wrapper whether to act as the request's CRM user instead of the service
        /// identity, and caches the answer together with the switched user.
        /// </summary>
        protected bool impersonateUser
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 impersonateUser _impersonateChecked: {0}",
                        _impersonateChecked), CRMTraceSwitch.Sw.Info);
                }

                #region check implersonate user
                // After the first check, the cached flag is returned with no service calls and no
                // event.
                if (_impersonateChecked)
                {
                    return _impersonateUser;
                }

                // GetCurrentUser runs first so that _dbUser2 and _dbUserId reflect the request;
                // its return value, even null, is not used here.
                GetCurrentUser();
                // GetUser forces userId through WhoAmI and loads _sysUser. A failure is only
                // traced, so _userId may still be empty when the comparison below runs.
                try
                {
                    GetUser();
                }
                catch (System.Exception ex)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]CRMWrapper3 impersonateUser GetUser ex: {0}.", ex), CRMTraceSwitch.Sw.Info);
                    }
                }
                // Example: WhoAmI gives id A for the service identity and the request maps to user
                // B. B is non-empty and differs from A, so A goes to _runningUserId and userId and
                // sysUser become B. If the request maps to A itself or to nothing, no switch
                // happens and the flag stays false.
                if (_dbUserId != System.Guid.Empty && _dbUserId != _userId)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 impersonateUser _dbUserId: {0} != _userId {1}",
                            _dbUserId, _userId), CRMTraceSwitch.Sw.Info);
                    }
                    _runningUserId = _userId;

                    this.userId = _dbUserId;
                    this.sysUser = _dbUser2;

                    _impersonateUser = true;
                }

                // Marked as checked even when GetUser failed, so a failed check is not retried on
                // later reads.
                _impersonateChecked = true;
                #endregion

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 impersonateUser : {0}", _impersonateUser), CRMTraceSwitch.Sw.Info);
                }
                // SysUserSet is raised only on this first evaluation and after any switch, so
                // handlers see the final user.
                CrmWrapperEventArgs ev = new CrmWrapperEventArgs(this, wrapperEventType.SysUserSet);
                OnCrmWrapperEvent(ev);

                return _impersonateUser;
            }
        }


        /// <summary>
        /// Reading loads the user through GetUser when none is cached. Writing replaces the cache
        /// and, when verbose tracing is on, logs the new user's full name.
        /// </summary>
        private ADNDynSystemUser sysUser
        {
            get
            {
                if (this._sysUser == null)
                {
                    GetUser();
                }

                return _sysUser;
            }
            set
            {
                _sysUser = value;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 sysUser set fullname: {0}", _sysUser.fullname), CRMTraceSwitch.Sw.Info);
                }
            }
        }

        public override System.Guid userId
        {
            get
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 userId begin _userId == Guid.Empty : '{0}'",
                        _userId == System.Guid.Empty), CRMTraceSwitch.Sw.Info);
                }

                // The service is asked only while the field is empty; once set, the value is
                // reused until the setter changes it.
                if (_userId == System.Guid.Empty)
                {
                    try
                    {
                        WhoAmIRequest request = new WhoAmIRequest();
                        // userService3 goes through userService, which throws CRMWrapperException
                        // when no service is set. That exception passes through the rethrow clause
                        // below unchanged.
                        WhoAmIResponse response = (WhoAmIResponse)this.userService3.ExecuteRaw(request);
                        _userId = response.UserId;
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 userId WhoAmI Ok _userId : '{0}'", _userId), CRMTraceSwitch.Sw.Info);
                        }
                    }
                    catch (SoapException ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]CRMWrapper3 userId.get ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                        }
                        // SOAP faults are wrapped with the fault detail text in the message so
                        // callers see the server's reason; the original stays as the inner
                        // exception.
                        throw new CRMWrapperException("Get UserId soap: " + ex.Detail.InnerText, ex);
                    }
                    catch (CRMWrapperException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[E]CRMWrapper3 userId.get ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                        }
                        // Any other failure is wrapped in CRMWrapperException with a fixed
                        // message, and the original is kept as the inner exception.
                        throw new CRMWrapperException("Get UserId ex", ex);
                    }
                }
                return _userId;
            }
            // The setter does no validation. impersonateUser uses it to swap in the request's user
            // id, and setting Guid.Empty makes the next read call WhoAmI again.
            set
            {
                _userId = value;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 userId set: {0}", _userId), CRMTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// Loads and caches the system user record for userId. Reading userId first may itself call
        /// WhoAmI, and a CRMWrapperException from there is rethrown as is.
        /// </summary>
        private ADNDynSystemUser GetUser()
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMWrapper3 GetUser BEG _sysUser != null: {0}", _sysUser != null), CRMTraceSwitch.Sw.Info);
            }

            if (_sysUser != null)
            {
                return _sysUser;
            }

            try
            {
                // When adminRetrieve returns false, no exception is raised inside the try. Control
                // drops to the final throw, which sits outside the try and is not wrapped a second
                // time.
                ADNDynSystemUser sysUser = new ADNDynSystemUser(this, this.userId);
                if (sysUser.adminRetrieve())
                {
                    // Assigned through the sysUser setter, so verbose tracing records the loaded
                    // user.
                    this.sysUser = sysUser;

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetUser END _sysUser.domainname: {0}-{1}",
                            _sysUser.domainname, this.sysUser.fullname), CRMTraceSwitch.Sw.Info);
                    }

                    return this._sysUser;
                }
            }
            catch (SoapException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[E]CRMWrapper3 GetUser ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetUser soap: " + ex.Detail.InnerText, ex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                         "[E]CRMWrapper3 GetUser ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetUser ex", ex);
            }

            if (CRMTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine("[E]CRMWrapper3 GetUser failed.", CRMTraceSwitch.Sw.Info);
            }

            throw new CRMWrapperException("[E]CRMWrapper3 GetUser failed.");
        }

        /// <summary>
        /// Maps the current HTTP request's identity to a CRM system user: it tries an explicit CRM
        /// id first and a domain\login name second, and caches a hit in _dbUser2 and _dbUserId.
        /// </summary>
        private ADNDynSystemUser GetCurrentUser()
        {
            if (_dbUser2 != null)
            {
                return _dbUser2;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMWrapper3 GetCurrentUser BEG HttpContext.Current not null: {0}",
                    (HttpContext.Current != null)), CRMTraceSwitch.Sw.Info);
            }



            string crmUserName = string.Empty;
            System.Guid userid = System.Guid.Empty;

            System.Security.Principal.IIdentity ident = null;

            if (SecurityTraceSwitch.Sw.TraceVerbose || AuthenticationTrace.Sw.TraceVerbose)
            {
                string sTrace = string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMWrapper3 GetCurrentUser Config.AuthenticationMode: {0}, Request.IsAuthenticated: {1}.",
                    ADNConfig.AuthenticationMode, HttpContext.Current.Request.IsAuthenticated);

                Trace.WriteLine(sTrace,
                    SecurityTraceSwitch.Sw.TraceVerbose ?
                    SecurityTraceSwitch.Sw.Info : AuthenticationTrace.Sw.Info);
            }


            // Requires a current HTTP request, since HttpContext.Current.Request is read directly.
            // An unauthenticated request skips both branches and leaves the name empty.
            if (HttpContext.Current.Request.IsAuthenticated)
            {

                // In Forms mode the login name becomes the lookup key. An ordinary identity never
                // supplies an id, so only the name lookup below is used for it.
                if (ADNConfig.AuthenticationMode == System.Web.Configuration.AuthenticationMode.Forms)
                {

                    ident = HttpContext.Current.User.Identity;
                    crmUserName = ident.Name;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetCurrentUser CrmName set from HttpContext.Current.User.Identity: {0}, CrmName: {1}",
                            HttpContext.Current.User.Identity, HttpContext.Current.User.Identity.Name), CRMTraceSwitch.Sw.Info);
                    }

                    // A ZenreNoIdentity carries the CRM user to impersonate directly. Its id
                    // takes priority, and its domain\login replaces the Forms login name as the
                    // fallback key.
                    if (ident is ZenreNoIdentity)
                    {
                        ZenreNoIdentity Ident1 = (ZenreNoIdentity)ident;
                        userid = Ident1.CrmImpersonateId;

                        crmUserName = string.Format("{0}\\{1}", Ident1.CrmImpersonateDomain, Ident1.CrmImpersonateLogin);

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]CRMWrapper3 GetCurrentUser get userId from IIdentity: {0}",
                                userid), CRMTraceSwitch.Sw.Info);
                        }


                    }


                }
                else if (ADNConfig.AuthenticationMode == System.Web.Configuration.AuthenticationMode.Windows)
                {
                    // Windows mode collects no id for lookup. For a SELTATIXPrincipal, it instead
                    // stores the user service's WhoAmI id on the principal's identity as a
                    // SystemUser reference.
                    bool userIsSELTATIXPrincipal = HttpContext.Current.User is SELTATIXPrincipal;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetCurrentUser AuthenticationMode.Windows: Current.User is SELTATIXPrincipal: {0}.",
                            userIsSELTATIXPrincipal), CRMTraceSwitch.Sw.Info);
                    }

                    if (userIsSELTATIXPrincipal)
                    {
                        try
                        {
                            // Reading userId may call WhoAmI. Any failure there or in SetCrmId is
                            // traced and swallowed, so the name lookup still runs.
                            System.Guid uid = this.userId;
                            if (SecurityTraceSwitch.Sw.TraceVerbose || AuthenticationTrace.Sw.TraceVerbose)
                            {
                                string sTrace = string.Format(CultureInfo.InvariantCulture,
                                    "[V]CRMWrapper3 GetCurrentUser setting AdonniceIdentity CrmId : {0}",
                                    uid);

                                Trace.WriteLine(sTrace,
                                    SecurityTraceSwitch.Sw.TraceVerbose ?
                                    SecurityTraceSwitch.Sw.Info : AuthenticationTrace.Sw.Info);
                            }

                            ((SELTATIXPrincipal)HttpContext.Current.User).ZenreNoIdentity.SetCrmId(uid, (int)TELVELORTypeCodes.SystemUser);
                        }
                        catch (SoapException ex)
                        {
                            if (CRMTraceSwitch.Sw.TraceError)
                            {
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[E]CRMWrapper3 GetCurrentUser SetCrmId ex: {0}-{1}", ex, ex.Detail.InnerText),
                                    CRMTraceSwitch.Sw.Info);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            if (CRMTraceSwitch.Sw.TraceError)
                            {
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[E]CRMWrapper3 GetCurrentUser SetCrmId ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                            }
                        }
                    }

                    // The Windows identity name is the lookup key whether or not the principal
                    // step above succeeded.
                    crmUserName = HttpContext.Current.User.Identity.Name;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetCurrentUser CrmName set from LogonUserIdentity.Name: {0}",
                            crmUserName), CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            // The id path wins when it finds a user. If GetUserById2 returns null, the method
            // falls through to the name lookup instead of failing.
            if (System.Guid.Empty != userid)
            {
                _dbUser2 = this.GetUserById2(userid);
                if (_dbUser2 != null)
                {
                    _dbUserId = _dbUser2.systemuserid;

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetCurrentUser END Ok from userId: {0}, CrmName: {1}",
                            userid, _dbUser2.domainname), CRMTraceSwitch.Sw.Info);
                    }
                    return _dbUser2;
                }
            }

            #region Default Identity


            // Only Forms mode falls back to the configured default account, and only when no name
            // was found, as for an unauthenticated request. The domain and account come from
            // ADNConfig, not from this instance's default-account fields. Windows mode with no
            // name ends with null.
            if (System.Web.Configuration.AuthenticationMode.Forms == ADNConfig.AuthenticationMode && string.IsNullOrEmpty(crmUserName))
            {
                crmUserName = string.Format("{0}\\{1}",
                    ADNConfig.CRMDefaultAccountDomain, ADNConfig.CRMDefaultAccount);

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper3 GetCurrentUser taking default identity to retrieve user CrmName: {0}",
                        crmUserName), CRMTraceSwitch.Sw.Info);
                }
            }
            if (!string.IsNullOrEmpty(crmUserName))
            {
                // A failed lookup leaves _dbUser2 null and _dbUserId unchanged.
                _dbUser2 = this.GetUserByDomainName2(crmUserName);
                if (_dbUser2 != null)
                {
                    _dbUserId = _dbUser2.systemuserid;

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 GetCurrentUser END Ok with domainName: dbUser2.domainname: {0}, CrmName : {1}, dbUserId: {2}",
                            _dbUser2.domainname, crmUserName, _dbUserId), CRMTraceSwitch.Sw.Info);
                    }
                    return _dbUser2;
                }

            }
            #endregion

            if (CRMTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine("[E]CRMWrapper3 GetCurrentUser null.", CRMTraceSwitch.Sw.Info);
            }
            // Returning null leaves nothing cached, so the next call repeats the whole resolution.
            return null;
        }
        #endregion

        #region AdminUser infos




        /// <summary>
        /// Reads only the cached field, so it stays empty until adminUserId has run InitAdminUser.
        /// </summary>
        public override string adminUserName
        {
            get
            {
                if (this._adminSysUser != null)
                {
                    return this._adminSysUser.domainname;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Loads and caches the admin system user for the id already held in _adminUserId. Unlike
        /// GetUser, it returns null without throwing when adminRetrieve returns false.
        /// </summary>
        protected ADNDynSystemUser InitAdminUser()
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMWrapper3 InitAdminUser BEG _adminSysUser != null : {0}",
                    (_adminSysUser != null)), CRMTraceSwitch.Sw.Info);
            }

            if (_adminSysUser != null)
            {
                return _adminSysUser;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMWrapper3 InitAdminUser _adminUserId: {0}",
                    _adminUserId), CRMTraceSwitch.Sw.Info);
            }

            try
            {
                // Uses the field, not the adminUserId property, so calling this before the id is
                // known builds a user for Guid.Empty.
                ADNDynSystemUser sysUser = new ADNDynSystemUser(this, _adminUserId);
                if (sysUser.adminRetrieve())
                {
                    this._adminSysUser = sysUser;

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "[V]CRMWrapper3 InitAdminUser _adminUserId: {0}, _adminSysUser.domainname: {1}",
                            _adminUserId, this._adminSysUser.domainname), CRMTraceSwitch.Sw.Info);
                    }
                }

            }
            catch (SoapException ex)
            {
                // The wrapped message embeds the whole SOAP exception text plus its detail, not
                // just the detail.
                string msg = string.Format("[E]CRMWrapper3 InitAdminUser ex: {0}-{1}", ex, ex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(msg, ex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("[E]CRMWrapper3 InitAdminUser ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("InitAdminUser ex", ex);
            }
            return this._adminSysUser;
        }


        /// <summary>
        /// Resolves the admin identity lazily: WhoAmI on the adminAdmin service, then InitAdminUser
        /// to load the record.
        /// </summary>
        public override System.Guid adminUserId
        {
            get
            {
                if (System.Guid.Empty.Equals(_adminUserId))
                {
                    try
                    {
                        WhoAmIRequest request = new WhoAmIRequest();

                        WhoAmIResponse response = (WhoAmIResponse)this.adminAdminService3.ExecuteRaw(request);
                        // The id is stored before InitAdminUser runs. If loading the record
                        // throws, later reads return the id without retrying the load.
                        _adminUserId = response.UserId;

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]CRMWrapper3 adminUserId GET WhoAmI _adminUserId : '{0}'", _adminUserId), CRMTraceSwitch.Sw.Info);
                        }

                        // The returned record is not checked, so a false adminRetrieve leaves
                        // adminUserName empty while adminUserId still succeeds.
                        this.InitAdminUser();

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[V]CRMWrapper3 adminUserId.get WhoAmI AdminUserName : {0}, _adminUserId : '{1}'",
                                adminUserName, _adminUserId), CRMTraceSwitch.Sw.Info);
                        }
                    }
                    catch (SoapException ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[E]CRMWrapper3 adminUserId.get ex: {0}-{1}", ex, ex.Detail.InnerText),
                                CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException("adminUserId soap: " + ex.Detail.InnerText, ex);
                    }
                    catch (CRMWrapperException) { throw; }
                    catch (System.Exception ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                "[E]CRMWrapper3 adminUserId ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException("adminUserId ex", ex);
                    }
                }
                return this._adminUserId;
            }
        }
        #endregion AdminUser infos

        #region Service
        /// <summary>
        /// These service accessors never create a service. They throw CRMWrapperException while the
        /// backing field is null, so each service must be assigned before its first use.
        /// </summary>
        public override CrmMetadataWebService userMetaService
        {
            get
            {
                if (_userMetaService == null)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]CRMWrapperBase _userMetaService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_userMetaService null");
                }
                return _userMetaService;
            }
        }
        /// <summary>
        /// Same rule for the admin metadata service: a null field throws instead of returning null.
        /// </summary>
        public override CrmMetadataWebService adminMetaService
        {
            get
            {
                if (_adminMetaService == null)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]CRMWrapperBase _adminMetaService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminMetaService null");
                }
                return _adminMetaService;
            }
        }

        /// <summary>
        /// Every userService3 call, including the WhoAmI in userId, depends on this field being
        /// set.
        /// </summary>
        protected override CrmWebService userService
        {
            get
            {
                if (_userService == null)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]CRMWrapperBase _userService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("-userService null");
                }
                return _userService;
            }

        }
        /// <summary>
        /// Guards the admin service used by adminService3 the same way.
        /// </summary>
        protected override CrmWebService adminService
        {
            get
            {
                if (_adminService == null)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]CRMWrapperBase _adminService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminService null");
                }
                return _adminService;
            }
        }
        /// <summary>
        /// Guards the service that adminUserId uses for its WhoAmI call.
        /// </summary>
        protected override CrmWebService adminAdminService
        {
            get
            {
                if (_adminAdminService == null)
                {
                    if (CRMTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine("[E]CRMWrapperBase _adminAdminService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminAdminService null");
                }
                return _adminAdminService;
            }
        }

        /// <summary>
        /// The typed accessors use as-casts: they return null when the stored service is of another
        /// type, and they throw through the base accessor when none is set.
        /// </summary>
        private Crm3WebService userService3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.userService as Crm3WebService; }
        }
        private Crm3WebService adminService3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.adminService as Crm3WebService; }
        }
        private Crm3WebService adminAdminService3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.adminAdminService as Crm3WebService; }
        }

        /// <summary>
        /// Metadata counterparts of the typed accessors above, with the same null and throw
        /// behaviour.
        /// </summary>
        private Crm3MetadataWebService userMetaService3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.userMetaService as Crm3MetadataWebService; }
        }
        private Crm3MetadataWebService adminMetaService3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.adminMetaService as Crm3MetadataWebService; }
        }

        /// <summary>
        /// Returns null if Util is not a CRMUtil3; the constructor assigns a CRMUtil3.
        /// </summary>
        protected CRMUtil3 Util3
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this.Util as CRMUtil3; }
        }

        #endregion Service

        /// <summary>
        /// The three URL overrides are plain field-backed properties with no validation.
        /// </summary>
        protected override string ServiceUrl
        {
            get { return this._url; }
            set { this._url = value; }
        }

        protected override string MetaDataServiceUrl
        {
            get { return this._urlMeta; }
            set { this._urlMeta = value; }
        }

        protected override string WebApplicationUrl
        {
            get { return this._urlWebApplication; }
            set { this._urlWebApplication = value; }
        }

        /// <summary>
        /// Computed once, while the cached value is an empty string, and then reused.
        /// </summary>
        public override string DownloadServerUrl
        {
            get
            {
                if (_DownloadServerUrl == string.Empty)
                {
                    string sCrmService = this.CrmServiceUrl.ToLower();
                    // The service URL is lower-cased first so the search matches any casing. The
                    // cached result is therefore lower case throughout.
                    int iPos = sCrmService.IndexOf(@"/mscrmservices");

                    // Keeps everything before the first /mscrmservices segment, which drops the
                    // service path and leaves scheme and server. If the segment is absent, IndexOf
                    // gives -1 and Substring throws ArgumentOutOfRangeException.
                    this._DownloadServerUrl = sCrmService.Substring(0, iPos);
                }
                return this._DownloadServerUrl;
            }
        }

        /// <summary>
        /// Gets the name of the SQL access group.
        /// </summary>
        /// <value>The name of the SQL access group.</value>
        public override string SqlAccessGroupName
        {
            // This and the following organization-derived properties read CurrentOrganization,
            // which is null until assigned, so an organization must be set first.
            get { return this.CurrentOrganization.sqlaccessgroupname; }
        }

        /// <summary>
        /// Gets the SQL access group id.
        /// </summary>
        /// <value>The SQL access group id.</value>
        public override System.Guid SqlAccessGroupId
        {
            // The .Value reads also need the matching organization field to be present on the
            // loaded record.
            get { return this.CurrentOrganization.sqlaccessgroupid.Value; }
        }


        public override string ReportingGroupName
        {
            get { return this.CurrentOrganization.reportinggroupname; }
        }

        public override System.Guid ReportingGroupID
        {
            get { return this.CurrentOrganization.reportinggroupid.Value; }
        }


        public override System.Guid UserGroupId
        {
            get { return this.CurrentOrganization.usergroupid.Value; }
        }


        /// <summary>
        /// Gets the currency symbol.
        /// </summary>
        /// <value>The currency symbol.</value>
        public override string CurrencySymbol
        {
            get { return this.CurrentOrganization.currencysymbol; }
        }


        /// <summary>
        /// Returns Guid.Empty on every call; nothing here reads a base currency from the
        /// organization.
        /// </summary>
        public override System.Guid BaseCurrencyId
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Gets the language code.
        /// </summary>
        /// <value>The language code.</value>
        public override int LanguageCode
        {
            get { return this.CurrentOrganization.languagecode.Value; }
        }

        /// <summary>
        /// Setting copies the organization's schema prefix, full-name convention, id and name into
        /// the base-class fields. The name is used for both OrganizationName and
        /// OrganizationFriendlyName.
        /// </summary>
        public CRM3Server.organization CurrentOrganization
        {
            get { return _CurrentOrganization; }
            set
            {
                // A null value is ignored, so once an organization is set it cannot be cleared
                // here and the copied fields keep their values.
                if (value == null)
                {
                    return;
                }

                _CurrentOrganization = value;

                this._SchemaNamePrefix = value.schemanameprefix;
                // Value and name come from the same full-name convention field: one is the numeric
                // code and the other its name.
                this._FullNameFormat = value.fullnameconventioncode.Value;
                this._FullNameFormatName = value.fullnameconventioncode.name;

                this.OrganizationId = value.organizationid.Value;
                this.OrganizationName = value.name;

                this.OrganizationFriendlyName = value.name;
            }
        }
    }
}
