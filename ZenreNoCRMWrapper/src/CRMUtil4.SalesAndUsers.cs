/*
 * Sends CRM 4 SDK requests through the shared wrapper4 object to fulfill or cancel sales orders,
 * convert an order into an invoice, close a quote, add members to lists and campaign activities,
 * and look up system users. Each method builds a request, passes it to wrapper4.adminExecuteRaw
 * or, when an isAdmin flag is false, to wrapper4.userExecuteRaw, and maps the response to a
 * wrapper entity or a plain value. The order, invoice and quote methods trace and swallow
 * exceptions, reporting failure as false or null. The member and user methods trace and rethrow,
 * and the user lookups keep only the first match.
 */
using System;

using ZenreNo;

using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
    {
        /// <summary>
        /// Marks a sales order fulfilled by sending a FulfillSalesOrderRequest that carries an
        /// orderclose activity and the target status. The method returns true only when
        /// adminExecuteRaw returns without throwing; the response is not read. Any exception is
        /// traced and swallowed, so a caller sees false and never the error itself.
        /// </summary>
        public override bool FulfillOrder(System.Guid salesorderid, string ordernumber, int eStatus, string comment)
        {
            // The BEG and END traces bracket the call, so a verbose log shows both the request
            // arguments and whether it succeeded.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FulfillOrder BEG salesorderid: {0}, eStatus: {1}", 
salesorderid, 
eStatus), CRMTraceSwitch.Sw.Info);
            }
            // Starts as false so that every path that throws before the assignment inside the try
            // reports failure.
            bool result = false;
            try
            {
                // The orderclose record links to the order through a Lookup whose type string
                // names the entity the Guid belongs to; the comment becomes its subject and
                // ordernumber is copied as given.
                orderclose oClose = new orderclose();
                oClose.salesorderid = new Lookup();
                oClose.salesorderid.Value = salesorderid;
                oClose.salesorderid.type = "salesorder";
                oClose.subject = comment;
                oClose.ordernumber = ordernumber;

                FulfillSalesOrderRequest wr = new FulfillSalesOrderRequest();
                wr.OrderClose = oClose;
                // eStatus is passed through unchanged; no range or value check is made here.
                wr.Status = eStatus;
                // Runs under the admin path regardless of the caller, unlike the member methods
                // below, which let the caller choose.
                wrapper4.adminExecuteRaw(wr);
                // Reached only if adminExecuteRaw returned, so true means the server accepted the
                // request without an exception.
                result = true;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FulfillOrder wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FulfillOrder ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }

            // Logs the final flag, so a false here together with an [E] line above identifies
            // which request failed.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FulfillOrder END ok: {0}.", 
result), CRMTraceSwitch.Sw.Info);
            }

            return result;
        }


        /// <summary>
        /// Cancels a sales order with the same orderclose construction as FulfillOrder, but sends a
        /// CancelSalesOrderRequest instead. It likewise returns true only when the admin call
        /// returns without throwing and swallows every exception after tracing it.
        /// </summary>
        public override bool CancelOrder(System.Guid salesorderid, string ordernumber, int eStatus, string comment)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 CancelOrder BEG salesorderid: {0}, eStatus: {1}", 
salesorderid, 
eStatus), CRMTraceSwitch.Sw.Info);
            }
            bool result = false;
            try
            {
                // Same Lookup setup as in FulfillOrder: the Guid plus the "salesorder" type
                // identify the order being closed, and the comment becomes the closing activity's
                // subject.
                orderclose oClose = new orderclose();
                oClose.salesorderid = new Lookup();
                oClose.salesorderid.Value = salesorderid;
                oClose.salesorderid.type = "salesorder";
                oClose.subject = comment;
                oClose.ordernumber = ordernumber;

                CancelSalesOrderRequest wr = new CancelSalesOrderRequest();
                wr.OrderClose = oClose;
                wr.Status = eStatus;
                wrapper4.adminExecuteRaw(wr);
                result = true;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 CancelOrder wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 CancelOrder ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 CancelOrder END ok: {0}.", 
result), CRMTraceSwitch.Sw.Info);
            }

            return result;
        }

        /// <summary>
        /// Converts a sales order into an invoice on the server and wraps the returned entity in an
        /// ADNDynInvoice. It returns null when any exception occurs, because both catch blocks only
        /// trace.
        /// </summary>
        public override ADNDynInvoice ConvertOrderToInvoice(System.Guid salesorderid, InternalColumnSet cols)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 ConvertOrderToInvoice BEG salesorderid: {0}, cols: {1}", 
