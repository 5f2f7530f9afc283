using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ZenreNo.CRMWrapper.Authentication
{
    /// <summary>
    /// Gets a Windows Live ID (Passport) ticket for CRM Online: a WS-Trust RequestSecurityToken
    /// with the user's name and password, sent to the Live ID security token service of the
    /// environment, for the partner site and policy given.
    /// </summary>
    public static class LiveIdTicketManager
    {
        public enum LiveIdEnvironment
        {
            PROD,
        }

        const string Rst = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsse=\"http://schemas.xmlsoap.org/ws/2003/06/secext\" xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2002/12/policy\" xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/03/addressing\" xmlns:wst=\"http://schemas.xmlsoap.org/ws/2004/04/trust\">"
            + "<s:Header><wsse:Security><wsse:UsernameToken><wsse:Username>{0}</wsse:Username><wsse:Password>{1}</wsse:Password></wsse:UsernameToken></wsse:Security></s:Header>"
            + "<s:Body><wst:RequestSecurityToken><wst:RequestType>http://schemas.xmlsoap.org/ws/2004/04/security/trust/Issue</wst:RequestType>"
            + "<wsp:AppliesTo><wsa:EndpointReference><wsa:Address>{2}</wsa:Address></wsa:EndpointReference></wsp:AppliesTo>"
            + "<wsp:PolicyReference URI=\"{3}\"/></wst:RequestSecurityToken></s:Body></s:Envelope>";

        static string StsUrl(LiveIdEnvironment env)
        {
            return "https://login.live.com/RST2.srf";
        }

        /// <summary>
        /// Returns the ticket; throws when the service refuses the sign-in. The device password
        /// belongs to device sign-in, which this request does not use.
        /// </summary>
        public static string RetrieveTicket(string devicePassword, string partner, string userName, string password, string policy, LiveIdEnvironment env)
        {
            string body = string.Format(Rst, SecurityElement.Escape(userName), SecurityElement.Escape(password),
                SecurityElement.Escape(partner), SecurityElement.Escape(policy));
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(StsUrl(env));
            req.Method = "POST";
            req.ContentType = "application/soap+xml; charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream s = req.GetRequestStream())
                s.Write(data, 0, data.Length);
            XmlDocument doc = new XmlDocument();
            using (WebResponse resp = req.GetResponse())
            using (Stream s = resp.GetResponseStream())
                doc.Load(s);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("wsse", "http://schemas.xmlsoap.org/ws/2003/06/secext");
            XmlNode token = doc.SelectSingleNode("//wsse:BinarySecurityToken", ns);
            if (token == null)
                throw new Exception("[E]LiveIdTicketManager RetrieveTicket no ticket: " + doc.OuterXml);
            return token.InnerText;
        }
    }
}
