/*
 * Holds small types used when installing entity customizations and when raising entity events.
 * These are a Major.Minor version that can be compared, an installer whose InstallInCrmServer runs
 * an entity's IFrame, form and site-map steps in order, and event argument classes for entity
 * events and localization requests. The installer's steps are chained, so a false result from one
 * step skips the rest and is returned.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace ZenreNo.CRMWrapper
{
    #region ZenreNo DllInstall
    public class DynDevVersion : IComparable<DynDevVersion>
    {
        public int Major;
        public int Minor;
        public string Comment;

        /// <summary>
        /// Orders by Major, then by Minor when the Majors match, and returns the difference. For
        /// example, 2.3 against 2.5 gives -2, 3.0 against 2.9 gives 1, and equal versions give 0.
        /// </summary>
        public int CompareTo(DynDevVersion o)
        {
            if (this.Major == o.Major)
                return this.Minor - o.Minor;
            return this.Major - o.Major;
        }

        public override string ToString()
        {
            // Formats as Major.Minor only and leaves out Comment, so Major 1 and Minor 4 print as
            // "1.4".
            return string.Format("{0}.{1}", this.Major, this.Minor);
        }
    }

    /// <summary>
    /// Installs the customizations of an Entity in the Crm server
    /// </summary>
    public class InstallDynEntity : ICrmInstaller
    {
        #region IInstaller Members
        public virtual DynEntity NewEntity(string schemaName, CRMWrapperBase wrapper)
        {
            // Returns null unless a derived class overrides it.
            return null;
        }

        public virtual Boolean InstallInCrmServer(int PortalID, Boolean isMainPortal, System.Collections.IDictionary stateSaver, CRMWrapperBase wrapper,
                  DynEntity dynEnt, Boolean publishCustom, Boolean publishSiteMap, Boolean publishIsv)
        {
            Boolean b = true;
            // A step runs only if the entity reports that capability and every earlier step
            // returned true. The site-map step also requires isMainPortal. An entity with none of
            // these capabilities gets true.
            if (dynEnt.HasIFrameBuilder)
                b = dynEnt.InsertIFrame(PortalID, stateSaver, publishCustom, publishSiteMap, publishIsv);

            if (b == true && dynEnt.HasFormCustomizer)
                b = dynEnt.CustomizeForm(stateSaver, publishCustom, publishSiteMap, publishIsv);

            if (b == true)
            {
                if (isMainPortal && dynEnt.HasZenreNoMenuExtension)
                    b = dynEnt.CompleteSiteMap(PortalID, stateSaver, publishCustom, publishSiteMap, publishIsv);
            }
            return b;
        }

        #endregion


    } // end class InstallDynEntity

    #endregion

    #region DynEntityEventArgs
    public class DynEntityEventArgs : EventArgs
    {
        /// <summary>
        /// Description of event
        /// </summary>
        public DynEntityEventType EvType;
        public DynEntity Sender;

        public DynEntityEventArgs(DynEntity sender, DynEntityEventType tp)
        {
            Sender = sender;
            EvType = tp;
        }
    }

    /// <summary>
    /// LCID value
    /// </summary>
    public class DynEntityLocalizeArgs : DynEntityEventArgs
    {
        public bool Found;
        public bool GetCrmValue;
        public String PropertyName = String.Empty;
        /// <summary>
        /// -1 and empty strings are the defaults until the constructor or a handler sets them;
        /// Found and GetCrmValue start as false.
        /// </summary>
        public int LCID = -1;
        public String Value = String.Empty;
        public String LocalizedValue = String.Empty;

        public DynEntityLocalizeArgs(DynEntity sender, string wPropertyName, int wLCID)
            : base(sender, DynEntityEventType.Localize)
        {
            PropertyName = wPropertyName; LCID = wLCID;
        }
    }
    #endregion

}
