/*
 * Bridges the wrapper's generic DynEntity and DicProperties objects to dynamic-entity requests on
 * the CRM 3 web service. The update, delete, retrieve and assign methods build the matching SDK
 * target and request from the DynEntity's SchemaName and id. They send it through adminExecuteRaw
 * or userExecuteRaw, or through adminExecute or userExecute for assign, chosen by isAdmin.
 * Retrieves refill dynEnt.dicProperty from the returned DynamicEntity, and updates read that same
 * dictionary back, filtered against the entity's attribute configuration. The Add...Property
 * methods create an SDK property, wrap it in the matching internal type and store it under its
 * name; the ...PropertyValue accessors cast the stored Content back to the SDK type and unwrap it,
 * so each accessor needs an entry of the kind its Add counterpart stores.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ZenreNo.CRMWrapper.CRM3Server;

using CrmSdk.CRM3;

namespace ZenreNo.CRMWrapper
    {
    public partial class CrmWrapper3 : CRMWrapperBase
        {
        #region DynEntity

        /// <summary>
        /// Sends a CRM 3 update built from dynEnt.dicProperty. Only properties the entity's
        /// attribute metadata knows and allows for update are sent, plus the primary key. Throws
        /// before contacting the service when no record id can be found; service failures are
        /// traced and rethrown to the caller.
        /// </summary>
        public override void UpdateFromDynEntity(DynEntity dynEnt
                                                    , Boolean isAdmin
                                                    )
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 UpdateFromDynEntity SchemaName: {0}, isAdmin: {1}"
                                                    , dynEnt.SchemaName
                                                    , isAdmin)
                                                    ,CRMDynTraceSwitch.Sw.Info);
                }

            // Resolves the record id. When EntityID is set it overrides PrimaryKeyGuidValue and is
            // written back into it, and key is then read back from PrimaryKeyGuidValue. Otherwise
            // the existing PrimaryKeyGuidValue is used unchanged. Example: EntityID = X and
            // PrimaryKeyGuidValue = Y gives key = X; EntityID empty and PrimaryKeyGuidValue = Y
            // gives key = Y.
            Guid key = dynEnt.PrimaryKeyGuidValue;
            if (dynEnt.EntityID != Guid.Empty)
                {
                dynEnt.PrimaryKeyGuidValue = dynEnt.EntityID;
                key = dynEnt.PrimaryKeyGuidValue;
                }

            String msg;
            // With neither id set, the update has no record to target, so the method stops here
            // before any request is built. The message is traced only when error tracing is on,
            // but it is thrown as a plain Exception in every case.
            if (key == Guid.Empty)
                {
                msg = String.Format("[V]CRMWrapper3 UpdateFromDynEntity No PrimaryKey Name: {0}"
                                                , dynEnt.SchemaName
                                                );
                if (ZenreNo.CRMWrapper.CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(msg
                                , CRMDynTraceSwitch.Sw.Info);
                    }
                throw new Exception(msg);
                }

            DynamicEntity dyn = new DynamicEntity();
            dyn.Name = dynEnt.SchemaName;

            // entCfg holds the attribute metadata for this schema name. Its attributesDic and its
            // indexer drive the per-property filter below, so the outgoing set follows the CRM 3
            // metadata rather than whatever the caller put in the dictionary.
            EntityConfig entCfg = new EntityConfig(this, dynEnt.SchemaName);

            dyn.Name = dynEnt.SchemaName;

            List<Property> lstProp = new List<Property>();
            // Each property takes one of three branches: unknown to the metadata is skipped; known
            // but not ValidForUpdate is skipped, except for the primary key; anything else is
            // added. The key is kept because dyn gets no id field, so its id travels only as a
            // property. Example: {key, name, createdon}, with createdon not marked ValidForUpdate,
            // sends [key, name].
            foreach (KeyValuePair<String, InternalProperty> pr in dynEnt.dicProperty)
                {
                // Content must be an SDK Property here. A different Content type, such as a raw
                // array stored by AddCalendarRulesProperty, makes this cast throw
                // InvalidCastException and aborts the whole update before any request is sent.
                Property prop = (Property)pr.Value.Content;
                // Matching uses prop.Name, not the dictionary key pr.Key. The two agree for
                // entries made by this file's Add...Property methods and retrieves, because each
                // of them stores the property under its own Name.
                if (!entCfg.attributesDic.ContainsKey(prop.Name))
                    {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        {
                        Trace.WriteLine(String.Format("[V]CRMWrapper3 UpdateFromDynEntity Property not in V3 Name: {0}"
                                                        , prop.Name
                                                        )
                                                        , CRMDynTraceSwitch.Sw.Info);
                        }
                    continue;
                    }
                else if (!prop.Name.Equals(dynEnt.PrimaryKeyName)
                         && !Util3.ExtractAttributeFieldAsBool(entCfg[prop.Name], InternalAttributeFields.ValidForUpdate))
                    {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        {
                        Trace.WriteLine(String.Format("[V]CRMWrapper3 UpdateFromDynEntity Property Not valid for update Name: {0}"
                                                    , prop.Name
                                                    )
                                                    , CRMDynTraceSwitch.Sw.Info);
                        }
                    continue;
                    }
                else
                    {
                    lstProp.Add(prop);
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        {
                        Trace.WriteLine(String.Format("[V]CRMWrapper3 UpdateFromDynEntity adding key: {0}, value: {1}"
                                                        , pr.Key
                                                        , prop )
                                                        , CRMDynTraceSwitch.Sw.Info);
                        }
                    }
                }

            // Copies the kept properties into the fixed-size array the SDK type exposes. With
            // three kept properties the array has length 3, and l runs 0, 1, 2 and ends at 3.
            dyn.Properties = new Property[lstProp.Count];
            Int32 l = 0;
            foreach (Property p in lstProp)
                {
                dyn.Properties[l++] = p;
                }

            // Only the DynamicEntity is set on the target, with no separate id field, so the
            // record is located through the primary key property kept by the filter above.
            TargetUpdateDynamic targetUpdate = new TargetUpdateDynamic();
            targetUpdate.Entity = dyn;

            UpdateRequest updateReq = new UpdateRequest();
            updateReq.Target = targetUpdate;
            try
                {
                // isAdmin selects which execute path sends the request. The typed response is cast
                // but not otherwise read, so only an exception signals failure; a response of an
                // unexpected type would fail the cast and land in the catch below.
                if (isAdmin)
                    {
                    UpdateResponse updateResp = (UpdateResponse)this.adminExecuteRaw(updateReq);
                    }
                else
                    {
                    UpdateResponse updateResp = (UpdateResponse)this.userExecuteRaw(updateReq);
                    }
                }
            catch (Exception ex)
                {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(String.Format("[E]CRMWrapper3 UpdateFromDynEntity SchemaName: {0}, ex: {1}"
                                                    , dynEnt.SchemaName
                                                    , ex),
                                                    CRMDynTraceSwitch.Sw.Info);
                    }
                // A bare throw keeps the original exception and its stack trace after the error
                // trace, so callers still see the service fault itself.
                throw;
                }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 UpdateFromDynEntity END updated SchemaName: {0}"
                                                , dynEnt.SchemaName
                                                ),
                                                CRMDynTraceSwitch.Sw.Info);
                }
            }

        /// <summary>
        /// Deletes the record named by SchemaName and EntityID. Unlike UpdateFromDynEntity it does
        /// not fall back to PrimaryKeyGuidValue and has no empty-id check, so the caller must set
        /// EntityID. Failures are traced and rethrown.
        /// </summary>
        public override void DeleteFromDynEntity(DynEntity dynEnt
                                                    , Boolean isAdmin
                                                    )
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 DeleteFromDynEntity BEG SchemaName: {0}, isAdmin: {1}"
                                                    , dynEnt.SchemaName
                                                    , isAdmin),
                                                CRMDynTraceSwitch.Sw.Info);
                }

            TargetDeleteDynamic targetDelete = new TargetDeleteDynamic();
            targetDelete.EntityId = dynEnt.EntityID;
            targetDelete.EntityName = dynEnt.SchemaName;

            DeleteRequest deleteReq = new DeleteRequest();
            deleteReq.Target = targetDelete;

            // As in the update, the response is only cast; success is signalled by the absence of
            // an exception, and any exception is traced and rethrown below.
            try
                {
                if (isAdmin)
                    {
                    DeleteResponse deleteResp = (DeleteResponse)this.adminExecuteRaw(deleteReq);
                    }
                else
                    {
                    DeleteResponse deleteResp = (DeleteResponse)this.userExecuteRaw(deleteReq);
                    }
                }
            catch (Exception ex)
                {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(String.Format("[E]CRMWrapper3 DeleteFromDynEntity SchemaName: {0}, ex: {1}"
                                                    , dynEnt.SchemaName
                                                    , ex)
                                                    , CRMDynTraceSwitch.Sw.Info);
                    }
                throw;
                }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 DeleteFromDynEntity END deleted SchemaName: {0}"
                                                , dynEnt.SchemaName
                                                ),
                                                CRMDynTraceSwitch.Sw.Info);
                }
            }

        /// <summary>
        /// Loads every column of one record and replaces dynEnt.dicProperty with what comes back.
        /// It returns false instead of throwing when the service call fails, and in that case
        /// leaves the existing properties untouched, because the dictionary is cleared only after a
        /// successful call.
        /// </summary>
        public override Boolean RetrieveFromDynEntity(DynEntity dynEnt
                                                        , Boolean isAdmin
                                                        )
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 RetrieveFromDynEntity SchemaName: {0}, EntityID: {1}"
                                                , dynEnt.SchemaName
                                                , dynEnt.EntityID )
                                                , CRMDynTraceSwitch.Sw.Info);
                }

            TargetRetrieveDynamic targetRetrieve = new TargetRetrieveDynamic();
            targetRetrieve.EntityName = dynEnt.SchemaName;
            // The id choice mirrors the update: EntityID when set, else PrimaryKeyGuidValue.
            // Example: EntityID empty and PrimaryKeyGuidValue = G retrieves G. Unlike the update,
            // both ids empty is not rejected here; the empty id goes to the service, and any
            // exception it raises ends in false.
            if (dynEnt.EntityID != Guid.Empty)
                {
                targetRetrieve.EntityId = dynEnt.EntityID;
                }
            else
                {
                targetRetrieve.EntityId = dynEnt.PrimaryKeyGuidValue;
                }

            RetrieveRequest retrieveReq = new RetrieveRequest();
            retrieveReq.Target = targetRetrieve;

            // AllColumns asks for every attribute. ReturnDynamicEntities makes the response carry
            // a DynamicEntity, which the cast of BusinessEntity below depends on; without it that
            // cast would fail.
            retrieveReq.ColumnSet = new AllColumns();
            retrieveReq.ReturnDynamicEntities = true;

            RetrieveResponse retrieveResp = null;

            try
                {
                if (isAdmin)
                    {
                    retrieveResp = (RetrieveResponse)this.adminExecuteRaw(retrieveReq);
                    }
                else
                    {
                    retrieveResp = (RetrieveResponse)this.userExecuteRaw(retrieveReq);
                    }
                }
            catch (Exception ex)
                {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(String.Format("[E]CRMWrapper3 RetrieveFromDynEntity Guid : {0}, ex: {1}"
                                                    , dynEnt.EntityID
                                                    , ex )
                                                    , CRMDynTraceSwitch.Sw.Info);
                    }
                // The exception is swallowed after optional tracing, so the caller learns of the
                // failure only through the false result; dicProperty still holds its earlier
                // content.
                return false;
                }

            // After the clear, the dictionary holds exactly the returned properties, keyed by
            // prop.Name. That is the same name UpdateFromDynEntity checks against the metadata, so
            // a retrieved entity can be edited and sent back.
            dynEnt.dicProperty.Clear();
            DynamicEntity dynRet = (DynamicEntity)retrieveResp.BusinessEntity;
            foreach (Property prop in dynRet.Properties)
                {
                // Each returned property is wrapped in the base InternalProperty rather than a
                // typed subclass. The accessors below reach it only through Content casts, so they
                // work the same for retrieved and added entries.
                dynEnt.dicProperty.Add(prop.Name, new InternalProperty(prop));
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                    Trace.WriteLine(String.Format("[V]CRMWrapper3 RetrieveFromDynEntity Adding Property name: {0}"
                                                    , prop.Name
                                                    )
                                                    , CRMDynTraceSwitch.Sw.Info);
                    }
                }

            return true;
            }

        /// <summary>
        /// Same flow as the overload above, but the retrieve is limited to the columns in cols. A
        /// null cols falls back to AllColumns, which also shows as a column count of 0 in the
        /// opening trace.
        /// </summary>
        public override Boolean RetrieveFromDynEntity(DynEntity dynEnt
            , InternalColumnSet cols
            , Boolean isAdmin
            )
            {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine(String.Format("[V]CRMWrapper3 RetrieveFromDynEntity SchemaName: {0}, EntityID: {1}, cols.length: {2}."
                                                , dynEnt.SchemaName
                                                , dynEnt.EntityID
                                                , cols == null ? 0 : cols.Attributes.Length
                                                )
                                                , CRMDynTraceSwitch.Sw.Info);
                }

            TargetRetrieveDynamic targetRetrieve = new TargetRetrieveDynamic();
            targetRetrieve.EntityName = dynEnt.SchemaName;
            if (dynEnt.EntityID != Guid.Empty)
                {
                targetRetrieve.EntityId = dynEnt.EntityID;
                }
            else
                {
                targetRetrieve.EntityId = dynEnt.PrimaryKeyGuidValue;
                }

            // The conditional's branches need a common type, so the AllColumns branch is cast to
            // ColumnSetBase. A non-null cols is cast to the SDK ColumnSet; the result then fits
            // the request's ColumnSet field either way.
            RetrieveRequest retrieveReq = new RetrieveRequest
                {
                    Target = targetRetrieve,
                    ColumnSet = cols == null ? (ColumnSetBase)new AllColumns() : (ColumnSet)cols,
                    ReturnDynamicEntities = true
                };

            RetrieveResponse retrieveResp = null;

            try
                {
                if (isAdmin)
                    {
                    retrieveResp = (RetrieveResponse)this.adminExecuteRaw(retrieveReq);
                    }
                else
                    {
                    retrieveResp = (RetrieveResponse)this.userExecuteRaw(retrieveReq);
                    }
                }
            catch (Exception ex)
                {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(String.Format("[E]CRMWrapper3 RetrieveFromDynEntity Guid: {0}, ex: {1}"
                                                    , dynEnt.EntityID
                                                    , ex )
                                                    , CRMDynTraceSwitch.Sw.Info);
                    }
                // As in the other overload, a failed call returns false with dicProperty not yet
                // cleared, so the entity keeps its previous properties.
                return false;
                }

            // Replaces the dictionary content only on success. Properties outside cols are not
            // returned, so after a narrow retrieve the entity holds just those columns, and a
            // later update sends only them.
            dynEnt.dicProperty.Clear();
            DynamicEntity dynRet = (DynamicEntity)retrieveResp.BusinessEntity;
            foreach (Property prop in dynRet.Properties)
                {
                dynEnt.dicProperty.Add(prop.Name, new InternalProperty(prop));
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                    Trace.WriteLine(String.Format("[V]CRMWrapper3 RetrieveFromDynEntity Adding Property name: {0}"
                                                    , prop.Name),
                                                    CRMDynTraceSwitch.Sw.Info);
                    }
                }

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                Trace.WriteLine("[V]CRMWrapper3 RetrieveFromDynEntity END.", CRMDynTraceSwitch.Sw.Info);
                }

            return true;
            }

        /// <summary>
        /// Changes the owner of the record SchemaName/EntityID to the principal wUserId. Unlike the
        /// other calls here, it goes through adminExecute or userExecute with an InternalRequest
        /// wrapper and reads the response from Content. Failures are traced and rethrown.
        /// </summary>
        public override void AssignFromDynEntity(DynEntity dynEnt
                                                    , Guid wUserId
                                                    , Boolean isAdmin
                                                    )
            {
            // Only PrincipalId is filled on the principal. The target record is identified by
            // EntityID alone, with no fallback to PrimaryKeyGuidValue.
            SecurityPrincipal assignee = new SecurityPrincipal();
            assignee.PrincipalId = wUserId;

            TargetOwnedDynamic target = new TargetOwnedDynamic();
            target.EntityName = dynEnt.SchemaName;
            target.EntityId = dynEnt.EntityID;
            AssignRequest assignReq = new AssignRequest();
            assignReq.Assignee = assignee;
            assignReq.Target = target;

            try
                {
                // The response is cast from Content but not used further; the absence of an
                // exception is the success signal.
                if (isAdmin)
                    {
                    AssignResponse assignResp = (AssignResponse)this.adminExecute(new InternalRequest(assignReq)).Content;
                    }
                else
                    {
                    AssignResponse assignResp = (AssignResponse)this.userExecute(new InternalRequest(assignReq)).Content;
                    }
                }
            catch (Exception ex)
                {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                    Trace.WriteLine(String.Format("[E]CRMWrapper3 Assign EntityName: {0}, EntityID : {1},UserId : {2}, isAdmin: {3}, ex: {4}"
                                            , dynEnt.SchemaName
                                            , dynEnt.EntityID
                                            , this.userId
                                            , isAdmin
                                            , ex),
                                            CRMDynTraceSwitch.Sw.Info);
                    }
                throw;
                }
            }

        #endregion

        #region AddProperty

        /// <summary>
        /// Every Add...Property method follows one pattern: create the SDK property, wrap it, store
        /// the wrapper in dic through the indexer, then set Name to the key and fill Value. Name
        /// equals the dictionary key, which UpdateFromDynEntity relies on when it filters by
        /// prop.Name. The wrapper is returned to the caller.
        /// </summary>
        public override StringInternalProperty AddStringProperty(String key
                                                                    , String val
                                                                    , DicProperties dic
                                                                    )
            {
            StringProperty prop = new StringProperty();
            StringInternalProperty ret = new StringInternalProperty(prop);
            // Storing through the indexer rather than Add writes the entry under key whether or
            // not the key is already present.
            dic[key] = ret;

            prop.Name = key;
            prop.Value = val;
            return ret;
            }

        /// <summary>
        /// The bool is turned into the SDK boolean wrapper through CrmTypes, and its inner Value is
        /// then also assigned val directly.
        /// </summary>
        public override CrmBooleanInternalProperty AddBooleanProperty(String key
                                                                        , Boolean val
                                                                        , DicProperties dic
                                                                        )
            {
            CrmBooleanProperty prop = new CrmBooleanProperty();
            CrmBooleanInternalProperty ret = new CrmBooleanInternalProperty(prop);
            dic[key] = ret;

            prop.Name = key;
            prop.Value = CrmTypes.CreateCrmBoolean(val);
            prop.Value.Value = val;
            return ret;
            }

        /// <summary>
        /// The date arrives as a string and is handed to CrmTypes.CreateCrmDateTime as given.
        /// DateTimePropertyValue later returns the wrapped string, and DateTimePropertyDate
        /// converts it to a DateTime.
        /// </summary>
        public override CrmDateTimeInternalProperty AddDateTimeProperty(String name
                                                                            , String value
                                                                            , DicProperties dic
                                                                            )
            {
            CrmDateTimeProperty prop = new CrmDateTimeProperty();
            CrmDateTimeInternalProperty ret = new CrmDateTimeInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmDateTime(value);
            return ret;
            }

        public override CrmDecimalInternalProperty AddDecimalProperty(String name
                                                                        , Decimal value
                                                                        , DicProperties dic
                                                                        )
            {
            CrmDecimalProperty prop = new CrmDecimalProperty();
            CrmDecimalInternalProperty ret = new CrmDecimalInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmDecimal(value);
            return ret;
            }

        /// <summary>
        /// Two overloads, for double and for float, both produce a CrmFloatProperty.
        /// DoublePropertyValue and the obsolete FloatPropertyValue read either back.
        /// </summary>
        public override CrmFloatInternalProperty AddFloatProperty(String name
                                                                    , Double value
                                                                    , DicProperties dic
                                                                    )
            {
            CrmFloatProperty prop = new CrmFloatProperty();
            CrmFloatInternalProperty ret = new CrmFloatInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmFloat(value);
            return ret;
            }

        public override CrmFloatInternalProperty AddFloatProperty(String name
                                                                    , float value
                                                                    , DicProperties dic
                                                                    )
            {
            CrmFloatProperty prop = new CrmFloatProperty();
            CrmFloatInternalProperty ret = new CrmFloatInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmFloat(value);
            return ret;
            }

        public override CrmMoneyInternalProperty AddMoneyProperty(String name
                                                                    , Decimal value
                                                                    , DicProperties dic
                                                                    )
            {
            CrmMoneyProperty prop = new CrmMoneyProperty();
            CrmMoneyInternalProperty ret = new CrmMoneyInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmMoney(value);
            return ret;
            }

        public override CrmNumberInternalProperty AddNumberProperty(String name
                                                                    , Int32 value
                                                                    , DicProperties dic
                                                                    )
            {
            CrmNumberProperty prop = new CrmNumberProperty();
            CrmNumberInternalProperty ret = new CrmNumberInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmNumber(value);
            return ret;
            }

        /// <summary>
        /// A customer reference needs the target entity type name as well as the Guid. Lookup and
        /// owner references below take the same pair.
        /// </summary>
        public override CustomerInternalProperty AddCustomerProperty(String name
                                                                , String type
                                                                , Guid value
                                                                , DicProperties dic
                                                                )
            {
            CustomerProperty prop = new CustomerProperty();
            CustomerInternalProperty ret = new CustomerInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateCustomer(type, value);
            return ret;
            }

        /// <summary>
        /// value.Content is cast to DynamicEntity[], so the InternalDynamicEntityArray must wrap
        /// such an array; any other Content type makes the cast throw.
        /// </summary>
        public override DynamicEntityArrayInternalProperty AddDynamicEntityArrayProperty(String name
                                                                                            , InternalDynamicEntityArray value
                                                                                            , DicProperties dic
                                                                                            )
            {
            DynamicEntityArrayProperty prop = new DynamicEntityArrayProperty();
            DynamicEntityArrayInternalProperty ret = new DynamicEntityArrayInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = (DynamicEntity[])value.Content;
            return ret;
            }

        public override EntityNameReferenceInternalProperty AddEntityNameReferenceProperty(String name
                                                                                            , String value
                                                                                            , DicProperties dic
                                                                                            )
            {
            EntityNameReferenceProperty prop = new EntityNameReferenceProperty();
            EntityNameReferenceInternalProperty ret = new EntityNameReferenceInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateEntityNameReference(value);
            return ret;
            }

        /// <summary>
        /// The key property wraps the Guid through CrmTypes.CreateKey; KeyPropertyValue reads it
        /// back, and also accepts lookups.
        /// </summary>
        public override KeyInternalProperty AddKeyProperty(String name
                                                            , Guid value
                                                            , DicProperties dic
                                                            )
            {
            KeyProperty prop = new KeyProperty();
            KeyInternalProperty ret = new KeyInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateKey(value);
            return ret;
            }

        public override LookupInternalProperty AddLookupProperty(String name
                                                                    , String type
                                                                    , Guid value
                                                                    , DicProperties dic
                                                                    )
            {
            LookupProperty prop = new LookupProperty();
            LookupInternalProperty ret = new LookupInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateLookup(type, value);
            return ret;
            }

        /// <summary>
        /// Stores value inside the internal property directly, with no SDK property and no Name.
        /// The calendar rule readers below cast Content to calendarrule[], so value must be such an
        /// array or null. UpdateFromDynEntity's cast to Property does not accept a raw array.
        /// </summary>
        public override CalendarRulesInternalProperty AddCalendarRulesProperty(String name
                                                                                , Object value
                                                                                , DicProperties dic
                                                                                )
            {
            CalendarRulesInternalProperty ret = new CalendarRulesInternalProperty(value);
            dic[name] = ret;

            return ret;
            }

        public override OwnerInternalProperty AddOwnerProperty(String name
                                                                , String type
                                                                , Guid value
                                                                , DicProperties dic
                                                                )
            {
            OwnerProperty prop = new OwnerProperty();
            OwnerInternalProperty ret = new OwnerInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateOwner(type, value);
            return ret;
            }

        /// <summary>
        /// The picklist value is an integer option value, wrapped through CrmTypes.CreatePicklist.
        /// </summary>
        public override PicklistInternalProperty AddPicklistProperty(String name
                                                                        , Int32 value
                                                                        , DicProperties dic
                                                                        )
            {
            PicklistProperty prop = new PicklistProperty();
            PicklistInternalProperty ret = new PicklistInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreatePicklist(value);
            return ret;
            }

        /// <summary>
        /// The state value is stored as a plain string, without a CrmTypes factory call, unlike the
        /// other typed values.
        /// </summary>
        public override StateInternalProperty AddStateProperty(String name
                                                                , String value
                                                                , DicProperties dic
                                                                )
            {
            StateProperty prop = new StateProperty();
            StateInternalProperty ret = new StateInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = value;
            return ret;
            }

        /// <summary>
        /// Status takes an integer, unlike state, and is wrapped through CrmTypes.CreateStatus.
        /// </summary>
        public override StatusInternalProperty AddStatusProperty(String name
                                                                    , Int32 value
                                                                    , DicProperties dic
                                                                    )
            {
            StatusProperty prop = new StatusProperty();
            StatusInternalProperty ret = new StatusInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateStatus(value);
            return ret;
            }

        public override UniqueIdentifierInternalProperty AddUniqueIdentifierProperty(String name
                                                                                        , Guid value
                                                                                        , DicProperties dic
                                                                                        )
            {
            UniqueIdentifierProperty prop = new UniqueIdentifierProperty();
            UniqueIdentifierInternalProperty ret = new UniqueIdentifierInternalProperty(prop);
            dic[name] = ret;

            prop.Name = name;
            prop.Value = CrmTypes.CreateUniqueIdentifier(value);
            return ret;
            }

        #endregion

        #region PropertyValue
        /// <summary>
        /// This is the only accessor that checks for a missing key: an absent key returns
        /// String.Empty, so an empty result can mean either an empty value or no entry. The other
        /// accessors index dic[key] directly.
        /// </summary>
        public override String StringPropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            if (dic.ContainsKey(key))
                {
                return ((StringProperty)dic[key].Content).Value;
                }
            return String.Empty;
            }

        /// <summary>
        /// Each Is...Null method reads IsNull on the wrapped SDK value. Callers check it before
        /// calling the matching ...Value accessor, which unwraps Value.Value with no null check of
        /// its own.
        /// </summary>
        public override Boolean IsBooleanPropertyValueNull(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((CrmBooleanProperty)dic[key].Content).Value.IsNull;
            }

        public override Boolean BooleanPropertyValue(String key
                                                        , DicProperties dic
                                                        )
            {
            return ((CrmBooleanProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// Returns the date as the raw string held by the SDK value, with no conversion.
        /// DateTimePropertyDate is the converting variant.
        /// </summary>
        public override String DateTimePropertyValue(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((CrmDateTimeProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// A null Content gives a null dt after the cast, and the method then returns the
        /// CRMUtil.minDateTime sentinel. The guard covers only a missing property object, not a
        /// null Value inside it. Otherwise the raw string and toUserTime go to
        /// CRMUtil.ConvertDateFromCrm.
        /// </summary>
        public override DateTime DateTimePropertyDate(String key
                                                        , DicProperties dic
                                                        , Boolean toUserTime
                                                        )
            {
            CrmDateTimeProperty dt = (CrmDateTimeProperty)dic[key].Content;
            if (dt != null)
                {
                return CRMUtil.ConvertDateFromCrm(dt.Value.Value, toUserTime);
                }
            return CRMUtil.minDateTime;
            }

        public override Boolean IsDecimalPropertyValueNull(String key
                                                                , DicProperties dic
                                                                )
            {
            return ((CrmDecimalProperty)dic[key].Content).Value.IsNull;
            }

        public override Decimal DecimalPropertyValue(String key
                                                        , DicProperties dic
                                                        )
            {
            return ((CrmDecimalProperty)dic[key].Content).Value.Value;
            }

        public override Boolean IsFloatPropertyValueNull(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((CrmFloatProperty)dic[key].Content).Value.IsNull;
            }

        /// <summary>
        /// Obsolete in favour of DoublePropertyValue. Both read the same CrmFloatProperty value;
        /// only the declared return type differs.
        /// </summary>
        [Obsolete("Use DoublePropertyValue")]
        public override float FloatPropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((CrmFloatProperty)dic[key].Content).Value.Value;
            }

        public override double DoublePropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((CrmFloatProperty)dic[key].Content).Value.Value;
            }

        public override Boolean IsMoneyPropertyValueNull(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((CrmMoneyProperty)dic[key].Content).Value.IsNull;
            }

        /// <summary>
        /// Money values come back as Decimal, like the decimal accessor, but from a
        /// CrmMoneyProperty; a decimal entry here fails the cast.
        /// </summary>
        public override Decimal MoneyPropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((CrmMoneyProperty)dic[key].Content).Value.Value;
            }

        public override Boolean IsNumberPropertyValueNull(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((CrmNumberProperty)dic[key].Content).Value.IsNull;
            }

        public override Int32 NumberPropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((CrmNumberProperty)dic[key].Content).Value.Value;
            }

        public override Boolean IsUniqueIdentifierPropertyValueNull(String key
                                                                    , DicProperties dic
                                                                    )
            {
            return ((UniqueIdentifierProperty)dic[key].Content).Value.IsNull;
            }

        public override Guid UniqueIdentifierPropertyValue(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((UniqueIdentifierProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// A picklist holds an integer option value, so the null check and read use the same
        /// Int32-valued wrapper as the number accessors, cast to PicklistProperty instead.
        /// </summary>
        public override Boolean IsPicklistPropertyIntValueNull(String key
                                                                , DicProperties dic
                                                                )
            {
            return ((PicklistProperty)dic[key].Content).Value.IsNull;
            }

        public override Int32 PicklistPropertyIntValue(String key
                                                        , DicProperties dic
                                                        )
            {
            return ((PicklistProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// Returns the property's Name, which AddPicklistProperty sets to the dictionary key, so it
        /// yields the key itself rather than anything read from the value.
        /// </summary>
        public override String PicklistPropertyNameValue(String key
                                                        , DicProperties dic
                                                        )
            {
            return ((PicklistProperty)dic[key].Content).Name;
            }

        public override String EntityNameReferencePropertyValue(String key
                                                                    , DicProperties dic
                                                                    )
            {
            return ((EntityNameReferenceProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// Accepts either a key or a lookup entry: a primary key stored as KeyProperty and a
        /// reference stored as LookupProperty both give their Guid. Any other Content type gives
        /// Guid.Empty, and so does null Content, since the is checks fail on null.
        /// </summary>
        public override Guid KeyPropertyValue(String key
                                                , DicProperties dic
                                                )
            {
            if (dic[key].Content is KeyProperty)
                return ((KeyProperty)dic[key].Content).Value.Value;
            else if (dic[key].Content is LookupProperty)
                return ((LookupProperty)dic[key].Content).Value.Value;
            else
                return Guid.Empty;
            }

        public override Boolean IsLookupPropertyValueNull(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((LookupProperty)dic[key].Content).Value.IsNull;
            }

        /// <summary>
        /// Reads the lowercase type field of the SDK lookup value; a non-lookup entry fails the
        /// cast.
        /// </summary>
        public override String LookupPropertyType(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((LookupProperty)dic[key].Content).Value.type;
            }

        /// <summary>
        /// Reads the lowercase name field of the SDK lookup value; like the other lookup accessors,
        /// it needs a LookupProperty entry.
        /// </summary>
        public override String LookupPropertyName(String key
                                                , DicProperties dic
                                                )
            {
            return ((LookupProperty)dic[key].Content).Value.name;
            }

        public override Guid LookupPropertyValue(String key
                                                    , DicProperties dic
                                                    )
            {
            return ((LookupProperty)dic[key].Content).Value.Value;
            }

        /// <summary>
        /// Returns the stored array typed as Object. The cast makes an entry of another type throw
        /// InvalidCastException, while null Content passes through as null.
        /// </summary>
        public override Object CalendarRulesPropertyValue(String key
                                                            , DicProperties dic
                                                            )
            {
            return (calendarrule[])dic[key].Content;
            }

        /// <summary>
        /// Unlike the index accessors, this has no null check, so a null Content throws
        /// NullReferenceException when Length is read.
        /// </summary>
        public override Int32 CalendarRulesPropertyLength(String key
                                                            , DicProperties dic
                                                            )
            {
            return ((calendarrule[])dic[key].Content).Length;
            }

        /// <summary>
        /// The index is checked only against the upper bound. Example: with 3 rules, idx 0 to 2
        /// return a rule and idx 3 returns null; a negative idx passes the check and the array
        /// indexer throws IndexOutOfRangeException. A null array also returns null.
        /// </summary>
        public override Object CalendarRulesPropertyAtIndex(String key
                                                            , DicProperties dic
                                                            , Int32 idx
                                                            )
            {
            calendarrule[] calRules = (calendarrule[])dic[key].Content;
            if (calRules != null && idx < calRules.Length)
                {
                return calRules[idx];
                }
            else
                {
                return null;
                }
            }

        /// <summary>
        /// Uses the same bounds check as CalendarRulesPropertyAtIndex, but returns the rule's
        /// calendarruleid Guid, and Guid.Empty when the array is null or idx is past the end.
        /// </summary>
        public override Guid CalendarRulesPropertyLookupAtIndex(String key
                                                                , DicProperties dic
                                                                , Int32 idx
                                                                )
            {
            calendarrule[] calRules = (calendarrule[])dic[key].Content;
            if (calRules != null && idx < calRules.Length)
                {
                return calRules[idx].calendarruleid.Value;
                }
            else
                {
                return Guid.Empty;
                }
            }
        #endregion
        }
    }
