/*
 * Authenticates portal members against CRM contacts, and keeps their password data through SQL
 * Server stored procedures. A user name is resolved to a contact through PortalSecurity.Wrapper.
 * That contact's id, with the portal id read from the current request's PortalSettings, keys every
 * command built by MemberCommand. CheckPassword and GetUser read the member row with GetMember,
 * while UpdateMember writes it with the password and answer first passed through Hash;
 * ZenreNoMembershipUser.UpdateCrmData also calls UpdateMember. GetUser builds a
 * ZenreNoMembershipUser filled from the contact, and UpdateUser hands that user back to save
 * itself. Lookup by key or e-mail, listing, creation, deletion, unlocking and password change,
 * retrieval or reset throw NotSupportedException.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;

using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;
using ZenreNo.Security;
using ZenreNo.Settings;

namespace ZenreNo.Authentication
{
    /// <summary>
    /// Membership provider whose members are CRM contacts, found by full name (or last name) through the
    /// portal's wrapper; their passwords (hashed), questions and answers (hashed) are kept in the portal's database. Config: applicationName, autoCreateParentAccount ("true": a member's company becomes a
    /// parent account created for it).
    /// </summary>
    public class ZenreNoMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Set only by Initialize. ZenreNoMembershipUser.UpdateCrmData reads it to decide whether
        /// an account may be created for a member that has no parent account yet.
        /// </summary>
        bool _AutoCreateParentAccount;
        public bool AutoCreateParentAccount { get { return _AutoCreateParentAccount; } }

        /// <summary>
        /// Taken from the applicationName config value, so it is null when that key is absent.
        /// GetUser does not read it and passes the portal's BaseAlias to the user instead.
        /// </summary>
        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            // Checked before base.Initialize gets the same collection. A null or empty provider
            // name falls back to ZenreNoMembershipProvider.
            if (config == null)
                throw new ArgumentNullException("config");
            base.Initialize(String.IsNullOrEmpty(name) ? "ZenreNoMembershipProvider" : name, config);
            ApplicationName = config["applicationName"];
            // Only the text true, in any letter case, turns auto-creation on. A missing key, or
            // text such as yes or 1, leaves it false.
            _AutoCreateParentAccount = String.Equals(config["autoCreateParentAccount"], "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The same text always gives the same 40-character hexadecimal SHA-1 string. CheckPassword
        /// depends on this: it hashes the candidate and compares the result with the stored hash.
        /// The 40 characters fit the NVarChar(64) parameters in UpdateMember.
        /// </summary>
        internal static string Hash(string text)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(text, "sha1");
        }

        /// <summary>
        /// Returns an unopened command, and callers add their own parameters and open and close the
        /// connection. The portal id comes from HttpContext.Current.Items["PortalSettings"].
        /// Without a current request holding PortalSettings, the PortalID read throws
        /// NullReferenceException.
        /// </summary>
        static SqlCommand MemberCommand(string procedure, Guid crmCustomerId)
        {
            SqlCommand cmd = new SqlCommand(procedure, Config.DefSqlConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@PortalID", SqlDbType.Int).Value = ((PortalSettings)HttpContext.Current.Items["PortalSettings"]).PortalID;
            cmd.Parameters.Add("@CrmCustomerId", SqlDbType.UniqueIdentifier).Value = crmCustomerId;
            return cmd;
        }

        /// <summary>The member's password hash, question, answer hash and last login; nulls when not stored.</summary>
        static object[] GetMember(Guid crmCustomerId)
        {
            // Every slot starts null and stays null when no row comes back. A row with database
            // NULLs puts DBNull.Value in those slots, which callers turn into null with the as
            // operator.
            object[] row = new object[4];
            SqlCommand cmd = MemberCommand("dbo.adn_GetZenreNoMember", crmCustomerId);
            cmd.Connection.Open();
            // CloseConnection makes disposing the reader close the connection opened just above.
            // Only the first row is read.
            using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                if (reader.Read())
                    reader.GetValues(row);
            return row;
        }

        /// <summary>Stores the values given (password and answer hashed); a null keeps the stored one.</summary>
        internal static void UpdateMember(Guid crmCustomerId, string password, string question, string answer, DateTime? lastLogin)
        {
            SqlCommand cmd = MemberCommand("dbo.adn_UpdateZenreNoMember", crmCustomerId);
            // A null password becomes DBNull. Any other value, an empty string included, is hashed
            // first, so this method never sends plain text as the password.
            cmd.Parameters.Add("@Password", SqlDbType.NVarChar, 64).Value = password == null ? (object)DBNull.Value : Hash(password);
            cmd.Parameters.Add("@PasswordQuestion", SqlDbType.NVarChar, 256).Value = (object)question ?? DBNull.Value;
            cmd.Parameters.Add("@PasswordAnswer", SqlDbType.NVarChar, 64).Value = answer == null ? (object)DBNull.Value : Hash(answer);
            // Boxing an empty DateTime? gives null, which the ?? then turns into DBNull.
            cmd.Parameters.Add("@LastLoginDate", SqlDbType.DateTime).Value = (object)lastLogin ?? DBNull.Value;
            cmd.Connection.Open();
            // No CloseConnection reader exists here, so the finally closes the connection, even
            // when the procedure throws.
            try { cmd.ExecuteNonQuery(); }
            finally { cmd.Connection.Close(); }
        }

        /// <summary>The member's contact with all its attributes, or null.</summary>
        static TELVELORDynContact FindContact(string username)
        {
            bool created = false;
            // Null when no contact matches the name. Only a found contact is then fully loaded by
            // adminRetrieve.
            TELVELORDynContact contact = PortalSecurity.Wrapper.Util.FindContactByName(username, false, ref created);
            if (contact != null)
                contact.adminRetrieve();
            return contact;
        }

        /// <summary>
        /// True when the contact exists, its stored password hash matches and, with failIfNotApproved, it is active.
        /// updateLastLogin records the login date.
        /// </summary>
        public bool CheckPassword(string username, string password, bool updateLastLogin, bool failIfNotApproved)
        {
            TELVELORDynContact contact = FindContact(username);
            // The tests short-circuit in order. The database is read only when a contact exists,
            // the password is non-empty and, if required, statecode is exactly Active. With no
            // stored row, slot 0 is null and can never equal a hash, so such a member always
            // fails.
            if (contact == null || String.IsNullOrEmpty(password) || (failIfNotApproved && contact.statecode != "Active")
                || GetMember(contact.contactid)[0] as string != Hash(password))
                return false;
            // Reached only after a successful check. Null password, question and answer go out as
            // DBNull alongside the UTC login time.
            if (updateLastLogin)
                UpdateMember(contact.contactid, null, null, null, DateTime.UtcNow);
            return true;
        }

        public override bool ValidateUser(string username, string password)
        {
            // The usual sign-in path: it requires an Active contact and records the last login
            // date when the check succeeds.
            return CheckPassword(username, password, true, true);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            TELVELORDynContact contact = FindContact(username);
            if (contact == null)
                return null;
            // The same request-scoped PortalSettings that MemberCommand reads, so GetUser also
            // needs a current request.
            PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            DateTime created = contact.createdonUTCDate;
            object[] member = GetMember(contact.contactid);
            CrmCustomerId customer = new CrmCustomerId(2, contact.contactid);
            // The comment is the customer's typeCode and CrmId joined by a semicolon. member[1]
            // supplies the stored question, and approval mirrors statecode Active. Lockout is
            // passed as false, and the impersonation id is the wrapper's own userId. Last login
            // falls back to the contact's creation date when no row or a NULL value exists.
            ZenreNoMembershipUser user = new ZenreNoMembershipUser(Name, username, contact.contactid, customer, contact.StringPropertyValue("emailaddress1"),
                member[1] as string, String.Format("{0};{1}", customer.typeCode, customer.CrmId),
                contact.statecode == "Active", false, created, member[3] as DateTime? ?? created, DateTime.UtcNow, created, new DateTime(1754, 1, 1),
                ps.PortalID, ps.BaseAlias, PortalSecurity.Wrapper.userId, String.Empty, String.Empty, String.Empty, false);
            // Must run before the user is returned. It loads the profile values and the parent
            // account id that UpdateCrmData later relies on.
            user.ReadCrmData(contact);
            return user;
        }

        /// <summary>
        /// Accepts only a ZenreNoMembershipUser. Any other MembershipUser fails the cast with
        /// InvalidCastException, and a null user fails with NullReferenceException.
        /// </summary>
        public override void UpdateUser(MembershipUser user)
        {
            ((ZenreNoMembershipUser)user).UpdateCrmData();
        }

        /// <summary>
        /// These fixed settings are only reported to callers. CheckPassword consults none of them.
        /// </summary>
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
        /// <summary>
        /// Only lookup by user name is available, so callers holding a contact id must go through
        /// the name.
        /// </summary>
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
    }
}
