/*
 * Turns a semicolon-separated license key into typed fields and decides from them whether the
 * license may be used right now. The constructor reads the key by position; keyword matches in the
 * usage and rights positions choose a LicenseType and a RightsCheckType. IsValid applies the
 * rights check first, which for CRM licenses asks for a live user count through the base class. It
 * then applies the license type check: an in-memory run counter against its limit, or today's date
 * against the start date plus a number of months. Info builds display text from the same fields,
 * IncrementUsageCounter advances the counter that the run check reads, and ExpiringLicense adds a
 * combined expiry flag.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace SELTATIX.ServerControls
{
    /// <summary>
    /// Callback shape that takes a license and returns an int; IsCrmOk treats the int it gets back
    /// from the base class as the number of users in use and compares it with NbUsers.
    /// </summary>
    public delegate int ExternalLicenseCountHandler(TELVELORBaseLicense lic);
 
    /// <summary>
    /// Every field is set once by the constructor and never written again, except the usage
    /// counter, which only IncrementUsageCounter changes.
    /// </summary>
    public class TELVELOREncryptedLicense : TELVELORBaseLicense
	{
        /// <summary>
        /// Replaced, in lower case, by key position 4 on every successful construction, because a
        /// key needs at least ten entries to be accepted.
        /// </summary>
        private string _usageType = "Demo";

        private string _rights    = "NoRights";

        private DateTime  _dateStart = DateTime.MinValue;
        /// <summary>
        /// This construction-time value never survives a successful constructor, because position 9
        /// is always present and overwrites it with start plus months.
        /// </summary>
        private DateTime  _dateLimit = DateTime.Now;

        private string    _LicensingVersion;
        private string    _product;
        private string    _assembly;
        private string    _version;
        private string    _date;

        private string    _company;
        private string    _PIN;

        /// <summary>
        /// Used only to compute _dateLimit and not read anywhere else.
        /// </summary>
        private int        _monthsLimit;
        private int        _usageLimit;
        /// <summary>
        /// Starts at zero for each new instance and is held only in memory, so every instance
        /// counts runs from scratch.
        /// </summary>
        private int        _usageCount;
        private int        _NbUsers;

        /// <summary>
        /// Stays Demo when the usage text contains none of the keywords the constructor looks for.
        /// </summary>
        private LicenseType _LicenceCheck = LicenseType.Demo;

        /// <summary>
        /// Stays NoCheck when the rights text contains none of the keywords the constructor looks
        /// for, and IsValid then lets the rights step pass.
        /// </summary>
        private RightsCheckType _RightCheck = RightsCheckType.NoCheck;

        /// <summary>
        /// Only CRMLimited can make the rights step of IsValid fail; the other values pass it
        /// unconditionally.
        /// </summary>
        public enum RightsCheckType
        { 
            NoCheck=0,
            FixUserNumberLimit,
            Unlimited,
            CRMLimited
        }

        public RightsCheckType RightCheck
        {
            get { return _RightCheck; }
        }
        
        /// <summary>
        /// Chosen by keyword in the constructor; in IsValid, Demo and Full always pass, while
        /// RunLimited and TimeLimited consult their expiry checks.
        /// </summary>
        public enum LicenseType
        { 
            Demo=1,
            Full,
            TimeLimited,
            RunLimited
        }

        public LicenseType LicenceCheck
        {
            get { return _LicenceCheck; }
        }

        public DateTime DateStart
        {
            get { return _dateStart; }
        }

        public DateTime DateLimit
        {
            get { return _dateLimit; }
        }

        public int UsageLimit
        {
            get { return _usageLimit; }
        }

        public int UsageCount
        {
            get { return _usageCount; }
        }

        public int NbUsers
		{ 
            get { return _NbUsers; }
        }

        public string Product
        {
            get { return _product; }
        }

        public string Company
        {
            get { return _company; }
        }

        public string AssemblyName
        {
            get { return _assembly; }
        }

		public string AssemblyVersion
		{ 
            get { return _version; }
        }

        public string UsageType
        {
            get { return _usageType; }
        }

        public bool IsDemo
        {
            get
            {
                // The lowercase step is redundant with the case-insensitive search that follows;
                // any usage text containing "demo" anywhere, such as "fulldemo", counts as demo.
                string demo = this._usageType.ToLower(CultureInfo.InvariantCulture);
                return !(demo.IndexOf("demo", StringComparison.InvariantCultureIgnoreCase) == -1);
            }
        }

        public string Rights
        {
            get { return _rights; }
        }

        public string PIN
        {
	        get { return _PIN;}
        }

        /// <summary>
        /// The text contains HTML line breaks, so it is meant for markup output, and the
        /// placeholder order is fixed: company, product, type text, rights, PIN, user count.
        /// </summary>
        public override string Info
        {
            get
            {
                string info = string.Empty;

				string formatInfo = "{0} Product : {1}<br />License : {2}<br />Rights : {3}<br />PIN : {4}<br />NbUsers : {5}";

                try
                {
                    try
                    {
                        // A non-empty resource string replaces the built-in format; it must use
                        // only placeholders {0} to {5}, or string.Format below throws and the
                        // outer catch turns that into a LicenseException.
                        string formatRes = AssemblyResourceManager.GetString("SELTATIX_LICENSE_FMT");
                        if (! string.IsNullOrEmpty(formatRes) ) { formatInfo = formatRes; }
                    }
                    catch (Exception ex)
                    {
                        // A resource lookup failure is only traced, and the built-in format stays
                        // in use.
                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError,
																    string.Format(CultureInfo.InvariantCulture,
																				    "[E]TELVELOREncryptedLicense Info format string ex: {0}", ex),
                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                    }

                    string type = string.Empty;

                    // The type text shows the limits that matter for the license type, for example
                    // "run 3 :: 10" for a run-limited license with 3 uses of 10 counted.
                    if (this.LicenceCheck == LicenseType.RunLimited)
                    {
                        type = string.Format("{0} {1} :: {2}", this.UsageType, this.UsageCount, this.UsageLimit);
                    }
                    else if (this.LicenceCheck == LicenseType.TimeLimited)
                    {
                        // The {1:d} and {2:d} formats use the current culture's short date
                        // pattern, so this text differs between cultures.
                        type = string.Format("{0} {1:d} :: {2:d}", this.UsageType, this.DateStart, this.DateLimit);
                    }
                    else 
                        type = this.UsageType;

				    info = string.Format(formatInfo, this.Company, this.Product, type, this.Rights, this.PIN, this.NbUsers);
                }
                catch (Exception ex)
                {
                    // Any formatting failure is traced with the license type and full key, then
                    // rethrown as a LicenseException that wraps the original error.
                    string errString = string.Format("[E]TELVELOREncryptedLicense Info Type: {0}, Key: {1}, ex: {2}.", 
                                                            this.LicensedType, this.LicenseKey, ex);
                    Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                errString, 
                                                                TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                    throw new LicenseException(this.LicensedType, null, errString, ex);
                }
				
                return info;
            }
        }

		/// <summary>
		/// Each read fires the external count through the base class, so IsValid queries the count
		/// again on every call for a CRM license.
		/// </summary>
		public  bool IsCrmOk
		{
			get { 
					int nbCurrentUsers 
                        = TELVELORBaseLicense.OnExternalLicenseCountEvent(this);
					// Reaching the limit exactly is allowed: with NbUsers 10, a count of 10 passes
					// and a count of 11 fails.
					return ( nbCurrentUsers <= NbUsers );
				} 
		}

		/// <summary>
		/// Strictly greater than, so with a limit of 5, a count of 5 is still valid and the sixth
		/// increment expires it.
		/// </summary>
		public  bool IsRunExpired
		{
			get { return ( this.UsageCount > this.UsageLimit ) ;}
		}

		public  bool IsTimeExpired
		{
			get { 
                    // Only the date part of the current time is compared, but DateLimit keeps
                    // whatever time of day the parsed start date had.
                    DateTime src = DateTime.Now.Date; 
                    // Example: a start date on day 31 with a one-month limit gives a DateLimit on
                    // the last day of a shorter following month, because AddMonths clamps the day,
                    // and the license expires on the day after that.
                    return ( src > this.DateLimit ) ; 
                }
		}

        /// <summary>
        /// Validity is two gates in sequence, rights then license type, and the second gate is
        /// reached only when the first one passes.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                
                bool retVal = false;
                
                
                // Only the CRM case does real work here; a CRM license over its user count fails
                // at this point, whatever its license type.
                switch (this.RightCheck)
                { 
                    case RightsCheckType.CRMLimited:
                        retVal = 
                            this.IsCrmOk ;
                        break;
                    case RightsCheckType.FixUserNumberLimit:
                        retVal = true;
                        break;
                    case RightsCheckType.Unlimited:
                        retVal = true;
                        break;
                    default:
                        retVal = true;
                        break;
                }
                
                // Skipping this step when the rights check has failed keeps the result false.
                if ( retVal )
			    {
				    switch (LicenceCheck)
				    {
					    case LicenseType.Demo		: retVal = true;break;
					    case LicenseType.Full		: retVal = true;break;
					    // Depends on IncrementUsageCounter having been called for each use;
					    // without any calls, a run license stays valid as long as its limit is
					    // zero or more.
					    case LicenseType.RunLimited	: retVal = ! IsRunExpired;break;
					    // With a limit of zero months, DateLimit equals the start date, so the
					    // license fails from the day after its start date.
					    case LicenseType.TimeLimited: retVal = ! IsTimeExpired;break;
					    default						: retVal = true;break;

				    }
			    }
                return retVal;
            }
        }

        /// <summary>
        /// Key positions are 0 for the version, then product, assembly, version, usage type,
        /// rights, start date, company, PIN and month count at 1 to 9, with optional usage limit at
        /// 10 and user count at 11; any further entries are ignored.
        /// </summary>
        public TELVELOREncryptedLicense(Type type, string key) : base(type, key)
        { 
	        string sKey = key;string errString;string currVal;
		    // Empty entries are dropped before positions are counted, so a key like "a;;b" puts
		    // "b" at position 1, and one missing field shifts every later field down by one.
		    string[] license = sKey.Split(new char[] {';'},StringSplitOptions.RemoveEmptyEntries);

            // Ten entries guarantee positions 0 to 9 exist, so the start date and month count are
            // always parsed; without positions 10 and 11, the usage limit and user count stay 0.
            if (license.Length < 10)
                {
                    errString = string.Format("[E]TELVELOREncryptedLicense Ctor Invalid license Key, Type: {0}, Key: {1}", type, key);
			
                    Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                errString, 
                                                                TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

                    throw new LicenseException(type, null, errString);
                }
                
                this._LicensingVersion = license[0];
                
                if (string.IsNullOrEmpty(this._LicensingVersion))
                { 
                        errString = string.Format("[E]TELVELOREncryptedLicense Ctor Incorrect license version, Type: {0}, Key: {1}, LicensingVersion: {2}", 
																    type, key, this._LicensingVersion);
				
                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                    errString,
                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

                        throw new LicenseException(type, null, errString);
                }
                
                // Starts at 1 because position 0 was handled above; cases are processed in key
                // order, so the start date at 6 is always set before the month count at 9 uses it.
                for (int i=1;i<license.Length;i++)
                {    
                        currVal = license[i];
                        switch (i)
                        {
                            case 1://RightProductName
                                this._product = currVal;
			                    Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                            string.Format(CultureInfo.InvariantCulture,
																                        "[V]TELVELOREncryptedLicense Ctor Product: {0}",
																                         currVal),
                                                                            TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                                                        
	                            break;
                            case 2:// Assembly
                                this._assembly = currVal;	
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                string.Format(CultureInfo.InvariantCulture,
																			                "[V]TELVELOREncryptedLicense Ctor Assembly: {0}",
																			                currVal),
                                                                                TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                                                                
					            break;
                            case 3:
                                this._version = currVal;
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																                                "[V]TELVELOREncryptedLicense Ctor Version: {0}",
																                                currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
				                break;
                            case 4://UsageType
                                // The keyword checks below run in sequence and the last match
                                // wins, so "full-run" becomes RunLimited and "runtime" becomes
                                // TimeLimited.
                                this._usageType = currVal.ToLower(CultureInfo.InvariantCulture);
                                string usage  = this._usageType;
                                if (usage.IndexOf("demo", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._LicenceCheck = LicenseType.Demo; }
                                if (usage.IndexOf("full", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._LicenceCheck = LicenseType.Full; }
                                if (usage.IndexOf("run", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._LicenceCheck = LicenseType.RunLimited; }
                                if (usage.IndexOf("time", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._LicenceCheck = LicenseType.TimeLimited; }
                                
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																                                "[V]TELVELOREncryptedLicense Ctor UsageType: {0}", 
																                                currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                                                                    
				                break;
                            case 5:
                                // ProductRights
                                this._rights = currVal.ToLower(CultureInfo.InvariantCulture); 
                                string rights  = this._rights;
                                // The last match wins here too, so text containing both
                                // "unlimited" and "crm" gives CRMLimited; "fixed" is overridden by
                                // either of the others.
                                if (rights.IndexOf("fixed", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._RightCheck = RightsCheckType.FixUserNumberLimit; }
                                if (rights.IndexOf("unlimited", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._RightCheck = RightsCheckType.Unlimited; }
                                if (rights.IndexOf("crm", StringComparison.InvariantCultureIgnoreCase) != -1)
                                { this._RightCheck = RightsCheckType.CRMLimited; }
                                
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																                                "[V]TELVELOREncryptedLicense Ctor Rights: {0}", 
																                                currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

				                break;
                            case 6:
                                this._date = currVal;
                                try
                                {
                                    // Uses invariant date rules, so month-first text such as
                                    // MM/dd/yyyy parses the same way on every machine; a parse
                                    // failure stops construction with a LicenseException.
                                    this._dateStart = DateTime.Parse(this._date, CultureInfo.InvariantCulture.DateTimeFormat);
                                }
                                catch(Exception ex)
                                {
                                    errString = string.Format("[E]TELVELOREncryptedLicense Ctor Bad DateStart: {0}, ex: {1}", 
																currVal, ex);
			                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                                        errString, 
                                                                                        TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

                                    throw new LicenseException(type, null, errString, ex);
                                }
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense Ctor Date: {0}", 
																	                             currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

				                break;
                            case 7:
                                this._company = currVal;
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense Ctor Company: {0}", 
																	                             currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);

                                break;
                                
                            case 8://PIN
                                this._PIN = currVal.ToString(CultureInfo.InvariantCulture);
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense Ctor PIN: {0}", 
																	                             currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                break;
                            case 9://MonthsLimit
                                try
                                {
                                   this._monthsLimit =	Int32.Parse(currVal, CultureInfo.InvariantCulture);
                                   // DateLimit is derived here from the start date parsed at
                                   // position 6, for example a start date plus 12 months gives the
                                   // same day one year later; a non-integer value, or a month
                                   // count that pushes the date out of range, ends construction
                                   // with a LicenseException.
                                   this._dateLimit = this._dateStart.AddMonths(this._monthsLimit);
                                }
                                catch(Exception ex)
                                {
                                    errString = string.Format("[E]TELVELOREncryptedLicense Ctor Bad MonthsLimit: {0}, ex: {1}", 
																currVal, ex);
			                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                                        errString, 
                                                                                        TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
			                        throw new LicenseException(type, null, errString, ex);
                                }
                                
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense Ctor MonthsLimit: {0}", 
																	                            currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                break;
                            case 10: //UsageLimit
                                try
                                {
                                    // A non-integer value ends construction with a
                                    // LicenseException; a negative limit makes a run-limited
                                    // license expired from the start, because a count of 0 is
                                    // already greater.
                                    this._usageLimit = Int32.Parse(currVal, CultureInfo.InvariantCulture);
                                }
                                catch(Exception ex)
                                {
                                    errString = string.Format("[E]TELVELOREncryptedLicense Ctor Bad UsageLimit: {0}, ex: {1}", 
																currVal, ex);
			                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                                        errString, 
                                                                                        TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
			                        throw new LicenseException(type, null, errString, ex);
                                }
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense UsageLimit: {0}", 
																	                            currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                break;
                                
                            case 11: 
                                try
                                {
                                    // Read by IsCrmOk as the maximum allowed user count; when the
                                    // key has no position 11, it stays 0, so any positive external
                                    // count fails the CRM check.
                                    this._NbUsers = Int32.Parse(currVal, CultureInfo.InvariantCulture);
                                }
                                catch(Exception ex)
                                {
                                    errString = string.Format("[E]TELVELOREncryptedLicense Ctor Bad NbUSers: {0}, ex: {1}", 
																currVal, ex);
			                        Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceError, 
                                                                                        errString, 
                                                                                        TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
			                        throw new LicenseException(type, null, errString, ex);
                                }
                                Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                                    string.Format(CultureInfo.InvariantCulture,
																	                            "[V]TELVELOREncryptedLicense Ctor NbUSers: {0}", 
																	                             currVal),
                                                                                    TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
                                
                                break;
                    
                            default:break;
                        }
                }
        }
        
        /// <summary>
        /// The only writer of the usage counter; callers increment it once per use before checking
        /// IsValid or IsExpired, and it is virtual so subclasses can count differently.
        /// </summary>
        public virtual void IncrementUsageCounter()
		{
		    this._usageCount++;
		    Trace.WriteLineIf(TELVELORBaseLicense.LicenseTraceSwitch.Sw.TraceVerbose, 
                                                                        string.Format(CultureInfo.InvariantCulture,
																				        "[V]TELVELOREncryptedLicense IncrementUsageCounter _usageCount: {0}", 
																				        this._usageCount),
                                                                        TELVELORBaseLicense.LicenseTraceSwitch.Sw.Info);
		}
    
    }

    /// <summary>
    /// Adds a single expiry flag on top of the parsed license; construction and parsing are exactly
    /// those of the base class.
    /// </summary>
    public class ExpiringLicense : TELVELOREncryptedLicense
    {
        public ExpiringLicense(Type type, string key) : base(type, key)
        { 
             
        }

        public bool IsExpired
        {
            get
            {
                // Both checks apply whatever the LicenceCheck is, so a Full license whose key
                // gives a usage limit of 0 reports expired after one increment, and a zero-month
                // limit expires it after its start day.
                return ( this.IsTimeExpired || this.IsRunExpired );
            }
        }
    
    }
 

}
