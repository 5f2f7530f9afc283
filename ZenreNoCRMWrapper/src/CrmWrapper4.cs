/*
 * Adapts the shared CRM wrapper base to CRM 4 servers by forwarding nearly every service,
 * credential and identity member to one authentication provider object, chosen through
 * AuthenticationType. The provider must exist before any forwarding member is touched, because
 * AuthenticationProvider throws while it is null. The constructor sets the discovery server and
 * port on that provider, looks up the organization, creates a CRMUtil4, initializes the admin
 * services and then raises a Constructed event. ReadCurrentOrganization loads the organization
 * record, caching it by organization id and server version, and feeds settings such as
 * LanguageCode and BaseCurrencyId. Raw execute helpers turn SOAP faults into wrapper exceptions,
 * mapping error code 0x80040217 to CRMNotFoundException.
 */
using System;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Collections.Generic;
using ZenreNo.Settings;
using ZenreNo.Security;
using ZenreNo.CRMWrapper.CRM4ADDisco;
using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.CRMWrapper.Authentication;

namespace ZenreNo.CRMWrapper {
	/// <summary>
	///  Represents the root class to access CRM Server versions 4
	/// </summary>
	public partial class CrmWrapper4
		: CRMWrapperBase {

		/// <summary>
		/// Holds the organization record loaded by ReadCurrentOrganization; assign it through
		/// CurrentOrganization so the base-class prefix and full-name fields stay in step with it.
		/// </summary>
		protected organization _CurrentOrganization;
		/// <summary>
		/// Created at most once, by the AuthenticationType setter; every forwarding member in this
		/// class reads it through AuthenticationProvider, which throws while this field is null.
		/// </summary>
		public CrmAuthenticationBase _AuthenticationProvider;

		/// <summary>
		/// Each read goes to the provider, so these return whatever the provider holds after
		/// InitServices or InitAdminService has run on it.
		/// </summary>
		protected override CrmWebService userService {
			get {
				return AuthenticationProvider.userService;
			}
		}

		protected override CrmWebService adminService {
			get {
				return AuthenticationProvider.adminService;
			}
		}

		protected override CrmWebService adminAdminService {
			get {
				return AuthenticationProvider.adminAdminService;
			}
		}

		public override CrmMetadataWebService userMetaService {
			get {
				return AuthenticationProvider.userMetaService;
			}
		}

		public override CrmMetadataWebService adminMetaService {
			get {
				return AuthenticationProvider.adminMetaService;
			}
		}

		/// <summary>
		/// Typed CRM 4 services used for ExecuteRaw calls; like the properties above, they are read
		/// fresh from the provider on every access.
		/// </summary>
		private Crm4WebService userService4 { 
			get {
				return AuthenticationProvider.userService4;
			}
		}

		private Crm4WebService adminService4 {
			get {
				return AuthenticationProvider.adminService4;
			}
		}

		private Crm4WebService adminAdminService4 {
			get {
				return AuthenticationProvider.adminAdminService4;
			}
		}

		/// <summary>
		/// Obtained with an "as" cast, so the result is null rather than an exception when the
		/// provider's metadata service is not a Crm4MetadataWebService.
		/// </summary>
		private Crm4MetadataWebService userMetaService4 { 
			get {
				return userMetaService as Crm4MetadataWebService;
			}
		}

		private Crm4MetadataWebService adminMetaService4 {
			get {
				return adminMetaService as Crm4MetadataWebService;
			}
		}

		/// <summary>
		/// Null unless Util holds a CRMUtil4; the constructor assigns one before admin
		/// initialization.
		/// </summary>
		protected CRMUtil4 Util4 {
			get {
				return Util as CRMUtil4;
			}
		}

		/// <summary>
		/// Download Url Base
		/// </summary>
		public override string DownloadServerUrl {
			get {
				if (_DownloadServerUrl == string.Empty) {
					string lwr = CrmServiceUrl.ToLower();
					int ix = lwr.IndexOf("/mscrmservices");
					_DownloadServerUrl = string.Format("{0}/{1}", lwr.Substring(0, ix),
						 this.OrganizationName);
				}
				return _DownloadServerUrl;
			}
		}

		/// <summary>
		/// Downloads File from given Path relative to Url
		/// </summary>
		/// <param name="url">Filename relative to path.</param>
		/// <returns>byte array with the file.</returns>
		public override byte[] DownLoadFile(string url, ref bool OkDownload) {
			// The ref flag goes through a local copy, and the provider's result is written back
			// only when the provider call returns normally.
			bool OkDnLd = OkDownload;
			byte[] tmp = AuthenticationProvider.DownLoadFile(url, ref OkDnLd);
			OkDownload = OkDnLd;
			return tmp;
		}

		/// <summary>
		/// sqlaccessgroupname from CRM
		/// </summary>
		public override string SqlAccessGroupName {
			get {
				// This and the following organization-derived properties need CurrentOrganization
				// to be loaded first; while it is null, each read throws a NullReferenceException.
				return CurrentOrganization.sqlaccessgroupname;
			}
		}

		/// <summary>
		/// sqlaccessgroupid from CRM
		/// </summary>
		public override Guid SqlAccessGroupId {
			get {
				// Unwraps the CRM value with .Value; the same pattern holds for the other Guid and
				// int settings below.
				return CurrentOrganization.sqlaccessgroupid.Value;
			}
		}

		/// <summary>
		/// reportinggroupname from CRM
		/// </summary>
		public override string ReportingGroupName {
			get {
				return CurrentOrganization.reportinggroupname;
			}
		}

		/// <summary>
		/// reportinggroupid from CRM
		/// </summary>
		public override Guid ReportingGroupID {
			get {
				return CurrentOrganization.reportinggroupid.Value;
			}
		}

		/// <summary>
		/// usergroupid from CRM
		/// </summary>
		public override Guid UserGroupId {
			get {
				return CurrentOrganization.usergroupid.Value;
			}
		}

		public override int LanguageCode {
			get {
				return CurrentOrganization.languagecode.Value;
			}
		}

		public override string CurrencySymbol {
			get {
				return CurrentOrganization.currencysymbol;
			}
		}

		public override Guid BaseCurrencyId {
			get {
				return CurrentOrganization.basecurrencyid.Value;
			}
		}

		public ZenreNo.CRMWrapper.CRM4Server.organization CurrentOrganization {
			get {
				return _CurrentOrganization;
			}
			// Assigning null is ignored and keeps the previous organization and derived fields.
			// Otherwise the schema prefix and full-name convention (code and name) are copied into
			// base-class fields, so fullnameconventioncode must be non-null.
			set {
				if (value == null) {
					return;
				}
				_CurrentOrganization = value;
				_SchemaNamePrefix = value.schemanameprefix;
				_FullNameFormat = value.fullnameconventioncode.Value;
				_FullNameFormatName = value.fullnameconventioncode.name;
			}
		}

		public override TELVELORAuthenticationType AuthenticationType {
			// Maps the provider's runtime type back to the enum; any provider that is neither AD
			// nor SPLA is reported as Online.
			get {
				if (this._AuthenticationProvider == null) {
					throw new Exception("Authentication Provider not set");
				}
				if (this._AuthenticationProvider is ZenreNo.CRMWrapper.Authentication.AD) {
					return TELVELORAuthenticationType.AD;
				}
				if (this._AuthenticationProvider is ZenreNo.CRMWrapper.Authentication.SPLA) {
					return TELVELORAuthenticationType.SPLA;
				}
				return TELVELORAuthenticationType.Online;
			}
			// Creates the provider only when none exists. Later assignments are silently ignored,
			// so the authentication type cannot be switched on an existing instance; an enum value
			// outside the three cases leaves the provider null.
			set {
				if (this._AuthenticationProvider == null) {
					switch (value) {
						case TELVELORAuthenticationType.AD:
							this._AuthenticationProvider = new ZenreNo.CRMWrapper.Authentication.AD(this);
							break;
						case TELVELORAuthenticationType.SPLA:
							this._AuthenticationProvider = new ZenreNo.CRMWrapper.Authentication.SPLA(this);
							break;
						case TELVELORAuthenticationType.Online:
							_AuthenticationProvider = new ZenreNo.CRMWrapper.Authentication.Online(this); 
							break;
					}
				}
			}
		}

		/// <summary>
		/// The single gate used by all forwarding members: it throws instead of returning null.
		/// </summary>
		public CrmAuthenticationBase AuthenticationProvider {
			get {
				if (this._AuthenticationProvider == null) {
					throw new Exception("Authentication Provider not set");
				}
				return this._AuthenticationProvider;
			}
		}

		/// <summary>
		/// The credential and URL properties below store nothing here; they read and write the
		/// provider, so setting them before a provider exists throws.
		/// </summary>
		protected override string CRMServiceAccount {
			get {
				return AuthenticationProvider.CRMServiceAccount;
			}
			set {
				AuthenticationProvider.CRMServiceAccount = value;
			}
		}

		protected override string CRMServicePassword {
			get {
				return AuthenticationProvider.CRMServicePassword;
			}
			set {
				AuthenticationProvider.CRMServicePassword = value;
			}
		}

		protected override string CRMServiceDomain {
			get {
				return AuthenticationProvider.CRMServiceDomain;
			}
			set {
				AuthenticationProvider.CRMServiceDomain = value;
			}
		}

		protected override string CRMServiceDefaultAccount {
			get {
				return AuthenticationProvider.CRMServiceDefaultAccount;
			}
			set {
				AuthenticationProvider.CRMServiceDefaultAccount = value;
			}
		}

		protected override string CRMServiceDefaultPassword {
			get {
				return AuthenticationProvider.CRMServiceDefaultPassword;
			}
			set {
				AuthenticationProvider.CRMServiceDefaultPassword = value;
			}
		}

		protected override string CRMServiceDefaultDomain {
			get {
				return AuthenticationProvider.CRMServiceDefaultDomain;
			}
			set {
				AuthenticationProvider.CRMServiceDefaultDomain = value;
			}
		}

		protected override string CRMPrivAccount {
			get {
				return AuthenticationProvider.CRMPrivAccount;
			}
			set {
				AuthenticationProvider.CRMPrivAccount = value;
			}
		}

		protected override string CRMPrivPassword {
			get {
				return AuthenticationProvider.CRMPrivPassword;
			}
			set {
				AuthenticationProvider.CRMPrivPassword = value;
			}
		}

		protected override string CRMPrivDomain {
			get {
				return AuthenticationProvider.CRMPrivDomain;
			}
			set {
				AuthenticationProvider.CRMPrivDomain = value;
			}
		}

		protected override string ServiceUrl {
			get {
				return AuthenticationProvider.ServiceUrl;
			}
			set {
				AuthenticationProvider.ServiceUrl = value;
			}
		}

		protected override string MetaDataServiceUrl {
			get {
				return AuthenticationProvider.MetaDataServiceUrl;
			}
			set {
				AuthenticationProvider.MetaDataServiceUrl = value;
			}
		}

		public OrganizationDetail Organization {
			get {
				return AuthenticationProvider.Organization;
			}
		}

		/// <summary>
		/// Values of zero or less are ignored and leave the provider's current port in place.
		/// </summary>
		public int Port {
			get {
				return AuthenticationProvider.Port;
			}
			set {
				if (value > 0) {
					AuthenticationProvider.Port = value;
				}
			}
		}

		public string DiscoServerName {
			get {
				return AuthenticationProvider.DiscoServerName;
			}
			set {
				AuthenticationProvider.DiscoServerName = value;
			}
		}

		protected override string WebApplicationUrl {
			get {
				return AuthenticationProvider.WebApplicationUrl;
			}
			set {
				AuthenticationProvider.WebApplicationUrl = value;
			}
		}

		public override string OrganizationName {
			get {
				return AuthenticationProvider.OrganizationName;
			}
			set { 
				AuthenticationProvider.OrganizationName = value;
			}
		}

		public override string OrganizationFriendlyName {
			get {
				return AuthenticationProvider.OrganizationFriendlyName;
			}
			set {
				AuthenticationProvider.OrganizationFriendlyName = value;
			}
		}

		public override Guid OrganizationId {
			get {
				return AuthenticationProvider.OrganizationId; 
			}
			set {
				AuthenticationProvider.OrganizationId = value;
			}
		}

		/// <summary>
		/// Sends a RetrieveVersion request through the admin-admin service on every read; nothing
		/// is cached, so each access is a server round trip.
		/// </summary>
		public override string CrmVersion {
			get {
				// prepare the request
				RetrieveVersionRequest retrieveVersionRequest = new RetrieveVersionRequest();
				RetrieveVersionResponse response = null;

				// execute the request
				try {
					response = (RetrieveVersionResponse)adminAdminService4.ExecuteRaw(retrieveVersionRequest);
				} catch (SoapException sex) {
					// The fault's detail text is added to the message, so the thrown wrapper
					// exception carries the server-side reason as well as the SOAP exception.
					string msge = string.Format("[E]CRMWrapper4 CrmVersion GET sex: {0}-{1}",
						 sex, sex.Detail.InnerText);
					throw new CRMWrapperException(msge, sex);
				} catch (Exception ex) {
					string msg = string.Format("[E]CRMWrapper4 CrmVersion GET ex: {0}", ex);
					if (CRMTraceSwitch.Sw.TraceError)
						Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
					throw new CRMWrapperException(msg, ex);
				}
				//return the version
				return response.Version.ToString();
			}
		}

		/// <summary>
		/// Find the Organization on the Disco
		/// </summary>
		/// <param name="orgName">Organization</param>
		/// <returns>found the Organization or not</returns>
		public bool FindOrganization(string orgName) {
			// Only traces the requested name; the lookup and its result come entirely from the
			// provider.
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 FindOrganization BEG orgName: {0}.",
					 orgName), CRMTraceSwitch.Sw.Info);
			return AuthenticationProvider.FindOrganization(orgName);
		}

		public List<OrganizationDetail> Organizations {
			get {
				return AuthenticationProvider.Organizations;
			}
		}

		/// <summary>
		/// Loads the current organization, trying the shared cache first. The key combines the
		/// organization id and CrmVersion, with spaces and commas changed to underscores. For
		/// example, id 1f…e2 and version "4.0.7333.3" give
		/// "CRM_CurrentOganization_1f…e2_4.0.7333.3". Because CrmVersion queries the server, even a
		/// cache hit costs one request. On a miss the organization entity is retrieved and stored
		/// with InsertLong.
		/// </summary>
		protected override void ReadCurrentOrganization() {
			try {
				string cacheKey = string.Format("CRM_CurrentOganization_{0}_{1}",
					 Organization.OrganizationId, CrmVersion).Replace(' ', '_').Replace(',', '_');
				if (Cache.CurrentCache.Exists(cacheKey)) {
					// Goes through the CurrentOrganization setter so the prefix and name-format
					// fields are refreshed from the cached record as well.
					CurrentOrganization = (organization)Cache.CurrentCache.Get(cacheKey);
					if (CRMTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
							 "[V]CRMWrapper4 ReadCurrentOrganization found in cache CurrentOrganization: {0}, languagecode: {1}",
							 _CurrentOrganization.name, _CurrentOrganization.languagecode.Value), CRMTraceSwitch.Sw.Info);
					}
					return;
				}
				if (CRMTraceSwitch.Sw.TraceVerbose) {
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[V]CRMWrapper4 ReadCurrentOrganization CurrentOrganizationId: {0}",
						 Organization.OrganizationId), CRMTraceSwitch.Sw.Info);
				}
				TargetRetrieveOrganization target = new TargetRetrieveOrganization();
				target.EntityId = Organization.OrganizationId;
				ZenreNo.CRMWrapper.CRM4Server.RetrieveRequest request = new ZenreNo.CRMWrapper.CRM4Server.RetrieveRequest();
				// AllColumns fills every attribute the derived properties read, such as the group
				// ids, currency and language code.
				request.ColumnSet = new AllColumns();
				request.Target = target;
				// A non-dynamic response returns the typed organization class, which the cast
				// below requires.
				request.ReturnDynamicEntities = false;
				RetrieveResponse response = (RetrieveResponse)adminAdminService4.ExecuteRaw(request);
				if (response != null && response.BusinessEntity != null) {
					CurrentOrganization = (organization)response.BusinessEntity;
					Cache.CurrentCache.InsertLong(cacheKey, CurrentOrganization);
					if (CRMTraceSwitch.Sw.TraceVerbose) {
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
							 "[V]CRMWrapper4 ReadCurrentOrganization _CurrentOrganization: {0}, languagecode: {1}",
							 _CurrentOrganization.name, _CurrentOrganization.languagecode.Value), CRMTraceSwitch.Sw.Info);
					}
					return;
				}
			} catch (SoapException sex) {
				string msge = string.Format("[E]CRMWrapper4 ReadCurrentOrganization ex: {0}-{1}",
					 sex, sex.Detail.InnerText);
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msge, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msge, sex);
			} catch (CRMWrapperException) {
				throw;
			} catch (Exception ex) {
				string msg = string.Format("[E]CRMWrapper4 ReadCurrentOrganization ex: {0}", ex);
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
			// Reached only when the retrieve returned no response or no entity; that case is
			// treated as a failure rather than leaving the organization unset.
			if (CRMTraceSwitch.Sw.TraceError)
				Trace.WriteLine("[E]CRMWrapper4  ReadCurrentOrganization failed throwing Exception",
					 CRMTraceSwitch.Sw.Info);
			throw new CRMWrapperException("[E]CRMWrapper4  ReadCurrentOrganization failed throwing Exception");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CrmWrapper4(string organization, string wdiscoServerName,
			 int wport, TELVELORAuthenticationType authTp,
			 string CRMServiceAccount, string CRMServicePassword, string CRMServiceDomain,
			 string CRMDefaultAccount, string CRMDefaultAccountPwd, string CRMDefaultAccountDn,
			 string CRMPrivAccount, string CRMPrivPassword, string CRMPrivDomain, bool UsePreAuthenticate)
			: base(CRMServiceAccount, CRMServicePassword, CRMServiceDomain,
			CRMDefaultAccount, CRMDefaultAccountPwd, CRMDefaultAccountDn,
			 CRMPrivAccount, CRMPrivPassword, CRMPrivDomain, authTp) {

			// Order matters: the discovery server and port are set on the provider before the
			// organization lookup. A missing organization aborts construction. Util is assigned
			// before the admin services are initialized, and the Constructed event fires only
			// after all of this succeeds.
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 Ctor BEG Organization: {0}, DiscoServer: {1}, Port: {2}, auth.Type: {3}",
					 organization, wdiscoServerName, wport, authTp), CRMTraceSwitch.Sw.Info);
			DiscoServerName = wdiscoServerName;
			Port = wport;
			// FindOrganization returning false becomes a CRMWrapperException naming the
			// organization, server and port.
			if (!FindOrganization(organization)) {
				string msg = string.Format("[E]CRMWrapper4 Organization: [{0}] not found on Server: [{1}] Port: [{2}]",
					 organization, wdiscoServerName, wport);
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg);
			}
			Util = new CRMUtil4(this);
			// Only the admin services are initialized here; user services need a separate
			// InitServices call.
			InitAdminService(UsePreAuthenticate);
			CrmWrapperEventArgs evntA = new CrmWrapperEventArgs(this, wrapperEventType.Constructed);
			OnCrmWrapperEvent(evntA);
		}

		public override string userName {
			get {
				return AuthenticationProvider.userName;
			}
		}

		/// <summary>
		/// Read from the provider's system user record, so that record must already be set.
		/// </summary>
		public override Guid businessUnitId {
			get {
				return sysUser.businessunitid;
			}
		}

		private ADNDynSystemUser sysUser {
			get {
				return AuthenticationProvider.sysUser;
			}
			set {
				// The trace reads sysUser.fullname after the assignment, so assigning null throws
				// here when verbose tracing is on.
				AuthenticationProvider.sysUser = value;
				if (CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[V]CRMWrapper4 sysUser set fullname: {0}", sysUser.fullname), CRMTraceSwitch.Sw.Info);
			}
		}

		public override Guid userId {
			get {
				return AuthenticationProvider.userId;
			}
			set {
				AuthenticationProvider.userId = value;
				if (CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[V]CRMWrapper4 userId SET: {0}", value), CRMTraceSwitch.Sw.Info);
			}
		}

		public override string adminUserName {
			get {
				return AuthenticationProvider.adminUserName;
			}
		}

		protected ADNDynSystemUser InitAdminUser() {
			return AuthenticationProvider.InitAdminUser();
		}

		public override Guid adminUserId {
			get {
				return AuthenticationProvider.adminUserId;
			}
		}

		public override bool IsUserOk4Crm(string domain, string login, string pwd) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]CRMWrapper4 IsUserOk4Crm BEG.",
					 CRMTraceSwitch.Sw.Info);
			bool ret = AuthenticationProvider.IsUserOk4Crm(domain, login, pwd);
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 IsUserOk4Crm END: {0}", ret), CRMTraceSwitch.Sw.Info);
			return ret;
		}

		/// <summary>
		/// The initialized flag is set only after the provider returns; if the provider throws, the
		/// flag keeps its earlier value.
		/// </summary>
		protected override void InitAdminService(bool UsePreAuthenticate) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]CRMWrapper4 InitAdminService BEG.",
					 CRMTraceSwitch.Sw.Info);
			this.AuthenticationProvider.InitAdminService(UsePreAuthenticate);
			_isAdminInitialized = true;
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]CRMWrapper4 InitAdminService END Ok",
					 CRMTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Same pattern as InitAdminService, but for the user-level services and _isInitialized.
		/// </summary>
		protected override void InitServices(bool UsePreAuthenticate) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]CRMWrapper4 InitServices BEG.",
					 CRMTraceSwitch.Sw.Info);
			this.AuthenticationProvider.InitServices(UsePreAuthenticate);
			_isInitialized = true;
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]CRMWrapper4 InitServices END Ok",
					 CRMTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// target.Content must be a CRM 4 TargetCompound, or the cast throws InvalidCastException.
		/// The false argument selects the user path, while the admin variants pass true.
		/// </summary>
		public override Guid userCreateCompound(InternalTargetCompound target) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 userCreateCompound TargetCompound Type: {0}",
					 target), CRMTraceSwitch.Sw.Info);
			CompoundCreateRequest request = new CompoundCreateRequest();
			request.Target = (TargetCompound)target.Content;
			CompoundCreateResponse response = (CompoundCreateResponse)CreateRaw(request, false);
			return response.Id;
		}

		public override Guid userCreateCompound(DynEntity entity, List<DynEntity> childs) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 userCreateCompound TargetCompound entity: {0}",
					 entity.SchemaName), CRMTraceSwitch.Sw.Info);
			CompoundCreateRequest request = new CompoundCreateRequest();
			// Builds the compound target from the parent entity and its children instead of taking
			// a prebuilt one.
			request.Target = MakeTargetCompoundDynamicRaw(entity, childs);
			CompoundCreateResponse response = (CompoundCreateResponse)CreateRaw(request, false);
			return response.Id;
		}

		public override Guid adminCreateCompound(InternalTargetCompound target) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 adminCreateCompound TargetCompound Type: {0}",
					 target), CRMTraceSwitch.Sw.Info);
			CompoundCreateRequest request = new CompoundCreateRequest();
			request.Target = (TargetCompound)target.Content;
			CompoundCreateResponse response = (CompoundCreateResponse)CreateRaw(request, true);
			return response.Id;
		}

		public override Guid adminCreateCompound(DynEntity entity, List<DynEntity> childs) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 adminCreateCompound TargetCompound entity: {0}",
					 entity.SchemaName), CRMTraceSwitch.Sw.Info);
			CompoundCreateRequest request = new CompoundCreateRequest();
			request.Target = MakeTargetCompoundDynamicRaw(entity, childs);
			CompoundCreateResponse response = (CompoundCreateResponse)CreateRaw(request, true);
			return response.Id;
		}

		/// <summary>
		/// The user and admin rollup overloads differ only in the admin flag passed to RollupRaw.
		/// quer must be convertible to the CRM 4 QueryBase.
		/// </summary>
		public override InternalResponse userRollup(string entityNm, Guid Id,
			 InternalQueryBase quer, bool isDynamic) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 userRollup entity: {0}, Id: {1}, isDynamic: {2}",
					 entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);
			RollupResponse response = RollupRaw(entityNm, Id, (QueryBase)quer, isDynamic, false);
			return new InternalResponse(response);
		}

		public override InternalResponse userRollup(DynEntity entity, InternalQueryBase quer) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 userRollup dynEntity: {0}, Id: {1}",
					 entity.SchemaName, entity.PrimaryKeyGuidValue), CRMTraceSwitch.Sw.Info);
			// The DynEntity overloads always request dynamic entities, and they take the entity
			// name and id from the entity's schema name and primary key.
			RollupResponse response = RollupRaw(entity.SchemaName, entity.PrimaryKeyGuidValue,
				 (QueryBase)quer, true, false);
			return new InternalResponse(response);
		}

		public override InternalResponse adminRollup(string entityNm, Guid Id,
			 InternalQueryBase quer, bool isDynamic) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 adminRollup entity: {0}, Id: {1}, isDynamic: {2}",
					 entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);
			RollupResponse response = RollupRaw(entityNm, Id, (QueryBase)quer, isDynamic, true);
			return new InternalResponse(response);
		}

		public override InternalResponse adminRollup(DynEntity entity, InternalQueryBase quer) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 adminRollup dynEntity: {0}, Id: {1}",
					 entity.SchemaName, entity.PrimaryKeyGuidValue), CRMTraceSwitch.Sw.Info);
			RollupResponse response = RollupRaw(entity.SchemaName, entity.PrimaryKeyGuidValue,
				 (QueryBase)quer, true, true);
			return new InternalResponse(response);
		}

		/// <summary>
		/// Runs a Related rollup for one record, sending it through the admin service when admin is
		/// true and through the user service otherwise.
		/// </summary>
		public RollupResponse RollupRaw(string entityNm, Guid Id, QueryBase quer,
			 bool isDynamic, bool admin) {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					 "[V]CRMWrapper4 RollupRaw BEG entity: {0}, Id: {1}, isDynamic: {2}",
					 entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);
			RollupResponse response = null;
			try {
				RollupRequest request = new RollupRequest();
				request.ReturnDynamicEntities = isDynamic;
				request.RollupType = RollupType.Related;
				TargetRollupDynamic target = new TargetRollupDynamic();
				target.EntityName = entityNm;
				target.EntityId = Id;
				target.Query = quer;
				request.Target = target;
				if (!admin) {
					response = (RollupResponse)userService4.ExecuteRaw(request);
				} else {
					response = (RollupResponse)adminService4.ExecuteRaw(request);
				}
				// The traced count is the array's upper bound plus one, so three returned entities
				// (upper bound 2) log 3; a missing collection or array logs 0.
				BusinessEntityCollection be = response.BusinessEntityCollection;
				if (CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[V]CRMWrapper4 RollupRaw END count: {0}",
						 be != null && be.BusinessEntities != null ?
								be.BusinessEntities.GetUpperBound(0) + 1 : 0),
						 CRMTraceSwitch.Sw.Info);
			} catch (SoapException sex) {
				string msg = string.Format("[E]CRMWrapper4 RollupRaw sex: {0}-{1}",
					 sex, sex.Detail.InnerText);
				string errcode = CRMUtil.GetErrorCode(sex);
				// Fault code 0x80040217 becomes CRMNotFoundException, so callers can tell a
				// missing record apart from other faults. Exceptions thrown from this block are
				// not caught again by the generic handler below, because sibling catch blocks only
				// see the try body.
				if (errcode == "0x80040217") {
					msg = "[E]CRMWrapperBase RollupRaw Object not found exception.";
				}
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				if (errcode == "0x80040217") {
					throw new CRMNotFoundException(msg, sex);
				} else {
					throw new CRMWrapperException(msg, sex);
				}
			} catch (Exception ex) {
				// Non-SOAP errors, including a NullReferenceException from a null response, are
				// traced and rethrown unchanged.
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[E]CRMWrapper4 RollupRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return response;
		}

		/// <summary>
		/// Sends any CRM 4 request through the user service, with the same fault mapping as
		/// RollupRaw: 0x80040217 becomes CRMNotFoundException, other SOAP faults become
		/// CRMWrapperException, and other errors are rethrown.
		/// </summary>
		public CRM4Server.Response userExecuteRaw(CRM4Server.Request r) {
			CRM4Server.Response response = null;
			try {
				response = userService4.ExecuteRaw(r);
			} catch (SoapException sex) {
				string msg = string.Format("[E]CRMWrapper4 userExecuteRaw sex: {0}-{1}",
					 sex, sex.Detail.InnerText);
				string errcode = CRMUtil.GetErrorCode(sex);
				if (errcode == "0x80040217") {
					msg = "[E]CRMWrapperBase userExecuteRaw Object not found exception.";
				}
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				if (errcode == "0x80040217") {
					throw new CRMNotFoundException(msg, sex);
				} else {
					throw new CRMWrapperException(msg, sex);
				}
			} catch (Exception ex) {
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[E]CRMWrapper4 userExecuteRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return response;
		}

	}
}
