/*
 * Holds one member's profile as a dictionary of CRM contact attributes, plus a company name and
 * SIC taken from the contact's parent account. ZenreNoMembershipProvider.GetUser constructs the
 * user and then calls ReadCrmData, which fills the dictionary and records the parent account id.
 * Property setters change the dictionary in memory only. UpdateCrmData writes every dictionary
 * entry back to the contact, updates or creates the parent account, and passes any pending
 * password, question and answer to ZenreNoMembershipProvider.UpdateMember. ReadCrmData is expected
 * to run first, because the parent id it records decides whether an account is updated or created.
 */
using System;
using System.Collections.Generic;
using System.Web.Security;

using ZenreNo.CRMWrapper;
using ZenreNo.Security;

namespace ZenreNo.Authentication
{
    /// <summary>
    /// A portal member backed by a CRM contact: the profile fields are the contact's attributes (Bill* the
    /// address1_*, Ship* the address2_*), Company and SIC its parent account's name and sic. The password
    /// question, the answer and the password are kept by the provider in the portal database.
    /// </summary>
    public class ZenreNoMembershipUser : MembershipUser
    {
        /// <summary>
        /// ReadCrmData copies exactly these 21 attributes, and each has a matching property below.
        /// </summary>
        internal static readonly string[] CrmAttributes = { "emailaddress1", "firstname", "nickname",
            "address1_line1", "address1_line2", "address1_line3", "address1_postalcode", "address1_city", "address1_country", "address1_county", "address1_telephone1", "address1_fax",
            "address2_line1", "address2_line2", "address2_line3", "address2_postalcode", "address2_city", "address2_country", "address2_county", "address2_telephone1", "address2_fax" };

        /// <summary>
        /// After ReadCrmData it holds all 21 keys, so UpdateCrmData sends every one of them,
        /// changed or not. Stored values may be null.
        /// </summary>
        readonly Dictionary<string, string> _CrmData = new Dictionary<string, string>();
        /// <summary>
        /// Pending changes that UpdateCrmData sends and then clears.
        /// </summary>
        string _NewQuestion, _NewAnswer, _NewPwd;
        /// <summary>
        /// Guid.Empty means no parent account is known. ReadCrmData sets it, or UpdateCrmData does
        /// when it creates an account.
        /// </summary>
        Guid _ParentAccountId;

        public ZenreNoMembershipUser(string providerName, string name, object providerUserKey, CrmCustomerId customer, string email,
            string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate,
            DateTime lastActivityDate, DateTime lastPasswordChangedDate, DateTime lastLockoutDate, int portalID, string applicationName,
            Guid crmImpersonateId, string crmImpersonateDomain, string crmImpersonateLogin, string crmImpersonatePwd, bool isCompany)
            : base(providerName, name, providerUserKey, email, passwordQuestion, comment, isApproved, isLockedOut, creationDate,
                   lastLoginDate, lastActivityDate, lastPasswordChangedDate, lastLockoutDate)
        {
            CustomerId = customer;
            CrmImpersonateId = crmImpersonateId;
            // Puts the e-mail into the dictionary as emailaddress1, so even a user never read from
            // CRM writes it on update. A null e-mail is sent as an empty string.
            CrmEMail = email;
        }

        public CrmCustomerId CustomerId { get; private set; }
        public Guid CrmImpersonateId { get; private set; }

        string Crm(string attribute)
        {
            string val;
            // A missing key and a null value both come back as an empty string, so the getters
            // built on this never return null.
            return _CrmData.TryGetValue(attribute, out val) && val != null ? val : string.Empty;
        }

        /// <summary>
        /// Kept apart from the base Email property, so changing Email does not change what
        /// UpdateCrmData writes.
        /// </summary>
        public string CrmEMail { get { return Crm("emailaddress1"); } set { _CrmData["emailaddress1"] = value; } }
        public string UserFirstName { get { return Crm("firstname"); } set { _CrmData["firstname"] = value; } }
        public string nickname { get { return Crm("nickname"); } set { _CrmData["nickname"] = value; } }
        /// <summary>
        /// Not held in the dictionary. UpdateCrmData writes it only to the parent account, never to
        /// the contact.
        /// </summary>
        public string Company { get; set; }
        public string SIC { get; set; }

        public string BillAddress1 { get { return Crm("address1_line1"); } set { _CrmData["address1_line1"] = value; } }
        public string BillAddress2 { get { return Crm("address1_line2"); } set { _CrmData["address1_line2"] = value; } }
        public string BillAddress3 { get { return Crm("address1_line3"); } set { _CrmData["address1_line3"] = value; } }
        public string BillZip { get { return Crm("address1_postalcode"); } set { _CrmData["address1_postalcode"] = value; } }
        public string BillCity { get { return Crm("address1_city"); } set { _CrmData["address1_city"] = value; } }
        public string BillCountry { get { return Crm("address1_country"); } set { _CrmData["address1_country"] = value; } }
        public string BillCounty { get { return Crm("address1_county"); } set { _CrmData["address1_county"] = value; } }
        public string BillPhone { get { return Crm("address1_telephone1"); } set { _CrmData["address1_telephone1"] = value; } }
        public string BillFax { get { return Crm("address1_fax"); } set { _CrmData["address1_fax"] = value; } }
        /// <summary>
        /// Worked out on every read from the current BillCountry text. There is no setter, so
        /// change BillCountry instead.
        /// </summary>
        public string BillCountryID { get { return ZenreNoUser.GetCountryID(BillCountry); } }
        public string BillCountyID { get { return ZenreNoUser.GetCountyID(BillCountry, BillCounty); } }

