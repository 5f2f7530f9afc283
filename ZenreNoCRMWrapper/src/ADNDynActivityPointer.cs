/*
 * Gives the generic entity machinery a typed class for activitypointer records. The static
 * constructor creates an Ftor the first time the class is used. Ftor's Build overloads then create
 * instances empty, from a retrieved entity and its property descriptors, from a text, or from a
 * record id. Every constructor passes the entity name on to ADNDynActivity.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Typed wrapper over "activitypointer", the view over all activities. Build(w, string) treats the string as the subject.
    /// </summary>
    public class ADNDynActivityPointer : ADNDynActivity
    {
        /// <summary>
        /// A static constructor runs once, before the first instance or static member is used. The
        /// discarded Ftor matters only through what the DFactor constructor does with it.
        /// </summary>
        static ADNDynActivityPointer() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("activitypointer") { }
            public override Type DynType { get { return typeof(ADNDynActivityPointer); } }
            public override string DynTypename { get { return "activitypointer"; } }
            public override DynEntity Build() { return new ADNDynActivityPointer(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new ADNDynActivityPointer(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynActivityPointer(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynActivityPointer(w, PrimaryKeyValue); }
        }

        public ADNDynActivityPointer() { }

        /// <summary>
        /// Here the text comes before the entity name, while the id and entity constructors put the
        /// name first.
        /// </summary>
        public ADNDynActivityPointer(CRMWrapperBase w, string subj)
            : base(w, subj, "activitypointer")
        {
        }

        public ADNDynActivityPointer(CRMWrapperBase w, Guid CrmId) : base(w, "activitypointer", CrmId) { }

        public ADNDynActivityPointer(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "activitypointer", e, prop, s) { }
    }
}
