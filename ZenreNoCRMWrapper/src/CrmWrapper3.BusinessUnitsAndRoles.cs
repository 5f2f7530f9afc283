/*
 * Reads business units, roles and user privileges from a CRM 3 server with RetrieveMultiple
 * queries, and caches each result set under a key built from a user id or OrganizationName plus
 * CrmVersion. GetAllBusinessUnits is the shared lookup: GetBusinessUnit and GetBusinessUnitName
 * read its map, and the role-string methods call GetBusinessUnitName once per role to build
 * "BusinessUnitName.RoleName" entries. GetUserRoles feeds both GetStrUserRoles and
 * IsInCRMUserRoles. No method caches an empty result, so a lookup that finds nothing goes back to
 * the server on every call. GetAllBusinessUnits also sets _InnerBusinessUnit, but only when it
 * actually queries the server.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Services.Protocols;
using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.CRMWrapper
{

public partial class CrmWrapper3:CRMWrapperBase
{
    /// <summary>
    /// Builds a map from privilege name to privilege for the wrapper's current userId. It joins
    /// privilege to systemuser through roleprivileges and systemuserroles, so it covers every
    /// privilege reached through any of the user's roles. All three catch blocks log and rethrow
    /// the original exception unchanged.
    /// </summary>
    private Dictionary<string, privilege> GetAllUserPrivileges()
    {
        // The key is per user and per CrmVersion. The Replace calls turn any space or comma in the
        // formatted values into an underscore.
        string ckey = string.Format("GetAllUserPrivileges_{0}_{1}", userId, CrmVersion).Replace(' ', '_').Replace(',', '_');
        // On a hit, the cached dictionary is returned as is and no query is sent.
        if (Settings.Cache.CurrentCache.Exists(ckey))
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMWrapper3 GetAllUserPrivileges found in cache.", CRMTraceSwitch.Sw.Info);
            return (Dictionary<string, privilege>)Settings.Cache.CurrentCache.Get(ckey);
        }

        // This stays empty if the query returns no rows. It is the value returned on the success
        // path.
        Dictionary<string, privilege> _UserPrivileges = new Dictionary<string, privilege>();

        try
        {
            // AllColumns loads every privilege attribute; the name attribute is the one used below
            // as the key.
            QueryExpression query = new QueryExpression();
            query.EntityName = "privilege";

            AllColumns cols = new AllColumns();

            query.ColumnSet = cols;

            //join 3: queries privileges based on systemuser via systemuserroles and roleprivileges
            LinkEntity roleprivilegelink = new LinkEntity();
            // The chain matches privilege.privilegeid to roleprivileges.privilegeid, then
            // roleprivileges.roleid to systemuserroles.roleid, then systemuserroles.systemuserid
            // to systemuser.systemuserid. Only the last link carries the user filter.
            roleprivilegelink.LinkFromEntityName = "privilege";
            roleprivilegelink.LinkFromAttributeName = "privilegeid";
            roleprivilegelink.LinkToEntityName = "roleprivileges";
            roleprivilegelink.LinkToAttributeName = "privilegeid";

            LinkEntity systemuserrolelink = new LinkEntity();
            systemuserrolelink.LinkFromEntityName = "roleprivileges";
            systemuserrolelink.LinkFromAttributeName = "roleid";
            systemuserrolelink.LinkToEntityName = "systemuserroles";
            systemuserrolelink.LinkToAttributeName = "roleid";

            LinkEntity systemuserlink = new LinkEntity();
            systemuserlink.LinkFromEntityName = "systemuserroles";
            systemuserlink.LinkFromAttributeName = "systemuserid";
            systemuserlink.LinkToEntityName = "systemuser";
            systemuserlink.LinkToAttributeName = "systemuserid";

            ConditionExpression condition0 = new ConditionExpression();
            condition0.AttributeName = "systemuserid";
            condition0.Operator = ConditionOperator.Equal;
            // userId is the wrapper's field here, not a parameter, so the result always describes
            // the wrapper's own user.
            condition0.Values = new object[] { userId };

            systemuserlink.LinkCriteria = new FilterExpression();
            systemuserlink.LinkCriteria.Conditions = new ConditionExpression[] { condition0 };

            // The links are nested innermost first, each attached to the LinkEntities of the one
            // before it. Only roleprivilegelink is set on the query itself, so the chain runs
            // outward from privilege.
            systemuserrolelink.LinkEntities = new LinkEntity[] { systemuserlink };
            roleprivilegelink.LinkEntities = new LinkEntity[] { systemuserrolelink };
            query.LinkEntities = new LinkEntity[] { roleprivilegelink };

            //arbitrary user previleges list is retrieve via an impersonate webservice
            //in order to get arbitrary user privileges
            BusinessEntity[] bu;

            RetrieveMultipleRequest query3 = new RetrieveMultipleRequest();
            query3.Query = query;

            // Sent through adminAdminService3, not adminService3. ReturnDynamicEntities is left
            // unset, so the rows come back as typed entities, which is what lets the cast to
            // privilege below work.
            RetrieveMultipleResponse response = (RetrieveMultipleResponse)this.adminAdminService3.ExecuteRaw(query3);

            bu = response.BusinessEntityCollection.BusinessEntities;

            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetAllUserPrivileges bu.Length: {0}", bu.Length), CRMTraceSwitch.Sw.Info);

            // An empty result array gives zero iterations and an empty dictionary.
            for (int i = 0; i < bu.Length; i++)
            {
                privilege p = (privilege)bu[i];
                if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetAllUserPrivileges i: {0}, p.name: {1}", i, p.name), CRMTraceSwitch.Sw.Info);

                // A privilege granted by more than one of the user's roles comes back once per
                // role. For example, two roles that both grant the same privilege give two rows,
                // and only the first row is kept under that name.
                if (!_UserPrivileges.ContainsKey(p.name))
                {
                    _UserPrivileges.Add(p.name, p);

                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetAllUserPrivileges UserName: {0}, privilege: {1}", userName, p.name),
                            CRMTraceSwitch.Sw.Info);
                    }
                }
            }


            // Only a non-empty map is stored, here with InsertLong rather than the Insert used by
            // the other methods. A user with no privileges therefore triggers a query on every
            // call.
            if (_UserPrivileges.Count != 0)
                Settings.Cache.CurrentCache.InsertLong(ckey, _UserPrivileges);

        }
        catch (SoapException ex)
        {
            // Detail.InnerText carries the server-side error text that the SOAP fault message
            // alone does not show.
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllUserPrivileges  ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
            throw;
        }
        catch (CRMWrapperException ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            throw;
        }
        catch (Exception ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllUserPrivileges ex: {0}", ex), CRMTraceSwitch.Sw.Info);


            throw;
        }

        // Reached only when the query succeeded, since every catch block above rethrows.
        if (CRMTraceSwitch.Sw.TraceVerbose)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "[V]CRMWrapper3 GetAllUserPrivileges END UserName: {0}, Count: {1}", userName,
                _UserPrivileges.Count), CRMTraceSwitch.Sw.Info);
        }

        return _UserPrivileges;

    }


    /// <summary>
    /// Returns every business unit that is not disabled, keyed and sorted by businessunitid. The
    /// cache key is per OrganizationName and CrmVersion, so all users of one organization share it.
    /// </summary>
    public override SortedDictionary<Guid, ADNDynBusinessUnit> GetAllBusinessUnits()
    {
        // Unlike the privilege key, this key does no space or comma replacement.
        string ckey = string.Format("GetAllBusinessUnits_{0}_{1}", OrganizationName, CrmVersion);
        if (Settings.Cache.CurrentCache.Exists(ckey))
        {
            // A cache hit skips the loop below, so _InnerBusinessUnit is not set on this path.
            return
                (SortedDictionary<Guid, ADNDynBusinessUnit>)
                Settings.Cache.CurrentCache.Get(ckey);
        }
        BusinessEntity[] bArray = null;
        SortedDictionary<Guid, ADNDynBusinessUnit> _AliasBusinessUnits =
            new SortedDictionary<Guid, ADNDynBusinessUnit>();

        try
        {
            QueryExpression query = new QueryExpression();
            query.EntityName = EntityName.businessunit.ToString();
            AllColumns cols = new AllColumns();
            query.ColumnSet = cols;
            //fill all columns

            ConditionExpression condition0 = new ConditionExpression();
            condition0.AttributeName = "isdisabled";
            condition0.Operator = ConditionOperator.NotEqual;
            // NotEqual true drops disabled units. A role whose unit is disabled will therefore not
            // find its unit in this map, and GetBusinessUnitName returns an empty string for it.
            condition0.Values = new object[] { true };

            query.Criteria = new FilterExpression();
            query.Criteria.FilterOperator = LogicalOperator.And;
            query.Criteria.Conditions = new ConditionExpression[] { condition0 };

            RetrieveMultipleRequest retrieve = new RetrieveMultipleRequest();
            retrieve.Query = query;
            // Dynamic entities are requested here because ADNDynBusinessUnit is built from a
            // DynamicEntity wrapped in InternalDynamicEntity.
            retrieve.ReturnDynamicEntities = true;

            RetrieveMultipleResponse response = (RetrieveMultipleResponse)adminService3.ExecuteRaw(retrieve);
            bArray = response.BusinessEntityCollection.BusinessEntities;

            // GetUpperBound(0) is Length - 1, so the loop's <= bound covers every element. An
            // empty array gives -1 and no iterations.
            int bArray_UpperBound = bArray.GetUpperBound(0);
            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetAllBusinessUnits upperBound(0): {0}", bArray_UpperBound), CRMTraceSwitch.Sw.Info);

            for (int i = 0; i <= bArray_UpperBound; i++)
            {
                DynamicEntity bUnit = (DynamicEntity)bArray[i];
                InternalDynamicEntity _bUnitInternal = new InternalDynamicEntity(bUnit);
                ADNDynBusinessUnit _bunit = new ADNDynBusinessUnit(this, _bUnitInternal);
                // A unit with an empty parent id is taken as the root. If several had an empty
                // parent, the last one processed would remain in _InnerBusinessUnit.
                if (_bunit.parentbusinessunitid == Guid.Empty)
                {
                    // no parent business unit: this is the root business unit
                    _InnerBusinessUnit = _bunit;
                }

                // Add throws ArgumentException on a repeated id. That exception is logged by the
                // general catch below and rethrown.
                _AliasBusinessUnits.Add(_bunit.businessunitid, _bunit);
            }

            // An empty map is not cached, so an organization with no enabled units is queried on
            // every call.
            if (_AliasBusinessUnits.Count > 0)
                Settings.Cache.CurrentCache.Insert(ckey, _AliasBusinessUnits);
        }
        catch (SoapException ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllBusinessUnits  ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
            throw;
        }
        catch (CRMWrapperException)
        {
            throw;
        }
        catch (Exception ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllBusinessUnits ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            throw;
        }

        return _AliasBusinessUnits;
    }



    /// <summary>
    /// Returns null when the id is not among the enabled units. The lookup may cost a server query
    /// when the unit map is not cached.
    /// </summary>
    public override ADNDynBusinessUnit GetBusinessUnit(Guid businessunitid)
    {
        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(
            string.Format(System.Globalization.CultureInfo.InvariantCulture, 
            "[V]CRMWrapper3 GetBusinessUnit businessunitid: {0}", 
            businessunitid), CRMTraceSwitch.Sw.Info);

        SortedDictionary<Guid, ADNDynBusinessUnit> _AliasBusinessUnits = GetAllBusinessUnits();

        if (_AliasBusinessUnits.ContainsKey(businessunitid)) return _AliasBusinessUnits[businessunitid];

        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(
            string.Format(System.Globalization.CultureInfo.InvariantCulture, 
            "[V]CRMWrapper3 GetBusinessUnit NOT FOUND businessunitid: {0}", 
            businessunitid), CRMTraceSwitch.Sw.Info);

        return null;
    }


    /// <summary>
    /// Returns the unit's name, or string.Empty for an unknown or disabled unit. This makes role
    /// strings built from it start with a bare ".", as in ".Sales".
    /// </summary>
    public override string GetBusinessUnitName(Guid businessunitid)
    {
        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetBusinessUnitName businessunitid: {0}", businessunitid), CRMTraceSwitch.Sw.Info);

        SortedDictionary<Guid, ADNDynBusinessUnit> _AliasBusinessUnits = GetAllBusinessUnits();

        if (_AliasBusinessUnits.ContainsKey(businessunitid)) return _AliasBusinessUnits[businessunitid].name;

        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetBusinessUnitName NOT FOUND businessunitid: {0}", businessunitid), CRMTraceSwitch.Sw.Info);

        return string.Empty;
    }


    /// <summary>
    /// Returns every role in the organization, cached per OrganizationName and CrmVersion.
    /// Exceptions are logged and rethrown unwrapped, unlike GetUserRoles.
    /// </summary>
    public override InternalBusinessEntityArray GetAllRoles()
    {
        string ckey = string.Format("GetAllRoles_{0}_{1}", OrganizationName, CrmVersion);
        if (Settings.Cache.CurrentCache.Exists(ckey))
        {
            return (InternalBusinessEntityArray)Settings.Cache.CurrentCache.Get(ckey);
        }
        InternalBusinessEntityArray rolesin = null;

        try
        {
            QueryExpression query = new QueryExpression();
            query.EntityName = EntityName.role.ToString();
            AllColumns cols = new AllColumns();
            query.ColumnSet = cols;

            // The only criterion is that roleid is present; no role filter is applied beyond that.
            ConditionExpression conditionroleid = new ConditionExpression();
            conditionroleid.AttributeName = "roleid";
            conditionroleid.Operator = ConditionOperator.NotNull;

            query.Criteria = new FilterExpression();
            query.Criteria.FilterOperator = LogicalOperator.And;
            query.Criteria.Conditions = new ConditionExpression[] { conditionroleid };

            RetrieveMultipleRequest retrieve = new RetrieveMultipleRequest();
            retrieve.Query = query;

            RetrieveMultipleResponse response = (RetrieveMultipleResponse)adminService3.ExecuteRaw(retrieve);
            // ReturnDynamicEntities is left unset, so Content holds typed role entities.
            // GetStrAllRoles relies on this when it casts each one to role.
            rolesin = new InternalBusinessEntityArray(response.BusinessEntityCollection.BusinessEntities);

            // Upper bound >= 0 means at least one role was returned, so an empty list is not
            // cached.
            if (response.BusinessEntityCollection.BusinessEntities.GetUpperBound(0) >= 0)
            {
                Settings.Cache.CurrentCache.Insert(ckey, rolesin);
            }

        }
        catch (SoapException ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllRoles  ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
            throw;
        }
        catch (CRMWrapperException)
        {
            throw;
        }
        catch (Exception ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetAllRoles ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            throw;
        }

        return rolesin;
    }

    /// <summary>
    /// Turns all organization roles into a sorted, duplicate-free array of
    /// "BusinessUnitName.RoleName" strings. The array itself is not cached; it is rebuilt each call
    /// from the cached roles and units. Soap and general exceptions are wrapped in
    /// CRMWrapperException.
    /// </summary>
    public override string[] GetStrAllRoles()
    {

        BusinessEntity[] roles = null;

        InternalBusinessEntityArray internalroles;
        try
        {
            internalroles = GetAllRoles();

            // Content is cast back to the raw BusinessEntity array that GetAllRoles wrapped.
            roles = (BusinessEntity[])internalroles.Content;
        }
        catch (SoapException ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetStrRoles  ex: {0}-{1}", ex, ex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException("GetStrAllRoles Sx", ex);
        }
        catch (CRMWrapperException)
        {
            throw;
        }
        catch (Exception ex)
        {
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetStrRoles ex: {0}", ex), CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException("GetStrAllRoles ex", ex);
        }

        // A SortedDictionary keyed by the combined string both removes duplicates and orders the
        // output by the default string comparer.
        SortedDictionary<string, role> _AliasUserRoles = new SortedDictionary<string, role>();
        foreach (BusinessEntity bEntityRole in roles)
        {
            role r = (role)bEntityRole;
            // Each role triggers a lookup in the business unit map. Only the first lookup can
            // reach the server; later ones hit the cache if the map was cached.
            string buname = GetBusinessUnitName(r.businessunitid.Value);
            string s = string.Format("{0}.{1}", buname, r.name);
            // Two roles of the same name in units A and B give "A.Sales" and "B.Sales" and are
            // both kept. Two such roles in units missing from the map both become ".Sales", and
            // only the first is kept.
            if (!_AliasUserRoles.ContainsKey(s))
            {
                _AliasUserRoles.Add(s, r);
                if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 UserName : {0}, role : {1}", userName, s), CRMTraceSwitch.Sw.Info);
            }
        }

        // Sized to the number of distinct strings, so k ends exactly at aRoles.Length.
        string[] aRoles = new string[_AliasUserRoles.Count];

        int k = 0;
        StringBuilder sb = new StringBuilder();

        foreach (KeyValuePair<string, role> item in _AliasUserRoles)
        {
            aRoles[k++] = item.Key;
            // The dash-separated list is only built when verbose tracing is on, since it is used
            // only for the trace line below.
            if (CRMTraceSwitch.Sw.TraceVerbose) sb.AppendFormat("{0}-", item.Key);
        }

        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetStrAllRoles  {0}, nbroles : {1}", sb.ToString(), k), CRMTraceSwitch.Sw.Info);

        return aRoles;
    }

    /// <summary>
    /// Returns the roles assigned to userId2Test through the role to systemuserroles to systemuser
    /// join, cached per user id and CrmVersion. Any failure reaches the caller as
    /// CRMWrapperException.
    /// </summary>
    public override InternalBusinessEntityArray GetUserRoles(Guid userId2Test)
    {
        string ckey = string.Format("GetUserRoles_{0}_{1}", userId2Test, CrmVersion);
        if (Settings.Cache.CurrentCache.Exists(ckey))
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserRoles found in cache ckey: {0}", ckey), CRMTraceSwitch.Sw.Info);
            return (InternalBusinessEntityArray)Settings.Cache.CurrentCache.Get(ckey);
        }

        InternalBusinessEntityArray rolesin = null;

        try
        {
            QueryExpression query = new QueryExpression();
            query.EntityName = EntityName.role.ToString();

            AllColumns cols = new AllColumns();

            query.ColumnSet = cols;

            LinkEntity systemusrrolelink = new LinkEntity();
            // query.EntityName was set to role just above, so this link starts from role.roleid.
            systemusrrolelink.LinkFromEntityName = query.EntityName;
            systemusrrolelink.LinkFromAttributeName = "roleid";
            systemusrrolelink.LinkToEntityName = "systemuserroles";
            systemusrrolelink.LinkToAttributeName = "roleid";

            LinkEntity systemuserlink = new LinkEntity();
            systemuserlink.LinkFromEntityName = "systemuserroles";
            systemuserlink.LinkFromAttributeName = "systemuserid";
            systemuserlink.LinkToEntityName = EntityName.systemuser.ToString();
            systemuserlink.LinkToAttributeName = "systemuserid";

            ConditionExpression condition0 = new ConditionExpression();
            condition0.AttributeName = "systemuserid";
            condition0.Operator = ConditionOperator.Equal;
            // The filter sits on the innermost link, so only roles linked to this user survive the
            // join.
            condition0.Values = new object[] { userId2Test };

            systemuserlink.LinkCriteria = new FilterExpression();
            systemuserlink.LinkCriteria.Conditions = new ConditionExpression[] { condition0 };

            systemusrrolelink.LinkEntities = new LinkEntity[] { systemuserlink };

            query.LinkEntities = new LinkEntity[] { systemusrrolelink };

            RetrieveMultipleRequest query3 = new RetrieveMultipleRequest();
            query3.Query = query;


            //arbitrary user roles list is retrieve via an impersonate webservice
            //in order to get arbitrary user roles
            RetrieveMultipleResponse response = (RetrieveMultipleResponse)this.adminAdminService3.ExecuteRaw(query3);
            // ReturnDynamicEntities is not set, so these are typed entities that callers cast to
            // role.
            BusinessEntity[] roles = response.BusinessEntityCollection.BusinessEntities;

            rolesin = new InternalBusinessEntityArray(roles);

            // GetUpperBound(0) + 1 equals the array length, which is 0 for an empty result. A user
            // without roles is therefore not cached.
            int nbRoles = roles.GetUpperBound(0) + 1;
            if (nbRoles > 0)
            {
                Settings.Cache.CurrentCache.Insert(ckey, rolesin);
            }

            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetUserRoles END userId: {0}, nbRoles: {1}", userId2Test, nbRoles), CRMTraceSwitch.Sw.Info);


        }
        catch (SoapException ex)
        {
            // The message includes the server's fault detail and becomes the CRMWrapperException
            // message, so callers never see the raw SoapException.
            string msg = string.Format("[E]CRMWrapper3 GetUserRoles  ex: {0}-{1}", ex, ex.Detail.InnerText);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }

        catch (CRMWrapperException)
        {
            throw;
        }

        catch (Exception ex)
        {
            string msg = string.Format("[E]CRMWrapper3 GetUserRoles ex: {0}", ex);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }

        return rolesin;
    }


    /// <summary>
    /// Builds "BusinessUnitName.RoleName" strings for one user in the server's row order, without
    /// sorting or removing duplicates. The array is cached under its own key, separately from the
    /// GetUserRoles cache.
    /// </summary>
    public override string[] GetStrUserRoles(Guid userId2Test)
    {
        string ckey = string.Format("GetStrUserRoles_{0}_{1}", userId2Test, CrmVersion);
        if (Settings.Cache.CurrentCache.Exists(ckey))
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetStrUserRoles found in cache ckey: {0}", ckey), CRMTraceSwitch.Sw.Info);
            return (string[])Settings.Cache.CurrentCache.Get(ckey);
        }

        BusinessEntity[] roles = null;

        try
        {
            // GetUserRoles already converts its failures to CRMWrapperException, which the second
            // catch passes on unchanged.
            roles = (BusinessEntity[])GetUserRoles(userId2Test).Content;
        }
        catch (SoapException ex)
        {
            string msg = string.Format("[E]CRMWrapper3 GetStrUserRoles  ex: {0}-{1}", ex, ex.Detail.InnerText);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }
        catch (CRMWrapperException)
        {
            throw;
        }
        catch (Exception ex)
        {
            string msg = string.Format("[E]CRMWrapper3 GetStrUserRoles ex: {0}", ex);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }

        // Returned as an empty array when the user has no roles. That empty result is not cached.
        string[] sroles = new string[] { };

        string s = string.Empty;

        if (roles.GetUpperBound(0) >= 0)
        {
            StringBuilder sb = new StringBuilder();
            foreach (BusinessEntity bEntityRole in roles)
            {
                role r = (role) bEntityRole;
                //.Value (proper semantic)
                string businessunitName = GetBusinessUnitName(r.businessunitid.Value);
                // Every entry ends with ';'. For example, roles Sales in unit A and Admin in unit
                // B give "A.Sales;B.Admin;". The split then yields "A.Sales", "B.Admin" and a
                // final empty string.
                sb.AppendFormat("{0}.{1};", businessunitName, r.name);

                //timestamp not available in Crm3 std.

            }

            s = sb.ToString();

            sroles = s.Split(";".ToCharArray());

            // Later calls get this exact array from the cache, including the trailing empty entry.
            Settings.Cache.CurrentCache.Insert(ckey, sroles);
        }

        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetStrUserRoles END UserId : {0}, roles : '{1}'", userId2Test, s), CRMTraceSwitch.Sw.Info);

        return sroles;
    }


    /// <summary>
    /// Tests whether userId2Test holds a role with the given name in the wrapper's own
    /// businessUnitId. Any business unit prefix in role2Test is dropped before the comparison. A
    /// null role2Test throws once the roles have been fetched.
    /// </summary>
    public override bool IsInCRMUserRoles(string role2Test, Guid userId2Test)
    {
        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsInCRMUserRoles role2Test: {0}.", role2Test), CRMTraceSwitch.Sw.Info);

        bool ret = false;

        BusinessEntity[] roles = null;

        try
        {
            roles = (BusinessEntity[])GetUserRoles(userId2Test).Content;
        }
        catch (SoapException ex)
        {
            string msg = string.Format("[E]CRMWrapper3 IsInCRMUserRoles ex: {0}-{1}", ex, ex.Detail.InnerText);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }
        catch (CRMWrapperException)
        {
            throw;
        }
        catch (Exception ex)
        {
            string msg = string.Format("[E]CRMWrapper3 IsInCRMUserRoles ex: {0}", ex);
            if (CRMTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
            throw new CRMWrapperException(msg, ex);
        }

        //reduces business unit names, not useful for Crm3 std
        int dotpos = role2Test.IndexOf('.');
        // Only the text after the first dot is kept: "A.Sales" becomes "Sales", and "X.Y.Z"
        // becomes "Y.Z". The prefix is not compared with anything.
        if (dotpos != -1)                       //if name contains "."
            role2Test = role2Test.Substring(dotpos + 1);		//reduces it, no business unit in crm3

        if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsInCRMUserRoles reduced role2Test: {0}.", role2Test), CRMTraceSwitch.Sw.Info);

        if (roles.GetUpperBound(0) >= 0)
        {
            foreach (BusinessEntity bEntityRole in roles)
            {
                role r = (role)bEntityRole;

                // The unit is matched against this.businessUnitId, not the unit named in
                // role2Test. Names are compared with == as an exact, case-sensitive match, and the
                // loop stops at the first hit.
                if (r.businessunitid.Value == this.businessUnitId && r.name == role2Test)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsInCRMUserRoles role2Test: {0} found.", role2Test), CRMTraceSwitch.Sw.Info);
                    ret = true;
                    break;
                }
            }
        }

        // Logged at the Info level, so the result is traced even when verbose tracing is off.
        if (CRMTraceSwitch.Sw.TraceInfo) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper3 IsInCRMUserRoles END rols: '{0}', ret: {1}", role2Test, ret), CRMTraceSwitch.Sw.Info);

        return ret;
    }
    
    /// <summary>
    /// Always returns this fixed text instead of a server value.
    /// </summary>
    public override string GetTimestamp()
    {
        return "No Time stamp in v3";
    }
}  //class
}  //namespace
