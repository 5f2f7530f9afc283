//****************************************************************************************
// 目的      ：CRMのEntitiyの独自クラスを定義する
//****************************************************************************************

using System;


namespace ZenreNo.CRMWrapper
{
    #region class ADNDynKbArticle

    /// <summary>
    /// Wraps the CRM entity "kbarticle" as a typed class on top of DynEntity, where each property
    /// reads or writes one named attribute through the base helpers for strings, lookups, numbers
    /// and the key. Instances are bound either to a CRMWrapperBase or to a ResetWrapperHandler, and
    /// are built from a title, from a record id, or from an already loaded InternalDynamicEntity.
    /// The primary field is fixed as "title" and the primary key as "kbarticleid", and the entity
    /// reports neither an owner nor a business unit. The nested Ftor factory, created once by the
    /// static constructor and given "kbarticle" through its base, maps each Build overload onto one
    /// of these constructors.
    /// </summary>
    public class ADNDynKbArticle : DynEntity
    {
        /// <summary>
        /// Runs once before the type is first used; the new Ftor is not kept, so any effect of
        /// creating it comes from the DFactor base constructor.
        /// </summary>
        static ADNDynKbArticle() { new Ftor(); }
        /// <summary>
        /// Fixed to false, not read from the record, so every kbarticle reports that it has no
        /// owner attribute.
        /// </summary>
        public override bool HasOwnerProperty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Also fixed to false: kbarticle records are treated as having no business unit attribute.
        /// </summary>
        public override bool HasBusinessUnitProperty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Used by Ftor.Build() to create an instance with no wrapper and no data.
        /// </summary>
        public ADNDynKbArticle() : base() { }

        /// <summary>
        /// The title is set only when the value differs from String.Empty, so "" leaves the title
        /// attribute unset; null passes the check and is stored through AddStringProperty.
        /// </summary>
        public ADNDynKbArticle(CRMWrapperBase w, String PrimaryFiedlValue)
            : base(w, "kbarticle")
        {
            if (PrimaryFiedlValue != String.Empty)
                title = PrimaryFiedlValue;
        }

        public ADNDynKbArticle(CRMWrapperBase w, Guid CrmId)
            : base(w, "kbarticle", CrmId)
        {
        }

        /// <summary>
        /// Passes null for both the property collection and the column set; the four-argument
        /// overload supplies them.
        /// </summary>
        public ADNDynKbArticle(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "kbarticle", e, null, null)
        {
        }

        public ADNDynKbArticle(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "kbarticle", e, prop, s)
        {
        }

        /// <summary>
        /// Same title rule as the CRMWrapperBase overload, but the base receives a
        /// ResetWrapperHandler instead of a wrapper.
        /// </summary>
        public ADNDynKbArticle(ResetWrapperHandler fn, String PrimaryFiedlValue)
            : base(fn, "kbarticle")
        {
            if (PrimaryFiedlValue != String.Empty)
                title = PrimaryFiedlValue;
        }

        public ADNDynKbArticle(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "kbarticle", CrmId)
        {
        }

        public ADNDynKbArticle(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "kbarticle", e, null, null)
        {
        }

        public ADNDynKbArticle(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "kbarticle", e, prop, s)
        {
        }

        #region ADNDyn Properties
        /// <summary>
        /// The record's key, stored through AddKeyProperty and read through KeyPropertyValue under
        /// the same attribute name.
        /// </summary>
        [CrmDyn("kbarticle")]
        public Guid kbarticleid
        {
            get
            {
                return KeyPropertyValue("kbarticleid");
            }
            set
            {
                AddKeyProperty("kbarticleid", value);
            }
        }

        #endregion

        /// <summary>
        /// Writes the id only when the key is missing or holds another value; for example, if
        /// dicProperty already maps "kbarticleid" to crmId, nothing is written.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!this.dicProperty.ContainsKey("kbarticleid") || this.KeyPropertyValue("kbarticleid") != crmId)
                this.kbarticleid = crmId;
        }

        #region EntityのPrimaryKey/PrimaryFeildの定義

