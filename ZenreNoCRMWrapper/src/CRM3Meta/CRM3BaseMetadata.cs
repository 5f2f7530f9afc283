namespace ZenreNo.CRMWrapper.CRM3Meta {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetadataServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback RetrieveMetadataOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveEntityMetadataOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveAttributeMetadataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTimestampOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public MetadataService() {
            this.Url = global::ZenreNo.CRMWrapper.Properties.Settings.Default.CRMWrapper3_CRMMeta_MetadataService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event RetrieveMetadataCompletedEventHandler RetrieveMetadataCompleted;
        
        public event RetrieveEntityMetadataCompletedEventHandler RetrieveEntityMetadataCompleted;
        
        public event RetrieveAttributeMetadataCompletedEventHandler RetrieveAttributeMetadataCompleted;
        
        public event GetTimestampCompletedEventHandler GetTimestampCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Metadata RetrieveMetadata(MetadataFlags flags) {
            object[] results = this.Invoke("RetrieveMetadata", new object[] {
                        flags});
            return ((Metadata)(results[0]));
        }
        
        public void RetrieveMetadataAsync(MetadataFlags flags) {
            this.RetrieveMetadataAsync(flags, null);
        }
        
        public void RetrieveMetadataAsync(MetadataFlags flags, object userState) {
            if ((this.RetrieveMetadataOperationCompleted == null)) {
                this.RetrieveMetadataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveMetadataOperationCompleted);
            }
            this.InvokeAsync("RetrieveMetadata", new object[] {
                        flags}, this.RetrieveMetadataOperationCompleted, userState);
        }
        
        private void OnRetrieveMetadataOperationCompleted(object arg) {
            if ((this.RetrieveMetadataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RetrieveMetadataCompleted(this, new RetrieveMetadataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveEntityMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EntityMetadata RetrieveEntityMetadata(string entityName, EntityFlags flags) {
            object[] results = this.Invoke("RetrieveEntityMetadata", new object[] {
                        entityName,
                        flags});
            return ((EntityMetadata)(results[0]));
        }
        
        public void RetrieveEntityMetadataAsync(string entityName, EntityFlags flags) {
            this.RetrieveEntityMetadataAsync(entityName, flags, null);
        }
        
        public void RetrieveEntityMetadataAsync(string entityName, EntityFlags flags, object userState) {
            if ((this.RetrieveEntityMetadataOperationCompleted == null)) {
                this.RetrieveEntityMetadataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveEntityMetadataOperationCompleted);
            }
            this.InvokeAsync("RetrieveEntityMetadata", new object[] {
                        entityName,
                        flags}, this.RetrieveEntityMetadataOperationCompleted, userState);
        }
        
        private void OnRetrieveEntityMetadataOperationCompleted(object arg) {
            if ((this.RetrieveEntityMetadataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RetrieveEntityMetadataCompleted(this, new RetrieveEntityMetadataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveAttributeMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AttributeMetadata RetrieveAttributeMetadata(string entityName, string attributeName) {
            object[] results = this.Invoke("RetrieveAttributeMetadata", new object[] {
                        entityName,
                        attributeName});
            return ((AttributeMetadata)(results[0]));
        }
        
        public void RetrieveAttributeMetadataAsync(string entityName, string attributeName) {
            this.RetrieveAttributeMetadataAsync(entityName, attributeName, null);
        }

        public void RetrieveAttributeMetadataAsync(string entityName, string attributeName, object userState) {
            if ((this.RetrieveAttributeMetadataOperationCompleted == null)) {
                this.RetrieveAttributeMetadataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveAttributeMetadataOperationCompleted);
            }
            this.InvokeAsync("RetrieveAttributeMetadata", new object[] {
                        entityName,
                        attributeName}, this.RetrieveAttributeMetadataOperationCompleted, userState);
        }
        
        private void OnRetrieveAttributeMetadataOperationCompleted(object arg) {
            if ((this.RetrieveAttributeMetadataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RetrieveAttributeMetadataCompleted(this, new RetrieveAttributeMetadataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetTimestamp", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTimestamp() {
            object[] results = this.Invoke("GetTimestamp", new object[0]);
            return ((string)(results[0]));
        }
        
        public void GetTimestampAsync() {
            this.GetTimestampAsync(null);
        }
        
        public void GetTimestampAsync(object userState) {
            if ((this.GetTimestampOperationCompleted == null)) {
                this.GetTimestampOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTimestampOperationCompleted);
            }
            this.InvokeAsync("GetTimestamp", new object[0], this.GetTimestampOperationCompleted, userState);
        }
        
        private void OnGetTimestampOperationCompleted(object arg) {
            if ((this.GetTimestampCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTimestampCompleted(this, new GetTimestampCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class Metadata {
        
        private EntityMetadata[] entitiesField;
        
        private string timestampField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Entity", IsNullable=false)]
        public EntityMetadata[] Entities {
            get {
                return this.entitiesField;
            }
            set {
                this.entitiesField = value;
            }
        }
        
        public string Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class EntityMetadata {
        
        private string nameField;
        
        private int objectTypeCodeField;
        
        private string displayNameField;
        
        private string displayCollectionNameField;
        
        private string descriptionField;
        
        private bool isCustomEntityField;
        
        private bool isCustomEntityFieldSpecified;
        
        private bool isCustomizableField;
        
        private bool isCustomizableFieldSpecified;
        
        private string reportViewNameField;
        
        private string primaryFieldField;
        
        private string primaryKeyField;
        
        private OwnershipTypes ownershipTypeField;
        
        private AttributeMetadata[] attributesField;
        
        private RelationshipMetadata[] referencesFromField;
        
        private RelationshipMetadata[] referencesToField;
        
        private SecurityPrivilege[] privilegesField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public int ObjectTypeCode {
            get {
                return this.objectTypeCodeField;
            }
            set {
                this.objectTypeCodeField = value;
            }
        }
        
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string DisplayCollectionName {
            get {
                return this.displayCollectionNameField;
            }
            set {
                this.displayCollectionNameField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool IsCustomEntity {
            get {
                return this.isCustomEntityField;
            }
            set {
                this.isCustomEntityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomEntitySpecified {
            get {
                return this.isCustomEntityFieldSpecified;
            }
            set {
                this.isCustomEntityFieldSpecified = value;
            }
        }
        
        public bool IsCustomizable {
            get {
                return this.isCustomizableField;
            }
            set {
                this.isCustomizableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomizableSpecified {
            get {
                return this.isCustomizableFieldSpecified;
            }
            set {
                this.isCustomizableFieldSpecified = value;
            }
        }
        
        public string ReportViewName {
            get {
                return this.reportViewNameField;
            }
            set {
                this.reportViewNameField = value;
            }
        }
        
        public string PrimaryField {
            get {
                return this.primaryFieldField;
            }
            set {
                this.primaryFieldField = value;
            }
        }
        
        public string PrimaryKey {
            get {
                return this.primaryKeyField;
            }
            set {
                this.primaryKeyField = value;
            }
        }
        
        public OwnershipTypes OwnershipType {
            get {
                return this.ownershipTypeField;
            }
            set {
                this.ownershipTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public AttributeMetadata[] Attributes {
            get {
                return this.attributesField;
            }
            set {
                this.attributesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("From", IsNullable=false)]
        public RelationshipMetadata[] ReferencesFrom {
            get {
                return this.referencesFromField;
            }
            set {
                this.referencesFromField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("To", IsNullable=false)]
        public RelationshipMetadata[] ReferencesTo {
            get {
                return this.referencesToField;
            }
            set {
                this.referencesToField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Privilege", IsNullable=false)]
        public SecurityPrivilege[] Privileges {
            get {
                return this.privilegesField;
            }
            set {
                this.privilegesField = value;
            }
        }
    }
}
