using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace ZenreNo.Utilities
{
	/// <summary>
	/// Client proxy of the public site's services/utilities.asmx, which drops a key from that
	/// site's cache when the handshake matches.
	/// </summary>
	[WebServiceBinding(Name = "UtilitiesSoap", Namespace = "http://tempuri.org/")]
	public class Utilities : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/Remove", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/",
			Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void Remove(string handShake, string key, bool removeAll)
		{
			Invoke("Remove", new object[] { handShake, key, removeAll });
		}
	}
}