        /// <summary>
        /// The setter discards its value, so the primary field name always stays "title".
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "title";
            }
            set
            {
            }
        }

        /// <summary>
        /// Reads and writes the same attribute as the title property, so both always agree.
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Maps straight onto kbarticleid, so setting it replaces the key attribute.
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            get
            {
                return kbarticleid;
            }
            set
            {
                kbarticleid = value;
            }
        }

        #endregion

        #region ADNDyn Properties

        [CrmDyn("kbarticle")]
        public String title
        {
            get
            {
                return StringPropertyValue("title");
            }
            set
            {
                AddStringProperty("title", value);
            }
        }

        [CrmDyn("kbarticle")]
        public String description
        {
            get
            {
                return StringPropertyValue("description");
            }
            set
            {
                AddStringProperty("description", value);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the attribute is absent instead of calling LookupPropertyValue;
        /// the setter tags the lookup with target entity "subject".
        /// </summary>
        [CrmDyn("kbarticle")]
        public Guid subjectid
        {
            get
            {
                if (ContainsKey("subjectid"))
                    return LookupPropertyValue("subjectid");
                else
                    return Guid.Empty;
            }
            set
            {
                AddLookupProperty("subjectid", "subject", value);
            }
        }
        /// <summary>
        /// Read-only; it takes the display name stored with the subjectid lookup, or String.Empty
        /// when that lookup is absent.
        /// </summary>
        [CrmDyn("kbarticle")]
        public String subjectName
        {
            get
            {
                if (ContainsKey("subjectid"))
                    return LookupPropertyName("subjectid");
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when the attribute is absent, so callers cannot tell an unset number from a
        /// stored 0.
        /// </summary>
        [CrmDyn("kbarticle")]
        public Int32 number
        {
            get
            {
                if (ContainsKey("number"))
                    return NumberPropertyValue("number");
                else
                    return 0;
            }
            set
            {
                AddNumberProperty("number", value);
            }
        }

        [CrmDyn("kbarticle")]
        public String articlexml
        {
            get
            {
                return StringPropertyValue("articlexml");
            }
            set
            {
                AddStringProperty("articlexml", value);
            }
        }

        [CrmDyn("kbarticle")]
        public String comments
        {
            get
            {
                return StringPropertyValue("comments");
            }
            set
            {
                AddStringProperty("comments", value);
            }
        }

        [CrmDyn("kbarticle")]
        public String content
        {
            get
            {
                return StringPropertyValue("content");
            }
            set
            {
                AddStringProperty("content", value);
            }
        }

        [CrmDyn("kbarticle")]
        public String keywords
        {
            get
            {
                return StringPropertyValue("keywords");
            }
            set
            {
                AddStringProperty("keywords", value);
            }
        }

        /// <summary>
        /// Same pattern as subjectid, with the lookup tagged with target entity "kbarticletemplate"
        /// and Guid.Empty returned when it is absent.
        /// </summary>
        [CrmDyn("kbarticle")]
        public Guid kbarticletemplateid
        {
            get
            {
                if (ContainsKey("kbarticletemplateid"))
                    return LookupPropertyValue("kbarticletemplateid");
                else
                    return Guid.Empty;
            }
            set
            {
                AddLookupProperty("kbarticletemplateid", "kbarticletemplate", value);
            }
        }
        /// <summary>
        /// Read-only display name of the template lookup, or String.Empty when kbarticletemplateid
        /// is absent.
        /// </summary>
        [CrmDyn("kbarticle")]
        public String kbarticletemplateName
        {
            get
            {
                if (ContainsKey("kbarticletemplateid"))
                    return LookupPropertyName("kbarticletemplateid");
                else
                    return String.Empty;
            }
        }

        #endregion


        #region ADNDyn クラス仕様




        /// <summary>
        /// Factory for this entity type; DynType and DynTypename report the class and the entity
        /// name "kbarticle".
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("kbarticle")
            {
            }

            public override Type DynType
            {
                get
                {
                    return typeof(ADNDynKbArticle);
                }
            }


            public override string DynTypename
            {
                get
                {
                    return "kbarticle";
                }
            }


            public override DynEntity Build()
            {
                return new ADNDynKbArticle();
            }


            /// <summary>
            /// Passes null as the column set, so instances built here carry only the given entity
            /// and property collection.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wProperties)
            {
                return new ADNDynKbArticle(w, dEntity, wProperties, null);
            }


            /// <summary>
            /// Delegates to the title constructor, so an empty PrimaryFieldValue yields an article
            /// with no title set.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynKbArticle(w, PrimaryFieldValue);
            }


            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynKbArticle(w, PrimaryKeyValue);
            }
        }

        #endregion
    }

    #endregion

}
