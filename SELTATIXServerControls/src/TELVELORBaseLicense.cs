/*
 * Wraps a licensed type and its key string as a License object, and passes an optional
 * license-count request to whatever handler is attached to a static event. The constructor only
 * stores the type and key. LicenseKey and Info both return that key, and IsValid is true here, so
 * subclasses override Info and IsValid to add checks. The event is shared by every instance.
 * Callers can test IsExternalLicenseCountEventOk first and then call OnExternalLicenseCountEvent,
 * which returns -1 when no handler is attached.
 */
namespace SELTATIX.ServerControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;

    public class TELVELORBaseLicense : License
    {
        #region Private fields

        private Type _type;
        private string _key;

        #endregion

        #region External License Count

        /// <summary>
        /// Static, so one subscription serves every license; with several handlers attached, the
        /// delegate call returns only the last handler's result.
        /// </summary>
        public static event ExternalLicenseCountHandler LicenseCountEvent;

        public static bool IsExternalLicenseCountEventOk()
        {
            if (LicenseTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicense IsExternalLicenseCountEventOk LicenseCountEvent != null: {0}", (LicenseCountEvent != null)), LicenseTraceSwitch.Sw.Info);

            return (LicenseCountEvent != null);
        }

        public static int OnExternalLicenseCountEvent(TELVELORBaseLicense lic)
        {
            if (LicenseTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicense OnExternalLicenseCountEvent Lic: {0}", lic), LicenseTraceSwitch.Sw.Info);

            // Stays -1 when no handler is attached, so callers can tell that case from a handler's
            // answer.
            int retVal = -1;

            if (LicenseCountEvent != null)
            {
                if (LicenseTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicense OnExternalLicenseCountEvent Calling: {0}", LicenseCountEvent.Target), LicenseTraceSwitch.Sw.Info);

                retVal = LicenseCountEvent(lic);

                if (LicenseTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicense OnExternalLicenseCountEvent ret: {0}", retVal), LicenseTraceSwitch.Sw.Info);
             }

            return retVal;
        }

        #endregion

        #region Constructor

        public TELVELORBaseLicense(Type type, string key) 
        {
            _type = type;
            _key = key;
            if (LicenseTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicense constructor Type: {0}, Key: {1}", type, key), LicenseTraceSwitch.Sw.Info);
        }

        #endregion

        #region TELVELORBaseLicense Properties

        public override string LicenseKey
        {
            get { return _key; } 
        }


        public Type LicensedType
        {
            get { return _type; }
        }

        public virtual string Info
        {
            get { return _key; }
        }

        /// <summary>
        /// Always true in the base class. The provider's ValidateLicense rejects a license only
        /// when this returns false, so overriding it is how expiry takes effect.
        /// </summary>
        public virtual bool IsValid
        {
            get { return true; }
        }
        #endregion

        /// <summary>The licence switch, also reachable as TELVELORBaseLicense.LicenseTraceSwitch.</summary>
        public class LicenseTraceSwitch
        {
            /// <summary>
            /// Forwards to the namespace-level instance instead of creating a new switch, so both
            /// names read and set the same level.
            /// </summary>
            public static TELVELORTraceSwitch0 Sw { get { return SELTATIX.ServerControls.LicenseTraceSwitch.Sw; } }
        }

        #region LicenseProvider Members

        /// <summary>
        /// Nothing to release: the license holds only a Type and a string.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion
    }
}
