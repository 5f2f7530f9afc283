/*
 * Wraps a CRM 4 SOAP service layer: each method sends one request, entity, query or metadata call
 * to a user-level or admin-level service instance and returns the service's result unchanged. The
 * service instances (userService4, adminService4, adminAdminService4, userMetaService4,
 * adminMetaService4) are fields of the class. Most methods turn a SoapException into a
 * CRMWrapperException, or into a CRMNotFoundException when the fault code is 0x80040217, and trace
 * the message first. Some methods let other exceptions pass unchanged, while others wrap them. The
 * builder methods turn the wrapper's internal query and entity types into CRM 4 request objects,
 * and the two private user lookups send their queries through adminAdminExecuteRaw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM4Meta;
using ZenreNo.CRMWrapper.Authentication;

namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper4 : CRMWrapperBase
    {
        // CRM 4 Server
        public CRM4Server.Response userUpdateRaw(CRM4Server.UpdateRequest r)
        {
            // Sends the update through the user service only; there is no admin variant. SOAP
            // faults are translated below, and any other exception is logged and rethrown as it
            // is.
            CRM4Server.Response response = null;

            try
            {
                response = userService4.ExecuteRaw(r);
                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // The message includes both the exception's ToString and the SOAP detail text, so
                // the server's own fault description reaches the log and the wrapper exception.
                string msg = string.Format("[E]CRMWrapper4 userUpdateRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                // Only the exact string 0x80040217, which the code reports as object not found,
                // gets the shorter message and the CRMNotFoundException. Any other code gives the
                // general message and a CRMWrapperException.
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase userUpdateRaw Object not found exception.";
                }
                // The trace is written only when the switch enables error level, under the Info
                // category. It is written before the throw, so the failure is recorded even if a
                // caller swallows the exception.
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    // A separate exception type lets callers treat a missing record apart from
                    // other server faults. Both exceptions keep the SoapException as the inner
                    // exception.
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 userUpdate ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // A bare throw keeps the original stack trace. Unlike userDeleteRaw, a non-SOAP
                // failure here reaches the caller unwrapped.
                throw;
            }
        }

        public CRM4Server.Response CreateRaw(CRM4Server.Request create, bool isAdmin)
        {
            // CreateRaw executes any request, not only a create request. The isAdmin flag picks
            // the admin service instance over the user one.
            CRM4Server.Response response = null;

            try
            {
                if (isAdmin)
                    response = adminService4.ExecuteRaw(create);
                else
                    response = userService4.ExecuteRaw(create);

                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Create isAdmin: {0}, ex: {1}-{2}", isAdmin, sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info); }

                // This method has no not-found check, so every SOAP fault becomes a plain
                // CRMWrapperException. The message carries the server's detail text.
                throw new CRMWrapperException("userCreate soap: " + sex.Detail.InnerText, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Create isAdmin: {0}, ex: {1}", isAdmin, ex), CRMTraceSwitch.Sw.Info); }
                // A non-SOAP failure is traced together with the isAdmin flag and then rethrown
                // unchanged.
                throw;
            }
        }

        public CRM4Server.Response userDeleteRaw(CRM4Server.Request delete)
        {
            CRM4Server.Response response = null;

            try
            {
                // The delete request goes through the user service. The response is returned so
                // callers can inspect it.
                response = userService4.ExecuteRaw(delete);

                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 userDeleteRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase userDeleteRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 userDelete ex: {0}", ex), CRMTraceSwitch.Sw.Info); }

                // Every other failure, for example a network or cast error, is wrapped, so callers
                // of this method only need to catch CRMWrapperException and its subtypes.
                throw new CRMWrapperException("userDelete ex", ex);
            }
        }  

        public CRM4Server.Response adminExecuteRaw(CRM4Server.Request r)
        {
            CRM4Server.Response response=null;
            try
            {
                // Runs any request with the admin service credentials.
                response = adminService4.ExecuteRaw(r);
                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 AdminExecuteRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase AdminExecuteRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 AdminExecuteRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info); }

                throw new CRMWrapperException("adminExecute ex", ex);
            }
        }  

        public CRM4Meta.MetadataServiceResponse adminMetaExecuteRaw(CRM4Meta.MetadataServiceRequest r)
        {
            // The verbose trace formats the request with its ToString before the call, so the
            // request appears in the log even if the call hangs or fails.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 adminMetaExecuteRaw BEG Request: {0}", r), CRMTraceSwitch.Sw.Info);

            CRM4Meta.MetadataServiceResponse response = null;

            try
            {
                // The metadata service has its own request and response types, which are separate
                // from the CRM4Server ones.
                response = adminMetaService4.ExecuteRaw(r);
                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 adminMetaExecuteRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase adminMetaExecuteRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 adminMetaExecuteRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info); }

                // A non-SOAP failure is wrapped here. There is no CRMWrapperException pass-through
                // clause, so a CRMWrapperException from the service call would itself be wrapped.
                throw new CRMWrapperException("adminMetaExecuteRaw ex", ex);
            }
        }

        public CRM4Server.Response adminAdminExecuteRaw(CRM4Server.Request r)
        {
            // adminAdminExecuteRaw uses the adminAdminService4 instance, which is separate from
            // adminService4. GetUserByDomainName and GetUserById both send their queries through
            // this method.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 adminAdminExecuteRaw BEG Request: {0}", r), CRMTraceSwitch.Sw.Info);

            CRM4Server.Response response = null;
            try
            {
                // The caller casts the returned base Response to the concrete response type it
                // expects for its request.
                response = adminAdminService4.ExecuteRaw(r);
                return response;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 adminAdminExecuteRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase adminAdminExecuteRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 adminAdminExecuteRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info); }

                throw new CRMWrapperException("adminAdminExecute ex", ex);
            }
        }

        // CRM 4 Client
        public void Update(CRM4Server.BusinessEntity be, bool admin)
        {
            // Update returns nothing, so success is silent and failure is reported only by an
            // exception. The admin flag picks the service instance.
            try
            {
                if (!admin)
                    userService4.UpdateRaw(be);
                else
                    adminService4.UpdateRaw(be);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 Update sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                // The not-found mapping matches the raw request methods above, so a missing record
                // gives CRMNotFoundException whichever path is used.
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase Update Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Update ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                throw;
            }
        }

        public CRM4Server.BusinessEntity RetrieveRaw(string typename, Guid Id, CRM4Server.ColumnSetBase col, bool admin)
        {
            CRM4Server.BusinessEntity be = null;

            try
            {
                // The typed retrieve takes the entity type name, the record id and a column set.
                // It returns the entity exactly as the service gave it.
                if (!admin)
                    be =  userService4.RetrieveRaw(typename, Id, col);
                else
                    be =  adminService4.RetrieveRaw(typename, Id, col);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 RetrieveRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase RetrieveRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Retrieve ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                // Non-SOAP failures are rethrown unchanged with the original stack trace.
                throw;
            }
            // Control reaches this return only when the retrieve succeeded, because every catch
            // clause throws. The initial null is never returned because of a failure.
            return be;
        }

        public CRM4Server.BusinessEntityCollection RetrieveMultipleRaw(CRM4Server.QueryBase quer, bool admin)
        {
            CRM4Server.BusinessEntityCollection be = null;

            try
            {
                // The query is passed straight through to the chosen service. No paging or
                // filtering is added here.
                if (!admin)
                    be =  userService4.RetrieveMultipleRaw(quer);
                else
                    be =  adminService4.RetrieveMultipleRaw(quer);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 RetrieveMultipleRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase RetrieveMultipleRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (Exception ex)
            {            
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 RetrieveMultiple ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                throw;
            }
            // Returns the service's collection as it is. An empty result is whatever the service
            // returns and is not turned into null here.
            return be;
        }

        public Guid Create(CRM4Server.BusinessEntity be, bool admin)
        {
            // Guid.Empty is only an initial value. Every catch throws, so the id returned below is
            // always the one produced by CreateRaw.
            Guid Id = System.Guid.Empty;

            try
            {
                if (!admin)
                    Id = userService4.CreateRaw(be);
                else
                    Id = adminService4.CreateRaw(be);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Create ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info); }

                // As in CreateRaw, SOAP faults are not checked for the not-found code. The detail
                // text is put into the message.
                throw new CRMWrapperException ("Create soap: " + sex.Detail.InnerText, sex);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Create ex: {0}", ex), CRMTraceSwitch.Sw.Info); }
                throw;
            }
            return Id;
        }

        // METADATA
        public CRM4Meta.EntityMetadata internalRetrieveEntityMetadataRaw(string entityName, CRM4Meta.EntityItems f, bool isAdmin)
        {
            // The verbose trace records the entity name, the requested EntityItems flags and the
            // service choice before the call.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 InternalRetrieveEntityMetadataRaw  entityName: {0}, EntityItems: {1}, isAdmin: {2}", entityName, f, isAdmin), CRMTraceSwitch.Sw.Info);

            try
            {
                // The result is returned straight from the try block, so no local variable is
                // needed. isAdmin picks the admin or user metadata service.
                if (isAdmin)
                    return this.adminMetaService4.RetrieveEntityMetadataRaw(entityName, f);
                else
                    return this.userMetaService4.RetrieveEntityMetadataRaw(entityName, f);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 internalRetrieveEntityMetadataRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase internalRetrieveEntityMetadataRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 internalRetrieveEntityMetadataRaw ex: {0}", ex), CRMTraceSwitch.Sw.Info); }

                // Other failures are wrapped with a short fixed message. The original exception
                // stays available as the inner exception.
                throw new CRMWrapperException("RetrieveEntityMetadataRaw ex", ex);
            }
        }

        public CRM4Meta.AttributeMetadata internalRetrieveAttributeMetadataRaw(string entityName, string attributeName, bool RetrieveAsIfPublished, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 internalRetrieveAttributeMetadataRaw  entityName: {0}, attributeName: {1}, isAdmin: {2}", entityName, attributeName, isAdmin), CRMTraceSwitch.Sw.Info);

            try
            {
                // RetrieveAsIfPublished is passed through unchanged to the metadata service call.
                // This method does not act on it.
                if (isAdmin)
                    return this.adminMetaService4.RetrieveAttributeMetadataRaw(entityName, attributeName, RetrieveAsIfPublished);
                else
                    return this.userMetaService4.RetrieveAttributeMetadataRaw(entityName, attributeName, RetrieveAsIfPublished);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 internalRetrieveAttributeMetadataRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                string code = CRMUtil.GetErrorCode(sex);
                if (code == "0x80040217")
                {
                    msg = "[E]CRMWrapperBase internalRetrieveAttributeMetadataRaw Object not found exception.";
                }
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }

                if (code == "0x80040217")
                {
                    throw new CRMNotFoundException(msg, sex);
                }
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the entity metadata method, the wrapped message here also contains the
                // full text of the original exception.
                string msg = string.Format("[E]CRMWrapper4 internalRetrieveAttributeMetadataRaw ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                throw new CRMWrapperException(msg, ex);
            }
        }


        //  EXTENDED.

        public override InternalRetrieveMultipleRequest MakeRetrieveMultipleRequest(InternalQueryExpression query, bool isDynamic)
        {
            // The internal query must convert to a CRM 4 QueryExpression, otherwise the conversion
            // throws before anything is traced. Its entity name and column set are then logged.
            CRM4Server.QueryExpression qex = (CRM4Server.QueryExpression)query;
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 MakeRetrieveMultipleRequest Query entityName: {0}, cols: {1}, isDynamic: {2}", qex.EntityName, qex.ColumnSet, isDynamic), CRMTraceSwitch.Sw.Info);

            // isDynamic sets ReturnDynamicEntities, so the same query can return dynamic entities
            // or typed ones.
            return new InternalRetrieveMultipleRequest(new CRM4Server.RetrieveMultipleRequest
            {
                Query = qex,   ReturnDynamicEntities = isDynamic
            });
        }


        public override InternalTargetCompoundDynamic MakeTargetCompoundDynamic(InternalDynamicEntity entity, InternalDynamicEntity[] childs)
        {
            // Builds a parent with children from wrapper entities whose Content already holds CRM
            // 4 DynamicEntity objects. Each Content is cast, not converted.
            CRM4Server.TargetCompoundDynamic tcd = new CRM4Server.TargetCompoundDynamic();

            tcd.Entity = (CRM4Server.DynamicEntity)entity.Content;
            // The child array has the same length and order as childs. An empty childs array gives
            // an empty ChildEntities array, not null.
            CRM4Server.DynamicEntity[] ch = new CRM4Server.DynamicEntity[childs.Length];

            for (int i = 0; i < childs.Length; i++)
            {
                // The cast fails with an exception if a child's Content is not a CRM 4
                // DynamicEntity.
                ch[i] = (CRM4Server.DynamicEntity)childs[i].Content;
            }            

            tcd.ChildEntities = ch;

            // The CRM 4 object is wrapped in the version-neutral InternalTargetCompoundDynamic
            // that the base class works with.
            return new InternalTargetCompoundDynamic(tcd);
        }


        public override InternalTargetCompoundDynamic MakeTargetCompoundDynamic(DynEntity entity, List<DynEntity> childs)
        {
            // The trace reads entity.SchemaName and childs.Count, so when verbose tracing is on,
            // both arguments must be non-null before any work starts.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 MakeTargetCompoundDynamic BEG entity: {0}, count: {1}", entity.SchemaName, childs.Count), CRMTraceSwitch.Sw.Info);
            
            // Building the target is left to the Raw method, so callers that need the CRM 4 type
            // directly can use that method and skip the wrapper.
            CRM4Server.TargetCompoundDynamic tcd4 = MakeTargetCompoundDynamicRaw(entity, childs);
            return new InternalTargetCompoundDynamic(tcd4);
        }

        public CRM4Server.TargetCompoundDynamic MakeTargetCompoundDynamicRaw(DynEntity entity, List<DynEntity> childs)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 MakeTargetCompoundDynamicRaw BEG entity: {0}, count: {1}", entity.SchemaName, childs.Count), CRMTraceSwitch.Sw.Info);

            CRM4Server.TargetCompoundDynamic tcd = new CRM4Server.TargetCompoundDynamic();

            // The parent and each child go through ToDynamicEntityRaw, so DynEntity objects are
            // converted rather than cast.
            tcd.Entity = ToDynamicEntityRaw(entity);
            
            
            // Children are converted one by one into an array that keeps the order of the list,
            // index for index. For example, three DynEntity children become a three-element array.
            CRM4Server.DynamicEntity[] ch = new CRM4Server.DynamicEntity[childs.Count];

            for (int i = 0; i < childs.Count; i++)
            {
                ch[i] = ToDynamicEntityRaw(childs[i]);
            }

            tcd.ChildEntities = ch;
            return tcd;
        }

        private CRM4Server.systemuser GetUserByDomainName(string name)
        {
            CRM4Server.systemuser currentUser = null;
            try
            {
                // Builds a RetrieveMultiple query on systemuser that asks for all columns and has
                // a single equality condition on domainname.
                CRM4Server.QueryExpression qex = new CRM4Server.QueryExpression();
                qex.EntityName = "systemuser";
                qex.ColumnSet = new CRM4Server.AllColumns();

                CRM4Server.ConditionExpression c1 = new CRM4Server.ConditionExpression();
                c1.AttributeName = "domainname";
                c1.Operator = CRM4Server.ConditionOperator.Equal;
                // The name is sent exactly as given, with no trimming or case change in this
                // method.
                c1.Values = new object[] { name };

                qex.Criteria = new CRM4Server.FilterExpression();
                // The And operator with a single condition makes the filter just that equality
                // test. More conditions added to the array would all have to match.
                qex.Criteria.FilterOperator = CRM4Server.LogicalOperator.And;
                qex.Criteria.Conditions = new CRM4Server.ConditionExpression[] { c1 };

                CRM4Server.RetrieveMultipleRequest rmr = new CRM4Server.RetrieveMultipleRequest();
                rmr.Query = qex;
                // The query goes through adminAdminExecuteRaw, so a CRMWrapperException or
                // CRMNotFoundException it throws passes the CRMWrapperException clause below
                // unchanged.
                CRM4Server.RetrieveMultipleResponse rr = (CRM4Server.RetrieveMultipleResponse)adminAdminExecuteRaw(rmr);
                CRM4Server.BusinessEntity[] col = rr.BusinessEntityCollection.BusinessEntities;
                // GetUpperBound(0) is -1 for an empty array, so a query with no match skips the
                // block. With two matches it is 1, and only the first entity is used.
                int upperBound = col.GetUpperBound(0);
                if (upperBound >= 0)
                {
                    // The first entity is cast to systemuser. The query names systemuser and does
                    // not ask for dynamic entities, so typed entities are expected.
                    currentUser = (CRM4Server.systemuser)col[0];
                    if (CRMTraceSwitch.Sw.TraceVerbose
                        ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetUserByDomainName upper bound read: {0}, UserName : {1}, currentUser.domainname: '{2}'", upperBound, name, currentUser.domainname), CRMTraceSwitch.Sw.Info); }
                    return currentUser;
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 GetUserByDomainName ex: {0}-{1}", sex, sex.Detail.InnerText);
                if (
                    CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                // A SoapException here is wrapped without the not-found mapping, and its detail
                // text is included in the message.
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string msg = string.Format("[E]CRMWrapper4 GetUserByDomainName ex: {0}", ex);
                if (
                    CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                // Any other failure, such as a null collection or a failed cast, is wrapped
                // together with its text.
                throw new CRMWrapperException(msg, ex);
            }

            // Reached only when no user matched, because a match returns inside the try. The
            // method then returns null rather than throwing.
            if (CRMTraceSwitch.Sw.TraceVerbose
                ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetUserByDomainName UserName : {0}, currentUser null", name), CRMTraceSwitch.Sw.Info); }

            return currentUser;
        }

        public override ADNDynSystemUser GetUserByDomainName2(string name)
        {
            // The second lookup form does not query here at all. It hands the name to the
            // AuthenticationProvider and returns that provider's user object.
            return AuthenticationProvider.GetUserByDomainName2(name);
        }

        private CRM4Server.systemuser GetUserById(Guid uId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose
                ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetUserById BEG UserId : {0}", uId), CRMTraceSwitch.Sw.Info); }

            CRM4Server.systemuser currentUser = null;
            try
            {
                // Retrieves a single systemuser by id with all columns, using a RetrieveRequest
                // with a TargetRetrieveSystemUser target.
                CRM4Server.AllColumns cols = new CRM4Server.AllColumns();
                CRM4Server.TargetRetrieveSystemUser targ = new CRM4Server.TargetRetrieveSystemUser();
                targ.EntityId = uId;
                CRM4Server.RetrieveRequest ret = new CRM4Server.RetrieveRequest();

                ret.Target = targ;
                ret.ColumnSet = cols;
                // Like the lookup by name, this goes through adminAdminExecuteRaw. An unknown id
                // can therefore surface as CRMNotFoundException, which the CRMWrapperException
                // clause lets through unwrapped.
                CRM4Server.RetrieveResponse retValue = (CRM4Server.RetrieveResponse)adminAdminExecuteRaw(ret);
                // The returned BusinessEntity is cast to systemuser. A failed cast ends up in the
                // general catch below and is wrapped.
                currentUser = (CRM4Server.systemuser)retValue.BusinessEntity;
                if (CRMTraceSwitch.Sw.TraceVerbose
                    ) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetUserById UserId : {0} - {1}", uId, currentUser.domainname), CRMTraceSwitch.Sw.Info); }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                string msg = string.Format("[E]CRMWrapper4 GetUserById ex: {0}-{1}", sex, sex.Detail.InnerText);
                if (
                    CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                throw new CRMWrapperException(msg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string msg = string.Format("[E]CRMWrapper4 GetUserById ex: {0}", ex);
                if (
                    CRMTraceSwitch.Sw.TraceError
                    ) { Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info); }
                throw new CRMWrapperException(msg, ex);
            }
            // Reached only on success, so the user returned is the one the service gave back.
            return currentUser;
        }

        public override ADNDynSystemUser GetUserById2(Guid uId)
        {
            // The Guid-based second form also hands the work to the AuthenticationProvider instead
            // of the private GetUserById.
            return AuthenticationProvider.GetUserById2(uId);
        }
    }
}
