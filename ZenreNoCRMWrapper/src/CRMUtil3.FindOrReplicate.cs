/*
 * Looks up CRM records through a query service: it builds a query expression, sends it as a
 * RetrieveMultipleRequest through wrapper3.adminExecuteRaw, and wraps the first matching dynamic
 * entity in a typed object. The lead and the two entity lookups can also create the record through
 * a caller-supplied copy delegate when nothing matches, and report this through the ref flag
 * created. The discount lookup only searches and never creates. SOAP faults thrown by the create
 * delegate are traced and turned into a null result, while any exception from the query itself is
 * traced and rethrown. Every trace line is gated by CRMTraceSwitch, so tracing never changes the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Diagnostics;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil3: CRMUtil
    {
        /// <summary>
        /// Searches leads whose first and last names both equal those of wdyn2 and returns the
        /// first hit as an ADNDynLead. If there is no hit and CreateIfNotFound is set, it returns
        /// whatever fn builds from wdyn2 instead. Example: for "Ann" "Lee" with no match and
        /// CreateIfNotFound true, fn runs; created ends true only if fn returned a non-null lead.
        /// </summary>
        public override ADNDynLead FindLeadByName(ADNDynLead wdyn2, bool CreateIfNotFound,
            ref bool created, DynEntityCopyDelegate fn)
        {
            // Cleared first, so every exit path, including exceptions and the early null return,
            // leaves created false unless the delegate produced a record.
            created = false;
            ADNDynLead res = null;
            // The query is skipped only when both names are empty. If just one name is empty, the
            // search still runs and uses that empty value in its Equal condition.
            if (String.IsNullOrEmpty(wdyn2.firstname) && String.IsNullOrEmpty(wdyn2.lastname))
            {
                return null;
            }

            CRM3Server.ColumnSet columns = new CRM3Server.ColumnSet();
            // Only these four attributes are requested, so a lead found here carries just the
            // names and the id, not the full record.
            columns.Attributes = new string[] { "fullname", "firstname", "lastname", "leadid" };

            CRM3Server.ConditionExpression lastnameCond = new CRM3Server.ConditionExpression();
            lastnameCond.Operator = CRM3Server.ConditionOperator.Equal;
            lastnameCond.AttributeName = "lastname";
            lastnameCond.Values = new object[1] { wdyn2.lastname };

            CRM3Server.ConditionExpression firstnameCond = new CRM3Server.ConditionExpression();
            firstnameCond.Operator = CRM3Server.ConditionOperator.Equal;
            firstnameCond.AttributeName = "firstname";
            firstnameCond.Values = new object[1] { wdyn2.firstname };

            CRM3Server.FilterExpression filter = new CRM3Server.FilterExpression();
            // And means both names must match exactly; a lead matching only the last name is not
            // returned.
            filter.FilterOperator = CRM3Server.LogicalOperator.And;
            filter.Conditions = new CRM3Server.ConditionExpression[2] { lastnameCond, firstnameCond };

            CRM3Server.QueryExpression query = new CRM3Server.QueryExpression();
            query.EntityName = "lead";
            query.ColumnSet = columns;
            query.Criteria = filter;

            CRM3Server.RetrieveMultipleRequest request = new CRM3Server.RetrieveMultipleRequest();
            // Asks for dynamic entities; the casts to DynamicEntity below depend on this.
            request.ReturnDynamicEntities = true;
            request.Query = query;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindLeadByName firstname: {0},lastname: {1}"
                             , wdyn2.firstname, wdyn2.lastname), CRMTraceSwitch.Sw.Info);
                }
                // The response is cast to RetrieveMultipleResponse, which matches the request type
                // sent.
                CRM3Server.RetrieveMultipleResponse response =
                    (CRM3Server.RetrieveMultipleResponse)wrapper3.adminExecuteRaw(request);
                CRM3Server.BusinessEntityCollection bu = response.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindLeadByName bu.BusinessEntities.Length: {0}"
                             , bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }
                // When several leads share the name, the first one returned is used. The query
                // sets no ordering, so this code does not decide which lead that is.
                if (bu.BusinessEntities.Length >= 1)
                {
                    CRM3Server.DynamicEntity be = (CRM3Server.DynamicEntity)
                        bu.BusinessEntities[0];
                    // Wraps the raw entity with wrapper3 so the lead's properties, such as
                    // fullname and leadid traced below, can be read from it.
                    res = new ADNDynLead(wrapper3,
                        new InternalDynamicEntity(be));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                   CultureInfo.InvariantCulture
                                 , "[V]CRMUtil3 FindLeadByName existing lead found fullname: {0}, leadId: {1}"
                                 , res.fullname, res.leadid), CRMTraceSwitch.Sw.Info);
                    }
                }
                else if (CreateIfNotFound)
                {
                    //create new entity
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                  CultureInfo.InvariantCulture
                                , "[V]CRMUtil3 FindLeadByName not found creating firstname: {0},lastname: {1}."
                                , wdyn2.firstname, wdyn2.lastname), CRMTraceSwitch.Sw.Info);
                    }
                    try
                    {
                        // The delegate builds the new lead from the template wdyn2. A result that
                        // is not an ADNDynLead raises InvalidCastException, which is not a
                        // SoapException and so reaches the outer handler and is rethrown.
                        res = (ADNDynLead)fn(wdyn2);
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(String.Format(
                                      CultureInfo.InvariantCulture
                                    , "[E]CRMUtil3 FindLeadByName Create delegate failed ex: {0}-{1}"
                                    , ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                        }
                        // A SOAP fault during creation is swallowed: the caller gets null with
                        // created false instead of an exception.
                        res = null;
                    }
                    // created reflects only whether the delegate returned something. Finding an
                    // existing lead never sets it.
                    created = res != null;
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // Faults from the search itself, unlike those from the delegate, are traced with
                // the SOAP detail text and then rethrown.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindLeadByName  sex: {0}-{1}"
                            , sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindLeadByName  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                // Catches whatever the two handlers above do not, such as the cast failures, and
                // traces it before rethrowing. The handlers must stay ordered from specific to
                // general.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindLeadByName  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // Null when no lead matched and creation was off, was skipped, or failed with a SOAP
            // fault.
            return res;
        }

        /// <summary>
        /// Finds any entity type by its primary field: the entity named by wdyn2.SchemaName is
        /// searched for the record whose PrimaryFieldName equals wdyn2's PrimaryFieldStringValue.
        /// The first match is returned; otherwise the same optional create-through-delegate path as
        /// the lead lookup is followed.
        /// </summary>
        public override DynEntity FindOrReplicateEntity(
            DynEntity wdyn2, bool CreateIfNotFound, ref bool created,
            DynEntityCopyDelegate fn)
        {
            created = false;

            DynEntity res = null;

            // The match is on the string value of the primary field, compared with Equal.
            string uname = wdyn2.PrimaryFieldStringValue;
            // Unlike the lead lookup, all columns are fetched, so the returned entity holds the
            // full record.
            CRM3Server.AllColumns columns = new CRM3Server.AllColumns();

            CRM3Server.ConditionExpression cond =
                new CRM3Server.ConditionExpression();
            cond.Operator = CRM3Server.ConditionOperator.Equal;
            cond.AttributeName = wdyn2.PrimaryFieldName;
            cond.Values = new object[] { uname };

            CRM3Server.FilterExpression filter =
                new CRM3Server.FilterExpression();
            // A single condition, so the filter's logical operator is left at its default.
            filter.Conditions = new CRM3Server.ConditionExpression[] { cond };

            CRM3Server.QueryExpression query =
                new CRM3Server.QueryExpression();
            query.EntityName = wdyn2.SchemaName;
            query.ColumnSet = columns;
            query.Criteria = filter;

            CRM3Server.RetrieveMultipleRequest request =
                new CRM3Server.RetrieveMultipleRequest();
            request.ReturnDynamicEntities = true;
            request.Query = query;

            try
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                                   CultureInfo.InvariantCulture
                                 , "[V]CRMUtil3 FindOrReplicateEntity PrimaryFieldName : {0}, value: {1}"
                                 , wdyn2.PrimaryFieldName, uname), CRMTraceSwitch.Sw.Info);
                }
                CRM3Server.RetrieveMultipleResponse response =
                    (CRM3Server.RetrieveMultipleResponse)
                    wrapper3.adminExecuteRaw(request);

                CRM3Server.BusinessEntityCollection bu = response.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindOrReplicateEntity found: {0}"
                             , bu.BusinessEntities.Length > 0), CRMTraceSwitch.Sw.Info);
                }
                // Only the first match is used; further matches are ignored and not reported.
                if (bu.BusinessEntities.Length > 0)
                {
                    CRM3Server.DynamicEntity be = (CRM3Server.DynamicEntity)
                        bu.BusinessEntities[0];
                    // The factory chooses the wrapper object for the raw entity. The null third
                    // argument is passed as it stands.
                    res = DynEntity.CreateFromDynamicEntity(wrapper3
                        , new InternalDynamicEntity(be), null);
                   
                    // EntityID is filled from the value of the attribute named by PrimaryKeyName,
                    // so callers can use the id directly.
                    res.EntityID = res.KeyPropertyValue(res.PrimaryKeyName);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                   CultureInfo.InvariantCulture
                                 , "[V]CRMUtil3 FindOrReplicateEntity existing entity found PrimaryFieldName: {0}, Id: {1}"
                                 , uname, res.EntityID), CRMTraceSwitch.Sw.Info);
                    }

                }
                else if (CreateIfNotFound)
                {
                    //create new entity
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                  CultureInfo.InvariantCulture
                                , "[V]CRMUtil3 FindOrReplicateEntity not found creating : {0}", uname), CRMTraceSwitch.Sw.Info);
                    }
                    try
                    {
                        // No cast here: any DynEntity the delegate returns is accepted as the
                        // result.
                        res = fn(wdyn2);
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(String.Format(
                                      CultureInfo.InvariantCulture
                                    , "[E]CRMUtil3 FindOrReplicateEntity Create delegate failed ex: {0}-{1}"
                                    , ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                        }
                        // As in the lead lookup, a SOAP fault from creation yields null with
                        // created false rather than an exception.
                        res = null;
                    }
                    created = res != null;
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // Query faults are traced with their detail text and rethrown, so callers see the
                // search failure itself.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }


            // Null when nothing matched and no record was created.
            return res;
        }

        /// <summary>
        /// Generic variant that reports how many records matched through count, can collect every
        /// match into Results, and with onlyOne returns a record only when exactly one matched.
        /// Example: with 3 matches and onlyOne true, count is 3, the result is default(T), and
        /// Results, if given, receives all three.
        /// </summary>
        public override T FindOrReplicateEntity<T>(T wdyn2
            , bool CreateIfNotFound, ref bool created
            , DynEntityCopyDelegate fn, ResetWrapperHandler fnr, ref int count
            , bool onlyOne, List<DynEntity> Results)
        {
            // Reset at the start, as in the other lookups, so only a successful delegate call sets
            // it.
            created = false;

            // Stays default(T) when nothing usable is found, including the onlyOne case with
            // several matches.
            T res = default(T);

            string uname = wdyn2.PrimaryFieldStringValue;
            CRM3Server.AllColumns columns = new CRM3Server.AllColumns();

            CRM3Server.ConditionExpression cond =
                new CRM3Server.ConditionExpression();
            cond.Operator = CRM3Server.ConditionOperator.Equal;
            cond.AttributeName = wdyn2.PrimaryFieldName;
            cond.Values = new object[] { uname };

            CRM3Server.FilterExpression filter =
                new CRM3Server.FilterExpression();
            filter.Conditions = new CRM3Server.ConditionExpression[] { cond };

            CRM3Server.QueryExpression query =
                new CRM3Server.QueryExpression();
            query.EntityName = wdyn2.SchemaName;
            query.ColumnSet = columns;
            query.Criteria = filter;

            CRM3Server.RetrieveMultipleRequest request =
                new CRM3Server.RetrieveMultipleRequest();
            request.ReturnDynamicEntities = true;
            request.Query = query;

            try
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                                   CultureInfo.InvariantCulture
                                 , "[V]CRMUtil3 FindOrReplicateEntity<T> PrimaryFieldName : {0}, value: {1}"
                                 , wdyn2.PrimaryFieldName, uname), CRMTraceSwitch.Sw.Info);
                }
                CRM3Server.RetrieveMultipleResponse response =
                    (CRM3Server.RetrieveMultipleResponse)
                    wrapper3.adminExecuteRaw(request);

                CRM3Server.BusinessEntityCollection bu = response.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindOrReplicateEntity<T> found: {0}"
                             , bu.BusinessEntities.Length > 0), CRMTraceSwitch.Sw.Info);
                }

                // Set before branching, so when nothing matches count is 0 even if a record is
                // then created. Example: no match and a successful create give count 0 and created
                // true.
                count = bu.BusinessEntities.Length;

                if (bu.BusinessEntities.Length > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        CRM3Server.DynamicEntity be = (CRM3Server.DynamicEntity)
                            bu.BusinessEntities[i];

                        // Each match becomes a fresh T, initialised through the reset handler fnr
                        // rather than through wrapper3 as in the non-generic method.
                        T res2 = new T();
                        res2.InitTemplate(fnr
                           , new InternalDynamicEntity(be), null, null);

                        // The id is taken from PrimaryKeyGuidValue here, while the non-generic
                        // method uses KeyPropertyValue.
                        res2.EntityID = res2.PrimaryKeyGuidValue;
                        // Called on every instance built from a match, after its EntityID is set
                        // and before it is returned or listed.
                        res2.ResetCache(true);

                        // Only the first record can become the return value; later ones can only
                        // go into Results.
                        if (i == 0)
                        {
                            // Example: count 1 with onlyOne true returns the record; count 2 with
                            // onlyOne true leaves the result at default(T). With onlyOne false,
                            // the first record is returned whatever the count.
                            if (!onlyOne || count == 1)
                            {
                                res = res2;

                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(String.Format(
                                         CultureInfo.InvariantCulture
                                       , "[V]CRMUtil3 FindOrReplicateEntity<T> existing entity found PrimaryFieldName: {0}, Id: {1}"
                                       , uname, res.EntityID), CRMTraceSwitch.Sw.Info);
                                }
                            }
                        }
                        // With no list supplied, the loop stops after the first record, so the
                        // other matches are never wrapped even though count still reports them.
                        if (Results == null)
                        {
                            break;
                        }
                        // Every match is appended, including the one returned. The list is not
                        // cleared first, so earlier contents stay.
                        Results.Add(res2);
                    }
                }
                else if (CreateIfNotFound)
                {
                    //create new entity
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                  CultureInfo.InvariantCulture
                                , "[V]CRMUtil3 FindOrReplicateEntity<T> not found creating : {0}", uname), CRMTraceSwitch.Sw.Info);
                    }
                    try
                    {
                        // The created record must be a T, or the cast throws and the outer handler
                        // rethrows. Results is left unchanged on this path.
                        res = (T)fn(wdyn2);
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        if (CRMTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(String.Format(
                                      CultureInfo.InvariantCulture
                                    , "[E]CRMUtil3 FindOrReplicateEntity<T> Create delegate failed ex: {0}-{1}"
                                    , ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                        }
                        res = default(T);
                    }
                    // Relies on the default value being null, so created is true only when the
                    // delegate returned an object.
                    created = res != null;
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity<T> sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity<T> wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindOrReplicateEntity<T> ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                // Rethrown after tracing, as in the other lookups, so count may already have been
                // set when an exception leaves the method.
                throw;
            }


            // Summary trace of the outcome; it shows count together with whether a record is
            // returned, which separates the onlyOne case from no match.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(
                       CultureInfo.InvariantCulture
                     , "[V]CRMUtil3 FindOrReplicateEntity<T> END found: {0}, count : {1}"
                     , res != null, count), CRMTraceSwitch.Sw.Info);
            }


            // May be null even when count is above zero, in the onlyOne case with several matches.
            return res;
        }

        /// <summary>
        /// Searches for a discount with the exact low and high quantities and type flag, matching
        /// amount or percentage depending on that flag, that belongs to a discount type named
        /// discountTypeName. Nothing is created; null means no such discount.
        /// </summary>
        public override ADNDynDiscount FindDiscount(bool isAmountType, decimal lowQuantity, decimal highQuantity
            , decimal percentage, decimal amount, string discountTypeName)
        {
            ADNDynDiscount res = null;

            CRM3Server.AllColumns columns = new CRM3Server.AllColumns();

            CRM3Server.ConditionExpression cond = new CRM3Server.ConditionExpression();
            cond.Operator = CRM3Server.ConditionOperator.Equal;
            cond.AttributeName = "lowquantity";
            // The quantities are compared with Equal, so this finds a discount with exactly this
            // range, not one whose range contains a quantity.
            cond.Values = new object[] { lowQuantity };

            CRM3Server.ConditionExpression cond2 = new CRM3Server.ConditionExpression();
            cond2.Operator = CRM3Server.ConditionOperator.Equal;
            cond2.AttributeName = "highquantity";
            cond2.Values = new object[] { highQuantity };

            CRM3Server.ConditionExpression cond3 = new CRM3Server.ConditionExpression();
            cond3.Operator = CRM3Server.ConditionOperator.Equal;
            cond3.AttributeName = "isamounttype";
            // The flag is sent as the string form of the bool, "True" or "False", rather than as a
            // boolean value.
            cond3.Values = new string[] { isAmountType.ToString() };

            CRM3Server.ConditionExpression cond4 = new CRM3Server.ConditionExpression();
            cond4.Operator = CRM3Server.ConditionOperator.Equal;
            // Only one of the two values takes part in the search. Example: isAmountType false,
            // percentage 10 and amount 5 give the condition percentage = 10, and the amount is
            // only traced.
            if (isAmountType)
            {
                cond4.AttributeName = "amount";
                cond4.Values = new object[] { amount };
            }
            else
            {
                cond4.AttributeName = "percentage";
                cond4.Values = new object[] { percentage };
            }

            // Joins each discount to its discount type through discounttypeid, so the type's name
            // can be filtered on below.
            CRM3Server.LinkEntity link = new CRM3Server.LinkEntity();
            link.LinkFromEntityName = "discount";
            link.LinkFromAttributeName = "discounttypeid";
            link.LinkToEntityName = "discounttype";
            link.LinkToAttributeName = "discounttypeid";


            CRM3Server.ConditionExpression cond5 = new CRM3Server.ConditionExpression();
            cond5.AttributeName = "name";
            cond5.Operator = CRM3Server.ConditionOperator.Equal;
            // Applied to the linked discount type, so only discounts whose type has exactly this
            // name qualify.
            cond5.Values = new object[] { discountTypeName };

            link.LinkCriteria = new CRM3Server.FilterExpression();
            link.LinkCriteria.Conditions = new CRM3Server.ConditionExpression[] { cond5 };

            CRM3Server.FilterExpression filter = new CRM3Server.FilterExpression();
            filter.Conditions = new CRM3Server.ConditionExpression[] { cond, cond2, cond3, cond4 };
            // All four discount conditions must hold, in addition to the link criteria on the type
            // name.
            filter.FilterOperator = CRM3Server.LogicalOperator.And;

            CRM3Server.QueryExpression query = new CRM3Server.QueryExpression();
            query.EntityName = "discount";
            query.ColumnSet = columns;
            query.Criteria = filter;
            // Without attaching the link, the type-name condition would not be applied and
            // discounts of any type could match.
            query.LinkEntities = new CRM3Server.LinkEntity[] { link };

            CRM3Server.RetrieveMultipleRequest request = new CRM3Server.RetrieveMultipleRequest();
            request.ReturnDynamicEntities = true;
            request.Query = query;
            try
            {

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindDiscount BEG discountTypeName: {0}, isAmountType: {1}, lowQuantity: {2}, highQuantity: {3}, amount: {4}, percentage: {5}"
                             , discountTypeName, isAmountType, lowQuantity, highQuantity, amount, percentage), CRMTraceSwitch.Sw.Info);
                }
                CRM3Server.RetrieveMultipleResponse response = (CRM3Server.RetrieveMultipleResponse)
                    wrapper3.adminExecuteRaw(request);

                CRM3Server.BusinessEntityCollection bu = response.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                               CultureInfo.InvariantCulture
                             , "[V]CRMUtil3 FindDiscount found: {0}"
                             , bu.BusinessEntities.Length > 0), CRMTraceSwitch.Sw.Info);
                }

                // If several discounts match, the first one returned is used.
                if (bu.BusinessEntities.Length > 0)
                {
                    CRM3Server.DynamicEntity be = (CRM3Server.DynamicEntity)
                        bu.BusinessEntities[0];

                    res = new ADNDynDiscount(wrapper3, new InternalDynamicEntity(be), null, null);

                    // EntityID is read from the discountid attribute, the key of the discount
                    // entity queried here.
                    res.EntityID = res.KeyPropertyValue("discountid");

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                                   CultureInfo.InvariantCulture
                                 , "[V]CRMUtil3 FindDiscount existing discount found Id: {0}."
                                 , res.EntityID), CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // Query faults are traced with their detail text and rethrown; this method has no
                // delegate path that swallows them.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindDiscount sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindDiscount wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                              CultureInfo.InvariantCulture
                            , "[E]CRMUtil3 FindDiscount ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // Null when no discount of that type matched all the conditions.
            return res;
        }
    }
}
