/*
 * Two static classes hold CRM entity schema names as string constants: one for the standard
 * entities and one for the portal's own mail template entities.
 */
namespace ZenreNo.Utility
{
	/// <summary>Schema names of the CRM entities the record pickers know.</summary>
	public static class EntityName
	{
		/// <summary>
		/// Each constant's value matches its name, except activity, which maps to
		/// "activitypointer".
		/// </summary>
		public const string account = "account", activity = "activitypointer", annotation = "annotation", appointment = "appointment",
			businessunit = "businessunit", campaign = "campaign", campaignactivity = "campaignactivity", campaignresponse = "campaignresponse",
			contact = "contact", contract = "contract", discounttype = "discounttype", email = "email", incident = "incident", invoice = "invoice",
			kbarticle = "kbarticle", lead = "lead", letter = "letter", list = "list", opportunity = "opportunity", phonecall = "phonecall",
			pricelevel = "pricelevel", product = "product", queue = "queue", quote = "quote", salesorder = "salesorder", savedquery = "savedquery",
			serviceappointment = "serviceappointment", systemuser = "systemuser", task = "task", territory = "territory",
			transactioncurrency = "transactioncurrency", uom = "uom", uomschedule = "uomschedule", userquery = "userquery";
	}

	/// <summary>Schema names of the portal's own mail template entities.</summary>
	public static class CustomEntityName
	{
		/// <summary>
		/// The stored names carry the "adn_" prefix, but the constant names do not.
		/// </summary>
		public const string ContactMailTemplate = "adn_contactmailtemplate", LeadMailTemplate = "adn_leadmailtemplate",
			OrderMailTemplate = "adn_ordermailtemplate", AccountMailTemplate = "adn_accountmailtemplate";
	}
}
