/*
 * Runs CRM 4 lookups for the CRMUtil4 class and turns the returned rows into wrapper objects,
 * CrmListItem lists or sorted lists. Each method builds a QueryExpression from a column set, an
 * AND filter and, where asked, a PagingInfo limit. It sends the query as a RetrieveMultipleRequest
 * with ReturnDynamicEntities set through wrapper4, using admin credentials except in
 * QueryAsSortedList when isAdmin is false. It then walks the returned DynamicEntity rows, and
 * several methods also report the first row's id through a ref parameter. SoapException and other
 * exceptions are traced when error tracing is on and then rethrown unchanged, so callers see the
 * original failure.
 */
#region using statements

using System;
using ZenreNo.CRMWrapper.Design;
using ZenreNo.CRMWrapper.CRM4Server;

#endregion

namespace ZenreNo.CRMWrapper
{
	public partial class CRMUtil4 : CRMUtil
	{
		/// <summary>
		/// Looks up a contact whose last name and first name both equal the arguments and wraps the
		/// first match. When nothing matches and CreateIfNotFound is set, it creates the contact
		/// with admin credentials. Otherwise it returns null.
		/// </summary>
		public override TELVELORDynContact FindContactByName(string firstName, string lastName, bool CreateIfNotFound, ref bool created)
		{
			// Cleared before the early return and before the query, so the caller sees true only
			// after a successful create.
			created = false;
			// The query is skipped only when both names are empty. If just one is empty, the query
			// still runs with an Equal test on that null or empty value.
			if (String.IsNullOrEmpty(firstName) && String.IsNullOrEmpty(lastName) ) return null;
			TELVELORDynContact dynContact = null;
			ColumnSet attr = new ColumnSet();
			// Only these four columns come back, so the wrapper built from a found row holds just
			// these fields.
			attr.Attributes = new string[]{"fullname","firstname","lastname","contactid"};
			
			ConditionExpression c1 = new ConditionExpression();
			c1.Operator = ConditionOperator.Equal;
			c1.AttributeName = "lastname";
			c1.Values = new object[]{lastName};
			
			ConditionExpression c2 = new ConditionExpression();
			c2.Operator = ConditionOperator.Equal;
			c2.AttributeName = "firstname";
			c2.Values = new object[]{firstName};
			
			FilterExpression f1 = new FilterExpression();
			// AND means both names must match exactly. For example, "Ann"/"Lee" finds no contact
			// stored as "Ann"/"Leeds".
			f1.FilterOperator = LogicalOperator.And;
			f1.Conditions = new ConditionExpression[]{c1,c2};
			
			QueryExpression q = new QueryExpression();
			q.EntityName = "contact";
			q.ColumnSet = attr;
			q.Criteria = f1;

			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			// Dynamic entities are required for the casts to DynamicEntity on each returned row.
			req.ReturnDynamicEntities = true;
			req.Query = q;

			try
			{
				if( CRMTraceSwitch.Sw.TraceVerbose )
				{
					System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName firstname: {0}, lastname: {1}", firstName, lastName), CRMTraceSwitch.Sw.Info);
				}
				
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;
				if( CRMTraceSwitch.Sw.TraceVerbose )
				{
					System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName found: {0}", entityCollection.BusinessEntities.Length>0), CRMTraceSwitch.Sw.Info);
				}
				// With several matches only the first is used, and the query sets no ordering, so
				// which one comes first is up to the server.
				if(entityCollection.BusinessEntities.Length>0)
				{
					DynamicEntity entity=(DynamicEntity)entityCollection.BusinessEntities[0];
					dynContact=new TELVELORDynContact(wrapper4,new InternalDynamicEntity(entity));
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName existing contact found fullname: {0}, contactId: {1}", dynContact.fullname, dynContact.contactid), CRMTraceSwitch.Sw.Info);
					}
				} 
				else if (CreateIfNotFound)
				{
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindContactByName Lastname not found creating firstname: {0}, lastname: {1}", firstName,lastName), CRMTraceSwitch.Sw.Info);
					}
					
					// The new wrapper is created from the two names. The id returned by
					// adminCreate is stored as EntityID, so the caller gets an entity it can
					// update or reference.
					dynContact = new TELVELORDynContact(wrapper4, firstName, lastName);
					Guid newId = dynContact.adminCreate(); 
					dynContact.EntityID=newId;
					created=true;
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				if( CRMTraceSwitch.Sw.TraceError )
				{
					// Detail holds the server's fault XML, and its text is logged alongside the
					// exception.
					System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  sex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				}
				// A bare throw keeps the original stack trace after logging.
				throw;
			}
			catch(CRMWrapperException wx)
			{
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			catch(Exception ex)
			{
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[E]CRMUtil4 FindContactByName  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			// Null here means no match was found and creation was not requested.
			return dynContact;
		}
		/// <summary>
		/// Returns one CrmListItem per record of any entity type, built from its primary field text
		/// and primary key. It reads all columns and applies at most one caller-supplied condition.
		/// selectedEntity receives the first row's EntityID, or stays Guid.Empty when nothing is
		/// returned.
		/// </summary>
		public override System.Collections.ArrayList PotentialEntities(string entityName, InternalConditionExpression c1, ref Guid selectedEntity, bool onlyFirst)
		{
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 PotentialEntities BEG entityName: {0}.", entityName), CRMTraceSwitch.Sw.Info);
			}
			
			AllColumns attr = new AllColumns();
			
			ConditionExpression c2 = new ConditionExpression();
			
			FilterExpression f1 = new FilterExpression();
			f1.FilterOperator = LogicalOperator.And;
			// With a null condition the filter has no conditions, so every record of the entity is
			// returned, limited only by paging.
			if (c1!=null)
			{
				f1.Conditions = new ConditionExpression[]{(ConditionExpression) c1};
			}
			
			QueryExpression q = new QueryExpression();
			q.EntityName = entityName;
			q.ColumnSet = attr;
			q.Criteria = f1;
			// onlyFirst asks for page 1 with a page size of 1, so at most one row comes back.
			if(onlyFirst)
			{
				 q.PageInfo=new PagingInfo();
				q.PageInfo.Count=1;
				q.PageInfo.PageNumber=1;
			}
			 
			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			req.ReturnDynamicEntities = true;
			req.Query = q;
			
			// create output list
			System.Collections.ArrayList ret = new System.Collections.ArrayList();
			// Set before the request, so the out value is Guid.Empty whenever the result is empty.
			selectedEntity=Guid.Empty;
			try
			{
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;
					
				for (int i = 0; i < entityCollection.BusinessEntities.Length; ++i) 
				{
					
					DynamicEntity entity = (DynamicEntity)entityCollection.BusinessEntities[i];
					// The wrapper type is chosen by CreateFromDynamicEntity from the returned row,
					// not by the caller.
					DynEntity dynEntity = DynEntity.CreateFromDynamicEntity(wrapper4,null,new InternalDynamicEntity(entity),null); 
					if (i == 0)
					{
						selectedEntity=dynEntity.EntityID;
					}
					 
					CrmListItem item = new CrmListItem(dynEntity.PrimaryFieldStringValue, dynEntity.PrimaryKeyGuidValue);
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 PotentialEntities adding: {0}", dynEntity.PrimaryFieldStringValue), CRMTraceSwitch.Sw.Info);
					}
					ret.Add(item );
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				string msg = String.Format("[E]CRMUtil4 PotentialEntities sex : {0}-{1}",sex,sex.Detail.InnerText);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			catch(Exception ex)
			{
				string msg = String.Format("[E]CRMUtil4 PotentialEntities ex : {0}",ex);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 PotentialEntities END count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}
		/// <summary>
		/// Runs a caller-built query and returns T wrappers keyed by primary field text. When two
		/// rows share the same text, only the first is kept. Only the single page the server
		/// returns is read, and selectedEntity gets the first row's EntityID, or Guid.Empty when
		/// there are no rows.
		/// </summary>
		public override System.Collections.Generic.SortedList<string, T> FindEntitiesByQuery<T>(InternalQueryExpression qe, ResetWrapperHandler fn, ref Guid selectedEntity)
		{

			QueryExpression q = (QueryExpression)qe;
			// create output list
			System.Collections.Generic.SortedList<string, T> ret = new System.Collections.Generic.SortedList<string, T>();
			
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntitiesByQuery<T> BEG entityName: {0}.", qe.EntityName), CRMTraceSwitch.Sw.Info);
			}
			// Any column set other than InternalAllColumns counts as partial and must be an
			// InternalColumnSet, or the cast on the next line throws.
			bool hasPartialColumns = !(qe.ColumnSet is InternalAllColumns);
			
			
			InternalColumnSet partialColumns = hasPartialColumns ? (InternalColumnSet) qe.ColumnSet : null;
			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			req.ReturnDynamicEntities = true;
			req.Query = q;
			
			
			selectedEntity=Guid.Empty;
			try
			{
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;
					
				for (int i = 0; i < entityCollection.BusinessEntities.Length; ++i) 
				{
					
					DynamicEntity entity = (DynamicEntity)entityCollection.BusinessEntities[i];
					
					T dynEntity = new T();
					// Each T is built empty and then filled from the row. partialColumns is null
					// for all-columns queries.
					dynEntity.InitTemplate(fn, new InternalDynamicEntity(entity), null,partialColumns);
					if (i == 0)
					{
						selectedEntity=dynEntity.EntityID;
					}
					// The key is read before ResetCache runs, so the value comes from the row just
					// loaded.
					string key = dynEntity.PrimaryFieldStringValue;
					// The cache reset happens only for partial-column results.
					if(hasPartialColumns) dynEntity.ResetCache(true);
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntitiesByQuery<T> adding: {0}", key), CRMTraceSwitch.Sw.Info);
					}
					// Two records with the same primary text, for example two accounts named
					// "Acme", give one entry: the first row stays and the second is silently
					// dropped, though both are traced as added.
					if (!ret.ContainsKey(key)) 
					{
						ret.Add(key, dynEntity);
					}
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				string msg = String.Format("[E]CRMUtil4 FindEntitiesByQuery<T> sex : {0}-{1}",sex,sex.Detail.InnerText);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			catch(Exception ex)
			{
				string msg = String.Format("[E]CRMUtil4 FindEntitiesByQuery<T> ex : {0}",ex);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 FindEntitiesByQuery<T> END count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}
		/// <summary>
		/// Runs a caller-built query for one page and returns T wrappers keyed by primary key Guid.
		/// isAdmin picks admin or user credentials. pagingCookie and moreRecords are copied from
		/// the response for the caller's next request; this method does not put the cookie into the
		/// query itself.
		/// </summary>
		public override System.Collections.Generic.SortedList<Guid, T> QueryAsSortedList<T>(InternalQueryExpression qe, ResetWrapperHandler fn, bool isAdmin, ref string pagingCookie, ref bool moreRecords)
		{
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QueryAsSortedList<T> BEG entityName: {0}.", qe.EntityName), CRMTraceSwitch.Sw.Info);
			}
			
			QueryExpression q = (QueryExpression)qe;
			bool hasPartialColumns = !(qe.ColumnSet is InternalAllColumns);
			
			InternalColumnSet partialColumns = hasPartialColumns ? (InternalColumnSet) qe.ColumnSet : null; 
			// create output list
			System.Collections.Generic.SortedList<Guid, T> ret = new System.Collections.Generic.SortedList<Guid, T>();
			
			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			req.ReturnDynamicEntities = true;
			req.Query = q;
			
			
			
			try
			{
				RetrieveMultipleResponse resp;
				// When isAdmin is false, the request goes through the user connection, so results
				// follow that user's access.
				if(!isAdmin)
					resp = (RetrieveMultipleResponse)wrapper4.userExecuteRaw(req);
				else
					resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;
				// These ref values are updated only when the request succeeds. After an exception
				// they keep what the caller passed in.
				pagingCookie = entityCollection.PagingCookie;
				moreRecords = entityCollection.MoreRecords;
					
				for (int i = 0; i < entityCollection.BusinessEntities.Length; ++i) 
				{
					
					DynamicEntity entity = (DynamicEntity)entityCollection.BusinessEntities[i];
					
					T dynEntity = new T();
					dynEntity.InitTemplate(fn, new InternalDynamicEntity(entity), null,partialColumns);
					
					Guid key = dynEntity.PrimaryKeyGuidValue;
					if(hasPartialColumns) dynEntity.ResetCache(true);
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QueryAsSortedList<T> adding: {0}", key), CRMTraceSwitch.Sw.Info);
					}
					// Keys are record ids, so a duplicate can only come from the same record
					// appearing twice in the page; the first copy is kept.
					if (!ret.ContainsKey(key)) 
					{
						ret.Add(key, dynEntity);
					}
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				string msg = String.Format("[E]CRMUtil4 QueryAsSortedList<T> sex : {0}-{1}",sex,sex.Detail.InnerText);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			
			}
			catch(Exception ex)
			{
				string msg = String.Format("[E]CRMUtil4 QueryAsSortedList<T> ex : {0}",ex);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QueryAsSortedList<T> END count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}
		/// <summary>
		/// Lists enabled system users as CrmListItem name/id pairs, read straight from the raw
		/// properties without building wrappers. firstOwner receives the first row's id, or stays
		/// Guid.Empty.
		/// </summary>
		public System.Collections.ArrayList PotentialOwnersRaw(ref Guid firstOwner, bool onlyFirst)
		{
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine("[V]CRMUtil4 PotentialOwnersRaw BEG.", CRMTraceSwitch.Sw.Info);
			}
			ColumnSet attr = new ColumnSet();
			attr.Attributes = new string[]{"fullname","systemuserid"};
			
			
			ConditionExpression c2 = new ConditionExpression();
			c2.AttributeName = "isdisabled";
			c2.Operator =  ConditionOperator.NotEqual;
			// The disabled flag is compared against the string "True", so only users not marked
			// disabled are returned.
			c2.Values = new string[]{"True"};
			 
			FilterExpression f1 = new FilterExpression();
			f1.FilterOperator = LogicalOperator.And;
			f1.Conditions = new ConditionExpression[]{c2};
			
			QueryExpression q = new QueryExpression();
			q.EntityName = "systemuser";
			q.ColumnSet = attr;
			q.Criteria = f1;
			// As in PotentialEntities, onlyFirst limits the result to a single row.
			if(onlyFirst)
			{
				q.PageInfo=new PagingInfo();
				q.PageInfo.Count=1;
				q.PageInfo.PageNumber=1;
			}
			
			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			req.ReturnDynamicEntities = true;
			req.Query = q;
			
			// create output list
			System.Collections.ArrayList ret = new System.Collections.ArrayList();
			firstOwner=Guid.Empty;
			try
			{
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;

				for (int i = 0; i < entityCollection.BusinessEntities.Length; ++i) 
				{
					
					DynamicEntity entity = (DynamicEntity)entityCollection.BusinessEntities[i];
					string name = string.Empty;
					Guid id = Guid.Empty;
					// Scans the row's properties for the two requested fields and stops once both
					// are found. For example, with fullname first and systemuserid second, the
					// loop ends at systemuserid. A row missing either field leaves that value
					// empty and is still added.
					for(int fieldIndex=0;fieldIndex<entity.Properties.Length;fieldIndex++)
					{
						Property property = entity.Properties[fieldIndex];
						if(property.Name=="fullname")
						{
							name=((StringProperty)property).Value;
							if(id!=Guid.Empty) break;
								
						}	
						else if(property.Name=="systemuserid")
						{
							// A KeyProperty's Value is a Key object whose own Value is the Guid.
							id=((KeyProperty)property).Value.Value;
							if(name!=string.Empty) break;
						}
						
					}
					
					// The first row sets firstOwner. If that row had no systemuserid property,
					// firstOwner stays Guid.Empty.
					if (i == 0)
					{
						firstOwner=id;
					}
					
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 PotentialOwnersRaw  adding: {0}", name), CRMTraceSwitch.Sw.Info);
					}
					CrmListItem item = new CrmListItem(name, id);
					ret.Add(item );
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				string s = String.Format("[E]CRMUtil4 PotentialOwnersRaw sex : {0}-{1}" , sex , sex.Detail.InnerText);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( s, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			catch(Exception ex)
			{
				string s = String.Format("[E]CRMUtil4 PotentialOwnersRaw ex : {0}",ex);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( s, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 PotentialOwnersRaw END count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}
		 
		/// <summary>
		/// Finds enabled system users whose full name matches a Like pattern and returns them as
		/// name/id items. A max above zero limits the result to the first max rows; zero or less
		/// sends no paging, leaving the row count to the server.
		/// </summary>
		public override System.Collections.Generic.List<CrmListItem> QuerySystemUsers(string likefullname, int max)
		{
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QuerySystemUsersRaw BEG likefullname: {0}.", likefullname), CRMTraceSwitch.Sw.Info);
			}
			ColumnSet attr = new ColumnSet();
			attr.Attributes = new string[]{"fullname","systemuserid"};
			
			
			ConditionExpression c1 = new ConditionExpression();
			c1.AttributeName = "isdisabled";
			c1.Operator =  ConditionOperator.NotEqual;
			c1.Values = new string[]{"True"};
			
			ConditionExpression c2 = new ConditionExpression();
			c2.AttributeName = "fullname";
			c2.Operator = ConditionOperator.Like;
			// The pattern is passed as given, so the caller supplies the wildcards. For example,
			// "Jo%" matches full names beginning with "Jo".
			c2.Values = new string[]{likefullname};
			 
			FilterExpression f1 = new FilterExpression();
			f1.FilterOperator = LogicalOperator.And;
			f1.Conditions = new ConditionExpression[]{c1,c2};
			
			QueryExpression q = new QueryExpression();
			q.EntityName = "systemuser";
			q.ColumnSet = attr;
			q.Criteria = f1;
			// Page 1 with Count = max means, for example, that max 10 returns at most the first 10
			// matching users.
			if(max>0)
			{
				q.PageInfo=new PagingInfo();
				q.PageInfo.Count=max;
				q.PageInfo.PageNumber=1;
			}
			
			RetrieveMultipleRequest req = new RetrieveMultipleRequest();
			req.ReturnDynamicEntities = true;
			req.Query = q;
			
			// create output list
			System.Collections.Generic.List<CrmListItem> ret = new System.Collections.Generic.List<CrmListItem>();
			try
			{
				RetrieveMultipleResponse resp = (RetrieveMultipleResponse)wrapper4.adminExecuteRaw(req);
				
				BusinessEntityCollection entityCollection =resp.BusinessEntityCollection;
			    
				for (int i = 0; i < entityCollection.BusinessEntities.Length; ++i) 
				{
					
					DynamicEntity entity = (DynamicEntity)entityCollection.BusinessEntities[i];
					string name = string.Empty;
					Guid id = Guid.Empty;
					// Uses the same early-exit scan as PotentialOwnersRaw to pull the name and id
					// from each row.
					for(int fieldIndex=0;fieldIndex<entity.Properties.Length;fieldIndex++)
					{
						Property property = entity.Properties[fieldIndex];
						if(property.Name=="fullname")
						{
							name=((StringProperty)property).Value;
							if(id!=Guid.Empty) break;
								
						}	
						else if(property.Name=="systemuserid")
						{
							id=((KeyProperty)property).Value.Value;
							if(name!=string.Empty) break;
						}
						
					}
					
					
					if( CRMTraceSwitch.Sw.TraceVerbose )
					{
						System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QuerySystemUsers  adding: {0}", name), CRMTraceSwitch.Sw.Info);
					}
					CrmListItem item = new CrmListItem(name, id);
					ret.Add(item );
				}
			} 
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				string s = String.Format("[E]CRMUtil4 QuerySystemUsers sex : {0}-{1}" , sex , sex.Detail.InnerText);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( s, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			catch(Exception ex)
			{
				string s = String.Format("[E]CRMUtil4 QuerySystemUsers ex : {0}",ex);
				if( CRMTraceSwitch.Sw.TraceError )
				{
					System.Diagnostics.Trace.WriteLine( s, CRMTraceSwitch.Sw.Info);
				}
				throw;
			}
			if( CRMTraceSwitch.Sw.TraceVerbose )
			{
				System.Diagnostics.Trace.WriteLine( String.Format( System.Globalization.CultureInfo.InvariantCulture, "[V]CRMUtil4 QuerySystemUsers END count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}
		 
	}
}
