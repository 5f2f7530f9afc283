/*
 * Typed wrapper for savedquery records, the system views, built on the XML view base. Its nested
 * DFactor subclass builds an instance in each way a record is obtained: empty, from a retrieved
 * dynamic entity, by primary field value or by id.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Typed wrapper over the "savedquery" entity, the system views.
    /// </summary>
    public class TELVELORDynSavedquery : TELVELORDynXmlView
    {
        /// <summary>
        /// Creating the Ftor runs the DFactor base constructor with "savedquery"; the instance is
        /// not kept, so it is made only for what that constructor does.
        /// </summary>
        static TELVELORDynSavedquery() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("savedquery") { }
            public override Type DynType { get { return typeof(TELVELORDynSavedquery); } }
            public override string DynTypename { get { return "savedquery"; } }
            public override DynEntity Build() { return new TELVELORDynSavedquery(); }
            /// <summary>
            /// Passes no column set, so a wrapper built here gets none from this factory.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new TELVELORDynSavedquery(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new TELVELORDynSavedquery(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new TELVELORDynSavedquery(w, PrimaryKeyValue); }
        }

        public TELVELORDynSavedquery() { }

        public TELVELORDynSavedquery(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "savedquery")
        {
            // Stores the given primary field value in name; no record is looked up here.
            this.name = PrimaryFieldValue;
        }

        public TELVELORDynSavedquery(CRMWrapperBase w, Guid CrmId) : base(w, "savedquery", CrmId) { }

        public TELVELORDynSavedquery(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "savedquery", e, prop, s) { }
    }
}
