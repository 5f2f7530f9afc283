/*
 * Wraps a CRM "list" record as a DynEntity, with typed properties that read and write the base
 * class's property store under fixed attribute names. A nested Ftor, created by the static
 * constructor, builds instances from a wrapper plus a name, a Guid or a retrieved entity.
 * GetMembers picks the member entity type from membertype and finds the records linked through
 * listmember to this list's listid, caching them in _List. ExecForEachMember walks that cached
 * list with a callback, and ForceGetMembers clears the cache first so a fresh query runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynList : DynEntity
    {
        /// <summary>
        /// Values match the numbers stored in membertype; MemberTypename and MemberLinkKey map each
        /// one to an entity name and a key attribute.
        /// </summary>
        public enum ListType { Account = 1, Contact = 2, Lead = 4 }

        /// <summary>
        /// Callback for ExecForEachMember; returning false stops the loop before the next member is
        /// visited.
        /// </summary>
        public delegate bool ListMemberDelegate(TELVELORDynCustomer dynCust);

        /// <summary>
        /// Runs once, before the type is first used; the Ftor instance is not kept, so any effect
        /// comes from the DFactor base constructor, which is given "list".
        /// </summary>
        static ADNDynList()
        {
            new ADNDynList.Ftor();
        }

        protected class Ftor : DFactor
        {
            public Ftor()
                : base("list")
            {
            }

            public override Type DynType { get { return typeof(ADNDynList); } }

            public override String DynTypename { get { return "list"; } }

            /// <summary>
            /// Each Build overload calls the matching ADNDynList constructor; the retrieved-entity
            /// overload passes null for the column set.
            /// </summary>
            public override DynEntity Build()
            {
                return new ADNDynList();
            }
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynList(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, String PrimaryFieldValue)
            {
                return new ADNDynList(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynList(w, PrimaryKeyValue);
            }
        }

        /// <summary>
        /// Cache filled by GetMembers and cleared by ForceGetMembers or a failed query; null means
        /// not loaded yet. Setting listid or membertype does not clear it.
        /// </summary>
        List<TELVELORDynCustomer> _List = null;

        public ADNDynList()
            : base()
        {
        }

        public ADNDynList(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "list")
        {
            // Only a non-empty name is stored: an empty string leaves listname unset, while null
            // is not equal to String.Empty and is passed on to the setter.
            if (PrimaryFiedlValue != String.Empty)
                this.listname = PrimaryFiedlValue;
        }

        public ADNDynList(CRMWrapperBase w, System.Guid CrmId)
            : base(w, "list", CrmId)
        {
        }

        public ADNDynList(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "list", e, null, null)
        {
        }

        public ADNDynList(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "list", e, prop, s)
        {
        }

        /// <summary>
        /// Same as the wrapper overload, except the base constructor is given a ResetWrapperHandler
        /// instead of a wrapper instance.
        /// </summary>
        public ADNDynList(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "list")
        {
            if (PrimaryFiedlValue != String.Empty)
                this.listname = PrimaryFiedlValue;
        }

        public ADNDynList(ResetWrapperHandler fn, System.Guid CrmId)
            : base(fn, "list", CrmId)
        {
        }

        public ADNDynList(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "list", e, null, null)
        {
        }

        public ADNDynList(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "list", e, prop, s)
        {
        }

        [CrmDyn("list")]
        public Guid listid
        {
            get
            {
                return KeyPropertyValue("listid");
            }
            set
            {
                AddKeyProperty("listid", value);
            }
        }

        /// <summary>
        /// Writes listid only when it is missing or differs from crmId, so passing the id already
        /// held leaves the property store unchanged.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if ( dicProperty.ContainsKey("listid") == false || KeyPropertyValue("listid") != crmId)
                this.listid = crmId;
        }


		/// <summary>
		/// Maps the base class's generic primary key onto listid in both directions.
		/// </summary>
		override public System.Guid PrimaryKeyGuidValue
		{
			get{ return listid; }
			set{ listid = value; }
		}
		
		
        [CrmDyn("list")]
        public string listname
        {
            get
            {
                return StringPropertyValue("listname");
            }
            set
            {
                AddStringProperty("listname", value);
            }
        }
        [CrmDyn("list")]
        public decimal exchangerate
        {
            get
            {
                return DecimalPropertyValue("exchangerate");
            }
            set
            {
                AddDecimalProperty("exchangerate", value);
            }

        }
        [CrmDyn("list")]
        public System.Guid transactioncurrencyid
        {
            get
            {
                return LookupPropertyValue("transactioncurrencyid");
            }
            set
            {
                AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
            }

        }
        public string transactioncurrencyName
        {
            get
            {
                return LookupPropertyName("transactioncurrencyid");
            }
        }
        [CrmDyn("list")]
        public decimal cost
        {
            get
            {
                // When the attribute has not been loaded or set, 0 is returned without calling
                // MoneyPropertyValue.
                if (this.dicProperty.ContainsKey("cost"))
                    return MoneyPropertyValue("cost");
                return 0;
            }
            set
            {
                AddMoneyProperty("cost", value);
            }
        }

        /// <summary>
        /// Read-only, with no setter, so the value can only come from a retrieved record.
        /// </summary>
        [CrmDyn("list")]
        public decimal cost_base
        {
            get
            {
                if (this.dicProperty.ContainsKey("cost_base"))
                    return MoneyPropertyValue("cost_base");
                return 0;
            }
        }

        [CrmDyn("list")]
        public string description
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

        [CrmDyn("list")]
        public Int32 createdfromcode
        {
            get
            {
                return PicklistPropertyIntValue("createdfromcode");
            }
            set
            {
                AddPicklistProperty("createdfromcode", value);
            }
        }
        /// <summary>
        /// Gives the label for the stored createdfromcode value instead of the number itself.
        /// </summary>
        public string createdfromcodeLabel
        {
            get
            {
                return PicklistPropertyLabelValue("createdfromcode");
            }
        }


        /// <summary>
        /// Free text field
        /// </summary>
        [CrmDyn("list")]
        public string purpose
        {
            get
            {
                return StringPropertyValue("purpose");
            }
            set
            {
                AddStringProperty("purpose", value);
            }
        }
        /// <summary>
        /// Free flow field
        /// </summary>
        [CrmDyn("list")]
        public string source
        {
            get
            {
                return StringPropertyValue("source");
            }
            set
            {
                AddStringProperty("source", value);
            }
        }
        [CrmDyn("list")]
        public bool donotsendonoptout
        {
            get
            {
                return BooleanPropertyValue("donotsendonoptout");
            }
            set
            {
                AddBooleanProperty("donotsendonoptout", value);
            }
        }
        [CrmDyn("list")]
        public bool ignoreinactivelistmembers
        {
            get
            {
                return BooleanPropertyValue("ignoreinactivelistmembers");
            }
            set
            {
                AddBooleanProperty("ignoreinactivelistmembers", value);
            }
        }
        [CrmDyn("list")]
        public bool lockstatus
        {
            get
            {
                return BooleanPropertyValue("lockstatus");
            }
            set
            {
                AddBooleanProperty("lockstatus", value);
            }
        }

        /// <summary>
        /// Exposed as a string, although the get and set go through the base class's DateTime
        /// accessors.
        /// </summary>
        [CrmDyn("list")]
        public string lastusedon
        {
            get
            {
                return DateTimePropertyValue("lastusedon");
            }
            set
            {
                AddDateTimeProperty("lastusedon", value);
            }
        }

        [CrmDyn("list")]
        public Int32 membercount
        {
            get
            {
                // A count that was never loaded reads as 0.
                if (this.ContainsKey("membercount"))
                    return NumberPropertyValue("membercount");
                return 0;
            }
            set
            {
                AddNumberProperty("membercount", value);
            }
        }

		/// <summary>
		/// Casts the raw number without checking it; an unset membertype gives 0, which is not one
		/// of the named ListType values.
		/// </summary>
		public ListType MemberType { get { return (ListType)membertype; } }

		/// <summary>
		/// For example, membertype 2 gives "contact"; any number other than 1, 2 or 4 gives an
		/// empty string, which GetMembers then uses as its entity name.
		/// </summary>
		public string MemberTypename
		{
			get
			{
                switch (membertype)
                {
                    case (Int32)ListType.Account: return "account";
                    case (Int32)ListType.Contact: return "contact";
                    case (Int32)ListType.Lead: return "lead";
                    default: return String.Empty;
                }
			}
		}

		/// <summary>
		/// Key attribute on the member entity that GetMembers matches against listmember.entityid,
		/// e.g. "leadid" for membertype 4.
		/// </summary>
		public string MemberLinkKey
		{
			get
			{
                switch ( membertype )
                {
                    case (Int32)ListType.Account: return "accountid";
                    case (Int32)ListType.Contact: return "contactid";
                    case (Int32)ListType.Lead: return "leadid";
                    default: return String.Empty;
				}
			}
		}
		
        /// <summary>
        /// 1: = account, 2 = conact, 4 = lead
        /// </summary>
        [CrmDyn("list")]
        public Int32 membertype
        {
            get
            {
                if (this.ContainsKey("membertype"))
                    return NumberPropertyValue("membertype");
                return 0;
            }
            set
            {
                AddNumberProperty("membertype", value);
            }
        }

        [CrmDyn("list")]
        public System.Guid owningbusinessunit
        {
            get
            {
                return LookupPropertyValue("owningbusinessunit");
            }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }
        public string owningbusinessunitName
        {
            get
            {
                return LookupPropertyName("owningbusinessunit");
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no owner is stored; the setter records the owner as a
        /// systemuser.
        /// </summary>
        [CrmDyn("list")]
        public override Guid ownerid
        {
            get
            {
                if (this.ContainsKey("ownerid"))
                    return OwnerPropertyValue("ownerid");
                return Guid.Empty;
            }
            set
            {
                AddOwnerProperty("ownerid", "systemuser", value);
            }
        }

        /// <summary>
        /// True here, matching the owningbusinessunit lookup property above.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty { get { return true; } }

        /// <summary>
        /// Hands the add to wrapper.Util and returns its Guid. _List is not updated, so a cached
        /// GetMembers result lacks the new member until ForceGetMembers runs.
        /// </summary>
        public System.Guid AddMemberList(TELVELORDynCustomer dynTarget, bool isAdmin)
        {
            return this.wrapper.Util.AddMemberList(this, dynTarget, isAdmin);
        }

        public List<TELVELORDynCustomer> ForceGetMembers(ResetWrapperHandler fn)
        { // member may have been added by a different call
            // Dropping the cache makes GetMembers query again; callers still holding the old list
            // object keep seeing its contents.
            _List = null;
            return GetMembers(fn);
        }
        /// <summary>
        /// member of list.
        /// 
        ///  the returned list must not be modified. cache it only.
        /// </summary>
        /// <returns></returns>
        public List<TELVELORDynCustomer> GetMembers(ResetWrapperHandler fn)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynList GetMembers BEG source: {0}, membertype: {1}",
                            listname, MemberTypename
                    ), CRMDynTraceSwitch.Sw.Info);
            }
            // A cached list, even an empty one, is returned without querying, and nothing checks
            // that listid or membertype still match it.
            if (_List != null)
            {
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                "[V]ADNDynList GetMembers END existing count: {0}",
                                _List.Count
                        ), CRMDynTraceSwitch.Sw.Info);
                }
                return _List;
            }
            int cnt = 0;
            // The cache is set before the query; if the query throws, it is cleared again so the
            // next call queries again.
            _List = new List<TELVELORDynCustomer>();
            try
            {
                //listmember, id= entityid, id, listid
                // list, id= listid

                string memberEntityName = this.MemberTypename;
                // The query target depends on membertype: with membertype 1 it runs against
                // "account" and joins accountid to listmember.entityid.
                GenericDynQueryMultiple<DynEntity> listMemberQ = new GenericDynQueryMultiple<DynEntity>(this.wrapper, fn, memberEntityName);
                InternalQueryExpression query = new InternalQueryExpression();
                // Set the properties of the query object.
                query.EntityName = memberEntityName;
                InternalAllColumns cols = new InternalAllColumns();

                // Link the member entity to listmember, then listmember to list.
                InternalLinkEntity linkT = new InternalLinkEntity();
                linkT.LinkFromEntityName = memberEntityName;
                linkT.LinkFromAttributeName = this.MemberLinkKey;
                linkT.LinkToEntityName = "listmember";
                linkT.LinkToAttributeName = "entityid";


                // Second hop, listmember.listid to list.listid; the listid filter is attached to
                // this link, so only members of this one list pass both joins.
                InternalLinkEntity link = new InternalLinkEntity();
                link.LinkFromEntityName = "listmember";
                link.LinkFromAttributeName = "listid";
                link.LinkToEntityName = "list";
                link.LinkToAttributeName = "listid";

                // Create a filter on the list id.
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression condition = new InternalConditionExpression();
                condition.AttributeName = "listid";
                condition.Operator = InternalConditionOperator.Equal;
                condition.Values = new String[] { listid.ToString() };

                // The filter is attached before its conditions are filled in; this works because
                // LinkCriteria refers to the same filter object.
                link.LinkCriteria = filter;
                filter.Conditions = new InternalConditionExpression[] { condition };

                // Nesting gives member entity → listmember → list: the list link sits under the
                // listmember link, which sits under the query root.
                linkT.LinkEntities = new InternalLinkEntity[] { link };
                query.LinkEntities = new InternalLinkEntity[] { linkT };
                query.ColumnSet = cols;

                // RetrievedCount on the same query object is checked after the call; when it is
                // zero no entity is built and the empty _List is returned.
                InternalBusinessEntityCollection result = listMemberQ.adminRetrieve(query);
                PropertyDescriptorCollection _columnDescriptors = null;
                // Metadata for the member entity type is loaded once and then assigned to every
                // entity built from the result.
                EntityConfig ListMemberTConfig = new EntityConfig(this.wrapper, memberEntityName);
                if (listMemberQ.RetrievedCount > 0)
                {
                    this.wrapper.Util.ExecForEachDynamicEntity(result,
                        (InternalDynamicEntity de) =>
                        {
                            // The first entity is built with null descriptors; each later one
                            // reuses the descriptor collection of the entity built before it.
                            DynEntity list = DynEntity.CreateFromDynamicEntity(this.wrapper, fn, de, _columnDescriptors);
                            list.EntityMData = ListMemberTConfig.entityMetaData;
                            _columnDescriptors = list.PropertyDescriptorCollection;
                            _List.Add(list as TELVELORDynCustomer);
                            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                            "[V]ADNDynList GetMembers found entity: {0}",
                                            list.PrimaryFieldStringValue
                                    ), CRMDynTraceSwitch.Sw.Info);
                            }
                            return true;
                        } );
                }
            }
            catch (Exception e)
            {
                // Tracing depends on the switch's TraceError level; either way the cache is reset
                // and the exception is thrown on to the caller.
                string msg = String.Format("[E]ADNDynList GetMembers ex : {0}", e);
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(msg,
                        CRMDynTraceSwitch.Sw.TraceError ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
                }
                _List = null;
                throw e;
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynList GetMembers END found: {0}",
                            cnt
                    ), CRMDynTraceSwitch.Sw.Info);
            }
            return _List;
        }

        /// <summary>
        /// Calls delg for each member in list order and stops at the first false. For example, with
        /// five members and delg returning false on the third, the last two are never visited and
        /// the trace shows i: 3/5.
        /// </summary>
        public void ExecForEachMember(ResetWrapperHandler fn, ListMemberDelegate delg)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynList ExecForEachMember BEG source: {0}, membertype: {1}",
                            listname, MemberTypename
                    ), CRMDynTraceSwitch.Sw.Info);
            }
            int cnt = 0;
            try
            {
                // Uses the cached list when present. The count is read once, and the local
                // reference keeps the loop on this list even if delg triggers ForceGetMembers,
                // which replaces _List.
                List<TELVELORDynCustomer> list = this.GetMembers(fn);
                cnt = list.Count;
                for ( int idx = 0; idx < cnt ; ++idx )
                {
                    TELVELORDynCustomer dEC = list[idx] as TELVELORDynCustomer;
                    // The name is read once before the callback, so all trace lines for this
                    // member use the value from before delg ran.
                    string retrieivedEntName = dEC.PrimaryFieldStringValue;
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                    "[V]ADNDynList ExecForEachMember entity: {0}, i: {1}/{2}",
                                    retrieivedEntName, idx + 1, cnt
                            ), CRMDynTraceSwitch.Sw.Info);
                    }
                    if (delg(dEC) == false)
                    {
                        if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                        "[V]ADNDynList ExecForEachMember breaking loop on {0}.",
                                        retrieivedEntName
                                ), CRMDynTraceSwitch.Sw.Info);
                        }
                        break;
                    }
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                    "[V]ADNDynList ExecForEachMember done {0}.",
                                    retrieivedEntName
                            ), CRMDynTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (Exception e)
            {
                // Traced under the switch's TraceError level, then rethrown; members already
                // visited have had delg applied.
                string msg = String.Format("[E]ADNDynList ExecForEachMember ex : {0}", e);
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(msg,
                        CRMDynTraceSwitch.Sw.TraceError ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
                }
                throw e;
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynList ExecForEachMember END found: {0}",
                            cnt
                    ), CRMDynTraceSwitch.Sw.Info);
            }
        } // ExecForEachMember
    }
}
