/*
 * Partial CRMUtil3 members for the v3 CRM service: they run FetchXml-based queries into
 * DataTables, drive template, tracking-token and e-mail requests, look up a user's WIP queue, and
 * have several operations that only log and throw. The query path is FetchXmlToQueryExpression,
 * then an optional prepend of a mandatory column, then one or two SetParameter calls that edit the
 * expression in place, then GenericDynQueryMultiple to build the table. Each request method builds
 * one service request and sends it through wrapper3, choosing adminExecuteRaw or userExecuteRaw
 * from isAdmin. Failures are traced and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZenreNo.CRMWrapper.CRM3Server;
using System.Globalization;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil3
        : CRMUtil
    {
        #region Methods
        /// <summary>
        /// Turns FetchXml into a query expression, makes sure mandatoryAttribute is among the
        /// returned columns, optionally binds one parameter, and returns the rows as a DataTable.
        /// entityName is passed by ref into FetchXmlToQueryExpression, so its value after the call
        /// is whatever that method leaves there.
        /// </summary>
        public override DataTable GetTableFromFetchXmlQuery(ResetWrapperHandler fn, string FetchXml, ref string entityName, 
            string mandatoryAttribute,
            string parameterName, string parameterVal, int parameterLevel, bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info);

            DataTable dt = null;
            
            // A null expression ends the method with a null result, not an exception, so callers
            // must check for null as well as for an empty table.
            InternalQueryExpression query = FetchXmlToQueryExpression(FetchXml, ref entityName, isAdmin);
            if (query == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]CRMUtil3 GetTableFromFetchXmlQuery  query null.", CRMQueryTraceSwitch.Sw.Info);
                return null;
            }

            // The mandatory column is only enforced when the column set is an explicit attribute
            // list; any other ColumnSet type is left untouched.
            if (query.ColumnSet is InternalColumnSet)
            {
                InternalColumnSet ics = (InternalColumnSet)query.ColumnSet;
                bool founded = false;
                // Comparison uses string.Equals, so it is ordinal and case-sensitive: "AccountId"
                // does not match "accountid", and the attribute would then be added a second time.
                for (int i = 0; i < ics.Attributes.Length; i++)
                    if (ics.Attributes[i].Equals(mandatoryAttribute))
                    {
                        founded = true;
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery found mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info);
                        break;
                    }

                if (!founded)
                {
                    // Builds a new array one longer and puts the mandatory attribute first.
                    // Example: ["name","city"] with mandatory "accountid" becomes
                    // ["accountid","name","city"].
                    string[] x = new string[ics.Attributes.Length + 1];
                    x[0] = mandatoryAttribute;
                    for (int i = 0; i < ics.Attributes.Length; i++)
                        x[i + 1] = ics.Attributes[i];
                    ics.Attributes = x;
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery added mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info);
                }
            }

            // Runs after the column fix-up and before the query is sent. It edits the criteria of
            // this same expression object and does nothing when parameterName is null or empty.
            SetParameter(query, parameterName, parameterVal, parameterLevel);

            // query.EntityName is used here rather than the ref entityName argument, so the table
            // is built for the entity named inside the expression.
            GenericDynQueryMultiple<DynEntity> dyn = new GenericDynQueryMultiple<DynEntity>(this.wrapper3, fn, query.EntityName);
            dt = dyn.retrieveDatatable(query);

            // The row count falls back to 0 in the trace when retrieveDatatable returns null, and
            // that null is what the method returns.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery END Count: {0}.", dt != null ? dt.Rows.Count : 0), CRMQueryTraceSwitch.Sw.Info);
            return dt;
        }

        /// <summary>
        /// Binds parameterVal to the condition on parameterName, searching in order: the direct
        /// conditions, then the conditions of each first-level filter; the first match has its
        /// Values replaced by a single-element array and the method stops. If nothing matches, a
        /// new condition is prepended to the direct conditions. Level 0 targets the main criteria;
        /// any other level targets only the first link entity's LinkCriteria.
        /// </summary>
        public override void SetParameter(InternalQueryExpression qe, string parameterName, string parameterVal, int parameterLevel)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter parameterName: '{0}', parameterVal: '{1}', parameterLevel: '{2}'.", parameterName, parameterVal, parameterLevel), CRMQueryTraceSwitch.Sw.Info);

            // An empty or null name means "no parameter", which is how GetTableFromFetchXmlQuery2
            // can skip its second binding.
            if (string.IsNullOrEmpty(parameterName))
                return;
            
            InternalConditionExpression[] conds = null;
            // Any non-zero level, for example 1 or 5, selects LinkEntities[0]; there is no deeper
            // navigation by level.
            if (parameterLevel == 0)
                conds = qe.Criteria.Conditions;
            else
                conds = qe.LinkEntities[0].LinkCriteria.Conditions;

            InternalConditionExpression ce = null;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter conds.Length: {0}.", conds.Length), CRMQueryTraceSwitch.Sw.Info);

            for (int i = 0; i < conds.Length; i++)
            {
                ce = conds[i];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter ce.AttributeName: {0}, parameterName: {1}.", ce.AttributeName, parameterName), CRMQueryTraceSwitch.Sw.Info);

                // Case-sensitive match on the attribute name. Only the first matching condition is
                // updated, so a second condition on the same attribute keeps its old values.
                if (ce.AttributeName.Equals(parameterName))
                {
                    // Any previous values on the condition, including several for an "in" style
                    // condition, are replaced by this one value.
                    ce.Values = new string[]{ parameterVal };
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter cond found parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info);
                    return;
                }
            }

            InternalFilterExpression[] filters = null;
            if (parameterLevel == 0)
                filters = qe.Criteria.Filters;
            else
                filters = qe.LinkEntities[0].LinkCriteria.Filters;

            InternalFilterExpression f = null;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter filters.Length: {0}.", filters.Length), CRMQueryTraceSwitch.Sw.Info);

            // Only the Conditions of each filter are scanned; filters nested inside these filters
            // are not searched, so a condition deeper than one filter level ends up duplicated by
            // the append step below.
            for (int i = 0; i < filters.Length; i++)
            {
                f = filters[i];
                conds = f.Conditions;
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter filters: {0}, conds.Length: {1}.", i, conds.Length), CRMQueryTraceSwitch.Sw.Info);

                for (int j = 0; j < conds.Length; j++)
                {
                    ce = conds[j];
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter ce.AttributeName: {0}, parameterName: {1}.", ce.AttributeName, parameterName), CRMQueryTraceSwitch.Sw.Info);

                    if (ce.AttributeName.Equals(parameterName))
                    {
                        ce.Values = new string[] { parameterVal };
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter cond found parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info);
                        return;
                    }
                }
            }

            // Re-reads the direct conditions because conds was overwritten with a filter's
            // conditions in the loop above.
            if (parameterLevel == 0)
                conds = qe.Criteria.Conditions;
            else
                conds = qe.LinkEntities[0].LinkCriteria.Conditions;

            // Prepends the new condition. Example: existing conditions [a, b] and a missing name
            // "c" give [c, a, b], with c carrying the single value parameterVal.
            InternalConditionExpression[] lstC = new InternalConditionExpression[conds.Length+1];
            ce = new InternalConditionExpression();
            ce.AttributeName = parameterName;
            ce.Values = new string[]{ parameterVal };
            lstC[0] = ce;
            for(int i = 0;i<conds.Length;i++)
                lstC[i + 1] = conds[i];

            // The new array must be written back to the same level it was read from; otherwise the
            // added condition is lost because arrays are not resized in place.
            if (parameterLevel == 0)
                qe.Criteria.Conditions = lstC;
            else
                qe.LinkEntities[0].LinkCriteria.Conditions = lstC;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SetParameter cond added parameterName: {0}, parameterVal: {1}.", parameterName, parameterVal), CRMQueryTraceSwitch.Sw.Info);

        }

        /// <summary>
        /// Same flow as GetTableFromFetchXmlQuery but binds two parameters, each at its own level,
        /// before the query is sent.
        /// </summary>
        public override DataTable GetTableFromFetchXmlQuery2(ResetWrapperHandler fn, string FetchXml, ref string entityName,
            string mandatoryAttribute,
            string parameterName, string parameterVal, int parameterLevel,
            string parameterName2, string parameterVal2, int parameterLevel2,
            bool isAdmin)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery2 BEG FetchXml: {0}.", FetchXml), CRMQueryTraceSwitch.Sw.Info);

            DataTable dt = null;

            InternalQueryExpression query = FetchXmlToQueryExpression(FetchXml, ref entityName, isAdmin);
            if (query == null)
            {
                if (CRMQueryTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]CRMUtil3 GetTableFromFetchXmlQuery2 query null.", CRMQueryTraceSwitch.Sw.Info);
                return null;
            }

            if (query.ColumnSet is InternalColumnSet)
            {
                InternalColumnSet ics = (InternalColumnSet)query.ColumnSet;
                bool founded = false;
                for (int i = 0; i < ics.Attributes.Length; i++)
                    if (ics.Attributes[i].Equals(mandatoryAttribute))
                    {
                        founded = true;
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery2 found mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info);
                        break;
                    }

                if (!founded)
                {
                    string[] x = new string[ics.Attributes.Length + 1];
                    x[0] = mandatoryAttribute;
                    for (int i = 0; i < ics.Attributes.Length; i++)
                        x[i + 1] = ics.Attributes[i];
                    ics.Attributes = x;
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery2 added mandatoryAttribute: {0}.", mandatoryAttribute), CRMQueryTraceSwitch.Sw.Info);
                }
            }

            // Order matters: if both names are equal at the same level, the first call adds or
            // updates the condition and the second finds it and overwrites its value, so
            // parameterVal2 wins.
            SetParameter(query, parameterName, parameterVal, parameterLevel);
            // An empty parameterName2 makes this call return immediately, so a single binding is
            // possible through this method too.
            SetParameter(query, parameterName2, parameterVal2, parameterLevel2);

            GenericDynQueryMultiple<DynEntity> dyn = new GenericDynQueryMultiple<DynEntity>(this.wrapper3, fn, query.EntityName);
            dt = dyn.retrieveDatatable(query);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTableFromFetchXmlQuery2 END Count: {0}.", dt != null ? dt.Rows.Count : 0), CRMQueryTraceSwitch.Sw.Info);
            return dt;
        }

        /// <summary>
        /// Retrieves a tracking token for an e-mail with the given subject.
        /// </summary>
        /// <param name="subject">Used as specified.</param>
        /// <param name="isAdmin">isAdmin</param>
        /// <returns>The new tracking token for the email.</returns>
        public override string GetTrackingToken(string subject, bool isAdmin)
        {
            // Asks the service for an e-mail tracking token for the subject, under the admin or
            // user context chosen by isAdmin.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTrackingToken BEG subject: {0}.", subject), CRMTraceSwitch.Sw.Info);

            // The empty-string start value is never returned on failure, because every exception
            // is rethrown; on success the method returns the token from the response.
            string newToken = String.Empty;
            try
            {
                GetTrackingTokenEmailRequest req = new GetTrackingTokenEmailRequest();
                req.Subject = subject;

                GetTrackingTokenEmailResponse res = null;

                if (isAdmin)
                    res = (GetTrackingTokenEmailResponse)this.wrapper3.adminExecuteRaw(req);
                else
                    res = (GetTrackingTokenEmailResponse)this.wrapper3.userExecuteRaw(req);

                // The cast assumes the execute call returns a GetTrackingTokenEmailResponse; a
                // different response type raises InvalidCastException, which is traced and
                // rethrown.
                newToken = res.TrackingToken;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 GetTrackingToken ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetTrackingToken END newToken: '{0}'.", newToken), CRMTraceSwitch.Sw.Info);
            return newToken;
        }

        /// <summary>
        /// Asks the service to fill a template for one record and wraps the first returned entity
        /// as an ADNDynEmail bound to wrapper3. The BEG trace reads dynTemp and dyn before the try
        /// block, so it runs outside the error trace.
        /// </summary>
        public override ADNDynEmail InstantiateTemplate(ADNDynTemplate dynTemp, DynEntity dyn, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 InstantiateTemplate BEG templateid: {0}, SchemaName: {1}.", dynTemp.templateid, dyn.SchemaName), CRMTraceSwitch.Sw.Info);

            ADNDynEmail mail = null;
            try
            {
                InstantiateTemplateRequest req = new InstantiateTemplateRequest();
                req.TemplateId = dynTemp.templateid;
                // The target record is identified by its primary key and schema name, both taken
                // from the DynEntity.
                req.ObjectId = dyn.PrimaryKeyGuidValue;
                req.ObjectType = dyn.SchemaName;
                // Dynamic entities are requested so the result can be wrapped in
                // InternalDynamicEntity below.
                req.ReturnDynamicEntities = true;
                InstantiateTemplateResponse res = null;

                if (isAdmin)
                    res = (InstantiateTemplateResponse)this.wrapper3.adminExecuteRaw(req);
                else
                    res = (InstantiateTemplateResponse)this.wrapper3.userExecuteRaw(req);

                // Only BusinessEntities[0] is used; any further instantiated entities are ignored,
                // and an empty collection makes the index fail inside the try, so it is traced and
                // rethrown.
                mail = new ADNDynEmail(this.wrapper3, 
                    new InternalDynamicEntity(res.BusinessEntityCollection.BusinessEntities[0]));
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 InstantiateTemplate ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 InstantiateTemplate END EmailId: '{0}'.", mail.activityid), CRMTraceSwitch.Sw.Info);
            return mail;
        }

        /// <summary>
        /// Sends a template to the selected recipients.
        /// </summary>
        /// <param name="dynTemp"></param>
        /// <param name="dynLst">TO BE RECIPIENTS.</param>
        /// <param name="Regarding">REGARDING</param>
        /// <param name="user">sender</param>
        /// <param name="isAdmin"></param>
        public override void SendTemplate(ADNDynTemplate dynTemp, List<DynEntity> dynLst, DynEntity Regarding, ADNDynSystemUser user, bool isAdmin)
        {
            // Sends a template to each entity in dynLst as recipient, optionally tied to a
            // regarding record, with the given system user as sender. The service response is not
            // read.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SendTemplate BEG templateid: {0}, SchemaName: {1}.", dynTemp.templateid, dynTemp.templatetypecode), CRMTraceSwitch.Sw.Info);

            try
            {
                SendTemplateRequest req = new SendTemplateRequest();
                // RecipientIds keeps the order of dynLst; an empty list sends an empty recipient
                // array to the service.
                req.RecipientIds = new Guid[dynLst.Count];
                int i = 0;
                foreach (DynEntity ce in dynLst)
                    req.RecipientIds[i++] = ce.PrimaryKeyGuidValue;
                // RecipientType comes from the template's templatetypecode, so every recipient in
                // dynLst is assumed to be of that one entity type.
                req.RecipientType = dynTemp.templatetypecode;
                // Without a regarding record, RegardingId and RegardingType stay unset on the
                // request.
                if (Regarding != null)
                {
                    req.RegardingId = Regarding.PrimaryKeyGuidValue;
                    req.RegardingType = Regarding.SchemaName;
                }
                // The sender is a Moniker whose Name is the entity name "systemuser" and whose Id
                // is the user's systemuserid.
                req.Sender = new Moniker();
                req.Sender.Id = user.systemuserid;
                req.Sender.Name = "systemuser";
                req.TemplateId = dynTemp.templateid;
                if (isAdmin)
                    this.wrapper3.adminExecuteRaw(req);
                else
                    this.wrapper3.userExecuteRaw(req);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 SendTemplate ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMUtil3 SendTemplate END.", CRMTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Delivers and promotes an incoming-style e-mail from raw address strings and returns the
        /// id of the e-mail record created by the service. Unlike the other request methods it has
        /// no isAdmin flag and always runs under the user context.
        /// </summary>
        public override Guid PromoteEmail(string To, string From, string bcc, string cc, string submittedBy,
            string subject, string importance, string body)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PromoteEmail BEG To: {0}, From: {1}.", To, From), CRMTraceSwitch.Sw.Info);

            Guid emailId = Guid.Empty;
            try
            {
                DeliverPromoteEmailRequest req = new DeliverPromoteEmailRequest();
                req.Subject = subject;
                req.To = To;
                req.From = From;
                req.Bcc = bcc;
                req.Cc = cc;
                req.Importance = importance;
                req.Body = body;
                // A fresh Guid string is used as MessageId on every call, so two calls with
                // identical content are not treated as the same message by id.
                req.MessageId = Guid.NewGuid().ToString();
                req.SubmittedBy = submittedBy;
                // An empty attachment collection is still sent, typed as activitymimeattachment,
                // so the request always carries an attachments collection.
                req.Attachments = new BusinessEntityCollection();
                req.Attachments.EntityName = EntityName.activitymimeattachment.ToString();
                req.Attachments.BusinessEntities = new activitymimeattachment[0];

                DeliverPromoteEmailResponse res = 
                    (DeliverPromoteEmailResponse)this.wrapper3.userExecuteRaw(req);

                // The returned id is Guid.Empty only if the service reports it; failures never
                // reach here because they are rethrown.
                emailId = res.EmailId;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PromoteEmail ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PromoteEmail END EmailId: '{0}'.", emailId), CRMTraceSwitch.Sw.Info);
            return emailId;
        }

            /// <summary>
        /// Send an e-mail message
        /// </summary>
        /// <param name="mail">TELVELORDynEmail def</param>
        /// <param name="TrackingToken"></param>
        /// <param name="send">issue send email</param>
        /// <param name="isAdmin">impersonate SYSTEM user</param>
        /// <returns>The email subject</returns>
        public override string SendEmail(ADNDynEmail mail, string TrackingToken, bool send, bool isAdmin)
        {
            // Asks the service to send the existing e-mail activity identified by mail.activityid,
            // with an optional tracking token, and returns the subject the service reports. The
            // send flag is passed as IssueSend on the request.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SendEmail BEG activityid: {0}, TrackingToken: {1}, send: {2}, isAdmin: {3}.", mail.activityid, TrackingToken, send, isAdmin), CRMTraceSwitch.Sw.Info);
            string subject = string.Empty;
            try
            {
                SendEmailRequest srRequest = new SendEmailRequest();
                srRequest.EmailId = mail.activityid;
                srRequest.TrackingToken = TrackingToken;
                srRequest.IssueSend = send;
                
                SendEmailResponse res = null;

                if (isAdmin)
                    res = (SendEmailResponse)this.wrapper3.adminExecuteRaw(srRequest);
                else
                    res = (SendEmailResponse)this.wrapper3.userExecuteRaw(srRequest);

                // The returned subject is read from the response, not from mail, so it reflects
                // what the service reports after handling the tracking token.
                subject = res.Subject;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 SendEmail ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 SendEmail END subject: '{0}'.", subject), CRMTraceSwitch.Sw.Info);
            return subject;
        }
        #endregion

        #region CRM v3 Not Implemented
        /// <summary>
        /// Logs the inputs when verbose tracing is on, then traces NotImpV3 as an error and throws
        /// a plain Exception with that message. The verbose trace reads dynAct and dynCampAct, so
        /// null arguments fail there first.
        /// </summary>
        public override Guid DistributeCampaignActivity(ADNDynCampaignActivity dynCampAct, ADNDynActivity dynAct, ADNDynTemplate dynTemp, bool propagate, bool listmemberOwner,
            bool sendmail, ADNDynSystemUser Owner, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 DistributeCampaignActivity BEG activityid: {0}, dynCampAct: {1}, propagate: {2}, sendmail: {3}, isAdmin: {4}.", 
                    dynAct.activityid, dynCampAct.activityid, propagate, sendmail, isAdmin), CRMTraceSwitch.Sw.Info);
            // DistributeCampaignActivity Not implemented
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(NotImpV3);
        }

        /// <summary>
        /// Traces its arguments and then throws an Exception carrying NotImpV3; no members are
        /// retrieved and fn is not used.
        /// </summary>
        public override SortedList<string, T> RetrieveMembersBulkOperation<T>(Guid BulkOperationId, TELVELORDynBulkoperation.BulkOperationSource bulkOperationSource,
            TELVELORDynBulkoperation.EntitySource entitySrc, ResetWrapperHandler fn, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 RetrieveMembersBulkOperation<T> BEG BulkOperationId: {0}, bulkOperationSource: {1}, entitySource: {2}, isAdmin: {3}.", 
                    BulkOperationId, bulkOperationSource, entitySrc, isAdmin), CRMTraceSwitch.Sw.Info);
            // RetrieveMembersBulkOperation<T> Not implemented
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(NotImpV3);
        }

        /// <summary>
        /// FetchXml overload: always throws an Exception with NotImpV3 after tracing, so no job id
        /// is produced.
        /// </summary>
        public override Guid BulkDelete(string JobName, string fetchxml, bool sendmail, Guid[] ToRecipients, Guid[] CCRecipients, string RecurrencePattern,
            DateTime StartDateTime, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMUtil3 BulkDelete Not implemented", CRMTraceSwitch.Sw.Info);
            // BulkDelete Not implemented
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(NotImpV3);
        }

        /// <summary>
        /// Query-expression overload of BulkDelete with the same behavior: trace, then throw
        /// NotImpV3.
        /// </summary>
        public override Guid BulkDelete(string JobName, InternalQueryBase expression, bool sendmail, Guid[] ToRecipients, Guid[] CCRecipients, string RecurrencePattern,
            DateTime StartDateTime, bool isAdmin)
        {
            // BulkDelete Not implemented
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMUtil3 BulkDelete Not implemented", CRMTraceSwitch.Sw.Info);
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(NotImpV3);
        }

        /// <summary>
        /// Always throws NotImpV3, so no polling takes place and pollingTimeSec is not read.
        /// </summary>
        public override bool WaitBulkDelete(Guid JobId, int pollingTimeSec, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMUtil3 WaitBulkDelete Not implemented", CRMTraceSwitch.Sw.Info);
            if (CRMQueryTraceSwitch.Sw.TraceError)
                Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
            throw new Exception(NotImpV3);
        }

        /// <summary>
        /// Retrieves the WIP queue of the systemuser.
        /// </summary>
        /// <param name="systmuserid">The systemuser</param>
        /// <returns>The wip queue.</returns>
        public override ADNDynQueue GetWipQueue(Guid systmuserid)
        {
            // Finds the queue whose primaryuserid is the given user and whose queuetypecode is 3,
            // and wraps the first match as an ADNDynQueue. The lookup always runs under the admin
            // context, whatever the caller's own rights.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetWipQueue BEG systmuserid: {0}", systmuserid), CRMTraceSwitch.Sw.Info);
            ADNDynQueue dyn = null;
            try
            {
                // QueryByAttribute pairs Attributes and Values by position, so both arrays must
                // keep the same order and length; the match is an equality test on each pair.
                QueryByAttribute qba = new QueryByAttribute();
                qba.ColumnSet = new AllColumns();
                qba.EntityName = "queue";
                qba.Attributes = new string[] { "primaryuserid", "queuetypecode" };
                // Both values are sent as strings: the user id through Guid.ToString and the queue
                // type as the literal "3".
                qba.Values = new string[] { systmuserid.ToString(), "3" };
                RetrieveMultipleRequest req = new RetrieveMultipleRequest();
                req.Query = qba;
                req.ReturnDynamicEntities = true;
                // Dynamic entities are requested so the first result can be wrapped through
                // InternalDynamicEntity.
                RetrieveMultipleResponse res = (RetrieveMultipleResponse)this.wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection ent = res.BusinessEntityCollection;
                // Only the first matching queue is used; if none matches, indexing
                // BusinessEntities fails inside the try and the exception is traced and rethrown.
                dyn = new ADNDynQueue(this.wrapper3, new InternalDynamicEntity(ent.BusinessEntities[0]));
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 GetWipQueue ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            // The END trace reads dyn.queueid, and dyn is always set at this point because any
            // failure above was rethrown.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 GetWipQueue END wipQ: {0}", dyn.queueid), CRMTraceSwitch.Sw.Info);
            return dyn;
        }
        #endregion
    }
}
