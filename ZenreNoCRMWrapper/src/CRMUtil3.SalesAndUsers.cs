/*
 * Runs sales order, quote, marketing list, campaign activity and system user operations against
 * the CRM web service by building request objects and sending them through wrapper3, either in the
 * admin context (adminExecuteRaw) or the caller's context (userExecuteRaw). Results come back as a
 * bool, a Guid, or a wrapper entity (ADNDynInvoice, ADNDynSystemUser) built around the returned
 * dynamic entity. The order and quote methods catch every exception, trace it and report failure
 * as false or null, while the list, campaign and user methods trace and rethrow. The three user
 * lookups build the same kind of single-table query on "systemuser", keep only the first match
 * and, in two of them, can create the user when nothing matches. Tracing is gated by the
 * CRMTraceSwitch levels and formatted with the invariant culture so logged Guids and numbers don't
 * vary with the thread culture.
 */
using System;
using System.EnterpriseServices;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM3Server;
using System.Diagnostics;
using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{
    // ==========================================================
    // CRMUtil3
    //
    // ==========================================================
    public partial class CRMUtil3 : CRMUtil
    {
        #region Order-specific statics

        /// <summary>
        /// Cancels a Sales Order in Admin Context
        /// </summary>
        public override bool CancelOrder(Guid salesorderid,
                                string ordernumber,
                                int eStatus,
                                string comment)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 CancelOrder BEG salesorderid: {0}, eStatus: {1}", salesorderid, eStatus), CRMTraceSwitch.Sw.Info);

            // Stays false unless adminExecuteRaw returns without throwing; both catch blocks only
            // trace, so the caller sees false and never the cause of the failure.
            bool result = false;
            try
            {
                // The cancel request carries an orderclose record that describes the close; the
                // lookup's type must be "salesorder" so the server can tell which entity the Guid
                // refers to.
                orderclose oc = new orderclose();
                oc.salesorderid = new Lookup();
                oc.salesorderid.Value = salesorderid;
                oc.salesorderid.type = "salesorder";
                // The caller's comment becomes the subject of the close record, and the order
                // number is copied alongside it.
                oc.subject = comment;
                oc.ordernumber = ordernumber;

                CancelSalesOrderRequest co = new CancelSalesOrderRequest();
                co.OrderClose = oc;
                // eStatus is passed through unchecked as the status code; its valid values are
                // decided by the server, and a rejected value surfaces as an exception that is
                // caught below.
                co.Status = eStatus;

                // The response is discarded and success is inferred only from the call not
                // throwing; this always runs in the admin context, whatever user called.
                wrapper3.adminExecuteRaw(co);

                result = true;
            }
            catch (CRMWrapperException wx)
            {
                // CRMWrapperException is caught ahead of the general handler only to get its own
                // "wx" trace prefix; both paths leave result false.
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 CancelOrder wx: {0}", wx), CRMTraceSwitch.Sw.Info);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 CancelOrder ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            }
            // Logged on every path, success or failure, so BEG/END pairs always match in the
            // trace.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 CancelOrder END ok: {0}.", result), CRMTraceSwitch.Sw.Info);
            return result;
        }

        /// <summary>
        /// Converts a Sales Order to Invoice in Admin Context
        /// </summary>
        public override ADNDynInvoice ConvertOrderToInvoice(Guid salesorderid,
                                                        InternalColumnSet cols)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ConvertOrderToInvoice BEG salesorderid: {0}, cols: {1}", salesorderid, cols), CRMTraceSwitch.Sw.Info);

            // Remains null on any failure, including a bad cast or a server error, so callers must
            // null-check the invoice.
            ADNDynInvoice result = null;
            try
            {
                ConvertSalesOrderToInvoiceRequest request1 = new ConvertSalesOrderToInvoiceRequest();

                // A null cols asks the server for every invoice attribute; otherwise the
                // InternalColumnSet is cast to the service's ColumnSet, and a failing cast lands
                // in the catch blocks and yields null.
                if (cols == null)
                {
                    request1.ColumnSet = new AllColumns();
                }
                else
                {
                    request1.ColumnSet = (ColumnSet) cols;
                }
                request1.SalesOrderId = salesorderid;
                // Dynamic entities are requested so the response's BusinessEntity can be wrapped
                // by InternalDynamicEntity below.
                request1.ReturnDynamicEntities = true;

                ConvertSalesOrderToInvoiceResponse response1 = (ConvertSalesOrderToInvoiceResponse) wrapper3.adminExecuteRaw(request1);

                result = new ADNDynInvoice();
                // InitTemplate receives the caller's original cols, which may still be null, not
                // the AllColumns object sent to the server.
                result.InitTemplate(wrapper3, new InternalDynamicEntity(response1.BusinessEntity), null, cols);
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 ConvertOrderToInvoice wx: {0}", wx), CRMTraceSwitch.Sw.Info);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 ConvertOrderToInvoice ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            }
            // The result object itself is traced, so a failure shows up as an empty value here.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 ConvertOrderToInvoice END ok: {0}.", result), CRMTraceSwitch.Sw.Info);
            return result;
        }
        #endregion

        #region Quote-specific statics

        /// <summary>
        /// Closes the quote identified by eId with status eStatus and a close record whose subject
        /// is subj, always in the admin context; it returns true only when the request and the
        /// response cast both succeed, and false after tracing any exception.
        /// </summary>
        public bool CloseQuoteRaw(String EntName,
                                Guid eId,
                                int eStatus,
                                string subj)
                                {
            bool result = false;
            try
            {
                // The quoteclose lookup must carry the type "quote" so the server resolves eId
                // against quotes.
                quoteclose qc = new quoteclose();
                qc.quoteid = new Lookup();
                qc.quoteid.Value = eId;
                qc.quoteid.type = "quote";
                qc.subject = subj;

                CloseQuoteRequest cq = new CloseQuoteRequest();
                cq.QuoteClose = qc;
                cq.Status = eStatus;

                // The cast throws if the server returns another response type, and that too ends
                // in the catch below with result false.
                CloseQuoteResponse cr = (CloseQuoteResponse)wrapper3.adminExecuteRaw(cq);

                result = true;
            }
            catch (Exception ex)
            {
                // Only an error trace is written here; this method has no BEG/END verbose traces,
                // unlike its neighbours.
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 CloseQuoteRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            }
            return result;
        }
        #endregion


        #region Misc statics

        /// <summary>
        /// CRMUtil3 implementation of AddMemberList.
        /// </summary>
        public override Guid AddMemberList(ADNDynList list,
                                    TELVELORDynCustomer cust,
                                    bool isAdmin)
        {
            // list and cust must not be null: the try block dereferences both, and when verbose
            // tracing is on this trace reads their members before the try, so a null throws
            // without going through the handlers below.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 AddMemberList BEG list: {0}, SchemaName: {1},isAdmin: {2}", list.name, cust.SchemaName, isAdmin), CRMTraceSwitch.Sw.Info);

            try
            {
                AddMemberListRequest request1 = new AddMemberListRequest();
                // The member is identified by the customer's primary key Guid and the list by its
                // listid, so both records must already exist on the server.
                request1.EntityId = cust.PrimaryKeyGuidValue;
                request1.ListId = list.listid;
                AddMemberListResponse response1 = null; 
                
                // isAdmin chooses which wrapper3 execute path runs the request; the request itself
                // is identical either way.
                if (isAdmin)
                {
                    response1 = (AddMemberListResponse)wrapper3.adminExecuteRaw(request1);
                } 
                else 
                {
                    response1 = (AddMemberListResponse)wrapper3.userExecuteRaw(request1);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 AddMemberList END Id: {0}", response1.Id), CRMTraceSwitch.Sw.Info);
                // Returns the Id reported by the server's response; unlike the order methods,
                // there is no false or empty-value failure path, because errors propagate.
                return response1.Id;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 AddMemberList  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                // The bare throw rethrows with the original stack trace after logging, so the
                // caller still receives the wrapper exception.
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 AddMemberList  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // Any other exception, including an unexpected response type from the cast, is
                // logged and rethrown unchanged.
                throw;
            }
        }
        /// <summary>
        /// Adds dynItem as an item of the campaign activity dynAct and returns the new item's id;
        /// isAdmin picks the execute path, and every failure is traced and then rethrown.
        /// </summary>
        public override Guid AddCampaignActivityItem(    ADNDynCampaignActivity dynAct, 
                                                        DynEntity dynItem,
                                                        bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 AddCampaignActivityItem BEG subject: {0}, SchemaName: {1},isAdmin: {2}", dynAct.subject, dynItem.SchemaName, isAdmin), CRMTraceSwitch.Sw.Info);

            try
            {
                AddItemCampaignActivityRequest request1 = new AddItemCampaignActivityRequest();
                request1.CampaignActivityId = dynAct.activityid;
                request1.ItemId = dynItem.PrimaryKeyGuidValue;
                // Enum.Parse is case-sensitive, so SchemaName must match an EntityName member name
                // exactly; an unknown name throws ArgumentException, which is traced by the
                // general handler and rethrown.
                request1.EntityName = (ZenreNo.CRMWrapper.CRM3Server.EntityName) Enum.Parse(typeof(ZenreNo.CRMWrapper.CRM3Server.EntityName), dynItem.SchemaName);
                AddItemCampaignActivityResponse response1 = null; 
                
                if (isAdmin)
                {
                    response1 = (AddItemCampaignActivityResponse)wrapper3.adminExecuteRaw(request1);
                } 
                else 
                {
                    response1 = (AddItemCampaignActivityResponse)wrapper3.userExecuteRaw(request1);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 AddCampaignActivityItem END CampaignActivityItemId: {0}", response1.CampaignActivityItemId), CRMTraceSwitch.Sw.Info);
                // The returned Guid is taken from the response's CampaignActivityItemId.
                return response1.CampaignActivityItemId;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 AddCampaignActivityItem  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 AddCampaignActivityItem  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
        }

        /// <summary>
        /// Returns null at once for a null or empty domain name, without querying; otherwise it
        /// returns the first user whose domainname equals the argument, or null when none does, and
        /// it never creates a user.
        /// </summary>
        public override ADNDynSystemUser FindSystemUserByDomainName(string domainName,
                                                        bool All)
        {
            if (String.IsNullOrEmpty(domainName)) return null;

            // The query is built outside the try, so only failures from execution onward are
            // traced by the handlers below.
            ConditionExpression c1 = new ConditionExpression();
            c1.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            c1.AttributeName = "domainname";
            c1.Values = new object[] { domainName };

            FilterExpression f = new FilterExpression();
            // No FilterOperator is set; with a single condition the combining operator has no
            // effect on the result.
            f.Conditions = new  ConditionExpression[] {c1};

            QueryExpression q = new QueryExpression();
            q.EntityName = "systemuser";
            // All=true fetches every attribute; otherwise six named attributes are fetched,
            // including internalemailaddress, which the two name-based lookups below do not
            // request.
            if (All)
            {
                AllColumns allc = new AllColumns();
                q.ColumnSet = allc;
            } else
            {
                ColumnSet cs = new ColumnSet();
                cs.Attributes = new  String[] {"fullname", "firstname", "lastname", "domainname", "systemuserid", "internalemailaddress"};
                q.ColumnSet = cs;
            }
            q.Criteria = f;

            RetrieveMultipleRequest rm1 = new RetrieveMultipleRequest();
            // Dynamic entities are requested because each result is cast to DynamicEntity below;
            // typed entities would make that cast fail.
            rm1.ReturnDynamicEntities = true;
            rm1.Query = q;

            ADNDynSystemUser u = null;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByDomainName domainname : {0}", domainName), CRMTraceSwitch.Sw.Info);

                // Lookups always run in the admin context, so the result does not depend on what
                // the calling user is allowed to read.
                RetrieveMultipleResponse r = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(rm1);
                BusinessEntityCollection bu = r.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByDomainName bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

                // Only the first row is used; if several users share a domain name, the rest are
                // ignored silently, and an empty result leaves u null.
                if (bu.BusinessEntities.Length > 0) {
                    DynamicEntity dy = (DynamicEntity)bu.BusinessEntities[0];
                    u = new ADNDynSystemUser(wrapper3, new InternalDynamicEntity(dy));
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByDomainName existing systemUser found lastname: {0}, Id: {1}", u.lastname, u.systemuserid), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (SoapException sex)
            {
                // SoapException is caught first so the server's fault detail text
                // (Detail.InnerText) is logged along with the exception before rethrowing.
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByDomainName sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByDomainName wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByDomainName ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            // null here means the query ran and matched nothing.
            return u;

        }

        public override ADNDynSystemUser FindSystemUserByFirstLastName(string firstName,
                                                        string lastName,
                                                        bool CreateIfNotFound,
                                                        ref bool created)
        {
            // created is reset first so it reads false on every early return and on every path
            // that finds an existing user.
            created = false;
            // Only when both names are null or empty is the query skipped; if just one is missing,
            // the query still runs and compares that attribute with the missing value as given.
            if (String.IsNullOrEmpty(firstName) && String.IsNullOrEmpty(lastName)) return null;

            ColumnSet cs = new ColumnSet();
            cs.Attributes = new  String[] {"fullname", "firstname", "lastname", "domainname", "systemuserid"};

            ConditionExpression c1 = new ConditionExpression();
            c1.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            c1.AttributeName = "lastname";
            c1.Values = new object[] { lastName };

            ConditionExpression c2 = new ConditionExpression();
            c2.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            c2.AttributeName = "firstname";
            c2.Values = new object[] { firstName };

            FilterExpression f = new FilterExpression();
            // And means a user matches only when both first and last name are equal, e.g.
            // "Ann"/"Lee" does not match a user with first name "Anna" and last name "Lee".
            f.FilterOperator = LogicalOperator.And;
            f.Conditions = new  ConditionExpression[] {c1, c2};

            QueryExpression q = new QueryExpression();
            q.EntityName = "systemuser";
            q.ColumnSet = cs;
            q.Criteria = f;

            RetrieveMultipleRequest rm1 = new RetrieveMultipleRequest();
            rm1.ReturnDynamicEntities = true;
            rm1.Query = q;

            ADNDynSystemUser u = null;
            
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByFirstLastName firstname : {0}, lastname : {1}", firstName, lastName), CRMTraceSwitch.Sw.Info);

                RetrieveMultipleResponse r = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(rm1);
                BusinessEntityCollection bu = r.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByFirstLastName bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

                // The first match wins and CreateIfNotFound is ignored; a new user is created only
                // when the query returns no rows.
                if (bu.BusinessEntities.Length > 0) {
                    DynamicEntity dy = (DynamicEntity)bu.BusinessEntities[0];
                    u = new ADNDynSystemUser(wrapper3, new InternalDynamicEntity(dy));
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByFirstLastName existing systemUser found lastname: {0}, Id: {1}", u.lastname, u.systemuserid), CRMTraceSwitch.Sw.Info);
                }
                else
                {
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByFirstLastName not found creating firstname : {0}, lastname : {1}", firstName, lastName), CRMTraceSwitch.Sw.Info);
                        // The full name for the new record is built by wrapper3.MakeFullName from
                        // the first and last names, with an empty third part.
                        string fullName = wrapper3.MakeFullName(firstName, lastName, String.Empty); 
                        u = new ADNDynSystemUser(wrapper3, fullName);
                        u.firstname = firstName;
                        u.lastname = lastName;
                        // adminCreate returns the server-assigned id, which is copied into
                        // systemuserid so the returned wrapper refers to the stored record.
                        Guid crmId = u.adminCreate();
                        u.systemuserid = crmId;
                        // Set only after adminCreate has returned; if creation throws, created
                        // stays false and the exception is traced and rethrown.
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                // Same handling as the domain-name lookup: fault detail is logged and the
                // exception rethrown, so a failed create also reaches the caller.
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByFirstLastName sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByFirstLastName wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByFirstLastName ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            return u;
        }

        /// <summary>
        /// Looks up a system user by exact full name in the admin context and optionally creates
        /// one, reporting creation through created; the flow matches FindSystemUserByFirstLastName
        /// but with a single fullname condition.
        /// </summary>
        public ADNDynSystemUser FindSystemUserByNameRaw(string fullName,
                                                        bool CreateIfNotFound,
                                                        ref bool created)
        {
            created = false;
            // A null or empty fullName returns null without querying, and created stays false.
            if (String.IsNullOrEmpty(fullName)) return null;

            ColumnSet cs = new ColumnSet();
            cs.Attributes = new  String[] {"fullname", "firstname", "lastname", "domainname", "systemuserid"};

            ConditionExpression c1 = new ConditionExpression();
            c1.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            c1.AttributeName = "fullname";
            c1.Values = new object[] { fullName };

            FilterExpression f = new FilterExpression();
            f.Conditions = new  ConditionExpression[] {c1};

            QueryExpression q = new QueryExpression();
            q.EntityName = "systemuser";
            q.ColumnSet = cs;
            q.Criteria = f;

            RetrieveMultipleRequest rm1 = new RetrieveMultipleRequest();
            rm1.ReturnDynamicEntities = true;
            rm1.Query = q;

            ADNDynSystemUser u = null;
            
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByNameRaw fullname : {0}", fullName), CRMTraceSwitch.Sw.Info);

                RetrieveMultipleResponse r = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(rm1);
                BusinessEntityCollection bu = r.BusinessEntityCollection;

                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByNameRaw bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

                // As in the other lookups, only the first matching row is wrapped, and
                // CreateIfNotFound has no effect when any row matches.
                if (bu.BusinessEntities.Length > 0) {
                    DynamicEntity dy = (DynamicEntity)bu.BusinessEntities[0];
                    u = new ADNDynSystemUser(wrapper3, new InternalDynamicEntity(dy));
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByNameRaw existing systemUser found lastname: {0}, Id: {1}", u.lastname, u.systemuserid), CRMTraceSwitch.Sw.Info);
                }
                else
                {
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindSystemUserByNameRaw fullname not found creating : {0}", fullName), CRMTraceSwitch.Sw.Info);
                        // The new user is built from the full name alone; firstname and lastname
                        // are not set here, unlike the first/last-name lookup.
                        u = new ADNDynSystemUser(wrapper3, fullName);
                        Guid crmId = u.adminCreate();
                        u.systemuserid = crmId;
                        // created becomes true only after adminCreate succeeds and its id has been
                        // stored on the wrapper.
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByNameRaw sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByNameRaw wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindSystemUserByNameRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            // null is returned when nothing matched and CreateIfNotFound was false.
            return u;
        }

        #endregion
    }
}
