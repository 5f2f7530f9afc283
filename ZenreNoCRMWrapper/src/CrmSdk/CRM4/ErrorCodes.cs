using System.Web.Services.Protocols;
using System.Xml;

namespace CrmSdk.CRM4
{
    /// <summary>
    /// Reads a CRM 4 web-service fault: its detail carries error/code and error/description.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>The description in the fault's detail, or the fault's own message when there is none.</summary>
        public static string GetErrorMessage(SoapException ex)
        {
            XmlNode description = ex.Detail == null ? null : ex.Detail.SelectSingleNode("//description");
            return description != null ? description.InnerText : ex.Message;
        }
    }
}
