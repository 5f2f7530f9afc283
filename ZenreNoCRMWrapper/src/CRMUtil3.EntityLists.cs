/*
 * Looks up records on a CRM 3 server and turns the returned rows into wrapper objects or simple
 * name/id list items. Every method follows the same path: it builds a QueryExpression (or takes
 * one from the caller), wraps it in a RetrieveMultipleRequest that asks for DynamicEntity rows,
 * runs it through the shared wrapper3 connection, and walks BusinessEntities in the order the
 * server returns them. All the lookups go through adminExecuteRaw, except QueryAsSortedList, which
 * can use userExecuteRaw instead. Tracing is written only when the matching CRMTraceSwitch level
 * is on. Every failure is traced and then rethrown unchanged with throw, so callers see the
 * original exception and stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM3Server;
using ZenreNo.CRMWrapper.Design;

namespace ZenreNo.CRMWrapper {


    public partial class CRMUtil3 : CRMUtil {


        /// <summary>
        /// Returns the first contact whose firstname and lastname both match exactly. If none is
        /// found and CreateIfNotFound is true, it creates a new contact and sets created to true.
        /// It returns null when both names are null or empty, or when nothing matches and creation
        /// is off.
        /// </summary>
        public override TELVELORDynContact FindContactByName(string firstName, string lastName, bool CreateIfNotFound, ref bool created){
            // Cleared first so that the early null return and the found path both report false to
            // the caller.
            created=false;
            // The early return needs both names to be empty; with only one empty, the query still
            // runs and compares that attribute against the empty or null value.
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName)) {
                return null;
            }
            TELVELORDynContact contact = null;

            // Only these four columns come back, and they are enough for the found-contact trace
            // to read fullname and contactid.
            ColumnSet cs = new ColumnSet();
            cs.Attributes=new string[] {"fullname","firstname","lastname","contactid"};

            ConditionExpression ce1 = new ConditionExpression();
            ce1.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            ce1.AttributeName = "lastname";
            ce1.Values=new object[] {lastName};

            ConditionExpression ce2 = new ConditionExpression();
            ce2.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.Equal;
            ce2.AttributeName = "firstname";
            ce2.Values=new object[] {firstName};

            // And means a row must match both conditions. For example, "Ann Lee" does not match a
            // contact named "Ann Smith".
            FilterExpression fe = new FilterExpression();
            fe.FilterOperator = ZenreNo.CRMWrapper.CRM3Server.LogicalOperator.And;
            fe.Conditions = new ConditionExpression[2] {ce1, ce2};

            QueryExpression qe = new QueryExpression();
            qe.EntityName = "contact";
            qe.ColumnSet = cs;
            qe.Criteria = fe;

            RetrieveMultipleRequest qc = new RetrieveMultipleRequest();
            // Rows come back as DynamicEntity, which the cast on the first result relies on.
            qc.ReturnDynamicEntities = true;
            qc.Query = qe;
            try{
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindContactByName firstname: {0},lastname: {1}", firstName,lastName), CRMTraceSwitch.Sw.Info);
                }
                RetrieveMultipleResponse qr = (RetrieveMultipleResponse) this.wrapper3.adminExecuteRaw(qc);
                BusinessEntityCollection bu = qr.BusinessEntityCollection;
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindContactByName bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }

                // With several matches only the first row is used. The query sets no ordering, so
                // the server decides which row comes first.
                if (bu.BusinessEntities.Length>0){
                    DynamicEntity ue = (DynamicEntity) bu.BusinessEntities[0];
                    contact = new TELVELORDynContact(this.wrapper3,new InternalDynamicEntity(ue));
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindContactByName existing contact found fullname: {0}, contactId: {1}", contact.fullname, contact.contactid), CRMTraceSwitch.Sw.Info);
                    }
                }else if (CreateIfNotFound) {
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindContactByName not found creating firstname: {0},lastname: {1}.", firstName,lastName), CRMTraceSwitch.Sw.Info);
                    }
                    // A new contact is built from the two names and created with admin rights. The
                    // returned Guid is stored in EntityID so the returned object carries the new
                    // record's id.
                    contact = new TELVELORDynContact(wrapper3, firstName, lastName);
                    Guid newGuid = contact.adminCreate();
                    contact.EntityID = newGuid;
                    created = true;
                }

            }catch(System.Web.Services.Protocols.SoapException sex){
                // For SOAP faults the server's detail text sits in Detail.InnerText, so it is
                // logged next to the exception itself.
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindContactByName  sex: {0}-{1}",sex,sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(CRMWrapperException wx){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindContactByName  wx: {0}",wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(Exception ex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindContactByName  ex: {0}",ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return contact;
        }

        /// <summary>
        /// fetches a list of all entitys of a type. 
        /// </summary>
        /// <returns>an ArrayList containing objects of type CrmListItem</returns>
        public override ArrayList PotentialEntities(string entityName, InternalConditionExpression c1, ref Guid selectedEntity, bool onlyFirst){
            // Returns one CrmListItem per matching row, holding its primary field text and primary
            // key. When c1 is null the filter has no conditions, so every record of entityName is
            // returned, or only one when onlyFirst is set.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PotentialEntities BEG entityName: {0}.", entityName), CRMTraceSwitch.Sw.Info);
            }

            // All columns are requested because the primary field differs per entity type, and
            // DynEntity needs it to build the display text.
            ColumnSetBase cs = new AllColumns();

            FilterExpression fe = new FilterExpression();
            fe.FilterOperator = LogicalOperator.And;
            if (c1!=null){
                // The caller's condition is cast to the server's ConditionExpression type and
                // becomes the only condition of the filter.
                fe.Conditions = new ConditionExpression[1] { (ConditionExpression) c1 };
            }

            QueryExpression qe = new QueryExpression();
            qe.EntityName = entityName;
            qe.ColumnSet = cs;
            qe.Criteria = fe;
            // Paging with Count 1 on page 1 limits the result to at most one row, for callers that
            // need only a default choice.
            if (onlyFirst){
                qe.PageInfo = new PagingInfo();
                qe.PageInfo.Count = 1;
                qe.PageInfo.PageNumber = 1;
            }

            RetrieveMultipleRequest qc = new RetrieveMultipleRequest();
            qc.ReturnDynamicEntities = true;
            qc.Query = qe;

            ArrayList listItems = new ArrayList();
            // Reset before the query so that an empty result leaves selectedEntity as Guid.Empty.
            selectedEntity = Guid.Empty;

            try{
                RetrieveMultipleResponse qr = (RetrieveMultipleResponse) this.wrapper3.adminExecuteRaw(qc);
                BusinessEntityCollection bu = qr.BusinessEntityCollection;

                for (int i=0; i<bu.BusinessEntities.Length; i++){
                    DynamicEntity de = (DynamicEntity) bu.BusinessEntities[i];

                    // Builds the matching DynEntity subtype from the raw row. Its primary field
                    // and key values feed the list item below.
                    DynEntity entity = DynEntity.CreateFromDynamicEntity(
                        this.wrapper3,
                        null,
                        new InternalDynamicEntity(de),
                        null);

                    // Only the first row's id is kept. For rows A, B and C, selectedEntity becomes
                    // A's EntityID.
                    if (i==0){
                        selectedEntity = entity.EntityID;
                    }

                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PotentialEntities adding: {0}", entity.PrimaryFieldStringValue), CRMTraceSwitch.Sw.Info);
                    }
                    CrmListItem lvi = new CrmListItem(entity.PrimaryFieldStringValue,entity.PrimaryKeyGuidValue);
                    listItems.Add(lvi);
                }
            }catch(System.Web.Services.Protocols.SoapException sex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PotentialEntities sex : {0}-{1}",sex,sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(CRMWrapperException wx){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PotentialEntities wx : {0}",wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(Exception ex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 PotentialEntities ex : {0}",ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PotentialEntities END count: {0}",listItems.Count), CRMTraceSwitch.Sw.Info);
            }
            return listItems;
        }

        /// <summary>
        /// Runs a query built by the caller and returns the entities keyed by primary field text,
        /// so the list is sorted by that text. selectedEntity is the first row the server returned,
        /// which need not be the first key in sorted order. For example, rows "Zed" then "Abe" give
        /// selectedEntity = Zed's id while the first key is "Abe".
        /// </summary>
        public override SortedList<string, T> FindEntitiesByQuery<T>(InternalQueryExpression qe, ResetWrapperHandler fn, ref Guid selectedEntity){
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindEntitiesByQuery<T> BEG entityName: {0}.", qe.EntityName), CRMTraceSwitch.Sw.Info);
            }

            QueryExpression qe3 = (QueryExpression)qe; 
            // A column set that is not an InternalColumnSet, such as AllColumns, selects the cache
            // branch: ics stays null, and each entity has ResetCache(true) called after its key is
            // read.
            bool isCache = !(qe.ColumnSet is InternalColumnSet);
            InternalColumnSet ics = isCache?null:(InternalColumnSet)qe.ColumnSet;

            RetrieveMultipleRequest qc = new RetrieveMultipleRequest();
            qc.ReturnDynamicEntities = true;
            qc.Query = qe3;

            SortedList<string,T> entities = new SortedList<string,T>();
            selectedEntity = Guid.Empty;

            try{
                RetrieveMultipleResponse qr = (RetrieveMultipleResponse) this.wrapper3.adminExecuteRaw(qc);
                BusinessEntityCollection bu = qr.BusinessEntityCollection;

                for (int i=0; i<bu.BusinessEntities.Length; i++){
                    DynamicEntity de = (DynamicEntity) bu.BusinessEntities[i];

                    // Each row gets a fresh T that fills itself from the raw row, passing fn and
                    // ics to InitTemplate.
                    T entity = new T();
                    entity.InitTemplate(fn, new InternalDynamicEntity(de) , null, ics);

                    if (i==0){
                        selectedEntity = entity.EntityID;
                    }

                    // The key is read before ResetCache runs, so it comes from the state
                    // InitTemplate left.
                    string tmp = entity.PrimaryFieldStringValue;
                    if (isCache){
                        entity.ResetCache(true);
                    }
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindEntitiesByQuery<T> adding: {0}", tmp), CRMTraceSwitch.Sw.Info);
                    }

                    // Rows with duplicate primary text are dropped, keeping the first one. Two
                    // contacts both named "Smith" yield a single entry.
                    if (!entities.ContainsKey(tmp)){
                        entities.Add(tmp,entity);
                    }
                }
            }catch(System.Web.Services.Protocols.SoapException sex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindEntitiesByQuery<T> sex : {0}-{1}",sex,sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(CRMWrapperException wx){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindEntitiesByQuery<T> wx : {0}",wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(Exception ex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 FindEntitiesByQuery<T> ex : {0}",ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 FindEntitiesByQuery<T> END count: {0}",entities.Count), CRMTraceSwitch.Sw.Info);
            }
            return entities;
        }


        #region SortedList

        /// <summary>
        /// Runs one page of a caller-built query and returns the entities keyed by primary key
        /// Guid, so rows with the same display text are all kept. isAdmin chooses between the admin
        /// and user connections, and the response's paging cookie and more-records flag are passed
        /// back to the caller.
        /// </summary>
        public override SortedList<Guid,T>  QueryAsSortedList<T>(InternalQueryExpression qe, ResetWrapperHandler fn, bool isAdmin, ref string pagingCookie, ref bool moreRecords){
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 QueryAsSortedList<T> BEG entityName: {0}.", qe.EntityName), CRMTraceSwitch.Sw.Info);
            }
            QueryExpression qe3 = (QueryExpression)qe;

            bool isCache = !(qe.ColumnSet is InternalColumnSet);
            InternalColumnSet ics = isCache?null:(InternalColumnSet)qe.ColumnSet;

            RetrieveMultipleRequest qc = new RetrieveMultipleRequest();
            qc.ReturnDynamicEntities = true;
            qc.Query = qe3;

            // pagingCookie and moreRecords are only written after the server call succeeds. If it
            // throws, they keep the caller's values.
            SortedList<Guid,T> entities = new SortedList<Guid,T>();

            try{
                RetrieveMultipleResponse qr;
                if (!isAdmin){
                    qr = (RetrieveMultipleResponse) this.wrapper3.userExecuteRaw(qc);
                }else{
                    qr = (RetrieveMultipleResponse) this.wrapper3.adminExecuteRaw(qc);
                }
                BusinessEntityCollection bu = qr.BusinessEntityCollection;
                // The cookie and flag describe the server's paging state after this page, and the
                // caller can use them to ask for the next page.
                pagingCookie = bu.PagingCookie;
                moreRecords = bu.MoreRecords;
                if (CRMTraceSwitch.Sw.TraceVerbose) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 QueryAsSortedList<T> bu.BusinessEntities.Length: {0}", bu.BusinessEntities.Length), CRMTraceSwitch.Sw.Info);
                }

                for (int i=0; i<bu.BusinessEntities.Length; i++){
                    DynamicEntity de = (DynamicEntity) bu.BusinessEntities[i];

                    T entity = new T();
                    entity.InitTemplate(fn, new InternalDynamicEntity(de) , null, ics);

                    // The Guid key is read before ResetCache runs, as in FindEntitiesByQuery.
                    Guid tmp = entity.PrimaryKeyGuidValue;
                    if (isCache){
                        entity.ResetCache(true);
                    }
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 QueryAsSortedList<T> adding: {0}", tmp), CRMTraceSwitch.Sw.Info);
                    }

                    // A Guid already in the list is skipped, keeping its first row.
                    if (!entities.ContainsKey(tmp)){
                        entities.Add(tmp,entity);
                    }
                }
            }catch(System.Web.Services.Protocols.SoapException sex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 QueryAsSortedList<T> sex : {0}-{1}",sex,sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(CRMWrapperException wx){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 QueryAsSortedList<T> wx : {0}",wx), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(Exception ex){
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMUtil3 QueryAsSortedList<T> ex : {0}",ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 QueryAsSortedList<T> END count: {0}",entities.Count), CRMTraceSwitch.Sw.Info);
            }
            return entities;
        }

        #endregion SortedList

        /// <summary>
        /// fetches a list of all enabled systemusers. 
        /// </summary>
        /// <returns>an ArrayList containing objects of type CrmListItem</returns>
        public ArrayList PotentialOwnersRaw(out Guid firstOwner, bool onlyFirst){
            // Builds CrmListItems for systemuser rows whose isdisabled is not "True", reading
            // fullname and systemuserid straight from the raw properties instead of through a
            // wrapper class. firstOwner is the first row's id, or Guid.Empty when no rows come
            // back.
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine("[V]CRMUtil3 PotentialOwnersRaw BEG.", CRMTraceSwitch.Sw.Info);
            }

            ColumnSet cs = new ColumnSet();
            cs.Attributes=new string[] {"fullname", "systemuserid"};

            ConditionExpression ce = new ConditionExpression();
            ce.AttributeName="isdisabled";
            ce.Operator = ZenreNo.CRMWrapper.CRM3Server.ConditionOperator.NotEqual;
            // The value is passed as the string "True", not as a boolean.
            ce.Values=new string[] {"True"};

            FilterExpression fe = new FilterExpression();
            fe.FilterOperator = ZenreNo.CRMWrapper.CRM3Server.LogicalOperator.And;
            fe.Conditions = new ConditionExpression[1] {ce};

            QueryExpression qe = new QueryExpression();
            qe.EntityName = "systemuser";
            qe.ColumnSet = cs;
            qe.Criteria = fe;
            // As in PotentialEntities, onlyFirst limits the result to at most one row.
            if (onlyFirst){
                qe.PageInfo = new PagingInfo();
                qe.PageInfo.Count = 1;
                qe.PageInfo.PageNumber = 1;
            }

            RetrieveMultipleRequest qc = new RetrieveMultipleRequest();
            qc.ReturnDynamicEntities = true;
            qc.Query = qe;

            ArrayList listItems = new ArrayList();
            firstOwner=Guid.Empty;
            try{
                RetrieveMultipleResponse qr = (RetrieveMultipleResponse) this.wrapper3.adminExecuteRaw(qc);
                BusinessEntityCollection bu = qr.BusinessEntityCollection;

                for (int i=0; i<bu.BusinessEntities.Length; i++){
                    DynamicEntity de = (DynamicEntity) bu.BusinessEntities[i];

                    // These defaults remain when a row lacks the property, so such a row is still
                    // added, with an empty name or Guid.Empty.
                    string name="";
                    Guid uid=Guid.Empty;
                    // Scans the row's properties for the two wanted names and stops as soon as
                    // both are set. With [systemuserid, fullname], uid is set first and the loop
                    // does not break yet because name is still empty; reading fullname then sets
                    // name, uid is non-empty, and the loop breaks.
                    for (int pi=0; pi<de.Properties.Length; pi++){
                        Property p = de.Properties[pi];
                        if (p.Name == "fullname"){
                            name=((StringProperty)p).Value;
                            if (uid!=Guid.Empty) break;
                        }else if (p.Name == "systemuserid"){
                            uid = ((KeyProperty)p).Value.Value;
                            if (name!=String.Empty) break;
                        }
                    }

                    // Only the first row's id becomes firstOwner, matching the selection rule of
                    // the other lookups.
                    if (i==0){
                        firstOwner=uid;
                    }
                    if (CRMTraceSwitch.Sw.TraceVerbose) {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PotentialOwnersRaw  adding: {0}", name), CRMTraceSwitch.Sw.Info);
                    }
                    CrmListItem lvi = new CrmListItem(name,uid);
                    listItems.Add(lvi);
                }
            }catch(System.Web.Services.Protocols.SoapException sex){
                string txt = String.Format("[E]CRMUtil3 PotentialOwnersRaw sex : {0}-{1}",sex,sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                }
                throw;
            }catch(Exception ex){
                string txt = String.Format("[E]CRMUtil3 PotentialOwnersRaw ex : {0}",ex);
                if (CRMTraceSwitch.Sw.TraceError) {
                    Trace.WriteLine(txt, CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil3 PotentialOwnersRaw END count: {0}",listItems.Count), CRMTraceSwitch.Sw.Info);
            }
            return listItems;
        }

    } //class
} //ns
