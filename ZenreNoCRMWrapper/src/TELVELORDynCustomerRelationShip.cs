/*
 * Wraps a CRM "customerrelationship" record as a typed DynEntity. Judging by its fields, the
 * record links a customer and a partner, each with a role and a description. Properties read and
 * write named fields through the base class's typed accessors. The entity has no primary text
 * field, so only the key is exposed as a primary value. Instances come from a CRMWrapperBase or a
 * ResetWrapperHandler and are either new, bound to an existing id, or built from an
 * InternalDynamicEntity; the nested Ftor, created in the static constructor, ties the entity name
 * to this class.
 */
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynCustomerRelationShip : DynEntity
    {

        /// <summary>
        /// Runs once before the class is first used and creates one Ftor for
        /// "customerrelationship"; the instance is not stored here.
        /// </summary>
        static TELVELORDynCustomerRelationShip()
        {
            new Ftor();
        }
        /// <summary>
        /// No primary field, so this class overrides neither PrimaryFieldName nor
        /// PrimaryFieldStringValue, unlike the contract wrapper.
        /// </summary>
        public override bool HasPrimaryField { get { return false; } }

        public override bool HasOwningBusinessUnitProperty { get { return true; } }

        public TELVELORDynCustomerRelationShip() { }

        #region Constructor with Wrapper
        /// <summary>
        /// Creates a new record with no initial values, since there is no title-like field to seed.
        /// </summary>
        public TELVELORDynCustomerRelationShip(CRMWrapperBase w)
            : base(w, "customerrelationship")
        {
        }

        /// <summary>
        /// Constructeur de liaison avec record crm existant dans le contexte indiqué dans le wrapper
        /// </summary>
        /// <param name="w"></param>
        public TELVELORDynCustomerRelationShip(CRMWrapperBase w, Guid CrmId)
            : base(w, "customerrelationship", CrmId)
        {
        }
        /// <summary>
        /// Constructeur automatique à partir d'une dynamic entity
        /// </summary>
        /// <param name="w"></param>
        /// <param name="e"></param>
        public TELVELORDynCustomerRelationShip(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "customerrelationship", e, null, null)
        {
        }
        /// <summary>
        /// Passes the property descriptors and column set through to the base; Ftor calls this form
        /// with a null column set.
        /// </summary>
        public TELVELORDynCustomerRelationShip(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "customerrelationship", e, prop, s)
        {
        }
        #endregion

        #region Constructor with delegate
        /// <summary>
        /// Delegate counterpart of the wrapper constructor, giving the base a ResetWrapperHandler
        /// instead of a CRMWrapperBase.
        /// </summary>
        public TELVELORDynCustomerRelationShip(ResetWrapperHandler fn)
            : base(fn, "customerrelationship")
        {
        }

        /// <summary>
        /// Constructeur de liaison avec record crm existant dans le contexte indiqué dans le wrapper
        /// </summary>
        /// <param name="fn"></param>
        public TELVELORDynCustomerRelationShip(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "customerrelationship", CrmId)
        {
        }
        /// <summary>
        /// Constructeur automatique à partir d'une dynamic entity
        /// </summary>
        /// <param name="fn"></param>
        /// <param name="e"></param>
        public TELVELORDynCustomerRelationShip(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "customerrelationship", e, null, null)
        {
        }
        public TELVELORDynCustomerRelationShip(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "customerrelationship", e, prop, s)
        {
        }
        #endregion

        #region CRM properties
        [CrmDyn("customerrelationship")]
        public Guid customerrelationshipid
        {
            get { return this.KeyPropertyValue("customerrelationshipid"); }
            set { AddKeyProperty("customerrelationshipid", value); }
        }

        /// <summary>
        /// méthode d'override pour le setteur spécifique de la clé
        /// </summary>
        /// <param name="crmId"></param>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Assigns the key only when it is missing or different, so binding again with the same
            // id does not write it a second time.
            if (!dicProperty.ContainsKey("customerrelationshipid") || this.KeyPropertyValue("customerrelationshipid") != crmId)
            {
                this.customerrelationshipid = crmId;
            }
        }

        #region primary field overriding
        /// <summary>
        /// Primary Key Value overriding
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            // Maps the generic primary key onto customerrelationshipid.
            get { return this.customerrelationshipid; }
            set { this.customerrelationshipid = value; }
        }
        #endregion

        #region string properties
        [CrmDyn("customerrelationship")]
        public string customerroledescription
        {
            get { return this.StringPropertyValue("customerroledescription"); }
            set { AddStringProperty("customerroledescription", value); }
        }
        #endregion

        #region lookup properties
        [CrmDyn("customerrelationship")]
        public Guid converserelationshipid
        {
            get { return this.LookupPropertyValue("converserelationshipid"); }
            // Points at another record of this same customerrelationship entity.
            set { AddLookupProperty("converserelationshipid", "customerrelationship", value); }
        }

        [CrmDyn("customerrelationship")]
        public Guid customerroleid
        {
            get { return this.LookupPropertyValue("customerroleid"); }
            // Both customerroleid and partnerroleid target relationshiprole records.
            set { AddLookupProperty("customerroleid", "relationshiprole", value); }
        }
        #endregion

        #region customer properties
        /// <summary>
        /// Champ Customerid
        /// </summary>
        [CrmDyn("customerrelationship")]
        public Guid customerid
        {
            get { return this.CustomerPropertyValue("customerid"); }
            // Typed from DefaultCustomerName at the moment of assignment; that default starts as
            // "account" and only accepts "account" or "contact". Use SetContactCustomerid to store
            // a contact without changing the default.
            set { AddCustomerProperty("customerid", DefaultCustomerName, value); }
        }
        /// <summary>
        /// type de customerid (account, contact)
        /// </summary>
        public String customerType
        {
            get { return CustomerPropertyType("customerid"); }
        }

        private string _DefaultCustomerName = "account";
        public string DefaultCustomerName
        {
            get { return _DefaultCustomerName; }
            set
            {
                // Any value other than the two accepted names leaves the default unchanged.
                switch (value)
                {
                    case "account":
                    case "contact":
                        _DefaultCustomerName = value;
                        break;
                }
            }
        }
        /// <summary>
        /// méthode d'initialisation contactid pour customerid
        /// </summary>
        /// <param name="contactid"></param>
        public void SetContactCustomerid(Guid contactid)
        {
            AddCustomerProperty("customerid", "contact", contactid);
        }


        [CrmDyn("customerrelationship")]
        public Guid partnerid
        {
            get { return this.CustomerPropertyValue("partnerid"); }
            // Always typed as account, since there is no default to switch for partners; a contact
            // partner must go through SetContactPartnerid.
            set { AddCustomerProperty("partnerid", "account", value); }
        }
        public string partneridName
        {
            // Display name of the partner record, read back through the customer accessors.
            get { return this.CustomerPropertyName("partnerid"); }
        }

        /// <summary>
        /// méthode d'initialisation contactid pour partnerid
        /// </summary>
        /// <param name="contactid"></param>
        public void SetContactPartnerid(Guid contactid)
        {
            AddCustomerProperty("partnerid", "contact", contactid);
        }
        #endregion


        [CrmDyn("customerrelationship")]
        public string partnerroledescription
        {
            get { return this.StringPropertyValue("partnerroledescription"); }
            set { AddStringProperty("partnerroledescription", value); }
        }

        [CrmDyn("customerrelationship")]
        public Guid partnerroleid
        {
            get { return this.LookupPropertyValue("partnerroleid"); }
            set { AddLookupProperty("partnerroleid", "relationshiprole", value); }
        }



        [CrmDyn("customerrelationship")]
        public Guid owningbusinessunit
        {
            get
            {
                return this.LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }
        /// <summary>
        /// Display name of the owning business unit lookup.
        /// </summary>
        public string owningbusinessunitName { get { return this.LookupPropertyName("owningbusinessunit"); } }

        /// <summary>
        /// Champ OwnerId
        /// </summary>
        [CrmDyn("customerrelationship")]
        public override Guid ownerid
        {
            get
            {
                if (ContainsKey("ownerid"))
                {
                    return OwnerPropertyValue("ownerid");
                }
                else return Guid.Empty;
            }
            // The owner is always written as a systemuser.
            set { AddOwnerProperty("ownerid", "systemuser", value); }
        }
        #endregion

        #region Class Ftor
        /// <summary>
        /// Class Ftor
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("customerrelationship") { }

            public override Type DynType
            {
                get { return typeof(TELVELORDynCustomerRelationShip); }
            }

            public override string DynTypename
            {
                get { return "customerrelationship"; }
            }

            public override DynEntity Build()
            {
                return new TELVELORDynCustomerRelationShip();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new TELVELORDynCustomerRelationShip(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Because the entity has no primary field, PrimaryFieldValue does not reach the
                // new instance, which starts with no field values.
                return new TELVELORDynCustomerRelationShip(w);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Binds to an existing relationship by its key.
                return new TELVELORDynCustomerRelationShip(w, PrimaryKeyValue);
            }
        }
        #endregion
    }
}
