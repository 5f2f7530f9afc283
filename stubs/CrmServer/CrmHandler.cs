// Stand-in for the Dynamics CRM 4.0 server: the HTTP side. Reads the SOAP 1.1 envelopes the wrapper's proxies send
// to the discovery service, the CrmService and the MetadataService, hands them to CrmStore/CrmMetadata (CRM 3's,
// under 2006/, to Crm3Service) and writes the answer (or a SOAP fault whose detail carries the CRM error code); also
// serves the attachment download page.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Xml.Linq;

namespace CrmServer
{
    public class CrmFault : Exception
    {
        public const string NotFound = "0x80040217", Invalid = "0x80040203";
        public string Code;
        public CrmFault(string code, string message) : base(message) { Code = code; }
    }

    public class CrmHandler : IHttpHandler
    {
        public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/",
            Xsi = "http://www.w3.org/2001/XMLSchema-instance",
            Ws = "http://schemas.microsoft.com/crm/2007/WebServices",
            Disco = "http://schemas.microsoft.com/crm/2007/CrmDiscoveryService";
        static readonly object Lock = new object();

        public bool IsReusable { get { return true; } }

        public static string Organization { get { return WebConfigurationManager.AppSettings["CrmOrganization"] ?? "ZenreNo"; } }
        public static string UserName { get { return WebConfigurationManager.AppSettings["CrmUser"] ?? @"LOCAL\crmservice"; } }

        // Fixed ids, the same after every restart: made from a name.
        public static Guid IdOf(string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }

        // Helpers over the request XML: children are found by local name, whatever namespace the proxy used.
        public static XElement Child(XElement e, string name)
        {
            return e == null ? null : e.Elements().FirstOrDefault(x => x.Name.LocalName == name);
        }
        public static string Val(XElement e, string name)
        {
            var c = Child(e, name);
            return c == null ? null : c.Value;
        }
        public static string TypeOf(XElement e)
        {
            string t = e == null ? null : (string)e.Attribute(Xsi + "type");
            return t == null ? null : t.Substring(t.IndexOf(':') + 1);
        }

        public void ProcessRequest(HttpContext ctx)
        {
            string path = ctx.Request.Path;
            if (path.EndsWith("download.aspx", StringComparison.OrdinalIgnoreCase))
            {
                Download(ctx);
                return;
            }
            XElement answer;
            try
            {
                var env = XDocument.Load(ctx.Request.InputStream).Root;
                var call = Child(env, "Body").Elements().First();
                var token = Child(Child(env, "Header"), "CrmAuthenticationToken");
                Guid caller;
                Guid.TryParse(Val(token, "CallerId"), out caller);
                lock (Lock)
                {
                    if (path.IndexOf("/2006/", StringComparison.Ordinal) >= 0)
                        answer = Crm3Service.Call(path, call, Child(env, "Header"));
                    else if (path.IndexOf("Disco", StringComparison.OrdinalIgnoreCase) >= 0)
                        answer = Discovery(ctx, call);
                    else if (path.IndexOf("MetadataService", StringComparison.OrdinalIgnoreCase) >= 0)
                        answer = CrmMetadata.Execute(call);
                    else
                        answer = CrmStore.Call(call, caller);
                }
            }
            catch (Exception ex)
            {
                var f = ex as CrmFault ?? new CrmFault(CrmFault.Invalid, ex.Message);
                ctx.Response.StatusCode = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", f.Message),
                    new XElement("detail", new XElement("error", new XElement("code", f.Code), new XElement("description", f.Message))));
            }
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            var doc = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XAttribute(XNamespace.Xmlns + "xsi", Xsi), new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(Soap + "Body", answer)));
            ctx.Response.Write(doc.Declaration + doc.ToString(SaveOptions.DisableFormatting));
        }

        // The discovery service (AD, SPLA or Passport path alike): the one organisation, with the URLs of this
        // application's services, and a ticket for SPLA/Online callers.
        static XElement Discovery(HttpContext ctx, XElement call)
        {
            var req = Child(call, "Request");
            string type = TypeOf(req);
            XElement body;
            if (type == "RetrieveOrganizationsRequest")
            {
                string host = ctx.Request.Url.GetLeftPart(UriPartial.Authority);
                string app = host + HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
                body = new XElement(Disco + "OrganizationDetails", new XElement(Disco + "OrganizationDetail",
                    new XElement(Disco + "OrganizationId", IdOf("organization:" + Organization)),
                    new XElement(Disco + "OrganizationName", Organization),
                    new XElement(Disco + "FriendlyName", Organization),
                    new XElement(Disco + "CrmServiceUrl", app + "/2007/CrmService.asmx"),
                    new XElement(Disco + "CrmMetadataServiceUrl", app + "/2007/MetadataService.asmx"),
                    new XElement(Disco + "WebApplicationUrl", host + "/")));
            }
            else if (type == "RetrieveCrmTicketRequest")
            {
                if (Val(req, "OrganizationName") != Organization)
                    throw new CrmFault(CrmFault.NotFound, "No organisation " + Val(req, "OrganizationName"));
                // The ticket is only the organisation name and the user id or Passport ticket in
                // Base64, issued without checking any credential, unlike the real discovery
                // service, which authenticates the caller before it issues a ticket.
                return Response(Disco, type, new XElement(Disco + "CrmTicket", Convert.ToBase64String(Encoding.UTF8.GetBytes(Organization + ":" + (Val(req, "UserId") ?? Val(req, "PassportTicket"))))),
                    new XElement(Disco + "ExpirationDate", DateTime.UtcNow.AddHours(8).ToString("s")));
            }
            else throw new CrmFault(CrmFault.Invalid, "The stand-in's discovery service does not answer " + type);
            return Response(Disco, type, body);
        }

        // <ExecuteResponse><Response xsi:type="XResponse">...</Response></ExecuteResponse> in the service's namespace.
        public static XElement Response(XNamespace ns, string requestType, params object[] content)
        {
            return new XElement(ns + "ExecuteResponse", new XAttribute("xmlns", ns.NamespaceName),
                new XElement(ns + "Response", new XAttribute(Xsi + "type", requestType.Replace("Request", "Response")), content));
        }

        // download.aspx?AttachmentType=..&AttachmentId={id}: the stored body of an attachment or note.
        static void Download(HttpContext ctx)
        {
            // Any attachment id is served here without asking who the caller is, unlike the real
            // web application, whose download page needs an authenticated user.
            Guid id;
            Guid.TryParse((ctx.Request.QueryString["AttachmentId"] ?? "").Trim('{', '}'), out id);
            string body = null;
            lock (Lock)
            {
                var rec = CrmStore.Find(id);
                if (rec != null)
                    body = new[] { "body", "documentbody" }.Select(rec.Text).FirstOrDefault(s => s != null);
                if (rec != null && rec.Text("mimetype") != null)
                    ctx.Response.ContentType = rec.Text("mimetype");
            }
            if (body == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] data = Convert.FromBase64String(body);
            ctx.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
