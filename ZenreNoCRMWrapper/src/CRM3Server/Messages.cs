// CRM 3.0 CrmService proxy types (generated style): the Execute messages and their targets of
// namespace http://schemas.microsoft.com/crm/2006/WebServices, only those the wrapper sends,
// with the members it uses.
namespace ZenreNo.CRMWrapper.CRM3Server {
    using System;
    using System.Xml.Serialization;

    // Execute takes the abstract Request, so every concrete request class must appear in this
    // XmlInclude list. Otherwise XmlSerializer cannot write it with its xsi:type, and the Execute
    // call fails while the message is being serialized.
    [XmlInclude(typeof(AddItemCampaignActivityRequest))]
    [XmlInclude(typeof(AddMemberListRequest))]
    [XmlInclude(typeof(AddProductToKitRequest))]
    [XmlInclude(typeof(AddSubstituteProductRequest))]
    [XmlInclude(typeof(AssignRequest))]
    [XmlInclude(typeof(CancelSalesOrderRequest))]
    [XmlInclude(typeof(CloseQuoteRequest))]
    [XmlInclude(typeof(CompoundCreateRequest))]
    [XmlInclude(typeof(ConvertKitToProductRequest))]
    [XmlInclude(typeof(ConvertProductToKitRequest))]
    [XmlInclude(typeof(ConvertSalesOrderToInvoiceRequest))]
    [XmlInclude(typeof(CreateRequest))]
    [XmlInclude(typeof(DeleteRequest))]
    [XmlInclude(typeof(DeliverPromoteEmailRequest))]
    [XmlInclude(typeof(ExportAllXmlRequest))]
    [XmlInclude(typeof(ExportXmlRequest))]
    [XmlInclude(typeof(FetchXmlToQueryExpressionRequest))]
    [XmlInclude(typeof(FulfillSalesOrderRequest))]
    [XmlInclude(typeof(GetTrackingTokenEmailRequest))]
    [XmlInclude(typeof(ImportXmlRequest))]
    [XmlInclude(typeof(InitializeFromRequest))]
    [XmlInclude(typeof(InstantiateTemplateRequest))]
    [XmlInclude(typeof(PublishAllXmlRequest))]
    [XmlInclude(typeof(PublishXmlRequest))]
    [XmlInclude(typeof(RemoveProductFromKitRequest))]
    [XmlInclude(typeof(RemoveSubstituteProductRequest))]
    [XmlInclude(typeof(RetrieveRequest))]
    [XmlInclude(typeof(RetrieveMultipleRequest))]
    [XmlInclude(typeof(RetrievePrincipalAccessRequest))]
    [XmlInclude(typeof(RetrievePrivilegeSetRequest))]
    [XmlInclude(typeof(RetrieveRolePrivilegesRoleRequest))]
    [XmlInclude(typeof(RetrieveUserPrivilegesRequest))]
    [XmlInclude(typeof(RollupRequest))]
    [XmlInclude(typeof(RouteRequest))]
    [XmlInclude(typeof(SendEmailRequest))]
    [XmlInclude(typeof(SendTemplateRequest))]
    [XmlInclude(typeof(SetRelatedRequest))]
    [XmlInclude(typeof(SetStateAccountRequest))]
    [XmlInclude(typeof(SetStateContactRequest))]
    [XmlInclude(typeof(SetStateDynamicEntityRequest))]
    [XmlInclude(typeof(SetStateLeadRequest))]
    [XmlInclude(typeof(UpdateRequest))]
    [XmlInclude(typeof(WhoAmIRequest))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class Request {
    }

    // Execute reads the xsi:type of the Response element and builds the matching class from this
    // list, which the caller then casts. Each request above has a same-named response here,
    // including those that declare no fields.
    [XmlInclude(typeof(AddItemCampaignActivityResponse))]
    [XmlInclude(typeof(AddMemberListResponse))]
    [XmlInclude(typeof(AddProductToKitResponse))]
    [XmlInclude(typeof(AddSubstituteProductResponse))]
    [XmlInclude(typeof(AssignResponse))]
    [XmlInclude(typeof(CancelSalesOrderResponse))]
    [XmlInclude(typeof(CloseQuoteResponse))]
    [XmlInclude(typeof(CompoundCreateResponse))]
    [XmlInclude(typeof(ConvertKitToProductResponse))]
    [XmlInclude(typeof(ConvertProductToKitResponse))]
    [XmlInclude(typeof(ConvertSalesOrderToInvoiceResponse))]
    [XmlInclude(typeof(CreateResponse))]
    [XmlInclude(typeof(DeleteResponse))]
    [XmlInclude(typeof(DeliverPromoteEmailResponse))]
    [XmlInclude(typeof(ExportAllXmlResponse))]
    [XmlInclude(typeof(ExportXmlResponse))]
    [XmlInclude(typeof(FetchXmlToQueryExpressionResponse))]
    [XmlInclude(typeof(FulfillSalesOrderResponse))]
    [XmlInclude(typeof(GetTrackingTokenEmailResponse))]
    [XmlInclude(typeof(ImportXmlResponse))]
    [XmlInclude(typeof(InitializeFromResponse))]
    [XmlInclude(typeof(InstantiateTemplateResponse))]
    [XmlInclude(typeof(PublishAllXmlResponse))]
    [XmlInclude(typeof(PublishXmlResponse))]
    [XmlInclude(typeof(RemoveProductFromKitResponse))]
    [XmlInclude(typeof(RemoveSubstituteProductResponse))]
    [XmlInclude(typeof(RetrieveResponse))]
    [XmlInclude(typeof(RetrieveMultipleResponse))]
    [XmlInclude(typeof(RetrievePrincipalAccessResponse))]
    [XmlInclude(typeof(RetrievePrivilegeSetResponse))]
    [XmlInclude(typeof(RetrieveRolePrivilegesRoleResponse))]
    [XmlInclude(typeof(RetrieveUserPrivilegesResponse))]
    [XmlInclude(typeof(RollupResponse))]
    [XmlInclude(typeof(RouteResponse))]
    [XmlInclude(typeof(SendEmailResponse))]
    [XmlInclude(typeof(SendTemplateResponse))]
    [XmlInclude(typeof(SetRelatedResponse))]
    [XmlInclude(typeof(SetStateAccountResponse))]
    [XmlInclude(typeof(SetStateContactResponse))]
    [XmlInclude(typeof(SetStateDynamicEntityResponse))]
    [XmlInclude(typeof(SetStateLeadResponse))]
    [XmlInclude(typeof(UpdateResponse))]
    [XmlInclude(typeof(WhoAmIResponse))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddItemCampaignActivityRequest : Request {
        /// <summary>
        /// The three fields are written as elements in this order. EntityName is written by member
        /// name, such as list, not by number.
        /// </summary>
        public Guid CampaignActivityId;
        public Guid ItemId;
        public EntityName EntityName;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddItemCampaignActivityResponse : Response {
        /// <summary>
        /// CampaignActivityItemId is the value read back as the id of the newly added item.
        /// </summary>
        public Guid CampaignActivityItemId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddMemberListRequest : Request {
        /// <summary>
        /// ListId names the list and EntityId the record to add to it. The answer comes back in
        /// AddMemberListResponse.Id.
        /// </summary>
        public Guid ListId;
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddMemberListResponse : Response {
        public Guid Id;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddProductToKitRequest : Request {
        /// <summary>
        /// The kit and the product are both given by id. The response declares no fields, so
        /// success shows only as the absence of a fault.
        /// </summary>
        public Guid KitId;
        public Guid ProductId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddProductToKitResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddSubstituteProductRequest : Request {
        /// <summary>
        /// ProductId and SubstituteId are sent as two plain Guid elements. The response is empty,
        /// like that of RemoveSubstituteProductRequest.
        /// </summary>
        public Guid ProductId;
        public Guid SubstituteId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AddSubstituteProductResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AssignRequest : Request {
        /// <summary>
        /// Target is the abstract TargetOwned, whose only listed subclass is TargetOwnedDynamic.
        /// The record is therefore identified by an entity name string and an id.
        /// </summary>
        public TargetOwned Target;
        /// <summary>
        /// The Assignee's Type can only be User, so only PrincipalId varies.
        /// </summary>
        public SecurityPrincipal Assignee;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class AssignResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CancelSalesOrderRequest : Request {
        public orderclose OrderClose;
        /// <summary>
        /// Status is a raw int written unchanged next to the orderclose entity.
        /// </summary>
        public int Status;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CancelSalesOrderResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CloseQuoteRequest : Request {
        public quoteclose QuoteClose;
        /// <summary>
        /// QuoteClose and Status follow the same pattern as the sales order requests: an entity
        /// plus a raw int status.
        /// </summary>
        public int Status;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CloseQuoteResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CompoundCreateRequest : Request {
        /// <summary>
        /// The only TargetCompound subclass is TargetCompoundDynamic, which sends a parent entity
        /// and its child entities in one message. The response returns a single Id.
        /// </summary>
        public TargetCompound Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CompoundCreateResponse : Response {
        public Guid Id;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertKitToProductRequest : Request {
        public Guid KitId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertKitToProductResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertProductToKitRequest : Request {
        public Guid ProductId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertProductToKitResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertSalesOrderToInvoiceRequest : Request {
        /// <summary>
        /// SalesOrderId names the order. ColumnSet limits the columns of the invoice returned in
        /// ConvertSalesOrderToInvoiceResponse.
        /// </summary>
        public Guid SalesOrderId;
        public ColumnSetBase ColumnSet;
        /// <summary>
        /// ReturnDynamicEntities is a plain bool, so it is always written, as false unless set. The
        /// returned BusinessEntity may be a DynamicEntity or a typed class, and it must be in
        /// BusinessEntity's list to be read.
        /// </summary>
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ConvertSalesOrderToInvoiceResponse : Response {
        public BusinessEntity BusinessEntity;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CreateRequest : Request {
        /// <summary>
        /// The only TargetCreate subclass is TargetCreateDynamic, so every create goes through
        /// Execute as a DynamicEntity.
        /// </summary>
        public TargetCreate Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CreateResponse : Response {
        /// <summary>
        /// The element name comes from the field name, so the lowercase id must stay as it is for
        /// the new record's id to be read.
        /// </summary>
        public Guid id;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DeleteRequest : Request {
        /// <summary>
        /// The only TargetDelete subclass is TargetDeleteDynamic, which names the record by an
        /// entity name string and an id.
        /// </summary>
        public TargetDelete Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DeleteResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DeliverPromoteEmailRequest : Request {
        /// <summary>
        /// Every header field is a string, and each one left null is omitted from the message.
        /// Attachments reuses BusinessEntityCollection, so each attachment needs an xsi:type from
        /// BusinessEntity's list.
        /// </summary>
        public string MessageId;
        public string Subject;
        public string From;
        public string To;
        public string Cc;
        public string Bcc;
        public string Importance;
        public string Body;
        public string SubmittedBy;
        public BusinessEntityCollection Attachments;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DeliverPromoteEmailResponse : Response {
        public Guid EmailId;
    }

    /// <summary>
    /// ExportAllXmlRequest has no fields; the exported XML comes back in
    /// ExportAllXmlResponse.ExportXml.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ExportAllXmlRequest : Request {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ExportAllXmlResponse : Response {
        public string ExportXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ExportXmlRequest : Request {
        /// <summary>
        /// ParameterXml is a string, so XmlSerializer escapes its markup and sends it as text
        /// rather than as nested XML. The same holds for every XML-carrying string in these
        /// messages.
        /// </summary>
        public string ParameterXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ExportXmlResponse : Response {
        public string ExportXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FetchXmlToQueryExpressionRequest : Request {
        /// <summary>
        /// The FetchXML query is sent as escaped text and comes back parsed into the Query field of
        /// the response.
        /// </summary>
        public string FetchXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FetchXmlToQueryExpressionResponse : Response {
        public QueryExpression Query;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FulfillSalesOrderRequest : Request {
        /// <summary>
        /// FulfillSalesOrderRequest has the same shape as CancelSalesOrderRequest: an orderclose
        /// entity plus a raw int status.
        /// </summary>
        public orderclose OrderClose;
        public int Status;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FulfillSalesOrderResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class GetTrackingTokenEmailRequest : Request {
        /// <summary>
        /// Subject is sent as a string, and the token is returned as a string in
        /// GetTrackingTokenEmailResponse.TrackingToken.
        /// </summary>
        public string Subject;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class GetTrackingTokenEmailResponse : Response {
        public string TrackingToken;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ImportXmlRequest : Request {
        /// <summary>
        /// CustomizationXml and ParameterXml both travel as escaped text inside their elements.
        /// </summary>
        public string CustomizationXml;
        public string ParameterXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ImportXmlResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class InitializeFromRequest : Request {
        /// <summary>
        /// EntityMoniker names the source record and TargetEntityName the entity to fill in.
        /// TargetFieldType is written by member name, from All at 0 to ValidForRead at 3.
        /// </summary>
        public Moniker EntityMoniker;
        public string TargetEntityName;
        public TargetFieldType TargetFieldType;
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class InitializeFromResponse : Response {
        public BusinessEntity Entity;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class InstantiateTemplateRequest : Request {
        /// <summary>
        /// ObjectType is a free string paired with ObjectId. The result is a collection, not a
        /// single entity.
        /// </summary>
        public Guid TemplateId;
        public string ObjectType;
        public Guid ObjectId;
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class InstantiateTemplateResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection;
    }

    /// <summary>
    /// PublishAllXmlRequest has no fields, and its response has none either, so the whole exchange
    /// carries only the message types.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class PublishAllXmlRequest : Request {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class PublishAllXmlResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class PublishXmlRequest : Request {
        /// <summary>
        /// ParameterXml is escaped text, as in ExportXmlRequest.
        /// </summary>
        public string ParameterXml;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class PublishXmlResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RemoveProductFromKitRequest : Request {
        /// <summary>
        /// RemoveProductFromKitRequest mirrors AddProductToKitRequest, with the same two ids and an
        /// empty response.
        /// </summary>
        public Guid KitId;
        public Guid ProductId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RemoveProductFromKitResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RemoveSubstituteProductRequest : Request {
        public Guid ProductId;
        public Guid SubstituteId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RemoveSubstituteProductResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveRequest : Request {
        /// <summary>
        /// Target is one of three TargetRetrieve subclasses. The dynamic one takes an entity name
        /// string, while the privilege and system user ones carry only an id because their class
        /// fixes the type.
        /// </summary>
        public TargetRetrieve Target;
        public ColumnSetBase ColumnSet;
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveResponse : Response {
        public BusinessEntity BusinessEntity;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveMultipleRequest : Request {
        /// <summary>
        /// Query is the abstract QueryBase, written with the xsi:type of whatever query object is
        /// assigned.
        /// </summary>
        public QueryBase Query;
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveMultipleResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrievePrincipalAccessRequest : Request {
        /// <summary>
        /// Principal and Target are written in this order. The answer comes back as the
        /// AccessRights flags.
        /// </summary>
        public SecurityPrincipal Principal;
        public TargetOwned Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrievePrincipalAccessResponse : Response {
        /// <summary>
        /// The flags are read back from space-separated names into bits. For example, "ReadAccess
        /// AppendAccess" gives 1 + 4 = 5.
        /// </summary>
        public AccessRights AccessRights;
    }

    /// <summary>
    /// RetrievePrivilegeSetRequest has no fields; the privileges come back as a
    /// BusinessEntityCollection.
    /// </summary>
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrievePrivilegeSetRequest : Request {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrievePrivilegeSetResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveRolePrivilegesRoleRequest : Request {
        /// <summary>
        /// RoleId is the only input. The answer uses the same RolePrivilege array as
        /// RetrieveUserPrivilegesResponse.
        /// </summary>
        public Guid RoleId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveRolePrivilegesRoleResponse : Response {
        /// <summary>
        /// RolePrivilege declares no members, so the deserialized array only shows how many entries
        /// came back. Their contents are dropped.
        /// </summary>
        [XmlArrayItem(IsNullable=false)] public RolePrivilege[] RolePrivileges;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveUserPrivilegesRequest : Request {
        /// <summary>
        /// UserId is the only input, sent as a single Guid element.
        /// </summary>
        public Guid UserId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveUserPrivilegesResponse : Response {
        [XmlArrayItem(IsNullable=false)] public RolePrivilege[] RolePrivileges;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RollupRequest : Request {
        /// <summary>
        /// TargetRollupDynamic is the only TargetRollup subclass. RollupType can only be Related.
        /// </summary>
        public TargetRollup Target;
        public RollupType RollupType;
        public bool ReturnDynamicEntities;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RollupResponse : Response {
        public BusinessEntityCollection BusinessEntityCollection;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RouteRequest : Request {
        /// <summary>
        /// Which TargetQueued subclass is chosen sets the xsi:type and so names the kind of item
        /// being routed. All ten subclasses carry only an EntityId.
        /// </summary>
        public TargetQueued Target;
        /// <summary>
        /// RouteType is written by name: Auto = 0, User = 1, Queue = 2. EndpointId and
        /// SourceQueueId are always written as Guid elements, whichever type is chosen.
        /// </summary>
        public RouteType RouteType;
        public Guid EndpointId;
        public Guid SourceQueueId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RouteResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SendEmailRequest : Request {
        public Guid EmailId;
        /// <summary>
        /// IssueSend is a plain bool and is always written. TrackingToken is omitted when null.
        /// </summary>
        public bool IssueSend;
        public string TrackingToken;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SendEmailResponse : Response {
        /// <summary>
        /// SendEmailResponse returns a single string, Subject.
        /// </summary>
        public string Subject;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SendTemplateRequest : Request {
        public Guid TemplateId;
        public Moniker Sender;
        /// <summary>
        /// RecipientType and RegardingType are free strings naming the entities behind RecipientIds
        /// and RegardingId.
        /// </summary>
        public string RecipientType;
        /// <summary>
        /// Each Guid in the array is written as a guid element in the given namespace inside
        /// RecipientIds, so two ids give two guid elements. A null array omits RecipientIds.
        /// </summary>
        [XmlArrayItem("guid", Namespace="http://microsoft.com/wsdl/types/")] public Guid[] RecipientIds;
        public string RegardingType;
        public Guid RegardingId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SendTemplateResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetRelatedRequest : Request {
        /// <summary>
        /// The only TargetRelated subclass links one sales literature to one product by their two
        /// ids.
        /// </summary>
        public TargetRelated Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetRelatedResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateAccountRequest : Request {
        public Guid EntityId;
        /// <summary>
        /// AccountState is written by name, Active or Inactive. AccountStatus is a raw int passed
        /// unchanged.
        /// </summary>
        public AccountState AccountState;
        public int AccountStatus;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateAccountResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateContactRequest : Request {
        public Guid EntityId;
        public ContactState ContactState;
        public int ContactStatus;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateContactResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateDynamicEntityRequest : Request {
        public Moniker Entity;
        /// <summary>
        /// State is a plain string, unlike the enum-typed state requests, so any entity's state is
        /// passed by name as text, with Status as a raw int.
        /// </summary>
        public string State;
        public int Status;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateDynamicEntityResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateLeadRequest : Request {
        public Guid EntityId;
        /// <summary>
        /// LeadState is written by name. LeadStatus is a raw int passed unchanged.
        /// </summary>
        public LeadState LeadState;
        public int LeadStatus;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SetStateLeadResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class UpdateRequest : Request {
        /// <summary>
        /// The only TargetUpdate subclass is TargetUpdateDynamic, so every update sent through
        /// Execute carries a DynamicEntity.
        /// </summary>
        public TargetUpdate Target;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class UpdateResponse : Response {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class WhoAmIRequest : Request {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class WhoAmIResponse : Response {
        /// <summary>
        /// UserId is the only value returned by WhoAmI, which takes no input fields.
        /// </summary>
        public Guid UserId;
    }

    /// <summary>
    /// Each abstract Target base lists its concrete subclasses in XmlInclude, so the request field
    /// that holds it can be written with an xsi:type. A subclass missing from that list cannot be
    /// sent.
    /// </summary>
    [XmlInclude(typeof(TargetCompoundDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetCompound {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetCompoundDynamic : TargetCompound {
        public DynamicEntity Entity;
        /// <summary>
        /// ChildEntities go out as a list of DynamicEntity items after the parent Entity. Null
        /// items are skipped.
        /// </summary>
        [XmlArrayItem(IsNullable=false)] public DynamicEntity[] ChildEntities;
    }

    [XmlInclude(typeof(TargetCreateDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetCreate {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetCreateDynamic : TargetCreate {
        public DynamicEntity Entity;
    }

    [XmlInclude(typeof(TargetDeleteDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetDelete {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetDeleteDynamic : TargetDelete {
        /// <summary>
        /// The record to delete is named by a free entity name string plus its id.
        /// </summary>
        public string EntityName;
        public Guid EntityId;
    }

    [XmlInclude(typeof(TargetOwnedDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetOwned {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetOwnedDynamic : TargetOwned {
        /// <summary>
        /// The owned record is named by a free entity name string plus its id, for both assigning
        /// and checking access.
        /// </summary>
        public string EntityName;
        public Guid EntityId;
    }

    /// <summary>
    /// TargetQueued lists ten subclasses, one per kind of queued item. The class chosen is the only
    /// thing that tells the kinds apart.
    /// </summary>
    [XmlInclude(typeof(TargetQueuedAppointment))]
    [XmlInclude(typeof(TargetQueuedCampaignActivity))]
    [XmlInclude(typeof(TargetQueuedCampaignResponse))]
    [XmlInclude(typeof(TargetQueuedEmail))]
    [XmlInclude(typeof(TargetQueuedFax))]
    [XmlInclude(typeof(TargetQueuedIncident))]
    [XmlInclude(typeof(TargetQueuedLetter))]
    [XmlInclude(typeof(TargetQueuedPhoneCall))]
    [XmlInclude(typeof(TargetQueuedServiceAppointment))]
    [XmlInclude(typeof(TargetQueuedTask))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetQueued {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedAppointment : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedCampaignActivity : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedCampaignResponse : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedEmail : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedFax : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedIncident : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedLetter : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedPhoneCall : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedServiceAppointment : TargetQueued {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetQueuedTask : TargetQueued {
        public Guid EntityId;
    }

    [XmlInclude(typeof(TargetRelatedSalesLiteratureToProduct))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetRelated {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRelatedSalesLiteratureToProduct : TargetRelated {
        /// <summary>
        /// Both ids are plain Guid elements, sent in this order.
        /// </summary>
        public Guid SalesLiteratureId;
        public Guid ProductId;
    }

    /// <summary>
    /// TargetRetrieve lists three subclasses. Only TargetRetrieveDynamic takes an entity name.
    /// </summary>
    [XmlInclude(typeof(TargetRetrieveDynamic))]
    [XmlInclude(typeof(TargetRetrievePrivilege))]
    [XmlInclude(typeof(TargetRetrieveSystemUser))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetRetrieve {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrieveDynamic : TargetRetrieve {
        public string EntityName;
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrievePrivilege : TargetRetrieve {
        public Guid EntityId;
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrieveSystemUser : TargetRetrieve {
        public Guid EntityId;
    }

    [XmlInclude(typeof(TargetRollupDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetRollup {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRollupDynamic : TargetRollup {
        public string EntityName;
        public Guid EntityId;
        /// <summary>
        /// Query is a QueryBase nested inside the target, next to the record it rolls up from.
        /// </summary>
        public QueryBase Query;
    }

    [XmlInclude(typeof(TargetUpdateDynamic))]
    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetUpdate {
    }

    [XmlType(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetUpdateDynamic : TargetUpdate {
        /// <summary>
        /// Entity is the DynamicEntity whose Properties carry the fields to change.
        /// </summary>
        public DynamicEntity Entity;
    }
}
