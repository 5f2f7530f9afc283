/*
 * Builds and holds the profile of the person behind the current web request, choosing its source
 * by the portal's authentication mode. In Forms mode it copies the signed-in membership user, or,
 * for a visitor, fills the fields from the wrapper's CRM system user and wraps them in a
 * placeholder membership user. In every other mode it loads the CRM system user behind the wrapper
 * and looks up a matching membership record by domain name. The constructor needs
 * HttpContext.Current with a PortalSettings entry in Items, and PortalSecurity.Wrapper for every
 * CRM call. Price list and currency are derived on read from the customer record through cached
 * entity fetches, Update writes edits back along the same mode split, and GetCurrent and
 * SetCurrent share one instance per request through HttpContext.Items.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Configuration.Provider;
using System.Security.Principal;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper;

using ZenreNo.Configuration;
using ZenreNo.Country;
using ZenreNo.Security;
using ZenreNo.Settings;

using ZenreNo.Authentication;

namespace ZenreNo.Authentication
{
    /// <summary>
    /// Most members are plain field and property pairs filled by one of the Init methods. The
    /// derived members query CRM through the entity cache on each read, except CRMRoles and
    /// portalSettings, which keep their first result in the instance.
    /// </summary>
    public class ZenreNoUser : IZenreNoUser
    {
        // User Authentication
        public AuthenticationMode _UserAuthentication;
        /// <summary>
        /// The constructor sets this to Forms or Windows to match the portal mode. Update treats
        /// None like Forms when the portal itself runs Forms.
        /// </summary>
        public AuthenticationMode UserAuthentication
        {
            get { return _UserAuthentication; }
            set { _UserAuthentication = value; }
        }

        /// <summary>
        /// Key of the user record. It holds the membership key for signed-in Forms users and stays
        /// Guid.Empty for anonymous visitors. In the other mode it holds the CRM system user id,
        /// which a membership match replaces.
        /// </summary>
        public Guid _ProviderUserKey = Guid.Empty;
        public Guid ProviderUserKey
        {
            get { return _ProviderUserKey; }
            set { _ProviderUserKey = value; }
        }

        /// <summary>
        /// Id of the CRM user whose rights back CRM calls, and the id CRMRoles is loaded for. For
        /// anonymous and Windows users it equals the wrapper's or the system user's id.
        /// </summary>
        public Guid _CrmImpersonateId = Guid.Empty;
        public Guid CrmImpersonateId
        {
            get { return _CrmImpersonateId; }
            set { _CrmImpersonateId = value; }
        }

        /// <summary>
        /// Starts true and turns false only when one of the InitFrom methods runs; InitAnonymous
        /// sets it true again.
        /// </summary>
        public bool _IsAnonymous = true;
        public bool IsAnonymous
        {
            get { return _IsAnonymous; }
            set { _IsAnonymous = value; }
        }

        /// <summary>
        /// Defaults to false. InitWithSystemUser sets it from the configured CRM admin role check,
        /// and InitAnonymous forces it back to false afterwards.
        /// </summary>
        public bool _IsAdmin = false;
        public bool IsAdmin
        {
            get { return _IsAdmin; }
            set { _IsAdmin = value; }
        }

        /// <summary>
        /// The CRM record that stands for the user, and its type name selects the rule in
        /// DefaultPriceListId. It is null until an Init method runs. Anonymous and Windows users
        /// get a record of type systemuser, and membership users get the one their membership user
        /// supplies.
        /// </summary>
        public CrmCustomerId CrmCustomer;
        /// <summary>
        /// While CrmCustomer is null, reads give String.Empty and writes are dropped, so callers
        /// need not test it first.
        /// </summary>
        public String CrmCustomerTypeName
        {
            get
            {
                if (CrmCustomer != null)
                {
                    return CrmCustomer.typeName;
                } 
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                if (CrmCustomer != null)
                {
                    CrmCustomer.typeName = value; 
                }
            }
        }

        /// <summary>
        /// Same null handling as the type name: Guid.Empty when there is no customer record, and
        /// the setter is ignored.
        /// </summary>
        public Guid CrmCustomerCrmId
        {
            get
            {
                if (CrmCustomer != null)
                {
                    return CrmCustomer.CrmId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set
            {
                if (CrmCustomer != null)
                {
                    CrmCustomer.CrmId = value;
                }
            }
        }

        /// <summary>
        /// Returns null instead of calling through when no customer record is set.
        /// </summary>
        public DynEntity CrmCustomerGetDynUser(CRMWrapperBase wrapper, ResetWrapperHandler fn)
        {
            if (CrmCustomer != null)
            {
                return CrmCustomer.GetDynUser(wrapper, fn);
            }
            return null;
        }
        
        /// <summary>
        /// True when AsMembershipUser is not a real membership record. That is the case for the
        /// placeholder built for an anonymous Forms visitor, and for a Windows user with no
        /// membership match, whose AsMembershipUser is then null.
        /// </summary>
        public bool DummyMembership { get { return _DummyMembership; } set { _DummyMembership = value; } }

        // Helpers
        CRMWrapperBase wrapper
        {
            // Read fresh from PortalSecurity on every access, so each CRM call in this class uses
            // whatever wrapper is current at the moment of the call.
            get
            {
                return PortalSecurity.Wrapper;
            }
        }
        /// <summary>
        /// Passed as the reset handler to every GetFromCache call in this class; it binds the given
        /// entity to the current PortalSecurity wrapper.
        /// </summary>
        public static void ResetWrapper(DynEntity dyn)
        {
            dyn.SetWrapper(PortalSecurity.Wrapper);
        }

        // Profile ( Forms only ) - start
        private string[] _CRMRoles = null;

        private PortalSettings _portalSettings;
        public PortalSettings portalSettings
        {
            get
            {
                // Loaded lazily from the request's Items. While no entry is there the field stays
                // null and each access looks again. Outside a request HttpContext.Current is null
                // and this access throws.
                if (this._portalSettings == null)
                    this._portalSettings = ((PortalSettings)HttpContext.Current.Items["PortalSettings"]);

                return this._portalSettings;
            }
        }

        public String[] CRMRoles
        {
            get
            {
                // Fetched once per instance for CrmImpersonateId; changing CrmImpersonateId
                // afterwards does not refresh the cached roles.
                if (this._CRMRoles == null)
                {
                    this._CRMRoles = this.wrapper.GetStrUserRoles(this.CrmImpersonateId);
                }
                return this._CRMRoles;
            }
        }

        /// <summary>
        /// Set by the constructor to one of three things: the signed-in membership user, a
        /// placeholder built for an anonymous Forms visitor, or the membership match of a Windows
        /// user, which may be null.
        /// </summary>
        ZenreNoMembershipUser _AsMembershipUser;
        public System.Web.Security.MembershipUser AsMembershipUser
        {
            get
            {
                return _AsMembershipUser;
            }
        }

        public ADNDynSystemUser GetImpersonateUser(CRMWrapperBase wWrapper)
        {
            ADNDynSystemUser.GetFromCache<ADNDynSystemUser>("systemuser", wWrapper, ResetWrapper, CrmImpersonateId);
            // In Forms mode the membership user decides; for a visitor that is the placeholder
            // built with the wrapper's user as impersonation id. Otherwise the result is the
            // cached system user of the wrapper's own user id, not CrmImpersonateId.
            if (this.portalSettings.AuthMode == AuthenticationMode.Forms)
            {
                return this._AsMembershipUser.GetImpersonateUser(wWrapper);
            }
            else
            {
                return ADNDynSystemUser.GetFromCache<ADNDynSystemUser>("systemuser", wWrapper, ResetWrapper, wWrapper.userId);
            }
        }

        #region Default Pricelist section & Default currency
        /// <summary>
        /// Default pricelist currency
        /// </summary>
        public ADNDynTransactionCurrency DefaultCurrencyID
        {
            // This is the end of the chain DefaultPriceListId, DefaultPriceList,
            // DefaultCurrencyId. An empty id at any step yields null here instead of a cache
            // lookup with Guid.Empty.
            get
            {
                Guid pid = this.DefaultCurrencyId;
                if (pid != Guid.Empty)
                {
                    return ADNDynTransactionCurrency.GetFromCache<ADNDynTransactionCurrency>("transactioncurrency", wrapper, ResetWrapper, pid);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Default pricelist currency
        /// </summary>
        public Guid DefaultCurrencyId
        {
            get
            {
                ADNDynPricelevel x = this.DefaultPriceList;

                // Without a price list there is no currency, so Guid.Empty is passed up and
                // DefaultCurrencyID turns it into null.
                if(x != null)
                {
                    return x.transactioncurrencyid;
                } else
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Default pricelist
        /// </summary>
        public ADNDynPricelevel DefaultPriceList
        {
            get
            {
                Guid pid = this.DefaultPriceListId;
                // Guid.Empty from DefaultPriceListId means no price list, so no fetch is made.
                if (pid != Guid.Empty)
                {
                    return ADNDynPricelevel.GetFromCache<ADNDynPricelevel>("pricelevel", wrapper, ResetWrapper, pid);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Resolves by customer type. An account uses its own default price level, and a contact
        /// uses its own but falls back one step to its parent customer. Any other type, such as the
        /// systemuser record given to anonymous and Windows users, yields Guid.Empty.
        /// </summary>
        public virtual Guid DefaultPriceListId
        {
            get
            {
                // The customer entity is fetched before the switch, even when the type matches no
                // case, and CrmCustomer must be set or this dereference throws.
                DynEntity caller = this.CrmCustomer.GetDynUser(wrapper, ResetWrapper);

                switch (this.CrmCustomer.typeName)
                {
                    case "account":
                        return ((TELVELORDynAccount)caller).defaultpricelevelid;

                    case "contact":
                        Guid pid = ((TELVELORDynContact)caller).defaultpricelevelid;
                        // Example: a contact with no price level whose parent is an account with
                        // price level P returns P. If the contact has its own level, or no parent,
                        // that value is returned and the parent is never read.
                        if (pid == Guid.Empty && ((TELVELORDynContact)caller).parentcustomerid != Guid.Empty)
                        {
                            // Only one step up: a parent contact's own empty level is returned as
                            // is. A parent type other than account or contact falls through to
                            // return the contact's empty id.
                            switch (((TELVELORDynContact)caller).parentCustomerType)
                            {
                                case "account":
                                    TELVELORDynAccount account = TELVELORDynAccount.GetFromCache<TELVELORDynAccount>("account", wrapper, ResetWrapper, ((TELVELORDynContact)caller).parentcustomerid);
                                    return account.defaultpricelevelid;

                                case "contact":
                                    TELVELORDynContact contact = TELVELORDynContact.GetFromCache<TELVELORDynContact>("contact", wrapper, ResetWrapper, ((TELVELORDynContact)caller).parentcustomerid);
                                    return contact.defaultpricelevelid;
                            }
                        }
                        return pid;
                }
                return Guid.Empty;
            }
        }
        #endregion

        // Profile ( Forms only ) - end

        public static ZenreNoUser GetCurrent()
        {
            // Per-request store: each request's Items dictionary holds at most one current user
            // under this key. Outside a request this returns null.
            if (HttpContext.Current != null)
            {
                return (ZenreNoUser)HttpContext.Current.Items["CurrentUser"];
            }
            return null;
        }

        public void SetCurrent()
        {
            // Stores this instance under the same key GetCurrent reads, replacing any earlier user
            // for the request. Outside a request it does nothing.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Items["CurrentUser"] = this;
            }
        }

        public ZenreNoUser()
        {
            // With verbose tracing on, portalSettings is first read here, outside the try, so a
            // failure at this point is not logged by the catch below.
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser Ctor BEG portalSettings.AuthMode: {0}", portalSettings.AuthMode), SecurityTraceSwitch.Sw.Info);
            try
            {

                // Order matters on both branches: the Init call runs first, because the
                // placeholder and the membership lookup read the UserName, Email and ids it sets.
                if (portalSettings.AuthMode == AuthenticationMode.Forms)
                {
                    UserAuthentication = AuthenticationMode.Forms;

                    // Membership.GetUser() without arguments returns the signed-in user or null.
                    // The cast expects the configured provider to hand out ZenreNoMembershipUser
                    // objects.
                    _AsMembershipUser = (ZenreNoMembershipUser)Membership.GetUser();
                    if (_AsMembershipUser != null)
                    {
                        // user logged in
                        DummyMembership = false;
                        InitFrom(_AsMembershipUser);
                    }
                    else
                    {
                        // anonymous
                        InitAnonymous(wrapper.userId);
                        // The visitor path needs a membership object too, so a placeholder is
                        // assembled below from the fields InitAnonymous just filled.
                        DateTime dtnow = DateTime.Now;
                        DateTime dtmin = new DateTime(1754, 1, 1);

                        DummyMembership = true;
                        // With this placeholder, AsMembershipUser is never null in Forms mode. It
                        // carries Guid.Empty as its key, the visitor's customer and impersonation
                        // ids, the current time for three date arguments and a fixed minimum date
                        // for the last two.
                        _AsMembershipUser = new ZenreNoMembershipUser(
                            Membership.Provider.Name,
                            UserName,
                            Guid.Empty,
                            CrmCustomer,
                            Email,
                            PasswordQuestion,
                            String.Empty,
                            false,
                            false,
                            dtnow,
                            dtnow,
                            dtnow,
                            dtmin,
                            dtmin,
                            portalSettings.PortalID,
                            portalSettings.BaseAlias,
                            CrmImpersonateId,
                            String.Empty,
                            String.Empty,
                            String.Empty,
                            false
                        );
                    }
                }
                else
                {
                    // Every mode other than Forms is handled as Windows, and the CRM system user
                    // behind the wrapper is the profile source.
                    UserAuthentication = AuthenticationMode.Windows;

                    InitFrom(wrapper.userId);
                    IsAdmin = false;
                    DateTime dtnow = DateTime.Now;
                    DateTime dtmin = new DateTime(1754, 1, 1);

                    #region HealthCheck - ValidateDomainUser
                    // The lookup uses the domain name that InitWithSystemUser copied into
                    // UserName. The second argument true asks the membership store to mark the
                    // user as online, per the Membership.GetUser(string, bool) contract.
                    _AsMembershipUser = (ZenreNoMembershipUser)Membership.GetUser(UserName, true);
                    #endregion
                    if (_AsMembershipUser != null)
                    {
                        DummyMembership = false;
                        // A membership match replaces the system user id as ProviderUserKey, and
                        // the cast requires that key to be a Guid; without a match the key stays
                        // the system user id.
                        ProviderUserKey = (Guid)_AsMembershipUser.ProviderUserKey;


                    }
                    else
                    {
                        DummyMembership = true;
                    }
                    if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ZenreNoUser Ctor _AsMembershipUser: {0}", _AsMembershipUser != null), SecurityTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[E]ZenreNoUser Ctor Get ex: {0}", ex), SecurityTraceSwitch.Sw.Info);
                // Rethrown after tracing, so a caller never receives a partly built instance.
                throw;
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser Ctor END Key: [{0}],userName: [{1}], UserAuthentication: {2}", ProviderUserKey.ToString(), UserName, UserAuthentication), SecurityTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Windows path: the one system user id serves as key, customer id and impersonation id,
        /// and the customer type is systemuser.
        /// </summary>
        protected virtual void InitFrom(Guid systemUserId)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser InitFrom BEG systemUserId: {0}", systemUserId), SecurityTraceSwitch.Sw.Info);

            IsAnonymous = false;
            ProviderUserKey = systemUserId;
            CrmCustomer = new CrmCustomerId("systemuser", systemUserId);
            CrmImpersonateId = systemUserId;

            InitWithSystemUser(systemUserId);
            
        }
        /// <summary>
        /// Copies profile fields from the cached system user and returns true only when that record
        /// was retrieved. On false every field keeps the value it had before. Both address blocks
        /// come from the same CRM address, so Bill and Ship start identical.
        /// </summary>
        protected Boolean InitWithSystemUser(Guid systemUserId)
        {
            ADNDynSystemUser dyn = ADNDynSystemUser.GetFromCache<ADNDynSystemUser>("systemuser", wrapper, ResetWrapper, systemUserId);
            if (dyn.Retrieved)
            {
                UserName = dyn.domainname;
                Email = dyn.internalemailaddress;
                UserFirstName = dyn.firstname;
                nickname = dyn.nickname;

                BillAddress1 = dyn.address1_line1;
                BillAddress2 = dyn.address1_line2;
                BillAddress3 = dyn.address1_line3;
                BillZip = dyn.address1_postalcode;
                BillCity = dyn.address1_city;
                BillCountry = dyn.address1_country;
                // Country and county ids are derived from the names, and unknown or empty names
                // give empty strings instead of errors.
                BillCountryID = GetCountryID(BillCountry);
                BillCounty = dyn.address1_county;
                BillCountyID = GetCountyID(BillCountry, BillCounty);
                BillPhone = dyn.address1_telephone1;
                BillFax = dyn.address1_fax;

                ShipAddress1 = dyn.address1_line1;
                ShipAddress2 = dyn.address1_line2;
                ShipAddress3 = dyn.address1_line3;
                ShipZip = dyn.address1_postalcode;
                ShipCity = dyn.address1_city;
                ShipCountry = dyn.address1_country;
                ShipCountryID = GetCountryID(ShipCountry);
                ShipCounty = dyn.address1_county;
                ShipCountyID = GetCountyID(ShipCountry, ShipCounty);
                ShipPhone = dyn.address1_telephone1;
                ShipFax = dyn.address1_fax;

                // The time zone code comes straight from CRM; users loaded through
                // InitFrom(ZenreNoMembershipUser) keep the default 0.
                UTCConversionTimezone = dyn.utcconversiontimezonecode;

                string adminRole = Config.CRMAdminRole;

                   // Admin status comes from the CRM role named in configuration, checked for this
                   // system user id.
                   IsAdmin = wrapper.IsInCRMUserRoles(adminRole, systemUserId);


                return true;
            }

            return false;
        }

        #region protected virtual void InitAnonymous(Guid wrapperUserId)
        /// <summary>
        /// The visitor borrows the wrapper's own CRM system user, taking its profile fields,
        /// customer id and impersonation id, while ProviderUserKey stays Guid.Empty.
        /// </summary>
        protected virtual void InitAnonymous(Guid wrapperUserId)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser InitAnonymous BEG wrapperUserId: {0}", wrapperUserId), SecurityTraceSwitch.Sw.Info);

            IsAnonymous = true;

            CrmCustomer = new CrmCustomerId("systemuser", wrapperUserId);
            CrmImpersonateId = wrapperUserId;

            // This value is overwritten by the system user's domain name when that record is
            // retrieved, so it only remains when the lookup fails.
            UserName = "Anonymous";

            InitWithSystemUser(wrapperUserId);
            // The wrapper's system user roles do not apply to an anonymous visitor.
            IsAdmin = false;
        }
        #endregion

        #region protected virtual void InitFrom(ZenreNoMembershipUser User)
        /// <summary>
        /// Forms path: copies the membership user's fields one for one. It takes the stored country
        /// and county ids rather than deriving them from the names, and leaves IsAdmin and
        /// UTCConversionTimezone untouched.
        /// </summary>
        protected virtual void InitFrom(ZenreNoMembershipUser User)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser InitFrom BEG ZenreNoMembershipUser: {0}", User.ProviderUserKey), SecurityTraceSwitch.Sw.Info);
            IsAnonymous = false;

            // Basic member data
            ProviderUserKey = (Guid)User.ProviderUserKey;
            // The customer record comes from the membership user, so its type, whether account,
            // contact or another, drives DefaultPriceListId.
            CrmCustomer = User.CustomerId;
            CrmImpersonateId = User.CrmImpersonateId; 


            // Extended member data
            UserName = User.UserName;
            // CrmEMail is the source of Email here, and Update writes Email back to the same
            // property.
            Email = User.CrmEMail;
            PasswordQuestion = User.PasswordQuestion;
            UserFirstName = User.UserFirstName;
            nickname = User.nickname;

            Company = User.Company;
            Sic = User.SIC;

            BillAddress1 = User.BillAddress1;
            BillAddress2 = User.BillAddress2;
            BillAddress3 = User.BillAddress3;
            BillZip = User.BillZip;
            BillCity = User.BillCity;
            BillCountry = User.BillCountry;
            BillCountryID = User.BillCountryID;
            BillCounty = User.BillCounty;
            BillCountyID = User.BillCountyID;
            BillPhone = User.BillPhone;
            BillFax = User.BillFax;

            ShipAddress1 = User.ShipAddress1;
            ShipAddress2 = User.ShipAddress2;
            ShipAddress3 = User.ShipAddress3;
            ShipZip = User.ShipZip;
            ShipCity = User.ShipCity;
            ShipCountry = User.ShipCountry;
            ShipCountryID = User.ShipCountryID;
            ShipCounty = User.ShipCounty;
            ShipCountyID = User.ShipCountyID;
            ShipPhone = User.ShipPhone;
            ShipFax = User.ShipFax;
        }
        #endregion

        // Extended Profile
        string _nickname = string.Empty;
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        #region Profile ( Forms only ) - start
        /// <summary>
        /// The profile properties from here on are plain storage. They default to empty strings,
        /// but the Init methods copy values from their source as they are.
        /// </summary>
        string _UserName = string.Empty;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        string _UserFirstName = string.Empty;
        public string UserFirstName
        {
            get { return _UserFirstName; }
            set { _UserFirstName = value; }
        }

        string _Email = string.Empty;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        int _UTCConversionTimezone = 0;
        public int UTCConversionTimezone
        {
            get { return _UTCConversionTimezone; }
            set { _UTCConversionTimezone = value; }
        }


        /// <summary>
        /// Only the membership path fills this. Update sends Question, not this value, when it
        /// changes the security question.
        /// </summary>
        string _PasswordQuestion = string.Empty;
        public string PasswordQuestion
        {
            get { return _PasswordQuestion; }
            set { _PasswordQuestion = value; }
        }

        bool _SendNewsletter = true;
        public bool SendNewsletter
        {
            get { return _SendNewsletter; }
            set { _SendNewsletter = value; }
        }

        string _Company = string.Empty;
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        string _Sic = string.Empty;
        public string Sic 
        {
            get { return _Sic; }
            set { _Sic = value; }
        }

        string _BillAddress1 = string.Empty;
        public string BillAddress1
        {
            get { return _BillAddress1; }
            set { _BillAddress1 = value; }
        }

        string _BillAddress2 = string.Empty;
        public string BillAddress2
        {
            get { return _BillAddress2; }
            set { _BillAddress2 = value; }
        }
        string _BillAddress3 = string.Empty;
        public string BillAddress3
        {
            get { return _BillAddress3; }
            set { _BillAddress3 = value; }
        }

        string _BillZip = string.Empty;
        public string BillZip
        {
            get { return _BillZip; }
            set { _BillZip = value; }
        }

        string _BillCity = string.Empty;
        public string BillCity
        {
            get { return _BillCity; }
            set { _BillCity = value; }
        }
        string _BillCountry = string.Empty;
        public string BillCountry
        {
            get { return _BillCountry; }
            set { _BillCountry = value; }
        }
        string _BillCountryID = string.Empty;
        public string BillCountryID
        {
            get { return _BillCountryID; }
            set { _BillCountryID = value; }
        }
        string _BillCounty = string.Empty;
        public string BillCounty
        {
            get { return _BillCounty; }
            set { _BillCounty = value; }
        }
        string _BillCountyID = string.Empty;
        public string BillCountyID
        {
            get { return _BillCountyID; }
            set { _BillCountyID = value; }
        }
        string _BillFax = string.Empty;
        public string BillFax
        {
            get { return _BillFax; }
            set { _BillFax = value; }
        }
        string _BillPhone = string.Empty;
        public string BillPhone
        {
            get { return _BillPhone; }
            set { _BillPhone = value; }
        }

        string _ShipAddress1 = string.Empty;
        public string ShipAddress1
        {
            get { return _ShipAddress1; }
            set { _ShipAddress1 = value; }
        }

        string _ShipAddress2 = string.Empty;
        public string ShipAddress2
        {
            get { return _ShipAddress2; }
            set { _ShipAddress2 = value; }
        }
        string _ShipAddress3 = string.Empty;
        public string ShipAddress3
        {
            get { return _ShipAddress3; }
            set { _ShipAddress3 = value; }
        }

        string _ShipZip = string.Empty;
        public string ShipZip
        {
            get { return _ShipZip; }
            set { _ShipZip = value; }
        }
        string _ShipCity = string.Empty;
        public string ShipCity
        {
            get { return _ShipCity; }
            set { _ShipCity = value; }
        }
        string _ShipCountry = string.Empty;
        public string ShipCountry
        {
            get { return _ShipCountry; }
            set { _ShipCountry = value; }
        }
        string _ShipCountryID = string.Empty;
        public string ShipCountryID
        {
            get { return _ShipCountryID; }
            set { _ShipCountryID = value; }
        }
        string _ShipCounty = string.Empty;
        public string ShipCounty
        {
            get { return _ShipCounty; }
            set { _ShipCounty = value; }
        }
        string _ShipCountyID = string.Empty;
        public string ShipCountyID
        {
            get { return _ShipCountyID; }
            set { _ShipCountyID = value; }
        }
        string _ShipFax = string.Empty;
        public string ShipFax
        {
            get { return _ShipFax; }
            set { _ShipFax = value; }
        }
        string _ShipPhone = string.Empty;
        public string ShipPhone
        {
            get { return _ShipPhone; }
            set { _ShipPhone = value; }
        }

        // ------------
        public bool _DummyMembership = true;
        
        /// <summary>
        /// Question, Answer and NewPwd are inputs for Update, which passes them to the membership
        /// user in Forms mode; no Init method fills them.
        /// </summary>
        string _Question = string.Empty;
        public string Question
        {
            get { return _Question; }
            set { _Question = value; }
        }

        string _Answer = string.Empty;
        public string Answer
        {
            get { return _Answer; }
            set { _Answer = value; }
        }

        string _NewPwd = string.Empty;
        public string NewPwd
        {
            get { return _NewPwd; }
            set { _NewPwd = value; }
        }

        public virtual bool hasPassword
        {
            get
            {
                // Reads the portal mode rather than UserAuthentication, so only a Forms portal
                // reports a password.
                return (portalSettings.AuthMode == AuthenticationMode.Forms);
            }
        }
        /// <summary>
        /// The membership provider must be a ZenreNoMembershipProvider, or the cast throws in
        /// Forms mode.
        /// </summary>
        public virtual bool hasCompany
        {
            get
            {
                // Both conditions must hold. Outside Forms the provider is never read, so the cast
                // cannot fail there.
                return (portalSettings.AuthMode == AuthenticationMode.Forms && ((ZenreNoMembershipProvider)Membership.Provider).AutoCreateParentAccount);
            }
        }

        /// <summary>
        /// Checks the password against the signed-in membership user, not this instance's UserName.
        /// Outside Forms it answers false without asking the provider.
        /// </summary>
        public virtual bool CheckPassword(String password)
        {
            if (portalSettings.AuthMode != AuthenticationMode.Forms)
            {
                return false;
            }

            ZenreNoMembershipUser User = (ZenreNoMembershipUser)Membership.GetUser();
            ZenreNoMembershipProvider provider = (ZenreNoMembershipProvider)Membership.Provider;
            return provider.CheckPassword(User.UserName, password, false, true);
        }

        /// <summary>
        /// Writes the edited profile back to the source chosen by mode; any error is traced and
        /// rethrown.
        /// </summary>
        public virtual void Update()
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser Update BEG UserName: {0}, UserAuthentication: {1}", UserName, UserAuthentication), SecurityTraceSwitch.Sw.Info);

            try
            {
                // An instance whose mode was never set holds the enum default None, and it still
                // saves through membership when the portal runs Forms.
                if ((UserAuthentication == AuthenticationMode.Forms || (UserAuthentication == AuthenticationMode.None && portalSettings.AuthMode == AuthenticationMode.Forms)))
                {
                    // The signed-in membership user is fetched anew instead of using
                    // AsMembershipUser. Only the country and county names are sent, not their ids.
                    ZenreNoMembershipUser User = (ZenreNoMembershipUser)Membership.GetUser();
                    User.CrmEMail = Email;
                    User.UserFirstName = UserFirstName;
                    User.nickname = nickname;

                    User.Company = Company;
                    User.SIC = Sic;

                    User.BillAddress1 = BillAddress1;
                    User.BillAddress2 = BillAddress2;
                    User.BillAddress3 = BillAddress3;
                    User.BillZip = BillZip;
                    User.BillCity = BillCity;
                    User.BillCountry = BillCountry;
                    User.BillCounty = BillCounty;
                    User.BillPhone = BillPhone;
                    User.BillFax = BillFax;

                    User.ShipAddress1 = ShipAddress1;
                    User.ShipAddress2 = ShipAddress2;
                    User.ShipAddress3 = ShipAddress3;
                    User.ShipZip = ShipZip;
                    User.ShipCity = ShipCity;
                    User.ShipCountry = ShipCountry;
                    User.ShipCounty = ShipCounty;
                    User.ShipPhone = ShipPhone;
                    User.ShipFax = ShipFax;

                        // Question, answer and new password are passed on as held, which is empty
                        // unless a caller set them.
                        User.SetNewQuestion(Question);

                        User.SetNewAnswer(Answer);

                        User.SetNewPwd(NewPwd);
                    
                    // Called after every field above is assigned, so the CRM save sees the full
                    // set.
                    User.UpdateCrmData();
                }
                else
                {
                    #region update user
                    // Windows path: a system user entity keyed by ProviderUserKey is filled and
                    // saved with Update. ProviderUserKey is the system user id unless a membership
                    // match replaced it in the constructor.
                    ADNDynSystemUser u = new ADNDynSystemUser(wrapper, ProviderUserKey);
                        u.systemuserid = ProviderUserKey;
                        u.internalemailaddress = Email;
                        u.firstname = UserFirstName;
                        u.nickname = nickname;

                        u.address1_line1 = BillAddress1;
                        u.address1_line2 = BillAddress2;
                        u.address1_line3 = BillAddress3;
                        u.address1_postalcode = BillZip;
                        u.address1_city = BillCity;
                        u.address1_country = BillCountry;
                        u.address1_county = BillCounty;
                        u.address1_telephone1 = BillPhone;
                        u.address1_fax = BillFax;

                        u.address1_line1 = ShipAddress1;
                        u.address1_line2 = ShipAddress2;
                        u.address1_line3 = ShipAddress3;
                        u.address1_postalcode = ShipZip;
                        u.address1_city = ShipCity;
                        u.address1_country = ShipCountry;
                        u.address1_county = ShipCounty;
                        u.address1_telephone1 = ShipPhone;
                        u.address1_fax = ShipFax;

                        u.Update();
                    #endregion
                }
                if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ZenreNoUser Update END UserName: {0}, UserAuthentication: {1}", UserName, UserAuthentication), SecurityTraceSwitch.Sw.Info);
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[E]ZenreNoUser update ex: {0}", ex), SecurityTraceSwitch.Sw.Info);

                throw;
            }
        }

        #region public String GetCountryID(String CountryName)
        /// <summary>
        /// Maps a country name to the three-letter ISO name reported by CountryInfo. Null or empty
        /// names, and any exception from CountryInfo, give String.Empty, and the exception is
        /// traced rather than thrown.
        /// </summary>
        public static String GetCountryID(String CountryName)
        {
            if (!String.IsNullOrEmpty(CountryName))
            {

                try
                {
                    CountryInfo info = new CountryInfo(CountryName);

                    if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ZenreNoUser GetCountryID CountryName: {0}, CountryID: {1}", CountryName, info.ThreeLetterISOCountryName), SecurityTraceSwitch.Sw.Info);

                    return info.ThreeLetterISOCountryName;
                }
                catch (Exception ex)
                {
                    if (SecurityTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ZenreNoUser GetCountryID CountryName: {0}, ex: {1}", CountryName, ex), SecurityTraceSwitch.Sw.Info);
                }
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser GetCountryID NOT FOUND CountryName: {0}", CountryName), SecurityTraceSwitch.Sw.Info);
            return string.Empty;
        }
        #endregion

        #region public String GetCountyID(String CountryName, String CountyName)
        /// <summary>
        /// Looks the county up as a child of the named country and returns that child's English
        /// name. An empty country name, a null child or any exception gives String.Empty, and the
        /// county name itself is not checked before the lookup.
        /// </summary>
        public static String GetCountyID(String CountryName, String CountyName)
        {
            if (!String.IsNullOrEmpty(CountryName))
            {
                try
                {
                    CountryInfo info = new CountryInfo(CountryName);
                    CountryInfo county = info.GetChildCountryInfo(CountyName);
                    if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ZenreNoUser GetCountyID CountryName: {0}, CountyName: {1}, county: {2}", CountryName, CountyName, county != null), SecurityTraceSwitch.Sw.Info);
                    if (county != null)
                    {
                        return county.EnglishName;
                    }
                }
                catch (Exception ex)
                {
                    if (SecurityTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ZenreNoUser GetCountyID CountryName: {0}, CountyName: {1}, ex: {2}", CountryName, CountyName, ex), SecurityTraceSwitch.Sw.Info);
                }
            }
            if (SecurityTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]ZenreNoUser GetCountyID NOT FOUND CountryName: {0}, CountyName: {1}", CountryName, CountyName), SecurityTraceSwitch.Sw.Info);
            return string.Empty;
        }
        #endregion

        #endregion
    }
}
