/*
 * Looks up CRM records by sending RetrieveMultiple requests through wrapper3.adminExecuteRaw. Each
 * request is built either from equality conditions or from a query the caller supplies, and asks
 * for dynamic entities. The non-generic lookups return the first match, and can create the record
 * through adminCreate when nothing matches, reporting that through the created flag. The generic
 * lookups build one T per returned entity with Activator and InitTemplate, set its EntityID from
 * its primary key, report the match count and can fill a Results list. Each method traces before
 * and after the call when CRMTraceSwitch allows it, and logs then rethrows any exception.
 */
using System;
using System.Collections.Generic;

using ZenreNo.CRMWrapper.CRM3Server;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Diagnostics;
using Microsoft.Win32;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil3 : CRMUtil
    {
        /// <summary>
        /// Returns the first SchemaName record whose PrimaryFieldName equals strVal. When none
        /// matches and CreateIfNotFound is set, it creates one holding only that field. created
        /// becomes true only after adminCreate has returned an id, so a failed create leaves it
        /// false. A null or empty strVal returns null without contacting the server. With no match
        /// and CreateIfNotFound false, the result is null.
        /// </summary>
        public override ZenreNo.CRMWrapper.DynEntity FindEntityByStringField(String SchemaName, String PrimaryFieldName, String strVal, Boolean CreateIfNotFound, ref Boolean created)
        {
            // created is cleared before the empty-value check, so the early return and any thrown
            // exception both leave it false.
            created = false;
            if (String.IsNullOrEmpty(strVal))
                return null;

            // A single Equal condition on the given field, so the filter's logical operator is
            // never relevant here.
            ConditionExpression ce = new ConditionExpression();
            ce.Operator = ConditionOperator.Equal;
            ce.AttributeName = PrimaryFieldName;
            ce.Values = new object[] { strVal };

            FilterExpression filter = new FilterExpression();
            filter.Conditions = new ConditionExpression[] { ce };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = SchemaName;
            // AllColumns requests every attribute, so the wrapped entity is fully populated rather
            // than holding a subset.
            qe.ColumnSet = new AllColumns();

            qe.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            // ReturnDynamicEntities makes the service return DynamicEntity objects, which the cast
            // in the match branch depends on.
            req.ReturnDynamicEntities = true;
            req.Query = qe;

            ZenreNo.CRMWrapper.DynEntity dyn = null;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindEntityByStringField PrimaryFieldName : {0}, value: {1}",
                        PrimaryFieldName, strVal),
                        CRMTraceSwitch.Sw.Info);
                }
                // The cast assumes the service answers a RetrieveMultipleRequest with a
                // RetrieveMultipleResponse.
                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection beo = resp.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindEntityByStringField found: {0}",
                        beo.BusinessEntities.Length > 0),
                        CRMTraceSwitch.Sw.Info);
                }
                // Only the first match is used. When several records share the value, the query
                // sets no ordering, so which one comes first is up to the server.
                if (beo.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)beo.BusinessEntities[0];
                    // The raw entity is wrapped with a null third argument, and EntityID is then
                    // copied from the primary key so callers can read the id the same way for
                    // found and created records.
                    dyn = DynEntity.CreateFromDynamicEntity(wrapper3, new InternalDynamicEntity(de), null);

                    dyn.EntityID = dyn.PrimaryKeyGuidValue;
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "[V]CRMUtil3 FindEntityByStringField existing entity found PrimaryFieldName: {0}, Id: {1}",
                            strVal, dyn.EntityID),
                            CRMTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    // With CreateIfNotFound false the method falls through and returns null with
                    // created still false.
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "[V]CRMUtil3 FindEntityByStringField not found creating : {0}",
                                strVal),
                                CRMTraceSwitch.Sw.Info);
                        }
                        // The new entity carries only the searched field. adminCreate returns the
                        // server-assigned id, which becomes EntityID before created is flagged.
                        dyn = DynEntity.CreateEmptyDynamicEntity(wrapper3, SchemaName);
                        dyn.AddStringProperty(PrimaryFieldName, strVal);
                        Guid id = dyn.adminCreate();
                        dyn.EntityID = id;
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                // The SOAP fault's Detail inner text is logged next to the exception because the
                // detail element holds the server's own error information.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
                // A bare throw rethrows the same exception with its stack trace, so this handler's
                // only effect is the trace line.
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                // The general handler only sees exceptions not already taken by the SoapException
                // and CRMWrapperException clauses above it, and it also just traces and rethrows.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField  ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            // Holds the found entity, the newly created one, or null.
            return dyn;
        }

        /// <summary>
        /// T is created with Activator and initialised through InitTemplate with the fn handler.
        /// count receives the number of matches. The return value is the first match, except that
        /// with onlyOne set and more than one match it is null. For example, three matches with
        /// onlyOne true return null with count 3, while onlyOne false returns the first with count
        /// 3. Results, when given, receives every match in server order, including the returned
        /// one.
        /// </summary>
        public override T FindEntityByStringField<T>(String SchemaName, String searchFieldName, String searchFieldValue,
            ZenreNo.CRMWrapper.ResetWrapperHandler fn,
            ref Int32 count,
            bool onlyOne,
            List<ZenreNo.CRMWrapper.DynEntity> Results)
        {
            // count is zeroed before the empty-value check, so an early null return reports zero
            // matches.
            count = 0;
            if (String.IsNullOrEmpty(searchFieldValue))
                return null;

            ConditionExpression ce = new ConditionExpression();
            ce.Operator = ConditionOperator.Equal;
            ce.AttributeName = searchFieldName;
            ce.Values = new object[] { searchFieldValue };

            FilterExpression filter = new FilterExpression();
            filter.Conditions = new ConditionExpression[] { ce };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = SchemaName;
            qe.ColumnSet = new AllColumns();

            qe.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = qe;

            T dyn = null;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindEntityByStringField<T> searchFieldName : {0}, value: {1}",
                        searchFieldName, searchFieldValue),
                        CRMTraceSwitch.Sw.Info);
                }
                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection beo = resp.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindEntityByStringField<T> found: {0}",
                        beo.BusinessEntities.Length > 0),
                        CRMTraceSwitch.Sw.Info);
                }

                // count is the full size of the server result. It is not reduced when the loop
                // stops early because Results is null.
                count = beo.BusinessEntities.Length;
                for (int i = 0; i < count; i++)
                {
                    DynamicEntity de = (DynamicEntity)beo.BusinessEntities[i];
                    // Activator.CreateInstance<T> needs T to have a parameterless constructor.
                    // Each match gets its own instance.
                    T dyn1 = Activator.CreateInstance<T>();
                    // The order here is InitTemplate, then ResetCache(true), then reading
                    // PrimaryKeyGuidValue into EntityID. FindEntityByQuery reads the key first and
                    // calls ResetCache only for all-column queries.
                    dyn1.InitTemplate(fn, new InternalDynamicEntity(de), null, null);
                    dyn1.ResetCache(true);
                    dyn1.EntityID = dyn1.PrimaryKeyGuidValue;
                    // Only the first entity can become the return value. The onlyOne test lets it
                    // through only when it is the sole match.
                    if (i == 0)
                    {
                        if (!onlyOne || count == 1)
                        {
                            dyn = dyn1;
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "[V]CRMUtil3 FindEntityByStringField<T> existing entity found searchFieldName: {0}, Id: {1}",
                                    searchFieldValue, dyn.EntityID),
                                    CRMTraceSwitch.Sw.Info);
                            }
                        }
                    }
                    // Without a Results list the loop stops after the first entity, so later
                    // matches are counted but never built.
                    if (Results == null)
                        break;

                    Results.Add(dyn1);
                }// retrevied list
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField<T>  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField<T>  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByStringField<T>  ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // The closing trace shows whether a value is being returned. That is false both when
            // nothing matched and when an onlyOne search was ambiguous.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 FindEntityByStringField<T> END found: {0}, count : {1}",
                    !(dyn == null), count),
                    CRMTraceSwitch.Sw.Info);
            }
            // Returns the first match, null for no match or empty input, or null for an ambiguous
            // onlyOne search with count above one.
            return dyn;
        }

        /// <summary>
        /// Runs a query the caller built instead of a single equality condition. Otherwise it
        /// follows the same count, onlyOne and Results rules as the generic string-field lookup.
        /// count is assigned only once the service answers, so if the request throws, count keeps
        /// whatever value the caller passed in. There is no empty-input guard, and the verbose
        /// trace reads qe before the request.
        /// </summary>
        public override T FindEntityByQuery<T>(String SchemaName, InternalQueryExpression qe,
            ZenreNo.CRMWrapper.ResetWrapperHandler fn,
            ref Int32 count,
            bool onlyOne,
            List<ZenreNo.CRMWrapper.DynEntity> Results)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(
                  System.Globalization.CultureInfo.InvariantCulture,
                  "[V]CRMUtil3 FindEntityByQuery<T> BEG T: {0}, EntityName : {1}, ColumnSet: {2}",
                  typeof(T), qe.EntityName, qe.ColumnSet),
                  CRMTraceSwitch.Sw.Info);
            }

            // The cast turns the wrapper's query type into the service QueryExpression the request
            // needs. SchemaName is not used here, because the query carries its own entity name.
            QueryExpression qe3 = (QueryExpression)qe;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = qe3;

            T dyn = null;

            try
            {

                // The response's entities are used as DynamicEntity objects because
                // ReturnDynamicEntities is set above.
                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection beo = resp.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindEntityByQuery<T> found: {0}",
                        beo.BusinessEntities.Length > 0),
                        CRMTraceSwitch.Sw.Info);
                }

                count = beo.BusinessEntities.Length;
                for (int i = 0; i < count; i++)
                {
                    DynamicEntity de = (DynamicEntity)beo.BusinessEntities[i];
                    T dyn1 = Activator.CreateInstance<T>();
                    dyn1.InitTemplate(fn, new InternalDynamicEntity(de), null, null);
                    // EntityID is read from the primary key right after InitTemplate, before any
                    // ResetCache call.
                    dyn1.EntityID = dyn1.PrimaryKeyGuidValue;

                    // ResetCache(true) runs only when the query asked for all columns. With a
                    // restricted ColumnSet the instance is left as InitTemplate built it.
                    if (qe3.ColumnSet is AllColumns)
                    {
                        dyn1.ResetCache(true);
                    }

                    // Same first-match rule as the string-field lookup: the first entity is
                    // returned only when onlyOne is false or it is the only match.
                    if (i == 0)
                    {
                        if (!onlyOne || count == 1)
                        {
                            dyn = dyn1;
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "[V]CRMUtil3 FindEntityByQuery<T> existing entity found CrmId: {0}",
                                    dyn.EntityID),
                                    CRMTraceSwitch.Sw.Info);
                            }
                        }
                    }
                    // When no Results list is given, only the first entity is built, even though
                    // count reports them all.
                    if (Results == null)
                        break;

                    Results.Add(dyn1);
                }// retrevied list
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByQuery<T>  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByQuery<T>  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindEntityByQuery<T>  ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 FindEntityByQuery<T> END found: {0}, count : {1}",
                    !(dyn == null), count),
                    CRMTraceSwitch.Sw.Info);
            }
            // The return value is null for no match and for an ambiguous onlyOne result.
            return dyn;
        }

        #region Accounts

        /// <summary>
        /// Looks up an account by exact name, fetches only name and accountid, and can create the
        /// account when none matches. It is not an override, so it is reached only through a
        /// CRMUtil3 reference. created is an out parameter here, unlike the ref flag of the
        /// overridden lookups, and it is set false at the start and true only after a successful
        /// create.
        /// </summary>
        public TELVELORDynAccount FindAccountByNameRaw(String searchedCompany, Boolean CreateIfNotFound, out Boolean created)
        {
            created = false;
            if (String.IsNullOrEmpty(searchedCompany))
                return null;

            ColumnSet cols = new ColumnSet();
            // Only name and accountid are requested, so a found account wrapper carries just those
            // two attributes.
            cols.Attributes = new string[] { TELVELORDynAccount.Property.name, TELVELORDynAccount.Property.accountid };

            ConditionExpression nameConditon = new ConditionExpression();
            nameConditon.Operator = ConditionOperator.Equal;
            nameConditon.AttributeName = TELVELORDynAccount.Property.name;
            nameConditon.Values = new object[] { searchedCompany };

            FilterExpression filter = new FilterExpression();
            filter.Conditions = new ConditionExpression[] { nameConditon };

            QueryExpression qe = new QueryExpression();
            // The entity name is fixed to "account" rather than taken from a parameter.
            qe.EntityName = "account";
            qe.ColumnSet = cols;

            qe.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = qe;

            TELVELORDynAccount dyn = null;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindAccountByNameRaw name : {0}",
                        searchedCompany), 
                        CRMTraceSwitch.Sw.Info);
                }
                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection bu = resp.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindAccountByNameRaw bu.BusinessEntities.Length: {0}",
                        bu.BusinessEntities.Length),
                        CRMTraceSwitch.Sw.Info);
                }
                // Only the first match is used. No ordering is requested, so with duplicate names
                // the server decides which one that is.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[0];
                    // The found account is built straight from the raw entity. This method does
                    // not assign EntityID on this branch; it does so only after a create.
                    dyn = new TELVELORDynAccount(wrapper3, new InternalDynamicEntity(de));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "[V]CRMUtil3 FindAccountByNameRaw existing account found name: {0}, accountId: {1}",
                            dyn.name, dyn.accountid),
                            CRMTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "[V]CRMUtil3 FindAccountByName account name not found creating : {0}",
                                searchedCompany),
                                CRMTraceSwitch.Sw.Info);
                        }
                        // The name-only constructor builds the new account. The id returned by
                        // adminCreate becomes EntityID before created is set.
                        dyn = new TELVELORDynAccount(wrapper3, searchedCompany);
                        Guid id = dyn.adminCreate();
                        dyn.EntityID = id;
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindAccountByNameRaw  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindAccountByNameRaw  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindAccountByNameRaw  ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // Returns null when the name is empty, or when nothing matched and CreateIfNotFound
            // was false.
            return dyn;
        }
        #endregion


        #region Contacts

        /// <summary>
        /// Searches for contact by Full Name or Last Name
        /// </summary>
        public override TELVELORDynContact FindContactByName(String fullName, Boolean CreateIfNotFound, ref Boolean created)
        {
            // created is cleared before the empty check, so it is false on the early return and on
            // any thrown exception. A null or empty name returns null without a query.
            created = false;
            if (String.IsNullOrEmpty(fullName))
                return null;

            TELVELORDynContact dyn = null;

            ColumnSet cols = new ColumnSet();
            // Four columns are fetched: fullname, firstname, lastname and contactid. A found
            // contact wrapper holds only these.
            cols.Attributes = new string[] { TELVELORDynContact.Property.fullname, TELVELORDynContact.Property.firstname, TELVELORDynContact.Property.lastname, TELVELORDynContact.Property.contactid };

            ConditionExpression fullnameConditon = new ConditionExpression();
            fullnameConditon.Operator = ConditionOperator.Equal;
            fullnameConditon.AttributeName = TELVELORDynContact.Property.fullname;
            fullnameConditon.Values = new object[] { fullName };

            // The same input is also compared with lastname, so an input of "Doe" matches a
            // contact whose lastname is "Doe" even when its fullname is longer.
            ConditionExpression lastnameConditon = new ConditionExpression();
            lastnameConditon.Operator = ConditionOperator.Equal;
            lastnameConditon.AttributeName = TELVELORDynContact.Property.lastname;
            lastnameConditon.Values = new object[] { fullName };

            FilterExpression filter = new FilterExpression();
            // Or lets a record match on either fullname or lastname alone.
            filter.FilterOperator = LogicalOperator.Or;
            filter.Conditions = new ConditionExpression[] { fullnameConditon, lastnameConditon };

            QueryExpression qe = new QueryExpression();
            qe.EntityName = "contact";
            qe.ColumnSet = cols;

            qe.Criteria = filter;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = qe;

            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindContactByName fullname: {0}",
                        fullName),
                        CRMTraceSwitch.Sw.Info);
                }
                RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                BusinessEntityCollection bu = resp.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[V]CRMUtil3 FindContactByName found: {0}",
                        bu.BusinessEntities.Length > 0),
                        CRMTraceSwitch.Sw.Info);
                }
                // Only the first match is used. With the Or filter, records matching by fullname
                // and by lastname can both come back, and no ordering is requested.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity de = (DynamicEntity)bu.BusinessEntities[0];
                    // The contact is wrapped from the raw entity. As in the account lookup,
                    // EntityID is assigned here only on the create branch.
                    dyn = new TELVELORDynContact(wrapper3, new InternalDynamicEntity(de));
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "[V]CRMUtil3 FindContactByName existing contact found fullname: {0}, contactId: {1}",
                            dyn.fullname, dyn.contactid), CRMTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "[V]CRMUtil3 FindContactByName not found creating fullname: {0}.",
                                fullName),
                                CRMTraceSwitch.Sw.Info);
                        }
                        // The constructor receives string.Empty and the whole input as its two
                        // name arguments. The input is not split into parts before creating.
                        dyn = new TELVELORDynContact(wrapper3, string.Empty, fullName);
                        // adminCreate's id becomes EntityID, and only then is created set. A
                        // failure here is traced and rethrown with created still false.
                        Guid id = dyn.adminCreate();
                        dyn.EntityID = id;
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindContactByName  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindContactByName  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 FindContactByName  ex: {0}", ex),
                        CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // Returns the found or created contact, or null when nothing matched and
            // CreateIfNotFound was false.
            return dyn;
        }

        #endregion
    }
}
