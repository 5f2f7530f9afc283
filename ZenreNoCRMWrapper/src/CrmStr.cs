/*
 * Gathers, as compile-time constants on one public class, the text names used to talk to a CRM
 * system: mostly lowercase entity and attribute names, custom names with the adn_ prefix,
 * mixed-case configuration keys, state labels paired with integer codes, and a few logon, markup
 * and internal row keys. Callers write CrmStr.contact or CrmStr.statecode instead of a literal, so
 * each spelling lives in one place. No member runs code, keeps state or depends on another member.
 * Every member is const, so its value is copied into each calling assembly at compile time, and
 * after a value changes every dependent assembly must be rebuilt to see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Class contains CRM Strings
    /// </summary>
    public class CrmStr
    {
        //CRM Version 3 with Application ID
        public const string CrmVersion3 = "CRM_3";
        //CRM Version 4 with Web services 
        public const string CrmVersion4 = "CRM_4";
        //CRM Cookies
        public const string CRMCookie = "CRMId";

        /// <summary>
        /// Holds only the bare prefix "adn". The custom names further down spell it out themselves
        /// and add an underscore: "adn" + "_" + "name" gives "adn_name", the value of adnname. None
        /// of those constants is built from AdnPrefix, so changing this value leaves every adn_
        /// name as it is.
        /// </summary>
        public const string AdnPrefix = "adn";
        /// <summary>
        /// name and adnname differ only by the leading "adn_", so a value stored under one key is
        /// never found under the other. For most members of this class the identifier is exactly
        /// the string it holds, so nameof(CrmStr.fullname) and CrmStr.fullname give the same text.
        /// The members where identifier and value differ are pointed out where they occur.
        /// </summary>
        public const string name = "name";
        public const string adnname = "adn_name";
        public const string fullname = "fullname";
        public const string domainname = "domainname";

        #region Entity User
        //Entity User
        public const string systemuser = "systemuser";
        

        /// <summary>
        /// userquery and userqueryid show a pairing used throughout the class: the second name is
        /// the first with "id" appended. savedquery and savedqueryid, activity and activityid, and
        /// queue and queueid follow the same rule. The link exists only in the text; nothing ties
        /// the two constants together, so renaming one leaves the other unchanged.
        /// </summary>
        public const string userquery = "userquery";
        public const string userqueryid = "userqueryid";

        //Entity SaveQuery 
        public const string columnsetxml = "columnsetxml";
        /// <summary>
        /// The group headings are only comments. No code ties a constant to an entity, and callers
        /// may use any name with any entity's records. Further down, the five latest names are
        /// plain names with "latest" in front: "latest" + "fetchxml" = "latestfetchxml". They are
        /// separate keys from columnsetxml, fetchxml, layoutxml, description and name.
        /// </summary>
        public const string fetchxml = "fetchxml";
        public const string layoutxml = "layoutxml";
        public const string querytype = "querytype";
        public const string returnedtypecode = "returnedtypecode";
        public const string savedquery = "savedquery";
        /// <summary>
        /// savedqueryidunique is savedqueryid with "unique" appended. It is a different string, so
        /// a lookup by one never matches the other. The same suffix turns up again in formidunique,
        /// pluginassemblyidunique and plugintypeidunique further down.
        /// </summary>
        public const string savedqueryid = "savedqueryid";
        public const string customizationlevel = "customizationlevel";
        public const string inproduction = "inproduction";
        public const string iscustomizable = "iscustomizable";
        public const string isdefault = "isdefault";
        public const string isprivate = "isprivate";
        /// <summary>
        /// The is-prefixed names here and throughout the class (isdefault, isprivate,
        /// iscustomizable, isuserdefined and many more) are plain strings like the rest. The class
        /// says nothing about the type or range of the value a record stores under them, so callers
        /// have to handle that themselves.
        /// </summary>
        public const string isquickfindquery = "isquickfindquery";
        public const string isuserdefined = "isuserdefined";
        public const string queryapi = "queryapi";
        public const string queryappusage = "queryappusage";
        public const string savedqueryidunique = "savedqueryidunique";
        public const string latestcolumnsetxml = "latestcolumnsetxml";
        public const string latestdescription = "latestdescription";
        public const string latestfetchxml = "latestfetchxml";
        public const string latestlayoutxml = "latestlayoutxml";
        public const string latestname = "latestname";

        //EntityBusinessUnitNewsArticle
        public const string businessunitnewsarticle = "businessunitnewsarticle";
        /// <summary>
        /// businessunitnewsarticleid follows the entity-name-plus-"id" rule. The article-prefixed
        /// names that follow, and activeuntil and showonhomepage, belong to the same grouping only
        /// by placement. newsarticle is a separate attribute name, even though the entity name ends
        /// with the same text.
        /// </summary>
        public const string businessunitnewsarticleid = "businessunitnewsarticleid";
        public const string articletitle = "articletitle";
        public const string newsarticle = "newsarticle";
        public const string articleurl = "articleurl";
        public const string articletypecode = "articletypecode";
        public const string activeuntil = "activeuntil";
        public const string showonhomepage = "showonhomepage";

        //Entity Account 
        public const string account = "account";
        /// <summary>
        /// The account names are spread over several headings: industrycode here, then
        /// parentaccountid, parentcustomerid and deletionstatecode further down. Search the whole
        /// class before adding a name. A second constant with an existing identifier is a compile
        /// error, but a new identifier with an existing value compiles silently and gives two names
        /// for one string.
        /// </summary>
        public const string industrycode = "industrycode";

        //Entity Activity
        public const string activity = "activity";
        public const string activityid = "activityid";

        //Entity ActivityPointer
        public const string activitypointer = "activitypointer";
        /// <summary>
        /// activitytypecode, typecode and objecttypecode differ only by their leading word, and
        /// each is its own attribute name. A caller reading a type code from a record must use the
        /// one that record actually carries; using a neighbour gives a missing key, not an error at
        /// compile time.
        /// </summary>
        public const string activitytypecode = "activitytypecode";

        //Entity ActivityMimeAttachment 
        public const string activitymimeattachment = "activitymimeattachment";
        /// <summary>
        /// body is also the start of bodybinary, bodytext and bodyurl in the report group. Those
        /// are distinct strings, so a prefix or StartsWith test on "body" would match all four,
        /// while an equality test matches only this member.
        /// </summary>
        public const string activitymimeattachmentid = "activitymimeattachmentid";
        public const string attachmentnumber = "attachmentnumber";
        public const string body = "body";

        //Entity ActivityParty
        public const string activityparty = "activityparty";
        /// <summary>
        /// donotemail, donotfax, donotphone and donotpostalmail share the "donot" prefix.
        /// donotsendonoptout, donotbulkemail and donotsendmm belong to the same family but sit
        /// under other headings. All seven are separate keys.
        /// </summary>
        public const string activitypartyid = "activitypartyid";
        public const string addressused = "addressused";
        public const string donotemail = "donotemail";
        public const string donotfax = "donotfax";
        public const string donotphone = "donotphone";
        public const string donotpostalmail = "donotpostalmail";
        public const string effort = "effort";
        public const string participationtypemask = "participationtypemask";
        public const string resourcespec = "resourcespec";
        public const string resourcespecid = "resourcespecid";
        /// <summary>
        /// scheduledstart and scheduledend pair with actualstart and actualend just below, and with
        /// proposedstart and proposedend in the campaign group. scheduleddurationminutes and
        /// actualdurationminutes follow the same scheduled/actual split. Each pair is two
        /// independent strings, so swapping start for end only changes which attribute is read.
        /// </summary>
        public const string scheduledend = "scheduledend";
        public const string scheduledstart = "scheduledstart";
        public const string partyid = "partyid";

        //Entity Email 
        public const string actualdurationminutes = "actualdurationminutes";
        public const string actualend = "actualend";
        public const string actualstart = "actualstart";
        /// <summary>
        /// bcc, cc and to are short address names; torecipients is a separate, longer name. The
        /// identifiers from and to are ordinary field names and are written CrmStr.from and
        /// CrmStr.to at the call site.
        /// </summary>
        public const string bcc = "bcc";
        public const string category = "category";
        public const string cc = "cc";
        public const string compressed = "compressed";
        public const string deliveryreceiptrequested = "deliveryreceiptrequested";
        public const string directioncode = "directioncode";
        public const string from = "from";
        public const string importsequencenumber = "importsequencenumber";
        public const string isbilled = "isbilled";
        public const string isworkflowcreated = "isworkflowcreated";
        public const string messageid = "messageid";
        public const string mimetype = "mimetype";
        public const string notifications = "notifications";
        public const string overriddencreatedon = "overriddencreatedon";
        public const string readreceiptrequested = "readreceiptrequested";
        /// <summary>
        /// regardingobjectid has a type-code partner, regardingobjecttypecode, in the
        /// bulk-operation group. Code that reads one often needs the other, and both must be looked
        /// up separately.
        /// </summary>
        public const string regardingobjectid = "regardingobjectid";
        public const string scheduleddurationminutes = "scheduleddurationminutes";
        public const string sender = "sender";
        public const string subcategory = "subcategory";
        public const string subject = "subject";
        public const string submittedby = "submittedby";
        public const string timezoneruleversionnumber = "timezoneruleversionnumber";
        public const string to = "to";
        public const string torecipients = "torecipients";
        public const string trackingtoken = "trackingtoken";

        //Entity Account 
        public const string parentaccountid = "parentaccountid";
        /// <summary>
        /// parentaccountid and parentcustomerid follow the "parent" plus target-id pattern also
        /// seen in parentbusinessunitid and parentreportid. parentid in the customer-address group
        /// and parentsubject in the subject group break that pattern and are spelled exactly as
        /// they stand.
        /// </summary>
        public const string parentcustomerid = "parentcustomerid";

        //Entity Annotation
        public const string annotation = "annotation";
        /// <summary>
        /// annotationid, documentbody, isdocument, filename and filesize sit under this annotation
        /// heading, while notetext appears under a second annotation heading further down. Both
        /// headings name the same entity, so look in both places before adding another annotation
        /// attribute.
        /// </summary>
        public const string annotationid = "annotationid";
        public const string objecttypecode = "objecttypecode";
        public const string documentbody = "documentbody";
        public const string isdocument = "isdocument";
        public const string filename = "filename";
        public const string filesize = "filesize";

        //Entity Appointment
        public const string appointment = "appointment";
        /// <summary>
        /// The appointment group mixes party-list names (requiredattendees, optionalattendees,
        /// organizer) with plain ones such as location and isalldayevent. The class keeps no record
        /// of which kind a name is, so callers have to handle each value themselves.
        /// </summary>
        public const string isalldayevent = "isalldayevent";
        public const string location = "location";
        public const string organizer = "organizer";
        public const string requiredattendees = "requiredattendees";
        public const string optionalattendees = "optionalattendees";
        public const string outlookownerapptid = "outlookownerapptid";
        public const string globalobjectid = "globalobjectid";

        //Entity BusinessUnit
        public const string businessunit = "businessunit";
        /// <summary>
        /// parentbusinessunitid adds "parent" in front of the id name businessunitid, the same way
        /// parentaccountid relates to accountid.
        /// </summary>
        public const string businessunitid = "businessunitid";
        public const string parentbusinessunitid = "parentbusinessunitid";
        /// <summary>
        /// utcoffset is a separate key from address1_utcoffset and address2_utcoffset. It is also
        /// distinct from utcconversiontimezonecode and timezonecode elsewhere in the class.
        /// </summary>
        public const string utcoffset = "utcoffset";

        //Entity Campaign
        public const string costcenter = "costcenter";
        /// <summary>
        /// campaign, campaignitem and campaignactivity are three entity names under one heading.
        /// Their id names are campaignid just below, and campaignactivityid and
        /// campaignactivityitemid further down. campaignitem has no id constant in this class.
        /// </summary>
        public const string campaign = "campaign";
        public const string campaignitem = "campaignitem";
        public const string campaignactivity = "campaignactivity";

        //Entity CampaignActivity
        public const string channeltypecode = "channeltypecode";
        public const string partners = "partners";
        public const string typecode = "typecode";
        public const string actualcost = "actualcost";
        /// <summary>
        /// actualcost_base is actualcost with "_base" appended. The same suffix pairs budgetedcost,
        /// amount, cost, creditlimit, revenue, marketcap and many other money names. Each plain
        /// name and its _base partner are separate strings. Only some plain names have a partner
        /// here: for example, discountpercentage and effort have none.
        /// </summary>
        public const string actualcost_base = "actualcost_base";
        public const string excludeifcontactedinxdays = "excludeifcontactedinxdays";
        public const string budgetedcost = "budgetedcost";
        public const string budgetedcost_base = "budgetedcost_base";

        //Entity CampaignActivityItem
        public const string campaignactivityitem = "campaignactivityitem";

        //Entity CampaignResponse
        public const string campaignresponse = "campaignresponse";
        public const string customer = "customer";
        /// <summary>
        /// emailaddress is a different key from emailaddress1, emailaddress2 and emailaddress3,
        /// from internalemailaddress, from adnemail ("adn_email") and from the entity name email.
        /// Each of these six is its own string.
        /// </summary>
        public const string emailaddress = "emailaddress";
        public const string telephone = "telephone";
        public const string campaignid = "campaignid";
        public const string promotioncodename = "promotioncodename";
        public const string responsecode = "responsecode";
        public const string receivedon = "receivedon";

        //Entity Contact
        public const string contact = "contact";
        /// <summary>
        /// primarycontactid is an id name; primarycontactname in the customer-address group and
        /// address1_primarycontactname in the person group are separate name-text keys.
        /// </summary>
        public const string primarycontactid = "primarycontactid";

        //Entity Subscription
        public const string subscription = "subscription";
        public const string subscriptionid = "subscriptionid";

        //Entity Contract 
        public const string contract = "contract";
        /// <summary>
        /// contract, contractdetail and contracttemplate are entity names. Their id names,
        /// contractid, contractdetailid and contracttemplateid, are defined much further down under
        /// other headings.
        /// </summary>
        public const string contractdetail = "contractdetail";
        public const string contracttemplate = "contracttemplate";

        //Entity Competitor 
        public const string competitor = "competitor";
        public const string competitorid = "competitorid";
        public const string competitoraddress = "competitoraddress";

        //Entity RelationshipRoleMap 
        public const string relationshiprolemap = "relationshiprolemap";
        public const string relationshiprolemapid = "relationshiprolemapid";
        /// <summary>
        /// associateobjecttypecode and primaryobjecttypecode both end in objecttypecode. They are
        /// separate names and neither equals objecttypecode or itemobjecttypecode, so each must be
        /// looked up by its own constant.
        /// </summary>
        public const string associateobjecttypecode = "associateobjecttypecode";
        public const string primaryobjecttypecode = "primaryobjecttypecode";
        public const string relationshiproleid = "relationshiproleid";

        //Entity RelationshipRole 
        public const string relationshiprole = "relationshiprole";

        //Entity CustomerRelationShip 
        public const string customerrelationship = "customerrelationship";
        public const string customerrelationshipid = "customerrelationshipid";
        /// <summary>
        /// converserelationshipid, customerroleid and partnerroleid are three separate id names in
        /// this grouping. The customer and partner role names come in id/description pairs, such as
        /// customerroleid and customerroledescription.
        /// </summary>
        public const string converserelationshipid = "converserelationshipid";
        public const string customerroledescription = "customerroledescription";
        public const string customerroleid = "customerroleid";
        public const string partnerid = "partnerid";
        public const string partnerroledescription = "partnerroledescription";
        public const string partnerroleid = "partnerroleid";

        //Entity CustomerAddress 
        public const string customeraddress = "customeraddress";
        public const string customeraddressid = "customeraddressid";
        /// <summary>
        /// addresstypecode and addressnumber are the plain customer-address names. The person and
        /// account variants carry an address1_ or address2_ prefix, for example "address1_" +
        /// "addresstypecode" = "address1_addresstypecode". addresstypecodename exists only in
        /// prefixed form.
        /// </summary>
        public const string addresstypecode = "addresstypecode";
        public const string addressnumber = "addressnumber";

        //Entity Discount 
        public const string discount = "discount";
        public const string discountid = "discountid";
        /// <summary>
        /// discounttypeid is the id name; the entity name discounttype is defined further down
        /// under its own heading.
        /// </summary>
        public const string discounttypeid = "discounttypeid";
        public const string lowquantity = "lowquantity";
        public const string highquantity = "highquantity";
        public const string isamounttype = "isamounttype";
        public const string percentage = "percentage";
        /// <summary>
        /// amount pairs with amount_base as described for the other _base names. The discount range
        /// is held by lowquantity and highquantity, and isamounttype and percentage are separate
        /// names.
        /// </summary>
        public const string amount = "amount";
        public const string amount_base = "amount_base";

        //Entity Exchange Rate 
        public const string exchangerate = "exchangerate";
        /// <summary>
        /// transactioncurrencyid has a name partner, transactioncurrencyidname, in the competitor
        /// group, made by appending "name". basecurrencyid in the organization group is a different
        /// key.
        /// </summary>
        public const string transactioncurrencyid = "transactioncurrencyid";

        //Entity Email 
        public const string email = "email";

        //Entity Equipment 
        public const string equipment = "equipment";

        //Entity Fax 
        public const string fax = "fax";

        //Entity Incident 
        public const string incident = "incident";

        //Entity Invoice 
        public const string invoice = "invoice";
        /// <summary>
        /// invoicedetail is the entity name and invoicedetailid is defined further down. The
        /// similar names orderdetail and salesorderdetail, and quotedetail, are separate entity
        /// names.
        /// </summary>
        public const string invoicedetail = "invoicedetail";

        //Entity KBArticle
        public const string kbarticle = "kbarticle";

        //Entity Lead 
        public const string lead = "lead";
        /// <summary>
        /// leadsourcecode and leadqualitycode are the lead-specific code names. leadid is defined
        /// later, after the base-entity region, not in this group.
        /// </summary>
        public const string leadsourcecode = "leadsourcecode";
        public const string leadqualitycode = "leadqualitycode";

        //Entity Letter
        public const string letter = "letter";
        public const string address = "address";
        /// <summary>
        /// Despite the letter heading, this run mixes names for marketing lists (list, listid,
        /// listmember, listmemberid, listname, membercount, membertype and others) with letter's
        /// own address. The heading decides nothing; each constant is just its string.
        /// </summary>
        public const string list = "list";
        public const string listid = "listid";
        public const string listmember = "listmember";
        public const string listmemberid = "listmemberid";
        public const string entityid = "entityid";
        public const string entitytype = "entitytype";
        public const string listname = "listname";
        public const string cost = "cost";
        /// <summary>
        /// cost_base is cost with the "_base" suffix. currentcost, standardcost and othercost are
        /// other names with their own _base partners.
        /// </summary>
        public const string cost_base = "cost_base";
        public const string createdfromcode = "createdfromcode";
        public const string source = "source";
        public const string purpose = "purpose";
        public const string donotsendonoptout = "donotsendonoptout";
        public const string ignoreinactivelistmembers = "ignoreinactivelistmembers";
        public const string lockstatus = "lockstatus";
        public const string lastusedon = "lastusedon";
        public const string membercount = "membercount";
        /// <summary>
        /// membertype and membercount are separate names; membertype is not formed from member plus
        /// a type suffix in any code here.
        /// </summary>
        public const string membertype = "membertype";

        //Entity Opportunity
        public const string opportunity = "opportunity";
        /// <summary>
        /// The opportunity group pairs estimated and actual values: estimatedvalue and actualvalue,
        /// estimatedclosedate and actualclosedate. Each value name has a _base partner, and the two
        /// date names have none.
        /// </summary>
        public const string opportunityid = "opportunityid";
        public const string actualclosedate = "actualclosedate";
        public const string actualvalue = "actualvalue";
        public const string actualvalue_base = "actualvalue_base";
        /// <summary>
        /// closeprobability, opportunityratingcode, salesstagecode and stepname are plain names.
        /// stepname is distinct from stepid in the sales-order-detail group.
        /// </summary>
        public const string closeprobability = "closeprobability";
        public const string estimatedclosedate = "estimatedclosedate";
        public const string estimatedvalue = "estimatedvalue";
        public const string estimatedvalue_base = "estimatedvalue_base";
        public const string isrevenuesystemcalculated = "isrevenuesystemcalculated";
        public const string opportunityratingcode = "opportunityratingcode";
        public const string salesstagecode = "salesstagecode";
        public const string stepname = "stepname";

        //Entity OpportunityClose
        public const string opportunityclose = "opportunityclose";
        
        //Entity OpportunityProduct
        public const string opportunityproduct = "opportunityproduct";

        //Entity OrderDetail
        public const string orderdetail = "orderdetail";

        //Entity PhoneCall 
        public const string phonecall = "phonecall";

        //Entity PriceLevel 
        public const string pricelevel = "pricelevel";
        /// <summary>
        /// defaultpricelevelid, pricelevelid and productpricelevelid are three distinct keys.
        /// pricelistid and pricelistname in the campaign group use "list" instead of "level" and
        /// are different keys again.
        /// </summary>
        public const string defaultpricelevelid = "defaultpricelevelid";

        //Entity Product
        public const string product = "product";
        
        //Entity ProductPriceLevel 
        public const string productpricelevel = "productpricelevel";

        //Entity ProductAssociation 
        public const string productassociation = "productassociation";

        //Entity ProductSalesLiterature 
        public const string productsalesliterature = "productsalesliterature";

        //Entity ProductSubstitute 
        public const string productsubstitute = "productsubstitute";

        //Entity Quote 
        public const string quote = "quote";

        //Entity QuoteClose 
        public const string quoteclose = "quoteclose";

        //Entity QuoteDetail 
        public const string quotedetail = "quotedetail";

        //Entity SalesLiterature 
        public const string salesliterature = "salesliterature";
        /// <summary>
        /// salesliteratureid follows the id rule. employeecontactid, hasattachments, expirationdate
        /// and literaturetypecode belong to this grouping only by placement.
        /// </summary>
        public const string salesliteratureid = "salesliteratureid";
        public const string employeecontactid = "employeecontactid";
        public const string hasattachments = "hasattachments";
        public const string expirationdate = "expirationdate";
        public const string literaturetypecode = "literaturetypecode";

        //Entity SalesLiteratureItem 
        public const string salesliteratureitem = "salesliteratureitem";
        public const string salesliteratureitemid = "salesliteratureitemid";
        /// <summary>
        /// wabstract is one of the members whose identifier differs from its value: it holds
        /// "abstract". nameof(CrmStr.wabstract) yields "wabstract", so code that builds attribute
        /// names from identifiers must use the constant's value instead.
        /// </summary>
        public const string wabstract = "abstract";
        public const string authorname = "authorname";
        public const string keywords = "keywords";
        public const string iscustomerviewable = "iscustomerviewable";
        public const string attacheddocumenturl = "attacheddocumenturl";
        public const string filetypecode = "filetypecode";

        //Entity Organization
        public const string organization = "organization";
        /// <summary>
        /// organizationid follows the id rule. integrationuserid and supportuserid are user-id
        /// names; their values, like every value here, are attribute names, not user ids.
        /// </summary>
        public const string organizationid = "organizationid";
        public const string utcconversiontimezonecode = "utcconversiontimezonecode";
        public const string businessclosurecalendarid = "businessclosurecalendarid";
        public const string integrationuserid = "integrationuserid";
        public const string supportuserid = "supportuserid";

        //Entity SalesOrder 
        public const string salesorder = "salesorder";

        //Entity SalesOrderClose 
        public const string orderclose = "orderclose";

        //Entity SalesOrderDetail 
        public const string salesorderdetail = "salesorderdetail";
        /// <summary>
        /// salesorderdetailid and orderdetailid (further down) are two different strings. stepid in
        /// this group is unrelated to the sales-order-detail entity name despite sitting under it.
        /// </summary>
        public const string salesorderdetailid = "salesorderdetailid";
        public const string stepid = "stepid";

        //Entity Annotation 
        public const string notetext = "notetext";

        //Entity LocalizedLabel 
        public const string langid = "langid";

        //Entity ExtensionBase 
        public const string objectid = "objectid";

        //Entity Task 
        public const string task = "task";
        /// <summary>
        /// percentcomplete is a plain name; the class holds no range for it.
        /// </summary>
        public const string percentcomplete = "percentcomplete";

        //Entity Team 
        public const string team = "team";

        //Entity KbArticleComment 
        public const string kbarticlecomment = "kbarticlecomment";

        //Entity Territory 
        public const string territory = "territory";

        //Entity UOM 
        public const string uom = "uom";
        /// <summary>
        /// uom and uomschedule are entity names with id names uomid and uomscheduleid. baseuom and
        /// baseuomname differ by the "name" suffix, and isschedulebaseuom is a separate flag name.
        /// defaultuomid and defaultuomscheduleid in the product group are different keys again.
        /// </summary>
        public const string baseuom = "baseuom";
        public const string uomschedule = "uomschedule";
        public const string isschedulebaseuom = "isschedulebaseuom";
        public const string baseuomname = "baseuomname";
        public const string uomid = "uomid";
        public const string uomscheduleid = "uomscheduleid";

        //Entity SalesOrderDetail 
        public const string quantity = "quantity";
        /// <summary>
        /// quantity has sibling names quantitybackordered, quantityshipped and quantitycancelled.
        /// quantitydecimal, quantityonhand and quantitysellingcode sit in the product groups. Each
        /// is a separate key.
        /// </summary>
        public const string quantitybackordered = "quantitybackordered";
        public const string quantityshipped = "quantityshipped";
        public const string quantitycancelled = "quantitycancelled";
        public const string pricelevelid = "pricelevelid";
        public const string requestdeliveryby = "requestdeliveryby";

        //Entity Campaign

        public const string begindate = "begindate";
        /// <summary>
        /// begindate and enddate sit under a campaign heading, next to proposedstart and
        /// proposedend further down. They are separate keys, not aliases.
        /// </summary>
        public const string enddate = "enddate";

        //Entity Queue 
        public const string queue = "queue";
        /// <summary>
        /// queueid follows the id rule. The remaining queue names are attribute names only; the
        /// class holds none of the values stored under them.
        /// </summary>
        public const string queueid = "queueid";
        public const string allowemailcredentials = "allowemailcredentials";
        public const string emailpassword = "emailpassword";
        public const string emailusername = "emailusername";
        public const string ignoreunsolicitedemail = "ignoreunsolicitedemail";
        public const string incomingemailfilteringmethod = "incomingemailfilteringmethod";
        public const string isfaxqueue = "isfaxqueue";
        public const string outgoingemaildeliverymethod = "outgoingemaildeliverymethod";
        public const string queuetypecode = "queuetypecode";
        public const string queuesemantics = "queuesemantics";

        //Entity QueueItem 
        public const string queueitem = "queueitem";
        /// <summary>
        /// queueitemid follows the id rule, and enteredon and priority sit under the same heading.
        /// priority is a different key from prioritycode in the incident group.
        /// </summary>
        public const string queueitemid = "queueitemid";
        public const string enteredon = "enteredon";
        public const string priority = "priority";

        //Entity BulkOperation 
        public const string bulkoperation = "bulkoperation";

        //Entity ConstraintBasedGroup 
        public const string constraintbasedgroup = "constraintbasedgroup";

        //Entity Constraints 
        public const string constraints = "constraints";

        //Entity CustomerOpportunityRole
        public const string customeropportunityrole = "customeropportunityrole";

        //Entity DiscountType 
        public const string discounttype = "discounttype";

        //Entity DuplicateRule 
        public const string duplicaterule = "duplicaterule";

        //Entity IncidentResolution 
        public const string incidentresolution = "incidentresolution";

        //Entity MailMergeTemplate 
        public const string mailmergetemplate = "mailmergetemplate";

        //Entity Report 
        public const string report = "report";

        //Entity ReportCategory 
        public const string reportcategory = "reportcategory";

        //Entity Role 
        public const string role = "role";

        //Entity Site 
        public const string site = "site";
        /// <summary>
        /// site and siteid are the entity and id names. samesite in the service-appointment group
        /// is unrelated text that merely contains "site".
        /// </summary>
        public const string siteid = "siteid";

        //Entity Resource 
        public const string resource = "resource";
        /// <summary>
        /// resource and resourceid follow the entity-plus-id rule; the plural resources, further
        /// down, is a separate string.
        /// </summary>
        public const string resourceid = "resourceid";

        //Entity ResourceGroup 
        public const string resourcegroup = "resourcegroup";
        public const string resourcegroupid = "resourcegroupid";
        /// <summary>
        /// grouptypecode pairs with grouptypecodename further down, formed by appending "name".
        /// </summary>
        public const string grouptypecode = "grouptypecode";

        //Entity Calendar 
        public const string calendar = "calendar";
        public const string calendarid = "calendarid";
        /// <summary>
        /// calendarrules (plural) and calendarrule (the entity name, further down) are separate
        /// strings. Choosing the wrong one silently misses the key.
        /// </summary>
        public const string calendarrules = "calendarrules";

        //Entity SystemUser 
        public const string primaryuserid = "primaryuserid";
        /// <summary>
        /// primaryuserid and isshared sit under a SystemUser heading, apart from systemuser and
        /// systemuserid, which are defined elsewhere.
        /// </summary>
        public const string isshared = "isshared";

        //Entity SystemUserManagerMap 
        public const string annualfiscalcalendar = "annualfiscalcalendar";
        /// <summary>
        /// The five fiscal calendar names and userfiscalcalendarid sit under a SystemUserManagerMap
        /// heading. As with every heading, that placement has no effect on their values.
        /// </summary>
        public const string fixedmonthlyfiscalcalendar = "fixedmonthlyfiscalcalendar";
        public const string monthlyfiscalcalendar = "monthlyfiscalcalendar";
        public const string quarterlyfiscalcalendar = "quarterlyfiscalcalendar";
        public const string semiannualfiscalcalendar = "semiannualfiscalcalendar";
        public const string userfiscalcalendarid = "userfiscalcalendarid";

        //Entity CalendarRule 
        public const string calendarrule = "calendarrule";
        /// <summary>
        /// calendarruleid follows the id rule for calendarrule. calendarid and
        /// businessclosurecalendarid are separate keys.
        /// </summary>
        public const string calendarruleid = "calendarruleid";

        //Entity Service 
        public const string service = "service";
        /// <summary>
        /// service and serviceid are the entity and id names. preferredserviceid in the person
        /// group is a different key.
        /// </summary>
        public const string serviceid = "serviceid";

        //Entity ServiceAppointment 
        public const string serviceappointment = "serviceappointment";
        /// <summary>
        /// serviceappointment and serviceappointmentid follow the id rule; the entity name shares
        /// its tail with appointment but is a separate string.
        /// </summary>
        public const string serviceappointmentid = "serviceappointmentid";

        //Entity Template 
        public const string template = "template";

        //Entity TransactionCurrency 
        public const string transactioncurrency = "transactioncurrency";
        /// <summary>
        /// currencyname, currencysymbol and isocurrencycode are plain names. transactioncurrency is
        /// the entity name; transactioncurrencyid and basecurrencyid elsewhere are its id-style
        /// keys.
        /// </summary>
        public const string currencyname = "currencyname";
        public const string currencysymbol = "currencysymbol";
        public const string isocurrencycode = "isocurrencycode";

        //Entity Users 
        public const string customers = "customers";
        /// <summary>
        /// customers and resources are plural strings, distinct from the singular customer and
        /// resource. Each plural is its own key and is not derived by adding "s" to the singular.
        /// </summary>
        public const string resources = "resources";

        #region Entities Base
        //Base Entities
        //Base entity User
        public const string ownerid = "ownerid";
        /// <summary>
        /// The base names shared by many entities sit inside a nested region that ends just after
        /// systemuserid. ownerid, owninguser, owningteam and owningbusinessunit are four separate
        /// keys. owneridname, owneridtype and owneridyominame further down extend ownerid.
        /// </summary>
        public const string owninguser = "owninguser";
        public const string owningteam = "owningteam";
        public const string owningbusinessunit = "owningbusinessunit";
        public const string createdon = "createdon";
        public const string createdby = "createdby";
        /// <summary>
        /// createdbyname and createdbyyominame extend createdby with "name" and "yominame".
        /// modifiedbyname and modifiedbyyominame extend modifiedby the same way. createdonbehalfby
        /// and modifiedonbehalfby are separate names again.
        /// </summary>
        public const string createdbyname = "createdbyname";
        public const string createdbyyominame = "createdbyyominame";
        public const string createdonbehalfby = "createdonbehalfby";
        public const string modifiedon = "modifiedon";
        public const string modifiedby = "modifiedby";
        public const string modifiedbyname = "modifiedbyname";
        public const string modifiedbyyominame = "modifiedbyyominame";
        public const string modifiedonbehalfby = "modifiedonbehalfby";
        public const string workflowsuspended = "workflowsuspended";
        /// <summary>
        /// systemuserid closes the nested base region; the entity name systemuser is defined near
        /// the top of the class.
        /// </summary>
        public const string systemuserid = "systemuserid";
        #endregion
        //Entity Lead
        public const string leadid = "leadid";

        //Entity Person
        public const string contactid = "contactid";
        /// <summary>
        /// contactid and employeeid open a long run of person attributes. employeecontactid in the
        /// sales-literature group is a different key.
        /// </summary>
        public const string employeeid = "employeeid";
        public const string annualincome = "annualincome";
        /// <summary>
        /// annualincome_base is annualincome with "_base" appended, following the money-name
        /// pattern.
        /// </summary>
        public const string annualincome_base = "annualincome_base";
        public const string birthdate = "birthdate";
        public const string assistantname = "assistantname";
        public const string assistantphone = "assistantphone";
        public const string department = "department";
        public const string educationcode = "educationcode";
        public const string externaluseridentifier = "externaluseridentifier";
        public const string familystatuscode = "familystatuscode";
        public const string gendercode = "gendercode";
        public const string governmentid = "governmentid";
        public const string haschildrencode = "haschildrencode";
        public const string isbackofficecustomer = "isbackofficecustomer";
        public const string numberofchildren = "numberofchildren";
        public const string ftpsiteurl = "ftpsiteurl";
        public const string pager = "pager";
        public const string preferredappointmentdaycode = "preferredappointmentdaycode";
        public const string preferredappointmenttimecode = "preferredappointmenttimecode";
        public const string preferredcontactmethodcode = "preferredcontactmethodcode";
        public const string preferredequipmentid = "preferredequipmentid";
        public const string preferredserviceid = "preferredserviceid";
        public const string preferredsystemuserid = "preferredsystemuserid";
        public const string spousesname = "spousesname";
        public const string suffix = "suffix";

        
        //Entity Product 
        public const string accountid = "accountid";
        /// <summary>
        /// accountid and productid sit under a product heading, although accountid is also the id
        /// name for the account entity. adnaccountid and adnproductid are the "adn_"-prefixed
        /// variants further down.
        /// </summary>
        public const string productid = "productid";

        //Entity ProductAssociation
        public const string associatedproduct = "associatedproduct";

        //Entity ProductSubstitute 
        public const string substitutedproductid = "substitutedproductid";

        //Entity SalesOrder 
        public const string salesorderid = "salesorderid";

        //Entity Quote
        public const string quoteid = "quoteid";

        //Entity Invoice
        public const string invoiceid = "invoiceid";

        //Entity Order Detail
        public const string orderdetailid = "orderdetailid";

        //Entity Quote Detail 
        public const string quotedetailid = "quotedetailid";

        //Entity Invoice Detail 
        public const string invoicedetailid = "invoicedetailid";

        //Entity Incident 
        public const string incidentid = "incidentid";
        /// <summary>
        /// isdisabled and disabledreason are separate keys; neither is built from the other.
        /// </summary>
        public const string isdisabled = "isdisabled";

        //Entity RolePreveligeMap 
        public const string privilege = "privilege";

        //Entity Privilege 
        public const string privilegeid = "privilegeid";

        //Entity RolePreveligeMap 
        public const string roleprivileges = "roleprivileges";
        /// <summary>
        /// roleid pairs with the entity name role; roleprivileges and systemuserroles are entity
        /// names that contain "role" but are different strings.
        /// </summary>
        public const string roleid = "roleid";

        //Entity SystemUserRoles 
        public const string systemuserroles = "systemuserroles";
        
        #region Common
        /** Common strings */

        //Entity Person 
        public const string firstname = "firstname";
        /// <summary>
        /// firstname and lastname have yomi partners yomifirstname and yomilastname, made by
        /// putting "yomi" in front. yomicompanyname pairs with companyname the same way, and
        /// yominame stands alone.
        /// </summary>
        public const string lastname = "lastname";
        public const string yomifirstname = "yomifirstname";
        public const string yomilastname = "yomilastname";
        public const string nickname = "nickname";
        public const string middlename = "middlename";
        public const string companyname = "companyname";
        public const string yomicompanyname = "yomicompanyname";
        public const string sic = "sic";
        public const string numberofemployees = "numberofemployees";
        public const string disabledreason = "disabledreason";
        public const string divisionname = "divisionname";
        public const string fileasname = "fileasname";
        public const string inheritancemask = "inheritancemask";
        public const string picture = "picture";
        public const string creditlimit = "creditlimit";
        /// <summary>
        /// creditlimit_base follows the _base pattern; creditonhold is a separate flag name.
        /// </summary>
        public const string creditlimit_base = "creditlimit_base";
        public const string creditonhold = "creditonhold";
        public const string customertypecode = "customertypecode";
        public const string customersizecode = "customersizecode";
        public const string accountcategorycode = "accountcategorycode";
        public const string accountratingcode = "accountratingcode";
        public const string accountclassificationcode = "accountclassificationcode";
        public const string businesstypecode = "businesstypecode";
        public const string lastusedincampaign = "lastusedincampaign";
        public const string ownershipcode = "ownershipcode";
        public const string accountnumber = "accountnumber";
        public const string internalemailaddress = "internalemailaddress";
        public const string incomingemaildeliverymethod = "incomingemaildeliverymethod";
        public const string accessmode = "accessmode";
        /// <summary>
        /// emailaddress1 to emailaddress3 and telephone1 to telephone3 are numbered variants.
        /// telephone (no number) and emailaddress (no number) are separate keys, so code looping
        /// over 1 to 3 does not cover them.
        /// </summary>
        public const string emailaddress1 = "emailaddress1";
        public const string emailaddress2 = "emailaddress2";
        public const string emailaddress3 = "emailaddress3";
        public const string telephone1 = "telephone1";
        public const string telephone2 = "telephone2";
        public const string telephone3 = "telephone3";
        public const string marketcap = "marketcap";
        public const string marketcap_base = "marketcap_base";
        public const string revenue = "revenue";
        public const string revenue_base = "revenue_base";
        public const string territorycode = "territorycode";
        public const string territoryid = "territoryid";
        public const string managerid = "managerid";
        public const string tickersymbol = "tickersymbol";
        public const string websiteurl = "websiteurl";
        public const string stockexchange = "stockexchange";
        /// <summary>
        /// The address1_ names here and the address2_ names just below use the same twenty suffixes
        /// in a different order. Putting the prefix in front of a plain customer-address name gives
        /// the prefixed key: "address1_" + "city" = "address1_city". Four more suffixes for each
        /// prefix are defined further down.
        /// </summary>
        public const string address1_utcoffset = "address1_utcoffset";
        public const string address1_primarycontactname = "address1_primarycontactname";
        public const string address1_telephone1 = "address1_telephone1";
        public const string address1_telephone2 = "address1_telephone2";
        public const string address1_telephone3 = "address1_telephone3";
        public const string address1_fax = "address1_fax";
        public const string address1_addresstypecode = "address1_addresstypecode";
        public const string address1_shippingmethodcode = "address1_shippingmethodcode";
        public const string address1_name = "address1_name";
        public const string address1_line1 = "address1_line1";
        public const string address1_line2 = "address1_line2";
        public const string address1_line3 = "address1_line3";
        public const string address1_country = "address1_country";
        public const string address1_county = "address1_county";
        public const string address1_postalcode = "address1_postalcode";
        public const string address1_city = "address1_city";
        public const string address1_stateorprovince = "address1_stateorprovince";
        public const string address1_longitude = "address1_longitude";
        public const string address1_latitude = "address1_latitude";
        public const string address1_upszone = "address1_upszone";
        /// <summary>
        /// address2_ mirrors address1_: every suffix above appears here once. Code that handles
        /// both addresses must use the matching constant for each; the class has no helper that
        /// swaps the prefix.
        /// </summary>
        public const string address2_utcoffset = "address2_utcoffset";
        public const string address2_primarycontactname = "address2_primarycontactname";
        public const string address2_addresstypecode = "address2_addresstypecode";
        public const string address2_shippingmethodcode = "address2_shippingmethodcode";
        public const string address2_name = "address2_name";
        public const string address2_telephone1 = "address2_telephone1";
        public const string address2_telephone2 = "address2_telephone2";
        public const string address2_telephone3 = "address2_telephone3";
        public const string address2_fax = "address2_fax";
        public const string address2_line1 = "address2_line1";
        public const string address2_line2 = "address2_line2";
        public const string address2_line3 = "address2_line3";
        public const string address2_country = "address2_country";
        public const string address2_county = "address2_county";
        public const string address2_postalcode = "address2_postalcode";
        public const string address2_city = "address2_city";
        public const string address2_stateorprovince = "address2_stateorprovince";
        public const string address2_longitude = "address2_longitude";
        public const string address2_latitude = "address2_latitude";
        public const string address2_upszone = "address2_upszone";
        /// <summary>
        /// salutation, mobilephone, jobtitle and accountrolecode are plain person names.
        /// donotbulkemail and donotsendmm join the "donot" family described earlier.
        /// </summary>
        public const string salutation = "salutation";
        public const string mobilephone = "mobilephone";
        public const string jobtitle = "jobtitle";
        public const string accountrolecode = "accountrolecode";
        public const string donotbulkemail = "donotbulkemail";
        public const string donotsendmm = "donotsendmm";

        //Entity Activity
        public const string description = "description";

        //Entity Incident 
        public const string title = "title";
        /// <summary>
        /// ticketnumber, subjectid and featuremask sit under an incident heading. subjectid is
        /// distinct from subject and from parentsubject.
        /// </summary>
        public const string ticketnumber = "ticketnumber";
        public const string subjectid = "subjectid";
        public const string featuremask = "featuremask";

        //Entity Subject
        public const string parentsubject = "parentsubject";

        //Entity Product 
        public const string productserialnumber = "productserialnumber";

        //Entity Case 
        public const string statecode = "statecode";
        /// <summary>
        /// statecode and statuscode have name partners statecodename and statuscodename in the
        /// naming region. The entity-specific state names salesorderstatecode, quotestatecode,
        /// invoicestatecode and opportunitystatecode are different keys. The integer state values
        /// are in the Common Values region at the end.
        /// </summary>
        public const string statuscode = "statuscode";

        //Entity Incident 
        public const string customerid = "customerid";
        /// <summary>
        /// customerid, responsiblecontactid and the service-unit names are incident names.
        /// billingcustomerid in the contract group is a different key.
        /// </summary>
        public const string responsiblecontactid = "responsiblecontactid";
        public const string actualserviceunits = "actualserviceunits";
        public const string billedserviceunits = "billedserviceunits";
        public const string isdecrementing = "isdecrementing";

        //Entity KbArticle 
        public const string kbarticleid = "kbarticleid";
        /// <summary>
        /// number and articlexml are knowledge-article names. number is only the word itself, so it
        /// should not be mistaken for ticketnumber, quotenumber or any other longer number name.
        /// </summary>
        public const string number = "number";
        public const string articlexml = "articlexml";

        //Entity KbArticleComment 
        public const string comments = "comments";

        //Entity KbArticle 
        public const string content = "content";

        //Entity KbArticleTemplate 
        public const string kbarticletemplate = "kbarticletemplate";
        /// <summary>
        /// kbarticletemplateid follows the id rule for kbarticletemplate. kbarticleid and
        /// kbarticlecommentid are the other article id names.
        /// </summary>
        public const string kbarticletemplateid = "kbarticletemplateid";

        //Entity Incident 
        public const string severitycode = "severitycode";
        /// <summary>
        /// The incident code names here (severitycode, contractservicelevelcode,
        /// customersatisfactioncode, incidentstagecode, prioritycode, caseorigincode, casetypecode)
        /// are names only; the class holds none of the numeric values stored under them.
        /// </summary>
        public const string contractservicelevelcode = "contractservicelevelcode";
        public const string customersatisfactioncode = "customersatisfactioncode";
        public const string incidentstagecode = "incidentstagecode";
        public const string prioritycode = "prioritycode";
        public const string caseorigincode = "caseorigincode";
        public const string casetypecode = "casetypecode";

        //Entity ContractDetail 
        public const string contractdetailid = "contractdetailid";

        //Entity Contract 
        public const string contractid = "contractid";
        /// <summary>
        /// The contract group mixes billing names (billingcustomerid, billingendon,
        /// billingfrequencycode, billingstarton, billtoaddress) with others. billtoaddress is a
        /// separate key from the billto_ address fields in the quote group.
        /// </summary>
        public const string billingcustomerid = "billingcustomerid";
        public const string billingendon = "billingendon";
        public const string billingfrequencycode = "billingfrequencycode";
        public const string billingstarton = "billingstarton";
        public const string billtoaddress = "billtoaddress";
        public const string contractlanguage = "contractlanguage";
        public const string contractnumber = "contractnumber";
        public const string allotmenttypecode = "allotmenttypecode";
        public const string cancelon = "cancelon";
        public const string contracttemplateabbreviation = "contracttemplateabbreviation";
        public const string contracttemplateid = "contracttemplateid";
        public const string activeon = "activeon";
        public const string duration = "duration";
        public const string effectivitycalendar = "effectivitycalendar";
        public const string originatingcontract = "originatingcontract";
        public const string serviceaddress = "serviceaddress";

        //Entity Product 
        public const string netprice = "netprice";
        /// <summary>
        /// netprice, totalprice and totaldiscount each pair with a _base name.
        /// usediscountaspercentage has no partner.
        /// </summary>
        public const string netprice_base = "netprice_base";
        public const string totalprice = "totalprice";
        public const string totalprice_base = "totalprice_base";
        public const string totaldiscount = "totaldiscount";
        public const string totaldiscount_base = "totaldiscount_base";
        public const string usediscountaspercentage = "usediscountaspercentage";

        //Entity EquipmentBase 
        public const string followupby = "followupby";

        //Entity Product 
        public const string currentcost = "currentcost";
        /// <summary>
        /// currentcost and standardcost, and price, follow the _base pattern. defaultuomid and
        /// defaultuomscheduleid are the product's own unit keys, separate from uomid and
        /// uomscheduleid.
        /// </summary>
        public const string currentcost_base = "currentcost_base";
        public const string defaultuomid = "defaultuomid";
        public const string defaultuomscheduleid = "defaultuomscheduleid";
        public const string iskit = "iskit";
        public const string isstockitem = "isstockitem";
        public const string producttypecode = "producttypecode";
        public const string standardcost = "standardcost";
        public const string standardcost_base = "standardcost_base";
        public const string price = "price";
        public const string price_base = "price_base";
        public const string productnumber = "productnumber";
        public const string suppliername = "suppliername";
        public const string vendorname = "vendorname";
        public const string vendorpartnumber = "vendorpartnumber";
        public const string producturl = "producturl";
        public const string quantitydecimal = "quantitydecimal";
        public const string quantityonhand = "quantityonhand";
        public const string size = "size";
        public const string stockweight = "stockweight";
        public const string stockvolume = "stockvolume";
        public const string willcall = "willcall";

        //Entity ProductInventors 
        public const string freighttermscode = "freighttermscode";
        /// <summary>
        /// The code names under this heading (freight terms, payment method, pricing, shipping,
        /// rounding) are strings only. roundingoptionamount has a _base partner; none of the code
        /// names do.
        /// </summary>
        public const string paymentmethodcode = "paymentmethodcode";
        public const string pricingmethodcode = "pricingmethodcode";
        public const string paymenttermscode = "paymenttermscode";
        public const string pricingerrorcode = "pricingerrorcode";
        public const string shippingmethodcode = "shippingmethodcode";
        public const string quantitysellingcode = "quantitysellingcode";
        public const string roundingoptioncode = "roundingoptioncode";
        public const string roundingpolicycode = "roundingpolicycode";
        public const string roundingoptionamount = "roundingoptionamount";
        public const string roundingoptionamount_base = "roundingoptionamount_base";

        //Entity Quote 
        public const string billtoline1 = "billto_line1";
        public const string billtoline2 = "billto_line2";
        public const string billtoline3 = "billto_line3";
        public const string billto_addressid = "billto_addressid";
        public const string billto_name = "billto_name";
        public const string billtocity = "billto_city";
        public const string billtocounty = "billto_county";
        public const string billtocountry = "billto_country";
        public const string billtostate = "billto_stateorprovince";
        /// <summary>
        /// billtophone holds "billto_telephone", the same text as billto_telephone a few lines
        /// down. The two compare equal and are interchangeable, but they cannot both be case labels
        /// in one switch statement, because C# rejects duplicate case values.
        /// </summary>
        public const string billtophone = "billto_telephone";
        public const string billtofax = "billto_fax";
        public const string billtopostalcode = "billto_postalcode";
        public const string billtocontactname = "billto_contactname";
        public const string billto_telephone = "billto_telephone";
        /// <summary>
        /// The shipto group mirrors billto with the same underscore rule. It also has
        /// shipto_freighttermscode, which has no billto counterpart, and explicit
        /// shipto_stateorprovince and shipto_telephone members.
        /// </summary>
        public const string shiptoline1 = "shipto_line1";
        public const string shiptoline2 = "shipto_line2";
        public const string shiptoline3 = "shipto_line3";
        public const string shipto_addressid = "shipto_addressid";
        public const string shipto_name = "shipto_name";
        public const string shiptocity = "shipto_city";
        public const string shiptocounty = "shipto_county";
        public const string shiptocountry = "shipto_country";
        /// <summary>
        /// shiptostate holds "shipto_stateorprovince", the same text as shipto_stateorprovince
        /// further down. As with the billto pair, the two compare equal and cannot both be switch
        /// case labels.
        /// </summary>
        public const string shiptostate = "shipto_stateorprovince";
        /// <summary>
        /// shiptophone holds "shipto_telephone", the same text as shipto_telephone further down,
        /// with the same switch restriction.
        /// </summary>
        public const string shiptophone = "shipto_telephone";
        public const string shiptofax = "shipto_fax";
        public const string shiptopostalcode = "shipto_postalcode";
        public const string shiptocontactname = "shipto_contactname";
        public const string shipto_freighttermscode = "shipto_freighttermscode";
        public const string shipto_stateorprovince = "shipto_stateorprovince";
        public const string shipto_telephone = "shipto_telephone";
        /// <summary>
        /// The total names here each pair with a _base name: totalamount, totalamountlessfreight,
        /// totaldiscountamount, totallineitemamount, totallineitemdiscountamount and totaltax.
        /// totalamountlessfreight differs from totalamount only by its tail, so both must be
        /// spelled exactly.
        /// </summary>
        public const string totalamount = "totalamount";
        public const string totalamount_base = "totalamount_base";
        public const string totalamountlessfreight = "totalamountlessfreight";
        public const string totalamountlessfreight_base = "totalamountlessfreight_base";
        public const string totaldiscountamount = "totaldiscountamount";
        public const string totaldiscountamount_base = "totaldiscountamount_base";
        public const string totallineitemamount = "totallineitemamount";
        public const string totallineitemamount_base = "totallineitemamount_base";
        public const string totallineitemdiscountamount = "totallineitemdiscountamount";
        public const string totallineitemdiscountamount_base = "totallineitemdiscountamount_base";
        public const string totaltax = "totaltax";
        public const string totaltax_base = "totaltax_base";

        //Entity SalesOrderDetail 
        public const string tax = "tax";
        /// <summary>
        /// tax, discountamount, manualdiscountamount, volumediscountamount, priceperunit and
        /// freightamount follow the _base pattern. ispricelocked has none. salesorderispricelocked
        /// and invoiceispricelocked below are entity-prefixed keys that differ from it.
        /// </summary>
        public const string tax_base = "tax_base";
        public const string discountamount = "discountamount";
        public const string manualdiscountamount = "manualdiscountamount";
        public const string manualdiscountamount_base = "manualdiscountamount_base";
        public const string volumediscountamount = "volumediscountamount";
        public const string volumediscountamount_base = "volumediscountamount_base";
        public const string priceperunit = "priceperunit";
        public const string priceperunit_base = "priceperunit_base";
        public const string discountamount_base = "discountamount_base";
        public const string freightamount = "freightamount";
        public const string freightamount_base = "freightamount_base";
        public const string ispricelocked = "ispricelocked";

        //Entity SalesOrder 
        public const string salesorderispricelocked = "salesorderispricelocked";
        /// <summary>
        /// discountpercentage is distinct from percentage in the discount group. ordernumber,
        /// submitdate, submitstatus and submitstatusdescription are plain names.
        /// </summary>
        public const string discountpercentage = "discountpercentage";
        public const string datefulfilled = "datefulfilled";
        public const string submitdate = "submitdate";
        public const string ordernumber = "ordernumber";
        public const string submitstatus = "submitstatus";
        public const string submitstatusdescription = "submitstatusdescription";

        //Entity OrderDetail 
        public const string baseamount = "baseamount";
        /// <summary>
        /// In baseamount_base the leading "base" is part of the plain name baseamount, and only the
        /// trailing "_base" is the money suffix. extendedamount and extendedamount_base follow the
        /// same rule.
        /// </summary>
        public const string baseamount_base = "baseamount_base";
        public const string extendedamount = "extendedamount";
        public const string extendedamount_base = "extendedamount_base";

        //Entity SalesOrder 
        public const string salesorderstatecode = "salesorderstatecode";

        //Entity Quote
        public const string quotestatecode = "quotestatecode";

        //Entity Invoice
        public const string invoicestatecode = "invoicestatecode";

        //Entity OrderDetail 
        public const string iscopied = "iscopied";
        /// <summary>
        /// The override flags iscopied, ispriceoverridden and isproductoverridden sit with
        /// lineitemnumber, productdescription, salesrepid and productpricelevelid. Each is an
        /// independent key.
        /// </summary>
        public const string ispriceoverridden = "ispriceoverridden";
        public const string isproductoverridden = "isproductoverridden";
        public const string lineitemnumber = "lineitemnumber";
        public const string productdescription = "productdescription";
        public const string salesrepid = "salesrepid";
        public const string productpricelevelid = "productpricelevelid";

        //Entity Quote 
        public const string quotenumber = "quotenumber";
        /// <summary>
        /// quotenumber and revisionnumber name the quote's number and revision. revisionnumber is
        /// distinct from revision in the metadata group and from versionnumber.
        /// </summary>
        public const string revisionnumber = "revisionnumber";
        public const string effectivefrom = "effectivefrom";
        public const string effectiveto = "effectiveto";
        public const string expireson = "expireson";

        //Entity Invoice
        public const string invoicenumber = "invoicenumber";
        /// <summary>
        /// invoicenumber, datedelivered, duedate and actualdeliveryon are invoice names.
        /// datedelivered and actualdeliveryon are separate keys, as is datefulfilled in the
        /// sales-order group.
        /// </summary>
        public const string datedelivered = "datedelivered";
        public const string duedate = "duedate";
        public const string actualdeliveryon = "actualdeliveryon";
        public const string invoiceispricelocked = "invoiceispricelocked";

        //Entity Equipment 
        public const string shippingtrackingnumber = "shippingtrackingnumber";

        //Entity PlugInType 
        public const string plugintype = "plugintype";
        /// <summary>
        /// plugintype and plugintypeid follow the id rule. plugintypeidunique further down adds the
        /// "unique" suffix and is a different key.
        /// </summary>
        public const string plugintypeid = "plugintypeid";
        public const string assemblyname = "assemblyname";
        /// <summary>
        /// typename holds "typename", the same text as strCrmTypeName in the logon part of Common
        /// Values. The two compare equal and cannot both be case labels in one switch.
        /// </summary>
        public const string typename = "typename";
        /// <summary>
        /// version differs from versionnumber and from revision elsewhere in the class; none of
        /// them is derived from another.
        /// </summary>
        public const string version = "version";

        //Entity PluginAssembly 
        public const string pluginassembly = "pluginassembly";
        /// <summary>
        /// pluginassemblyid follows the id rule; pluginassemblyidunique further down is a separate
        /// key.
        /// </summary>
        public const string pluginassemblyid = "pluginassemblyid";

        //Entity SdkMessageProcessingPlugInStep 
        public const string strategyid = "strategyid";

        //Entity Workflow 
        public const string workflow = "workflow";
        public const string workflowid = "workflowid";

        /* Entity ADN_addon Entities **/

        //Entity Rating 
        public const string rating = "adn_rating";
        /// <summary>
        /// In the custom rating group the identifiers drop the "adn" prefix that every value
        /// carries: rating holds "adn_rating" and starnumber holds "adn_starnumber". nameof on
        /// these members gives the bare identifier, not the stored name, so always use the value.
        /// </summary>
        public const string ratingid = "adn_ratingid";
        /// <summary>
        /// adntitle holds "adn_title" and is distinct from the plain title ("title") in the
        /// incident group; the same holds for adndescription versus description.
        /// </summary>
        public const string adntitle = "adn_title";
        public const string starnumber = "adn_starnumber";
        public const string ratingitemcount = "adn_ratingitemcount";
        public const string zenrenoid = "adn_zenrenoid";
        public const string assocentity = "adn_assocentity";

        //Entity RatingDetail
        public const string ratingdetail = "adn_ratingdetail";
        /// <summary>
        /// ratingdetail and ratingdetailid follow the id rule on their prefixed values:
        /// "adn_ratingdetail" + "id" = "adn_ratingdetailid".
        /// </summary>
        public const string ratingdetailid = "adn_ratingdetailid";
        public const string adndescription = "adn_description";

        //ENtity RatingAnswer 
        public const string ratinganswer = "adn_ratinganswer";
        /// <summary>
        /// The rating-answer values all carry "adn_". adncomment, adnemail and adncity are not
        /// interchangeable with comments, emailaddress or city, which lack the prefix.
        /// </summary>
        public const string ratinganswerid = "adn_ratinganswerid";
        public const string adncomment = "adn_comment";
        public const string ratingvalue = "adn_ratingvalue";
        public const string adnaddress = "adn_address";
        public const string adncity = "adn_city";
        public const string adnzip = "adn_zip";
        public const string adncountry = "adn_country";
        public const string adnemail = "adn_email";
        public const string adnphone = "adn_phone";

        //Entity ProductAssociation
        public const string adnaccountid = "adn_accountid";
        public const string adncontactid = "adn_contactid";
        public const string adnleadid = "adn_leadid";
        public const string adnproductid = "adn_productid";
        public const string adncampaignid = "adn_campaignid";
        #endregion

        #region Naming Common
        //Naming convention
        public const string owneridname = "owneridname";
        /// <summary>
        /// These names append "name", "type" or "yominame" to a base name: "ownerid" + "name" =
        /// "owneridname", "statecode" + "name" = "statecodename". Each is stored as its own key,
        /// separate from the base.
        /// </summary>
        public const string owneridtype = "owneridtype";
        public const string owneridyominame = "owneridyominame";
        public const string statecodename = "statecodename";
        public const string statuscodename = "statuscodename";
        #endregion 

        //Entity Person 
        public const string address1_addressid = "address1_addressid";
        /// <summary>
        /// These four suffixes complete the address1_ and address2_ sets begun in the person group;
        /// each prefix now has twenty-four suffixes in this class.
        /// </summary>
        public const string address1_addresstypecodename = "address1_addresstypecodename";
        public const string address1_postofficebox = "address1_postofficebox";
        public const string address1_shippingmethodcodename = "address1_shippingmethodcodename";
        public const string address2_addressid = "address2_addressid";
        public const string address2_addresstypecodename = "address2_addresstypecodename";
        public const string address2_postofficebox = "address2_postofficebox";
        public const string address2_shippingmethodcodename = "address2_shippingmethodcodename";

        //Entity Account 
        public const string deletionstatecode = "deletionstatecode";

        //Entity Competitor 
        public const string keyproduct = "keyproduct";
        /// <summary>
        /// Several competitor names share generic words (opportunities, overview, strengths,
        /// threats, weaknesses) that are also common variable names. Use them only as keys; they
        /// carry no meaning beyond their text.
        /// </summary>
        public const string opportunities = "opportunities";
        public const string overview = "overview";
        public const string referenceinfourl = "referenceinfourl";
        public const string reportedrevenue = "reportedrevenue";
        public const string reportedrevenue_base = "reportedrevenue_base";
        public const string reportingquarter = "reportingquarter";
        public const string reportingyear = "reportingyear";
        public const string strengths = "strengths";
        public const string threats = "threats";
        /// <summary>
        /// transactioncurrencyidname is transactioncurrencyid with "name" appended; yominame stands
        /// alone with no prefix.
        /// </summary>
        public const string transactioncurrencyidname = "transactioncurrencyidname";
        public const string weaknesses = "weaknesses";
        public const string winpercentage = "winpercentage";
        public const string yominame = "yominame";

        //Entity Campaign 
        public const string codename = "codename";
        /// <summary>
        /// The campaign money names expectedrevenue, othercost, totalactualcost and
        /// totalcampaignactivityactualcost each have a _base partner. istemplatename and
        /// typecodename extend istemplate and typecode with "name".
        /// </summary>
        public const string expectedresponse = "expectedresponse";
        public const string expectedrevenue = "expectedrevenue";
        public const string expectedrevenue_base = "expectedrevenue_base";
        public const string istemplate = "istemplate";
        public const string istemplatename = "istemplatename";
        public const string message = "message";
        public const string objective = "objective";
        public const string othercost = "othercost";
        public const string othercost_base = "othercost_base";
        public const string pricelistid = "pricelistid";
        public const string pricelistname = "pricelistname";
        public const string proposedend = "proposedend";
        public const string proposedstart = "proposedstart";
        public const string totalactualcost = "totalactualcost";
        public const string totalactualcost_base = "totalactualcost_base";
        public const string totalcampaignactivityactualcost = "totalcampaignactivityactualcost";
        public const string totalcampaignactivityactualcost_base = "totalcampaignactivityactualcost_base";
        /// <summary>
        /// typecodename extends typecode. It is distinct from objecttypecodename and
        /// grouptypecodename in the resource-group part.
        /// </summary>
        public const string typecodename = "typecodename";

        //Entity CampaignActivity
        public const string campaignactivityid = "campaignactivityid";

        //Entity CampaignActivityItem 
        public const string campaignactivityitemid = "campaignactivityitemid";
        /// <summary>
        /// itemid and itemobjecttypecode pair an id with its type code, the same way
        /// regardingobjectid pairs with regardingobjecttypecode.
        /// </summary>
        public const string itemid = "itemid";
        public const string itemobjecttypecode = "itemobjecttypecode";

        //Entity CampaignItem
        public const string accountleads = "accountleads";
        /// <summary>
        /// accountleads is plural and accountleadid is singular with "id". The plural is not the id
        /// name, and no singular accountlead constant is defined.
        /// </summary>
        public const string accountleadid = "accountleadid";

        //Entity Entity All
        public const string versionnumber = "versionnumber";

        //Entity BulkOperation 
        public const string bulkoperationnumber = "bulkoperationnumber";
        /// <summary>
        /// bulkoperationnumber, errornumber, failurecount and successcount are bulk-operation
        /// names. createdrecordtypecode, regardingobjecttypecode and targetedrecordtypecode are
        /// three separate type-code keys.
        /// </summary>
        public const string createdrecordtypecode = "createdrecordtypecode";
        public const string errornumber = "errornumber";
        public const string failurecount = "failurecount";
        public const string isbilledname = "isbilledname";
        public const string operationtypecode = "operationtypecode";
        public const string parameters = "parameters";
        public const string regardingobjecttypecode = "regardingobjecttypecode";
        public const string successcount = "successcount";
        public const string targetedrecordtypecode = "targetedrecordtypecode";
        public const string targetmemberscount = "targetmemberscount";

        //Entity Equipment 
        public const string displayinserviceviews = "displayinserviceviews";
        /// <summary>
        /// equipmentid follows the id rule. displayinserviceviews, skills and timezonecode sit in
        /// the same grouping; timezonecode is distinct from utcconversiontimezonecode.
        /// </summary>
        public const string equipmentid = "equipmentid";
        public const string skills = "skills";
        public const string timezonecode = "timezonecode";

        //Entity Commitment 
        public const string commitment = "commitment";
        /// <summary>
        /// commitmentid follows the id rule; partyobjecttypecode is distinct from partyid and from
        /// objecttypecode.
        /// </summary>
        public const string commitmentid = "commitmentid";
        public const string partyobjecttypecode = "partyobjecttypecode";

        //Entity CustomerAddress 
        public const string city = "city";
        /// <summary>
        /// These plain customer-address names are the suffixes used by the address1_ and address2_
        /// keys, so "address2_" + postalcode gives "address2_postalcode". parentid has no prefixed
        /// form.
        /// </summary>
        public const string country = "country";
        public const string county = "county";
        public const string latitude = "latitude";
        public const string line1 = "line1";
        public const string line2 = "line2";
        public const string line3 = "line3";
        public const string longitude = "longitude";
        public const string parentid = "parentid";
        public const string postalcode = "postalcode";
        public const string postofficebox = "postofficebox";
        public const string primarycontactname = "primarycontactname";
        public const string stateorprovince = "stateorprovince";
        public const string upszone = "upszone";

        //Entity Discount 
        public const string abbreviation = "abbreviation";

        //Entity Incident 
        public const string timespent = "timespent";

        //BulkDeleteOperation 
        public const string bulkdeleteoperation = "bulkdeleteoperation";
        /// <summary>
        /// bulkdeleteoperationid follows the id rule. asyncoperationid is a separate key and
        /// matches the asyncoperation entity name further down plus "id".
        /// </summary>
        public const string asyncoperationid = "asyncoperationid";
        public const string bulkdeleteoperationid = "bulkdeleteoperationid";

        //Scheduled Report 
        public const string isrecurring = "isrecurring";
        public const string nextrun = "nextrun";

        //ExportHistory 
        public const string orderedquerysetxml = "orderedquerysetxml";
        /// <summary>
        /// orderedquerysetxml and processingqeindex are spelled exactly as stored. Copy them rather
        /// than retype them, since nothing checks the spelling of a string key.
        /// </summary>
        public const string processingqeindex = "processingqeindex";

        //OrganizationState
        public const string organizationui = "organizationui";

        //FormXmlBase
        public const string fieldxml = "fieldxml";
        /// <summary>
        /// formid and formidunique differ by the "unique" suffix; fieldxml and formxml are separate
        /// keys from formatxml in the metadata group.
        /// </summary>
        public const string formid = "formid";
        public const string formidunique = "formidunique";
        public const string formxml = "formxml";

        //Image Descriptor 
        public const string gridicon = "gridicon";
        /// <summary>
        /// The three icon names gridicon, largeentityicon and outlookshortcuticon are separate
        /// keys; none is derived from another.
        /// </summary>
        public const string largeentityicon = "largeentityicon";
        public const string outlookshortcuticon = "outlookshortcuticon";

        //Entity Metadata 
        public const string previewcolumnsetxml = "previewcolumnsetxml";
        /// <summary>
        /// previewcolumnsetxml and previewxml are distinct from columnsetxml and from each other.
        /// </summary>
        public const string previewxml = "previewxml";

        //Entity OrganizationStatistic 
        public const string organizationstatistic = "organizationstatistic";
        /// <summary>
        /// organizationstatistic and organizationstatisticid follow the id rule; hour, servername,
        /// statistictype and statisticvalue sit in the same grouping.
        /// </summary>
        public const string hour = "hour";
        public const string organizationstatisticid = "organizationstatisticid";
        public const string servername = "servername";
        public const string statistictype = "statistictype";
        public const string statisticvalue = "statisticvalue";

        //Entity Organization 
        public const string acknowledgementtemplateid = "acknowledgementtemplateid";
        /// <summary>
        /// The organization group holds many setting names. Several of them pair a prefix name with
        /// a counter name, for example caseprefix with currentcasenumber, and invoiceprefix with
        /// currentinvoicenumber. The tracking pair uses nexttrackingnumber instead of a current
        /// name. These pairs are matched only by wording.
        /// </summary>
        public const string allowaddressbooksyncs = "allowaddressbooksyncs";
        public const string allowautoresponsecreation = "allowautoresponsecreation";
        public const string allowautounsubscribe = "allowautounsubscribe";
        public const string allowautounsubscribeacknowledgement = "allowautounsubscribeacknowledgement";
        public const string allowmarketingemailexecution = "allowmarketingemailexecution";
        public const string allowofflinescheduledsyncs = "allowofflinescheduledsyncs";
        public const string allowoutlookscheduledsyncs = "allowoutlookscheduledsyncs";
        public const string allowunresolvedpartiesonemailsend = "allowunresolvedpartiesonemailsend";
        public const string allowwebexcelexport = "allowwebexcelexport";
        public const string amdesignator = "amdesignator";
        public const string basecurrencyid = "basecurrencyid";
        public const string blockedattachments = "blockedattachments";
        public const string bulkoperationprefix = "bulkoperationprefix";
        public const string calendartype = "calendartype";
        /// <summary>
        /// campaignprefix, caseprefix, contractprefix and the other prefix names are attribute
        /// names; the prefixes themselves are values stored on a record and do not appear in this
        /// class.
        /// </summary>
        public const string campaignprefix = "campaignprefix";
        public const string caseprefix = "caseprefix";
        public const string contractprefix = "contractprefix";
        public const string currencydecimalprecision = "currencydecimalprecision";
        public const string currencydisplayoption = "currencydisplayoption";
        public const string currencyformatcode = "currencyformatcode";
        public const string currentbulkoperationnumber = "currentbulkoperationnumber";
        public const string currentcampaignnumber = "currentcampaignnumber";
        public const string currentcasenumber = "currentcasenumber";
        public const string currentcontractnumber = "currentcontractnumber";
        public const string currentimportsequencenumber = "currentimportsequencenumber";
        public const string currentinvoicenumber = "currentinvoicenumber";
        public const string currentkbnumber = "currentkbnumber";
        public const string currentordernumber = "currentordernumber";
        public const string currentparsedtablenumber = "currentparsedtablenumber";
        public const string currentquotenumber = "currentquotenumber";
        public const string dateformatcode = "dateformatcode";
        public const string dateformatstring = "dateformatstring";
        public const string dateseparator = "dateseparator";
        public const string decimalsymbol = "decimalsymbol";
        public const string emailsendpollingperiod = "emailsendpollingperiod";
        public const string enablepricingoncreate = "enablepricingoncreate";
        public const string featureset = "featureset";
        public const string fiscalcalendarstart = "fiscalcalendarstart";
        public const string fiscalperiodformat = "fiscalperiodformat";
        public const string fiscalperiodtype = "fiscalperiodtype";
        public const string fiscalsettingsupdated = "fiscalsettingsupdated";
        public const string fiscalyeardisplaycode = "fiscalyeardisplaycode";
        public const string fiscalyearformat = "fiscalyearformat";
        public const string fiscalyearperiodconnect = "fiscalyearperiodconnect";
        public const string fullnameconventioncode = "fullnameconventioncode";
        public const string grantaccesstonetworkservice = "grantaccesstonetworkservice";
        public const string ignoreinternalemail = "ignoreinternalemail";
        public const string invoiceprefix = "invoiceprefix";
        public const string isappmode = "isappmode";
        public const string isduplicatedetectionenabled = "isduplicatedetectionenabled";
        public const string isduplicatedetectionenabledforimport = "isduplicatedetectionenabledforimport";
        public const string isduplicatedetectionenabledforofflinesync = "isduplicatedetectionenabledforofflinesync";
        public const string isduplicatedetectionenabledforonlinecreateupdate = "isduplicatedetectionenabledforonlinecreateupdate";
        public const string isfiscalperiodmonthbased = "isfiscalperiodmonthbased";
        public const string ispresenceenabled = "ispresenceenabled";
        public const string isregistered = "isregistered";
        public const string issopintegrationenabled = "issopintegrationenabled";
        public const string isvintegrationcode = "isvintegrationcode";
        public const string kbprefix = "kbprefix";
        public const string localeid = "localeid";
        public const string longdateformatcode = "longdateformatcode";
        public const string maxappointmentdurationdays = "maxappointmentdurationdays";
        public const string maximumtrackingnumber = "maximumtrackingnumber";
        public const string maxrecordsforexporttoexcel = "maxrecordsforexporttoexcel";
        public const string maxuploadfilesize = "maxuploadfilesize";
        public const string minaddressbooksyncinterval = "minaddressbooksyncinterval";
        public const string minofflinesyncinterval = "minofflinesyncinterval";
        public const string minoutlooksyncinterval = "minoutlooksyncinterval";
        public const string negativecurrencyformatcode = "negativecurrencyformatcode";
        public const string negativeformatcode = "negativeformatcode";
        public const string nexttrackingnumber = "nexttrackingnumber";
        public const string numberformat = "numberformat";
        public const string numbergroupformat = "numbergroupformat";
        public const string numberseparator = "numberseparator";
        public const string orderprefix = "orderprefix";
        public const string parsedtablecolumnprefix = "parsedtablecolumnprefix";
        public const string parsedtableprefix = "parsedtableprefix";
        public const string pmdesignator = "pmdesignator";
        public const string pricingdecimalprecision = "pricingdecimalprecision";
        public const string privilegeusergroupid = "privilegeusergroupid";
        public const string privreportinggroupid = "privreportinggroupid";
        public const string privreportinggroupname = "privreportinggroupname";
        public const string quoteprefix = "quoteprefix";
        public const string referencesitemapxml = "referencesitemapxml";
        public const string registrationxml = "registrationxml";
        public const string rendersecureiframeforemail = "rendersecureiframeforemail";
        public const string reportinggroupid = "reportinggroupid";
        public const string schemanameprefix = "schemanameprefix";
        public const string sharetopreviousowneronassign = "sharetopreviousowneronassign";
        public const string showweeknumber = "showweeknumber";
        public const string sitemapxml = "sitemapxml";
        public const string sortid = "sortid";
        public const string sqlaccessgroupid = "sqlaccessgroupid";
        public const string sqlaccessgroupname = "sqlaccessgroupname";
        public const string sqmenabled = "sqmenabled";
        public const string tagmaxaggressivecycles = "tagmaxaggressivecycles";
        public const string tagpollingperiod = "tagpollingperiod";
        public const string timeformatcode = "timeformatcode";
        public const string timeformatstring = "timeformatstring";
        public const string timeseparator = "timeseparator";
        public const string tokenexpiry = "tokenexpiry";
        public const string tokenkey = "tokenkey";
        public const string trackingprefix = "trackingprefix";
        public const string trackingtokenidbase = "trackingtokenidbase";
        public const string trackingtokeniddigits = "trackingtokeniddigits";
        public const string uniquespecifierlength = "uniquespecifierlength";
        public const string usergroupid = "usergroupid";
        public const string v3calloutconfighash = "v3calloutconfighash";
        public const string weekstartdaycode = "weekstartdaycode";
        public const string yearstartweekcode = "yearstartweekcode";

        //Entity LocalizedLabel 
        public const string languagecode = "languagecode";
        /// <summary>
        /// languagecode and languagecodename follow the "name" suffix rule. langid and localeid are
        /// different keys again.
        /// </summary>
        public const string languagecodename = "languagecodename";

        //Entity Metadata Shared Attribute 
        public const string revision = "revision";

        //Notification Chain 
        public const string notification = "notification";

        //Notification Event 
        public const string createdonstring = "createdonstring";
        /// <summary>
        /// createdonstring is createdon with "string" appended and is a separate key. eventdata,
        /// eventid, notificationid and notificationnumber sit under the notification-event heading.
        /// </summary>
        public const string eventdata = "eventdata";
        public const string eventid = "eventid";
        public const string notificationid = "notificationid";
        public const string notificationnumber = "notificationnumber";

        //Entity Report 
        public const string defaultfilter = "defaultfilter";
        /// <summary>
        /// defaultfilter and documentformat are report names; the report entity name is defined
        /// earlier, and reportid sits in a later report group.
        /// </summary>
        public const string documentformat = "documentformat";

        //EntityMailMergeTemplate 
        public const string mailmergetemplateid = "mailmergetemplateid";
        /// <summary>
        /// mailmergetemplateid follows the id rule. templatetypecode is distinct from typecode, and
        /// from templateid at the end of the class.
        /// </summary>
        public const string mailmergetype = "mailmergetype";
        public const string parameterxml = "parameterxml";
        public const string templatetypecode = "templatetypecode";

        //Metadata Base 
        public const string formatxml = "formatxml";
        /// <summary>
        /// formatxml, isactive and structurexml are metadata names. isactive is a key, not the
        /// Active state label in Common Values.
        /// </summary>
        public const string isactive = "isactive";
        public const string structurexml = "structurexml";

        //Entity KbArticle
        public const string commenttext = "commenttext";
        /// <summary>
        /// kbarticlecommentid follows the id rule; commenttext is distinct from comments.
        /// </summary>
        public const string kbarticlecommentid = "kbarticlecommentid";

        //Entity PluginAssembly 
        public const string path = "path";
        /// <summary>
        /// The plug-in assembly names are split over two headings: path, pluginassemblyidunique,
        /// sourcehash and sourcetype here, and publickeytoken a few lines down.
        /// </summary>
        public const string pluginassemblyidunique = "pluginassemblyidunique";
        public const string sourcehash = "sourcehash";
        public const string sourcetype = "sourcetype";

        //Entity PlugInType
        public const string culture = "culture";
        /// <summary>
        /// culture, friendlyname, isworkflowactivity and plugintypeidunique complete the plug-in
        /// type names begun earlier.
        /// </summary>
        public const string friendlyname = "friendlyname";
        public const string isworkflowactivity = "isworkflowactivity";
        public const string plugintypeidunique = "plugintypeidunique";

        //Entity PluginAssembly 
        public const string publickeytoken = "publickeytoken";

        //Import Log  
        public const string importlog = "importlog";

        //Import Job 
        public const string importjob = "importjob";
        /// <summary>
        /// importmapid, importmaptype and the source and target user-identifier names are
        /// import-job keys. Their long spellings differ in middle words only, so copy them exactly.
        /// </summary>
        public const string importmapid = "importmapid";
        public const string importmaptype = "importmaptype";
        public const string isvalidforimport = "isvalidforimport";
        public const string iswizardcreated = "iswizardcreated";
        public const string sourceuseridentifierforsourcecrmuserlink = "sourceuseridentifierforsourcecrmuserlink";
        public const string sourceuseridentifierforsourcedatasourceuserlink = "sourceuseridentifierforsourcedatasourceuserlink";
        public const string targetentity = "targetentity";
        public const string targetuseridentifierforsourcecrmuserlink = "targetuseridentifierforsourcecrmuserlink";

        //Import Log 
        public const string additionalinfo = "additionalinfo";
        /// <summary>
        /// These import-log names (additionalinfo, columnvalue, errordescription, headercolumn and
        /// others) are plain keys; importlogid follows the id rule for importlog.
        /// </summary>
        public const string columnvalue = "columnvalue";
        public const string errordescription = "errordescription";
        public const string headercolumn = "headercolumn";
        public const string importfileid = "importfileid";
        public const string importlogid = "importlogid";
        public const string linenumber = "linenumber";
        public const string logphasecode = "logphasecode";
        public const string sequencenumber = "sequencenumber";

        //Import Map 
        public const string importmap = "importmap";

        //Import Data 
        public const string data = "data";

        //Import Job 
        public const string importjobid = "importjobid";
        /// <summary>
        /// importjobid follows the id rule for importjob; startedon is distinct from completedon in
        /// the import-file group.
        /// </summary>
        public const string startedon = "startedon";

        //Import File 
        public const string importfile = "importfile";
        /// <summary>
        /// The import-file group pairs code and name keys for delimiters: datadelimitercode with
        /// datadelimitername, and fielddelimitercode with fielddelimitername. headerrow,
        /// additionalheaderrow and isfirstrowheader are three separate keys.
        /// </summary>
        public const string additionalheaderrow = "additionalheaderrow";
        public const string completedon = "completedon";
        public const string datadelimitercode = "datadelimitercode";
        public const string datadelimitername = "datadelimitername";
        public const string enableduplicatedetection = "enableduplicatedetection";
        public const string fielddelimitercode = "fielddelimitercode";
        public const string fielddelimitername = "fielddelimitername";
        public const string headerrow = "headerrow";
        public const string isfirstrowheader = "isfirstrowheader";
        public const string parsedtablecolumnsnumber = "parsedtablecolumnsnumber";
        public const string parsedtablename = "parsedtablename";
        public const string processcode = "processcode";
        public const string processingstatus = "processingstatus";
        public const string progresscounter = "progresscounter";
        public const string recordsownerid = "recordsownerid";
        public const string sourceentityname = "sourceentityname";
        public const string targetentityname = "targetentityname";
        public const string totalcount = "totalcount";
        public const string usesystemmap = "usesystemmap";

        //Import Data 
        public const string importdata = "importdata";
        /// <summary>
        /// importdataid follows the id rule for importdata. haserror and recordid sit in the same
        /// grouping; data, further up, is a separate key.
        /// </summary>
        public const string haserror = "haserror";
        public const string importdataid = "importdataid";
        public const string recordid = "recordid";

        //Import 
        public const string import = "import";
        /// <summary>
        /// import and importid follow the id rule; isimport and modecode sit with them.
        /// </summary>
        public const string importid = "importid";
        public const string isimport = "isimport";
        public const string modecode = "modecode";

        //Notification Chain 
        public const string sendnotification = "sendnotification";
        /// <summary>
        /// sendnotification and sequence are notification-chain names; sequence is distinct from
        /// sequencenumber in the import-log group.
        /// </summary>
        public const string sequence = "sequence";

        //Report 
        public const string bodybinary = "bodybinary";
        /// <summary>
        /// bodybinary, bodytext and bodyurl extend body, and each is its own key. The report flags
        /// iscustomreport, ispersonal and isscheduledreport are plain names.
        /// </summary>
        public const string bodytext = "bodytext";
        public const string bodyurl = "bodyurl";
        public const string customreportxml = "customreportxml";
        public const string iscustomreport = "iscustomreport";
        public const string ispersonal = "ispersonal";
        public const string isscheduledreport = "isscheduledreport";
        public const string parentreportid = "parentreportid";
        public const string queryinfo = "queryinfo";
        public const string reportid = "reportid";
        public const string reporttypecode = "reporttypecode";
        public const string schedulexml = "schedulexml";

        //Pod Object 
       
        public const string signaturedate = "signaturedate";
        /// <summary>
        /// The signature names differ only in their last word (date, id, lcid, majorversion,
        /// minorversion). signaturelcid is distinct from the logon LCID keys at the end.
        /// </summary>
        public const string signatureid = "signatureid";
        public const string signaturelcid = "signaturelcid";
        public const string signaturemajorversion = "signaturemajorversion";
        public const string signatureminorversion = "signatureminorversion";
        
        //Entity ResourceGroup ---
        public const string objecttypecodename = "objecttypecodename";
        /// <summary>
        /// objecttypecodename and grouptypecodename extend objecttypecode and grouptypecode with
        /// "name".
        /// </summary>
        public const string grouptypecodename = "grouptypecodename";

        //Entity ResourceGroupExpansion 
        public const string resourcegroupexpansion = "resourcegroupexpansion";
        /// <summary>
        /// resourcegroupexpansion and resourcegroupexpansionid follow the id rule; methodcode sits
        /// with them.
        /// </summary>
        public const string methodcode = "methodcode";
        public const string resourcegroupexpansionid = "resourcegroupexpansionid";

        //Entity ServiceAppoinment 
        public const string effortrequired = "effortrequired";
        /// <summary>
        /// effortrequired, groupobjectid, objectiveexpression, requiredcount and samesite are
        /// service-appointment names. effortrequired differs from effort in the activity-party
        /// group.
        /// </summary>
        public const string groupobjectid = "groupobjectid";
        public const string objectiveexpression = "objectiveexpression";
        public const string requiredcount = "requiredcount";
        public const string samesite = "samesite";

        //Entity ClientUpdate 
        public const string clientupdate = "clientupdate";
        /// <summary>
        /// clientupdate and clientupdateid follow the id rule; sqlscript sits with them.
        /// </summary>
        public const string clientupdateid = "clientupdateid";
        public const string sqlscript = "sqlscript";

        //Entity ConstraintBasedGroup 
        public const string constraintbasedgroupid = "constraintbasedgroupid";

        //Entity CustomerOpportunityRole 
        public const string customeropportunityroleid = "customeropportunityroleid";
        /// <summary>
        /// customeropportunityroleid and opportunityroleid are two separate id keys;
        /// opportunityroleidname, a few lines down, extends the second with "name".
        /// </summary>
        public const string opportunityroleid = "opportunityroleid";

        //Pod Object 
        public const string opportunitystatecode = "opportunitystatecode";
        /// <summary>
        /// opportunitystatecode and opportunitystatuscode are entity-prefixed keys that differ from
        /// statecode and statuscode. uniquedscid sits with them only by placement.
        /// </summary>
        public const string opportunitystatuscode = "opportunitystatuscode";
        public const string uniquedscid = "uniquedscid";

        //Entity Competitor 
        public const string opportunityroleidname = "opportunityroleidname";

        //Entity Document Index 
        public const string documentindex = "documentindex";
        /// <summary>
        /// documentid, documentindexid and documenttypecode are document-index keys; documentindex
        /// is the entity name, and searchtext and ispublished sit in the same grouping.
        /// </summary>
        public const string documentid = "documentid";
        public const string documentindexid = "documentindexid";
        public const string documenttypecode = "documenttypecode";
        public const string ispublished = "ispublished";
        public const string searchtext = "searchtext";

        //Entity AsyncOperation 
        public const string asyncoperation = "asyncoperation";
        /// <summary>
        /// The asyncoperation group holds workflow and scheduling names such as postponeuntil,
        /// recurrencepattern, retrycount and workflowstagename. primaryentitytype and
        /// primaryentitytypename follow the "name" suffix rule. This group is the last one inside
        /// the region opened at Entity User near the top of the class.
        /// </summary>
        public const string correlationid = "correlationid";
        public const string correlationupdatedtime = "correlationupdatedtime";
        public const string dependencytoken = "dependencytoken";
        public const string depth = "depth";
        public const string errorcode = "errorcode";
        public const string hostid = "hostid";
        public const string iswaitingforevent = "iswaitingforevent";
        public const string messagename = "messagename";
        public const string operationtype = "operationtype";
        public const string postponeuntil = "postponeuntil";
        public const string primaryentitytype = "primaryentitytype";
        public const string primaryentitytypename = "primaryentitytypename";
        public const string recurrencepattern = "recurrencepattern";
        public const string recurrencestarttime = "recurrencestarttime";
        public const string requestid = "requestid";
        public const string retrycount = "retrycount";
        public const string workflowactivationid = "workflowactivationid";
        public const string workflowisblocked = "workflowisblocked";
        public const string workflowstate = "workflowstate";
        public const string workflowstagename = "workflowstagename";
        #endregion

        #region Config
        //Entity Attribute 
        public const string strConfTypeCode = "typeCode";
        /// <summary>
        /// The configuration keys use mixed case, unlike the lowercase attribute names. The first
        /// several start with a small letter (typeCode, schemaName), and the rest start with a
        /// capital (Description, IsCustomField). Each identifier carries a strConf prefix its value
        /// lacks. strConfType holds "type", the same text as strCrmType.
        /// </summary>
        public const string strConfSchemaName = "schemaName";
        public const string strConfDisplayName = "displayName";
        public const string strConfDisplayMask = "displayMask";
        public const string strConfLabelName = "labelName";
        public const string strConfRequiredLevel = "requiredLevel";
        public const string strConfIntType = "intType";
        public const string strConfType = "type";
        /// <summary>
        /// strConfDescription holds "Description", which differs from description only in its first
        /// letter. An ordinal comparison keeps them apart, but a case-insensitive comparison treats
        /// them as the same key.
        /// </summary>
        public const string strConfDescription = "Description";
        public const string strConfIsCustomField = "IsCustomField";
        public const string strConfDefaultValue = "DefaultValue";
        public const string strConfValidForCreate = "ValidForCreate";
        public const string strConfValidForRead = "ValidForRead";
        public const string strConfValidForUpdate = "ValidForUpdate";
        public const string strConfAttributeOf = "AttributeOf";
        #endregion

        #region Common Values
        //Common states 
        public const string Open = "Open";
        /// <summary>
        /// Each state appears as a text label and an int, matched only by their names. The ints
        /// repeat: StateOpen, StateActive and StateDraft are all 0, so an int alone does not say
        /// which state is meant. statuscode_active is the string "1", not an int, so it never
        /// equals one of these int constants without a conversion.
        /// </summary>
        public const int StateOpen = 0;
        public const string Active = "Active";
        public const int StateActive = 0;
        /// <summary>
        /// StateQuoteActive is 1, while StateActive is 0. Code that checks quote states should use
        /// the quote members: a quote compared against StateActive would look for 0.
        /// </summary>
        public const int StateQuoteActive = 1;
        public const string Draft = "Draft"; 
        public const int StateDraft = 0;
        public const string Inactive = "Inactive";
        /// <summary>
        /// StateInactive, StateQualified, StateClosed, StateCompleted, StateResolved and StateWon
        /// all hold 1. StateSubmitted, StateDisabled, StateCanceled, StateDisqualified and
        /// StateLost all hold 2. Two equal-valued int constants cannot both be case labels in one
        /// switch.
        /// </summary>
        public const int StateInactive = 1;        
        public const string Qualified = "Qualified";
        public const int StateQualified = 1;
        public const string Closed = "Closed";
        public const int StateClosed = 1;
        /// <summary>
        /// StateQuoteClosed is 3, while StateClosed is 1. For a quote, comparing against
        /// StateClosed would test for 1, which equals StateQuoteActive instead.
        /// </summary>
        public const int StateQuoteClosed = 3;
        public const string Completed = "Completed";
        public const int StateCompleted = 1;
        public const string Submitted = "Submitted"; 
        public const int StateSubmitted = 2;
        public const string Disabled = "Disabled";
        public const int StateDisabled = 2;
        public const string Canceled = "Canceled";
        public const int StateCanceled = 2;
        public const string Disqualified = "Disqualified";
        public const int StateDisqualified = 2;
        public const string Lost = "Lost";
        public const int StateLost = 2;
        public const string Resolved = "Resolved";
        public const int StateResolved = 1;
        public const string Won = "Won";
        public const int StateWon = 1;
        /// <summary>
        /// StateQuoteWon is 2, while StateWon is 1. The three quote-specific values are
        /// StateQuoteActive 1, StateQuoteWon 2 and StateQuoteClosed 3.
        /// </summary>
        public const int StateQuoteWon = 2;
        public const string Scheduled = "Scheduled";
        /// <summary>
        /// StateScheduled and StateFulfilled both hold 3, and StateInvoiced holds 4, the highest
        /// state value in the class.
        /// </summary>
        public const int StateScheduled = 3;
        public const string Fulfilled = "Fulfilled";
        public const int StateFulfilled = 3;
        public const string Invoiced = "Invoiced";
        public const int StateInvoiced = 4;

        //Common custom element 
        public const string InternalRowTypecode = "__typecode";
        /// <summary>
        /// Every internal row key starts with two underscores. No other value in this class starts
        /// with an underscore, so these keys cannot collide with any attribute name listed here.
        /// </summary>
        public const string InternalRowFormat = "__formatted";
        public const string InternalRowDate = "__date";
        public const string InternalRowTime = "__time";
        public const string InternalRowVal = "__val";

        //Common defaults 
        public const string statuscode_active = "1";

        /// <summary>
        /// strBr is the HTML line-break element as literal text; inserting it into HTML output adds
        /// a break, while plain-text output shows the characters as written.
        /// </summary>
        public const string strBr = "<br />";

        //CRM Logon
        public const string strCrmMark = "ucrm";

        //CRM Logon ID 
        public const string strCrmID = "id";

        //CRM Logon Type and Type Name
        public const string strCrmTypeName = "typename";
        /// <summary>
        /// The logon keys hold short lowercase strings whose identifiers start with str.
        /// strCrmTypeName holds "typename", the same text as typename, and strCrmType holds "type",
        /// the same text as strConfType. Each pair compares equal and cannot share one switch.
        /// </summary>
        public const string strCrmType = "type";

        //Organization Id Attributes
        public const string strOrgName = "orgname";

        //Locale Id Attributes
        public const string strUserLCID = "userlcid";
        /// <summary>
        /// strUserLCID and strOrgLCID hold "userlcid" and "orglcid". They are separate keys from
        /// langid, localeid, languagecode and signaturelcid elsewhere in the class.
        /// </summary>
        public const string strOrgLCID = "orglcid";

        //CRM Exception SOAP Fault Code 
        public const string ObjectNotFound = "0x80040217";
        #endregion

        /// <summary>
        /// These last names stand after Common Values without a heading. ispersonalname extends
        /// ispersonal with "name", subjectpresentationxml extends presentationxml with "subject",
        /// and templateid pairs with the entity name template defined earlier.
        /// </summary>
        public const string generationtypecode = "generationtypecode"; 
        public const string ispersonalname = "ispersonalname"; 
        public const string presentationxml = "presentationxml"; 
        public const string subjectpresentationxml = "subjectpresentationxml"; 
        public const string templateid = "templateid"; 
    }


}
