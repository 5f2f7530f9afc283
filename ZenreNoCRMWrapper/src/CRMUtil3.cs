/*
 * Provides the CRM version 3 implementations behind the CRMUtil operations: it reads picklist
 * metadata into descriptions, lists and sorted maps, turns text into picklist, owner, customer and
 * lookup properties, searches for duplicate records, and changes the state of leads and accounts.
 * The public overrides either pass straight through to a Raw method or wrap the SDK property a Raw
 * method returns in an Internal*Property type. Metadata calls and queries go through the wrapper
 * held by the base class, read as CrmWrapper3. Lookups and duplicate searches run with admin
 * credentials, while state changes choose admin or user execution on each call. Errors are traced
 * with an [E] prefix and then rethrown.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;


using System.Diagnostics;

using ZenreNo.CRMWrapper.Design;

using ZenreNo.CRMWrapper.CRM3Server;
using ZenreNo.CRMWrapper.CRM3Meta;

namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil3 : CRMUtil
    {
		/// <summary>
		/// Error text that follows the same [E]CRMUtil3 prefix convention as the trace messages in
		/// this class.
		/// </summary>
		public const string NotImpV3 = "[E]CRMUtil3 Not implemented in CRM v3";

        /// <summary>
        /// Hands the version 3 wrapper to the base, which stores it in _wrapper; every call below
        /// that goes through wrapper3 depends on it.
        /// </summary>
        public CRMUtil3(CrmWrapper3 w)
            : base(w)
        {
        }

        /// <summary>
        /// Reads the base _wrapper as CrmWrapper3; the as-cast yields null instead of throwing when
        /// the base holds another wrapper type, so any member access through it would then raise a
        /// null reference.
        /// </summary>
        private CrmWrapper3 wrapper3
        {
            get { return _wrapper as CrmWrapper3; }
        }


        #region interface
        // just call the internalRetrieveAttributeMetadataRaw to get the shared picklist data
        public override string PickListData(String schemaName, String entite, int value)
        {
            // Metadata is requested with the entity first and the schema name second, the reverse
            // of this method's parameter order; the trailing true is passed to the wrapper
            // unchanged.
            ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att =
                wrapper3.internalRetrieveAttributeMetadataRaw(entite, schemaName, true);
            // Delegates to the typed overload, which returns an empty string for a non-picklist
            // attribute or an unknown value.
            return PickListData(att, value);
        }

        /// <summary>
        /// Same metadata fetch as PickListData, then delegates to the typed overload, so the result
        /// is null when the attribute is not a picklist.
        /// </summary>
        public override ArrayList ListFromPickList(String schemaName, String entite)
        {
            ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att =
                wrapper3.internalRetrieveAttributeMetadataRaw(entite, schemaName, true);
            return ListFromPickList(att);
        }


        /// <summary>
        /// Content must hold a CRM3Meta.AttributeMetadata; the explicit cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public override ArrayList ListFromPickList(InternalAttributeMetadata att)
        {
            return ListFromPickList((ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata)att.Content);
        }

        /// <summary>
        /// Fetches the metadata by name, then builds a map keyed by option value through the typed
        /// overload.
        /// </summary>
        public override SortedList<int, string> SortedIntListFromPickList(String schemaName, String entite)
        {
            ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att =
                wrapper3.internalRetrieveAttributeMetadataRaw(entite, schemaName, true);
            return SortedIntListFromPickList(att);
        }

        /// <summary>
        /// Fetches the metadata by name, then builds a map keyed by option description through the
        /// typed overload.
        /// </summary>
        public override SortedList<string, int> SortedStringListFromPickList(String schemaName, String entite)
        {
            ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att =
                wrapper3.internalRetrieveAttributeMetadataRaw(entite, schemaName, true);
            return SortedStringListFromPickList(att);
        }

        public override SortedList<int, string> SortedIntListFromPickList(InternalAttributeMetadata att)
        {
            return SortedIntListFromPickList((ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata)att.Content);
        }

        public override SortedList<string, int> SortedStringListFromPickList(InternalAttributeMetadata att)
        {
            return SortedStringListFromPickList((ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata)att.Content);
        }

        /// <summary>
        /// Wraps the Raw result even when no option matches, in which case the wrapper is built
        /// around null.
        /// </summary>
        public override PicklistInternalProperty CreatePicklistFromText(
            string texteValue, string schemaName,
            string entite)
        {
			return new PicklistInternalProperty(CreatePicklistFromTextRaw(texteValue, schemaName, entite));
        }

        /// <summary>
        /// Created is passed by ref down to LoadGuid, which sets it true only when it inserts a new
        /// record and false on every other path.
        /// </summary>
        public override OwnerInternalProperty GetOwnerProperty(string value,
                    string entityMapping, string attributMapping, string schemaName,
                    bool CreatIfNonExists, ref bool Created)
        {
            return new OwnerInternalProperty( 
				GetOwnerPropertyRaw(value, entityMapping, attributMapping, schemaName, 
								CreatIfNonExists, ref Created));
        }


        public override CustomerInternalProperty GetCustomerProperty(string value,
                    string entityMapping, string attributMapping, string schemaName,
                    bool CreatIfNonExists, ref bool Created)
        {
            return new CustomerInternalProperty(
				GetCustomerPropertyRaw(value, entityMapping, attributMapping, schemaName, 
								CreatIfNonExists, ref Created));
        }

        public override LookupInternalProperty GetLookupProperty(string value,
                    string entityMapping, string attributMapping, string schemaName,
                    bool CreatIfNonExists, ref bool Created)
        {
            return new LookupInternalProperty(
				GetLookupPropertyRaw(value, entityMapping, attributMapping, schemaName, 
								CreatIfNonExists, ref Created));
        }

        /// <summary>
        /// Pass-through to the Raw search, which returns the first matching record or null.
        /// </summary>
        public override DynEntity CheckDuplicate(object[] objCheck, String entity)
        {
			return CheckDuplicateRaw(objCheck, entity);
		}
        
        public override bool SetStateOperation(String EntName, Guid eId, String eState, int eStatus)
        {
			return SetStateOperationRaw(EntName, eId, eState, eStatus);
        }

        public override bool SetStateOperation(String EntName, Guid eId, String eState, String eStatus)
        {
			return SetStateOperationRaw(EntName, eId, eState, eStatus);
        }

        public override bool CloseQuote(String EntName, Guid eId, int eStatus, String subj)
        {
			return CloseQuoteRaw( EntName, eId, eStatus, subj );
        }

        /// <summary>
        /// Only the order id and order number are taken from the entity; the other fields of o are
        /// not used here.
        /// </summary>
        public override bool FulfillOrder(ADNDynSalesOrder o, int eStatus, string comment)
        {
			return FulfillOrder( o.salesorderid, o.ordernumber, eStatus, comment );
        }

        public override bool CancelOrder(ADNDynSalesOrder o, int eStatus, string comment)
        {
			return CancelOrder( o.salesorderid, o.ordernumber, eStatus, comment );
        }
        
        public override ADNDynInvoice ConvertOrderToInvoice(ADNDynSalesOrder o, InternalColumnSet cols)
        {
			return ConvertOrderToInvoice(o.salesorderid, cols);
        }
         

        public override ADNDynSystemUser FindSystemUserByName(string searchedCompany, bool CreateIfNotFound, ref bool Created)
        {
            return FindSystemUserByNameRaw(searchedCompany, CreateIfNotFound, ref Created);
        }

        /// <summary>
        /// The Raw method declares Created as out, so it must assign it and the caller's earlier
        /// value is always replaced.
        /// </summary>
        public override TELVELORDynAccount FindAccountByName(string searchedCompany, bool CreateIfNotFound, ref bool Created)
        {
            return FindAccountByNameRaw(searchedCompany, CreateIfNotFound, out Created);
        }

		public override ArrayList PotentialOwners(ref Guid firstOwner, bool onlyFirst)
        {
            // PotentialOwnersRaw takes firstOwner as out and must assign it, so the value set here
            // is replaced on return.
            firstOwner = Guid.Empty;
            return PotentialOwnersRaw(out firstOwner, onlyFirst);
        }
		#endregion interface

        /// <summary>
        /// Scans the options in metadata order and returns the Description of the first one whose
        /// OptionValue equals val. With options {1:"Hot", 2:"Cold"}, val 2 gives "Cold" and val 3
        /// falls through to String.Empty, as does a non-picklist attribute.
        /// </summary>
        public string PickListData(ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att, int val)
        {
            if (att.Type != AttributeType.Picklist) return String.Empty;
            PicklistAttributeMetadata pa = (PicklistAttributeMetadata)att;
            // Options is a one-dimensional array, so GetLength(0) equals its Length.
            for (int i = 0; i < pa.Options.GetLength(0); i++)
            {
                Option o = pa.Options[i];
                if (o.OptionValue == val) return o.Description;
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns null rather than an empty list for a non-picklist attribute; otherwise returns
        /// one CrmListInt per option, holding description and value, in metadata order.
        /// </summary>
        public ArrayList ListFromPickList(ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att)
        {
            if (att.Type != AttributeType.Picklist) return null;
            ArrayList ret = new ArrayList();
            PicklistAttributeMetadata pa = (PicklistAttributeMetadata)att;
            for (int i = 0; i < pa.Options.GetLength(0); i++)
            {
				Option o = pa.Options[i];
				ret.Add(new CrmListInt(o.Description,o.OptionValue));
            }
			return ret;
        }

        /// <summary>
        /// Keyed by OptionValue, so the map iterates in ascending value order whatever the metadata
        /// order is; SortedList.Add throws ArgumentException if two options share a value.
        /// </summary>
        public SortedList<int, string> SortedIntListFromPickList(ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att)
        {
			// The trace lines run only when the switch is at verbose level and do not affect the
			// result.
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMUtil3 SortedIntListFromPickList AttributeType.Value: {0}", att.Type), CRMTraceSwitch.Sw.Info);

            if (att.Type != AttributeType.Picklist) return null;
            SortedList<int, string> ret = new SortedList<int, string>();
            
			PicklistAttributeMetadata pa = (PicklistAttributeMetadata)att;
            for (int i = 0; i < pa.Options.GetLength(0); i++)
            {
				Option o = pa.Options[i];
				ret.Add(o.OptionValue, o.Description);
            }

			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
					"[V]CRMUtil3 SortedIntListFromPickList lst Count.Value: {0}", ret.Count), CRMTraceSwitch.Sw.Info);

			return ret;
        }

		/// <summary>
		/// Keyed by Description using the default string comparer; two options with the same
		/// description make Add throw ArgumentException, and a null description throws
		/// ArgumentNullException.
		/// </summary>
		public SortedList<string, int> SortedStringListFromPickList(ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att)
        {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMUtil3 SortedStringListFromPickList AttributeType.Value: {0}", att.Type), CRMTraceSwitch.Sw.Info);

			if (att.Type != AttributeType.Picklist) return null;
            SortedList<string, int> ret = new SortedList<string, int>();
            
			PicklistAttributeMetadata pa = (PicklistAttributeMetadata)att;
            for (int i = 0; i < pa.Options.GetLength(0); i++)
            {
				Option o = pa.Options[i];
				ret.Add(o.Description, o.OptionValue);
            }

			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
					"[V]CRMUtil3 SortedStringListFromPickList lst Count.Value: {0}", ret.Count), CRMTraceSwitch.Sw.Info);

			return ret;
        }

        /// <summary>
        /// Resolves a display text to the picklist option with the same normalized description and
        /// returns a PicklistProperty named schemaName carrying that option's value.
        /// </summary>
        public PicklistProperty CreatePicklistFromTextRaw(
            string texteValue, string schemaName,
            string entite)
        {
            ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata att =
                wrapper3.internalRetrieveAttributeMetadataRaw(entite, schemaName, true);

            // Unlike the list helpers, this method does not check the type first: a non-picklist
            // attribute makes the direct cast throw InvalidCastException.
            PicklistAttributeMetadata pa = (PicklistAttributeMetadata)att;
            // Both the input and each option description go through CleanStrName, so they are
            // compared in the same normalized form; the first option that matches wins.
            string s1 = CleanStrName(texteValue);
            foreach (Option o in pa.Options)
            {
                if (CleanStrName(o.Description).Equals(s1))
                {
                    return CrmSdk.CRM3.CrmTypes.CreatePicklistProperty(schemaName, CrmSdk.CRM3.CrmTypes.CreatePicklist(o.OptionValue)); ;
                }
            }
            // Null when no option matches; callers that wrap this result get a wrapper around
            // null.
            return null;
        }        
     
		#region LoadGuid / GetProperty

		/// <summary>
		/// Finds the first record of entityMapping whose attributMapping matches valeur; when none
		/// is found and CreateIfNotFound is set, it creates one holding only that value. Returns
		/// the entity with EntityID filled in, or null.
		/// </summary>
		protected override DynEntity LoadGuid(string valeur, String entityMapping, String attributMapping, 
							bool CreateIfNotFound, ref bool created)
        {
            EntityConfig conf = new EntityConfig(_wrapper, entityMapping);
            ColumnSet col = new ColumnSet();
            // Only the primary key and primary field are requested, so the DynEntity built from
            // the result carries just those two attributes.
            col.Attributes = new string[2] { conf.PrimaryKey, conf.PrimaryField };
            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;
            ConditionExpression condition = new ConditionExpression(); 
            condition.AttributeName = attributMapping;
            // valeur is used unchanged as the Like pattern, so the match is only as broad as any
            // wildcards the caller puts in it.
            condition.Operator = ConditionOperator.Like;
            condition.Values = new string[] { valeur };

            filter.Conditions = new ConditionExpression[] { condition };
            QueryExpression entity = new QueryExpression();
            entity.ColumnSet = col;
            entity.EntityName = entityMapping;
            entity.Criteria = filter;
            RetrieveMultipleRequest request = new RetrieveMultipleRequest();
            request.Query = entity;
            request.ReturnDynamicEntities = true; 
            // Reset before the query so that created stays false on every path except a successful
            // create, including when an exception is thrown.
            created = false;
            DynEntity ret = null;
            InternalColumnSet toto = (InternalColumnSet)col;
            try
            {
				if (CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[V]CRMUtil3 LoadGuid entityMapping: {0}, attributMapping: {1}", entityMapping, attributMapping), CRMTraceSwitch.Sw.Info);

				// The lookup always runs through the admin execution path, whatever rights the
				// current user has.
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(request);
                BusinessEntityCollection bu = resp.BusinessEntityCollection;
					
				if (CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[V]CRMUtil3 LoadGuid bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

				// When several records match, only the first returned is used; the query sets no
				// ordering.
				if (bu.BusinessEntities.Length > 0)
                {
                    DynamicEntity dyn = (DynamicEntity)bu.BusinessEntities[0];
					InternalDynamicEntity intDyn = new InternalDynamicEntity(dyn);
					ret = new DynEntity(_wrapper, intDyn, null, toto);
                    // EntityID is taken from the primary key attribute of the returned record.
                    ret.EntityID = ret.KeyPropertyValue(conf.PrimaryKey);
					if (CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
							"[V]CRMUtil3 LoadGuid existing entity found name: {0}, Id: {1}", ret.name, ret.EntityID), CRMTraceSwitch.Sw.Info);
                }
                else if (CreateIfNotFound)
                {
					if (CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
							"[V]CRMUtil3 LoadGuid not found creating entityMapping: {0}, attributMapping: {1}", entityMapping, attributMapping), CRMTraceSwitch.Sw.Info);

					// The new record gets only attributMapping set to valeur; adminCreate returns
					// its Guid, which becomes EntityID.
					ret = new DynEntity(_wrapper, entityMapping);
                    ret.AddStringProperty(attributMapping, valeur);
                    Guid gid = ret.adminCreate();
                    ret.EntityID = gid;
                    created = true;
                }
            }
			catch (SoapException sex)
			{
				// Each catch traces with a type-specific label and then rethrows with a bare
				// throw, which keeps the original stack trace; the SOAP branch also logs the fault
				// detail text.
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[E]CRMUtil3 LoadGuid  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				
				throw;
            }
			catch (CRMWrapperException wex) 
			{
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[E]CRMUtil3 LoadGuid  wx: {0}", wex), CRMTraceSwitch.Sw.Info);

				throw;
			}
			catch (Exception ex)
			{
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[E]CRMUtil3 LoadGuid  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
	
				throw;
			}

            // Null when nothing matched and CreateIfNotFound was false.
            return ret;
        }


        /// <summary>
        /// Returns null when LoadGuid finds and creates nothing; otherwise returns an owner
        /// property named schemaName that points to the entityMapping record found or created.
        /// </summary>
        public OwnerProperty GetOwnerPropertyRaw(string value,
                               String entityMapping, string attributMapping, string schemaName,
                               bool CreatIfNonExists, ref bool Created)
        {
            DynEntity ent = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (ent == null)
            {
                return null;
            }
            return CrmSdk.CRM3.CrmTypes.CreateOwnerProperty(schemaName, CrmSdk.CRM3.CrmTypes.CreateOwner(entityMapping, ent.EntityID));
        }

        /// <summary>
        /// Same flow as GetOwnerPropertyRaw, producing a customer reference.
        /// </summary>
        public CustomerProperty GetCustomerPropertyRaw(string value,
                               String entityMapping, string attributMapping, string schemaName,
                               bool CreatIfNonExists, ref bool Created)
        {
            DynEntity ent = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (ent == null)
            {
                return null;
            }
            return CrmSdk.CRM3.CrmTypes.CreateCustomerProperty(schemaName, CrmSdk.CRM3.CrmTypes.CreateCustomer(entityMapping, ent.EntityID));
        }

        /// <summary>
        /// Same flow as GetOwnerPropertyRaw, producing a lookup reference.
        /// </summary>
        public LookupProperty GetLookupPropertyRaw(string value,
                               String entityMapping, string attributMapping, string schemaName,
                               bool CreatIfNonExists, ref bool Created)
        {
            DynEntity ent = LoadGuid(value, entityMapping, attributMapping, CreatIfNonExists, ref Created);
            if (ent == null)
            {
                return null;
            }
            return CrmSdk.CRM3.CrmTypes.CreateLookupProperty(schemaName, CrmSdk.CRM3.CrmTypes.CreateLookup(entityMapping, ent.EntityID));
        }


	#endregion LoadGuid / GetProperty

    #region Checks
    /// <summary>
    /// Builds one Like condition per non-null Property in objCheck, joins them with And, and
    /// returns the first record of entity that satisfies all of them, or null.
    /// </summary>
    public DynEntity CheckDuplicateRaw(object[] objCheck, String entity)
    {
      EntityConfig conf = new EntityConfig(_wrapper, entity);
      ColumnSet col = new ColumnSet();
      col.Attributes = new string[2] { conf.PrimaryKey, conf.PrimaryField };

      //recuperation des champs a tester
      int ConditionCount = 0;
      // The first pass counts the non-null entries so the condition array can be sized exactly;
      // null entries are skipped and add no condition.
      for (int i = 0; i < objCheck.Length; i++)
      {
        if (objCheck[i] != null)
          ConditionCount++;
      }

      FilterExpression filter = new FilterExpression();
      filter.FilterOperator = LogicalOperator.And;
      ConditionExpression[] conditions = new ConditionExpression[ConditionCount];

      int cpt = 0;
      // The second pass fills the array in input order, with cpt as the write index. For {name,
      // null, picklist}, ConditionCount is 2, name goes to slot 0 and picklist to slot 1.
      for (int i = 0; i < objCheck.Length; i++)
      {
        if (objCheck[i] != null)
        {
          // Every non-null entry must be a Property; anything else makes this cast throw
          // InvalidCastException.
          Property p = (Property)objCheck[i];
          ConditionExpression condition = new ConditionExpression();

          condition.AttributeName = p.Name;
          condition.Operator = ConditionOperator.Like;

          string valeur = string.Empty;
          // The typed Value is turned into text with ToString(); property types not listed here
          // leave valeur at its initial value.
          if (p is StringProperty)
            valeur = ((StringProperty)p).Value.ToString();
          else if (p is CrmDateTimeProperty)
            valeur = ((CrmDateTimeProperty)p).Value.ToString();
          else if (p is PicklistProperty)
            valeur = ((PicklistProperty)p).Value.ToString();
          else if (p is LookupProperty)
            valeur = ((LookupProperty)p).Value.ToString();
          else if (p is CrmBooleanProperty)
            valeur = ((CrmBooleanProperty)p).Value.ToString();
          else if (p is OwnerProperty)
            valeur = ((OwnerProperty)p).Value.ToString();
          else if (p is CrmDecimalProperty)
            valeur = ((CrmDecimalProperty)p).Value.ToString();
          else if (p is CrmFloatProperty)
            valeur = ((CrmFloatProperty)p).Value.ToString();
          else if (p is CrmMoneyProperty)
            valeur = ((CrmMoneyProperty)p).Value.ToString();
          else if (p is UniqueIdentifierProperty)
            valeur = ((UniqueIdentifierProperty)p).Value.ToString();
          else if (p is KeyProperty)
            valeur = ((KeyProperty)p).Value.ToString();

          condition.Values = new string[] { valeur };

          conditions[cpt] = condition;
          cpt++;
        }
      }
      // All the conditions must hold together; when every entry is null, the filter has an empty
      // condition array.
      filter.Conditions = conditions;
      QueryExpression query = new QueryExpression();
      query.ColumnSet = col;
      query.EntityName = entity;
      query.Criteria = filter;
      RetrieveMultipleRequest request = new RetrieveMultipleRequest();
      request.Query = query;
      request.ReturnDynamicEntities = true;
      DynEntity ret = null;
      try
      {
        if (CRMTraceSwitch.Sw.TraceVerbose)
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 CheckDuplicate entity: {0}", entity), CRMTraceSwitch.Sw.Info);
        // Runs with admin credentials, as LoadGuid does.
        RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper3.adminExecuteRaw(request);
        BusinessEntityCollection bu = resp.BusinessEntityCollection;

        if (CRMTraceSwitch.Sw.TraceVerbose)
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 CheckDuplicate bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);

        InternalColumnSet toto = (InternalColumnSet)col;

        // Only the first match is wrapped, with EntityID read from the primary key; otherwise ret
        // stays null.
        if (bu.BusinessEntities.Length > 0)
        {
          DynamicEntity dyn = (DynamicEntity)bu.BusinessEntities[0];
          InternalDynamicEntity intDyn = new InternalDynamicEntity(dyn);
          ret = new DynEntity(_wrapper, intDyn, null, toto);
          ret.EntityID = ret.KeyPropertyValue(conf.PrimaryKey);
          if (CRMTraceSwitch.Sw.TraceVerbose)
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 CheckDuplicate existing entity found name: {0}, Id: {1}", ret.name, ret.EntityID), CRMTraceSwitch.Sw.Info);
        }
      }
      catch (SoapException sex)
      {
        if (CRMTraceSwitch.Sw.TraceError)
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 CheckDuplicate  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
        throw;
      }
      catch (CRMWrapperException wex)
      {
        if (CRMTraceSwitch.Sw.TraceError)
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 CheckDuplicate  wx: {0}", wex), CRMTraceSwitch.Sw.Info);
        throw;
      }
      catch (Exception ex)
      {
          if (CRMTraceSwitch.Sw.TraceError)
              Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                  "[E]CRMUtil3 CheckDuplicateRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);

        throw;
      }

      return ret;
    }
    #endregion



    #region states management

        /// <summary>
        /// Sends a SetStateLead request for dyn.leadid with the given state and status code.
        /// Nothing is returned; success means that no exception was thrown.
        /// </summary>
        public override void SetLeadState(ADNDynLead dyn, ADNDynLead.LeadState state, int status, bool isAdmin)
        {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
					"[V]CRMUtil3 SetLeadState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.", 
					dyn.fullname, state, status, isAdmin), CRMTraceSwitch.Sw.Info);

			try 
			{
				SetStateLeadRequest request = new SetStateLeadRequest();
				request.EntityId = dyn.leadid;
				// The enum is converted by its numeric value, so the members of
				// ADNDynLead.LeadState must line up with those of CRM3Server.LeadState.
				request.LeadState = (CRM3Server.LeadState)state;
				request.LeadStatus = status;

				// isAdmin selects the wrapper's admin or user execution path; the response object
				// is not read.
				if (isAdmin)
				{
					SetStateLeadResponse resp = (SetStateLeadResponse)wrapper3.adminExecuteRaw(request);
				}
				else 
				{
					SetStateLeadResponse resp = (SetStateLeadResponse)wrapper3.userExecuteRaw(request);
				}
			}
			catch (Exception ex)
			{
				// Every failure is traced and then rethrown unchanged.
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[E]CRMUtil3 SetLeadState  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
			    
                throw;
			}	
        }

        /// <summary>
        /// The account counterpart of SetLeadState: it sends a SetStateAccount request for
        /// dyn.accountid and uses the same admin or user switch.
        /// </summary>
        public override void SetAccountState(TELVELORDynAccount dyn, TELVELORDynAccount.AccountState state, int status, bool isAdmin)
        {
			if (CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
					"[V]CRMUtil3 SetAccountState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.", 
					dyn.name, state, status, isAdmin), CRMTraceSwitch.Sw.Info);

			try 
			{
				SetStateAccountRequest request = new SetStateAccountRequest();
				request.EntityId = dyn.accountid;
				// Converted by numeric value, so the members of TELVELORDynAccount.AccountState
				// must match those of the server's AccountState.
				request.AccountState = (AccountState)state;
				request.AccountStatus = status;

				if (isAdmin)
				{
					SetStateAccountResponse resp = (SetStateAccountResponse)wrapper3.adminExecuteRaw(request);
				}
				else 
				{
					SetStateAccountResponse resp = (SetStateAccountResponse)wrapper3.userExecuteRaw(request);
				}
			}
			catch (Exception ex)
			{
				// Traced and rethrown, just as in SetLeadState.
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
						"[E]CRMUtil3 SetAccountState ex: {0}", ex), CRMTraceSwitch.Sw.Info);

                throw;
			}	
        }

    #endregion states management

    }
}
