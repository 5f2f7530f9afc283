/*
 * Sends one-request operations to the CRM 3 service through wrapper3: routing an activity or an
 * incident to a queue, plus kit, substitute and sales-literature links between products. Every
 * method has the same shape. It traces its inputs when verbose tracing is on, builds one typed
 * request from the ids of the objects passed in, then sends it through adminExecuteRaw when
 * isAdmin is true or userExecuteRaw otherwise. The response is cast to its matching type and not
 * read further, so returning without an exception is the only sign of success. Any exception is
 * traced at error level and rethrown; the two routing methods also look up a source queue through
 * GetWipQueue before sending.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.Services.Protocols;

using ZenreNo.CRMWrapper.CRM3Server;

#endregion

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil3 : CRMUtil
    {
        /// <summary>
        /// Moves an activity into dynQ. The activity's SchemaName picks which queued-target class
        /// wraps its activityid, and the source queue is whatever GetWipQueue returns for the
        /// activity's owner. For example, an email routed with isAdmin false sends a RouteRequest
        /// whose Target is a TargetQueuedEmail, and it goes through userExecuteRaw.
        /// </summary>
        public override void Route(ADNDynActivity dynCase, ADNDynQueue dynQ, CRMWrapper.RouteType type, bool isAdmin)
        {
            // This trace runs before the try, so an exception raised while reading these values,
            // such as from a null dynCase or dynQ, reaches the caller without the error trace
            // below.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                // InvariantCulture keeps the logged text the same whatever the current thread
                // culture is.
                Trace.WriteLine(string.Format
                    (CultureInfo.InvariantCulture, "[V]CRMUtil3 Route BEG activity: {0}, queue: {1}, type: {2}, isAdmin: {3}.",
                    dynCase.subject, dynQ.name, type, isAdmin), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                RouteRequest request = new RouteRequest();
                // EndpointId is the destination queue; SourceQueueId is filled in further down,
                // after the target is chosen.
                request.EndpointId = dynQ.queueid;
                // The wrapper's RouteType is converted to the service's enum by its underlying
                // number, so the two enums must give each member the same value.
                request.RouteType = (CRM3Server.RouteType)type;
                // String switch matching is exact and case-sensitive, so the schema name must be
                // lower case, as in "phonecall", to match a case here.
                switch (dynCase.SchemaName)
                {
                    case "task":
                        {
                            // Each case builds a different target class, but every one carries
                            // only the activity's activityid as EntityId.
                            TargetQueuedTask target = new TargetQueuedTask();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "campaignactivity":
                        {
                            TargetQueuedCampaignActivity target = new TargetQueuedCampaignActivity();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "email":
                        {
                            TargetQueuedEmail target = new TargetQueuedEmail();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "campaignresponse":
                        {
                            TargetQueuedCampaignResponse target = new TargetQueuedCampaignResponse();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "appointment":
                        {
                            TargetQueuedAppointment target = new TargetQueuedAppointment();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "fax":
                        {
                            TargetQueuedFax target = new TargetQueuedFax();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "letter":
                        {
                            TargetQueuedLetter target = new TargetQueuedLetter();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "phonecall":
                        {
                            TargetQueuedPhoneCall target = new TargetQueuedPhoneCall();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                    case "serviceappointment":
                        {
                            TargetQueuedServiceAppointment target = new TargetQueuedServiceAppointment();
                            target.EntityId = dynCase.activityid;
                            request.Target = target;
                            break;
                        }
                }
                // Done inside the try, so a failing lookup is logged and rethrown by the same
                // catch, and nothing has been sent yet when it fails. The owner's queue is the
                // source, while dynQ is the destination.
                ADNDynQueue queue = GetWipQueue(dynCase.ownerid);
                request.SourceQueueId = queue.queueid;

                // isAdmin only selects which wrapper3 entry point runs the request; the request
                // object is identical in both branches.
                if (isAdmin)
                {
                    // The cast throws InvalidCastException if another response type comes back,
                    // and that lands in the catch like any service error.
                    RouteResponse response = (RouteResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    RouteResponse response = (RouteResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                // The error trace depends on the switch level, but the rethrow below happens
                // either way.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 Route ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                // A bare throw keeps the original exception and its stack trace, so callers that
                // rely on the exception to detect failure still see the service fault itself.
                throw;
            }
        }

        /// <summary>
        /// Same routing flow as Route, but for an incident. There is only one target class, so no
        /// schema switch is needed, and incidentid is used as EntityId. The source queue again
        /// comes from GetWipQueue for the incident's owner.
        /// </summary>
        public override void RouteIncident(TELVELORDynIncident dynCase, ADNDynQueue dynQ, CRMWrapper.RouteType type, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                    (CultureInfo.InvariantCulture, "[V]CRMUtil3 RouteIncident BEG incident: {0}, queue: {1}, type: {2}, isAdmin: {3}.",
                    dynCase.incidentid, dynQ.name, type, isAdmin), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                RouteRequest request = new RouteRequest();
                request.EndpointId = dynQ.queueid;
                request.RouteType = (CRM3Server.RouteType)type;

                TargetQueuedIncident target = new TargetQueuedIncident();
                target.EntityId = dynCase.incidentid;
                request.Target = target;
                
                // The request is only executed in the isAdmin branch below, so a failure here
                // leaves the incident where it was.
                ADNDynQueue queue = GetWipQueue(dynCase.ownerid);
                request.SourceQueueId = queue.queueid;

                if (isAdmin)
                {
                    RouteResponse response = (RouteResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    RouteResponse response = (RouteResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 RouteIncident ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Adds prd as a component of kit, passing both productid values. Unlike the routing
        /// methods, it writes an END trace after success, so a verbose log with BEG but no END
        /// marks a call that threw.
        /// </summary>
        public override void AddProductToKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 AddProductToKit BEG kit: {0}, product: {1}.",
                    kit.name, prd.name), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                // KitId comes from the first argument and ProductId from the second, so swapping
                // the arguments swaps their roles in the request.
                AddProductToKitRequest request = new AddProductToKitRequest();
                request.KitId = kit.productid;
                request.ProductId = prd.productid;
                if (isAdmin)
                {
                    AddProductToKitResponse response = (AddProductToKitResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    AddProductToKitResponse response = (AddProductToKitResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 AddProductToKit ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            // Reached only when no exception was thrown, because the catch always rethrows.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 AddProductToKit END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Reverse of AddProductToKit: the same two ids in the same fields, KitId from kit and
        /// ProductId from prd, sent as a RemoveProductFromKitRequest.
        /// </summary>
        public override void RemoveProductFromKit(TELVELORDynProduct kit, TELVELORDynProduct prd, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 RemoveProductFromKit BEG kit: {0}, product: {1}.",
                    kit.name, prd.name), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                RemoveProductFromKitRequest request = new RemoveProductFromKitRequest();
                request.KitId = kit.productid;
                request.ProductId = prd.productid;
                if (isAdmin)
                {
                    RemoveProductFromKitResponse response = (RemoveProductFromKitResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    RemoveProductFromKitResponse response = (RemoveProductFromKitResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 RemoveProductFromKit ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 RemoveProductFromKit END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Sends only one id. The product passed as kit supplies its productid as the request's
        /// ProductId.
        /// </summary>
        public override void ConvertProductToKit(TELVELORDynProduct kit, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 ConvertProductToKit BEG kit: {0}, isAdmin: {1}.",
                    kit.name, isAdmin), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                // No component products are involved; only the single id travels in the request.
                ConvertProductToKitRequest request = new ConvertProductToKitRequest();
                request.ProductId = kit.productid;
                if (isAdmin)
                {
                    ConvertProductToKitResponse response = (ConvertProductToKitResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    ConvertProductToKitResponse response = (ConvertProductToKitResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 ConvertProductToKit ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 ConvertProductToKit END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Counterpart of ConvertProductToKit. The same productid goes into the request's KitId
        /// field instead of ProductId.
        /// </summary>
        public override void ConvertKitToProduct(TELVELORDynProduct kit, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 ConvertKitToProduct BEG kit: {0}, isAdmin: {1}.",
                    kit.name, isAdmin), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                ConvertKitToProductRequest request = new ConvertKitToProductRequest();
                request.KitId = kit.productid;
                if (isAdmin)
                {
                    ConvertKitToProductResponse response = (ConvertKitToProductResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    ConvertKitToProductResponse response = (ConvertKitToProductResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 ConvertKitToProductResponse ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 ConvertKitToProductResponse END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Links subst to prod as a substitute. prod.productid becomes ProductId and
        /// subst.productid becomes SubstituteId, so swapping the arguments sends the ids in the
        /// opposite roles.
        /// </summary>
        public override void AddSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 AddSubstituteProduct BEG prod: {0}, subst: {1}.",
                    prod.name, subst.name), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                AddSubstituteProductRequest request = new AddSubstituteProductRequest();
                request.ProductId = prod.productid;
                request.SubstituteId = subst.productid;
                if (isAdmin)
                {
                    AddSubstituteProductResponse response = (AddSubstituteProductResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    AddSubstituteProductResponse response = (AddSubstituteProductResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 AddSubstituteProduct ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 AddSubstituteProduct END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Ids fill ProductId and SubstituteId exactly as in AddSubstituteProduct, with prod first
        /// and subst second.
        /// </summary>
        public override void RemoveSubstituteProduct(TELVELORDynProduct prod, TELVELORDynProduct subst, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 RemoveSubstituteProduct BEG prod: {0}, subst: {1}.",
                    prod.name, subst.name), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                RemoveSubstituteProductRequest request = new RemoveSubstituteProductRequest();
                request.ProductId = prod.productid;
                request.SubstituteId = subst.productid;
                if (isAdmin)
                {
                    RemoveSubstituteProductResponse response = (RemoveSubstituteProductResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    RemoveSubstituteProductResponse response = (RemoveSubstituteProductResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 RemoveSubstituteProduct ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 RemoveSubstituteProduct END.", CRMTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Relates a sales literature record to a product. Unlike the other product methods, the
        /// ids go into a TargetRelatedSalesLiteratureToProduct, which is then set as the Target of
        /// a general SetRelatedRequest.
        /// </summary>
        public override void SetRelated(ADNDynSalesLiterature lit, TELVELORDynProduct prod, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CRMUtil3 SetRelated BEG lit: {0}, prod: {1}.",
                    lit.name, prod.name), CRMTraceSwitch.Sw.Info);
            }
            try
            {
                // Both ids sit on the target object; the request itself carries nothing but that
                // target.
                TargetRelatedSalesLiteratureToProduct target = new TargetRelatedSalesLiteratureToProduct();
                target.ProductId = prod.productid;
                target.SalesLiteratureId = lit.salesliteratureid;

                SetRelatedRequest request = new SetRelatedRequest();
                request.Target = target;
                if (isAdmin)
                {
                    SetRelatedResponse response = (SetRelatedResponse)wrapper3.adminExecuteRaw(request);
                }
                else
                {
                    SetRelatedResponse response = (SetRelatedResponse)wrapper3.userExecuteRaw(request);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CRMUtil3 SetRelated ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            // As in the other product methods, the END trace is written only after the request
            // returned without throwing.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CRMUtil3 SetRelated END.", CRMTraceSwitch.Sw.Info);
            }
        }
    }
}
