/*
 * Gives the generic entity machinery a typed class for invoice records, built on ADNDynSalesBase.
 * The static constructor creates one Ftor on first use of the class. Its Build overloads create
 * invoices empty, from a retrieved entity and property descriptors, from a name, or from a record
 * id. Each constructor names the entity invoice to the base class.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    // ////////////////////////////////////////////////////////////////////////
    // ADNDynInvoice: class to manage invoice entity
    //
    public class ADNDynInvoice : ADNDynSalesBase
    {
        /// <summary>
        /// Runs once, before the class is first used; the Ftor acts only through the DFactor
        /// constructor.
        /// </summary>
        static ADNDynInvoice() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("invoice") { }
            public override Type DynType { get { return typeof(ADNDynInvoice); } }
            public override string DynTypename { get { return "invoice"; } }
            public override DynEntity Build() { return new ADNDynInvoice(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new ADNDynInvoice(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynInvoice(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynInvoice(w, PrimaryKeyValue); }
        }

        public ADNDynInvoice() : base() { }

        public ADNDynInvoice(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "invoice")
        {
            // The text is set as the name property after the base constructor has run, not passed
            // to ADNDynSalesBase.
            this.name = PrimaryFiedlValue;
        }

        public ADNDynInvoice(CRMWrapperBase w, Guid CrmId) : base(w, "invoice", CrmId) { }

        public ADNDynInvoice(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "invoice", e, prop, s) { }
    }
}
