using System;
using System.Xml;


namespace ZenreNo.CRMWrapper.CRM4ADDisco {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public partial class RetrieveClientPatchesRequest : Request {

		private ClientInfo clientInfoField;

		public ClientInfo ClientInfo {
			get {
				return this.clientInfoField;
			}
			set {
				this.clientInfoField = value;
			}
		}
	}
}
