/*
 * Wraps a SOAP proxy to the CRM 4 metadata service so callers can read metadata for one entity,
 * one attribute or the whole catalog. Each constructor builds one proxy, sets its URL and
 * pre-authentication flag, and attaches an authentication token; every later call goes through
 * that same proxy instance. The overrides build a request, send it with Execute, cast the response
 * and wrap the payload in the library's internal metadata types. The Raw methods return the
 * proxy's own types unwrapped, and a static helper maps the library's item flags onto the proxy's
 * flag enum one flag at a time.
 */
using System.Linq;
using ZenreNo.CRMWrapper.CRM4Meta;
using System.Net;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Servizio di accesso ai metadati tramite CRM4 via SOAP
    /// </summary>
    public class Crm4MetadataWebService : CrmMetadataWebService
    {

        /// <summary>
        /// The only proxy instance, created by either constructor. The properties below read and
        /// write straight through to it, so changing Url or Credentials after construction affects
        /// every later request.
        /// </summary>
        MetadataService CrmMetaServ4;

        #region properties

        public string Url {
            get { return this.CrmMetaServ4.Url; }
            set { this.CrmMetaServ4.Url = value; }
        }

        public bool PreAuthenticate {
            get { return this.CrmMetaServ4.PreAuthenticate; }
            set { this.CrmMetaServ4.PreAuthenticate = value; }
        }
        
        public ICredentials Credentials {
            get { return this.CrmMetaServ4.Credentials; }
            set { this.CrmMetaServ4.Credentials = value; }
        }

        /// <summary>
        /// Assigning a token here replaces the one the constructor built, including its
        /// organization name.
        /// </summary>
        public CrmAuthenticationToken CrmAuthenticationTokenValue {
            get { return this.CrmMetaServ4.CrmAuthenticationTokenValue; }
            set { this.CrmMetaServ4.CrmAuthenticationTokenValue = value; }
        }

        #endregion
        #region constructors
        /// <summary>
        /// Costruisce il proxy per CRM MetadaService (versione 4) 
        /// limitatamente alle operazioni di lettura
        /// </summary>
        /// <param name="wurl">serverUrl param. value must be 'http[s]://&lt;machinename&gt;/&lt;deploymentname&gt;/sdk/metadataservice.asmx'</param>
        /// <param name="wpreauth"></param>
        /// <param name="ticket"></param>
        /// <param name="OrganizationName"></param>
        public Crm4MetadataWebService(string wurl, bool wpreauth, string ticket, string OrganizationName )
        {
            this.CrmMetaServ4 = new MetadataService();

            this.CrmMetaServ4.Url = wurl;
            this.CrmMetaServ4.PreAuthenticate = wpreauth;

            // Ticket-based token: type 2, carrying both the organization name and the ticket. This
            // path never sets Credentials on the proxy.
            CrmAuthenticationToken t = new CrmAuthenticationToken();
            t.AuthenticationType = 2;
            t.OrganizationName = OrganizationName;
            t.CrmTicket = ticket;
            this.CrmMetaServ4.CrmAuthenticationTokenValue = t;

        }

        /// <summary>
        /// Costruisce il proxy per CRM MetadaService (versione 4) 
        /// limitatamente alle operazioni di lettura
        /// </summary>
        /// <param name="wurl">serverUrl param. value must be 'http[s]://&lt;machinename&gt;/&lt;deploymentname&gt;/sdk/metadataservice.asmx'</param>
        /// <param name="wpreauth"></param>
        /// <param name="wicred"></param>
        /// <param name="OrganizationName"></param>
        public Crm4MetadataWebService(string wurl, bool wpreauth, ICredentials wicred, string OrganizationName)
        {
            this.CrmMetaServ4 = new MetadataService();

            this.CrmMetaServ4.Url = wurl;
            this.CrmMetaServ4.PreAuthenticate = wpreauth;

            // Credential-based token: type 0, carrying only the organization name. The
            // ICredentials are assigned to the proxy itself, and CrmTicket stays unset.
            CrmAuthenticationToken t = new CrmAuthenticationToken();
            t.AuthenticationType = 0;
            t.OrganizationName = OrganizationName;
            this.CrmMetaServ4.Credentials = wicred;
            this.CrmMetaServ4.CrmAuthenticationTokenValue = t;

        }

        #endregion
        #region static utilities
        /// <summary>
        /// Each flag is tested on its own and copied only when all of its bits are present in f;
        /// the result starts at zero. For example, IncludeAttributes | IncludePrivileges becomes
        /// MetadataItems.IncludeAttributes | IncludePrivileges. The All test passes only when every
        /// bit of EntityInternalItems.All is set, and then MetadataItems.All is added on top of the
        /// individual flags.
        /// </summary>
        public static ZenreNo.CRMWrapper.CRM4Meta.MetadataItems ConvertMetaDataFlag(ZenreNo.CRMWrapper.EntityInternalItems f)
        {
            ZenreNo.CRMWrapper.CRM4Meta.MetadataItems cf=0;
            if ((f & ZenreNo.CRMWrapper.EntityInternalItems.EntityOnly )
                == ZenreNo.CRMWrapper.EntityInternalItems.EntityOnly) 
            {
                cf |= CRM4Meta.MetadataItems.EntitiesOnly;
            }
            if ((f & ZenreNo.CRMWrapper.EntityInternalItems.IncludeAttributes)
                == ZenreNo.CRMWrapper.EntityInternalItems.IncludeAttributes)
            { 
                cf |= CRM4Meta.MetadataItems.IncludeAttributes; 
            }
            
            if ((f & ZenreNo.CRMWrapper.EntityInternalItems.IncludePrivileges)
                == ZenreNo.CRMWrapper.EntityInternalItems.IncludePrivileges)
            {
                cf |= CRM4Meta.MetadataItems.IncludePrivileges;
            }
            if ((f & ZenreNo.CRMWrapper.EntityInternalItems.IncludeRelationships)
                == ZenreNo.CRMWrapper.EntityInternalItems.IncludeRelationships)
            {
                cf |= CRM4Meta.MetadataItems.IncludeRelationships;
            }


            if ((f & ZenreNo.CRMWrapper.EntityInternalItems.All)
                == ZenreNo.CRMWrapper.EntityInternalItems.All) 
            {
                cf |= ZenreNo.CRMWrapper.CRM4Meta.MetadataItems.All;
            }

            return cf;
        }

        #endregion
        #region CrmMetadataWebService implementation
        public override bool ExistEntityMetadata(string entityName)
        {
            RetrieveEntityRequest req = new RetrieveEntityRequest();
            req.LogicalName = entityName;
            // Asks for EntityOnly because only the returned LogicalName is inspected.
            req.EntityItems = CRM4Meta.EntityItems.EntityOnly;
            // The cast expects Execute to answer this request with a RetrieveEntityResponse; any
            // other response type throws InvalidCastException.
            RetrieveEntityResponse resp = (RetrieveEntityResponse)CrmMetaServ4.Execute(req);
            // The request is sent by LogicalName and the check compares LogicalName ignoring case.
            // A fault raised by Execute propagates; CRMWrapperBase.ExistEntityMetadata turns the
            // object-not-found fault into false.
            return string.Equals(resp.EntityMetadata.LogicalName, entityName, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Ritorna i Metadata dell'entità specificata (intesa come entità di sistema CRM)
        /// con il livello di informazione specificato
        /// </summary>
        /// <param name="entityName">Nome sistema (SchemaName) dell'Entità da richiedere</param>
        /// <param name="f">Il tipo di informazioni richieste</param>
        /// <returns></returns>
        public override EntityInternalMetadata RetrieveEntityMetadata(string entityName, EntityInternalItems f)
        {
            CRM4Meta.RetrieveEntityRequest req1 = new CRM4Meta.RetrieveEntityRequest();
            req1.LogicalName = entityName;
            // This is a plain numeric cast, not ConvertMetaDataFlag, so each EntityInternalItems
            // value is sent as the EntityItems value with the same underlying number.
            req1.EntityItems = (CRM4Meta.EntityItems)f;
            CRM4Meta.RetrieveEntityResponse resp1 = (CRM4Meta.RetrieveEntityResponse) CrmMetaServ4.Execute(req1);
            return new EntityInternalMetadata(resp1.EntityMetadata);

        }

        public override InternalMetadata RetrieveMetadata(EntityInternalItems f)
        { 
            CRM4Meta.RetrieveAllEntitiesRequest req1 = new ZenreNo.CRMWrapper.CRM4Meta.RetrieveAllEntitiesRequest();
            // Same numeric cast as in RetrieveEntityMetadata, here onto MetadataItems rather than
            // EntityItems.
            req1.MetadataItems = (CRM4Meta.MetadataItems) f;
            CRM4Meta.RetrieveAllEntitiesResponse resp1 = (CRM4Meta.RetrieveAllEntitiesResponse)CrmMetaServ4.Execute(req1);
            // The whole CrmMetadata array from the response goes to InternalMetadata, and that
            // constructor does the wrapping.
            return new InternalMetadata(resp1.CrmMetadata);
        }
        #endregion
        public override InternalAttributeMetadata RetrieveAttributeMetadata(string entityName, string attributeName)
        {
            // RetrieveAsIfPublished is left at the proxy's default; RetrieveAttributeMetadataRaw
            // is the variant that lets the caller choose it.
            CRM4Meta.RetrieveAttributeRequest req1 = new CRM4Meta.RetrieveAttributeRequest();
            req1.EntityLogicalName = entityName;
            req1.LogicalName = attributeName;
            CRM4Meta.RetrieveAttributeResponse resp1 = (CRM4Meta.RetrieveAttributeResponse)CrmMetaServ4.Execute(req1);
            return new InternalAttributeMetadata(resp1.AttributeMetadata);

        }


        /// <summary>
        /// Sends any request unchanged and returns the untyped response, so the caller does the
        /// cast.
        /// </summary>
        public ZenreNo.CRMWrapper.CRM4Meta.MetadataServiceResponse ExecuteRaw(MetadataServiceRequest req){
            return CrmMetaServ4.Execute(req);
        }

        /// <summary>
        /// Sends the same request as RetrieveEntityMetadata, but takes the proxy's EntityItems
        /// directly and returns the proxy's EntityMetadata without wrapping.
        /// </summary>
        public ZenreNo.CRMWrapper.CRM4Meta.EntityMetadata RetrieveEntityMetadataRaw(string entityName, ZenreNo.CRMWrapper.CRM4Meta.EntityItems f)
        {
            CRM4Meta.RetrieveEntityRequest req1 = new CRM4Meta.RetrieveEntityRequest();
            req1.LogicalName = entityName;
            req1.EntityItems = f;
            CRM4Meta.RetrieveEntityResponse resp1 = (CRM4Meta.RetrieveEntityResponse)CrmMetaServ4.Execute(req1);
            return resp1.EntityMetadata;


        }

        /// <summary>
        /// Raw counterpart of RetrieveMetadata: returns the response's CrmMetadata array as it
        /// arrives.
        /// </summary>
        public ZenreNo.CRMWrapper.CRM4Meta.CrmMetadata[] RetrieveMetadataRaw(ZenreNo.CRMWrapper.CRM4Meta.MetadataItems f)
        {
            CRM4Meta.RetrieveAllEntitiesRequest req1 = new ZenreNo.CRMWrapper.CRM4Meta.RetrieveAllEntitiesRequest();
            req1.MetadataItems = f;
            CRM4Meta.RetrieveAllEntitiesResponse resp1 = (CRM4Meta.RetrieveAllEntitiesResponse)CrmMetaServ4.Execute(req1);
            return resp1.CrmMetadata;
        }

        public ZenreNo.CRMWrapper.CRM4Meta.AttributeMetadata RetrieveAttributeMetadataRaw(string entityName, string attributeName, 
            bool RetrieveAsIfPublished)
        {
            CRM4Meta.RetrieveAttributeRequest req1 = new CRM4Meta.RetrieveAttributeRequest();
            req1.EntityLogicalName = entityName;
            req1.LogicalName = attributeName;
            // Passes the caller's choice through to the request; the wrapped
            // RetrieveAttributeMetadata never sets this field.
            req1.RetrieveAsIfPublished = RetrieveAsIfPublished;
            CRM4Meta.RetrieveAttributeResponse resp1 = (CRM4Meta.RetrieveAttributeResponse)CrmMetaServ4.Execute(req1);
            return resp1.AttributeMetadata;

        }
    }
}
