/*
 * Changes and looks up the state and status codes of CRM 4 records by building request objects and
 * sending them through wrapper4. The account and contact setters build a typed set-state request,
 * send it with admin or user rights, and trace and rethrow any failure. The generic setters read
 * the entity's "statecode" attribute metadata over the admin metadata channel and turn the
 * caller's state into one of its options' invariant names. They then send a dynamic-entity
 * set-state request as admin and report success as a bool instead of throwing. The lookup methods
 * read state or status options, either straight from metadata or through EntityConfig, and trace
 * and swallow errors, returning an empty list, -1 or String.Empty. All tracing depends on the
 * levels of CRMTraceSwitch.Sw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Web.Services.Protocols;


using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.CRMWrapper.CRM4Meta;


namespace ZenreNo.CRMWrapper
{
    public partial class CRMUtil4 : CRMUtil
    {
        /// <summary>
        /// Sets an account's state and status in one request. The choice between admin and user
        /// execution is left to the caller, and any failure is traced and rethrown, so a caller
        /// must catch exceptions instead of checking a return value.
        /// </summary>
        public override void SetAccountState(TELVELORDynAccount dyn, TELVELORDynAccount.AccountState state, int status,
                                             bool isAdmin)
        {
            if ( CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, 
                                  "[V]CRMUtil4 SetAccountState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.",
                                  dyn.name, state, status, isAdmin), CRMTraceSwitch.Sw.Info);
            }

            try
            {
                // The request carries only the record id, the state and the raw status, so nothing
                // else in dyn is read apart from the traced name.
                SetStateAccountRequest req = new SetStateAccountRequest();

                req.EntityId = dyn.accountid;
                // This is an enum-to-enum cast by underlying number, so
                // TELVELORDynAccount.AccountState and CRM4Server.AccountState must keep matching
                // numeric values for the intended state to reach the server.
                req.AccountState = (CRM4Server.AccountState) state;
                // The status number is not checked against the state here, so whether it fits the
                // chosen state is decided by the server.
                req.AccountStatus = status;

                // isAdmin picks which of the wrapper's execution channels sends the request, and
                // so under which identity the change is made.
                if (isAdmin)
                {
                    // The cast throws InvalidCastException if the wrapper returns a different
                    // response type, and the catch below traces that and rethrows it like any
                    // other failure.
                    SetStateAccountResponse setStateResponse =
                        (SetStateAccountResponse) wrapper4.adminExecuteRaw(req);
                }
                else
                {
                    SetStateAccountResponse setStateResponse = (SetStateAccountResponse) wrapper4.userExecuteRaw(req);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetAccountState ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                // A bare throw keeps the original stack trace, so callers see the server or cast
                // error itself and not a wrapped one.
                throw;
            }
        }
        /// <summary>
        /// Does the same job as SetAccountState for contacts: it builds a typed contact set-state
        /// request from the contact id, the state and the raw status, sends it as admin or user,
        /// and traces and rethrows on failure.
        /// </summary>
        public override void SetContactState(TELVELORDynContact dyn, TELVELORDynContact.ContactState state, int status,
                                             bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetContactState BEG fullname: {0}, state: {1}, status: {2}, isAdmin: {3}.",
                                  dyn.fullname, state, status, isAdmin), CRMTraceSwitch.Sw.Info);
            }

            try
            {
                SetStateContactRequest req = new SetStateContactRequest();

                req.EntityId = dyn.contactid;
                // This enum cast also works by underlying number, so the local ContactState and
                // the server's ContactState must keep the same numeric values.
                req.ContactState = (CRM4Server.ContactState) state;
                req.ContactStatus = status;

                if (isAdmin)
                {
                    SetStateContactResponse setStateResponse =
                        (SetStateContactResponse) wrapper4.adminExecuteRaw(req);
                }
                else
                {
                    SetStateContactResponse setStateResponse = (SetStateContactResponse) wrapper4.userExecuteRaw(req);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetContactState ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }
        }
        #region State/Status - netwide
        /// <summary>
        /// Accepts the status as text and forwards it to the integer overload, which does all the
        /// work.
        /// </summary>
        public bool SetStateOperationRaw(string EntName, Guid eId, string eState, string eStatus)
        {
            if(CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetStateOperationRaw BEG EntName: {0}, eId: {1}, eState: {2}, eStatus: {3}.",
                                  EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
            }
            // Convert.ToInt32 gives 0 for a null string and throws FormatException or
            // OverflowException for non-numeric or out-of-range text. That conversion runs before
            // any try block, so such an exception reaches the caller instead of turning into
            // false.
            int status = Convert.ToInt32(eStatus);
            return SetStateOperationRaw(EntName, eId, eState, status);
        }
        /// <summary>
        /// Sets a record's state from a state name. It first looks for an option whose invariant
        /// name equals eState, then falls back to the fixed table in GetStateFromEnum and matches
        /// by number. It returns true only when the admin set-state call completes without
        /// throwing.
        /// </summary>
        public bool SetStateOperationRaw(string EntName, Guid eId, string eState, int eStatus)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetStateOperationRaw BEG EntName: {0}, eId: {1}, eState: {2}, eStatus: {3}.",
                                  EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
            }
            bool bRet = false;

            // The request is created up front but only filled and sent once a matching state
            // option has been found.
            SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();

            // n1 retrievestate
            CRMWrapper.CRM4Meta.RetrieveAttributeRequest attReq1 = new CRMWrapper.CRM4Meta.RetrieveAttributeRequest();
            // The metadata lookup and the cast below sit outside the try block. A failed metadata
            // call, or an attribute that is not a StateAttributeMetadata, throws to the caller
            // instead of returning false.
            attReq1.EntityLogicalName = EntName;
            attReq1.LogicalName = "statecode";
            CRMWrapper.CRM4Meta.RetrieveAttributeResponse xmlResponse =
                (CRMWrapper.CRM4Meta.RetrieveAttributeResponse)
                wrapper4.adminMetaExecuteRaw(attReq1);
            CRMWrapper.CRM4Meta.AttributeMetadata zz = xmlResponse.AttributeMetadata;
            CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;
            try
            {
                bool match = false;
                // First pass: an exact, case-sensitive comparison of each option's invariant name
                // with eState. The first option that matches wins.
                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    if(CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 SetStateOperationRaw InvariantName: {0}, Value: {1}",
                                          so.InvariantName, so.Value.Value.ToString()), CRMTraceSwitch.Sw.Info);
                    }
                    if (so.InvariantName == eState)
                    {
                        req.State = so.InvariantName;
                        match = true;
                        break;
                    }
                }
                // no match found: try harder
                if(!match)
                {
                    // Second pass: the name is turned into a number through the fixed table. For
                    // example, eState "Closed" on "quote" gives 3, and the option whose value is 3
                    // supplies the invariant name that is sent. A name the table does not know
                    // gives -1, and the loop is skipped.
                    int intState = GetStateFromEnum(EntName, eState);
                    if(intState != -1)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(
                                String.Format(CultureInfo.InvariantCulture,
                                              "[V]CRMUtil4 SetStateOperationRaw trying with intvalue: {0}.",
                                              intState), CRMTraceSwitch.Sw.Info);
                        }
                        foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                        {
                            if (so.Value.Value == intState)
                            {
                                req.State = so.InvariantName;
                                match = true;
                                break;
                            }
                        }
                    }
                }
                // When neither pass finds an option, no request is sent and false is returned
                // directly, without the END trace written further down.
                if(!match)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            "[V]CRMUtil4 SetStateOperationRaw State END not found return.", CRMTraceSwitch.Sw.Info);
                    }
                    return false;
                }
                // The status is sent unchanged. Whether it is valid for the chosen state is left
                // to the server.
                req.Status = eStatus;
                // The moniker identifies the target record by entity logical name and id.
                req.Entity = new CRMWrapper.CRM4Server.Moniker();
                req.Entity.Name = EntName;
                req.Entity.Id = eId;
                // This generic path always uses the admin channel, whatever rights the calling
                // user has.
                SetStateDynamicEntityResponse setStateResponse =
                    (SetStateDynamicEntityResponse)
                    wrapper4.adminExecuteRaw(req);
                // bRet becomes true only after the call returns without an exception, so any
                // exception in this block leaves it false.
                bRet = true;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // Each of the three catch blocks only traces and then falls through, so a SOAP
                // fault, a wrapper exception or any other error inside the try ends as a false
                // result.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetStateOptionRaw  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMUtil4 SetStateOptionRaw  wx: {0}", wx),
                                    CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetStateOptionRaw  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if(CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetStateOperationRaw END ret: {0}", bRet), CRMTraceSwitch.Sw.Info);
            }

            return bRet;
        }
        /// <summary>
        /// Sets a record's state from its numeric state code. It matches the number against the
        /// values of the entity's "statecode" options and sends that option's invariant name along
        /// with eStatus as admin. Unlike the string overload it has no fallback table.
        /// </summary>
        public override bool SetStateOperation(string EntName, Guid eId, int eState, int eStatus)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetStateOperation BEG EntName: {0},eId: {1}, eState: {2}, eStatus: {3}.",
                                  EntName, eId, eState, eStatus), CRMTraceSwitch.Sw.Info);
            }

            bool bRet = false;

            SetStateDynamicEntityRequest req = new SetStateDynamicEntityRequest();

            // n1 retrievestate
            CRMWrapper.CRM4Meta.RetrieveAttributeRequest attReq1 = new CRMWrapper.CRM4Meta.RetrieveAttributeRequest();
            // As in SetStateOperationRaw, the metadata fetch and the cast happen before the try
            // block, so failures there reach the caller as exceptions.
            attReq1.EntityLogicalName = EntName;
            attReq1.LogicalName = "statecode";
            CRMWrapper.CRM4Meta.RetrieveAttributeResponse xmlResponse =
                (CRMWrapper.CRM4Meta.RetrieveAttributeResponse)
                wrapper4.adminMetaExecuteRaw(attReq1);
            CRMWrapper.CRM4Meta.AttributeMetadata zz = xmlResponse.AttributeMetadata;
            CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;
            try
            {
                bool match = false;
                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 SetStateOperation InvariantName: {0}, Value: {1}",
                                          so.InvariantName, so.Value.Value.ToString()), CRMTraceSwitch.Sw.Info);
                    }
                    // The match is on the option's numeric value. For example, eState 1 selects
                    // whichever option has value 1 and sends its invariant name.
                    if (so.Value.Value == eState)
                    {
                        req.State = so.InvariantName;
                        match = true;
                        break;
                    }
                }
                // With no option for that number, false is returned before anything is sent and
                // without the END trace.
                if (!match)
                {
                    return false;
                }
                req.Status = eStatus;
                req.Entity = new CRMWrapper.CRM4Server.Moniker();
                req.Entity.Name = EntName;
                req.Entity.Id = eId;
                SetStateDynamicEntityResponse setStateResponse =
                    (SetStateDynamicEntityResponse)
                    wrapper4.adminExecuteRaw(req);
                // true means only that the admin call returned without throwing. The response
                // itself is not inspected.
                bRet = true;
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                // As in the other setters, the catch blocks trace and swallow the error, so the
                // method reports the failure by returning false.
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetStateOption sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                                                  "[E]CRMUtil4 SetStateOption wx: {0}", wx),
                                    CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 SetStateOption ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 SetStateOperation END ret: {0}", bRet), CRMTraceSwitch.Sw.Info);
            }
            return bRet;
        }
        /// <summary>
        /// Builds a sorted map from state code value to the user's localized label, for the
        /// entity's "statecode" attribute. On any failure it returns whatever entries were
        /// collected before the error.
        /// </summary>
        public override SortedList<int,String> GetAllStateCodes(string EntName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetAllStateCodes BEG EntName: {0}.", EntName),
                    CRMTraceSwitch.Sw.Info);
            }
            // The list is created before the try block, so it is returned even when the metadata
            // call fails. In that case it is empty.
            SortedList<int, String> ssl = new SortedList<int, String>();

            CRMWrapper.CRM4Meta.RetrieveAttributeRequest attReq1 = new CRMWrapper.CRM4Meta.RetrieveAttributeRequest();
            attReq1.EntityLogicalName = EntName;
            attReq1.LogicalName = "statecode";
            // Unlike the setters, this method makes the metadata call inside the try block, so a
            // failed lookup yields an empty list and not an exception.
            try
            {
                CRMWrapper.CRM4Meta.RetrieveAttributeResponse xmlResponse =
                    (CRMWrapper.CRM4Meta.RetrieveAttributeResponse)
                    wrapper4.adminMetaExecuteRaw(attReq1);
                CRMWrapper.CRM4Meta.AttributeMetadata zz = xmlResponse.AttributeMetadata;
                CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;

                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    // SortedList.Add throws ArgumentException on a duplicate key. That exception
                    // is caught below, so a second option with the same value stops the loop and
                    // only the entries added before it are returned.
                    ssl.Add(so.Value.Value, so.Label.UserLocLabel.Label);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 GetAllStateCodes Description: {0} OptionValue: {1} DefaultStatus: {2}",
                                          so.Label.UserLocLabel.Label, so.Value,
                                          so.DefaultStatus), CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetAllStateCodes END Count: {0}", ssl.Count), CRMTraceSwitch.Sw.Info);
            }
            return ssl;
        }
        /// <summary>
        /// Works the same way as GetAllStateCodes but reads the "statuscode" attribute, returning
        /// status values mapped to localized labels. It returns an empty or partial list on
        /// failure.
        /// </summary>
        public override SortedList<int, String> GetAllStatusCodes(string EntName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetAllStateCodes BEG EntName: {0}.", EntName),
                    CRMTraceSwitch.Sw.Info);
            }
            SortedList<int, String> ssl = new SortedList<int, String>();

            CRMWrapper.CRM4Meta.RetrieveAttributeRequest attReq1 = new CRMWrapper.CRM4Meta.RetrieveAttributeRequest();
            attReq1.EntityLogicalName = EntName;
            attReq1.LogicalName = "statuscode";
            try
            {
                CRMWrapper.CRM4Meta.RetrieveAttributeResponse xmlResponse =
                    (CRMWrapper.CRM4Meta.RetrieveAttributeResponse)
                    wrapper4.adminMetaExecuteRaw(attReq1);
                CRMWrapper.CRM4Meta.AttributeMetadata zz = xmlResponse.AttributeMetadata;
                // The attribute is cast to StatusAttributeMetadata here, not
                // StateAttributeMetadata. A wrong attribute type throws InvalidCastException,
                // which the general catch swallows.
                CRMWrapper.CRM4Meta.StatusAttributeMetadata x = (CRMWrapper.CRM4Meta.StatusAttributeMetadata)zz;

                foreach (CRMWrapper.CRM4Meta.StatusOption so in x.Options)
                {
                    // Keys are status option values, so the list comes back sorted by number, not
                    // by label.
                    ssl.Add(so.Value.Value, so.Label.UserLocLabel.Label);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 GetAllStateCodes Description: {0} Option Value: {1}",
                                          so.Label.UserLocLabel.Label, so.Value),
                            CRMTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 GetAllStateCodes ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetAllStateCodes END Count: {0}", ssl.Count), CRMTraceSwitch.Sw.Info);
            }
            return ssl;
        }
        /// <summary>
        /// Maps a state name to a fixed numeric state code, with a few results that depend on the
        /// entity. It reads no metadata, and it serves as the fallback when no option's invariant
        /// name matches the name.
        /// </summary>
        public override int GetStateFromEnum(string EntName,string eState)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetStateFromEnum  BEG EntName: {0}, eState: {1}", EntName, eState),
                    CRMTraceSwitch.Sw.Info);
            }
            int rval = -1;
            // The switch compares exact strings, so case matters. For example, "closed" matches no
            // case and the method returns -1, which callers treat as unknown.
            switch (eState)
            {
                case "Open":
                    {
                        rval = 0;
                        break;
                    }
                case "Qualified":
                    {
                        rval = 1;
                        break;
                    }
                case "Disqualified":
                    {
                        rval = 2;
                        break;
                    }
                // "Active" gives 1 for "quote" and 0 for every other entity.
                case "Active":
                    {
                        if (EntName == "quote")
                            rval = 1;
                        else
                            rval = 0;
                        break;
                    }
                case "Draft":
                    {
                        rval = 0;
                        break;
                    }
                case "Inactive":
                    {
                        rval = 1;
                        break;
                    }
                // "Closed" gives 3 for "quote" and 1 for every other entity.
                case "Closed":
                    {
                        if (EntName == "quote")
                            rval = 3;
                        else
                            rval = 1;
                        break;
                    }
                case "Canceled":
                    {
                        rval = 2;
                        break;
                    }
                case "Lost":
                    {
                        rval = 2;
                        break;
                    }
                case "Resolved":
                    {
                        rval = 1;
                        break;
                    }
                // "Won" gives 2 for "quote" and 1 for every other entity.
                case "Won":
                    {
                        if (EntName == "quote")
                            rval = 2;
                        else
                            rval = 1;
                        break;
                    }
                case "Scheduled":
                    {
                        rval = 3;
                        break;
                    }
                case "Completed":
                    {
                        rval = 1;
                        break;
                    }
                case "Fulfilled":
                    {
                        rval = 3;
                        break;
                    }
                case "Invoiced":
                    {
                        rval = 4;
                        break;
                    }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 GetStateFromEnum  END EntName: {0}, eState: {1}, ret: {2}", EntName,
                                  eState, rval), CRMTraceSwitch.Sw.Info);
            }
            return rval;
        }

        /// <summary>
        /// Returns the numeric state code for a state name. It first takes the value of the option
        /// whose invariant name matches, and otherwise falls back to GetStateFromEnum, whose number
        /// is not checked against the metadata. It returns -1 on failure or when the name is
        /// unknown.
        /// </summary>
        public override int StateCodeValueFromName(string EntName,string eState)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 StateCodeValueFromName BEG EntName: {0},eState: {1}.", EntName,
                                  eState), CRMTraceSwitch.Sw.Info);
            }

            // The state metadata comes through EntityConfig, indexed by "statecode", instead of a
            // direct metadata request. Building it and casting it happen outside the try block, so
            // failures there throw to the caller.
            EntityConfig ecState = new EntityConfig(wrapper4, EntName);
            CRMWrapper.CRM4Meta.AttributeMetadata zz = ((CRMWrapper.CRM4Meta.AttributeMetadata)(ecState["statecode"].Content));
            CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;

            int stateCodeValue = -1;
            try
            {
                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 StateCodeValueFromName InvariantName: {0}, Value: {1}",
                                          so.InvariantName, so.Value.Value.ToString()), CRMTraceSwitch.Sw.Info);
                    }
                    // A match returns at once, skipping the END trace. Only the fallback path and
                    // the error path reach the final return.
                    if (so.InvariantName == eState)
                    {
                        return so.Value.Value;
                    }
                }
                // not found: try harder
                stateCodeValue = GetStateFromEnum(EntName, eState);
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeValueFromName  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeValueFromName  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeValueFromName  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 StateCodeValueFromName END ret: {0}.", stateCodeValue),
                    CRMTraceSwitch.Sw.Info);
            }
            // stateCodeValue stays -1 if an exception interrupts the loop or the fallback, and is
            // also -1 when GetStateFromEnum does not know the name.
            return stateCodeValue;
        }
        /// <summary>
        /// Returns the invariant name of the state option whose value equals eState, using
        /// EntityConfig metadata. It returns String.Empty when no option matches or a caught error
        /// occurs.
        /// </summary>
        public override string StateCodeNameFromValue(string EntName, int eState)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 StateCodeNameFromValue BEG EntName: {0},eState: {1}.", EntName,
                                  eState), CRMTraceSwitch.Sw.Info);
            }

            // As in StateCodeValueFromName, loading the metadata and casting it happen before the
            // try block, so those failures are not turned into String.Empty.
            EntityConfig ecState = new EntityConfig(wrapper4, EntName);
            CRMWrapper.CRM4Meta.AttributeMetadata zz = ((CRMWrapper.CRM4Meta.AttributeMetadata)(ecState["statecode"].Content));
            CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;

            try
            {
                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 StateCodeNameFromValue InvariantName: {0}, Value: {1}",
                                          so.InvariantName, so.Value.Value.ToString()), CRMTraceSwitch.Sw.Info);
                    }
                    if (so.Value.Value == eState)
                    {
                        // The first option with a matching value decides the result, so if several
                        // options share a value, the earliest one in metadata order wins.
                        return so.InvariantName;
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeNameFromValue  sex: {0}-{1}", sex, sex.Detail.InnerText),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeNameFromValue  wx: {0}", wx), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 StateCodeNameFromValue  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    "[V]CRMUtil4 StateCodeValueFromName END not found", CRMTraceSwitch.Sw.Info);
            }
            // An empty string serves as the "not found" result for both a missing value and a
            // caught exception, so callers cannot tell these apart.
            return String.Empty;
        }
        /// <summary>
        /// Returns the default status code that the metadata stores for a given numeric state code,
        /// reading options through EntityConfig. It returns -1 when no option has that value or a
        /// caught error occurs.
        /// </summary>
        public override int DefaultStatusCodeForStateCode(string EntName,int eState)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                                  "[V]CRMUtil4 DefaultStatusCodeForStateCode BEG EntName: {0},eState: {1}.",
                                  EntName, eState), CRMTraceSwitch.Sw.Info);
            }

            EntityConfig ecState = new EntityConfig(wrapper4, EntName);
            CRMWrapper.CRM4Meta.AttributeMetadata zz = ((CRMWrapper.CRM4Meta.AttributeMetadata)(ecState["statecode"].Content));
            // The metadata load and cast here are also outside the try block, so an entity without
            // usable "statecode" metadata throws to the caller.
            CRMWrapper.CRM4Meta.StateAttributeMetadata x = (CRMWrapper.CRM4Meta.StateAttributeMetadata)zz;
            
            try
            {
                foreach (CRMWrapper.CRM4Meta.StateOption so in x.Options)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture,
                                          "[V]CRMUtil4 DefaultStatusCodeForStateCode InvariantName: {0}, Value: {1}",
                                          so.InvariantName, so.Value.Value.ToString()), CRMTraceSwitch.Sw.Info);
                    }
                    if (so.Value.Value == eState)
                    {
                        // The first option whose value equals eState supplies the result. If its
                        // DefaultStatus holds no value, reading it throws, and the catch blocks
                        // turn that into the -1 below.
                        return so.DefaultStatus.Value;
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 DefaultStatusCodeForStateCode  sex: {0}-{1}", sex,
                                      sex.Detail.InnerText), CRMTraceSwitch.Sw.Info);
                }
            }
            catch (CRMWrapperException wx)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 DefaultStatusCodeForStateCode  wx: {0}", wx),
                        CRMTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[E]CRMUtil4 DefaultStatusCodeForStateCode  ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(
                    "[V]CRMUtil4 DefaultStatusCodeForStateCode END not found", CRMTraceSwitch.Sw.Info);
            }
            // -1 is the "not found" result, the same marker GetStateFromEnum and
            // StateCodeValueFromName use for an unknown state.
            return -1;
        }
        #endregion State/Status - netwide
    }
}
