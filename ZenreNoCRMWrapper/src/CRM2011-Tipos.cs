using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace ZenreNo.CRMWrapper
{
	#region Enums

	/// <summary>Full name formats, numbered as the organization's fullnameconventioncode.</summary>
	public enum SELTATIXFullNameDisplay
	{
		LastNameCommaFirstName = 0,
		FirstName = 1,
		LastNameCommaFirstNameCommaMiddleInitial = 2,
		FirstNameCommaMiddleInitialCommaLastName = 3,
		LastNameCommaFirstNameCommaMiddleName = 4,
		FirstNameCommaMiddleNameCommaLastName = 5,
		LastNameFirstName = 6,
		LastNameTogetherFirstName = 7,
	}

	/// <summary>Authentication mode used to connect to the CRM server.</summary>
	public enum TELVELORAuthenticationType
	{
		AD = 0,
		Online = 1,
		SPLA = 2,
	}

	/// <summary>Access rights checked by the wrapper.</summary>
	public enum SELTATIXRights
	{
		/// <summary>
		/// These are plain sequential values, not flags, so they cannot be OR-combined.
		/// InternalCrmAccessRights below is the bit-flag set.
		/// </summary>
		ReadAccess = 0,
		AddAccess = 1,
		WriteAccess = 2,
		DeleteAccess = 3,
		EditAccess = 4,
		AdminAccess = 5,
	}

	/// <summary>Object type codes of the CRM entities.</summary>
	public enum TELVELORTypeCodes
	{
		/// <summary>
		/// NoEntity is -1, so it is distinct from unknown, which is 0 and is the default value of
		/// this enum.
		/// </summary>
		NoEntity = -1,
		unknown = 0,
		Account = 1,
		AccountLeads = 16,
		ActivityMimeAttachment = 1001,
		ActivityParty = 135,
		ActivityPartyRollupByAccount = 4603,
		ActivityPartyRollupByContact = 4604,
		ActivityPointer = 4200,
		Annotation = 5,
		AnnualFiscalCalendar = 2000,
		Appointment = 4201,
		AttributeMap = 4601,
		BulkImport = 4407,
		BulkOperation = 4406,
		BulkOperationLog = 4405,
		BusinessUnit = 10,
		BusinessUnitMap = 6,
		BusinessUnitNewsArticle = 132,
		Calendar = 4003,
		CalendarRule = 4004,
		Campaign = 4400,
		CampaignActivity = 4402,
		CampaignActivityItem = 4404,
		CampaignItem = 4403,
		CampaignResponse = 4401,
		Commitment = 4215,
		Competitor = 123,
		CompetitorAddress = 1004,
		CompetitorProduct = 1006,
		CompetitorSalesLiterature = 26,
		ConstraintBasedGroup = 4007,
		Contact = 2,
		ContactInvoices = 17,
		ContactLeads = 22,
		ContactOrders = 19,
		ContactQuotes = 18,
		Contract = 1010,
		ContractDetail = 1011,
		ContractTemplate = 2011,
		CustomerAddress = 1071,
		CustomerOpportunityRole = 4503,
		CustomerRelationship = 4502,
		Discount = 1013,
		DiscountType = 1080,
		DocumentIndex = 126,
		Email = 4202,
		EntityMap = 4600,
		Equipment = 4000,
		Fax = 4204,
		FilterTemplate = 30,
		FixedMonthlyFiscalCalendar = 2004,
		ImportConfig = 4408,
		Incident = 112,
		IncidentResolution = 4206,
		IntegrationStatus = 3000,
		InternalAddress = 1003,
		Invoice = 1090,
		InvoiceDetail = 1091,
		KbArticle = 127,
		KbArticleComment = 1082,
		KbArticleTemplate = 1016,
		Lead = 4,
		LeadAddress = 1017,
		LeadCompetitors = 24,
		LeadProduct = 27,
		Letter = 4207,
		License = 2027,
		List = 4300,
		ListMember = 4301,
		MonthlyFiscalCalendar = 2003,
		Opportunity = 3,
		OpportunityClose = 4208,
		OpportunityCompetitors = 25,
		OpportunityProduct = 1083,
		OrderClose = 4209,
		Organization = 1019,
		OrganizationMap = 7,
		OrganizationUI = 1021,
		PhoneCall = 4210,
		PluginType = 4602,
		PriceLevel = 1022,
		PrincipalObjectAccess = 11,
		Privilege = 1023,
		PrivilegeObjectTypeCodes = 31,
		Product = 1024,
		ProductAssociation = 1025,
		ProductPriceLevel = 1026,
		ProductSalesLiterature = 21,
		ProductSubstitute = 1028,
		QuarterlyFiscalCalendar = 2002,
		Queue = 2020,
		QueueItem = 2029,
		Quote = 1084,
		QuoteClose = 4211,
		QuoteDetail = 1085,
		RelationshipRole = 4500,
		RelationshipRoleMap = 4501,
		Resource = 4002,
		ResourceGroup = 4005,
		ResourceSpec = 4006,
		Role = 1036,
		RolePrivileges = 12,
		RoleTemplate = 1037,
		RoleTemplatePrivileges = 28,
		SalesLiterature = 1038,
		SalesLiteratureItem = 1070,
		SalesOrder = 1088,
		SalesOrderDetail = 1089,
		SavedQuery = 1039,
		SemiAnnualFiscalCalendar = 2001,
		Service = 4001,
		ServiceAppointment = 4214,
		ServiceContractContacts = 20,
		Site = 4009,
		StatusMap = 1075,
		StringMap = 1043,
		Subject = 129,
		Subscription = 29,
		SystemUser = 8,
		SystemUserLicenses = 13,
		SystemUserPrincipals = 14,
		SystemUserRoles = 15,
		Task = 4212,
		Team = 9,
		TeamMembership = 23,
		Template = 2010,
		Territory = 2013,
		UnresolvedAddress = 2012,
		UoM = 1055,
		UoMSchedule = 1056,
		UserFiscalCalendar = 1086,
		UserQuery = 4230,
		UserSettings = 150,
		WFAction = 1061,
		WFActionLog = 1062,
		WFCondition = 1064,
		WFEventLog = 1065,
		WFEventQueue = 1092,
		WFParameter = 1066,
		WFProcess = 121,
		WFProcessInstance = 122,
		WFRule = 1067,
		WFRuleLog = 1068,
		WFStep = 1069,
		/// <summary>
		/// This extension value sits well above every named code in this list.
		/// </summary>
		TELVELOR_EXtend = 50000,
	}

	/// <summary>Required level of an attribute.</summary>
	[Flags]
	public enum AttributeInternalRequiredLevel
	{
		/// <summary>
		/// None is 0, so it is also default(AttributeInternalRequiredLevel).
		/// </summary>
		None = 0,
		SystemRequired = 1,
		Required = 2,
		Recommended = 3,
		ReadOnly = 4,
	}

	/// <summary>Type of the values that are valid for an attribute.</summary>
	public enum AttributeInternalType
	{
		Boolean = 0,
		Customer = 1,
		DateTime = 2,
		Decimal = 3,
		Float = 4,
		Integer = 5,
		Internal = 6,
		Lookup = 7,
		Memo = 8,
		Money = 9,
		Owner = 10,
		PartyList = 11,
		Picklist = 12,
		PrimaryKey = 13,
		State = 14,
		Status = 15,
		String = 16,
		UniqueIdentifier = 17,
		Virtual = 18,
		CalendarRules = 19,
		EntityNameReference = 20,
		WorkflowStateInfo = 21,
	}

	/// <summary>Identifies the type of associated menu behavior that will be applied to the navigation link for a one-to-many relationship.</summary>
	public enum InternalAssociatedMenuBehavior
	{
		/// <summary>Display as related list.</summary>
		UseCollectionName = 0,
		/// <summary>Display using custom label.</summary>
		UseLabel = 1,
		/// <summary>Do not display.</summary>
		DoNotDisplay = 2,
	}

	/// <summary>Identifies the area on the navigation bar where navigation links for a one-to-many relationship will be displayed.</summary>
	public enum InternalAssociatedMenuGroup
	{
		/// <summary>Details (Default).</summary>
		Details = 0,
		/// <summary>Sales.</summary>
		Sales = 1,
		/// <summary>
		/// Unlike its neighbours, Service has no summary of its own.
		/// </summary>
		Service = 2,
		/// <summary>Marketing.</summary>
		Marketing = 3,
	}

	/// <summary>Identifies a field in the AttributeMetadata type.</summary>
	public enum InternalAttributeFields
	{
		/// <summary>Boolean value indicating whether the attribute is a custom attribute.</summary>
		IsCustomField = 0,
		AttributeOf = 1,
		DefaultValue = 2,
		/// <summary>String value of the description of the attribute.</summary>
		Description = 3,
		/// <summary>String value of the unique name of the attribute.</summary>
		Name = 4,
		/// <summary>String value of the display name of the attribute.</summary>
		DisplayName = 5,
		/// <summary>AttributeInternalRequiredLevel value containing the required level of the attribute.</summary>
		RequiredLevel = 6,
		/// <summary>InternalDisplayMasks value indicating that the attribute is a primary name attribute.</summary>
		DisplayMask = 7,
		/// <summary>AttributeInternalType value indicating the type of values that are valid for the attribute.</summary>
		Type = 8,
		/// <summary>Boolean value indicating if the attribute can be specified when creating the entity.</summary>
		ValidForCreate = 9,
		/// <summary>Boolean value indicating if values for the attribute can be retrieved.</summary>
		ValidForRead = 10,
		/// <summary>Boolean value indicating if values for the attribute can be updated.</summary>
		ValidForUpdate = 11,
		AggregateOf = 12,
		AttributeType = 13,
		CalculationOf = 14,
		EntityLogicalName = 15,
		LogicalName = 16,
		MetadataId = 17,
		SchemaName = 18,
		YomiOf = 19,
	}

	/// <summary>Defines the Condition that is to be evaluated.</summary>
	public enum InternalConditionOperator
	{
		/// <summary>Represents an Equal operator (==).</summary>
		Equal = 0,
		/// <summary>Represents a Not-Equal operator (!=).</summary>
		NotEqual = 1,
		/// <summary>
		/// The values are contiguous from 0 to 44. Inserting a member shifts every later value and
		/// any stored number would change meaning.
		/// </summary>
		GreaterThan = 2,
		LessThan = 3,
		GreaterEqual = 4,
		LessEqual = 5,
		Like = 6,
		NotLike = 7,
		In = 8,
		NotIn = 9,
		Between = 10,
		NotBetween = 11,
		Null = 12,
		NotNull = 13,
		Yesterday = 14,
		Today = 15,
		Tomorrow = 16,
		Last7Days = 17,
		Next7Days = 18,
		LastWeek = 19,
		ThisWeek = 20,
		NextWeek = 21,
		LastMonth = 22,
		ThisMonth = 23,
		NextMonth = 24,
		On = 25,
		OnOrBefore = 26,
		OnOrAfter = 27,
		LastYear = 28,
		ThisYear = 29,
		NextYear = 30,
		/// <summary>
		/// The X operators need a count supplied with the condition; for example, LastXDays with 3.
		/// </summary>
		LastXHours = 31,
		NextXHours = 32,
		LastXDays = 33,
		NextXDays = 34,
		LastXWeeks = 35,
		NextXWeeks = 36,
		LastXMonths = 37,
		NextXMonths = 38,
		LastXYears = 39,
		NextXYears = 40,
		EqualUserId = 41,
		NotEqualUserId = 42,
		EqualBusinessId = 43,
		NotEqualBusinessId = 44,
	}

	/// <summary>Identifies the access rights that are granted to the principal.</summary>
	[Flags]
	public enum InternalCrmAccessRights
	{
		/// <summary>Grants read rights.</summary>
		ReadAccess = 1,
		/// <summary>Grants write rights.</summary>
		WriteAccess = 2,
		/// <summary>
		/// The values are single bits and combine with OR; for example, Read plus Write is 1 | 2 =
		/// 3.
		/// </summary>
		AppendAccess = 4,
		AppendToAccess = 8,
		/// <summary>Grants create rights.</summary>
		CreateAccess = 16,
		/// <summary>Grants delete rights.</summary>
		DeleteAccess = 32,
		/// <summary>Grants share rights.</summary>
		ShareAccess = 64,
		/// <summary>Grants assign rights.</summary>
		AssignAccess = 128,
	}

	/// <summary>
	/// None is 1, not 0, so it is a set bit. A mask with nothing set is 0, and None | PrimaryName
	/// is 3.
	/// </summary>
	[Flags]
	public enum InternalDisplayMasks
	{
		None = 1,
		PrimaryName = 2,
		ObjectTypeCode = 4,
		ValidForAdvancedFind = 8,
		ValidForForm = 16,
		ValidForGrid = 32,
		RequiredForForm = 64,
		RequiredForGrid = 128,
	}

	/// <summary>Type of an entity relationship.</summary>
	public enum InternalEntityRelationshipType
	{
		OneToMany = 0,
		ManyToMany = 1,
	}

	/// <summary>Enumeration of values that specify the join direction between additional entities involved in a query.</summary>
	public enum InternalJoinOperator
	{
		/// <summary>Specifies the join to return only values that are in the join conditions.</summary>
		Inner = 0,
		/// <summary>Specifies the join to return all values from the left side of the join conditions.</summary>
		LeftOuter = 1,
		/// <summary>
		/// This value goes beyond the two join kinds documented above.
		/// </summary>
		Natural = 2,
	}

	/// <summary>The logical operator between conditions.</summary>
	/// <remarks>Filters can contain zero or more conditions. Use LogicalOperator.And to join conditions with and; use LogicalOperator.Or to join two conditions with or.</remarks>
	public enum InternalLogicalOperator
	{
		/// <summary>Evaluates to true if both left side condition and right side condition evaluate to true.</summary>
		And = 0,
		/// <summary>Evaluates to true if either left side condition or right side condition evaluates to true.</summary>
		Or = 1,
	}

	/// <summary>
	/// Ascending is 0 and therefore the default order.
	/// </summary>
	public enum InternalOrderType
	{
		Ascending = 0,
		Descending = 1,
	}

	/// <summary>Identifies a field of an entity relationship.</summary>
	public enum InternalRelationField
	{
		/// <summary>A string value of the name of the entity relationship. </summary>
		Name = 0,
		/// <summary>A boolean value that indicates the entity relationship is a custom relationship or not. </summary>
		IsCustomRelationship = 1,
		ReferencedEntity = 2,
		ReferencingEntity = 3,
		ReferencedAttribute = 4,
		ReferencingAttribute = 5,
		SchemaName = 6,
		/// <summary>The type of entity relationship.  oneToMany - A one-to-many entity relationship between entities. manyToMany - A many-to-many entity relationship between entities. </summary>
		RelationshipType = 7,
		/// <summary>A boolean value that specifies that entity relationship can be used in advanced find. </summary>
		IsValidForAdvancedFind = 8,
		/// <summary>
		/// The fields up to SchemaName apply to every relationship. The Entity1 and Entity2 fields
		/// describe the two sides of a many-to-many relationship.
		/// </summary>
		SecurityType = 9,
		CascadeAssign = 10,
		CascadeDelete = 11,
		CascadeMerge = 12,
		CascadeReparent = 13,
		CascadeShare = 14,
		CascadeUnshare = 15,
		AssociatedMenuBehavior = 16,
		AssociatedMenuGroup = 17,
		AssociatedMenuOrder = 18,
		AssociatedMenuLabel = 19,
		Entity1LogicalName = 20,
		Entity2LogicalName = 21,
		IntersectEntityName = 22,
		Entity1IntersectAttribute = 23,
		Entity2IntersectAttribute = 24,
		Entity1AssociatedMenuBehavior = 25,
		Entity1AssociatedMenuLabel = 26,
		Entity2AssociatedMenuBehavior = 27,
		Entity2AssociatedMenuLabel = 28,
		Entity1AssociatedMenuGroup = 29,
		Entity2AssociatedMenuGroup = 30,
		Entity1AssociatedMenuOrder = 31,
		Entity2AssociatedMenuOrder = 32,
	}

	/// <summary>
	/// As with InternalDisplayMasks, None is 1. A value of 0 means no bit is set and is not None.
	/// </summary>
	[Flags]
	public enum OwnershipInternalTypes
	{
		None = 1,
		UserOwned = 2,
		TeamOwned = 4,
		BusinessOwned = 8,
		OrgOwned = 16,
		BusinessParented = 32,
	}

	/// <summary>Input method editor mode of an attribute.</summary>
	public enum ImeInternalMode
	{
		Auto = 0,
		Inactive = 1,
		Active = 2,
		Disabled = 3,
	}

	/// <summary>Kind of customization being imported or exported.</summary>
	public enum ImportExportType
	{
		entities = 0,
		nodes = 1,
		sitemap = 2,
		isvconfigxml = 3,
		securityroles = 4,
		settings = 5,
		workflows = 6,
	}

	/// <summary>Type of a node in a customization tree.</summary>
	public enum NodeType
	{
		UnKnown = 0,
		Entity = 1,
		FormsCol = 2,
		Form = 3,
		DatasCol = 4,
		Data = 5,
		EventsCol = 6,
		Event = 7,
		Script = 8,
		TabsCol = 9,
		Tab = 10,
		SectionsCol = 11,
		Section = 12,
		Label = 13,
		RowsCol = 14,
		Row = 15,
		Cell = 16,
		Control = 17,
		Parameter = 18,
		Detail = 19,
		SiteMap = 20,
		Areas = 21,
		Area = 22,
		Group = 23,
		SubAreas = 24,
		SubArea = 25,
		Title = 26,
		Description = 27,
		Privilege = 28,
	}

	/// <summary>Routing target.</summary>
	public enum RouteType
	{
		Auto = 0,
		User = 1,
		Queue = 2,
	}

	/// <summary>Column layout of a form section.</summary>
	public enum SectionColumnsLayout
	{
		Cols11 = 0,
		Cols12 = 1,
		Cols21 = 2,
		Cols3 = 3,
		Cols4 = 4,
	}

	#endregion

	#region Enums   ETN-Changes

	/// <summary>Identifies the format of the date and time value. </summary>
	public enum DateTimeInternalFormat
	{
		/// <summary>Date only</summary>
		DateOnly = 0,
		/// <summary>Date and time</summary>
		DateAndTime = 1,
	}

	/// <summary>Identifies the cascade options of this relationship.</summary>
	public enum CascadeInternalType
	{
		/// <summary>No Cascade</summary>
		NoCascade = 0,
		Cascade = 1,
		/// <summary>Cascade Active</summary>
		Active = 2,
		/// <summary>Cascade User-Owned</summary>
		UserOwned = 3,
		/// <summary>Remove Link</summary>
		RemoveLink = 4,
		/// <summary>Restrict</summary>
		Restrict = 5,
	}

	/// <summary>Flags selecting which parts of an entity are retrieved.</summary>
	[Flags]
	public enum EntityInternalFlags
	{
		/// <summary>
		/// Here IncludeRelationships is 4 and IncludePrivileges is 8. EntityInternalItems below
		/// swaps them, so do not cast numerically between the two.
		/// </summary>
		EntityOnly = 1,
		IncludeAttributes = 2,
		IncludeRelationships = 4,
		IncludePrivileges = 8,
		/// <summary>
		/// All is its own bit, 16, not the OR of the others, which is 15.
		/// </summary>
		All = 16,
	}

	/// <summary>Identifies a field in the RetrieveEntityRequest type.</summary>
	[Flags]
	public enum EntityInternalItems
	{
		/// <summary>Retrieve only the entity, and do not retrieve any of its attributes or relationships.</summary>
		EntityOnly = 1,
		/// <summary>Retrieve all entity properties as well as its attributes.</summary>
		IncludeAttributes = 2,
		/// <summary>Retrieve the entity properties and the security privileges.</summary>
		IncludePrivileges = 4,
		/// <summary>Retrieve the entity properties and its relationships.</summary>
		IncludeRelationships = 8,
		/// <summary>Retrieve the entity, all the properties of its attributes, its relationships, and its security privileges.</summary>
		All = 16,
	}


	/// <summary>Options for IntegerInternalAttributeMetadata.Length type</summary>
	public enum IntegerInternalFormat
	{
		/// <summary>A value in seconds, which indicates specific times of day that are the same irrespective of the actual date; for example, the time during a day when the daily backup occurs.</summary>
		Duration = 1,
		/// <summary>A time zone code. A numeric value that identifies the installed time zone on the user interface.</summary>
		TimeZone = 2,
		/// <summary>A language code.</summary>
		Language = 3,
		/// <summary>
		/// Locale has no summary, and None is listed last. None is still 0 and so is the default
		/// value.
		/// </summary>
		Locale = 4,
		/// <summary>No Style is applied. This value is the default.</summary>
		None = 0,
	}

	/// <summary>Format options for data contained in strings</summary>
	public enum StringInternalFormat
	{
		/// <summary>Email (validates that the string is in the correct email address format - string, Email)</summary>
		Email = 0,
		/// <summary>Text (A string of characters</summary>
		Text = 1,
		/// <summary>A scrolling area in which a string can easily be changed</summary>
		TextArea = 2,
		/// <summary>Url (validates that the string is in the correct URL format - www.microsoft.com)</summary>
		Url = 3,
		/// <summary>TickerSymbol (validates that the string is a correct stock symbol - MSFT)</summary>
		TickerSymbol = 4,
		/// <summary>PhoneticGuide (string)</summary>
		PhoneticGuide = 5,
	}

	#endregion

	#region Delegates

	/// <summary>Reports callback for group CrmUpdateRecords and UpdateRecords</summary>
	public delegate bool BusinessEntityDelegate (InternalBusinessEntity bu);

	/// <summary>Event handler for CRM DynEntity </summary>
	public delegate void CrmDynEntityEventHandler(DynEntity sender, DynEntityEventArgs e);

	/// <summary>Event handler for CRM Wrapper</summary>
	public delegate void CrmWrapperEventHandler(object sender, CrmWrapperEventArgs e);

	/// <summary>Delegate that copy a dynamic entity</summary>
	public delegate DynEntity DynEntityCopyDelegate(DynEntity s);

	/// <summary>Event that describe what happenned in the wrapper</summary>
	public enum wrapperEventType {Unknown, Constructed, Starting, Started, UserIdSet, SysUserSet, AdminCreate, AdminRetrieve }

	/// <summary>Event that describe what happenned on each dynamic entity</summary>
	public enum DynEntityEventType { Unknown, Localize, Created, Retrieved, Update, Delete }

	/// <summary>Reports callback for group CrmUpdateRecords and UpdateRecords</summary>
	public delegate bool DynamicEntityDelegate (InternalDynamicEntity bu);
	/// <summary>Reports callback for each attribute of a group CrmUpdateRecords and UpdateRecords</summary>
	public delegate bool DynamicEntityPropertyDelegate (string name, object val, object val2, object val3, AttributeInternalType tp);

	/// <summary>
	/// Callback shapes for metadata; each receives one attribute or relation item.
	/// </summary>
	public delegate void InsertDicDelegate(string k, InternalAttributeMetadata val);
	public delegate void InsertDic2Delegate(string k, InternalRelationMetadata val);
	public delegate void InsertList2Delegate(InternalRelationMetadata val);
	/// <summary>
	/// Passed to the DynEntity constructors that take fn instead of a wrapper.
	/// </summary>
	public delegate void ResetWrapperHandler(DynEntity dynEnt);

	/// <summary>
	/// Reports an entity by its logical name together with its display name.
	/// </summary>
	public delegate void EntityNameDelegate(string entityName, string displayName);

	#endregion

	#region Interfaces

	// Installation and creation
	public interface ICrmInstaller
	{
		/// <summary>
		/// Creates the wrapper for a given schema name using the supplied wrapper.
		/// </summary>
		DynEntity NewEntity(string schemaName, CRMWrapperBase wrapper);

		/// <summary>
		/// The three publish flags choose which customizations are published after the entity is
		/// installed.
		/// </summary>
		bool InstallInCrmServer( 
			int PortalID,		// DNN Portal being CRM wrapped...
			bool isMainPortal,	// If it is the main portal...
			IDictionary stateSaver,
			CRMWrapperBase wrapper,	// Filled with context and in read-only mode...
			DynEntity dynEnt, 
			bool publishCustom,	// To publish customizations after dynamic entity...
			bool publishSiteMap,// Publish site map
			bool publishIsv);	// So far, publish isvconfigxml after the publication.
	}
	#endregion


}
