/*
 * Bridges the version-neutral wrapper types and the CRM 4 web-service types, reading the raw CRM 4
 * object held in each wrapper's Content and casting it to the concrete CRM 4 type. EntitiesLike
 * builds and runs a LIKE query through wrapper4 and flattens each result row into a name/id pair.
 * The ExecForEach methods walk collections, arrays or entity properties and hand each item to a
 * caller delegate, stopping as soon as that delegate returns false. The remaining methods unpack
 * responses, paging data, activity parties and entity or attribute metadata, and turn localized
 * label sets into a single display string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using System.Web.Security;
using ZenreNo.CRMWrapper.Design;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
    {
        #region MAIN
        /// <summary>
        /// Runs a single RetrieveMultiple with one LIKE condition on attributeName and asks only
        /// for that attribute and the entityId column. Each returned dynamic entity becomes one
        /// CrmListItem. isAdmin chooses between wrapper4's admin and user execute paths. likename
        /// is passed through unchanged, so any wildcard characters must already be in it.
        /// </summary>
        public override List<CrmListItem> EntitiesLike(string entityName, string entityId, string attributeName, string likename, int max, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 EntitiesLike BEG entityName: {0}, likename: {1}.", entityName, likename), CRMTraceSwitch.Sw.Info);
            }
 
            CRM4Server.ColumnSet cs = new CRM4Server.ColumnSet();
            // Only these two columns are requested, so the property scan further down finds at
            // most these two names.
            cs.Attributes = new string[] { attributeName, entityId };
            
                  
            CRM4Server.ConditionExpression ce = new CRM4Server.ConditionExpression();
            ce.AttributeName = attributeName;
            ce.Operator = CRM4Server.ConditionOperator.Like;
            ce.Values = new string[] { likename };

            CRM4Server.FilterExpression fe = new CRM4Server.FilterExpression();
            // With a single condition the And operator has no effect on the result, but the filter
            // still needs an operator.
            fe.FilterOperator = CRM4Server.LogicalOperator.And;
            fe.Conditions = new CRM4Server.ConditionExpression[] { ce };

            CRM4Server.QueryExpression ent = new CRM4Server.QueryExpression();
            ent.EntityName = entityName;
           
            ent.ColumnSet = cs;
            ent.Criteria = fe;
            // A max of zero or below leaves PageInfo unset, so every match is returned. With max
            // 25, only page 1 holds up to 25 rows.
            if (max > 0)
            {
                ent.PageInfo = new CRM4Server.PagingInfo();
                ent.PageInfo.Count = max;
                ent.PageInfo.PageNumber = 1;
            }

            CRM4Server.RetrieveMultipleRequest retrieveMultiple = new CRM4Server.RetrieveMultipleRequest();
            // Dynamic entities are requested because the loop below casts each result to
            // DynamicEntity and reads its Properties array by name.
            retrieveMultiple.ReturnDynamicEntities = true;
            retrieveMultiple.Query = ent;
            
            List<CrmListItem> lst = new List<CrmListItem>();
            try
            {
                CRM4Server.RetrieveMultipleResponse retrieved =null;

                if (isAdmin)
                {
                    retrieved = (CRM4Server.RetrieveMultipleResponse)wrapper4.adminExecuteRaw(retrieveMultiple);
                }
                else
                {
                    retrieved = (CRM4Server.RetrieveMultipleResponse)wrapper4.userExecuteRaw(retrieveMultiple);
                }

                CRM4Server.BusinessEntityCollection col = retrieved.BusinessEntityCollection;

                // An empty result gives an empty list, never null.
                for(int i=0; i<col.BusinessEntities.Length; i++)
                {
                    CRM4Server.DynamicEntity de = (CRM4Server.DynamicEntity)col.BusinessEntities[i];
                    // A row that lacks the attribute keeps an empty name. A row that lacks the key
                    // keeps Guid.Empty. Either way it is still added to the list.
                    string name =string.Empty;
                    Guid id = Guid.Empty;
                    for (int j = 0; j < de.Properties.Length; j++ )
                    {
                        CRM4Server.Property p = de.Properties[j];
                        // The inner loop leaves early only once both values are known. The name
                        // check compares against the empty string, so a row whose name is empty
                        // scans all of its properties.
                        if(p.Name==attributeName)
                        {
                            // The cast assumes attributeName is a string attribute. Any other
                            // property type throws InvalidCastException, which the general catch
                            // below logs and rethrows.
                            name=((CRM4Server.StringProperty)p).Value;
                            if(id!=Guid.Empty)
                            {
                                break;
                            }
                        }                        
                        else if(p.Name==entityId)
                        {
                            id =((CRM4Server.KeyProperty)p).Value.Value;
                            if (name != string.Empty)
                            {
                                break;
                            }
                        }
                    }
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 EntitiesLike adding: {0}", name), CRMTraceSwitch.Sw.Info);
                    }        
                    CrmListItem li = new CrmListItem(name,id);
                    lst.Add(li);
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // SOAP faults carry the server's error text in Detail, so it is logged along with
                // the exception before the fault is rethrown unchanged.
                string msg = string.Format("[E]CRMUtil4 EntitiesLike sex : {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }        
                throw;
            }
            catch (Exception ex)
            {
                string msg = string.Format("[E]CRMUtil4 EntitiesLike ex : {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }        
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 EntitiesLike END count: {0}", lst.Count), CRMTraceSwitch.Sw.Info);
            }        

            return lst;
        }

        /// <summary>
        /// Visits only the typed (non-dynamic) entities in a CRM 4 BusinessEntityCollection and
        /// skips any DynamicEntity entries. The delegate returns true to continue, and false stops
        /// the walk at once.
        /// </summary>
        public override void ExecForEachBusinessEntity(InternalBusinessEntityCollection beCol, BusinessEntityDelegate fn)
        {
            // The cast requires Content to hold a CRM 4 BusinessEntityCollection, so a wrapper
            // built from another type throws here.
            CRM4Server.BusinessEntityCollection be = (CRM4Server.BusinessEntityCollection)beCol.Content;
            for (int i = 0; i < be.BusinessEntities.Length; i++)
            {
                if ((be.BusinessEntities[i] is CRM4Server.DynamicEntity) == false)
                {
                    if (!fn(new InternalBusinessEntity(be.BusinessEntities[i])))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as the collection overload, but over a bare BusinessEntity array. Dynamic
        /// entries are skipped, and a false return from the delegate ends the loop.
        /// </summary>
        public override void ExecForEachBusinessEntity(InternalBusinessEntityArray beCol, BusinessEntityDelegate fn)
        {
            CRM4Server.BusinessEntity[] be = (CRM4Server.BusinessEntity[])beCol.Content;
            for (int i = 0; i < be.Length; i++)
            {
                if ((be[i] is CRM4Server.DynamicEntity) == false)
                {
                    if(!fn(new InternalBusinessEntity(be[i])))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Does the reverse of ExecForEachBusinessEntity: it passes only DynamicEntity items, each
        /// wrapped in InternalDynamicEntity, and stops when the delegate returns false.
        /// </summary>
        public override void ExecForEachDynamicEntity(InternalBusinessEntityCollection beCol, DynamicEntityDelegate fn)
        {
            CRM4Server.BusinessEntityCollection be = (CRM4Server.BusinessEntityCollection)beCol.Content;
            for (int i = 0; i < be.BusinessEntities.Length; i++)
            {
                if ((be.BusinessEntities[i] is CRM4Server.DynamicEntity) == true)
                {
                    if (!fn(new InternalDynamicEntity(be.BusinessEntities[i])))
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Assumes every element is already a DynamicEntity, so no type filter is applied.
        /// </summary>
        public override void ExecForEachDynamicEntity(InternalDynamicEntityArray Val, DynamicEntityDelegate fn)
        {
            CRM4Server.DynamicEntity[] be = (CRM4Server.DynamicEntity[])Val.Content;
            for (int i = 0; i < be.Length; i++)
            {
                if (!fn(new InternalDynamicEntity(be[i])))
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Converts each DynEntity through wrapper4 and keeps list order, so element i of the array
        /// comes from Lst[i]. An empty list yields an empty array.
        /// </summary>
        public override InternalDynamicEntityArray MakeDynamicArray( List<DynEntity> Lst)
        {
            CRM4Server.DynamicEntity[] de = new CRM4Server.DynamicEntity[Lst.Count];
            for (int i = 0; i < Lst.Count;i++)
            {
                de[i] = wrapper4.ToDynamicEntityRaw(Lst[i]);
            }
            return new InternalDynamicEntityArray(de);
        }
        /// <summary>
        /// Works the same way for activity parties, and the result can later be read back by
        /// ExtractFromActivityParty.
        /// </summary>
        public override InternalDynamicEntityArray MakeDynamicArray(List<TELVELORDynActivityParty> Lst)
        {
            CRM4Server.DynamicEntity[] de = new CRM4Server.DynamicEntity[Lst.Count];
            for (int i = 0; i < Lst.Count; i++)
            {
                de[i] = wrapper4.ToDynamicEntityRaw(Lst[i]);
            }
            return new InternalDynamicEntityArray(de);
        }

        /// <summary>
        /// Resolves the entity that each activity party points to. Only the partyid lookup is used,
        /// and its type and id create a DynEntity. When retrieve is true, that entity is loaded at
        /// once through the admin or user path chosen by isAdmin. Parties with no partyid, or a
        /// null one, add nothing, so the result can be shorter than the input.
        /// </summary>
        public override List<DynEntity> ExtractFromActivityParty(InternalDynamicEntityArray partyAr, bool retrieve, bool isAdmin)
        {
            CRM4Server.DynamicEntity[] party = (CRM4Server.DynamicEntity[])partyAr.Content;
            List<DynEntity> entList = new List<DynEntity>();
            for (int i =0; i<party.Length;i++)
            {
                // This starts as the party record's own name but is replaced by the lookup's
                // target type before it is used.
                string partyType = party[i].Name;
                Guid partyId =Guid.Empty;
                for (int j = 0; j < party[i].Properties.Length; j++)
                {
                    if (party[i].Properties[j].Name == "partyid")
                    {
                        CRM4Server.LookupProperty lp = (CRM4Server.LookupProperty)party[i].Properties[j];
                        if (lp.Value == null || lp.Value.IsNull)
                        {
                            // A null lookup only ends the property scan for this party. The outer
                            // loop goes on with the next party.
                            break;
                        }
                        partyId = lp.Value.Value;
                        partyType = lp.Value.type;
                        // Create2RetrieveDynamicEntity receives only type and id. Unless retrieve
                        // is true, the attribute values are not loaded here.
                        DynEntity de = DynEntity.Create2RetrieveDynamicEntity(wrapper4, partyType, partyId);
                        if (retrieve)
                        {
                            if (isAdmin)
                            {
                                de.adminRetrieve();
                            }
                            else
                            {
                                de.Retrieve();
                            }
                        }
                        entList.Add(de);
                    }
                }
            }
            return entList;

        }
        /// <summary>
        /// This wraps every party unchanged. The cast assumes CreateFromDynamicEntity yields a
        /// TELVELORDynActivityParty for these entities.
        /// </summary>
        public override List<TELVELORDynActivityParty> ExtractFromActivityParty(InternalDynamicEntityArray partyAr)
        {
            CRM4Server.DynamicEntity[] party = (CRM4Server.DynamicEntity[])partyAr.Content;
            List<TELVELORDynActivityParty> apList = new List<TELVELORDynActivityParty>();
            for (int i = 0; i < party.Length; i++)
            {
                TELVELORDynActivityParty ap =(TELVELORDynActivityParty) DynEntity.CreateFromDynamicEntity(wrapper4, new InternalDynamicEntity(party[i]), null);
                apList.Add(ap);
            }
            return apList;
        }

        /// <summary>
        /// Maps every property of a DynEntity to a plain value, up to two formatted strings, and an
        /// AttributeInternalType, then passes them to fn one by one. For null CRM values, numeric
        /// types give 0, references give Guid.Empty or null, and the formatted strings give null.
        /// Property types with no branch, and party lists that are empty, are skipped without a
        /// call. A mapping exception is traced and rethrown, which ends the iteration. A false
        /// return from fn stops it early.
        /// </summary>
        public override void ExecForEachDynamicEntityProperty(DynEntity s, DynamicEntityPropertyDelegate fn)
        {
            foreach (string key in s.Keys)
            {
                CRM4Server.Property p = (CRM4Server.Property)s[key].Content;
                object val = null;
                object formattedval =null;
                object formattedval2 = null;
                // The default is String. Only the StringProperty branch leaves it unchanged,
                // because every other branch sets its own type.
                AttributeInternalType type =AttributeInternalType.String;
                
                try
                {
                    if (p is CRM4Server.StringProperty)
                    {
                        val = ((CRM4Server.StringProperty)p).Value;
                    }
                    else if (p is CRM4Server.CrmFloatProperty)
                    {
                        CRM4Server.CrmFloat cit = ((CRM4Server.CrmFloatProperty)p).Value;
                        // The null fallback is the int 0, not a double, so callers that unbox val
                        // need to allow for both types.
                        val = cit.IsNull?0:cit.Value;
                        formattedval = cit.IsNull ? null: cit.formattedvalue;
                        type = AttributeInternalType.Float;
                    }
                    else if (p is CRM4Server.CrmNumberProperty)
                    {
                        CRM4Server.CrmNumber cit = ((CRM4Server.CrmNumberProperty)p).Value;
                        val = cit.IsNull ? 0 : cit.Value;
                        formattedval = cit.IsNull ? null : cit.formattedvalue;
                        type = AttributeInternalType.Integer;
                    }
                    else if (p is CRM4Server.CrmDecimalProperty)
                    {
                        CRM4Server.CrmDecimal cit = ((CRM4Server.CrmDecimalProperty)p).Value;
                        // These casts make the null fallback a decimal zero, matching the type of
                        // a non-null value.
                        val = cit.IsNull ? (decimal)0 : cit.Value;
                        formattedval = cit.IsNull ? null : cit.formattedvalue;
                        type = AttributeInternalType.Decimal;
                    }
                    else if (p is CRM4Server.CrmDateTimeProperty)
                    {
                        CRM4Server.CrmDateTime cit = ((CRM4Server.CrmDateTimeProperty)p).Value;
                        // For dates, the date and time strings fill the two formatted slots
                        // separately.
                        val = cit.Value;
                        formattedval = cit.IsNull ? null : cit.date;
                        formattedval2 = cit.IsNull ? null : cit.time;
                        type = AttributeInternalType.DateTime;
                    }
                    else if (p is CRM4Server.CrmMoneyProperty)
                    {
                        CRM4Server.CrmMoney cit = ((CRM4Server.CrmMoneyProperty)p).Value;
                        val = cit.IsNull ? (decimal)0 : cit.Value;
                        formattedval = cit.IsNull ? null : cit.formattedvalue;
                        type = AttributeInternalType.Money;
                    }
                    else if (p is CRM4Server.CrmBooleanProperty)
                    {
                        CRM4Server.CrmBoolean cit = ((CRM4Server.CrmBooleanProperty)p).Value;
                        val = cit.IsNull?false:cit.Value;
                        type = AttributeInternalType.Boolean;
                    }
                    else if (p is CRM4Server.PicklistProperty)
                    {
                        // The picklist branch fetches attribute metadata for this entity and key.
                        // The ObjectTypeCode display-mask flag decides whether the value is read
                        // as an entity name reference or as a picklist.
                        CRM4Meta.AttributeMetadata meta = wrapper4.internalRetrieveAttributeMetadataRaw(s.SchemaName,key,false,true);
                        CRM4Meta.CrmDisplayMasks ms = meta.DisplayMask;
                        if ((ms.Value & CRM4Meta.DisplayMasks.ObjectTypeCode) == CRM4Meta.DisplayMasks.ObjectTypeCode)
                        {
                            CRM4Server.EntityNameReference cit = ((CRM4Server.EntityNameReferenceProperty)p).Value;
                            val = cit.IsNull ? null: cit.Value;
                            type = AttributeInternalType.EntityNameReference;
                        }
                        else
                        {
                            CRM4Server.Picklist cit = ((CRM4Server.PicklistProperty)p).Value;
                            val = cit.IsNull ? 0 : cit.Value;
                            // For picklists, the option's name goes in the first formatted slot
                            // next to the integer value.
                            formattedval = cit.IsNull ? null : cit.name;
                            type = AttributeInternalType.Picklist;
                        }
                    }
                    else if (p is CRM4Server.LookupProperty)
                    {
                        CRM4Server.Lookup cit = ((CRM4Server.LookupProperty)p).Value;
                        val = cit.IsNull ? Guid.Empty: cit.Value;
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExecForEachDynamicEntityProperty lookup name: {0}, type: {1}, isnull: {2}, value: {3}, propertyname: {4}", cit.name, cit.type, cit.IsNull, cit.Value, key), CRMTraceSwitch.Sw.Info);
                        }        

                        // Lookups, owners and customers share one layout: val holds the target id,
                        // formatted value 1 holds the target entity type and formatted value 2
                        // holds the display name.
                        formattedval = cit.IsNull ? null : cit.type;
                        formattedval2 = cit.IsNull ? null: cit.name;
                        type = AttributeInternalType.Lookup;
                    }
                    else if (p is CRM4Server.OwnerProperty)
                    {
                        CRM4Server.Owner cit = ((CRM4Server.OwnerProperty)p).Value;
                        val = cit.IsNull ? Guid.Empty : cit.Value;
                        formattedval = cit.IsNull ? null : cit.type;
                        formattedval2 = cit.IsNull ? null : cit.name;
                        type = AttributeInternalType.Owner;
                    }
                    else if (p is CRM4Server.KeyProperty)
                    {
                        // The key is read without a null check.
                        CRM4Server.Key cit = ((CRM4Server.KeyProperty)p).Value;
                        val = cit.Value;
                        type = AttributeInternalType.PrimaryKey;
                    }
                    else if (p is CRM4Server.UniqueIdentifierProperty)
                    {
                        CRM4Server.UniqueIdentifier cit = ((CRM4Server.UniqueIdentifierProperty)p).Value;
                        val = cit.IsNull ? Guid.Empty : cit.Value;
                        type = AttributeInternalType.UniqueIdentifier;
                    }
                    else if (p is CRM4Server.CustomerProperty)
                    {
                        CRM4Server.Customer cit = ((CRM4Server.CustomerProperty)p).Value;
                        val = cit.IsNull ? Guid.Empty : cit.Value;
                        formattedval = cit.IsNull ? null : cit.type;
                        formattedval2 = cit.IsNull?null:cit.name;
                        type = AttributeInternalType.Customer;
                    }
                    else if (p is CRM4Server.StatusProperty)
                    {
                        CRM4Server.Status cit = ((CRM4Server.StatusProperty)p).Value;
                        val = cit.IsNull ? 0: cit.Value;
                        formattedval = cit.IsNull ? null : cit.name;
                        type = AttributeInternalType.Status;
                    }
                    else if (p is CRM4Server.StateProperty)
                    {
                        val = ((CRM4Server.StateProperty)p).Value;
                        type = AttributeInternalType.State;
                    }
                    else if (p is CRM4Server.EntityNameReferenceProperty)
                    {
                        CRM4Server.EntityNameReference cit = ((CRM4Server.EntityNameReferenceProperty)p).Value;
                        val = cit.IsNull ? null : cit.Value;
                        type = AttributeInternalType.EntityNameReference;
                    }
                    else if(p is CRM4Server.DynamicEntityArrayProperty)
                    {
                        // Dynamic entity arrays are party lists by default. They are reported as
                        // calendar rules when the first element is named calendarrule, and only
                        // that first element is checked.
                        type = AttributeInternalType.PartyList;
                        CRM4Server.DynamicEntity[] val2 = ((CRM4Server.DynamicEntityArrayProperty)p).Value;
                        if (val2.Length > 0)
                        {
                            CRM4Server.DynamicEntity de = val2[0];
                            if (de.Name == "calendarrule")
                            {
                                type = AttributeInternalType.CalendarRules;
                            }      
                        }
                        else
                        {
                            // An empty array never reaches fn, so callers cannot tell an empty
                            // party list from one that is absent.
                            continue;
                        }
                        // The raw array is wrapped so that callers can pass it on to
                        // ExecForEachDynamicEntity or ExtractFromActivityParty.
                        val = new InternalDynamicEntityArray(((CRM4Server.DynamicEntityArrayProperty)p).Value);
                    }
                    else
                    {
                        if (CRMQueryTraceSwitch.Sw.TraceError)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 ExecForEachDynamicEntityProperty missing type: {0}, name: {1}", p, p.Name), CRMQueryTraceSwitch.Sw.Info);
                        }
                        // Unknown property types are traced on the query switch and skipped, and
                        // the loop moves on to the next key.
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 ExecForEachDynamicEntityProperty Error mapping Name: {0}, ex : {1}", p.Name, ex), CRMQueryTraceSwitch.Sw.Info);
                    }
                    throw;
                }
                if (!fn(key, val, formattedval, formattedval2, type))
                {
                    break;
                }                
            }
        }

        /// <summary>
        /// Accepts only RetrieveMultiple and Rollup responses, and sets count to the number of
        /// entities returned. Any other response type gives count 0 and a null result, so callers
        /// must check for null.
        /// </summary>
        public override InternalBusinessEntityCollection ExtractBusinessCollection(InternalResponse retrieved, ref int count)
        {
            CRM4Server.Response resp = (CRM4Server.Response)retrieved.Content;
            if (resp is CRM4Server.RetrieveMultipleResponse)
            {
                CRM4Server.BusinessEntityCollection coll = ((CRM4Server.RetrieveMultipleResponse)resp).BusinessEntityCollection;
                count = coll.BusinessEntities.Length;
                return new InternalBusinessEntityCollection(coll);
            }
            else if (resp is CRM4Server.RollupResponse)
            {
                CRM4Server.BusinessEntityCollection coll = ((CRM4Server.RollupResponse)resp).BusinessEntityCollection;
                count = coll.BusinessEntities.Length;
                return new InternalBusinessEntityCollection(coll);
            }

            count = 0;
            return null;        
        }
        public override string ExtractEntityName(InternalBusinessEntityCollection crmEntities)
        {
            CRM4Server.BusinessEntityCollection coll = (CRM4Server.BusinessEntityCollection)crmEntities.Content;
            return coll.EntityName;
        }
        /// <summary>
        /// Copies the paging cookie and the more-records flag into the ref arguments and returns
        /// the collection's Version. All three are read straight from the collection, with no
        /// checks.
        /// </summary>
        public override string ExtractPagingInfo(InternalBusinessEntityCollection crmEntities, ref string pagingCookie, ref bool moreRecords)
        {
            CRM4Server.BusinessEntityCollection coll = (CRM4Server.BusinessEntityCollection)crmEntities.Content;
            pagingCookie = coll.PagingCookie;
            moreRecords = coll.MoreRecords;
            return coll.Version;
        }

        /// <summary>
        /// Looks only at the first returned entity and finds its primary key for the type code
        /// given. Account, Lead, Contact and SystemUser map to accountid, leadid, contactid and
        /// systemuserid. Any other type code, or a first row without that key, returns false and
        /// leaves CrmCustomerId as it was. An empty result also returns false.
        /// </summary>
        public override bool ExtractFirstCrmId(InternalResponse retrieved, int typeCode, ref Guid CrmCustomerId)
        {
            CRM4Server.RetrieveMultipleResponse resp = (CRM4Server.RetrieveMultipleResponse)retrieved.Content;

            CRM4Server.BusinessEntityCollection coll = resp.BusinessEntityCollection;
            if (coll.BusinessEntities.Length == 0)
            {
                return false;
            }
            CRM4Server.DynamicEntity be = (CRM4Server.DynamicEntity) coll.BusinessEntities[0];
            bool found = false;
            // The !found condition ends the scan right after the matching key, so the first match
            // wins.
            for(int i=0; i<=be.Properties.GetUpperBound(0) && !found; i++)
            {
                switch(typeCode)
                {
                    case (int)TELVELORTypeCodes.Account:
                        if(be.Properties[i].Name=="accountid")
                        {
                            CrmCustomerId = ((CRM4Server.KeyProperty)be.Properties[i]).Value.Value;
                            found=true;
                        }
                        break;
                    case (int)TELVELORTypeCodes.Lead:
                        if(be.Properties[i].Name=="leadid")
                        {
                            CrmCustomerId = ((CRM4Server.KeyProperty)be.Properties[i]).Value.Value;
                            found=true;
                        }
                        break;
                    case (int)TELVELORTypeCodes.Contact:
                        if (be.Properties[i].Name == "contactid")
                        {
                            CrmCustomerId = ((CRM4Server.KeyProperty)be.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;
                    case (int)TELVELORTypeCodes.SystemUser:
                        if (be.Properties[i].Name == "systemuserid")
                        {
                            CrmCustomerId = ((CRM4Server.KeyProperty)be.Properties[i]).Value.Value;
                            found = true;
                        }
                        break;
                }
            }
            return found;
        }
      
        
        /// <summary>
        /// Picks one string from a localized label in a fixed order. It tries the user-localized
        /// label if it is not empty, then the label whose language code equals lang, then the first
        /// non-null label, and finally the empty string. A lang of -1 means the current thread
        /// culture's LCID. For example, with labels for 1031 and 1033 and lang 1036, nothing
        /// matches, so the 1031 label is returned.
        /// </summary>
        public static string StringFromLocLabel(CRM4Meta.CrmLabel lbl, int lang)
        {
            string lab = lbl.UserLocLabel == null ? string.Empty : lbl.UserLocLabel.Label;
            if (!string.IsNullOrEmpty(lab))
            {
                return lab;
            }

            if (lbl.LocLabels == null)
                {
                    return string.Empty;
                }
            int l =lang;
            if(lang == -1)
            {
                l = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
            }

            foreach (CRM4Meta.LocLabel loc in lbl.LocLabels)
            {
                // Entries with no language code are skipped here, but they can still be chosen by
                // the fallback loop below.
                if (loc.LanguageCode != null && loc.LanguageCode.Value == l)
                {
                   return  loc.Label;
                }
            }
            // not found, return first available language.
            foreach (CRM4Meta.LocLabel loc in lbl.LocLabels)
            {
                if (loc.Label != null)
                {
                    return loc.Label;
                }
            }
            return string.Empty;            
        }

        /// <summary>
        /// Builds a label holding one LocLabel and no user-localized label. A langCode of -1 is
        /// replaced by the current thread culture's LCID, just as in StringFromLocLabel.
        /// </summary>
        public static CRM4Meta.CrmLabel CreateSingleLabel(string label, int langCode)
        {
            int l =langCode;
            if (langCode == -1)
            {
                l = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
            }
            CRM4Meta.CrmNumber langNum = new CRM4Meta.CrmNumber();
            langNum.Value = l;
            CRM4Meta.LocLabel ll = new CRM4Meta.LocLabel();
            ll.LanguageCode =langNum;
            ll.Label =label;
            return new CRM4Meta.CrmLabel
            {
                LocLabels = new CRM4Meta.LocLabel[] { ll }
            };
        }
        public override string ExtractPrimaryFieldName(EntityInternalMetadata entityMeta)
        {
             // All of these metadata extractors cast Content to CRM 4 EntityMetadata and return
             // the field with no null checks.
             CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
             return ent.PrimaryField;
        }
        public override string ExtractPrimaryKeyName(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            return ent.PrimaryKey;

        }
        public override string ExtractSchemaName(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            return ent.SchemaName;
        }
        public override string ExtractSchemaName(InternalDynamicEntity DynEnt)
        {
            CRM4Server.DynamicEntity ent = (CRM4Server.DynamicEntity)DynEnt.Content;
            return ent.Name;
        }

        public override string ExtractDisplayName(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            // Passes -1 so the display name follows the current thread culture, with the fallbacks
            // of StringFromLocLabel.
            return StringFromLocLabel(ent.DisplayName, -1);
        }

        public override string ExtractDisplayCollectionName(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            return StringFromLocLabel(ent.DisplayCollectionName, -1);
        }
        public override string ExtractDescription(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            return StringFromLocLabel(ent.Description, -1);

        }
        /// <summary>
        /// Extracts the Object Type Code from the entity metadata
        /// </summary>
        /// <param name="entityMeta">The entity metadata that contains the object type code</param>
        public override int ExtractObjectTypeCode(EntityInternalMetadata entityMeta)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            // A null object type code is traced and then thrown as an ArgumentException, instead
            // of returning a sentinel value.
            if (ent.ObjectTypeCode.IsNull)
            {
                string msg = "[E]CRMUtil4 ExtractObjectTypeCode value is null";
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                }
                throw new ArgumentException(msg);
            }
            return ent.ObjectTypeCode.Value;
        }

        /// <summary>
        /// Gets an attribute by its position in the metadata's attribute array. An index at or
        /// beyond the array length is traced on the verbose query switch and returns null.
        /// </summary>
        public override InternalAttributeMetadata ExtractAttribute(EntityInternalMetadata entityMeta, int i)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            if (i < ent.Attributes.GetLength(0))
            {
                return new InternalAttributeMetadata(ent.Attributes[i]);
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExtractAttribute Attributes[{0}] not found", i), CRMQueryTraceSwitch.Sw.Info);
            }
            return null;
        }

        /// <summary>
        /// Searches the attributes in order for an exact, case-sensitive match on the schema name
        /// and returns the first one. If none match, it traces the name and returns null.
        /// </summary>
        public override InternalAttributeMetadata ExtractAttribute(EntityInternalMetadata entityMeta, string attSchName)
        {
            CRM4Meta.EntityMetadata ent = (CRM4Meta.EntityMetadata)entityMeta.Content;
            for (int i = 0; i < ent.Attributes.Length; i++)
            {
                CRM4Meta.AttributeMetadata meta = ent.Attributes[i];
                if (meta.SchemaName.Equals(attSchName))
                {
                    return new InternalAttributeMetadata(meta);
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExtractAttribute [{0}] not found", attSchName), CRMQueryTraceSwitch.Sw.Info);
            }
            return null;
        }
        #endregion
    }
}
