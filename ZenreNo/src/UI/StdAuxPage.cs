/*
 * Supplies a base page for auxiliary edit pages that show one or two toolbars of standard action
 * buttons and route their clicks through validation, demo and permission checks to page events.
 * OnPreInit picks a master page and creates the chosen buttons through the property setters, which
 * give them IDs and culture-specific skins. OnInit places them in button placeholders found on the
 * page or its master, and InitButtons attaches click handlers, tooltips and confirmations. A click
 * then runs through a wrapper, a validating step and an OnXxx method that raises the matching
 * event before the cache is flushed and the user is redirected. ModuleID, ItemID, Module and the
 * module settings are read lazily from the "mid" and "itemid" request parameters and cached in
 * fields for the rest of the request.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Configuration;

using ZenreNo.Configuration;
using ZenreNo.UI.WebControls;
using ZenreNo.UI.DataTypes;
using ZenreNo.Core;
using ZenreNo.Settings;
using ZenreNo.Helpers;
using ZenreNo.Security;
using ZenreNo.Diagnostics;

using Trace2 = System.Diagnostics.Trace;

namespace ZenreNo.UI
{
	/// <summary>
	/// Derived pages choose their buttons through the constructor flags and do the real add,
	/// update, delete or custom work by subscribing to the events declared below. This class only
	/// gates those events with validation, demo and permission checks, and then flushes the cache
	/// and redirects.
	/// </summary>
	public class StdAuxPage : CRMPage
	{
   
        #region tool bar properties

        /// <summary>
        /// OnPreInit reads these flags to decide which buttons to create, and InitializeComponent
        /// reads them again to place those buttons, so they must not change between the two phases.
        /// Otherwise a button could be placed that was never created, or created without being
        /// placed.
        /// </summary>
        protected bool PageHasUpdateBtn = true;
        protected bool PageHasCancelBtn = true;
        protected bool PageHasSaveAndCloseBtn = true;
        /// <summary>
        /// Delete is the only action that is off by default. The four-flag constructor is the only
        /// code shown that turns it on.
        /// </summary>
        protected bool PageHasDeleteBtn;
        /// <summary>
        /// This field caches the label that shows the demo message. It stays null until a lookup
        /// finds a Label, or until a derived page assigns one.
        /// </summary>
        private Label _SignalDemoLbl;
        /// <summary>
        /// These fields cache the placeholders for the top toolbar and the "2" toolbar, once found
        /// by ID on the page or its master.
        /// </summary>
        private PlaceHolder _placeHolderForButtons;
        private PlaceHolder _placeHolderForButtons2;
        /// <summary>
        /// Each button field holds one of three things: the control created in OnPreInit, one a
        /// derived page assigned, or the first control found by ID. Once a field is set, its getter
        /// no longer searches.
        /// </summary>
        private WebControl _updateButton;
        private WebControl _updateButton2;
        private WebControl _deleteButton;
        private WebControl _deleteButton2;
        private WebControl _saveAndCloseButton;
        private WebControl _saveAndCloseButton2;
        private WebControl _adminPropertiesButton;
        private WebControl _adminPropertiesButton2;
        private WebControl _cancelButton;
        private WebControl _cancelButton2;

        /// <summary>
        /// Nothing in this class creates the custom buttons. They exist only when markup contains a
        /// control with the matching ID, or when a derived page assigns them.
        /// </summary>
        private WebControl _customButton;
        private WebControl _customButton2;
        /// <summary>
        /// This name drives the custom buttons' lookup IDs, their default IDs, their skin prefix
        /// and their resource keys.
        /// </summary>
        private string _CustomBtnName = "CustomBtn";

        /// <summary>
        /// The configured authentication mode is read once per get. Tracing at the start and at the
        /// end is done only when either switch is verbose, so the two trace lines always come in
        /// pairs.
        /// </summary>
        protected virtual bool UserLogged
        {
            get
            {
                AuthenticationMode authMode = Config.AuthenticationMode;
                // bTrace is computed once, so the closing trace matches the opening one even if a
                // switch changes while the getter runs.
                bool bTrace = SecurityTraceSwitch.Sw.TraceVerbose || AuthenticationTrace.Sw.TraceVerbose;
                if (bTrace)
                {
                    // The authentication switch's category takes precedence whenever it is
                    // verbose; otherwise the security switch's category is used.
                    string traceCategory = SecurityTraceSwitch.Sw.Info;
                    if (AuthenticationTrace.Sw.TraceVerbose)
                        traceCategory = AuthenticationTrace.Sw.Info;
                    Trace2.WriteLine( String.Format("[V]StdAuxPage UserLogged GET BEG AuthenticationMode: {0}.", authMode), traceCategory);
                }

                // The result starts as false and only a recognised mode can turn it true. For
                // example, with Forms mode and an anonymous request, Request.IsAuthenticated gives
                // false.
                bool isAuthenticated = false;
                // Any authentication mode other than Forms or Windows reports not logged in.
                if (authMode == AuthenticationMode.Forms)
                    isAuthenticated = HttpContext.Current.Request.IsAuthenticated;
                else if (authMode == AuthenticationMode.Windows)
                    isAuthenticated = HttpContext.Current.Request.LogonUserIdentity.IsAuthenticated;

                if (bTrace)
                {
                    string traceCategory = SecurityTraceSwitch.Sw.Info;
                    if (AuthenticationTrace.Sw.TraceVerbose)
                        traceCategory = AuthenticationTrace.Sw.Info;
                    Trace2.WriteLine( String.Format("[V]StdAuxPage UserLogged GET END ret: {0}.", isAuthenticated), traceCategory);
                }
                return isAuthenticated;
            }
        }

        /// <summary>
        /// A derived page overrides this to return false. That makes the MasterPageFile setter
        /// ignore assignments and makes OnPreInit skip master page selection altogether.
        /// </summary>
        public virtual bool SupportMasterPage
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both paths of the getter return the base value. The design-mode branch only skips the
        /// closing trace line.
        /// </summary>
        public override string MasterPageFile
        {
            get
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( "[V]StdAuxPage MasterPageFile Get BEG.", PageTraceSwitch.Sw.Info);

                if (IsDesignMode)
                    return base.MasterPageFile;

                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage MasterPageFile Get END base.MasterPageFile: [{0}].", base.MasterPageFile), PageTraceSwitch.Sw.Info);
                return base.MasterPageFile;
            }
            set
            {
                if (MasterPageTraceSwitch.Sw.TraceVerbose)
                {
                    Trace2.WriteLine(String.Format("[V]StdAuxPage MasterPageFile SET SupportMasterPage: {0}, value: {1}", SupportMasterPage, value), MasterPageTraceSwitch.Sw.Info);
                }
                // Assignments are ignored when the page does not support master pages.
                if (SupportMasterPage)
                    base.MasterPageFile = value;
            }
        }

        /// <summary>
        /// The label is looked up under the ID "MasterDemoLbl", first on the page and then in the
        /// master page. InitializeComponent subscribes the demo handler only when this getter finds
        /// one.
        /// </summary>
        public Label SignalDemoLbl
        {
            get
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage SignalDemoLbl GET.", PageTraceSwitch.Sw.Info);

                // The result is cached after the first successful lookup. The page is searched
                // first, then the master.
                if (_SignalDemoLbl != null)
                    return _SignalDemoLbl;

                // In design mode no lookup happens and nothing is cached.
                if (IsDesignMode)
                    return null;

                // A control that exists on the page under this ID but is not a Label leaves cntrl
                // non-null. In that case the master is not searched and null is returned.
                object cntrl = FindControl("MasterDemoLbl");
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage _SignalDemoLbl GET found: {0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                if (cntrl is Label)
                {
                    _SignalDemoLbl = (Label)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage SignalDemoLbl GET found ."), PageTraceSwitch.Sw.Info);
                }
                else if (cntrl == null && Master != null)
                {
                    cntrl = Master.FindControl("MasterDemoLbl");
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage SignalDemoLbl GET found in Master: {0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                    if (cntrl is Label)
                    {
                        _SignalDemoLbl = (Label)cntrl;
                        if (PageTraceSwitch.Sw.TraceVerbose)
                            Trace2.WriteLine( String.Format("[V]StdAuxPage SignalDemoLbl GET found in Master."), PageTraceSwitch.Sw.Info);
                    }
                }

                // A failed lookup is not cached, so every later get searches the page and master
                // again until a Label turns up or one is assigned.
                return _SignalDemoLbl;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage SignalDemoLbl SET.", PageTraceSwitch.Sw.Info);

                // Assigning null clears the cache and makes the next get search again.
                _SignalDemoLbl = value;
            }
        }

        /// <summary>
        /// The handler is subscribed to SignalDemo only when the label was found at init time. It
        /// replaces the label's text with the localized demo message, passing the key
        /// "DEMO_SUPPRESSED" together with the English text.
        /// </summary>
        private void StdAuxPage_SignalDemo(object sender, TELVELORPageEventArgs e)
        {
            // The label is checked again here because the setter may have cleared it after the
            // handler was subscribed.
            if (SignalDemoLbl == null)
                return;

            // Every demo-blocked action writes the same message, so repeated blocked clicks leave
            // the text unchanged.
            SignalDemoLbl.Text = LocalizeHelper.Localize("DEMO_SUPPRESSED", "Demo limited version");
        }

        /// <summary>
        /// The top toolbar's placeholder is looked up by ID "PlaceHolderButtons", on the page first
        /// and then in the master. It follows the same cache-on-success rule as SignalDemoLbl.
        /// </summary>
        protected virtual PlaceHolder placeHolderForButtons
        {
            get
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage placeHolderForButtons GET.", PageTraceSwitch.Sw.Info);
                if (_placeHolderForButtons != null)
                    return _placeHolderForButtons;

                if (IsDesignMode)
                    return null;


                object cntrl = FindControl("PlaceHolderButtons");
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons GET found={0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                // If a control of another type uses this ID on the page, the master is not
                // searched, null is returned and InitializeComponent skips the top toolbar.
                if (cntrl is PlaceHolder)
                {
                    _placeHolderForButtons = (PlaceHolder)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons GET found ."), PageTraceSwitch.Sw.Info);
                }
                else if (cntrl == null && Master != null)
                {
                    cntrl = Master.FindControl("PlaceHolderButtons");
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons GET found in Master ={0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                    if (cntrl is PlaceHolder)
                    {
                        _placeHolderForButtons = (PlaceHolder)cntrl;
                        if (PageTraceSwitch.Sw.TraceVerbose)
                            Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons GET found in Master."), PageTraceSwitch.Sw.Info);
                    }
                }

                // A null result here makes InitializeComponent skip the top toolbar entirely. The
                // buttons are still created, but they are never placed.
                return _placeHolderForButtons;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage placeHolderForButtons SET.", PageTraceSwitch.Sw.Info);

                _placeHolderForButtons = value;
            }
        }

        /// <summary>
        /// The second toolbar is resolved independently under ID "PlaceHolderButtons2". A page can
        /// have either toolbar, both or neither.
        /// </summary>
        protected virtual PlaceHolder placeHolderForButtons2
        {
            get
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage placeHolderForButtons2 GET.", PageTraceSwitch.Sw.Info);
                if (_placeHolderForButtons2 != null)
                    return _placeHolderForButtons2;

                if (IsDesignMode)
                    return null;

                // The "2" placeholder is found or missed on its own. Finding the top placeholder
                // does not affect this search.
                object cntrl = FindControl("PlaceHolderButtons2");
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons2 GET found={0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                if (cntrl is PlaceHolder)
                {
                    _placeHolderForButtons2 = (PlaceHolder)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons2 GET found ."), PageTraceSwitch.Sw.Info);
                }
                else if (cntrl == null && Master != null)
                {
                    cntrl = Master.FindControl("PlaceHolderButtons2");
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons2 GET found in Master ={0}", (cntrl != null)), PageTraceSwitch.Sw.Info);
                    if (cntrl is PlaceHolder)
                    {
                        _placeHolderForButtons2 = (PlaceHolder)cntrl;
                        if (PageTraceSwitch.Sw.TraceVerbose)
                            Trace2.WriteLine( String.Format("[V]StdAuxPage placeHolderForButtons2 GET found in Master."), PageTraceSwitch.Sw.Info);
                    }
                }

                return _placeHolderForButtons2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set placeHolderForButtons2.", PageTraceSwitch.Sw.Info);

                _placeHolderForButtons2 = value;
            }
        }

        /// <summary>
        /// The getter searches only the page, not the master, for "updateBtn". When
        /// PageHasUpdateBtn is set, OnPreInit has already filled the field, so this lookup runs
        /// only for buttons declared in markup.
        /// </summary>
        protected virtual WebControl updateButton
        {
            get
            {
                if (_updateButton != null)
                    return _updateButton;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("updateBtn");
                // A control with this ID that is not a WebControl is ignored and not cached, so
                // the search repeats on every get.
                if (cntrl is WebControl)
                {
                    _updateButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found updateButton.", PageTraceSwitch.Sw.Info);
                }
                return _updateButton;
            }
            // The setter reads value.SkinID and the ID of the assigned control, so it expects a
            // non-null control.
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set updateButton.", PageTraceSwitch.Sw.Info);
                _updateButton = value;
                // The setter fills in the ID only when it is empty, and the skin only when none is
                // given. The skin name is the action plus the neutral culture, for example
                // "Update_en".
                if (String.IsNullOrEmpty(_updateButton.ID))
                    _updateButton.ID = "updateBtn";
                if (String.IsNullOrEmpty(value.SkinID))
                    _updateButton.SkinID = "Update_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage updateButton set SkinID: {0}.", _updateButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The second update button shares the "Update_" skin with the first. Its default ID,
        /// "updateBtn2", keeps both buttons unique on one page.
        /// </summary>
        protected virtual WebControl updateButton2
        {
            get
            {
                if (_updateButton2 != null)
                    return _updateButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("updateBtn2");
                if (cntrl is WebControl)
                {
                    _updateButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found updateButton2.", PageTraceSwitch.Sw.Info);
                }
                return _updateButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set updateButton2.", PageTraceSwitch.Sw.Info);
                _updateButton2 = value;
                // An ID that is already set, for example from markup, is kept as it is. Only an
                // empty ID gets the default.
                if (String.IsNullOrEmpty(_updateButton2.ID))
                    _updateButton2.ID = "updateBtn2";
                if (String.IsNullOrEmpty(value.SkinID))
                    _updateButton2.SkinID = "Update_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage updateButton2 set SkinID: {0}.", _updateButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The delete button follows the same pattern as update. Its ID is "deleteBtn" and its skin
        /// prefix is "Delete_", so a neutral culture "fr" gives "Delete_fr".
        /// </summary>
        protected virtual WebControl deleteButton
        {
            get
            {
                if (_deleteButton != null)
                    return _deleteButton;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("deleteBtn");
                if (cntrl is WebControl)
                {
                    _deleteButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found deleteButton.", PageTraceSwitch.Sw.Info);
                }
                return _deleteButton;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set deleteButton.", PageTraceSwitch.Sw.Info);
                _deleteButton = value;
                if (String.IsNullOrEmpty(_deleteButton.ID))
                    _deleteButton.ID = "deleteBtn";
                if (String.IsNullOrEmpty(value.SkinID))
                    _deleteButton.SkinID = "Delete_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage delete set SkinID: {0}.", _deleteButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The second delete button uses ID "deleteBtn2" and the same "Delete_" skin as the first.
        /// </summary>
        protected virtual WebControl deleteButton2
        {
            get
            {
                if (_deleteButton2 != null)
                    return _deleteButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("deleteBtn2");
                if (cntrl is WebControl)
                {
                    _deleteButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found deleteButton2.", PageTraceSwitch.Sw.Info);
                }
                return _deleteButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set deleteButton2.", PageTraceSwitch.Sw.Info);
                _deleteButton2 = value;
                if (String.IsNullOrEmpty(_deleteButton2.ID))
                    _deleteButton2.ID = "deleteBtn2";
                if (String.IsNullOrEmpty(value.SkinID))
                    _deleteButton2.SkinID = "Delete_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage delete set SkinID: {0}.", _deleteButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The save-and-close button is found as "saveAndCloseBtn" on the page only. Its default
        /// skin is "SaveAndClose_" plus the neutral culture.
        /// </summary>
        protected virtual WebControl saveAndCloseButton
        {
            get
            {
                if (_saveAndCloseButton != null)
                    return _saveAndCloseButton;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("saveAndCloseBtn");
                if (cntrl is WebControl)
                {
                    _saveAndCloseButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found saveAndCloseButton.", PageTraceSwitch.Sw.Info);
                }
                return _saveAndCloseButton;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set saveAndCloseButton.", PageTraceSwitch.Sw.Info);
                _saveAndCloseButton = value;
                if (String.IsNullOrEmpty(_saveAndCloseButton.ID))
                    _saveAndCloseButton.ID = "saveAndCloseBtn";
                if (String.IsNullOrEmpty(value.SkinID))
                    _saveAndCloseButton.SkinID = "SaveAndClose_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage saveAndCloseButton set SkinID: {0}.", _saveAndCloseButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The "2" copy differs from the first only by its default ID. Its skin prefix is the same.
        /// </summary>
        protected virtual WebControl saveAndCloseButton2
        {
            get
            {
                if (_saveAndCloseButton2 != null)
                    return _saveAndCloseButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("saveAndCloseBtn2");
                if (cntrl is WebControl)
                {
                    _saveAndCloseButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found saveAndCloseButton2.", PageTraceSwitch.Sw.Info);
                }
                return _saveAndCloseButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set saveAndCloseButton2.", PageTraceSwitch.Sw.Info);
                _saveAndCloseButton2 = value;
                if (String.IsNullOrEmpty(_saveAndCloseButton2.ID))
                    _saveAndCloseButton2.ID = "saveAndCloseBtn2";
                if (String.IsNullOrEmpty(value.SkinID))
                    _saveAndCloseButton2.SkinID = "SaveAndClose_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage saveAndCloseButton2 set SkinID: {0}.", _saveAndCloseButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// OnPreInit never creates the properties button. It exists only if markup declares
        /// "adminPropertiesBtn" or a derived page assigns it. Its skin prefix is
        /// "ModuleParameters_".
        /// </summary>
        protected virtual WebControl adminPropertiesButton
        {
            get
            {
                if (_adminPropertiesButton != null)
                    return _adminPropertiesButton;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("adminPropertiesBtn");
                if (cntrl is WebControl)
                {
                    _adminPropertiesButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found adminPropertiesButton.", PageTraceSwitch.Sw.Info);
                }
                return _adminPropertiesButton;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set adminPropertiesButton.", PageTraceSwitch.Sw.Info);
                _adminPropertiesButton = value;
                if (String.IsNullOrEmpty(_adminPropertiesButton.ID))
                    _adminPropertiesButton.ID = "adminPropertiesBtn";
                if (String.IsNullOrEmpty(value.SkinID))
                    _adminPropertiesButton.SkinID = "ModuleParameters_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage adminPropertiesButton set SkinID: {0}.", _adminPropertiesButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The second properties button is also never created here, and it is looked up on the page
        /// only.
        /// </summary>
        protected virtual WebControl adminPropertiesButton2
        {
            get
            {
                if (_adminPropertiesButton2 != null)
                    return _adminPropertiesButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("adminPropertiesBtn2");
                if (cntrl is WebControl)
                {
                    _adminPropertiesButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found adminPropertiesButton2.", PageTraceSwitch.Sw.Info);
                }
                return _adminPropertiesButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set adminPropertiesButton2.", PageTraceSwitch.Sw.Info);
                _adminPropertiesButton2 = value;
                if (String.IsNullOrEmpty(_adminPropertiesButton2.ID))
                    _adminPropertiesButton2.ID = "adminPropertiesBtn2";
                if (String.IsNullOrEmpty(value.SkinID))
                    _adminPropertiesButton2.SkinID = "ModuleParameters_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage adminPropertiesButton2 set SkinID: {0}.", _adminPropertiesButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The cancel button's lookup reaches the master page. A master-page cancel control can
        /// therefore be wired by InitButtons even on pages that did not create one.
        /// </summary>
        protected virtual WebControl cancelButton
        {
            get
            {
                if (_cancelButton != null)
                    return _cancelButton;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("cancelBtn");
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage Get cancelButton is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                // The cancel button, unlike update, delete, save-and-close and properties, is also
                // searched for in the master page.
                if (cntrl == null && Master != null)
                {
                    // The master is searched only when nothing with this ID exists on the page. A
                    // control of another type on the page still blocks the master lookup, because
                    // the type check runs afterwards.
                    cntrl = Master.FindControl("cancelBtn");
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage Get cancelButton in Master is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                }
                if (cntrl is WebControl)
                {
                    _cancelButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found cancelButton.", PageTraceSwitch.Sw.Info);
                }
                return _cancelButton;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set cancelButton.", PageTraceSwitch.Sw.Info);
                _cancelButton = value;
                if (String.IsNullOrEmpty(_cancelButton.ID))
                    _cancelButton.ID = "cancelBtn";
                if (String.IsNullOrEmpty(value.SkinID))
                    _cancelButton.SkinID = "Cancel_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage cancelButton set SkinID: {0}.", _cancelButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Unlike cancelButton, the second cancel button is searched on the page only.
        /// </summary>
        protected virtual WebControl cancelButton2
        {
            get
            {
                if (_cancelButton2 != null)
                    return _cancelButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl("cancelBtn2");
                if (cntrl is WebControl)
                {
                    _cancelButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found cancelButton2.", PageTraceSwitch.Sw.Info);
                }
                return _cancelButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set cancelButton2.", PageTraceSwitch.Sw.Info);
                _cancelButton2 = value;
                if (String.IsNullOrEmpty(_cancelButton2.ID))
                    _cancelButton2.ID = "cancelBtn2";
                if (String.IsNullOrEmpty(value.SkinID))
                    _cancelButton2.SkinID = "Cancel_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage cancelButton2 set SkinID: {0}.", _cancelButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Changing the name after either custom button has been cached does not rename or re-find
        /// that button. For example, the name "Approve" leads to lookups of "Approve" and
        /// "Approve2", the skin "Approve_en" and the confirm key "CONFIRM_APPROVE".
        /// </summary>
        protected virtual string CustomBtnName
        {
            get
            {
                return _CustomBtnName;
            }
            set
            {
                _CustomBtnName = value;
            }
        }

        /// <summary>
        /// The first custom button searches the page and then the master under CustomBtnName, just
        /// as cancelButton does.
        /// </summary>
        protected virtual WebControl customButton
        {
            get
            {
                if (_customButton != null)
                    return _customButton;

                if (IsDesignMode)
                    return null;

                // The custom button is found by CustomBtnName, so changing the name must happen
                // before the first get caches the control.
                object cntrl = FindControl(CustomBtnName);
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage Get customButton is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                if (cntrl == null && Master != null)
                {
                    cntrl = Master.FindControl(CustomBtnName);
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage Get customButton in Master is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                }
                if (cntrl is WebControl)
                {
                    _customButton = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found customButton.", PageTraceSwitch.Sw.Info);
                }
                return _customButton;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set customButton.", PageTraceSwitch.Sw.Info);
                _customButton = value;
                // The default ID comes from the current CustomBtnName, so a name changed after
                // assignment no longer matches this ID.
                if (String.IsNullOrEmpty(_customButton.ID))
                    _customButton.ID = CustomBtnName;
                if (String.IsNullOrEmpty(value.SkinID))
                    _customButton.SkinID = CustomBtnName + "_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage customButton set SkinID: {0}.", _customButton.SkinID), PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// The second custom button is looked up as CustomBtnName plus "2". With the default name,
        /// that is "CustomBtn2".
        /// </summary>
        protected virtual WebControl customButton2
        {
            get
            {
                if (_customButton2 != null)
                    return _customButton2;

                if (IsDesignMode)
                    return null;

                object cntrl = FindControl(CustomBtnName + "2");
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage Get customButton2 is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                if (cntrl == null && Master != null)
                {
                    cntrl = Master.FindControl(CustomBtnName + "2");
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine( String.Format("[V]StdAuxPage Get customButton2 in Master is null: {0}.", (cntrl == null)), PageTraceSwitch.Sw.Info);
                }
                if (cntrl is WebControl)
                {
                    _customButton2 = (WebControl)cntrl;
                    if (PageTraceSwitch.Sw.TraceVerbose)
                        Trace2.WriteLine("[V]StdAuxPage Get found customButton2.", PageTraceSwitch.Sw.Info);
                }
                return _customButton2;
            }
            set
            {
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine("[V]StdAuxPage Set customButton2.", PageTraceSwitch.Sw.Info);
                _customButton2 = value;
                if (String.IsNullOrEmpty(_customButton2.ID))
                    _customButton2.ID = CustomBtnName + "2";
                // Both custom buttons share one skin; only their IDs differ by the "2" suffix.
                if (String.IsNullOrEmpty(value.SkinID))
                    _customButton2.SkinID = CustomBtnName + "_" + LocalizeHelper.GetCurrentNeutralCultureName();
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage customButton2 set SkinID: {0}.", _customButton2.SkinID), PageTraceSwitch.Sw.Info);
            }
        }
		
		/// <summary>
		/// A new HtmlEditorDataType is created on every call, and the work is delegated to it with
		/// the given placeholder and this page. Each call therefore asks for a fresh editor and
		/// does not reuse an earlier one.
		/// </summary>
		public IHtmlEditor GetEditor(PlaceHolder PlaceHolderHTMLEditor)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage GetEditor BEG PageID: {0}", this.PageID),
				PageTraceSwitch.Sw.Info);
            DataTypes.HtmlEditorDataType editorDataType = new DataTypes.HtmlEditorDataType();
			return editorDataType.GetEditor(PlaceHolderHTMLEditor, this);
		}

		/// <summary>
		/// Two entry points exist because Button and LinkButton raise Click as an EventHandler,
		/// while ImageButton uses ImageClickEventHandler. Both wrap the raw args in SaveAndClose
		/// page args.
		/// </summary>
		private void SaveAndCloseBtn_Click(object sender, EventArgs e)
		{
			SaveAndCloseClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.SaveAndClose, e));
		}
		/// <summary>
		/// The image click coordinates are kept inside the wrapped args, so a handler can still
		/// reach the original ImageClickEventArgs.
		/// </summary>
		private void SaveAndCloseImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			SaveAndCloseClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.SaveAndClose, e));
		}
		/// <summary>
		/// Validation must pass before the update runs. A redirect follows only when the handlers
		/// neither cancelled nor turned off RedirectOnSuccess.
		/// </summary>
		private void SaveAndCloseClick(object sender, TELVELORPageEventArgs e)
		{
			// InitButtons sets CausesValidation to false on every button, so validation happens
			// only through this explicit call, and only for actions that require it.
			Validate();
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage SaveAndCloseBtn_Click IsValid: {0}", IsValid),
				PageTraceSwitch.Sw.Info);
			if(!IsValid)
				return;

			// OnUpdate performs the demo and permission checks and raises Update. Its handlers can
			// set Cancel or RedirectOnSuccess on this same args object, and those values are read
			// right after.
			OnUpdate(e);
			if(!e.Cancel && e.RedirectOnSuccess)
			{
				string redirectUrl = this.ReturnUrl;
				// An empty return URL falls back to the URL of the current page id.
				if(redirectUrl == String.Empty)
					redirectUrl = HttpUrlBuilder.BuildUrl(this.PageID);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine(String.Format("[V]StdAuxPage SaveAndCloseClick redirectUrl: '{0}'",
					redirectUrl),
					PageTraceSwitch.Sw.Info);

				// The redirect happens only after a successful, uncancelled update, so a
				// validation failure or a cancelled update leaves the user on the page.
				Redirect(redirectUrl, true);
			}
		}

		/// <summary>
		/// The properties action uses the same wrapper pair as save-and-close, tagged with the
		/// AdminProp event type.
		/// </summary>
		private void adminPropertiesBtn_Click(object sender, EventArgs e)
		{
			adminPropertiesClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.AdminProp, e));
		}
		private void adminPropertiesImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine( String.Format("[V]StdAuxPage adminPropertiesImgBtn_Click BEG sender: {0}",
				sender),
				PageTraceSwitch.Sw.Info);
            // The image wrapper's only extra work is the begin and end trace around the shared
            // step.
            adminPropertiesClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.AdminProp, e));
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage adminPropertiesImgBtn_Click END.", PageTraceSwitch.Sw.Info);
		}
		/// <summary>
		/// The properties action is refused when page validation fails.
		/// </summary>
		private void adminPropertiesClick(object sender, TELVELORPageEventArgs e)
		{
			Validate();
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage adminPropertiesClick IsValid: {0}", IsValid),
				PageTraceSwitch.Sw.Info);
			if(!IsValid)
				return;

			// On valid input the properties request is handed to OnAdminProperties, which applies
			// the demo gate and the admin or properties-permission check.
			OnAdminProperties(e);
		}


		/// <summary>
		/// Cancel never validates, so a page with invalid fields can still be left.
		/// </summary>
		protected void CancelBtn_Click(object sender, EventArgs e)
		{
			CancelBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Cancel, e));
		}
		protected void CancelImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			CancelBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Cancel, e));
		}
		/// <summary>
		/// No demo gate and no permission check apply to cancel. OnCancel runs the Cancel handlers
		/// and then always redirects back.
		/// </summary>
		protected void CancelBtnClick(object sender, TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage CancelBtn_Click.",
				PageTraceSwitch.Sw.Info);
			OnCancel(e);
		}

		/// <summary>
		/// The update wrappers tag the args with the Update event type before the shared validating
		/// step.
		/// </summary>
		protected void UpdateBtn_Click(object sender, EventArgs e)
		{
			UpdateBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Update, e));
		}
		protected void UpdateImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			UpdateBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Update, e));
		}
		/// <summary>
		/// Update follows the same path as save-and-close but never redirects, so the user stays on
		/// the edited page after a successful update.
		/// </summary>
		protected void UpdateBtnClick(object sender, TELVELORPageEventArgs e)
		{
			Validate();
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage UpdateBtn_Click IsValid: {0}", IsValid),
				PageTraceSwitch.Sw.Info);
			if(!IsValid)
				return;
			OnUpdate(e);
		}

		/// <summary>
		/// DeleteBtnClick builds its own Delete args from whatever EventArgs it receives. The args
		/// built here therefore end up as the inner args of the ones raised.
		/// </summary>
		protected void DeleteBtn_Click(object sender, EventArgs e)
		{
			DeleteBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Delete, e));
		}
		/// <summary>
		/// ImageClickEventArgs is an EventArgs, so the image click can be passed straight to
		/// DeleteBtnClick without wrapping.
		/// </summary>
		protected void DeleteImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			DeleteBtnClick(sender, e);
		}
		/// <summary>
		/// Delete skips validation, so a record can be deleted even when the page's input fields
		/// are invalid.
		/// </summary>
		protected void DeleteBtnClick(object sender, EventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage DeleteBtn_Click.",
				PageTraceSwitch.Sw.Info);
			// A delete request is always raised with the Delete event type, whatever arguments
			// arrive here.
			OnDelete(new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Delete, e));
		}

		/// <summary>
		/// Custom wrappers tag the args as Custom. No validation runs for the custom action.
		/// </summary>
		protected void CustomBtn_Click(object sender, EventArgs e)
		{
			CustomBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Custom, e));
		}
		protected void CustomImgBtn_Click(object sender, ImageClickEventArgs e)
		{
			CustomBtnClick(sender, new TELVELORPageEventArgs(TELVELORPageEventArgs.PgEventType.Custom, e));
		}
		protected void CustomBtnClick(object sender, TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage CustomBtnClick.",
				PageTraceSwitch.Sw.Info);
			// The demo gate, the handlers, the flush and the redirect all happen in
			// OnCustomAction.
			OnCustomAction(e);
		}

		#endregion

		#region module events ans create/view/update/delete methods

		/// <summary>
		/// In demo mode this event is raised in place of every gated action. InitializeComponent
		/// subscribes the label handler to it when a demo label exists.
		/// </summary>
		public event PageEventHandler SignalDemo;
		protected virtual void OnSignalDemo(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnSignalDemo BEG SignalDemo!=null: {0}.",
				SignalDemo != null),
				PageTraceSwitch.Sw.Info);
			// Raising the event with no subscribers does nothing, so in demo mode a page without a
			// demo label shows no message at all.
			if(SignalDemo != null)
				SignalDemo(this, e);
		}

		/// <summary>
		/// Add follows the same order as the other gated actions: demo gate, permission check,
		/// handlers, then an optional cache flush.
		/// </summary>
		public event PageEventHandler Add;
		/// <summary>
		/// The derived page's Add handlers do the actual creation. This method only decides whether
		/// they run and whether the cache is flushed afterwards.
		/// </summary>
		protected virtual void OnAdd(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnAdd Title : {0}",
				PageTitle),
				PageTraceSwitch.Sw.Info);

			// In the demo version the action is replaced by the demo signal before any permission
			// check, unless the event args override it.
			if(IsDemo && !e.OverrideDemo)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage OnAdd Demo version.",
					PageTraceSwitch.Sw.Info);
				OnSignalDemo(e);
				return;
			}

			// Under CRM an entity name and add permission on it are required; outside CRM only the
			// CRM admin role may add.
			if((IsUnderCRM && (String.IsNullOrEmpty(this.EntityName) || !PortalSecurity.HasAddPermissions(this.EntityName))) ||
				(!IsUnderCRM && !PortalSecurity.IsUserInRoles(Config.CRMAdminRole)))
			{
				PortalSecurity.AccessDeniedEdit();
			}

			// Handlers receive the same args object, so one of them can set Cancel to stop the
			// flush that follows.
			if(Add != null)
				Add(this, e);

			// The cache is flushed only when no handler cancelled the action and flushing was
			// requested.
			if(!e.Cancel && e.FlushCache)
				OnFlushCache();
		}

		/// <summary>
		/// The save-and-close and update buttons both raise this event, through OnUpdate.
		/// </summary>
		public event PageEventHandler Update;
		/// <summary>
		/// The checks differ by context. Under CRM they use the request's entity type and
		/// EntityName. Outside CRM, an admin passes, and anyone else is checked either against each
		/// loaded module's roles or against EntityName.
		/// </summary>
		protected virtual void OnUpdate(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnUpdate Title : {0}, RequestEntityTypename: {1}, EntityName: {2}.",
				PageTitle, RequestEntityTypename, EntityName),
				PageTraceSwitch.Sw.Info);
			if(IsDemo && !e.OverrideDemo)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage OnUpdate Demo version.",
					PageTraceSwitch.Sw.Info);
				OnSignalDemo(e);
				return;
			}

			// Under CRM at least one entity name must be known, and each name that is present
			// needs add or update permission.
			if(IsUnderCRM)
			{
				// For example, a request naming entity type "Account" with update permission and
				// an empty EntityName passes. When both names are empty, access is denied.
				if((String.IsNullOrEmpty(RequestEntityTypename) && String.IsNullOrEmpty(this.EntityName))
					|| ((!String.IsNullOrEmpty(RequestEntityTypename) && !PortalSecurity.HasAddPermissions(RequestEntityTypename) && !PortalSecurity.HasUpdatePermissions(RequestEntityTypename))
					|| (!String.IsNullOrEmpty(this.EntityName) && !PortalSecurity.HasAddPermissions(this.EntityName) && !PortalSecurity.HasUpdatePermissions(this.EntityName))))
				{
					PortalSecurity.AccessDeniedEdit();
				}
			}
			// Outside CRM, non-admins without an entity name need edit or add roles on every
			// loaded module; otherwise they need add or update permission on the entity.
			if(!IsUnderCRM && !PortalSecurity.IsUserInRoles(Config.CRMAdminRole))
			{
				// Every loaded module is checked. For example, with two modules where only the
				// first grants the user edit or add roles, the loop reaches the second and calls
				// AccessDeniedEdit for it.
				if(String.IsNullOrEmpty(this.EntityName))
				{
					bool isOk = true;
					if(PageTraceSwitch.Sw.TraceVerbose)
						Trace2.WriteLine(String.Format("[V]StdAuxPage OnUpdate LoadedModules.Count: {0}.",
						LoadedModules.Count),
						PageTraceSwitch.Sw.Info);
					foreach(PortalModuleControl md in LoadedModules.Values)
					{
						if(PageTraceSwitch.Sw.TraceVerbose)
							Trace2.WriteLine(String.Format("[V]StdAuxPage OnUpdate LoadedModules.md.TitleText: {0}.",
							md.TitleText),
							PageTraceSwitch.Sw.Info);
						// isOk is overwritten on each pass, so each module is judged on its own.
						// Either its edit roles or its add roles are enough.
						isOk = PortalSecurity.IsUserInRoles(md.ModuleBaseConfiguration.AuthorizedEditRoles)
							|| PortalSecurity.IsUserInRoles(md.ModuleBaseConfiguration.AuthorizedAddRoles);
						if(!isOk)
						{
							if(PageTraceSwitch.Sw.TraceVerbose)
								Trace2.WriteLine(String.Format("[V]StdAuxPage OnUpdate Not Ok for md.TitleText: {0}.",
								md.TitleText),
								PageTraceSwitch.Sw.Info);
							PortalSecurity.AccessDeniedEdit();
						}
					}
				}
				else if(!PortalSecurity.HasAddPermissions(this.EntityName)
					&& !PortalSecurity.HasUpdatePermissions(this.EntityName))
				{
					PortalSecurity.AccessDeniedEdit();
				}
			}

			// Handlers run only after the checks above, so they can assume permission has been
			// checked.
			if(Update != null)
				Update(this, e);

			// The flush uses the same module-based cache key as every other action, and only after
			// uncancelled handlers that asked for it.
			if(!e.Cancel && e.FlushCache)
				OnFlushCache();
		}

		/// <summary>
		/// The properties buttons raise this event through OnAdminProperties after validation.
		/// </summary>
		public event PageEventHandler AdminProperties;
		protected virtual void OnAdminProperties(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnAdminProperties Title : {0}",
				PageTitle),
				PageTraceSwitch.Sw.Info);
			if(IsDemo && !e.OverrideDemo)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage OnAdminProperties Demo version.",
					PageTraceSwitch.Sw.Info);
				OnSignalDemo(e);
				return;
			}

			// Only the CRM admin role, or under CRM the properties permission on a named entity,
			// may open module settings.
			if(!PortalSecurity.IsUserInRoles(Config.CRMAdminRole))
			{
				// The trailing !IsUnderCRM means that outside CRM only the CRM admin role passes.
				// Under CRM, the properties permission on EntityName also suffices.
				if((IsUnderCRM && (String.IsNullOrEmpty(this.EntityName) || !PortalSecurity.HasPropertiesPermissions(this.EntityName))) ||
					(!IsUnderCRM))
				{
					PortalSecurity.AccessDeniedEdit();
				}
			}

			if(AdminProperties != null)
				AdminProperties(this, e);

			// Only the flush follows a properties action. No redirect is triggered here.
			if(e.FlushCache && !e.Cancel)
				OnFlushCache();
		}

		/// <summary>
		/// This event is a plain EventHandler raised with empty EventArgs, so subscribers learn
		/// only that a flush is about to happen.
		/// </summary>
		public event EventHandler FlushCache;
		/// <summary>
		/// With ModuleID 0, the key contains "mid0". That removes only an entry cached under that
		/// exact key.
		/// </summary>
		protected virtual void OnFlushCache()
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnFlushCache Title : {0}",
				PageTitle),
				PageTraceSwitch.Sw.Info);

			// Subscribers run before the cached entry is removed, so they still see the old cached
			// output.
			if(this.FlushCache != null)
				this.FlushCache(this, new EventArgs());
			StringBuilder sb = new StringBuilder();
			// The key combines the lower-cased base alias, the module id and the three cultures.
			// For example, alias "Main", ModuleID 12 and all cultures "en-US" give
			// "adn_main_mid12[en-US+en-US+en-US]". This format must match the one used when the
			// output was cached, or the remove does nothing.
			sb.AppendFormat("adn_{0}_mid{1}[{2}+{3}+{4}]",
				this.portalSettings.BaseAlias.ToLower(),
				ModuleID,
				portalSettings.PortalContentLanguage,
				portalSettings.PortalUILanguage,
				portalSettings.PortalDataFormattingCulture);
			string key = sb.ToString();
			// Removal is skipped when nothing is stored under the key, so flushing twice is
			// harmless.
			if(this.Context.Cache[key] != null)
				this.Context.Cache.Remove(key);
		}

		/// <summary>
		/// Both delete buttons raise this event through DeleteBtnClick and OnDelete.
		/// </summary>
		public event PageEventHandler Delete;
		/// <summary>
		/// The sequence is the demo gate, then a permission check that depends on CRM mode, admin
		/// role and attachment, then the handlers, and finally the flush and the redirect back.
		/// </summary>
		protected virtual void OnDelete(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnDelete Type : {0}, IsUnderCRM: {1}, isDemo: {2}.",
				this.GetType(), IsUnderCRM, IsDemo),
				PageTraceSwitch.Sw.Info);
			if(IsDemo && !e.OverrideDemo)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage OnDelete Demo version.",
					PageTraceSwitch.Sw.Info);
				OnSignalDemo(e);
				return;
			}

			if(IsUnderCRM)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine(String.Format("[V]StdAuxPage OnDelete RequestEntityTypename: {0}.",
					RequestEntityTypename),
					PageTraceSwitch.Sw.Info);
				// Under CRM, delete is checked against the entity type named in the request, not
				// against EntityName.
				if(String.IsNullOrEmpty(RequestEntityTypename)
					|| !PortalSecurity.HasDeletePermissions(RequestEntityTypename))
				{
					PortalSecurity.AccessDeniedEdit();
				}
			}
			else
			{
				// Outside CRM the admin role skips every further delete check.
				bool isAdmin = PortalSecurity.IsUserInRoles(Config.CRMAdminRole);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine( String.Format("[V]StdAuxPage OnDelete isAdmin: {0}.", isAdmin),
					PageTraceSwitch.Sw.Info);
				if(!isAdmin)
				{
					if(PageTraceSwitch.Sw.TraceVerbose)
						Trace2.WriteLine( String.Format("[V]StdAuxPage OnDelete IsAttached: {0}.", IsAttached),
						PageTraceSwitch.Sw.Info);
					// Outside CRM, a non-admin on an attached page needs delete permission on the
					// entity; otherwise the module's delete roles decide.
					if(IsAttached)
					{
						if(PageTraceSwitch.Sw.TraceVerbose)
							Trace2.WriteLine(String.Format("[V]StdAuxPage OnDelete EntityName: {0}.", EntityName),
							PageTraceSwitch.Sw.Info);
						if(String.IsNullOrEmpty(EntityName)
							|| !PortalSecurity.HasDeletePermissions(EntityName))
						{
							PortalSecurity.AccessDeniedEdit();
						}
					}
					else
					{
						// Module is null when ModuleID is 0 or less, that is, when "mid" is
						// missing, non-numeric or non-positive.
						bool modIsNull = (Module == null);
						if(PageTraceSwitch.Sw.TraceVerbose)
							Trace2.WriteLine(String.Format("[V]StdAuxPage OnDelete modIsNul: {0}.", modIsNull),
							PageTraceSwitch.Sw.Info);
						if(modIsNull)
							PortalSecurity.AccessDeniedEdit();

						if(PageTraceSwitch.Sw.TraceVerbose)
							Trace2.WriteLine(String.Format("[V]StdAuxPage OnDelete Module.AuthorizedDeleteRoles: {0}.", Module.AuthorizedDeleteRoles),
							PageTraceSwitch.Sw.Info);
						// A non-admin on a page that is not attached is checked against the delete
						// roles of the module resolved from "mid".
						if(!PortalSecurity.IsUserInRoles(Module.AuthorizedDeleteRoles))
						{
							PortalSecurity.AccessDeniedEdit();
						}
					}
				}
			}

			// As with the other actions, handlers run only after the permission checks and may set
			// Cancel on the shared args.
			if(Delete != null)
				Delete(this, e);

			// Flush and redirect happen only when no handler cancelled the delete.
			if(!e.Cancel)
			{
				if(e.FlushCache)
					OnFlushCache();
				// After an uncancelled delete, the redirect goes back to the referring page rather
				// than to ReturnUrl, as save-and-close uses.
				if(e.RedirectOnSuccess)
					RedirectBackToReferringPage();
			}
		}

		/// <summary>
		/// Unlike the other actions, Cancel is a plain EventHandler. Subscribers receive whatever
		/// EventArgs reached OnCancel.
		/// </summary>
		public event EventHandler Cancel;
		/// <summary>
		/// This overload lets callers without event args trigger the same handlers and redirect.
		/// </summary>
		protected virtual void OnCancel()
		{
			OnCancel(new EventArgs());
		}
		/// <summary>
		/// Cancel has no demo gate and no permission check, so it works in demo mode and for any
		/// user.
		/// </summary>
		protected virtual void OnCancel(EventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnCancel Title : {0}",
				PageTitle),
				PageTraceSwitch.Sw.Info);
			if(this.Cancel != null)
				this.Cancel(this, e);
			// Cancel always redirects back after the handlers run; the handlers cannot stop it.
			RedirectBackToReferringPage();
		}

		/// <summary>
		/// The custom buttons raise this event through CustomBtnClick.
		/// </summary>
		public event PageEventHandler CustomAction;
		/// <summary>
		/// The custom action gets the demo gate and the same flush and redirect rules as delete,
		/// but no permission check.
		/// </summary>
		protected virtual void OnCustomAction(TELVELORPageEventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage OnCustomAction Title : {0}",
				PageTitle),
				PageTraceSwitch.Sw.Info);
			if(IsDemo && !e.OverrideDemo)
			{
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage OnCustomAction Demo version.",
					PageTraceSwitch.Sw.Info);
				OnSignalDemo(e);
				return;
			}

			// Subscribers must check permissions themselves, since nothing above does so for
			// custom actions.
			if(CustomAction != null)
				CustomAction(this, e);

			// The custom action has no permission check here beyond the demo gate.
			if(!e.Cancel)
			{
				if(e.FlushCache)
					OnFlushCache();
				if(e.RedirectOnSuccess)
					RedirectBackToReferringPage();
			}
		}
		#endregion

		#region "public props"
		/// <summary>
		/// Because &amp;&amp; short-circuits, the portal-wide setting is read only when the module
		/// dictionary has the key. With no module id the dictionary is empty, so the result is
		/// false.
		/// </summary>
		public virtual bool HasGoogleTranslator
		{
			get
			{
				// All three must hold: the module defines the setting, the portal-wide setting is
				// on, and the module setting is on.
				return moduleSettingsDic.ContainsKey("GOGGLE_TRANSLATE")
					&& portalSettings.CustomSettings["SITESETTINGS_GOGGLE_TRANSLATE"].ToBool()
					&& moduleSettingsDic["GOGGLE_TRANSLATE"].ToBool();
			}
		}

		/// <summary>
		/// Zero marks the module id as not resolved yet, and ModuleID keeps re-reading the request
		/// while it stays zero.
		/// </summary>
		private int _moduleID;
		/// <summary>
		/// ModuleID has no setter. The value comes only from the "mid" request parameter; for
		/// example, "mid=12" gives 12.
		/// </summary>
		public int ModuleID
		{
			get
			{
				// Zero means "not resolved yet", so a missing, zero or unparsable "mid" leaves it
				// at 0 and the request is read again on the next get.
				if(_moduleID == 0 && !IsDesignMode)
				{
					// Request.Params also searches form fields, cookies and server variables, not
					// only the query string.
					string param = Request.Params["mid"];
					if(!String.IsNullOrEmpty(param))
					{
						try
						{
							// A non-numeric or overflowing value throws here and is only traced,
							// so callers see 0 rather than an exception.
							_moduleID = Int32.Parse(param);
						}
						catch(Exception exc)
						{
							if(PageTraceSwitch.Sw.TraceError)
								Trace2.WriteLine(String.Format("[E]StdAuxPage ModuleID GET Parse str: {0}, ex : {1}",
								param,
								exc),
								PageTraceSwitch.Sw.Info);
						}
						if(PageTraceSwitch.Sw.TraceVerbose)
							Trace2.WriteLine(String.Format("[V]StdAuxPage ModuleID GET PageID: {0}, _moduleID: '{1}'",
								this.PageID,
								_moduleID),
								PageTraceSwitch.Sw.Info);
					}
				}
				// A parse that succeeds with 0 is indistinguishable from no value, and the
				// parameter is read again on the next get.
				return _moduleID;
			}
		}

		/// <summary>
		/// The field caches the module configuration once it is found or built.
		/// </summary>
		private ModuleConfiguration _module;
		/// <summary>
		/// This getter resolves the module for Module-based checks such as OnDelete's role test,
		/// caching it once found or built and returning null for a missing or non-positive id.
		/// </summary>
		public ModuleConfiguration Module
		{
			get
			{
				if(_module == null)
				{
					int id = ModuleID;
					// A module id of 0 or less leaves Module null.
					if(id > 0)
					{
						// Only the active page's modules are searched, and the first one whose id
						// matches is used.
						foreach(ModuleConfiguration mod in portalSettings.ActivePageSettings.Modules)
						{
							if(mod.ModuleID == id)
							{
								_module = mod;
								break;
							}
						}
						// A module not found on the active page still gets a configuration built
						// from its id.
						if(_module == null)
							_module = new ModuleConfiguration(id);
					}
				}
				// A null result is not cached, so a later get tries again if ModuleID has since
				// become positive.
				return _module;
			}
		}

        /// <summary>
        /// This field holds the module's settings. Once cached, it is not reloaded, even if
        /// ModuleID resolves to a different value later in the request.
        /// </summary>
        private ModuleSettingsDictionary _moduleSettingsDic;
        /// <summary>
        /// HasGoogleTranslator reads this dictionary. The first get decides whether it holds the
        /// module's stored settings or stays empty for the whole request.
        /// </summary>
        public ModuleSettingsDictionary moduleSettingsDic
		{
			get
			{
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage moduleSettingsDic GET BEG is null: {0}.", (_moduleSettingsDic == null)),
                        PageTraceSwitch.Sw.Info);
                if (_moduleSettingsDic == null)
				{
                    // Without a module id an empty dictionary is used, so lookups such as
                    // ContainsKey never run on null.
                    if (ModuleID > 0)
                        _moduleSettingsDic = ModuleSettingsDictionary.GetModuleSettings(ModuleID, this);
                    else
                        _moduleSettingsDic = new ModuleSettingsDictionary();
				}
                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace2.WriteLine( String.Format("[V]StdAuxPage moduleSettingsDic GET END Count: {0}, ModuleID: '{1}'", _moduleSettingsDic.Count, ModuleID),
						PageTraceSwitch.Sw.Info);
                return _moduleSettingsDic;
			}
		}

		/// <summary>
		/// -1 serves as both "unresolved" and "no item", and isNewItem tests for it.
		/// </summary>
		private int _itemID = -1;
		/// <summary>
		/// For example, "itemid=7" gives 7, while a missing parameter keeps -1 and the request is
		/// read again on the next get.
		/// </summary>
		public int ItemID
		{
			get
			{
				// -1 means "not resolved yet" and also "no item", so a missing or unparsable
				// "itemid" keeps -1 and is re-read on each get until the setter assigns a value.
				if(_itemID == -1 && !IsDesignMode)
				{
					string param = Request.Params["itemid"];
					if(!String.IsNullOrEmpty(param))
					{
						try
						{
							// A non-numeric or overflowing value throws here, is traced as an
							// error and leaves the id at -1.
							_itemID = Int32.Parse(param);
						}
						catch(Exception exc)
						{
							if(PageTraceSwitch.Sw.TraceError)
								Trace2.WriteLine(String.Format("[E]StdAuxPage ItemID Parse failed for ItemID: '{0}', ex : {1}",
								param,
								exc),
								PageTraceSwitch.Sw.Info);
						}
					}
				}
				return _itemID;
			}
			// Setting -1 makes the next get read the request again. Any other value is returned as
			// it is from then on.
			set
			{
				_itemID = value;
			}
		}

		/// <summary>
		/// This property is true only when there is neither a numeric item id nor a non-empty CRM
		/// guid.
		/// </summary>
		public virtual bool isNewItem
		{
			get
			{
				// An item counts as new only when there is no numeric item id and no CRM guid
				// either. A CRM record with ItemID -1 is still an existing item.
				return (ItemID == -1 && !isCrmItem);
			}
		}

		/// <summary>
		/// ItemCrmID is compared with Guid.Empty, so any non-empty guid marks the item as a CRM
		/// item.
		/// </summary>
		public virtual bool isCrmItem
		{
			get
			{
				return ItemCrmID != Guid.Empty;
			}
		}
		#endregion

		#region "overrides"
		/// <summary>
		/// The order matters. Reading ModuleID here parses "mid" before the base class loads its
		/// settings.
		/// </summary>
		protected override void LoadSettings()
		{
			// The active module must be published before base.LoadSettings runs, so the base class
			// loads settings for this module.
			Configuration.PortalSettings.TheActiveModule = this.ModuleID;

			base.LoadSettings();
		}

		/// <summary>
		/// The module's guid is fetched from the database and compared with each allowed guid. A
		/// match returns early; anything else ends in AccessDenied.
		/// </summary>
		protected override void ModuleGuidInCookie()
		{
			// With no allowed-module list this check is skipped entirely.
			if(AllowedModules == null)
				return;
			string guidsInUse = String.Empty;
			int mid = this.ModuleID;
			// When there is no module id, or no allowed guid matches, control falls through to
			// AccessDenied.
			if(mid > 0)
			{
				// A new ModulesDB is created for each check. The guid is upper-cased once, so
				// every allowed entry can be compared case-insensitively.
				ModulesDB modDB = new ModulesDB();
				guidsInUse = modDB.GetModuleGuid(mid).ToString().ToUpper();
				foreach(string allowedModuleGuid in AllowedModules)
				{
					// Both sides are upper-cased, so the guid match ignores case. A module that is
					// found returns early and skips the denial below.
					if(guidsInUse.IndexOf(allowedModuleGuid.ToUpper()) > -1)
						return;
				}
			}

			if(PageTraceSwitch.Sw.TraceError)
				Trace2.WriteLine(String.Format("[E]StdAuxPage ModuleGuidInCookie AccessDenied ModuleID : {0}, guidsInUse : {1}",
				mid,
				guidsInUse),
				PageTraceSwitch.Sw.Info);

			// Reached when there is no module id or no allowed guid matches. The trace above
			// records the module id and the guid that was checked.
			PortalSecurity.AccessDenied();
		}
		#endregion

		#region "ctor and asp events"

        /// <summary>
        /// The parameterless constructor keeps the field defaults: update, cancel and
        /// save-and-close buttons on, delete off.
        /// </summary>
        protected StdAuxPage()
            : base()
        { }

		/// <summary>
		/// The flags choose which standard buttons OnPreInit creates and InitializeComponent
		/// places. Delete is off by default.
		/// </summary>
		protected StdAuxPage(bool HasUpd, bool HasCancel, bool HasSaveClose, bool HasDelete)
			: base()
		{
			// The flags are stored before any page event runs, so OnPreInit sees them when it
			// creates the buttons.
			this.PageHasUpdateBtn = HasUpd;
			this.PageHasCancelBtn = HasCancel;
			this.PageHasSaveAndCloseBtn = HasSaveClose;
			this.PageHasDeleteBtn = HasDelete;
		}

		/// <summary>
		/// The translator scripts are registered during PreRender, before base.OnPreRender runs,
		/// and only when the page shows the translator.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			// The translator scripts are skipped on async postbacks and fast-loaded pages.
			if(!FastLoadPage && this.HasGoogleTranslator && !IsInAsyncPostBack)
			{
				// The script scheme follows the request, so secure pages load it over https.
				String key = Request.IsSecureConnection ? "https://www.google.com/jsapi" : "http://www.google.com/jsapi";

				// Both includes are registered under fixed names, so the same page never registers
				// them twice.
				RegisterADNClientScriptInclude("GoggleAPI", key);
				// The translator script is resolved from the portal scripts path to an absolute
				// URL.
				key = Path.ToAbsolute(Config.PortalScriptsPath + "/GoggleTranslator.js");
				RegisterADNClientScriptInclude("GoggleTranslator", key);
			}

			// The base PreRender runs last, after any script includes have been registered.
			base.OnPreRender(e);
		}

		/// <summary>
		/// The master page choice and button creation both happen here, before the base PreInit,
		/// while MasterPageFile and SkinID can still be set.
		/// </summary>
		protected override void OnPreInit(EventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(
					String.Format("[V]StdAuxPage OnPreInit Begin PageHasUpdateBtn: {0}, PageHasCancelBtn: {1}, PageHasSaveAndCloseBtn: {2}, PageHasDeleteBtn: {3}",
					this.PageHasUpdateBtn, this.PageHasCancelBtn, this.PageHasSaveAndCloseBtn, this.PageHasDeleteBtn),
					PageTraceSwitch.Sw.Info);

            // FastLoadPage skips master page selection as well as all toolbar buttons.
            if (!FastLoadPage && SupportMasterPage)
            {
                // The page's own custom master page setting takes precedence over the portal
                // default.
                string sMasterPageFile = this.Settings["PAGE_CUSTOMMASTERPAGE"].Value;
                // An empty page setting falls back to the portal-wide master page file.
                if (String.IsNullOrEmpty(sMasterPageFile))
                    sMasterPageFile = portalSettings.MasterPageFile;
                // A master page declared in markup wins. The page's custom master page setting
                // comes next, and the portal default is used only when that setting is empty.
                if (!String.IsNullOrEmpty(sMasterPageFile) && String.IsNullOrEmpty(base.MasterPageFile))
				{
                    // This goes through the overridden setter, so it has no effect when
                    // SupportMasterPage is false.
                    this.MasterPageFile = sMasterPageFile;
					if(MasterPageTraceSwitch.Sw.TraceVerbose)
						Trace2.WriteLine( String.Format("[V]StdAuxPage OnPreInit : {0}", MasterPageFile), 
							MasterPageTraceSwitch.Sw.Info);
				}
			}

            // Buttons are created only when the page is not fast-loaded. On a fast-loaded page,
            // OnInit also skips placing and wiring them.
            if (!FastLoadPage)
            {
                #region initialization of buttons
                // The buttons are created in PreInit because their SkinID, assigned by the
                // property setters, only takes effect when set this early. InitializeComponent in
                // OnInit then places these same instances.
                if (this.PageHasUpdateBtn)
                {
                    // Assigning through the properties rather than the fields lets the setters
                    // give each button its default ID and its culture-specific skin.
                    updateButton = new ImageButton();
                    updateButton2 = new ImageButton();
                }
                if (this.PageHasCancelBtn)
                {
                    cancelButton = new ImageButton();
                    cancelButton2 = new ImageButton();
                }
                if (this.PageHasSaveAndCloseBtn)
                {
                    saveAndCloseButton = new ImageButton();
                    saveAndCloseButton2 = new ImageButton();
                }
                if (this.PageHasDeleteBtn)
                {
                    deleteButton = new ImageButton();
                    deleteButton2 = new ImageButton();
                }
                #endregion
            }
			// The base PreInit runs after the buttons exist, once their skins have been assigned.
			base.OnPreInit(e);
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage OnPreInit End", PageTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Buttons created in PreInit are placed into the placeholders first, and then wired with
		/// handlers and tooltips.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage OnInit Beg", PageTraceSwitch.Sw.Info);
            // Placing the buttons must come before InitButtons, because the handlers and tooltip
            // targets are attached to the controls found through the same properties.
            if (!FastLoadPage)
            {
                this.InitializeComponent();
                this.InitButtons();
            }
            // The base OnInit runs after the buttons have been placed and wired.
            base.OnInit(e);
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage OnInit End", PageTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Adds the buttons to both toolbars in the fixed order update, save-and-close, cancel,
		/// delete. A non-breaking space is added only between two buttons that are both present,
		/// never after the last one.
		/// </summary>
		private void InitializeComponent()
		{
			if(this.placeHolderForButtons != null)
			{
				if(this.PageHasUpdateBtn)
				{
					this.placeHolderForButtons.Controls.Add(this.updateButton);
					if(this.PageHasSaveAndCloseBtn || this.PageHasCancelBtn || this.PageHasDeleteBtn)
						this.placeHolderForButtons.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasSaveAndCloseBtn)
				{
					this.placeHolderForButtons.Controls.Add(this.saveAndCloseButton);
					if(this.PageHasCancelBtn || this.PageHasDeleteBtn)
						this.placeHolderForButtons.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasCancelBtn)
				{
					this.placeHolderForButtons.Controls.Add(this.cancelButton);
					if(this.PageHasDeleteBtn)
						this.placeHolderForButtons.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasDeleteBtn)
					this.placeHolderForButtons.Controls.Add(this.deleteButton);
			}
			if(this.placeHolderForButtons2 != null)
			{
				if(this.PageHasUpdateBtn)
				{
					this.placeHolderForButtons2.Controls.Add(this.updateButton2);
					if(this.PageHasSaveAndCloseBtn || this.PageHasCancelBtn || this.PageHasDeleteBtn)
						this.placeHolderForButtons2.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasSaveAndCloseBtn)
				{
					this.placeHolderForButtons2.Controls.Add(this.saveAndCloseButton2);
					if(this.PageHasCancelBtn || this.PageHasDeleteBtn)
						this.placeHolderForButtons2.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasCancelBtn)
				{
					this.placeHolderForButtons2.Controls.Add(this.cancelButton2);
					if(this.PageHasDeleteBtn)
						this.placeHolderForButtons2.Controls.Add(new LiteralControl("&#160;"));
				}
				if(this.PageHasDeleteBtn)
					this.placeHolderForButtons2.Controls.Add(this.deleteButton2);
			}
			if(SignalDemoLbl != null)
				SignalDemo += new PageEventHandler(StdAuxPage_SignalDemo);
		}

		/// <summary>
		/// Wires each toolbar control by its concrete type: LinkButton, Button or ImageButton, plus
		/// HyperLink for the properties button. A HyperLink gets no click handler. Each "2" copy
		/// reuses the text computed for the first copy, so the first one must be handled before it.
		/// </summary>
		protected virtual void InitButtons() 
		{ 
			// The buttons are wired in a fixed order: save-and-close, properties, cancel, update,
			// delete, then custom. The first copy of each pair comes before its "2" copy.
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine(String.Format("[V]StdAuxPage InitButtons BEG Theme : {0}",
				this.Theme),
				PageTraceSwitch.Sw.Info);

			// One text variable is shared by all sections. Each first copy sets it and the
			// following "2" copy reuses it, so reordering the sections changes the labels.
			String sToolTiptext = String.Empty;

			#region saveAndCloseButton
			// The getter returns either the button created in PreInit or one found by ID in
			// markup, so markup-declared buttons are wired here too.
			WebControl cntrl = saveAndCloseButton;
			if(cntrl != null)
			{
				// The same localized text serves as the tooltip and as the visible text or
				// alternate text, depending on the control type.
				sToolTiptext = LocalizeHelper.Localize("SAVE_AND_CLOSE", "Save and close");
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(SaveAndCloseBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(SaveAndCloseBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(SaveAndCloseImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				// The default CSS class is applied only when no skin is set, so a skin keeps its
				// own styling.
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					// A control that is none of the three button types keeps its tooltip and CSS
					// class but gets no click handler.
					cntrl.CssClass = "CommandButton";
				}
				// View state is off because the buttons are rebuilt and rewired on every request.
				cntrl.EnableViewState = false;
				// The tooltip opens at the bottom for the top toolbar; the "2" copies use Top.
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons saveAndCloseButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region saveAndCloseButton2
			// The second copy is wired to the same click handlers, so both toolbars trigger
			// identical actions.
			cntrl = saveAndCloseButton2;
			if(cntrl != null)
			{
				// When the first save-and-close button is missing, this copy gets the initial
				// empty text.
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(SaveAndCloseBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(SaveAndCloseBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(SaveAndCloseImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				// The "2" copies use TootipPos.Top, while the first copies use Bottom.
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons saveAndCloseButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region adminPropertiesButton
			// The properties button is wired only if markup or a derived page supplied one, since
			// it is never created in PreInit.
			cntrl = adminPropertiesButton;
			if(cntrl != null)
			{
				sToolTiptext = LocalizeHelper.Localize("MODULESETTINGS_BASE_SETTINGS", "Edit base settings");
				cntrl.ToolTip = sToolTiptext;
				// A HyperLink gets only text. Without a click handler, it never reaches
				// adminPropertiesClick.
				if(cntrl is HyperLink)
				{
					HyperLink cmdPrpBtn = (HyperLink)adminPropertiesButton;
					cmdPrpBtn.Text = sToolTiptext;
				}
				else if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(adminPropertiesBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(adminPropertiesBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(adminPropertiesImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons adminPropertiesButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region adminPropertiesButton2
			cntrl = adminPropertiesButton2;
			if(cntrl != null)
			{
				// When the first properties button is missing, this copy reuses the save-and-close
				// text left from the earlier section.
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is HyperLink)
				{
					HyperLink cmdPrpBtn = (HyperLink)adminPropertiesButton2;
					cmdPrpBtn.Text = sToolTiptext;
				}
				else if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(adminPropertiesBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(adminPropertiesBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(adminPropertiesImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons adminPropertiesButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region cancelButton
			// The cancel getter can return a master-page control, so a cancel control in the
			// master is wired here as well.
			cntrl = cancelButton;
			if(cntrl != null)
			{
				sToolTiptext = LocalizeHelper.Localize("CANCEL", "Cancel");
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(CancelBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(CancelBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(CancelImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				// A confirmation prompt is attached only when the page enables the cancel
				// extender.
				if(this.HasCancelExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_CANCEL", "Confirm cancel");
					String lclTxt = LocalizeHelper.Localize("CANCEL", "Cancel");
					// The localized confirmation message and button text are attached only when
					// HasCancelExtender is set, and the pair is recomputed for each copy.
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons cancelButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region cancelButton2
			cntrl = cancelButton2;
			if(cntrl != null)
			{
				// When cancelButton is missing, this copy reuses the properties or save-and-close
				// text from an earlier section.
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(CancelBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(CancelBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(CancelImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				if(this.HasCancelExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_CANCEL", "Confirm cancel");
					String lclTxt = LocalizeHelper.Localize("CANCEL", "Cancel");
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons cancelButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region updateButton
			// Update's text uses the resource key "APPLY", while its confirmation uses the key
			// "UPDATE".
			cntrl = updateButton;
			if(cntrl != null)
			{
				sToolTiptext = LocalizeHelper.Localize("APPLY", "Apply");
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(UpdateBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(UpdateBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(UpdateImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				// The update confirmation depends on HasUpdateExtender, independently of the
				// cancel and delete extenders.
				if(this.HasUpdateExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_UPDATE", "Confirm update");
					String lclTxt = LocalizeHelper.Localize("UPDATE", "Update");
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons updateButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region updateButton2
			// The second update copy gets the same confirmation rule as the first.
			cntrl = updateButton2;
			if(cntrl != null)
			{
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(UpdateBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(UpdateBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(UpdateImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				if(this.HasUpdateExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_UPDATE", "Confirm update");
					String lclTxt = LocalizeHelper.Localize("UPDATE", "Update");
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons updateButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region deleteButton
			// Delete's tooltip and text use the "DELETE" key, and the same key supplies the
			// confirmation's button text.
			cntrl = deleteButton;
			if(cntrl != null)
			{
				sToolTiptext = LocalizeHelper.Localize("DELETE", "Delete");
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(DeleteBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(DeleteBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(DeleteImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				// Under CRM, the delete button is hidden when the user lacks delete rights on the
				// entity. In that case no confirmation is attached.
				if(IsUnderCRM && !String.IsNullOrEmpty(this.EntityName) &&
					!PortalSecurity.HasDeletePermissions(this.EntityName))
				{
					// A hidden control is not rendered. OnDelete still checks permission on its
					// own, independently of this.
					cntrl.Visible = false;
				}
				else if (this.HasDeleteExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_DELETE", "Confirm Delete");
					String lclTxt = LocalizeHelper.Localize("DELETE", "Delete");
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons deleteButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region deleteButton2
			// The "2" copy applies the same CRM delete-permission rule, so both toolbars hide or
			// show delete together.
			cntrl = deleteButton2;
			if(cntrl != null)
			{
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(DeleteBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(DeleteBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(DeleteImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				// Visibility is decided only under CRM with a known EntityName. Otherwise the
				// button stays visible and the permission checks happen in OnDelete.
				if(IsUnderCRM && !String.IsNullOrEmpty(this.EntityName) &&
					!PortalSecurity.HasDeletePermissions(this.EntityName))
				{
					cntrl.Visible = false;
				}
				else if(this.HasDeleteExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_DELETE", "Confirm Delete");
					String lclTxt = LocalizeHelper.Localize("DELETE", "Delete");
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons deleteButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region customButton
			// The custom button is wired only when markup or a derived page provides a control
			// under CustomBtnName.
			cntrl = customButton;
			if(cntrl != null)
			{
				// The custom button's text is localized with its own name as both key and default.
				sToolTiptext = LocalizeHelper.Localize(CustomBtnName, CustomBtnName);
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(CustomBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(CustomBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(CustomImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Bottom);
				// HasCustomExtender controls the custom confirmation independently of the other
				// extenders.
				if(this.HasCustomExtender)
				{
					// The message and the button text use the same resource key.
					String lclMsg = LocalizeHelper.Localize("CONFIRM_" + CustomBtnName.ToUpper(), "Confirm " + CustomBtnName);
					String lclTxt = LocalizeHelper.Localize("CONFIRM_" + CustomBtnName.ToUpper(), "Confirm " + CustomBtnName);
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons customButton END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion

			#region customButton2
			// Both custom copies share CustomBtnClick, so either one raises the same CustomAction
			// event.
			cntrl = customButton2;
			if(cntrl != null)
			{
				// When the first custom button is missing, this copy reuses the text from the
				// delete section, or from an earlier one if delete is also absent.
				cntrl.ToolTip = sToolTiptext;
				if(cntrl is LinkButton)
				{
					((LinkButton)cntrl).Click += new EventHandler(CustomBtn_Click);
					((LinkButton)cntrl).Text = sToolTiptext;
					((LinkButton)cntrl).CausesValidation = false;
				}
				else if(cntrl is Button)
				{
					((Button)cntrl).Click += new EventHandler(CustomBtn_Click);
					((Button)cntrl).Text = sToolTiptext;
					((Button)cntrl).CausesValidation = false;
				}
				else if(cntrl is ImageButton)
				{
					((ImageButton)cntrl).Click += new ImageClickEventHandler(CustomImgBtn_Click);
					((ImageButton)cntrl).AlternateText = sToolTiptext;
					((ImageButton)cntrl).CausesValidation = false;
				}
				if(String.IsNullOrEmpty(cntrl.SkinID))
				{
					cntrl.CssClass = "CommandButton";
				}
				cntrl.EnableViewState = false;
				this.AddToolTipTarget(cntrl.ClientID, true, TootipPos.Top);
				if(this.HasCustomExtender)
				{
					String lclMsg = LocalizeHelper.Localize("CONFIRM_" + CustomBtnName.ToUpper(), "Confirm " + CustomBtnName);
					String lclTxt = LocalizeHelper.Localize("CONFIRM_" + CustomBtnName.ToUpper(), "Confirm " + CustomBtnName);
					setClientConfirmAttributes(cntrl, lclMsg, lclTxt);
				}
				if(PageTraceSwitch.Sw.TraceVerbose)
					Trace2.WriteLine("[V]StdAuxPage InitButtons customButton2 END.",
					PageTraceSwitch.Sw.Info);
			}
			#endregion 

			// This trace marks the end of wiring, once every present button has its handler,
			// tooltip target and any confirmation.
			if(PageTraceSwitch.Sw.TraceVerbose)
				Trace2.WriteLine("[V]StdAuxPage InitButtons END.",
				PageTraceSwitch.Sw.Info);
		}
		#endregion
	}
}
