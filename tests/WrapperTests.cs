using System;
using Xunit;
using ZenreNo.CRMWrapper;
using Meta = ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.Tests
{
    public class WrapperTests
    {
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
