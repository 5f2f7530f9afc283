using System;
using System.Net;
using System.Security.Principal;

namespace ZenreNo.Security
{
    /// <summary>
    /// A portal user: the CRM record it stands for (CrmId, typeCode) and the CRM user the
    /// wrapper impersonates for it.
    /// </summary>
    public class ZenreNoIdentity : GenericIdentity
    {
        /// <summary>The comment (the membership user's) holds the CRM type code and id, ';'-separated.</summary>
        public ZenreNoIdentity(string userName, string comment) : base(userName, "ZenreNo")
        {
            foreach (string part in (comment ?? string.Empty).Split(';'))
            {
                Guid g; int i;
                if (CrmId == Guid.Empty && Guid.TryParse(part, out g)) CrmId = g;
                else if (typeCode == 0 && int.TryParse(part, out i)) typeCode = i;
            }
        }
        public Guid CrmId { get; private set; }
        public int typeCode { get; private set; }
        public Guid ProviderUserKey { get; set; }
        public Guid CrmImpersonateId { get; set; }
        public string CrmImpersonateDomain { get; set; }
        public string CrmImpersonateLogin { get; set; }
        public string CrmImpersonatePwd { get; set; }
        public ICredentials Credentials
        {
            get { return new NetworkCredential(CrmImpersonateLogin, CrmImpersonatePwd, CrmImpersonateDomain); }
        }
        public void SetCrmId(Guid crmId, int typeCode)
        {
            CrmId = crmId;
            this.typeCode = typeCode;
        }
    }

    public class SELTATIXPrincipal : GenericPrincipal
    {
        public SELTATIXPrincipal(ZenreNoIdentity identity, string[] roles) : base(identity, roles) { }
        public ZenreNoIdentity ZenreNoIdentity { get { return (ZenreNoIdentity)Identity; } }
    }
}
