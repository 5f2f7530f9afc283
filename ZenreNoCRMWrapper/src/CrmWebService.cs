/*
 * Defines an abstract CRM service contract over wrapper types, plus a CRM 4 implementation that
 * forwards each call to a generated CrmService proxy held in CrmServ4. Each constructor creates
 * the proxy, sets its URL and pre-authentication flag, then fills an authentication token with an
 * organization name and an AuthenticationType code and attaches it. The overridden methods unwrap
 * Internal* arguments to proxy types by casting, call the proxy and wrap results back in Internal*
 * types. The Raw methods skip both steps and pass proxy types straight through. Url,
 * PreAuthenticate, Credentials and the token can be changed later through properties that write to
 * the same proxy.
 */
using System;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;

using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Every member is abstract and speaks only in Internal* wrapper types, plain strings and
    /// Guids, so a subclass decides how those map to a concrete service.
    /// </summary>
    public abstract class CrmWebService
    {
        #region Custom methods
        public abstract InternalResponse Execute(InternalRequest req);
        public abstract void Update(InternalBusinessEntity e);
        public abstract void Delete(string typename, Guid Id);
        public abstract InternalBusinessEntity Retrieve(string typename, Guid Id,InternalColumnSetBase col);
        public abstract InternalBusinessEntityCollection RetrieveMultiple(InternalQueryBase quer);
        public abstract Guid Create(InternalBusinessEntity e);
        public abstract string Fetch(string fetch1);
        
        #endregion
    }
    public class Crm4WebService: CrmWebService
    {
        /// <summary>
        /// Assigned in every constructor and never replaced, so the properties and methods below
        /// reach it without a null check.
        /// </summary>
        private ZenreNo.CRMWrapper.CRM4Server.CrmService CrmServ4;

        /// <summary>
        /// These properties read and write the proxy directly. A change made after construction,
        /// such as a new Url, therefore applies to the next call through any method here.
        /// </summary>
        public String Url
        {
            get { return this.CrmServ4.Url;}
            set { this.CrmServ4.Url = value;}
        }
        public bool PreAuthenticate {
            get { return this.CrmServ4.PreAuthenticate; }
            set { this.CrmServ4.PreAuthenticate = value; }
        }
        public ICredentials Credentials {
            get { return this.CrmServ4.Credentials; }
            set { this.CrmServ4.Credentials = value; }
        }
        public CrmAuthenticationToken CrmAuthenticationTokenValue
        {
            get { return this.CrmServ4.CrmAuthenticationTokenValue; }
            set { this.CrmServ4.CrmAuthenticationTokenValue = value; }
        }
        /// <summary>
        /// Fills in the caller's token rather than creating one. It overwrites AuthenticationType
        /// with 1, the mode this constructor's trace message labels Online, and sets
        /// OrganizationName before attaching the token.
        /// </summary>
        public Crm4WebService(string wurl, bool wpreauth, CrmAuthenticationToken token, string OrganizationName)
        {
            // The message is formatted only when the switch is at verbose level, so no formatting
            // happens otherwise.
            if  (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper4 Crm4WebService Ctor Url: {0}, preauthenticate: {1}, OrganizationName: {2}, authenticationType: Online", wurl, wpreauth, OrganizationName), CRMTraceSwitch.Sw.Info);
            }
            CrmServ4 = new CrmService();
            CrmServ4.Url = wurl;
            CrmServ4.PreAuthenticate = wpreauth;
            token.AuthenticationType = 1;
            token.OrganizationName = OrganizationName;
            CrmServ4.CrmAuthenticationTokenValue = token;
        }
        /// <summary>
        /// Builds a fresh token that carries the ticket string and AuthenticationType 2, which the
        /// trace message labels SPLA. No Credentials are set on the proxy in this mode.
        /// </summary>
        public Crm4WebService(string wurl, bool wpreauth, string ticket, string OrganizationName)
        {
            if  (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper4 Crm4WebService Ctor Url: {0}, preauthenticate: {1}, OrganizationName: {2}, authenticationType: SPLA", wurl, wpreauth, OrganizationName), CRMTraceSwitch.Sw.Info);
            }
            CrmServ4 = new CrmService();
            CrmServ4.Url = wurl;
            CrmServ4.PreAuthenticate = wpreauth;
            CrmAuthenticationToken token = new CrmAuthenticationToken();
            token.AuthenticationType = 2;
            token.OrganizationName = OrganizationName;
            token.CrmTicket = ticket;
            CrmServ4.CrmAuthenticationTokenValue = token;
        }

        /// <summary>
        /// Uses AuthenticationType 0 with network credentials on the proxy; the trace message
        /// labels this AD.
        /// </summary>
        public Crm4WebService(string wurl, bool wpreauth, ICredentials wicred, string OrganizationName)
        {
            if  (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper4 Crm4WebService Ctor Url: {0}, preauthenticate: {1}, icredential: {2}, OrganizationName: {3}, authenticationType: AD", wurl, wpreauth, wicred, OrganizationName), CRMTraceSwitch.Sw.Info);
                // The try covers only the extra credential logging. A failure there is traced with
                // an [E] prefix, and construction still goes on.
                try
                {

                    // Only a NetworkCredential exposes UserName and Domain. Any other ICredentials
                    // gives null here, so the detail line is skipped. The password is never
                    // written to the trace.
                    NetworkCredential cred = wicred as NetworkCredential;

                    if (cred != null)
                    {
                        Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper4 Crm4WebService Ctor cred.UserName: '{0}', cred.Domain: '{1}'.", cred.UserName, cred.Domain), CRMTraceSwitch.Sw.Info);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMWrapper4 Crm4WebService Ctor NetworkCredential Pb ex: {0}", e), CRMTraceSwitch.Sw.Info);
                }
            }
            CrmServ4 = new CrmService();
            CrmServ4.Url = wurl;
            CrmServ4.PreAuthenticate = wpreauth;
            CrmAuthenticationToken token = new CrmAuthenticationToken();
            token.AuthenticationType = 0;
            token.OrganizationName = OrganizationName;
            // Credentials go on the proxy itself. The token here carries only the type code and
            // the organization name.
            CrmServ4.Credentials = wicred;
            CrmServ4.CrmAuthenticationTokenValue = token;
        }


        /// <summary>
        /// Same setup as the previous constructor, plus CallerId on the token set to adminUserId.
        /// It skips the per-credential detail logging.
        /// </summary>
        public Crm4WebService(string wurl, bool wpreauth, ICredentials wicred, string OrganizationName, Guid adminUserId)
        {
            if  (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMWrapper4 Crm4WebService Ctor Url: {0}, preauthenticate: {1}, icredential: {2}, OrganizationName: {3}, authenticationType: AD, adminUserId: {4}", wurl, wpreauth, wicred, OrganizationName, adminUserId), CRMTraceSwitch.Sw.Info);
            }
            CrmServ4 = new CrmService();
            CrmServ4.Url = wurl;
            CrmServ4.PreAuthenticate = wpreauth;
            CrmAuthenticationToken token = new CrmAuthenticationToken();
            token.AuthenticationType = 0;
            token.OrganizationName = OrganizationName;
            CrmServ4.Credentials = wicred;
            token.CallerId = adminUserId;
            CrmServ4.CrmAuthenticationTokenValue = token;
        }

        #region Custom methods
        /// <summary>
        /// req.Content must hold a proxy Request, or the cast throws InvalidCastException before
        /// the service is called. The proxy Response is wrapped in a new InternalResponse.
        /// </summary>
        public override InternalResponse Execute(InternalRequest req)
        {
            return new InternalResponse(this.CrmServ4.Execute((Request)req.Content));
        }
        public override void Update(InternalBusinessEntity be)
        {
            // Unwraps through Content like Execute, sends the proxy entity unchanged and returns
            // nothing.
            BusinessEntity a = (BusinessEntity)be.Content;
            this.CrmServ4.Update(a);
            return;
        }
        public override void Delete(string typename, Guid Id)
        {
            this.CrmServ4.Delete(typename, Id);
            return;
        }
        public override InternalBusinessEntity Retrieve(String typename, Guid Id, InternalColumnSetBase col)
        {
            BusinessEntity a;
            // col is cast itself, not its Content, so it must convert to the proxy's
            // ColumnSetBase; RetrieveMultiple treats quer the same way with QueryBase.
            a = this.CrmServ4.Retrieve(typename, Id, (ColumnSetBase)col);
            return new InternalBusinessEntity(a);
        }
        public override InternalBusinessEntityCollection RetrieveMultiple(InternalQueryBase quer)
        {
            return new InternalBusinessEntityCollection(this.CrmServ4.RetrieveMultiple((QueryBase)quer));
        }
        /// <summary>
        /// Returns the Guid that the service reports for the new record, without wrapping it.
        /// </summary>
        public override Guid Create(InternalBusinessEntity be)
        {
            BusinessEntity a = (BusinessEntity)be.Content;
            return this.CrmServ4.Create(a);
        }
        /// <summary>
        /// The string goes to the proxy and its string result comes back unchanged; nothing is
        /// parsed here.
        /// </summary>
        public override string Fetch(string fetch1)
        {
            return this.CrmServ4.Fetch(fetch1);
        }
        /// <summary>
        /// The Raw methods take and return proxy types directly, skipping the casts and Internal*
        /// wrapping of the overrides. Delete and Fetch have no Raw form.
        /// </summary>
        public Response ExecuteRaw(Request req)
        {
            return this.CrmServ4.Execute(req);
        }
        public void UpdateRaw(BusinessEntity be)
        {
            this.CrmServ4.Update(be);
            return;
        }
        public BusinessEntity RetrieveRaw(String typename, Guid Id, ColumnSetBase col)
        {
            return this.CrmServ4.Retrieve(typename, Id, col);
        }
        public BusinessEntityCollection RetrieveMultipleRaw(QueryBase quer)
        {
            return this.CrmServ4.RetrieveMultiple(quer);
        }
        public Guid CreateRaw(BusinessEntity be)
        {
            return this.CrmServ4.Create(be);
        }
        #endregion
    }
}
