/*
 * Models an appointment activity on top of ADNDynActivity. Typed properties read and write named
 * entries in the inherited property store. Organizers, required attendees and optional attendees
 * are first collected as TELVELORDynActivityParty objects in three in-memory lists. Those lists
 * stay on the object until internalCreate converts each non-empty one through
 * wrapper.Util.MakeDynamicArray, stores it under the matching array property and passes the entity
 * to wrapper.CreateFromDynEntity. The static constructor builds the nested Ftor, whose Build
 * overloads produce an ADNDynAppointment for the type name "appointment": empty, from a fetched
 * entity, from a subject or from an id.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynAppointment : ADNDynActivity
    {

        /// <summary>
        /// Runs once, on first use of the type. The Ftor instance is not kept, so any effect it has
        /// must come from the DFactor base constructor it calls with "appointment".
        /// </summary>
        static ADNDynAppointment()
        {
            Ftor ff = new Ftor();
        }

        #region Constructors

        /// <summary>
        /// Gives an empty instance; Ftor.Build() routes here.
        /// </summary>
        public ADNDynAppointment() : base() { }

        public ADNDynAppointment(CRMWrapperBase w, string subj) : base(w, subj, "appointment") { }

        /// <summary>
        /// Sets the body through the inherited description property, then seeds one organizer and
        /// one required attendee. Both parties go only into the local lists and reach the entity's
        /// array properties at internalCreate. A null sender or dest throws when its SchemaName is
        /// read.
        /// </summary>
        public ADNDynAppointment(CRMWrapperBase w, string subj, string body, DynEntity sender, DynEntity dest) 
            : base(w, subj, "appointment") 
        {
            description = body;
            AddOrganizer(sender);
            AddRequiredAttende(dest);
        }

        public ADNDynAppointment(CRMWrapperBase w, Guid CrmId):base(w, "appointment",CrmId) {}
     
        public ADNDynAppointment(CRMWrapperBase w, InternalDynamicEntity e):base(w, "appointment", e, null,null) {}
   
        public ADNDynAppointment(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "appointment", e, prop, s) { }

        /// <summary>
        /// The ResetWrapperHandler overloads mirror the CRMWrapperBase ones one for one and differ
        /// only in what is passed to the base.
        /// </summary>
        public ADNDynAppointment(ResetWrapperHandler fn, string subj) : base(fn, subj, "appointment") { }

        public ADNDynAppointment(ResetWrapperHandler fn, string subj, string body, DynEntity sender, DynEntity dest)
            : base(fn, subj, "appointment")
        {
            description = body;
            AddOrganizer(sender);
            AddRequiredAttende(dest);
        }

        public ADNDynAppointment(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "appointment", CrmId) { }

        public ADNDynAppointment(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "appointment", e, null, null) { }

        public ADNDynAppointment(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "appointment", e, prop, s) { }
        #endregion

        #region Fields

        /// <summary>
        /// Each scalar field below maps to the store entry of the same name. Getter and setter must
        /// use one spelling, or a value that is written is never read back.
        /// </summary>
        [CrmDyn("appointment")]
        public bool isalldayevent
        {
            get { return BooleanPropertyValue("isalldayevent"); }
            set { AddBooleanProperty("isalldayevent", value); }
        }

        [CrmDyn("appointment")]
        public string location
        {
            get { return StringPropertyValue("location"); }
            set { AddStringProperty("location", value); }
        }

        [CrmDyn("appointment")]
        public string messageid {
		    get { return StringPropertyValue("messageid" ); }
		    set { AddStringProperty("messageid", value); }
	    }
		[CrmDyn("appointment")]
	    public  string   globalobjectid {
            get { return StringPropertyValue("globalobjectid"); }
            set { AddStringProperty("globalobjectid", value); }
	   } 
		[CrmDyn("appointment")]
	    public  int   outlookownerapptid {
		    get { return NumberPropertyValue("outlookownerapptid"); }
		    set { AddNumberProperty("outlookownerapptid", value); }
	   }

        #endregion

        #region Ruoli Mittente e Destinatario

        /// <summary>
        /// Holds organizers waiting for create. internalCreate does not clear this list or the
        /// other two, so a second create converts the same parties again.
        /// </summary>
        public List<TELVELORDynActivityParty> organizerList = new List<TELVELORDynActivityParty>();

        public List<TELVELORDynActivityParty> optionalattendeesList = new List<TELVELORDynActivityParty>();

        public List<TELVELORDynActivityParty> requiredattendeesList = new List<TELVELORDynActivityParty>();


        /// <summary>
        /// Aggiunge un attendee alla lista dei Organizer dell'Appointment
        /// </summary>
        /// <param name="ent">deve essere: una dynsystemuser, un dynuser o un dynaccount</param>
        public void AddOrganizer(DynEntity ent)
        {
            // Copies only ent's SchemaName and PrimaryKeyGuidValue into a new party, reading them
            // at this call rather than at create. Nothing filters duplicates, so adding one entity
            // twice gives two parties.
            TELVELORDynActivityParty p = new TELVELORDynActivityParty(this.wrapper);
            p.DefaultPartyName = ent.SchemaName;
            p.partyid = ent.PrimaryKeyGuidValue;
            organizerList.Add(p);
        }

        /// <summary>
        /// Aggiunge un attendee alla lista dei requiredattendeesList dell'appuntamento
        /// </summary>
        /// <param name="ent">deve essere: una dynsystemuser, un dynuser o un dynaccount</param>
        public void AddRequiredAttende(DynEntity ent)
        {
            TELVELORDynActivityParty p = new TELVELORDynActivityParty(this.wrapper);
            p.DefaultPartyName = ent.SchemaName;
            p.partyid = ent.PrimaryKeyGuidValue;
            requiredattendeesList.Add(p);
        }

        /// <summary>
        /// Aggiunge un attendee alla lista dei optionalattendeesList della appointment
        /// </summary>
        /// <param name="ent">deve essere: una dynsystemuser, un dynuser o un dynaccount</param>
        public void AddOptionalAttende(DynEntity ent)
        {
            // Ends in optionalattendeesList. Unlike the other two lists, an empty optional list
            // raises no trace message at create.
            TELVELORDynActivityParty p = new TELVELORDynActivityParty(this.wrapper);
            p.DefaultPartyName = ent.SchemaName;
            p.partyid = ent.PrimaryKeyGuidValue;
            optionalattendeesList.Add(p);
        }

        /// <summary>
        /// Set o Return the participants in the organizer list
        /// </summary>
        [CrmDyn("appointment")]
        public InternalDynamicEntityArray organizer
        {
            // Reads the stored array directly. Parties still waiting in organizerList are not seen
            // here until internalCreate has run.
            get { return DynamicEntityArrayProperty("organizer"); }
            set { AddDynamicEntityArrayProperty("organizer", value); }
        }
        /// <summary>
        /// Set o Return the participants in the requiredattendeesList list
        /// </summary>
        [CrmDyn("appointment")]
        public InternalDynamicEntityArray requiredattendees
        {
            get { return DynamicEntityArrayProperty("requiredattendees"); }
            set { AddDynamicEntityArrayProperty("requiredattendees", value); }
        }

        /// <summary>
        /// Set o Return the participants in the optionalattendeesList list
        /// </summary> 
        [CrmDyn("appointment")]
        public InternalDynamicEntityArray optionalattendees
        {
            get { return DynamicEntityArrayProperty("optionalattendees"); }
            set { AddDynamicEntityArrayProperty("optionalattendees", value); }
        }

        #endregion

        #region override

        /// <summary>
        /// Scrive su DB l'entit  e restituisce l'ID della entit  presente sul database. 
        /// Implementa l'overriding della create in modo da rendere possibile la scrittura di ADNDynAppointment.* properties
        /// </summary>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        protected override Guid internalCreate(Boolean isAdmin)
        {
            // A missing-participant check fires only when the list is empty, no array was set
            // through the matching property, and TraceError is on. It only writes a trace line,
            // and creation still goes ahead. For example, assigning organizer directly and never
            // calling AddOrganizer gives no message.
            if (organizerList.Count == 0 && ! dicProperty.ContainsKey("organizer") && CRMDynTraceSwitch.Sw.TraceError)
                System.Diagnostics.Trace.WriteLine("[E]ADNDynAppointment internalCreate 'organizer' list empty", CRMDynTraceSwitch.Sw.Info);
            if (requiredattendeesList.Count == 0 && ! dicProperty.ContainsKey("requiredattendees") && CRMDynTraceSwitch.Sw.TraceError)
                System.Diagnostics.Trace.WriteLine("[E]ADNDynAppointment internalCreate 'requiredattendees' list empty", CRMDynTraceSwitch.Sw.Info);
            // A non-empty list becomes an entity array stored under the same key the organizer
            // property uses, so both paths feed one field. An empty list leaves whatever that
            // property already holds.
            if (organizerList.Count > 0)
            {
                InternalDynamicEntityArray organizerDynList = this.wrapper.Util.MakeDynamicArray(this.organizerList);
                this.AddDynamicEntityArrayProperty("organizer", organizerDynList);
            }
            if (requiredattendeesList.Count > 0)
            {
                InternalDynamicEntityArray requiredattendeesDynList = this.wrapper.Util.MakeDynamicArray(this.requiredattendeesList);
                this.AddDynamicEntityArrayProperty("requiredattendees", requiredattendeesDynList);
            }
            if (optionalattendeesList.Count > 0)
            {
                InternalDynamicEntityArray optionalattendeesDynList = this.wrapper.Util.MakeDynamicArray(this.optionalattendeesList);
                this.AddDynamicEntityArrayProperty("optionalattendees", optionalattendeesDynList);
            }
            // All three conversions must come before this call, because CreateFromDynEntity
            // receives the entity with the arrays already stored. The Guid it returns is this
            // method's result.
            return this.wrapper.CreateFromDynEntity(this, isAdmin);
        }
        #endregion

        #region Ftor class for registration
        /// <summary>
        /// DynType and DynTypename name the class and the type string, and each Build overload
        /// forwards to one constructor.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {

            public Ftor()
                : base("appointment") { }

            public override Type DynType
            {
                get { return typeof(ADNDynAppointment); }
            }

            public override string DynTypename
            {
                get { return "appointment"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynAppointment();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynAppointment(w, dEntity, wproperties, null);
            }

            /// <summary>
            /// The string goes to the (w, subj) constructor and so becomes the subject. For
            /// example, Build(w, "Review") gives an appointment with subject "Review" and no
            /// participants.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynAppointment(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynAppointment(w, PrimaryKeyValue);
            }
        }
        #endregion

    }

}
