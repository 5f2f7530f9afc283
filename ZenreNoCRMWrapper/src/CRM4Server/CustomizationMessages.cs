// CRM 4.0 CrmService Execute messages of the customizations (export, import, publish, form XML)
// and of many-to-many association, generated style; with organizationid on organization.
namespace ZenreNo.CRMWrapper.CRM4Server {
    using System.Xml.Serialization;

    [XmlIncludeAttribute(typeof(AssociateEntitiesRequest))]
    [XmlIncludeAttribute(typeof(ExportXmlRequest))]
    [XmlIncludeAttribute(typeof(ExportAllXmlRequest))]
    [XmlIncludeAttribute(typeof(ExportCompressedXmlRequest))]
    [XmlIncludeAttribute(typeof(ExportCompressedAllXmlRequest))]
    [XmlIncludeAttribute(typeof(ExportTranslationsXmlRequest))]
    [XmlIncludeAttribute(typeof(ExportCompressedTranslationsXmlRequest))]
    [XmlIncludeAttribute(typeof(ImportXmlRequest))]
    [XmlIncludeAttribute(typeof(PublishXmlRequest))]
    [XmlIncludeAttribute(typeof(PublishAllXmlRequest))]
    [XmlIncludeAttribute(typeof(RetrieveFormXmlRequest))]
    public abstract partial class Request {
    }

    [XmlIncludeAttribute(typeof(AssociateEntitiesResponse))]
    [XmlIncludeAttribute(typeof(ExportXmlResponse))]
    [XmlIncludeAttribute(typeof(ExportAllXmlResponse))]
    [XmlIncludeAttribute(typeof(ExportCompressedXmlResponse))]
    [XmlIncludeAttribute(typeof(ExportCompressedAllXmlResponse))]
    [XmlIncludeAttribute(typeof(ExportTranslationsXmlResponse))]
    [XmlIncludeAttribute(typeof(ExportCompressedTranslationsXmlResponse))]
    [XmlIncludeAttribute(typeof(ImportXmlResponse))]
    [XmlIncludeAttribute(typeof(PublishXmlResponse))]
    [XmlIncludeAttribute(typeof(PublishAllXmlResponse))]
    [XmlIncludeAttribute(typeof(RetrieveFormXmlResponse))]
    public abstract partial class Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AssociateEntitiesRequest : Request {
        public Moniker Moniker1 { get; set; }
        public Moniker Moniker2 { get; set; }
        public string RelationshipName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AssociateEntitiesResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportXmlRequest : Request {
        public string ParameterXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportXmlResponse : Response {
        public string ExportXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportAllXmlRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportAllXmlResponse : Response {
        public string ExportXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedXmlRequest : Request {
        public string EmbeddedFileName { get; set; }
        public string ParameterXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedXmlResponse : Response {
        public byte[] ExportCompressedXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedAllXmlRequest : Request {
        public string EmbeddedFileName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedAllXmlResponse : Response {
        public byte[] ExportCompressedXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportTranslationsXmlRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportTranslationsXmlResponse : Response {
        public byte[] ExportTranslationsXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedTranslationsXmlRequest : Request {
        public string EmbeddedFileName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ExportCompressedTranslationsXmlResponse : Response {
        public byte[] ExportCompressedXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ImportXmlRequest : Request {
        public string CustomizationXml { get; set; }
        public string ParameterXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ImportXmlResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PublishXmlRequest : Request {
        public string ParameterXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PublishXmlResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PublishAllXmlRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class PublishAllXmlResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveFormXmlRequest : Request {
        public string EntityName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveFormXmlResponse : Response {
        public string FormXml { get; set; }
    }

    public partial class organization {
        public Key organizationid { get; set; }
    }
}
