/*
 * Shared base for typed entity wrappers whose records can be account, contact or lead, adding the
 * emailaddress1 string attribute all three carry. Its constructors only forward to DynEntity,
 * either with a CRMWrapperBase or with a ResetWrapperHandler, for a new record, for an existing
 * id, or for an already retrieved InternalDynamicEntity with its property descriptors and column
 * set.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    // ////////////////////////////////////////////////////////////////////////
    // TELVELORDynCustomer: base of the entities that can be a customer or a list member
    // (account, contact, lead); it has no factory of its own.
    //
    public class TELVELORDynCustomer : DynEntity
    {
        #region Constructors
        public TELVELORDynCustomer()
            : base()
        {
        }

        public TELVELORDynCustomer(CRMWrapperBase w, string entity)
            : base(w, entity)
        {
        }

        public TELVELORDynCustomer(CRMWrapperBase w, string entity, Guid CrmId)
            : base(w, entity, CrmId)
        {
        }

        public TELVELORDynCustomer(CRMWrapperBase w, string entName, InternalDynamicEntity e,
            PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, entName, e, prop, s)
        {
        }

        public TELVELORDynCustomer(ResetWrapperHandler fn, string entity)
            : base(fn, entity)
        {
        }

        public TELVELORDynCustomer(ResetWrapperHandler fn, string entity, Guid CrmId)
            : base(fn, entity, CrmId)
        {
        }

        public TELVELORDynCustomer(ResetWrapperHandler fn, string entName, InternalDynamicEntity e,
            PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, entName, e, prop, s)
        {
        }
        #endregion Constructors

        /// <summary>
        /// The CrmDyn attributes tag the property with the three entity names account, contact and
        /// lead.
        /// </summary>
        [CrmDyn("account"), CrmDyn("contact"), CrmDyn("lead")]
        public string emailaddress1
        {
            // The getter and setter must use the same attribute name, or a written value would not
            // be read back.
            get { return this.StringPropertyValue("emailaddress1"); }
            set { this.AddStringProperty("emailaddress1", value); }
        }
    }
}