salesorderid, 
cols), CRMTraceSwitch.Sw.Info);
            }
            ADNDynInvoice result = null;
            try
            {
                ConvertSalesOrderToInvoiceRequest req = new ConvertSalesOrderToInvoiceRequest();

                // A null column set means every attribute is requested; otherwise the caller's
                // InternalColumnSet is converted to the SDK ColumnSet by an explicit cast.
                if (cols == null)
                {
                    req.ColumnSet = new AllColumns();
                }
                else
                {
                    req.ColumnSet = (ColumnSet)(cols);
                }
                req.SalesOrderId = salesorderid;
                // Asking for dynamic entities makes response.BusinessEntity something
                // InternalDynamicEntity can wrap, which the InitTemplate call below relies on.
                req.ReturnDynamicEntities = true;

                ConvertSalesOrderToInvoiceResponse response = (ConvertSalesOrderToInvoiceResponse)wrapper4.adminExecuteRaw(req);
                // result is assigned before InitTemplate runs, so if InitTemplate throws, the
                // catch swallows the exception and the already-created invoice object is returned
                // rather than null.
                result = new ADNDynInvoice();
                // The original cols value, possibly null, is passed on as well, so the template
                // sees the same column choice that was sent to the server.
                result.InitTemplate(wrapper4, new InternalDynamicEntity(response.BusinessEntity), null, cols);
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 ConvertOrderToInvoice wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 ConvertOrderToInvoice ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 ConvertOrderToInvoice END ok: {0}.", 
result), CRMTraceSwitch.Sw.Info);
            }
            return result;
        }


        /// <summary>
        /// Closes a quote with the given status by sending a CloseQuoteRequest that carries a
        /// quoteclose activity linked to the quote Guid. It returns true only when the call returns
        /// and its result casts to CloseQuoteResponse. An InvalidCastException or any other
        /// exception is traced and swallowed, giving false. Unlike the order methods, it writes no
        /// BEG or END trace.
        /// </summary>
        public bool CloseQuoteRaw(string EntName, System.Guid eId, int eStatus, string subj)
        {
            bool result = false;
            try
            {
                quoteclose oClose = new quoteclose();
                oClose.quoteid = new Lookup();
                oClose.quoteid.Value = eId;
                oClose.quoteid.type = "quote";
                oClose.subject = subj;

                CloseQuoteRequest wr = new CloseQuoteRequest();
                wr.QuoteClose = oClose;
                wr.Status = eStatus;
                // The cast is the only use of the response; a different response type throws here
                // and ends up in the general catch.
                CloseQuoteResponse wresp = (CloseQuoteResponse)wrapper4.adminExecuteRaw(wr);
                result = true;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 CloseQuoteRaw  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 CloseQuoteRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }

            return result;
        }


        /// <summary>
        /// Adds one customer record to a list and returns the Id from the AddMemberListResponse.
        /// The entity id comes from the customer's primary key and the list id from list.listid.
        /// isAdmin picks the admin or the user execution path. Both catch blocks trace and then
        /// rethrow with a bare throw, which keeps the original stack trace, so failures reach the
        /// caller instead of producing a default Guid.
        /// </summary>
        public override System.Guid AddMemberList(ADNDynList list, TELVELORDynCustomer cust, bool isAdmin)
        {
            // The verbose trace reads list.name and cust.SchemaName outside the try, so with
            // verbose tracing on, a null list or customer throws here untraced.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 AddMemberList BEG list: {0}, SchemaName: {1},isAdmin: {2}", 
list.name, 
cust.SchemaName, 
isAdmin), CRMTraceSwitch.Sw.Info);
            }

            try
            {
                AddMemberListRequest req = new AddMemberListRequest();
                req.EntityId = cust.PrimaryKeyGuidValue;
                req.ListId = list.listid;

                AddMemberListResponse resp = null;
                // The choice of path only changes which execute method of wrapper4 runs the
                // request; the request itself is identical in both branches.
                if (isAdmin)
                {
                    resp = (AddMemberListResponse)wrapper4.adminExecuteRaw(req);
                }
                else
                {
                    resp = (AddMemberListResponse)wrapper4.userExecuteRaw(req);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 AddMemberList END Id: {0}", resp.Id), CRMTraceSwitch.Sw.Info);
                }
                // Returned straight from inside the try; the catch blocks either rethrow or never
                // reach a return, so this is the only value-producing exit.
                return (resp.Id);
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 AddMemberList  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 AddMemberList  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }


        /// <summary>
        /// Adds an item, such as a list, to a campaign activity and returns the
        /// CampaignActivityItemId from the response. The item's primary key and its entity type are
        /// taken from dynItem, and isAdmin selects the execution path. Exceptions are traced and
        /// rethrown as in AddMemberList.
        /// </summary>
        public override System.Guid AddCampaignActivityItem(ADNDynCampaignActivity dynAct, DynEntity dynItem, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
"[V]CRMUtil4 AddCampaignActivityItem BEG subject: {0}, SchemaName: {1},isAdmin: {2}",
dynAct.subject,
dynItem.SchemaName,
isAdmin), CRMTraceSwitch.Sw.Info);
            }

            try
            {
                AddItemCampaignActivityRequest req = new AddItemCampaignActivityRequest();

                req.CampaignActivityId = dynAct.activityid;
                req.ItemId = dynItem.PrimaryKeyGuidValue;
                // Enum.Parse matches dynItem.SchemaName against EntityName member names with a
                // case-sensitive comparison. A name that matches no member exactly throws
                // ArgumentException, which the general catch traces and rethrows before any
                // request is sent.
                req.EntityName = (EntityName)System.Enum.Parse(typeof(EntityName), dynItem.SchemaName);

                AddItemCampaignActivityResponse resp = null;
                if (isAdmin)
                {
                    resp = (AddItemCampaignActivityResponse)wrapper4.adminExecuteRaw(req);
                }
                else
                {
                    resp = (AddItemCampaignActivityResponse)wrapper4.userExecuteRaw(req);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 AddCampaignActivityItem END CampaignActivityItemId: {0}", resp.CampaignActivityItemId), CRMTraceSwitch.Sw.Info);
                }
                return (resp.CampaignActivityItemId);
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 AddCampaignActivityItem  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 AddCampaignActivityItem  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Finds a system user whose domainname attribute equals domainName and wraps the first
        /// match in an ADNDynSystemUser. The method returns null for a null or empty name, without
        /// querying, or when nothing matches; it never creates a user. All chooses between every
        /// column and a fixed list of six attributes.
        /// </summary>
        public override ADNDynSystemUser FindSystemUserByDomainName(string domainName, bool All)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                return null;
            }

            // The query is built outside the try, so only the server call and the mapping of its
            // result are covered by the traced catch blocks.
            ConditionExpression condition = new ConditionExpression();
            condition.Operator = ConditionOperator.Equal;
            condition.AttributeName = "domainname";
            condition.Values = new object[] { domainName };

            FilterExpression filter = new FilterExpression();
            filter.Conditions = new ConditionExpression[] { condition };

            QueryExpression query = new QueryExpression();
            query.EntityName = "systemuser";

            if (All)
            {
                AllColumns all = new AllColumns();
                query.ColumnSet = all;
            }
            else
            {
                // Without All, the returned user holds only these six attributes; reading any
                // other attribute on it will not reflect the server's value.
                ColumnSet cols = new ColumnSet();
                cols.Attributes = new string[] { "fullname", "firstname", "lastname", "domainname", "systemuserid", "internalemailaddress" };
                query.ColumnSet = cols;
            }
            query.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            // Dynamic entities are requested so that each result can be cast to DynamicEntity
            // below.
            req.ReturnDynamicEntities = true;
            req.Query = query;

            ADNDynSystemUser su = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
