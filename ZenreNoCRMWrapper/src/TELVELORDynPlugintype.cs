/*
 * Wraps the plugintype record as a typed DynEntity whose properties each read or write one named
 * attribute through the base class's typed helpers. It has a primary field, friendlyname, which
 * the string constructors fill and which the generic PrimaryFieldName and PrimaryFieldStringValue
 * accessors expose. The static constructor creates the nested Ftor before the type is first used,
 * and Ftor's Build overloads route to the matching constructors. Here organizationid is read-only,
 * and the record reports no owner property.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynPlugintype : DynEntity
    {

        /// <summary>
        /// The Ftor is created once and not kept; its only work is the DFactor constructor call
        /// with plugintype.
        /// </summary>
        static TELVELORDynPlugintype()
        {
            new Ftor();
            }
        /// <summary>
        /// Tells the base class that this record carries no owner attribute.
        /// </summary>
        public override bool HasOwnerProperty { get { return false; } }
        public TELVELORDynPlugintype()
            : base()
        {
        }
        
        public   TELVELORDynPlugintype(CRMWrapperBase w, String PrimaryFieldValue): base(w, "plugintype")
        {
            // An empty PrimaryFieldValue leaves friendlyname unset. Any other value, null included
            // since null differs from string.Empty, goes through the friendlyname setter; for
            // example, "MyPlugin" sets friendlyname to "MyPlugin".
            if (PrimaryFieldValue != string.Empty) friendlyname = PrimaryFieldValue;
        }

        public  TELVELORDynPlugintype(CRMWrapperBase w, Guid CrmId)
            : base(w, "plugintype", CrmId)
        {
        }

        public  TELVELORDynPlugintype(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "plugintype", e)
        {
        }

        public  TELVELORDynPlugintype(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "plugintype", e, prop, s)
        {
        }

        public  TELVELORDynPlugintype(ResetWrapperHandler fn, String PrimaryFieldValue)
            : base(fn, "plugintype")
        {
            // Same rule as the wrapper overload: only a non-empty value is written to
            // friendlyname.
            if (PrimaryFieldValue != string.Empty) friendlyname = PrimaryFieldValue;
        }

        public  TELVELORDynPlugintype(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "plugintype", CrmId)
        {
        }

        public  TELVELORDynPlugintype(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "plugintype", e)
        {
        }

        public  TELVELORDynPlugintype(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "plugintype", e, prop, s)
        {
        }
    
        
        [CrmDyn("plugintype")]
        public Guid plugintypeid {get { return KeyPropertyValue("plugintypeid"); }
        set { AddKeyProperty("plugintypeid", value); }}

        protected override void SetCrmIdProperty(Guid crmId)
        {
            // Writes plugintypeid only when dicProperty lacks the key or holds another Guid, so
            // repeating the same crmId does not call AddKeyProperty again.
            if (!dicProperty.ContainsKey("plugintypeid") || KeyPropertyValue("plugintypeid") != crmId)
                plugintypeid = crmId;
        }

        public override Guid  PrimaryKeyGuidValue
        {
            get
            {
                return plugintypeid;
            }
            set
            {
                plugintypeid = value;
            }
        }


        public override String PrimaryFieldName
        {
            get
            {
                // Names the attribute that PrimaryFieldStringValue reads and writes; keep the two
                // in step if either changes.
                return "friendlyname";
            }
            set
            {
                // impossible de modifier le nom d'un champ primaire
            }
        }

        public override String PrimaryFieldStringValue
        {
            get
            {
                // Reads through the friendlyname property, so the value comes from the same stored
                // attribute that the string constructors fill.
                return friendlyname;
            }
            set
            {
                friendlyname=value;
            }
        }        
    
        [CrmDyn("plugintype")]
        public String assemblyname {get { return StringPropertyValue("assemblyname"); }
        set { AddStringProperty("assemblyname", value); }}
    
        [CrmDyn("plugintype")]
        public String culture {get { return StringPropertyValue("culture"); }
        set { AddStringProperty("culture", value); }}
    
        [CrmDyn("plugintype")]
        public Int32 customizationlevel {get { return NumberPropertyValue("customizationlevel"); }
        set { AddNumberProperty("customizationlevel", value); }}
    
        [CrmDyn("plugintype")]
        public String friendlyname {get { return StringPropertyValue("friendlyname"); }
        set { AddStringProperty("friendlyname", value); }}
    
        [CrmDyn("plugintype")]
        public Boolean isworkflowactivity {get { return BooleanPropertyValue("isworkflowactivity"); }
        set { AddBooleanProperty("isworkflowactivity", value); }}
        
        [CrmDyn("plugintype")]
        public override Guid organizationid { get { return LookupPropertyValue("organizationid"); } }
       
        [CrmDyn("plugintype")]
        public Guid pluginassemblyid {get { return LookupPropertyValue("pluginassemblyid"); }
        // Stored as a lookup whose target entity is pluginassembly.
        set { AddLookupProperty("pluginassemblyid", "pluginassembly", value); }}
    
        [CrmDyn("plugintype")]
        public Guid plugintypeidunique {get { return UniqueIdentifierPropertyValue("plugintypeidunique"); }
        // Kept as a unique identifier value, separate from the plugintypeid key.
        set { AddUniqueIdentifierProperty("plugintypeidunique", value); }}
    
        [CrmDyn("plugintype")]
        public String publickeytoken {get { return StringPropertyValue("publickeytoken"); }
        set { AddStringProperty("publickeytoken", value); }}
    
        [CrmDyn("plugintype")]
        public String typename {get { return StringPropertyValue("typename"); }
        set { AddStringProperty("typename", value); }}
    
        [CrmDyn("plugintype")]
        public String version {get { return StringPropertyValue("version"); }
        set { AddStringProperty("version", value); }}
    
        /// <summary>
        /// This is the factory for "plugintype". Each Build overload returns a new
        /// TELVELORDynPlugintype through the matching constructor.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("plugintype")
                {
                }
            public override Type DynType { get { return typeof(TELVELORDynPlugintype); } }
            public override String DynTypename { get { return "plugintype"; } }
            public override DynEntity Build()
            {
                return new TELVELORDynPlugintype();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                // Passes null for the column set, since the three-argument Build has none to give.
                return new TELVELORDynPlugintype(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                // Goes through the string constructor, so an empty value produces a record with no
                // friendlyname.
                return new TELVELORDynPlugintype(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new TELVELORDynPlugintype(w, PrimaryKeyValue);
            }
        }
    }
}
