/*
 * Represents a CRM "uomschedule" record as a DynEntity. It has the Guid key uomscheduleid, "name"
 * as its primary field, and description and baseuomname string properties, all kept in the base
 * class's named property store. Its ownership flags are overridden to false, so this entity
 * reports no owner, owning user or business unit and does not treat the owning business unit as a
 * unique identifier. Constructors come in pairs that take either a CRMWrapperBase or a
 * ResetWrapperHandler, always with the "uomschedule" name. The nested Ftor builds instances from a
 * retrieved entity, a name or a Guid. The name property it sets is inherited.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynUomSchedule : DynEntity
    {
        /// <summary>
        /// Runs once before first use and constructs a Ftor for "uomschedule". Any effect of that
        /// object comes from the DFactor base constructor.
        /// </summary>
        static ADNDynUomSchedule()
        {
            new Ftor();
        }

        /// <summary>
        /// This flag and the next three all return false for this entity.
        /// </summary>
        public override Boolean HasOwnerProperty
        {
            get { return false; }
        }

        public override Boolean HasOwninguser
        {
            get { return false; }
        }
       
        public override Boolean HasBusinessUnitProperty
        {
            get { return false; }
        }

        public override Boolean OwningbusinessunitAsUniqueIdentifier
        {
            get { return false; }
        }

        /// <summary>
        /// Parameterless constructor used by Ftor.Build().
        /// </summary>
        public ADNDynUomSchedule()
        {
        }

        /// <summary>
        /// Only an empty string skips setting name; null or any other value is assigned through the
        /// inherited name setter.
        /// </summary>
        public ADNDynUomSchedule(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "uomschedule")
        {
            if (PrimaryFiedlValue != string.Empty)
                name = PrimaryFiedlValue;
        }

        /// <summary>
        /// Applies the same empty-string rule as the wrapper overload.
        /// </summary>
        public ADNDynUomSchedule(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "uomschedule")
        {
            if (PrimaryFiedlValue != string.Empty)
                name = PrimaryFiedlValue;
        }

        public ADNDynUomSchedule(CRMWrapperBase w, Guid CrmId)
            : base(w, "uomschedule", CrmId)
        {
        }

        public ADNDynUomSchedule(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "uomschedule", CrmId)
        {
        }

        /// <summary>
        /// Passes null for the property descriptors and the column set.
        /// </summary>
        public ADNDynUomSchedule(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "uomschedule", e, null, null)
        {
        }

        public ADNDynUomSchedule(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "uomschedule", e, null, null)
        {
        }

        public ADNDynUomSchedule(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "uomschedule", e, prop, s)
        {
        }

        public ADNDynUomSchedule(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "uomschedule", e, prop, s)
        {
        }

        #region IIncident Proprietes
        // Nom du champs primaire logique: Search
        // Nom Unique pour la clé primaire: <EntityName>+id Exemple incidentid
        // Exposer la clé primaire de l'entité en GUID :
        // KEY renvoyer le champs d'objet et Modifier les méthode: AddKeyProperty, KeyPropertyValue;

        //KEY Recuperation de la model Key
        /// <summary>
        /// uomscheduleid EntityPropertyInfo
        /// </summary>
        [CrmDyn("uomschedule")]
        public Guid uomscheduleid { get { return KeyPropertyValue("uomscheduleid"); } set { AddKeyProperty("uomscheduleid", value); } }

        /// <summary>
        /// Set uomscheduleid to CrmID
        /// </summary>
        /// <param name="crmId"></param>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            // The key is written only when "uomscheduleid" is absent or holds a different Guid, so
            // re-setting the same id skips AddKeyProperty. ContainsKey is tested before the value
            // is read.
            if (!this.dicProperty.ContainsKey("uomscheduleid") || KeyPropertyValue("uomscheduleid") != crmId)
                uomscheduleid = crmId;
        }

        //PRIMARYFIELD Recuperation de la model PrimaryField
        public override string PrimaryFieldName
        {
            // Fixed as "name". The empty setter ignores assignments.
            get { return "name"; }
            set { }
        }

        /// <summary>
        /// Valeur du champs PrimaryField
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            // An alias of the inherited name property in both directions.
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Valeur GUID du PrimaryKey
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            // An alias of uomscheduleid, so reads and writes use the "uomscheduleid" key entry.
            get { return uomscheduleid; }
            set { uomscheduleid = value; }
        }

        /// <summary>
        /// description EntityPropertyInfo
        /// </summary>
        [CrmDyn("uomschedule")]
        public string description { get { return StringPropertyValue("description"); } set { AddStringProperty("description", value); } }
        /// <summary>
        /// baseuomname EntityPropertyInfo
        /// </summary>
        [CrmDyn("uomschedule")]
        public string baseuomname { get { return StringPropertyValue("baseuomname"); } set { AddStringProperty("baseuomname", value); } }


        #endregion

        /// <summary>
        /// Factory that ties "uomschedule" to ADNDynUomSchedule.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("uomschedule")
            {
            }

            public override System.Type DynType { get { return typeof(ADNDynUomSchedule); } }
            public override string DynTypename { get { return "uomschedule"; } }
            public override DynEntity Build() { return new ADNDynUomSchedule(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                // Passes a null column set to the four-argument constructor.
                return new ADNDynUomSchedule(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Goes through the (wrapper, name) constructor, so an empty string leaves name
                // unset.
                return new ADNDynUomSchedule(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynUomSchedule(w, PrimaryKeyValue);
            }

        } //class Ftor
    } // class ADNDynUomSchedule
}
