/*
 * Represents the intersect record that pairs one account with one lead. It holds an accountleadid
 * key plus accountid and leadid, the last two stored as unique-identifier properties rather than
 * lookups. It reports no primary field and no owner property. Otherwise it follows the same
 * pattern as the other typed entities: constructors forward the 'accountleads' schema name to
 * DynEntity, and a nested Ftor maps DFactor Build calls onto those constructors.
 */
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// account to lead intersect table.
    /// </summary>
    public class TELVELORDynAccountleads : DynEntity
    {     

        /// <summary>
        /// Runs once per type and creates the factory; the created object is not stored.
        /// </summary>
        static TELVELORDynAccountleads()
        {
            var fAcl = new TELVELORDynAccountleads.Ftor();
        }

        /// <summary>
        /// Always false: the type declares no primary field, and its string constructors pass only
        /// the wrapper or callback and the schema name to the base.
        /// </summary>
        public override bool HasPrimaryField
        {
            get { return false; }
        }

        /// <summary>
        /// Always reports that this entity exposes no owner property.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }
     
        public TELVELORDynAccountleads()
            : base()
        {
        }
        /// <summary>
        /// Only the wrapper and the schema name reach the base; PrimaryFieldValue is not forwarded.
        /// </summary>
        public TELVELORDynAccountleads(CRMWrapperBase w, String PrimaryFieldValue)
            : base(w, "accountleads")
        {
        }

        public TELVELORDynAccountleads(CRMWrapperBase w, Guid CrmId)
            : base(w, "accountleads", CrmId)
        {
        }
        public TELVELORDynAccountleads(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "accountleads", e, null, null)
        {
        }

        public TELVELORDynAccountleads(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "accountleads", e, prop, s)
        {
        }

        public TELVELORDynAccountleads(ResetWrapperHandler fn, String PrimaryFieldValue)
            : base(fn, "accountleads")
        {
        }

        public TELVELORDynAccountleads(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "accountleads", CrmId)
        {
        }
        public TELVELORDynAccountleads(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "accountleads", e, null, null)
        {
        }

        public TELVELORDynAccountleads(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "accountleads", e, prop, s)
        {
        }

        [CrmDyn("accountleads")]
        public Guid accountleadid
        {
            get { return KeyPropertyValue("accountleadid"); }
            set { AddKeyProperty("accountleadid", value); }
        }

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Writes the key only when the entry is missing or differs from crmId, which avoids
            // re-adding an identical key.
            var isSet = (!dicProperty.ContainsKey("accountleadid") || (KeyPropertyValue("accountleadid") != crmId));
            if (isSet) accountleadid = crmId;
        }

        public override Guid PrimaryKeyGuidValue { get { return accountleadid; } set { accountleadid = value; } }

        [CrmDyn("accountleads")]

        public Guid accountid
        {
            // Stored as a plain unique identifier, so no target entity name is recorded with it,
            // unlike the lookups in the account class.
            get { return (UniqueIdentifierPropertyValue("accountid")); }
            set { AddUniqueIdentifierProperty("accountid", value); }
        }

        [CrmDyn("accountleads")]

        public Guid leadid
        {
            get { return (UniqueIdentifierPropertyValue("leadid")); }
            set { AddUniqueIdentifierProperty("leadid", value); }
        }

        protected class Ftor : DFactor
        {
            public Ftor()
                : base("accountleads")
            {
            }

            public override Type DynType
            {
                get { return typeof(TELVELORDynAccountleads); }
            }

            public override string DynTypename
            {
                get { return "accountleads"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynAccountleads();
            }
            public override DynEntity Build(CRMWrapperBase w
                , InternalDynamicEntity dEntity
                , PropertyDescriptorCollection wproperties)
            {
                // Passes null for the column set, like the other factories.
                return new TELVELORDynAccountleads(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Maps to the string constructor, which passes PrimaryFieldValue no further.
                return new TELVELORDynAccountleads(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new TELVELORDynAccountleads(w, PrimaryKeyValue);
            }
        }
    }
}
