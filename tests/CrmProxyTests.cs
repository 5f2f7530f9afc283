using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZenreNo.CRMWrapper.CRM4Server;
using Disco = ZenreNo.CRMWrapper.CRM4ADDisco;
using Meta = ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.Tests
{
    // The CRM 4 web-service proxies talk SOAP to a local listener that answers one canned envelope.
    public class CrmProxyTests
    {
        const string Ws = "http://schemas.microsoft.com/crm/2007/WebServices";

        // Serves one request with the given SOAP body; returns the request's SOAPAction and body.
        static async Task<string[]> Serve(string body, Func<string, object> call, Action<object> check, int status = 200)
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            string url = "http://127.0.0.1:" + port + "/crm/";
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            try
            {
                var served = Task.Run(() =>
                {
                    var ctx = http.GetContext();
                    string req = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                    return new[] { ctx.Request.Headers["SOAPAction"], req };
                });
                check(call(url + "svc.asmx"));
                return await served;
            }
            finally { http.Close(); }
        }

        [Fact]
        public async Task RetrieveSendsTokenAndReadsTypedEntity()
        {
            var sent = await Serve("<RetrieveResponse xmlns=\"" + Ws + "\"><RetrieveResult xsi:type=\"organization\"><languagecode formattedvalue=\"1.040\">1040</languagecode><name>Contoso</name></RetrieveResult></RetrieveResponse>",
                url =>
                {
                    var svc = new CrmService { Url = url };
                    svc.CrmAuthenticationTokenValue = new CrmAuthenticationToken { AuthenticationType = 0, OrganizationName = "contoso" };
                    return svc.Retrieve("organization", Guid.Empty, new ColumnSet { Attributes = new[] { "name", "languagecode" } });
                },
                r =>
                {
                    var org = Assert.IsType<organization>(r);
                    Assert.Equal("Contoso", org.name);
                    Assert.Equal(1040, org.languagecode.Value);
                });
            Assert.Equal("\"" + Ws + "/Retrieve\"", sent[0]);
            Assert.Contains("contoso</OrganizationName>", sent[1]);
            Assert.Contains(">languagecode</", sent[1]);
        }

        [Fact]
        public async Task ExecuteRoundTripsDynamicEntities()
        {
            var sent = await Serve("<ExecuteResponse xmlns=\"" + Ws + "\"><Response xsi:type=\"RetrieveMultipleResponse\"><BusinessEntityCollection EntityName=\"account\" MoreRecords=\"1\" PagingCookie=\"pc\"><BusinessEntities><BusinessEntity xsi:type=\"DynamicEntity\" Name=\"account\"><Properties><Property xsi:type=\"StringProperty\" Name=\"name\"><Value>A1</Value></Property><Property xsi:type=\"LookupProperty\" Name=\"ownerid\"><Value type=\"systemuser\">11111111-2222-3333-4444-555555555555</Value></Property></Properties></BusinessEntity></BusinessEntities></BusinessEntityCollection></Response></ExecuteResponse>",
                url =>
                {
                    var q = new QueryExpression { EntityName = "account", ColumnSet = new AllColumns() };
                    q.Criteria = new FilterExpression { Conditions = new[] { new ConditionExpression { AttributeName = "name", Operator = ConditionOperator.Like, Values = new object[] { "A%" } } } };
                    return new CrmService { Url = url }.Execute(new RetrieveMultipleRequest { Query = q, ReturnDynamicEntities = true });
                },
                r =>
                {
                    var coll = Assert.IsType<RetrieveMultipleResponse>(r).BusinessEntityCollection;
                    Assert.True(coll.MoreRecords);
                    var dyn = Assert.IsType<DynamicEntity>(Assert.Single(coll.BusinessEntities));
                    Assert.Equal("A1", ((StringProperty)dyn.Properties[0]).Value);
                    Assert.Equal("systemuser", ((LookupProperty)dyn.Properties[1]).Value.type);
                });
            Assert.Contains("RetrieveMultipleRequest", sent[1]);
            Assert.Contains(">Like<", sent[1]);
        }

        [Fact]
        public async Task FaultComesBackAsSoapExceptionWithCode()
        {
            await Serve("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>Server was unable to process request.</faultstring><detail><error><code>0x80040217</code></error></detail></soap:Fault>",
                url =>
                {
                    try { new CrmService { Url = url }.Delete("account", Guid.Empty); return null; }
                    catch (System.Web.Services.Protocols.SoapException ex) { return ex; }
                },
                r => Assert.Equal("0x80040217", ((System.Web.Services.Protocols.SoapException)r).Detail.SelectSingleNode("//code").InnerText),
                500);
        }

        [Fact]
        public async Task DiscoveryAndMetadataServicesReadTheirAnswers()
        {
            await Serve("<ExecuteResponse xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\"><Response xsi:type=\"RetrieveOrganizationsResponse\"><OrganizationDetails><OrganizationDetail><OrganizationName>contoso</OrganizationName><CrmServiceUrl>http://127.0.0.1/crm</CrmServiceUrl></OrganizationDetail></OrganizationDetails></Response></ExecuteResponse>",
                url => new Disco.CrmDiscoveryService { Url = url }.Execute(new Disco.RetrieveOrganizationsRequest { UserId = "u" }),
                r => Assert.Equal("contoso", Assert.Single(((Disco.RetrieveOrganizationsResponse)r).OrganizationDetails).OrganizationName));
            var sent = await Serve("<ExecuteResponse xmlns=\"" + Ws + "\"><Response xsi:type=\"RetrieveEntityResponse\"><EntityMetadata><DisplayName><UserLocLabel><Label>Account</Label></UserLocLabel></DisplayName><OwnershipType>UserOwned</OwnershipType><SchemaName>Account</SchemaName></EntityMetadata></Response></ExecuteResponse>",
                url => new Meta.MetadataService { Url = url }.Execute(new Meta.RetrieveEntityRequest { LogicalName = "account", EntityItems = Meta.EntityItems.IncludeAttributes | Meta.EntityItems.IncludePrivileges }),
                r =>
                {
                    var md = ((Meta.RetrieveEntityResponse)r).EntityMetadata;
                    Assert.Equal("Account", md.DisplayName.UserLocLabel.Label);
                    Assert.Equal(Meta.OwnershipTypes.UserOwned, md.OwnershipType.Value);
                });
            Assert.Contains(">IncludeAttributes IncludePrivileges<", sent[1]);
        }
    }
}
