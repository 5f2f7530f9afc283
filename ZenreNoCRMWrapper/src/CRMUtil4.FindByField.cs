/*
 * Looks up CRM 4 records and wraps them in the wrapper's entity classes. Each method builds a
 * RetrieveMultipleRequest, from an equality filter or from a query the caller supplies, and runs
 * it through wrapper4.adminExecuteRaw. The single-result lookups take the first match and, when
 * CreateIfNotFound is set, create a record holding the searched value and report this through the
 * created flag. The generic lookups build one T per match, report the server's match count and can
 * collect every match into a caller-supplied list. Every method traces through CRMTraceSwitch and
 * rethrows what it catches, except that a SOAP failure while creating in the non-generic field
 * search yields null instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Web.Services.Protocols;
using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
	public partial class CRMUtil4 : CRMUtil
	{
        /// <summary>
		/// FindEntityByStringField, without cache
		/// </summary>
        public override  DynEntity FindEntityByStringField(string SchemaName, string searchFieldName, string searchFieldValue, bool CreateIfNotFound, ref bool created)
        {
            // created is cleared first so the early null return, a not-found result and a failed
            // create all leave it false; it turns true only after a record is actually created.
            created = false;
            // A null or empty value returns null without querying or creating, even when
            // CreateIfNotFound is true.
            if (string.IsNullOrEmpty(searchFieldValue))
                return null;

            // The only condition is searchFieldName equal to searchFieldValue, so the filter's
            // logical operator has no effect here.
            ConditionExpression ce = new ConditionExpression();
            ce.Operator = ConditionOperator.Equal;
            ce.AttributeName = searchFieldName;
            ce.Values = new object[] { searchFieldValue };

            FilterExpression fe = new FilterExpression();
            fe.Conditions = new ConditionExpression[] { ce };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = SchemaName;
            // AllColumns asks the server for every attribute, so the wrapped entity comes back
            // fully populated.
            qe.ColumnSet = new AllColumns();

            qe.Criteria = fe;

            RetrieveMultipleRequest emRequest =
                new RetrieveMultipleRequest();

            // ReturnDynamicEntities makes the service return DynamicEntity instances, which the
            // cast of the first result relies on.
            emRequest.ReturnDynamicEntities = true;
            emRequest.Query = qe;

            DynEntity obj = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField searchFieldName : {0}, value: {1}", searchFieldName, searchFieldValue),
                    CRMTraceSwitch.Sw.Info);


                // The request runs through adminExecuteRaw, and the result is cast to
                // RetrieveMultipleResponse to match the request type.
                RetrieveMultipleResponse emResponse = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(emRequest);

                BusinessEntityCollection bu = emResponse.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField found: {0}", (bu.BusinessEntities.Length > 0)),
                    CRMTraceSwitch.Sw.Info);

                // Only the first match is used. If several records share the value, the rest are
                // ignored, and because the query sets no ordering, the server decides which one
                // comes first.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[0];

                    obj = DynEntity.CreateFromDynamicEntity(wrapper4, new InternalDynamicEntity(de), null);

                    // EntityID is copied from the entity's primary key value so that later calls
                    // on obj can address the stored record.
                    obj.EntityID = obj.PrimaryKeyGuidValue;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField existing entity found searchFieldName: {0}, Id: {1}", searchFieldValue, obj.EntityID),
                    CRMTraceSwitch.Sw.Info);
                }
                else if (CreateIfNotFound)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField not found creating : {0}", searchFieldValue),
                    CRMTraceSwitch.Sw.Info);

                    // Create path: an empty entity of SchemaName is built, and its owner is set
                    // from the user id before adminCreate, so the new record is created with that
                    // owner.
                    obj = DynEntity.CreateEmptyDynamicEntity(wrapper4, SchemaName);
                    obj.SetOwnerFromUserId();
                    try
                    {
                        // Only the searched field is filled in, so a repeat call with the same
                        // arguments finds this record instead of creating another.
                        obj.AddStringProperty(searchFieldName, searchFieldValue);
                        // adminCreate returns the new record's Guid, which becomes EntityID;
                        // created is set only after this succeeds.
                        Guid createdGuid = obj.adminCreate();
                        obj.EntityID = createdGuid;
                        created = true;
                    }
                    catch (SoapException sex)
                    {
                        // A SOAP failure during create is traced and absorbed: obj becomes null
                        // and created stays false, so the caller gets the same result as not
                        // found. Other exception types from the create still reach the outer
                        // handlers.
                        if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                             string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField Create failed ex: {0}-{1}", sex, sex.Detail.InnerText),
                             CRMTraceSwitch.Sw.Info);
                        
                        obj = null;
                    }
                }
            }

            catch (SoapException sex)
            {
                // The outer handlers only trace, then rethrow with a bare throw, so the caller
                // receives the original exception with its stack intact.
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField  sex: {0}-{1}", sex, sex.Detail.InnerText),
                    CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                              string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField  wx: {0}", wx),
                              CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField  ex: {0}", ex),
                    CRMTraceSwitch.Sw.Info);
                throw;

            }
            // The result is null when nothing matched and CreateIfNotFound was false, or when the
            // create failed with a SOAP error.
            return obj;
        }


        /// <summary>
        /// FindEntityByStringField 
        /// </summary>
        public override T FindEntityByStringField<T>(string SchemaName, string searchFieldName, string searchFieldValue,
            ResetWrapperHandler fn, ref int count, bool onlyOne, List<DynEntity> Results)
        {
            // An empty value returns null before count or Results are touched, so count keeps
            // whatever value the caller passed in.
            if (string.IsNullOrEmpty(searchFieldValue))
                return null;

            ConditionExpression ce = new ConditionExpression();
            ce.Operator = ConditionOperator.Equal;
            ce.AttributeName = searchFieldName;
            ce.Values = new object[] { searchFieldValue };

            FilterExpression fe = new FilterExpression();
            fe.Conditions = new ConditionExpression[] { ce };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = SchemaName;
            qe.ColumnSet = new AllColumns();

            qe.Criteria = fe;

            RetrieveMultipleRequest emRequest =
                new RetrieveMultipleRequest();

            emRequest.ReturnDynamicEntities = true;
            emRequest.Query = qe;

            T obj = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField<T> searchFieldName : {0}, value: {1}", searchFieldName, searchFieldValue),
                    CRMTraceSwitch.Sw.Info);


                // Same request shape as the non-generic overload: one equality condition with all
                // columns requested.
                RetrieveMultipleResponse emResponse = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(emRequest);

                BusinessEntityCollection bu = emResponse.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField<T> found: {0}", (bu.BusinessEntities.Length > 0)),
                    CRMTraceSwitch.Sw.Info);

                // count is the total number of server matches, even when the loop below stops
                // early or when onlyOne suppresses the return value. For example, with three
                // matches and onlyOne true, count is 3, the method returns null, and a non-null
                // Results receives all three objects.
                count = bu.BusinessEntities.Length;
                for (int i = 0; i < count; ++i)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[i];
                    // T must allow new T() and null, so it is a class with a parameterless
                    // constructor. Each match gets its own instance, initialised from the raw
                    // entity with the caller's fn handler.
                    T o = new T();
                    o.InitTemplate(fn, new InternalDynamicEntity(de), null, null);
                    o.EntityID = o.PrimaryKeyGuidValue;
                    // ResetCache(true) runs for every match because this query always requests all
                    // columns; FindEntityByQuery makes the same call only in that case.
                    o.ResetCache(true);
                    // Only the first match can become the return value.
                    if (i == 0)
                    {
                        // With onlyOne set, more than one match counts as ambiguous and obj stays
                        // null. For example, onlyOne true with count 2 returns null, while both
                        // objects still go into Results. Without onlyOne, the first match is
                        // returned whatever the count.
                        if (!onlyOne || count == 1)
                        {
                            obj = o;
                            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField<T> existing entity found searchFieldName: {0}, Id: {1}", searchFieldValue, obj.EntityID),
                                CRMTraceSwitch.Sw.Info);
                        }
                    }

                    // Without a Results list, the loop stops after the first entity because later
                    // ones could never be returned; count still holds the full total.
                    if (Results == null)
                        break;

                    Results.Add(o);
                }
            }

            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField<T>  sex: {0}-{1}", sex, sex.Detail.InnerText),
                    CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                              string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField<T>  wx: {0}", wx),
                              CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByStringField<T>  ex: {0}", ex),
                    CRMTraceSwitch.Sw.Info);
                throw;

            }
            // The closing trace reports whether an object is returned and the match count; it runs
            // only on the success path, since every exception is rethrown above.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                 string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByStringField<T> END found: {0}, count : {1}", obj != null, count),
                 CRMTraceSwitch.Sw.Info);
            
            return obj;
        }


        /// <summary>
        /// FindEntityByQuery
        /// </summary>
        public override T FindEntityByQuery<T>(string SchemaName, InternalQueryExpression qe,
            ResetWrapperHandler fn, ref int count, bool onlyOne, List<DynEntity> Results)
        {

            // The trace reads EntityName and ColumnSet from the caller's query, because no filter
            // is built here.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                   string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByQuery<T> BEG T: {0}, EntityName : {1}, ColumnSet: {2}",
                typeof(T), qe.EntityName, qe.ColumnSet),
                   CRMTraceSwitch.Sw.Info);

            // The caller's query is sent as the CRM 4 QueryExpression it casts to, so entity name,
            // columns and criteria all come from qe.
            QueryExpression _qe = (QueryExpression)qe;

            RetrieveMultipleRequest emRequest =
                new RetrieveMultipleRequest();

            // DynamicEntity results are requested here too, because each result is cast to
            // DynamicEntity in the loop.
            emRequest.ReturnDynamicEntities = true;
            emRequest.Query = _qe;


            T obj = null;
            try
            {
                RetrieveMultipleResponse emResponse = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(emRequest);

                BusinessEntityCollection bu = emResponse.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByQuery<T> found: {0}", (bu.BusinessEntities.Length > 0)),
                    CRMTraceSwitch.Sw.Info);

                // count has the same meaning as in the field search: all server matches,
                // regardless of onlyOne or an early break.
                count = bu.BusinessEntities.Length;
                for (int i = 0; i < count; ++i)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[i];
                    T o = new T();
                    // Each result is wrapped in a fresh T initialised with fn, just as in
                    // FindEntityByStringField<T>.
                    o.InitTemplate(fn, new InternalDynamicEntity(de), null, null);
                    o.EntityID = o.PrimaryKeyGuidValue;
                    // ResetCache(true) is called only when the query asked for AllColumns, that
                    // is, when the entity carries every attribute. With a narrower ColumnSet, the
                    // object is left as InitTemplate set it up.
                    if (_qe.ColumnSet is AllColumns)
                    {
                        o.ResetCache(true);
                    }

                    if (i == 0)
                    {
                        // The same rule as in the field search: onlyOne with more than one match
                        // returns null, while count and Results still reflect every match.
                        if (!onlyOne || count == 1)
                        {
                            obj = o;
                            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                                string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByQuery<T> existing entity found CrmId: {0}", obj.EntityID),
                                CRMTraceSwitch.Sw.Info);
                        }
                    }

                    // With no Results list, only the first entity is built before the loop exits.
                    if (Results == null)
                        break;

                    Results.Add(o);
                }
            }

            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByQuery<T>  sex: {0}-{1}", sex, sex.Detail.InnerText),
                    CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                              string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByQuery<T>  wx: {0}", wx),
                              CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindEntityByQuery<T>  ex: {0}", ex),
                    CRMTraceSwitch.Sw.Info);
                throw;

            }
            // The result is null when there were no matches, or when onlyOne was set and the
            // server returned more than one.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntityByQuery<T> END found: {0}, count : {1}", obj != null, count),
                CRMTraceSwitch.Sw.Info);
            
            return obj;
        }
        #region stuff for accounts

        /// <summary>
        /// Finds an account whose name equals searchedCompany exactly and wraps the first match in
        /// TELVELORDynAccount. When CreateIfNotFound is set and nothing matches, it creates an
        /// account with that name.
        /// </summary>
        public TELVELORDynAccount FindAccountByNameRaw(string searchedCompany, bool CreateIfNotFound, ref bool created)
        {
            // created starts false so that every return path that creates nothing reports false.
            created = false;
            if (string.IsNullOrEmpty(searchedCompany))
                return null;
           
            // Only name and accountid are fetched, so a found account object carries just those
            // two attributes.
            ColumnSet colSet = new ColumnSet();
            colSet.Attributes = new string[] { "name", "accountid" };

            // An exact, single-condition match on the account name.
            ConditionExpression ce = new ConditionExpression();
            ce.Operator = ConditionOperator.Equal;
            ce.AttributeName = "name";
            ce.Values = new object[] { searchedCompany };
            
            FilterExpression fe = new FilterExpression();
            fe.Conditions = new ConditionExpression[] { ce };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = "account";
            qe.ColumnSet = colSet;

            qe.Criteria = fe;

            RetrieveMultipleRequest emRequest =
                new RetrieveMultipleRequest();

            emRequest.ReturnDynamicEntities = true;
            emRequest.Query = qe;

            TELVELORDynAccount obj = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindAccountByNameRaw name : {0}", searchedCompany),
                    CRMTraceSwitch.Sw.Info);

                // Any failure from the query propagates to the handlers below.
                RetrieveMultipleResponse emResponse = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(emRequest);

                BusinessEntityCollection bu = emResponse.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindAccountByNameRaw bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length),
                    CRMTraceSwitch.Sw.Info);

                // Only the first of possibly several accounts with the same name is used.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[0];
                    // The account is wrapped directly through the TELVELORDynAccount constructor
                    // rather than through DynEntity.CreateFromDynamicEntity.
                    obj = new TELVELORDynAccount(wrapper4, new InternalDynamicEntity(de));
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindAccountByNameRaw existing company found name: {0}, accountId: {1}", obj.name, obj.accountid),
                        CRMTraceSwitch.Sw.Info);
                    
                }
                else if (CreateIfNotFound)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindAccountByNameRaw account name not found creating : {0}", searchedCompany),
                        CRMTraceSwitch.Sw.Info);
                    
                    // The account is built from the name alone and created as it is. Unlike in
                    // FindEntityByStringField, any SOAP failure here is not absorbed and reaches
                    // the rethrowing handlers.
                    obj = new TELVELORDynAccount(wrapper4, searchedCompany);
                    Guid createdGuid = obj.adminCreate();
                    obj.EntityID = createdGuid;
                    // created turns true only after adminCreate has returned the new id.
                    created = true;
                }
            }

            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindAccountByNameRaw  sex: {0}-{1}", sex, sex.Detail.InnerText),
                    CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                              string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindAccountByNameRaw  wx: {0}", wx),
                              CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindAccountByNameRaw  ex: {0}", ex),
                    CRMTraceSwitch.Sw.Info);
                throw;

            }
            return obj;
        }
        #endregion

        #region stuff for contacts
        /// <summary>
        /// Finds a contact whose fullname or lastname equals the given string and wraps the first
        /// match. When CreateIfNotFound is set and nothing matches, it creates a contact from that
        /// string.
        /// </summary>
        public override TELVELORDynContact FindContactByName(string fullName, bool CreateIfNotFound, ref bool created)
        {
            created = false;
            // An empty name returns null with no query, leaving created false.
            if (string.IsNullOrEmpty(fullName))
                return null;

            TELVELORDynContact obj = null;

            ColumnSet colSet = new ColumnSet();

            // Only the name fields and contactid are fetched, so a found contact carries just
            // these four attributes.
            colSet.Attributes = new string[] { "fullname", "firstname", "lastname", "contactid" };

            ConditionExpression ceFN = new ConditionExpression();
            ceFN.Operator = ConditionOperator.Equal;
            ceFN.AttributeName = "fullname";
            ceFN.Values = new object[] { fullName };

            // The same input string is also compared with lastname. For example, "Smith" matches a
            // contact whose last name is Smith even though that contact's full name is longer.
            ConditionExpression ceLN = new ConditionExpression();
            ceLN.Operator = ConditionOperator.Equal;
            ceLN.AttributeName = "lastname";
            ceLN.Values = new object[] { fullName };

            FilterExpression fe = new FilterExpression();
            // Or makes either condition enough to match, which widens the set of candidates.
            fe.FilterOperator = LogicalOperator.Or;
            fe.Conditions = new ConditionExpression[] { ceFN, ceLN };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = "contact";
            qe.ColumnSet = colSet;

            qe.Criteria = fe;

            RetrieveMultipleRequest emRequest =
                new RetrieveMultipleRequest();

            emRequest.ReturnDynamicEntities = true;
            emRequest.Query = qe;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName fullname: {0}", fullName),
                    CRMTraceSwitch.Sw.Info);

                // The query runs through adminExecuteRaw, like the other lookups.
                RetrieveMultipleResponse emResponse = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(emRequest);

                BusinessEntityCollection bu = emResponse.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName found: {0}", bu.BusinessEntities.Length > 0),
                    CRMTraceSwitch.Sw.Info);
                
                // Only the first match is used; with the Or filter, several contacts can match,
                // for example everyone sharing a last name.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[0];
                    // The contact is wrapped directly through the TELVELORDynContact constructor
                    // with the raw entity.
                    obj = new TELVELORDynContact(wrapper4, new InternalDynamicEntity(de));
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName existing contact found fullname: {0}, contactId: {1}", obj.fullname, obj.contactid),
                        CRMTraceSwitch.Sw.Info);
                }
                else if (CreateIfNotFound)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName not found creating fullname: {0}.", fullName),
                        CRMTraceSwitch.Sw.Info);
                    
                    // The new contact is built from string.Empty and the whole fullName string.
                    // Its owner is then set from the user id before adminCreate.
                    obj = new TELVELORDynContact(wrapper4, string.Empty, fullName);
                    obj.SetOwnerFromUserId();
                    Guid createdGuid = obj.adminCreate();
                    obj.EntityID = createdGuid;
                    // created turns true only once adminCreate has succeeded. Any failure before
                    // that is rethrown by the handlers below, leaving created false.
                    created = true;
                }
            }

            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  sex: {0}-{1}", sex, sex.Detail.InnerText),
                    CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                              string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  wx: {0}", wx),
                              CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  ex: {0}", ex),
                    CRMTraceSwitch.Sw.Info);
                throw;

            }
            // The result is null only when no contact matched and CreateIfNotFound was false.
            return obj;
        }
        #endregion
    }
}
