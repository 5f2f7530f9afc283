using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System;
using System.Xml.Serialization;
using CrmSdk.CRM4;

namespace ZenreNo.CRMWrapper
{
	public partial class CrmWrapper4 : CRMWrapperBase
	{

        #region public methods

        /// <summary>
        /// Sends an update for one record. The target record is found by PrimaryKeyGuidValue, or by
        /// EntityID when the key is empty. Only attributes known to the entity's metadata are sent.
        /// Failures are traced and rethrown.
        /// </summary>
        override public void UpdateFromDynEntity(DynEntity dynEnt, bool isAdmin)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UpdateFromDynEntity BEG SchemaName: {0}, isAdmin: {1}", dynEnt.SchemaName, isAdmin), CRMDynTraceSwitch.Sw.Info);

            Guid primaryKeyValue = dynEnt.PrimaryKeyGuidValue;            
            // When only EntityID is set, it is copied into PrimaryKeyGuidValue on the caller's
            // entity as well. Callers see this change even if the update later fails.
            if (primaryKeyValue == Guid.Empty && dynEnt.EntityID != Guid.Empty)
            {
                dynEnt.PrimaryKeyGuidValue = dynEnt.EntityID;
                primaryKeyValue = dynEnt.EntityID;
            }
            // Both identifiers empty means there is no record to target. The update stops here
            // before any request is built.
            if (primaryKeyValue == Guid.Empty)
            {
                string errMes = string.Format("[V]CRMWrapper4 UpdateFromDynEntity No PrimaryKey Name: {0}",
                    dynEnt.SchemaName );
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(errMes, CRMDynTraceSwitch.Sw.Info);
                throw new Exception(errMes);
            }
            var businessEntity = new CRM4Server.DynamicEntity();
            businessEntity.Name = dynEnt.SchemaName;

            // Entity metadata is loaded per call. It is used to drop attributes this server
            // version does not know, and attributes that cannot be updated.
            EntityConfig entityConfig = new EntityConfig(this, dynEnt.SchemaName);

            businessEntity.Name = dynEnt.SchemaName;
            var propList = new List<CRM4Server.Property>();

            foreach (var pair in dynEnt.dicProperty)
            {
                var property = (CRM4Server.Property)pair.Value.Content;
                // Properties missing from the metadata are skipped silently, apart from a verbose
                // trace. Sending them would make the whole request fail.
                if (!entityConfig.attributesDic.ContainsKey(property.Name))
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UpdateFromDynEntity Property not in V4 Name: {0}", property.Name), CRMDynTraceSwitch.Sw.Info);
                    continue;
                }
                // The primary key property is kept even when its metadata marks it as not valid
                // for update, because the request needs it to pick the record. Every other
                // non-updatable attribute is dropped.
                if (!property.Name.Equals(dynEnt.PrimaryKeyName) &&
                    !Util4.ExtractAttributeFieldAsBool(entityConfig[property.Name], InternalAttributeFields.ValidForUpdate))
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UpdateFromDynEntity Property Not valid for update Name: {0}", property.Name), CRMDynTraceSwitch.Sw.Info);
                    continue;
                }

