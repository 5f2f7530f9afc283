/*
 * Turns FetchXML text into CRM query objects and runs them into DataTables, and wraps the CRM
 * email, template and campaign-distribution messages. For the table path, a converted query has a
 * mandatory column added to its column set if needed, one or two parameter conditions injected by
 * SetParameter, and only then is it handed to GenericDynQueryMultiple for retrieval. Every message
 * method builds a request object, sends it through wrapper4 by its admin or user execution call as
 * isAdmin selects, traces, and on any exception traces it and rethrows. PromoteEmail has no
 * isAdmin switch and always goes through the user path.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
    {
        /// <summary>
        /// Asks the CRM server to parse the FetchXML into a service-side QueryExpression, rather
        /// than parsing it locally. The isAdmin flag only picks which wrapper4 execution call
        /// carries the request. The result is null when the server returns no response. The verbose
        /// block after the try reads the query and never changes it.
        /// </summary>
        public QueryExpression FetchXmlToQueryExpressionRaw(string FetchXml, bool isAdmin)
        {
            // Logs the whole FetchXml string at verbose level, so large queries produce large
            // trace lines.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info); }
            FetchXmlToQueryExpressionRequest qxpReq = new FetchXmlToQueryExpressionRequest();
            qxpReq.FetchXml = FetchXml;
            QueryExpression qe = null;
            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                // The response is cast directly. A response of another type raises
                // InvalidCastException, which the catch below traces and rethrows.
                FetchXmlToQueryExpressionResponse resp = null;
                if (isAdmin)
                {
                    resp = (FetchXmlToQueryExpressionResponse)wrapper4.adminExecuteRaw(qxpReq);
                }
                else
                {
                    resp = (FetchXmlToQueryExpressionResponse)wrapper4.userExecuteRaw(qxpReq);
                }

                // A null response is not treated as an error: qe stays null and is returned to the
                // caller.
                if (resp != null)
                {
                    qe = resp.Query;
                }

            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FetchXmlToQueryExpressionRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            // Tracing only. It logs the entity name, then each top-level condition, then the
            // conditions of each direct child filter.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw END request entity: '{0}'.", qe != null ? qe.EntityName : string.Empty), CRMQueryTraceSwitch.Sw.Info);
                if (qe != null)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw conditions.Length: '{0}'.", qe.Criteria != null ? qe.Criteria.Conditions.Length : 0), CRMQueryTraceSwitch.Sw.Info);
                    if (qe.Criteria != null)
                    {
                        foreach (ConditionExpression ce in qe.Criteria.Conditions)
                        {
                            // Only the first value of each condition is traced; a condition with
                            // no values is traced as null.
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw AttributeName: {0}, Operator: {1}, Values: {2}", ce.AttributeName, ce.Operator, ce.Values != null && ce.Values.Length > 0 ? ce.Values[0] : "null"), CRMQueryTraceSwitch.Sw.Info);
                        }
                        // Only one level of filters is walked. Conditions inside filters nested
                        // deeper than that are not traced.
                        if (qe.Criteria.Filters != null)
                        {
                            // go trough the filters collection
                            foreach (FilterExpression fi in qe.Criteria.Filters)
                            {
                                if (fi.Conditions != null)
                                {
                                    foreach (ConditionExpression ce in fi.Conditions)
                                    {
                                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw fi AttributeName: {0}, Operator: {1}, Values: {2}", ce.AttributeName, ce.Operator, ce.Values != null && ce.Values.Length > 0 ? ce.Values[0] : "null"), CRMQueryTraceSwitch.Sw.Info);
                                    }
                                }
                            }
                        }

                    }
                    // For link entities only their count is logged, not their criteria.
                    if (qe.LinkEntities != null)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FetchXmlToQueryExpressionRaw qe.LinkEntities.Length: '{0}'.", qe.LinkEntities.Length), CRMQueryTraceSwitch.Sw.Info);
                    }
                }
            }

            // Returns the parsed query, or null when the server gave no response.
            return qe;
        }


        /// <summary>
        /// Parse a fetchxml string to a query, return the entity name, and fetch result
        /// </summary>
        public override DataTable GetTableFromFetchXmlQuery(ResetWrapperHandler fn, string FetchXml, ref string entityName, string mandatoryAttribute, string parameterName, string parameterVal, int parameterLevel, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info); }
            DataTable tbl = null;

            // The conversion also fills entityName through the ref parameter. A null query ends
            // the method with a null table, and nothing is retrieved.
            InternalQueryExpression qe = FetchXmlToQueryExpression(FetchXml, ref entityName, isAdmin);
            if (qe == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError) { Trace.WriteLine("[E]CRMUtil4 GetTableFromFetchXmlQuery  query null.", CRMQueryTraceSwitch.Sw.Info); }
                return null;
            }

            // The mandatory column is added only when the column set is an InternalColumnSet; a
            // column set of any other type is left as it is. The lookup is an exact,
            // case-sensitive string match, and the first hit stops the search.
            if (qe.ColumnSet is InternalColumnSet)
            {
                InternalColumnSet cols = (InternalColumnSet)qe.ColumnSet;
                // add mandatoryAttribute
                bool found = false;
                for (int j = 0; j < cols.Attributes.Length; j++)
                {
                    if (cols.Attributes[j].Equals(mandatoryAttribute))
                    {
                        found = true;
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery found mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info); }
                        break;
                    }
                }
                if (!found)
                {
                    // Prepends rather than appends. For example, Attributes {"name","city"} with
                    // mandatoryAttribute "accountid" becomes {"accountid","name","city"}. If
                    // mandatoryAttribute were "city", the array would be left unchanged.
                    string[] attr = new string[cols.Attributes.Length + 1];
                    attr[0] = mandatoryAttribute;
                    for (int j = 0; j < cols.Attributes.Length; j++)
                    {
                        attr[j + 1] = cols.Attributes[j];
                    }
                    // A new array is assigned back, because .NET arrays cannot grow in place.
                    // Without this assignment the extra column would never reach the query.
                    cols.Attributes = attr;
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery added mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info); }
                }

            }

            // set parameters
            SetParameter(qe, parameterName, parameterVal, parameterLevel);

            // The query object is built for qe.EntityName taken from the converted query, not from
            // the entityName argument. The fn handler is passed through unchanged.
            GenericDynQueryMultiple<DynEntity> query = new GenericDynQueryMultiple<DynEntity>(wrapper4, fn, qe.EntityName);

            // Runs the patched query, so the mandatory column and any injected condition are both
            // part of what is retrieved.
            tbl = query.retrieveDatatable(qe);

            // A null table is traced with a count of 0.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery END Count: {0}.", tbl != null ? tbl.Rows.Count : 0), CRMQueryTraceSwitch.Sw.Info); }
            return tbl;
        }

        /// <summary>
        /// Injects or overwrites an equality-style parameter in a converted query. An empty or null
        /// parameterName makes the method return without changing anything. Level 0 targets the
        /// main criteria, and any other level targets the criteria of the first link entity. The
        /// search order is the direct conditions first, then the conditions of each direct child
        /// filter. The first condition whose AttributeName matches exactly gets its values replaced
        /// by a single value. If nothing matches, a new condition is prepended to the direct
        /// conditions.
        /// </summary>
        public override void SetParameter(InternalQueryExpression qe, string parameterName, string parameterVal, int parameterLevel)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter parameterName: '{0}', parameterVal: '{1}', parameterLevel: '{2}'.", parameterName, parameterVal, parameterLevel), CRMQueryTraceSwitch.Sw.Info); }
            if (string.IsNullOrEmpty(parameterName)) { return; }
            // add CRM query condition parameter

            InternalConditionExpression[] conds = null;
            // Every nonzero level, for example 1 or 2, selects LinkEntities[0]. No deeper link
            // entity is reached. Callers using a nonzero level therefore need a query with at
            // least one link entity that has LinkCriteria.
            if (parameterLevel == 0)
            {
                conds = qe.Criteria.Conditions;
            }
            else
            {
                conds = qe.LinkEntities[0].LinkCriteria.Conditions;
            }
            InternalConditionExpression ce = null;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter conds.Length: {0}.", conds.Length), CRMQueryTraceSwitch.Sw.Info); }
            // look for existing condition
            for (int j = 0; j < conds.Length; j++)
            {
                ce = conds[j];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter ce.AttributeName: {0}, parameterName: {1}.", ce.AttributeName, parameterName), CRMQueryTraceSwitch.Sw.Info); }
                if (ce.AttributeName.Equals(parameterName))
                {
                    // Replaces the whole Values array with one element and keeps the condition's
                    // existing operator. For example, an "in" condition holding {"1","2"} becomes
                    // {"x"} when parameterVal is "x".
                    ce.Values = new string[] { parameterVal };
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter cond found parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info); }
                    return;
                }
            }

            // entered only if condition was not found before
            InternalFilterExpression[] filterConds = null;
            // Filters are searched only when no direct condition matched. They are searched only
            // one level deep, at the same level as the conditions searched above.
            if (parameterLevel == 0)
            {
                filterConds = qe.Criteria.Filters;
            }
            else
            {
                filterConds = qe.LinkEntities[0].LinkCriteria.Filters;
            }
            InternalFilterExpression filterCond = null;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter filters.Length: {0}.", filterConds.Length), CRMQueryTraceSwitch.Sw.Info); }
            // Filters are scanned in array order, and the first matching condition in the first
            // filter that has one is updated.
            for (int j = 0; j < filterConds.Length; j++)
            {
                filterCond = filterConds[j];
                InternalConditionExpression[] fConds = filterCond.Conditions;
                if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter filters: {0}, conds.Length: {1}.", j, fConds.Length), CRMQueryTraceSwitch.Sw.Info); }
                for (int testj = 0; testj < fConds.Length; testj++)
                {
                    ce = fConds[testj];
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter ce.AttributeName: {0}, parameterName: {1}.", ce.AttributeName, parameterName), CRMQueryTraceSwitch.Sw.Info); }
                    if (ce.AttributeName.Equals(parameterName))
                    {
                        ce.Values = new string[] { parameterVal };
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter cond found parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info); }
                        return;
                    }
                }
            }
            // No condition matched anywhere, so a new one is put at index 0 and the existing
            // conditions shift right. For example, conditions [a,b] and parameter p give [p,a,b].
            // Only AttributeName and Values are set on the new condition.
            InternalConditionExpression[] condsNew = new InternalConditionExpression[conds.Length + 1];
            ce = new InternalConditionExpression();
            ce.AttributeName = parameterName;
            ce.Values = new string[] { parameterVal };
            condsNew[0] = ce;
            for (int j = 0; j < conds.Length; j++)
            {
                condsNew[j + 1] = conds[j];
            }
            // write back to query
            if (parameterLevel == 0)
            {
                qe.Criteria.Conditions = condsNew;
            }
            else
            {
                qe.LinkEntities[0].LinkCriteria.Conditions = condsNew;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetParameter cond added parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info); }
        }


        /// <summary>
        /// Parse a fetchxml string to a query, return the entity name, and fetch result
        /// </summary>
        public override DataTable GetTableFromFetchXmlQuery2(ResetWrapperHandler fn, string FetchXml, ref string entityName, string mandatoryAttribute, string parameterName, string parameterVal, int parameterLevel, string parameterName2, string parameterVal2, int parameterLevel2, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery2 BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info); }
            DataTable tbl = null;

            // Follows the same steps as GetTableFromFetchXmlQuery, but injects two parameters
            // instead of one.
            InternalQueryExpression qe = FetchXmlToQueryExpression(FetchXml, ref entityName, isAdmin);
            if (qe == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError) { Trace.WriteLine("[E]CRMUtil4 GetTableFromFetchXmlQuery2 query null.", CRMQueryTraceSwitch.Sw.Info); }
                return null;
            }

            // Adds the mandatory column exactly as the single-parameter version does: an
            // exact-match lookup, then a prepend when the name is missing.
            if (qe.ColumnSet is InternalColumnSet)
            {
                InternalColumnSet cols = (InternalColumnSet)qe.ColumnSet;
                // add mandatoryAttribute
                bool found = false;
                for (int j = 0; j < cols.Attributes.Length; j++)
                {
                    if (cols.Attributes[j].Equals(mandatoryAttribute))
                    {
                        found = true;
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery2 found mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info); }
                        break;
                    }
                }
                if (!found)
                {
                    string[] attr = new string[cols.Attributes.Length + 1];
                    attr[0] = mandatoryAttribute;
                    for (int j = 0; j < cols.Attributes.Length; j++)
                    {
                        attr[j + 1] = cols.Attributes[j];
                    }
                    cols.Attributes = attr;
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery2 added mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info); }
                }

            }

            // set parameters
            SetParameter(qe, parameterName, parameterVal, parameterLevel);
            // The second parameter is applied after the first. If both have the same name and
            // level, the second value wins, because it finds and overwrites the condition the
            // first call updated or prepended. An empty parameterName2 leaves only the first
            // parameter in effect.
            SetParameter(qe, parameterName2, parameterVal2, parameterLevel2);

            // The query is built for the converted query's own entity name.
            GenericDynQueryMultiple<DynEntity> query = new GenericDynQueryMultiple<DynEntity>(wrapper4, fn, qe.EntityName);

            // The retrieval sees both injected parameters and the added mandatory column.
            tbl = query.retrieveDatatable(qe);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTableFromFetchXmlQuery2 END Count: {0}.", tbl != null ? tbl.Rows.Count : 0), CRMQueryTraceSwitch.Sw.Info); }
            return tbl;
        }







        /// <summary>
        /// Get a new tracking token (Activity CRM3) 
        /// </summary>
        public override string GetTrackingToken(string subject, bool isAdmin)
        {
            // Asks the server for an email tracking token for the given subject. The token from
            // the response is returned as is.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTrackingToken BEG subject: {0}.", subject), CRMTraceSwitch.Sw.Info); }
            string newToken = string.Empty;
            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                // The subject is the only field set on the request.
                GetTrackingTokenEmailRequest templRequest = new GetTrackingTokenEmailRequest();
                templRequest.Subject = subject;

                GetTrackingTokenEmailResponse templResponse = null;
                if (isAdmin)
                {
                    templResponse = (GetTrackingTokenEmailResponse)wrapper4.adminExecuteRaw(templRequest);
                }
                else
                {
                    templResponse = (GetTrackingTokenEmailResponse)wrapper4.userExecuteRaw(templRequest);
                }
                // Reads the token straight from the cast response. Any failure while casting or
                // reading it is traced and rethrown by the catch below.
                newToken = templResponse.TrackingToken;

            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 GetTrackingToken ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetTrackingToken END newToken: '{0}'.", newToken), CRMTraceSwitch.Sw.Info); }
            return newToken;
        }

        /// <summary>
        /// Instantiate Template (Activity CRM3)
        /// </summary>
        public override ADNDynEmail InstantiateTemplate(ADNDynTemplate dynTemp, DynEntity dyn, bool isAdmin)
        {
            // The trace dereferences dynTemp and dyn before the try block. A null argument
            // therefore fails here, outside the catch, with no error trace.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 InstantiateTemplate BEG templateid: {0}, SchemaName: {1}.", dynTemp.templateid, dyn.SchemaName), CRMTraceSwitch.Sw.Info); }
            ADNDynEmail newMail = null;
            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                // Binds the template to one record, identified by its primary key GUID and schema
                // name. ReturnDynamicEntities is true, so the response carries dynamic entities
                // that can be wrapped in an InternalDynamicEntity.
                InstantiateTemplateRequest templRequest = new InstantiateTemplateRequest();
                templRequest.TemplateId = dynTemp.templateid;
                templRequest.ObjectId = dyn.PrimaryKeyGuidValue;
                templRequest.ObjectType = dyn.SchemaName;
                templRequest.ReturnDynamicEntities = true;

                InstantiateTemplateResponse templResponse = null;
                if (isAdmin)
                {
                    templResponse = (InstantiateTemplateResponse)wrapper4.adminExecuteRaw(templRequest);
                }
                else
                {
                    templResponse = (InstantiateTemplateResponse)wrapper4.userExecuteRaw(templRequest);
                }
                // Only the first entity in the returned collection is used. It is wrapped as an
                // email tied to wrapper4, and any further entities are ignored.
                newMail = new ADNDynEmail(wrapper4, new InternalDynamicEntity(templResponse.BusinessEntityCollection.BusinessEntities[0]));

            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 InstantiateTemplate ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            // Logs the activityid of the email built from the template.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 InstantiateTemplate END EmailId: '{0}'.", newMail.activityid), CRMTraceSwitch.Sw.Info); }
            return newMail;
        }

        /// <summary>
        /// Send Template (Query CRM3)
        /// </summary>
        public override void SendTemplate(ADNDynTemplate dynTemp, System.Collections.Generic.List<DynEntity> dynLst, DynEntity Regarding, ADNDynSystemUser user, bool isAdmin)
        {
            // Sends one template to every entity in dynLst in a single request, as the given user.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SendTemplate BEG templateid: {0}, SchemaName: {1}.", dynTemp.templateid, dynTemp.templatetypecode), CRMTraceSwitch.Sw.Info); }
            try
            {
                SendTemplateRequest templRequest = new SendTemplateRequest();
                // The recipient array is sized to the list count and filled in list order with
                // each entity's primary key GUID. An empty list sends a request with no
                // recipients.
                templRequest.RecipientIds = new Guid[dynLst.Count];
                int j = 0;
                foreach (DynEntity dyn in dynLst)
                {
                    templRequest.RecipientIds[j++] = dyn.PrimaryKeyGuidValue;
                }
                // A single recipient type, taken from the template's type code, is used for all
                // recipients.
                templRequest.RecipientType = dynTemp.templatetypecode;

                // Regarding is optional. When it is null, RegardingId and RegardingType are left
                // unset on the request.
                if (Regarding != null)
                {
                    templRequest.RegardingId = Regarding.PrimaryKeyGuidValue;
                    templRequest.RegardingType = Regarding.SchemaName;
                }

                // The sender is given as a moniker on the "systemuser" entity, with the user's
                // systemuserid as its key.
                Moniker sender = new Moniker();
                sender.Id = user.systemuserid;
                sender.Name = "systemuser";

                templRequest.Sender = sender;

                templRequest.TemplateId = dynTemp.templateid;

                // The response is not read. Success is only that no exception was thrown.
                if (isAdmin)
                {
                    wrapper4.adminExecuteRaw(templRequest);
                }
                else
                {
                    wrapper4.userExecuteRaw(templRequest);
                }


            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 SendTemplate ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine("[V]CRMUtil4 SendTemplate END.", CRMTraceSwitch.Sw.Info); }
        }

        /// <summary>
        /// PromoteEmail (Query CRM3)
        /// </summary>
        public override Guid PromoteEmail(string To, string From, string bcc, string cc, string submittedBy, string subject, string importance, string body)
        {
            // Hands an inbound email to the server for promotion and returns the new email's id.
            // This method has no isAdmin parameter.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 PromoteEmail BEG To: {0}, From: {1}.", To, From), CRMTraceSwitch.Sw.Info); }
            Guid newEmailId = Guid.Empty;
            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                // Every header and body field is copied straight from the arguments, with no
                // checks or defaults applied.
                DeliverPromoteEmailRequest templRequest = new DeliverPromoteEmailRequest();
                templRequest.Subject = subject;
                templRequest.To = To;
                templRequest.From = From;
                templRequest.Bcc = bcc;
                templRequest.Cc = cc;
                templRequest.Importance = importance;
                templRequest.Body = body;
                // A fresh GUID string is used as the message id on each call. Two calls with
                // identical content are therefore still distinct messages.
                templRequest.MessageId = Guid.NewGuid().ToString();
                templRequest.SubmittedBy = submittedBy;
                templRequest.ReceivedOn = new CrmDateTime();
                // The received time is the local server time, in the invariant sortable format.
                templRequest.ReceivedOn.Value = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
                // Sends an empty attachment collection typed for activitymimeattachment instead of
                // leaving Attachments unset.
                templRequest.Attachments = new BusinessEntityCollection();
                templRequest.Attachments.EntityName = EntityName.activitymimeattachment.ToString();
                templRequest.Attachments.BusinessEntities = new activitymimeattachment[0];

                // Always uses the user execution path.
                DeliverPromoteEmailResponse templResponse = (DeliverPromoteEmailResponse)wrapper4.userExecuteRaw(templRequest);
                newEmailId = templResponse.EmailId;

            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 PromoteEmail ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 PromoteEmail END EmailId: '{0}'.", newEmailId), CRMTraceSwitch.Sw.Info); }
            return newEmailId;
        }

        /// <summary>
        /// Send Email (Activity CRM3)
        /// </summary>
        public override string SendEmail(ADNDynEmail mail, string TrackingToken, bool send, bool isAdmin)
        {
            // Sends or prepares an existing email activity, identified by mail.activityid. The
            // method returns the subject the server reports back.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SendEmail BEG activityid: {0}, TrackingToken: {1}, send: {2}, isAdmin: {3}.", mail.activityid, TrackingToken, send, isAdmin), CRMTraceSwitch.Sw.Info); }
            string newSubject = string.Empty;
            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                SendEmailRequest useRequest = new SendEmailRequest();
                useRequest.EmailId = mail.activityid;
                useRequest.TrackingToken = TrackingToken;
                // The send flag is passed through unchanged as IssueSend.
                useRequest.IssueSend = send;

                SendEmailResponse useResponse = null;
                if (isAdmin)
                {
                    useResponse = (SendEmailResponse)wrapper4.adminExecuteRaw(useRequest);
                }
                else
                {
                    useResponse = (SendEmailResponse)wrapper4.userExecuteRaw(useRequest);
                }
                // The returned value is the response's subject, not the subject held on the mail
                // object.
                newSubject = useResponse.Subject;

            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 SendEmail ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SendEmail END subject: '{0}'.", newSubject), CRMTraceSwitch.Sw.Info); }
            return newSubject;
        }

        /// <summary>
        /// Distribute Campaign Activity (Activity CRM3)
        /// </summary>
        public override Guid DistributeCampaignActivity(ADNDynCampaignActivity dynCampAct, ADNDynActivity dynAct, ADNDynTemplate dynTemp, bool propagate, bool listmemberOwner, bool sendmail, ADNDynSystemUser Owner, bool isAdmin)
        {
            // Distributes a campaign activity. The template activity is converted into a dynamic
            // entity, and the server's bulk operation id is returned.
            if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 DistributeCampaignActivity BEG activityid: {0}, dynCampAct: {1}, propagate: {2}, sendmail: {3}, isAdmin: {4}.", dynAct.activityid, dynCampAct.activityid, propagate, sendmail, isAdmin), CRMTraceSwitch.Sw.Info); }

            // Catch any service communication exceptions that Microsoft Dynamics CRM throws.
            try
            {
                DistributeCampaignActivityRequest templRequest = new DistributeCampaignActivityRequest();
                // wrapper4 converts the activity into the dynamic entity form the request needs.
                templRequest.Activity = wrapper4.ToDynamicEntityRaw(dynAct);
                templRequest.CampaignActivityId = dynCampAct.activityid;
                templRequest.Propagate = propagate;
                templRequest.SendEmail = sendmail;
                // The owner is given as a moniker on the "systemuser" entity, keyed by
                // Owner.systemuserid.
                Moniker newOwner = new Moniker();
                newOwner.Id = Owner.systemuserid;
                newOwner.Name = "systemuser";

                templRequest.Owner = newOwner;

                // The template is optional. Without one, TemplateId is left unset on the request.
                if (dynTemp != null)
                {
                    templRequest.TemplateId = dynTemp.templateid;
                }

                // When listmemberOwner is true, ownership goes to each list member's owner. When
                // it is false, ownership goes to the caller.
                templRequest.OwnershipOptions = listmemberOwner ? PropagationOwnershipOptions.ListMemberOwner : PropagationOwnershipOptions.Caller;

                DistributeCampaignActivityResponse templResponse = null;
                if (isAdmin)
                {
                    templResponse = (DistributeCampaignActivityResponse)wrapper4.adminExecuteRaw(templRequest);
                }
                else
                {
                    templResponse = (DistributeCampaignActivityResponse)wrapper4.userExecuteRaw(templRequest);
                }
                // The END trace and the return are inside the try block, so the method has no
                // statement after it.
                if (CRMTraceSwitch.Sw.TraceVerbose) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 DistributeCampaignActivity END BulkOperationId: {0}.", templResponse.BulkOperationId), CRMTraceSwitch.Sw.Info); }
                return templResponse.BulkOperationId;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 DistributeCampaignActivity ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Rethrow to allow the calling application to catch it.
                throw;
            }
        }



    }

}
