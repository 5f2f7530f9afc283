using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using System.IO;

using System.Web.Services.Protocols;
using ZenreNo.Security;
using System.Xml;
using System.Linq;
using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper {
    /// <summary>
    /// Classe de base abstraite pour la communcation avec le webservice du CRM
    /// </summary>
    public abstract class CRMWrapperBase {

    #region Attributes
        /// <summary>
        /// True si le service crm admin.asmx est initialise
        /// </summary>
        protected bool _isAdminInitialized;

        /// <summary>
        /// True si le service utilisateur crm.asmx est initialise
        /// </summary>
        protected bool _isInitialized;

        /// <summary>
        /// Guid du businessUnit
        /// </summary>
        protected Guid _businessUnitId = Guid.Empty;

        /// <summary>
        /// L'url du site de telechargement
        /// </summary>
        protected string _DownloadServerUrl = string.Empty;

        /// <summary>
        /// Le service de metadata utilisateur
        /// </summary>
        protected CrmMetadataWebService _userMetaService;

        /// <summary>
        /// Le service de metadata admin
        /// </summary>
        protected CrmMetadataWebService _adminMetaService;

        /// <summary>
        /// Guid de l'organisation en cours
        /// </summary>
        protected Guid _OrganizationId = Guid.Empty;
        /// <summary>
        /// Nom de l'organisation en cours
        /// </summary>
        protected string _OrganizationName = string.Empty;
        /// <summary>
        /// Nom friendly de l'organisation en cours
        /// </summary>
        protected string _OrganizationFriendlyName = string.Empty;


        /// <summary>
        /// CRM Util
        /// </summary>
        public CRMUtil Util;

        /// <summary>
        /// SchemaNamePrefix
        /// </summary>
        protected string _SchemaNamePrefix = string.Empty;
        /// <summary>
        /// FullNameFormat
        /// </summary>
        protected int _FullNameFormat = -1;
        /// <summary>
        /// FullNameFormatName
        /// </summary>
        protected string _FullNameFormatName = string.Empty;
        /// <summary>
        /// Dossier ou sont sauvegarde les fichiers
        /// </summary>
        protected string _CrmBackupFolder = string.Empty;

        /// <summary>
        /// Les infos du businessunit
        /// </summary>
        protected ADNDynBusinessUnit _InnerBusinessUnit = null;

    #endregion

    #region events
        /// <summary>
        /// Delegue de gestion d'Evenements
        /// </summary>
        public static event CrmWrapperEventHandler CrmWrapperEvent;
        /// <summary>
        /// On declenche l'evenement
        /// </summary>
        /// <param name="e"></param>
        public void OnCrmWrapperEvent(CrmWrapperEventArgs e) {
            // The event is static, so handlers attached through any wrapper instance receive the
            // events of every instance. The sender argument is the only way to tell them apart.
            // With no subscribers the call does nothing.
            if (CrmWrapperEvent != null) {
                CrmWrapperEvent(this, e);
            }
        }
  #endregion

    #region CRM Services Settings
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServiceAccount { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServicePassword { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServiceDomain { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServiceDefaultAccount { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServiceDefaultPassword { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMServiceDefaultDomain { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMPrivAccount { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMPrivPassword { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string CRMPrivDomain { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        public abstract TELVELORAuthenticationType AuthenticationType { get; set; }
        /// <summary>
        /// lecture d'un parametre de web.config
        /// </summary>
        protected abstract string ServiceUrl { get; set; }
        /// <summary>
        /// Acces au serveur CRM au travers du wrapper
        /// </summary>
        public string CrmServiceUrl {
            get { return ServiceUrl; }
        }
        /// <summary>
        /// url du metadataservice
        /// </summary>
        protected virtual string MetaDataServiceUrl { get; set; }

        /// <summary>
        /// La version du CRM
        /// </summary>
        public virtual string CrmVersion {
            get { return "CRM_3"; }
        }

        /// <summary>
        /// The web application url
        /// </summary>
        protected virtual string WebApplicationUrl { get; set; }
        /// <summary>
        /// Set or get the organization name
        /// </summary>
        public virtual string OrganizationName {
            get {
                return _OrganizationName;
            }
            set {
                _OrganizationName = value;
            }
        }
        /// <summary>
        /// Set or get the organization friendly name
        /// </summary>
        public virtual string OrganizationFriendlyName {
            get {
                return _OrganizationFriendlyName;
            }
            set {
                _OrganizationFriendlyName = value;
            }
        }
        /// <summary>
        /// Gets or sets the CRM organization Id.
        /// </summary>
        /// <value>the CRM organization Id.</value>
        public virtual Guid OrganizationId {
            get { return _OrganizationId; }
            set { _OrganizationId = value; }
        }
    #endregion

        /// <summary>
        /// Retrouve le businessunit du current user
        /// </summary>
        public ADNDynBusinessUnit InnerBusinessUnit
        {
            get
            {
                // The business unit is resolved lazily and kept for the life of this wrapper. If
                // no unit in the list has an empty parent, the field stays null, so every later
                // read lists all business units again and scans them again.
                if (_InnerBusinessUnit == null)
                {
                    // The field is checked again after GetAllBusinessUnits returns. If that call
                    // has already set _InnerBusinessUnit, the scan for a root unit is skipped and
                    // the value it set is kept.
                    SortedDictionary<Guid, ADNDynBusinessUnit> bus = GetAllBusinessUnits();
                    if (_InnerBusinessUnit == null)
                    {
                        ADNDynBusinessUnit tmpBu;
                        // The dictionary is sorted by Guid, so the unit chosen is the root with
                        // the lowest Guid. It is not chosen by name or by creation order. The loop
                        // stops at the first unit whose parent is Guid.Empty.
                        foreach (Guid kBu in bus.Keys)
                        {
                            tmpBu = bus[kBu];
                            if (tmpBu.parentbusinessunitid == Guid.Empty)
                            {
                                _InnerBusinessUnit = tmpBu;
                                break;
                            }
                        }
                    }
                }
                return _InnerBusinessUnit;
            }
        }

        /// <summary>
        /// Gets a byte array from a url
        /// </summary>
        /// <param name="OkDownload"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual byte[] DownLoadFile(string url, ref bool OkDownload) {
            return null;
        }

        public abstract string DownloadServerUrl { get; }

    #region CRM users
        /// <summary>
        /// Retrouve un utilisateur par son Id
        /// </summary>
        public abstract ADNDynSystemUser GetUserById2(Guid uId);
        /// <summary>
        /// Retrouve un utilisateur par son nom de domaine
        /// </summary>
        public abstract ADNDynSystemUser GetUserByDomainName2(string name);
        /// <summary>
        /// Verifie qu'un utilisateur peut acceder au CRM
        /// </summary>
        public abstract bool IsUserOk4Crm(string domain, string login, string pwd);
    #endregion

    #region CRM user access
        /// <summary>
        /// login
        /// </summary>
        public abstract string userName { get; }
        /// <summary>
        /// The CRm login businessunit
        /// </summary>
        public abstract Guid businessUnitId { get; }
        /// <summary>
        /// Le login utilise pour le crm admin service
        /// </summary>
        public abstract string adminUserName { get; }
        /// <summary>
        /// the Crm login user UserId
        /// </summary>
        public abstract Guid userId { get ;set;}
        /// <summary>
        /// The guid id.non 
        /// </summary>
        public abstract Guid adminUserId { get; }
        #endregion

    #region CRM SQL Reporting
        /// <summary>
        /// lecture du groupe reporting SQL pour l'organisation en cours
        /// </summary>
        public abstract string SqlAccessGroupName { get; }
        /// <summary>
        /// le guid du groupe reporting SQL pour l'organisation en cours
        /// </summary>
        public abstract Guid SqlAccessGroupId { get; }
        /// <summary>
        /// lecture du groupe reporting pour l'organisation en cours
        /// </summary>
        public abstract string ReportingGroupName { get; }
        /// <summary>
        /// le guid du reporting user group
        /// </summary>
        public abstract Guid ReportingGroupID { get; }
        /// <summary>
        /// le guid du crm usergroupId
        /// </summary>
        public abstract Guid UserGroupId { get; }
        #endregion

    #region Organization settings
        /// <summary>
        /// Le code langue de l'organisation
        /// </summary>
        public abstract int LanguageCode { get; }
        /// <summary>
        /// Le symbole de la devise
        /// </summary>
        public abstract string CurrencySymbol { get; }
        /// <summary>
        /// Le guid de la devise de base
        /// </summary>
        public abstract Guid BaseCurrencyId { get; }
    #endregion

    #region Services
        /// <summary>
        /// Initialise le service admin
        /// </summary>
        protected abstract void InitAdminService(bool UsePreAuthenticate);
        /// <summary>
        /// Initialise les services
        /// </summary>
        protected abstract void InitServices(bool UsePreAuthenticate);
        /// <summary>
        /// Lit l'organisation en cours
        /// </summary>
        protected abstract void ReadCurrentOrganization();
        /// <summary>
        /// Le service utilisateur
        /// </summary>
        protected abstract CrmWebService userService { get; }
        /// <summary>
        /// Le service admin
        /// </summary>
        protected abstract CrmWebService adminService { get; }
        /// <summary>
        /// Le service admin avec le compte privilegie
        /// </summary>
        protected abstract CrmWebService adminAdminService { get; }
        /// <summary>
        /// Le service de metadata utilisateur
        /// </summary>
        public abstract CrmMetadataWebService userMetaService { get; }
        /// <summary>
        /// Le service de metadata admin
        /// </summary>
        public abstract CrmMetadataWebService adminMetaService { get; }
    #endregion

    #region Compound, rollup and requests
        /// <summary>
        /// Creation d'une entite composee en tant qu'utilisateur
        /// </summary>
        public abstract Guid userCreateCompound(InternalTargetCompound target);
        /// <summary>
        /// Creation d'une entite et de ses enfants en tant qu'utilisateur
        /// </summary>
        public abstract Guid userCreateCompound(DynEntity entity, List<DynEntity> childs);
        /// <summary>
        /// Creation d'une entite composee en tant qu'admin
        /// </summary>
        public abstract Guid adminCreateCompound(InternalTargetCompound target);
        /// <summary>
        /// Creation d'une entite et de ses enfants en tant qu'admin
        /// </summary>
        public abstract Guid adminCreateCompound(DynEntity entity, List<DynEntity> childs);
        /// <summary>
        /// Rollup en tant qu'utilisateur
        /// </summary>
        public abstract InternalResponse userRollup(string entityNm, Guid Id, InternalQueryBase quer, bool isDynamic);
        /// <summary>
        /// Rollup en tant qu'utilisateur
        /// </summary>
        public abstract InternalResponse userRollup(DynEntity entity, InternalQueryBase quer);
        /// <summary>
        /// Rollup en tant qu'admin
        /// </summary>
        public abstract InternalResponse adminRollup(string entityNm, Guid Id, InternalQueryBase quer, bool isDynamic);
        /// <summary>
        /// Rollup en tant qu'admin
        /// </summary>
        public abstract InternalResponse adminRollup(DynEntity entity, InternalQueryBase quer);
        /// <summary>
        /// Construit une requete RetrieveMultiple
        /// </summary>
        public abstract InternalRetrieveMultipleRequest MakeRetrieveMultipleRequest(InternalQueryExpression query, bool isDynamic);
        /// <summary>
        /// Construit une cible composee dynamique
        /// </summary>
        public abstract InternalTargetCompoundDynamic MakeTargetCompoundDynamic(InternalDynamicEntity entity, InternalDynamicEntity[] childs);
        /// <summary>
        /// Construit une cible composee dynamique
        /// </summary>
        public abstract InternalTargetCompoundDynamic MakeTargetCompoundDynamic(DynEntity entity, List<DynEntity> childs);
    #endregion

    #region Privileges, business units and roles
        /// <summary>
        /// Tous les privileges
        /// </summary>
        public abstract InternalBusinessEntityCollection GetAllPrivileges();
        /// <summary>
        /// Les privileges de l'utilisateur
        /// </summary>
        public abstract InternalRolePrivilegeArray GetUserPrivileges();
        /// <summary>
        /// Les droits d'acces sur une entite
        /// </summary>
        public abstract InternalCrmAccessRights GetAccessRights(string EntName, Guid wGuid);
        /// <summary>
        /// Verifie les permissions sur une entite
        /// </summary>
        public abstract bool HasPermissions(string EntName, SELTATIXRights r);
        /// <summary>
        /// Tous les business units
        /// </summary>
        public abstract SortedDictionary<Guid, ADNDynBusinessUnit> GetAllBusinessUnits();
        /// <summary>
        /// Retrouve un business unit
        /// </summary>
        public abstract ADNDynBusinessUnit GetBusinessUnit(Guid businessunitid);
        /// <summary>
        /// Retrouve le nom d'un business unit
        /// </summary>
        public abstract string GetBusinessUnitName(Guid businessunitid);
        /// <summary>
        /// Tous les roles
        /// </summary>
        public abstract InternalBusinessEntityArray GetAllRoles();
        /// <summary>
        /// Tous les roles en chaines
        /// </summary>
        public abstract string[] GetStrAllRoles();
        /// <summary>
        /// Les roles d'un utilisateur
        /// </summary>
        public abstract InternalBusinessEntityArray GetUserRoles(Guid userId2Test);
        /// <summary>
        /// Les roles d'un utilisateur en chaines
        /// </summary>
        public abstract string[] GetStrUserRoles(Guid userId2Test);
        /// <summary>
        /// Vrai si l'utilisateur a le role
        /// </summary>
        public abstract bool IsInCRMUserRoles(string role2Test, Guid userId2Test);
    #endregion

    #region Metadata access
        /// <summary>
        /// Le timestamp des metadata
        /// </summary>
        public abstract string GetTimestamp();
        /// <summary>
        /// Lit toutes les metadata
        /// </summary>
        public abstract InternalMetadata internalRetrieveMetadata(EntityInternalItems f, bool isAdmin);
        /// <summary>
        /// Le code de type d'une entite
        /// </summary>
        public abstract int GetObjectTypeCode(string entityName);
        /// <summary>
        /// Le nom affiche d'une entite
        /// </summary>
        public abstract string GetDisplayName(string entityName);
        /// <summary>
        /// Parcourt les entites des metadata
        /// </summary>
        public abstract int IterateMetaEntities(EntityInternalItems f, bool isAdmin, bool customOnly, EntityNameDelegate fn);
        /// <summary>
        /// Construit les descripteurs de proprietes
        /// </summary>
        public abstract PropertyDescriptorCollection StaticCreatePropertyDescriptorCollection(EntityInternalMetadata attribs);
        /// <summary>
        /// Construit les descripteurs de proprietes
        /// </summary>
        public abstract PropertyDescriptorCollection CreatePropertyDescriptorCollection(EntityInternalMetadata attributes, DicProperties dicProperties, bool filterWithProperties);
    #endregion

    #region Dynamic entities
        /// <summary>
        /// Remplit le dictionnaire des proprietes
        /// </summary>
        public abstract void FillDicProperties(InternalDynamicEntity dEntity, InternalColumnSet ColSel, DicProperties dicProperty);
        /// <summary>
        /// Convertit en entite dynamique
        /// </summary>
        public abstract InternalDynamicEntity ToDynamicEntity(DynEntity dn);
        /// <summary>
        /// Le nom de l'entite dynamique
        /// </summary>
        public abstract string GetEntityName(InternalDynamicEntity dEntity);
        /// <summary>
        /// La valeur d'une propriete
        /// </summary>
        public abstract object GetPropertyValue(InternalProperty prop);
        /// <summary>
        /// Cree l'entite
        /// </summary>
        public abstract Guid CreateFromDynEntity(DynEntity dynEnt, bool isAdmin);
        /// <summary>
        /// Met a jour l'entite
        /// </summary>
        public abstract void UpdateFromDynEntity(DynEntity dynEnt, bool isAdmin);
        /// <summary>
        /// Supprime l'entite
        /// </summary>
        public abstract void DeleteFromDynEntity(DynEntity dynEnt, bool isAdmin);
        /// <summary>
        /// Lit l'entite
        /// </summary>
        public abstract bool RetrieveFromDynEntity(DynEntity dynEnt, bool isAdmin);
        /// <summary>
        /// Lit l'entite avec les colonnes donnees
        /// </summary>
        public abstract bool RetrieveFromDynEntity(DynEntity dynEnt, InternalColumnSet cols, bool isAdmin);
        /// <summary>
        /// Assigne l'entite a un utilisateur
        /// </summary>
        public abstract void AssignFromDynEntity(DynEntity dynEnt, Guid wUserId, bool isAdmin);
        /// <summary>
        /// Cree une activity party
        /// </summary>
        public abstract InternalActivityParty CreateActivityParty(TELVELORDynActivityParty edyn);
    #endregion

    #region Add properties
        public abstract StringInternalProperty AddStringProperty(string key, string val, DicProperties dic);
        public abstract CrmBooleanInternalProperty AddBooleanProperty(string key, bool val, DicProperties dic);
        public abstract CrmDateTimeInternalProperty AddDateTimeProperty(string name, string value, DicProperties dic);
        public abstract CrmDecimalInternalProperty AddDecimalProperty(string name, decimal value, DicProperties dic);
        public abstract CrmFloatInternalProperty AddFloatProperty(string name, double value, DicProperties dic);
        public abstract CrmFloatInternalProperty AddFloatProperty(string name, float value, DicProperties dic);
        public abstract CrmMoneyInternalProperty AddMoneyProperty(string name, decimal value, DicProperties dic);
        public abstract CrmNumberInternalProperty AddNumberProperty(string name, int value, DicProperties dic);
        public abstract CustomerInternalProperty AddCustomerProperty(string name, string type, Guid value, DicProperties dic);
        public abstract DynamicEntityArrayInternalProperty AddDynamicEntityArrayProperty(string name, InternalDynamicEntityArray value, DicProperties dic);
        public abstract EntityNameReferenceInternalProperty AddEntityNameReferenceProperty(string name, string value, DicProperties dic);
        public abstract KeyInternalProperty AddKeyProperty(string name, Guid value, DicProperties dic);
        public abstract LookupInternalProperty AddLookupProperty(string name, string type, Guid value, DicProperties dic);
        public abstract CalendarRulesInternalProperty AddCalendarRulesProperty(string name, object value, DicProperties dicProperty);
        public abstract OwnerInternalProperty AddOwnerProperty(string name, string type, Guid value, DicProperties dic);
        public abstract PicklistInternalProperty AddPicklistProperty(string name, int value, DicProperties dic);
        public abstract StateInternalProperty AddStateProperty(string name, string value, DicProperties dic);
        public abstract StatusInternalProperty AddStatusProperty(string name, int value, DicProperties dic);
        public abstract UniqueIdentifierInternalProperty AddUniqueIdentifierProperty(string name, Guid value, DicProperties dic);
    #endregion

    #region Read properties
        public abstract string StringPropertyValue(string key, DicProperties dic);
        public abstract bool IsBooleanPropertyValueNull(string key, DicProperties dic);
        public abstract bool BooleanPropertyValue(string key, DicProperties dic);
        public abstract string DateTimePropertyValue(string key, DicProperties dic);
        public abstract DateTime DateTimePropertyDate(string key, DicProperties dic, bool toLocalTime);
        public abstract bool IsDecimalPropertyValueNull(string key, DicProperties dic);
        public abstract decimal DecimalPropertyValue(string key, DicProperties dic);
        public abstract bool IsFloatPropertyValueNull(string key, DicProperties dic);
        [Obsolete("warning: should better use DoublePropertyValue to avoid loosing precision in crm 4")]
        public abstract float FloatPropertyValue(string key, DicProperties dic);
        public abstract double DoublePropertyValue(string key, DicProperties dic);
        public abstract bool IsMoneyPropertyValueNull(string key, DicProperties dic);
        public abstract decimal MoneyPropertyValue(string key, DicProperties dic);
        public abstract bool IsNumberPropertyValueNull(string key, DicProperties dic);
        public abstract int NumberPropertyValue(string key, DicProperties dic);
        public abstract bool IsUniqueIdentifierPropertyValueNull(string key, DicProperties dic);
        public abstract Guid UniqueIdentifierPropertyValue(string key, DicProperties dic);
        public abstract bool IsPicklistPropertyIntValueNull(string key, DicProperties dic);
        public abstract int PicklistPropertyIntValue(string key, DicProperties dic);
        public abstract string PicklistPropertyNameValue(string key, DicProperties dic);
        public abstract string EntityNameReferencePropertyValue(string key, DicProperties dic);
        public abstract Guid KeyPropertyValue(string key, DicProperties dic);
        public abstract bool IsLookupPropertyValueNull(string key, DicProperties dic);
        public abstract string LookupPropertyType(string key, DicProperties dic);
        public abstract string LookupPropertyName(string key, DicProperties dic);
        public abstract Guid LookupPropertyValue(string key, DicProperties dic);
        public abstract object CalendarRulesPropertyValue(string key, DicProperties dic);
        public abstract int CalendarRulesPropertyLength(string key, DicProperties dic);
        public abstract object CalendarRulesPropertyAtIndex(string key, DicProperties dic, int idx);
        public abstract Guid CalendarRulesPropertyLookupAtIndex(string key, DicProperties dic, int idx);
        public abstract bool IsOwnerPropertyValueNull(string key, DicProperties dic);
        public abstract Guid OwnerPropertyValue(string key, DicProperties dic);
        public abstract string OwnerPropertyName(string key, DicProperties dic);
        public abstract string OwnerPropertyType(string key, DicProperties dic);
        public abstract bool IsCustomerPropertyValueNull(string key, DicProperties dic);
        public abstract Guid CustomerPropertyValue(string key, DicProperties dic);
        public abstract string CustomerPropertyName(string key, DicProperties dic);
        public abstract string CustomerPropertyType(string key, DicProperties dic);
        public abstract InternalDynamicEntityArray DynamicEntityArrayProperty(string key, DicProperties dic);
        public abstract string StatePropertyValue(string key, DicProperties dic);
        public abstract string IncidentStatePropertyValue(string key, DicProperties dic);
        public abstract string StatePropertyNameValue(string key, DicProperties dic);
        public abstract int StatusPropertyIntValue(string key, DicProperties dic);
        public abstract string StatusPropertyNameValue(string key, DicProperties dic);
    #endregion

    #region Entities list and serialization
        /// <summary>
        /// La liste des entites
        /// </summary>
        public abstract List<string> GetEntityList();
        /// <summary>
        /// Serialise une entite
        /// </summary>
        public abstract string Serialize(DynEntity dyn);
        /// <summary>
        /// Deserialise une entite
        /// </summary>
        public abstract T Deserialize<T>(ResetWrapperHandler fnr, string xml) where T : DynEntity, new();
        /// <summary>
        /// Initialise une entite cible depuis une entite
        /// </summary>
        public abstract Guid InitializeFrom(DynEntity dyn, string targetEntity, bool isAdmin);
    #endregion

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="wurl"></param>
        /// <param name="wCRMServiceAccount"></param>
        /// <param name="wCRMServicePassword"></param>
        /// <param name="wCRMServiceDomain"></param>
        /// <param name="wCRMDefaultAccount"></param>
        /// <param name="wCRMDefaultAccountPwd"></param>
        /// <param name="wCRMDefaultAccountDn"></param>
        /// <param name="wCRMPrivAccount"></param>
        /// <param name="wCRMPrivPassword"></param>
        /// <param name="wCRMPrivDomain"></param>
        protected CRMWrapperBase(
            string wurl,
            string wCRMServiceAccount,
            string wCRMServicePassword,
            string wCRMServiceDomain,
            string wCRMDefaultAccount,
            string wCRMDefaultAccountPwd,
            string wCRMDefaultAccountDn,
            string wCRMPrivAccount,
            string wCRMPrivPassword,
            string wCRMPrivDomain
        ) {

            // Lecture de l'url pour modifier la valeur de la classe en fonction de la version CRM utilisée
            ServiceUrl = wurl.ToLower();
            // Recuperation de l'url metadata
            MetaDataServiceUrl = wurl.ToLower().Replace("crmservice.asmx", "metadataservice.asmx");

            CRMServiceAccount = wCRMServiceAccount;
            CRMServicePassword = wCRMServicePassword;
            CRMServiceDomain = wCRMServiceDomain;

            CRMServiceDefaultAccount = wCRMDefaultAccount;
            CRMServiceDefaultPassword = wCRMDefaultAccountPwd;
            CRMServiceDefaultDomain = wCRMDefaultAccountDn;

            CRMPrivAccount = wCRMPrivAccount;
            CRMPrivPassword = wCRMPrivPassword;
            CRMPrivDomain = wCRMPrivDomain;
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="wCRMServiceAccount"></param>
        /// <param name="wCRMServicePassword"></param>
        /// <param name="wCRMServiceDomain"></param>
        /// <param name="wCRMDefaultAccount"></param>
        /// <param name="wCRMDefaultAccountPwd"></param>
        /// <param name="wCRMDefaultAccountDn"></param>
        /// <param name="wCRMPrivAccount"></param>
        /// <param name="wCRMPrivPassword"></param>
        /// <param name="wCRMPrivDomain"></param>
        protected CRMWrapperBase(
            string wCRMServiceAccount,
            string wCRMServicePassword,
            string wCRMServiceDomain,
            string wCRMDefaultAccount,
            string wCRMDefaultAccountPwd,
            string wCRMDefaultAccountDn,
            string wCRMPrivAccount,
            string wCRMPrivPassword,
            string wCRMPrivDomain,
            TELVELORAuthenticationType authTp
        ) {
            // This constructor sets the authentication type but neither ServiceUrl nor
            // MetaDataServiceUrl. A derived class using it has to supply both itself.
            AuthenticationType = authTp;

            CRMServiceAccount = wCRMServiceAccount;
            CRMServicePassword = wCRMServicePassword;
            CRMServiceDomain = wCRMServiceDomain;

            CRMServiceDefaultAccount = wCRMDefaultAccount;
            CRMServiceDefaultPassword = wCRMDefaultAccountPwd;
            CRMServiceDefaultDomain = wCRMDefaultAccountDn;

            CRMPrivAccount = wCRMPrivAccount;
            CRMPrivPassword = wCRMPrivPassword;
            CRMPrivDomain = wCRMPrivDomain;
        }

        /// <summary>
        /// Initialise les services si ce n'est pas deja fait, l'utilisateur web doit etre authentifie
        /// </summary>
        /// <param name="UsePreAuthenticate"></param>
        public virtual void Initialize(bool UsePreAuthenticate) {
            // The whole sequence runs only while isInitialized is false. A second call after a
            // successful start does nothing and raises no events.
            if (!isInitialized) {
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine("[V]CRMWrapperBase Initialize BEG.", CRMTraceSwitch.Sw.Info);
                }
                CrmWrapperEventArgs ev = new CrmWrapperEventArgs(this, wrapperEventType.Starting);
                OnCrmWrapperEvent(ev);
                // The sign-in check applies only inside an ASP.NET request. Outside a request
                // (HttpContext.Current null), the services are initialized without any check.
                if (HttpContext.Current != null) {
                    AuthenticationMode authMode = Config.AuthenticationMode;
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[V]CRMWrapperBase Initialize Request.IsAuthenticated: {0}",
                            HttpContext.Current.Request.IsAuthenticated), CRMTraceSwitch.Sw.Info);
                    }
                    // An unauthenticated request is refused unless the site uses Forms
                    // authentication. In Forms mode an anonymous request goes on to initialize the
                    // services.
                    if (!HttpContext.Current.Request.IsAuthenticated && authMode != AuthenticationMode.Forms) {
                        // The trace category is taken from the first error-enabled switch, in this
                        // order: security, then authentication, then the CRM switch. The exception
                        // is thrown whatever the trace settings are.
                        if (CRMTraceSwitch.Sw.TraceError || SecurityTraceSwitch.Sw.TraceError || AuthenticationTrace.Sw.TraceError) {
                            string category = CRMTraceSwitch.Sw.Info;
                            if (SecurityTraceSwitch.Sw.TraceError) {
                                category = SecurityTraceSwitch.Sw.Info;
                            } else if (AuthenticationTrace.Sw.TraceError) {
                                category = AuthenticationTrace.Sw.Info;
                            }
                            Trace.WriteLine("[E]CRMWrapperBase Initialize User not authenticated.", category);
                        }
                        throw new CRMWrapperException("[E]CRMWrapperBase Initialize User not authenticated.");
                    }
                }
                // The services must exist before the current organization can be read, so this
                // order must stay. The Started event is raised only after both steps succeed. If
                // either throws, subscribers have seen Starting but never Started.
                InitServices(UsePreAuthenticate);
                ReadCurrentOrganization();
                ev = new CrmWrapperEventArgs(this, wrapperEventType.Started);
                OnCrmWrapperEvent(ev);
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine("[V]CRMWrapperBase Initialize END.", CRMTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// True si le service admin est initialise
        /// </summary>
        public bool isAdminInitialized {
            get { return _isAdminInitialized; }
        }

        /// <summary>
        /// True si le service utilisateur est initialise
        /// </summary>
        public bool isInitialized {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Code de type de l'entite utilisateur
        /// </summary>
        public int userTypeCode {
            // Fixed value, used as the CRM object type code of the system user entity.
            get { return 8; }
        }

        #region CRM Metadata

        /// <summary>
        /// Le LastTimestamp
        /// </summary>
        private string _LastTimestamp = string.Empty;

        /// <summary>
        /// Le dernier timestamp des metadata
        /// </summary>
        public virtual string LastTimestamp {
            get {
                // An empty timestamp counts as "not loaded yet". If GetTimestamp returns null or
                // empty, the server is asked again on every read. Setting this property to empty
                // forces a fresh read.
                if (string.IsNullOrEmpty(_LastTimestamp)) {
                    _LastTimestamp = GetTimestamp();
                }
                return _LastTimestamp;
            }
            set {
                _LastTimestamp = value;
            }
        }

        /// <summary>
        /// Verifies is Metadata has changed
        /// </summary>
        /// <param name="lastTimestamp"></param>
        /// <returns></returns>
        public bool MetadataHasChanged(string lastTimestamp) {
            // The timestamp is read from the server on every call, not taken from LastTimestamp. A
            // null argument throws NullReferenceException before any comparison.
            return (!lastTimestamp.Equals(GetTimestamp()));
        }

        /// <summary>
        /// Exist element in metadata
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public bool ExistEntityMetadata(string entityName) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase ExistEntityMetadata  entityName: {0}", entityName), CRMTraceSwitch.Sw.Info);
            }
            try {
                // Only the admin metadata service is asked, whatever the rights of the current
                // user.
                return adminMetaService.ExistEntityMetadata(entityName);
            } catch (SoapException sex) {
                string ms = string.Format("[E]CRMWrapperBase ExistEntityMetadata sex: {0}-{1}", sex, sex.Detail.InnerText);
                string errorCode = CRMUtil.GetErrorCode(sex);
                // The error code for object not found turns into a plain false result, so a
                // missing entity is not an error here. Every other SOAP fault is wrapped in
                // CRMWrapperException with the fault kept as the inner exception.
                if (errorCode == "0x80040217") {
                    ms = "[E]CRMWrapperBase ExistEntityMetadata Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    return false;
                }
                throw new CRMWrapperException(ms, sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                string ms = string.Format("[E]CRMWrapperBase ExistEntityMetadata ex: {0}", ex);

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }

                throw new CRMWrapperException(ms, ex);
            }
        } // end ExistEntityMetadata

        /// <summary>
        /// Retrieves the metadata of an entity
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public EntityInternalMetadata userRetrieveEntityMetadata(string entityName, EntityInternalItems f) {
            // The user variant goes through the user metadata service, so it can fail where the
            // admin variant succeeds.
            return internalRetrieveEntityMetadata(entityName, f, false);
        }

        /// <summary>
        /// Retrieves the metadata of an entity
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public EntityInternalMetadata adminRetrieveEntityMetadata(string entityName, EntityInternalItems f) {
            return internalRetrieveEntityMetadata(entityName, f, true);
        }
        /// <summary>
        /// Retrieves the metadata of an entity
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="f"></param>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        public EntityInternalMetadata internalRetrieveEntityMetadata(string entityName, EntityInternalItems f, bool isAdmin) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, 
                    "[V]CRMWrapperBase InternalRetrieveEntityMetadata  entityName: {0}, EntityItems: {1}, isAdmin: {2}", 
                    entityName,
                    f,
                    isAdmin), CRMTraceSwitch.Sw.Info);
            }
            try {
                if( isAdmin) { 
                    return adminMetaService.RetrieveEntityMetadata(entityName, f);
                }
                return userMetaService.RetrieveEntityMetadata(entityName, f);
            } catch (SoapException sex) {
                string ms = string.Format("[E]CRMWrapperBase InternalRetrieveEntityMetadata sex: {0}-{1}", sex, sex.Detail.InnerText);
                string errorCode = CRMUtil.GetErrorCode(sex);
                // Here object not found becomes CRMNotFoundException, unlike ExistEntityMetadata,
                // which returns false. Callers that expect a missing entity must catch that type.
                if (errorCode == "0x80040217") {
                    ms = "[E]CRMWrapperBase InternalRetrieveEntityMetadata Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(ms, sex);
                }
                throw new CRMWrapperException(ms, sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                string ms = string.Format("[E]CRMWrapperBase InternalRetrieveEntityMetadata ex: {0}", ex);

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }

                throw new CRMWrapperException(ms, ex);
            }
        } // end InternalRetrieveEntityMetadata

        /// <summary>
        /// Retrieves the metadata of an entity
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public InternalMetadata userRetrieveMetadata(EntityInternalItems f) {
            return internalRetrieveMetadata(f, false);
        }

        /// <summary>
        /// Retrieves the metadata of an entity
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public InternalMetadata adminRetrieveMetadata(EntityInternalItems f) {
            return internalRetrieveMetadata(f, true);
        }

        /// <summary>
        /// Retrieves the metadata of an attribute
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public InternalAttributeMetadata userRetrieveAttributeMetadata(string entityName, string attributeName) {
            // The trace text says adminRetrieveAttributeMetadata even though this is the user
            // variant. The isAdmin value traced by the inner call is what tells the two apart.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase adminRetrieveAttributeMetadata  entityName: {0}, attributeName: {1}",
                     entityName,
                     attributeName), CRMTraceSwitch.Sw.Info);
            }
            return internalRetrieveAttributeMetadata(entityName, attributeName, false);
        }

        /// <summary>
        /// Retrieves the metadata of an attribute
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public InternalAttributeMetadata adminRetrieveAttributeMetadata(string entityName, string attributeName) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase adminRetrieveAttributeMetadata  entityName: {0}, attributeName: {1}",
                     entityName,
                     attributeName), CRMTraceSwitch.Sw.Info);
            }
            return internalRetrieveAttributeMetadata(entityName, attributeName, true);
        }
        /// <summary>
        /// Retrieves the metadata of an attribute
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="attributeName"></param>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        public InternalAttributeMetadata internalRetrieveAttributeMetadata(string entityName, string attributeName, bool isAdmin) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase internalRetrieveAttributeMetadata  entityName: {0}, attributeName: {1}, isAdmin: {2}",
                     entityName,
                     attributeName,
                     isAdmin), CRMTraceSwitch.Sw.Info);
            }

            // As in the entity lookup, not found is raised as CRMNotFoundException and other
            // faults as CRMWrapperException.
            try {
                if( isAdmin) { 
                    return adminMetaService.RetrieveAttributeMetadata(entityName, attributeName);
                }
                return userMetaService.RetrieveAttributeMetadata(entityName, attributeName);
            } catch (SoapException sex) {
                string ms = string.Format("[E]CRMWrapperBase internalRetrieveAttributeMetadata sex: {0}-{1}", sex, sex.Detail.InnerText);
                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    ms = "[E]CRMWrapperBase internalRetrieveAttributeMetadata Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(ms, sex);
                }
                throw new CRMWrapperException(ms, sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                string ms = string.Format("[E]CRMWrapperBase internalRetrieveAttributeMetadata ex: {0}", ex);

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }

                throw new CRMWrapperException(ms, ex);
            }
        } // end internalRetrieveAttributeMetadata



        #endregion

        #region CRM Service

        /// <summary>
        /// permet d'activer ou desactiver la localisation automatique par les fields localizer
        /// </summary>
        public bool UseFieldLocalizer {
            get { return _UseFieldLocalizer; }
            set { _UseFieldLocalizer = value; }
        }

        private bool _UseFieldLocalizer = false;

        /// <summary>
        /// Ajoute une propriete date, en heure utilisateur ou en heure universelle
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="isUserTime"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public virtual CrmDateTimeInternalProperty AddDateTimeProperty(string name, DateTime value, bool isUserTime, DicProperties dic) {
            if (isUserTime) {
                // A user-time value and a universal value are converted by different CRMUtil
                // helpers before reaching the string overload. Passing a UTC DateTime with
                // isUserTime true treats it as the user's local time.
                return AddDateTimeProperty(name, CRMUtil.CreateDateTimeFromUser(value), dic);
            }
            return AddDateTimeProperty(name, CRMUtil.CreateCrmDateTimeFromUniversal(value), dic);
        }

        /// <summary>
        /// Lit la valeur chaine localisee d'une propriete
        /// </summary>
        /// <param name="dyn"></param>
        /// <param name="key"></param>
        /// <param name="LCID"></param>
        /// <returns></returns>
        public string StringPropertyValueEx(DynEntity dyn, string key, int LCID) {
            // A plain pass-through to the entity; this wrapper does no localization of its own
            // here.
            return dyn.StringPropertyValueEx(key, LCID);
        }

        /// <summary>
        /// Exécute une requete
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public InternalResponse userExecute(InternalRequest r) {
            InternalResponse response = null;
            // An exception thrown inside a catch block is not caught by the sibling catch clauses
            // of the same try. So the general handler below only sees non-SOAP failures. It logs
            // them and rethrows them unchanged.
            try {
                response = userService.Execute(r);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase userExecute  ex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase userExecute Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                // This wrapper keeps only the message; the SOAP exception is not attached as an
                // inner exception. The fault detail survives only in the message text.
                throw new CRMWrapperException(msg);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Execute ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return response;
        }

        /// <summary>
        /// Lance une requete de mise a jour
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public InternalResponse userUpdate(InternalUpdateRequest r) {
            InternalResponse response = null;
            try {
                // This overload and the one taking InternalRequest run the same code. Only the
                // request type and the trace text differ.
                response = userService.Execute(r);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase userUpdate sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase userUpdate Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase userUpdate ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return response;
        }

        /// <summary>
        /// Lance une requete de mise a jour
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public InternalResponse userUpdate(InternalRequest r) {
            InternalResponse response = null;
            try {
                response = userService.Execute(r);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase userUpdate sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase userUpdate Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase userUpdate Compound ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return response;
        }

        /// <summary>
        /// Creates a new entity on the server.
        /// </summary>
        /// <param name="create"></param>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        public InternalResponse Create(InternalRequest create, bool isAdmin) {
            InternalResponse response = null;
            // Create does not turn object not found into CRMNotFoundException. Every SOAP fault
            // becomes a CRMWrapperException whose message carries the fault detail text.
            try {
                if (isAdmin) {
                    response= adminService.Execute(create);
                } else {
                    response= userService.Execute(create);
                }
            } catch (SoapException sex) {
                // en pensant que c'est une erreur avec le wrapper un message d'erreur user friendly va etre unqiuiement genere dans WrapperExceptionModule
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Create isAdmin: {0}, ex: {1}-{2}", isAdmin, sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("userCreate soap: " + sex.Detail.InnerText, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, 
                    "[E]CRMWrapperBase Create isAdmin: {0}, ex: {1}", isAdmin, ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return response;
        }

        /// <summary>
        /// Lance une requete de suppression
        /// </summary>
        /// <param name="delete"></param>
        /// <returns></returns>
        public InternalResponse userDelete(InternalRequest delete) {
            InternalResponse response = null;
            // Unlike userExecute and userUpdate, non-SOAP failures here are wrapped in
            // CRMWrapperException as well. Callers therefore only ever see the wrapper types.
            try {
                response = userService.Execute(delete);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase userDelete sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase userDelete Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase userDelete ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("userDelete ex", ex);
            }
            return response;
        }

        /// <summary>
        /// Lance une requete avec les droits admin
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public InternalResponse adminExecute(InternalRequest r) {

            InternalResponse response = null;
            try {
                // Runs with the admin service account instead of the signed-in user, so CRM
                // security roles are checked against that account.
                response = adminService.Execute(r);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase AdminExecute ex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase AdminExecute Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                string ms = string.Format(
                                    CultureInfo.InvariantCulture,
                                    "[E]CRMWrapperBase AdminExecute ex: {0}", ex);

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(ms, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(ms, ex);
            }
            return response;
        }

        /// <summary>
        /// Execute en etant Admin and Admin
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public InternalResponse adminAdminExecute(InternalRequest r) {
            // The request is traced through its ToString. For SDK request types this is normally
            // just the type name, not the content.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase adminAdminExecute BEG Request: {0}", r), CRMTraceSwitch.Sw.Info);
            }
            InternalResponse response = null;
            try {
                // Runs with the privileged account, the third set of credentials given to the
                // constructor.
                response = adminAdminService.Execute(r);
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase adminAdminExecute ex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase adminAdminExecute Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                // As in userExecute, the SOAP fault is not kept as an inner exception here.
                throw new CRMWrapperException(msg);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase adminAdminExecute ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                // Any other failure is wrapped. Because sibling catch clauses do not see each
                // other's throws, the CRMNotFoundException and CRMWrapperException from the SOAP
                // handler reach the caller unchanged.
                throw new CRMWrapperException("adminAdminExecute ex", ex);
            }
            return response;
        }

        /// <summary>
        /// Updates the entity on the server.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="admin"></param>
        public void Update(InternalBusinessEntity e, bool admin) {
            // The admin flag picks the account used. A false value sends the call as the signed-in
            // portal user.
            try {
                if (!admin) {
                    userService.Update(e);
                } else {
                    adminService.Update(e);
                }
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase Update sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase Update Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Update ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }


        /// <summary>
        /// Deletes an entity from the server.
        /// </summary>
        /// <param name="typename"></param>
        /// <param name="Id"></param>
        /// <param name="admin"></param>
        public void Delete(string typename, Guid Id, bool admin) {
            try {
                if (!admin) {
                    userService.Delete(typename, Id);
                } else {
                    adminService.Delete(typename, Id);
                }
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase Delete sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase Delete Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Delete ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Retrieves 
        /// </summary>
        /// <param name="typename"></param>
        /// <param name="Id"></param>
        /// <param name="col"></param>
        /// <param name="admin"></param>
        /// <returns></returns>
        public InternalBusinessEntity Retrieve(string typename, Guid Id, InternalColumnSetBase col, bool admin) {
            // A null result is passed back as is. Not found is reported as CRMNotFoundException
            // rather than as null.
            InternalBusinessEntity businessEntity = null;
            try {
                if (!admin) {
                    businessEntity = userService.Retrieve(typename, Id, col);
                } else {
                    businessEntity = adminService.Retrieve(typename, Id, col);
                }
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase Retrieve sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase Retrieve Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Retrieve ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return businessEntity;
        }

        /// <summary>
        /// //RetrieveMultiple(QueryBase query)
        /// </summary>
        /// <param name="quer"></param>
        /// <param name="admin"></param>
        /// <returns></returns>
        public InternalBusinessEntityCollection RetrieveMultiple(InternalQueryBase quer, bool admin) {
            InternalBusinessEntityCollection businessEntityCollection = null;
            try {
                if (!admin) {
                    businessEntityCollection = userService.RetrieveMultiple(quer);
                } else {
                    businessEntityCollection = adminService.RetrieveMultiple(quer);
                }
            } catch (SoapException sex) {
                string msg = string.Format("[E]CRMWrapperBase RetrieveMultiple sex: {0}-{1}", sex, sex.Detail.InnerText);

                string errorCode = CRMUtil.GetErrorCode(sex);
                if (errorCode == "0x80040217") {
                    msg = "[E]CRMWrapperBase RetrieveMultiple Object not found exception.";
                }

                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                if (errorCode == "0x80040217") {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase RetrieveMultiple ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return businessEntityCollection;
        }

        /// <summary>
        /// Creates a new entity on the server.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="admin"></param>
        /// <returns></returns>
        public Guid Create(InternalBusinessEntity e, bool admin) {
            // Guid.Empty is returned only if the service itself returns it. Any failure throws
            // instead of returning the empty Guid.
            Guid retResult = Guid.Empty;
            try {
                if (!admin) {
                    retResult = userService.Create(e);
                } else {
                    retResult = adminService.Create(e);
                }
            } catch (SoapException sex) {
                // en pensant que c'est une erreur avec le wrapper un message d'erreur user friendly va etre unqiuiement genere dans WrapperExceptionModule
                // pour afficher le vrai message d'erreur:
                // * apres le retour ou la hierarchie des methodes est remontee on obtient le vrai message SoapException qui est entoure par le CRMWrapperException
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Create ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("Create soap: " + sex.Detail.InnerText, sex);
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture, "[E]CRMWrapperBase Create ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return retResult;
        }

        /// <summary>
        /// Nombre d'utilisateurs actifs du CRM, garde en cache 20 minutes
        /// </summary>
        public int ActiveUsersCount {
            get {
                const string cacheKey = "ActiveUsersCount";
                // The count is shared by everyone through the application cache under a fixed key.
                // It is not kept per organization or per user.
                if (ZenreNo.Settings.Cache.CurrentCache.Exists(cacheKey)) {
                    return (int)ZenreNo.Settings.Cache.CurrentCache.Get(cacheKey);
                }
                int count = 0;
                try {
                    // Counts enabled system users with an aggregate fetch. The alias "Count" must
                    // match the element name looked for in the result below.
                    string fetchXml = "<fetch mapping=\"logical\" aggregate=\"true\"><entity name=\"systemuser\"><attribute name=\"systemuserid\" aggregate=\"count\" alias=\"Count\"/><filter><condition attribute=\"isdisabled\" operator=\"eq\" value=\"false\" /></filter></entity></fetch>";
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[V]CRMWrapperBase ActiveUsersCount fetch1: {0}", fetchXml), CRMTraceSwitch.Sw.Info);
                    }
                    string fetchResult = string.Empty;
                    // Before initialization no fetch is sent. The empty result then gives 0, and
                    // that 0 is neither cached nor reported as an error.
                    if (isInitialized) {
                        fetchResult = adminAdminService.Fetch(fetchXml);
                    }
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[V]CRMWrapperBase ActiveUsersCount result: {0}", fetchResult), CRMTraceSwitch.Sw.Info);
                    }
                    // A 0 from an empty result is not cached. Only a value actually read from the
                    // response is kept for 20 minutes.
                    if (string.IsNullOrEmpty(fetchResult)) {
                        return 0;
                    }
                    try {
                        // An XML declaration is put in front before parsing. The reader walks
                        // forward to the first element named Count and reads its text as an int.
                        // Example: "<resultset><result><Count>42</Count></result></resultset>"
                        // gives 42.
                        using (StringReader sr = new StringReader("<?xml version='1.0'?>" + fetchResult))
                        using (XmlReader reader = XmlReader.Create(sr)) {
                            while (!reader.EOF) {
                                if (reader.IsStartElement("Count")) {
                                    // Text that is not an integer throws here. That failure
                                    // surfaces as CRMWrapperException "ActiveUsersCount Ex" with
                                    // the raw result traced.
                                    count = reader.ReadElementContentAsInt();
                                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                                        Trace.WriteLine(string.Format(
                                            CultureInfo.InvariantCulture,
                                            "[V]CRMWrapperBase ActiveUsersCount read : {0}", count), CRMTraceSwitch.Sw.Info);
                                    }
                                    // Caching happens only when a Count element is found. A
                                    // response without one returns 0 and sends the fetch again
                                    // next time.
                                    ZenreNo.Settings.Cache.CurrentCache.InsertMinutes(cacheKey, count, 20);
                                    break;
                                }
                                reader.Read();
                            }
                        }
                    } catch (Exception exr) {
                        if (CRMTraceSwitch.Sw.TraceError) {
                            Trace.WriteLine(string.Format(
                                CultureInfo.InvariantCulture,
                                "[E]CRMWrapperBase ActiveUsersCount Reading xml ex: {0}, XMLResult: {1}", exr, fetchResult), CRMTraceSwitch.Sw.Info);
                        }
                        throw new CRMWrapperException("ActiveUsersCount Ex", exr);
                    }
                } catch (SoapException sex) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[E]CRMWrapperBase ActiveUsersCount  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("ActiveUsersCount Sx", sex);
                } catch (CRMWrapperException) {
                    throw;
                } catch (Exception ex) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[E]CRMWrapperBase ActiveUsersCount ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("ActiveUsersCount Ex", ex);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[V]CRMWrapperBase ActiveUsersCount Count: {0}", count), CRMTraceSwitch.Sw.Info);
                }
                return count;
            }
        }

        /// <summary>
        /// Compte les enregistrements d'une entite avec un filtre fetch optionnel
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="primaryKeyName"></param>
        /// <param name="extFilter"></param>
        /// <param name="all"></param>
        /// <returns></returns>
        public int FetchCount(string schemaName, string primaryKeyName, string extFilter, bool all) {
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase FetchCount BEG schemaName: {0}, all: {1}, primaryKeyName: {2}, extFilter: {3}",
                    schemaName, all, primaryKeyName, extFilter), CRMTraceSwitch.Sw.Info);
            }
            int count = 0;
            StringBuilder sb = new StringBuilder();
            try {
                // The entity and attribute names are XML-escaped before they go into the fetch
                // text. Example: a name containing a double quote becomes &quot; so the attribute
                // stays well-formed.
                sb.AppendFormat("<fetch mapping=\"logical\" aggregate=\"true\"><entity name=\"{0}\">", System.Security.SecurityElement.Escape(schemaName));
                sb.AppendFormat("<attribute name=\"{0}\" aggregate=\"count\" alias=\"Count\"/>", System.Security.SecurityElement.Escape(primaryKeyName));
                if (!string.IsNullOrEmpty(extFilter)) {
                    // The filter is inserted as is, between the count attribute and the closing
                    // entity tag. It must be a complete fetch fragment that is valid inside
                    // <entity>, such as a <filter> element.
                    sb.Append(extFilter);
                }
                sb.Append("</entity></fetch>");
                string fetchXml = sb.ToString();
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[V]CRMWrapperBase FetchCount fetch1: {0}", fetchXml), CRMTraceSwitch.Sw.Info);
                }
                string fetchResult = string.Empty;
                if (isInitialized) {
                    // Always sent through the privileged account, so the count includes records
                    // the signed-in user could not see.
                    fetchResult = adminAdminService.Fetch(fetchXml);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[V]CRMWrapperBase FetchCount result: {0}", fetchResult), CRMTraceSwitch.Sw.Info);
                }
                // An empty result, including the case where the wrapper is not initialized,
                // returns 0 without an error.
                if (string.IsNullOrEmpty(fetchResult)) {
                    return 0;
                }
                try {
                    using (StringReader sr = new StringReader("<?xml version='1.0'?>" + fetchResult))
                    using (XmlReader reader = XmlReader.Create(sr)) {
                        // As in ActiveUsersCount, only the first Count element is read. Unlike
                        // there, the result is never cached.
                        while (!reader.EOF) {
                            if (reader.IsStartElement("Count")) {
                                count = reader.ReadElementContentAsInt();
                                if (CRMTraceSwitch.Sw.TraceVerbose) {
                                    Trace.WriteLine(string.Format(
                                        CultureInfo.InvariantCulture,
                                        "[V]CRMWrapperBase FetchCount read : {0}", count), CRMTraceSwitch.Sw.Info);
                                }
                                break;
                            }
                            reader.Read();
                        }
                    }
                } catch (Exception exr) {
                    if (CRMTraceSwitch.Sw.TraceError) {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[E]CRMWrapperBase FetchCount Reading xml ex: {0}, XMLResult: {1}", exr, fetchResult), CRMTraceSwitch.Sw.Info);
                    }
                    throw new CRMWrapperException("FetchCount Ex", exr);
                }
            } catch (SoapException sex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[E]CRMWrapperBase FetchCount  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("FetchCount Sx", sex);
            } catch (CRMWrapperException) {
                throw;
            } catch (Exception ex) {
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[E]CRMWrapperBase FetchCount ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("FetchCount Ex", ex);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase FetchCount Count: {0}", count), CRMTraceSwitch.Sw.Info);
            }
            return count;
        }
        #endregion

        /// <summary>
        /// Le format de nom pour les utilisateurs
        /// </summary>
        public virtual int FullNameFormat {
            get { return _FullNameFormat; }
            set { _FullNameFormat = value; }
        }

        /// <summary>
        /// Le format de nom pour les utilisateurs sous le format de string
        /// </summary>
        public virtual string FullNameFormatName {
            get { return _FullNameFormatName; }
            set { _FullNameFormatName = value; }
        }

        /// <summary>
        /// Construit un Fullname en fonction des préférences du portail.
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="midName"></param>
        /// <returns></returns>
        public virtual string MakeFullName(string firstName, string lastName, string midName) {
            if (CRMTraceSwitch.Sw.TraceError) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase MakeFullName BEG FullNameFormat: {0}, FullNameFormatName: {1}.",
                    FullNameFormat,
                    FullNameFormatName
                    ), CRMTraceSwitch.Sw.Info);
            }
            // Last name alone is the fallback for FullNameFormat -1 (the default) and for any
            // format not listed. Null parts format as empty text. Example with first "Ana", last
            // "Ruiz", middle "M": LastNameCommaFirstName gives "Ruiz, Ana", LastNameFirstName
            // gives "Ruiz Ana", LastNameTogetherFirstName gives "RuizAna",
            // FirstNameCommaMiddleNameCommaLastName gives "Ana, M, Ruiz".
            string result = lastName;
            switch (FullNameFormat) {
                case (int)SELTATIXFullNameDisplay.LastNameCommaFirstName:
                    result = string.Format("{0}, {1}", lastName, firstName);
                    break;
                case (int)SELTATIXFullNameDisplay.FirstName:
                    result = firstName;
                    break;
                // The initial and full middle-name formats produce the same text. The middle value
                // is used exactly as passed, so the caller decides whether it is an initial.
                case (int)SELTATIXFullNameDisplay.LastNameCommaFirstNameCommaMiddleInitial:
                    result = string.Format("{0}, {1}, {2}", lastName, firstName, midName);
                    break;
                case (int)SELTATIXFullNameDisplay.FirstNameCommaMiddleInitialCommaLastName:
                    result = string.Format("{0}, {1}, {2}", firstName, midName, lastName);
                    break;
                case (int)SELTATIXFullNameDisplay.LastNameCommaFirstNameCommaMiddleName:
                    result = string.Format("{0}, {1}, {2}", lastName, firstName, midName);
                    break;
                case (int)SELTATIXFullNameDisplay.FirstNameCommaMiddleNameCommaLastName:
                    result = string.Format("{0}, {1}, {2}", firstName, midName, lastName);
                    break;
                case (int)SELTATIXFullNameDisplay.LastNameFirstName:
                    result = string.Format("{0} {1}", lastName, firstName);
                    break;
                case (int)SELTATIXFullNameDisplay.LastNameTogetherFirstName:
                    result = string.Format("{0}{1}", lastName, firstName);
                    break;
            }
            if (CRMTraceSwitch.Sw.TraceError) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase MakeFullName END result: {0}.",
                    result
                    ), CRMTraceSwitch.Sw.Info);
            }
            return result;
        }//end MakeFullName

        /// <summary>
        /// Le prefixe des noms de schema
        /// </summary>
        public virtual string SchemaNamePrefix {
            get { return _SchemaNamePrefix; }
            set { _SchemaNamePrefix = value; }
        }

        /// <summary>
        /// Crm back up folder
        /// </summary>
        public virtual string CrmBackupFolder {
            get {
                // When no folder is set, the system temporary folder is returned but not stored.
                // Changing that folder later changes the result.
                if (string.IsNullOrEmpty(_CrmBackupFolder)) {
                    return System.IO.Path.GetTempPath();
                }
                return _CrmBackupFolder;
            }
            set {
                _CrmBackupFolder = value;
            }
        }

        #region RequestParameters proprietes du Crm request
        /// <summary>
        /// L'Id de l'entité (je contact.aspx?id=ce_guid)
        /// </summary>
        private Guid _requestEntityID = Guid.Empty;

        /// <summary>
        /// Le status pour savoir si l'Id du crm référence une entité du crm ou autre chose quelconque
        /// </summary>
        private bool? _IsCrmEntityID = null;

        /// <summary>
        /// le nom de l'entité (je contact.aspx?typename=contact)
        /// </summary>
        private string _requestEntityTypename = string.Empty;

        /// <summary>
        /// Le code de l'entité (je contact.aspx?type=2)
        /// </summary>
        private string _requestEntityTypeCode = string.Empty;


        /// <summary>
        /// Le nom de l'organisation (je contact.aspx?orgname=mon_org)
        /// </summary>
        private string _RequestOrgName = string.Empty;

        /// <summary>
        /// Le lcid du user (je contact.aspx?userlcid=1033) default current_ui
        /// </summary>
        private int _requestUserLCID = -1;
        /// <summary>
        /// Le lcid de l'organisation (je contact.aspx?orglcid=1033) default current_ui
        /// </summary>
        private int _requestOrgLCID = -1;
        /// <summary>
        /// Le lcid du user de facon string
        /// </summary>
        private string _requestUserLCIDStr = string.Empty;
        /// <summary>
        /// le lcid de l'organisation de facon string
        /// </summary>
        private string _requestOrgLCIDStr = string.Empty;

        /// <summary>
        /// Retrieves the GUID from the request.
        /// </summary>
        public Guid RequestEntityID {
            get {
                // The id is parsed once and then kept. A malformed value makes the Guid
                // constructor throw FormatException on every read. A value that parses to
                // Guid.Empty is parsed again on each read.
                if (Guid.Empty == _requestEntityID && HttpContext.Current != null) {
                    string strGuid = HttpContext.Current.Request["id"];
                    if (!string.IsNullOrEmpty(strGuid)) {
                        _requestEntityID = new Guid(strGuid);
                    }
                }
                return _requestEntityID;
            }
        }

        /// <summary>
        /// L'Id de l'entité en cours
        /// </summary>
        public static string RequestEntityIDStr {
            // Static and never cached. It returns the raw text, braces included, read from the
            // current request each time.
            get {
                if (HttpContext.Current != null) {
                    string strGuid = HttpContext.Current.Request["id"];
                    if (!string.IsNullOrEmpty(strGuid)) {
                        return strGuid;
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Vrai si l'id du crm référence une entité du crm
        /// </summary>
        public bool IsCrmEntityID {
            get {
                // The result is fixed on first read inside a request. An id is taken as a CRM
                // entity id only when it contains "{". Example: "{2B57DA04-...}" gives true, and
                // the same Guid without braces gives false.
                if (!_IsCrmEntityID.HasValue && HttpContext.Current != null) {
                    string strGuid = HttpContext.Current.Request["id"];
                    if (!string.IsNullOrEmpty(strGuid)) {
                        _IsCrmEntityID = (strGuid.IndexOf('{') > -1);
                    } else {
                        _IsCrmEntityID = false;
                    }
                }
                // Read outside a request, nothing is cached and false is returned.
                if (!_IsCrmEntityID.HasValue) {
                    return false;
                }
                return _IsCrmEntityID.Value;
            }
        }
        /// <summary>
        /// Vrai si la demande contient la valeur du crm "ucrm"
        /// </summary>
        public bool RequestHasCrmMark {
            get {
                if (HttpContext.Current != null) {
                    // Any non-empty "ucrm" value marks the request as coming from CRM; the value
                    // itself is not checked.
                    string strGuid = HttpContext.Current.Request["ucrm"];
                    if (!string.IsNullOrEmpty(strGuid)) {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Retrieves the type name from the request.
        /// </summary>
        public string RequestEntityTypename {
            get {
                // The value is read from the combined request collection (query string, form,
                // cookies, server variables). An absent or empty value is looked up again on each
                // read.
                if (string.IsNullOrEmpty(_requestEntityTypename) && HttpContext.Current != null) {
                    object typeName = HttpContext.Current.Request["typename"];
                    if (typeName != null && typeName is string) {
                        _requestEntityTypename = (string)typeName;
                    }
                }
                return _requestEntityTypename;
            }
        }

        /// <summary>
        /// Retrieves the type code from the request.
        /// </summary>
        public string RequestEntityTypeCode {
            get {
                if (string.IsNullOrEmpty(_requestEntityTypeCode) && HttpContext.Current != null) {
                    object typeName = HttpContext.Current.Request["type"];
                    if (typeName != null && typeName is string) {
                        _requestEntityTypeCode = (string)typeName;
                    }
                }
                return _requestEntityTypeCode;
            }
        }

        /// <summary>
        /// Retrieves the org name from the request.
        /// </summary>
        public virtual string RequestOrgName {
            // An empty org name is not cached, so it is read from the request again each time.
            get {
                if (string.IsNullOrEmpty(_RequestOrgName)&& HttpContext.Current != null) {
                    string orgName = HttpContext.Current.Request["orgname"];
                    if (!string.IsNullOrEmpty(orgName)) {
                        _RequestOrgName = orgName;
                    }
                }
                return _RequestOrgName;
            }
        }

        /// <summary>
        /// Retrieves if localization should be done
        /// </summary>
        public bool ShouldLocalize {
            get {
                // The checks run in order. Outside CRM, or on version "CRM_3", localization is
                // always done. Otherwise it is skipped only when the user and org LCIDs are equal.
                // Example: 1036 and 1036 gives false, 1036 and 1033 gives true.
                if (!IsUnderCRM) {//on n'est pas dans crm : on localise pas
                    return true;
                }
                if (CrmVersion == "CRM_3") {
                    return true;
                }
                if (RequestUserLCID == RequestOrgLCID) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Retrieves the LCID de l'utilisateur sans culture speciale
        /// </summary>
        public int RequestUserBaseLCID {
            get {
                // Example: 1036 (fr-FR) gives 12, the neutral "fr". A neutral culture such as 12
                // stays 12, because its parent is the invariant culture, which differs.
                return baseLCID(RequestUserLCID);
            }
        }
        /// <summary>
        /// Retrieves the LCID from the request.
        /// </summary>
        public int RequestUserLCID {
            get {
                // A parsed value is stored and returned from then on. With no parameter, the
                // current UI culture is returned but not stored, so it follows the thread culture
                // on each read.
                if (-1 == _requestUserLCID && HttpContext.Current != null) {
                    string wLcid = HttpContext.Current.Request["userlcid"];
                    if (!string.IsNullOrEmpty(wLcid) 
                        && int.TryParse(wLcid, out _requestUserLCID)) {
                        return _requestUserLCID;
                    }
                    return Thread.CurrentThread.CurrentUICulture.LCID;
                }
                return _requestUserLCID;
            }
        }

        /// <summary>
        /// Retourne le parent du LCID ou le LCID si pas de parent (Regional Setting
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        public int baseLCID(int LCID) {
            // The CultureInfo constructor throws for an LCID the system does not know, for example
            // 0 or a made-up number. Callers must pass a valid LCID.
            CultureInfo c = new CultureInfo(LCID);
            int newLCID = LCID;
            // Only one level is climbed. For a neutral culture this returns the invariant
            // culture's LCID (127), not the value passed in.
            if (c.Parent != null && c.Parent.LCID != c.LCID) {
                newLCID = c.Parent.LCID;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase baseLCID LCID: {0}, newLCID: {1}",
                    LCID, newLCID), CRMTraceSwitch.Sw.Info);
            }
            return newLCID;
        }

        /// <summary>
        /// Retourne vrai si le parametre est le LCID parent ou LCID de l'organisation
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        public bool IsParentOfCrmOrgLCID(int LCID) {
            // Walks up from the org LCID until it meets the argument or a culture that is its own
            // parent (the invariant culture). Example: org 1036, argument 12 gives true. Org 1036,
            // argument 1033 walks 1036, 12, 127 and gives false.
            int orgLCID = RequestOrgLCID;
            while (orgLCID != LCID) {
                CultureInfo c = new CultureInfo(orgLCID);
                if (c.Parent == null || c.Parent.LCID == c.LCID) {
                    break;
                }
                orgLCID = c.Parent.LCID;
                if (orgLCID == LCID) {
                    break;
                }
            }

            bool _IsParentOfCrmOrgLCID = orgLCID == LCID;
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]CRMWrapperBase IsParentOfCrmOrgLCID LCID: {0}, isParent: {1}",
                    LCID, _IsParentOfCrmOrgLCID), CRMTraceSwitch.Sw.Info);
            }
            return _IsParentOfCrmOrgLCID;
        }

        /// <summary>
        /// Retrieves the Org LCID from the request.
        /// </summary>
        public int RequestOrgLCID {
            get {
                // Same rule as RequestUserLCID: a parsed "orglcid" is kept, and its absence falls
                // back to the UI culture without storing it.
                if (-1 == _requestOrgLCID && HttpContext.Current != null) {
                    string wLcid = HttpContext.Current.Request["orglcid"];
                    if (!string.IsNullOrEmpty(wLcid)
                        && int.TryParse(wLcid, out _requestOrgLCID)) {
                        return _requestOrgLCID;
                    }
                    return Thread.CurrentThread.CurrentUICulture.LCID;
                }
                return _requestOrgLCID;
            }
        }

        /// <summary>
        /// Retrieves the language from the request.
        /// </summary>
        public virtual string RequestUserLCIDStr {
            get {
                // Only non-empty text is stored. The string is not checked to be a number, unlike
                // RequestUserLCID.
                if (string.IsNullOrEmpty(_requestUserLCIDStr) && HttpContext.Current != null) {
                    string aLCID = HttpContext.Current.Request["userlcid"];
                    if (!string.IsNullOrEmpty(aLCID)) {
                        _requestUserLCIDStr = aLCID;
                    }
                }
                return _requestUserLCIDStr;
            }
        }

        /// <summary>
        /// Retrieves the org language from the request.
        /// </summary>
        public virtual string RequestOrgLCIDStr {
            get {
                if (string.IsNullOrEmpty(_requestOrgLCIDStr) && HttpContext.Current != null) {
                    string aLCID = HttpContext.Current.Request["orglcid"];
                    if (!string.IsNullOrEmpty(aLCID)) {
                        _requestOrgLCIDStr = aLCID;
                    }
                }
                return _requestOrgLCIDStr;
            }
        }

        /// <summary>
        /// Retrieves if the client is under CRM.
        /// </summary>
        public virtual bool IsUnderCRM {
            get {
                // A request counts as coming from CRM with the "ucrm" mark, or with both a type
                // name and a braced id. A type name alone is not enough.
                return (RequestHasCrmMark || ((!string.IsNullOrEmpty(RequestEntityTypename) && IsCrmEntityID)));
            }
        }

        /// <summary>
        /// Retrieves if we are in new entity creation mode.
        /// </summary>
        /// <remarks>
        /// <para>If the client is under CRM and a parameter "typename" has been given, but no id, it's a create request.</para>
        /// <para>Ex: http://localhost/Settings/contact.aspx?entityType=1&parentSite=%7b2B57DA04-2D23-DC11-A82A-0018FE2D0FD3%7d&typename=contact</para>
        /// </remarks>
        public virtual bool IsInEntityCreationMode {
            get {
                // The test is an empty RequestEntityID. Under the "ucrm" mark with no id, the
                // request counts as a creation. A malformed id throws from RequestEntityID instead
                // of returning false.
                bool result = (IsUnderCRM && RequestEntityID == Guid.Empty);
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[V]CRMWrapperBase IsInEntityCreationMode: {0}",
                            result), CRMTraceSwitch.Sw.Info);
                }
                return result;
            }
        }

        /// <summary>
        /// Implementation of CRMSimulation
        /// </summary>
        private bool _CRMSimulationInitiated = false;
        /// <summary>
        /// Implementation of CRMSimulation
        /// </summary>
        private bool _CRMSimulation = false;

        /// <summary>
        /// Simulation de l'environnement CRM, gardee en session.
        /// </summary>
        public bool CRMSimulation {
            get {
                // The session value is read once per wrapper instance. A later change to the
                // session value made elsewhere is not seen by this instance. Without a session the
                // flag stays false and is read again next time.
                if (!_CRMSimulationInitiated && System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null) {
                    object CRMSimulation = System.Web.HttpContext.Current.Session["CRMSimulation"];
                    if (CRMSimulation != null && CRMSimulation is bool) {
                        _CRMSimulation = (bool)CRMSimulation;
                    }
                    _CRMSimulationInitiated = true;
                }
                return _CRMSimulation;
            }
            set {
                _CRMSimulation = value;
                // The setter changes this instance even when there is no session. In that case the
                // value is not saved and is lost with the instance.
                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null) {
                    System.Web.HttpContext.Current.Session["CRMSimulation"] = value;
                }
            }
        }
        /// <summary>
        /// Vrai si on simule l'environnement CRM.
        /// </summary>
        public bool IsCRMSimulation {
            get { return CRMSimulation; }
        }
        #endregion

        /// <summary>
        /// The TargetFieldType determines which type of field should be localized by the CRMWrapperBase
        /// </summary>
        public enum TargetFieldType {
            /// <summary>
            /// Sets the value to All
            /// </summary>
            All = 0,
            /// <summary>
            /// Sets the value to ValidForCreate
            /// </summary>
            ValidForCreate = 1,
            /// <summary>
            /// Sets the value to ValidForUpdate
            /// </summary>
            ValidForUpdate = 2,
            /// <summary>
            /// Sets the value to ValidForRead
            /// </summary>
            ValidForRead = 3
        }
    }
}
