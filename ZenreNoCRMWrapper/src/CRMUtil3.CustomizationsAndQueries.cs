/*
 * Implements customization, schema and query operations over the wrapper3 connection. Export,
 * import and publish calls build an SDK request and send it through wrapper3.adminExecuteRaw. For
 * entity subsets, the request carries an importexportxml parameter string that lists each entity.
 * These calls trace any failure and return false instead of throwing, and exports write the
 * returned XML to a file. Query tables filter userquery or savedquery rows, run them through
 * GenericDynQueryMultiple and cache the resulting DataTable per target entity. Stored or view
 * fetch XML is converted into a query expression by a server call before it is run, and operations
 * without support log NotImpV3 and throw.
 */
using ZenreNo.CRMWrapper.CRM3Meta;
using ZenreNo.CRMWrapper.CRM3Server;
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
    public partial class CRMUtil3 : CRMUtil
    {
        /// <summary>
        /// Get integer attribute max value.
        /// for crm 4, can call retrieveattribute.
        /// </summary>
        /// <param name="attributeMeta">Attribute metadata</param>
        /// <param name="MaxValue">result set to max value</param>
        /// <returns>true on successful</returns>
        public override bool ExtractIntAttributeMaxValue(InternalAttributeMetadata attributeMeta, ref int MaxValue)
        {
            // The cast needs Content to hold IntegerAttributeMetadata: another type throws
            // InvalidCastException, and a null Content makes the next line throw
            // NullReferenceException, so callers must pass integer attribute metadata only.
            IntegerAttributeMetadata meta = (IntegerAttributeMetadata)attributeMeta.Content;
            // The value is copied straight from the metadata with no range check, and the method
            // reports true whenever the cast and read succeed.
            MaxValue = meta.MaxValue;
            return true;
        }

        /// <summary>
        /// Get integer attribute min value.
        /// for crm 4, can call retrieveattribute.
        /// </summary>
        /// <param name="attributeMeta">Attribute metadata</param>
        /// <param name="MinValue">result set to min value</param>
        /// <returns>true on successful</returns>
        public override bool ExtractIntAttributeMinValue(InternalAttributeMetadata attributeMeta, ref int MinValue)
        {
            // Same precondition as the max value lookup: Content must be IntegerAttributeMetadata,
            // or the cast or the following read throws.
            IntegerAttributeMetadata meta = (IntegerAttributeMetadata)attributeMeta.Content;
            MinValue = meta.MinValue;
            return true;
        }

        /// <summary>
        /// Get integer attribute format.
        /// Not available in crm v3.
        /// </summary>
        /// <param name="attributeMeta">Attribute metadata</param>
        /// <param name="Format">left unchanged</param>
        /// <returns>always false</returns>
        public override bool ExtractIntAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format)
        {
            // No lookup is attempted, so Format keeps whatever value the caller passed in and the
            // false return is the only signal that nothing was read.
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            return false;
        }

        public override void UpdateSchemaPrefix(string newPrefix)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 UpdateSchemaPrefix BEG newPrefix: {0}", newPrefix), CRMTraceSwitch.Sw.Info);
            try
            {
                // The update sends a new organization object that carries the id of the current
                // organization and the new prefix.
                organization target = new organization();
                // Only the id and the new prefix are set on the target, so the update sends just
                // these fields for the current organization.
                target.organizationid = wrapper3.CurrentOrganization.organizationid;
                target.schemanameprefix = newPrefix;
                wrapper3.Update(target, true);
                // The cached prefix on wrapper3 is changed only after the server update returns,
                // so a failed update leaves both the server and the local value unchanged.
                wrapper3.SchemaNamePrefix = newPrefix;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 UpdateSchemaPrefix END ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // Unlike the export methods, this one rethrows after tracing, so callers get the
                // exception rather than a status flag.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 UpdateSchemaPrefix END."), CRMTraceSwitch.Sw.Info);
        }

        public override void DeleteEntityMetaData(string EntName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Entity deletion is not supported here: the NotImpV3 message is traced and then
            // thrown as a plain Exception, so callers must catch it.
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override void DeleteAttributeMetaData(string EntName, string AttName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Attribute deletion takes the same path as entity deletion: trace NotImpV3, then
            // throw it.
            throw new Exception(CRMUtil3.NotImpV3);
        }

        #region Import
        public override bool BackupCustomizations()
        {
            // The backup file name is built by MakeExportXmlName from a fixed base and placed in
            // wrapper3.CrmBackupFolder, so each backup goes to the same folder.
            string path = Path.Combine(wrapper3.CrmBackupFolder, MakeExportXmlName("Bk3_telvelor_Customizations"));
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 BackupCustomizations BEG path: {0}", path), CRMTraceSwitch.Sw.Info);
            // The backup is a full export, so its success or failure is exactly the boolean from
            // ExportSchemaAll and no exception escapes for a failed export.
            return this.ExportSchemaAll(path);
        }
        #endregion
        #region Export
        public override bool ExportCompressedSchema(string customizationPath, ArrayList Entities)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Every compressed export and translation export overload below follows this pattern:
            // it traces NotImpV3 and throws, so none of them ever returns a value.
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportCompressedSchema(string customizationPath, ArrayList Entities, string embeddedFileName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportTranslations(string customizationPath)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportCompressedTranslations(string customizationPath, string embeddedFileName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportCompressedTranslations(string customizationPath)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportCompressedAll(string customizationPath, string embeddedFileName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportCompressedAll(string customizationPath)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(CRMUtil3.NotImpV3);
        }

        public override bool ExportSchemaAll(string customizationPath)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ExportSchemaAll BEG customizationPath: {0}.", customizationPath), CRMTraceSwitch.Sw.Info);
            try
            {
                // An ExportAllXmlRequest takes no parameter XML, so the whole set of
                // customizations comes back in one response.
                ExportAllXmlRequest request = new ExportAllXmlRequest();
                // The cast assumes adminExecuteRaw returns an ExportAllXmlResponse for this
                // request; any exception here, including a failed cast, is caught below and turns
                // into a false result.
                ExportAllXmlResponse resp = (ExportAllXmlResponse)wrapper3.adminExecuteRaw(request);
                // StreamWriter with a path creates the file or overwrites an existing one, so a
                // repeated export to the same path replaces the earlier content.
                using (StreamWriter customizationStream = new StreamWriter(customizationPath))
                {
                    customizationStream.Write(resp.ExportXml);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 ExportSchemaAll END customizationPath: {0}, ex: {1}", customizationPath, ex), CRMTraceSwitch.Sw.Info);
                // All failures, whether from the server call or from file I/O, are swallowed after
                // tracing, so callers must check the return value.
                return false;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ExportSchemaAll END."), CRMTraceSwitch.Sw.Info);
            return true;
        }

        public override bool ExportSchema(string customizationPath, ArrayList Entities)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ExportSchema BEG customizationPath: {0}, Count: {1}", customizationPath, Entities.Count), CRMTraceSwitch.Sw.Info);
            try
            {
                ExportXmlRequest request = new ExportXmlRequest();
                // The parameter string opens with a tab before the root element, and the closing
                // tags added after the loop complete the document.
                StringBuilder paramXml = new StringBuilder("\t<importexportxml><entities>");
                // The foreach casts each ArrayList item to string, so a non-string element throws
                // InvalidCastException, which the catch turns into false.
                foreach (string entityName in Entities)
                {
                    // Each name goes in as its own entity element. For example, ["account",
                    // "contact"] gives
                    // <entities><entity>account</entity><entity>contact</entity></entities>, and
                    // an empty list gives an empty entities element.
                    paramXml.AppendFormat("<entity>{0}</entity>", entityName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ExportSchema adding entity: {0}", entityName), CRMTraceSwitch.Sw.Info);
                }
                // The nodes, securityroles, settings and workflows elements are always sent empty,
                // so only the listed entities are named in the request.
                paramXml.Append("</entities><nodes/><securityroles/><settings/><workflows/></importexportxml>");
                request.ParameterXml = paramXml.ToString();
                // The request goes through the admin execute path regardless of the calling user.
                ExportXmlResponse resp = (ExportXmlResponse)wrapper3.adminExecuteRaw(request);
                // As with the full export, the target file is created or overwritten with the
                // returned XML.
                using (StreamWriter customizationStream = new StreamWriter(customizationPath))
                {
                    customizationStream.Write(resp.ExportXml);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 ExportSchema END customizationPath: {0}, ex: {1}", customizationPath, ex), CRMTraceSwitch.Sw.Info);
                return false;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ExportSchema END."), CRMTraceSwitch.Sw.Info);
            return true;
        }

        public override bool ImportSchema(string customizationPath, ArrayList Entities)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ImportSchema BEG customizationPath: {0}, Count: {1}", customizationPath, Entities.Count), CRMTraceSwitch.Sw.Info);
            try
            {
                ImportXmlRequest request = new ImportXmlRequest();
                // The whole customization file is read into memory as a single string and placed
                // on the request; a missing or unreadable file throws here and the method returns
                // false.
                using (StreamReader sr = new StreamReader(customizationPath))
                {
                    string xml = sr.ReadToEnd();
                    request.CustomizationXml = xml;
                }
                // The entity list is built exactly as in ExportSchema, with the same leading tab
                // and the same empty nodes, securityroles, settings and workflows elements.
                StringBuilder paramXml = new StringBuilder("\t<importexportxml><entities>");
                foreach (string entityName in Entities)
                {
                    paramXml.AppendFormat("<entity>{0}</entity>", entityName);
                }
                paramXml.Append("</entities><nodes/><securityroles/><settings/><workflows/></importexportxml>");
                request.ParameterXml = paramXml.ToString();
                // The response is not inspected: reaching the end without an exception is what
                // counts as a successful import.
                ImportXmlResponse resp = (ImportXmlResponse)wrapper3.adminExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 ImportSchema END customizationPath: {0}, ex: {1}", customizationPath, ex), CRMTraceSwitch.Sw.Info);
                return false;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ImportSchema END."), CRMTraceSwitch.Sw.Info);
            return true;
        }

        /// <summary>
        /// To publish a subset of entities' customizations.
        /// PublishXml is a more lightweight version of PublishAll.
        /// </summary>
        /// <param name="Entities">The array of entities to be published.</param>
        public override bool PublishEntities(List<string> Entities)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PublishEntities BEG count: {0}", Entities.Count), CRMTraceSwitch.Sw.Info);
            try
            {
                PublishXmlRequest request = new PublishXmlRequest();
                StringBuilder paramXml = new StringBuilder("\t<importexportxml><entities>");
                // The list is walked in order and each name becomes one entity element. An empty
                // list still sends a request whose entities element is empty.
                foreach (string entityName in Entities)
                {
                    paramXml.AppendFormat("<entity>{0}</entity>", entityName);
                }
                paramXml.Append("</entities><nodes/><securityroles/><settings/><workflows/></importexportxml>");
                request.ParameterXml = paramXml.ToString();
                // As with import, success means only that adminExecuteRaw returned without
                // throwing; the response object is not examined.
                PublishXmlResponse resp = (PublishXmlResponse)wrapper3.adminExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PublishEntities END ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                return false;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PublishEntities END."), CRMTraceSwitch.Sw.Info);
            return true;
        }

        /// <summary>
        /// To publish customizations for all entities.
        /// </summary>
        public override bool PublishAll()
        {
            // This entry trace is guarded by the error level, so it is written whenever error
            // tracing is on, not only at verbose level.
            if (CRMTraceSwitch.Sw.TraceError)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PublishAll BEG."), CRMTraceSwitch.Sw.Info);
            try
            {
                // No parameter XML is set, so the request covers all entities rather than a listed
                // subset.
                PublishAllXmlRequest request = new PublishAllXmlRequest();
                PublishAllXmlResponse resp = (PublishAllXmlResponse)wrapper3.adminExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PublishAll END ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                return false;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PublishAll END."), CRMTraceSwitch.Sw.Info);
            return true;
        }
        #endregion
        #region Relation
        /// <summary>
        /// Given a relationship, retrieve it's entity and attribute meta data
        /// </summary>
        /// <param name="RelationName">Relationship to retrieve</param>
        public override InternalResponse RetrieveRelationship(string RelationName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Relationship retrieval is not supported here: it traces NotImpV3 and throws, and
            // never returns a response.
            throw new Exception(CRMUtil3.NotImpV3);
        }

        /// <summary>
        /// Deletes a relationship  
        /// </summary>
        /// <param name="RelationName">Relationship to delete</param>
        public override void DeleteRelationship(string RelationName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Relationship deletion follows the same trace-and-throw path with NotImpV3.
            throw new Exception(CRMUtil3.NotImpV3);
        }

        /// <summary>
        /// Associate a many-to-many relationship.
        /// </summary>
        /// <param name="RelationName">The relationship name.</param>
        /// <param name="entity1">The first entity of the relationship. For example, Case</param>
        /// <param name="Id1">The id of the first entity.</param>
        /// <param name="entity2">The second entity of the relationship. For example, Kb</param>
        /// <param name="Id2">The id of the second entity.</param>
        public override void AssociateEntities(string RelationName, string entity1, System.Guid Id1, string entity2, System.Guid Id2)
        {
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(CRMUtil3.NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            // Association is not supported here: both ids and entity names are ignored, and
            // NotImpV3 is traced and thrown.
            throw new Exception(CRMUtil3.NotImpV3);
        }
        #endregion
        #region Query
        /// <summary>
        /// Retrieve user query datatable.
        /// </summary>
        /// <param name="targetEntity">Target entity name to filter query.</param>
        /// <returns>throws on failure</returns>
        public override DataTable BuildUserQueryTable(string targetEntity, ResetWrapperHandler fn)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 BuildUserQueryTable BEG targetEntity: '{0}'.", targetEntity), CRMQueryTraceSwitch.Sw.Info);
            // The key is the fixed prefix plus the target entity, so "account" gives
            // CRMUtil3BuildQueryTableaccount, while null and an empty string both give the bare
            // prefix and share one cached table.
            string cacheKey = "CRMUtil3BuildQueryTable" + targetEntity;
            // A cache hit returns the stored table at once, without querying and without the END
            // trace below.
            if (Cache.CurrentCache.Exists(cacheKey))
            {
                return (DataTable)Cache.CurrentCache.Get(cacheKey);
            }
            DataTable dtResult = null;
            try
            {
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = "userquery";
                InternalColumnSet cols = new InternalColumnSet();
                // These are the only columns requested, so the returned table holds just these
                // fields of each user query.
                cols.Attributes = new string[] { "userqueryid", "name", "description", "ownerid", "columnsetxml", "fetchxml", "layoutxml", "querytype", "returnedtypecode", "statecode", "statuscode" };
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression st = new InternalConditionExpression();
                st.AttributeName = "statecode";
                st.Operator = InternalConditionOperator.Equal;
                // The state condition is always present, so only rows whose statecode equals 0 are
                // returned.
                st.Values = new object[] { 0 };

                // Without a target entity, the filter keeps just the state condition and returns
                // matching user queries for every entity type.
                if (string.IsNullOrEmpty(targetEntity))
                {
                    filter.Conditions = new InternalConditionExpression[] { st };
                }
                else
                {
                    InternalConditionExpression rt = new InternalConditionExpression();
                    rt.AttributeName = "returnedtypecode";
                    rt.Operator = InternalConditionOperator.Equal;
                    rt.Values = new object[] { targetEntity };
                    // With a target entity, the filter carries both the state condition and a
                    // returnedtypecode match on the given entity name.
                    filter.Conditions = new InternalConditionExpression[] { st, rt };
                }
                query.ColumnSet = cols;
                query.Criteria = filter;

                GenericDynQueryMultiple<DynEntity> q = new GenericDynQueryMultiple<DynEntity>(wrapper3, fn, "userquery");
                // GenericDynQueryMultiple runs the expression against userquery through wrapper3
                // and receives fn, the reset handler the caller supplied.
                dtResult = q.retrieveDatatable(query);
                // The table is cached only after the query succeeds, so a failed query leaves no
                // entry and the next call retries the server.
                Cache.CurrentCache.Insert(cacheKey, dtResult);
            }
            catch (Exception ex)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 BuildUserQueryTable ex : {0}", ex), CRMQueryTraceSwitch.Sw.Info);
                // Errors are traced and rethrown, so this method never returns null from a failed
                // query.
                throw;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 BuildUserQueryTable END Count: {0}", dtResult.Rows.Count), CRMQueryTraceSwitch.Sw.Info);
            return dtResult;
        }

        public override DataTable BuildSavedQueryTable(string targetEntity, ResetWrapperHandler fn)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 BuildSavedQueryTable BEG targetEntity: '{0}'.", targetEntity), CRMQueryTraceSwitch.Sw.Info);
            // get from cached result.
            string cacheKey = "CRMUtil3BuildSavedQueryTable" + targetEntity;
            // This key uses a different prefix from the user query table, so saved and user query
            // tables for the same entity never collide; a null or empty target shares the
            // bare-prefix entry.
            if (Cache.CurrentCache.Exists(cacheKey))
            {
                return (DataTable)Cache.CurrentCache.Get(cacheKey);
            }
            DataTable dtResult = null;
            try
            {
                InternalQueryExpression query = new InternalQueryExpression();
                query.EntityName = "savedquery";
                InternalColumnSet cols = new InternalColumnSet();
                // This column list is much wider than the user query list, and rows are typed as
                // TELVELORDynSavedquery instead of DynEntity.
                cols.Attributes = new string[] { "savedqueryid", "name", "description", "columnsetxml", "fetchxml", "layoutxml", "querytype", "returnedtypecode", "statecode", "statuscode", "customizationlevel", "inproduction", "iscustomizable", "isdefault", "isprivate", "isquickfindquery", "isuserdefined", "latestcolumnsetxml", "latestdescription", "latestfetchxml", "latestlayoutxml", "latestname", "queryapi", "queryappusage", "savedqueryidunique" };

                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression st = new InternalConditionExpression();
                st.AttributeName = "statecode";
                st.Operator = InternalConditionOperator.Equal;
                // As for user queries, only rows whose statecode equals 0 are selected.
                st.Values = new object[] { 0 };

                // An empty or null target leaves only the state condition, so saved queries for
                // every entity type are returned.
                if (string.IsNullOrEmpty(targetEntity))
                {
                    filter.Conditions = new InternalConditionExpression[] { st };
                }
                else
                {
                    InternalConditionExpression rt = new InternalConditionExpression();
                    rt.AttributeName = "returnedtypecode";
                    rt.Operator = InternalConditionOperator.Equal;
                    rt.Values = new object[] { targetEntity };
                    // A given target entity adds a returnedtypecode equality condition next to the
                    // state condition.
                    filter.Conditions = new InternalConditionExpression[] { st, rt };
                }

                query.ColumnSet = cols;
                query.Criteria = filter;

                GenericDynQueryMultiple<TELVELORDynSavedquery> q = new GenericDynQueryMultiple<TELVELORDynSavedquery>(wrapper3, fn, "savedquery");
                // The query runs against savedquery through wrapper3 with the caller's fn, and
                // rows are typed as TELVELORDynSavedquery.
                dtResult = q.retrieveDatatable(query);
                // Caching happens only on success; after an exception nothing is stored and the
                // error is rethrown below.
                Cache.CurrentCache.Insert(cacheKey, dtResult);
            }
            catch (Exception ex)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 BuildSavedQueryTable ex : {0}", ex), CRMQueryTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 BuildSavedQueryTable END Count: {0}", dtResult.Rows.Count), CRMQueryTraceSwitch.Sw.Info);
            return dtResult;
        }

        /// <summary>
        /// GetTableFromQuery
        /// </summary>
        /// <param name="QueryId">Query id to execute</param> 
        /// <param name="isAdmin"></param> 
        /// <param name="fn"></param> 
        /// <returns>null on faile</returns>
        public override DataTable GetTableFromQuery(Guid QueryId, ResetWrapperHandler fn, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromQuery BEG QueryId: {0}.", QueryId), CRMQueryTraceSwitch.Sw.Info);
            DataTable dtResult = null;

            //for crm 3
            DynEntity userquery = new DynEntity(wrapper3, "userquery", QueryId);
            // isAdmin chooses whether the stored query record is read through the admin or the
            // user retrieve path, and exceptions from either are not caught here.
            if (isAdmin)
                userquery.adminRetrieve();
            else
                userquery.Retrieve();
            // Only the fetchxml field of the stored user query is used; it is converted into an
            // executable query on the next steps.
            string fetchxml = userquery.StringPropertyValue("fetchxml");

            string entityName = string.Empty;
            // The isAdmin flag is passed on so that the conversion call runs on the same admin or
            // user path as the retrieve.
            InternalQueryExpression entQuery = this.FetchXmlToQueryExpression(fetchxml, ref entityName, isAdmin);
            // A null expression means the conversion returned no query, and the method reports
            // this with a null result rather than an exception.
            if (entQuery == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]CRMUtil3 GetTableFromQuery query null.", CRMQueryTraceSwitch.Sw.Info);
                return null;
            }
            // The query is built for the entity named in the converted expression, not for
            // userquery, because the fetch XML decides what is actually queried.
            GenericDynQueryMultiple<DynEntity> q = new GenericDynQueryMultiple<DynEntity>(wrapper3, fn, entQuery.EntityName);
            // Setting isAdmin on the query object keeps execution on the same privilege path as
            // the retrieve and the conversion.
            q.isAdmin = isAdmin;
            dtResult = q.retrieveDatatable(entQuery);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromQuery END Count: {0}.", dtResult == null ? 0 : dtResult.Rows.Count), CRMQueryTraceSwitch.Sw.Info);
            return dtResult;
        }

        /// <summary>
        /// GetTableFromQuery
        /// </summary>
        /// <param name="view">view to execute</param> 
        /// <param name="isAdmin"></param> 
        /// <param name="fn"></param> 
        /// <returns>null on faile</returns>
        public override DataTable GetTableFromQuery(TELVELORDynXmlView view, ResetWrapperHandler fn, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromQuery BEG view name: {0}.", view.name), CRMQueryTraceSwitch.Sw.Info);
            DataTable dtResult = null;

            // The fetch XML is taken directly from the view object, so no record retrieval is
            // needed, unlike the id-based overload.
            string fetchxml = view.fetchxml;

            string entityName = string.Empty;
            // From here on, the flow matches the id-based overload: convert on the admin or user
            // path, return null when no query comes back, otherwise run it.
            InternalQueryExpression entQuery = this.FetchXmlToQueryExpression(fetchxml, ref entityName, isAdmin);
            if (entQuery == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]CRMUtil3 GetTableFromQuery query null.", CRMQueryTraceSwitch.Sw.Info);
                return null;
            }
            // The entity is again taken from the converted expression, so the view's fetch XML
            // decides which records are read.
            GenericDynQueryMultiple<DynEntity> q = new GenericDynQueryMultiple<DynEntity>(wrapper3, fn, entQuery.EntityName);
            q.isAdmin = isAdmin;
            dtResult = q.retrieveDatatable(entQuery);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromQuery END Count: {0}.", dtResult == null ? 0 : dtResult.Rows.Count), CRMQueryTraceSwitch.Sw.Info);
            return dtResult;
        }

        /// <summary>
        /// Convert fetchxml to query expression
        /// </summary>
        /// <param name="FetchXml">Fetch XML to convert</param>
        /// <param name="entityName">entity name of the request.</param>
        public InternalQueryExpression FetchXmlToQueryExpression(string FetchXml, ref string entityName, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMUtil3 FetchXmlToQueryExpression BEG.", CRMQueryTraceSwitch.Sw.Info);
            InternalQueryExpression queryResult = null;
            try
            {
                // The server call does the actual conversion; this wrapper only copies out the
                // entity name and changes the result's type.
                ZenreNo.CRMWrapper.CRM3Server.QueryExpression query = this.FetchXmlToQueryExpressionRaw(FetchXml, isAdmin);
                if (query != null)
                {
                    // entityName is written only when a query comes back, so a null result leaves
                    // the caller's value as it was passed in.
                    entityName = query.EntityName;
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose && query.Criteria != null)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FetchXmlToQueryExpression Criteria.Conditions.Length: {0}, Criteria.Filters.Length: {1}.", query.Criteria.Conditions == null ? 0 : query.Criteria.Conditions.Length, query.Criteria.Filters == null ? 0 : query.Criteria.Filters.Length), CRMQueryTraceSwitch.Sw.Info);
                    // The explicit cast turns the server QueryExpression into the wrapper's
                    // InternalQueryExpression, which the query classes here accept.
                    queryResult = (InternalQueryExpression)query;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FetchXmlToQueryExpression ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // Exceptions from the conversion are traced and rethrown, so a null return means
                // only that the server sent back no query.
                throw;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FetchXmlToQueryExpression END request entity: '{0}'.", queryResult == null ? string.Empty : queryResult.EntityName), CRMQueryTraceSwitch.Sw.Info);
            return queryResult;
        }

        /// <summary>
        /// Convert fetchxml to query expression
        /// </summary>
        /// <param name="FetchXml">Fetch XML to convert</param>
        public ZenreNo.CRMWrapper.CRM3Server.QueryExpression FetchXmlToQueryExpressionRaw(string FetchXml, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 FetchXmlToQueryExpressionRaw BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info);
            FetchXmlToQueryExpressionRequest request = new FetchXmlToQueryExpressionRequest();
            request.FetchXml = FetchXml;
            ZenreNo.CRMWrapper.CRM3Server.QueryExpression queryResult = null;
            try
            {
                FetchXmlToQueryExpressionResponse resp = null;
                // isAdmin picks the execute path: adminExecuteRaw when true, userExecuteRaw
                // otherwise, so the conversion runs with the same privileges as the later query.
                if (isAdmin)
                {
                    resp = (FetchXmlToQueryExpressionResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    resp = (FetchXmlToQueryExpressionResponse)wrapper3.userExecuteRaw(request);
                }
                // A null response is treated as no result and leaves queryResult null rather than
                // throwing, and callers check for that null.
                if (resp != null)
                {
                    queryResult = resp.Query;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FetchXmlToQueryExpressionRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // Errors are traced and rethrown unchanged, so both conversion methods propagate
                // server failures to the GetTableFromQuery callers.
                throw;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FetchXmlToQueryExpressionRaw END request entity: '{0}'.", queryResult == null ? string.Empty : queryResult.EntityName), CRMQueryTraceSwitch.Sw.Info);
            return queryResult;
        }

        #endregion
    }
}