                propList.Add(property);
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UpdateFromDynEntity adding key: {0}, value: {1}", pair.Key, property), CRMDynTraceSwitch.Sw.Info);
            }
            // The request carries a fixed-size array. The filtered list is copied over in
            // dictionary order, so an empty list yields an empty array rather than null.
            businessEntity.Properties = new CRM4Server.Property[propList.Count];
            int i = 0;
            foreach (var property in propList)
            {
                businessEntity.Properties[i++] = property;
            }
            var targetUpdate = new CRM4Server.TargetUpdateDynamic();
            targetUpdate.Entity = businessEntity;
            var request = new CRM4Server.UpdateRequest();
            request.Target = targetUpdate;
            try
            {
                CRM4Server.UpdateResponse response = null;
                // isAdmin picks the admin connection instead of the calling user's, which changes
                // whose permissions the server checks.
                if (isAdmin)
                    response = (CRM4Server.UpdateResponse)this.adminExecuteRaw(request);
                else
                    response = (CRM4Server.UpdateResponse)this.userExecuteRaw(request);
                
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 UpdateFromDynEntity SchemaName: {0}, ex: {1}", dynEnt.SchemaName, ex ), CRMDynTraceSwitch.Sw.Info);
                // A bare throw keeps the original stack trace, so callers see the service fault
                // itself, not a wrapper.
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UpdateFromDynEntity END updated Name: {0}", dynEnt.SchemaName), CRMDynTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Deletes the record identified by EntityID only. Unlike update and retrieve,
        /// PrimaryKeyGuidValue is never consulted, so EntityID must be set. Failures are traced and
        /// rethrown.
        /// </summary>
        override public void DeleteFromDynEntity(DynEntity dynEnt, bool isAdmin)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 DeleteFromDynEntity BEG SchemaName: {0}, isAdmin: {1}", dynEnt.SchemaName, isAdmin), CRMDynTraceSwitch.Sw.Info);
            var target = new CRM4Server.TargetDeleteDynamic();
            target.EntityId = dynEnt.EntityID;
            target.EntityName = dynEnt.SchemaName;
            var request = new CRM4Server.DeleteRequest();
            request.Target = target;
            try
            {
                var response = new CRM4Server.DeleteResponse();
                if (isAdmin)
                    response = (CRM4Server.DeleteResponse)this.adminExecuteRaw(request);
                else
                    response = (CRM4Server.DeleteResponse) this.userExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 DeleteFromDynEntity SchemaName: {0}, ex: {1}", dynEnt.SchemaName, ex), CRMDynTraceSwitch.Sw.Info);
                throw ;
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 DeleteFromDynEntity END deleted SchemaName: {0}", dynEnt.SchemaName), CRMDynTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Loads every column of one record into dynEnt. It returns false, after tracing, when the
        /// service call fails, and true when the properties were replaced.
        /// </summary>
        override public bool RetrieveFromDynEntity(DynEntity dynEnt, bool isAdmin)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 RetrieveFromDynEntity SchemaName: {0}, EntityID: {1}", dynEnt.SchemaName, dynEnt.EntityID), CRMDynTraceSwitch.Sw.Info);
            
            var target = new CRM4Server.TargetRetrieveDynamic();
            target.EntityName = dynEnt.SchemaName;
            // EntityID wins when both identifiers are set. PrimaryKeyGuidValue is used only when
            // EntityID is empty.
            if (dynEnt.EntityID != Guid.Empty)
                target.EntityId = dynEnt.EntityID;
            else
                target.EntityId = dynEnt.PrimaryKeyGuidValue;
            var request = new CRM4Server.RetrieveRequest();
            request.Target = target;
            request.ColumnSet = new CRM4Server.AllColumns();
            // Dynamic entities must be requested, or the cast of BusinessEntity to DynamicEntity
            // below would fail.
            request.ReturnDynamicEntities = true;
            CRM4Server.RetrieveResponse response = null;
            try
            {

                if (isAdmin)
                    response = (CRM4Server.RetrieveResponse) this.adminExecuteRaw(request);
                else
                    response = (CRM4Server.RetrieveResponse)this.userExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 RetrieveFromDynEntity Guid: {0}, ex: {1}", dynEnt.EntityID, ex), CRMDynTraceSwitch.Sw.Info);
                // The exception is swallowed here. dynEnt's existing properties are left untouched
                // because the clear happens only after a successful call.
                return false;
            }
            // Earlier values are discarded, so after this call the dictionary holds exactly what
            // the server returned. Attributes the server leaves out are no longer present.
            dynEnt.dicProperty.Clear();
            var resultDynamicEntity = (CRM4Server.DynamicEntity) response.BusinessEntity;
            foreach (CRM4Server.Property property in resultDynamicEntity.Properties)
            {
                dynEnt.dicProperty.Add(property.Name, new InternalProperty(property));
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 RetrieveFromDynEntity Adding Property name: {0}", property.Name), CRMDynTraceSwitch.Sw.Info);
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMWrapper4 RetrieveFromDynEntity END.", CRMDynTraceSwitch.Sw.Info);
            return true;
        }
        
        /// <summary>
        /// Same as the all-columns overload, but limited to the requested columns. A null column
        /// set falls back to all columns.
        /// </summary>
        override public bool RetrieveFromDynEntity(DynEntity dynEnt, InternalColumnSet cols, bool isAdmin)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 RetrieveFromDynEntity SchemaName: {0}, EntityID: {1}, cols.length: {2}.", dynEnt.SchemaName, dynEnt.EntityID, cols == null ? 0 : cols.Attributes.Length), CRMDynTraceSwitch.Sw.Info);

            var target = new CRM4Server.TargetRetrieveDynamic();
            target.EntityName = dynEnt.SchemaName;
            if (dynEnt.EntityID != Guid.Empty)
                target.EntityId = dynEnt.EntityID;
            else
                target.EntityId = dynEnt.PrimaryKeyGuidValue;
            var request = new CRM4Server.RetrieveRequest();
            request.Target = target;
            // The explicit conversion from InternalColumnSet to the service ColumnSet is applied
            // only when cols is not null.
            request.ColumnSet = cols != null ? (CRM4Server.ColumnSetBase)(CRM4Server.ColumnSet)cols : new CRM4Server.AllColumns();
            request.ReturnDynamicEntities = true;
            CRM4Server.RetrieveResponse response = null;
            try
            {

                if (isAdmin)
                    response = (CRM4Server.RetrieveResponse) this.adminExecuteRaw(request);
                else
                    response = (CRM4Server.RetrieveResponse)this.userExecuteRaw(request);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 RetrieveFromDynEntity Guid: {0}, ex: {1}", dynEnt.EntityID, ex), CRMDynTraceSwitch.Sw.Info);
                return false;
            }
            // Clearing only after success keeps a failed retrieve from emptying the caller's
            // entity.
            dynEnt.dicProperty.Clear();
            var resultDynamicEntity = (CRM4Server.DynamicEntity) response.BusinessEntity;
            foreach (CRM4Server.Property property in resultDynamicEntity.Properties)
            {
                dynEnt.dicProperty.Add(property.Name, new InternalProperty(property));
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 RetrieveFromDynEntity Adding Property name: {0}", property.Name), CRMDynTraceSwitch.Sw.Info);
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMWrapper4 RetrieveFromDynEntity END.", CRMDynTraceSwitch.Sw.Info);
            return true;
        }
        
        /// <summary>
        /// Gives the record identified by EntityID to the principal wUserId. Failures are traced
        /// and rethrown, and there is no trace on success.
        /// </summary>
        override public void AssignFromDynEntity(DynEntity dynEnt, Guid wUserId, bool isAdmin)
        {
            var assignee = new CRM4Server.SecurityPrincipal();
            assignee.PrincipalId = wUserId;
            var targetOwned = new CRM4Server.TargetOwnedDynamic();
            targetOwned.EntityName = dynEnt.SchemaName;
            targetOwned.EntityId = dynEnt.EntityID;
            var request = new CRM4Server.AssignRequest();
            request.Assignee = assignee;
            request.Target = targetOwned;
            try
            {
                CRM4Server.AssignResponse response = null;
                if (isAdmin)
                    response = (CRM4Server.AssignResponse)this.adminExecuteRaw(request);
                else
                    response = (CRM4Server.AssignResponse)this.userExecuteRaw(request);

            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4Assign EntityName: {0}, EntityID : {1},UserId : {2}, isAdmin: {3}, ex: {4}", dynEnt.SchemaName, dynEnt.EntityID, this.userId, isAdmin, ex), CRMDynTraceSwitch.Sw.Info);
                throw;
            }


        }

        /// <summary>
        /// Get the logical name (schema name) of an entity.
        /// </summary>
        /// <param name="dEntity"> The dynamic entity</param>
        /// <returns>
        /// The Logical Name (schema name) of the entity (e.g."account").
        /// </returns>
        override public string GetEntityName(InternalDynamicEntity dEntity)
        {
            return ((CRM4Server.DynamicEntity)dEntity.Content).Name;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a StringProperty to the dynEntity
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public StringInternalProperty AddStringProperty(string key, string val, DicProperties dic)
        {
            CRM4Server.StringProperty prop = new CRM4Server.StringProperty();
			StringInternalProperty iProp = new StringInternalProperty(prop);
            dic[key] = iProp;
            prop.Name = key;
            prop.Value = val;
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmBooleanProperty to the dynEntity
        /// </summary>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmBooleanInternalProperty AddBooleanProperty(string key, bool val, DicProperties dic)
        {
            CRM4Server.CrmBooleanProperty prop = new CRM4Server.CrmBooleanProperty();
			CrmBooleanInternalProperty iProp = new CrmBooleanInternalProperty(prop);
            dic[key] = iProp;
            prop.Name = key;
            prop.Value = CrmTypes.CreateCrmBoolean(val);
            prop.Value.Value = val;
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmDateTimeProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmDateTimeInternalProperty AddDateTimeProperty(string name, string value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmDateTimeProperty();
			CrmDateTimeInternalProperty iProp = new CrmDateTimeInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmDateTime(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmDecimalProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmDecimalInternalProperty AddDecimalProperty(string name, decimal value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmDecimalProperty();
			CrmDecimalInternalProperty iProp = new CrmDecimalInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmDecimal(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmFloatProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmFloatInternalProperty AddFloatProperty(string name, double value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmFloatProperty();
			CrmFloatInternalProperty iProp = new CrmFloatInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmFloat(value);
			return iProp;
        }
        /// <summary>
        /// The float overload sends the float to CreateCrmFloat. The stored value follows what that
        /// overload keeps.
        /// </summary>
        override public CrmFloatInternalProperty AddFloatProperty(string name, float value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmFloatProperty();
			CrmFloatInternalProperty iProp = new CrmFloatInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmFloat(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmMoneyProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmMoneyInternalProperty AddMoneyProperty(string name, decimal value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmMoneyProperty();
			CrmMoneyInternalProperty iProp = new CrmMoneyInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmMoney(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CrmNumberProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CrmNumberInternalProperty AddNumberProperty(string name, int value, DicProperties dic)
        {
            var prop = new CRM4Server.CrmNumberProperty();
			CrmNumberInternalProperty iProp = new CrmNumberInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCrmNumber(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CustomerProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CustomerInternalProperty AddCustomerProperty(string name, string type, Guid value, DicProperties dic)
        {
            var prop = new CRM4Server.CustomerProperty();
			CustomerInternalProperty iProp = new CustomerInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateCustomer(type, value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a DynamicEntityArrayProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public DynamicEntityArrayInternalProperty AddDynamicEntityArrayProperty(string name, InternalDynamicEntityArray value, DicProperties dic)
        {
            var prop = new CRM4Server.DynamicEntityArrayProperty();
			DynamicEntityArrayInternalProperty iProp = new DynamicEntityArrayInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = (CRM4Server.DynamicEntity[]) value.Content;
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add an EntityNameReferenceProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public EntityNameReferenceInternalProperty AddEntityNameReferenceProperty(string name, string value, DicProperties dic)
        {
            var prop = new CRM4Server.EntityNameReferenceProperty();
			EntityNameReferenceInternalProperty iProp = new EntityNameReferenceInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateEntityNameReference(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a KeyProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public KeyInternalProperty AddKeyProperty(string name, Guid value, DicProperties dic)
        {
            var prop = new CRM4Server.KeyProperty();
			KeyInternalProperty iProp = new KeyInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateKey(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a LookupProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public LookupInternalProperty AddLookupProperty(string name, string type, Guid value, DicProperties dic)
        {
            var prop = new CRM4Server.LookupProperty();
			LookupInternalProperty iProp = new LookupInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateLookup(type, value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a CalendarRulesProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public CalendarRulesInternalProperty AddCalendarRulesProperty(string name, Object value, DicProperties dic)
        {
			CalendarRulesInternalProperty iProp = new CalendarRulesInternalProperty(value);
            dic[name] = iProp;
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add an OwnerProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public OwnerInternalProperty AddOwnerProperty(string name, string type, Guid value, DicProperties dic)
        {
            var prop = new CRM4Server.OwnerProperty();
			OwnerInternalProperty iProp = new OwnerInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateOwner(type, value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a PicklistProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public PicklistInternalProperty AddPicklistProperty(string name, int value, DicProperties dic)
        {
            var prop = new CRM4Server.PicklistProperty();
			PicklistInternalProperty iProp = new PicklistInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreatePicklist(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a StateProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public StateInternalProperty AddStateProperty(string name, string value, DicProperties dic)
        {
            var prop = new CRM4Server.StateProperty();
			StateInternalProperty iProp = new StateInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = value;
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a StatusProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public StatusInternalProperty AddStatusProperty(string name, int value, DicProperties dic)
        {
            var prop = new CRM4Server.StatusProperty();
			StatusInternalProperty iProp = new StatusInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateStatus(value);
			return iProp;
        }

        /// <summary>
        /// Method used internally by CRMWrapper to add a UniqueIdentifierProperty to the dynEntity
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
		/// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public UniqueIdentifierInternalProperty AddUniqueIdentifierProperty(string name, Guid value, DicProperties dic)
        {
            var prop = new CRM4Server.UniqueIdentifierProperty();
			UniqueIdentifierInternalProperty iProp = new UniqueIdentifierInternalProperty(prop);
            dic[name] = iProp;
            prop.Name = name;
            prop.Value = CrmTypes.CreateUniqueIdentifier(value);
			return iProp;
        }


        /// <summary>
        /// Gets the StringProperty value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
        override public string StringPropertyValue(string key, DicProperties dic)
        {
            if (dic.ContainsKey(key))
            {
                return ((CRM4Server.StringProperty)dic[key].Content).Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets  if the bool value of a dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
        override public bool IsBooleanPropertyValueNull(string key, DicProperties dic)
        {
            // This reader and the ones below index dic directly with no presence check and cast to
            // one exact property type. The key must exist and hold that type.
            return ((CRM4Server.CrmBooleanProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the bool value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
        override public bool BooleanPropertyValue(string key, DicProperties dic)
        {
            // The null flag is not checked here. Callers test IsBooleanPropertyValueNull first.
            return ((CRM4Server.CrmBooleanProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets the DateTime value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public string DateTimePropertyValue(string key, DicProperties dic)
        {
            // The date comes back as the raw service string, with no conversion and no null check.
            return ((CRM4Server.CrmDateTimeProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets the DateTime value of a dynamic entity field
        /// as a DateTime object
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        /// <param name="toUserTime"> if asked shift the result for the current user
        /// time zone shift</param>
        override public DateTime DateTimePropertyDate(string key, DicProperties dic, bool toUserTime)
        {
            // A null property or a null date gives CRMUtil.minDateTime instead of an exception.
            // Callers compare against that value to detect "no date".
            var prop = (CRM4Server.Property)dic[key].Content;
            if (prop != null &&
                 !((CRM4Server.CrmDateTimeProperty)prop).Value.IsNull)
            {
                // toUserTime is passed through, so any shift to the current user's zone is applied
                // by CRMUtil.ConvertDateFromCrm.
                return CRMUtil.ConvertDateFromCrm(((CRM4Server.CrmDateTimeProperty)prop).Value.Value, toUserTime);
            }
            return CRMUtil.minDateTime;
        }

        /// <summary>
        /// Gets if the Decimal value of a dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>		
        override public bool IsDecimalPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.CrmDecimalProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Decimal value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
         /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
       override public decimal DecimalPropertyValue(string key, DicProperties dic)
        {
            // Pair this with IsDecimalPropertyValueNull. This reader does not check the null flag.
            return ((CRM4Server.CrmDecimalProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets if the Float value of a dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
         /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public bool IsFloatPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.CrmFloatProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Float value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
         /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        [Obsolete("Use DoublePropertyValue")]
        override public float FloatPropertyValue(string key, DicProperties dic)
        {
            // The stored double is narrowed to float, which keeps about 7 significant digits. For
            // example, 16777217.0 becomes 16777216f. DoublePropertyValue returns the full value.
            return (float)(((CRM4Server.CrmFloatProperty)dic[key].Content).Value.Value);
        }

        override public double DoublePropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Server.CrmFloatProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets if the Money value of a dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
         /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
       override public bool IsMoneyPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.CrmMoneyProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Money value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
         /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override  public decimal MoneyPropertyValue(string key, DicProperties dic)
        {
            // Pair this with IsMoneyPropertyValueNull. This reader does not check the null flag.
            return ((CRM4Server.CrmMoneyProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets if the Int value of a dynamic entity field is null or not. 
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param> 
        override public bool IsNumberPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.CrmNumberProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Int value of a dynamic entity field
        /// </summary>
       /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public int NumberPropertyValue(string key, DicProperties dic)
        {
            // Pair this with IsNumberPropertyValueNull. This reader does not check the null flag.
            return ((CRM4Server.CrmNumberProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets if the Guid value of a dynamic entity field is null or not.. 
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param> 
        override public bool IsUniqueIdentifierPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.UniqueIdentifierProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Guid value of a dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param> 
        override public Guid UniqueIdentifierPropertyValue(string key, DicProperties dic)
        {
            // Pair this with IsUniqueIdentifierPropertyValueNull. This reader does not check the
            // null flag.
            return ((CRM4Server.UniqueIdentifierProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets if the int value of this dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param> 
        override public bool IsPicklistPropertyIntValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.PicklistProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the Int value of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public int PicklistPropertyIntValue(string key, DicProperties dic)
        {
            // Pair this with IsPicklistPropertyIntValueNull. The result is the option's integer
            // value, not its label.
            return ((CRM4Server.PicklistProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets the Name of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public string PicklistPropertyNameValue(string key, DicProperties dic)
        {
            // This returns the property's own field name, which is the same as key, not the label
            // of the selected option.
            return ((CRM4Server.PicklistProperty)dic[key].Content).Name;
        }

        /// <summary>
        /// Gets the string value of this dynamic entity field
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public string EntityNameReferencePropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Server.EntityNameReferenceProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets the Guid value of a dynamic entity property. The property can be a lookup or
        /// a key property.
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public Guid KeyPropertyValue(string key, DicProperties dic)
        {
            // Key and lookup properties both hold a Guid, so either one is accepted. Any other
            // property type gives Guid.Empty instead of a cast error.
            if (dic[key].Content is CRM4Server.KeyProperty)
                return ((CRM4Server.KeyProperty)dic[key].Content).Value.Value;
            if (dic[key].Content is CRM4Server.LookupProperty)
                return ((CRM4Server.LookupProperty)dic[key].Content).Value.Value;
            return Guid.Empty;
        }

        /// <summary>
        /// Gets if the Lookup value of a dynamic entity field is null or not.
        /// </summary>
        /// <param name="key">The field key</param>
       /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
       override public bool IsLookupPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Server.LookupProperty)dic[key].Content).Value.IsNull;
        }

        /// <summary>
        /// Gets the type of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public string LookupPropertyType(string key, DicProperties dic)
        {
            // type is the entity name of the record the lookup points to, as stored on the lookup
            // value.
            return ((CRM4Server.LookupProperty)dic[key].Content).Value.type;
        }

        /// <summary>
        /// Gets the name of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public string LookupPropertyName(string key, DicProperties dic)
        {
            return ((CRM4Server.LookupProperty)dic[key].Content).Value.name;
        }

        /// <summary>
        /// Gets the lookup value of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public Guid LookupPropertyValue(string key, DicProperties dic)
        {
            // Pair this with IsLookupPropertyValueNull. This reader does not check the null flag.
            return ((CRM4Server.LookupProperty)dic[key].Content).Value.Value;
        }

        /// <summary>
        /// Gets the CalendarRules value of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public object CalendarRulesPropertyValue(string key, DicProperties dic)
        {
            // This only succeeds if the entry was stored as a calendarrule array, for example by
            // AddCalendarRulesProperty or a retrieve. Otherwise the cast throws.
            return ((CRM4Server.calendarrule[])dic[key].Content);
        }

        /// <summary>
        /// Gets the CalendarRules value of length of this dynamic entity field.
        /// </summary>
        /// <param name="key">The field key</param>
        /// <param name="dic"> a DicProperties class (InternalProperty dictionary)</param>
        override public int CalendarRulesPropertyLength(string key, DicProperties dic)
        {
            // An empty rules array gives 0. A null content gives a NullReferenceException, not 0.
            return ((CRM4Server.calendarrule[])dic[key].Content).Length;
        }


        #endregion
    }
}
