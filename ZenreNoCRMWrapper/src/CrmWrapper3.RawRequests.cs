/*
 * Wraps calls to the CRM 3.0 web service proxies in CrmWrapper3 (raw execute, create, retrieve,
 * retrieve-multiple, update, delete, rollup and metadata reads) and also builds request and target
 * objects for the base class. Each call goes to one of the proxy fields userService3,
 * adminService3 or adminAdminService3, or to userMetaService3 or adminMetaService3 for metadata.
 * The proxy is chosen either by a bool argument or by the method itself, and these fields are the
 * only state the methods share. Failures are traced through CRMTraceSwitch, and most
 * SoapExceptions are rethrown as CRMWrapperException. Some methods rethrow fault code "0x80040217"
 * as CRMNotFoundException instead. Two helpers look up a system user by domain name, one with a
 * hand-built query and one through Util.
 */
using System;
using System.Web.Services;
using System.Diagnostics;
using System.Collections.Generic;

using System.Globalization;

using System.Net;
using System.Linq;

using System.Web.Services.Protocols;





namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper3 : CRMWrapperBase
    {
		#region public CRM3Server.RollupResponse RollupRaw(string entityNm, Guid Id, CRM3Server.QueryBase quer, bool isDynamic)
		/// <summary>
		/// Performs rollup operations that aggregate values from a hierarchy of records. CRM 3.0 version.
		/// To aggregate values from only the parent-child relationships, use the rollup types "None" or "Related" in the RollupType property.
		/// To aggregate values that span organizational boundaries and types, use the default value for the rollup type, "Related".
		/// Parameters: entityName, Guid of account, query, isDynamic or not.       
		/// </summary>
		public CRM3Server.RollupResponse RollupRaw(string entityNm, Guid Id, ZenreNo.CRMWrapper.CRM3Server.QueryBase quer, bool isDynamic, bool admin)
		{
			// The message is only formatted when verbose tracing is on, so a disabled switch costs
			// just the flag check.
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 RollupRaw BEG entity: {0}, Id: {1}, isDynamic: {2}", entityNm, Id, isDynamic), CRMTraceSwitch.Sw.Info);

			// res stays null only until ExecuteRaw returns; every exception path below throws, so
			// null is never returned through a caught error.
			CRM3Server.RollupResponse res = null;
			try
			{
				CRM3Server.RollupRequest r = new CRM3Server.RollupRequest();
				r.ReturnDynamicEntities = isDynamic;
				// The rollup type is fixed to Related on every call; the caller cannot choose
				// another type.
				r.RollupType = CRM3Server.RollupType.Related;

				// The target names the root record by entity name and id, and carries the caller's
				// query along with it.
				CRM3Server.TargetRollupDynamic t = new CRM3Server.TargetRollupDynamic();
				t.EntityName = entityNm;
				t.EntityId = Id;
				t.Query = quer;
				r.Target = t;
	            
				// col is only read for the trace count below; the response itself is what the
				// method returns.
				CRM3Server.BusinessEntityCollection col;
				// admin picks the proxy: false sends the request as the user, true sends it
				// through adminService3.
				if(!admin)
				{

					res = (CRM3Server.RollupResponse)userService3.ExecuteRaw(r);
				}
				else
				{
					res = (CRM3Server.RollupResponse)adminService3.ExecuteRaw(r);
				}
                // The cast to RollupResponse throws if the proxy returns another response type,
                // and that exception reaches the general catch below.
                col = res.BusinessEntityCollection;
                // The count is the upper bound plus one. For example, three entities give an upper
                // bound of 2 and a count of 3. A null collection or a null entity array is logged
                // as 0.
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 RollupRaw END count: {0}", (col != null && col.BusinessEntities != null) ? col.BusinessEntities.GetUpperBound(0) + 1 : 0), CRMTraceSwitch.Sw.Info);
			}
			catch(SoapException sex)
			{
				// The message joins the full exception text with the fault detail's inner text.
				String msg = String.Format("[E]CRMWrapper3 RollupRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                // The error code read from the fault decides both the message and the exception
                // type thrown below.
                String errcode = CRMUtil.GetErrorCode(sex);
                // Only this one code gets the shorter "Object not found" message; every other code
                // keeps the detailed text.
                if (errcode == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase RollupRaw Object not found exception.";
                }
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                    
                // The code is tested a second time because the trace must run first, whichever
                // exception type is thrown.
                if (errcode == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                else
                {
                    throw new CRMWrapperException(msg, sex);
                }
			}
			catch(Exception ex)
			{
                // An exception thrown inside the SoapException clause is not caught by this
                // sibling clause, so only non-SOAP failures reach here. These include transport
                // errors and the cast above.
                if (CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 RollupRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// A bare throw rethrows the original exception with its stack trace intact.
				throw ;
			}
			return res;
		}
		#endregion

		#region public CRM3Server.Response userExecuteRaw(CRM3Server.Request r)
		/// <summary>
		/// Execute a raw request.
		/// </summary>
		public CRM3Server.Response userExecuteRaw(CRM3Server.Request r)
		{
			// Sends any request through the user proxy. SOAP faults are mapped to
			// CRMNotFoundException or CRMWrapperException in the same way as RollupRaw, and there
			// is no verbose trace on entry.
			CRM3Server.Response res = null;
			try
			{
				res = userService3.ExecuteRaw(r);
			}
            catch (SoapException sex)
			{
                // The detail text is read from the fault, just as RollupRaw does.
                String msg = String.Format("[E]CRMWrapper3 userExecuteRaw ex: {0}-{1}", sex, sex.Detail.InnerText);
                String errcode = CRMUtil.GetErrorCode(sex);
                if (errcode == "0x80040217")
                {
                    msg = "[E]CRMWrapper3 userExecuteRaw Object not found exception.";
                }
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                
                if (errcode == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                else
                {
                    throw new CRMWrapperException(msg, sex);
                }
			}
			catch(Exception ex)
			{
				// The message is built even when error tracing is off, and the exception is then
				// rethrown unchanged.
				String msg = String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 userExecuteRaw ex: {0}", ex);
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw;
			}
			return res;
		}
		#endregion

		#region ZenreNo.CRMWrapper.CRM3Server.Response userUpdateRaw(ZenreNo.CRMWrapper.CRM3Server.UpdateRequest r)
		/// <summary>
		/// Sends an update request through the user proxy. Every SOAP fault, not-found included,
		/// becomes a CRMWrapperException whose message is "userUpdate soap: " followed by the fault
		/// detail text.
		/// </summary>
		public ZenreNo.CRMWrapper.CRM3Server.Response userUpdateRaw(ZenreNo.CRMWrapper.CRM3Server.UpdateRequest r)
		{
			CRM3Server.Response res = null;
			try
			{
				res = userService3.ExecuteRaw(r);

			}
			catch(SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 userUpdate ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("userUpdate soap: " + sex.Detail.InnerText, sex);
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 userUpdate ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// Non-SOAP exceptions leave unwrapped.
				throw;
			}
			return res;
		}
		#endregion

		#region ZenreNo.CRMWrapper.CRM3Server.Response CreateRaw(ZenreNo.CRMWrapper.CRM3Server.Request r)
		/// <summary>
		/// isAdmin picks adminService3 or userService3. SOAP faults are wrapped with their detail
		/// text, and other exceptions are rethrown as they are.
		/// </summary>
		public ZenreNo.CRMWrapper.CRM3Server.Response CreateRaw(ZenreNo.CRMWrapper.CRM3Server.Request create, bool isAdmin)
		{
			CRM3Server.Response res = null;
			try
			{
				if(isAdmin)
				{
					res = adminService3.ExecuteRaw(create);
				}
				else
				{
					res = userService3.ExecuteRaw(create);
				}
			}
			catch(SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Create isAdmin: {0}, ex: {1}-{2}", isAdmin, sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				// The message says "userCreate" even when the admin proxy made the call; only the
				// trace line records isAdmin.
				throw new CRMWrapperException("userCreate soap: " + sex.Detail.InnerText, sex);
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Create isAdmin: {0}, ex: {1}", isAdmin, ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return res;
		}
		#endregion

		#region ZenreNo.CRMWrapper.CRM3Server.Response userDeleteRaw(ZenreNo.CRMWrapper.CRM3Server.Request r)
		/// <summary>
		/// Sends a delete request as the user. Unlike the update and create wrappers, every failure
		/// here, SOAP or not, reaches the caller as a CRMWrapperException.
		/// </summary>
		public ZenreNo.CRMWrapper.CRM3Server.Response userDeleteRaw(ZenreNo.CRMWrapper.CRM3Server.Request delete)
		{
			CRM3Server.Response res = null;
			try
			{
				res = userService3.ExecuteRaw(delete);
			}
			catch(SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 userDelete ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				// This message holds no fault detail; the detail is only in the trace line and the
				// inner exception.
				throw new CRMWrapperException("userDelete sex", sex);
			}
			catch(CRMWrapperException)
			{
				throw;
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 userDelete ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// Any other exception, including a WebException, is wrapped with a fixed message
				// and kept as the inner exception.
				throw new CRMWrapperException("userDelete ex", ex);			
			}
			return res;
		}
		#endregion

		#region public CRM3Server.Response adminExecuteRaw(CRM3Server.Request r)
		/// <summary>
		/// Execute more request as admin.
		/// Throws WebException (incl. 401 unauthorized when no network).
		/// Throws Exception if something goes wrong.
		/// </summary>
		public CRM3Server.Response adminExecuteRaw(CRM3Server.Request r)
		{
			// The same fault mapping as userExecuteRaw, but through adminService3. Any non-SOAP
			// exception, a WebException included, reaches the caller wrapped in
			// CRMWrapperException, not as its own type.
			CRM3Server.Response res = null;
			try
			{
				// Call "Execute" Web services method, retrieving raw XML content
				res = adminService3.ExecuteRaw(r);
			}
			catch(SoapException sex)
			{
				String msg = String.Format("[E]CRMWrapper3 AdminExecuteRaw ex: {0}-{1}", sex, sex.Detail.InnerText);
				String errcode = CRMUtil.GetErrorCode(sex);
				if(errcode=="0x80040217")
				{
					msg = "[E]CRMWrapper3 AdminExecute Object not found exception.";
				}

				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				if(errcode=="0x80040217")
				{
					throw new CRMNotFoundException(msg, sex);
				}
				else
				{
					throw new CRMWrapperException(msg, sex);
				}
			}
			catch(CRMWrapperException)
			{
				// This lets a CRMWrapperException from the proxy through without a second wrapper.
				throw;
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 AdminExecuteRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("adminExecute ex", ex);
			}
			return res;
		}
		#endregion

		#region public CRM3Server.Response adminAdminExecuteRaw(CRM3Server.Request r)
		/// <summary>
		/// Execute more request as admin.
		/// Throws WebException (incl. 401 unauthorized when no network).
		/// Throws Exception if something goes wrong.
		/// </summary>
		public CRM3Server.Response adminAdminExecuteRaw(CRM3Server.Request r)
		{
			// The request is logged through its ToString.
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 adminAdminExecute BEG Request: {0}", r), CRMTraceSwitch.Sw.Info);

			CRM3Server.Response res = null;
			try
			{
				// Call "Execute" Web services method, retrieving raw XML content
				res = adminAdminService3.ExecuteRaw(r);
			}
			catch(SoapException sex)
			{
				// The message building and the not-found mapping are the same as in
				// adminExecuteRaw, with this method's name in the text.
				String msg = String.Format("[E]CRMWrapper3 adminAdminExecuteRaw ex: {0}-{1}", sex, sex.Detail.InnerText);
				String errcode = CRMUtil.GetErrorCode(sex);
                if (errcode == "0x80040217")
                {
                    msg = "[E]CRMWrapper3 adminAdminExecuteRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                if (errcode == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                else
                {
                    throw new CRMWrapperException(msg, sex);
                }
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 adminAdminExecute ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// Every non-SOAP exception is wrapped, so callers only see wrapper exception types
				// from this method.
				throw new CRMWrapperException("adminAdminExecute ex", ex);
			}
			return res;
		}
		#endregion


		#region CRM3 Service Metadata methods
		#region #1 void Update(CRM3Server.BusinessEntity be, bool admin)
		/// <summary>
		/// Updates the entity.
		/// Throws WebException (incl. 401 unauthorized when no network).
		/// Throws Exception if something goes wrong.
		/// </summary>
		public void Update(CRM3Server.BusinessEntity be, bool admin)
		{
			// Update returns nothing. Success means UpdateRaw returned without throwing.
			try
			{
				if(!admin)
                {
                    userService3.UpdateRaw(be);
                }
				else
                {
					adminService3.UpdateRaw(be);
                }
			}
            catch (SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Update ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				// The not-found code is not singled out here; every SOAP fault becomes a
				// CRMWrapperException carrying the detail text.
				throw new CRMWrapperException("Update soap: " + sex.Detail.InnerText, sex);
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Update ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// Non-SOAP failures keep their original type and stack trace.
				throw;
			}
		}
		#endregion

		#region public CRM3Server.BusinessEntity RetrieveRaw(string typename, Guid Id, CRM3Server.ColumnSetBase col, bool admin)
		/// <summary>
		/// Reads one record by type name and id. The column set passes to the proxy unchanged, and
		/// the proxy's result, null included, is returned as it is.
		/// </summary>
		public CRM3Server.BusinessEntity RetrieveRaw(string typename, Guid Id, ZenreNo.CRMWrapper.CRM3Server.ColumnSetBase col, bool admin)
		{
            ZenreNo.CRMWrapper.CRM3Server.BusinessEntity r = null;
			try
			{
				if(!admin)
                {
					r = userService3.RetrieveRaw(typename, Id, col);
                }
				else
                {
					r = adminService3.RetrieveRaw(typename, Id, col);
                }
            }
            catch (SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Retrieve ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				// SOAP faults are wrapped with their detail text; other exceptions are rethrown
				// unchanged.
				throw new CRMWrapperException("Retrieve soap: " + sex.Detail.InnerText, sex);
			}
			catch (Exception ex)
			{
				if (CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Retrieve ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return r;
		}
		#endregion

		#region public CRM3Server.BusinessEntityCollection RetrieveMultipleRaw(CRM3Server.QueryBase quer, bool admin)
		/// <summary>
		/// Runs the query through the chosen proxy and returns the proxy's collection as it is.
		/// </summary>
		public CRM3Server.BusinessEntityCollection RetrieveMultipleRaw(ZenreNo.CRMWrapper.CRM3Server.QueryBase quer, bool admin)
		{
            ZenreNo.CRMWrapper.CRM3Server.BusinessEntityCollection r = null;
			try
			{
				if(!admin)
                {
                    r = userService3.RetrieveMultipleRaw(quer);
                }
				else
                {
					r = adminService3.RetrieveMultipleRaw(quer);
                }
			}
            catch (SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 RetrieveMultiple ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("RetrieveMultiple soap: " + sex.Detail.InnerText, sex);
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 RetrieveMultiple ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return r;
		}
		#endregion

		#region public Guid Create(CRM3Server.BusinessEntity be, bool admin)
		/// <summary>
		/// Creates a new entity. CRM 3.0 version.
		/// Returns the newly created Guid.
		/// </summary>
		public Guid Create(CRM3Server.BusinessEntity be, bool admin)
		{
			// Every path either assigns Id from the proxy or throws, so Guid.Empty comes back only
			// if the proxy itself returns it.
			Guid Id = Guid.Empty;
			try
			{
				// admin false creates as the user, true creates through adminService3.
				if(!admin)
					Id = this.userService3.CreateRaw(be);
				else
					Id = this.adminService3.CreateRaw(be);
			}
			catch(SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Create ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("Create soap: " + sex.Detail.InnerText, sex);
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 Create ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}
			return Id;
		}
		#endregion
		#endregion

		// Metadata
		#region public ZenreNo.CRMWrapper.CRM3Meta.EntityMetadata internalRetrieveEntityMetadataRaw(string entityName, EntityItems f, bool isAdmin)
		public ZenreNo.CRMWrapper.CRM3Meta.EntityMetadata internalRetrieveEntityMetadataRaw(string entityName, CRM3Meta.EntityFlags f, bool isAdmin)
		{
			// The flags limit which parts of the entity's metadata are requested, and they pass to
			// the proxy unchanged.
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 InternalRetrieveEntityMetadataRaw  entityName: {0}, EntityItems: {1}, isAdmin: {2}", entityName, f, isAdmin), CRMTraceSwitch.Sw.Info);

			try
			{
				// The result is returned from inside the try, so a failure in either metadata
				// proxy is still handled by the clauses below.
				if(isAdmin)
				{
					return adminMetaService3.RetrieveEntityMetadataRaw(entityName, f);
				}

                return userMetaService3.RetrieveEntityMetadataRaw(entityName, f);
			}
            catch (SoapException sex)
			{
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 RetrieveEntityMetadata  ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                // The fault detail is traced but not put in the message; it stays reachable
                // through the inner exception.
                throw new CRMWrapperException("RetrieveEntityMetadata Sx", sex);
			}
			catch(CRMWrapperException)
			{
				throw;
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 RetrieveEntityMetadata ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// Any other exception is wrapped, so callers only handle CRMWrapperException.
				throw new CRMWrapperException("RetrieveEntityMetadata ex", ex);
			}
		}
		#endregion

		#region public ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata internalRetrieveAttributeMetadataRaw(string entityName, string attributeName, bool isAdmin)
		/// <summary>
		/// Reads the metadata of one attribute of one entity. It follows the same proxy choice and
		/// error wrapping as the entity metadata method above.
		/// </summary>
		public ZenreNo.CRMWrapper.CRM3Meta.AttributeMetadata internalRetrieveAttributeMetadataRaw(string entityName, string attributeName, bool isAdmin)
		{
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 internalRetrieveAttributeMetadata  entityName: {0}, attributeName: {1}, isAdmin: {2}", entityName, attributeName, isAdmin), CRMTraceSwitch.Sw.Info);

			try
			{
                if (isAdmin)
                {
                    return adminMetaService3.RetrieveAttributeMetadataRaw(entityName, attributeName);
                }

                return userMetaService3.RetrieveAttributeMetadataRaw(entityName, attributeName);
			}
			catch(SoapException sex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 internalRetrieveAttributeMetadata  ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException("internalRetrieveAttributeMetadata Sx", sex);
			}
			catch(CRMWrapperException)
			{
				throw;
			}
			catch(Exception ex)
			{
				if(CRMTraceSwitch.Sw.TraceError) 
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 internalRetrieveAttributeMetadata ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("internalRetrieveAttributeMetadata ex", ex);
			}
		}
		#endregion


		/// <summary>
		/// Builds a CRM 3.0 RetrieveMultipleRequest and hands it back inside the version-neutral
		/// wrapper the base class expects.
		/// </summary>
		public override InternalRetrieveMultipleRequest MakeRetrieveMultipleRequest(InternalQueryExpression query, bool isDynamic)
		{
            // The cast needs query to convert to a CRM 3.0 QueryExpression; if it can't, the
            // method throws before anything is traced.
            ZenreNo.CRMWrapper.CRM3Server.QueryExpression q1 = (ZenreNo.CRMWrapper.CRM3Server.QueryExpression)query;

			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 MakeRetrieveMultipleRequest Query entityName: {0}, cols: {1}, isDynamic: {2}", q1.EntityName, q1.ColumnSet, isDynamic), CRMTraceSwitch.Sw.Info);

            // ReturnDynamicEntities chooses between dynamic entities and typed entities in the
            // response; the query is attached as it is.
            ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleRequest rr = new ZenreNo.CRMWrapper.CRM3Server.RetrieveMultipleRequest
			{
				Query = q1,
				ReturnDynamicEntities = isDynamic
			};
            return new InternalRetrieveMultipleRequest(rr);
		}

		/// <summary>
		/// Unwraps the parent and each child from their Content and casts each one to a CRM 3.0
		/// DynamicEntity. The child array keeps the order and length of childs, so an empty input
		/// gives an empty ChildEntities array.
		/// </summary>
		public override InternalTargetCompoundDynamic MakeTargetCompoundDynamic(InternalDynamicEntity entity, InternalDynamicEntity[] childs)
		{
			ZenreNo.CRMWrapper.CRM3Server.TargetCompoundDynamic dyn = new ZenreNo.CRMWrapper.CRM3Server.TargetCompoundDynamic();
            dyn.Entity = (ZenreNo.CRMWrapper.CRM3Server.DynamicEntity) entity.Content;
            ZenreNo.CRMWrapper.CRM3Server.DynamicEntity[] childDyns = new ZenreNo.CRMWrapper.CRM3Server.DynamicEntity[childs.Length];
			
			// A null childs throws here, and so does a child whose Content is not a CRM 3.0
			// DynamicEntity.
			for(int i=0; i<childs.Length; i++)
            {
                childDyns[i] = (ZenreNo.CRMWrapper.CRM3Server.DynamicEntity)childs[i].Content;
            }
			dyn.ChildEntities = childDyns;
			return new InternalTargetCompoundDynamic(dyn);
		}

		/// <summary>
		/// Converts through MakeTargetCompoundDynamicRaw and wraps the result. Both methods write
		/// the same BEG trace line, so verbose tracing shows it twice for one call.
		/// </summary>
		public override InternalTargetCompoundDynamic MakeTargetCompoundDynamic(DynEntity entity, List<DynEntity> childs)
		{
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 MakeTargetCompoundDynamic BEG entity: {0}, count: {1}", entity.SchemaName, childs.Count), CRMTraceSwitch.Sw.Info);

			CRM3Server.TargetCompoundDynamic c = MakeTargetCompoundDynamicRaw(entity, childs);
            return new InternalTargetCompoundDynamic(c);
		}

		/// <summary>
		/// Converts the parent and every child with ToDynamicEntityRaw. For example, two children
		/// give a two-element ChildEntities array in the same order.
		/// </summary>
		public CRM3Server.TargetCompoundDynamic MakeTargetCompoundDynamicRaw(DynEntity entity, List<DynEntity> childs)
		{
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 MakeTargetCompoundDynamic BEG entity: {0}, count: {1}", entity.SchemaName, childs.Count), CRMTraceSwitch.Sw.Info);

			CRM3Server.TargetCompoundDynamic dyn = new CRM3Server.TargetCompoundDynamic();
			dyn.Entity = ToDynamicEntityRaw(entity);
			// The array is sized from childs.Count before filling, so a null childs throws here,
			// before any child is converted.
			CRM3Server.DynamicEntity[] childDyns = new CRM3Server.DynamicEntity[childs.Count];
			
			for(int i=0; i<childs.Count; i++)
				childDyns[i] = ToDynamicEntityRaw(childs[i]);
			dyn.ChildEntities = childDyns;
			return dyn;
		}

		/// <summary>
		/// Finds a system user whose domainname equals name exactly, asking for all columns and
		/// going through adminAdminService3. It returns the first match, or null when there is
		/// none.
		/// </summary>
		private CRM3Server.systemuser GetUserByDomainName(String name)
		{
			CRM3Server.systemuser retval = null;
			try
			{
				CRM3Server.QueryExpression q = new CRM3Server.QueryExpression();
				q.EntityName = "systemuser";
				q.ColumnSet = new CRM3Server.AllColumns();
				CRM3Server.ConditionExpression c = new CRM3Server.ConditionExpression();
				c.AttributeName = "domainname";
				c.Operator = CRM3Server.ConditionOperator.Equal;
				// The condition has a single value, the name, and the filter joins this one
				// condition with And.
				c.Values = new Object[] {name};
				q.Criteria = new CRM3Server.FilterExpression();
				q.Criteria.FilterOperator = CRM3Server.LogicalOperator.And;
				q.Criteria.Conditions = new CRM3Server.ConditionExpression[] { c };

				CRM3Server.RetrieveMultipleRequest r = new CRM3Server.RetrieveMultipleRequest();
				r.Query = q;

				// The response is cast to RetrieveMultipleResponse; a different response type
				// throws, and the general catch wraps that.
				CRM3Server.RetrieveMultipleResponse res = (CRM3Server.RetrieveMultipleResponse)adminAdminService3.ExecuteRaw(r);

                CRM3Server.BusinessEntity[] entes = res.BusinessEntityCollection.BusinessEntities;

				// GetUpperBound(0) is -1 for an empty array. So maxi is at least 0 only when
				// something matched: one match gives 0, and three matches give 2.
				int maxi = entes.GetUpperBound(0);

				if(maxi>=0)
				{
                    // When several users share the domain name, only the first returned entity is
                    // used.
                    retval = (CRM3Server.systemuser)entes[0];
 					if(CRMTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserByDomainName upper bound read: {0}, UserName : {1}, currentUser.domainname: '{2}'", maxi, name, retval.domainname), CRMTraceSwitch.Sw.Info);
					return retval;
				}
			}
			catch(CRMWrapperException)
			{
				throw;
			}
			catch(Exception ex)
			{
				String msg = String.Format("[E]CRMWrapper3 GetUserByDomainName ex: {0}", ex);
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
			// Reached only when the query matched no user; the method reports this with null
			// instead of throwing.
			if(CRMTraceSwitch.Sw.TraceVerbose) 
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserByDomainName UserName : {0}, currentUser null", name), CRMTraceSwitch.Sw.Info);
			return null;
		}

        /// <summary>
        /// Delegates the lookup to Util.FindSystemUserByDomainName, passing true as its second
        /// argument. It returns the found user, or null after a verbose trace.
        /// </summary>
        public override ADNDynSystemUser GetUserByDomainName2(string name)
        {
	        ADNDynSystemUser user = null;
			try
			{
                user = Util.FindSystemUserByDomainName(name, true);

                if (user != null)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserByDomainName2 name: {0}, currentUser.domainname: '{1}'", name, user.domainname), CRMTraceSwitch.Sw.Info);
                    return user;
                }
			}
            catch (SoapException sex)
            {
                // SOAP faults are wrapped with the fault detail text added to the message.
                String msg = String.Format("[E]CRMWrapper3 GetUserByDomainName2  ex: {0}-{1}", sex, sex.Detail.InnerText);
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                // This keeps a CRMWrapperException raised inside Util from being wrapped again.
                throw;
            }
			catch(Exception ex)
			{
				String msg = String.Format("[E]CRMWrapper3 GetUserByDomainName2 ex: {0}", ex);
				if(CRMTraceSwitch.Sw.TraceError)
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
            // Reached when Util returns null; callers must handle a null result rather than an
            // exception.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserByDomainName2 DomainName: {0}, currentUser null.", name), CRMTraceSwitch.Sw.Info);
            return null;
        }

	} // end class
}// end namespace