        public string ShipAddress1 { get { return Crm("address2_line1"); } set { _CrmData["address2_line1"] = value; } }
        public string ShipAddress2 { get { return Crm("address2_line2"); } set { _CrmData["address2_line2"] = value; } }
        public string ShipAddress3 { get { return Crm("address2_line3"); } set { _CrmData["address2_line3"] = value; } }
        public string ShipZip { get { return Crm("address2_postalcode"); } set { _CrmData["address2_postalcode"] = value; } }
        public string ShipCity { get { return Crm("address2_city"); } set { _CrmData["address2_city"] = value; } }
        public string ShipCountry { get { return Crm("address2_country"); } set { _CrmData["address2_country"] = value; } }
        public string ShipCounty { get { return Crm("address2_county"); } set { _CrmData["address2_county"] = value; } }
        public string ShipPhone { get { return Crm("address2_telephone1"); } set { _CrmData["address2_telephone1"] = value; } }
        public string ShipFax { get { return Crm("address2_fax"); } set { _CrmData["address2_fax"] = value; } }
        public string ShipCountryID { get { return ZenreNoUser.GetCountryID(ShipCountry); } }
        public string ShipCountyID { get { return ZenreNoUser.GetCountyID(ShipCountry, ShipCounty); } }

        /// <summary>An empty value leaves the stored one as it is.</summary>
        public void SetNewQuestion(string question) { _NewQuestion = question; }
        /// <summary>
        /// Takes effect only when UpdateCrmData runs; nothing is stored before then.
        /// </summary>
        public void SetNewAnswer(string answer) { _NewAnswer = answer; }
        public void SetNewPwd(string pwd) { _NewPwd = pwd; }

        /// <summary>Copies the contact's attributes and its parent account's name and sic.</summary>
        internal void ReadCrmData(TELVELORDynContact contact)
        {
            foreach (string att in CrmAttributes)
                _CrmData[att] = contact.StringPropertyValue(att);
            // Only a parent of type account fills Company and SIC. With any other parent they keep
            // their values and _ParentAccountId stays Guid.Empty, so a later UpdateCrmData may
            // create a new account.
            if (contact.parentCustomerType == "account")
            {
                _ParentAccountId = contact.parentcustomerid;
                TELVELORDynAccount account = new TELVELORDynAccount(contact.wrapper, _ParentAccountId);
                // EntityID is set to the same id before adminRetrieve loads the account's name and
                // sic.
                account.EntityID = _ParentAccountId;
                account.adminRetrieve();
                Company = account.name;
                SIC = account.sic;
            }
        }

        /// <summary>
        /// Writes the profile fields to the contact, and the new question, answer and password when set. With a
        /// company name, the parent account is updated, or created when the provider auto-creates parent accounts.
        /// </summary>
        public void UpdateCrmData()
        {
            CRMWrapperBase wrapper = PortalSecurity.Wrapper;
            // A fresh object that carries only the id, so the update sends the dictionary entries
            // and any new parent id rather than a reloaded contact.
            TELVELORDynContact contact = new TELVELORDynContact(wrapper, CustomerId.CrmId);
            contact.EntityID = CustomerId.CrmId;
            foreach (KeyValuePair<string, string> att in _CrmData)
                contact.AddStringProperty(att.Key, att.Value ?? string.Empty);
            // Null when the named provider is not a ZenreNoMembershipProvider, which leaves
            // auto-creation off.
            ZenreNoMembershipProvider provider = Membership.Providers[ProviderName] as ZenreNoMembershipProvider;
            // With a non-empty Company and a known parent, that account is updated from Company
            // and SIC. With a non-empty Company, no parent and auto-creation on, an account is
            // created. An empty Company skips account work entirely, even when a parent exists.
            if (!String.IsNullOrEmpty(Company) && (_ParentAccountId != Guid.Empty || (provider != null && provider.AutoCreateParentAccount)))
            {
                TELVELORDynAccount account = new TELVELORDynAccount(wrapper, Company);
                account.sic = SIC ?? string.Empty;
                if (_ParentAccountId == Guid.Empty)
                {
                    _ParentAccountId = account.adminCreate();
                    // Set before contact.adminUpdate below, so the new link is saved in the same
                    // contact update. Keeping the id also makes a repeated call update the account
                    // instead of creating it again.
                    contact.parentcustomerid = _ParentAccountId;
                }
                else
                {
                    account.EntityID = _ParentAccountId;
                    account.adminUpdate();
                }
            }
            contact.adminUpdate();
            // Runs only when at least one pending value is non-empty. Empty ones are passed as
            // null, and so is the last login date.
            if (!String.IsNullOrEmpty(_NewPwd) || !String.IsNullOrEmpty(_NewQuestion) || !String.IsNullOrEmpty(_NewAnswer))
                ZenreNoMembershipProvider.UpdateMember(CustomerId.CrmId, NullIfEmpty(_NewPwd), NullIfEmpty(_NewQuestion), NullIfEmpty(_NewAnswer), null);
            // Cleared so that a later call does not send the same password again.
            _NewQuestion = _NewAnswer = _NewPwd = null;
        }

        static string NullIfEmpty(string s) { return String.IsNullOrEmpty(s) ? null : s; }

        public ADNDynSystemUser GetImpersonateUser(CRMWrapperBase wWrapper)
        {
            // Fetches the system user whose id GetUser took from the wrapper's userId, through
            // DynEntity.GetFromCache with the wrapper given.
            return DynEntity.GetFromCache<ADNDynSystemUser>("systemuser", wWrapper, ZenreNoUser.ResetWrapper, CrmImpersonateId);
        }
    }
}
