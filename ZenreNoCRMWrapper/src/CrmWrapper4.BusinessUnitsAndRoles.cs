/*
 * Reads CRM 4 metadata, business units and security roles through the admin and user service
 * proxies, and turns roles into "businessunit.role" strings for the application. Business unit and
 * role results are kept in the shared Cache.CurrentCache under keys built from the organization
 * name or user id plus CrmVersion, with spaces and commas replaced by underscores. GetBusinessUnit
 * and GetBusinessUnitName read through GetAllBusinessUnits, GetStrAllRoles builds on GetAllRoles,
 * and GetStrUserRoles and IsInCRMUserRoles build on GetUserRoles. The first call of each chain
 * queries the server, and later calls can be answered from the cache. Most methods log through
 * CRMTraceSwitch and wrap failures in CRMWrapperException, but GetAllBusinessUnits and GetAllRoles
 * rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using System.EnterpriseServices;
using System.Web.Services.Protocols;

// Logging pour ce service
using System.Diagnostics;

// Ceci sont les Namespace de l'assemblie CRMWrapper
using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.CRMWrapper.CRM4Meta;
using ZenreNo.Settings;

namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper4 : CRMWrapperBase
    {
        #region Methodes Metadata

        #region Timestamp

        /// <summary>
        /// Asks the admin metadata proxy for the current metadata timestamp and records it in
        /// LastTimestamp before returning it. There is no catch here, so any service failure
        /// reaches the caller unwrapped.
        /// </summary>
        public override string GetTimestamp()
        {
            RetrieveTimestampRequest request = new RetrieveTimestampRequest();
            // ExecuteRaw returns a general response that is cast to the timestamp response, so a
            // response of any other type throws InvalidCastException.
            RetrieveTimestampResponse response = (RetrieveTimestampResponse)adminMetaService4.ExecuteRaw(request);
            LastTimestamp = response.Timestamp;
            return response.Timestamp;
        }

        #endregion
        #region Boundary/low level

        /// <summary>
        /// METHODE DE BASSE NIVEAU INTERNE, VOIR RetrieveCrmMetadata
        /// Return CrmMetadata<code entityname</code>
        /// </summary>
        /// <returns></returns>
        /// <exception cref="CRMWrapperException "/>
        private CrmMetadata[] internalRetrieveMetadataRaw(MetadataItems f, bool isAdmin)
        {
            // Building the message is skipped unless verbose tracing is on, so the format call
            // costs nothing in normal runs.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]CRMWrapper4 internalRetrieveMetadataRaw BEG EntityFlags: {0}, isAdsmin: {1}",
                   f, isAdmin), CRMTraceSwitch.Sw.Info);

            CrmMetadata[] ret = null;
            try
            {
                // isAdmin only chooses which proxy sends the request; the flags in f are passed
                // through unchanged.
                if (isAdmin)
                {
                    ret = adminMetaService4.RetrieveMetadataRaw(f);
                }
                else
                {
                    ret = userMetaService4.RetrieveMetadataRaw(f);
                }
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format("[V]CRMWrapper4 internalRetrieveMetadataRaw END count: {0}",
                        ret.Length), CRMTraceSwitch.Sw.Info);
                return ret;
            }
            catch (SoapException e)
            {
                // The SOAP fault's Detail.InnerText holds the server-side error text, so it is
                // appended to the exception text. The same string is traced and becomes the
                // message of the CRMWrapperException, which keeps the SoapException as its inner
                // exception.
                String s = String.Format("[E]CRMWrapper4 internalRetrieveMetadataRaw  ex: {0}-{1}",
                          e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
            catch (CRMWrapperException)
            {
                // An exception that is already a CRMWrapperException is rethrown as is, so the
                // general catch below does not wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is wrapped as well, so a caller only needs to catch
                // CRMWrapperException here.
                String s = String.Format("[E]CRMWrapper4 internalRetrieveMetadataRaw ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
        }

        /// <summary>
        /// Retourne les metadatums d'une entité CRM
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        /// <exception cref="SoapException" />
        /// <exception cref="CRMWrapperException" />
        /// <exception cref="Exception" />
        public override InternalMetadata internalRetrieveMetadata(EntityInternalItems f, bool isAdmin)
        {
            // Works like the raw version above, but it goes through adminMetaService or
            // userMetaService and returns the wrapper's InternalMetadata shape. It wraps failures
            // in CRMWrapperException the same way.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]CRMWrapper4 internalRetrieveMetadata  EntityFlags: {0}, isAdsmin: {1}",
                    f, isAdmin), CRMTraceSwitch.Sw.Info);
            try
            {
                if (isAdmin)
                {
                    return adminMetaService.RetrieveMetadata(f);
                }
                return userMetaService.RetrieveMetadata(f);
            }
            catch (SoapException e)
            {
                String s = String.Format("[E]CRMWrapper4 internalRetrieveMetadata ex: {0}-{1}",
                          e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                String s = String.Format("[E]CRMWrapper4 internalRetrieveMetadata ex: {0}", e); // dom => .ToString()
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
        }

        #endregion

        #region Autres Metadatas
        /// <summary>
        /// Resolves an entity's numeric object type code by reading only the entity-level metadata,
        /// without its attributes or relationships. The lookup always goes through the admin proxy
        /// (isAdmin true), and the result is not cached here.
        /// </summary>
        public override int GetObjectTypeCode(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format("[V]CRMWrapper4 GetObjectTypeCode  entityName: {0}",
                    entityName), CRMTraceSwitch.Sw.Info);
            try
            {
                EntityMetadata f = internalRetrieveEntityMetadataRaw(entityName, EntityItems.EntityOnly, true);
                // ObjectTypeCode is a nullable CRM number, so Value gives the plain int returned
                // to the caller.
                int ret = f.ObjectTypeCode.Value;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format("[V]CRMWrapper4 GetObjectTypeCode  entityName: {0}, ObjectTypeCode: {1}",
                        entityName, ret), CRMTraceSwitch.Sw.Info);
                return ret;
            }
            catch (SoapException e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format("[E]CRMWrapper4 GetObjectTypeCode  ex: {0}-{1}",
                        e, e.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                // The thrown message is fixed text. The SOAP detail appears only in the trace and
                // in the inner exception.
                throw new CRMWrapperException("GetObjectTypeCode Sx", e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format("[E]CRMWrapper4 GetObjectTypeCode ex: {0}", e),
                        CRMTraceSwitch.Sw.Info); // dom => .ToString()
                throw new CRMWrapperException("GetObjectTypeCode ex", e);
            }
        }
        #endregion

        #region Métier, Sécurité, Worfklow
        /// <summary>
        /// Returns the buisness unit of the crmservice
        /// </summary>
        /// <returns></returns>
        /// <exception cref="SoapException"/>
        /// <exception cref="CRMWrapperException"/>
        /// <exception cref="Exception"/>
        public override SortedDictionary<Guid, ADNDynBusinessUnit> GetAllBusinessUnits()
        {
            // Example: OrganizationName "North Region, East" with CrmVersion "4.0" gives the key
            // "GetAllBusinessUnits_North_Region__East_4.0", because the comma and each space
            // become underscores.
            String key = String.Format("GetAllBusinessUnits_{0}_{1}",
                OrganizationName, CrmVersion).Replace(' ', '_').Replace(',', '_');

            // A cache hit returns the stored dictionary without querying CRM, and it also leaves
            // _InnerBusinessUnit untouched. That field is only set in the loop below, on a cache
            // miss.
            if (Cache.CurrentCache.Exists(key))
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]CRMWrapper4 GetAllBusinessUnits found in cache.",
                        CRMTraceSwitch.Sw.Info);
                return (SortedDictionary<Guid, ADNDynBusinessUnit>)
                    Cache.CurrentCache.Get(key);
            }

            BusinessEntity[] entCol = null;
            SortedDictionary<Guid, ADNDynBusinessUnit> ret = new SortedDictionary<Guid, ADNDynBusinessUnit>();
            try
            {

                // Cree la requete
                QueryExpression request = new QueryExpression();
                request.EntityName = EntityName.businessunit.ToString();
                // All columns are requested so that ADNDynBusinessUnit can read the name, the id
                // and the parent unit from each record.
                request.ColumnSet = new AllColumns();

                // break if is disabled
                ConditionExpression c = new ConditionExpression();
                // The condition isdisabled != true keeps only enabled units. Disabled units are
                // therefore missing from the dictionary, and lookups by their id behave as if the
                // unit did not exist.
                c.AttributeName = "isdisabled";
                c.Operator = ConditionOperator.NotEqual;
                c.Values = new Object[] { true };

                request.Criteria = new FilterExpression();
                // The And operator has no effect with a single condition, but the filter needs one
                // set.
                request.Criteria.FilterOperator = LogicalOperator.And;
                request.Criteria.Conditions = new ConditionExpression[] { c };

                // perform the fetch.
                RetrieveMultipleRequest crmService = new RetrieveMultipleRequest();
                crmService.Query = request;
                // Results come back as DynamicEntity objects, which the loop below casts to.
                // Without this flag, the cast at entCol[i] would fail.
                crmService.ReturnDynamicEntities = true;

                RetrieveMultipleResponse rmr =
                    (RetrieveMultipleResponse)adminService4.ExecuteRaw(crmService);
                entCol = rmr.BusinessEntityCollection.BusinessEntities;
                // GetUpperBound(0) is Length - 1. Example: 3 units give 2, so the loop runs for i
                // = 0, 1 and 2. An empty result gives -1, so the loop never runs.
                int upperBound = entCol.GetUpperBound(0);
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllBusinessUnits upperBound(0): {0}",
                        upperBound), CRMTraceSwitch.Sw.Info);
                for (int i = 0; i <= upperBound; i++)
                {
                    DynamicEntity rset = (DynamicEntity)entCol[i];
                    InternalDynamicEntity ident = new InternalDynamicEntity(rset);
                    // Each record is wrapped first as InternalDynamicEntity and then as
                    // ADNDynBusinessUnit, which exposes the fields used below.
                    ADNDynBusinessUnit f = new ADNDynBusinessUnit(this, ident, null, null);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetAllBusinessUnits Adding: {0}, parent: {1}",
                            f.name, f.parentbusinessunitid == Guid.Empty ? String.Empty : f.parentbusinessunitName), CRMTraceSwitch.Sw.Info);
                    // A unit with no parent (Guid.Empty) is kept in _InnerBusinessUnit. If several
                    // units have no parent, the last one read wins.
                    if (f.parentbusinessunitid == Guid.Empty)
                        _InnerBusinessUnit = f;
                    // The dictionary is keyed by businessunitid, so it iterates in Guid order. Add
                    // throws on a repeated id, and the general catch below logs that and rethrows.
                    ret.Add(f.businessunitid, f);
                }
 
                // Note that we don't cache if there are 0 entries.
                if (ret.Count > 0)
                    Cache.CurrentCache.InsertLong(key, ret);
            }
            catch (SoapException e)
            {
                String s = String.Format("[E]CRMWrapper4 GetAllBusinessUnits  ex: {0}-{1}",
                            e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                // Unlike most methods in this class, the original SoapException is rethrown
                // unwrapped after logging, which is why SoapException is listed in the doc
                // comment.
                throw;
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                String s = String.Format("[E]CRMWrapper4 GetAllBusinessUnits ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw;
            }
            // On a cache miss this is the freshly built dictionary. When no unit was found, it is
            // empty and was not cached, so the next call queries CRM again.
            return ret;
        }

        /// <summary>
        /// return the buisness unit of the crmservice
        /// </summary>
        /// <returns></returns>
        /// <exception cref="SoapException"/>
        /// <exception cref="CRMWrapperException"/>
        /// <exception cref="Exception"/>
        public override ADNDynBusinessUnit GetBusinessUnit(Guid businessunitid)
        {
            // Looks up a single unit in the full business unit dictionary, which is usually
            // cached. An unknown or disabled id returns null rather than throwing.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetBusinessUnit businessunitid: {0}",
                    businessunitid), CRMTraceSwitch.Sw.Info);
            // On a cache miss this call runs the full business unit query, and any failure from it
            // propagates to the caller.
            SortedDictionary<Guid, ADNDynBusinessUnit> coll = GetAllBusinessUnits();
            if (coll.ContainsKey(businessunitid))
                return coll[businessunitid];
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetBusinessUnit NOT FOUND businessunitid: {0}",
                    businessunitid), CRMTraceSwitch.Sw.Info);
            return null;
        }

        /// <summary>
        /// Retourne le nom d'unite d'affaire asscociésssums au ID, si production Guid.Empty retourne
        /// string vide
        /// </summary>
        /// <param name="businessunitid"></param>
        /// <returns></returns>
        /// <exception cref="SoapException"/>
        /// <exception cref="CRMWrapperException"/>
        /// <exception cref="Exception"/>
        public override string GetBusinessUnitName(Guid businessunitid)
        {
            // Returns String.Empty for an id that is not in the dictionary. The role-formatting
            // methods below rely on that empty string to skip roles whose unit cannot be named.
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetBusinessUnitName businessunitid: {0}",
                    businessunitid), CRMTraceSwitch.Sw.Info);
            SortedDictionary<Guid, ADNDynBusinessUnit> coll = GetAllBusinessUnits();
            if (coll.ContainsKey(businessunitid))
                return coll[businessunitid].name;
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetBusinessUnitName NOT FOUND businessunitid: {0}",
                    businessunitid), CRMTraceSwitch.Sw.Info);
            return String.Empty;
        }

        /// <summary>
        /// Retieve all CRM Roles
        /// <exception cref="SoapException"/>
        /// <exception cref="CRMWrapperException"/>
        /// <exception cref="Exception"/>
        /// </summary>
        /// <returns>Returns an arra of BusinessEntities</returns>
        public override InternalBusinessEntityArray GetAllRoles()
        {
            // Same key scheme as GetAllBusinessUnits with a different prefix, so roles are cached
            // once per organization and version.
            String key = String.Format("GetAllRoles_{0}_{1}",
                OrganizationName, CrmVersion).Replace(' ', '_').Replace(',', '_');
            if (Cache.CurrentCache.Exists(key))
            {
                // A cache hit returns the stored array wrapper directly and writes no trace.
                return (InternalBusinessEntityArray)
                    Cache.CurrentCache.Get(key);
            }

            BusinessEntity[] rolCol = null;
            InternalBusinessEntityArray ret = null;
            try
            {

                // Cree la requete
                QueryExpression request = new QueryExpression();
                request.EntityName = EntityName.role.ToString();
                request.ColumnSet = new AllColumns();

                // Cree la condition que les roles soit non null
                ConditionExpression c = new ConditionExpression();
                // roleid is the primary key and is never null, so this NotNull condition matches
                // every role, and the query returns all roles of the organization.
                c.AttributeName = "roleid";
                c.Operator = ConditionOperator.NotNull;

                request.Criteria = new FilterExpression();
                request.Criteria.FilterOperator = LogicalOperator.And;
                request.Criteria.Conditions = new ConditionExpression[] { c };

                // perform the fetch.
                RetrieveMultipleRequest crmService = new RetrieveMultipleRequest();
                // ReturnDynamicEntities is left unset, so the entities come back typed as role,
                // which GetStrAllRoles relies on when it casts each entry to role.
                crmService.Query = request;

                RetrieveMultipleResponse rmr =
                    (RetrieveMultipleResponse)adminService4.ExecuteRaw(crmService);
                rolCol = rmr.BusinessEntityCollection.BusinessEntities;
                // The raw array is wrapped before caching. Callers read it back through Content.
                ret = new InternalBusinessEntityArray(rolCol);

                // Note that we don't cache if there are 0 entries.
                if (rolCol.GetUpperBound(0) >= 0)
                    Cache.CurrentCache.InsertLong(key, ret);

            }
            catch (SoapException e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllRoles  ex: {0}-{1}",
                        e, e.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                throw;
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetAllRoles ex: {0}", e),
                        CRMTraceSwitch.Sw.Info);
                throw;
            }
            // ret is null only if the try block threw, and in that case the exception has already
            // propagated.
            return ret;
        }

        /// <summary>
        /// formatte application specific of all crm roles bu,role
        /// </summary>
        /// <returns></returns>
        public override string[] GetStrAllRoles()
        {
            // The prefix is followed directly by the organization name. Example: "North Region"
            // and "4.0" give the key "GetStrAllRolesTabNorth_Region_4.0".
            String key = String.Format("GetStrAllRolesTab{0}_{1}",
                OrganizationName, CrmVersion).Replace(' ', '_').Replace(',', '_');
            if (Cache.CurrentCache.Exists(key))
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]CRMWrapper4 GetStrAllRoles[] found in cache.", CRMTraceSwitch.Sw.Info);
                // The cached value is the finished, sorted string array, so neither the roles nor
                // the business units are read again.
                return (String[])Cache.CurrentCache.Get(key);
            }

            // provide
            BusinessEntity[] entCol = null;
            InternalBusinessEntityArray ias;
            try
            {
                // GetAllRoles may itself answer from the cache. It rethrows SoapException
                // unwrapped, and the catch below converts that into CRMWrapperException.
                ias = GetAllRoles();
                entCol = (BusinessEntity[])ias.Content;
            }
            catch (SoapException e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetStrRoles sex: {0}-{1}",
                        e, e.Detail.InnerText), CRMTraceSwitch.Sw.Info); // dom => .ToString())
                throw new CRMWrapperException("GetStrAllRoles Sx", e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetStrRoles ex: {0}", e),
                        CRMTraceSwitch.Sw.Info); // dom => .ToString())
                throw new CRMWrapperException("GetStrAllRoles ex", e);
            }

            // on veut une liste alpha des roles.
            SortedDictionary<string, role> olist = new SortedDictionary<string, role>();
            // olist is keyed by the formatted "unit.role" text, so the output comes out sorted by
            // the default string comparer and each text appears only once.
            foreach (BusinessEntity be in entCol)
            {
                role r = (role)be;
                // Every role triggers a unit-name lookup, but after the first call those lookups
                // are served from the cached business unit dictionary.
                string bu = GetBusinessUnitName(r.businessunitid.Value);
                // An empty name also comes back for a disabled unit, because GetAllBusinessUnits
                // excludes disabled units, so roles of disabled units are dropped too.
                if (bu == String.Empty) // can happen if bu no longer exists (deleted from crm)
                    continue;
                // Example: a role named "Manager" in the unit "Sales" becomes "Sales.Manager".
                string roleKey = String.Format("{0}.{1}", bu, r.name);

                // Si pas deja existant on l'ajoute a la liste
                if (!olist.ContainsKey(roleKey))
                {
                    // When two units share a name and each has a role with the same name, both
                    // produce the same key. Only the first one read is kept.
                    olist.Add(roleKey, r);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 UserName : {0}, role : {1}",
                            userName, roleKey), CRMTraceSwitch.Sw.Info);
                }
            }

            // on s-en sert pour allimenter un tableau de string
            string[] ret = new string[olist.Count];
            // i ends equal to olist.Count, so the array is filled exactly, and i also serves as
            // the role count for the trace and the cache test.
            int i = 0;
            StringBuilder sb = new StringBuilder();
            // Enumerating the SortedDictionary yields its keys in sorted order, so ret is
            // alphabetical.
            foreach (KeyValuePair<string, role> kvp in olist)
            {
                ret[i++] = kvp.Key;
                // The dash-separated list is built only for the verbose trace. Example:
                // "Sales.Clerk-Sales.Manager-".
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    sb.AppendFormat("{0}-", kvp.Key);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetStrAllRoles:  {0}, nbroles: {1}",
                    sb.ToString(), i), CRMTraceSwitch.Sw.Info);

            // Note that we don't cache if there are 0 entries.
            if (i > 0)
                Cache.CurrentCache.InsertLong(key, ret);

            // When no role survived the filtering, this is an empty array that was not cached.
            return ret;

        }

        /// <summary>
        /// Retieve the BusinessEntities wich defines the different Column of the systemuserroles
        /// Notez a voir un connecté les appels au LookupService doivent passer via un proxy qui
        /// s'identfie avec des privilèges Administrateur CRM
        /// <exception cref="SoapException"/>
        /// <exception cref="CRMWrapperException"/>
        /// <exception cref="Exception"/>
        /// </summary>
        /// <param name="UserID2Test"> userid de l'utilisateur connecté</param>
        /// <returns>Returns Businessentity[] of the role containing</returns>
        public override InternalBusinessEntityArray GetUserRoles(Guid UserID2Test)
        {
            // The key holds the user id rather than the organization name. A Guid's text contains
            // hyphens but no spaces or commas, so the Replace calls leave that part unchanged.
            String key = String.Format("GetUserRoles_{0}_{1}",
                UserID2Test, CrmVersion).Replace(' ', '_').Replace(',', '_');

            if (Cache.CurrentCache.Exists(key))
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper4 GetUserRoles found in cache ckey: {0}", key), CRMTraceSwitch.Sw.Info);
                // A cached hit returns the same wrapper that GetStrUserRoles and IsInCRMUserRoles
                // read their roles from.
                return (InternalBusinessEntityArray)Cache.CurrentCache.Get(key);
            }

            BusinessEntity[] entCol = null;
            InternalBusinessEntityArray ret = null;
            try
            {
                // Cree la requete
                QueryExpression request = new QueryExpression();
                request.EntityName = EntityName.role.ToString();
                request.ColumnSet = new AllColumns();

                // Cree la struct LinkedEntity
                LinkEntity le1 = new LinkEntity();
                // The first link joins role.roleid to the systemuserroles intersect table, which
                // pairs roles with users.
                le1.LinkFromEntityName = request.EntityName;
                le1.LinkFromAttributeName = "roleid";
                le1.LinkToEntityName = "systemuserroles";
                le1.LinkToAttributeName = "roleid";

                // Cree la struct LinkedEntity
                LinkEntity le2 = new LinkEntity();
                // The second link continues from systemuserroles.systemuserid to systemuser, so
                // the user condition can be applied at the end of the chain.
                le2.LinkFromEntityName = "systemuserroles";
                le2.LinkFromAttributeName = "systemuserid";
                le2.LinkToEntityName = EntityName.systemuser.ToString();
                le2.LinkToAttributeName = "systemuserid";

                // Cree la condition
                ConditionExpression c = new ConditionExpression();
                // The condition sits on the second link's criteria, so only roles joined to this
                // one user survive. The main query itself has no criteria.
                c.AttributeName = "systemuserid";
                c.Operator = ConditionOperator.Equal;
                c.Values = new Object[] { UserID2Test };

                le2.LinkCriteria = new FilterExpression();
                le2.LinkCriteria.Conditions = new ConditionExpression[] { c };

                // The links are nested as role → systemuserroles → systemuser. Attaching le2 to
                // the request directly would break the join path.
                le1.LinkEntities = new LinkEntity[] { le2 };
                request.LinkEntities = new LinkEntity[] { le1 };

                // perform the fetch.
                RetrieveMultipleRequest crmService = new RetrieveMultipleRequest();
                // ReturnDynamicEntities is not set, so the roles come back typed, and the callers
                // below cast them to role.
                crmService.Query = request;
                RetrieveMultipleResponse rmr =
                    (RetrieveMultipleResponse)adminAdminExecuteRaw(crmService);
                entCol = rmr.BusinessEntityCollection.BusinessEntities;
                ret = new InternalBusinessEntityArray(entCol);
                // Example: 2 roles give an upper bound of 1, so nb is 2. No roles give -1, so nb
                // is 0 and nothing is cached, and a user without roles is queried again on every
                // call.
                int nb = entCol.GetUpperBound(0) + 1;
                // Note that we don't cache if there are 0 entries.
                if (nb > 0)
                    Cache.CurrentCache.InsertLong(key, ret);
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetUserRoles  END userId: {0}, nbRoles: {1}",
                        UserID2Test, nb), CRMTraceSwitch.Sw.Info);
            }
            catch (SoapException e)
            {
                String s = String.Format("[E]CRMWrapper4 GetUserRoles  ex: {0}-{1}",
                    e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                // Every failure leaves this method as a CRMWrapperException, so GetStrUserRoles
                // and IsInCRMUserRoles only ever see that type from it.
                throw new CRMWrapperException(s, e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                String s = String.Format("[E]CRMWrapper4 GetUserRoles ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
            return ret;
        }

        /// <summary>
        /// Retourne les roles pour l'usager nnnnnn au formatte application specific:
        /// businessunit.role1;busssinessunit.role2;... allume le cache
        /// <exception cref="CRMWrapperException"/>
        /// </summary>
        /// <returns></returns>
        public override string[] GetStrUserRoles(Guid userId2Test)
        {
            // The key is per user and version, so each user's formatted role list is cached
            // separately from the raw list cached by GetUserRoles.
            String key = String.Format("GetStrUserRoles_{0}_{1}",
                userId2Test, CrmVersion).Replace(' ', '_').Replace(',', '_');

            if (Cache.CurrentCache.Exists(key))
            {
                if (CRMTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]CRMWrapper4 GetStrUserRoles found in cache ckey: {0}", key), CRMTraceSwitch.Sw.Info);
                return (string[])Cache.CurrentCache.Get(key);
            }

            BusinessEntity[] entCol = null;
            try
            {
                // The raw roles may come from the cache. Content is cast back to the array that
                // GetUserRoles wrapped.
                entCol = (BusinessEntity[])GetUserRoles(userId2Test).Content;
            }
            catch (SoapException e)
            {
                string s = String.Format("[E]CRMWrapper4 GetStrUserRoles  ex: {0}-{1}",
                    e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                string s = String.Format("[E]CRMWrapper4 GetStrUserRoles ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }

            // tabelau des roles
            string[] ret = new string[0];

            // Le string des roles
            string roles = String.Empty;

            // For a user with no roles, the loop is skipped and an empty array is returned without
            // caching.
            if (entCol.GetUpperBound(0) >= 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (BusinessEntity be in entCol)
                {
                    role r = (role)be;
                    // Roles whose unit name resolves to empty are left out, as in GetStrAllRoles.
                    string bu = GetBusinessUnitName(r.businessunitid.Value);
                    if (bu == String.Empty) // can happen if bu no longer exists (deleted from crm)
                        continue;
                    // Each entry ends with ';'. Example: "Sales.Manager;Sales.Clerk;". Splitting
                    // below with RemoveEmptyEntries drops the empty piece after the last ';'.
                    sb.AppendFormat("{0}.{1};", bu, r.name);
                }

                // extract roles
                roles = sb.ToString();

                // Sauvegarde localement si roles diff Empty (sinon pas trouvé)
                ret = roles.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // Entries keep the server's order and are not deduplicated. This runs whenever the
                // user has at least one role, so an empty array is cached if every role was
                // skipped.
                Cache.CurrentCache.InsertLong(key, ret);
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetStrUserRoles END UserId: {0}, roles: '{1}'",
                    userId2Test, roles), CRMTraceSwitch.Sw.Info);
            return ret;
        }

        /// <summary>
        /// Tests whether the user holds a role with the given name inside the business unit held in
        /// businessUnitId. Any unit prefix in role2Test is dropped before the comparison.
        /// </summary>
        public override bool IsInCRMUserRoles(string role2Test, Guid userId2Test)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IsInCRMUserRoles BEG role2Test: {0}.",
                    role2Test), CRMTraceSwitch.Sw.Info);
            bool ret = false;
            BusinessEntity[] entCol = null;
            try
            {
                // This reads the raw roles from GetUserRoles rather than the formatted strings, so
                // the unit is compared by id instead of by name.
                entCol = (BusinessEntity[])GetUserRoles(userId2Test).Content;
            }
            catch (SoapException e)
            {
                string s = String.Format("[E]CRMWrapper4 IsInCRMUserRoles ex: {0}-{1}",
                    e, e.Detail.InnerText);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }
            catch (CRMWrapperException)
            {
                throw;
            }
            catch (Exception e)
            {
                string s = String.Format("[E]CRMWrapper4 IsInCRMUserRoles ex: {0}", e);
                if (CRMTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(s, CRMTraceSwitch.Sw.Info);
                throw new CRMWrapperException(s, e);
            }

            // strip business unit from role, nota le role2Test
            // ne peut-être differente de celle l'usager connecté
            // voir l'assertion in GetUserRoles
            int i = role2Test.IndexOf('.');
            // Only text up to the first dot is removed. "Sales.Manager" becomes "Manager",
            // "Manager" stays as is, and "A.B.C" becomes "B.C", which then has to match a role
            // name containing a dot.
            if (i != -1)
                role2Test = role2Test.Substring(i + 1);

            if (CRMTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IsInCRMUserRoles reduced role2Test: '{0}'.",
                    role2Test), CRMTraceSwitch.Sw.Info);

            // With no roles, the loop is skipped and the method returns false.
            if (entCol.GetUpperBound(0) >= 0)
            {
                foreach (BusinessEntity be in entCol)
                {
                    role r = (role)be;
                    // Roles the user holds in other business units never match, even when the name
                    // is equal. The name test uses ==, an exact, case-sensitive comparison.
                    if (r.businessunitid.Value == businessUnitId)
                        if (r.name == role2Test)
                        {
                            if (CRMTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IsInCRMUserRoles role2Test: '{0}' found.",
                                    role2Test), CRMTraceSwitch.Sw.Info);
                            ret = true;
                            // The first match ends the search, since one match is enough to return
                            // true.
                            break;
                        }
                }
            }
            // The closing trace is written at info level, not only when verbose tracing is on.
            if (CRMTraceSwitch.Sw.TraceInfo)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IsInCRMUserRoles END roles: '{0}', ret: {1}",
                    role2Test, ret), CRMTraceSwitch.Sw.Info);
            return ret;
        }

        #endregion
        #endregion
    }
}
