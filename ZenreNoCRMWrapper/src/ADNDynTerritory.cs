/*
 * Gives the generic entity machinery a typed class for territory records. The static constructor
 * creates one Ftor on first use of the class. Its Build overloads construct territories empty,
 * from a retrieved entity and property descriptors, from a name, or from a record id. Each
 * constructor passes the entity name territory to DynEntity.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Typed wrapper over the "territory" entity.
    /// </summary>
    public class ADNDynTerritory : DynEntity
    {
        /// <summary>
        /// Runs once, before the first use of the class; the discarded Ftor acts only through the
        /// DFactor constructor.
        /// </summary>
        static ADNDynTerritory() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("territory") { }
            public override Type DynType { get { return typeof(ADNDynTerritory); } }
            public override string DynTypename { get { return "territory"; } }
            public override DynEntity Build() { return new ADNDynTerritory(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new ADNDynTerritory(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynTerritory(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynTerritory(w, PrimaryKeyValue); }
        }

        public ADNDynTerritory() { }

        public ADNDynTerritory(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "territory")
        {
            // The text becomes the name property after the base constructor has run.
            this.name = PrimaryFieldValue;
        }

        public ADNDynTerritory(CRMWrapperBase w, Guid CrmId) : base(w, "territory", CrmId) { }

        public ADNDynTerritory(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "territory", e, prop, s) { }
    }
}
