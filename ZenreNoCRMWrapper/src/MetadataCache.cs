/*
 * Caches the results of CRM metadata queries in a shared cache, so that repeated lookups for the
 * same connection skip the round trip to the server. Each of the four lookups builds a key from
 * its arguments plus the wrapper's service URL, organization name and CRM version, and stores an
 * object[] pair of { result, timestamp }. A cached pair is reused only while
 * wrapper.MetadataHasChanged reports the stored timestamp as still current. On a miss or a stale
 * entry the wrapper is queried, and the fresh result is stored with wrapper.LastTimestamp for
 * Config.CRMMetadataCacheTime minutes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZenreNo.CRMWrapper.Design;
using ZenreNo.Settings;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper {
	/// <summary>
	/// cache dei metadati utilizzati da CrmPropertyBag, e tutto quello che riguarda 
	/// i metadati utilizzati dal wrapper
	/// (seguendo lo schema del crmsdk)
	/// </summary>
	public class MetadataCache {
		/// <summary>
		/// Common prefix of every key written here; the other lookups append "2", "3" or "4" right
		/// after it so that their keys never collide with the per-entity keys.
		/// </summary>
		private const string CACHE_KEY="SELTATIXWrapperMetadataKey";

		/// <summary>
		/// All members are static, so the class is never instantiated.
		/// </summary>
		private MetadataCache() { }
		/// <summary>
		/// resetta la cache dei metadati
		/// </summary>
		public static void Reset() {
			// Passes only the shared prefix to RemoveAll, so a single call covers the entries of
			// all four lookups.
			Cache.CurrentCache.RemoveAll(CACHE_KEY);
		}

		/// <summary>
		/// ritorna i metadati di una entità
		/// </summary>
		/// <param name="entityName"></param>
		/// <param name="f"></param>
		public static EntityInternalMetadata GetEntityMetadata(CRMWrapperBase wrapper,string entityName,EntityInternalItems f,bool isAdmin) {
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetEntityMetadata BEG CACHE_KEY: {0}, entityName: {1}, f: {2}, isAdmin: {3}, CrmServiceUrl: {4}, OrganizationName: {5}, CrmVersion: {6}.",
				CACHE_KEY,entityName,f,isAdmin,wrapper.CrmServiceUrl,wrapper.OrganizationName,wrapper.CrmVersion),
				CRMTraceSwitch.Sw.Info);
			// Every argument that changes the result is part of the key, so different entities,
			// item sets, admin flags or servers never share an entry. Spaces and commas become
			// underscores; for example a value printed as "A, B" ends up as "A__B" in the key.
			string cacheKey=string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}",
				CACHE_KEY,entityName,f,isAdmin,wrapper.CrmServiceUrl,wrapper.OrganizationName,wrapper.CrmVersion).Replace(' ','_').Replace(',','_');

			// The cast assumes that only the object[] pairs built here are stored under these
			// keys.
			object[] Q=(object[])Cache.CurrentCache.Get(cacheKey);
			EntityInternalMetadata ret=null;
			// Q[1] is the timestamp saved together with the result; MetadataHasChanged decides
			// whether the cached copy is stale.
			if ( Q != null && ! wrapper.MetadataHasChanged((string)Q[1])) {
				//data nella cache valida, restituisco l'oggetto nella cache
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetEntityMetadata cache match entity: {0}, key: {1}.",
					entityName,cacheKey),
					CRMTraceSwitch.Sw.Info);
				return (EntityInternalMetadata)Q[0];
			}
			//data nella cache non valida, la leggo e poi la metto nella cache
			ret=wrapper.internalRetrieveEntityMetadata(entityName,f,isAdmin);
			// The timestamp is kept with the result so that later calls can pass it to
			// MetadataHasChanged.
			string t=wrapper.LastTimestamp;
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetEntityMetadata insert in cache entity: {0}, key: {1}, timestamp: {2}.",
				entityName,cacheKey,t),
				CRMTraceSwitch.Sw.Info);
			// The pair layout { value, timestamp } must match the Q[0] and Q[1] reads above.
			Q=new object[] { ret,t };
			Cache.CurrentCache.InsertMinutes(cacheKey,Q,Config.CRMMetadataCacheTime);
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				"[V]MetadataCache GetEntityMetadata END.",
				CRMTraceSwitch.Sw.Info);

			return ret;
		}

		/// <summary>
		/// ritorna la lista di tutti i metadati di tutte le entity disponibili
		/// </summary>
		/// <param name="f"></param>
		public static bool BuildEntitiesList(CRMWrapperBase wrapper,EntityInternalItems f,bool isAdmin,bool customOnly,ref SortedList<string,EntityConfig> Lst,EntityNameDelegate fn) {
			// The return value reports where Lst came from: true means it was replaced by the
			// cached list, and false means it was freshly built through fn.
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache BuildEntitiesList BEG isAdmin: {0}, customOnly: {1}, EntityInternalItems: {2}.",
				isAdmin,customOnly,f),
				CRMTraceSwitch.Sw.Info);

			// The entity name is absent from this key, because the list covers every entity; the
			// customOnly flag is included, since it changes which entities fn sees.
			string cacheKey=string.Format("{0}2_{1}_{2}_{3}_{4}_{5}_{6}",
				CACHE_KEY,f,isAdmin,customOnly,wrapper.CrmServiceUrl,wrapper.OrganizationName,wrapper.CrmVersion).Replace(' ','_').Replace(',','_');

			object[] Q=(object[])Cache.CurrentCache.Get(cacheKey);
			if ( Q != null && ! wrapper.MetadataHasChanged((string)Q[1])) {
				//data nella cache valida, restituisco l'oggetto nella cache
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache BuildEntitiesList cache match key: {0}.",cacheKey),
					CRMTraceSwitch.Sw.Info);
				// The caller's list reference is replaced by the cached instance, so changes the
				// caller makes to it also change the cache.
				Lst=(SortedList<string,EntityConfig>)Q[0];
				return true;
			} else {
				//data nella cache non valida, la leggo e poi la metto nella cache
				wrapper.IterateMetaEntities(f,isAdmin,customOnly,fn);
				string t=wrapper.LastTimestamp;
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache BuildEntitiesList END insert in cache key: {0}, timestamp: {1}.",cacheKey,t),
					CRMTraceSwitch.Sw.Info);
				// The caller's own Lst object is cached by reference, together with whatever fn
				// added to it during the iteration.
				Q=new object[] { Lst,t };
				Cache.CurrentCache.InsertMinutes(cacheKey,Q,Config.CRMMetadataCacheTime);
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache BuildEntitiesList END Count: {0}.",Lst.Count),
					CRMTraceSwitch.Sw.Info);
				return false;
			}
		}


		/// <summary>
		/// Returns CrmEntityListItem entries (display name, object type code, entity name). With
		/// useAll set they come from a metadata iteration; otherwise they come from GetEntityList,
		/// with each display name looked up separately.
		/// </summary>
		public static System.Collections.ArrayList GetAllEntities(CRMWrapperBase Wrapper,bool useAll) {
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetAllEntities BEG CACHE_KEY: {0}, useAll: {1}, CrmServiceUrl: {2}, OrganizationName: {3}, CrmVersion: {4}",
				CACHE_KEY,useAll,Wrapper.CrmServiceUrl,Wrapper.OrganizationName,Wrapper.CrmVersion),
				CRMTraceSwitch.Sw.Info);
			string cacheKey=string.Format("{0}3_{1}_{2}_{3}_{4}",
				CACHE_KEY,useAll,Wrapper.CrmServiceUrl,Wrapper.OrganizationName,Wrapper.CrmVersion).Replace(' ','_').Replace(',','_');
			object[] Q=(object[])Cache.CurrentCache.Get(cacheKey);
			if ( Q != null && ! Wrapper.MetadataHasChanged((string)Q[1])) {
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetAllEntities cache match key: {0}.",cacheKey),
					CRMTraceSwitch.Sw.Info);
				return (System.Collections.ArrayList)Q[0];
			} else {
				System.Collections.ArrayList AllEntities=new System.Collections.ArrayList();
				if ( useAll ) {
					// Arguments: entities only, admin access, custom entities excluded; the
					// display name arrives through the callback.
					Wrapper.IterateMetaEntities(EntityInternalItems.EntityOnly,true,false,delegate(string entityNm,string displayNm) {
						int Oc=Wrapper.GetObjectTypeCode(entityNm);
						CrmEntityListItem I=new CrmEntityListItem(displayNm,Oc,entityNm);
						AllEntities.Add(I);
					});
				} else {
					// This path calls GetDisplayName once for each entity name.
					System.Collections.Generic.List<string> objList = Wrapper.GetEntityList();
					foreach ( string objNm in objList ) {
						int Oc=Wrapper.GetObjectTypeCode(objNm);
						string eDisplayName=Wrapper.GetDisplayName(objNm);
						CrmEntityListItem I=new CrmEntityListItem(eDisplayName, Oc, objNm);
						AllEntities.Add(I);
					}
				}
				string t=Wrapper.LastTimestamp;
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetAllEntities END insert in cache Count: {0}, timestamp: {1}.",AllEntities.Count,t),
					CRMTraceSwitch.Sw.Info);
				Q=new object[] { AllEntities,t };
				Cache.CurrentCache.InsertMinutes(cacheKey,Q,Config.CRMMetadataCacheTime);
				// The same ArrayList instance is both cached and returned, so any change by a
				// caller alters later cache hits.
				return AllEntities;
			}
		}

		/// <summary>
		/// Builds a list of custom entities only, sorted and keyed by entity name.
		/// </summary>
		public static SortedList<string,CrmEntityListItem> GetCustomEntities(CRMWrapperBase Wrapper) {
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetCustomEntities BEG CACHE_KEY: {0}, CrmServiceUrl: {1}, OrganizationName: {2}, CrmVersion: {3}",
				CACHE_KEY,Wrapper.CrmServiceUrl,Wrapper.OrganizationName,Wrapper.CrmVersion),
				CRMTraceSwitch.Sw.Info);
			string cacheKey=string.Format("{0}4_{1}_{2}_{3}",
				CACHE_KEY,Wrapper.CrmServiceUrl,Wrapper.OrganizationName,Wrapper.CrmVersion).Replace(' ','_').Replace(',','_');
			object[] Q=(object[])Cache.CurrentCache.Get(cacheKey);
			if ( Q != null && ! Wrapper.MetadataHasChanged((string)Q[1])) {
				if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetCustomEntities cache match key: {0}.",cacheKey),
					CRMTraceSwitch.Sw.Info);
				return (SortedList<string,CrmEntityListItem>)Q[0];
			} 

			SortedList<string,CrmEntityListItem> AllEntities=new SortedList<string,CrmEntityListItem>(); 
			// The third argument true restricts the iteration to custom entities.
			Wrapper.IterateMetaEntities(EntityInternalItems.EntityOnly,true,true,delegate(string entityNm, string displayNm) {
				int Oc=Wrapper.GetObjectTypeCode(entityNm);
				CrmEntityListItem I=new CrmEntityListItem(displayNm,Oc,entityNm);
				// SortedList.Add throws ArgumentException if the same entity name is reported
				// twice, and in that case nothing is cached.
				AllEntities.Add(entityNm,I);
			});

			string t=Wrapper.LastTimestamp;
			if ( CRMTraceSwitch.Sw.TraceVerbose ) System.Diagnostics.Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,"[V]MetadataCache GetAllEntities END insert in cache Count: {0}, timestamp: {1}.",AllEntities.Count,t),
				CRMTraceSwitch.Sw.Info);
			// The cached instance is the one returned, so callers share it with later hits.
			Q=new object[] { AllEntities,t };
			Cache.CurrentCache.InsertMinutes(cacheKey,Q,Config.CRMMetadataCacheTime);
			return AllEntities;
		}

	}

}
