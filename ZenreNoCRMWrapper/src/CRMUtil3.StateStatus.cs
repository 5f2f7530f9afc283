/*
 * Reads and changes the state and status of CRM3 records for CRMUtil3. State and status lookups
 * build an EntityConfig on wrapper3 for the entity, read the "statecode" or "statuscode" attribute
 * metadata, and scan its Options by Description or OptionValue. When a state name is not among the
 * metadata descriptions, GetStateFromEnum supplies a fixed name-to-number table as a fallback. The
 * setters then send SetStateContactRequest, SetStateDynamicEntityRequest or
 * FulfillSalesOrderRequest through wrapper3's adminExecuteRaw (or userExecuteRaw for contacts).
 * Most methods trace and swallow errors inside their try blocks and return false, -1, an empty
 * string or a possibly empty list, while SetContactState rethrows.
 */
#define DBG 

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Web.Services.Protocols;
using System.Xml.XPath;

using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;




using ZenreNo.CRMWrapper.CRM3Server;

#pragma warning disable 1591

namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Utilities
	/// </summary>
	/// <remarks>
	/// see also
	/// http://msdn.microsoft.com/en-us/library/aa540343%28v=crm.5%29.aspx
	/// don't forget (see CRM help)
	/// http://msdn.microsoft.com/en-us/library/aa464475.aspx
	/// http://msdn.microsoft.com/en-us/library/aa496462%28v=crm.5%29.aspx
	/// </remarks>
	public partial class CRMUtil3 : CRMUtil
	{
		/// <summary>Set contact state (for CRM3)</summary>
		/// <param name="dyn">Contact object</param>
		/// <param name="state">eState</param>
		/// <param name="status">Status value</param>
		/// <param name="isAdmin">If we must be an admin</param>
		public override void SetContactState(TELVELORDynContact dyn, TELVELORDynContact.ContactState state, int status, bool isAdmin)
		{
			// Every trace call is gated on the shared CRMTraceSwitch.Sw level, so the string
			// formatting only runs when verbose or error tracing is enabled.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 SetContactState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.",
				              dyn.fullname, state, status, isAdmin), CRMTraceSwitch.Sw.Info);
			// Unlike the other setters in this file, failures here are logged and then rethrown,
			// so callers see the exception instead of a false result.
			try
			{
				SetStateContactRequest req = new SetStateContactRequest();
				// The request targets the contact by its contactid Guid; the rest of dyn is only
				// used for the trace text above.
				req.EntityId = dyn.contactid;
				
				//valeurs déjà connues pour Contact dans l'enumeration
				req.ContactState = (CRM3Server.ContactState)state;
				
				// valeur déduite de l'état (Quote, Campaign, Contact)
				req.ContactStatus = status;
				
				// isAdmin only selects which wrapper3 execute path carries the request; the
				// request itself is identical either way.
				if(isAdmin) wrapper3.adminExecuteRaw(req);
				else wrapper3.userExecuteRaw(req);
			}
			catch(Exception ex)
			{
            	if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
            		String.Format( CultureInfo.InvariantCulture, "[E]CRMUtil3 SetContactState ex: {0}", ex.ToString()), CRMTraceSwitch.Sw.Info);
            	// A bare throw keeps the original stack trace of the exception after it has been
            	// logged.
            	throw;
			}
		}

		/// <summary>Set dynamic state operation</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eId">Entity Id</param>
		/// <param name="eState">State value as a String</param>
		/// <param name="eStatus">Status value as a String</param>
		/// <returns>true if ok</returns>
		public bool SetStateOperationRaw(string EntName, Guid eId, string eState, string eStatus)
		{
			// Entry trace for the overload that takes the status as text.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 SetStateOperationRaw BEG EntName: {0},eId: {1}, eState: {2}, eStatus: {3}.",
				              EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
			
			// Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
			// text; this runs outside any try, so that exception reaches the caller rather than
			// becoming a false result. The variable holds the status, despite its name.
			int iState = Convert.ToInt32(eStatus);
			// Delegates to the integer-status overload, which does all metadata matching and the
			// request itself.
			return SetStateOperationRaw(EntName, eId, eState, iState);
		}
		
		/// <summary>Set dynamic state operation</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eId">Entity Id</param>
		/// <param name="eState">State value as a String</param>
		/// <param name="eStatus">Status value as an Integer</param>
		/// <returns>true if ok</returns>
		public bool SetStateOperationRaw(string EntName, Guid eId, string eState, int eStatus)
		{
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 SetStateOperationRaw BEG EntName: {0},eId: {1}, eState: {2}, eStatus: {3}.",
				              EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
			
			// Stays false unless the request is built and executed without an exception; every
			// caught failure leaves it false.
			bool ok = false;
			
			// The request names the state by its Description text, not by number, so every path
			// below must end with a Description taken from the metadata.
			SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();

			//retrieve possibles values from metadata
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			// The EntityConfig construction and both casts sit outside the try, so a missing
			// "statecode" entry or metadata of another type throws to the caller instead of
			// returning false.
			CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
			CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;
			try
			{
				// Tracks whether any metadata option has supplied req.State; both lookup passes
				// and the final check depend on it.
				bool bFound = false;
				// First pass: exact, case-sensitive match of eState against each option's
				// Description.
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
                	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
	                	string.Format(CultureInfo.InvariantCulture, 
	                	              "[V]CRMUtil3 SetStateOperationRaw InvariantName: {0}, Value: {1}", 
	                	              state.Description, state.OptionValue), 
	                	              CRMTraceSwitch.Sw.Info);

					// String == compares ordinally, so "active" does not match a Description of
					// "Active".
					if(state.Description == eState)
					{
						req.State = state.Description;
						bFound = true;
						break;
					}
				}
				
				// Second pass runs only when no Description matched, translating the name to a
				// number through the fixed table.
				if(!bFound)
				{
					// For example, EntName "quote" and eState "Closed" give 3; the loop below then
					// takes the Description of the option whose OptionValue is 3.
					int istateint = GetStateFromEnum(EntName, eState);
					// -1 is the table's not-found value, so an unknown name skips the numeric scan
					// and falls to the false return.
					if(istateint != -1)
					{
                    	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                 			String.Format(CultureInfo.InvariantCulture, 
                 			              "[V]CRMUtil3 SetStateOperationRaw trying with intvalue: {0}.", 
                 			              istateint), CRMTraceSwitch.Sw.Info);
                 		
						// Numeric scan over the same Options list, matching on OptionValue instead
						// of Description.
						foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
						{
							if(state.OptionValue == istateint)
							{
								req.State = state.Description;
								bFound = true;
								break;
							}
						}
					}
					
					// Neither the name nor the table value matched any option, so nothing is sent.
					if(!bFound)
					{
                    	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                 			"[V]CRMUtil3 SetStateOperationRaw State END not found return.", CRMTraceSwitch.Sw.Info);
						// Returning here skips the END trace below, so the only log of this
						// outcome is the preceding verbose line.
						return false;
					}
				}
				
				// The status number is passed through unchecked; it is not compared against the
				// "statuscode" metadata here.
				req.Status = eStatus;
				// The Moniker identifies the record by entity name plus Guid, as required by the
				// dynamic-entity form of the request.
				req.Entity = new Moniker();
				req.Entity.Name = EntName;
				req.Entity.Id = eId;
				// This overload always executes as admin, whatever the caller's rights; the
				// response object is not read afterwards.
				SetStateDynamicEntityResponse res = (SetStateDynamicEntityResponse)wrapper3.adminExecuteRaw(req);
	            // Reached only when adminExecuteRaw returned without throwing.
	            ok = true;			
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged with the fault's Detail text, which carries the server's
				// error description.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOptionRaw  sex: {0}-{1}", 
					              sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper-level errors are logged and swallowed, leaving ok false.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOptionRaw  wx: {0}", 
					              wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other exception is also swallowed, so callers only learn of failure through
				// the false return and the trace.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOptionRaw  ex: {0}", 
					              ex), CRMTraceSwitch.Sw.Info);
			}

			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 SetStateOperationRaw END ret: {0}", ok), 
				              CRMTraceSwitch.Sw.Info);
			// True only after a request that did not throw; false on no match or on any caught
			// failure.
			return ok;
		}

		/// <summary>Set dynamic state operation</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eId">Entity Id</param>
		/// <param name="eState">State value as an Integer</param>
		/// <param name="eStatus">Status value as an Integer</param>
		/// <returns>true if ok</returns>
		public override bool SetStateOperation(string EntName, Guid eId, int eState, int eStatus)
		{
			// Entry trace for the variant that takes both state and status as numbers.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 SetStateOperation BEG EntName: {0},eId: {1}, eState: {2}, eStatus: {3}.",
				              EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
			
			// Stays false unless the request executes without an exception.
			bool ok = false;
			
			// State must still be sent as a Description, so the numeric eState is translated
			// through the metadata below.
			SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();

			//retrieve possibles values from metadata
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			// As in SetStateOperationRaw, metadata loading and casts are outside the try and throw
			// to the caller on failure.
			CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
			CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;
			try
			{
				// Set when an option with the requested number is found.
				bool bFound = false;
				// Single pass matching OptionValue against eState; unlike the string overload
				// there is no fallback to GetStateFromEnum.
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
                	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
	                	String.Format(CultureInfo.InvariantCulture, 
	                	              "[V]CRMUtil3 SetStateOperation InvariantName: {0}, Value: {1}", 
	                	              state.Description, state.OptionValue), 
	                	              CRMTraceSwitch.Sw.Info);

					// For example, eState 1 picks whichever option has OptionValue 1 and sends its
					// Description as the state.
					if(state.OptionValue == eState)
					{
						req.State = state.Description;
						bFound = true;
						break;
					}
				}
				
				// An unknown state number returns false without sending a request or writing the
				// END trace.
				if(!bFound)
					return false;
				
				// The status number is sent as given; DefaultStatusCodeForStateCode can supply a
				// matching value for the chosen state.
				req.Status = eStatus;
				// The target record is named by entity name and Guid in a Moniker.
				req.Entity = new Moniker();
				req.Entity.Name = EntName;
				req.Entity.Id = eId;
				
				// Always runs as admin; the response is not inspected.
				SetStateDynamicEntityResponse res = (SetStateDynamicEntityResponse)wrapper3.adminExecuteRaw(req);
	            // Only reached when execution did not throw.
	            ok = true;			
			}
			catch (SoapException sex)
			{
				// Logs the SOAP fault together with its Detail text and leaves ok false.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOption  sex: {0}-{1}", 
					              sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOption  wx: {0}", 
					              wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other failure is logged and swallowed, so the method returns false.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 SetStateOption  ex: {0}", 
					              ex), CRMTraceSwitch.Sw.Info);
			}

			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 SetStateOperation END ret: {0}", ok), 
				              CRMTraceSwitch.Sw.Info);
			// True only when a matching state was found and the request completed.
			return ok;
		}
		
		/// <summary>Get all states (as a ordered list with Key:value, Value:text)</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>A list of key value pairs</returns>
		public override SortedList<int, string> GetAllStateCodes(string EntName)
		{
			// Entry trace for the state listing.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetAllStateCodes BEG EntName: {0}.",
				              EntName), CRMTraceSwitch.Sw.Info);
			
			// Keys are state numbers and values are descriptions; SortedList keeps them ordered by
			// number, so options listed as (1,"Inactive"), (0,"Active") come back as 0 then 1.
			SortedList<int, string> a = new SortedList<int, string>();
			SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();
			
			// Only the EntityConfig construction is outside the try here; the metadata fetch and
			// casts below are inside it, so their failures return an empty list instead of
			// throwing.
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			try
			{
				// Reads the "statecode" attribute and expects state-typed metadata.
				CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
				CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
					// SortedList.Add throws ArgumentException on a duplicate OptionValue; the
					// generic catch then swallows it and the entries added so far are returned.
					a.Add(state.OptionValue, state.Description);
                	// DefaultStatus is traced for each option but not stored in the result.
                	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
	                	String.Format(CultureInfo.InvariantCulture, 
	                	              "[V]CRMUtil3 GetAllStateCodes Description: {0} OptionValue: {1} DefaultStatus: {2}", 
	                	              state.Description, state.OptionValue, state.DefaultStatus), 
	                	              CRMTraceSwitch.Sw.Info);
				}
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged with their Detail text; the list built so far is still
				// returned.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes sex: {0}-{1}", 
					              sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors leave whatever entries were added before the failure.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes wx: {0}", 
					              wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Other failures, including a duplicate key, are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes ex: {0}", 
					              ex), CRMTraceSwitch.Sw.Info);
			}

			// The count lets the trace show how many states were returned, zero after an early
			// failure.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetAllStateCodes END Count: {0}", a.Count), 
				              CRMTraceSwitch.Sw.Info);
			// Never null; it may be empty or partial after a caught error.
			return a;
		}
		
		/// <summary>Get all statuses possible (as a ordered list with Key:value, Value:text)</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>A list of key value pairs</returns>
		public override SortedList<int, string> GetAllStatusCodes(string EntName)
		{
			// Trace text in this method reuses the GetAllStateCodes label, so log lines from both
			// listings look alike.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetAllStateCodes BEG EntName: {0}.",
				              EntName), CRMTraceSwitch.Sw.Info);
			
			// Keys are status numbers and values are their descriptions, ordered by number.
			SortedList<int, string> a = new SortedList<int, string>();
			SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();
			
			// As in GetAllStateCodes, only EntityConfig construction can throw to the caller.
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			try
			{
				// Reads the "statuscode" attribute instead of "statecode", expecting status-typed
				// metadata.
				CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statuscode"].Content;
				CRM3Meta.StatusAttributeMetadata stateAttributeMetaData = (CRM3Meta.StatusAttributeMetadata)attributeMetaData;
				// Every status option of the entity is listed, across all states; there is no
				// filter by state.
				foreach(CRM3Meta.StatusOption status in stateAttributeMetaData.Options)
				{
					// A duplicate OptionValue makes Add throw, and the generic catch below returns
					// the entries gathered so far.
					a.Add(status.OptionValue, status.Description);
                	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
	                	String.Format(CultureInfo.InvariantCulture, 
	                	              "[V]CRMUtil3 GetAllStateCodes Description: {0} Option Value: {1}", 
	                	              status.Description, status.OptionValue), 
	                	              CRMTraceSwitch.Sw.Info);
				}
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged and the partial list is returned.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes sex: {0}-{1}", 
					              sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes wx: {0}", 
					              wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other exception is logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 GetAllStateCodes ex: {0}", 
					              ex), CRMTraceSwitch.Sw.Info);
			}

			// Traces the number of status entries collected.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetAllStateCodes END Count: {0}", a.Count), 
				              CRMTraceSwitch.Sw.Info);
			// Never null; empty or partial after a caught error.
			return a;
		}
		
		/// <summary>Get state code from enum</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eState">State code</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>-1 if not found</returns>
		public override int GetStateFromEnum(string EntName, string eState)
		{
			// Needs no server call: the answer comes only from the table below, with EntName used
			// only for comparison with "quote".
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetStateFromEnum  BEG EntName: {0}, eState: {1}",
				              EntName, eState), CRMTraceSwitch.Sw.Info);
			
			// -1 is returned for any name not in the table, including null and names differing
			// only by case.
			int resp = -1;
			
			// Exact, case-sensitive comparisons; only "Active", "Closed" and "Won" depend on the
			// entity, giving 1, 3 and 2 for "quote" and 0, 1 and 1 for every other entity name.
			if(eState=="Open") resp = 0;
			else if(eState=="Qualified") resp = 1;
			else if(eState=="Disqualified") resp = 2;
			else if(eState=="Active") resp = (EntName=="quote"? 1:0);
			else if(eState=="Draft") resp = 0;
			else if(eState=="Inactive") resp = 1;
			else if(eState=="Closed") resp = (EntName=="quote"? 3:1);
			else if(eState=="Canceled") resp = 2;
			else if(eState=="Lost") resp = 2;
			else if(eState=="Resolved") resp = 1;
			else if(eState=="Won") resp= (EntName=="quote"? 2:1);
			else if(eState=="Scheduled") resp = 3;
			else if(eState=="Completed") resp = 1;
			else if(eState=="Fulfilled") resp = 3;
			else if(eState=="Invoiced") resp = 4;
			
			// Exit trace records both the input and the number chosen.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 GetStateFromEnum  END EntName: {0}, eState: {1}, ret: {2}",
				              EntName, eState, resp), CRMTraceSwitch.Sw.Info);
			// Used by SetStateOperationRaw and StateCodeValueFromName as the fallback after their
			// metadata scans find no Description.
			return resp;
		}
		
		/// <summary>Get state value from name (query metadata)</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eState">State name</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>-1 if not found</returns>
		public override int StateCodeValueFromName(string EntName, string eState)
		{
			// Entry trace for the name-to-number lookup.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 StateCodeValueFromName BEG EntName: {0},eState: {1}.",
				              EntName, eState), CRMTraceSwitch.Sw.Info);
			
			
			// Metadata loading and the casts are outside the try, so their failures throw to the
			// caller rather than yielding -1.
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
			CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;

			// Remains -1 if the table fallback also finds nothing or a caught exception occurs
			// before it runs.
			int resp = -1;
			
			try
			{
				// Scans the state options for a Description equal to eState.
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
                	if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
	                	string.Format(CultureInfo.InvariantCulture, 
	                	              "[V]CRMUtil3 StateCodeValueFromName InvariantName: {0}, Value: {1}", 
	                	              state.Description, state.OptionValue), 
			                       	  CRMTraceSwitch.Sw.Info);

					// Case-sensitive exact match, as in SetStateOperationRaw.
					if(state.Description == eState)
					{
						resp = state.OptionValue;
						// Returning inside the loop skips the END trace below.
						return resp;
					}
				}
				
				// Not found in metadata, so the fixed table decides; for example "Invoiced" gives
				// 4 whether or not the entity has such a state.
				resp = GetStateFromEnum(EntName, eState);
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged and the method returns the current value of resp.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 StateCodeValueFromName  sex: {0}-{1}", 
					              sex, sex.Detail.InnerText),
					              CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 StateCodeValueFromName  wx: {0}", 
					              wex),
					              CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other failure is logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, 
					              "[E]CRMUtil3 StateCodeValueFromName  ex: {0}", ex),
					              CRMTraceSwitch.Sw.Info);
			}
			
			// This line runs on every path that did not return from the loop, including a
			// successful table lookup.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				"[V]CRMUtil3 StateCodeValueFromName END not found", CRMTraceSwitch.Sw.Info);
			// Either the table value or -1.
			return resp;
		}
		
		/// <summary>Get state name from value (query metadata)</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eState">State value</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>Empty string if not found</returns>
		public override string StateCodeNameFromValue(string EntName, int eState)
		{
			// Entry trace for the number-to-name lookup.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 StateCodeNameFromValue BEG EntName: {0},eState: {1}.",
				              EntName, eState), CRMTraceSwitch.Sw.Info);
			
			// Metadata loading is outside the try and throws to the caller on failure.
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
			CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;

			// Set only when a match is found; the not-found path returns String.Empty directly.
			String resp = String.Empty;
			try
			{
				// Returns the Description of the first option whose OptionValue equals eState;
				// there is no table fallback in this direction.
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
					if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture, 
						              "[V]CRMUtil3 StateCodeNameFromValue InvariantName: {0}, Value: {1}", 
						              state.Description, state.OptionValue), 
						              CRMTraceSwitch.Sw.Info);
					
					// Numeric equality on OptionValue; a value absent from the metadata falls
					// through to the empty result.
					if(state.OptionValue == eState)
					{
						resp = state.Description;
						// Early return skips the END trace.
						return resp;
					}
				}
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged and the empty string is returned.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 StateCodeNameFromValue sex: {0}-{1}", 
					              sex, sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 StateCodeNameFromValue wx: {0}", 
					              wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other failure is logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 StateCodeNameFromValue ex: {0}", 
					              ex), CRMTraceSwitch.Sw.Info);
			}

			// Reached when no option matched or an exception was caught.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				"[V]CRMUtil3 StateCodeNameFromValue END not found", CRMTraceSwitch.Sw.Info);
			// An empty string means no match or a failure; callers cannot tell these apart.
			return String.Empty;
		}
		
		/// <summary>Get default status code for a given state code (query metadata)</summary>
		/// <param name="EntName">Entity name (O2R_xx)</param>
		/// <param name="eState">State value</param>
		/// <remarks>Implemented for CRM3</remarks>
		/// <returns>-1 if not found</returns>
		public override int DefaultStatusCodeForStateCode(string EntName, int eState)
		{
			// Entry trace for the default-status lookup.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture,
				              "[V]CRMUtil3 DefaultStatusCodeForStateCode BEG EntName: {0},eState: {1}.",
				              EntName, eState), CRMTraceSwitch.Sw.Info);
			
			// Metadata loading sits outside the try, so a metadata failure throws to the caller.
			EntityConfig entityConfig = new EntityConfig(wrapper3, EntName);
			CRM3Meta.AttributeMetadata attributeMetaData = (CRM3Meta.AttributeMetadata)entityConfig["statecode"].Content;
			CRM3Meta.StateAttributeMetadata stateAttributeMetaData = (CRM3Meta.StateAttributeMetadata)attributeMetaData;

			// The status comes from the state option itself, so no "statuscode" metadata is read.
			try
			{
				// Finds the state option with the requested number and returns its DefaultStatus.
				foreach(CRM3Meta.StateOption state in stateAttributeMetaData.Options)
				{
					if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						string.Format(CultureInfo.InvariantCulture, 
						              "[V]CRMUtil3 DefaultStatusCodeForStateCode InvariantName: {0}, Value: {1}", 
						              state.Description, state.OptionValue), 
						              CRMTraceSwitch.Sw.Info);
					
					// The first option whose OptionValue equals eState wins.
					if(state.OptionValue == eState)
					{
						// The result can be passed as eStatus to SetStateOperation to move a
						// record into that state with its default status.
						return state.DefaultStatus;
					}
				}
			}
			catch (SoapException sex)
			{
				// SOAP faults are logged together with their Detail text.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					String.Format( CultureInfo.InvariantCulture, 
					              "[E]CRMUtil3 DefaultStatusCodeForStateCode  sex: {0}-{1}", 
					              sex, sex.Detail.InnerText),
					              CRMTraceSwitch.Sw.Info);
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, 
					              "[E]CRMUtil3 DefaultStatusCodeForStateCode  wx: {0}", 
					              wex),
					              CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// Any other exception is logged and swallowed, so the method returns -1.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, 
					              "[E]CRMUtil3 DefaultStatusCodeForStateCode  ex: {0}", ex),
					              CRMTraceSwitch.Sw.Info);
			}
			
			// Reached when no state option matched or an exception was caught.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				"[V]CRMUtil3 DefaultStatusCodeForStateCode END not found", CRMTraceSwitch.Sw.Info);
			// -1 covers both an unknown state and a caught failure.
			return -1;
		}
		

		/// <summary>Fulfill an order</summary>
		/// <param name="salesorderid">SalesOrderId</param>
		/// <param name="ordernumber">Order number</param>
		/// <param name="eStatus">Order Status</param>
		/// <param name="comment">Subject for close order</param>
		/// <remarks>
		/// fulfills the specified sales order OrderClose. 
		/// The fulfill drop date and time can be specified in this request message. 
		/// If not it reads the current date and time as the fulfill date.
		/// The status of the sales order can be specified in this request message. 
		/// If not, the property value is set to Fulfilled by default.
		/// </remarks>
		/// <returns>true if ok</returns>
		public override bool FulfillOrder(Guid salesorderid, string ordernumber, int eStatus, string comment)
		{
			// Entry trace; ordernumber and comment are not traced.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 FulfillOrder BEG salesorderid: {0}, eStatus: {1}",
				              salesorderid, eStatus), CRMTraceSwitch.Sw.Info);
			
			// Becomes true only when the fulfill request completes without an exception.
			bool ok = false;
			
			try
			{
				//http://msdn.microsoft.com/en-us/library/microsoft.crm.sdk.messages.fulfillsalesorderrequest.aspx
				
				orderclose ordclose = new orderclose();
				// The orderclose activity links to the order through a Lookup whose Value is the
				// order Guid and whose type names the "salesorder" entity.
				ordclose.salesorderid = new Lookup();
				ordclose.salesorderid.Value = salesorderid;
				ordclose.salesorderid.type = "salesorder";
				
				// The caller's comment becomes the subject of the close activity.
				ordclose.subject = comment;
				// The order number is copied onto the close activity as given.
				ordclose.ordernumber = ordernumber;
				// The request pairs the close activity with the target status number, which is not
				// checked against the metadata here.
				FulfillSalesOrderRequest req = new FulfillSalesOrderRequest();
				// The close activity is sent inside the request, not created separately
				// beforehand.
				req.OrderClose = ordclose;
				// eStatus is passed as given to the request.
				req.Status = eStatus;
				
				// Runs as admin; the response is not read.
				wrapper3.adminExecuteRaw(req);
	            // Only reached when execution did not throw.
	            ok = true;			
			}
			catch (CRMWrapperException wex)
			{
				// Wrapper errors are logged and swallowed.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					              "[E]CRMUtil3 FulfillOrder wx: {0}", wex), CRMTraceSwitch.Sw.Info);
			}
			catch (Exception ex)
			{
				// With no separate SOAP handler, SOAP faults land here and are logged without
				// their Detail text.
				if(CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture, 
					              "[E]CRMUtil3 FulfillOrder ex: {0}", ex), CRMTraceSwitch.Sw.Info);
			}

			// Exit trace records the outcome.
			if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture, 
				              "[V]CRMUtil3 FulfillOrder END ok: {0}.", ok), CRMTraceSwitch.Sw.Info);
			// True only when the request completed; false after any caught failure.
			return ok;
		}

	} // CRMUtil3
} // ZenreNo.CRMWrapper

#pragma warning restore 1591
