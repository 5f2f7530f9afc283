/*
 * Adapts the CRM 3 web-service proxies to the wrapper's version-neutral base classes.
 * Crm3WebService holds one CrmService proxy and Crm3MetadataWebService one MetadataService proxy;
 * each constructor creates the proxy and sets its URL and pre-authentication, and every property
 * reads or writes straight through to it. The override methods cast their Internal* argument (or
 * its Content) to the CRM 3 type, call the proxy, and wrap the result in the matching Internal*
 * type. The Raw methods take and return the CRM 3 types directly. Metadata calls first translate
 * EntityInternalItems bits into the CRM 3 flag enums.
 */
using System;
using System.Net;
using ZenreNo.CRMWrapper.CRM3Server;
using ZenreNo.CRMWrapper.CRM3Meta;

namespace ZenreNo.CRMWrapper {
	public class Crm3WebService : CrmWebService {
		private CrmService CrmServ3 = null;

		public string Url {
			get { return CrmServ3.Url; }
			set { CrmServ3.Url = value; }
		}

		public bool PreAuthenticate {
			get { return CrmServ3.PreAuthenticate; }
			set { CrmServ3.PreAuthenticate = value; }
		}

		public System.Net.ICredentials Credentials {
			get { return CrmServ3.Credentials; }
			set { CrmServ3.Credentials = value; }
		}

		public CallerId CallerIdValue {
			get { return CrmServ3.CallerIdValue; }
			set { CrmServ3.CallerIdValue = value; }
		}

		/// <summary>
		/// Credentials and CallerIdValue are left unset here; they can still be assigned later
		/// through the pass-through properties.
		/// </summary>
		public Crm3WebService(string wurl, bool wpreauth) {
			CrmServ3 = new CrmService();
			CrmServ3.Url = wurl;
			CrmServ3.PreAuthenticate = wpreauth;
		}

		public Crm3WebService(string wurl, bool wpreauth, ICredentials wicred) {
			CrmServ3 = new CrmService();
			CrmServ3.Url = wurl;
			CrmServ3.PreAuthenticate = wpreauth;
			CrmServ3.Credentials = wicred;
		}

		/// <summary>
		/// The new CallerId must be stored on the proxy before CallerGuid is set, because the next
		/// line reads it back through CrmServ3.CallerIdValue. Requests then go out with adminUserId
		/// as the caller id.
		/// </summary>
		public Crm3WebService(string wurl, bool wpreauth, ICredentials wicred, Guid adminUserId) {
			CrmServ3 = new CrmService();
			CrmServ3.Url = wurl;
			CrmServ3.PreAuthenticate = wpreauth;
			CrmServ3.Credentials = wicred;
			CrmServ3.CallerIdValue = new CallerId();
			CrmServ3.CallerIdValue.CallerGuid = adminUserId;
		}

		/// <summary>
		/// req.Content must hold a CRM 3 Request; any other object makes the cast throw
		/// InvalidCastException before the service is called. Update and Create likewise require a
		/// BusinessEntity in Content.
		/// </summary>
		public override InternalResponse Execute(InternalRequest req) {
			return new InternalResponse(CrmServ3.Execute((Request)req.Content));
		}

		public override void Update(InternalBusinessEntity be) {
			BusinessEntity beval = (BusinessEntity)be.Content;
			CrmServ3.Update(beval);
		}

		public override void Delete(string typename, Guid Id) {
			CrmServ3.Delete(typename, Id);
		}

		/// <summary>
		/// Unlike the entity methods, col is cast as a whole rather than through a Content
		/// property, and quer below is cast the same way.
		/// </summary>
		public override InternalBusinessEntity Retrieve(string typename, Guid Id, InternalColumnSetBase col) {
			return new InternalBusinessEntity(CrmServ3.Retrieve(typename, Id, (ColumnSetBase)col));
		}

		public override InternalBusinessEntityCollection RetrieveMultiple(InternalQueryBase quer) {
			return new InternalBusinessEntityCollection(CrmServ3.RetrieveMultiple((QueryBase)quer));
		}

		public override Guid Create(InternalBusinessEntity be) {
			BusinessEntity beval = (BusinessEntity)be.Content;
			return CrmServ3.Create(beval);
		}

		public override String Fetch(string fetch1) {
			return CrmServ3.Fetch(fetch1);
		}

		/// <summary>
		/// Skips the Internal* wrapping, for callers that already hold CRM 3 proxy types.
		/// </summary>
		public Response ExecuteRaw(Request req) {
			return CrmServ3.Execute(req);
		}

		public void UpdateRaw(BusinessEntity be) {
			CrmServ3.Update(be);
		}

		public BusinessEntity RetrieveRaw(string typename, Guid Id, ColumnSetBase col) {
			return CrmServ3.Retrieve(typename, Id, col);
		}

		public BusinessEntityCollection RetrieveMultipleRaw(QueryBase quer) {
			return CrmServ3.RetrieveMultiple(quer);
		}

		public Guid CreateRaw(BusinessEntity be) {
			return CrmServ3.Create(be);
		}
	}

	public class Crm3MetadataWebService : CrmMetadataWebService {
		private MetadataService CrmMetaServ3 = null;

