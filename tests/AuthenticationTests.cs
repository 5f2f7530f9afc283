using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Principal;
using System.Web;
using System.Web.Profile;
using Xunit;
using ZenreNo.Authentication;
using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;
using ZenreNo.Security;

namespace ZenreNo.Tests
{
    // Profile and membership of portal 0's users, in the test site's domain: their contacts in the CRM stand-in,
    // profile activity and credentials in the database (start.sh).
    public class AuthenticationTests
    {
        static string NewContact(string city)
        {
            HttpContext.Current.Items["PortalSettings"] = new PortalSettings(0);
            string name = "Member " + Guid.NewGuid().ToString("N");
            var c = new TELVELORDynContact(PortalSecurity.Wrapper, "Anna", name);
            c.AddStringProperty("address1_city", city);
            c.adminCreate();
            return name;
        }

        [Fact]
        public void ProfilePropertySavedIsReadBackAndFound()
        {
            Assert.Equal("anna@example.org France 1 True 0 1 0 0", PortalSite.Get().Call(() =>
            {
                string name = NewContact("Paris");
                var p = new ZenreNoProfileProvider();
                p.Initialize(null, new NameValueCollection());
                var ctx = new SettingsContext { { "UserName", name }, { "IsAuthenticated", true } };
                var props = new SettingsPropertyCollection();
                var values = new SettingsPropertyValueCollection();
                foreach (string prop in new[] { "EMail", "BillingCountry" })
                {
                    props.Add(new SettingsProperty(prop) { PropertyType = typeof(string) });
                    values.Add(new SettingsPropertyValue(props[prop]) { PropertyValue = prop == "EMail" ? "anna@example.org" : "France" });
                }
                p.SetPropertyValues(ctx, values);
                SettingsPropertyValueCollection read = p.GetPropertyValues(ctx, props);
                int total;
                ProfileInfoCollection found = p.FindProfilesByUserName(ProfileAuthenticationOption.Authenticated, name.Substring(0, 20) + "%", 0, 10, out total);
                // pages count from 0: the one match is on page 0, page 1 is empty
                ProfileInfoCollection page1 = p.FindProfilesByUserName(ProfileAuthenticationOption.Authenticated, name, 1, 1, out total);
                string s = read["EMail"].PropertyValue + " " + read["BillingCountry"].PropertyValue + " " + total + " " + (found[name] != null) + " " + page1.Count;
                // deleted along with a name that has no contact: its profile goes, the other is skipped
                int deleted = p.DeleteProfiles(new[] { "Nobody " + Guid.NewGuid().ToString("N"), name });
                p.FindProfilesByUserName(ProfileAuthenticationOption.Authenticated, name, 0, 10, out total);
                s += " " + deleted + " " + total;
                // the inactive profiles of both kinds go when All is asked for: an authenticated one too
                string other = NewContact("Nice");
                p.SetPropertyValues(new SettingsContext { { "UserName", other }, { "IsAuthenticated", true } }, values);
                p.DeleteInactiveProfiles(ProfileAuthenticationOption.All, DateTime.Now.AddDays(1));
                p.FindProfilesByUserName(ProfileAuthenticationOption.Authenticated, other, 0, 10, out total);
                return s + " " + total;
            }));
        }

        [Fact]
        public void CurrentUsersContactIsReadAndItsUpdateWrittenBack()
        {
            Assert.Equal("False Anna Paris | Lyon True False | True False", PortalSite.Get().Call(() =>
            {
                string name = NewContact("Paris");
                // an anonymous visitor is not admin, though the wrapper's system user holds the admin role
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
                var anonymous = new ZenreNoUser();
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(name), new string[0]);
                var user = new ZenreNoUser();
                string before = user.IsAnonymous + " " + user.UserFirstName + " " + user.BillCity;
                user.BillCity = "Lyon";
                user.NewPwd = "secret";
                user.Update();
                var again = new ZenreNoUser();
                return before + " | " + again.BillCity + " " + again.CheckPassword("secret") + " " + again.CheckPassword("wrong") + " | " + anonymous.IsAnonymous + " " + anonymous.IsAdmin;
            }));
        }
    }
}
