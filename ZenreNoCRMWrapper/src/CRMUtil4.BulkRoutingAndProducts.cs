/*
 * Wraps CRM 4 server requests for bulk-operation members, bulk delete jobs, routing to queues,
 * product kits, product substitutes and sales-literature links. Each method copies ids and options
 * from the wrapper objects into a CRM4Server request, sends it through wrapper4 on the admin or
 * user execute path chosen by isAdmin, and casts the reply to the matching response type. Every
 * failure is traced at error level and rethrown with its stack intact, so callers see the server's
 * exception. Both BulkDelete overloads end in BulkDeleteRaw, whose job id can be passed to
 * WaitBulkDelete for polling. Route and RouteIncident first call GetWipQueue to find the owner's
 * source queue, and that lookup always uses the admin path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Security;
using System.Globalization;
using static ZenreNo.CRMWrapper.TELVELORDynBulkoperation;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
    {
        /// <summary>
        /// Returns the members of a bulk operation as wrapper objects of type T, keyed and ordered
        /// by each member's primary field string. Members whose key is already in the list are
        /// dropped, so only the first member with a given key is kept: members with primary values
        /// "B", "A", "A" give the two entries "A" (the first A) and "B". When the server returns no
        /// entities, the result is an empty list, not null.
        /// </summary>
        public override SortedList<string, T> RetrieveMembersBulkOperation<T>(Guid BulkOperationId,
            BulkOperationSource bulkOperationSource,
            EntitySource entitySrc,
            ResetWrapperHandler fn,
            bool isAdmin)
        {
            // Only the verbose trace switch guards this message, so with tracing off the method
            // does no string formatting here.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RetrieveMembersBulkOperation<T> BEG BulkOperationId: {0}, isCampaignActivity: {1}, entitySource: {2}, isAdmin: {3}.",
                    BulkOperationId,
                    bulkOperationSource,
                    entitySrc,
                    isAdmin),
                    CRMTraceSwitch.Sw.Info);
            }

            try
            {
                CRM4Server.RetrieveMembersBulkOperationRequest rqst = new CRM4Server.RetrieveMembersBulkOperationRequest();

                rqst.BulkOperationId = BulkOperationId;
                // Both enum casts convert by underlying numeric value, so the wrapper's
                // BulkOperationSource and EntitySource values must match the server's enums number
                // for number.
                rqst.BulkOperationSource = (CRM4Server.BulkOperationSource)bulkOperationSource;
                rqst.EntitySource = (CRM4Server.EntitySource)entitySrc;

                // Members must come back as dynamic entities, because the loop below casts each
                // one to CRM4Server.DynamicEntity. Typed entities would fail that cast.
                rqst.ReturnDynamicEntities = true;
                CRM4Server.RetrieveMembersBulkOperationResponse rsp = null;
                // isAdmin only selects which of wrapper4's execute paths sends the request. The
                // request itself is the same either way.
                if (isAdmin)
                {
                    rsp =
                        (CRM4Server.RetrieveMembersBulkOperationResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp =
                        (CRM4Server.RetrieveMembersBulkOperationResponse)this.wrapper4.userExecuteRaw(rqst);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RetrieveMembersBulkOperation<T> END Length: {0}.",
                        rsp.BusinessEntityCollection.BusinessEntities == null ? 0 : rsp.BusinessEntityCollection.BusinessEntities.Length),
                        CRMTraceSwitch.Sw.Info);
                }
                // SortedList keeps its keys in ordinal-independent default string order and
                // rejects duplicate keys on Add, which is why the ContainsKey check below comes
                // before Add.
                SortedList<string, T> dynEntities = new SortedList<string, T>();
                CRM4Server.BusinessEntityCollection coll = rsp.BusinessEntityCollection;
                // The null test sits in the loop condition, so a reply with a null
                // BusinessEntities array skips the loop and returns an empty list.
                for (int i = 0; coll.BusinessEntities != null && i < coll.BusinessEntities.Length; i++)
                {
                    CRM4Server.DynamicEntity dyn = (CRM4Server.DynamicEntity)coll.BusinessEntities[i];
                    // new T() needs a parameterless constructor. Each member gets a fresh
                    // instance, so no state is shared between entries.
                    T t = new T();
                    // InitTemplate loads the member's data into the new object. The key is read
                    // only after this call, so it reflects this member and not an empty template.
                    t.InitTemplate(fn, new InternalDynamicEntity(dyn), null, null);
                    string key = t.PrimaryFieldStringValue;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RetrieveMembersBulkOperation adding: {0}", key),
                            CRMTraceSwitch.Sw.Info);
                    }
                    // A repeated key is skipped without any trace or error. The verbose "adding"
                    // line above is still written for it, so the trace can list more keys than the
                    // result holds.
                    if (!dynEntities.ContainsKey(key))
                    {
                        dynEntities.Add(key, t);
                    }
                }
                return dynEntities;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RetrieveMembersBulkOperation ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                // A bare throw rethrows the original exception with its stack trace unchanged
                // after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Passes the query on to BulkDeleteRaw. The explicit cast must succeed at runtime;
        /// otherwise it throws before any request is built, and that exception is not traced here.
        /// </summary>
        public override Guid BulkDelete(string JobName, InternalQueryBase expression, bool sendmail, Guid[] ToRecipients, Guid[] CCRecipients, string RecurrencePattern, DateTime StartDateTime, bool isAdmin)
        {
            return this.BulkDeleteRaw(JobName, (CRM4Server.QueryBase)expression, sendmail, ToRecipients, CCRecipients, RecurrencePattern, StartDateTime, isAdmin);
        }

        /// <summary>
        /// Builds the delete query from fetch XML, then shares the same request path as the query
        /// overload. A conversion failure in FetchXmlToQueryExpressionRaw escapes before
        /// BulkDeleteRaw runs.
        /// </summary>
        public override Guid BulkDelete(string JobName, string fetchxml, bool sendmail, Guid[] ToRecipients, Guid[] CCRecipients, string RecurrencePattern, DateTime StartDateTime, bool isAdmin)
        {
            CRM4Server.QueryBase expression = FetchXmlToQueryExpressionRaw(fetchxml, true);

            return this.BulkDeleteRaw(JobName, expression, sendmail, ToRecipients, CCRecipients, RecurrencePattern, StartDateTime, isAdmin);
        }

        /// <summary>
        /// Starts a server-side bulk delete job and returns its job id. The job runs
        /// asynchronously, so a returned id means only that the job was accepted. WaitBulkDelete
        /// can poll for completion. id only leaves the method through the success path, because the
        /// catch always rethrows.
        /// </summary>
        public Guid BulkDeleteRaw(string JobName, CRM4Server.QueryBase expression, bool sendmail, Guid[] ToRecipients, Guid[] CCRecipients, string RecurrencePattern, DateTime StartDateTime, bool isAdmin)
        {
            Guid id = Guid.Empty;

            try
            {
                CRM4Server.BulkDeleteRequest rqst = new CRM4Server.BulkDeleteRequest();

                rqst.JobName = JobName;
                // The request takes an array of queries. This method always sends exactly one.
                rqst.QuerySet = new CRM4Server.QueryBase[] { expression };
                // When sendmail is false, the caller's recipient arrays are ignored and replaced
                // with empty arrays, and notification is switched off. When it is true, the arrays
                // are passed as given, including null.
                if (!sendmail)
                {
                    rqst.ToRecipients = new Guid[0] { };
                    rqst.CCRecipients = new Guid[0] { };
                    rqst.SendEmailNotification = false;
                }
                else
                {
                    rqst.ToRecipients = ToRecipients;
                    rqst.CCRecipients = CCRecipients;
                    rqst.SendEmailNotification = true;
                }
                // RecurrencePattern goes through unchanged. Its format is whatever the server
                // accepts for bulk delete recurrence.
                rqst.RecurrencePattern = RecurrencePattern;
                // The start time must be wrapped in a CrmDateTime. Its Value is the string
                // produced by CRMUtil.CreateDateTimeFromUser from the caller's DateTime.
                rqst.StartDateTime = new CRM4Server.CrmDateTime();
                rqst.StartDateTime.Value = CRMUtil.CreateDateTimeFromUser(StartDateTime);

                CRM4Server.BulkDeleteResponse rsp = null;
                if (isAdmin)
                {
                    rsp =
                        (CRM4Server.BulkDeleteResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp =
                        (CRM4Server.BulkDeleteResponse)this.wrapper4.userExecuteRaw(rqst);

                }
                // JobId identifies the asynchronous operation. WaitBulkDelete later matches it
                // against the asyncoperationid attribute of bulkdeleteoperation records.
                id = rsp.JobId;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RetrieveMembersBulkOperation ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return id;
        }

        /// <summary>
        /// Polls once per second for the bulk delete record linked to JobId. It returns true only
        /// if a fetched record has state Completed, and false if time runs out or no record was
        /// ever found.
        /// </summary>
        public override bool WaitBulkDelete(Guid JobId, int pollingTimeSec, bool isAdmin)
        {
            try
            {
                // Create query
                CRM4Server.QueryByAttribute query = new CRM4Server.QueryByAttribute();
                query.ColumnSet = new CRM4Server.AllColumns();
                query.EntityName = "bulkdeleteoperation";
                // The single attribute and the single value pair up by index, so the record is
                // matched by asyncoperationid equal to JobId.
                query.Attributes = new string[] { "asyncoperationid" };
                query.Values = new Object[1];
                query.Values[0] = JobId;

                // This first query runs before any wait, so a job that is already complete is
                // detected without sleeping.
                CRM4Server.BusinessEntityCollection ret = this.wrapper4.RetrieveMultipleRaw(query, isAdmin);

                CRM4Server.bulkdeleteoperation del = null;
                // pollingTimeSec counts loop passes, and each unfinished pass sleeps about one
                // second, so it roughly bounds the wait in seconds plus query time. With 0 or a
                // negative value the loop never runs, del stays null and the method returns false.
                for (int ix = pollingTimeSec; ix > 0; ix--)
                {
                    // An empty result can mean the bulk delete record does not exist yet. That
                    // case keeps polling instead of failing.
                    if (ret.BusinessEntities.Length > 0)
                    {
                        // Only the first matching record is examined.
                        del = (CRM4Server.bulkdeleteoperation)ret.BusinessEntities[0];
                        if (del.statecode.Value !=
                            CRM4Server.BulkDeleteOperationState.Completed)
                        {
                            // After each one-second pause the same query is reissued, so each
                            // later pass sees fresh state.
                            System.Threading.Thread.Sleep(1000);
                            ret = this.wrapper4.RetrieveMultipleRaw(query, isAdmin);
                        }
                        else
                        {
                            // Forcing ix to 0 makes the loop condition fail after this pass, which
                            // ends polling as soon as completion is seen.
                            ix = 0; // end the for loop
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                        ret = this.wrapper4.RetrieveMultipleRaw(query, isAdmin);
                    }
                }

                // The null check covers the case where no record was ever returned. Any state
                // other than Completed, including a stop for another reason, gives false.
                return del != null && del.statecode.Value == CRM4Server.BulkDeleteOperationState.Completed;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RetrieveMembersBulkOperation ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Finds the queue whose primary user is the given system user and whose queue type code is
        /// 3, and wraps it as an ADNDynQueue. The lookup always goes through the admin path,
        /// whatever rights the caller has.
        /// </summary>
        public override ADNDynQueue GetWipQueue(Guid systmuserid)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetWipQueue BEG systmuserid: {0}", systmuserid),
                    CRMTraceSwitch.Sw.Info);
            }
            ADNDynQueue queue = null;
            try
            {
                // Create query
                CRM4Server.QueryByAttribute query = new CRM4Server.QueryByAttribute();
                query.ColumnSet = new CRM4Server.AllColumns();
                query.EntityName = "queue";
                // Both attributes must match. The values array below lines up with this list by
                // position.
                query.Attributes = new string[] { "primaryuserid", "queuetypecode" };
                // Values are sent as strings. Guid.ToString() uses the default hyphenated form.
                query.Values = new string[] { systmuserid.ToString(), "3" /*queuetypewip*/};
                CRM4Server.RetrieveMultipleRequest rqst = new CRM4Server.RetrieveMultipleRequest();
                rqst.Query = query;

                // Dynamic entities are requested because the result is wrapped in
                // InternalDynamicEntity below.
                rqst.ReturnDynamicEntities = true;
                CRM4Server.RetrieveMultipleResponse rsp = (CRM4Server.RetrieveMultipleResponse)this.wrapper4.adminExecuteRaw(rqst);

                CRM4Server.BusinessEntityCollection coll = rsp.BusinessEntityCollection;

                // Only the first matching queue is used. With no match, indexing element 0 throws
                // inside the try, and that exception is traced and rethrown.
                queue = new ADNDynQueue(
                    this.wrapper4,
                    new InternalDynamicEntity(coll.BusinessEntities[0]));
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 GetWipQueue ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // queue is non-null here, because any failure above has already rethrown.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetWipQueue END wipQ: {0}", queue.queueid),
                    CRMTraceSwitch.Sw.Info);
            }
            return queue;
        }

        /// <summary>
        /// Routes an activity to the queue dynQ, using the activity owner's queue from GetWipQueue
        /// as the source queue. The activity's SchemaName chooses the typed queued target the
        /// server expects, and all branches carry the same activityid.
        /// </summary>
        public override void Route(ADNDynActivity dynCase, ADNDynQueue dynQ, RouteType type, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 Route BEG activity: {0}, queue: {1}, type: {2}, isAdmin: {3}.",
                    dynCase.subject, dynQ.name, type, isAdmin),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.RouteRequest rqst = new CRM4Server.RouteRequest();

                // EndpointId is the destination queue. RouteType is converted by numeric value, so
                // the wrapper enum must match the server's.
                rqst.EndpointId = dynQ.queueid;
                rqst.RouteType = (CRM4Server.RouteType)type;

                // Only the listed schema names set a target. Any other SchemaName leaves
                // rqst.Target unassigned when the request is sent.
                switch (dynCase.SchemaName)
                {
                    case "task":
                        CRM4Server.TargetQueuedTask task = new CRM4Server.TargetQueuedTask();
                        task.EntityId = dynCase.activityid;
                        rqst.Target = task; break;
                    case "campaignactivity":
                        CRM4Server.TargetQueuedCampaignActivity campactivity = new CRM4Server.TargetQueuedCampaignActivity();
                        campactivity.EntityId = dynCase.activityid;
                        rqst.Target = campactivity; break;
                    case "email":
                        CRM4Server.TargetQueuedEmail email = new CRM4Server.TargetQueuedEmail();
                        email.EntityId = dynCase.activityid;
                        rqst.Target = email; break;
                    case "campaignresponse":
                        CRM4Server.TargetQueuedCampaignResponse campresponse = new CRM4Server.TargetQueuedCampaignResponse();
                        campresponse.EntityId = dynCase.activityid;
                        rqst.Target = campresponse; break;
                    case "appointment":
                        CRM4Server.TargetQueuedAppointment app = new CRM4Server.TargetQueuedAppointment();
                        app.EntityId = dynCase.activityid;
                        rqst.Target = app; break;
                    case "fax":
                        CRM4Server.TargetQueuedFax fax = new CRM4Server.TargetQueuedFax();
                        fax.EntityId = dynCase.activityid;
                        rqst.Target = fax; break;
                    case "letter":
                        CRM4Server.TargetQueuedLetter letter = new CRM4Server.TargetQueuedLetter();
                        letter.EntityId = dynCase.activityid;
                        rqst.Target = letter; break;
                    case "phonecall":
                        CRM4Server.TargetQueuedPhoneCall phone = new CRM4Server.TargetQueuedPhoneCall();
                        phone.EntityId = dynCase.activityid;
                        rqst.Target = phone; break;
                    case "serviceappointment":
                        CRM4Server.TargetQueuedServiceAppointment serviceapp = new CRM4Server.TargetQueuedServiceAppointment();
                        serviceapp.EntityId = dynCase.activityid;
                        rqst.Target = serviceapp; break;

                }

                // Runs after the target is built and on the admin path even when isAdmin is false.
                // If the owner has no matching queue, the failure is traced in GetWipQueue and
                // again in this method's catch before being rethrown.
                ADNDynQueue wipqueue = GetWipQueue(dynCase.ownerid);
                rqst.SourceQueueId = wipqueue.queueid;

                // The response is only cast to check its type. No field of it is read.
                CRM4Server.RouteResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.RouteResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.RouteResponse)wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 Route ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Routes an incident to dynQ in the same way Route handles activities. The target is
        /// always a queued incident, and the source queue is the owner's queue from GetWipQueue.
        /// </summary>
        public override void RouteIncident(TELVELORDynIncident dynCase, ADNDynQueue dynQ, RouteType type, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RouteIncident BEG incident: {0}, queue: {1}, type: {2}, isAdmin: {3}.",
                    dynCase.incidentid, dynQ.name, type, isAdmin),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.RouteRequest rqst = new CRM4Server.RouteRequest();

                rqst.EndpointId = dynQ.queueid;
                rqst.RouteType = (CRM4Server.RouteType)type;
                CRM4Server.TargetQueuedIncident inc = new CRM4Server.TargetQueuedIncident();
                // The target carries only the incident id. The server resolves the rest of the
                // record.
                inc.EntityId = dynCase.incidentid;
                rqst.Target = inc;

                // Looked up inside the try, so a missing owner queue aborts routing before any
                // RouteRequest is sent.
                ADNDynQueue wipqueue = GetWipQueue(dynCase.ownerid);
                rqst.SourceQueueId = wipqueue.queueid;

                CRM4Server.RouteResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.RouteResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.RouteResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RouteIncident ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Sends an add-to-kit request linking the product prd to the kit product kit. Only the two
        /// productid values are sent; the names are used only in the trace.
        /// </summary>
        public override void AddProductToKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 AddProductToKit BEG kit: {0}, product: {1}.",
                    kit.name, prd.name),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.AddProductToKitRequest rqst = new CRM4Server.AddProductToKitRequest();

                // The kit's id goes in KitId and the member's id in ProductId. Swapping the
                // arguments swaps these roles.
                rqst.KitId = kit.productid;
                rqst.ProductId = prd.productid;

                CRM4Server.AddProductToKitResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.AddProductToKitResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.AddProductToKitResponse)wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 AddProductToKit ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // The END trace is reached only on success, because the catch rethrows.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 AddProductToKit END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends a remove-from-kit request for prd in kit. It is the inverse of AddProductToKit and
        /// fills the same two fields from productid.
        /// </summary>
        public override void RemoveProductFromKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RemoveProductFromKit BEG kit: {0}, product: {1}.",
                    kit.name, prd.name),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.RemoveProductFromKitRequest rqst = new CRM4Server.RemoveProductFromKitRequest();

                // Same role mapping as AddProductToKit: the first argument is the kit and the
                // second is the member product.
                rqst.KitId = kit.productid;
                rqst.ProductId = prd.productid;

                CRM4Server.RemoveProductFromKitResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.RemoveProductFromKitResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.RemoveProductFromKitResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RemoveProductFromKit ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RemoveProductFromKit END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends a request that converts the product kit into a kit, identified only by its
        /// productid. No local state of the wrapper object is changed here.
        /// </summary>
        public override void ConvertProductToKit(TELVELORDynProduct kit, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ConvertProductToKit BEG kit: {0}, isAdmin: {1}.",
                    kit.name, isAdmin),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.ConvertProductToKitRequest rqst = new CRM4Server.ConvertProductToKitRequest();

                // This request names the product through ProductId, because the record is not a
                // kit yet.
                rqst.ProductId = kit.productid;

                CRM4Server.ConvertProductToKitResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.ConvertProductToKitResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.ConvertProductToKitResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 ConvertProductToKit ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ConvertProductToKit END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends the reverse of ConvertProductToKit, turning the kit back into a plain product.
        /// </summary>
        public override void ConvertKitToProduct(TELVELORDynProduct kit, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ConvertKitToProduct BEG kit: {0}, isAdmin: {1}.",
                    kit.name, isAdmin),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.ConvertKitToProductRequest rqst = new CRM4Server.ConvertKitToProductRequest();

                // Here the same productid goes in KitId, since the record is a kit when the
                // request is made.
                rqst.KitId = kit.productid;

                CRM4Server.ConvertKitToProductResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.ConvertKitToProductResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.ConvertKitToProductResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 ConvertKitToProductResponse ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ConvertKitToProductResponse END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends a request that records subst as a substitute for prod. Only the two productid
        /// values reach the server.
        /// </summary>
        public override void AddSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 AddSubstituteProduct BEG prod: {0}, subst: {1}.",
                    prod.name, subst.name),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.AddSubstituteProductRequest rqst = new CRM4Server.AddSubstituteProductRequest();

                // prod's id goes in ProductId and subst's id in SubstituteId, so argument order
                // sets which product is the substitute.
                rqst.ProductId = prod.productid;
                rqst.SubstituteId = subst.productid;

                CRM4Server.AddSubstituteProductResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.AddSubstituteProductResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.AddSubstituteProductResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 AddSubstituteProduct ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 AddSubstituteProduct END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends the request that undoes AddSubstituteProduct for the same pair of products, with
        /// the same field mapping.
        /// </summary>
        public override void RemoveSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RemoveSubstituteProduct BEG prod: {0}, subst: {1}.",
                    prod.name, subst.name),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                CRM4Server.RemoveSubstituteProductRequest rqst = new CRM4Server.RemoveSubstituteProductRequest();

                // Must use the same ProductId and SubstituteId roles as when the substitute was
                // added to name the same link.
                rqst.ProductId = prod.productid;
                rqst.SubstituteId = subst.productid;

                CRM4Server.RemoveSubstituteProductResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.RemoveSubstituteProductResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.RemoveSubstituteProductResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 RemoveSubstituteProduct ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 RemoveSubstituteProduct END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Links the sales literature lit to the product prod by sending a SetRelated request whose
        /// target names both records by id.
        /// </summary>
        public override void SetRelated(ADNDynSalesLiterature lit, TELVELORDynProduct prod, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetRelated BEG lit: {0}, prod: {1}.",
                    lit.name, prod.name),
                    CRMTraceSwitch.Sw.Info);
            }
            try
            {
                // The typed target fixes the kind of relation, and its two ids name the records to
                // link. Both are copied from the wrapper objects before the request is built.
                CRM4Server.TargetRelatedSalesLiteratureToProduct target4 = new CRM4Server.TargetRelatedSalesLiteratureToProduct();
                target4.ProductId = prod.productid;
                target4.SalesLiteratureId = lit.salesliteratureid;


                CRM4Server.SetRelatedRequest rqst = new CRM4Server.SetRelatedRequest();
                // SetRelated takes the target object. The request has no other fields set here.
                rqst.Target = target4;

                CRM4Server.SetRelatedResponse rsp = null;
                if (isAdmin)
                {
                    rsp = (CRM4Server.SetRelatedResponse)this.wrapper4.adminExecuteRaw(rqst);
                }
                else
                {
                    rsp = (CRM4Server.SetRelatedResponse)this.wrapper4.userExecuteRaw(rqst);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 SetRelated ex: {0}",
                        ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 SetRelated END."),
                    CRMTraceSwitch.Sw.Info);
            }
        }
    }
}
