using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.Tests
{
    public class Crm3ProxyTests
    {
        [Fact]
        public void ExecuteRetrieveGoesOutAsCrm3SoapAndReadsTheDynamicEntityBack()
        {
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            string action = null, body = null;
            var server = Task.Run(() => {
                var ctx = http.GetContext();
                action = ctx.Request.Headers["SOAPAction"];
                body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"
                    + "<soap:Body><ExecuteResponse xmlns=\"http://schemas.microsoft.com/crm/2006/WebServices\"><Response xsi:type=\"RetrieveResponse\">"
                    + "<BusinessEntity xsi:type=\"DynamicEntity\" Name=\"account\"><Properties>"
                    + "<Property xsi:type=\"StringProperty\" Name=\"name\"><Value>Acme</Value></Property>"
                    + "<Property xsi:type=\"CrmNumberProperty\" Name=\"numberofemployees\"><Value formattedvalue=\"12\">12</Value></Property>"
                    + "</Properties></BusinessEntity></Response></ExecuteResponse></soap:Body></soap:Envelope>");
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            });
            try
            {
                var svc = new CrmService { Url = "http://127.0.0.1:" + port + "/mscrmservices/2006/crmservice.asmx" };
                Guid caller = Guid.NewGuid(), id = Guid.NewGuid();
                svc.CallerIdValue = new CallerId { CallerGuid = caller };
                var req = new RetrieveRequest
                {
                    Target = new TargetRetrieveDynamic { EntityName = "account", EntityId = id },
                    ColumnSet = new ColumnSet { Attributes = new[] { "name", "numberofemployees" } },
                    ReturnDynamicEntities = true,
                };
                var resp = (RetrieveResponse)svc.Execute(req);
                server.Wait(5000);

                Assert.Equal("\"http://schemas.microsoft.com/crm/2006/WebServices/Execute\"", action);
                Assert.Contains(caller.ToString(), body);
                Assert.Contains("TargetRetrieveDynamic", body);
                Assert.Contains(id.ToString(), body);
                var e = (DynamicEntity)resp.BusinessEntity;
                Assert.Equal("account", e.Name);
                Assert.Equal("Acme", ((StringProperty)e.Properties[0]).Value);
                Assert.Equal(12, ((CrmNumberProperty)e.Properties[1]).Value.Value);
            }
            finally { http.Stop(); }
        }
    }
}
