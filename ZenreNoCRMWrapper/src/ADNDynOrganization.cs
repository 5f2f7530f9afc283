/*
 * Exposes the CRM "organization" entity as a typed DynEntity subclass in which nearly every
 * property reads and writes one named attribute through a matching pair of base-class accessors,
 * such as key, lookup, boolean, string, number, picklist, date-time and unique-identifier helpers.
 * A nested factory, created by the static constructor, passes the entity name to its DFactor base
 * and builds instances for four paths: empty, from retrieved entity data, from a primary field
 * value, or from a Guid. Constructors come in two parallel sets, one taking a CRMWrapperBase and
 * one a ResetWrapperHandler, and each passes "organization" to the base. The key and primary-field
 * overrides tie the base class's generic id and display-name operations to organizationid and
 * name.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
/// <summary>
/// Typed wrapper for the organization entity; its state lives in the DynEntity base, reached only
/// through the typed accessor calls below, so this class adds no fields of its own.
/// </summary>
public class ADNDynOrganization : DynEntity
{
    /// <summary>
    /// The language runs this static constructor once, before the first instance is created or a
    /// static member is used. The Ftor instance is not stored here, so any effect of creating it
    /// comes from the DFactor base constructor, which receives "organization".
    /// </summary>
    static ADNDynOrganization() {new Ftor(); }
    /// <summary>
    /// Factory that gives base-class code a way to create ADNDynOrganization objects without naming
    /// the type. It answers with the CLR type and the entity name, and offers one Build overload
    /// for each public construction path.
    /// </summary>
    protected class Ftor : DynEntity.DFactor
    {
    	/// <summary>
    	/// The string handed to DFactor must match DynTypename and the entity name the constructors
    	/// pass to DynEntity; if they differ, code that looks up by one name would reach a factory
    	/// reporting another.
    	/// </summary>
    	public Ftor() : base("organization") {}
	/// <summary>
	/// Reports the concrete CLR type this factory produces, so callers can relate the
	/// "organization" entity name to this class.
	/// </summary>
	public override Type DynType { get { return typeof(ADNDynOrganization); } }
	public override String DynTypename { get { return "organization"; } }
    	/// <summary>
    	/// Parameterless build: returns an instance with no wrapper and no entity data, via the
    	/// protected-free default constructor.
    	/// </summary>
    	public override DynEntity Build() { return new ADNDynOrganization(); }
	/// <summary>
	/// Builds from entity data already fetched, with the supplied property descriptors; the column
	/// set is passed as null because this overload has no column set to forward.
	/// </summary>
	public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{ return new ADNDynOrganization(w, dEntity, wproperties, null); }
	/// <summary>
	/// Builds a new, not yet saved organization whose name is preset from the string, subject to
	/// the empty-string check in that constructor.
	/// </summary>
	public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue) { return new ADNDynOrganization(w, PrimaryFieldValue); }
	/// <summary>
	/// Builds an instance bound to an existing record through its Guid; the base constructor
	/// receives the id directly.
	/// </summary>
	public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue) { return new ADNDynOrganization(w, PrimaryKeyValue); }
	
   }

    /// <summary>
    /// Organization records are treated as having no owner attribute, so base-class code that
    /// checks this flag should skip any owner handling for this entity.
    /// </summary>
    public override bool HasOwnerProperty { get { return false; } }

    /// <summary>
    /// Creates a bare instance with no wrapper and no entity name passed; the factory's
    /// parameterless Build relies on it.
    /// </summary>
    public ADNDynOrganization() : base() { }
    /// <summary>
    /// Starts a new record tied to the wrapper. The base is given only the entity name, so no id or
    /// entity data is set at this point.
    /// </summary>
    public ADNDynOrganization(CRMWrapperBase w, string PrimaryFieldValue) : base(w, "organization") 
    {
    	// Only a non-empty string is written to name, so passing string.Empty leaves the name
    	// attribute unset rather than storing an empty value. A null argument is not equal to
    	// string.Empty, so it still reaches the name setter.
    	if (PrimaryFieldValue != string.Empty)  name = PrimaryFieldValue;
    }
    /// <summary>
    /// Binds to an existing record by id; the Guid goes straight to the base constructor rather
    /// than through the organizationid setter.
    /// </summary>
    public ADNDynOrganization(CRMWrapperBase w, Guid CrmId) : base(w, "organization", CrmId) { }
    /// <summary>
    /// Convenience form of the next constructor: wraps retrieved entity data with both the property
    /// descriptors and the column set passed as null.
    /// </summary>
    public ADNDynOrganization(CRMWrapperBase w, InternalDynamicEntity e) : base(w, "organization", e, null, null) { }
    /// <summary>
    /// Full form used by the factory: forwards the entity data, its property descriptors and the
    /// column set unchanged to the base.
    /// </summary>
    public ADNDynOrganization(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "organization", e, prop, s) { }
    /// <summary>
    /// Same as the CRMWrapperBase form, but the base receives a ResetWrapperHandler instead of a
    /// wrapper object; the name rule below matches the other set.
    /// </summary>
    public ADNDynOrganization(ResetWrapperHandler fn, string PrimaryFieldValue) : base(fn, "organization") 
    {
    	// Same rule as the CRMWrapperBase variant: string.Empty skips the assignment, any other
    	// value, including null, is stored as name.
    	if (PrimaryFieldValue != string.Empty)  name = PrimaryFieldValue;
    }
    /// <summary>
    /// The remaining ResetWrapperHandler constructors mirror the CRMWrapperBase ones one for one,
    /// differing only in what they pass as the first base argument.
    /// </summary>
    public ADNDynOrganization(ResetWrapperHandler fn, Guid CrmId) : base(fn, "organization", CrmId) { }
    public ADNDynOrganization(ResetWrapperHandler fn, InternalDynamicEntity e) : base(fn, "organization", e, null, null) { }
    public ADNDynOrganization(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "organization", e, prop, s) { }



    /// <summary>
    /// Record id, stored through the key accessors rather than as a unique identifier, which is
    /// what lets SetCrmIdProperty and PrimaryKeyGuidValue treat it as the primary key.
    /// </summary>
    [CrmDyn("organization")]
    public Guid organizationid
    {
        get { return KeyPropertyValue("organizationid"); }
        set { AddKeyProperty("organizationid", value); }
    }
    /// <summary>
    /// Called by base-class code to record a CRM id on this object; it writes organizationid only
    /// when the value would actually change.
    /// </summary>
    protected override void SetCrmIdProperty(Guid crmId) 
    {
        // Worked case: with "organizationid" already holding G, a call with G does nothing, while
        // a call with H runs the setter and re-adds the key. With no key stored yet, the setter
        // always runs, so KeyPropertyValue is never read for a missing key here.
        if (!dicProperty.ContainsKey("organizationid") || KeyPropertyValue("organizationid") != crmId) organizationid = crmId;
    }
    /// <summary>
    /// Generic primary-key access for base-class code; reads and writes go straight through
    /// organizationid, so both names always show the same value.
    /// </summary>
    public override Guid PrimaryKeyGuidValue
    {
        get {return organizationid;}
        set {organizationid = value;}
    }
    /// <summary>
    /// The display field for this entity is the "name" attribute, matching PrimaryFieldStringValue
    /// below.
    /// </summary>
    public override string PrimaryFieldName
    {
        get { return "name"; }
        // Assignments are ignored, so the primary field name stays "name" whatever a caller sets.
        set {}
    }
    /// <summary>
    /// Generic display-value access; it reads and writes the same stored "name" attribute as the
    /// name property.
    /// </summary>
    public override string PrimaryFieldStringValue
    {
        get { return name; }
        set { name = value; }
    }
    /// <summary>
    /// Lookup reference: the getter returns only the referenced record's Guid, while the setter
    /// also records the target entity "template" alongside the id.
    /// </summary>
    [CrmDyn("organization")]
    public Guid acknowledgementtemplateid
    {
        get { return LookupPropertyValue("acknowledgementtemplateid"); }
        set { AddLookupProperty("acknowledgementtemplateid", "template", value); }
    }
    /// <summary>
    /// Read-only display text of the lookup, taken from the same "acknowledgementtemplateid"
    /// attribute; it carries no CrmDyn attribute and has no setter, so it cannot be assigned.
    /// </summary>
    public string acknowledgementtemplatename
    {
        get { return LookupPropertyName("acknowledgementtemplateid"); }
    }
    /// <summary>
    /// Boolean attributes use the BooleanPropertyValue/AddBooleanProperty pair; each flag below
    /// follows this shape with only the attribute name changing.
    /// </summary>
    [CrmDyn("organization")]
    public Boolean allowaddressbooksyncs
    {
        get { return BooleanPropertyValue("allowaddressbooksyncs"); }
        set { AddBooleanProperty("allowaddressbooksyncs", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowautoresponsecreation
    {
        get { return BooleanPropertyValue("allowautoresponsecreation"); }
        set { AddBooleanProperty("allowautoresponsecreation", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowautounsubscribe
    {
        get { return BooleanPropertyValue("allowautounsubscribe"); }
        set { AddBooleanProperty("allowautounsubscribe", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowautounsubscribeacknowledgement
    {
        get { return BooleanPropertyValue("allowautounsubscribeacknowledgement"); }
        set { AddBooleanProperty("allowautounsubscribeacknowledgement", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowmarketingemailexecution
    {
        get { return BooleanPropertyValue("allowmarketingemailexecution"); }
        set { AddBooleanProperty("allowmarketingemailexecution", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowofflinescheduledsyncs
    {
        get { return BooleanPropertyValue("allowofflinescheduledsyncs"); }
        set { AddBooleanProperty("allowofflinescheduledsyncs", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowoutlookscheduledsyncs
    {
        get { return BooleanPropertyValue("allowoutlookscheduledsyncs"); }
        set { AddBooleanProperty("allowoutlookscheduledsyncs", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowunresolvedpartiesonemailsend
    {
        get { return BooleanPropertyValue("allowunresolvedpartiesonemailsend"); }
        set { AddBooleanProperty("allowunresolvedpartiesonemailsend", value); }
    }
    [CrmDyn("organization")]
    public Boolean allowwebexcelexport
    {
        get { return BooleanPropertyValue("allowwebexcelexport"); }
        set { AddBooleanProperty("allowwebexcelexport", value); }
    }
    /// <summary>
    /// String attributes use the StringPropertyValue/AddStringProperty pair; the property name and
    /// the attribute key are the same literal text.
    /// </summary>
    [CrmDyn("organization")]
    public String amdesignator
    {
        get { return StringPropertyValue("amdesignator"); }
        set { AddStringProperty("amdesignator", value); }
    }
    /// <summary>
    /// Lookup whose setter stores "transactioncurrency" as the target entity together with the
    /// Guid.
    /// </summary>
    [CrmDyn("organization")]
    public Guid basecurrencyid
    {
        get { return LookupPropertyValue("basecurrencyid"); }
        set { AddLookupProperty("basecurrencyid", "transactioncurrency", value); }
    }
    /// <summary>
    /// Read-only name of the base currency lookup; unlike acknowledgementtemplatename it carries
    /// the CrmDyn attribute, and it reads the "basecurrencyid" attribute rather than a separate
    /// one.
    /// </summary>
    [CrmDyn("organization")]
    public String basecurrencyName
    {
        get { return LookupPropertyName("basecurrencyid"); }
    }
    [CrmDyn("organization")]
    public String blockedattachments
    {
        get { return StringPropertyValue("blockedattachments"); }
        set { AddStringProperty("blockedattachments", value); }
    }
    [CrmDyn("organization")]
    public String bulkoperationprefix
    {
        get { return StringPropertyValue("bulkoperationprefix"); }
        set { AddStringProperty("bulkoperationprefix", value); }
    }
    /// <summary>
    /// Plain unique identifier, not a lookup: the setter stores only the Guid, with no target
    /// entity name, and there is no matching display-name property.
    /// </summary>
    [CrmDyn("organization")]
    public Guid businessclosurecalendarid
    {
        get { return UniqueIdentifierPropertyValue("businessclosurecalendarid"); }
        set { AddUniqueIdentifierProperty("businessclosurecalendarid", value); }
    }
    /// <summary>
    /// Whole-number attributes use the NumberPropertyValue/AddNumberProperty pair and are exposed
    /// as Int32.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 calendartype
    {
        get { return NumberPropertyValue("calendartype"); }
        set { AddNumberProperty("calendartype", value); }
    }
    [CrmDyn("organization")]
    public String campaignprefix
    {
        get { return StringPropertyValue("campaignprefix"); }
        set { AddStringProperty("campaignprefix", value); }
    }
    [CrmDyn("organization")]
    public String caseprefix
    {
        get { return StringPropertyValue("caseprefix"); }
        set { AddStringProperty("caseprefix", value); }
    }
    [CrmDyn("organization")]
    public String contractprefix
    {
        get { return StringPropertyValue("contractprefix"); }
        set { AddStringProperty("contractprefix", value); }
    }
    [CrmDyn("organization")]
    public Int32 currencydecimalprecision
    {
        get { return NumberPropertyValue("currencydecimalprecision"); }
        set { AddNumberProperty("currencydecimalprecision", value); }
    }
    /// <summary>
    /// Option-set attribute: exposed as its integer value through the picklist accessors, not the
    /// number accessors. This one has no Label companion property.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 currencydisplayoption
    {
        get { return PicklistPropertyIntValue("currencydisplayoption"); }
        set { AddPicklistProperty("currencydisplayoption", value); }
    }
    /// <summary>
    /// Picklist with a companion: the integer is read and written here, while
    /// currencyformatcodeLabel reads the display text of the same attribute.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 currencyformatcode
    {
        get { return PicklistPropertyIntValue("currencyformatcode"); }
        set { AddPicklistProperty("currencyformatcode", value); }
    }
    /// <summary>
    /// Read-only text of the currencyformatcode option, read from the same "currencyformatcode"
    /// attribute; it changes only when the integer value changes.
    /// </summary>
    [CrmDyn("organization")]
    public String currencyformatcodeLabel
    {
        get { return PicklistPropertyLabelValue("currencyformatcode"); }
    }
    [CrmDyn("organization")]
    public String currencysymbol
    {
        get { return StringPropertyValue("currencysymbol"); }
        set { AddStringProperty("currencysymbol", value); }
    }
    /// <summary>
    /// Each current... number is stored exactly as assigned; nothing in this class increments or
    /// checks these values.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 currentbulkoperationnumber
    {
        get { return NumberPropertyValue("currentbulkoperationnumber"); }
        set { AddNumberProperty("currentbulkoperationnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentcampaignnumber
    {
        get { return NumberPropertyValue("currentcampaignnumber"); }
        set { AddNumberProperty("currentcampaignnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentcasenumber
    {
        get { return NumberPropertyValue("currentcasenumber"); }
        set { AddNumberProperty("currentcasenumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentcontractnumber
    {
        get { return NumberPropertyValue("currentcontractnumber"); }
        set { AddNumberProperty("currentcontractnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentimportsequencenumber
    {
        get { return NumberPropertyValue("currentimportsequencenumber"); }
        set { AddNumberProperty("currentimportsequencenumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentinvoicenumber
    {
        get { return NumberPropertyValue("currentinvoicenumber"); }
        set { AddNumberProperty("currentinvoicenumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentkbnumber
    {
        get { return NumberPropertyValue("currentkbnumber"); }
        set { AddNumberProperty("currentkbnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentordernumber
    {
        get { return NumberPropertyValue("currentordernumber"); }
        set { AddNumberProperty("currentordernumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentparsedtablenumber
    {
        get { return NumberPropertyValue("currentparsedtablenumber"); }
        set { AddNumberProperty("currentparsedtablenumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 currentquotenumber
    {
        get { return NumberPropertyValue("currentquotenumber"); }
        set { AddNumberProperty("currentquotenumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 dateformatcode
    {
        get { return PicklistPropertyIntValue("dateformatcode"); }
        set { AddPicklistProperty("dateformatcode", value); }
    }
    [CrmDyn("organization")]
    public String dateformatcodeLabel
    {
        get { return PicklistPropertyLabelValue("dateformatcode"); }
    }
    [CrmDyn("organization")]
    public String dateformatstring
    {
        get { return StringPropertyValue("dateformatstring"); }
        set { AddStringProperty("dateformatstring", value); }
    }
    [CrmDyn("organization")]
    public String dateseparator
    {
        get { return StringPropertyValue("dateseparator"); }
        set { AddStringProperty("dateseparator", value); }
    }
    [CrmDyn("organization")]
    public String decimalsymbol
    {
        get { return StringPropertyValue("decimalsymbol"); }
        set { AddStringProperty("decimalsymbol", value); }
    }
    [CrmDyn("organization")]
    public String disabledreason
    {
        get { return StringPropertyValue("disabledreason"); }
        set { AddStringProperty("disabledreason", value); }
    }
    [CrmDyn("organization")]
    public Int32 emailsendpollingperiod
    {
        get { return NumberPropertyValue("emailsendpollingperiod"); }
        set { AddNumberProperty("emailsendpollingperiod", value); }
    }
    [CrmDyn("organization")]
    public Boolean enablepricingoncreate
    {
        get { return BooleanPropertyValue("enablepricingoncreate"); }
        set { AddBooleanProperty("enablepricingoncreate", value); }
    }
    [CrmDyn("organization")]
    public String featureset
    {
        get { return StringPropertyValue("featureset"); }
        set { AddStringProperty("featureset", value); }
    }
    /// <summary>
    /// The date attribute is exposed as a String: the getter returns what DateTimePropertyValue
    /// gives, and the setter passes the string unchanged to AddDateTimeProperty.
    /// </summary>
    [CrmDyn("organization")]
    public String fiscalcalendarstart
    {
        get { return DateTimePropertyValue("fiscalcalendarstart"); }
        set { AddDateTimeProperty("fiscalcalendarstart", value); }
    }
    [CrmDyn("organization")]
    public String fiscalperiodformat
    {
        get { return StringPropertyValue("fiscalperiodformat"); }
        set { AddStringProperty("fiscalperiodformat", value); }
    }
    [CrmDyn("organization")]
    public Int32 fiscalperiodtype
    {
        get { return NumberPropertyValue("fiscalperiodtype"); }
        set { AddNumberProperty("fiscalperiodtype", value); }
    }
    [CrmDyn("organization")]
    public Boolean fiscalsettingsupdated
    {
        get { return BooleanPropertyValue("fiscalsettingsupdated"); }
        set { AddBooleanProperty("fiscalsettingsupdated", value); }
    }
    [CrmDyn("organization")]
    public Int32 fiscalyeardisplaycode
    {
        get { return NumberPropertyValue("fiscalyeardisplaycode"); }
        set { AddNumberProperty("fiscalyeardisplaycode", value); }
    }
    [CrmDyn("organization")]
    public String fiscalyearformat
    {
        get { return StringPropertyValue("fiscalyearformat"); }
        set { AddStringProperty("fiscalyearformat", value); }
    }
    [CrmDyn("organization")]
    public String fiscalyearperiodconnect
    {
        get { return StringPropertyValue("fiscalyearperiodconnect"); }
        set { AddStringProperty("fiscalyearperiodconnect", value); }
    }
    [CrmDyn("organization")]
    public Int32 fullnameconventioncode
    {
        get { return PicklistPropertyIntValue("fullnameconventioncode"); }
        set { AddPicklistProperty("fullnameconventioncode", value); }
    }
    [CrmDyn("organization")]
    public String fullnameconventioncodeLabel
    {
        get { return PicklistPropertyLabelValue("fullnameconventioncode"); }
    }
    [CrmDyn("organization")]
    public Boolean grantaccesstonetworkservice
    {
        get { return BooleanPropertyValue("grantaccesstonetworkservice"); }
        set { AddBooleanProperty("grantaccesstonetworkservice", value); }
    }
    [CrmDyn("organization")]
    public Boolean ignoreinternalemail
    {
        get { return BooleanPropertyValue("ignoreinternalemail"); }
        set { AddBooleanProperty("ignoreinternalemail", value); }
    }
    [CrmDyn("organization")]
    public Guid integrationuserid
    {
        get { return UniqueIdentifierPropertyValue("integrationuserid"); }
        set { AddUniqueIdentifierProperty("integrationuserid", value); }
    }
    [CrmDyn("organization")]
    public String invoiceprefix
    {
        get { return StringPropertyValue("invoiceprefix"); }
        set { AddStringProperty("invoiceprefix", value); }
    }
    [CrmDyn("organization")]
    public Boolean isappmode
    {
        get { return BooleanPropertyValue("isappmode"); }
        set { AddBooleanProperty("isappmode", value); }
    }
    [CrmDyn("organization")]
    public Boolean isdisabled
    {
        get { return BooleanPropertyValue("isdisabled"); }
        set { AddBooleanProperty("isdisabled", value); }
    }
    [CrmDyn("organization")]
    public Boolean isduplicatedetectionenabled
    {
        get { return BooleanPropertyValue("isduplicatedetectionenabled"); }
        set { AddBooleanProperty("isduplicatedetectionenabled", value); }
    }
    [CrmDyn("organization")]
    public Boolean isduplicatedetectionenabledforimport
    {
        get { return BooleanPropertyValue("isduplicatedetectionenabledforimport"); }
        set { AddBooleanProperty("isduplicatedetectionenabledforimport", value); }
    }
    [CrmDyn("organization")]
    public Boolean isduplicatedetectionenabledforofflinesync
    {
        get { return BooleanPropertyValue("isduplicatedetectionenabledforofflinesync"); }
        set { AddBooleanProperty("isduplicatedetectionenabledforofflinesync", value); }
    }
    [CrmDyn("organization")]
    public Boolean isduplicatedetectionenabledforonlinecreateupdate
    {
        get { return BooleanPropertyValue("isduplicatedetectionenabledforonlinecreateupdate"); }
        set { AddBooleanProperty("isduplicatedetectionenabledforonlinecreateupdate", value); }
    }
    [CrmDyn("organization")]
    public Boolean isfiscalperiodmonthbased
    {
        get { return BooleanPropertyValue("isfiscalperiodmonthbased"); }
        set { AddBooleanProperty("isfiscalperiodmonthbased", value); }
    }
    [CrmDyn("organization")]
    public Boolean ispresenceenabled
    {
        get { return BooleanPropertyValue("ispresenceenabled"); }
        set { AddBooleanProperty("ispresenceenabled", value); }
    }
    [CrmDyn("organization")]
    public Boolean isregistered
    {
        get { return BooleanPropertyValue("isregistered"); }
        set { AddBooleanProperty("isregistered", value); }
    }
    [CrmDyn("organization")]
    public Boolean issopintegrationenabled
    {
        get { return BooleanPropertyValue("issopintegrationenabled"); }
        set { AddBooleanProperty("issopintegrationenabled", value); }
    }
    /// <summary>
    /// Option-set attribute read and written as an Int32 through the picklist accessors; there is
    /// no Label companion for it here.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 isvintegrationcode
    {
        get { return PicklistPropertyIntValue("isvintegrationcode"); }
        set { AddPicklistProperty("isvintegrationcode", value); }
    }
    [CrmDyn("organization")]
    public String kbprefix
    {
        get { return StringPropertyValue("kbprefix"); }
        set { AddStringProperty("kbprefix", value); }
    }
    /// <summary>
    /// The language code is a plain number attribute, and languagecodename below is a separate
    /// string attribute, not text derived from this value.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 languagecode
    {
        get { return NumberPropertyValue("languagecode"); }
        set { AddNumberProperty("languagecode", value); }
    }
    /// <summary>
    /// Stored and written independently of languagecode, so setting one does not update the other.
    /// </summary>
    [CrmDyn("organization")]
    public String languagecodename
    {
        get { return StringPropertyValue("languagecodename"); }
        set { AddStringProperty("languagecodename", value); }
    }
    [CrmDyn("organization")]
    public Int32 localeid
    {
        get { return NumberPropertyValue("localeid"); }
        set { AddNumberProperty("localeid", value); }
    }
    [CrmDyn("organization")]
    public Int32 longdateformatcode
    {
        get { return NumberPropertyValue("longdateformatcode"); }
        set { AddNumberProperty("longdateformatcode", value); }
    }
    [CrmDyn("organization")]
    public Int32 maxappointmentdurationdays
    {
        get { return NumberPropertyValue("maxappointmentdurationdays"); }
        set { AddNumberProperty("maxappointmentdurationdays", value); }
    }
    [CrmDyn("organization")]
    public Int32 maximumtrackingnumber
    {
        get { return NumberPropertyValue("maximumtrackingnumber"); }
        set { AddNumberProperty("maximumtrackingnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 maxrecordsforexporttoexcel
    {
        get { return NumberPropertyValue("maxrecordsforexporttoexcel"); }
        set { AddNumberProperty("maxrecordsforexporttoexcel", value); }
    }
    [CrmDyn("organization")]
    public Int32 maxuploadfilesize
    {
        get { return NumberPropertyValue("maxuploadfilesize"); }
        set { AddNumberProperty("maxuploadfilesize", value); }
    }
    [CrmDyn("organization")]
    public Int32 minaddressbooksyncinterval
    {
        get { return NumberPropertyValue("minaddressbooksyncinterval"); }
        set { AddNumberProperty("minaddressbooksyncinterval", value); }
    }
    [CrmDyn("organization")]
    public Int32 minofflinesyncinterval
    {
        get { return NumberPropertyValue("minofflinesyncinterval"); }
        set { AddNumberProperty("minofflinesyncinterval", value); }
    }
    [CrmDyn("organization")]
    public Int32 minoutlooksyncinterval
    {
        get { return NumberPropertyValue("minoutlooksyncinterval"); }
        set { AddNumberProperty("minoutlooksyncinterval", value); }
    }
    /// <summary>
    /// Overrides the base name property; the primary-field constructors and PrimaryFieldStringValue
    /// all reach the "name" attribute through this setter.
    /// </summary>
    [CrmDyn("organization")]
    public override String name
    {
        get { return StringPropertyValue("name"); }
        set { AddStringProperty("name", value); }
    }
    /// <summary>
    /// Stored through the number accessors, while negativeformatcode below uses the picklist
    /// accessors and has a Label companion.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 negativecurrencyformatcode
    {
        get { return NumberPropertyValue("negativecurrencyformatcode"); }
        set { AddNumberProperty("negativecurrencyformatcode", value); }
    }
    /// <summary>
    /// Picklist read and written as its integer value; negativeformatcodeLabel reads the display
    /// text from the same attribute.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 negativeformatcode
    {
        get { return PicklistPropertyIntValue("negativeformatcode"); }
        set { AddPicklistProperty("negativeformatcode", value); }
    }
    [CrmDyn("organization")]
    public String negativeformatcodeLabel
    {
        get { return PicklistPropertyLabelValue("negativeformatcode"); }
    }
    [CrmDyn("organization")]
    public Int32 nexttrackingnumber
    {
        get { return NumberPropertyValue("nexttrackingnumber"); }
        set { AddNumberProperty("nexttrackingnumber", value); }
    }
    [CrmDyn("organization")]
    public String numberformat
    {
        get { return StringPropertyValue("numberformat"); }
        set { AddStringProperty("numberformat", value); }
    }
    [CrmDyn("organization")]
    public String numbergroupformat
    {
        get { return StringPropertyValue("numbergroupformat"); }
        set { AddStringProperty("numbergroupformat", value); }
    }
    [CrmDyn("organization")]
    public String numberseparator
    {
        get { return StringPropertyValue("numberseparator"); }
        set { AddStringProperty("numberseparator", value); }
    }
    [CrmDyn("organization")]
    public String orderprefix
    {
        get { return StringPropertyValue("orderprefix"); }
        set { AddStringProperty("orderprefix", value); }
    }
    [CrmDyn("organization")]
    public String parsedtablecolumnprefix
    {
        get { return StringPropertyValue("parsedtablecolumnprefix"); }
        set { AddStringProperty("parsedtablecolumnprefix", value); }
    }
    [CrmDyn("organization")]
    public String parsedtableprefix
    {
        get { return StringPropertyValue("parsedtableprefix"); }
        set { AddStringProperty("parsedtableprefix", value); }
    }
    [CrmDyn("organization")]
    public String picture
    {
        get { return StringPropertyValue("picture"); }
        set { AddStringProperty("picture", value); }
    }
    [CrmDyn("organization")]
    public String pmdesignator
    {
        get { return StringPropertyValue("pmdesignator"); }
        set { AddStringProperty("pmdesignator", value); }
    }
    [CrmDyn("organization")]
    public Int32 pricingdecimalprecision
    {
        get { return NumberPropertyValue("pricingdecimalprecision"); }
        set { AddNumberProperty("pricingdecimalprecision", value); }
    }
    [CrmDyn("organization")]
    public Guid privilegeusergroupid
    {
        get { return UniqueIdentifierPropertyValue("privilegeusergroupid"); }
        set { AddUniqueIdentifierProperty("privilegeusergroupid", value); }
    }
    [CrmDyn("organization")]
    public Guid privreportinggroupid
    {
        get { return UniqueIdentifierPropertyValue("privreportinggroupid"); }
        set { AddUniqueIdentifierProperty("privreportinggroupid", value); }
    }
    /// <summary>
    /// A separate string attribute, not read through LookupPropertyName, so it is not derived from
    /// privreportinggroupid and can differ from it.
    /// </summary>
    [CrmDyn("organization")]
    public String privreportinggroupname
    {
        get { return StringPropertyValue("privreportinggroupname"); }
        set { AddStringProperty("privreportinggroupname", value); }
    }
    [CrmDyn("organization")]
    public String quoteprefix
    {
        get { return StringPropertyValue("quoteprefix"); }
        set { AddStringProperty("quoteprefix", value); }
    }
    [CrmDyn("organization")]
    public String referencesitemapxml
    {
        get { return StringPropertyValue("referencesitemapxml"); }
        set { AddStringProperty("referencesitemapxml", value); }
    }
    [CrmDyn("organization")]
    public String registrationxml
    {
        get { return StringPropertyValue("registrationxml"); }
        set { AddStringProperty("registrationxml", value); }
    }
    [CrmDyn("organization")]
    public Boolean rendersecureiframeforemail
    {
        get { return BooleanPropertyValue("rendersecureiframeforemail"); }
        set { AddBooleanProperty("rendersecureiframeforemail", value); }
    }
    /// <summary>
    /// Unique identifier with no target entity and no name property; compare the lookups above,
    /// whose setters add the entity name.
    /// </summary>
    [CrmDyn("organization")]
    public Guid reportinggroupid
    {
        get { return UniqueIdentifierPropertyValue("reportinggroupid"); }
        set { AddUniqueIdentifierProperty("reportinggroupid", value); }
    }
    [CrmDyn("organization")]
    public String schemanameprefix
    {
        get { return StringPropertyValue("schemanameprefix"); }
        set { AddStringProperty("schemanameprefix", value); }
    }
    [CrmDyn("organization")]
    public Boolean sharetopreviousowneronassign
    {
        get { return BooleanPropertyValue("sharetopreviousowneronassign"); }
        set { AddBooleanProperty("sharetopreviousowneronassign", value); }
    }
    [CrmDyn("organization")]
    public Boolean showweeknumber
    {
        get { return BooleanPropertyValue("showweeknumber"); }
        set { AddBooleanProperty("showweeknumber", value); }
    }
    [CrmDyn("organization")]
    public String sitemapxml
    {
        get { return StringPropertyValue("sitemapxml"); }
        set { AddStringProperty("sitemapxml", value); }
    }
    /// <summary>
    /// Plain number attribute read and written as Int32 through the number accessors.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 sortid
    {
        get { return NumberPropertyValue("sortid"); }
        set { AddNumberProperty("sortid", value); }
    }
    [CrmDyn("organization")]
    public Guid sqlaccessgroupid
    {
        get { return UniqueIdentifierPropertyValue("sqlaccessgroupid"); }
        set { AddUniqueIdentifierProperty("sqlaccessgroupid", value); }
    }
    /// <summary>
    /// Like privreportinggroupname, this is its own string attribute; assigning sqlaccessgroupid
    /// does not change it.
    /// </summary>
    [CrmDyn("organization")]
    public String sqlaccessgroupname
    {
        get { return StringPropertyValue("sqlaccessgroupname"); }
        set { AddStringProperty("sqlaccessgroupname", value); }
    }
    [CrmDyn("organization")]
    public Boolean sqmenabled
    {
        get { return BooleanPropertyValue("sqmenabled"); }
        set { AddBooleanProperty("sqmenabled", value); }
    }
    [CrmDyn("organization")]
    public Guid supportuserid
    {
        get { return UniqueIdentifierPropertyValue("supportuserid"); }
        set { AddUniqueIdentifierProperty("supportuserid", value); }
    }
    [CrmDyn("organization")]
    public Guid systemuserid
    {
        get { return UniqueIdentifierPropertyValue("systemuserid"); }
        set { AddUniqueIdentifierProperty("systemuserid", value); }
    }
    [CrmDyn("organization")]
    public Int32 tagmaxaggressivecycles
    {
        get { return NumberPropertyValue("tagmaxaggressivecycles"); }
        set { AddNumberProperty("tagmaxaggressivecycles", value); }
    }
    [CrmDyn("organization")]
    public Int32 tagpollingperiod
    {
        get { return NumberPropertyValue("tagpollingperiod"); }
        set { AddNumberProperty("tagpollingperiod", value); }
    }
    /// <summary>
    /// Picklist stored as its integer value; timeformatcodeLabel below gives the matching display
    /// text.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 timeformatcode
    {
        get { return PicklistPropertyIntValue("timeformatcode"); }
        set { AddPicklistProperty("timeformatcode", value); }
    }
    /// <summary>
    /// Read-only; its text follows whatever integer timeformatcode holds.
    /// </summary>
    [CrmDyn("organization")]
    public String timeformatcodeLabel
    {
        get { return PicklistPropertyLabelValue("timeformatcode"); }
    }
    [CrmDyn("organization")]
    public String timeformatstring
    {
        get { return StringPropertyValue("timeformatstring"); }
        set { AddStringProperty("timeformatstring", value); }
    }
    [CrmDyn("organization")]
    public String timeseparator
    {
        get { return StringPropertyValue("timeseparator"); }
        set { AddStringProperty("timeseparator", value); }
    }
    /// <summary>
    /// Number attribute; the value is kept as given, and no range is checked here.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 timezoneruleversionnumber
    {
        get { return NumberPropertyValue("timezoneruleversionnumber"); }
        set { AddNumberProperty("timezoneruleversionnumber", value); }
    }
    [CrmDyn("organization")]
    public Int32 tokenexpiry
    {
        get { return NumberPropertyValue("tokenexpiry"); }
        set { AddNumberProperty("tokenexpiry", value); }
    }
    [CrmDyn("organization")]
    public String tokenkey
    {
        get { return StringPropertyValue("tokenkey"); }
        set { AddStringProperty("tokenkey", value); }
    }
    [CrmDyn("organization")]
    public String trackingprefix
    {
        get { return StringPropertyValue("trackingprefix"); }
        set { AddStringProperty("trackingprefix", value); }
    }
    [CrmDyn("organization")]
    public Int32 trackingtokenidbase
    {
        get { return NumberPropertyValue("trackingtokenidbase"); }
        set { AddNumberProperty("trackingtokenidbase", value); }
    }
    [CrmDyn("organization")]
    public Int32 trackingtokeniddigits
    {
        get { return NumberPropertyValue("trackingtokeniddigits"); }
        set { AddNumberProperty("trackingtokeniddigits", value); }
    }
    [CrmDyn("organization")]
    public Int32 uniquespecifierlength
    {
        get { return NumberPropertyValue("uniquespecifierlength"); }
        set { AddNumberProperty("uniquespecifierlength", value); }
    }
    [CrmDyn("organization")]
    public Guid usergroupid
    {
        get { return UniqueIdentifierPropertyValue("usergroupid"); }
        set { AddUniqueIdentifierProperty("usergroupid", value); }
    }
    [CrmDyn("organization")]
    public String v3calloutconfighash
    {
        get { return StringPropertyValue("v3calloutconfighash"); }
        set { AddStringProperty("v3calloutconfighash", value); }
    }
    /// <summary>
    /// Picklist integer with a Label companion that reads the same "weekstartdaycode" attribute.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 weekstartdaycode
    {
        get { return PicklistPropertyIntValue("weekstartdaycode"); }
        set { AddPicklistProperty("weekstartdaycode", value); }
    }
    /// <summary>
    /// Read-only display text of the week start day option.
    /// </summary>
    [CrmDyn("organization")]
    public String weekstartdaycodeLabel
    {
        get { return PicklistPropertyLabelValue("weekstartdaycode"); }
    }
    /// <summary>
    /// Despite ending in "code", this attribute uses the number accessors rather than the picklist
    /// ones, so it has no Label companion.
    /// </summary>
    [CrmDyn("organization")]
    public Int32 yearstartweekcode
    {
        get { return NumberPropertyValue("yearstartweekcode"); }
        set { AddNumberProperty("yearstartweekcode", value); }
    }

}
}
