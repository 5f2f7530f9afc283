/*
 * Answers privilege and access questions for the current user against a CRM 4 server: which
 * privileges a role or the user holds, what rights the user has on one record, and whether the
 * user may read, create, write, delete, edit or administer an entity type. HasPermissions is the
 * main entry. For the four record rights it calls CheckPrivilege, which takes the entity's
 * privileges of the matching type from GetEntityPrivilegesForRight and requires each name to
 * appear in the user's privilege set from GetAllUserPrivileges. For edit and admin it instead
 * looks for a configured role name among the user's roles. Several lookups share
 * Cache.CurrentCache under string keys built from the method name, the relevant ids, userId and
 * CrmVersion, with spaces and commas turned into underscores, and failures are traced when error
 * tracing is on before being rethrown or wrapped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.CRMWrapper.CRM4Meta;
using ZenreNo.Settings;


namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper4:CRMWrapperBase
    {

        #region GetRolePrivileges
        /// <summary>
        /// Retrieves a collection of privileges assigned to the role.
        /// </summary>
        private RolePrivilege[] GetRolePrivileges(role wrole)
        {
            string sformat = "GetRolePrivileges_{0}_{1}_{2}";
            // The key includes the user, the role's id and the CRM version, so another
            // user or server version never reads this entry. Spaces and commas become underscores.
            // For example, user "a b" with version "4,0" gives "GetRolePrivileges_a_b_..._4_0".
            string key = string.Format(sformat, userId, wrole.roleid.Value, CrmVersion).Replace(' ', '_').Replace(',', '_');


            //check in cache first
            if (Cache.CurrentCache.Exists(key))
            {
                // The cast expects the RolePrivilege[] that InsertLong below stores under this
                // same key; on a hit no server call is made.
                return (RolePrivilege[])Cache.CurrentCache.Get(key);
            }

            // The request carries only the role id. The userId in the cache key separates entries
            // per user, but it does not change what the server is asked.
            RetrieveRolePrivilegesRoleRequest roleRequest = new RetrieveRolePrivilegesRoleRequest();
            roleRequest.RoleId = wrole.roleid.Value;
            RetrieveRolePrivilegesRoleResponse roleResponse = null;
            try
            {
                // The response is cast directly to the role response type; any other type throws
                // InvalidCastException, which the last catch traces and rethrows.
                roleResponse = (RetrieveRolePrivilegesRoleResponse)adminAdminExecuteRaw(roleRequest);
            }
            catch (CRMWrapperException ex)
            {
                // Each catch only traces when error tracing is on and then uses a bare throw, so
                // the caller gets the original exception and stack unchanged.
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetRolePrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // For SOAP faults the trace adds Detail.InnerText next to the exception text.
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetRolePrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetRolePrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            //insert to cache
            Cache.CurrentCache.InsertLong(key, roleResponse.RolePrivileges);
            return roleResponse.RolePrivileges;
        }
        #endregion

        #region CheckRole

        #region GetPrivilege
        /// <summary>
        /// Retrieves a privilege
        /// </summary>
        private privilege GetPrivilege(Guid id)
        {
            // prp is assigned inside the try; every catch rethrows, so the return below is reached
            // only after a successful retrieve.
            privilege prp = null;
            try
            {
                TargetRetrievePrivilege privTarget = new TargetRetrievePrivilege();
                privTarget.EntityId = id;

                RetrieveRequest req = new RetrieveRequest();
                // With dynamic entities turned off, the server returns a typed business entity,
                // which is what makes the cast to privilege at the end of the try work.
                req.ReturnDynamicEntities = false;
                req.Target = privTarget;
                // AllColumns asks for every attribute of the privilege record.
                req.ColumnSet = new AllColumns();

                // No caching here: every call goes to the server.
                RetrieveResponse retResp = (RetrieveResponse)adminAdminExecuteRaw(req);
                prp = (privilege)retResp.BusinessEntity;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetPrivilege [{0}] soapex: {1}-{2}", id, sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException)
            {
                // A CRMWrapperException passes through without being traced in this method.
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetPrivilege [{0}] ex: {1}", id, ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            return prp;
        }
        #endregion

        #region GetAllPrivileges
        /// <summary>
        /// gets all privileges 
        /// </summary>
        public override InternalBusinessEntityCollection GetAllPrivileges()
        {
            // An empty privilege-set request asks for the whole set of privileges. The call goes
            // to adminService4.ExecuteRaw directly, not through adminAdminExecuteRaw as the other
            // lookups do.
            RetrievePrivilegeSetRequest req = new RetrievePrivilegeSetRequest();
            try
            {
                RetrievePrivilegeSetResponse response = (RetrievePrivilegeSetResponse)adminService4.ExecuteRaw(req);
                return new InternalBusinessEntityCollection(response.BusinessEntityCollection);

            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // This catch traces but does not rethrow, so a SOAP fault falls through to the
                // null return below.
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllPrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                // As with SOAP faults, any other non-wrapper exception is only traced and ends in
                // the null return.
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            }
            // Reached only after a SOAP fault or an exception other than CRMWrapperException.
            // Callers must therefore handle null, while a CRMWrapperException still propagates.
            return null;
        }
        #endregion


        #region GetEntityPrivilegesRaw
        //raw
        protected SecurityPrivilegeMetadata[] GetEntityPrivilegesRaw(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetEntityPrivilegesRaw  entityName: {0}", entityName), CRMTraceSwitch.Sw.Info);
            try
            {
                string sformat = "GetEntityPrivilegesRaw_{0}_{1}";
                // The key has no user part, so the privilege list is shared by all users on the
                // same CRM version. For example, entity "my entity" gives a key beginning
                // "GetEntityPrivilegesRaw_my_entity_".
                string key = string.Format(sformat, entityName, CrmVersion).Replace(' ', '_').Replace(',', '_');
                //check in cache first
                if (Cache.CurrentCache.Exists(key))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetEntityPrivilegesRaw found in cache."), CRMTraceSwitch.Sw.Info);
                    return (SecurityPrivilegeMetadata[])Cache.CurrentCache.Get(key);
                }

                // Privileges are taken from the entity metadata, requested with the flag that
                // includes privileges.
                EntityMetadata emd = internalRetrieveEntityMetadataRaw(entityName, EntityItems.IncludePrivileges, true);

                //Privileges
                SecurityPrivilegeMetadata[] priv = emd.Privileges;

                // Only non-empty arrays are cached. An entity with no privileges therefore
                // triggers a metadata request on every call.
                if (priv.Length > 0)
                {
                    Cache.CurrentCache.InsertLong(key, priv);
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetEntityPrivilegesRaw  entityName: {0}, priv.Length: {1}", entityName, priv.Length), CRMTraceSwitch.Sw.Info);

                // This loop only writes trace lines; it does not change priv.
                for (int i = 0; i < priv.Length; i++)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetEntityPrivilegesRaw  i: {0}, name: {1}, PrivilegeType: {2}.", i, priv[i].Name, priv[i].PrivilegeType.Value), CRMTraceSwitch.Sw.Info);
                }
                return priv;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // SOAP faults are turned into a CRMWrapperException that keeps the fault as its
                // inner exception, so callers of this method see a single exception type.
                string strMessage = string.Format("[E]CRMWrapper4 GetEntityPrivilegesRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(strMessage, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(strMessage, sex);
            }
            catch (CRMWrapperException)
            {
                // An existing CRMWrapperException is rethrown as is, so it is not wrapped a second
                // time.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad cast or a missing metadata value, is also
                // wrapped in a CRMWrapperException with the original as the inner exception.
                string strMessage = string.Format("[E]CRMWrapper4 GetEntityPrivilegesRaw ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(strMessage, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(strMessage, ex);
            }
        }
        #endregion

        #region GetUserPrivileges
        /// <summary>
        /// .Retrieves a collection of privileges assigned to the user.
        /// </summary>
        public override InternalRolePrivilegeArray GetUserPrivileges()
        {
            try
            {
                // The server resolves the privileges for this.userId through the user's roles.
                // Nothing here is cached, unlike GetAllUserPrivileges, which is what
                // CheckPrivilege uses.
                RetrieveUserPrivilegesRequest userRequest = new RetrieveUserPrivilegesRequest();
                userRequest.UserId = this.userId;
                RetrieveUserPrivilegesResponse userResponse = (RetrieveUserPrivilegesResponse)adminAdminExecuteRaw(userRequest);
                return new InternalRolePrivilegeArray(userResponse.RolePrivileges);

            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetUserPrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                // The wrapped exception gets a short message, and the SOAP fault is kept as its
                // inner exception.
                throw new CRMWrapperException("GetUserPrivileges Sx", sex);
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException("GetUserPrivileges ex", ex);
            }
        }

        #endregion

        #region GetAccessRights
        /// <summary>
        /// Retrieves the access rights of the user on a record.
        /// </summary>
        public override InternalCrmAccessRights GetAccessRights(string EntName, Guid wGuid)
        {
            // This initial value is never returned. Every catch rethrows, so the final return is
            // reached only after the response value is assigned.
            AccessRights crmAccessRights = AccessRights.ReadAccess;

            string sformat = "GetAccessRights_{0}_{1}_{2}_{3}";
            // Entries are kept per entity name, record id, user and version, so two users or two
            // records never share an entry.
            string key = string.Format(sformat, EntName, wGuid, userId, CrmVersion).Replace(' ', '_').Replace(',', '_');
            //check in cache first
            if (Cache.CurrentCache.Exists(key))
            {
                // The cache holds a boxed AccessRights. It is unboxed first, and then cast
                // numerically to InternalCrmAccessRights, which must therefore use the same flag
                // values as AccessRights.
                return (InternalCrmAccessRights)(AccessRights)Cache.CurrentCache.Get(key);
            }

            try
            {
                // The access is asked for the current user as a user principal, not for a team.
                SecurityPrincipal princ = new SecurityPrincipal();
                princ.Type = SecurityPrincipalType.User;
                princ.PrincipalId = userId;
                // The dynamic target names the record by entity name and id, so one code path
                // serves any entity type.
                TargetOwnedDynamic target = new TargetOwnedDynamic();
                target.EntityName = EntName;
                target.EntityId = wGuid;
                RetrievePrincipalAccessRequest request = new RetrievePrincipalAccessRequest();
                request.Principal = princ;
                request.Target = target;
                // This goes through adminService4.ExecuteRaw directly rather than
                // adminAdminExecuteRaw.
                RetrievePrincipalAccessResponse response = (RetrievePrincipalAccessResponse)adminService4.ExecuteRaw(request);
                crmAccessRights = response.AccessRights;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAccesRights UserName : {0}, AccessRights : {1}", userName, crmAccessRights), CRMTraceSwitch.Sw.Info);

                // Rights are cached only after a successful call. Later calls return the cached
                // value without asking the server, so server-side changes are not seen while the
                // entry stays in the cache.
                Cache.CurrentCache.InsertLong(key, crmAccessRights);

            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAccesRights  ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAccesRights ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAccesRights ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            return (InternalCrmAccessRights)crmAccessRights;
        }
        #endregion

        /// <summary>
        /// Prepare
        /// </summary>
        private List<SecurityPrivilegeMetadata> GetEntityPrivilegesForRight(string EntName, PrivilegeType pType)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  GetEntityPrivilegesForRight BEG EntName: [{0}],  PrivilegeType: {1}", EntName, pType), CRMTraceSwitch.Sw.Info);

            // Failures from GetEntityPrivilegesRaw arrive as CRMWrapperException and are not
            // caught here.
            SecurityPrivilegeMetadata[] entityPriv = GetEntityPrivilegesRaw(EntName);
            List<SecurityPrivilegeMetadata> res = new List<SecurityPrivilegeMetadata>();
            //search requested right
            foreach (SecurityPrivilegeMetadata item in entityPriv)
            {
                // Only privileges whose type equals pType are kept. For example, metadata with
                // types Read, Write and Read, filtered for Read, gives two entries.
                if (item.PrivilegeType.Value == pType)
                {
                    res.Add(item);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  GetEntityPrivilegesForRight found Name: {0}.", item.Name), CRMTraceSwitch.Sw.Info);
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  GetEntityPrivilegesForRight END EntName: {0},  PrivilegeType: {1}, Count: {2}", EntName, pType,res.Count), CRMTraceSwitch.Sw.Info);

            return res;
        }

        /// <summary>
        /// Checks that the user holds every privilege of the requested type for the entity
        /// </summary>
        private bool CheckPrivilege(string EntName, PrivilegeType pType)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  CheckPrivilege BEG EntName: {0},  PrivilegeType: {1}", EntName, pType), CRMTraceSwitch.Sw.Info);

            // The list is empty when the entity has no privilege of the requested type.
            List<SecurityPrivilegeMetadata> entityPriv = GetEntityPrivilegesForRight(EntName, pType);

            //get user privileges - all!
            Dictionary<string, privilege> userPriv = GetAllUserPrivileges();
            // Every matching entity privilege must be held by the user. An empty list skips the
            // loop and yields true; for example, two Read privileges with only one held yields
            // false.
            foreach (SecurityPrivilegeMetadata item in entityPriv)
            {
                //if option is not contained
                if (!userPriv.ContainsKey(item.Name))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  CheckPrivilege END EntName: {0},  NOT found Name: {1}", EntName, item.Name), CRMTraceSwitch.Sw.Info);
                    // The first missing privilege ends the check; the remaining ones are not
                    // examined.
                    return false;
                }
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4  CheckPrivilege END OK EntName: {0}.", EntName), CRMTraceSwitch.Sw.Info);
            return true;
        }


        /// <summary>
        /// HasPermissions
        /// </summary>
        public override bool HasPermissions(string EntName, SELTATIXRights r)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 HasPermissions EntName: [{0}],  SELTATIXRights: {1}", EntName, r), CRMTraceSwitch.Sw.Info);

            bool hasRight = false;
            try
            {
                // Any right not listed below leaves hasRight false.
                switch (r)
                {
                    //REad object
                    case SELTATIXRights.ReadAccess:
                        hasRight = CheckPrivilege(EntName, PrivilegeType.Read);
                        break;
                    //Create object
                    case SELTATIXRights.AddAccess:
                        hasRight = CheckPrivilege(EntName, PrivilegeType.Create);
                        break;
                    //Change object
                    case SELTATIXRights.WriteAccess:
                        hasRight = CheckPrivilege(EntName, PrivilegeType.Write);
                        break;
                    //Delete object
                    case SELTATIXRights.DeleteAccess:
                        hasRight = CheckPrivilege(EntName, PrivilegeType.Delete);
                        break;
                    //Edit & Admin
                    case SELTATIXRights.EditAccess:
                    case SELTATIXRights.AdminAccess:
                        {
                            // Edit and admin checks ignore EntName and depend only on the names of
                            // the user's roles.
                            string[] CRMRoles = GetStrUserRoles(userId);

                            if (CRMTraceSwitch.Sw.TraceVerbose)
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 HasPermissions EntName: {0},  SELTATIXRights: {1}, CRMRoles.Length: {2}, Config.CRMAdminRole :{3}", EntName, r, CRMRoles.Length, Config.CRMAdminRole), CRMTraceSwitch.Sw.Info);

                            for (int i = 0; i < CRMRoles.Length; i++)
                            {
                                string item = CRMRoles[i];
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 HasPermissions EntName: {0},  SELTATIXRights: {1}, i: {2}, CRMRoles[i]: '{3}', Config.CRMAdminRole: '{4}'", EntName, r, i, item, Config.CRMAdminRole), CRMTraceSwitch.Sw.Info);

                                // The comparison is an exact, case-sensitive string equality with
                                // Config.CRMAdminRole; the first match grants the right and stops
                                // the loop.
                                if (item == Config.CRMAdminRole)
                                {
                                    hasRight = true;
                                    break;
                                }
                            }
                        }
                        break;
                }
                
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 HasPermissions  SoapException : {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 HasPermissions ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 HasPermissions ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            // The format places the result at {2}, and userName then userId at {4}-{3}, after the
            // entity name and right.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 HasPermissions result: {2}, {4}-{3} ,typename : {0}, SELTATIXRights : {1}", EntName, r, hasRight, userId, userName), CRMTraceSwitch.Sw.Info);
            return hasRight;
        }
        #endregion

        /// <summary>
        /// Collects the distinct privileges the current user holds through any of the user's roles,
        /// keyed by privilege name, and caches them per user and CRM version. CheckPrivilege relies
        /// on this set for every read, create, write or delete check.
        /// </summary>
        private Dictionary<string, privilege> GetAllUserPrivileges()
        {
            string sformat = "GetAllUserPrivileges_{0}_{1}";
            string key = string.Format(sformat, userId, CrmVersion).Replace(' ', '_').Replace(',', '_');
            //check in cache first
            if (Cache.CurrentCache.Exists(key))
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllUserPrivileges found in cache."), CRMTraceSwitch.Sw.Info);
                return (Dictionary<string, privilege>)Cache.CurrentCache.Get(key);
            }

            Dictionary<string, privilege> dicPriv = new Dictionary<string, privilege>();
            try
            {
                QueryExpression query = new QueryExpression();
                // The query starts at privilege records and returns all of their columns; the link
                // chain below limits them to those reached through the user's roles.
                query.EntityName = "privilege";
                query.ColumnSet = new AllColumns();

                // privilege is joined to roleprivileges on privilegeid.
                LinkEntity setPrivilegeLink = new LinkEntity();
                setPrivilegeLink.LinkFromEntityName = "privilege";
                setPrivilegeLink.LinkFromAttributeName = "privilegeid";
                setPrivilegeLink.LinkToEntityName = "roleprivileges";
                setPrivilegeLink.LinkToAttributeName = "privilegeid";

                // roleprivileges is joined to systemuserroles on roleid, which brings in the roles
                // that hold each privilege.
                LinkEntity roleLink = new LinkEntity();
                roleLink.LinkFromEntityName = "roleprivileges";
                roleLink.LinkFromAttributeName = "roleid";
                roleLink.LinkToEntityName = "systemuserroles";
                roleLink.LinkToAttributeName = "roleid";

                // systemuserroles is joined to systemuser on systemuserid; the filter on this last
                // link restricts the rows to the current user.
                LinkEntity userLink = new LinkEntity();
                userLink.LinkFromEntityName = "systemuserroles";
                userLink.LinkFromAttributeName = "systemuserid";
                userLink.LinkToEntityName = "systemuser";
                userLink.LinkToAttributeName = "systemuserid";

                ConditionExpression condition = new ConditionExpression();
                condition.AttributeName = "systemuserid";
                condition.Operator = ConditionOperator.Equal;
                // The single filter value is this.userId, compared with equality.
                condition.Values = new object[] { this.userId };
                userLink.LinkCriteria = new FilterExpression();
                userLink.LinkCriteria.Conditions = new ConditionExpression[] { condition };
                // The links are nested innermost first: the user link goes inside the role link,
                // which goes inside the privilege link, before the query is given the outermost
                // one.
                roleLink.LinkEntities = new LinkEntity[] { userLink };
                setPrivilegeLink.LinkEntities = new LinkEntity[] { roleLink };
                query.LinkEntities = new LinkEntity[] { setPrivilegeLink };

                RetrieveMultipleRequest req = new RetrieveMultipleRequest();
                req.Query = query;
                RetrieveMultipleResponse response = (RetrieveMultipleResponse)adminAdminExecuteRaw(req);
                // One row comes back per privilege per granting role, so the same privilege can
                // appear more than once.
                BusinessEntity[] bu = response.BusinessEntityCollection.BusinessEntities;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllUserPrivileges bu.Length: {0}", bu.Length), CRMTraceSwitch.Sw.Info);

                //crawl for privileges
                for (int i = 0; i < bu.Length; i++)
                {
                    // The cast relies on the typed results of the retrieve request; a different
                    // entity type would throw and be traced and rethrown below.
                    privilege p = (privilege)bu[i];
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllUserPrivileges i: {0}, p.name: {1}", i, p.name), CRMTraceSwitch.Sw.Info);

                    // Duplicates are dropped by name and the first row is kept. For example, a
                    // privilege granted by two roles appears twice in bu but once in dicPriv.
                    if (!dicPriv.ContainsKey(p.name))
                    {
                        dicPriv.Add(p.name, p);

                        if (CRMTraceSwitch.Sw.TraceVerbose)
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllUserPrivileges UserName: {0}, privilege: {1}", userName, p.name), CRMTraceSwitch.Sw.Info);
                    }
                }

                // An empty set is not cached, so a user with no privileges triggers the query on
                // every call.
                if (dicPriv.Count != 0)
                {
                    //update cache
                    Cache.CurrentCache.InsertLong(key, dicPriv);
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllUserPrivileges  ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllUserPrivileges END UserName: {0}, Count: {1}", userName, dicPriv.Count), CRMTraceSwitch.Sw.Info);

            // Reached only after the query succeeds, because every catch rethrows; a user with no
            // matching privileges gets an empty dictionary.
            return dicPriv;
        }
    }
}
