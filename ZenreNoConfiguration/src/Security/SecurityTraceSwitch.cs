using System;
using System.Diagnostics;

namespace ZenreNo.Diagnostics
{
    /// <summary>
    /// Trace switch whose level is read from system.diagnostics/switches under its name.
    /// </summary>
    public class ADNTraceSwitch : TraceSwitch
    {
        public ADNTraceSwitch() : base("DefaultTrace", "Base Trace Switch") { }
        public ADNTraceSwitch(string nm, string des) : base(nm, des) { }
        /// <summary>Trace category such as "SecurityTrace-Verbose".</summary>
        public string Info { get { return String.Format("{0}-{1}", DisplayName, Level); } }
    }
}

namespace ZenreNo.Security
{
    using ZenreNo.Diagnostics;

    public class SecurityTraceSwitch
    {
        public static ADNTraceSwitch Sw = new ADNTraceSwitch("SecurityTrace", "Trace Switch for Security");
    }
    public class AuthenticationTrace
    {
        public static ADNTraceSwitch Sw = new ADNTraceSwitch("AuthenticationTrace", "Trace Switch for Authentication");
    }
}
