/*
 * An ASP.NET profile provider that keeps a fixed set of profile properties on CRM contacts and
 * records profile activity in SQL Server through stored procedures. Reads and writes first resolve
 * the user name to a contact through the shared CRM wrapper, map each profile property by name,
 * and then record an activity row keyed by portal id and contact id. Deletions resolve each name
 * the same way and run the delete procedure for all names of a batch inside one SQL transaction.
 * Searches and counts go through one procedure that returns a total followed by profile rows,
 * which are paged in memory. The portal id and application name come from the PortalSettings of
 * the current request, and the configured values are used only when no PortalSettings is present.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.Security;

using ZenreNo.Configuration;
using ZenreNo.Settings;
using ZenreNo.Security;
using ZenreNo.CRMWrapper;
using System.Web.Services.Protocols;

namespace ZenreNo.Authentication
{
    /// <summary>
    /// Profile provider specific to ZenreNo CRM.  users are stored as Crm
    /// </summary>
    public sealed class ZenreNoProfileProvider : ProfileProvider
    {
        /// <summary>
        /// Connection string used by every stored procedure call in this class. Only Initialize
        /// sets it, so Initialize must run before any SQL-backed method is used.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// CRM wrapper taken from PortalSecurity.Wrapper when the provider object is built. Contact
        /// lookups, creation, retrieve and update all go through it, and so does the
        /// CrmImpersonateId value.
        /// </summary>
        private CRMWrapperBase Wrapper = PortalSecurity.Wrapper;

        #region Private Properties

        /// <summary>
        /// Fallback application name. The ApplicationName getter returns it only when the current
        /// request carries no PortalSettings. Initialize copies a non-empty applicationName setting
        /// into it.
        /// </summary>
        private string _DefAppName = String.Empty;
        /// <summary>
        /// Fallback portal id. It stays 0 unless the PortalID setter is called, and it is used only
        /// when the request items hold no PortalSettings.
        /// </summary>
        private int _DefPortalID;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the current application using the configured SELTATIX provider
        /// </summary>
        /// <returns>
        /// The name of the current application.
        /// </returns>
        public override string ApplicationName
        {
            // The getter reads HttpContext.Current.Items, so it needs a current HTTP request. When
            // PortalSettings is present, each base alias acts as its own application name.
            get
            {
                String strAppName = String.Empty;
                PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                if (ps != null)
                {
                    strAppName = ps.BaseAlias;
                }
                else
                {
                    strAppName = _DefAppName;
                }
                return strAppName;
            }
            // Setting a value changes only the fallback. While a request carries PortalSettings,
            // the getter ignores the value set here.
            set
            {
                _DefAppName = value;
            }
        }

        public int PortalID
        {
            get
            {
                Int32 iPortalID = _DefPortalID;
                PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                if (ps != null)
                {
                    iPortalID = ps.PortalID;
                }
                return iPortalID;
            }
            set
            {
                _DefPortalID = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the specified SELTATIX provider.
        /// </summary>
        /// <param name="name">The friendly name of the provider.</param>
        /// <param name="config">A collection of the name/value pairs representing the provider-specific attributes specified in the configuration for this provider.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Initialize sets only the name, the description, the fallback application name and
            // the connection string. The CRM wrapper is already in place from the field
            // initializer and does not depend on this call.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]ZenreNoProfileProvider Initialize BEG.", SecurityTraceSwitch.Sw.Info);
            }

            // Verify that config isn't null
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            // Assign the provider a default name if it doesn't have one
            if (String.IsNullOrEmpty(name))
            {
                name = "ZenreNoProfileProvider";
            }

            //Add a default "description" attribute to config if the attribute doesn't exist or is empty
            if (string.IsNullOrEmpty(config["description"]))
            {
                // NameValueCollection.Add appends to an existing key instead of replacing it.
                // Removing the empty entry first leaves exactly one description value.
                config.Remove("description");
                config.Add("description", "ZenreNo CRM Profile provider");
            }

            // Call the base class's Initialize method
            base.Initialize(name, config);

            // Initialize _ApplicationName
            if (!String.IsNullOrEmpty(config["applicationName"]))
                _DefAppName = config["applicationName"];

            // A connection string named by connectionStringName in the connectionStrings section
            // takes precedence. When no such entry is found, the value of Config.ConnectionString
            // is used.
            ConnectionStringSettings connectionStringSettings = ConfigurationManager.ConnectionStrings[config["connectionStringName"]];
            if (connectionStringSettings != null)
            {
                this.connectionString = connectionStringSettings.ConnectionString;
            }
            else
            {
                this.connectionString = Config.ConnectionString;
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]ZenreNoProfileProvider Initialize END.", SecurityTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Returns the collection of settings property values for the specified application instance and settings property group.
        /// </summary>
        /// <param name="context">A System.Configuration.SettingsContext describing the current application use.</param>
        /// <param name="ppc">A System.Configuration.SettingsPropertyCollection containing the settings property group whose values are to be retrieved.</param>
        /// <returns>A System.Configuration.SettingsPropertyValueCollection containing the values for the specified settings property group.</returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection ppc)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]ZenreNoProfileProvider GetPropertyValues BEG.", SecurityTraceSwitch.Sw.Info);
            }

            // The profile system puts these two entries in the context. The direct casts throw if
            // either entry is absent or has another type.
            String username = (String)context["UserName"];
            Boolean isAuthenticated = (Boolean)context["IsAuthenticated"];

            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            // The lookup returns the whole contact entity, or null when the wrapper reports none
            // for this name. With no contact, an empty collection is returned and no activity row
            // is written.
            DynEntity dynEnt = GetCrmCustomerId(username);
            if (dynEnt == null)
            {
                return values;
            }
            // The retrieve runs once, before the loop, so every property below reads the contact
            // in the same state.
            dynEnt.adminRetrieve();
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider GetPropertyValues begin portalID: {0}, CrmCustomerId: {1}, isAuthenticated: {2} ",
                    this.PortalID, dynEnt.PrimaryKeyGuidValue, isAuthenticated), SecurityTraceSwitch.Sw.Info);
            }


            // Each requested property is built in the order of the profile configuration. Only the
            // eight names in the switch are supported. Any other configured property makes the
            // whole call throw ProviderException, and no value is returned.
            foreach (SettingsProperty prop in ppc)
            {
                SettingsPropertyValue pv = new SettingsPropertyValue(prop);

                // Only EMail and BillingCountry come from contact attributes. CrmId is the
                // contact's key, CrmImpersonateId comes from the wrapper, and typeCode and the
                // three flags are fixed values.
                switch (prop.Name)
                {
                    case "typeCode":
                        pv.PropertyValue = GetTypeCode(dynEnt, isAuthenticated);
                        break;
                    case "CrmImpersonateId":
                        pv.PropertyValue = GetCrmImpersonateId(dynEnt, isAuthenticated);
                        break;
                    case "ProfileIsAnonymous":
                        pv.PropertyValue = GetIsAnonymous(dynEnt, isAuthenticated);
                        break;
                    case "ProfileIsDesactivated":
                        pv.PropertyValue = GetIsDesactivated(dynEnt, isAuthenticated);
                        break;
                    case "ProfileIsValidated":
                        pv.PropertyValue = GetIsValidated(dynEnt, isAuthenticated);
                        break;
                    case "EMail":
                        pv.PropertyValue = GetEMail(dynEnt, isAuthenticated);
                        break;
                    case "CrmId":
                        pv.PropertyValue = GetCrmId(dynEnt, isAuthenticated);
                        break;
                    case "BillingCountry":
                        pv.PropertyValue = GetBillingCountry(dynEnt, isAuthenticated);
                        break;
                    default:
                        throw new ProviderException("Unsupported property.");
                }
                if (SecurityTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider GetPropertyValues adding: {0}, value: {1}"
                        , prop.Name, pv.PropertyValue), SecurityTraceSwitch.Sw.Info);
                }
                values.Add(pv);
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider GetPropertyValues end portalID: {0}, CrmCustomerId: {1}, isAuthenticated: {2} ",
                    this.PortalID, dynEnt.PrimaryKeyGuidValue, isAuthenticated), SecurityTraceSwitch.Sw.Info);
            }

            // The activity row is written only after all values have been built. With activityOnly
            // set to true, adn_UpdateZenreNoProfileActivity runs. A SQL failure there surfaces as
            // CRMWrapperException, and the values already read are lost to the caller.
            UpdateActivityDates(this.PortalID, dynEnt.PrimaryKeyGuidValue, username, isAuthenticated, true);
            return values;
        }


        #region get entity properties 

        /// <summary>
        /// The result depends on the entity alone; the isAuthenticated argument is not consulted.
        /// </summary>
        private string GetEMail(DynEntity dynEnt, Boolean isAuthenticated)
        {
            // A contact without an "emailaddress1" attribute yields an empty string, never null.
            if (dynEnt.ContainsKey("emailaddress1"))
                return dynEnt.StringPropertyValue("emailaddress1");
            return String.Empty;
        }


        /// <summary>
        /// Reads address1_country from the contact and falls back to an empty string when the
        /// attribute is absent, the same rule as GetEMail.
        /// </summary>
        private string GetBillingCountry(DynEntity dynEnt, Boolean isAuthenticated)
        {
            if (dynEnt.ContainsKey("address1_country"))
                return dynEnt.StringPropertyValue("address1_country");
            return String.Empty;
        }


        /// <summary>
        /// Returns 2 for every contact. SetTypeCode stores nothing, so this value never changes.
        /// </summary>
        private int GetTypeCode(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return 2;
        }


        private Guid GetCrmId(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return dynEnt.PrimaryKeyGuidValue;
        }


        /// <summary>
        /// The value comes from the wrapper's userId rather than from the contact, so it does not
        /// depend on whose profile is read.
        /// </summary>
        private Guid GetCrmImpersonateId(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return Wrapper.userId;
        } 


        /// <summary>
        /// Returns false for every contact found, whatever isAuthenticated says. The SQL activity
        /// row, in contrast, stores the inverse of isAuthenticated.
        /// </summary>
        private Boolean GetIsAnonymous(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return false;
        }


        /// <summary>
        /// Returns false for every contact.
        /// </summary>
        private Boolean GetIsDesactivated(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return false;
        }


        /// <summary>
        /// Returns true for every contact.
        /// </summary>
        private Boolean GetIsValidated(DynEntity dynEnt, Boolean isAuthenticated)
        {
            return true;
        }


        #endregion

        /// <summary>
        /// Sets the collection of settings property values for the specified application instance and settings property group.
        /// </summary>
        /// <param name="context">A System.Configuration.SettingsContext describing the current application usage.</param>
        /// <param name="ppvc">A System.Configuration.SettingsPropertyValueCollection containing the settings property group whose values are to be set.</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection ppvc)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]ZenreNoProfileProvider SetPropertyValues BEG .", SecurityTraceSwitch.Sw.Info);
            }

            // Same lookup as in GetPropertyValues. Without a matching contact, the method returns
            // without writing to the CRM or to SQL.
            String username = (String)context["UserName"];
            Boolean isAuthenticated = (Boolean)context["IsAuthenticated"];
            DynEntity dynEnt = GetCrmCustomerId(username);
            if (dynEnt == null)
            {
                return;
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider SetPropertyValues portalID: {0}, CrmCustomerId: {1}, isAuthenticated: {2} ",
                    this.PortalID, dynEnt.PrimaryKeyGuidValue, isAuthenticated), SecurityTraceSwitch.Sw.Info);
            }

            // Values are applied in collection order to the in-memory entity. The casts unbox the
            // stored values, so a null or a value of another type for the Guid, int or Boolean
            // properties throws. Only EMail and BillingCountry change the contact. The setters for
            // the other six names have empty bodies, so those values are accepted without effect.
            foreach (SettingsPropertyValue pv in ppvc)
            {
                switch (pv.Property.Name)
                {
                    case "typeCode":
                        SetTypeCode(dynEnt, (int)pv.PropertyValue); 
                        break;
                    case "CrmImpersonateId":
                        SetCrmImpersonateId(dynEnt, (Guid)pv.PropertyValue);
                        break;
                    case "ProfileIsAnonymous":
                        SetIsAnonymous(dynEnt, (Boolean)pv.PropertyValue);
                        break;
                    case "ProfileIsDesactivated":
                        SetIsDesactivated(dynEnt, (Boolean)pv.PropertyValue);
                        break;
                    case "ProfileIsValidated":
                        SetIsValidated(dynEnt, (Boolean)pv.PropertyValue);
                        break;

                    case "EMail":
                        SetEMail(dynEnt, (string)pv.PropertyValue);
                        break;
                    case "CrmId":
                        SetCrmId(dynEnt, (Guid)pv.PropertyValue);
                        break;
                    case "BillingCountry":
                        SetBillingCountry(dynEnt, (string)pv.PropertyValue);
                        break;

                    default:
                        // An unknown name stops the loop before adminUpdate runs, so none of this
                        // call's values reach the CRM.
                        throw new ProviderException("Unsupported property.");
                }
            }
            // One update after the loop writes the attributes set above together. It runs even
            // when the collection held only properties whose setters do nothing.
            dynEnt.adminUpdate();

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider SetPropertyValues END portalID: {0}, CrmCustomerId: {1}, isAuthenticated: {2} ",
                    this.PortalID, dynEnt.PrimaryKeyGuidValue, isAuthenticated), SecurityTraceSwitch.Sw.Info);
            }

            // With activityOnly set to false, adn_UpdateZenreNoProfileActivity2 runs after a save.
            // The CRM update has already happened, so a SQL failure here does not undo it.
            UpdateActivityDates(this.PortalID, dynEnt.PrimaryKeyGuidValue, username, isAuthenticated, false);
        }

        #region set entity properties

        private void SetTypeCode(DynEntity dynEnt, int val)
        {

        }


        private void SetEMail(DynEntity dynEnt, string Email)
        {
            // Puts the value on the entity under emailaddress1, the attribute GetEMail reads.
            // Nothing reaches the CRM until adminUpdate runs in SetPropertyValues.
            dynEnt.AddStringProperty("emailaddress1", Email);
        }


        private void SetCrmId(DynEntity dynEnt, Guid CrmId)
        {

        }


        private void SetBillingCountry(DynEntity dynEnt, String BillingCountry)
        {
            // Same pattern for address1_country, which GetBillingCountry reads back.
            dynEnt.AddStringProperty("address1_country", BillingCountry);
        }


        private void SetCrmImpersonateId(DynEntity dynEnt, Guid CrmImpersonateId)
        {

        }


        private void SetIsAnonymous(DynEntity dynEnt, Boolean val)
        {

        }


        private void SetIsDesactivated(DynEntity dynEnt, Boolean val)
        {

        }


        private void SetIsValidated(DynEntity dynEnt, Boolean val)
        {

        }

        #endregion

        /// <summary>
        /// Updates ZenreNo CRM Date
        /// </summary>
        /// <param name="portalID">The portal ID.</param>
        /// <param name="CrmCustomerId">The id of the customer that we want to update</param>
        /// <param name="isAuthenticated">Is the user authenticated? true : false</param>
        /// <param name="activityOnly">If <c>true</c> [activity only].</param>
        private void UpdateActivityDates(int portalID, Guid CrmCustomerId, String username, Boolean isAuthenticated, Boolean activityOnly)
        {
            // Each call runs exactly one stored procedure on a connection of its own. The caller's
            // contact id and user name are sent unchanged.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider UpdateActivityDates begin portalID: {0}, CrmCustomerId: {1}, activityOnly: {2} "
                    , portalID, CrmCustomerId, activityOnly), SecurityTraceSwitch.Sw.Info);
            }

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = conn;

            // Both procedures receive the same four parameters, and activityOnly only picks which
            // one runs. GetPropertyValues passes true and SetPropertyValues passes false.
            if (activityOnly)
            {
                cmd.CommandText = "dbo.adn_UpdateZenreNoProfileActivity";
                cmd.Parameters.Add("@PortalID", System.Data.SqlDbType.Int).Value = portalID; 
                cmd.Parameters.Add("@CrmCustomerId", System.Data.SqlDbType.UniqueIdentifier).Value = CrmCustomerId;
            }
            else
            {
                cmd.CommandText = "dbo.adn_UpdateZenreNoProfileActivity2";
                cmd.Parameters.Add("@PortalID", System.Data.SqlDbType.Int).Value = portalID; 
                cmd.Parameters.Add("@CrmCustomerId", System.Data.SqlDbType.UniqueIdentifier).Value = CrmCustomerId; 
            }
            // The name and the anonymity are kept with the activity, for the profile searches.
            cmd.Parameters.Add("@ProfileName", System.Data.SqlDbType.NVarChar, 255).Value = username;
            // The stored anonymity is the inverse of isAuthenticated. Example: an authenticated
            // request is stored with IsAnonymous 0.
            cmd.Parameters.Add("@IsAnonymous", System.Data.SqlDbType.Bit).Value = !isAuthenticated;
 
            try
            {
                // The connection is opened inside the try so that the finally closes it on every
                // path. Any failure, a failed Open included, is traced and rethrown as
                // CRMWrapperException with the SQL error as its inner exception.
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider UpdateActivityDates  portalID: {0}, CrmCustomerId: {1}, ex: {2}"
                        , portalID, CrmCustomerId, ex), SecurityTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetCrmCustomerId Sx", ex);
            }
            finally
            {
                conn.Close();
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider UpdateActivityDates end portalID: {0}, CrmCustomerId: {1} "
                    , portalID, CrmCustomerId), SecurityTraceSwitch.Sw.Info);
            }
        }


        /// <summary>
        /// Resolves a user name to its CRM contact through the wrapper's FindContactByName and
        /// returns the entity itself. Every caller treats a null result as meaning there is no
        /// profile. The isCompany value set by the call is not read afterwards.
        /// </summary>
        private DynEntity GetCrmCustomerId(string username)
        {
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider GetCrmCustomerId begin portalID: {0}, username: {1} "
                    , this.PortalID, username), SecurityTraceSwitch.Sw.Info);
            }

            DynEntity oContactOut = null;
            try
            {
                Boolean isCompany = false;
                oContactOut = Wrapper.Util.FindContactByName(username, false, ref isCompany);
            }
            catch (SoapException ex)
            {
                // SOAP faults are traced together with their detail text, then wrapped. Callers
                // therefore see a CRMWrapperException for every lookup failure.
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider GetCrmCustomerId  ex : {0}-{1}"
                        , ex, ex.Detail.InnerText), SecurityTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetCrmCustomerId Sx", ex);
            }
            catch (CRMWrapperException)
            {
                // An exception that is already a CRMWrapperException is rethrown as it is, rather
                // than wrapped a second time. This clause has to stay above the general Exception
                // clause.
                throw;
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider GetCrmCustomerId ex : {0}"
                        , ex), SecurityTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetCrmCustomerId Sx", ex);
            }

            if (SecurityTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider GetCrmCustomerId UserName : {0}, CrmCustomerId null", username), SecurityTraceSwitch.Sw.Info);
            }
            // GetPropertyValues, SetPropertyValues and DeleteProfile read PrimaryKeyGuidValue from
            // this entity, and GetPropertyValues also retrieves it.
            return oContactOut;
        }


        /// <summary>
        /// Creates the profile for user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="isAuthenticated">if set to <c>true</c> [is authenticated].</param>
        /// <returns></returns>
        private Guid CreateProfileForUser(String username, Boolean isAuthenticated)
        {
            // Checks the user name with the same three rules as DeleteProfile. It then creates a
            // new contact through the wrapper and returns the id that adminCreate gives back.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider CreateProfileForUser begin portalID: {0}, username: {1} "
                    , this.PortalID, username), SecurityTraceSwitch.Sw.Info);
            }

            // Username cannot be null or empty
            if (String.IsNullOrEmpty(username))
            {
                // Null and empty names are both rejected here, before any CRM call is made.
                throw new ArgumentNullException("User name cannot be null.");
            }

            // Username cannot be more than 255 characters in length
            if (username.Length > 255)
            {
                // 255 is also the length of the @ProfileName parameter in UpdateActivityDates, so
                // an accepted name fits in that parameter.
                throw new ArgumentException("User name exceeds 255 characters.");
            }

            // Username cannot contain a comma
            if (username.IndexOf(",") > 0)
            {
                throw new ArgumentException("User name cannot contain a comma (,).");
            }

            Guid CrmCustomerId = Guid.Empty;
            // The contact is built from the shared wrapper, an empty string and the user name. No
            // further attribute is set on it before adminCreate.
            DynEntity dynEnt = new TELVELORDynContact(Wrapper, string.Empty, username);

            try
            {
                CrmCustomerId = dynEnt.adminCreate();
                if (SecurityTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider CreateProfileForUser CrmCustomerId :{0}", CrmCustomerId), SecurityTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider CreateProfileForUser portalID: {0}, username: {1}, ex:{2} "
                        , this.PortalID, username, ex), SecurityTraceSwitch.Sw.Info);
                }
                // Creation failures are traced with the portal and user name and rethrown
                // unchanged. Lookups, in contrast, wrap their errors in CRMWrapperException.
                throw;
            }

            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider CreateProfileForUser UserName : {0}, CrmCustomerId: '{1}'", username, CrmCustomerId), SecurityTraceSwitch.Sw.Info);
            }

            return CrmCustomerId;
        }


        /// <summary>
        /// Deletes ZenreNo CRM profile data for profiles in the profile database
        /// whose user names match a user name in the profiles parameter.
        /// </summary>
        /// <param name="profiles">The collection of profiles to be deleted.</param>
        /// <returns>the count of profiles deleted from the database</returns>
        public override Int32 DeleteProfiles(ProfileInfoCollection profiles)
        {
            // All SQL deletes of the batch share one connection and one transaction, so either all
            // of them are committed or none are. The CRM lookups made for each user are not part
            // of that transaction. The count covers only users whose delete procedure affected at
            // least one row, so users without a contact or without a profile row are not counted.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider DeleteProfiles begin Profiles.count : {0}", profiles.Count), SecurityTraceSwitch.Sw.Info);
            }

            Int32 deleteCount = 0;
            // The connection is created here and opened inside the try, so the finally closes it
            // whether the batch commits or fails.
            SqlConnection conn = new SqlConnection(connectionString);
            SqlTransaction tran = null;

            try
            {
                conn.Open();
                tran = conn.BeginTransaction();
                foreach (ProfileInfo p in profiles)
                {
                    // DeleteProfile throws for an empty or overlong name and for a name with a
                    // comma after its first character. That exception rolls back the deletes
                    // already made for earlier names.
                    if (DeleteProfile(p.UserName, conn, tran))
                    {
                        deleteCount++;
                    }
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider DeleteProfiles ex:{0}", ex), SecurityTraceSwitch.Sw.Info);
                }
                try
                {
                    // If Open itself failed, tran is still null and this call throws. The inner
                    // catch only traces that error, so the exception rethrown below is the
                    // original one.
                    tran.Rollback();
                }
                catch (Exception ex2)
                {
                    if (SecurityTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider DeleteProfiles Rollback ex:{0}", ex2), SecurityTraceSwitch.Sw.Info);
                    }
                }
                // The exception rethrown here is ex, the first failure, not a rollback error.
                throw;
            }
            finally
            {
                conn.Close();
            }
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider DeleteProfiles begin Profiles.count : {0}/{1}", deleteCount, profiles.Count), SecurityTraceSwitch.Sw.Info);
            }
            return deleteCount;
        }





        /// <summary>
        /// Deletes ZenreNo CRM profile data for profiles in the profile database whose user names match
        /// a user name in the usernames parameter.
        /// </summary>
        /// <param name="usernames">A string array of user names for profiles to be deleted.</param>
        /// <returns>the count of profiles deleted from the database</returns>
        public override Int32 DeleteProfiles(String[] usernames)
        {
            // Follows the same transaction and counting rules as the ProfileInfoCollection
            // overload, but takes the names directly. An empty array still opens a connection and
            // commits an empty transaction, and the method returns 0.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider DeleteProfiles begin usernames.GetLength : {0}", usernames.Length), SecurityTraceSwitch.Sw.Info);
            }

            Int32 deleteCount = 0;
            SqlConnection conn = new SqlConnection(connectionString);
            SqlTransaction tran = null;

            try
            {
                conn.Open();
                tran = conn.BeginTransaction();
                foreach (String username in usernames)
                {
                    if (DeleteProfile(username, conn, tran))
                    {
                        deleteCount++;
                    }
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider DeleteProfiles2 ex:{0}", ex), SecurityTraceSwitch.Sw.Info);
                }
                try
                {
                    tran.Rollback();
                }
                catch (Exception ex2)
                {
                    if (SecurityTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider DeleteProfiles2 Rollback ex:{0}", ex2), SecurityTraceSwitch.Sw.Info);
                    }
                }
                throw;
            }
            finally
            {
                conn.Close();
            }
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider DeleteProfiles begin Profiles.count : {0}/{1}", deleteCount, usernames.Length), SecurityTraceSwitch.Sw.Info);
            }
            return deleteCount;
        }


        /// <summary>
        /// Deletes inactive ZenreNo CRM profiles whose last activity date is prior to the specified date
        /// in the userInactiveSinceDate parameter.
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="userInactiveSinceDate"></param>
        /// <returns>
        /// the number SELTATIX profiles matching the specified activity date and anonymity.
        /// </returns>
        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
        {
            // Works in two steps. One procedure lists the names of inactive profiles, then
            // DeleteProfiles(string[]) deletes them on a fresh connection and transaction. The
            // listing and the deletes therefore do not share a transaction.
            if (SecurityTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNoProfileProvider DeleteInactiveProfiles begin userInactiveSinceDate: {0}", userInactiveSinceDate), SecurityTraceSwitch.Sw.Info);
            }

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("dbo.adn_GetAllZenreNoInactiveProfile", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@PortalID", System.Data.SqlDbType.Int).Value = this.PortalID; 
            // The cutoff is converted to UTC before it is sent, as GetProfileInfo does with its
            // date filter. ToUniversalTime treats a DateTime of Unspecified kind as local time.
            cmd.Parameters.Add("@LastActivityDate", System.Data.SqlDbType.DateTime).Value = userInactiveSinceDate.ToUniversalTime();

            switch (authenticationOption)
            {
                // Anonymous and Authenticated select their kind; All matches both kinds, hence null.
                case ProfileAuthenticationOption.Anonymous:
                    cmd.Parameters.Add("@IsAnonymous", System.Data.SqlDbType.Bit).Value = true; 
                    break;
                case ProfileAuthenticationOption.Authenticated:
                    cmd.Parameters.Add("@IsAnonymous", System.Data.SqlDbType.Bit).Value = false; 
                    break;
                default:
                    cmd.Parameters.Add("@IsAnonymous", System.Data.SqlDbType.Bit).Value = DBNull.Value; 
                    break;
            }

            SqlDataReader reader = null;
            StringBuilder sb = new StringBuilder();

            try
            {
                conn.Open();
                // CommandBehavior.CloseConnection ties the connection to the reader, so closing
                // the reader in the finally also closes the connection.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (reader.Read())
                {
                    // Column 0 of each row is read as a user name, and every name is followed by a
                    // comma. Example: rows ann and bob give "ann,bob,".
                    sb.AppendFormat("{0},", reader.GetString(0));
                }
            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider DeleteInactiveProfiles ex:{0}", ex), SecurityTraceSwitch.Sw.Info);
                }
                throw;
            }
            finally
            {
                if (reader != null) { reader.Close(); }
            }

            String users = sb.ToString();
            // The last character is cut, so "ann,bob," becomes "ann,bob" and splits into two
            // names. With no rows the string stays empty, RemoveEmptyEntries yields an empty
            // array, and DeleteProfiles returns 0.
            if (users.Length > 0)
                users = users.Substring(0, users.Length - 1);

            return DeleteProfiles(users.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Deletes one user's profile row with the caller's connection and transaction, and returns
        /// true only when rows were affected. It neither opens nor commits, so the connection must
        /// be open and the transaction active.
        /// </summary>
        private Boolean DeleteProfile(String username, SqlConnection conn, SqlTransaction tran)
        {
            // Username cannot be null or empty
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("User name cannot be null.");
            }

            // Username cannot be more than 255 characters in length
            if (username.Length > 255)
            {
                throw new ArgumentException("User name exceeds 255 characters.");
            }

            // Username cannot contain a comma
            if (username.IndexOf(",") > 0)
            {
                throw new ArgumentException("User name cannot contain a comma (,).");
            }

            // Profiles in SQL are keyed by portal and CRM contact id, so the user name is first
            // resolved to the contact. A user with no contact has no profile to delete.
            DynEntity dynEnt = GetCrmCustomerId(username);
            if (dynEnt == null)
            {
                return false;
            }

            // The row is found by portal id and contact id, not by name, which is why the contact
            // lookup above has to succeed first.
            SqlCommand cmd = new SqlCommand("dbo.adn_DeleteZenreNoProfile", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@PortalID", System.Data.SqlDbType.Int).Value = this.PortalID; 
            cmd.Parameters.Add("@CrmCustomerId", System.Data.SqlDbType.UniqueIdentifier).Value = dynEnt.PrimaryKeyGuidValue;

            // SqlClient rejects a command on a connection that has a pending local transaction
            // unless the command's Transaction is set. This line is therefore required, not
            // optional.
            cmd.Transaction = tran;

            Int32 rowsAffeted = 0;
            // The affected-row count reported for the procedure decides the result. Zero means no
            // row matched this portal and contact.
            rowsAffeted += cmd.ExecuteNonQuery();

            if (rowsAffeted == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns an ZenreNo CRM with all profiles for which the user name matches the supplied usernameToMatch.
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="usernameToMatch"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalRecords"></param>
        /// <returns></returns>
        public override ProfileInfoCollection FindProfilesByUserName(
            ProfileAuthenticationOption authenticationOption,
            String usernameToMatch,
            Int32 pageIndex,
            Int32 pageSize,
            out Int32 totalRecords)
        {
            // Validates the paging arguments, then searches with a name pattern and no date
            // filter. The null date makes GetProfileInfo send DBNull.
            CheckParameters(pageIndex, pageSize);
            return GetProfileInfo(authenticationOption, usernameToMatch, null,
                pageIndex, pageSize, out totalRecords);

        }

        /// <summary>
        /// Returns an ZenreNo CRM with all profiles for which the user name matches the supplied usernameToMatch.
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="usernameToMatch"></param>
        /// <param name="userInactiveSinceDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalRecords"></param>
        /// <returns></returns>
        public override ProfileInfoCollection FindInactiveProfilesByUserName(
            ProfileAuthenticationOption authenticationOption,
            String usernameToMatch,
            DateTime userInactiveSinceDate,
            Int32 pageIndex,
            Int32 pageSize,
            out Int32 totalRecords)
        {
            // Same search with an inactivity cutoff, which is boxed into the Object parameter of
            // GetProfileInfo.
            CheckParameters(pageIndex, pageSize);
            return GetProfileInfo(authenticationOption, usernameToMatch, userInactiveSinceDate,
                pageIndex, pageSize, out totalRecords);

        }




        /// <summary>
        /// Gets an ZenreNo CRM with information about all of the profiles
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalRecords"></param>
        /// <returns></returns>
        public override ProfileInfoCollection GetAllProfiles(
            ProfileAuthenticationOption authenticationOption,
            Int32 pageIndex,
            Int32 pageSize,
            out Int32 totalRecords)
        {
            // Passes neither a name pattern nor a date, so only the anonymity option narrows the
            // result.
            CheckParameters(pageIndex, pageSize);

            return GetProfileInfo(authenticationOption, null, null, pageIndex, pageSize, out totalRecords);
        }


        /// <summary>
        /// Gets an ZenreNo CRM with information about the profiles for which the last user activity date occurred
        /// before the specified date. 
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="userInactiveSinceDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalRecords"></param>
        /// <returns></returns>
        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption,
                                                                     DateTime userInactiveSinceDate,
                                                                     Int32 pageIndex,
                                                                     Int32 pageSize,
                                                                     out Int32 totalRecords)
        {
            // Passes only the inactivity cutoff and the anonymity option as filters.
            CheckParameters(pageIndex, pageSize);

            return GetProfileInfo(authenticationOption, null, userInactiveSinceDate, pageIndex, pageSize, out totalRecords);
        }

        /// <summary>
        /// Gets the number of profiles in which the last activity date occurred on or before the specified date.
        /// </summary>
        /// <param name="authenticationOption"></param>
        /// <param name="userInactiveSinceDate"></param>
        /// <returns></returns>
        public override Int32 GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption,
                                                          DateTime userInactiveSinceDate)
        {
            // Skips CheckParameters and passes pageSize 0. GetProfileInfo then returns right after
            // reading the count, so only totalRecords is used and no profile row is read.
            Int32 totalrecords = 0;
            GetProfileInfo(authenticationOption, null, userInactiveSinceDate, 0, 0, out totalrecords);
            return totalrecords;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// pageIndex is 0-based and must be at least 0, and pageSize must be at least 1. A pageSize
        /// of 0 fails here, which is why GetNumberOfInactiveProfiles calls GetProfileInfo without
        /// this check.
        /// </summary>
        private void CheckParameters(Int32 pageIndex, Int32 pageSize)
        {
            if (pageIndex < 0)
                throw new ArgumentException("Page index must 0 or greater.");
            if (pageSize < 1)
                throw new ArgumentException("Page size must be greater than 0.");
        }

        /// <summary>
        /// One procedure, adn_FindZenreNoProfiles, serves the four search methods and the inactive
        /// count. It has to return two result sets: first the total in column 0, then rows with
        /// ProfileName, ProfileLastActivityDate, ProfileLastUpdatedDate and ProfileIsAnonymous.
        /// Paging happens here, not in SQL, so every row up to the end of the requested page is
        /// read.
        /// </summary>
        private ProfileInfoCollection GetProfileInfo(
            ProfileAuthenticationOption authenticationOption,
            String usernameToMatch,
            Object userInactiveSinceDate,
            Int32 pageIndex,
            Int32 pageSize,
            out Int32 totalRecords)
        { 
            SqlDataReader reader = null;
            totalRecords = 0;
            ProfileInfoCollection profiles = new ProfileInfoCollection();

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("dbo.adn_FindZenreNoProfiles", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@PortalID", System.Data.SqlDbType.Int).Value = this.PortalID;
            // All matches both kinds, hence null.
            cmd.Parameters.Add("@IsAnonymous", System.Data.SqlDbType.Bit).Value =
                authenticationOption == ProfileAuthenticationOption.All ? (object)DBNull.Value : authenticationOption == ProfileAuthenticationOption.Anonymous;
            // A LIKE pattern, as ASP.NET passes it.
            cmd.Parameters.Add("@UserNameToMatch", System.Data.SqlDbType.NVarChar, 255).Value = (object)usernameToMatch ?? DBNull.Value;
            // A null date means no date filter and is sent as DBNull. Any other value must be a
            // boxed DateTime and is converted to UTC.
            cmd.Parameters.Add("@InactiveSinceDate", System.Data.SqlDbType.DateTime).Value =
                userInactiveSinceDate == null ? (object)DBNull.Value : ((DateTime)userInactiveSinceDate).ToUniversalTime();

            try
            {
                conn.Open();
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // If the first result set holds more than one row, the count from the last row
                // wins.
                while (reader != null && reader.Read())
                {
                    totalRecords = reader.GetInt32(0);
                }

                // A count of zero ends the search without reading the second result set. A
                // pageSize of 0 does the same, so a count-only call never builds ProfileInfo
                // objects.
                if (totalRecords <= 0 || pageSize == 0)
                { return profiles; }

                // Moves to the profile rows. Without this call the next Read would return false
                // and no profile would be read.
                reader.NextResult();

                Int32 counter = 0;
                // Rows are skipped client-side until the page start. Example: pageIndex 1 (0-based)
                // with pageSize 10 gives startIndex 10 and endIndex 19, so rows 10 to 19 are returned
                // and reading stops after row 19.
                Int32 startIndex = pageSize * pageIndex;
                Int32 endIndex = startIndex + pageSize - 1;

                while (reader.Read())
                {
                    if (counter >= startIndex)
                    {
                        ProfileInfo p = GetProfileInfoFromReader(reader);
                        profiles.Add(p);
                    }

                    // The check comes after the add, so the row at endIndex is included. Rows
                    // beyond the page are never read.
                    if (counter >= endIndex) { break; }

                    counter++;
                }

            }
            catch (Exception ex)
            {
                if (SecurityTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ZenreNoProfileProvider GetProfileInfo ex:{0}", ex), SecurityTraceSwitch.Sw.Info);
                }
                throw;
            }
            finally
            {
                if (reader != null) { reader.Close(); }
            }

            return profiles;
        }

        /// <summary>
        /// Columns are read by name and cast directly, so a NULL name or date throws
        /// InvalidCastException. ProfileIsAnonymous goes through ToString and Boolean.Parse, which
        /// accepts the "True" and "False" that a bit column prints. The size is reported as 0 for
        /// every profile.
        /// </summary>
        private ProfileInfo GetProfileInfoFromReader(SqlDataReader reader)
        {
            String username = (String)reader["ProfileName"];
            DateTime dtlastActivityDate = (DateTime)reader["ProfileLastActivityDate"];
            DateTime dtlastUpdatedDate = (DateTime)reader["ProfileLastUpdatedDate"];
            Boolean isAnonymous = Boolean.Parse(reader["ProfileIsAnonymous"].ToString());
            Int32 size = 0;

            return new ProfileInfo(username, isAnonymous, dtlastActivityDate, dtlastUpdatedDate, size);
        }
        #endregion

    }
}