"[V]CRMUtil4 FindSystemUserByDomainName fullname : {0}", domainName), CRMTraceSwitch.Sw.Info);
                }

                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);

                BusinessEntityCollection bu = resp.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByDomainName bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }

                // When several users share the domain name, the first one returned is taken and
                // the rest are ignored.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity dyn = (DynamicEntity)bu.BusinessEntities[0];
                    su = new ADNDynSystemUser(wrapper4, new InternalDynamicEntity(dyn));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByDomainName existing systemUser found lastname: {0}, Id: {1}", su.lastname, su.systemuserid), CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // The message is formatted before the TraceError check, so this formatting also
                // runs when error tracing is off.
                string msg = string.Format("[E]CRMUtil4 FindSystemUserByDomainName sex: {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("[E]CRMUtil4 FindSystemUserByDomainName ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return (su);
        }



        /// <summary>
        /// Finds a system user by exact first and last name, both of which must match (And), and
        /// returns the first hit. If none is found and CreateIfNotFound is true, it creates a user
        /// through the admin path and sets created to true. The method returns null without
        /// querying only when both names are null or empty; if just one is empty, the query still
        /// runs with that empty or null value in its condition.
        /// </summary>
        public override ADNDynSystemUser FindSystemUserByFirstLastName(string firstName, string lastName, bool CreateIfNotFound, ref bool created)
        {
            // Reset first, so created is false on the early return, on a found user, and on any
            // exception, including a failure during creation.
            created = false;
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                return null;
            }
            // Five attributes are loaded here; internalemailaddress, which the domain lookup
            // requests, is not part of this list.
            ColumnSet columns = new ColumnSet();
            columns.Attributes = new string[] { "fullname", "firstname", "lastname", "domainname", "systemuserid" };

            ConditionExpression condition1 = new ConditionExpression();
            condition1.Operator = ConditionOperator.Equal;
            condition1.AttributeName = "lastname";
            condition1.Values = new object[] { lastName };

            ConditionExpression condition2 = new ConditionExpression();
            condition2.Operator = ConditionOperator.Equal;
            condition2.AttributeName = "firstname";
            condition2.Values = new object[] { firstName };

            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;
            filter.Conditions = new ConditionExpression[] { condition1, condition2 };

            QueryExpression query = new QueryExpression();
            query.EntityName = "systemuser";
            query.ColumnSet = columns;
            query.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = query;

            ADNDynSystemUser su = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByFirstLastName firstname : {0}, lastname : {1}", firstName, lastName), CRMTraceSwitch.Sw.Info);
                }

                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);

                BusinessEntityCollection bu = resp.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByFirstLastName bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }

                // With several users of the same name, only the first is used; the creation branch
                // is taken only when the result set is empty.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity dyn = (DynamicEntity)bu.BusinessEntities[0];
                    su = new ADNDynSystemUser(wrapper4, new InternalDynamicEntity(dyn));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByFirstLastName existing systemUser found lastname: {0}, Id: {1}", su.lastname, su.systemuserid), CRMTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    if (true == CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByFirstLastName not found creating firstname : {0}, lastname : {1}", 
