/*
 * Represents a CRM "campaign" record as a DynEntity. Its typed properties read and write the base
 * class's named property store through type-specific helpers for strings, dates, money, decimals,
 * numbers, booleans, lookups, picklists and the key. The primary key is campaignid and the primary
 * field is name, so the generic PrimaryKeyGuidValue, PrimaryFieldStringValue and SetCrmIdProperty
 * hooks all lead to those two properties. ReadAllList and ReadAllListTb run the same query for
 * "list" records joined to this campaign through campaignitem rows, optionally filtered by
 * createdfromcode. One returns the result as a Guid-keyed SortedList of ADNDynList, the other as a
 * DataTable. The nested Ftor ties the "campaign" name to this type and builds instances for it.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynCampaign : DynEntity
    {
        /// <summary>
        /// Runs once before first use and constructs a Ftor for "campaign". The instance is not
        /// stored here, so any effect comes from the DFactor base constructor.
        /// </summary>
        static ADNDynCampaign()
        {
            new Ftor();
        }

        /// <summary>
        /// Campaigns report an owning business unit; the owningbusinessunit lookup below targets
        /// "businessunit".
        /// </summary>
        public override Boolean HasOwningBusinessUnitProperty
        {
            get { return true; }
        }

        /// <summary>
        /// Parameterless constructor used by Ftor.Build() for a bare instance.
        /// </summary>
        public ADNDynCampaign()
        {
        }

        /// <summary>
        /// Only an empty string skips assigning name. Any other value, null included, goes through
        /// the name setter into the "name" string property. Ftor.Build(w, string) uses this
        /// overload.
        /// </summary>
        public ADNDynCampaign(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "campaign")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        /// <summary>
        /// Hands the record Guid to the base constructor together with the "campaign" name.
        /// </summary>
        public ADNDynCampaign(CRMWrapperBase w, Guid CrmId)
            : base(w, "campaign", CrmId)
        {
        }

        /// <summary>
        /// Passes null for the property descriptors and the column set.
        /// </summary>
        public ADNDynCampaign(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "campaign", e, null, null)
        {
        }

        public ADNDynCampaign(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "campaign", e, prop, s)
        {
        }

        /// <summary>
        /// Follows the same rule as the wrapper overload, where only an empty string leaves name
        /// unset, but takes a ResetWrapperHandler instead of a wrapper.
        /// </summary>
        public ADNDynCampaign(ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "campaign")
        {
            if (PrimaryFieldValue != string.Empty)
                name = PrimaryFieldValue;
        }

        public ADNDynCampaign(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "campaign", CrmId)
        {
        }

        public ADNDynCampaign(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "campaign", e, null, null)
        {
        }

        public ADNDynCampaign(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "campaign", e, prop, s)
        {
        }

        #region I ADNDynCampaign proprietes
        /// <summary>
        /// campaignid EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Guid campaignid
        {
            // Reads go through KeyPropertyValue and writes through AddKeyProperty, both under
            // "campaignid". SetCrmIdProperty and the dictionary check there rely on this exact key
            // name.
            get { return KeyPropertyValue("campaignid"); }
            set
            {
                AddKeyProperty("campaignid", value);
            }
        }

        /// <summary>
        /// Set campaignid to CrmID
        /// </summary>
        /// <param name="crmId"></param>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            // The key is written only when no "campaignid" entry exists yet or the entry holds a
            // different Guid, so setting the same id again does not call AddKeyProperty a second
            // time. ContainsKey is tested first, so KeyPropertyValue is only read for an entry
            // that exists.
            if (!this.dicProperty.ContainsKey("campaignid") || KeyPropertyValue("campaignid") != crmId)
                campaignid = crmId;
        }

        /// <summary>
        /// Valeur GUID du PrimaryKey
        /// </summary>
        public override Guid PrimaryKeyGuidValue
        {
            // A direct alias of campaignid in both directions.
            get { return campaignid; }
            set { campaignid = value; }
        }

        /// <summary>
        /// Nom Logique physique du PrimaryFieldName
        /// </summary>
        public override string PrimaryFieldName
        {
            // The primary field name is fixed as "name". The empty setter throws away any
            // assignment, so the name cannot be changed through this property.
            get { return "name"; }
            set { }
        }

        /// <summary>
        /// Valeur du champs PrimaryField
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            // An alias of name, so setting the primary field value stores the "name" string
            // property.
            get { return name; }
            set { name = value; }
        }
        #endregion

        #region propriétés Attendues
        /// <summary>
        /// name EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public override string name
        {
            // This override of the base member keeps the value as the string property "name".
            get { return StringPropertyValue("name"); }
            set
            {
                AddStringProperty("name", value);
            }
        }

        /// <summary>
        /// actualend EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string actualend
        {
            // Dates are exposed as strings: DateTimePropertyValue returns the stored "actualend"
            // value as a string, and AddDateTimeProperty takes a string. The format is therefore
            // whatever those base helpers produce and accept.
            get { return DateTimePropertyValue("actualend"); }
            set
            {
                AddDateTimeProperty("actualend", value);
            }
        }

        /// <summary>
        /// actualstart EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string actualstart
        {
            get { return DateTimePropertyValue("actualstart"); }
            set
            {
                AddDateTimeProperty("actualstart", value);
            }
        }

        /// <summary>
        /// budgetedcost EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal budgetedcost
        {
            // Money amounts pass through the money helpers as decimals. Each money field has a
            // _base twin stored under its own name, such as budgetedcost and budgetedcost_base,
            // and this class reads and writes the two independently.
            get { return MoneyPropertyValue("budgetedcost"); }
            set
            {
                AddMoneyProperty("budgetedcost", value);
            }
        }

        /// <summary>
        /// budgetedcost_Base EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal budgetedcost_base
        {
            get { return MoneyPropertyValue("budgetedcost_base"); }
            set
            {
                AddMoneyProperty("budgetedcost_base", value);
            }
        }

        /// <summary>
        /// codename EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string codename
        {
            get { return StringPropertyValue("codename"); }
            set
            {
                AddStringProperty("codename", value);
            }
        }

        /// <summary>
        /// description EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set
            {
                AddStringProperty("description", value);
            }
        }

        /// <summary>
        /// exchangerate EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal exchangerate
        {
            // exchangerate uses the plain decimal helpers rather than the money ones, unlike the
            // cost and revenue fields.
            get { return DecimalPropertyValue("exchangerate"); }
            set
            {
                AddDecimalProperty("exchangerate", value);
            }
        }

        /// <summary>
        /// expectedresponse EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public int expectedresponse
        {
            // Stored as a number property, the same kind as timezoneruleversionnumber.
            get { return NumberPropertyValue("expectedresponse"); }
            set
            {
                AddNumberProperty("expectedresponse", value);
            }
        }

        /// <summary>
        /// expectedrevenue EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal expectedrevenue
        {
            get { return MoneyPropertyValue("expectedrevenue"); }
            set
            {
                AddMoneyProperty("expectedrevenue", value);
            }
        }

        /// <summary>
        /// expectedrevenue_Base EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal expectedrevenue_base
        {
            get { return MoneyPropertyValue("expectedrevenue_base"); }
            set
            {
                AddMoneyProperty("expectedrevenue_base", value);
            }
        }

        /// <summary>
        /// istemplate EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Boolean istemplate
        {
            // Boolean values go through the Boolean helpers under "istemplate".
            get { return BooleanPropertyValue("istemplate"); }
            set
            {
                AddBooleanProperty("istemplate", value);
            }
        }

        /// <summary>
        /// message EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string message
        {
            get { return StringPropertyValue("message"); }
            set
            {
                AddStringProperty("message", value);
            }
        }

        /// <summary>
        /// objective EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string objective
        {
            get { return StringPropertyValue("objective"); }
            set
            {
                AddStringProperty("objective", value);
            }
        }

        /// <summary>
        /// othercost EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal othercost
        {
            get { return MoneyPropertyValue("othercost"); }
            set
            {
                AddMoneyProperty("othercost", value);
            }
        }

        /// <summary>
        /// othercost_Base EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal othercost_base
        {
            get { return MoneyPropertyValue("othercost_base"); }
            set
            {
                AddMoneyProperty("othercost_base", value);
            }
        }

        /// <summary>
        /// owningbusinessunit EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Guid owningbusinessunit
        {
            // Lookups store a Guid together with the name of the target entity; this one points at
            // "businessunit".
            get { return LookupPropertyValue("owningbusinessunit"); }
            set
            {
                AddLookupProperty("owningbusinessunit", "businessunit", value);
            }
        }

        /// <summary>
        /// owninguser EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Guid owninguser
        {
            // Reads only the Guid part of the lookup; the target entity name "systemuser" is
            // supplied on each write.
            get { return LookupPropertyValue("owninguser"); }
            set
            {
                AddLookupProperty("owninguser", "systemuser", value);
            }
        }

        /// <summary>
        /// pricelistid EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Guid pricelistid
        {
            get { return LookupPropertyValue("pricelistid"); }
            set
            {
                // pricelistid is stored as a lookup to the "pricelevel" entity.
                AddLookupProperty("pricelistid", "pricelevel", value);
            }
        }

        /// <summary>
        /// pricelistid EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string pricelistName
        {
            // Read-only companion of pricelistid. It returns the name that LookupPropertyName
            // gives for that lookup entry and has no setter.
            get { return this.LookupPropertyName("pricelistid"); }
        }

        /// <summary>
        /// promotioncodename EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string promotioncodename
        {
            get { return StringPropertyValue("promotioncodename"); }
            set
            {
                AddStringProperty("promotioncodename", value);
            }
        }

        /// <summary>
        /// proposedend EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string proposedend
        {
            get { return DateTimePropertyValue("proposedend"); }
            set
            {
                AddDateTimeProperty("proposedend", value);
            }
        }

        /// <summary>
        /// proposedstart EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string proposedstart
        {
            get { return DateTimePropertyValue("proposedstart"); }
            set
            {
                AddDateTimeProperty("proposedstart", value);
            }
        }

        /// <summary>
        /// timezoneruleversionnumber EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public int timezoneruleversionnumber
        {
            get { return NumberPropertyValue("timezoneruleversionnumber"); }
            set
            {
                AddNumberProperty("timezoneruleversionnumber", value);
            }
        }

        /// <summary>
        /// totalactualcost EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal totalactualcost
        {
            // totalactualcost and totalcampaignactivityactualcost, each with its _base twin, are
            // four separate money entries that this class never derives from one another.
            get { return MoneyPropertyValue("totalactualcost"); }
            set
            {
                AddMoneyProperty("totalactualcost", value);
            }
        }

        /// <summary>
        /// totalactualcost_Base EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal totalactualcost_base
        {
            get { return MoneyPropertyValue("totalactualcost_base"); }
            set
            {
                AddMoneyProperty("totalactualcost_base", value);
            }
        }

        /// <summary>
        /// totalcampaignactivityactualcost EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal totalcampaignactivityactualcost
        {
            get { return MoneyPropertyValue("totalcampaignactivityactualcost"); }
            set
            {
                AddMoneyProperty("totalcampaignactivityactualcost", value);
            }
        }

        /// <summary>
        /// totalcampaignactivityactualcost_Base EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public decimal totalcampaignactivityactualcost_base
        {
            get { return MoneyPropertyValue("totalcampaignactivityactualcost_base"); }
            set
            {
                AddMoneyProperty("totalcampaignactivityactualcost_base", value);
            }
        }

        /// <summary>
        /// transactioncurrencyid EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public Guid transactioncurrencyid
        {
            get { return LookupPropertyValue("transactioncurrencyid"); }
            set
            {
                // The lookup target is "transactioncurrency"; transactioncurrencyidName below
                // reads the name of the same entry.
                AddLookupProperty("transactioncurrencyid", "transactioncurrency", value);
            }
        }

        /// <summary>
        /// transactioncurrencyid EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string transactioncurrencyidName
        {
            // Read-only name of the transactioncurrencyid lookup, taken from LookupPropertyName.
            get { return this.LookupPropertyName("transactioncurrencyid"); }
        }

        /// <summary>
        /// typecode EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public int typecode
        {
            // typecode is a picklist read as its integer value; typecodeLabel reads the label of
            // the same "typecode" entry.
            get { return PicklistPropertyIntValue("typecode"); }
            set
            {
                AddPicklistProperty("typecode", value);
            }
        }

        /// <summary>
        /// typecode EntityPropertyInfo
        /// </summary>
        [CrmDyn("campaign")]
        public string typecodeLabel
        {
            // Read-only label of the typecode picklist entry; there is no setter.
            get { return PicklistPropertyLabelValue("typecode"); }
        }

        #endregion

        #region I ADNDynCampaign Member

        /// <summary>
        /// Builds and runs a query for "list" records. A list's listid must match
        /// campaignitem.entityid on items whose entitytype is "list", and those items must have a
        /// campaignid equal to this campaign's campaignid. The caller's fn goes to the query runner
        /// along with this entity's wrapper.
        /// </summary>
        public SortedList<Guid, ADNDynList> ReadAllList(ResetWrapperHandler fn, string entName)
        {
            // The start trace is written when either the campaign switch or the global switch is
            // verbose. The category comes from the campaign switch when that switch is verbose,
            // otherwise from the global one.
            if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                String msg = String.Format(CultureInfo.InvariantCulture, "[V]ADNDynCampaign ReadAllList BEG entName: {0}", entName);
                Trace.WriteLine(msg, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
            // Stays null until the query returns. An exception leaves the method through the
            // rethrow below, so the end trace runs only after a result has been assigned.
            SortedList<Guid, ADNDynList> l = null;
            try
            {
                InternalQueryExpression qba = new InternalQueryExpression();
                qba.EntityName = "list";

                InternalFilterExpression fe = new InternalFilterExpression();
                List<InternalConditionExpression> c = new List<InternalConditionExpression>();

                // A null or empty entName adds no condition, so the lists are not filtered by
                // createdfromcode at all.
                if (!string.IsNullOrEmpty(entName))
                {
                    InternalConditionExpression cond1 = new InternalConditionExpression();
                    cond1.AttributeName = "createdfromcode";
                    cond1.Operator = InternalConditionOperator.Equal;

                    // Maps entName to a createdfromcode value: "lead" gives 4, "account" gives 1,
                    // "contact" gives 2, and any other non-empty name also gives 4, the same as
                    // "lead". For example, entName "account" produces the condition
                    // createdfromcode = 1.
                    switch (entName)
                    {
                        case "lead":
                            cond1.Values = new Object[] { 4 };
                            break;

                        case "account":
                            cond1.Values = new Object[] { 1 };
                            break;

                        case "contact":
                            cond1.Values = new Object[] { 2 };
                            break;

                        default:
                            cond1.Values = new Object[] { 4 };
                            break;
                    }

                    c.Add(cond1);
                }

                // Conditions are assigned only when one was added. With an empty entName the
                // filter has no conditions but is still set as the query criteria.
                if(c.Count>0)
                    fe.Conditions = c.ToArray();
                
                // First join: from list.listid to campaignitem.entityid, limited to campaignitem
                // rows whose entitytype equals "list".
                InternalLinkEntity linkEntity1 = new InternalLinkEntity();
                linkEntity1.LinkFromEntityName = "list";
                linkEntity1.LinkFromAttributeName = "listid";
                linkEntity1.LinkToEntityName = "campaignitem";
                linkEntity1.LinkToAttributeName = "entityid";
                linkEntity1.LinkCriteria = new InternalFilterExpression();

                InternalConditionExpression entityCondition = new InternalConditionExpression();
                entityCondition.AttributeName = "entitytype"; 
                entityCondition.Operator = InternalConditionOperator.Equal;
                entityCondition.Values = new string[] { "list" };
                linkEntity1.LinkCriteria.Conditions = new InternalConditionExpression[] { entityCondition };

                // Second join: from campaignitem.campaignid to campaign.campaignid, limited to
                // this campaign.
                InternalLinkEntity linkEntity2 = new InternalLinkEntity();
                linkEntity2.LinkFromEntityName = "campaignitem";
                linkEntity2.LinkFromAttributeName = "campaignid";
                linkEntity2.LinkToEntityName = "campaign";
                linkEntity2.LinkToAttributeName = "campaignid";
                linkEntity2.LinkCriteria = new InternalFilterExpression();

                InternalConditionExpression activeCondition = new InternalConditionExpression();
                activeCondition.AttributeName = "campaignid"; 
                activeCondition.Operator = InternalConditionOperator.Equal;
                // The campaign Guid is passed in its string form. campaignid is read when the
                // query is built, so the query uses whatever key the entity holds at that moment.
                activeCondition.Values = new string[] { this.campaignid.ToString() };
                linkEntity2.LinkCriteria.Conditions = new InternalConditionExpression[] { activeCondition };
                // The second join is attached to the first join, not to the query, which chains
                // list, then campaignitem, then campaign.
                linkEntity1.LinkEntities = new InternalLinkEntity[] { linkEntity2 };

                qba.LinkEntities = new InternalLinkEntity[] { linkEntity1};
                
                // Requests every column of the list entity.
                qba.ColumnSet = new InternalAllColumns();
                qba.Criteria = fe;

                // The runner uses this entity's wrapper and the caller's fn, and builds ADNDynList
                // results for "list". retrieveSortedList returns them keyed by Guid.
                GenericDynQueryMultiple<ADNDynList> gquery = new GenericDynQueryMultiple<ADNDynList>(wrapper, fn, "list");
                l = gquery.retrieveSortedList(qba);
            }
            catch (Exception e)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    String msg = String.Format(CultureInfo.InvariantCulture,
                                "[E]ADNDynCampaign ReadAllList ex: {0}", e);
                    Trace.WriteLine(msg, CRMDynTraceSwitch.Sw.Info);
                }
                // A bare throw rethrows the same exception with its original stack trace after the
                // error has been traced.
                throw;
            }

            if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                // Logs how many lists were returned.
                String msg = String.Format(CultureInfo.InvariantCulture, "[V]ADNDynCampaign ReadAllList END Count: {0}", l.Count);
                Trace.WriteLine(msg, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
            return l;
        }

        /// <summary>
        /// Builds the same query as ReadAllList step for step, but returns the rows as a DataTable
        /// from retrieveDatatable. Any change to the filter or the joins has to be made in both
        /// methods to keep their results matching.
        /// </summary>
        public DataTable ReadAllListTb(ResetWrapperHandler fn, string entName)
        {
            if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                String msg = String.Format(CultureInfo.InvariantCulture, "[V]ADNDynCampaign ReadAllListTb BEG entName: {0}", entName);
                Trace.WriteLine(msg, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
            DataTable l = null;
            try
            {
                InternalQueryExpression qba = new InternalQueryExpression();
                qba.EntityName = "list";

                InternalFilterExpression fe = new InternalFilterExpression();
                List<InternalConditionExpression> c = new List<InternalConditionExpression>();

                if (!string.IsNullOrEmpty(entName))
                {
                    InternalConditionExpression cond1 = new InternalConditionExpression();
                    cond1.AttributeName = "createdfromcode";
                    cond1.Operator = InternalConditionOperator.Equal;

                    // Uses the same entName mapping as ReadAllList: "lead" gives 4, "account" 1,
                    // "contact" 2, and any other non-empty name 4.
                    switch (entName)
                    {
                        case "lead":
                            cond1.Values = new Object[] { 4 };
                            break;

                        case "account":
                            cond1.Values = new Object[] { 1 };
                            break;

                        case "contact":
                            cond1.Values = new Object[] { 2 };
                            break;

                        default:
                            cond1.Values = new Object[] { 4 };
                            break;
                    }

                    c.Add(cond1);
                }

                if (c.Count > 0)
                    fe.Conditions = c.ToArray();

                InternalLinkEntity linkEntity1 = new InternalLinkEntity();
                linkEntity1.LinkFromEntityName = "list";
                linkEntity1.LinkFromAttributeName = "listid";
                linkEntity1.LinkToEntityName = "campaignitem";
                linkEntity1.LinkToAttributeName = "entityid";
                linkEntity1.LinkCriteria = new InternalFilterExpression();

                InternalConditionExpression entityCondition = new InternalConditionExpression();
                entityCondition.AttributeName = "entitytype";
                entityCondition.Operator = InternalConditionOperator.Equal;
                entityCondition.Values = new string[] { "list" };
                linkEntity1.LinkCriteria.Conditions = new InternalConditionExpression[] { entityCondition };

                InternalLinkEntity linkEntity2 = new InternalLinkEntity();
                linkEntity2.LinkFromEntityName = "campaignitem";
                linkEntity2.LinkFromAttributeName = "campaignid";
                linkEntity2.LinkToEntityName = "campaign";
                linkEntity2.LinkToAttributeName = "campaignid";
                linkEntity2.LinkCriteria = new InternalFilterExpression();

                InternalConditionExpression activeCondition = new InternalConditionExpression();
                activeCondition.AttributeName = "campaignid";
                activeCondition.Operator = InternalConditionOperator.Equal;
                // As in ReadAllList, the campaign key is read as it stands when the query is
                // built.
                activeCondition.Values = new string[] { this.campaignid.ToString() };
                linkEntity2.LinkCriteria.Conditions = new InternalConditionExpression[] { activeCondition };
                linkEntity1.LinkEntities = new InternalLinkEntity[] { linkEntity2 };

                qba.LinkEntities = new InternalLinkEntity[] { linkEntity1 };

                qba.ColumnSet = new InternalAllColumns();
                qba.Criteria = fe;

                GenericDynQueryMultiple<ADNDynList> gquery = new GenericDynQueryMultiple<ADNDynList>(wrapper, fn, "list");
                // retrieveDatatable returns plain rows rather than ADNDynList instances, even
                // though the runner is typed on ADNDynList.
                l = gquery.retrieveDatatable(qba);
            }
            catch (Exception e)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    String msg = String.Format(CultureInfo.InvariantCulture,
                                "[E]ADNDynCampaign ReadAllListTb ex: {0}", e);
                    Trace.WriteLine(msg, CRMDynTraceSwitch.Sw.Info);
                }
                // Rethrows the original exception after the error trace.
                throw;
            }

            if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                // A null table is logged as a count of 0.
                String msg = String.Format(CultureInfo.InvariantCulture, "[V]ADNDynCampaign ReadAllListTb END Count: {0}", (l!=null ? l.Rows.Count : 0) );
                Trace.WriteLine(msg, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
            return l;
        }
        #endregion

        /// <summary>
        /// Factory that ties "campaign" to ADNDynCampaign. Each Build overload forwards to the
        /// matching constructor.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("campaign")
            {
            }

            public override System.Type DynType { get { return typeof(ADNDynCampaign); } }
            public override string DynTypename { get { return "campaign"; } }
            public override DynEntity Build() { return new ADNDynCampaign(); }
            /// <summary>
            /// Builds from a retrieved entity and its property descriptors; the column set handed
            /// on is null.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynCampaign(w, dEntity, wproperties, null);
            }
            /// <summary>
            /// Routed to the (wrapper, PrimaryFieldValue) constructor, so an empty string creates a
            /// campaign without a name.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynCampaign(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynCampaign(w, PrimaryKeyValue);
            }

        } //endClass Ftor

    } // endClass ADNDynCampaign
}
