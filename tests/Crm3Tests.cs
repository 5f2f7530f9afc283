/*
 * Tests the CRM 3 wrapper against the 2006 CrmService served locally on PORT, defaulting to 8080.
 * Most tests share one wrapper, W, built on first use. The account and contact tests create their
 * own records: a record is built from a name, saved, then read back through a new object made from
 * the returned id, so each check sees what the server stored rather than the object in memory. The
 * metadata test builds a second wrapper from a mixed-case URL, and the last test reaches a wrapper
 * through a portal's CRM server record.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using Xunit;
using ZenreNo.Configuration;
using ZenreNo.CRMWrapper;
using ZenreNo.Security;

namespace ZenreNo.Tests
{
    public class Crm3Tests
    {
        // The CRM 3 wrapper on the CRM stand-in's 2006 CrmService (and, beside it, MetadataService), as its service account.
        static string Url { get { return "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/mscrmservices/2006/crmservice.asmx"; } }
        /// <summary>
        /// The account name, password and domain are passed twice, followed by three empty strings;
        /// every test reading W.Value shares this one connection.
        /// </summary>
        static readonly Lazy<CrmWrapper3> W = new Lazy<CrmWrapper3>(() => new CrmWrapper3(Url, "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", ""));

        [Fact]
        public void ConnectsAndFindsItsUser()
        {
            // A non-empty id and name show that construction resolved the service account's own
            // user record.
            Assert.NotEqual(Guid.Empty, W.Value.adminUserId);
            Assert.NotEmpty(W.Value.adminUserName);
        }

        [Fact]
        public void AccountIsCreatedRetrievedUpdatedAndDeleted()
        {
            var acc = new TELVELORDynAccount(W.Value, "Acme");
            Guid id = acc.adminCreate();
            acc.name = "Acme 2";
            acc.adminUpdate();
            // A fresh object made only from the id, so the name asserted below comes from the
            // server, not from acc.
            var back = new TELVELORDynAccount(W.Value, id);
            back.adminRetrieve();
            Assert.Equal("Acme 2", back.name);
            back.adminDelete();
            // After the delete, retrieving the same id reports false instead of throwing.
            Assert.False(new TELVELORDynAccount(W.Value, id).adminRetrieve());
        }

        [Fact]
        public void QueryWithConditionsGivesEveryMatchingRecord()
        {
            // A last name unique to this run, so earlier runs' contacts never match the filter.
            string last = "L" + Guid.NewGuid().ToString("N");
            foreach (string first in new[] { "Ann", "Bob", "Cid" })
                new TELVELORDynContact(W.Value, first, first == "Cid" ? "Other" : last).adminCreate();
            var q = new InternalQueryExpression { EntityName = "contact", ColumnSet = new InternalColumnSet { Attributes = new[] { "contactid", "firstname", "lastname" } } };
            q.Criteria = new InternalFilterExpression { Conditions = new[] { new InternalConditionExpression { AttributeName = "lastname", Operator = InternalConditionOperator.Equal, Values = new object[] { last } } } };
            // isAdmin runs the query as the service account.
            var rows = new GenericDynQueryMultiple<TELVELORDynContact>(W.Value, null, "contact") { isAdmin = true }.retrieveDatatable(q);
            // Sorted because the service's row order is not asserted; Cid's different last name
            // keeps it out, leaving exactly Ann and Bob.
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["firstname"]).OrderBy(n => n));
        }

        [Fact]
        public void EntityMetadataIsRead()
        {
            var config = new EntityConfig(W.Value, "account");
            Assert.Equal("name", W.Value.Util.ExtractPrimaryFieldName(config.entityMetaData));
            // The attribute type is compared as its int value through AttFieldAsInt.
            Assert.Equal((int)AttributeInternalType.String, config.AttFieldAsInt("name", InternalAttributeFields.Type));
        }

        // A picklist read for binding gives its label, of the type its column descriptor declares.
        [Fact]
        public void PicklistValueHasItsDescriptorsType()
        {
            // Metadata built in memory with a single picklist attribute, so the descriptor below
            // needs no service call.
            var meta = new EntityInternalMetadata(new ZenreNo.CRMWrapper.CRM3Meta.EntityMetadata { Attributes = new ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata[] {
                new ZenreNo.CRMWrapper.CRM3Meta.PicklistAttributeMetadata { Name = "gendercode", Type = ZenreNo.CRMWrapper.CRM3Meta.AttributeType.Picklist, DisplayMask = ZenreNo.CRMWrapper.CRM3Meta.DisplayMasks.ValidForForm } } });
            // The picklist has value 2 and label Female; the raw read gives the label, not the
            // number.
            object val = W.Value.GetPropertyValueRaw(new ZenreNo.CRMWrapper.CRM3Server.PicklistProperty { Name = "gendercode", Value = new ZenreNo.CRMWrapper.CRM3Server.Picklist { Value = 2, name = "Female" } });
            Assert.Equal("Female", val);
            // The descriptor's PropertyType for gendercode must match the runtime type of the
            // label, a string.
            Assert.IsType(W.Value.StaticCreatePropertyDescriptorCollection(meta)["gendercode"].PropertyType, val);
        }

        // The service URL as usually written, with the service file name in mixed case, gives the MetadataService beside it.
        [Fact]
        public void MetadataIsReadWithAMixedCaseServiceUrl()
        {
            // Only the file name changes case; the host, port and path stay as Url gives them.
            var w = new CrmWrapper3(Url.Replace("crmservice.asmx", "CrmService.asmx"), "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", "");
            Assert.Equal("name", w.Util.ExtractPrimaryFieldName(new EntityConfig(w, "account").entityMetaData));
        }

        // A portal whose CRM server record says version 3 (a record added for the test, on a portal of its own) gets a
        // CrmWrapper3 on the record's Server3, initialized on the request: it has read the organisation.
        [Fact]
        public void PortalOnAVersion3ServerGetsACrmWrapper3()
        {
            Assert.Equal("CrmWrapper3 ZenreNo", PortalSite.Get().Call(() =>
            {
                var db = new CrmDB();
                // The 3 is the version the portal lookup reads; the record points at the same Url
                // and service account as W.
                int id = db.AddCrmServer("CRM 3 stand-in", 3, false, "ZenreNo", 0, "", 0, Url, "crmservice", "pwd", "LOCAL", "", "", "",
                    "crmservice", "pwd", "LOCAL", "System Administrator");
                // The finally removes the server record even when the lookup throws.
                try
                {
                    db.AddPortalCrmServer(id, 1703, true);
                    var ps = new PortalSettings(0);
                    // Portal 0's settings relabelled as portal 1703, so the wrapper lookup goes
                    // through the server linked just above.
                    ps.PortalID = 1703;
                    HttpContext.Current.Items["PortalSettings"] = ps;
                    return PortalSecurity.Wrapper.GetType().Name + " " + PortalSecurity.Wrapper.OrganizationName;
                }
                finally { db.DeleteCrmServer(id); }
            }));
        }
    }
}