firstName, lastName), CRMTraceSwitch.Sw.Info);
                        }

                        // The full name is assembled by the wrapper from both parts with an empty
                        // third part, and it is passed to the ADNDynSystemUser constructor; the
                        // first and last names are then set on the new user separately.
                        string fName = this.wrapper4.MakeFullName(firstName, lastName, string.Empty); 
                        su = new ADNDynSystemUser(wrapper4, fName);
                        su.firstname = firstName;
                        su.lastname = lastName;
                        // adminCreate returns the new record's Guid, which is written back so that
                        // the returned object carries its key; created is set only after that call
                        // succeeds.
                        System.Guid suid = su.adminCreate();
                        su.systemuserid = suid;
                        created = true;
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByFirstLastName sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch(CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByFirstLastName wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByFirstLastName ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            return (su);
        }

        /// <summary>
        /// Finds a system user whose fullname equals fullName and returns the first match, or
        /// creates one from fullName alone when CreateIfNotFound is true and nothing matches. It
        /// returns null for a null or empty name, and also when no match exists and creation is
        /// off. Unlike the overridden lookups above, it is a public method of this class only and
        /// is not an override.
        /// </summary>
        public ADNDynSystemUser FindSystemUserByNameRaw(string fullName, bool CreateIfNotFound, ref bool created)
        {
            // Cleared before the empty check, so callers can read created on every return path.
            created = false;
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            ColumnSet columns = new ColumnSet();
            columns.Attributes = new string[] { "fullname", "firstname", "lastname", "domainname", "systemuserid" };

            ConditionExpression condition = new ConditionExpression();
            condition.Operator = ConditionOperator.Equal;
            condition.AttributeName = "fullname";
            condition.Values = new object[] { fullName };

            FilterExpression filter = new FilterExpression();
            filter.Conditions = new ConditionExpression[] { condition };

            QueryExpression query = new QueryExpression();
            query.EntityName = "systemuser";
            query.ColumnSet = columns;
            query.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = query;

            ADNDynSystemUser su = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByNameRaw fullname : {0}", fullName), CRMTraceSwitch.Sw.Info);
                }

                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);

                BusinessEntityCollection bu = resp.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByNameRaw bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }

                // The match is exact on fullname, so a different spacing or order of the name
                // parts gives no hit and, with creation enabled, a new user.
                if (bu.BusinessEntities.Length > 0)
                {
                    ZenreNo.CRMWrapper.CRM4Server.DynamicEntity dyn = (ZenreNo.CRMWrapper.CRM4Server.DynamicEntity)bu.BusinessEntities[0];
                    su = new ADNDynSystemUser(wrapper4, new InternalDynamicEntity(dyn));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByNameRaw existing systemUser found lastname: {0}, Id: {1}", su.lastname, su.systemuserid), CRMTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[V]CRMUtil4 FindSystemUserByNameRaw fullname not found creating : {0}", fullName), CRMTraceSwitch.Sw.Info);
                        }

                        // Only the full name is given to the new user; firstname and lastname are
                        // left unset here, unlike in FindSystemUserByFirstLastName.
                        su = new ADNDynSystemUser(wrapper4, fullName);
                        // The Guid from adminCreate becomes systemuserid before created is set, so
                        // an exception during creation leaves created false and propagates through
                        // the catches below.
                        Guid suid = su.adminCreate();
                        su.systemuserid = suid;
                        created = true;
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByNameRaw sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByNameRaw wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (System.Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
"[E]CRMUtil4 FindSystemUserByNameRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            return (su);
        }



    }
}
