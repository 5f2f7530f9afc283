/*
 * Looks up CRM 4 records by exact field matches and can create a missing record through a delegate
 * the caller supplies. Each method builds a QueryExpression of equality conditions and sends it as
 * a RetrieveMultipleRequest through wrapper4.adminExecuteRaw. It then wraps the first returned
 * DynamicEntity in a wrapper type; the generic variant can also collect every match. The ref flag
 * created reports whether the delegate produced a record. SoapExceptions thrown by the delegate
 * are logged and turn into a null result, while failures of the query itself are logged and
 * rethrown.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM4Server;
using System.EnterpriseServices;
using System.Collections.Generic;


namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Summary description for CRMUtil4.
	/// </summary> 
	public partial class CRMUtil4 : CRMUtil
	{
		/// <summary>
		/// Matches leads on the exact first and last name and returns null without querying when
		/// both names are null or empty. If only one name is given, the other condition still
		/// compares against that empty or null value.
		/// </summary>
		public override ADNDynLead FindLeadByName(ADNDynLead wdyn2, bool CreateIfNotFound, ref bool created, DynEntityCopyDelegate fn)
		{
			// Reset first, so the early return and every rethrow path leave created false; only a
			// non-null result from the delegate sets it.
			created=false;
			if(string.IsNullOrEmpty(wdyn2.firstname) && string.IsNullOrEmpty(wdyn2.lastname))return null;

			ADNDynLead wdyn=null;

			// Create the column set object
			ColumnSet cs = new ColumnSet();
			// Only these four attributes are fetched, so a lead found here carries just these
			// fields and not the full record.
			cs.Attributes = new string[4]{"fullname","firstname","lastname","leadid"};

			// Create a condition
			ConditionExpression lastConditionQuote  = new ConditionExpression();
			lastConditionQuote.Operator = ConditionOperator.Equal;
			lastConditionQuote.AttributeName = "lastname";
			lastConditionQuote.Values = new object[1] {wdyn2.lastname};

			// Create a condition
			ConditionExpression firstConditionQuote  = new ConditionExpression();
			firstConditionQuote.Operator = ConditionOperator.Equal;
			firstConditionQuote.AttributeName = "firstname";
			firstConditionQuote.Values = new object[1]{wdyn2.firstname};

			// Create the filter object and set its properties
			FilterExpression filterQuote  = new FilterExpression();
			// With And, both conditions must hold: for firstname "Ann" and lastname "Lee", only
			// leads with exactly that pair match.
			filterQuote.FilterOperator = LogicalOperator.And;
			filterQuote.Conditions = new ConditionExpression[2]{lastConditionQuote,firstConditionQuote};
		
			QueryExpression q = new QueryExpression();
			q.EntityName="lead"; 
			q.ColumnSet=cs; 
			q.Criteria=filterQuote;
			
			RetrieveMultipleRequest reqMultiple= new RetrieveMultipleRequest();
			// Dynamic entities are requested so that the later cast of each returned business
			// entity to DynamicEntity succeeds.
			reqMultiple.ReturnDynamicEntities=true;
			reqMultiple.Query=q;

			try
			{
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindLeadByName firstname: {0},lastname: {1}",wdyn2.firstname, wdyn2.lastname),CRMTraceSwitch.Sw.Info);

				RetrieveMultipleResponse resp=(RetrieveMultipleResponse)wrapper4.adminExecuteRaw(reqMultiple);
				BusinessEntityCollection bu =resp.BusinessEntityCollection; 
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindLeadByName bu.BusinessEntities.Length: {0}",bu.BusinessEntities.Length),CRMTraceSwitch.Sw.Info);

				// No ordering is set on the query, so when several leads share the name, whichever
				// the server returns first is used and the rest are ignored.
				if(bu.BusinessEntities.Length>0)
				{
					DynamicEntity entity=(DynamicEntity)bu.BusinessEntities[0];  
					wdyn=new ADNDynLead(wrapper4,new InternalDynamicEntity(entity));
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                    "[V]CRMUtil4 FindLeadByName existing lead found fullname: {0}, leadId: {1}",wdyn.fullname,wdyn.leadid),
						CRMTraceSwitch.Sw.Info);
				}
				else if(CreateIfNotFound)
				{
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindLeadByName not found creating firstname: {0},lastname: {1}.",wdyn2.firstname, wdyn2.lastname),CRMTraceSwitch.Sw.Info);
					try
					{
						// The delegate performs the creation. Its result is cast to ADNDynLead, so
						// any other DynEntity type raises InvalidCastException, which the outer
						// handlers log and rethrow.
						wdyn = (ADNDynLead)fn(wdyn2);
					}
					catch (System.Web.Services.Protocols.SoapException sex)
					{
						if(CRMTraceSwitch.Sw.TraceError)
							Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindLeadByName Create delegate failed ex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
						// A SOAP fault during creation is not propagated: the method returns null
						// and created stays false.
						wdyn=null;
					}
					created=wdyn!=null;
				}
			}
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindLeadByName  sex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
				// A bare throw keeps the original stack trace; the log entry is the only side
				// effect of this handler.
				throw;
			}
			catch(CRMWrapperException wx)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindLeadByName  wx: {0}",wx),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(System.Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindLeadByName  ex: {0}",ex),CRMTraceSwitch.Sw.Info);
				throw;
			}
			return wdyn;
		}
		/// <summary>
		/// Generic lookup by the entity's primary field. The entity name comes from SchemaName, the
		/// attribute from PrimaryFieldName and the value from PrimaryFieldStringValue, and all
		/// columns are returned.
		/// </summary>
		public override DynEntity FindOrReplicateEntity(DynEntity wdyn2, bool CreateIfNotFound, ref bool created, DynEntityCopyDelegate fn)
		{
			created=false;
			string nameString=wdyn2.PrimaryFieldStringValue; 
			// Create the column set object
			AllColumns cs = new AllColumns();

			// Create a condition
			ConditionExpression nameCondition  = new ConditionExpression();
			nameCondition.Operator = ConditionOperator.Equal;
			nameCondition.AttributeName = wdyn2.PrimaryFieldName;
			nameCondition.Values = new object[1] {nameString};

			// Create the filter object and set its properties
			FilterExpression filterName = new FilterExpression();
			// A single condition, so the filter's logical operator has no effect and is left at
			// its default.
			filterName.Conditions = new ConditionExpression[1]{nameCondition};
		
			QueryExpression q = new QueryExpression();
			q.EntityName=wdyn2.SchemaName; 
			q.ColumnSet=cs; 
			q.Criteria=filterName;
			
			RetrieveMultipleRequest reqMultiple= new RetrieveMultipleRequest();
			reqMultiple.ReturnDynamicEntities=true;
			reqMultiple.Query=q;
			DynEntity result=null;
			try
			{
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity PrimaryFieldName : {0}, value: {1}",wdyn2.PrimaryFieldName,nameString),CRMTraceSwitch.Sw.Info);

				RetrieveMultipleResponse resp=(RetrieveMultipleResponse)wrapper4.adminExecuteRaw(reqMultiple);
				BusinessEntityCollection bu =resp.BusinessEntityCollection; 
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity found: {0}",bu.BusinessEntities.Length>0),CRMTraceSwitch.Sw.Info);

				if(bu.BusinessEntities.Length>0)
				{
					DynamicEntity entity=(DynamicEntity)bu.BusinessEntities[0];  
					// The wrapper is built from the first match only. Its EntityID is then filled
					// from the key property named by PrimaryKeyName, so callers get the id of the
					// existing record.
					result=DynEntity.CreateFromDynamicEntity(wrapper4,new InternalDynamicEntity(entity),null);
					result.EntityID=result.KeyPropertyValue(result.PrimaryKeyName);
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity existing entity found PrimaryFieldName: {0}, Id: {1}",nameString,result.EntityID),CRMTraceSwitch.Sw.Info);
				}
				else if(CreateIfNotFound)
				{
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity not found creating : {0}",nameString),CRMTraceSwitch.Sw.Info);
					try
					{
						// The delegate's DynEntity is returned as is, with no cast, so any wrapper
						// type the delegate produces is accepted.
						result = fn(wdyn2);
					}
					catch (System.Web.Services.Protocols.SoapException sex)
					{
						if(CRMTraceSwitch.Sw.TraceError)
							Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity Create delegate failed ex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
						result=null;
					}
					// created is true only when the delegate returned a non-null entity.
					created=result!=null;
				}
			}
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity  sex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(CRMWrapperException wx)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity  wx: {0}",wx),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(System.Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity ex: {0}",ex),CRMTraceSwitch.Sw.Info);
				throw;
			}
			return result;
		}


		/// <summary>
		/// Typed variant that also reports how many records matched through count and can collect
		/// matches into Results. It builds each match as a new T initialised through fnr rather
		/// than wrapped directly around wrapper4.
		/// </summary>
		public override T FindOrReplicateEntity<T>(T wdyn2, bool CreateIfNotFound, ref bool created, DynEntityCopyDelegate fn,ResetWrapperHandler fnr, ref int count,bool onlyOne, List<DynEntity> Results)
		{
			created=false;
			string nameString=wdyn2.PrimaryFieldStringValue; 
			// Create the column set object
			AllColumns cs = new AllColumns();

			// Create a condition
			ConditionExpression nameCondition  = new ConditionExpression();
			nameCondition.Operator = ConditionOperator.Equal;
			nameCondition.AttributeName = wdyn2.PrimaryFieldName;
			nameCondition.Values = new object[1] {nameString};

			// Create the filter object and set its properties
			FilterExpression filterName = new FilterExpression();
			filterName.Conditions = new ConditionExpression[1]{nameCondition};

			QueryExpression q = new QueryExpression();
			q.EntityName=wdyn2.SchemaName; 
			q.ColumnSet=cs; 
			q.Criteria=filterName;
			
			RetrieveMultipleRequest reqMultiple= new RetrieveMultipleRequest();
			reqMultiple.ReturnDynamicEntities=true;
			reqMultiple.Query=q;
			// Stays default(T) when nothing matches and nothing is created, or when onlyOne
			// rejects a multi-record match.
			T result=default(T);
			try
			{
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity<T> PrimaryFieldName : {0}, value: {1}",wdyn2.PrimaryFieldName,nameString),CRMTraceSwitch.Sw.Info);

				RetrieveMultipleResponse resp=(RetrieveMultipleResponse)wrapper4.adminExecuteRaw(reqMultiple);
				BusinessEntityCollection bu =resp.BusinessEntityCollection; 
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity<T> found: {0}",bu.BusinessEntities.Length>0),CRMTraceSwitch.Sw.Info);

				// count is the number of matches returned by the query. When nothing matches it is
				// 0, even if the delegate then creates a record.
				count=bu.BusinessEntities.Length;
				if(bu.BusinessEntities.Length>0)
				{
					for (int i=0;i<count;++i)
					{
						DynamicEntity entity=(DynamicEntity)bu.BusinessEntities[i];  
						T item=new T();
						// Each item is initialised from the returned DynamicEntity using the reset
						// handler fnr. Its EntityID is then taken from the primary key Guid value.
						item.InitTemplate(fnr,new InternalDynamicEntity(entity),null,null);
						item.EntityID=item.PrimaryKeyGuidValue;
						item.ResetCache(true);
						// use only the first, if one required
						if(i==0)
						{
							// The first item becomes the result unless onlyOne is set and the
							// match is ambiguous. With count 3 and onlyOne true, result stays
							// default while count reports 3, so the caller can tell "several" from
							// "none".
							if(!onlyOne || count==1)
							{
								result=item;
								if(CRMTraceSwitch.Sw.TraceVerbose)
									Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity<T> existing entity found PrimaryFieldName: {0}, Id: {1}",nameString,result.EntityID),CRMTraceSwitch.Sw.Info);
							}
						}
						// Without a Results list the loop stops after building the first item, so
						// only one T is constructed. With a list, every matched item is added,
						// including the first.
						if(Results == null)
							break;
						Results.Add(item);
					}
				}
				else if(CreateIfNotFound)
				{
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity<T> not found creating : {0}",nameString),CRMTraceSwitch.Sw.Info);
					try
					{
						// The delegate's return value is cast to T, so a different wrapper type
						// throws InvalidCastException and reaches the outer handlers.
						result = (T)fn(wdyn2);
					}
					catch (System.Web.Services.Protocols.SoapException sex)
					{
						if(CRMTraceSwitch.Sw.TraceError)
							Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity<T> Create delegate failed ex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
						result=default(T);
					}
					// For reference-type T this is a null check. It stays false after a SOAP fault
					// because result was reset to default.
					created=result!=null;
				}
			}
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity<T> sex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(CRMWrapperException wx)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity<T> wx: {0}",wx),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(System.Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindOrReplicateEntity<T> ex: {0}",ex),CRMTraceSwitch.Sw.Info);
				throw;
			}
			// The closing trace reports whether a result was chosen and the raw match count. Both
			// can differ, for example result absent with count 2 under onlyOne.
			if(CRMTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindOrReplicateEntity<T> END found: {0}, count : {1}",result!=null,count),CRMTraceSwitch.Sw.Info);
			return result;
		}

		/// <summary>
		/// Finds an existing discount line by exact quantity range, type flag and value, limited to
		/// a discount type with the given name. It has no creation path and returns null when
		/// nothing matches.
		/// </summary>
		public override ADNDynDiscount FindDiscount(bool isAmountType,decimal lowQuantity,decimal highQuantity,decimal percentage,decimal amount, string discountTypeName)
		{
			ADNDynDiscount ret=null;
			// Create the column set object
			AllColumns cs = new AllColumns();
			// Create a condition
			ConditionExpression leQuantityCondition  = new ConditionExpression();
			leQuantityCondition.Operator = ConditionOperator.Equal;
			leQuantityCondition.AttributeName = "lowquantity";
			leQuantityCondition.Values = new object[1] {lowQuantity};

			ConditionExpression heQuantityCondition  = new ConditionExpression();
			heQuantityCondition.Operator = ConditionOperator.Equal;
			heQuantityCondition.AttributeName = "highquantity";
			heQuantityCondition.Values = new object[1] {highQuantity};

			ConditionExpression istypeCondition  = new ConditionExpression();
			istypeCondition.Operator = ConditionOperator.Equal;
			istypeCondition.AttributeName = "isamounttype";
			// The boolean is sent as its string form, "True" or "False", unlike the other
			// conditions, which pass raw values.
			istypeCondition.Values = new string[1] {isAmountType.ToString()};

			ConditionExpression amountCondition  = new ConditionExpression();
			amountCondition.Operator = ConditionOperator.Equal;
			// Only one value is compared, and isAmountType picks it. With isAmountType true and
			// amount 5, the query requires amount equal to 5 and ignores percentage entirely.
			if(isAmountType)
			{
			amountCondition.AttributeName = "amount";
			amountCondition.Values = new object[1] {amount};
			}
			else
			{
				amountCondition.AttributeName = "percentage";
				amountCondition.Values = new object[1] {percentage};
			}
			// The link joins discount to discounttype on discounttypeid. Its criteria keep only
			// discounts whose discount type has a name equal to discountTypeName.
			LinkEntity link = new LinkEntity();
			link.LinkFromEntityName="discount";
			link.LinkFromAttributeName="discounttypeid";
			link.LinkToEntityName="discounttype";
			link.LinkToAttributeName="discounttypeid";
			ConditionExpression namedDCondition  = new ConditionExpression();
			namedDCondition.AttributeName="name";
			namedDCondition.Operator=ConditionOperator.Equal;
			namedDCondition.Values=new string[1]{discountTypeName};

			link.LinkCriteria=new FilterExpression();
			link.LinkCriteria.Conditions= new ConditionExpression[1] {namedDCondition};

			// Create the filter object and set its properties
			FilterExpression filterName = new FilterExpression();
			// All four conditions must hold together, alongside the link criteria.
			filterName.Conditions = new ConditionExpression[4]{leQuantityCondition,heQuantityCondition,istypeCondition,amountCondition};
			filterName.FilterOperator = LogicalOperator.And;

			QueryExpression q = new QueryExpression();
			q.EntityName="discount"; 
			q.ColumnSet=cs; 
			q.Criteria=filterName;
			q.LinkEntities= new LinkEntity[1]{link};

			RetrieveMultipleRequest reqMultiple= new RetrieveMultipleRequest();
			reqMultiple.ReturnDynamicEntities=true;
			reqMultiple.Query=q;

			try
			{
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindDiscount BEG discountTypeName: {0}, isAmountType: {1}, lowQuantity: {2}, highQuantity: {3}, amount: {4}, percentage: {5}",discountTypeName,isAmountType,lowQuantity,highQuantity,amount,percentage),CRMTraceSwitch.Sw.Info);

				RetrieveMultipleResponse resp=(RetrieveMultipleResponse)wrapper4.adminExecuteRaw(reqMultiple);
				BusinessEntityCollection bu =resp.BusinessEntityCollection; 
				if(CRMTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindDiscount found: {0}",bu.BusinessEntities.Length>0),CRMTraceSwitch.Sw.Info);

				// If several discounts satisfy every condition, the first returned is used.
				if(bu.BusinessEntities.Length>0)
				{
					DynamicEntity entity=(DynamicEntity)bu.BusinessEntities[0];  
					ret=new ADNDynDiscount(wrapper4,new InternalDynamicEntity(entity),null,null);
					// EntityID is read from the discountid key property of the matched record.
					ret.EntityID=ret.KeyPropertyValue("discountid");
					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]CRMUtil4 FindDiscount existing discount found Id: {0}.",ret.EntityID),CRMTraceSwitch.Sw.Info);
				}
			}
			catch(System.Web.Services.Protocols.SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindDiscount sex: {0}-{1}",sex,sex.Detail.InnerText),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(CRMWrapperException wx)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindDiscount wx: {0}",wx),CRMTraceSwitch.Sw.Info);
				throw;
			}
			catch(System.Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]CRMUtil4 FindDiscount ex: {0}",ex),CRMTraceSwitch.Sw.Info);
				throw;
			}
			return ret;
		}

	}
}
