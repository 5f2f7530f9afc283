/*
 * Wraps a CRM campaign activity record as a typed entity whose properties read and write named
 * attributes through base-class helpers. A static constructor creates the nested factory, which
 * builds instances for the "campaignactivity" type through the matching constructors. Partners are
 * collected in memory by AddPartner and only copied into the "partners" attribute when
 * internalCreate runs. ReadAllList and ReadAllListTb build the same query for the marketing lists
 * linked to this activity through campaignactivityitem records, and differ only in whether the
 * result is a sorted list or a DataTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Data;
using System.Globalization;

namespace ZenreNo.CRMWrapper
{


/// <summary>
/// Oggetto COmpatibile Dynamics che Rapprenta una Campaign Activity
/// </summary>
public class ADNDynCampaignActivity : ADNDynActivity
{
    /// <summary>
    /// A static constructor runs once, before the first instance is created or any static member is
    /// used, so the factory below is constructed before this type is used.
    /// </summary>
    static ADNDynCampaignActivity()
    {
        // The new object is not kept: its only effect is whatever the DFactor base constructor
        // does with the "campaignactivity" name.
        new Ftor();
    }

    /// <summary>
    /// The "new" modifier hides any Ftor inherited from the base class; each Build overload
    /// forwards to the constructor with the same parameters.
    /// </summary>
    protected new class Ftor : DynEntity.DFactor
    {
        /// <summary>
        /// The name passed to the base factory must match DynTypename below, because both identify
        /// the same entity type.
        /// </summary>
        public Ftor() : base("campaignactivity") { }
        public override Type DynType { get { return typeof(ADNDynCampaignActivity); } }
        public override string DynTypename { get { return "campaignactivity"; } }
        public override DynEntity Build() { return new ADNDynCampaignActivity(); }
        /// <summary>
        /// Uses the four-argument constructor with a null column set, so the base receives the
        /// property descriptors but no column list.
        /// </summary>
        public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
        { return new ADNDynCampaignActivity(w, dEntity, wproperties, null); }
        /// <summary>
        /// PrimaryFieldValue reaches the constructor as the subject, which is the primary text
        /// field of an activity.
        /// </summary>
        public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynCampaignActivity(w, PrimaryFieldValue); }
        public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynCampaignActivity(w, PrimaryKeyValue); }
    }
    #region properties

    #region Campaign Specific properties

    /// <summary>
    /// Reads and writes the attribute directly, independently of PartnersList; at create time a
    /// non-empty PartnersList overwrites whatever was set here.
    /// </summary>
    [CrmDyn("campaignactivity")]
    public InternalDynamicEntityArray partners { get { return DynamicEntityArrayProperty("partners"); } set { AddDynamicEntityArrayProperty("partners", value); } }
    /// <summary>
    /// Filled by AddPartner; internalCreate is the only method here that reads it, so parties added
    /// after the record is created are not sent by this class.
    /// </summary>
    public List<TELVELORDynActivityParty> PartnersList = new List<TELVELORDynActivityParty>();

    
    #endregion
    
    #region impliciti

    [CrmDyn("campaignactivity")]
    public override Guid ownerid { get
    {
        // Returns Guid.Empty when the attribute is absent instead of asking the base for an owner
        // that is not there.
        return ContainsKey("ownerid") ? OwnerPropertyValue("ownerid") : Guid.Empty;
    } set
    {
        // The owner is always stored as a systemuser reference, whatever kind of record the Guid
        // belongs to.
        AddOwnerProperty("ownerid", "systemuser", value);
    } }

    #endregion

    /// <summary>
    /// ignoare campagne inaciva
    /// </summary>
    [CrmDyn("campaignactivity")]
    public bool ignoreinactivelistmembers
    {
	    get { return BooleanPropertyValue("ignoreinactivelistmembers"); }
        set { AddBooleanProperty("ignoreinactivelistmembers", value); }
    }

    /// <summary>
    /// ignoare persone che si sono opt-out
    /// </summary>
    [CrmDyn("campaignactivity")]
    public bool donotsendonoptout
    {
	    get { return BooleanPropertyValue("donotsendonoptout"); }
        set { AddBooleanProperty("donotsendonoptout", value); }
    }

    /// <summary>
    /// ignora persone non contattate in X giorni
    /// </summary>
    [CrmDyn("campaignactivity")]
    public int excludeifcontactedinxdays
    {
	    // Holds a day count; the setter stores it as a plain number attribute.
	    get { return NumberPropertyValue("excludeifcontactedinxdays"); }
        set { AddNumberProperty("excludeifcontactedinxdays", value); }
    }

    /// <summary>
    /// codice della entità
    /// </summary>
    [CrmDyn("campaignactivity")]
    public int typecode { get { return PicklistPropertyIntValue("typecode"); } set { AddPicklistProperty("typecode", value); } }

    /// <summary>
    /// description della entity
    /// </summary>
    public string typecodeLabel { get { return PicklistPropertyLabelValue("typecode"); } }

    /// <summary>
    /// Codice di canale
    /// </summary>
    [CrmDyn("campaignactivity")]
    public int channeltypecode { get { return PicklistPropertyIntValue("channeltypecode"); } set { AddPicklistProperty("channeltypecode", value); } }

    /// <summary>
    /// label associata a questo valore di picklist
    /// </summary>
    public string channeltypecodeLabel { get { return PicklistPropertyLabelValue("channeltypecode"); } }

    /// <summary>
    /// Costo dell'attività
    /// </summary>
    [CrmDyn("campaignactivity")]
    public decimal actualcost { get { return MoneyPropertyValue("actualcost"); } set { AddMoneyProperty("actualcost", value); } }

    /// <summary>
    /// Costo dell'attività (valuta base)
    /// </summary>
    [CrmDyn("campaignactivity")]
    public decimal actualcost_base { get { return MoneyPropertyValue("actualcost_base"); } }

    /// <summary>
    /// Costo pronosticato per attività
    /// </summary>
    [CrmDyn("campaignactivity")]
    public decimal budgetedcost { get { return MoneyPropertyValue("budgetedcost"); } set { AddMoneyProperty("budgetedcost", value); } }

    /// <summary>
    /// Costo pronosticato per attività (valuta base)
    /// </summary>
    [CrmDyn("campaignactivity")]
    public decimal budgetedcost_base { get { return MoneyPropertyValue("budgetedcost_base"); } }

    #endregion
    #region coostruttori

    /// <summary>
    /// Parameterless constructor used by Ftor.Build(); no wrapper or attributes are set.
    /// </summary>
    public ADNDynCampaignActivity() { }

    /// <summary>
    /// Passes the subject and the fixed type name to the activity base, which also serves
    /// Ftor.Build(w, PrimaryFieldValue).
    /// </summary>
    public ADNDynCampaignActivity(CRMWrapperBase w, string subj) :
        base(w, subj, "campaignactivity")
    {
    }

    /// <summary>
    /// Chains to the subject constructor first, so base setup is finished before the description
    /// and partner are assigned.
    /// </summary>
    public ADNDynCampaignActivity(CRMWrapperBase w, string subj, string desc, DynEntity partner) :
        this(w, subj)
    {
        description = desc;       
        // A null partner is allowed and simply skips the partner step.
        if (partner != null) AddPartner(partner);
    }

    /// <summary>
    /// Builds an instance for an existing record identified by its Guid; Ftor.Build(w, Guid) uses
    /// it.
    /// </summary>
    public ADNDynCampaignActivity(CRMWrapperBase w, Guid CrmId) : base(w,"campaignactivity",CrmId)
    { }
    
    /// <summary>
    /// Passes null for both the property descriptors and the column set.
    /// </summary>
    public ADNDynCampaignActivity(CRMWrapperBase w, InternalDynamicEntity e)
        : base(w, "campaignactivity", e, null, null) { }

    public ADNDynCampaignActivity(CRMWrapperBase w, InternalDynamicEntity e, 
        PropertyDescriptorCollection prop, InternalColumnSet s) : 
        base(w,"campaignactivity",e,prop,s)
    {}

    #region ResetWrapper

    /// <summary>
    /// These overloads mirror the wrapper-based constructors above, passing a ResetWrapperHandler
    /// to the base in place of the wrapper.
    /// </summary>
    public ADNDynCampaignActivity(ResetWrapperHandler fn, string subj) :
        base(fn, subj, "campaignactivity")
    {
    }

    public ADNDynCampaignActivity(ResetWrapperHandler fn, string subj, string desc, DynEntity partner) :
        this(fn, subj)
    {
        description = desc;
        if (partner != null) AddPartner(partner);
    }

    public ADNDynCampaignActivity(ResetWrapperHandler fn, Guid CrmId) : base(fn, "campaignactivity", CrmId)
    { }

    public ADNDynCampaignActivity(ResetWrapperHandler fn, InternalDynamicEntity e)
        : base(fn, "campaignactivity", e, null, null) { }

    public ADNDynCampaignActivity(ResetWrapperHandler fn, InternalDynamicEntity e,
        PropertyDescriptorCollection prop, InternalColumnSet s) 
        : base(fn, "campaignactivity", e, prop, s)
    {}

    #endregion

    #endregion

    #region metodi specifici
    /// <summary>
    /// Only records the party in memory; nothing reaches the server until internalCreate converts
    /// PartnersList.
    /// </summary>
    public void AddPartner(DynEntity ent)
    {
        // The party is built with this instance's wrapper, so the wrapper must already be set when
        // AddPartner is called.
        TELVELORDynActivityParty ap = new TELVELORDynActivityParty(wrapper);
        // The party refers to the entity by its schema name and its primary key Guid; for example,
        // adding a contact produces a party of type contact with that contact's id.
        ap.DefaultPartyName = ent.SchemaName;
        ap.partyid = ent.PrimaryKeyGuidValue;
        PartnersList.Add(ap);
    }
    #endregion


    /// <summary>
    /// When PartnersList is not empty, it is converted into the "partners" array before the create;
    /// for example, two AddPartner calls produce a two-element array that replaces any value set
    /// through the partners property. When PartnersList is empty, the existing partners attribute
    /// is sent unchanged.
    /// </summary>
    protected override Guid internalCreate(bool isAdmin)
    {
        if (PartnersList.Count > 0)
        {
            InternalDynamicEntityArray arr = wrapper.Util.MakeDynamicArray(PartnersList);

            AddDynamicEntityArrayProperty("partners", arr);
        }
        // Returns the Guid produced by the wrapper's create call for this entity.
        return wrapper.CreateFromDynEntity(this, isAdmin);
    }

    #region campaignspecific
    /// <summary>
    /// Aggiunge una lista a questa campagna
    /// Accetta come parametri solo oggetti che erediteranno
    /// da DynList come la lista delle liste e la lista dei quick campaings
    /// </summary>
    public Guid AddItem(DynEntity dynItem, bool isAdmin)
    {
        // Delegates entirely to the wrapper's utility object and returns the Guid it produces.
        return wrapper.Util.AddCampaignActivityItem(this, dynItem, isAdmin);
    }

    /// <summary>
    /// Codici di canale, utilizzato per il campo channeltypecode
    /// </summary>
    public enum ChannelTypes
    {
        /// <summary>
        /// These integers are the values stored in channeltypecode, so a setter call needs a cast
        /// such as (int)ChannelTypes.Email, which gives 7. Renumbering a member changes what is
        /// written to the record.
        /// </summary>
        Phone = 1,
        Appointment = 2,
        Letter = 3,
        MailMergeLetter = 4,
        Fax = 5,
        MailMergeFax = 6,
        Email = 7,
        MailMergeEmail = 8,
        Other = 9
    }

    #region Distribute

    /// <summary>
    /// Passes this activity and every argument unchanged to the wrapper's utility, which does all
    /// the distribution work.
    /// </summary>
    public Guid DistributeCampaignActivity(ADNDynActivity dynAct, ADNDynTemplate dynTemp, 
        bool propagate, bool listmemberOwner, bool sendmail,
        ADNDynSystemUser Owner, bool isAdmin)
    {
        return wrapper.Util.DistributeCampaignActivity(this, dynAct, dynTemp, 
            propagate, listmemberOwner, sendmail, Owner, isAdmin);
    }
    #endregion
    #endregion


    /// <summary>
    /// Queries list records with all columns, joined through campaignactivityitem to this
    /// activity's activityid, optionally filtered by createdfromcode; the result is keyed by Guid.
    /// Any exception is traced and rethrown.
    /// </summary>
    public SortedList<Guid, ADNDynList> ReadAllList(ResetWrapperHandler fn, string entName)
    {
        // Verbose tracing runs when either switch is on; the category comes from the campaign
        // switch when that switch is verbose, otherwise from the general switch.
        if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
        {
            string s = string.Format(CultureInfo.InvariantCulture,
                "[V]ADNDynCampaignActivity ReadAllList BEG entName: {0}",
                entName);
            Trace.WriteLine(s, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
        }
        // Stays null unless retrieveSortedList returns, because an exception leaves the method
        // through the rethrow.
        SortedList<Guid, ADNDynList> retVal = null;
        try
        {
            InternalQueryExpression qe = new InternalQueryExpression();
            qe.EntityName = "list";

            InternalFilterExpression fa = new InternalFilterExpression();
            List<InternalConditionExpression> ConditionList = new List<InternalConditionExpression>();

            // entity specific
            if (!string.IsNullOrEmpty(entName))
            {
                InternalConditionExpression entityCondition = new InternalConditionExpression();
                entityCondition.AttributeName = "createdfromcode";
                entityCondition.Operator = InternalConditionOperator.Equal;
                // Maps the entity name to a createdfromcode value: "account" gives 1, "contact"
                // gives 2, and any other non-empty name gives 4. A null or empty entName adds no
                // condition, so lists of every kind are returned.
                switch (entName)
                {
                    case "account" :
                        entityCondition.Values = new object[] { 1 };
                        break;
                    case "contact" :
                        entityCondition.Values = new object[] { 2 };
                        break;
                    default:
                        entityCondition.Values = new object[] { 4 };
                        break;

                }
                ConditionList.Add(entityCondition);
            }

            // The filter is attached to the query even when it has no conditions; it then
            // restricts nothing.
            if (ConditionList.Count > 0)
            {
                fa.Conditions = ConditionList.ToArray();
            }

            // Joins list.listid to campaignactivityitem.itemid, so only lists that appear as items
            // of some campaign activity are considered.
            InternalLinkEntity le = new InternalLinkEntity(); 
            le.LinkFromEntityName = "list"; ;
            le.LinkFromAttributeName = "listid";
            le.LinkToEntityName = "campaignactivityitem";
            le.LinkToAttributeName = "itemid";
            le.LinkCriteria = new InternalFilterExpression();
	        // With And, an item must be of type "list" and belong to this activity for its list to
	        // be returned.
	        le.LinkCriteria.FilterOperator = InternalLogicalOperator.And;

            InternalConditionExpression cond0 = new InternalConditionExpression();
            cond0.AttributeName = "itemobjecttypecode";
            cond0.Operator = InternalConditionOperator.Equal;
            cond0.Values = new string[] { "list" };

            InternalConditionExpression cond1 = new InternalConditionExpression();
            cond1.AttributeName = "campaignactivityid";
            cond1.Operator = InternalConditionOperator.Equal;
            // The activity id is passed as its string form, like the "list" value above.
            cond1.Values = new string[] { activityid.ToString() };
            le.LinkCriteria.Conditions = new InternalConditionExpression[] {
                cond0,
                cond1
                };

	        qe.LinkEntities = new InternalLinkEntity[] { le };


            // Requests every column of the list entity.
            qe.ColumnSet = new InternalAllColumns();

	        qe.Criteria = fa;


            // The query runner is given the wrapper, the reset handler and the "list" entity name;
            // it maps results to ADNDynList.
            GenericDynQueryMultiple<ADNDynList> qm = new GenericDynQueryMultiple<ADNDynList>(wrapper, fn, "list");
            retVal = qm.retrieveSortedList(qe);
        }
        catch (Exception e)
        {
            if (CRMDynTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[E]ADNDynCampaignActivity ReadAllList ex: {0}",
                    e), CRMDynTraceSwitch.Sw.Info);
            }
            // A bare throw keeps the original stack trace after the error has been traced.
            throw;
        }
        if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
        {
            string s = string.Format(CultureInfo.InvariantCulture,
                "[V]ADNDynCampaignActivity ReadAllList END Count: {0}",
                retVal.Count);
            Trace.WriteLine(s, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
        }
        return retVal;
    }

    /// <summary>
    /// Builds exactly the same query as ReadAllList and returns it as a DataTable, so a change to
    /// the filter or the link has to be made in both methods.
    /// </summary>
    public DataTable ReadAllListTb(ResetWrapperHandler fn, string entName)
    {
        if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
        {
            string s = string.Format(CultureInfo.InvariantCulture,
                "[V]ADNDynCampaignActivity ReadAllListTb BEG entName: {0}",
                entName);
            Trace.WriteLine(s, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
        }
        DataTable retVal = null;
        try
        {
            InternalQueryExpression qe = new InternalQueryExpression();
            qe.EntityName = "list";

            InternalFilterExpression fa = new InternalFilterExpression();
            List<InternalConditionExpression> ConditionList = new List<InternalConditionExpression>();

            // entity specific
            if (!string.IsNullOrEmpty(entName))
            {
                InternalConditionExpression entityCondition = new InternalConditionExpression();
                entityCondition.AttributeName = "createdfromcode";
                entityCondition.Operator = InternalConditionOperator.Equal;
                switch (entName)
                {
                    case "account":
                        entityCondition.Values = new object[] { 1 };
                        break;
                    case "contact":
                        entityCondition.Values = new object[] { 2 };
                        break;
                    default:
                        entityCondition.Values = new object[] { 4 };
                        break;

                }
                ConditionList.Add(entityCondition);
            }

            if (ConditionList.Count > 0)
            {
                fa.Conditions = ConditionList.ToArray();
            }

            InternalLinkEntity le = new InternalLinkEntity();
            le.LinkFromEntityName = "list"; ;
            le.LinkFromAttributeName = "listid";
            le.LinkToEntityName = "campaignactivityitem";
            le.LinkToAttributeName = "itemid";
            le.LinkCriteria = new InternalFilterExpression();
            le.LinkCriteria.FilterOperator = InternalLogicalOperator.And;

            InternalConditionExpression cond0 = new InternalConditionExpression();
            cond0.AttributeName = "itemobjecttypecode";
            cond0.Operator = InternalConditionOperator.Equal;
            cond0.Values = new string[] { "list" };

            InternalConditionExpression cond1 = new InternalConditionExpression();
            cond1.AttributeName = "campaignactivityid";
            cond1.Operator = InternalConditionOperator.Equal;
            cond1.Values = new string[] { activityid.ToString() };
            le.LinkCriteria.Conditions = new InternalConditionExpression[] {
                cond0,
                cond1
                };

            qe.LinkEntities = new InternalLinkEntity[] { le };


            qe.ColumnSet = new InternalAllColumns();

            qe.Criteria = fa;


            GenericDynQueryMultiple<ADNDynList> qm = new GenericDynQueryMultiple<ADNDynList>(wrapper, fn, "list");
            // Only the retrieval call differs from ReadAllList.
            retVal = qm.retrieveDatatable(qe);
        }
        catch (Exception e)
        {
            if (CRMDynTraceSwitch.Sw.TraceError)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[E]ADNDynCampaignActivity ReadAllListTb ex: {0}",
                    e), CRMDynTraceSwitch.Sw.Info);
            }
            throw;
        }
        if (DynCampaignTrace.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
        {
            string s = string.Format(CultureInfo.InvariantCulture,
                "[V]ADNDynCampaignActivity ReadAllListTb END Count: {0}",
                retVal != null ? retVal.Rows.Count : 0);
            Trace.WriteLine(s, DynCampaignTrace.Sw.TraceVerbose ? DynCampaignTrace.Sw.Info : CRMDynTraceSwitch.Sw.Info);
        }
        return retVal;
    }

}

}
