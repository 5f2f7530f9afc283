/*
 * Wraps a CRM "quote" record as a typed object whose properties read and write entries in an
 * inherited property dictionary, using base-class helpers keyed by attribute name. The static
 * constructor creates one instance of the nested factory and throws it away, so any effect of that
 * step comes from the DFactor base constructor receiving "quote". The factory's Build overloads
 * map a wrapper plus a name, a key or a retrieved dynamic entity onto the matching constructors.
 * Every constructor passes "quote" down to ADNDynSalesBase, which supplies the fields shared with
 * other sales documents. The key property, SetCrmIdProperty and PrimaryKeyGuidValue all use the
 * same "quoteid" entry.
 */
using System;
using System.ComponentModel;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
    // ////////////////////////////////////////////////////////////////////////
    // ADNDynQuote: class to manage quote entity
    //
    public class ADNDynQuote : ADNDynSalesBase
    {
        /// <summary>
        /// The factory instance is not stored. C# runs this static constructor once, before the
        /// first instance of ADNDynQuote is created or a static member is used, so the DFactor
        /// constructor also runs once per application domain.
        /// </summary>
        static ADNDynQuote() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("quote")
            {
            }

            public override Type DynType
            {
                get { return typeof(ADNDynQuote); }
            }
            public override string DynTypename
            {
                get { return "quote"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynQuote();
            }

            /// <summary>
            /// Passes null for the column set, so the quote is built from dEntity and the given
            /// property descriptors alone.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynQuote(w, dEntity, wproperties, null);
            }
            /// <summary>
            /// Goes through the name constructor, so the value ends up in the primary "name" field,
            /// not in the key.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynQuote(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)       
            {
                return new ADNDynQuote(w, PrimaryKeyValue);
            }
        }

        #region Constructors
        public ADNDynQuote()
            : base()
        {}

        /// <summary>
        /// Stores the value in name, which ADNDynSalesBase exposes as the primary field, so the
        /// quote starts out identified by its name and not by a key.
        /// </summary>
        public ADNDynQuote(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "quote")
        {
            this.name = PrimaryFiedlValue;
        }

        public ADNDynQuote(CRMWrapperBase w, Guid CrmId)
            : base(w, "quote", CrmId)
        {
        }

        /// <summary>
        /// Chains to the full constructor with no descriptors and no column set.
        /// </summary>
        public ADNDynQuote(CRMWrapperBase w, InternalDynamicEntity e)
            : this(w, e, null, null)
        {
        }

        public ADNDynQuote(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "quote", e, prop, s)
        {
        }

        /// <summary>
        /// Same as the name constructor above, but takes a ResetWrapperHandler in place of a
        /// wrapper instance.
        /// </summary>
        public ADNDynQuote(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "quote")
        {
            this.name = PrimaryFiedlValue;
        }

        public ADNDynQuote(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "quote", CrmId)
        {
        }

        public ADNDynQuote(ResetWrapperHandler fn, InternalDynamicEntity e)
            : this(fn, e, null, null)
        {
        }

        public ADNDynQuote(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "quote", e, prop, s)
        {
        }
        #endregion Constructors

        [CrmDyn("quote")]
        public Guid quoteid
        {
            get { return this.KeyPropertyValue("quoteid"); }
            set { this.AddKeyProperty("quoteid", value); }
        }
        /// <summary>
        /// Writes the key only when the entry is missing or holds a different Guid. Example: if
        /// quoteid already holds G and crmId is G, nothing is written and the existing entry stays
        /// as it is.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (this.dicProperty.ContainsKey("quoteid") == false ||
                this.KeyPropertyValue("quoteid") != crmId)
                this.quoteid = crmId;
        }
        /// <summary>
        /// Ties the generic primary key of DynEntity to quoteid, so generic code and typed code
        /// read and write one entry.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get { return quoteid; }
            set { quoteid = value; }
        }

        [CrmDyn("quote")]
        public string quotenumber
        {
            get { return this.StringPropertyValue("quotenumber"); }
            set { this.AddStringProperty("quotenumber", value); }
        }
        [CrmDyn("quote")]
        public int revisionnumber
        {
            get { return this.NumberPropertyValue("revisionnumber"); }
            set { this.AddNumberProperty("revisionnumber", value); }
        }
        /// <summary>
        /// The dates are exposed as strings, and conversion is left to the DateTime property
        /// helpers.
        /// </summary>
        [CrmDyn("quote")]
        public string effectivefrom
        {
            get { return this.DateTimePropertyValue("effectivefrom"); }
            set { this.AddDateTimeProperty("effectivefrom", value); }
        }
        [CrmDyn("quote")]
        public string effectiveto
        {
            get { return this.DateTimePropertyValue("effectiveto"); }
            set { this.AddDateTimeProperty("effectiveto", value); }
        }
        [CrmDyn("quote")]
        public string expireson
        {
            get { return this.DateTimePropertyValue("expireson"); }
            set { this.AddDateTimeProperty("expireson", value); }
        }

        [CrmDyn("quote")]
        public Guid owningbusinessunit
        {
            get { return this.LookupPropertyValue("owningbusinessunit"); }
            // The lookup entry records "businessunit" as its target entity.
            set { this.AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }

        [CrmDyn("quote")]
        public override Guid ownerid
        {
            // Returns Guid.Empty when no ownerid entry exists, so OwnerPropertyValue is only
            // called on an entry that is present. The setter always records the owner as a
            // systemuser.
            get { 
                if(this.ContainsKey("ownerid"))
                    return this.OwnerPropertyValue("ownerid"); 
                return Guid.Empty;
            }
            set { this.AddOwnerProperty("ownerid", "systemuser", value); }
        }
    }
}
