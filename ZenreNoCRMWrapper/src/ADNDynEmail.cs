/*
 * Wraps a CRM email activity as a typed entity, whose named properties read and write attributes
 * in the entity's property store, while four in-memory lists collect sender, to, cc and bcc
 * parties. AddSender, AddDest, Addcc and Addbcc each build an activity-party object holding an
 * address, an entity type name and a key. internalCreate and Send then turn every non-empty list
 * into a party array and store it under from, to, cc or bcc just before the wrapper creates or
 * sends the email. GetTrackingToken obtains a token and appends it to the subject, so it must run
 * before Send for Send to pass that token along. AddAttachments reads files from disk,
 * Base64-encodes them and creates one attachment record per path against this email's activityid,
 * taking the content type from GetMimeType. A nested factory reports "email" and this class, and
 * builds instances through its Build overloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;


namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// activity email
	/// </summary>
	public class ADNDynEmail : ADNDynActivity
	{
		/// <summary>
		/// Static constructor: runs once, before the first instance is created or any static member
		/// such as MimeTypeFromExt is used. It constructs the nested factory, whose constructor
		/// passes the type name "email" to its DFactor base.
		/// </summary>
		static ADNDynEmail()
		{
			// Building the factory here ties its construction to the first use of ADNDynEmail
			// rather than to an explicit setup call.
			Ftor f = new ADNDynEmail.Ftor();
		}

        /// <summary>
        /// From list property Email 
        /// </summary>
        public List<TELVELORDynActivityParty> fromList = new List<TELVELORDynActivityParty>();
        /// <summary>
        /// to List property Email
        /// </summary>
        public List<TELVELORDynActivityParty> toList = new List<TELVELORDynActivityParty>();
        /// <summary>
        /// Bcc list property Email
        /// </summary>
        public List<TELVELORDynActivityParty> bccList = new List<TELVELORDynActivityParty>();
        /// <summary>
        /// Cc List Property Email
        /// </summary>
        public List<TELVELORDynActivityParty> ccList = new List<TELVELORDynActivityParty>();



        /// <summary>
        /// empty ctor
        /// </summary>
        public ADNDynEmail()
            : base()
        {
        }

        /// <summary>
        /// new email with Subject
        /// </summary>
        /// <param name="w">web service CRM wrapper</param>
        /// <param name="subj">Subject</param>
        public ADNDynEmail(CRMWrapperBase w, string subj)
            : base(w, subj, "email")
        {
        }

        /// <summary>
        /// new email
        /// </summary>
        /// <param name="w">web service CRM wrapper</param>
        /// <param name="subj">Subject</param>
        /// <param name="body">email body</param>
        /// <param name="sender">sender systemuser</param>
        /// <param name="dest">to e.g a customer, eventually retrieving mail with .StringPropertyValue("emailadress1")</param>
        public ADNDynEmail(CRMWrapperBase w, string subj, string body, DynEntity sender, DynEntity dest)
            : base(w, subj, "email")
        {
            // The body text is stored as the description attribute, which is where this class
            // keeps the email body.
            description = body;
            // Both addresses are read from each entity's emailaddress1 attribute. A null sender
            // throws NullReferenceException here, before any party is added to either list.
            AddSender(sender, sender.StringPropertyValue("emailaddress1"));
            // A null dest throws here after the sender entry is already in fromList. Neither entry
            // reaches the CRM until internalCreate or Send converts the lists into party arrays.
            AddDest(dest, dest.StringPropertyValue("emailaddress1"));
        }

        /// <summary>
        /// new email
        /// </summary>
        /// <param name="w">web service CRM wrapper</param>
        /// <param name="subj">Subject</param>
        /// <param name="body">email body</param>
        /// <param name="sender">sender systemuser</param>
        /// <param name="senderMail">sender emailaddress1</param>
        /// <param name="dest">to DynEntity e.g a customer</param>
        /// <param name="destMail">to DynEntity mail</param>
        public ADNDynEmail(CRMWrapperBase w, string subj, string body, DynEntity sender, string senderMail, DynEntity dest, string destMail)
            : base(w, subj, "email")
        {
            // Same steps as the previous constructor, except that the caller gives the addresses
            // directly, so the entities need not carry emailaddress1. They still supply the party
            // type through SchemaName and the key through PrimaryKeyGuidValue.
            description = body;
            AddSender(sender, senderMail);
            AddDest(dest, destMail);
        }

        /// <summary>
        /// Binds to an existing email by key by passing the "email" type name and CrmId to the
        /// activity base. The four party lists start empty whatever parties the stored email
        /// already has.
        /// </summary>
        public ADNDynEmail(CRMWrapperBase w, Guid CrmId)
            : base(w, "email", CrmId)
        {
        }

        /// <summary>
        /// Wraps a dynamic entity that was already fetched, passing null for both the property
        /// descriptors and the column set to the base constructor.
        /// </summary>
        public ADNDynEmail(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "email", e, null, null)
        {
        }

        /// <summary>
        /// Full form used by the factory's descriptor-based Build, which passes null for the column
        /// set.
        /// </summary>
        public ADNDynEmail(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "email", e, prop, s)
        {
        }

        // -----------------------------------------
        /* fnctor ctor versions */

        public ADNDynEmail(ResetWrapperHandler fn, string subj)
            : base(fn, subj, "email")
        {
        }

        /// <summary>
        /// Handler-based counterpart of the body, sender and dest constructor: it takes a
        /// ResetWrapperHandler instead of a CRMWrapperBase and then runs the same description and
        /// party steps.
        /// </summary>
        public ADNDynEmail(ResetWrapperHandler fn, string subj, string body, DynEntity sender, DynEntity dest)
            : base(fn, subj, "email")
        {
            description = body;
            // As in the wrapper form, both addresses come from emailaddress1, so a null sender or
            // dest throws NullReferenceException.
            AddSender(sender, sender.StringPropertyValue("emailaddress1"));
            AddDest(dest, dest.StringPropertyValue("emailaddress1"));
        }

        /// <summary>
        /// Handler-based form with explicit addresses; it adds one entry to fromList and one to
        /// toList, as the wrapper form does.
        /// </summary>
        public ADNDynEmail(ResetWrapperHandler fn, string subj, string body, DynEntity sender, string senderMail, DynEntity dest, string destMail)
            : base(fn, subj, "email")
        {
            description = body;
            AddSender(sender, senderMail);
            AddDest(dest, destMail);
        }

        /// <summary>
        /// Handler-based binding to an existing email by key, with the party lists starting empty.
        /// </summary>
        public ADNDynEmail(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "email", CrmId)
        {
        }

        /// <summary>
        /// Handler-based wrap of an already fetched entity, with null descriptors and column set.
        /// </summary>
        public ADNDynEmail(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "email", e, null, null)
        {
        }

        /// <summary>
        /// Handler-based full form; descriptors and column set pass straight to the base.
        /// </summary>
        public ADNDynEmail(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "email", e, prop, s)
        {
        }

        /* -----------------------------------------*/
        /// <summary>
        /// enum EmailStatus
        /// </summary>
        public enum EmailStatus
        {
            /// <summary>
            /// Email Draft
            /// </summary>
            Draft = 1,
            /// <summary>
            /// Email Completed
            /// </summary>
            Completed = 2,
            /// <summary>
            /// Email Sent
            /// </summary>
            Sent = 3,
            /// <summary>
            /// Email Received
            /// </summary>
            Received = 4,
            /// <summary>
            /// Email Canceled
            /// </summary>
            Canceled = 5,
            /// <summary>
            /// Email Pending Send
            /// </summary>
            PendingSend = 6,
            /// <summary>
            /// Email Sending
            /// </summary>
            Sending = 7,
            /// <summary>
            /// Email Failed
            /// </summary>
            Failed = 8
        }

        /// <summary>
        /// email compressed
        /// </summary>
        [CrmDyn("email")]
        public bool compressed
        {
            get
            {
                // Reads the boolean "compressed" attribute through the base helper. The setter
                // writes under the same key, so both accessors must use the identical attribute
                // name.
                return this.BooleanPropertyValue("compressed");
            }
            set
            {
                // Assigning stores the value in the property store only; it reaches the CRM on the
                // next create, send or update of this entity.
                this.AddBooleanProperty("compressed", value);
            }
        }

        /// <summary>
        /// email messageid
        /// </summary>
        [CrmDyn("email")]
        public string messageid
        {
            get
            {
                // The message identifier is a plain string attribute read from the property store.
                return this.StringPropertyValue("messageid");
            }
            set
            {
                this.AddStringProperty("messageid", value);
            }
        }

        /// <summary>
        /// email mimetype
        /// </summary>
        [CrmDyn("email")]
        public string mimetype
        {
            get
            {
                // The MIME type of the email itself, separate from the per-attachment mimetype
                // that AddAttachments sets.
                return this.StringPropertyValue("mimetype");
            }
            set
            {
                this.AddStringProperty("mimetype", value);
            }
        }

        /// <summary>
        /// email sender
        /// </summary>
        [CrmDyn("email")]
        public string sender
        {
            get
            {
                // A plain string attribute, distinct from fromList and the from party array:
                // AddSender does not update it, and setting it adds no party.
                return this.StringPropertyValue("sender");
            }
            set
            {
                this.AddStringProperty("sender", value);
            }
        }
        /// <summary>
        /// email submittedby
        /// </summary>
        [CrmDyn("email")]
        public string submittedby
        {
            get
            {
                // String attribute read straight from the property store; nothing in this class
                // sets it during Send.
                return this.StringPropertyValue("submittedby");
            }
            set
            {
                this.AddStringProperty("submittedby", value);
            }
        }

        /// <summary>
        /// email torecipients
        /// </summary>
        [CrmDyn("email")]
        public string torecipients
        {
            get
            {
                // A plain string attribute, separate from toList and the to party array; AddDest
                // and the constructors leave it untouched.
                return this.StringPropertyValue("torecipients");
            }
            set
            {
                this.AddStringProperty("torecipients", value);
            }
        }

        /// <summary>
        /// email trackingtoken
        /// </summary>
        [CrmDyn("email")]
        public string trackingtoken
        {
            get
            {
                // GetTrackingToken stores its result here, and Send passes this value to
                // SendEmail, so it must be set beforehand for a token to be sent.
                return this.StringPropertyValue("trackingtoken");
            }
            set
            {
                this.AddStringProperty("trackingtoken", value);
            }
        }

        /// <summary>
        /// email directioncode boolean
        /// </summary>
        [CrmDyn("email")]
        public bool directioncode
        {
            get
            {
                // Boolean direction flag read through the same helper as the other boolean
                // attributes.
                return this.BooleanPropertyValue("directioncode");
            }
            set
            {
                this.AddBooleanProperty("directioncode", value);
            }
        }

        /// <summary>
        /// email deliveryreceiptrequested
        /// </summary>
        [CrmDyn("email")]
        public bool deliveryreceiptrequested
        {
            get
            {
                // Boolean read from the property store; the setter writes it back under the same
                // key.
                return this.BooleanPropertyValue("deliveryreceiptrequested");
            }
            set
            {
                this.AddBooleanProperty("deliveryreceiptrequested", value);
            }
        }

        /// <summary>
        /// email readreceiptrequested boolean
        /// </summary>
        [CrmDyn("email")]
        public bool readreceiptrequested
        {
            get
            {
                // Boolean read from the property store; the setter writes it back under the same
                // key.
                return this.BooleanPropertyValue("readreceiptrequested");
            }
            set
            {
                this.AddBooleanProperty("readreceiptrequested", value);
            }
        }

        /// <summary>
        /// email notifications numeric picklist(0/1)
        /// </summary>
        [CrmDyn("email")]
        public int notifications
        {
            get
            {
                // Read as an integer picklist value rather than a boolean, although the summary
                // describes it as 0 or 1.
                return this.PicklistPropertyIntValue("notifications");
            }
            set
            {
                // The int goes straight to AddPicklistProperty with no range check, so any integer
                // is stored as given.
                this.AddPicklistProperty("notifications", value);
            }
        }

        /// <summary>
        /// Add the sender from an systemuser
        /// </summary>
        /// <param name="ent"></param>
        public void AddSender(ADNDynSystemUser ent)
        {
            // Builds one party bound to this email's wrapper, so the later conversion through
            // wrapper.Util handles it the same way as the parties from the other Add methods.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            // Uses the user's internalemailaddress, whereas the DynEntity overloads use the
            // address the caller passes.
            ap.addressused = ent.internalemailaddress;
            // Party type is fixed to "systemuser" here, whereas the other overloads take it from
            // ent.SchemaName.
            ap.DefaultPartyName = "systemuser";
            // The system user's key becomes partyid, tying the party to that user record.
            ap.partyid = ent.systemuserid;
            // Entries accumulate with no duplicate check, so calling twice with the same user adds
            // two from parties.
            fromList.Add(ap);
        }

        /// <summary>
        /// Add the sender from an systemuser with a mail
        /// </summary>
        /// <param name="ent">Mail sender entity</param>
        /// <param name="email">Email address</param>
        public void AddSender(DynEntity ent, string email)
        {
            // Generic sender form: any DynEntity can be the sender, with the address supplied
            // separately.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            ap.addressused = email;
            // The entity's SchemaName names the party type, so the sender's entity type flows into
            // the party without a fixed value.
            ap.DefaultPartyName = ent.SchemaName;
            // The entity's primary key becomes partyid.
            ap.partyid = ent.PrimaryKeyGuidValue;
            // Appended to fromList; the from attribute itself is only written when internalCreate
            // or Send runs.
            fromList.Add(ap);
        }

        /// <summary>
        /// Add destinaion mail for email typeName
        /// </summary>
        /// <param name="ent">customer</param>
        public void AddDest(TELVELORDynCustomer ent)
        {
            // Customer form of AddDest; the party type and key come from the customer through
            // SchemaName and PrimaryKeyGuidValue.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            // Address comes from the customer's emailaddress1 property rather than from the
            // caller.
            ap.addressused = ent.emailaddress1;
            ap.DefaultPartyName = ent.SchemaName;
            ap.partyid = ent.PrimaryKeyGuidValue;
            // Appended to toList, with no check for a recipient already in the list.
            toList.Add(ap);
        }

        /// <summary>
        /// Add destinaion mail for email with a mail
        /// </summary>
        /// <param name="ent">Mail destinaion entity</param>
        /// <param name="email">Email address</param>
        public void AddDest(DynEntity ent, string email)
        {
            // Generic recipient form with an explicit address, used by both body-taking
            // constructors.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            ap.addressused = email;
            ap.DefaultPartyName = ent.SchemaName;
            ap.partyid = ent.PrimaryKeyGuidValue;
            // Appended to toList; several recipients are made by calling this once per recipient.
            toList.Add(ap);
        }

        /// <summary>
        /// Add destinaion CC mail for email with a mail
        /// </summary>
        /// <param name="ent">CC destinaion entity</param>
        /// <param name="email">CC address</param>
        public void Addcc(DynEntity ent, string email)
        {
            // Same party-building steps as AddDest, but the result goes to ccList, which becomes
            // the cc array at create or send time.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            ap.addressused = email;
            ap.DefaultPartyName = ent.SchemaName;
            ap.partyid = ent.PrimaryKeyGuidValue;
            // Appended to ccList; with no cc entries, no cc array is written.
            ccList.Add(ap);
        }

        /// <summary>
        /// Add destinaion BCC mail for email with a mail
        /// </summary>
        /// <param name="ent">BCC destinaion entity</param>
        /// <param name="email">BCC address</param>
        public void Addbcc(DynEntity ent, string email)
        {
            // Same party-building steps as AddDest, but the result goes to bccList, which becomes
            // the bcc array at create or send time.
            TELVELORDynActivityParty ap = new TELVELORDynActivityParty(this.wrapper);
            ap.addressused = email;
            ap.DefaultPartyName = ent.SchemaName;
            ap.partyid = ent.PrimaryKeyGuidValue;
            // Appended to bccList; with no bcc entries, no bcc array is written.
            bccList.Add(ap);
        }

        /// <summary>
        /// Email bcc
        /// </summary>
        [CrmDyn("email")]
        public InternalDynamicEntityArray bcc
        {
            get
            {
                // Returns the array stored under "bcc" in the property store. Entries added with
                // Addbcc are not in it until internalCreate or Send copies bccList there.
                return this.DynamicEntityArrayProperty("bcc");
            }
            set
            {
                // Stores an array directly. When bccList is non-empty, create and send later call
                // AddDynamicEntityArrayProperty again for "bcc" with the array built from that
                // list.
                this.AddDynamicEntityArrayProperty("bcc", value);
            }
        }

        /// <summary>
        /// Email cc
        /// </summary>
        [CrmDyn("email")]
        public InternalDynamicEntityArray cc
        {
            get
            {
                // Returns the stored cc array; Addcc entries only appear after internalCreate or
                // Send has copied ccList in.
                return this.DynamicEntityArrayProperty("cc");
            }
            set
            {
                // Stores a cc array directly. A non-empty ccList leads to a second store under
                // "cc" at create or send time.
                this.AddDynamicEntityArrayProperty("cc", value);
            }
        }

        /// <summary>
        /// Email from
        /// </summary>
        [CrmDyn("email")]
        public InternalDynamicEntityArray from
        {
            get
            {
                // Returns the stored from array. internalCreate and Send check this key to decide
                // whether a missing sender should be traced.
                return this.DynamicEntityArrayProperty("from");
            }
            set
            {
                // Setting from here counts as having a sender for the trace check even when
                // fromList is empty.
                this.AddDynamicEntityArrayProperty("from", value);
            }
        }

        /// <summary>
        /// Email to
        /// </summary>
        [CrmDyn("email")]
        public InternalDynamicEntityArray to
        {
            get
            {
                // Returns the stored to array, which internalCreate and Send check alongside
                // toList before tracing a missing recipient.
                return this.DynamicEntityArrayProperty("to");
            }
            set
            {
                // Setting to here counts as having a recipient for the trace check even when
                // toList is empty.
                this.AddDynamicEntityArrayProperty("to", value);
            }
        }

		/// <summary>
		/// Email ownerid
		/// </summary>
		[CrmDyn("email")]
		public override Guid ownerid
		{
			get
			{
				// Checks for the key first, so an email with no owner attribute yet returns
				// Guid.Empty rather than calling OwnerPropertyValue on a missing attribute.
				if (this.ContainsKey("ownerid"))
				{
					return this.OwnerPropertyValue("ownerid");
				}
				else
					return Guid.Empty;

			}
			set
			{
				// The owner type is fixed to "systemuser", so every owner set through this
				// property is recorded with that type.
				this.AddOwnerProperty("ownerid", "systemuser", value);
			}
        }

        /// <summary>
        /// Create path: checks for a sender and a recipient in either the lists or the property
        /// store, turns each non-empty list into a party array, then has the wrapper create the
        /// record and returns its key.
        /// </summary>
        protected override Guid internalCreate(bool isAdmin)
        {
            // A missing sender is only traced, and only when error tracing is on; creation still
            // goes ahead.
            if (fromList.Count == 0 && !dicProperty.ContainsKey("from"))
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]ADNDynEmail internalCreate 'From' list empty", CRMDynTraceSwitch.Sw.Info);
            }

            // A missing recipient is handled the same way: a trace line and no exception.
            if (toList.Count == 0 && !dicProperty.ContainsKey("to"))
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                    Trace.WriteLine("[E]ADNDynEmail internalCreate 'To' list empty", CRMDynTraceSwitch.Sw.Info);
            }

            // Each conversion runs only for a non-empty list, so an array set earlier through the
            // from property stays untouched when fromList is empty.
            if (fromList.Count > 0)
            {
                // create from array
                InternalDynamicEntityArray f = wrapper.Util.MakeDynamicArray(fromList);
                // Stores the converted array under "from". The lists are not cleared, so a second
                // create would convert the same entries again.
                this.AddDynamicEntityArrayProperty("from", f);
            }

            if (toList.Count > 0)
            {
                // create to array
                InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(toList);
                // Stores the converted array under "to"; toList keeps its entries afterwards.
                this.AddDynamicEntityArrayProperty("to", t);
            }

            if (ccList.Count > 0)
            {
                // create cc array
                InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(ccList);
                // cc is optional, so an empty ccList leaves any earlier cc value unchanged and no
                // trace is written.
                this.AddDynamicEntityArrayProperty("cc", t);
            }

            if (bccList.Count > 0)
            {
                // create bcc array
                InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(bccList);
                // bcc follows the same rule as cc.
                this.AddDynamicEntityArrayProperty("bcc", t);
            }
            // Returns the Guid from CreateFromDynEntity; isAdmin passes through unchanged.
            return wrapper.CreateFromDynEntity(this, isAdmin);
        }

        /// <summary>
        /// Extract a List of to destination entity
        /// </summary>
        /// <returns>to entity list</returns>
        public List<DynEntity> ExtractTo(bool retrieve, bool isAdmin)
        {
            // Forwards the attribute name "to" with both flags to ExtractPartyList; the method
            // names the party attribute, not toList.
            return ExtractPartyList("to", retrieve, isAdmin);
        }

        /// <summary>
        /// Extract a List of cc destination entity
        /// </summary>
        /// <returns>cc entity list</returns>
        public List<DynEntity> ExtractCc(bool retrieve, bool isAdmin)
        {
            // Same as ExtractTo, but for the "cc" attribute.
            return ExtractPartyList("cc", retrieve, isAdmin);
        }

        /// <summary>
        /// Extract a List of from entity
        /// </summary>
        /// <returns>from entity list</returns>
        public List<DynEntity> ExtractFrom(bool retrieve, bool isAdmin)
        {
            // Same as ExtractTo, but for the "from" attribute.
            return ExtractPartyList("from", retrieve, isAdmin);
        }

        /// <summary>
        /// Extract a List of bcc entity
        /// </summary>
        /// <returns>bcc entity list</returns>
        public List<DynEntity> ExtractBcc(bool retrieve, bool isAdmin)
        {
            // Same as ExtractTo, but for the "bcc" attribute.
            return ExtractPartyList("bcc", retrieve, isAdmin);
        }

        /// <summary>
        /// send Email
        /// </summary>
        /// <returns>Created Activity Guid</returns>
        public string Send(bool isAdmin)
        {
            // Shorthand that always requests sending by passing true as the send flag.
            return Send(true, isAdmin);
        }

        /// <summary>
        /// retrieve the tracking token from email subject
        /// </summary>
        /// <returns>tracking token</returns>
        public string GetTrackingToken()
        {
            // Shorthand that passes true for isAdmin to the one-argument overload.
            return GetTrackingToken(true);
        }

        public string GetTrackingToken(bool isAdmin)
        {
            // Asks wrapper.Util for a token based on the current subject and stores it in the
            // trackingtoken attribute, which Send later reads.
            this.trackingtoken = wrapper.Util.GetTrackingToken(this.subject, isAdmin);
            // Appends the token after one space, so subject "Invoice 42" with token "ABC" becomes
            // "Invoice 42 ABC". A second call requests a token for the already extended subject
            // and appends another.
            this.subject = string.Format("{0} {1}", this.subject, this.trackingtoken);
            // Returns the value just stored, read back through the trackingtoken property.
            return this.trackingtoken;
        }

        /// <summary>
        /// send Email
        /// </summary>
        /// <param name="send">send/create only</param>
        /// <returns>Created Activity Guid</returns>
        public string Send(bool send, bool isAdmin)
        {
            // The whole preparation sits inside the try, so a failure while converting any party
            // list, as well as in SendEmail itself, is traced and rethrown.
            try
            {
                // As in internalCreate, a missing sender is only traced and sending still
                // proceeds.
                if (fromList.Count == 0 && !dicProperty.ContainsKey("from"))
                {
                    if (CRMDynTraceSwitch.Sw.TraceError)
                        Trace.WriteLine("[E]ADNDynEmail Send 'From' list empty", CRMDynTraceSwitch.Sw.Info);
                }

                // A missing recipient is also only traced; SendEmail receives the email as it
                // stands.
                if (toList.Count == 0 && !dicProperty.ContainsKey("to"))
                {
                    if (CRMDynTraceSwitch.Sw.TraceError)
                        Trace.WriteLine("[E]ADNDynEmail Send 'To' list empty", CRMDynTraceSwitch.Sw.Info);
                }

                // This is the same list-to-array conversion as in internalCreate. Change both
                // copies together so that creating and sending store the same parties.
                if (fromList.Count > 0)
                {
                    // create from array
                    InternalDynamicEntityArray f = wrapper.Util.MakeDynamicArray(fromList);
                    this.AddDynamicEntityArrayProperty("from", f);
                }

                if (toList.Count > 0)
                {
                    // create to array
                    InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(toList);
                    // Stores the to array built from toList; any to array set through the property
                    // is followed by this store.
                    this.AddDynamicEntityArrayProperty("to", t);
                }

                if (ccList.Count > 0)
                {
                    // create cc array
                    InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(ccList);
                    // cc array, written only when ccList has entries.
                    this.AddDynamicEntityArrayProperty("cc", t);
                }

                if (bccList.Count > 0)
                {
                    // create bcc array
                    InternalDynamicEntityArray t = wrapper.Util.MakeDynamicArray(bccList);
                    // bcc array, written only when bccList has entries.
                    this.AddDynamicEntityArrayProperty("bcc", t);
                }

                // Passes the trackingtoken attribute and the send flag together with the email
                // itself, and returns the string SendEmail gives back.
                return wrapper.Util.SendEmail(this, trackingtoken, send, isAdmin);
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    // Logs the full exception text when error tracing is on; the plain throw that
                    // follows rethrows the same exception with its original stack trace.
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]ADNDynEmail Send ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

		/// <summary>
		/// Add Attachments
		/// </summary>
		/// <param name="attachmentPathnames">pathnames list</param>
		/// <param name="isAdmin"></param>
		/// <returns>the generated attachments list</returns>
		public List<ADNDynActivitymimeattachment> AddAttachments(List<string> attachmentPathnames, bool isAdmin)
		{
			// Logs the requested path count at start. A null list throws NullReferenceException
			// here when error tracing is on, or at the foreach otherwise.
			if (CRMTraceSwitch.Sw.TraceError)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ADNDynEmail AddAttachments BEG Count: {0}", attachmentPathnames.Count), CRMTraceSwitch.Sw.Info);
			}

			// Attachment numbers start at 1 and rise by one per path in list order, missing files
			// included, so three paths get 1, 2 and 3.
			int n = 1;
			// Holds only attachments whose creation succeeded. It is returned only when every
			// creation succeeds, because any failure is rethrown.
			List<ADNDynActivitymimeattachment> ret = new List<ADNDynActivitymimeattachment>();
			foreach (string pathName in attachmentPathnames)
			{
				// Each attachment takes the email's wrapper and subject. Its activityid links it
				// to this email, so this.activityid must hold the email's key first, which means
				// creating or sending the email beforehand.
				ADNDynActivitymimeattachment at = new ADNDynActivitymimeattachment(this.wrapper, this.subject);
				at.activityid = this.activityid;
				// retrieve attachment
				at.filename = pathName.Substring(pathName.LastIndexOf('\\') + 1);
				at.attachmentnumber = n++;

				// read attachment if present
				if (File.Exists(pathName))
				{
					// The whole file is loaded into memory and Base64-encoded, so the body is
					// about four thirds of the file size: a 3,000-byte file gives a
					// 4,000-character body.
					byte[] bytes = File.ReadAllBytes(pathName);
					at.body = Convert.ToBase64String(bytes);
					// FileInfo.Length is a long cast to int; the size is read from disk separately
					// from the bytes read above.
					at.filesize = (int)new FileInfo(pathName).Length;
					// The MIME type comes from the extension alone; the file content is not
					// inspected.
					at.mimetype = GetMimeType(pathName);
				}
				else
				{
					// A missing file still produces an attachment record with this notice as its
					// body and no filesize or mimetype, and it still uses up an attachment number.
					at.body = "Attachment File Not Found.";
				}

				try
				{
					// isAdmin chooses between adminCreate and Create on the attachment, matching
					// the flag the email methods pass to the wrapper.
					if (isAdmin)
					{
						at.adminCreate();
					}
					else
					{
						at.Create();
					}
					// Added only after the create call has returned.
					ret.Add(at);
				}
				catch (Exception ex)
				{
					if (CRMTraceSwitch.Sw.TraceError)
					{
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ADNDynEmail AddAttachments ex: {0}", ex), CRMTraceSwitch.Sw.Info);
					}
					// Rethrowing ends the loop. Attachments created before the failure stay
					// created, but the list holding them is not returned.
					throw;
				}

			}

			if (CRMTraceSwitch.Sw.TraceError)
			{
				// Logs how many attachments were created; when this line is reached, that count
				// equals the number of paths.
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ADNDynEmail AddAttachments END Count: {0}", ret.Count), CRMTraceSwitch.Sw.Info);
			}
			return ret;
		}

		public string GetMimeType(string fileName)
		{
			// Path.GetExtension returns the extension with its leading dot, or an empty string
			// when there is none. Lower-casing lets the table match "PDF" and "pdf" alike.
			string ext = Path.GetExtension(fileName).ToLower();
			// Strips the dot because the switch keys have none: "Report.PDF" gives ".pdf", then
			// "pdf", then "application/pdf". An empty extension skips this step and falls to the
			// default.
			if (ext.Length > 0 && ext[0] == '.')
				ext = ext.Substring(1);
			// Delegates to the static table so that callers who already hold a bare extension can
			// use it directly.
			return MimeTypeFromExt(ext);
		}

		/// <summary>
		/// Maps a lower-case extension without its dot to a MIME type through one switch. Matching
		/// is exact and case-sensitive, so callers must normalise the extension first, as
		/// GetMimeType does.
		/// </summary>
		public static string MimeTypeFromExt(string ext)
		{
			string retType;
			switch (ext)
			{
				// Most cases assign retType and break to the single return at the end; the grouped
				// cases near the bottom return directly with the same effect.
				case "3dm": retType = "x-world/x-3dmf"; break;
				case "3dmf": retType = "x-world/x-3dmf"; break;
				case "a": retType = "application/octet-stream"; break;
				case "aab": retType = "application/x-authorware-bin"; break;
				case "aam": retType = "application/x-authorware-map"; break;
				case "aas": retType = "application/x-authorware-seg"; break;
				case "abc": retType = "text/vnd.abc"; break;
				case "acgi": retType = "text/html"; break;
				case "afl": retType = "video/animaflex"; break;
				case "ai": retType = "application/postscript"; break;
				case "aif": retType = "audio/aiff"; break;
				case "aifc": retType = "audio/aiff"; break;
				case "aiff": retType = "audio/aiff"; break;
				case "aim": retType = "application/x-aim"; break;
				case "aip": retType = "text/x-audiosoft-intra"; break;
				case "ani": retType = "application/x-navi-animation"; break;
				case "aos": retType = "application/x-nokia-9000-communicator-add-on-software"; break;
				case "aps": retType = "application/mime"; break;
				case "arc": retType = "application/octet-stream"; break;
				case "arj": retType = "application/arj"; break;
				case "art": retType = "image/x-jg"; break;
				case "asf": retType = "video/x-ms-asf"; break;
				case "asm": retType = "text/x-asm"; break;
				case "asp": retType = "text/asp"; break;
				case "asx": retType = "video/x-ms-asf"; break;
				case "au": retType = "audio/basic"; break;
				case "avi": retType = "video/avi"; break;
				case "avs": retType = "video/avs-video"; break;
				case "bcpio": retType = "application/x-bcpio"; break;
				case "bin": retType = "application/octet-stream"; break;
				case "bm": retType = "image/bmp"; break;
				case "bmp": retType = "image/bmp"; break;
				case "boo": retType = "application/book"; break;
				case "book": retType = "application/book"; break;
				case "boz": retType = "application/x-bzip2"; break;
				case "bsh": retType = "application/x-bsh"; break;
				case "bz": retType = "application/x-bzip"; break;
				case "bz2": retType = "application/x-bzip2"; break;
				case "c": retType = "text/plain"; break;
				case "cs": retType = "text/plain"; break;
				// Keys may hold characters other than letters and digits, as "c++" here and "mc$"
				// below show, and GetMimeType passes such extensions through unchanged.
				case "c++": retType = "text/plain"; break;
				case "cat": retType = "application/vnd.ms-pki.seccat"; break;
				case "cc": retType = "text/plain"; break;
				case "ccad": retType = "application/clariscad"; break;
				case "cco": retType = "application/x-cocoa"; break;
				case "cdf": retType = "application/cdf"; break;
				case "cer": retType = "application/pkix-cert"; break;
				case "cha": retType = "application/x-chat"; break;
				case "chat": retType = "application/x-chat"; break;
				case "class": retType = "application/java"; break;
				case "com": retType = "application/octet-stream"; break;
				case "conf": retType = "text/plain"; break;
				case "cpio": retType = "application/x-cpio"; break;
				case "cpp": retType = "text/x-c"; break;
				case "cpt": retType = "application/x-cpt"; break;
				case "crl": retType = "application/pkcs-crl"; break;
				case "crt": retType = "application/pkix-cert"; break;
				case "csh": retType = "application/x-csh"; break;
				case "css": retType = "text/css"; break;
				case "cxx": retType = "text/plain"; break;
				case "dcr": retType = "application/x-director"; break;
				case "deepv": retType = "application/x-deepv"; break;
				case "def": retType = "text/plain"; break;
				case "der": retType = "application/x-x509-ca-cert"; break;
				case "dif": retType = "video/x-dv"; break;
				case "dir": retType = "application/x-director"; break;
				case "dl": retType = "video/dl"; break;
				// Several extensions share one result here, so "docx" and "doc" both return the
				// same type.
				case "docx": retType = "application/msword"; break;
				case "doc": retType = "application/msword"; break;
				case "dotx": retType = "application/msword"; break;
				case "dot": retType = "application/msword"; break;
				case "dp": retType = "application/commonground"; break;
				case "drw": retType = "application/drafting"; break;
				case "dump": retType = "application/octet-stream"; break;
				case "dv": retType = "video/x-dv"; break;
				case "dvi": retType = "application/x-dvi"; break;
				case "dwf": retType = "model/vnd.dwf"; break;
				case "dwg": retType = "image/vnd.dwg"; break;
				case "dxf": retType = "image/vnd.dwg"; break;
				case "dxr": retType = "application/x-director"; break;
				case "el": retType = "text/x-script.elisp"; break;
				case "elc": retType = "application/x-elc"; break;
				case "env": retType = "application/x-envoy"; break;
				case "eps": retType = "application/postscript"; break;
				case "es": retType = "application/x-esrehber"; break;
				case "etx": retType = "text/x-setext"; break;
				case "evy": retType = "application/envoy"; break;
				case "exe": retType = "application/octet-stream"; break;
				case "f": retType = "text/plain"; break;
				case "f77": retType = "text/x-fortran"; break;
				case "f90": retType = "text/plain"; break;
				case "fdf": retType = "application/vnd.fdf"; break;
				case "fif": retType = "image/fif"; break;
				case "fli": retType = "video/fli"; break;
				case "flo": retType = "image/florian"; break;
				case "flx": retType = "text/vnd.fmi.flexstor"; break;
				case "fmf": retType = "video/x-atomic3d-feature"; break;
				case "for": retType = "text/x-fortran"; break;
				case "fpx": retType = "image/vnd.fpx"; break;
				case "frl": retType = "application/freeloader"; break;
				case "funk": retType = "audio/make"; break;
				case "g": retType = "text/plain"; break;
				case "g3": retType = "image/g3fax"; break;
				case "gif": retType = "image/gif"; break;
				case "gl": retType = "video/gl"; break;
				case "gsd": retType = "audio/x-gsm"; break;
				case "gsm": retType = "audio/x-gsm"; break;
				case "gsp": retType = "application/x-gsp"; break;
				case "gss": retType = "application/x-gss"; break;
				case "gtar": retType = "application/x-gtar"; break;
				case "gz": retType = "application/x-gzip"; break;
				case "gzip": retType = "application/x-gzip"; break;
				case "h": retType = "text/plain"; break;
				case "hdf": retType = "application/x-hdf"; break;
				case "help": retType = "application/x-helpfile"; break;
				case "hgl": retType = "application/vnd.hp-hpgl"; break;
				case "hh": retType = "text/plain"; break;
				case "hlb": retType = "text/x-script"; break;
				case "hlp": retType = "application/hlp"; break;
				case "hpg": retType = "application/vnd.hp-hpgl"; break;
				case "hpgl": retType = "application/vnd.hp-hpgl"; break;
				case "hqx": retType = "application/binhex"; break;
				case "hta": retType = "application/hta"; break;
				case "htc": retType = "text/x-component"; break;
				case "htm": retType = "text/html"; break;
				case "html": retType = "text/html"; break;
				case "htmls": retType = "text/html"; break;
				case "htt": retType = "text/webviewhtml"; break;
				case "htx": retType = "text/html"; break;
				case "ice": retType = "x-conference/x-cooltalk"; break;
				case "ico": retType = "image/x-icon"; break;
				case "idc": retType = "text/plain"; break;
				case "ief": retType = "image/ief"; break;
				case "iefs": retType = "image/ief"; break;
				case "iges": retType = "application/iges"; break;
				case "igs": retType = "application/iges"; break;
				case "ima": retType = "application/x-ima"; break;
				case "imap": retType = "application/x-httpd-imap"; break;
				case "inf": retType = "application/inf"; break;
				case "ins": retType = "application/x-internett-signup"; break;
				case "ip": retType = "application/x-ip2"; break;
				case "isu": retType = "video/x-isvideo"; break;
				case "it": retType = "audio/it"; break;
				case "iv": retType = "application/x-inventor"; break;
				case "ivr": retType = "i-world/i-vrml"; break;
				case "ivy": retType = "application/x-livescreen"; break;
				case "jam": retType = "audio/x-jam"; break;
				case "jav": retType = "text/plain"; break;
				case "java": retType = "text/plain"; break;
				case "jcm": retType = "application/x-java-commerce"; break;
				case "jfif": retType = "image/jpeg"; break;
				case "jfif-tbnl": retType = "image/jpeg"; break;
				case "jpe": retType = "image/jpeg"; break;
				case "jpeg": retType = "image/jpeg"; break;
				case "jpg": retType = "image/jpeg"; break;
				case "jps": retType = "image/x-jps"; break;
				case "js": retType = "application/x-javascript"; break;
				case "jut": retType = "image/jutvision"; break;
				case "kar": retType = "audio/midi"; break;
				case "ksh": retType = "application/x-ksh"; break;
				case "la": retType = "audio/nspaudio"; break;
				case "lam": retType = "audio/x-liveaudio"; break;
				case "latex": retType = "application/x-latex"; break;
				case "lha": retType = "application/octet-stream"; break;
				case "lhx": retType = "application/octet-stream"; break;
				case "list": retType = "text/plain"; break;
				case "lma": retType = "audio/nspaudio"; break;
				case "log": retType = "text/plain"; break;
				case "lsp": retType = "application/x-lisp"; break;
				case "lst": retType = "text/plain"; break;
				case "lsx": retType = "text/x-la-asf"; break;
				case "ltx": retType = "application/x-latex"; break;
				case "lzh": retType = "application/octet-stream"; break;
				case "lzx": retType = "application/octet-stream"; break;
				case "m": retType = "text/plain"; break;
				case "m1v": retType = "video/mpeg"; break;
				case "m2a": retType = "audio/mpeg"; break;
				case "m2v": retType = "video/mpeg"; break;
				case "m3u": retType = "audio/x-mpequrl"; break;
				case "man": retType = "application/x-troff-man"; break;
				case "map": retType = "application/x-navimap"; break;
				case "mar": retType = "text/plain"; break;
				case "mbd": retType = "application/mbedlet"; break;
				case "mc$": retType = "application/x-magic-cap-package-1.0"; break;
				case "mcd": retType = "application/mcad"; break;
				case "mcf": retType = "text/mcf"; break;
				case "mcp": retType = "application/netmc"; break;
				case "me": retType = "application/x-troff-me"; break;
				case "mht": retType = "message/rfc822"; break;
				case "mhtml": retType = "message/rfc822"; break;
				case "mid": retType = "audio/midi"; break;
				case "midi": retType = "audio/midi"; break;
				case "mif": retType = "application/x-mif"; break;
				case "mime": retType = "message/rfc822"; break;
				case "mjf": retType = "audio/x-vnd.audioexplosion.mjuicemediafile"; break;
				case "mjpg": retType = "video/x-motion-jpeg"; break;
				case "mm": retType = "application/base64"; break;
				case "mme": retType = "application/base64"; break;
				case "mod": retType = "audio/mod"; break;
				case "moov": retType = "video/quicktime"; break;
				case "mov": retType = "video/quicktime"; break;
				case "movie": retType = "video/x-sgi-movie"; break;
				case "mp2": retType = "audio/mpeg"; break;
				case "mp3": retType = "audio/mpeg"; break;
				case "mpa": retType = "audio/mpeg"; break;
				case "mpc": retType = "application/x-project"; break;
				case "mpe": retType = "video/mpeg"; break;
				case "mpeg": retType = "video/mpeg"; break;
				case "mpg": retType = "video/mpeg"; break;
				case "mpga": retType = "audio/mpeg"; break;
				case "mpp": retType = "application/vnd.ms-project"; break;
				case "mpt": retType = "application/vnd.ms-project"; break;
				case "mpv": retType = "application/vnd.ms-project"; break;
				case "mpx": retType = "application/vnd.ms-project"; break;
				case "mrc": retType = "application/marc"; break;
				case "ms": retType = "application/x-troff-ms"; break;
				case "mv": retType = "video/x-sgi-movie"; break;
				case "my": retType = "audio/make"; break;
				case "mzz": retType = "application/x-vnd.audioexplosion.mzz"; break;
				case "nap": retType = "image/naplps"; break;
				case "naplps": retType = "image/naplps"; break;
				case "nc": retType = "application/x-netcdf"; break;
				case "ncm": retType = "application/vnd.nokia.configuration-message"; break;
				case "nif": retType = "image/x-niff"; break;
				case "niff": retType = "image/x-niff"; break;
				case "nix": retType = "application/x-mix-transfer"; break;
				case "nsc": retType = "application/x-conference"; break;
				case "nvd": retType = "application/x-navidoc"; break;
				case "o": retType = "application/octet-stream"; break;
				case "oda": retType = "application/oda"; break;
				case "omc": retType = "application/x-omc"; break;
				case "omcd": retType = "application/x-omcdatamaker"; break;
				case "omcr": retType = "application/x-omcregerator"; break;
				case "p": retType = "text/x-pascal"; break;
				case "p10": retType = "application/pkcs10"; break;
				case "p12": retType = "application/pkcs-12"; break;
				case "p7a": retType = "application/x-pkcs7-signature"; break;
				case "p7c": retType = "application/pkcs7-mime"; break;
				case "p7m": retType = "application/pkcs7-mime"; break;
				case "p7r": retType = "application/x-pkcs7-certreqresp"; break;
				case "p7s": retType = "application/pkcs7-signature"; break;
				case "part": retType = "application/pro_eng"; break;
				case "pas": retType = "text/pascal"; break;
				case "pbm": retType = "image/x-portable-bitmap"; break;
				case "pcl": retType = "application/vnd.hp-pcl"; break;
				case "pct": retType = "image/x-pict"; break;
				case "pcx": retType = "image/x-pcx"; break;
				case "pdb": retType = "chemical/x-pdb"; break;
				case "pdf": retType = "application/pdf"; break;
				case "pfunk": retType = "audio/make"; break;
				case "pgm": retType = "image/x-portable-greymap"; break;
				case "pic": retType = "image/pict"; break;
				case "pict": retType = "image/pict"; break;
				case "pkg": retType = "application/x-newton-compatible-pkg"; break;
				case "pko": retType = "application/vnd.ms-pki.pko"; break;
				case "pl": retType = "text/plain"; break;
				case "plx": retType = "application/x-pixclscript"; break;
				case "pm": retType = "image/x-xpixmap"; break;
				case "pm4": retType = "application/x-pagemaker"; break;
				case "pm5": retType = "application/x-pagemaker"; break;
				case "png": retType = "image/png"; break;
				case "pnm": retType = "application/x-portable-anymap"; break;
				case "pot": retType = "application/vnd.ms-powerpoint"; break;
				case "pov": retType = "model/x-pov"; break;
				case "ppa": retType = "application/vnd.ms-powerpoint"; break;
				case "ppm": retType = "image/x-portable-pixmap"; break;
				case "pps": retType = "application/vnd.ms-powerpoint"; break;
				case "pptx": retType = "application/vnd.ms-powerpoint"; break;
				case "ppt": retType = "application/vnd.ms-powerpoint"; break;
				case "ppz": retType = "application/vnd.ms-powerpoint"; break;
				case "pre": retType = "application/x-freelance"; break;
				case "prt": retType = "application/pro_eng"; break;
				case "ps": retType = "application/postscript"; break;
				case "psd": retType = "application/octet-stream"; break;
				case "pvu": retType = "paleovu/x-pv"; break;
				case "pwz": retType = "application/vnd.ms-powerpoint"; break;
				case "py": retType = "text/x-script.phyton"; break;
				case "pyc": retType = "applicaiton/x-bytecode.python"; break;
				case "qcp": retType = "audio/vnd.qcelp"; break;
				case "qd3": retType = "x-world/x-3dmf"; break;
				case "qd3d": retType = "x-world/x-3dmf"; break;
				case "qif": retType = "image/x-quicktime"; break;
				case "qt": retType = "video/quicktime"; break;
				case "qtc": retType = "video/x-qtc"; break;
				case "qti": retType = "image/x-quicktime"; break;
				case "qtif": retType = "image/x-quicktime"; break;
				case "ra": retType = "audio/x-pn-realaudio"; break;
				case "ram": retType = "audio/x-pn-realaudio"; break;
				case "ras": retType = "application/x-cmu-raster"; break;
				case "rast": retType = "image/cmu-raster"; break;
				case "rexx": retType = "text/x-script.rexx"; break;
				case "rf": retType = "image/vnd.rn-realflash"; break;
				case "rgb": retType = "image/x-rgb"; break;
				case "rm": retType = "application/vnd.rn-realmedia"; break;
				case "rmi": retType = "audio/mid"; break;
				case "rmm": retType = "audio/x-pn-realaudio"; break;
				case "rmp": retType = "audio/x-pn-realaudio"; break;
				case "rng": retType = "application/ringing-tones"; break;
				case "rnx": retType = "application/vnd.rn-realplayer"; break;
				case "roff": retType = "application/x-troff"; break;
				case "rp": retType = "image/vnd.rn-realpix"; break;
				case "rpm": retType = "audio/x-pn-realaudio-plugin"; break;
				case "rt": retType = "text/richtext"; break;
				case "rtf": retType = "text/richtext"; break;
				case "rtx": retType = "text/richtext"; break;
				case "rv": retType = "video/vnd.rn-realvideo"; break;
				case "s": retType = "text/x-asm"; break;
				case "s3m": retType = "audio/s3m"; break;
				case "saveme": retType = "application/octet-stream"; break;
				case "sbk": retType = "application/x-tbook"; break;
				case "scm": retType = "application/x-lotusscreencam"; break;
				case "sdml": retType = "text/plain"; break;
				case "sdp": retType = "application/sdp"; break;
				case "sdr": retType = "application/sounder"; break;
				case "sea": retType = "application/sea"; break;
				case "set": retType = "application/set"; break;
				case "sgm": retType = "text/sgml"; break;
				case "sgml": retType = "text/sgml"; break;
				case "sh": retType = "application/x-sh"; break;
				case "shar": retType = "application/x-shar"; break;
				case "shtml": retType = "text/html"; break;
				case "sid": retType = "audio/x-psid"; break;
				case "sit": retType = "application/x-sit"; break;
				case "skd": retType = "application/x-koan"; break;
				case "skm": retType = "application/x-koan"; break;
				case "skp": retType = "application/x-koan"; break;
				case "skt": retType = "application/x-koan"; break;
				case "sl": retType = "application/x-seelogo"; break;
				case "smi": retType = "application/smil"; break;
				case "smil": retType = "application/smil"; break;
				case "snd": retType = "audio/basic"; break;
				case "sol": retType = "application/solids"; break;
				case "spc": retType = "text/x-speech"; break;
				case "spl": retType = "application/futuresplash"; break;
				case "spr": retType = "application/x-sprite"; break;
				case "sprite": retType = "application/x-sprite"; break;
				case "src": retType = "application/x-wais-source"; break;
				case "ssi": retType = "text/x-server-parsed-html"; break;
				case "ssm": retType = "application/streamingmedia"; break;
				case "sst": retType = "application/vnd.ms-pki.certstore"; break;
				case "step": retType = "application/step"; break;
				case "stl": retType = "application/sla"; break;
				case "stp": retType = "application/step"; break;
				case "sv4cpio": retType = "application/x-sv4cpio"; break;
				case "sv4crc": retType = "application/x-sv4crc"; break;
				case "svf": retType = "image/vnd.dwg"; break;
				case "svr": retType = "application/x-world"; break;
				case "swf": retType = "application/x-shockwave-flash"; break;
				case "t": retType = "application/x-troff"; break;
				case "talk": retType = "text/x-speech"; break;
				case "tar": retType = "application/x-tar"; break;
				case "tbk": retType = "application/toolbook"; break;
				case "tcl": retType = "application/x-tcl"; break;
				case "tcsh": retType = "text/x-script.tcsh"; break;
				case "tex": retType = "application/x-tex"; break;
				case "texi": retType = "application/x-texinfo"; break;
				case "texinfo": retType = "application/x-texinfo"; break;
				case "text": retType = "text/plain"; break;
				case "tgz": retType = "application/x-compressed"; break;
				case "tif": retType = "image/tiff"; break;
				case "tiff": retType = "image/tiff"; break;
				case "tr": retType = "application/x-troff"; break;
				case "tsi": retType = "audio/tsp-audio"; break;
				case "tsp": retType = "application/dsptype"; break;
				case "tsv": retType = "text/tab-separated-values"; break;
				case "turbot": retType = "image/florian"; break;
				case "txt": retType = "text/plain"; break;
				case "uil": retType = "text/x-uil"; break;
				case "uni": retType = "text/uri-list"; break;
				case "unis": retType = "text/uri-list"; break;
				case "unv": retType = "application/i-deas"; break;
				case "uri": retType = "text/uri-list"; break;
				case "uris": retType = "text/uri-list"; break;
				case "ustar": retType = "application/x-ustar"; break;
				case "uu": retType = "application/octet-stream"; break;
				case "uue": retType = "text/x-uuencode"; break;
				case "vcd": retType = "application/x-cdlink"; break;
				case "vcs": retType = "text/x-vcalendar"; break;
				case "vda": retType = "application/vda"; break;
				case "vdo": retType = "video/vdo"; break;
				case "vew": retType = "application/groupwise"; break;
				case "viv": retType = "video/vivo"; break;
				case "vivo": retType = "video/vivo"; break;
				case "vmd": retType = "application/vocaltec-media-desc"; break;
				case "vmf": retType = "application/vocaltec-media-file"; break;
				case "voc": retType = "audio/voc"; break;
				case "vos": retType = "video/vosaic"; break;
				case "vox": retType = "audio/voxware"; break;
				case "vqe": retType = "audio/x-twinvq-plugin"; break;
				case "vqf": retType = "audio/x-twinvq"; break;
				case "vql": retType = "audio/x-twinvq-plugin"; break;
				case "vrml": retType = "application/x-vrml"; break;
				case "vrt": retType = "x-world/x-vrt"; break;
				case "vsd": retType = "application/x-visio"; break;
				case "vst": retType = "application/x-visio"; break;
				case "vsw": retType = "application/x-visio"; break;
				case "w60": retType = "application/wordperfect6.0"; break;
				case "w61": retType = "application/wordperfect6.1"; break;
				case "w6w": retType = "application/msword"; break;
				case "wav": retType = "audio/wav"; break;
				case "wb1": retType = "application/x-qpro"; break;
				case "wbmp": retType = "image/vnd.wap.wbmp"; break;
				case "web": retType = "application/vnd.xara"; break;
				case "wiz": retType = "application/msword"; break;
				case "wk1": retType = "application/x-123"; break;
				case "wmf": retType = "windows/metafile"; break;
				case "wml": retType = "text/vnd.wap.wml"; break;
				case "wmlc": retType = "application/vnd.wap.wmlc"; break;
				case "wmls": retType = "text/vnd.wap.wmlscript"; break;
				case "wmlsc": retType = "application/vnd.wap.wmlscriptc"; break;
				case "word": retType = "application/msword"; break;
				case "wp": retType = "application/wordperfect"; break;
				case "wp5": retType = "application/wordperfect"; break;
				case "wp6": retType = "application/wordperfect"; break;
				case "wpd": retType = "application/wordperfect"; break;
				case "wq1": retType = "application/x-lotus"; break;
				case "wri": retType = "application/mswrite"; break;
				case "wrl": retType = "application/x-world"; break;
				case "wrz": retType = "x-world/x-vrml"; break;
				case "wsc": retType = "text/scriplet"; break;
				case "wsrc": retType = "application/x-wais-source"; break;
				case "wtk": retType = "application/x-wintalk"; break;
				case "xbm": retType = "image/x-xbitmap"; break;
				case "xdr": retType = "video/x-amt-demorun"; break;
				case "xgz": retType = "xgl/drawing"; break;
				case "xif": retType = "image/vnd.xiff"; break;
				case "xl": retType = "application/excel"; break;
				case "xla": retType = "application/vnd.ms-excel"; break;
				case "xlb": retType = "application/vnd.ms-excel"; break;
				case "xlc": retType = "application/vnd.ms-excel"; break;
				case "xld": retType = "application/vnd.ms-excel"; break;
				case "xlk": retType = "application/vnd.ms-excel"; break;
				case "xll": retType = "application/vnd.ms-excel"; break;
				case "xlm": retType = "application/vnd.ms-excel"; break;
				// "xlsx" shares the spreadsheet result with "xls" and the other xl extensions
				// listed around it.
				case "xlsx": retType = "application/vnd.ms-excel"; break;
				case "xls": retType = "application/vnd.ms-excel"; break;
				case "xlt": retType = "application/vnd.ms-excel"; break;
				case "xlv": retType = "application/vnd.ms-excel"; break;
				case "xlw": retType = "application/vnd.ms-excel"; break;
				case "xm": retType = "audio/xm"; break;
				case "xml": retType = "application/xml"; break;
				case "xmz": retType = "xgl/movie"; break;
				case "xpix": retType = "application/x-vnd.ls-xpix"; break;
				case "xpm": retType = "image/xpm"; break;
				// Keys may also contain a hyphen, as with "x-png", which maps to the same type as
				// "png".
				case "x-png": retType = "image/png"; break;
				case "xsr": retType = "video/x-amt-showrun"; break;
				case "xwd": retType = "image/x-xwd"; break;
				case "xyz": retType = "chemical/x-pdb"; break;
				case "z": retType = "application/x-compressed"; break;
				case "zoo": retType = "application/octet-stream"; break;
				case "zsh": retType = "text/x-script.zsh"; break;
				// Stacked labels share one result: "zip" and "ace" both return application/zip
				// without going through retType.
				case "zip":
				case "ace":
					return "application/zip";
				case "rar":
					return "application/zip";
				case "fla":
				case "mdb":
					return "application/octet-stream";
				case "dll":
					return "application/octet-stream";
				// These six labels all return text/plain directly.
				case "config":
				case "ini":
				case "sys":
				case "bat":
				case "bas":
				case "vb":
					return "text/plain";

				// Any extension not listed, including an empty one, maps to
				// application/octet-stream. Every branch yields a string literal, so the method
				// never returns null.
				default: retType = "application/octet-stream"; break;
			}

			return retType;
		}

        /// <summary>
        /// Nested factory for the "email" type. DynType and DynTypename report this class and that
        /// name, and each Build overload maps to one constructor.
        /// </summary>
        protected class Ftor : DFactor
        {
            /// <summary>
            /// Passes the type name to the DFactor base; the static constructor of ADNDynEmail
            /// creates one instance this way.
            /// </summary>
            public Ftor()
                : base("email")
            {
            }

            public override Type DynType
            {
                get
                {
                    // Reports the concrete class this factory builds.
                    return typeof(ADNDynEmail);
                }
            }

            public override string DynTypename
            {
                get
                {
                    // Returns the same name that the constructor passes to the base.
                    return "email";
                }
            }

            public override DynEntity Build()
            {
                // Builds an email with no wrapper through the parameterless constructor.
                return new ADNDynEmail();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                // Passes a null column set to the four-argument constructor.
                return new ADNDynEmail(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // The string goes to the (wrapper, subject) constructor, so the primary field
                // value becomes the new email's subject.
                return new ADNDynEmail(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Binds to a stored email by key through the (wrapper, Guid) constructor.
                return new ADNDynEmail(w, PrimaryKeyValue);
            }
        }
	}
}
