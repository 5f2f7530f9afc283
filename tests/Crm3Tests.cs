using System;
using System.Data;
using System.Linq;
using Xunit;
using ZenreNo.CRMWrapper;

namespace ZenreNo.Tests
{
    public class Crm3Tests
    {
        // The CRM 3 wrapper on the CRM stand-in's 2006 CrmService (and, beside it, MetadataService), as its service account.
        static readonly Lazy<CrmWrapper3> W = new Lazy<CrmWrapper3>(() => new CrmWrapper3("http://127.0.0.1:" +
            (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/mscrmservices/2006/crmservice.asmx",
            "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", ""));

        [Fact]
        public void ConnectsAndFindsItsUser()
        {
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
            var back = new TELVELORDynAccount(W.Value, id);
            back.adminRetrieve();
            Assert.Equal("Acme 2", back.name);
            back.adminDelete();
            Assert.False(new TELVELORDynAccount(W.Value, id).adminRetrieve());
        }

        [Fact]
        public void QueryWithConditionsGivesEveryMatchingRecord()
        {
            string last = "L" + Guid.NewGuid().ToString("N");
            foreach (string first in new[] { "Ann", "Bob", "Cid" })
                new TELVELORDynContact(W.Value, first, first == "Cid" ? "Other" : last).adminCreate();
            var q = new InternalQueryExpression { EntityName = "contact", ColumnSet = new InternalColumnSet { Attributes = new[] { "contactid", "firstname", "lastname" } } };
            q.Criteria = new InternalFilterExpression { Conditions = new[] { new InternalConditionExpression { AttributeName = "lastname", Operator = InternalConditionOperator.Equal, Values = new object[] { last } } } };
            var rows = new GenericDynQueryMultiple<TELVELORDynContact>(W.Value, null, "contact") { isAdmin = true }.retrieveDatatable(q);
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["firstname"]).OrderBy(n => n));
        }

        [Fact]
        public void EntityMetadataIsRead()
        {
            var config = new EntityConfig(W.Value, "account");
            Assert.Equal("name", W.Value.Util.ExtractPrimaryFieldName(config.entityMetaData));
            Assert.Equal((int)AttributeInternalType.String, config.AttFieldAsInt("name", InternalAttributeFields.Type));
        }
    }
}
