/*
 * Reads CRM 4 relationship and attribute metadata by field enum, runs customization export, import
 * and publish requests through wrapper4, and builds cached tables of active saved and user
 * queries. The switch-based extractors cast the wrapper's Content to a CRM 4 metadata type, and
 * for any field they do not handle they throw the exception built by NotAField. The customization
 * methods share two helpers: ParameterXml names the entities, and RunCustomization sends the
 * request, writes the response to a file and turns any exception into false. Query tables go
 * through BuildQueryTable, which checks Cache.CurrentCache before querying. Fetchxml-based reads
 * are converted by FetchXmlToQueryExpression and then run by GetTableFromFetchXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// CRM 4 counterparts of the attribute and relation metadata readers, the customization
    /// import/export/publish calls and the saved/user query tables of CRMUtil3.AttributesAndRelations and CRMUtil3.CustomizationsAndQueries.
    /// </summary>
    public partial class CRMUtil4 : CRMUtil
    {
        #region Relation fields
        /// <summary>
        /// Reads an integer relationship field in up to two steps: fields common to every
        /// relationship come from the base RelationshipMetadata, and the rest from the subtype
        /// chosen by type. Enum settings are returned as their underlying int, not as text.
        /// </summary>
        public override int ExtractRelationFieldAsInt(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName)
        {
            CRM4Meta.RelationshipMetadata relation = (CRM4Meta.RelationshipMetadata)Relationship.Content;
            // RelationshipType and SecurityType are answered before type is looked at, so they
            // work for both one-to-many and many-to-many content.
            switch (fieldName)
            {
                case InternalRelationField.RelationshipType:
                    return (int)relation.RelationshipType;
                case InternalRelationField.SecurityType:
                    return (int)relation.SecurityType;
            }
            // type must match what Content really holds, because saying OneToMany for many-to-many
            // content makes the cast below throw InvalidCastException. A field from the other
            // group, such as CascadeDelete asked with ManyToMany, matches no case and falls
            // through to NotAField. So does any non-common field when type is neither value.
            if (type == InternalEntityRelationshipType.OneToMany)
            {
                CRM4Meta.OneToManyMetadata otm = (CRM4Meta.OneToManyMetadata)Relationship.Content;
                switch (fieldName)
                {
                    case InternalRelationField.CascadeAssign: return (int)otm.CascadeAssign.Value;
                    case InternalRelationField.CascadeDelete: return (int)otm.CascadeDelete.Value;
                    case InternalRelationField.CascadeMerge: return (int)otm.CascadeMerge.Value;
                    case InternalRelationField.CascadeReparent: return (int)otm.CascadeReparent.Value;
                    case InternalRelationField.CascadeShare: return (int)otm.CascadeShare.Value;
                    case InternalRelationField.CascadeUnshare: return (int)otm.CascadeUnshare.Value;
                    case InternalRelationField.AssociatedMenuBehavior: return (int)otm.AssociatedMenuBehavior.Value;
                    case InternalRelationField.AssociatedMenuGroup: return (int)otm.AssociatedMenuGroup.Value;
                    // The order is already an int, so it is only unwrapped. Like every .Value read
                    // here, an unset server value throws instead of giving a default.
                    case InternalRelationField.AssociatedMenuOrder: return otm.AssociatedMenuOrder.Value;
                }
            }
            else if (type == InternalEntityRelationshipType.ManyToMany)
            {
                CRM4Meta.ManyToManyMetadata m2m = (CRM4Meta.ManyToManyMetadata)Relationship.Content;
                switch (fieldName)
                {
                    case InternalRelationField.Entity1AssociatedMenuBehavior: return (int)m2m.Entity1AssociatedMenuBehavior.Value;
                    case InternalRelationField.Entity2AssociatedMenuBehavior: return (int)m2m.Entity2AssociatedMenuBehavior.Value;
                    case InternalRelationField.Entity1AssociatedMenuGroup: return (int)m2m.Entity1AssociatedMenuGroup.Value;
                    case InternalRelationField.Entity2AssociatedMenuGroup: return (int)m2m.Entity2AssociatedMenuGroup.Value;
                    case InternalRelationField.Entity1AssociatedMenuOrder: return m2m.Entity1AssociatedMenuOrder.Value;
                    case InternalRelationField.Entity2AssociatedMenuOrder: return m2m.Entity2AssociatedMenuOrder.Value;
                }
            }
            // Reached for any field not matched above.
            throw NotAField("ExtractRelationFieldAsInt", fieldName);
        }

        /// <summary>
        /// Only the two flags shared by all relationship types are handled, so type is never
        /// consulted and either kind of content works.
        /// </summary>
        public override bool ExtractRelationFieldAsBool(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName)
        {
            CRM4Meta.RelationshipMetadata relation = (CRM4Meta.RelationshipMetadata)Relationship.Content;
            switch (fieldName)
            {
                case InternalRelationField.IsCustomRelationship:
                    return relation.IsCustomRelationship.Value;
                case InternalRelationField.IsValidForAdvancedFind:
                    return relation.IsValidForAdvancedFind.Value;
            }
            throw NotAField("ExtractRelationFieldAsBool", fieldName);
        }

        /// <summary>
        /// Traces and builds the exception for a field the extractor has no value for.
        /// </summary>
        static Exception NotAField(string method, object fieldName)
        {
            // The field is formatted by its enum name, so the message names the exact field, e.g.
            // "no value for fieldName= CascadeDelete".
            string errmsg = string.Format("[E]CRMUtil4 {0} no value for fieldName= {1}", method, fieldName);
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
            // The exception is returned, not thrown, so callers write throw NotAField(...) and the
            // compiler sees that the method ends there.
            return new Exception(errmsg);
        }
        #endregion

        #region Attribute fields
        /// <summary>
        /// Reads the attribute's published metadata with RetrieveAttribute.
        /// </summary>
        public override InternalAttributeMetadata ExtractAttribute(string entityName, string attName, bool RetrieveAsIfPublished, bool isAdmin)
        {
            // RetrieveAsIfPublished and isAdmin go to wrapper4 unchanged. The raw result is kept
            // as the wrapper's Content for the extractors below.
            return new InternalAttributeMetadata(wrapper4.internalRetrieveAttributeMetadataRaw(entityName, attName, RetrieveAsIfPublished, isAdmin));
        }

        public override string ExtractAttributeDisplayName(string entityName, string attName)
        {
            // Fetches fresh metadata with RetrieveAsIfPublished false and isAdmin true, then reads
            // only the label. A missing label gives an empty string.
            CRM4Meta.AttributeMetadata att = (CRM4Meta.AttributeMetadata)ExtractAttribute(entityName, attName, false, true).Content;
            return att.DisplayName == null ? string.Empty : StringFromLocLabel(att.DisplayName, -1);
        }

        /// <summary>
        /// Returns every field as text: null references fall back to an empty string, enums give
        /// their member name through ToString, and flags give "True" or "False".
        /// </summary>
        public override string ExtractAttributeFieldAsString(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName)
        {
            CRM4Meta.AttributeMetadata att = (CRM4Meta.AttributeMetadata)attributeMeta.Content;
            switch (fieldName)
            {
                case InternalAttributeFields.IsCustomField: return att.IsCustomField.Value.ToString();
                case InternalAttributeFields.AttributeOf: return att.AttributeOf ?? string.Empty;
                case InternalAttributeFields.DefaultValue: return att.DefaultValue == null ? string.Empty : att.DefaultValue.ToString();
                case InternalAttributeFields.Description: return att.Description == null ? string.Empty : StringFromLocLabel(att.Description, -1);
                // Name and LogicalName both return the logical name.
                case InternalAttributeFields.Name:
                case InternalAttributeFields.LogicalName: return att.LogicalName ?? string.Empty;
                case InternalAttributeFields.DisplayName: return att.DisplayName == null ? string.Empty : StringFromLocLabel(att.DisplayName, -1);
                case InternalAttributeFields.RequiredLevel: return att.RequiredLevel.Value.ToString();
                case InternalAttributeFields.DisplayMask: return att.DisplayMask.Value.ToString();
                // Unlike ExtractAttributeFieldAsInt, this returns the server's own enum name, with
                // no conversion to AttributeInternalType.
                case InternalAttributeFields.Type:
                case InternalAttributeFields.AttributeType: return att.AttributeType.Value.ToString();
                case InternalAttributeFields.ValidForCreate: return att.ValidForCreate.Value.ToString();
                case InternalAttributeFields.ValidForRead: return att.ValidForRead.Value.ToString();
                case InternalAttributeFields.ValidForUpdate: return att.ValidForUpdate.Value.ToString();
                case InternalAttributeFields.AggregateOf: return att.AggregateOf ?? string.Empty;
                case InternalAttributeFields.CalculationOf: return att.CalculationOf ?? string.Empty;
                case InternalAttributeFields.EntityLogicalName: return att.EntityLogicalName ?? string.Empty;
                case InternalAttributeFields.SchemaName: return att.SchemaName ?? string.Empty;
            }
            throw NotAField("ExtractAttributeFieldAsString", fieldName);
        }

        /// <summary>
        /// Translates the server's type code into the shared AttributeInternalType value by name.
        /// </summary>
        public override int ConvertAttributeType2Internal(int tpi)
        {
            // Conversion goes by name: the server enum value is turned into its name, and that
            // name is parsed as an AttributeInternalType. The two enums therefore must share
            // member names, while their numbers may differ.
            CRM4Meta.AttributeType tp = (CRM4Meta.AttributeType)tpi;
            AttributeInternalType it;
            // IsDefined is needed because Enum.TryParse also accepts numeric text. An undefined
            // code such as 999 formats as "999", which TryParse would accept as 999 without this
            // check. A defined server type whose name has no AttributeInternalType member fails
            // TryParse and throws.
            if (Enum.IsDefined(typeof(CRM4Meta.AttributeType), tp) && Enum.TryParse(tp.ToString(), out it))
                return (int)it;
            throw NotAField("ConvertAttributeType2Internal", tp);
        }

        public override int ExtractAttributeFieldAsInt(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName)
        {
            CRM4Meta.AttributeMetadata att = (CRM4Meta.AttributeMetadata)attributeMeta.Content;
            switch (fieldName)
            {
                // RequiredLevel and DisplayMask come back as raw server codes.
                case InternalAttributeFields.RequiredLevel: return (int)att.RequiredLevel.Value;
                case InternalAttributeFields.DisplayMask: return (int)att.DisplayMask.Value;
                // The type, by contrast, is mapped through ConvertAttributeType2Internal, so
                // callers get the shared numbering.
                case InternalAttributeFields.Type:
                case InternalAttributeFields.AttributeType: return ConvertAttributeType2Internal((int)att.AttributeType.Value);
            }
            throw NotAField("ExtractAttributeFieldAsInt", fieldName);
        }

        public override bool ExtractAttributeFieldAsBool(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName)
        {
            CRM4Meta.AttributeMetadata att = (CRM4Meta.AttributeMetadata)attributeMeta.Content;
            switch (fieldName)
            {
                // Only these four flags are readable as booleans. Any other field throws, even one
                // that ExtractAttributeFieldAsString can give as text.
                case InternalAttributeFields.IsCustomField: return att.IsCustomField.Value;
                case InternalAttributeFields.ValidForCreate: return att.ValidForCreate.Value;
                case InternalAttributeFields.ValidForRead: return att.ValidForRead.Value;
                case InternalAttributeFields.ValidForUpdate: return att.ValidForUpdate.Value;
            }
            throw NotAField("ExtractAttributeFieldAsBool", fieldName);
        }

        /// <summary>
        /// The cast throws when the attribute is not a string attribute.
        /// </summary>
        public override bool ExtractStringAttributeMaxLength(InternalAttributeMetadata attributeMeta, ref int MaxLength)
        {
            // Returns true whenever it returns at all; an unset MaxLength throws on .Value rather
            // than giving false.
            MaxLength = ((CRM4Meta.StringAttributeMetadata)attributeMeta.Content).MaxLength.Value;
            return true;
        }

        public override bool ExtractStringAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format)
        {
            // The format enum is handed back as its underlying int.
            Format = (int)((CRM4Meta.StringAttributeMetadata)attributeMeta.Content).Format.Value;
            return true;
        }

        public override bool ExtractIntAttributeMaxValue(InternalAttributeMetadata attributeMeta, ref int MaxValue)
        {
            // The integer readers need integer attribute content for the cast and, like the string
            // readers, return true whenever they return.
            MaxValue = ((CRM4Meta.IntegerAttributeMetadata)attributeMeta.Content).MaxValue.Value;
            return true;
        }

        public override bool ExtractIntAttributeMinValue(InternalAttributeMetadata attributeMeta, ref int MinValue)
        {
            MinValue = ((CRM4Meta.IntegerAttributeMetadata)attributeMeta.Content).MinValue.Value;
            return true;
        }

        public override bool ExtractIntAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format)
        {
            Format = (int)((CRM4Meta.IntegerAttributeMetadata)attributeMeta.Content).Format.Value;
            return true;
        }
        #endregion

        #region Customizations
        /// <summary>
        /// Sets the organization's customization prefix on the server, then here.
        /// </summary>
        public override void UpdateSchemaPrefix(string newPrefix)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 UpdateSchemaPrefix BEG newPrefix: {0}", newPrefix), CRMTraceSwitch.Sw.Info);
            // Only organizationid and schemanameprefix are set on the new object, so the update
            // carries just the prefix for the current organization.
            CRM4Server.organization target = new CRM4Server.organization();
            target.organizationid = wrapper4.CurrentOrganization.organizationid;
            target.schemanameprefix = newPrefix;
            wrapper4.Update(target, true);
            // The local prefix changes only after the server update, so an exception from Update
            // leaves wrapper4's prefix at its old value.
            wrapper4.SchemaNamePrefix = newPrefix;
        }

        public override void DeleteEntityMetaData(string EntName)
        {
            // The entity is removed by logical name through wrapper4's admin metadata call.
            // Nothing is returned, and any failure surfaces as an exception.
            CRM4Meta.DeleteEntityRequest request = new CRM4Meta.DeleteEntityRequest();
            request.LogicalName = EntName;
            wrapper4.adminMetaExecuteRaw(request);
        }

        public override void DeleteAttributeMetaData(string EntName, string AttName)
        {
            CRM4Meta.DeleteAttributeRequest request = new CRM4Meta.DeleteAttributeRequest();
            // The attribute is identified by both the entity's and its own logical name.
            request.EntityLogicalName = EntName;
            request.LogicalName = AttName;
            wrapper4.adminMetaExecuteRaw(request);
        }

        /// <summary>
        /// Given a relationship, retrieve it's entity and attribute meta data
        /// </summary>
        public override InternalResponse RetrieveRelationship(string RelationName)
        {
            CRM4Meta.RetrieveRelationshipRequest request = new CRM4Meta.RetrieveRelationshipRequest();
            request.Name = RelationName;
            // RetrieveAsIfPublished is true, so unpublished changes are included. The raw response
            // is wrapped unchanged for the caller to unpack.
            request.RetrieveAsIfPublished = true;
            return new InternalResponse(wrapper4.adminMetaExecuteRaw(request));
        }

        public override void DeleteRelationship(string RelationName)
        {
            CRM4Meta.DeleteRelationshipRequest request = new CRM4Meta.DeleteRelationshipRequest();
            request.Name = RelationName;
            wrapper4.adminMetaExecuteRaw(request);
        }

        /// <summary>
        /// Associate the two records through a many-to-many relationship.
        /// </summary>
        public override void AssociateEntities(string RelationName, string entity1, Guid Id1, string entity2, Guid Id2)
        {
            // Each side is a moniker that pairs an entity name with a record id. entity1/Id1 and
            // entity2/Id2 are sent as the two sides of RelationName.
            CRM4Server.AssociateEntitiesRequest request = new CRM4Server.AssociateEntitiesRequest();
            request.RelationshipName = RelationName;
            request.Moniker1 = new CRM4Server.Moniker();
            request.Moniker1.Name = entity1;
            request.Moniker1.Id = Id1;
            request.Moniker2 = new CRM4Server.Moniker();
            request.Moniker2.Name = entity2;
            request.Moniker2.Id = Id2;
            // Failures propagate as exceptions, unlike the customization methods below, which
            // report false.
            wrapper4.adminExecuteRaw(request);
        }

        public override bool BackupCustomizations()
        {
            // A full uncompressed export into wrapper4's backup folder, with the file name from
            // MakeExportXmlName. Returns false when the export or the write fails.
            return ExportSchemaAll(Path.Combine(wrapper4.CrmBackupFolder, MakeExportXmlName("Bk4_telvelor_Customizations")));
        }

        /// <summary>
        /// The importexportxml parameter listing the entities; the other sections are sent empty.
        /// </summary>
        static string ParameterXml(IEnumerable Entities)
        {
            // Example: entities "account" and "contact" give
            // <importexportxml><entities><entity>account</entity><entity>contact</entity></entities><nodes/>...
            // An empty list gives <entities></entities>.
            StringBuilder paramXml = new StringBuilder("<importexportxml><entities>");
            // Each item is cast to string. A non-string item, or a null list, throws here, before
            // RunCustomization's try, so the caller sees an exception rather than false.
            foreach (string entityName in Entities)
                paramXml.AppendFormat("<entity>{0}</entity>", entityName);
            paramXml.Append("</entities><nodes/><securityroles/><settings/><workflows/></importexportxml>");
            return paramXml.ToString();
        }

        /// <summary>
        /// Runs one customization request with admin rights, hands its response to write (which
        /// stores it in the file), and reports any failure as false, as the CRM 3 versions do.
        /// </summary>
        bool RunCustomization(string op, CRM4Server.Request request, Action<CRM4Server.Response> write)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 {0} BEG.", op), CRMTraceSwitch.Sw.Info);
            // The write callback runs inside the try, so a file error such as an invalid path is
            // reported as false, just like a server failure.
            try
            {
                CRM4Server.Response resp = wrapper4.adminExecuteRaw(request);
                // Import and publish pass null because there is nothing from their responses to
                // store.
                if (write != null)
                    write(resp);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 {0} ex: {1}", op, ex), CRMTraceSwitch.Sw.Info);
                // The trace is written only when error tracing is on; either way the exception is
                // not rethrown.
                return false;
            }
            return true;
        }

        public override bool ExportCompressedSchema(string customizationPath, ArrayList Entities)
        {
            // Defaults the name of the file inside the archive to customizations.xml.
            return ExportCompressedSchema(customizationPath, Entities, "customizations.xml");
        }

        public override bool ExportCompressedSchema(string customizationPath, ArrayList Entities, string embeddedFileName)
        {
            CRM4Server.ExportCompressedXmlRequest request = new CRM4Server.ExportCompressedXmlRequest();
            request.ParameterXml = ParameterXml(Entities);
            request.EmbeddedFileName = embeddedFileName;
            // The response bytes are written as received, replacing any existing file at
            // customizationPath. Nothing is written when the request fails.
            return RunCustomization("ExportCompressedSchema", request,
                r => File.WriteAllBytes(customizationPath, ((CRM4Server.ExportCompressedXmlResponse)r).ExportCompressedXml));
        }

        public override bool ExportTranslations(string customizationPath)
        {
            // Exports the translations for all entities, with no parameter XML sent.
            return RunCustomization("ExportTranslations", new CRM4Server.ExportTranslationsXmlRequest(),
                r => File.WriteAllBytes(customizationPath, ((CRM4Server.ExportTranslationsXmlResponse)r).ExportTranslationsXml));
        }

        public override bool ExportCompressedTranslations(string customizationPath, string embeddedFileName)
        {
            CRM4Server.ExportCompressedTranslationsXmlRequest request = new CRM4Server.ExportCompressedTranslationsXmlRequest();
            request.EmbeddedFileName = embeddedFileName;
            return RunCustomization("ExportCompressedTranslations", request,
                r => File.WriteAllBytes(customizationPath, ((CRM4Server.ExportCompressedTranslationsXmlResponse)r).ExportCompressedXml));
        }

        public override bool ExportCompressedTranslations(string customizationPath)
        {
            // Defaults the name of the file inside the archive to translations.xml.
            return ExportCompressedTranslations(customizationPath, "translations.xml");
        }

        public override bool ExportCompressedAll(string customizationPath, string embeddedFileName)
        {
            CRM4Server.ExportCompressedAllXmlRequest request = new CRM4Server.ExportCompressedAllXmlRequest();
            request.EmbeddedFileName = embeddedFileName;
            // Unlike ExportCompressedSchema, no entity list is sent, so the export is not narrowed
            // to chosen entities.
            return RunCustomization("ExportCompressedAll", request,
                r => File.WriteAllBytes(customizationPath, ((CRM4Server.ExportCompressedAllXmlResponse)r).ExportCompressedXml));
        }

        public override bool ExportCompressedAll(string customizationPath)
        {
            return ExportCompressedAll(customizationPath, "customizations.xml");
        }

        public override bool ExportSchemaAll(string customizationPath)
        {
            // The uncompressed exports return XML text, which is written with File.WriteAllText
            // instead of as bytes.
            return RunCustomization("ExportSchemaAll", new CRM4Server.ExportAllXmlRequest(),
                r => File.WriteAllText(customizationPath, ((CRM4Server.ExportAllXmlResponse)r).ExportXml));
        }

        public override bool ExportSchema(string customizationPath, ArrayList Entities)
        {
            CRM4Server.ExportXmlRequest request = new CRM4Server.ExportXmlRequest();
            // The same entity list format as the compressed export, but the result is written as
            // text.
            request.ParameterXml = ParameterXml(Entities);
            return RunCustomization("ExportSchema", request,
                r => File.WriteAllText(customizationPath, ((CRM4Server.ExportXmlResponse)r).ExportXml));
        }

        public override bool ImportSchema(string customizationPath, ArrayList Entities)
        {
            CRM4Server.ImportXmlRequest request = new CRM4Server.ImportXmlRequest();
            request.ParameterXml = ParameterXml(Entities);
            // The file is read before any server call, so a missing or unreadable file returns
            // false without contacting the server.
            try
            {
                request.CustomizationXml = File.ReadAllText(customizationPath);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 ImportSchema customizationPath: {0}, ex: {1}", customizationPath, ex), CRMTraceSwitch.Sw.Info);
                return false;
            }
            // The whole file's text is sent together with the listed entities in ParameterXml.
            return RunCustomization("ImportSchema", request, null);
        }

        /// <summary>
        /// To publish a subset of entities' customizations.
        /// </summary>
        public override bool PublishEntities(List<string> Entities)
        {
            CRM4Server.PublishXmlRequest request = new CRM4Server.PublishXmlRequest();
            // Only the listed entities are named for publishing. An empty list sends an empty
            // entity section.
            request.ParameterXml = ParameterXml(Entities);
            return RunCustomization("PublishEntities", request, null);
        }

        public override bool PublishAll()
        {
            // Sends no entity list at all.
            return RunCustomization("PublishAll", new CRM4Server.PublishAllXmlRequest(), null);
        }
        #endregion

        #region Query
        /// <summary>
        /// Active user queries, of one returned entity type when targetEntity is given; cached.
        /// </summary>
        public override DataTable BuildUserQueryTable(string targetEntity, ResetWrapperHandler fn)
        {
            // Requests ownerid, which the saved query column list lacks; saved queries instead
            // request their own flag columns.
            return BuildQueryTable("userquery", targetEntity, fn,
                new string[] { "userqueryid", "name", "description", "ownerid", "columnsetxml", "fetchxml", "layoutxml", "querytype", "returnedtypecode", "statecode", "statuscode" });
        }

        /// <summary>
        /// Active saved queries (system views), of one returned entity type when targetEntity is
        /// given; cached.
        /// </summary>
        public override DataTable BuildSavedQueryTable(string targetEntity, ResetWrapperHandler fn)
        {
            return BuildQueryTable("savedquery", targetEntity, fn,
                new string[] { "savedqueryid", "name", "description", "columnsetxml", "fetchxml", "layoutxml", "querytype", "returnedtypecode", "statecode", "statuscode", "customizationlevel", "iscustomizable", "isdefault", "isprivate", "isquickfindquery", "isuserdefined", "queryapi", "queryappusage", "savedqueryidunique" });
        }

        DataTable BuildQueryTable(string queryEntity, string targetEntity, ResetWrapperHandler fn, string[] columns)
        {
            // Example: "savedquery" with targetEntity "account" gives
            // "CRMUtil4BuildsavedqueryTableaccount". A null or empty targetEntity gives
            // "CRMUtil4BuildsavedqueryTable", so both share one entry. Nothing here removes an
            // entry, so later calls keep getting the first result.
            string cacheKey = "CRMUtil4Build" + queryEntity + "Table" + targetEntity;
            // On a hit no query runs and fn is not used.
            if (Cache.CurrentCache.Exists(cacheKey))
                return (DataTable)Cache.CurrentCache.Get(cacheKey);

            InternalQueryExpression query = new InternalQueryExpression();
            query.EntityName = queryEntity;
            InternalColumnSet cols = new InternalColumnSet();
            cols.Attributes = columns;
            query.ColumnSet = cols;
            InternalConditionExpression st = new InternalConditionExpression();
            st.AttributeName = "statecode";
            st.Operator = InternalConditionOperator.Equal;
            // The statecode 0 condition is present on every query.
            st.Values = new object[] { 0 };
            InternalFilterExpression filter = new InternalFilterExpression();
            filter.Conditions = new InternalConditionExpression[] { st };
            // The returned type condition is added only for a non-empty targetEntity. It replaces
            // the one-condition array with both conditions.
            if (!string.IsNullOrEmpty(targetEntity))
            {
                InternalConditionExpression rt = new InternalConditionExpression();
                rt.AttributeName = "returnedtypecode";
                rt.Operator = InternalConditionOperator.Equal;
                rt.Values = new object[] { targetEntity };
                filter.Conditions = new InternalConditionExpression[] { st, rt };
            }
            query.Criteria = filter;

            DataTable dtResult;
            try
            {
                // Saved queries are read into the TELVELORDynSavedquery row type; user queries use
                // the generic DynEntity.
                if (queryEntity == "savedquery")
                    dtResult = new GenericDynQueryMultiple<TELVELORDynSavedquery>(wrapper4, fn, queryEntity).retrieveDatatable(query);
                else
                    dtResult = new GenericDynQueryMultiple<DynEntity>(wrapper4, fn, queryEntity).retrieveDatatable(query);
                // Only a successful retrieval is cached, so a failed one is tried again on the
                // next call.
                Cache.CurrentCache.Insert(cacheKey, dtResult);
            }
            catch (Exception ex)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 BuildQueryTable {0} ex : {1}", queryEntity, ex), CRMQueryTraceSwitch.Sw.Info);
                // throw; rethrows the same exception with its stack trace kept, after tracing
                // which query entity failed.
                throw;
            }
            return dtResult;
        }

        /// <summary>
        /// Runs the fetchxml of the user query QueryId; null when it gives no query.
        /// </summary>
        public override DataTable GetTableFromQuery(Guid QueryId, ResetWrapperHandler fn, bool isAdmin)
        {
            // The user query record is read first, with admin rights when isAdmin is set, to
            // obtain its fetchxml. The same isAdmin is then used for the conversion and for the
            // data query.
            DynEntity userquery = new DynEntity(wrapper4, "userquery", QueryId);
            if (isAdmin)
                userquery.adminRetrieve();
            else
                userquery.Retrieve();
            return GetTableFromFetchXml(userquery.StringPropertyValue("fetchxml"), fn, isAdmin);
        }

        /// <summary>
        /// Runs the fetchxml of the view; null when it gives no query.
        /// </summary>
        public override DataTable GetTableFromQuery(TELVELORDynXmlView view, ResetWrapperHandler fn, bool isAdmin)
        {
            // The view already carries its fetchxml, so no record is retrieved before running it.
            return GetTableFromFetchXml(view.fetchxml, fn, isAdmin);
        }

        DataTable GetTableFromFetchXml(string fetchxml, ResetWrapperHandler fn, bool isAdmin)
        {
            string entityName = string.Empty;
            // entityName receives the query's entity, but the data query below takes its name from
            // entQuery itself.
            InternalQueryExpression entQuery = FetchXmlToQueryExpression(fetchxml, ref entityName, isAdmin);
            // A fetchxml that does not convert gives null, which is traced and returned instead of
            // throwing.
            if (entQuery == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]CRMUtil4 GetTableFromQuery query null.", CRMQueryTraceSwitch.Sw.Info);
                return null;
            }
            GenericDynQueryMultiple<DynEntity> q = new GenericDynQueryMultiple<DynEntity>(wrapper4, fn, entQuery.EntityName);
            // Rows are read with the same rights that were used for the conversion.
            q.isAdmin = isAdmin;
            return q.retrieveDatatable(entQuery);
        }

        /// <summary>
        /// Convert fetchxml to query expression; entityName gets the query's entity.
        /// </summary>
        public InternalQueryExpression FetchXmlToQueryExpression(string FetchXml, ref string entityName, bool isAdmin)
        {
            CRM4Server.QueryExpression query = FetchXmlToQueryExpressionRaw(FetchXml, isAdmin);
            // On a failed conversion entityName keeps the caller's value.
            if (query == null)
                return null;
            entityName = query.EntityName;
            return (InternalQueryExpression)query;
        }
        #endregion
    }
}
