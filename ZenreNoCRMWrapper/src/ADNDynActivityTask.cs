/*
 * Wraps a CRM "task" activity record as a typed entity on top of ADNDynActivity. Every constructor
 * passes the base class either a CRMWrapperBase or a ResetWrapperHandler, together with the fixed
 * entity name "task" and one of three inputs: a subject, a record Guid, or an
 * InternalDynamicEntity with optional property descriptors and column set. The typed properties
 * read and write named values through the base class's helpers. The nested Ftor ties the "task"
 * name to this type and builds instances from each of those inputs. ownerid returns Guid.Empty
 * until an "ownerid" entry exists, and a write stores it as an owner of type "systemuser".
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynActivityTask : ADNDynActivity
    {
        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, and
        /// constructs a Ftor for "task". The object is not kept here, so any effect it has comes
        /// from the DFactor base constructor.
        /// </summary>
        static ADNDynActivityTask()
        {
            new Ftor();
        }

        /// <summary>
        /// Parameterless constructor used by Ftor.Build() to create a bare instance with no wrapper
        /// and no entity name passed.
        /// </summary>
        public ADNDynActivityTask()
        {
        }

        /// <summary>
        /// Here the subject comes before the entity name, while the Guid and entity overloads pass
        /// "task" first.
        /// </summary>
        public ADNDynActivityTask(CRMWrapperBase w, string subj)
            : base(w, subj, "task")
        {
        }

        public ADNDynActivityTask(CRMWrapperBase w, Guid CrmId)
            : base(w, "task", CrmId)
        {
        }

        /// <summary>
        /// Passes null for both the property descriptors and the column set.
        /// </summary>
        public ADNDynActivityTask(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "task", e, null, null)
        {
        }

        public ADNDynActivityTask(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "task", e, prop, s)
        {
        }

        public ADNDynActivityTask(ResetWrapperHandler fn, string subj)
            : base(fn, subj, "task")
        {
        }

        public ADNDynActivityTask(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "task", CrmId)
        {
        }

        public ADNDynActivityTask(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "task", e, null, null)
        {
        }

        public ADNDynActivityTask(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "task", e, prop, s)
        {
        }
        #region I ADNDynActivityTask proprietes

        /// <summary>
        /// percentcomplete is stored as a number property under "percentcomplete", and no range
        /// check is applied to values written here.
        /// </summary>
        [CrmDyn("task")]
        public int percentcomplete { get { return NumberPropertyValue("percentcomplete"); } set { AddNumberProperty("percentcomplete", value); } }

        /// <summary>
        /// owner EntityPropertyInfo
        /// </summary>
        [CrmDyn("task")]
        public override Guid ownerid { get { if (ContainsKey("ownerid")) return OwnerPropertyValue("ownerid"); return Guid.Empty; } set { AddOwnerProperty("ownerid", "systemuser", value); } }

        #endregion
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("task")
            {
            }

            public override System.Type DynType { get { return typeof(ADNDynActivityTask); } }
            public override string DynTypename { get { return "task"; } }
            public override DynEntity Build() { return new ADNDynActivityTask(); }
            /// <summary>
            /// Builds from a retrieved entity and its property descriptors; the column set handed
            /// on is null.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynActivityTask(w, dEntity, wproperties, null);
            }
            /// <summary>
            /// PrimaryFieldValue becomes the task subject through the (wrapper, subject)
            /// constructor.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynActivityTask(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynActivityTask(w, PrimaryKeyValue);
            }

        } //endClass Ftor

    } // endClass ADNDynActivityTask
}
