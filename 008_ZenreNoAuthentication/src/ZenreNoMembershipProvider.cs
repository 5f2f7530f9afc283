using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.Security;

using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;
using ZenreNo.Security;

namespace ZenreNo.Authentication
{
    /// <summary>
    /// Membership provider whose members are CRM contacts, found by full name (or last name) through the
    /// portal's wrapper. Config: applicationName, autoCreateParentAccount ("true": a member's company becomes a
    /// parent account created for it).
    /// </summary>
    public class ZenreNoMembershipProvider : MembershipProvider
    {
        bool _AutoCreateParentAccount;
        public bool AutoCreateParentAccount { get { return _AutoCreateParentAccount; } }

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            base.Initialize(String.IsNullOrEmpty(name) ? "ZenreNoMembershipProvider" : name, config);
            ApplicationName = config["applicationName"];
            _AutoCreateParentAccount = String.Equals(config["autoCreateParentAccount"], "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static string Hash(string text)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(text, "sha1");
        }

        /// <summary>The member's contact with all its attributes, or null.</summary>
        static TELVELORDynContact FindContact(string username)
        {
            bool created = false;
            TELVELORDynContact contact = PortalSecurity.Wrapper.Util.FindContactByName(username, false, ref created);
            if (contact != null)
                contact.adminRetrieve();
            return contact;
        }

        /// <summary>
        /// True when the contact exists, its stored password hash matches and, with failIfNotApproved, it is active.
        /// updateLastLogin records the login date on the contact.
        /// </summary>
        public bool CheckPassword(string username, string password, bool updateLastLogin, bool failIfNotApproved)
        {
            TELVELORDynContact contact = FindContact(username);
            if (contact == null || String.IsNullOrEmpty(password)
                || (failIfNotApproved && contact.statecode != "Active")
                || contact.StringPropertyValue(ZenreNoMembershipUser.PasswordAttribute) != Hash(password))
                return false;
            if (updateLastLogin)
            {
                TELVELORDynContact login = new TELVELORDynContact(contact.wrapper, contact.contactid);
                login.EntityID = contact.contactid;
                login.AddDateTimeProperty("adn_lastlogindate", DateTime.UtcNow, false);
                login.adminUpdate();
            }
            return true;
        }

        public override bool ValidateUser(string username, string password)
        {
            return CheckPassword(username, password, true, true);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            TELVELORDynContact contact = FindContact(username);
            if (contact == null)
                return null;
            PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            DateTime created = contact.createdonUTCDate;
            DateTime lastLogin = contact.ContainsKey("adn_lastlogindate") ? DateTime.Parse(contact.DateTimePropertyValue("adn_lastlogindate"), CultureInfo.InvariantCulture) : created;
            CrmCustomerId customer = new CrmCustomerId(2, contact.contactid);
            ZenreNoMembershipUser user = new ZenreNoMembershipUser(Name, username, contact.contactid, customer, contact.StringPropertyValue("emailaddress1"),
                contact.StringPropertyValue(ZenreNoMembershipUser.QuestionAttribute), String.Format("{0};{1}", customer.typeCode, customer.CrmId),
                contact.statecode == "Active", false, created, lastLogin, DateTime.UtcNow, created, new DateTime(1754, 1, 1),
                ps.PortalID, ps.BaseAlias, PortalSecurity.Wrapper.userId, String.Empty, String.Empty, String.Empty, false);
            user.ReadCrmData(contact);
            return user;
        }

        public override void UpdateUser(MembershipUser user)
        {
            ((ZenreNoMembershipUser)user).UpdateCrmData();
        }

        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return int.MaxValue; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { return 0; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        public override string PasswordStrengthRegularExpression { get { return String.Empty; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }

        // Not used by the portal.
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
    }
}
