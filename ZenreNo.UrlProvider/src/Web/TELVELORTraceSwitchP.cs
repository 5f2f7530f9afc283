/*
 * Extends TraceSwitch with a default name and description, and adds a category string for trace
 * lines.
 */
using System.Diagnostics;
using System.Security;

namespace ZenreNo.Web
{
    public class TELVELORTraceSwitchP : TraceSwitch
    {
        #region Constructors
        public TELVELORTraceSwitchP() : base("DefaultTraceP", "Base Trace Switch for Providers methods") { }
        public TELVELORTraceSwitchP(string nm, string des) : base(nm, des) { }
        #endregion

        #region Properties
        /// <summary>
        /// Combines display name and current level, for example "UrlBuilderProviderTrace-Verbose"
        /// when the switch is at Verbose.
        /// </summary>
        public string Info { get { return string.Format("{0}-{1}", DisplayName, Level); } }
        #endregion
    }
}
