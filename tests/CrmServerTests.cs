using System;
using System.Linq;
using System.Web.Services.Protocols;
using Xunit;
using ZenreNo.CRMWrapper.CRM4Server;
using Disco = ZenreNo.CRMWrapper.CRM4ADDisco;

namespace ZenreNo.Tests
{
    // The CRM 4 proxies against the CRM stand-in that start.sh serves under /mscrmservices/ (the path the AD discovery URL names).
    public class CrmServerTests
    {
        [Fact]
        public void AccountIsCreatedRetrievedUpdatedListedAndDeleted()
        {
            string disco = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/mscrmservices/2007/AD/CrmDiscoveryService.asmx";
            var org = Assert.Single(((Disco.RetrieveOrganizationsResponse)new Disco.CrmDiscoveryService { Url = disco }.Execute(new Disco.RetrieveOrganizationsRequest())).OrganizationDetails);
            var svc = new CrmService { Url = org.CrmServiceUrl, CrmAuthenticationTokenValue = new CrmAuthenticationToken { OrganizationName = org.OrganizationName } };
            Assert.NotEqual(Guid.Empty, ((WhoAmIResponse)svc.Execute(new WhoAmIRequest())).UserId);

            string name = "Account " + Guid.NewGuid();
            var acc = new DynamicEntity { Name = "account", Properties = new Property[] { new StringProperty { Name = "name", Value = name } } };
            Guid id = svc.Create(acc);
            Func<string> nameOf = () => ((DynamicEntity)((RetrieveResponse)svc.Execute(new RetrieveRequest { Target = new TargetRetrieveDynamic { EntityName = "account", EntityId = id }, ColumnSet = new AllColumns(), ReturnDynamicEntities = true }))
                .BusinessEntity).Properties.OfType<StringProperty>().Single(p => p.Name == "name").Value;
            Assert.Equal(name, nameOf());

            acc.Properties = new Property[] { new KeyProperty { Name = "accountid", Value = new Key { Value = id } }, new StringProperty { Name = "name", Value = name + " 2" } };
            svc.Update(acc);
            var q = new QueryExpression { EntityName = "account", ColumnSet = new ColumnSet { Attributes = new[] { "name" } } };
            q.Criteria = new FilterExpression { Conditions = new[] { new ConditionExpression { AttributeName = "name", Operator = ConditionOperator.Like, Values = new object[] { name + "%" } } } };
            var found = ((RetrieveMultipleResponse)svc.Execute(new RetrieveMultipleRequest { Query = q, ReturnDynamicEntities = true })).BusinessEntityCollection;
            Assert.Equal(id, ((KeyProperty)((DynamicEntity)Assert.Single(found.BusinessEntities)).Properties.Single(p => p.Name == "accountid")).Value.Value);
            Assert.Equal(name + " 2", nameOf());

            svc.Delete("account", id);
            Assert.Equal("0x80040217", Assert.Throws<SoapException>(() => nameOf()).Detail.SelectSingleNode("//code").InnerText);
        }
    }
}
