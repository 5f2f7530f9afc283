/*
 * Keeps the credentials, connection settings and web service proxies that concrete authentication
 * classes work with, and resolves the current user and the admin user when they are first asked
 * for. Subclasses supply discovery, organization lookup and the two Init methods that fill the
 * protected proxy fields. The proxy getters here throw CRMWrapperException while their field is
 * still null, so initialization must run before any user lookup. User ids come from a WhoAmI
 * request on the user or admin-admin proxy and are cached in Guid fields. The matching
 * ADNDynSystemUser records are loaded through the wrapper and cached too, and lookup failures are
 * traced and rethrown as CRMWrapperException.
 */
namespace ZenreNo.CRMWrapper.Authentication
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ZenreNo.CRMWrapper.CRM4ADDisco;
    using ZenreNo.CRMWrapper.CRM4Server;
    using ZenreNo.Settings;
    using System.Web.Services.Protocols;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Net;

    /// <summary>
    /// Abstract base bound to one CrmWrapper4, the object that ADNDynSystemUser and the Util lookup
    /// receive for their server calls.
    /// </summary>
    public abstract class CrmAuthenticationBase {

        protected OrganizationDetail _Organization;
        protected CrmDiscoveryService _CrmDisco;
        public List<OrganizationDetail> _Organizations;
        /// <summary>
        /// Proxy fields start null and nothing in this class assigns them; the matching getters
        /// below throw while they are unset.
        /// </summary>
        protected CrmWebService _userService;
        protected CrmMetadataWebService _userMetaService;
        protected CrmWebService _adminService;
        protected CrmWebService _adminAdminService;
        protected CrmMetadataWebService _adminMetaService;

        /// <summary>
        /// Cached user records, where null means not loaded yet. A null _sysUser makes sysUser call
        /// GetUser, and a null _adminSysUser makes InitAdminUser load the record.
        /// </summary>
        protected ADNDynSystemUser _sysUser = null;
        protected ADNDynSystemUser _adminSysUser = null;
        protected CrmWrapper4 Wrapper;


        /// <summary>
        /// Field initializers copy the credential defaults from Config once per instance, before
        /// the constructor body runs. The virtual properties below can replace them for that
        /// instance only.
        /// </summary>
        protected string _CRMServiceAccount = Config.CRMServiceAccount;
        protected string _CRMServicePassword = Config.CRMServicePassword;
        protected string _CRMServiceDomain = Config.CRMServiceDomain;
        protected string _CRMServiceDefaultAccount = Config.CRMDefaultAccount;
        protected string _CRMServiceDefaultPassword = Config.CRMDefaultAccountPassword;
        protected string _CRMServiceDefaultDomain = Config.CRMDefaultAccountDomain;

        protected string _CRMPrivAccount = Config.CRMPrivAccount;
        protected string _CRMPrivPassword = Config.CRMPrivPassword;
        protected string _CRMPrivDomain = Config.CRMPrivDomain;
        protected string _ServiceUrl = string.Empty;
        protected string _MetaDataServiceUrl = string.Empty;
        /// <summary>
        /// Private and exposed only through the read-only onlineTicket property, so derived classes
        /// cannot assign it directly.
        /// </summary>
        string _onlineTicket = string.Empty;

        protected int _Port = 80;
        protected string _DiscoServerName = "localhost";
        protected string _WebApplicationUrl = string.Empty;

        protected string _OrganizationName = string.Empty;
        protected string _OrganizationFriendlyName = string.Empty;
        protected Guid _OrganizationId = Guid.Empty;

        /// <summary>
        /// Guid.Empty marks an id that has not been resolved yet; the userId and adminUserId
        /// getters then ask the server.
        /// </summary>
        protected Guid _userId = Guid.Empty;
        protected Guid _adminUserId = Guid.Empty;




        /// <summary>
        /// Only stores the wrapper. Proxies and users stay unset until the Init methods and the
        /// lazy getters run.
        /// </summary>
        public CrmAuthenticationBase(CrmWrapper4 wrp) {
            Wrapper = wrp;
        }


        /// <summary>
        /// Discovery, organization lookup, the credential check and the organization list are left
        /// entirely to subclasses.
        /// </summary>
        public abstract CrmDiscoveryService CrmDisco {
            get;
        }

        public abstract string UrlDisco {
            get;
        }
        public abstract bool FindOrganization(string orgName);

        public abstract bool IsUserOk4Crm(string domain, string login, string pwd);

        public abstract List<OrganizationDetail> Organizations {
            get;
        }




        /// <summary>
        /// Implementations are expected to populate the protected proxy fields, since every proxy
        /// getter below throws until its field is set. UsePreAuthenticate is passed through
        /// unchanged.
        /// </summary>
        public abstract void InitAdminService(bool UsePreAuthenticate);

        public abstract void InitServices(bool UsePreAuthenticate);

        /// <summary>
        /// These credential properties are plain virtual pass-throughs to the Config-seeded fields,
        /// so an override can change where credentials come from.
        /// </summary>
        public virtual string CRMServiceAccount {
            get {
                return this._CRMServiceAccount;
            }
            set {
                this._CRMServiceAccount = value;
            }
        }

        public virtual string CRMServicePassword {
            get {
                return this._CRMServicePassword;
            }
            set {
                this._CRMServicePassword = value;
            }
        }

        public virtual string CRMServiceDomain {
            get {
                return this._CRMServiceDomain;
            }
            set {
                this._CRMServiceDomain = value;
            }
        }

        public virtual string CRMServiceDefaultAccount {
            get {
                return this._CRMServiceDefaultAccount;
            }
            set {
                this._CRMServiceDefaultAccount = value;
            }
        }

        public virtual string CRMServiceDefaultPassword {
            get {
                return this._CRMServiceDefaultPassword;
            }
            set {
                this._CRMServiceDefaultPassword = value;
            }
        }

        public virtual string CRMServiceDefaultDomain {
            get {
                return this._CRMServiceDefaultDomain;
            }
            set {
                this._CRMServiceDefaultDomain = value;
            }
        }

        public virtual string CRMPrivAccount {
            get {
                return this._CRMPrivAccount;
            }
            set {
                this._CRMPrivAccount = value;
            }
        }

        public virtual string CRMPrivPassword {
            get {
                return this._CRMPrivPassword;
            }
            set {
                this._CRMPrivPassword = value;
            }
        }

        public virtual string CRMPrivDomain {
            get {
                return this._CRMPrivDomain;
            }
            set {
                this._CRMPrivDomain = value;
            }
        }



        public virtual string ServiceUrl {
            get {
                return this._ServiceUrl;
            }
            set {
                this._ServiceUrl = value;
            }
        }

        public virtual string MetaDataServiceUrl {
            get {
                return this._MetaDataServiceUrl;
            }
            set {
                this._MetaDataServiceUrl = value;
            }
        }

        public virtual string onlineTicket {
            get {
                return this._onlineTicket;
            }
        }

        public virtual OrganizationDetail Organization {
            get {
                return this._Organization;
            }
            set {
                this._Organization = value;
            }
        } 

        public virtual int Port {
            get {
                return _Port;
            }
            set {
                // Non-positive values are ignored. For example, setting Port to 0 or -1 keeps the
                // previous value, which is initially 80.
                if (value > 0) {
                    _Port = value;
                }
            }
        }

        public virtual string DiscoServerName {
            get {
                return _DiscoServerName;
            }
            set {
                // Only string.Empty is rejected, so the "localhost" default survives an empty
                // assignment. A null value passes the check and is stored.
                if (value != string.Empty) {
                    _DiscoServerName = value;
                }
            }
        }

        public virtual string WebApplicationUrl {
            get {
                return _WebApplicationUrl;
            }
            set {
                _WebApplicationUrl = value;
            }
        }


        public virtual string OrganizationName {
            get {
                return _OrganizationName;
            }
            set {
                _OrganizationName = value;
            }
        }

        public virtual string OrganizationFriendlyName {
            get {
                return _OrganizationFriendlyName;
            }
            set {
                _OrganizationFriendlyName = value;
            }
        }


        public Guid OrganizationId {
            get {
                return _OrganizationId;
            }
            set {
                _OrganizationId = value;
            }
        }

        /// <summary>
        /// The base version returns null and never touches OkDownload, so only an override can
        /// produce bytes or report success.
        /// </summary>
        public virtual byte[] DownLoadFile(string url, ref Boolean OkDownload) {
            return null;
        }

        /// <summary>
        /// Uses an as-cast. A proxy that is set but is not a Crm4WebService gives null here, while
        /// an unset proxy throws inside the userService getter.
        /// </summary>
        public Crm4WebService userService4 {
            get {
                return userService as Crm4WebService;
            }
        }

        public Crm4WebService adminService4 {

            get {
                return adminService as Crm4WebService;
            }
        }

        public Crm4WebService adminAdminService4 {

            get {
                return adminAdminService as Crm4WebService;
            }
        }

        public virtual CrmWebService userService {
            get {
                // Failing with a named CRMWrapperException makes a missing initialization show up
                // at the first use. Otherwise it would surface later as a NullReferenceException.
                if (this._userService == null) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine("[E]CRMWrapperBase _userService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("-userService null");
                }
                return this._userService;
            }
        }


        public virtual CrmMetadataWebService userMetaService {
            get {
                if (this._userMetaService == null) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine("[E]CRMWrapperBase _userMetaService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_userMetaService null");
                }
                return this._userMetaService;
            }
        }

        public virtual CrmWebService adminService {
            get {
                if (this._adminService == null) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine("[E]CRMWrapperBase _adminService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminService null");
                }
                return this._adminService;
            }
        }


        public virtual CrmWebService adminAdminService {
            get {
                if (this._adminAdminService == null) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine("[E]CRMWrapperBase _adminAdminService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminAdminService null");
                }
                return this._adminAdminService;
            }
        }

        public CrmMetadataWebService adminMetaService {
            get {
                if (this._adminMetaService == null) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine("[E]CRMWrapperBase _adminMetaService null", CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("_adminMetaService null");
                }
                return this._adminMetaService;
            }
        }

        /// <summary>
        /// Resolved lazily: while the id is Empty, the getter sends a WhoAmIRequest through
        /// userService4 and caches the returned UserId. Only the first successful read costs a
        /// round trip, and a failed read leaves the id Empty so the next read tries again.
        /// </summary>
        public virtual Guid userId {
            get {
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase userId BEG _userId Empty: '{0}'", _userId == Guid.Empty), CRMTraceSwitch.Sw.Info);
                }
                if (this._userId == Guid.Empty) {
                    try {
                        WhoAmIRequest WhoAmIRequest = new WhoAmIRequest();
                        if (CRMTraceSwitch.Sw.TraceVerbose) {
                            // Used only for tracing. NetworkCredential exposes a user name to log,
                            // and any other credential type logs a fixed line. Reading Credentials
                            // here also hits the proxy getter early.
                            if (userService4.Credentials is NetworkCredential) {
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase userId NetworkCredentialsUserName: '{0}'", ((NetworkCredential)userService4.Credentials).UserName), CRMTraceSwitch.Sw.Info);
                            } else {
                                Trace.WriteLine("[V]CrmAuthenticationBase userId UserName empty.", CRMTraceSwitch.Sw.Info);
                            }
                        }
                        WhoAmIResponse resp = (WhoAmIResponse)userService4.ExecuteRaw(WhoAmIRequest);
                        this._userId = resp.UserId;
                        if (CRMTraceSwitch.Sw.TraceVerbose) {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase userId GET END WhoAmI Ok _userId: '{0}'", _userId), CRMTraceSwitch.Sw.Info);
 
                        }
                    } catch (SoapException se) {
                        string exs = string.Format("[E]CrmAuthenticationBase userId GET ex: {0}-{1}", se, se.Detail.InnerText);
                        if (CRMTraceSwitch.Sw.TraceError) {
                            Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException(exs, se);
                    } catch (CRMWrapperException) {
                        throw;
                    } catch (Exception e) {
                        string exs = string.Format("[E]CrmAuthenticationBase userId GET ex: {0}", e);
                        if (CRMTraceSwitch.Sw.TraceError) {
                             Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException(exs, e);
                    }
                }
                return this._userId;
            }
            // Presetting the id skips the WhoAmI call. Setting it back to Guid.Empty makes the
            // next read query the server again.
            set {
                _userId = value;
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase userId SET: {0}", _userId), CRMTraceSwitch.Sw.Info);
                }
            }
        }


       
        /// <summary>
        /// Reading sysUser loads the record on first access through GetUser, which throws instead
        /// of returning null when loading fails.
        /// </summary>
        public ADNDynSystemUser sysUser {
            get {
                if (_sysUser == null) {
                    GetUser();
                }
                return this._sysUser;
            }
            set {
                this._sysUser = value;
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase sysUser set fullname: {0}", _sysUser.fullname), CRMTraceSwitch.Sw.Info);
                }
            }
        }
        /// <summary>
        /// I dati riguardati l'utente collegato vengono establiti in base all'id.
        /// 
        /// </summary>
        /// <returns></returns>
        public ADNDynSystemUser GetUser() {
            // Returns the cached record when there is one. Otherwise it builds an ADNDynSystemUser
            // from userId, which may send WhoAmI first, and calls adminRetrieve. On true the
            // record is cached; on false control leaves the try and the method throws, so callers
            // never receive null.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUser BEG _sysUser != null: {0}", _sysUser != null), CRMTraceSwitch.Sw.Info);
            }
            if (_sysUser != null) {
                return _sysUser;
            }
            ADNDynSystemUser t;
            try {
                t = new ADNDynSystemUser(Wrapper, userId);
                if (t.adminRetrieve()) {
                    // The value is assigned through the property rather than the field, so the
                    // setter's verbose trace of fullname also runs.
                    sysUser = t;
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUser END domainname: {0}, fullname: {1}", _sysUser.domainname, _sysUser.fullname), CRMTraceSwitch.Sw.Info);
                    }
                    return _sysUser;
                }
            } catch (SoapException se) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUser ex: {0}-{1}", se, se.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, se);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception e) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUser ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, e);
            }
            // Reached only when adminRetrieve returned false without throwing.
            if (CRMTraceSwitch.Sw.TraceError) {
                Trace.WriteLine("[E]CrmAuthenticationBase GetUser failed.", CRMTraceSwitch.Sw.Info);
            }
            throw new CRMWrapperException("[E]CrmAuthenticationBase GetUser failed.");
        }
        /// <summary>
        /// Reads only the cached field and never triggers a load. It returns an empty string until
        /// sysUser or GetUser has loaded the user.
        /// </summary>
        public string userName {
            get {
                if (this._sysUser != null) {
                    return _sysUser.domainname;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks up an arbitrary user by id without touching the _sysUser cache. Each call creates
        /// a new object and makes a new retrieve request.
        /// </summary>
        public ADNDynSystemUser GetUserById2(Guid uId) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUserById2 BEG UserId : {0}", uId), CRMTraceSwitch.Sw.Info);
            }
            ADNDynSystemUser su = null;

            try {
                su = new ADNDynSystemUser(Wrapper, uId);
 
                su.adminRetrieve();
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUserById2 UserId : {0} - {1}", uId, su.domainname), CRMTraceSwitch.Sw.Info);
                }
   



            }  catch (SoapException se) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUserById2 ex: {0}-{1}", se, se.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, se);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception e) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUserById2 ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, e);
            }

            
            return su;
        }
  


        /// <summary>
        /// Delegates the search to Wrapper.Util.FindSystemUserByDomainName, passing true as its
        /// second argument. A user that is not found is not an error here: the method traces and
        /// returns null, while exceptions are wrapped as in the other lookups.
        /// </summary>
        public virtual ADNDynSystemUser GetUserByDomainName2(string name) {
            ADNDynSystemUser su = null;
            try {
                    su = Wrapper.Util.FindSystemUserByDomainName(name, true);
                    if (su != null) {
                        if (CRMTraceSwitch.Sw.TraceVerbose) {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUserByDomainName2 name: {0}, currentUser.domainname: '{1}'", name, su.domainname), CRMTraceSwitch.Sw.Info);
                        }
                        return su;
                    }
            } catch (SoapException se) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUserByDomainName2  ex: {0}-{1}", se, se.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, se);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception e) {
                string exs = string.Format("[E]CrmAuthenticationBase GetUserByDomainName2 ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, e);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase GetUserByDomainName2 DomainName: {0}, currentUser null.",name), CRMTraceSwitch.Sw.Info);
            }
            return null;
        }



        /// <summary>
        /// Returns the cached admin record, or resolves the admin id and loads it. When
        /// adminRetrieve returns false, _adminSysUser stays null and null is returned, whereas
        /// GetUser throws in that case.
        /// </summary>
        public ADNDynSystemUser InitAdminUser() {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase InitAdminUser BEG _adminSysUser != null : {0}", _adminSysUser != null), CRMTraceSwitch.Sw.Info);
            }
            if (_adminSysUser != null) {
                return _adminSysUser;
            }

            // With verbose tracing on, evaluating adminUserId for this message already resolves an
            // Empty id. Through the nested InitAdminUser call it may also load the admin user
            // before the try block runs.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase InitAdminUser _adminUserId: {0}", adminUserId), CRMTraceSwitch.Sw.Info);
            }
            try {
                // Reads the property so the id is resolved when still Empty. That getter may load
                // the admin user itself, and then it is returned as is.
                Guid id = adminUserId;
                if (_adminSysUser != null) {
                    return _adminSysUser;
                }
                // A fresh object is built from the resolved id. It is cached only if adminRetrieve
                // reports success, so a false result leaves the next call to try again.
                ADNDynSystemUser su = new ADNDynSystemUser(Wrapper, id);
                if( su.adminRetrieve()) {
                    _adminSysUser = su;
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase InitAdminUser retrieved from Crm _adminSysUser.domainname: {0}", _adminSysUser.domainname), CRMTraceSwitch.Sw.Info);
                    }
                }

            } catch (SoapException se) {
                string exs = string.Format("[E]CrmAuthenticationBase InitAdminUser ex: {0}-{1}", se, se.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception e) {
                string exs = string.Format("[E]CrmAuthenticationBase InitAdminUser ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(exs, e);
            }
            return _adminSysUser;
        }


        /// <summary>
        /// Read-only and resolved lazily: while the id is Empty, the getter sends WhoAmI through
        /// adminAdminService4, caches the id and then loads the admin record. Trace of a first
        /// read: WhoAmI, then _adminUserId is set, then InitAdminUser runs, its read of adminUserId
        /// returns the cached id, and the record is loaded before control comes back here.
        /// </summary>
        public virtual Guid adminUserId {
            get {
                if (_adminUserId == Guid.Empty) {
                    try {
                        WhoAmIRequest WhoAmIRequest = new WhoAmIRequest();

                        WhoAmIResponse resp = (WhoAmIResponse)adminAdminService4.ExecuteRaw(WhoAmIRequest);
                        // The id must be stored before InitAdminUser runs. That method reads
                        // adminUserId again, and an Empty field at that point would send a second
                        // WhoAmI and call back into InitAdminUser.
                        this._adminUserId = resp.UserId;
                        // If loading fails here, the exception leaves through the catches below,
                        // but _adminUserId is already stored. Later reads therefore skip WhoAmI
                        // and return that id.
                        InitAdminUser();
 
                        if (CRMTraceSwitch.Sw.TraceVerbose) {
                            // adminUserName is empty in this trace when InitAdminUser could not
                            // retrieve the record.
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmAuthenticationBase adminUserId.get WhoAmI AdminUserName : {0}, _adminUserId : '{1}'", adminUserName, _adminUserId), CRMTraceSwitch.Sw.Info);
                        }
                    } catch (SoapException se) {
                        string exs = string.Format("[E]CrmAuthenticationBase adminUserId.get ex: {0}-{1}", se, se.Detail.InnerText);
                        if (CRMTraceSwitch.Sw.TraceError) {
                            Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException(exs, se);
                    } catch (CRMWrapperException) {
                        throw;
                    } catch (Exception e) {
                        string exs = string.Format("[E]CrmAuthenticationBase adminUserId ex: {0}", e);
                        if (CRMTraceSwitch.Sw.TraceError) {
                            Trace.WriteLine(exs, CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException(exs, e);
                    }
                }
                return _adminUserId;
            }
        }




        /// <summary>
        /// Like userName, this reads only the cached admin record and never starts a lookup, so it
        /// is empty until InitAdminUser or adminUserId has loaded it.
        /// </summary>
        public string adminUserName {
            get {
                if (_adminSysUser != null) {
                    return _adminSysUser.domainname;
                }
                return string.Empty;
            }
        }







    }
}