		public string Url {
			get { return CrmMetaServ3.Url; }
			set { CrmMetaServ3.Url = value; }
		}

		public bool PreAuthenticate {
			get { return CrmMetaServ3.PreAuthenticate; }
			set { CrmMetaServ3.PreAuthenticate = value; }
		}

		public System.Net.ICredentials Credentials {
			get { return CrmMetaServ3.Credentials; }
			set { CrmMetaServ3.Credentials = value; }
		}

		public Crm3MetadataWebService(string wurl, bool wpreauth, ICredentials wicred) {
			CrmMetaServ3 = new MetadataService();
			CrmMetaServ3.Url = wurl;
			CrmMetaServ3.PreAuthenticate = wpreauth;
			CrmMetaServ3.Credentials = wicred;
		}

		/// <summary>
		/// Starts from zero and adds the same-named EntityFlags bit for each EntityInternalItems
		/// value fully present in f. For example, EntityOnly | IncludeAttributes maps to
		/// EntityFlags.EntityOnly | IncludeAttributes. All is tested against its whole mask, so it
		/// is added only when every bit of EntityInternalItems.All is set. Bits outside these five
		/// values are dropped, and f = 0 yields 0.
		/// </summary>
		public static EntityFlags ConvertEntityFlag(EntityInternalItems f) {
			EntityFlags c = (EntityFlags)0;
			if ((f & EntityInternalItems.EntityOnly) == EntityInternalItems.EntityOnly) {
				c |= EntityFlags.EntityOnly;
			}
			if ((f & EntityInternalItems.IncludeAttributes) == EntityInternalItems.IncludeAttributes) {
				c |= EntityFlags.IncludeAttributes;
			}
			if ((f & EntityInternalItems.IncludePrivileges) == EntityInternalItems.IncludePrivileges) {
				c |= EntityFlags.IncludePrivileges;
			}
			if ((f & EntityInternalItems.IncludeRelationships) == EntityInternalItems.IncludeRelationships) {
				c |= EntityFlags.IncludeRelationships;
			}
			if ((f & EntityInternalItems.All) == EntityInternalItems.All) {
				c |= EntityFlags.All;
			}
			return c;
		}

		/// <summary>
		/// Asks only for the entity part and returns true only when the returned Name equals
		/// entityName under case-sensitive string equality. Errors from the service call are not
		/// caught here.
		/// </summary>
		public override bool ExistEntityMetadata(string entityName) {
			EntityMetadata em = CrmMetaServ3.RetrieveEntityMetadata(entityName, EntityFlags.EntityOnly);
			return (em.Name == entityName);
		}

		public override EntityInternalMetadata RetrieveEntityMetadata(string entityName, EntityInternalItems f) {
			EntityFlags eVal = ConvertEntityFlag(f);
			return new EntityInternalMetadata(CrmMetaServ3.RetrieveEntityMetadata(entityName, eVal));
		}

		/// <summary>
		/// Applies the same bit-by-bit mapping as ConvertEntityFlag, but into MetadataFlags, where
		/// EntityOnly becomes EntitiesOnly.
		/// </summary>
		public static MetadataFlags ConvertMetaDataFlag(EntityInternalItems f) {
			MetadataFlags c = (MetadataFlags)0;
			if ((f & EntityInternalItems.EntityOnly) == EntityInternalItems.EntityOnly) {
				c |= MetadataFlags.EntitiesOnly;
			}
			if ((f & EntityInternalItems.IncludeAttributes) == EntityInternalItems.IncludeAttributes) {
				c |= MetadataFlags.IncludeAttributes;
			}
			if ((f & EntityInternalItems.IncludePrivileges) == EntityInternalItems.IncludePrivileges) {
				c |= MetadataFlags.IncludePrivileges;
			}
			if ((f & EntityInternalItems.IncludeRelationships) == EntityInternalItems.IncludeRelationships) {
				c |= MetadataFlags.IncludeRelationships;
			}
			if ((f & EntityInternalItems.All) == EntityInternalItems.All) {
				c |= MetadataFlags.All;
			}
			return c;
		}

		public override InternalMetadata RetrieveMetadata(EntityInternalItems f) {
			MetadataFlags mVal = ConvertMetaDataFlag(f);
			return new InternalMetadata(CrmMetaServ3.RetrieveMetadata(mVal));
		}

		public override InternalAttributeMetadata RetrieveAttributeMetadata(string entityName, string attributeName) {
			return new InternalAttributeMetadata(CrmMetaServ3.RetrieveAttributeMetadata(entityName,attributeName));
		}

		public EntityMetadata RetrieveEntityMetadataRaw(string entityName, EntityFlags f) {
			return CrmMetaServ3.RetrieveEntityMetadata(entityName, f);
		}

		public Metadata RetrieveMetadataRaw(MetadataFlags f) {
			return CrmMetaServ3.RetrieveMetadata(f);
		}

		public AttributeMetadata RetrieveAttributeMetadataRaw(string entityName, string attributeName) {
			return CrmMetaServ3.RetrieveAttributeMetadata(entityName, attributeName);
		}
	}
}
