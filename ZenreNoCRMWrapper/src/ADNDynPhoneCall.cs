/*
 * Models a phone call activity on top of ADNDynActivity, with a direction flag, an owner recorded
 * as a system user, and From and To participants. Parties added through AddSender and AddDest wait
 * as TELVELORDynActivityParty objects in fromList and toList. internalCreate converts each
 * non-empty list with wrapper.Util.MakeDynamicArray into the "from" or "to" array, then passes the
 * entity to wrapper.CreateFromDynEntity. The static constructor builds the nested Ftor, so the
 * type name "phonecall" can be turned into instances through its Build overloads.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// per assegnare il risultato di una phone_call si usa il campo phonecall.phonecallrsn
    /// </summary>

    public class ADNDynPhoneCall : ADNDynActivity
    {

        /// <summary>
        /// Runs on first use of the type. Only the DFactor base constructor, given "phonecall", can
        /// have an effect, because the Ftor instance is not kept.
        /// </summary>
        static ADNDynPhoneCall()
        {
            Ftor ff = new Ftor();
        }

        #region Constructors

        public ADNDynPhoneCall(): base() { }

        public ADNDynPhoneCall(CRMWrapperBase w, string subj, Boolean ForCreate):base(w, subj, "phonecall") {}

        public ADNDynPhoneCall(CRMWrapperBase w, string subj):base(w, subj, "phonecall") {}
        
        /// <summary>
        /// Puts the body into the inherited description property. Sender and dest go into fromList
        /// and toList and reach the entity only when internalCreate runs. A null sender or dest
        /// throws when its SchemaName is read.
        /// </summary>
        public ADNDynPhoneCall(CRMWrapperBase w, string subj, string body,DynEntity sender,DynEntity dest):base(w, subj, "phonecall") 
        {
            description=body;
            AddSender(sender);
            AddDest(dest);
        }

        public ADNDynPhoneCall(CRMWrapperBase w, Guid CrmId):base(w, "phonecall",CrmId) {}
     
        public ADNDynPhoneCall(CRMWrapperBase w, InternalDynamicEntity e):base(w, "phonecall", e, null,null) {}
   
        public ADNDynPhoneCall(CRMWrapperBase  w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "phonecall", e, prop, s) { }

        /// <summary>
        /// The ResetWrapperHandler forms mirror the CRMWrapperBase ones.
        /// </summary>
        public ADNDynPhoneCall(ResetWrapperHandler fn, string subj)
            : base(fn, subj, "phonecall") { }

        public ADNDynPhoneCall(ResetWrapperHandler fn, string subj, string body, DynEntity sender, DynEntity dest)
            : base(fn, subj, "phonecall")
        {
            description = body;
            AddSender(sender);
            AddDest(dest);
        }

        public ADNDynPhoneCall(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "phonecall", CrmId) { }

        public ADNDynPhoneCall(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "phonecall", e, null, null) { }

        public ADNDynPhoneCall(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "phonecall", e, prop, s) { }
        #endregion

        #region Fields

	    [CrmDyn("phonecall")]
	    public  bool   directioncode { 
		    get { return BooleanPropertyValue("directioncode"); }
		    set { AddBooleanProperty("directioncode", value); }
	   }

        #endregion

        #region Ruoli Mittente e Destinatario

        /// <summary>
        /// Holds From parties waiting for create. internalCreate clears neither this list nor
        /// toList, so repeated creates convert them again.
        /// </summary>
        public List<TELVELORDynActivityParty> fromList = new List<TELVELORDynActivityParty>();

        public List<TELVELORDynActivityParty> toList = new List<TELVELORDynActivityParty>();

        
        /// <summary>
        /// Aggiunge un attendee alla lista dei From della telefonata
        /// </summary>
        /// <param name="ent">deve essere: una dynsystemuser, un dynuser o un dynaccount</param>
        public void AddSender(DynEntity ent)
        {
            // Copies ent's SchemaName and PrimaryKeyGuidValue as they are at this call. Duplicates
            // are not filtered, so the same sender added twice appears twice.
            TELVELORDynActivityParty p = new TELVELORDynActivityParty(this.wrapper);
            p.DefaultPartyName = ent.SchemaName;
            p.partyid = ent.PrimaryKeyGuidValue;
            fromList.Add(p);
        }

        /// <summary>
        /// aggiunge/crea un attendee alla lista dei To della telefonata
        /// </summary>
        /// <param name="ent">deve essere: una dynsystemuser, un dynuser o un dynaccount</param>
        public void AddDest(DynEntity ent)
        {
            // Same steps as AddSender, ending in toList.
            TELVELORDynActivityParty p = new TELVELORDynActivityParty(this.wrapper);
            p.DefaultPartyName = ent.SchemaName;
            p.partyid = ent.PrimaryKeyGuidValue;
            toList.Add(p);
        }
        /// <summary>
        /// Set o Return the participants in the From list
        /// </summary>
        [CrmDyn("phonecall")]
        public InternalDynamicEntityArray from
        {
            // Reads only the stored array. Parties still waiting in fromList appear here only
            // after internalCreate.
            get { return DynamicEntityArrayProperty("from"); }
            set { AddDynamicEntityArrayProperty("from", value); }
        }

        /// <summary>
        /// Set o Return the participants in the To list
        /// </summary> 
        [CrmDyn("phonecall")]
        public InternalDynamicEntityArray to
        {
            get { return DynamicEntityArrayProperty("to"); }
            set { AddDynamicEntityArrayProperty("to", value); }
        }

        #endregion

        #region override

        /// <summary>
        /// Returns Guid.Empty when there is no ownerid entry, so a call that was never given an
        /// owner reads as empty instead of reaching OwnerPropertyValue. The setter always records
        /// the owner type as systemuser.
        /// </summary>
        [CrmDyn("phonecall")]
        public override Guid ownerid
        {
            get
            {
                if (ContainsKey("ownerid")) return OwnerPropertyValue("ownerid");
                return Guid.Empty; 
            }
            set
            { AddOwnerProperty("ownerid", "systemuser", value); }
        }

        /// <summary>
        /// Scrive su DB l'entit  e restituisce l'ID della entit  presente sul database. 
        /// Implementa l'overriding della create in modo da rendere possibile la scrittura di ADNDynPhoneCall.from e/o .to
        /// </summary>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        protected override Guid internalCreate(Boolean isAdmin)
        {
            // A missing From or To only writes a trace line. That happens only when TraceError is
            // on and nothing was set through the from or to property, and creation continues
            // either way.
            if (this.fromList.Count == 0 && ! dicProperty.ContainsKey("from") && CRMDynTraceSwitch.Sw.TraceError)
                System.Diagnostics.Trace.WriteLine("[E]ADNDynPhoneCall internalCreate 'From' list empty", CRMDynTraceSwitch.Sw.Info);
            if (this.toList.Count == 0 && ! dicProperty.ContainsKey("to") && CRMDynTraceSwitch.Sw.TraceError)
                System.Diagnostics.Trace.WriteLine("[E]ADNDynPhoneCall internalCreate 'To' list empty", CRMDynTraceSwitch.Sw.Info);
            // Non-empty lists are stored under "from" and "to", the same keys the properties use.
            // An empty list keeps whatever the property already set.
            if (this.fromList.Count > 0)
            {
                InternalDynamicEntityArray fromDynList = this.wrapper.Util.MakeDynamicArray(this.fromList);
                this.AddDynamicEntityArrayProperty("from", fromDynList);
            }
            if (this.toList.Count > 0)
            {
                InternalDynamicEntityArray toDynList = this.wrapper.Util.MakeDynamicArray(this.toList);
                this.AddDynamicEntityArrayProperty("to", toDynList);
            }
            return this.wrapper.CreateFromDynEntity(this, isAdmin);
        }
        #endregion


			#region Ftor class for registration
        protected class Ftor : DynEntity.DFactor
        {
            
            public Ftor()
                : base("phonecall") { }

			public override Type DynType {
				get {return typeof(ADNDynPhoneCall);}
			}

			public override string DynTypename {
				get { return "phonecall"; }
			}

			public override DynEntity Build()
			{
			    return new ADNDynPhoneCall();
			}

			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
			    return new ADNDynPhoneCall (w,dEntity,wproperties,null);
			}

			/// <summary>
			/// The string goes to the (w, subj) constructor and becomes the subject.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
			    return new ADNDynPhoneCall (w,PrimaryFieldValue);
			}

			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
                return new ADNDynPhoneCall(w, PrimaryKeyValue);
			}
	    }
        #endregion
       
    }

}
