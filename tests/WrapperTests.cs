using System;
using System.Data;
using System.Linq;
using Xunit;
using ZenreNo.CRMWrapper;
using Meta = ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.Tests
{
    public class WrapperTests
    {
        // The wrapper connects to the CRM stand-in that start.sh serves (AD discovery on 127.0.0.1), as its service account.
        static readonly Lazy<CrmWrapper4> W = new Lazy<CrmWrapper4>(() => new CrmWrapper4("ZenreNo", "127.0.0.1",
            int.Parse(Environment.GetEnvironmentVariable("PORT") ?? "8080"), TELVELORAuthenticationType.AD,
            "crmservice", "pwd", "LOCAL", "crmservice", "pwd", "LOCAL", "", "", "", false));

        [Fact]
        public void ConnectsAndFindsItsUser()
        {
            Assert.NotEqual(Guid.Empty, W.Value.adminUserId);
            Assert.NotEmpty(W.Value.adminUserName);
        }

        [Fact]
        public void AccountAndContactAreCreatedRetrievedUpdatedAndDeleted()
        {
            var acc = new TELVELORDynAccount(W.Value, "Acme");
            Guid id = acc.adminCreate();
            var contact = new TELVELORDynContact(W.Value, "Jo", "Smith") { parentcustomerid = id };
            Guid cid = contact.adminCreate();
            acc.name = "Acme 2";
            acc.adminUpdate();
            var back = new TELVELORDynAccount(W.Value, id);
            back.adminRetrieve();
            Assert.Equal("Acme 2", back.name);
            var cback = new TELVELORDynContact(W.Value, cid);
            cback.adminRetrieve();
            Assert.Equal("Smith", cback.lastname);
            Assert.Equal(id, cback.parentcustomerid);
            cback.adminDelete();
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

        // A queue item's lookups carry the entity they point to.
        [Fact]
        public void QueueItemLookupsNameTheirTargetEntity()
        {
            var item = new TELVELORDynQueueItem(W.Value, Guid.NewGuid()) { queueid = Guid.NewGuid(), objecttypecode = "email", objectid = Guid.NewGuid() };
            Assert.Equal("queue", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)item["queueid"].Content).Value.type);
            Assert.Equal("email", ((ZenreNo.CRMWrapper.CRM4Server.LookupProperty)item["objectid"].Content).Value.type);
        }

        // EntityConfig reads CRM 4 attribute and relation metadata through CRMUtil4's Extract* members.
        [Fact]
        public void Crm4MetadataFieldsReadAsTheSharedValues()
        {
            var util = new CRMUtil4(null);
            var att = new InternalAttributeMetadata(new Meta.PicklistAttributeMetadata
            {
                AttributeType = new Meta.CrmAttributeType { Value = Meta.AttributeType.Picklist },
                LogicalName = "industrycode",
                DisplayName = new Meta.CrmLabel { UserLocLabel = new Meta.LocLabel { Label = "Industry" } },
                ValidForRead = new Meta.CrmBoolean { Value = true },
            });
            Assert.Equal((int)AttributeInternalType.Picklist, util.ExtractAttributeFieldAsInt(att, InternalAttributeFields.Type));
            Assert.Equal("industrycode", util.ExtractAttributeFieldAsString(att, InternalAttributeFields.Name));
            Assert.Equal("Industry", util.ExtractAttributeFieldAsString(att, InternalAttributeFields.DisplayName));
            Assert.Equal(string.Empty, util.ExtractAttributeFieldAsString(att, InternalAttributeFields.Description));
            Assert.True(util.ExtractAttributeFieldAsBool(att, InternalAttributeFields.ValidForRead));
            Assert.Throws<Exception>(() => util.ExtractAttributeFieldAsBool(att, InternalAttributeFields.Name));

            var rel = new InternalRelationMetadata(new Meta.OneToManyMetadata
            {
                AssociatedMenuOrder = new Meta.CrmNumber { Value = 3 },
                IsCustomRelationship = new Meta.CrmBoolean { Value = true },
            });
            Assert.Equal(3, util.ExtractRelationFieldAsInt(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.AssociatedMenuOrder));
            Assert.True(util.ExtractRelationFieldAsBool(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.IsCustomRelationship));
            Assert.Throws<Exception>(() => util.ExtractRelationFieldAsInt(rel, InternalEntityRelationshipType.OneToMany, InternalRelationField.Name));
        }
    }
}
