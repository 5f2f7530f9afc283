// Messages of the CRM 4.0 CrmService Execute method (2007/WebServices): the Request/Response pairs
// and Target classes the wrapper sends, generated style.
namespace ZenreNo.CRMWrapper.CRM4Server {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(AddItemCampaignActivityRequest))]
    [XmlIncludeAttribute(typeof(AddMemberListRequest))]
    [XmlIncludeAttribute(typeof(AddProductToKitRequest))]
    [XmlIncludeAttribute(typeof(AddSubstituteProductRequest))]
    [XmlIncludeAttribute(typeof(AssignRequest))]
    [XmlIncludeAttribute(typeof(BulkDeleteRequest))]
    [XmlIncludeAttribute(typeof(CancelSalesOrderRequest))]
    [XmlIncludeAttribute(typeof(CloseQuoteRequest))]
    [XmlIncludeAttribute(typeof(CompoundCreateRequest))]
    [XmlIncludeAttribute(typeof(ConvertKitToProductRequest))]
    [XmlIncludeAttribute(typeof(ConvertProductToKitRequest))]
    [XmlIncludeAttribute(typeof(ConvertSalesOrderToInvoiceRequest))]
    [XmlIncludeAttribute(typeof(CreateRequest))]
    [XmlIncludeAttribute(typeof(DeleteRequest))]
    [XmlIncludeAttribute(typeof(DeliverPromoteEmailRequest))]
    [XmlIncludeAttribute(typeof(DistributeCampaignActivityRequest))]
    [XmlIncludeAttribute(typeof(FetchXmlToQueryExpressionRequest))]
    [XmlIncludeAttribute(typeof(FulfillSalesOrderRequest))]
    [XmlIncludeAttribute(typeof(GetTrackingTokenEmailRequest))]
    [XmlIncludeAttribute(typeof(InitializeFromRequest))]
    [XmlIncludeAttribute(typeof(InstantiateTemplateRequest))]
    [XmlIncludeAttribute(typeof(RegisterSolutionRequest))]
    [XmlIncludeAttribute(typeof(RemoveProductFromKitRequest))]
    [XmlIncludeAttribute(typeof(RemoveSubstituteProductRequest))]
    [XmlIncludeAttribute(typeof(RetrieveMembersBulkOperationRequest))]
    [XmlIncludeAttribute(typeof(RetrieveMultipleRequest))]
    [XmlIncludeAttribute(typeof(RetrievePrincipalAccessRequest))]
    [XmlIncludeAttribute(typeof(RetrievePrivilegeSetRequest))]
    [XmlIncludeAttribute(typeof(RetrieveRequest))]
    [XmlIncludeAttribute(typeof(RetrieveRolePrivilegesRoleRequest))]
    [XmlIncludeAttribute(typeof(RetrieveUserPrivilegesRequest))]
    [XmlIncludeAttribute(typeof(RetrieveVersionRequest))]
    [XmlIncludeAttribute(typeof(RollupRequest))]
    [XmlIncludeAttribute(typeof(RouteRequest))]
    [XmlIncludeAttribute(typeof(SendEmailRequest))]
    [XmlIncludeAttribute(typeof(SendTemplateRequest))]
    [XmlIncludeAttribute(typeof(SetRelatedRequest))]
    [XmlIncludeAttribute(typeof(SetStateAccountRequest))]
    [XmlIncludeAttribute(typeof(SetStateContactRequest))]
    [XmlIncludeAttribute(typeof(SetStateDynamicEntityRequest))]
    [XmlIncludeAttribute(typeof(SetStateLeadRequest))]
    [XmlIncludeAttribute(typeof(UnregisterSolutionRequest))]
    [XmlIncludeAttribute(typeof(UpdateRequest))]
    [XmlIncludeAttribute(typeof(WhoAmIRequest))]
    public abstract partial class Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(AddItemCampaignActivityResponse))]
    [XmlIncludeAttribute(typeof(AddMemberListResponse))]
    [XmlIncludeAttribute(typeof(AddProductToKitResponse))]
    [XmlIncludeAttribute(typeof(AddSubstituteProductResponse))]
    [XmlIncludeAttribute(typeof(AssignResponse))]
    [XmlIncludeAttribute(typeof(BulkDeleteResponse))]
    [XmlIncludeAttribute(typeof(CancelSalesOrderResponse))]
    [XmlIncludeAttribute(typeof(CloseQuoteResponse))]
    [XmlIncludeAttribute(typeof(CompoundCreateResponse))]
    [XmlIncludeAttribute(typeof(ConvertKitToProductResponse))]
    [XmlIncludeAttribute(typeof(ConvertProductToKitResponse))]
    [XmlIncludeAttribute(typeof(ConvertSalesOrderToInvoiceResponse))]
    [XmlIncludeAttribute(typeof(CreateResponse))]
    [XmlIncludeAttribute(typeof(DeleteResponse))]
    [XmlIncludeAttribute(typeof(DeliverPromoteEmailResponse))]
    [XmlIncludeAttribute(typeof(DistributeCampaignActivityResponse))]
    [XmlIncludeAttribute(typeof(FetchXmlToQueryExpressionResponse))]
    [XmlIncludeAttribute(typeof(FulfillSalesOrderResponse))]
    [XmlIncludeAttribute(typeof(GetTrackingTokenEmailResponse))]
    [XmlIncludeAttribute(typeof(InitializeFromResponse))]
    [XmlIncludeAttribute(typeof(InstantiateTemplateResponse))]
    [XmlIncludeAttribute(typeof(RegisterSolutionResponse))]
    [XmlIncludeAttribute(typeof(RemoveProductFromKitResponse))]
    [XmlIncludeAttribute(typeof(RemoveSubstituteProductResponse))]
    [XmlIncludeAttribute(typeof(RetrieveMembersBulkOperationResponse))]
    [XmlIncludeAttribute(typeof(RetrieveMultipleResponse))]
    [XmlIncludeAttribute(typeof(RetrievePrincipalAccessResponse))]
    [XmlIncludeAttribute(typeof(RetrievePrivilegeSetResponse))]
    [XmlIncludeAttribute(typeof(RetrieveResponse))]
    [XmlIncludeAttribute(typeof(RetrieveRolePrivilegesRoleResponse))]
    [XmlIncludeAttribute(typeof(RetrieveUserPrivilegesResponse))]
    [XmlIncludeAttribute(typeof(RetrieveVersionResponse))]
    [XmlIncludeAttribute(typeof(RollupResponse))]
    [XmlIncludeAttribute(typeof(RouteResponse))]
    [XmlIncludeAttribute(typeof(SendEmailResponse))]
    [XmlIncludeAttribute(typeof(SendTemplateResponse))]
    [XmlIncludeAttribute(typeof(SetRelatedResponse))]
    [XmlIncludeAttribute(typeof(SetStateAccountResponse))]
    [XmlIncludeAttribute(typeof(SetStateContactResponse))]
    [XmlIncludeAttribute(typeof(SetStateDynamicEntityResponse))]
    [XmlIncludeAttribute(typeof(SetStateLeadResponse))]
    [XmlIncludeAttribute(typeof(UnregisterSolutionResponse))]
    [XmlIncludeAttribute(typeof(UpdateResponse))]
    [XmlIncludeAttribute(typeof(WhoAmIResponse))]
    public abstract partial class Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddItemCampaignActivityRequest : Request {
        public System.Guid CampaignActivityId { get; set; }
        public System.Guid ItemId { get; set; }
        public EntityName EntityName { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddItemCampaignActivityResponse : Response {
        public System.Guid CampaignActivityItemId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddMemberListRequest : Request {
        public System.Guid ListId { get; set; }
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddMemberListResponse : Response {
        public System.Guid Id { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddProductToKitRequest : Request {
        public System.Guid KitId { get; set; }
        public System.Guid ProductId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddProductToKitResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddSubstituteProductRequest : Request {
        public System.Guid ProductId { get; set; }
        public System.Guid SubstituteId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AddSubstituteProductResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AssignRequest : Request {
        public TargetOwned Target { get; set; }
        public SecurityPrincipal Assignee { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class AssignResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class BulkDeleteRequest : Request {
        [XmlArrayItemAttribute(IsNullable=false)] public QueryBase[] QuerySet { get; set; }
        public string JobName { get; set; }
        public bool SendEmailNotification { get; set; }
        public System.Guid[] ToRecipients { get; set; }
        public System.Guid[] CCRecipients { get; set; }
        public string RecurrencePattern { get; set; }
        public CrmDateTime StartDateTime { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class BulkDeleteResponse : Response {
        public System.Guid JobId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CancelSalesOrderRequest : Request {
        public orderclose OrderClose { get; set; }
        public int Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CancelSalesOrderResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CloseQuoteRequest : Request {
        public quoteclose QuoteClose { get; set; }
        public int Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CloseQuoteResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CompoundCreateRequest : Request {
        public TargetCompound Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CompoundCreateResponse : Response {
        public System.Guid Id { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertKitToProductRequest : Request {
        public System.Guid KitId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertKitToProductResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertProductToKitRequest : Request {
        public System.Guid ProductId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertProductToKitResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertSalesOrderToInvoiceRequest : Request {
        public System.Guid SalesOrderId { get; set; }
        public ColumnSetBase ColumnSet { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class ConvertSalesOrderToInvoiceResponse : Response {
        public BusinessEntity BusinessEntity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateRequest : Request {
        public TargetCreate Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class CreateResponse : Response {
        public System.Guid id { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteRequest : Request {
        public TargetDelete Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeleteResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeliverPromoteEmailRequest : Request {
        public string MessageId { get; set; }
        public string Subject { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public CrmDateTime ReceivedOn { get; set; }
        public string SubmittedBy { get; set; }
        public string Importance { get; set; }
        public string Body { get; set; }
        public BusinessEntityCollection Attachments { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DeliverPromoteEmailResponse : Response {
        public System.Guid EmailId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DistributeCampaignActivityRequest : Request {
        public System.Guid CampaignActivityId { get; set; }
        public bool Propagate { get; set; }
        public BusinessEntity Activity { get; set; }
        public System.Guid TemplateId { get; set; }
        public PropagationOwnershipOptions OwnershipOptions { get; set; }
        public Moniker Owner { get; set; }
        public bool SendEmail { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class DistributeCampaignActivityResponse : Response {
        public System.Guid BulkOperationId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class FetchXmlToQueryExpressionRequest : Request {
        public string FetchXml { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class FetchXmlToQueryExpressionResponse : Response {
        public QueryExpression Query { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class FulfillSalesOrderRequest : Request {
        public orderclose OrderClose { get; set; }
        public int Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class FulfillSalesOrderResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class GetTrackingTokenEmailRequest : Request {
        public string Subject { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class GetTrackingTokenEmailResponse : Response {
        public string TrackingToken { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class InitializeFromRequest : Request {
        public Moniker EntityMoniker { get; set; }
        public string TargetEntityName { get; set; }
        public TargetFieldType TargetFieldType { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class InitializeFromResponse : Response {
        public BusinessEntity Entity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class InstantiateTemplateRequest : Request {
        public System.Guid TemplateId { get; set; }
        public string ObjectType { get; set; }
        public System.Guid ObjectId { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class InstantiateTemplateResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RegisterSolutionRequest : Request {
        public pluginassembly PluginAssembly { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public SdkMessageProcessingStepRegistration[] Steps { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RegisterSolutionResponse : Response {
        public System.Guid PluginAssemblyId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RemoveProductFromKitRequest : Request {
        public System.Guid KitId { get; set; }
        public System.Guid ProductId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RemoveProductFromKitResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RemoveSubstituteProductRequest : Request {
        public System.Guid ProductId { get; set; }
        public System.Guid SubstituteId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RemoveSubstituteProductResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveMembersBulkOperationRequest : Request {
        public System.Guid BulkOperationId { get; set; }
        public BulkOperationSource BulkOperationSource { get; set; }
        public EntitySource EntitySource { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveMembersBulkOperationResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveMultipleRequest : Request {
        public QueryBase Query { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveMultipleResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrievePrincipalAccessRequest : Request {
        public SecurityPrincipal Principal { get; set; }
        public TargetOwned Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrievePrincipalAccessResponse : Response {
        public AccessRights AccessRights { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrievePrivilegeSetRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrievePrivilegeSetResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveRequest : Request {
        public TargetRetrieve Target { get; set; }
        public ColumnSetBase ColumnSet { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveResponse : Response {
        public BusinessEntity BusinessEntity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveRolePrivilegesRoleRequest : Request {
        public System.Guid RoleId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveRolePrivilegesRoleResponse : Response {
        [XmlArrayItemAttribute(IsNullable=false)] public RolePrivilege[] RolePrivileges { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveUserPrivilegesRequest : Request {
        public System.Guid UserId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveUserPrivilegesResponse : Response {
        [XmlArrayItemAttribute(IsNullable=false)] public RolePrivilege[] RolePrivileges { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveVersionRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RetrieveVersionResponse : Response {
        public string Version { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RollupRequest : Request {
        public TargetRollup Target { get; set; }
        public RollupType RollupType { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RollupResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RouteRequest : Request {
        public TargetQueued Target { get; set; }
        public System.Guid SourceQueueId { get; set; }
        public RouteType RouteType { get; set; }
        public System.Guid EndpointId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class RouteResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SendEmailRequest : Request {
        public System.Guid EmailId { get; set; }
        public bool IssueSend { get; set; }
        public string TrackingToken { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SendEmailResponse : Response {
        public string Subject { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SendTemplateRequest : Request {
        public System.Guid TemplateId { get; set; }
        public Moniker Sender { get; set; }
        public string RecipientType { get; set; }
        public System.Guid[] RecipientIds { get; set; }
        public string RegardingType { get; set; }
        public System.Guid RegardingId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SendTemplateResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetRelatedRequest : Request {
        public TargetRelated Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetRelatedResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateAccountRequest : Request {
        public System.Guid EntityId { get; set; }
        public AccountState AccountState { get; set; }
        public int AccountStatus { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateAccountResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateContactRequest : Request {
        public System.Guid EntityId { get; set; }
        public ContactState ContactState { get; set; }
        public int ContactStatus { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateContactResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateDynamicEntityRequest : Request {
        public Moniker Entity { get; set; }
        public string State { get; set; }
        public int Status { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateDynamicEntityResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateLeadRequest : Request {
        public System.Guid EntityId { get; set; }
        public LeadState LeadState { get; set; }
        public int LeadStatus { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class SetStateLeadResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class UnregisterSolutionRequest : Request {
        public System.Guid PluginAssemblyId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class UnregisterSolutionResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class UpdateRequest : Request {
        public TargetUpdate Target { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class UpdateResponse : Response {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class WhoAmIRequest : Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class WhoAmIResponse : Response {
        public System.Guid UserId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetCreateDynamic))]
    public abstract partial class TargetCreate {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetCreateDynamic : TargetCreate {
        public DynamicEntity Entity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetUpdateDynamic))]
    public abstract partial class TargetUpdate {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetUpdateDynamic : TargetUpdate {
        public DynamicEntity Entity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetDeleteDynamic))]
    public abstract partial class TargetDelete {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetDeleteDynamic : TargetDelete {
        public string EntityName { get; set; }
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetRetrieveDynamic))]
    [XmlIncludeAttribute(typeof(TargetRetrieveOrganization))]
    [XmlIncludeAttribute(typeof(TargetRetrievePrivilege))]
    [XmlIncludeAttribute(typeof(TargetRetrieveSystemUser))]
    public abstract partial class TargetRetrieve {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRetrieveDynamic : TargetRetrieve {
        public string EntityName { get; set; }
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRetrieveOrganization : TargetRetrieve {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRetrievePrivilege : TargetRetrieve {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRetrieveSystemUser : TargetRetrieve {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetOwnedDynamic))]
    public abstract partial class TargetOwned {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetOwnedDynamic : TargetOwned {
        public string EntityName { get; set; }
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetCompoundDynamic))]
    public abstract partial class TargetCompound {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetCompoundDynamic : TargetCompound {
        public DynamicEntity Entity { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)] public DynamicEntity[] ChildEntities { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetRollupDynamic))]
    public abstract partial class TargetRollup {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRollupDynamic : TargetRollup {
        public string EntityName { get; set; }
        public System.Guid EntityId { get; set; }
        public QueryBase Query { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetQueuedAppointment))]
    [XmlIncludeAttribute(typeof(TargetQueuedCampaignActivity))]
    [XmlIncludeAttribute(typeof(TargetQueuedCampaignResponse))]
    [XmlIncludeAttribute(typeof(TargetQueuedEmail))]
    [XmlIncludeAttribute(typeof(TargetQueuedFax))]
    [XmlIncludeAttribute(typeof(TargetQueuedIncident))]
    [XmlIncludeAttribute(typeof(TargetQueuedLetter))]
    [XmlIncludeAttribute(typeof(TargetQueuedPhoneCall))]
    [XmlIncludeAttribute(typeof(TargetQueuedServiceAppointment))]
    [XmlIncludeAttribute(typeof(TargetQueuedTask))]
    public abstract partial class TargetQueued {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedAppointment : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedCampaignActivity : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedCampaignResponse : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedEmail : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedFax : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedIncident : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedLetter : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedPhoneCall : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedServiceAppointment : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetQueuedTask : TargetQueued {
        public System.Guid EntityId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    [XmlIncludeAttribute(typeof(TargetRelatedSalesLiteratureToProduct))]
    public abstract partial class TargetRelated {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/WebServices")]
    public partial class TargetRelatedSalesLiteratureToProduct : TargetRelated {
        public System.Guid SalesLiteratureId { get; set; }
        public System.Guid ProductId { get; set; }
    }
}
