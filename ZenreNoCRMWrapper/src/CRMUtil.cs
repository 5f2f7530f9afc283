/*
 * Defining TRACE here keeps every Trace.WriteLine call in this file compiled in, whatever the
 * build configuration. Whether a message is written still depends on CRMTraceSwitch.Sw.TraceError
 * at run time.
 */
#define TRACE

using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Web.Services.Protocols;
using System.Diagnostics;
using ZenreNo.CRMWrapper.Design;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenreNo.CRMWrapper {
    /// <summary>
    /// Crm version independent utilities
    /// </summary>
    public abstract class CRMUtil {
#region InternalType
		/// <summary>
		/// Each member other than MainApplicationView owns a single bit, from 0x1 up to 0x800, so
		/// values can be combined with | and tested with &amp;. MainApplicationView is zero, the
		/// value with no bit set. An &amp; test against it matches every value, so it can only be
		/// recognised by comparing for equality.
		/// </summary>
		[Flags]
		public enum InternalSavedQueryType {
			MainApplicationView = 0x0,
			AdvancedSearch = 0x1,
			SubGrid = 0x2,
			QuickfindSearch = 0x4,
			Reporting = 0x8,
			OfflineFilters = 0x10,
			MaSearch = 0x20,
			LookupView = 0x40,
			SmAppointmentbookView = 0x80,
			OutlookFilters = 0x100,
			AddressBookFilters = 0x200,
			MainApplicationViewWithoutSubject = 0x400,
			SavedQueryTypeOther = 0x800
		}
		#endregion
		#region Common Members
		/// <summary>
		/// Set once by the constructor. It is protected, so derived classes reach it directly.
		/// </summary>
		protected CRMWrapperBase _wrapper;
        private CRMWrapperBase wrapper { get { return _wrapper; } }

        /// <summary>
        /// Value of a picklistn from label
        /// </summary>
        public abstract string PickListData(string schemaName, string entite, int value);

        /// <summary>
        /// ArrayList OptionMetadata from PickList
        /// </summary>
        public abstract ArrayList ListFromPickList(string schemaName, string entite);

        /// <summary>
        /// ArrayList OptionMetadata from PickList
        /// </summary>
        public abstract ArrayList ListFromPickList(InternalAttributeMetadata att);

        /// <summary>
        /// SortedList of values from attribute name - value is int
        /// </summary>
        public abstract SortedList<int, string> SortedIntListFromPickList(string schemaName, string entite);

        /// <summary>
        /// SortedList of values from attribute name - value is string
        /// </summary>
        public abstract SortedList<string, int> SortedStringListFromPickList(string schemaName, string entite);

        /// <summary>
        /// SortedList of values from attribute name - value is int
        /// </summary>
        public abstract SortedList<int, string> SortedIntListFromPickList(InternalAttributeMetadata att);

        /// <summary>
        /// SortedList of values from attribute name - value is string
        /// </summary>
        public abstract SortedList<string, int> SortedStringListFromPickList(InternalAttributeMetadata att);

        /// <summary>
        /// Get picklist value from text if possible, or create the pickvalue
        /// </summary>
        public abstract PicklistInternalProperty CreatePicklistFromText(string texteValue,
                        string schemaName,
                        string entite);
        #endregion

        #region Owner, Customer, Lookup
        /// <summary>
        /// Protected, so only derived classes call it. The ref bool lets the implementation write
        /// back a flag beside the returned entity.
        /// </summary>
        protected abstract DynEntity LoadGuid(string valeur, string entityMapping, string attributMapping,
            bool CreateIfNotFound, ref bool created);
        /// <summary>
        /// The owner, customer and lookup getters share one parameter shape: the text value, the
        /// entity and attribute to match it against, the target schema name, and the create flag
        /// with its ref result.
        /// </summary>
        public abstract OwnerInternalProperty GetOwnerProperty(string value,
            string entityMapping,
            string attributMapping, string schemaName,
            bool CreatIfNonExists, ref bool Created);


        public abstract CustomerInternalProperty GetCustomerProperty(string value,
            string entityMapping, string attributMapping,
            string schemaName, bool CreatIfNonExists, ref bool Created);
        public abstract LookupInternalProperty GetLookupProperty(string value,
            string entityMapping, string attributMapping,
            string schemaName, bool CreatIfNonExists, ref bool Created);

        #endregion

        #region States
        public abstract DynEntity CheckDuplicate(object[] objCheck, string entity);
        /// <summary>
        /// The three typed setters take an entity wrapper and a state from that wrapper's own enum.
        /// The SetStateOperation overloads instead take an entity name and id, with state and
        /// status given either as numbers or as strings.
        /// </summary>
        public abstract void SetLeadState(ADNDynLead dyn, ADNDynLead.LeadState state, int status, bool isAdmin);
        public abstract void SetAccountState(TELVELORDynAccount dyn, TELVELORDynAccount.AccountState state, int status, bool isAdmin);
        public abstract void SetContactState(TELVELORDynContact dyn, TELVELORDynContact.ContactState state, int status, bool isAdmin);
        public abstract bool SetStateOperation(string EntName, Guid eId, int eState, int eStatus);
        public abstract bool SetStateOperation(string EntName, Guid eId, string eState, int eStatus);
        public abstract bool SetStateOperation(string EntName, Guid eId, string eState, string eStatus);
        public abstract bool CloseQuote(string EntName, Guid eId, int eStatus, string subj);
        public abstract bool FulfillOrder(ADNDynSalesOrder o, int eStatus, string comment);
        public abstract bool FulfillOrder(Guid salesorderid, string ordernumber, int eStatus, string comment);
        public abstract bool CancelOrder(ADNDynSalesOrder o, int eStatus, string comment);
        public abstract bool CancelOrder(Guid salesorderid, string ordernumber, int eStatus, string comment);
        public abstract ADNDynInvoice ConvertOrderToInvoice(ADNDynSalesOrder o, InternalColumnSet cols);
        public abstract ADNDynInvoice ConvertOrderToInvoice(Guid salesorderid, InternalColumnSet cols);
        /// <summary>
        /// These two convert in opposite directions between a state name and its number for one
        /// entity. GetAllStateCodes and GetAllStatusCodes return int-keyed lists, ordered by code.
        /// </summary>
        public abstract int StateCodeValueFromName(string EntName, string eState);
        public abstract string StateCodeNameFromValue(string EntName, int eState);
        public abstract int DefaultStatusCodeForStateCode(string EntName, int eState);
        public abstract SortedList<int, string> GetAllStatusCodes(string EntName);
        public abstract SortedList<int, string> GetAllStateCodes(string EntName);
        public abstract int GetStateFromEnum(string EntName, string eState);
        #endregion

        #region Find
        public abstract ADNDynDiscount FindDiscount(bool isAmountType, decimal lowQuantity, decimal highQuantity,
            decimal percentage, decimal amount, string discountTypeName);
        public abstract DynEntity FindEntityByStringField(string SchemaName, string searchFieldName, string searchVal,
            bool CreateIfNotFound, ref bool Created);
        public abstract DynEntity FindOrReplicateEntity(DynEntity org, bool CreateIfNotFound, ref bool Created, DynEntityCopyDelegate fn);
        /// <summary>
        /// The new() constraint lets implementations create instances of T. count is ref, so the
        /// implementation can write a number back to the caller.
        /// </summary>
        public abstract T FindEntityByStringField<T>(string SchemaName, string searchFieldName, string searchFieldValue,
            ResetWrapperHandler fn, ref int count, bool onlyOne, List<DynEntity> Results) where T : DynEntity, new();
        public abstract T FindEntityByQuery<T>(string SchemaName, InternalQueryExpression qe,
            ResetWrapperHandler fn, ref int count, bool onlyOne, List<DynEntity> Result) where T : DynEntity, new();
        public abstract T FindOrReplicateEntity<T>(T wdyn2, bool CreateIfNotFound, ref bool created, DynEntityCopyDelegate fn,
            ResetWrapperHandler fnr, ref int count, bool onlyOne, List<DynEntity> Result) where T : DynEntity, new();
        public abstract ADNDynSystemUser FindSystemUserByDomainName(string domainName, bool All);
        public abstract ADNDynSystemUser FindSystemUserByFirstLastName(string firstName, string lastName, bool CreateIfNotFound, ref bool Created);
        public abstract ADNDynSystemUser FindSystemUserByName(string fullName, bool CreateIfNotFound, ref bool Created);
        public abstract TELVELORDynAccount FindAccountByName(string accountName, bool CreateIfNotFound, ref bool created);
        public abstract TELVELORDynContact FindContactByName(string fullName, bool CreateIfNotFound, ref bool Created);
        public abstract TELVELORDynContact FindContactByName(string firstName, string lastName, bool CreateIfNotFound, ref bool created);
        public abstract ADNDynLead FindLeadByName(ADNDynLead wdyn2, bool CreateIfNotFound, ref bool created, DynEntityCopyDelegate fn);
        /// <summary>
        /// The result is keyed by string. selectedEntity is ref, so the implementation can hand
        /// back one Guid beside the list.
        /// </summary>
        public abstract SortedList<string, T> FindEntitiesByQuery<T>(InternalQueryExpression qe, ResetWrapperHandler fn,
            ref Guid selectedEntity) where T : DynEntity, new();
        /// <summary>
        /// The result is keyed by Guid, so an entity id can appear only once. PagingCookie and
        /// MoreRecords are ref, so paging state goes in with one call and comes back updated for
        /// the next.
        /// </summary>
        public abstract SortedList<Guid, T> QueryAsSortedList<T>(InternalQueryExpression qe, ResetWrapperHandler fn, bool isAdmin,
            ref string PagingCookie, ref bool MoreRecords) where T : DynEntity, new();
        public abstract ArrayList PotentialEntities(string entityName, InternalConditionExpression c1, ref Guid selectedEntity, bool firstOnly);
        public abstract ArrayList PotentialOwners(ref Guid firstOwner, bool onlyFirst);
        public abstract List<CrmListItem> QuerySystemUsers(string likefullname, int max);
        public abstract List<CrmListItem> EntitiesLike(string entityName, string entityId, string attributeName,
            string likename, int max, bool isAdmin);
        #endregion

        #region Queries
        public abstract DataTable BuildUserQueryTable(string targetEntity, ResetWrapperHandler fn);
        public abstract DataTable BuildSavedQueryTable(string targetEntity, ResetWrapperHandler fn);
        public abstract DataTable GetTableFromQuery(Guid QueryId, ResetWrapperHandler fn, bool isAdmin);
        public abstract DataTable GetTableFromQuery(TELVELORDynXmlView view, ResetWrapperHandler fn, bool isAdmin);
        /// <summary>
        /// GetTableFromFetchXmlQuery2 repeats this signature with a second name, value and level
        /// triple. SetParameter takes the same triple for a query expression.
        /// </summary>
        public abstract DataTable GetTableFromFetchXmlQuery(ResetWrapperHandler fn, string FetchXml, ref string entityName,
            string mandatoryAttribute, string parameterName, string parameterVal, int parameterLevel, bool isAdmin);
        public abstract DataTable GetTableFromFetchXmlQuery2(ResetWrapperHandler fn, string FetchXml, ref string entityName,
            string mandatoryAttribute, string parameterName, string parameterVal, int parameterLevel,
            string parameterName2, string parameterVal2, int parameterLevel2, bool isAdmin);
        public abstract void SetParameter(InternalQueryExpression qe, string parameterName, string parameterVal, int parameterLevel);
        #endregion

        #region Metadata
        public abstract void IterateAttributs(string entityName, EntityInternalMetadata entityMeta,
            SortedList<string, InternalAttributeMetadata> attributesDic, InsertDicDelegate fn);
        public abstract void IterateFilterAttributs(string entityName, EntityInternalMetadata entityMeta, InternalDisplayMasks DisplayMask,
            AttributeInternalRequiredLevel requiredLevel, SortedList<string, InternalAttributeMetadata> attributesDic, InsertDicDelegate fn);
        public abstract void IterateOne2ManyRelations(string entityName, EntityInternalMetadata entityMetaData,
            List<InternalRelationMetadata> RelationList, InsertList2Delegate fn);
        public abstract void IterateMany2OneRelations(string entityName, EntityInternalMetadata entityMetaData,
            List<InternalRelationMetadata> RelationDic, InsertList2Delegate fn);
        public abstract void IterateMany2ManyRelations(string entityName, EntityInternalMetadata entityMetaData,
            List<InternalRelationMetadata> RelationList, InsertList2Delegate fn);
        public abstract InternalRelationMetadata GetOne2ManyRelation(string entity, EntityInternalMetadata entityMeta, string attribute);
        public abstract InternalRelationMetadata GetMany2OneRelation(string entity, EntityInternalMetadata entityMeta, string attribute, bool self);
        public abstract int GetMany2OneRelationCount(string entity, EntityInternalMetadata entityMeta, string attribute);
        public abstract List<InternalRelationMetadata> GetAllMany2OneRelations(string entity, EntityInternalMetadata entityMeta, string attribute);
        public abstract string ExtractLookupEntityFromMany2OneRelation(string entity, InternalRelationMetadata relationMeta, string attribute);
        public abstract InternalRelationMetadata GetMany2ManyRelation(string entity, EntityInternalMetadata entityMeta, string attribute);
        #endregion

        #region Dynamic entities
        /// <summary>
        /// These overloads turn either generic entities or activity-party wrappers into one
        /// InternalDynamicEntityArray. The ExtractFromActivityParty overloads take such an array in
        /// the other direction.
        /// </summary>
        public abstract InternalDynamicEntityArray MakeDynamicArray(List<DynEntity> Lst);
        public abstract InternalDynamicEntityArray MakeDynamicArray(List<TELVELORDynActivityParty> Lst);
        public abstract List<DynEntity> ExtractFromActivityParty(InternalDynamicEntityArray partyAr, bool retrieve, bool isAdmin);
        public abstract List<TELVELORDynActivityParty> ExtractFromActivityParty(InternalDynamicEntityArray partyAr);
        /// <summary>
        /// The ExecForEach methods take a delegate to run on each item. Callers supply the work,
        /// and implementations supply the iteration for each collection type.
        /// </summary>
        public abstract void ExecForEachBusinessEntity(InternalBusinessEntityCollection beCol, BusinessEntityDelegate fn);
        public abstract void ExecForEachBusinessEntity(InternalBusinessEntityArray beCol, BusinessEntityDelegate fn);
        public abstract void ExecForEachDynamicEntity(InternalBusinessEntityCollection beCol, DynamicEntityDelegate fn);
        public abstract void ExecForEachDynamicEntity(InternalDynamicEntityArray Val, DynamicEntityDelegate fn);
        public abstract void ExecForEachDynamicEntityProperty(DynEntity de, DynamicEntityPropertyDelegate fn);
        public abstract InternalBusinessEntityCollection ExtractBusinessCollection(InternalResponse retrieved, ref int count);
        public abstract string ExtractEntityName(InternalBusinessEntityCollection crmEntities);
        /// <summary>
        /// Returns a string and also writes a paging cookie and a more-records flag through ref.
        /// These are the same types QueryAsSortedList takes by ref.
        /// </summary>
        public abstract string ExtractPagingInfo(InternalBusinessEntityCollection crmEntities, ref string pagingCookie, ref bool moreRecords);
        public abstract bool ExtractFirstCrmId(InternalResponse retrieved, int typeCode, ref Guid CrmCustomerId);
        #endregion

        #region Extract metadata fields
        public abstract string ExtractPrimaryFieldName(EntityInternalMetadata entityMeta);
        public abstract string ExtractPrimaryKeyName(EntityInternalMetadata entityMeta);
        public abstract string ExtractSchemaName(EntityInternalMetadata entityMeta);
        public abstract string ExtractSchemaName(InternalDynamicEntity DynEnt);
        public abstract string ExtractDisplayName(EntityInternalMetadata entityMeta);
        public abstract string ExtractDisplayCollectionName(EntityInternalMetadata entityMeta);
        public abstract string ExtractDescription(EntityInternalMetadata entityMeta);
        public abstract int ExtractObjectTypeCode(EntityInternalMetadata entityMeta);
        /// <summary>
        /// Attributes can be read by integer position, with ExtractAttributeCount alongside, or by
        /// schema name.
        /// </summary>
        public abstract InternalAttributeMetadata ExtractAttribute(EntityInternalMetadata entityMeta, int i);
        public abstract InternalAttributeMetadata ExtractAttribute(EntityInternalMetadata entityMeta, string attSchName);
        public abstract int ExtractAttributeCount(EntityInternalMetadata entityMeta);
        public abstract InternalAttributeMetadata ExtractAttribute(string entityName, string attName, bool RetrieveAsIfPublished, bool isAdmin);
        public abstract string ExtractAttributeDisplayName(string entityName, string attName);
        public abstract string ExtractAttributeFieldAsString(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName);
        public abstract int ConvertAttributeType2Internal(int tpi);
        public abstract int ExtractAttributeFieldAsInt(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName);
        public abstract bool ExtractAttributeFieldAsBool(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName);
        /// <summary>
        /// Each of these returns a bool and writes the value through its ref int. The value
        /// therefore comes back separately from the bool result.
        /// </summary>
        public abstract bool ExtractStringAttributeMaxLength(InternalAttributeMetadata attributeMeta, ref int MaxLength);
        public abstract bool ExtractStringAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format);
        public abstract bool ExtractIntAttributeMaxValue(InternalAttributeMetadata attributeMeta, ref int MaxValue);
        public abstract bool ExtractIntAttributeMinValue(InternalAttributeMetadata attributeMeta, ref int MinValue);
        public abstract bool ExtractIntAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format);
        public abstract string ExtractRelationFieldAsString(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName);
        public abstract int ExtractRelationFieldAsInt(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName);
        public abstract bool ExtractRelationFieldAsBool(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName);
        #endregion

        #region Customizations
        public abstract void UpdateSchemaPrefix(string newPrefix);
        public abstract void DeleteAttributeMetaData(string EntName, string AttName);
        public abstract void DeleteEntityMetaData(string EntName);
        public abstract InternalResponse RetrieveRelationship(string RelationName);
        public abstract void DeleteRelationship(string RelationName);
        public abstract void AssociateEntities(string RelationName, string entity1, Guid Id1, string entity2, Guid Id2);
        public abstract bool BackupCustomizations();
        /// <summary>
        /// Each export method takes a target path and returns a bool. Overloads with
        /// embeddedFileName take one more name.
        /// </summary>
        public abstract bool ExportCompressedSchema(string customizationPath, ArrayList Entities);
        public abstract bool ExportCompressedSchema(string customizationPath, ArrayList Entities, string embeddedFileName);
        public abstract bool ExportTranslations(string customizationPath);
        public abstract bool ExportCompressedTranslations(string customizationPath, string embeddedFileName);
        public abstract bool ExportCompressedTranslations(string customizationPath);
        public abstract bool ExportCompressedAll(string customizationPath, string embeddedFileName);
        public abstract bool ExportCompressedAll(string customizationPath);
        public abstract bool ExportSchemaAll(string customizationPath);
        public abstract bool ExportSchema(string customizationPath, ArrayList Entities);
        public abstract bool ImportSchema(string customizationPath, ArrayList Entities);
        public abstract bool PublishEntities(List<string> Entities);
        public abstract bool PublishAll();
        #endregion

        #region Email, Marketing
        public abstract string GetTrackingToken(string subject, bool isAdmin);
        public abstract ADNDynEmail InstantiateTemplate(ADNDynTemplate dynTemp, DynEntity dyn, bool isAdmin);
        public abstract void SendTemplate(ADNDynTemplate dynTemp, List<DynEntity> dynLst, DynEntity Regarding, ADNDynSystemUser user, bool isAdmin);
        public abstract Guid PromoteEmail(string To, string From, string bcc, string cc, string submittedBy,
            string subject, string importance, string body);
        public abstract string SendEmail(ADNDynEmail mail, string TrackingToken, bool send, bool isAdmin);
        public abstract Guid AddMemberList(ADNDynList list, TELVELORDynCustomer cust, bool isAdmin);
        public abstract Guid AddCampaignActivityItem(ADNDynCampaignActivity dynAct, DynEntity dynItem, bool isAdmin);
        public abstract Guid DistributeCampaignActivity(ADNDynCampaignActivity dynCampAct, ADNDynActivity dynAct, ADNDynTemplate dynTemp,
            bool propagate, bool listmemberOwner, bool sendmail, ADNDynSystemUser Owner, bool isAdmin);
        public abstract SortedList<string, T> RetrieveMembersBulkOperation<T>(Guid BulkOperationId,
            TELVELORDynBulkoperation.BulkOperationSource bulkOperationSource, TELVELORDynBulkoperation.EntitySource entitySrc,
            ResetWrapperHandler fn, bool isAdmin) where T : DynEntity, new();
        #endregion

        #region Bulk delete
        /// <summary>
        /// Two forms of the same call: one takes a query object, the other FetchXML text.
        /// WaitBulkDelete takes a Guid of the same type these return and a polling interval named
        /// in seconds.
        /// </summary>
        public abstract Guid BulkDelete(string JobName, InternalQueryBase expression, bool sendmail, Guid[] ToRecipients,
            Guid[] CCRecipients, string RecurrencePattern, DateTime StartDateTime, bool isAdmin);
        public abstract Guid BulkDelete(string JobName, string fetchxml, bool sendmail, Guid[] ToRecipients,
            Guid[] CCRecipients, string RecurrencePattern, DateTime StartDateTime, bool isAdmin);
        public abstract bool WaitBulkDelete(Guid JobId, int pollingTimeSec, bool isAdmin);
        #endregion

        #region Products
        public abstract void AddProductToKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin);
        public abstract void RemoveProductFromKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin);
        public abstract void ConvertProductToKit(TELVELORDynProduct kit, bool isAdmin);
        public abstract void ConvertKitToProduct(TELVELORDynProduct kit, bool isAdmin);
        public abstract void AddSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin);
        public abstract void RemoveSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin);
        public abstract void SetRelated(ADNDynSalesLiterature lit, TELVELORDynProduct prod, bool isAdmin);
        #endregion

        #region Queues
        public abstract ADNDynQueue GetWipQueue(Guid systmuserid);
        public abstract void Route(ADNDynActivity dynCase, ADNDynQueue dynQ, RouteType type, bool isAdmin);
        public abstract void RouteIncident(TELVELORDynIncident dynCase, ADNDynQueue dynQ, RouteType type, bool isAdmin);
        #endregion

        #region Keys
        /// <summary>
        /// Midnight on 1 January 1900. Built with a plain constructor, so its Kind is Unspecified.
        /// </summary>
        public static readonly DateTime minDateTime = new DateTime(1900, 1, 1);
        /// <summary>
        /// 23:59:59 on 30 December 9999, exactly one day before the last whole second of
        /// DateTime.MaxValue. Like minDateTime, its Kind is Unspecified.
        /// </summary>
        public static readonly DateTime maxDateTime = new DateTime(9999, 12, 30, 23, 59, 59);

        #endregion

        #region Constructor

        /// <summary>
        /// Protected, so only derived classes build an instance. Each must pass the wrapper it will
        /// work with.
        /// </summary>
        protected CRMUtil(CRMWrapperBase w)
        {
            _wrapper = w;
        }

        #endregion
        #region Checking
        /// <summary>
        /// on search by attribute, set True if the attribute has to be inserted in the return list
        /// </summary>
        public bool CheckBit(InternalDisplayMasks val, InternalDisplayMasks bit)
        {
            // Returns true at the first of eight named masks whose bits are all set in both val
            // and bit, tested in the order written, and false when none matches. The first test
            // uses None, and when both arguments contain every bit of it, the method returns at
            // once without looking at the rest.
            if ((val & InternalDisplayMasks.None) == InternalDisplayMasks.None &&
                (bit & InternalDisplayMasks.None) == InternalDisplayMasks.None)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.PrimaryName) == InternalDisplayMasks.PrimaryName &&
                (bit & InternalDisplayMasks.PrimaryName) == InternalDisplayMasks.PrimaryName)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.ObjectTypeCode) == InternalDisplayMasks.ObjectTypeCode &&
                (bit & InternalDisplayMasks.ObjectTypeCode) == InternalDisplayMasks.ObjectTypeCode)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.ValidForAdvancedFind) == InternalDisplayMasks.ValidForAdvancedFind &&
                (bit & InternalDisplayMasks.ValidForAdvancedFind) == InternalDisplayMasks.ValidForAdvancedFind)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.ValidForForm) == InternalDisplayMasks.ValidForForm &&
                (bit & InternalDisplayMasks.ValidForForm) == InternalDisplayMasks.ValidForForm)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.ValidForGrid) == InternalDisplayMasks.ValidForGrid &&
                (bit & InternalDisplayMasks.ValidForGrid) == InternalDisplayMasks.ValidForGrid)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.RequiredForForm) == InternalDisplayMasks.RequiredForForm &&
                (bit & InternalDisplayMasks.RequiredForForm) == InternalDisplayMasks.RequiredForForm)
            {
                return true;
            }
            if ((val & InternalDisplayMasks.RequiredForGrid) == InternalDisplayMasks.RequiredForGrid &&
                (bit & InternalDisplayMasks.RequiredForGrid) == InternalDisplayMasks.RequiredForGrid)
            {
                return true;
            }
            // Reached only when no mask in the list is fully present in both arguments. Bits
            // outside these eight masks never produce true.
            return false;
        }

        /// <summary>
        /// Casts the number to TELVELORTypeCodes and returns the member name in lower case, so a
        /// member written with capitals comes back all lower case.
        /// </summary>
        public static string TypeName(int Val)
        {
            TELVELORTypeCodes type = (TELVELORTypeCodes)Val;
            // The enum converter's IsValid check rejects numbers that name no member. An undefined
            // number therefore never reaches ToString, which would otherwise return its digits.
            if (TypeDescriptor.GetConverter(typeof(TELVELORTypeCodes)).IsValid(type))
            {
                return type.ToString().ToLower();
            }
            else
            {
                // An undefined code is traced when error tracing is on. It is then thrown as a
                // plain Exception carrying the same message, so callers cannot tell it apart by
                // exception type.
                string msg = string.Format("[E]CRMUtil TypeName Invalid typeCode Val: {0} ", Val);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                throw new Exception(msg);
            }
        }

        public static TELVELORTypeCodes typeCode(string Val)
        {
            // A null Val throws here, before the try block.
            string lower = Val.ToLower();
            // Upper-cases the first character and keeps the rest lower case, so "ACCOUNT" and
            // "account" both become "Account". An empty Val makes Substring throw
            // ArgumentOutOfRangeException, which the handlers below do not catch.
            lower = lower.Substring(0, 1).ToUpper() + lower.Substring(1);
            // Preset to unknown. Each handler sets the same value again, so every caught failure
            // returns unknown.
            TELVELORTypeCodes result = TELVELORTypeCodes.unknown;
            try
            {
                // NotSupportedException and FormatException are caught. A name with no matching member is traced
                // and yields TELVELORTypeCodes.unknown instead of throwing.
                result = (TELVELORTypeCodes)TypeDescriptor.GetConverter(typeof(TELVELORTypeCodes)).ConvertFromString(lower);
            }
            catch (System.NotSupportedException)
            {
                // The trace shows Val as passed in, not the re-cased string that was parsed.
                string msg = string.Format("[E]CRMUtil typeCode Invalid typeName Val: {0} ", Val);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                result = TELVELORTypeCodes.unknown;
            }
            catch (System.FormatException)
            {
                string msg = string.Format("[E]CRMUtil typeCode Invalid typeName Val: {0} ", Val);
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                result = TELVELORTypeCodes.unknown;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Turns a CRM date string into a DateTime along three paths: a trailing Z, a trailing
        /// offset of the form +hh:mm or -hh:mm, and everything else. The last path also takes
        /// strings with a time but no zone. There, true returns the parsed value unchanged, and
        /// false passes it to ToUniversalTime, which treats an Unspecified value as local.
        /// </summary>
        public static DateTime ConvertDateFromCrm(string value, bool toUserTime)
        {
            // Leading and trailing whitespace is removed first, so every index test below works on
            // the trimmed text. A null value throws here.
            string v = value.Trim();
            int length = v.Length;

            if (length == 0)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine("[E]CRMUtil ConvertDateFromCrm Empty string is not a valid representation of CrmDateTime.", CRMTraceSwitch.Sw.Info);
                throw new ArgumentException("[E]CRMUtil ConvertDateFromCrm Empty string is not a valid representation of CrmDateTime.");
            }

            // Parsed once for all paths. With AdjustToUniversal, a string carrying Z or an offset
            // is converted to UTC with Kind Utc, and a string with no zone is left as written with
            // Kind Unspecified. Text that DateTime.Parse cannot read throws FormatException here,
            // before any branch.
            DateTime inUniversalTime = DateTime.Parse(v,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal);

            //UTC Format - Ends with Z
            if ((v[length - 1] == 'Z') || (v[length - 1] == 'z'))
            {
                // For "2009-06-15T13:45:30Z", false returns 13:45:30 UTC. True returns the same
                // instant in the machine's local zone.
                if (toUserTime)
                    return inUniversalTime.ToLocalTime();
                else
                    return inUniversalTime;
            }

            //Offset from UTC - Last 6 characters are of +XX:XX or -XX:XX format
            if (length > 6)
            {
                // Example "2009-06-15T13:45:30+02:00" has 25 characters. Index 19 is '+', index 22
                // is ':', and a ':' appears at index 13 within the first 19 characters.
                if ((v[length - 6] == '+') || (v[length - 6] == '-'))
                {
                    // Both colons are needed. "2009-06-15" fails because index 7 is '-', not ':'.
                    // "2009-06-15+02:00" is an offset with no time and has no colon in its first
                    // 10 characters. Both fall through to the last path.
                    if ((v[length - 3] == ':') && (v.IndexOf(':', 0, length - 6) >= 0))
                    {
                        // Drops the six offset characters, leaving "2009-06-15T13:45:30" in the
                        // example.
                        string userVal = v.Substring(0, length - 6);

                        if (toUserTime)
                        {
                            // AssumeLocal keeps the written clock time, 13:45:30, and marks it
                            // Local. The +02:00 is not applied, so the result is the time as
                            // written rather than converted to this machine's zone.
                            return DateTime.Parse(userVal,
                                    CultureInfo.InvariantCulture,
                                    DateTimeStyles.AssumeLocal);
                        }
                        // Without toUserTime, the first parse has already applied the offset: the
                        // example gives 11:45:30 UTC.
                        return inUniversalTime;
                    }
                }
            }
            // date only

            if (toUserTime)
                return inUniversalTime;
            else
                return inUniversalTime.ToUniversalTime();
        }

        /// <summary>
        ///  "s" (sortable) format,
        /// which complies with ISO 8601 for local date - without "Z"
        /// </summary>
        public static string CreateDateTimeFromUser(DateTime userTime)
        {
            // The "s" pattern is yyyy-MM-ddTHH:mm:ss. Fractions of a second are dropped and no
            // zone is written, whatever the Kind, so 13:45:30.500 on that day becomes
            // "2009-06-15T13:45:30".
            return string.Format(CultureInfo.InvariantCulture, "{0:s}", userTime);
        }

        /// <summary>
        /// "s" (sortable) format,
        /// which complies with ISO 8601 for universal date - with "Z"
        /// </summary>
        public static string CreateCrmDateTimeFromUniversal(DateTime universalTime)
        {
            // The Z is appended as text with no conversion, so the caller must pass a UTC value.
            // ConvertDateFromCrm with toUserTime false reads the result back as the same instant,
            // less any fraction of a second.
            return string.Format(CultureInfo.InvariantCulture, "{0:s}Z", universalTime);
        }

        public static string GetErrorCode(SoapException ex)
        {
            XmlNode detail = ex.Detail;

            // The XPath "//code" starts from the root of the tree that holds Detail, not from
            // Detail itself. It returns the first element named code in no namespace, or null.
            XmlNode n = detail.SelectSingleNode("//code");
            // The trace runs before the null check, so it shows an empty code when none was found.
            if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil GetErrorCode Detail: '{0}', code: '{1}'", ex.Detail.InnerText, (n != null) ? n.InnerText : string.Empty), CRMTraceSwitch.Sw.Info);
            if (n != null)
            {
                // Trimmed, so whitespace around the code in the fault XML does not reach callers
                // comparing codes.
                return n.InnerText.Trim();
            }
            else
            {
                // An empty string, not null, tells the caller that no code element was found.
                return string.Empty;
            }
        }

        /// <summary>
        /// suppress unacceptable char in CrmObject name
        /// </summary>
        public static string CleanStrName(string org)
        {
            // Removes only ordinary spaces, double quotes and the « » guillemets; tabs,
            // apostrophes and other characters stay. Example: "« Mon Compte »" becomes
            // "MonCompte".
            return org.Replace(" ", string.Empty).Replace("\"", string.Empty).Replace("«", string.Empty).Replace("»", string.Empty);
        }

        #region InternalCondition
        /// <summary>
        /// Each read builds a new condition, so a caller may change the one it gets without
        /// affecting later reads. The value is the string "1", not a number, and Operator keeps
        /// whatever the constructor gives it.
        /// </summary>
        public static InternalConditionExpression StatusIsActiveCondition
        {
            get
            {
                InternalConditionExpression CondStatActive = new InternalConditionExpression();
                CondStatActive.AttributeName = "statuscode";
                CondStatActive.Values = new object[] { "1" };
                return CondStatActive;
            }
        }

        /// <summary>
        /// Also built fresh on each read. Unlike StatusIsActiveCondition, it sets Operator to Equal
        /// explicitly and compares against the integer 0.
        /// </summary>
        public static InternalConditionExpression StateCodeIsActiveCondition
        {
            get
            {
                InternalConditionExpression CondStateActive = new InternalConditionExpression();
                CondStateActive.AttributeName = "statecode";
                CondStateActive.Operator = InternalConditionOperator.Equal;
                CondStateActive.Values = new object[] { 0 };
                return CondStateActive;
            }
        }

        #endregion

        #region Export
        public string MakeExportXmlName(string baseName)
        {
            // The "u" pattern yields "yyyy-MM-dd HH:mm:ssZ". Colons and the space are replaced so
            // the result is usable as a file name. For example, baseName "acc" gives
            // "telvelor_acc_2009-06-15_13_45_30Z.xml". Names are unique only to the second.
            return string.Format("telvelor_{0}_{1:u}.xml", baseName, DateTime.Now).Replace(':', '_').Replace(' ', '_');
        }
        /// <summary>
        /// Same pattern as MakeExportXmlName with a .zip extension, so two calls in the same second
        /// with the same baseName give the same name. The "u" pattern does no conversion: the clock
        /// value is the machine's local time even though the name ends in Z.
        /// </summary>
        public string MakeExportZipName(string baseName)
        {
            return string.Format("telvelor_{0}_{1:u}.zip", baseName, DateTime.Now).Replace(':', '_').Replace(' ', '_');
        }
        #endregion



        /// <summary>
        /// Overload that passes false for All to the abstract version.
        /// </summary>
        public ADNDynSystemUser FindSystemUserByDomainName(string domainName)
        {
            return FindSystemUserByDomainName(domainName, false);
        }
    }
}
