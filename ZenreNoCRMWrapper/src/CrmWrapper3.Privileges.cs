namespace ZenreNo.CRMWrapper
{
#region using

    using System;
    using System.Collections.Generic;
    using ZenreNo.Settings;
    using ZenreNo.CRMWrapper.CRM3Meta;
    using ZenreNo.CRMWrapper.CRM3Server;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Linq;

#endregion
    public partial class CrmWrapper3 : CRMWrapperBase
    {
        /// <summary>
        /// Returns the systemuser with the given id, loaded with every attribute through
        /// adminAdminService3. A SoapException is wrapped in a CRMWrapperException whose message
        /// carries the server's fault detail text. A CRMWrapperException passes through untouched.
        /// Any other exception, including a failed cast of the response, is wrapped with its text.
        /// </summary>
        private systemuser GetUserById(Guid uId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserById BEG UserId : {0}", uId), CRMTraceSwitch.Sw.Info);
            }
            systemuser u = null;
            try
            {
                // AllColumns makes the server return every attribute of the user, so the verbose
                // trace and callers can read fields such as domainname without a second request.
                AllColumns rColumnSet = new AllColumns();
                TargetRetrieveSystemUser tr = new TargetRetrieveSystemUser();
                tr.EntityId = uId;

                RetrieveRequest rreq = new RetrieveRequest();

                rreq.Target = tr;
                rreq.ColumnSet = rColumnSet;
                // ExecuteRaw returns the base response type, so the cast assumes the server
                // answered a RetrieveRequest with a RetrieveResponse; a mismatch raises
                // InvalidCastException, which lands in the general catch below.
                RetrieveResponse rresp = (RetrieveResponse) adminAdminService3.ExecuteRaw(rreq);
                u = (systemuser)rresp.BusinessEntity;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserById UserId : {0} - {1}", uId, u.domainname), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (SoapException sex)
            {
                // The message keeps both the exception text and the SOAP Detail inner text,
                // because the server places its own error description in Detail rather than in
                // Message.
                string smsg = string.Format("[E]CRMWrapper3 GetUserById ex: {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string smsg = string.Format("[E]CRMWrapper3 GetUserById ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, ex);
            }
            return u;
        }

        /// <summary>
        /// Builds an ADNDynSystemUser bound to this wrapper and the given id, then fills it through
        /// adminRetrieve. Errors are mapped the same way as in GetUserById: SOAP faults and other
        /// exceptions are wrapped in CRMWrapperException, and existing CRMWrapperExceptions are
        /// rethrown as they are.
        /// </summary>
        public override ADNDynSystemUser GetUserById2(Guid uId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserById2 BEG UserId : {0}", uId), CRMTraceSwitch.Sw.Info);
            }
            ADNDynSystemUser u = null;
            try
            {
                u = new ADNDynSystemUser(this, uId);
                u.adminRetrieve();
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserById2 UserId : {0} - {1}", uId, u.domainname), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (SoapException sex)
            {
                string smsg = string.Format("[E]CRMWrapper3 GetUserById2 ex: {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string smsg = string.Format("[E]CRMWrapper3 GetUserById2 ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, ex);
            }
            return u;
        }

        /// <summary>
        /// Returns the privileges granted by one role, caching them per user, role and CRM version.
        /// For example, user U, role R and version V give the key "GetRolePrivileges_U_R_V". A
        /// cache hit returns the stored array with no server call. Unlike the user lookups, every
        /// failure here is traced and rethrown unchanged, with no wrapping.
        /// </summary>
        private RolePrivilege[] GetRolePrivileges(role wrole)
        {
            string cacheIdx = string.Format("GetRolePrivileges_{0}_{1}_{2}", userId, wrole.roleid.Value,CrmVersion);

            if (Cache.CurrentCache.Exists(cacheIdx))
            {
                return (RolePrivilege[])Cache.CurrentCache.Get(cacheIdx);
            }
            RetrieveRolePrivilegesRoleRequest req = new RetrieveRolePrivilegesRoleRequest();

            // roleid.Value supplies the Guid the request needs; the same value also forms part of
            // the cache key above, so both refer to the same role.
            req.RoleId = wrole.roleid.Value;
            RetrieveRolePrivilegesRoleResponse resp = null;
            try
            {
                resp = (RetrieveRolePrivilegesRoleResponse)adminAdminService3.ExecuteRaw(req);
            }
            catch (CRMWrapperException  crmex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetRolePrivileges ex: {0}", crmex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetRolePrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetRolePrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // The array is cached only after a successful call, so a failed request leaves no
            // entry and the next call asks the server again. Insert is used here, while other
            // lookups in this class use InsertLong.
            Cache.CurrentCache.Insert(cacheIdx, resp.RolePrivileges);
            return resp.RolePrivileges;
        }

        /// <summary>
        /// Loads one privilege record by id with all columns. Every exception is traced where a
        /// trace switch applies and is rethrown unchanged, so callers see the original
        /// SoapException rather than a CRMWrapperException.
        /// </summary>
        private privilege GetPrivilege(Guid id)
        {
            privilege p = null;
            try
            {
                TargetRetrievePrivilege tr = new TargetRetrievePrivilege();

                tr.EntityId = id;

                RetrieveRequest rreq = new RetrieveRequest();

                // With dynamic entities switched off the server returns a typed privilege object,
                // which is what allows the direct cast of BusinessEntity below.
                rreq.ReturnDynamicEntities = false;
                rreq.Target = tr;
                rreq.ColumnSet = new AllColumns();
                RetrieveResponse rresp = (RetrieveResponse) adminAdminService3.ExecuteRaw(rreq);
                p = (privilege)rresp.BusinessEntity;
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetPrivilege [{0}] soapex: {1}-{2}", id, sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetPrivilege [{0}] ex: {1}", id, ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            return p;
        }

        /// <summary>
        /// Fetches the server's full privilege set through adminService3 and wraps it in
        /// InternalBusinessEntityCollection. Unlike the other methods, it traces a SoapException or
        /// any general exception and then returns null instead of throwing; only a
        /// CRMWrapperException propagates. Callers therefore need to handle a null result.
        /// </summary>
        public override InternalBusinessEntityCollection GetAllPrivileges()
        {
            
            RetrievePrivilegeSetRequest req = new RetrievePrivilegeSetRequest();
            try
            {
                RetrievePrivilegeSetResponse resp = (RetrievePrivilegeSetResponse)adminService3.ExecuteRaw(req);
                return new InternalBusinessEntityCollection(resp.BusinessEntityCollection);
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllPrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }

            }
            // Reached only when the SoapException or general Exception handler above has run,
            // because the successful path returns from inside the try.
            return null;
        }

        /// <summary>
        /// Returns the SecurityPrivilege entries that the entity's metadata declares, reading them
        /// from the long-lived cache when present. The key is built from the entity name and
        /// CrmVersion, with spaces and commas turned into underscores. For example, entity
        /// "account" with a version text "3.0, 1" gives "GetEntityPrivilegesRaw_account_3.0__1".
        /// SOAP faults and other exceptions are wrapped in CRMWrapperException.
        /// </summary>
        protected SecurityPrivilege[] GetEntityPrivilegesRaw(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetEntityPrivilegesRaw  entityName: {0}"
                    , entityName)
                    , CRMTraceSwitch.Sw.Info);
            }

            try
            {
                string cacheId = string.Format("GetEntityPrivilegesRaw_{0}_{1}", entityName, CrmVersion).Replace(' ', '_').Replace(',', '_');
                if (Cache.CurrentCache.Exists(cacheId))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine("[V]CRMWrapper3 GetEntityPrivilegesRaw found in cache.", CRMTraceSwitch.Sw.Info);
                    }
                    return (SecurityPrivilege[])Cache.CurrentCache.Get(cacheId);

                }
                // EntityFlags.IncludePrivileges asks the metadata call to fill the Privileges
                // array, which this method returns.
                EntityMetadata met = internalRetrieveEntityMetadataRaw(entityName, EntityFlags.IncludePrivileges, true);
                SecurityPrivilege[] pp = met.Privileges;

                // An empty result is not cached, so an entity that reports no privileges is asked
                // for again on every call. Non-empty results use InsertLong, which makes them live
                // as long as the access-rights entries do.
                if (pp.Length > 0)
                {
                    Cache.CurrentCache.InsertLong(cacheId, pp);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetEntityPrivilegesRaw  entityName: {0}, priv.Length: {1}"
                , entityName, pp.Length)
                , CRMTraceSwitch.Sw.Info);
                }
                return pp;
            }
            catch (SoapException sex)
            {
                string smsg = string.Format("[E]CRMWrapper3 GetEntityPrivilegesRaw sex: {0}-{1}", sex, sex.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, sex);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string smsg = string.Format("[E]CRMWrapper3 GetEntityPrivilegesRaw ex: {0}", ex);
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(smsg, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(smsg, ex);
            }
        }

        /// <summary>
        /// Returns the privileges of the user held in userId, queried fresh on every call with no
        /// caching. A SOAP fault becomes a CRMWrapperException with the short message
        /// "GetUserPrivileges Sx". An existing CRMWrapperException is traced and rethrown. Any
        /// other exception is wrapped with "GetUserPrivileges ex".
        /// </summary>
        public override InternalRolePrivilegeArray GetUserPrivileges()
        {
            try
            {
                RetrieveUserPrivilegesRequest req = new RetrieveUserPrivilegesRequest();
                req.UserId = userId;
                RetrieveUserPrivilegesResponse resp = 
                    (RetrieveUserPrivilegesResponse)adminAdminService3.ExecuteRaw(req);
                return new InternalRolePrivilegeArray(resp.RolePrivileges);
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetUserPrivileges ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetUserPrivileges Sx", sex);

            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetUserPrivileges ex", ex);
            }
        }

        /// <summary>
        /// Returns the current user's access rights on one record, given by entity name and id. The
        /// result is cached per entity, record, user and CRM version with InsertLong. The cached
        /// value is the boxed AccessRights enum, so it is unboxed as AccessRights first and then
        /// converted to InternalCrmAccessRights. That conversion goes by underlying numeric value,
        /// so the two enums must use matching values for the flags to line up.
        /// </summary>
        public override InternalCrmAccessRights GetAccessRights(string EntName, Guid wGuid)
        {
            // ReadAccess is only a starting value: every catch below rethrows, so the method
            // returns either the server's answer or nothing at all.
            AccessRights ar = AccessRights.ReadAccess;
            string cacheIdx = string.Format("GetAccessRights_{0}_{1}_{2}_{3}", EntName, wGuid, userId, CrmVersion);

            if (Cache.CurrentCache.Exists(cacheIdx))
            {
                return (InternalCrmAccessRights)(AccessRights)Cache.CurrentCache.Get(cacheIdx);
            }

            try
            {

                // The principal is the wrapper's own user, which makes the answer specific to
                // userId; this is why userId is part of the cache key.
                SecurityPrincipal sp = new SecurityPrincipal();

                sp.Type = SecurityPrincipalType.User;
                sp.PrincipalId = userId;
                TargetOwnedDynamic tod = new TargetOwnedDynamic();

                tod.EntityName = EntName;
                tod.EntityId = wGuid;
                RetrievePrincipalAccessRequest req = new RetrievePrincipalAccessRequest();

                req.Principal = sp;
                req.Target = tod;
                RetrievePrincipalAccessResponse resp = (RetrievePrincipalAccessResponse) adminService3.ExecuteRaw(req);
                ar = resp.AccessRights;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetAccesRights UserName : {0}, AccessRights : {1}", this.userName, ar), CRMTraceSwitch.Sw.Info);
                }
                // The entry is written only after the server has answered, so a failed request
                // never leaves a cached value behind.
                Cache.CurrentCache.InsertLong(cacheIdx, ar);
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAccesRights  ex: {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException crmex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAccesRights ex: {0}", crmex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAccesRights ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            return (InternalCrmAccessRights)ar;
        }

        /// <summary>
        /// Filters the entity's privileges down to those whose PrivilegeType equals pType and
        /// returns them in a new list. The list is empty when none match. Because the source array
        /// comes from GetEntityPrivilegesRaw, repeated calls for the same entity are served from
        /// the cache.
        /// </summary>
        private List<SecurityPrivilege> GetEntityPrivilegesForRight(string EntName, PrivilegeType pType)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  GetEntityPrivilegesForRight BEG EntName: [{0}],  PrivilegeType: {1}"
                    , EntName, pType),
                                CRMTraceSwitch.Sw.Info);
            }
            SecurityPrivilege[] pp = this.GetEntityPrivilegesRaw(EntName);

            List<SecurityPrivilege> lp = new List<SecurityPrivilege>();

            foreach (SecurityPrivilege p in pp)
            {
                if (p.PrivilegeType == pType)
                {
                    lp.Add(p);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  GetEntityPrivilegesForRight found Name: {0}."
                            , p.Name),
                                        CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  GetEntityPrivilegesForRight END EntName: {0},  PrivilegeType: {1}, Count: {2}"
                    , EntName, pType, lp.Count),
                                CRMTraceSwitch.Sw.Info);
            }
            return lp;
        }

        /// <summary>
        /// Returns true only when every privilege of the given type for the entity appears by name
        /// in the dictionary from GetAllUserPrivileges. The check stops at the first missing name.
        /// For example, if the entity's Read privilege is named "prvReadAccount" and the user's
        /// dictionary has no such key, the result is false. An entity with no privileges of that
        /// type yields true, because the loop has nothing to reject.
        /// </summary>
        private bool CheckPrivilege(string EntName, PrivilegeType pType)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  CheckPrivilege BEG EntName: {0},  PrivilegeType: {1}"
                    , EntName, pType),
                                CRMTraceSwitch.Sw.Info);
            }
            List<SecurityPrivilege> lst = GetEntityPrivilegesForRight(EntName, pType);

            // The user's privileges are keyed by privilege name, so each check below is a
            // dictionary lookup rather than a scan of the list.
            Dictionary<string, privilege> avp = GetAllUserPrivileges();
            foreach (SecurityPrivilege sp in lst)
            {
                if (!avp.ContainsKey(sp.Name))
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  CheckPrivilege END EntName: {0},  NOT found Name: {1}"
                      , EntName, sp.Name),
                                      CRMTraceSwitch.Sw.Info);
                    }
                    return false;
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3  CheckPrivilege END OK EntName: {0}."
                    , EntName),
                                CRMTraceSwitch.Sw.Info);
            }
            return true;
        }
        /// <summary>
        /// Maps the SELTATIXRights value to a check. Read, Add, Write and Delete become the Read,
        /// Create, Write and Delete privilege types passed to CheckPrivilege. Edit and Admin are
        /// decided by role membership. Any other value matches no case and leaves the result false.
        /// Exceptions are traced and rethrown as they are.
        /// </summary>
        public override bool HasPermissions(string EntName, SELTATIXRights r)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 HasPermissions EntName: [{0}],  SELTATIXRights: {1}", EntName, r),
                                CRMTraceSwitch.Sw.Info);
            }
            bool hasPermissions = false;
            try
            {
                switch (r)
                {
                    case SELTATIXRights.ReadAccess:
                        hasPermissions = this.CheckPrivilege(EntName, PrivilegeType.Read);
                        break;
                    case SELTATIXRights.AddAccess:
                        hasPermissions = this.CheckPrivilege(EntName, PrivilegeType.Create);
                        break;
                    case SELTATIXRights.WriteAccess:
                        hasPermissions = this.CheckPrivilege(EntName, PrivilegeType.Write);
                        break;
                    case SELTATIXRights.DeleteAccess:
                        hasPermissions = this.CheckPrivilege(EntName, PrivilegeType.Delete);
                        break;
                    case SELTATIXRights.EditAccess:
                    // Edit and Admin share one branch: the user passes only if one of their role
                    // names, from GetStrUserRoles(userId), equals Config.CRMAdminRole. For
                    // example, roles ["Salesperson", "System Administrator"] with a configured
                    // admin role of "System Administrator" give true when i is 1.
                    case SELTATIXRights.AdminAccess:
                        // not available in crm3

                        string[] CRMRoles = GetStrUserRoles(userId);
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 HasPermissions EntName: {0},  SELTATIXRights: {1}, CRMRoles.Length: {2}, Config.CRMAdminRole :{3}", EntName, r, CRMRoles.Length, Config.CRMAdminRole), CRMTraceSwitch.Sw.Info);

                        }
                            for (int i = 0; i < CRMRoles.Length; i++)
                            {
                                string cRMRole = CRMRoles[i];
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 HasPermissions EntName: {0},  SELTATIXRights: {1}, i: {2}, CRMRoles[i]: {3}", EntName, r, i, cRMRole), CRMTraceSwitch.Sw.Info);

                                }
                                if (CRMTraceSwitch.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 HasPermissions EntName: {0},  SELTATIXRights: {1}, i: {2}, CRMRoles[i]: '{3}', Config.CRMAdminRole: '{4}'", EntName, r, i, cRMRole, Config.CRMAdminRole), CRMTraceSwitch.Sw.Info);

                                }
                                // The string == operator compares ordinally and is case-sensitive,
                                // so the configured name must match the role name exactly. The
                                // break below leaves only the for loop; the case's own break ends
                                // the switch.
                                if (cRMRole == Config.CRMAdminRole)
                                {
                                    hasPermissions = true;
                                    break;
                                }
                            }
                        break;
                }
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 HasPermissions  SoapException : {0}-{1}", sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (CRMWrapperException ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 HasPermissions ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 HasPermissions ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
            // The format indices are deliberately out of order: the result is placed first, then
            // userName-userId, then the entity name and the requested right.
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 HasPermissions result: {2}, {4}-{3} ,typename : {0}, SELTATIXRights : {1}"
                                , EntName, r, hasPermissions, userId, userName)
                                , CRMTraceSwitch.Sw.Info);
            }
            return hasPermissions;
        }
    }
}
