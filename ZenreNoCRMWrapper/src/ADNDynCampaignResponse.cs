/*
 * Gives the generic entity machinery a typed class for campaignresponse activities. A single Ftor
 * is created by the static constructor when the class is first used. Its Build overloads construct
 * instances empty, from a retrieved entity with its property descriptors, from a text, or from a
 * record id. All constructors hand the entity name to ADNDynActivity.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Typed wrapper over the "campaignresponse" activity. Build(w, string) treats the string as the subject.
    /// </summary>
    public class ADNDynCampaignResponse : ADNDynActivity
    {
        /// <summary>
        /// Runs once, before the first use of the class. The new Ftor has an effect only through
        /// the DFactor constructor.
        /// </summary>
        static ADNDynCampaignResponse() { new Ftor(); }

        protected class Ftor : DynEntity.DFactor
        {
            public Ftor() : base("campaignresponse") { }
            public override Type DynType { get { return typeof(ADNDynCampaignResponse); } }
            public override string DynTypename { get { return "campaignresponse"; } }
            public override DynEntity Build() { return new ADNDynCampaignResponse(); }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            { return new ADNDynCampaignResponse(w, dEntity, wproperties, null); }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynCampaignResponse(w, PrimaryFieldValue); }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynCampaignResponse(w, PrimaryKeyValue); }
        }

        public ADNDynCampaignResponse() { }

        /// <summary>
        /// The text goes to the base constructor ahead of the entity name, unlike the other
        /// overloads.
        /// </summary>
        public ADNDynCampaignResponse(CRMWrapperBase w, string subj)
            : base(w, subj, "campaignresponse")
        {
        }

        public ADNDynCampaignResponse(CRMWrapperBase w, Guid CrmId) : base(w, "campaignresponse", CrmId) { }

        public ADNDynCampaignResponse(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "campaignresponse", e, prop, s) { }
    }
}
