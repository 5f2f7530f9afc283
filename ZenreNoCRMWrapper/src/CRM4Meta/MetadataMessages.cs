// CRM 4.0 MetadataService messages that delete metadata and read relationships, generated style;
// with the attribute metadata members the wrapper reads that the first part lacks.
namespace ZenreNo.CRMWrapper.CRM4Meta {
    using System.Xml.Serialization;

    [XmlIncludeAttribute(typeof(DeleteEntityRequest))]
    [XmlIncludeAttribute(typeof(DeleteAttributeRequest))]
    [XmlIncludeAttribute(typeof(RetrieveRelationshipRequest))]
    [XmlIncludeAttribute(typeof(DeleteRelationshipRequest))]
    public abstract partial class MetadataServiceRequest {
    }

    [XmlIncludeAttribute(typeof(DeleteEntityResponse))]
    [XmlIncludeAttribute(typeof(DeleteAttributeResponse))]
    [XmlIncludeAttribute(typeof(RetrieveRelationshipResponse))]
    [XmlIncludeAttribute(typeof(DeleteRelationshipResponse))]
    public abstract partial class MetadataServiceResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteEntityRequest : MetadataServiceRequest {
        public string LogicalName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteEntityResponse : MetadataServiceResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteAttributeRequest : MetadataServiceRequest {
        public string EntityLogicalName { get; set; }
        public string LogicalName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteAttributeResponse : MetadataServiceResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveRelationshipRequest : MetadataServiceRequest {
        public string Name { get; set; }
        public bool RetrieveAsIfPublished { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveRelationshipResponse : MetadataServiceResponse {
        public RelationshipMetadata RelationshipMetadata { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteRelationshipRequest : MetadataServiceRequest {
        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteRelationshipResponse : MetadataServiceResponse {
    }

    public partial class AttributeMetadata {
        public string AggregateOf { get; set; }
        public string AttributeOf { get; set; }
        public string CalculationOf { get; set; }
        public object DefaultValue { get; set; }
    }
}
