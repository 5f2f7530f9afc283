/*
 * Gives the generic entity machinery a typed class for template records, with typed access to the
 * record id and type code. The static constructor creates an Ftor on first use of the class.
 * Ftor's Build overloads construct templates empty, from a retrieved entity and its property
 * descriptors, from a title, or from a record id. Both properties store their values through
 * DynEntity's property helpers rather than through fields.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Typed wrapper over the e-mail "template" entity, used to instantiate and send templates.
    /// </summary>
    public class ADNDynTemplate : DynEntity
    {
        /// <summary>
        /// Runs once, before the first use of the class; the Ftor has an effect only through the
        /// DFactor constructor.
        /// </summary>
        static ADNDynTemplate() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("template") { }
            public override Type DynType { get { return typeof(ADNDynTemplate); } }
            public override string DynTypename { get { return "template"; } }
            public override DynEntity Build() { return new ADNDynTemplate(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new ADNDynTemplate(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynTemplate(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynTemplate(w, PrimaryKeyValue); }
        }

        public ADNDynTemplate() { }

        public ADNDynTemplate(CRMWrapperBase w, string title)
            : base(w, "template")
        {
            // The text is stored as the title attribute, which is what Build with a string
            // produces.
            AddStringProperty("title", title);
        }

        public ADNDynTemplate(CRMWrapperBase w, Guid CrmId) : base(w, "template", CrmId) { }

        public ADNDynTemplate(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "template", e, prop, s) { }

        /// <summary>
        /// Tagged with its entity through CrmDyn. Reads and writes go through the key-property
        /// helpers, with no backing field.
        /// </summary>
        [CrmDyn("template")]
        public Guid templateid { get { return KeyPropertyValue("templateid"); } set { AddKeyProperty("templateid", value); } }

        /// <summary>
        /// Name of the entity the template is written for (its recipient type).
        /// </summary>
        [CrmDyn("template")]
        public string templatetypecode
        {
            // Handled as an entity-name reference, not a plain string attribute.
            get { return EntityNameReferencePropertyValue("templatetypecode"); }
            set { AddEntityNameReferenceProperty("templatetypecode", value); }
        }
    }
}
