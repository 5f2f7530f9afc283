/*
 * Adapts the generic CRMUtil operations to the CrmSdk.CRM4 web-service types. The public overrides
 * take schema and entity names as strings, fetch attribute metadata through the wrapper, and hand
 * the SDK objects to the raw methods. Raw results are then wrapped in the Internal* property types
 * that callers of the base class use. The owner, customer and lookup helpers all go through
 * LoadGuid, which looks a record up by one attribute and can create it if it is missing.
 * CheckDuplicateRaw builds an AND query from a set of properties. The only state shared between
 * calls is the wrapper passed to the constructor, and every query here runs through its admin
 * execute path.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections;
using System.Collections.Generic;

using CrmSdk.CRM4;

using ZenreNo.CRMWrapper.Design;
using ZenreNo.CRMWrapper.CRM4Meta;
using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
	{
        /// <summary>
        /// The wrapper is handed to the base class, and the wrapper4 accessor reads it back with
        /// its concrete type.
        /// </summary>
        public CRMUtil4(CrmWrapper4 w) : base(w) { }

        /// <summary>
        /// Typed view of the base wrapper field. Because it uses `as`, it yields null rather than
        /// throwing if the field holds some other wrapper type, and every member below that uses
        /// wrapper4 relies on it being a CrmWrapper4.
        /// </summary>
        private CrmWrapper4 wrapper4
        {
            get{ return _wrapper as CrmWrapper4; }
        }

        /// <summary>
        /// Retrieve Le text corespondant a la valeur de l'attribut picklist
        /// </summary>
        public override string PickListData(string schemaName, string entite, int value)
        {
            // The metadata call takes the entity first and the schema name second, the reverse of
            // this method's own parameter order. Every metadata lookup in this class repeats that
            // order.
            AttributeMetadata attr = wrapper4.internalRetrieveAttributeMetadataRaw(entite, schemaName, false, true);

            return PickListData(attr, value);
        }
        /// <summary>
        /// Liste de valeurs et de libelles d'un Picklist
        /// </summary>
        public override ArrayList ListFromPickList(string schemaName, string entite)
        {
            // The trace message is formatted only when verbose tracing is on, so the string work
            // costs nothing when tracing is off.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 ListFromPickList schemaName: {0}, entite: {1}", schemaName, entite), CRMTraceSwitch.Sw.Info);

            AttributeMetadata attr = wrapper4.internalRetrieveAttributeMetadataRaw(entite, schemaName, false, true);

            return ListFromPickList(attr);
        }
        /// <summary>
        /// The Internal* overloads unwrap Content and cast it to AttributeMetadata. Metadata
        /// wrapped from another SDK version would fail that cast with InvalidCastException.
        /// </summary>
        public override ArrayList ListFromPickList(InternalAttributeMetadata att)
        {
            return ListFromPickList((AttributeMetadata)att.Content);
        }
        public override SortedList<int, string> SortedIntListFromPickList(string schemaName, string entite)
        {
            AttributeMetadata attr = wrapper4.internalRetrieveAttributeMetadataRaw(entite, schemaName, false, true);

            return SortedIntListFromPickList(attr);
        }
        public override SortedList<string, int> SortedStringListFromPickList(string schemaName, string entite)
        {
            AttributeMetadata attr = wrapper4.internalRetrieveAttributeMetadataRaw(entite, schemaName, false, true);

            return SortedStringListFromPickList(attr);
        }
        public override SortedList<int, string> SortedIntListFromPickList(InternalAttributeMetadata att)
        {
            return SortedIntListFromPickList((AttributeMetadata)att.Content);
        }
        public override SortedList<string, int> SortedStringListFromPickList(InternalAttributeMetadata att)
        {
            return SortedStringListFromPickList((AttributeMetadata)att.Content);
        }

        /// <summary>
        /// Whatever the raw lookup returns, including null when no option label matches, is passed
        /// straight to the PicklistInternalProperty constructor.
        /// </summary>
        public override PicklistInternalProperty CreatePicklistFromText(string texteValue, string schemaName, string entite)
        {
            return new PicklistInternalProperty(CreatePicklistFromTextRaw(texteValue, schemaName, entite));
        }

        /// <summary>
        /// Retrieve ou Create une proprite Owner a partire d'une string
        /// </summary>
        public override OwnerInternalProperty GetOwnerProperty(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            // The caller's Created value is copied in, and the raw call's result is copied back
            // only after it returns. If the raw call throws, the caller's flag keeps its old
            // value. The two methods below follow the same pattern.
            bool created = Created;
            OwnerProperty prp = GetOwnerPropertyRaw(value, entityMapping, attributMapping, schemaName, CreatIfNonExists, ref created);
            Created = created;
            return new OwnerInternalProperty(prp);
        }
        /// <summary>
        /// Retrieve ou Create une proprite Customer a partire d'une string
        /// </summary>
        public override CustomerInternalProperty GetCustomerProperty(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            bool created = Created;
            CustomerProperty prp = GetCustomerPropertyRaw(value, entityMapping, attributMapping, schemaName, CreatIfNonExists, ref created);
            Created = created;
            return new CustomerInternalProperty(prp);
        }
        /// <summary>
        /// Retrieve ou Create une proprite Lookup a partire d'une string
        /// </summary>
        public override LookupInternalProperty GetLookupProperty(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            bool created = Created;
            LookupProperty prp = GetLookupPropertyRaw(value, entityMapping, attributMapping, schemaName, CreatIfNonExists, ref created);
            Created = created;
            return new LookupInternalProperty(prp);
        }

        /// <summary>
        /// The delegations below pass their arguments through unchanged to the raw or overloaded
        /// methods, which do the actual work.
        /// </summary>
        public override DynEntity CheckDuplicate(object[] objCheck, string entity)
        {
            return CheckDuplicateRaw(objCheck, entity);
        }
        public override bool SetStateOperation(string EntName, Guid eId, string eState, string eStatus)
        {
            return SetStateOperationRaw(EntName, eId, eState, eStatus);
        }
        public override bool SetStateOperation(string EntName, Guid eId, string eState, int eStatus)
        {
            return SetStateOperationRaw(EntName, eId, eState, eStatus);
        }

        public override bool CloseQuote(string EntName, Guid eId, int eStatus, string subj)
        {
            return CloseQuoteRaw(EntName, eId, eStatus, subj);
        }

        /// <summary>
        /// Only the order's id and number reach the overload, so any other field changed on the
        /// object in memory is not sent.
        /// </summary>
        public override bool FulfillOrder(ADNDynSalesOrder o, int eStatus, string comment)
        {
            return FulfillOrder(o.salesorderid, o.ordernumber, eStatus, comment);
        }

        public override bool CancelOrder(ADNDynSalesOrder o, int eStatus, string comment)
        {
            return CancelOrder(o.salesorderid, o.ordernumber, eStatus, comment);
        }

        /// <summary>
        /// The order is reduced to its id, and the column set picks which invoice attributes come
        /// back.
        /// </summary>
        public override ADNDynInvoice ConvertOrderToInvoice(ADNDynSalesOrder o, InternalColumnSet cols)
        {
            return ConvertOrderToInvoice(o.salesorderid, cols);
        }
        
        /// <summary>
        /// Same copy-in, copy-back handling of Created as the property helpers, so a throw leaves
        /// the caller's flag untouched.
        /// </summary>
        public override ADNDynSystemUser FindSystemUserByName(string searchedCompany, bool CreateIfNotFound, ref bool Created)
        {
            bool created = Created;
            ADNDynSystemUser acc = FindSystemUserByNameRaw(searchedCompany, CreateIfNotFound, ref created);
            Created = created;
            return acc;
        }

        public override TELVELORDynAccount FindAccountByName(string searchedCompany, bool CreateIfNotFound, ref bool Created)
        {
            bool created = Created;
            TELVELORDynAccount acc = FindAccountByNameRaw(searchedCompany, CreateIfNotFound, ref created);
            Created = created;
            return acc;
        }

        public override ArrayList PotentialOwners(ref Guid firstOwner, bool onlyFirst)
        {
            // The raw call always starts from Guid.Empty, so whatever the caller passed in
            // firstOwner is ignored and then overwritten with the raw result.
            Guid _firstOwner = Guid.Empty;
            ArrayList ret = PotentialOwnersRaw(ref _firstOwner, onlyFirst);
            firstOwner = _firstOwner;
            return ret;
        }

        #region raw methodes
        /// <summary>
        /// Retrieve Le text corespondant a la valeur de l'attribut picklist
        /// </summary>
        public string PickListData(AttributeMetadata att, int val)
        {
            // Any non-picklist attribute gives an empty string, the same result as a picklist with
            // no matching value, so callers cannot tell the two cases apart.
            if (att.AttributeType.Value != AttributeType.Picklist) return string.Empty;

            // The cast is safe here only because of the type check above.
            PicklistAttributeMetadata pickatt = (PicklistAttributeMetadata)att;

            for (int i = 0; i < pickatt.Options.Length; i++)
            {
                Option op = pickatt.Options[i];
                // This is a linear scan, and the first option whose value matches wins. For
                // example, if the options are (1,"A") and (2,"B"), then val 2 returns the label of
                // the second option.
                if (op.Value.Value == val)
                {
                    // -1 is passed through to StringFromLocLabel as the second argument for every
                    // label read in this class.
                    return StringFromLocLabel(op.Label, -1);
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Liste de valeurs et de libelles d'un Picklist 
        /// </summary>
        public ArrayList ListFromPickList(AttributeMetadata att)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 ListFromPickList AttributeType.Value: {0}", att.AttributeType.Value), CRMTraceSwitch.Sw.Info);

            // Unlike PickListData, a non-picklist attribute here gives null, not an empty list, so
            // callers must check for null.
            if (att.AttributeType.Value != AttributeType.Picklist) { return null; }

            ArrayList lst = new ArrayList();

            PicklistAttributeMetadata pickatt = (PicklistAttributeMetadata)att;

            for (int i = 0; i < pickatt.Options.Length; i++)
            {
                Option op = pickatt.Options[i];
                // Entries keep the order of the options in the metadata, with each one pairing a
                // label and its integer value.
                lst.Add(new CrmListInt(StringFromLocLabel(op.Label, -1), op.Value.Value));
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 ListFromPickList lst Count.Value: {0}", lst.Count), CRMTraceSwitch.Sw.Info);

            return lst;
        }
        /// <summary>
        /// Liste triee (SortedList) de valeurs et de libelles d'un Picklist
        /// </summary>
        public SortedList<int, string> SortedIntListFromPickList(AttributeMetadata att)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 SortedIntListFromPickList AttributeType.Value: {0}", att.AttributeType.Value), CRMTraceSwitch.Sw.Info);

            // Returns null for a non-picklist attribute, like ListFromPickList.
            if (att.AttributeType.Value != AttributeType.Picklist) { return null; }

            SortedList<int, string> lst = new SortedList<int, string>();

            PicklistAttributeMetadata pickatt = (PicklistAttributeMetadata)att;

            for (int i = 0; i < pickatt.Options.Length; i++)
            {
                Option op = pickatt.Options[i];
                // The list is keyed by option value, so it comes back sorted by number.
                // SortedList.Add throws ArgumentException if two options share the same value.
                lst.Add(op.Value.Value, StringFromLocLabel(op.Label, -1));
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 SortedIntListFromPickList lst Count.Value: {0}", lst.Count), CRMTraceSwitch.Sw.Info);

            return lst;

        }
        public SortedList<string, int> SortedStringListFromPickList(AttributeMetadata att)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 SortedStringListFromPickList AttributeType.Value: {0}", att.AttributeType.Value), CRMTraceSwitch.Sw.Info);

            // Returns null for a non-picklist attribute, like the other list builders.
            if (att.AttributeType.Value != AttributeType.Picklist) { return null; }

            SortedList<string, int> lst = new SortedList<string, int>();

            PicklistAttributeMetadata pickatt = (PicklistAttributeMetadata)att;

            for (int i = 0; i < pickatt.Options.Length; i++)
            {
                Option op = pickatt.Options[i];
                // The list is keyed by label, so it is sorted with the default string comparer.
                // Two options whose labels resolve to the same text make SortedList.Add throw
                // ArgumentException.
                lst.Add(StringFromLocLabel(op.Label, -1), op.Value.Value);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 SortedStringListFromPickList lst Count.Value: {0}", lst.Count), CRMTraceSwitch.Sw.Info);

            return lst;
        }

        /// <summary>
        /// Retrieve Le PicklistProperty depuis une string
        /// </summary>
        public PicklistProperty CreatePicklistFromTextRaw(string texteValue, string schemaName, string entite)
        {
            // Metadata is fetched on every call, entity first and then schema name.
            AttributeMetadata att = wrapper4.internalRetrieveAttributeMetadataRaw(entite, schemaName, false, true);
            // There is no type check before this cast, so a non-picklist attribute throws
            // InvalidCastException instead of returning null.
            PicklistAttributeMetadata pickatt = (PicklistAttributeMetadata)att;

            // Both the input and each label go through CleanStrName before comparing, so the match
            // depends on that normalisation and not on the raw text.
            string valeur = CleanStrName(texteValue);

            foreach (Option op in pickatt.Options)
            {
                // Only the user-localised label is compared here, not StringFromLocLabel, and the
                // comparison uses string.Equals, which is ordinal. The first option that matches
                // is used.
                if (CleanStrName(op.Label.UserLocLabel.Label).Equals(valeur))
                {
                    return CrmTypes.CreatePicklistProperty(schemaName, CrmTypes.CreatePicklist(op.Value.Value));
                }
            }
            
            // Null means no option label matched the cleaned text.
            return null;
        }
        #endregion

        #region extension CrmService 2.0

        /// <summary>
        /// Finds the first record of entityMapping whose attributMapping matches valeur and
        /// optionally creates one when none is found. The ref flag reports whether a record was
        /// created. A found record, or null when nothing matched and creation is off, leaves
        /// created false.
        /// </summary>
        protected override DynEntity LoadGuid(string valeur, string entityMapping, string attributMapping, bool CreateIfNotFound, ref bool created)
        {
            // EntityConfig supplies the primary key and primary field names, and only those two
            // columns are requested.
            EntityConfig cst = new EntityConfig(wrapper4, entityMapping);
            //Colonnes queries
            ColumnSet colls = new ColumnSet();
            // The primary key column must be in the result set because EntityID is read from it
            // below.
            colls.Attributes = new string[] { cst.PrimaryKey, cst.PrimaryField };


            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;

            ConditionExpression condition = new ConditionExpression();
            condition.AttributeName = attributMapping;
            // The value is not wrapped in wildcards. A valeur without pattern characters therefore
            // matches like an equality, while one that contains them acts as a pattern.
            condition.Operator = ConditionOperator.Like;
            condition.Values = new string[] { valeur };

            ConditionExpression condition2 = new ConditionExpression()
            {
                AttributeName = "statecode",
                Operator = ConditionOperator.Equal,                
            };
            condition2.Values = new object[] { 0 };

            filter.Conditions = new ConditionExpression[] { condition };

            QueryExpression query = new QueryExpression();
            query.ColumnSet = colls;
            query.EntityName = entityMapping;
            query.Criteria = filter;

            RetrieveMultipleRequest request = new RetrieveMultipleRequest();
            request.Query = query;
            // Dynamic entities are requested so that the first result can be cast to DynamicEntity
            // below.
            request.ReturnDynamicEntities = true;
            // The flag is reset before the query, so the only way it becomes true is the create
            // branch.
            created = false;

            DynEntity ret = null;
            // The same column set is reused to describe which attributes the wrapped DynEntity
            // holds.
            InternalColumnSet cols = (InternalColumnSet)colls;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 LoadGuidRaw entityMapping: {0}, attributMapping: {1}", entityMapping, attributMapping), CRMTraceSwitch.Sw.Info);

                // The query runs with the wrapper's admin execute path, not the user one.
                RetrieveMultipleResponse response = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(request);
                BusinessEntityCollection bu = response.BusinessEntityCollection;
                //Trace pour debug
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 LoadGuidRaw bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

                // When several records match, only the first one returned is used, and this code
                // sets no sort order.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity rst = (DynamicEntity)bu.BusinessEntities[0];
                    ret = new DynEntity(wrapper4, new InternalDynamicEntity(rst), null, cols);
                    // EntityID is taken from the primary key property of the returned row.
                    ret.EntityID = ret.KeyPropertyValue(cst.PrimaryKey);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 LoadGuidRaw existing entity found name: {0}, Id: {1}", ret.name, ret.EntityID), CRMTraceSwitch.Sw.Info);

                }
                else
                {
                    // If nothing was found and creation is off, ret stays null and created stays
                    // false.
                    if (CreateIfNotFound)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 LoadGuidRaw not found creating entityMapping: {0}, attributMapping: {1}", entityMapping, attributMapping), CRMTraceSwitch.Sw.Info);

                        // The new record gets only the looked-up attribute set to valeur, and
                        // every other field is left to the server.
                        ret = new DynEntity(wrapper4, entityMapping);
                        ret.AddStringProperty(attributMapping, valeur);

                        // The record is created through the admin path, and the returned id
                        // becomes EntityID, so callers can use it as if it had been found.
                        Guid refer = ret.adminCreate();
                        ret.EntityID = refer;
                        created = true;
                    }
                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 LoadGuidRaw  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                // Every catch only logs and rethrows with `throw;`, which keeps the original stack
                // trace. Callers see the same exception type that the service or the wrapper
                // raised.
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 LoadGuidRaw  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 LoadGuidRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            return ret;
        }
        
        /// <summary>
        /// A null result from LoadGuid, meaning not found and not created, is passed on as null.
        /// Otherwise the record's id becomes an owner reference typed with entityMapping. The
        /// customer and lookup versions below differ only in the reference type they build.
        /// </summary>
        public OwnerProperty GetOwnerPropertyRaw(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            DynEntity resu = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (resu == null) { return null; }
            return CrmTypes.CreateOwnerProperty(schemaName, CrmTypes.CreateOwner(entityMapping, resu.EntityID));
        }
        public CustomerProperty GetCustomerPropertyRaw(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            DynEntity resu = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (resu == null) { return null; }
            return CrmTypes.CreateCustomerProperty(schemaName, CrmTypes.CreateCustomer(entityMapping, resu.EntityID));
        }
        public LookupProperty GetLookupPropertyRaw(string value, string entityMapping, string attributMapping, string schemaName, bool CreatIfNonExists, ref bool Created)
        {
            DynEntity resu = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (resu == null) { return null; }
            return CrmTypes.CreateLookupProperty(schemaName, CrmTypes.CreateLookup(entityMapping, resu.EntityID));
        }

        /// <summary>
        /// Searches an entity for a record whose attributes all match the given properties and
        /// returns the first hit, or null. Null slots in objCheck are skipped.
        /// </summary>
        public DynEntity CheckDuplicateRaw(object[] objCheck, string entity)
        {
            EntityConfig dConfig = new EntityConfig(wrapper4, entity);
            //Colonnes queries
            ColumnSet colls = new ColumnSet();
            colls.Attributes = new string[] { dConfig.PrimaryKey, dConfig.PrimaryField };

            // The first pass counts the non-null slots so that the condition array can be sized
            // exactly. For example, {name, null, number} gives nbCrit 2.
            int nbCrit = 0;
            int i;
            for (i = 0; i < objCheck.Length; i++)
            {
                if (objCheck[i] != null) nbCrit++;
            }

            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;

            // j fills the array densely while i walks objCheck, so null slots leave no gaps.
            ConditionExpression[] condition = new ConditionExpression[nbCrit];
            int j = 0;
            for (i = 0; i < objCheck.Length; i++)
            {
                if (objCheck[i] != null)
                {
                    // Each non-null element must be an SDK Property, or this cast throws
                    // InvalidCastException.
                    Property prp = (Property)objCheck[i];

                    ConditionExpression cond = new ConditionExpression();
                    cond.AttributeName = prp.Name;
                    // Every condition uses Like with a single string value, whatever the
                    // property's type, so each value is converted to text below.
                    cond.Operator = ConditionOperator.Like;
                    string val = string.Empty;
                    // The branches turn the property's value into text. Any type not listed here
                    // leaves val as string.Empty, and the condition is still added.
                    if (prp is StringProperty)
                    {
                        val = ((StringProperty)prp).Value.ToString();
                    }
                    else if (prp is CrmDateTimeProperty)
                    {
                        // The date, number, decimal and float values call ToString without a
                        // culture, so their text follows the current thread culture.
                        val = ((CrmDateTimeProperty)prp).Value.Value.ToString();
                    }
                    else if (prp is CrmNumberProperty)
                    {
                        int _val = ((CrmNumberProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is PicklistProperty)
                    {
                        int _val = ((PicklistProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is LookupProperty)
                    {
                        Guid _val = ((LookupProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is CrmBooleanProperty)
                    {
                        bool _val = ((CrmBooleanProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is OwnerProperty)
                    {
                        Guid _val = ((OwnerProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is CrmDecimalProperty)
                    {
                        decimal _val = ((CrmDecimalProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is CrmFloatProperty)
                    {
                        double _val = ((CrmFloatProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is CrmMoneyProperty)
                    {
                        decimal _val = ((CrmMoneyProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is UniqueIdentifierProperty)
                    {
                        Guid _val = ((UniqueIdentifierProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is KeyProperty)
                    {
                        Guid _val = ((KeyProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is StatusProperty)
                    {
                        int _val = ((StatusProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    else if (prp is StateProperty)
                    {
                        // StateProperty is converted with Value.ToString() directly, without the
                        // nested .Value used by the other branches.
                        val = ((StateProperty)prp).Value.ToString();
                    }
                    else if (prp is CustomerProperty)
                    {
                        Guid _val = ((CustomerProperty)prp).Value.Value;
                        val = _val.ToString();
                    }
                    // For example, a number property holding 42 becomes the condition attribute
                    // LIKE "42".
                    cond.Values = new string[] { val };
                    condition[j] = cond;
                    j++;
                }
            }



            // The conditions are joined with AND, so a record must match every supplied property.
            filter.Conditions = condition;

            QueryExpression query = new QueryExpression();
            query.ColumnSet = colls;
            query.EntityName = entity;
            query.Criteria = filter;

            RetrieveMultipleRequest request = new RetrieveMultipleRequest();
            request.Query = query;
            request.ReturnDynamicEntities = true;

            DynEntity ret = null;
            try
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 CheckDuplicate entity: {0}", entity), CRMTraceSwitch.Sw.Info);

                // The duplicate search also runs through the admin execute path.
                RetrieveMultipleResponse response = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(request);
                BusinessEntityCollection bu = response.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 CheckDuplicate bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

                InternalColumnSet cols = (InternalColumnSet)colls;
                // As in LoadGuid, only the first returned record is used, and no matches leaves
                // ret null.
                if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity rst = (DynamicEntity)bu.BusinessEntities[0];
                    ret = new DynEntity(wrapper4, new InternalDynamicEntity(rst), null, cols);
                    ret.EntityID = ret.KeyPropertyValue(dConfig.PrimaryKey);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 CheckDuplicate existing entity found name: {0}, Id: {1}", ret.name, ret.EntityID), CRMTraceSwitch.Sw.Info);

                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 CheckDuplicate  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 CheckDuplicate  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 CheckDuplicateRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Changes a lead's state and status in one SetStateLead request and runs it as admin or as
        /// the current user.
        /// </summary>
        public override void SetLeadState(ADNDynLead dyn, ADNDynLead.LeadState state, int status, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 SetLeadState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.", dyn.fullname, state, status, isAdmin), CRMTraceSwitch.Sw.Info);

            try
            {
                SetStateLeadRequest req = new SetStateLeadRequest();
                req.EntityId = dyn.leadid;
                // The state is cast by number, so the values of TELVELORDynLead.LeadState must
                // keep the same numbers as the server enum.
                req.LeadState = (CRM4Server.LeadState)state;
                req.LeadStatus = status;

                // isAdmin picks between the wrapper's admin and user execute paths.
                if (isAdmin)
                {
                    SetStateLeadResponse rsp = (SetStateLeadResponse)wrapper4.adminExecuteRaw(req);
                }
                else
                {
                    SetStateLeadResponse rsp = (SetStateLeadResponse)wrapper4.userExecuteRaw(req);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 SetLeadState  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
        }

        #endregion
    }

}
