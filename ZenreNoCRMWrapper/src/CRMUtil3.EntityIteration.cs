/*
 * Bridges the wrapper's neutral holder types and the CRM3Server and CRM3Meta proxy classes. It
 * runs name-pattern queries that return name/id list items and walks entity collections and arrays
 * through callbacks that stop when the callback returns false. It also turns typed property
 * objects into plain value tuples and reads entity names, paging data and metadata fields. The
 * Internal* holders carry the raw proxy object in Content, and the iterators and extractors cast
 * it back to the expected CRM3 type, so a holder with other content makes the cast throw. Queries
 * go through wrapper3's adminExecuteRaw or userExecuteRaw, and any failure is traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{    
    /// <summary>
    /// Contains functions to handle CRM data, using CRM3.1downlevel SOAP objects
    /// </summary>
    public partial class CRMUtil3 : CRMUtil
    {
        /// <summary>
        /// Lists enabled system users whose fullname matches a Like pattern, as name/id items. The
        /// pattern is passed unchanged, so the caller supplies any wildcard characters. A max above
        /// zero limits the result to the first page of that many rows; zero or a negative value
        /// sends no PageInfo. It always runs with admin credentials through adminExecuteRaw. Errors
        /// are traced and rethrown, so the caller never gets a partial list.
        /// </summary>
        public override List<Design.CrmListItem> QuerySystemUsers(String likefullname, int max)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 QuerySystemUsersRaw BEG likefullname: {0}.", likefullname),
                    CRMTraceSwitch.Sw.Info);

            CRM3Server.ColumnSet columnset = new CRM3Server.ColumnSet();
            // Only these two columns are requested, and the property loop below looks for exactly
            // these names.
            columnset.Attributes = new string[] { "fullname", "systemuserid" };

            // Disabled users are excluded by requiring isdisabled to be not equal to
            // Boolean.TrueString, rather than equal to false.
            CRM3Server.ConditionExpression condUser = new CRM3Server.ConditionExpression();
            condUser.AttributeName = "isdisabled";
            condUser.Operator = CRM3Server.ConditionOperator.NotEqual;
            condUser.Values = new string[] { Boolean.TrueString };
            CRM3Server.ConditionExpression condName = new CRM3Server.ConditionExpression();
            condName.AttributeName = "fullname";
            condName.Operator = CRM3Server.ConditionOperator.Like;
            condName.Values = new string[] { likefullname };

            // And-combines the two conditions, so a user must be enabled and must match the name
            // pattern.
            CRM3Server.FilterExpression filter = new CRM3Server.FilterExpression();
            filter.FilterOperator = CRM3Server.LogicalOperator.And;
            filter.Conditions = new CRM3Server.ConditionExpression[] { condUser, condName };

            CRM3Server.QueryExpression query = new CRM3Server.QueryExpression();
            query.EntityName = "systemuser";
            query.ColumnSet = columnset;
            query.Criteria = filter;
            // For example, max = 20 sets Count to 20 and PageNumber to 1, so at most 20 users come
            // back; a larger match set is cut off rather than paged further.
            if (max > 0)
            {
                query.PageInfo = new CRM3Server.PagingInfo();
                query.PageInfo.Count = max;
                query.PageInfo.PageNumber = 1;
            }

            CRM3Server.RetrieveMultipleRequest req = new CRM3Server.RetrieveMultipleRequest();
            // Dynamic entities are requested so that each result can be cast to DynamicEntity
            // below and read as a generic property array.
            req.ReturnDynamicEntities = true;
            req.Query = query;
            List<Design.CrmListItem> users = new List<Design.CrmListItem>();
            try
            {
                CRM3Server.RetrieveMultipleResponse response =
                   (CRM3Server.RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                CRM3Server.BusinessEntityCollection coll = response.BusinessEntityCollection;
                // Adds one list item per returned entity, in the order the server returned them.
                for (int i = 0; i < coll.BusinessEntities.Length; i++)
                {
                    CRM3Server.DynamicEntity entity = (CRM3Server.DynamicEntity)coll.BusinessEntities[i];
                    // These defaults stay when a column is missing from an entity, and the item
                    // then gets an empty name or Guid.Empty as its id.
                    string name = string.Empty;
                    Guid id = Guid.Empty;
                    for (int j = 0; j < entity.Properties.Length; j++)
                    {
                        CRM3Server.Property prop = entity.Properties[j];
                        if (prop.Name == "fullname")
                        {
                            name = ((CRM3Server.StringProperty)prop).Value;
                            // The scan stops once both values are set, and the test relies on the
                            // id no longer being Guid.Empty and the name being non-empty. An
                            // entity whose fullname is empty therefore scans all of its
                            // properties.
                            if (id != Guid.Empty) { break; }
                        }
                        else if (prop.Name == "systemuserid")
                        {
                            id = ((CRM3Server.KeyProperty)prop).Value.Value;
                            if (name != string.Empty) { break; }
                        }
                    }

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(
                            String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]CRMUtil3 QuerySystemUsers  adding: {0}", name), CRMTraceSwitch.Sw.Info);
                    Design.CrmListItem li = new Design.CrmListItem(name, id);
                    users.Add(li);
                }
            }
            catch (SoapException sex)
            {
                // InnerText of the SOAP fault detail carries the server's error detail, and it is
                // traced next to the exception text.
                String message = String.Format("[E]CRMUtil3 QuerySystemUsers sex : {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(message, CRMTraceSwitch.Sw.Info);
                // A throw without an operand keeps the original stack trace for the caller.
                throw;
            }
            catch (Exception ex)
            {
                String message = String.Format("[E]CRMUtil3 QuerySystemUsers ex : {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(message, CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 QuerySystemUsers END count: {0}", users.Count), CRMTraceSwitch.Sw.Info);
            return users;
        }



        /// <summary>
        /// Works like QuerySystemUsers for any entity. entityName selects the entity, attributeName
        /// is both the Like-filtered column and the display name, and entityId is the key column
        /// read into each item id. For example, ("account", "accountid", "name", "Con%", 10, false)
        /// returns up to 10 accounts whose name matches, run with user credentials. There is no
        /// disabled filter here, and isAdmin chooses which credentials are used.
        /// </summary>
        public override List<Design.CrmListItem> EntitiesLike(String entityName, string entityId,
            String attributeName, String likename, int max, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 EntitiesLike BEG entityName: {0}, likename: {1}.", entityName, likename),
                    CRMTraceSwitch.Sw.Info);

            CRM3Server.ColumnSet columnset = new CRM3Server.ColumnSet();
            // The server must return attributeName as a StringProperty and entityId as a
            // KeyProperty; otherwise the casts below throw, and the exception is traced and
            // rethrown.
            columnset.Attributes = new string[] { attributeName, entityId };

            CRM3Server.ConditionExpression condCouple = new CRM3Server.ConditionExpression();
            condCouple.AttributeName = attributeName;
            condCouple.Operator = CRM3Server.ConditionOperator.Like;
            condCouple.Values = new string[] { likename };

            CRM3Server.FilterExpression filter = new CRM3Server.FilterExpression();
            filter.FilterOperator = CRM3Server.LogicalOperator.And;
            // With a single condition, the And operator changes nothing.
            filter.Conditions = new CRM3Server.ConditionExpression[] { condCouple };

            CRM3Server.QueryExpression query = new CRM3Server.QueryExpression();
            query.EntityName = entityName;
            query.ColumnSet = columnset;
            query.Criteria = filter;
            // Same paging rule as QuerySystemUsers: a positive max fetches only the first page of
            // max rows.
            if (max > 0)
            {
                query.PageInfo = new CRM3Server.PagingInfo();
                query.PageInfo.Count = max;
                query.PageInfo.PageNumber = 1;
            }

            CRM3Server.RetrieveMultipleRequest req = new CRM3Server.RetrieveMultipleRequest();
            req.ReturnDynamicEntities = true;
            req.Query = query;
            List<Design.CrmListItem> couples = new List<Design.CrmListItem>();
            try
            {
                CRM3Server.RetrieveMultipleResponse response = null;
                // isAdmin picks adminExecuteRaw; otherwise the request runs under the user
                // credentials through userExecuteRaw.
                if (isAdmin)
                {
                    response = (CRM3Server.RetrieveMultipleResponse)wrapper3.adminExecuteRaw(req);
                }
                else
                {
                    response = (CRM3Server.RetrieveMultipleResponse)wrapper3.userExecuteRaw(req);
                }
                CRM3Server.BusinessEntityCollection coll = response.BusinessEntityCollection;
                for (int i = 0; i < coll.BusinessEntities.Length; i++)
                {
                    CRM3Server.DynamicEntity entity = (CRM3Server.DynamicEntity)coll.BusinessEntities[i];
                    string name = string.Empty;
                    Guid id = Guid.Empty;
                    for (int j = 0; j < entity.Properties.Length; j++)
                    {
                        CRM3Server.Property prop = entity.Properties[j];
                        // The string comparison is ordinal and case-sensitive, so attributeName
                        // and entityId must match the returned property names exactly or the item
                        // keeps its defaults.
                        if (prop.Name == attributeName)
                        {
                            name = ((CRM3Server.StringProperty)prop).Value;
                            if (id != Guid.Empty) { break; }
                        }
                        else if (prop.Name == entityId)
                        {
                            id = ((CRM3Server.KeyProperty)prop).Value.Value;
                            if (name != string.Empty) { break; }
                        }
                    }

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(
                            String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "[V]CRMUtil3 EntitiesLike adding: {0}", name), CRMTraceSwitch.Sw.Info);
                    Design.CrmListItem li = new Design.CrmListItem(name, id);
                    couples.Add(li);
                }
            }
            catch (SoapException sex)
            {
                String message = String.Format("[E]CRMUtil3 EntitiesLike sex : {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(message, CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                String message = String.Format("[E]CRMUtil3 EntitiesLike ex : {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(message, CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 EntitiesLike END count: {0}", couples.Count), CRMTraceSwitch.Sw.Info);
            return couples;
        }

        /// <summary>
        /// Calls fn for each non-dynamic business entity in a collection, wrapping each one in an
        /// InternalBusinessEntity. A false return from fn stops the walk. DynamicEntity items are
        /// skipped here and are visited only through ExecForEachDynamicEntity. beCol.Content must
        /// be a CRM3Server.BusinessEntityCollection.
        /// </summary>
        public override void ExecForEachBusinessEntity(InternalBusinessEntityCollection beCol, BusinessEntityDelegate fn)
        {
            CRM3Server.BusinessEntityCollection coll = (CRM3Server.BusinessEntityCollection)beCol.Content;

            for (int i = 0; i < coll.BusinessEntities.Length; i++)
            {
                // Because dynamic entities are skipped, a collection from a request with
                // ReturnDynamicEntities set produces no callbacks here.
                if (coll.BusinessEntities[i] is CRM3Server.DynamicEntity) continue;

                if (!fn(new InternalBusinessEntity(coll.BusinessEntities[i])))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same walk as the collection overload, over a raw BusinessEntity array held in
        /// beCol.Content.
        /// </summary>
        public override void ExecForEachBusinessEntity(InternalBusinessEntityArray beCol, BusinessEntityDelegate fn)
        {
            CRM3Server.BusinessEntity[] coll = (CRM3Server.BusinessEntity[])beCol.Content;

            for (int i = 0; i < coll.Length; i++)
            {
                if (coll[i] is CRM3Server.DynamicEntity) continue;

                if (!fn(new InternalBusinessEntity(coll[i])))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Counterpart of ExecForEachBusinessEntity that visits only DynamicEntity items, each
        /// wrapped in an InternalDynamicEntity, and stops when fn returns false. The traced count
        /// is the whole collection length, including any non-dynamic entries that get skipped.
        /// </summary>
        public override void ExecForEachDynamicEntity(InternalBusinessEntityCollection beCol, DynamicEntityDelegate fn)
        {
            CRM3Server.BusinessEntityCollection coll = (CRM3Server.BusinessEntityCollection)beCol.Content;

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 ExecForEachDynamicEntity BEG count: {0}", coll.BusinessEntities.Length),
                    CRMTraceSwitch.Sw.Info);
            for (int i = 0; i < coll.BusinessEntities.Length; i++)
            {
                if (!(coll.BusinessEntities[i] is CRM3Server.DynamicEntity)) continue;

                if (!fn(new InternalDynamicEntity(coll.BusinessEntities[i])))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Every element is already typed as DynamicEntity, so no type filter is applied; a false
        /// return from fn ends the walk.
        /// </summary>
        public override void ExecForEachDynamicEntity(InternalDynamicEntityArray Val, DynamicEntityDelegate fn)
        {
            CRM3Server.DynamicEntity[] coll = (CRM3Server.DynamicEntity[])Val.Content;

            for (int i = 0; i < coll.Length; i++)
            {
                if (!fn(new InternalDynamicEntity(coll[i])))
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Converts each DynEntity to its raw DynamicEntity through wrapper3.ToDynamicEntityRaw,
        /// keeping list order and length. The result is wrapped so it can be walked with
        /// ExecForEachDynamicEntity or passed to ExtractFromActivityParty. An empty list yields an
        /// empty array.
        /// </summary>
        public override InternalDynamicEntityArray MakeDynamicArray(List<DynEntity> Lst)
        {
            CRM3Server.DynamicEntity[] dynEnts = new CRM3Server.DynamicEntity[Lst.Count];

            for (int i = 0; i < Lst.Count; i++)
                dynEnts[i] = wrapper3.ToDynamicEntityRaw(Lst[i]);

            return new InternalDynamicEntityArray(dynEnts);
        }

        /// <summary>
        /// Same conversion for activity-party objects; the overload
        /// ExtractFromActivityParty(InternalDynamicEntityArray) turns such an array back into a
        /// list.
        /// </summary>
        public override InternalDynamicEntityArray MakeDynamicArray(List<TELVELORDynActivityParty> Lst)
        {
            CRM3Server.DynamicEntity[] dynEnts = new CRM3Server.DynamicEntity[Lst.Count];

            for (int i = 0; i < Lst.Count; i++)
                dynEnts[i] = wrapper3.ToDynamicEntityRaw(Lst[i]);
            return new InternalDynamicEntityArray(dynEnts);
        }

        /// <summary>
        /// Turns a party-list array into DynEntity objects for the records the parties point to,
        /// not for the party rows themselves. For each party, the partyid lookup supplies the
        /// target's entity type and id. With retrieve set, each target is loaded at once, using
        /// adminRetrieve when isAdmin is true and Retrieve otherwise. Without retrieve, only the
        /// type and id are set.
        /// </summary>
        public override List<DynEntity> ExtractFromActivityParty(InternalDynamicEntityArray partyAr,
            bool retrieve, bool isAdmin)
        {
            CRM3Server.DynamicEntity[] dynParties = (CRM3Server.DynamicEntity[])partyAr.Content;

            List<DynEntity> parties = new List<DynEntity>();
            for (int i = 0; i < dynParties.Length; i++)
            {
                // Replaced by the lookup's type before any DynEntity is built from it.
                String entityType = dynParties[i].Name;
                Guid entityId = Guid.Empty;
                for (int j = 0; j < dynParties[i].Properties.Length; j++)
                {
                    if (dynParties[i].Properties[j].Name == "partyid")
                    {
                        CRM3Server.LookupProperty lookup = (CRM3Server.LookupProperty)dynParties[i].Properties[j];
                        // A null lookup ends the property scan for this party, so no entry is
                        // added for it and the output can be shorter than the input.
                        if (lookup.Value == null || lookup.Value.IsNull) break;
                        entityId = lookup.Value.Value;
                        entityType = lookup.Value.type;

                        // For example, a partyid pointing to a contact with id X yields a
                        // DynEntity for "contact" with id X.
                        DynEntity party = DynEntity.Create2RetrieveDynamicEntity(wrapper3, entityType, entityId);
                        if (retrieve)
                        {
                            if (isAdmin)
                                party.adminRetrieve();
                            else
                                party.Retrieve();
                        }
                        parties.Add(party);
                    }
                }
            }
            return parties;
        }

        /// <summary>
        /// Keeps the party rows themselves: each DynamicEntity is rebuilt through
        /// DynEntity.CreateFromDynamicEntity and cast to TELVELORDynActivityParty, one output item
        /// per input item. The cast throws InvalidCastException if the factory returns another kind
        /// of DynEntity.
        /// </summary>
        public override List<TELVELORDynActivityParty> ExtractFromActivityParty(InternalDynamicEntityArray partyAr)
        {
            CRM3Server.DynamicEntity[] dynParties = (CRM3Server.DynamicEntity[])partyAr.Content;

            List<TELVELORDynActivityParty> parties = new List<TELVELORDynActivityParty>();
            for (int i = 0; i < dynParties.Length; i++)
            {
                TELVELORDynActivityParty party = (TELVELORDynActivityParty)DynEntity.CreateFromDynamicEntity(wrapper3,
                    new InternalDynamicEntity(dynParties[i]), null);
                parties.Add(party);
            }
            return parties;
        }

        /// <summary>
        /// Maps each property of s from its typed proxy class to a neutral tuple and passes it to
        /// fn. propVal holds the value, propFormattedVal holds a display string or related type
        /// name, propAlt holds a further part such as a lookup name or a time, and type holds the
        /// kind tag. Null values map to 0, Guid.Empty, false or null according to kind. Unhandled
        /// property classes are traced and skipped, empty entity arrays are skipped silently, and
        /// mapping exceptions are traced and rethrown. A false return from fn stops the walk.
        /// </summary>
        public override void ExecForEachDynamicEntityProperty(DynEntity s, DynamicEntityPropertyDelegate fn)
        {
            foreach (String propName in s.Keys)
            {
                CRM3Server.Property prop = (CRM3Server.Property)s[propName].Content;
                Object propVal = null;
                Object propFormattedVal = null;
                Object propAlt = null;
                // String is the default kind, kept for StringProperty, which sets only propVal.
                AttributeInternalType type = AttributeInternalType.String;
                try
                {
                    if (prop is CRM3Server.StringProperty)
                    {
                        propVal = ((CRM3Server.StringProperty)prop).Value;
                    }
                    else if (prop is CRM3Server.CrmFloatProperty)
                    {
                        CRM3Server.CrmFloat val1 = ((CRM3Server.CrmFloatProperty)prop).Value;
                        // A null float gives the value 0 and no formatted text; otherwise
                        // formattedvalue carries the server's display string. The number, decimal
                        // and money branches below follow the same pattern.
                        propVal = (val1.IsNull) ? 0 : val1.Value;
                        propFormattedVal = (val1.IsNull) ? null : val1.formattedvalue;
                        type = AttributeInternalType.Float;
                    }
                    else if (prop is CRM3Server.CrmNumberProperty)
                    {
                        CRM3Server.CrmNumber val2 = ((CRM3Server.CrmNumberProperty)prop).Value;
                        propVal = (val2.IsNull) ? 0 : val2.Value;
                        propFormattedVal = (val2.IsNull) ? null : val2.formattedvalue;
                        type = AttributeInternalType.Integer;
                    }
                    else if (prop is CRM3Server.CrmDecimalProperty)
                    {
                        CRM3Server.CrmDecimal val3 = ((CRM3Server.CrmDecimalProperty)prop).Value;
                        propVal = (val3.IsNull) ? (Decimal)0 : val3.Value;
                        propFormattedVal = (val3.IsNull) ? null : val3.formattedvalue;
                        type = AttributeInternalType.Decimal;
                    }
                    else if (prop is CRM3Server.CrmDateTimeProperty)
                    {
                        CRM3Server.CrmDateTime val4 = ((CRM3Server.CrmDateTimeProperty)prop).Value;
                        // Date-times are not null-checked: propVal gets the raw Value, the date
                        // part goes to propFormattedVal and the time part goes to propAlt.
                        propVal = val4.Value;
                        propFormattedVal = val4.date;
                        propAlt = val4.time;
                        type = AttributeInternalType.DateTime;
                    }
                    else if (prop is CRM3Server.CrmMoneyProperty)
                    {
                        CRM3Server.CrmMoney val5 = ((CRM3Server.CrmMoneyProperty)prop).Value;
                        propVal = (val5.IsNull) ? (Decimal)0 : val5.Value;
                        propFormattedVal = (val5.IsNull) ? null : val5.formattedvalue;
                        type = AttributeInternalType.Money;
                    }
                    else if (prop is CRM3Server.CrmBooleanProperty)
                    {
                        CRM3Server.CrmBoolean val6 = ((CRM3Server.CrmBooleanProperty)prop).Value;
                        // A null boolean is reported as false, so callers cannot tell null apart
                        // from false.
                        propVal = !val6.IsNull && val6.Value;
                        type = AttributeInternalType.Boolean;
                    }
                    else if (prop is CRM3Server.PicklistProperty)
                    {
                        // Property names containing "typecode" are read as
                        // EntityNameReferenceProperty only when the property is of that type;
                        // otherwise they are read as ordinary picklists.
                        if (propName.IndexOf("typecode") > -1 && prop is CRM3Server.EntityNameReferenceProperty)
                        {
                            CRM3Server.EntityNameReference val = ((CRM3Server.EntityNameReferenceProperty)prop).Value;
                            propVal = val.Value;
                            type = AttributeInternalType.EntityNameReference;
                        }
                        else
                        {
                            CRM3Server.Picklist val = ((CRM3Server.PicklistProperty)prop).Value;
                            // A null picklist gives 0 and no label; otherwise the option's name
                            // becomes the formatted value.
                            propVal = (val.IsNull) ? 0 : val.Value;
                            propFormattedVal = (val.IsNull) ? null : val.name;
                            type = AttributeInternalType.Picklist;
                        }
                    }
                    else if (prop is CRM3Server.LookupProperty)
                    {
                        CRM3Server.Lookup val = ((CRM3Server.LookupProperty)prop).Value;
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "[V]CRMUtil3 ExecForEachDynamicEntityProperty lookup propertyname: {0}, name: {1}, " +
                                "type: {2}, isnull: {3}, value: {4}", prop.Name, val.name, val.type, val.IsNull, val.Value),
                                CRMTraceSwitch.Sw.Info);

                        // For a lookup, propVal is the target id, propFormattedVal is the target
                        // entity type and propAlt is the target's display name. All three fall
                        // back to Guid.Empty or null when the lookup is null.
                        propVal = (val.IsNull) ? Guid.Empty : val.Value;
                        propFormattedVal = (val.IsNull) ? null : val.type;
                        type = AttributeInternalType.Lookup;
                        propAlt = (val.IsNull) ? null : val.name;
                    }
                    else if (prop is CRM3Server.OwnerProperty)
                    {
                        // Owner uses the same id, type and name layout as Lookup, and Customer
                        // below does too.
                        CRM3Server.Owner val = ((CRM3Server.OwnerProperty)prop).Value;
                        propVal = (val.IsNull) ? Guid.Empty : val.Value;
                        propFormattedVal = (val.IsNull) ? null : val.type;
                        propAlt = (val.IsNull) ? null : val.name;
                        type = AttributeInternalType.Owner;
                    }
                    else if (prop is CRM3Server.KeyProperty)
                    {
                        // Key values are not null-checked, and the key's Value is passed on as is.
                        CRM3Server.Key val = ((CRM3Server.KeyProperty)prop).Value;
                        propVal = val.Value;
                        type = AttributeInternalType.PrimaryKey;
                    }
                    else if (prop is CRM3Server.UniqueIdentifierProperty)
                    {
                        CRM3Server.UniqueIdentifier val = ((CRM3Server.UniqueIdentifierProperty)prop).Value;
                        // A null unique identifier maps to Guid.Empty, and no formatted text is
                        // set.
                        propVal = (val.IsNull) ? Guid.Empty : val.Value;
                        type = AttributeInternalType.UniqueIdentifier;
                    }
                    else if (prop is CRM3Server.CustomerProperty)
                    {
                        CRM3Server.Customer val = ((CRM3Server.CustomerProperty)prop).Value;
                        propVal = (val.IsNull) ? Guid.Empty : val.Value;
                        propFormattedVal = (val.IsNull) ? null : val.type;
                        propAlt = (val.IsNull) ? null : val.name;
                        type = AttributeInternalType.Customer;
                    }
                    else if (prop is CRM3Server.StatusProperty)
                    {
                        CRM3Server.Status val = ((CRM3Server.StatusProperty)prop).Value;
                        // A null status gives 0 and no label; otherwise the status name is the
                        // formatted value.
                        propVal = (val.IsNull) ? 0 : val.Value;
                        propFormattedVal = (val.IsNull) ? null : val.name;
                        type = AttributeInternalType.Status;
                    }
                    else if (prop is CRM3Server.StateProperty)
                    {
                        // State is passed as the property's raw value, with no formatted text.
                        propVal = ((CRM3Server.StateProperty)prop).Value;
                        type = AttributeInternalType.State;
                    }
                    else if (prop is CRM3Server.EntityNameReferenceProperty)
                    {
                        CRM3Server.EntityNameReference val = ((CRM3Server.EntityNameReferenceProperty)prop).Value;
                        propVal = val.Value;
                        type = AttributeInternalType.EntityNameReference;
                    }
                    else if (prop is CRM3Server.DynamicEntityArrayProperty)
                    {
                        // PartyList is the default kind for entity arrays, and the first element
                        // decides whether the kind becomes CalendarRules instead. For example, an
                        // array whose first entity is named "calendarrule" is tagged
                        // CalendarRules. An empty array skips the property without calling fn.
                        type = AttributeInternalType.PartyList;

                        CRM3Server.DynamicEntity[] dynEnts = ((CRM3Server.DynamicEntityArrayProperty)prop).Value;
                        if (dynEnts.Length > 0)
                        {
                            CRM3Server.DynamicEntity dyne = dynEnts[0];
                            if (dyne.Name == "calendarrule")
                            {
                                type = AttributeInternalType.CalendarRules;
                            }
                        }
                        else continue;

                        // The array is wrapped rather than mapped element by element, so callers
                        // can hand it to ExtractFromActivityParty or ExecForEachDynamicEntity.
                        propVal = new InternalDynamicEntityArray(((CRM3Server.DynamicEntityArrayProperty)prop).Value);
                    }
                    else
                    {
                        // Unknown property classes are logged under the query trace switch and
                        // skipped, and fn is not called for them.
                        if (CRMQueryTraceSwitch.Sw.TraceError)
                            System.Diagnostics.Trace.WriteLine(
                                String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "[E]CRMUtil3 ExecForEachDynamicEntityProperty missing type: {0}, name: {1}", prop, prop.Name),
                                CRMQueryTraceSwitch.Sw.Info);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                        System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]CRMUtil3 ExecForEachDynamicEntityProperty Error mapping Name: {0}, ex : {1}",
                        prop.Name, ex), CRMQueryTraceSwitch.Sw.Info);
                    throw;
                }
                // Reached only for mapped properties, because every continue above bypasses it.
                if (!fn(propName, propVal, propFormattedVal, propAlt, type)) break;
            }
        }

        /// <summary>
        /// Pulls the entity collection out of a RetrieveMultiple or Rollup response and reports its
        /// size through count. Any other response type gives null with count set to 0, so callers
        /// must check for null before iterating.
        /// </summary>
        public override InternalBusinessEntityCollection ExtractBusinessCollection(InternalResponse retrieved,
            ref int count)
        {
            CRM3Server.Response resp = (CRM3Server.Response)retrieved.Content;
            if (resp is CRM3Server.RetrieveMultipleResponse)
            {
                CRM3Server.BusinessEntityCollection coll =
                    ((CRM3Server.RetrieveMultipleResponse)resp).BusinessEntityCollection;
                count = coll.BusinessEntities.Length;
                return new InternalBusinessEntityCollection(coll);
            }
            else if (resp is CRM3Server.RollupResponse)
            {
                CRM3Server.BusinessEntityCollection coll = ((CRM3Server.RollupResponse)resp).BusinessEntityCollection;
                count = coll.BusinessEntities.Length;
                return new InternalBusinessEntityCollection(coll);
            }
            count = 0;
            return null;
        }

        public override String ExtractEntityName(InternalBusinessEntityCollection crmEntities)
        {
            CRM3Server.BusinessEntityCollection coll = (CRM3Server.BusinessEntityCollection)crmEntities.Content;
            return coll.EntityName;
        }

        /// <summary>
        /// Copies the collection's paging cookie and more-records flag into the ref arguments and
        /// returns its Version value, so the caller can tell whether more rows exist beyond this
        /// page.
        /// </summary>
        public override String ExtractPagingInfo(InternalBusinessEntityCollection crmEntities,
            ref String pagingCookie, ref Boolean moreRecords)
        {
            CRM3Server.BusinessEntityCollection coll = (CRM3Server.BusinessEntityCollection)crmEntities.Content;
            pagingCookie = coll.PagingCookie;
            moreRecords = coll.MoreRecords;
            return coll.Version;
        }

        /// <summary>
        /// Reads the primary key of the first entity in a RetrieveMultiple response, choosing the
        /// key column by typeCode: accountid, leadid, contactid or systemuserid. It returns false
        /// when the result is empty, when the key column is absent, or for Opportunity or any other
        /// type code, and in those cases CrmCustomerId is left unchanged. The first item must be a
        /// DynamicEntity, or the cast throws.
        /// </summary>
        public override Boolean ExtractFirstCrmId(InternalResponse retrieved, int typeCode, 
            ref Guid CrmCustomerId)
        {
            CRM3Server.RetrieveMultipleResponse resp =
                (CRM3Server.RetrieveMultipleResponse)retrieved.Content;
            CRM3Server.BusinessEntityCollection coll = resp.BusinessEntityCollection;

            if (coll.BusinessEntities.Length == 0)
                return false;
            CRM3Server.DynamicEntity ent = (CRM3Server.DynamicEntity)coll.BusinessEntities[0];

            Boolean found = false;
            // The loop ends as soon as found is set; the switch is re-evaluated for every property
            // because it only compares names.
            for (int i = 0; i <= ent.Properties.GetUpperBound(0) && !found; i++)
            {
                switch (typeCode)
                {
                    case (int)TELVELORTypeCodes.Account:
                        if (ent.Properties[i].Name == "accountid")
                        {
                            CrmCustomerId = ((CRM3Server.KeyProperty)ent.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;

                    case (int)TELVELORTypeCodes.Lead:
                        if (ent.Properties[i].Name == "leadid")
                        {
                            CrmCustomerId = ((CRM3Server.KeyProperty)ent.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;

                    case (int)TELVELORTypeCodes.Contact:
                        if (ent.Properties[i].Name == "contactid")
                        {
                            CrmCustomerId = ((CRM3Server.KeyProperty)ent.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;

                    case (int)TELVELORTypeCodes.SystemUser:
                        if (ent.Properties[i].Name == "systemuserid")
                        {
                            CrmCustomerId = ((CRM3Server.KeyProperty)ent.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;

                    case (int)TELVELORTypeCodes.Opportunity:
                        // No key column is read for Opportunity, so this type code always yields
                        // false.
                        break;
                }
            }
            return found;
        }

        /// <summary>
        /// Each metadata extractor casts Content to CRM3Meta.EntityMetadata and returns one field
        /// of it; metadata held in any other form makes the cast throw.
        /// </summary>
        public override String ExtractPrimaryFieldName(EntityInternalMetadata entityMeta)
        {
            CRM3Meta.EntityMetadata md = (CRM3Meta.EntityMetadata)entityMeta.Content;
            return md.PrimaryField;
        }

        public override String ExtractPrimaryKeyName(EntityInternalMetadata entityMeta)
        {
            CRM3Meta.EntityMetadata md = (CRM3Meta.EntityMetadata)entityMeta.Content;
            return md.PrimaryKey;
        }

        public override String ExtractSchemaName(EntityInternalMetadata entityMeta)
        {
            CRM3Meta.EntityMetadata md = (CRM3Meta.EntityMetadata)entityMeta.Content;
            return md.Name;
        }

        /// <summary>
        /// Returns the entity name carried by a dynamic entity, for example "calendarrule" for the
        /// calendar-rule entries tested above.
        /// </summary>
        public override String ExtractSchemaName(InternalDynamicEntity DynEnt)
        {
            CRM3Server.DynamicEntity dynEnt = (CRM3Server.DynamicEntity)DynEnt.Content;
            return dynEnt.Name;
        }

        public override String ExtractDisplayName(EntityInternalMetadata entityMeta)
        {
            CRM3Meta.EntityMetadata md = (CRM3Meta.EntityMetadata)entityMeta.Content;
            return md.DisplayName;
        }

        public override String ExtractDisplayCollectionName(EntityInternalMetadata entityMeta)
        {
            CRM3Meta.EntityMetadata md = (CRM3Meta.EntityMetadata)entityMeta.Content;
            return md.DisplayCollectionName;
        }

    }


}
