/*
 * Serves as the ASP.NET Web Forms base page for portal pages. It lazily resolves the portal
 * context (portal settings from HttpContext.Items, the page ID and the page settings) and caches
 * each value in a field. It picks and applies a theme during PreInit and builds the HTML head
 * (title, meta tags, favicon, registered CSS) during PreRender. Its script helpers use
 * ScriptManager when the page has one and fall back to ClientScript otherwise, and Telerik ajax,
 * window and tooltip managers are found by ID in the master page first, then in the page. A
 * confirm registration attempted too early sets shouldRegisterConfirm for OnLoad to finish. Return
 * URLs live in per-session stacks keyed by page ID, while query date, sort, filter and page size
 * live in ViewState and raise change events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SELTATIX.ServerControls;
using ZenreNo.Configuration;
using ZenreNo.Core;
using ZenreNo.Diagnostics;
using ZenreNo.Helpers;
using ZenreNo.Settings;
using ZenreNo.UI.WebControls;
using Telerik.Web.UI;

namespace ZenreNo.UI
{
    /// <summary>
    /// Derived pages customise behaviour through the virtual members (FastLoadPage, LoadSettings,
    /// the manager names, BuildHtmlHead, RaisePostBackEvent). Implementing IPostBackEventHandler
    /// lets the page itself be the target of the postback references built by
    /// GetPostbackEventReference.
    /// </summary>
    public class ADNPage : System.Web.UI.Page, System.Web.UI.IPostBackEventHandler
    {
        
        /// <summary>
        /// Defaults to true, so RegisterClientConfirm picks the RadWindow-based dialog, which also
        /// needs both a ScriptManager and a RadAjaxManager on the page. When false, a plain
        /// JavaScript confirm function is emitted instead.
        /// </summary>
        private bool _useRadConfirm = true;
        
        /// <summary>
        /// Default control ID that WinManager searches for. The two tooltip manager names below
        /// work the same way, and derived pages can override the name properties to point the
        /// lookups at other IDs.
        /// </summary>
        private string _RadWindowManagerName = "RadWindowManager1";
        
        private string _ToolTipManagerName = "RTTManager1";
        
        private string _ToolTipManagerBottomName = "RTTManager2";
        
        /// <summary>
        /// Session key under which GetReturnStk stores the SortedList of return-URL stacks. There
        /// is one stack per page ID, and the list is shared by every page of the session.
        /// </summary>
        private const string SessionReturnUrl = "ReturnUrl";

        /// <summary>
        /// Application-state key that OnLoad writes on every page load.
        /// </summary>
        private const string TelerikKey = "Telerik.Web.UI.Key";
        
        /// <summary>
        /// Modules created by LoadPortalModule, keyed by module ID, or by 0 for a module loaded
        /// without a configuration. Dictionary.Add throws on a key that is already present.
        /// </summary>
        public Dictionary<int, ZenreNo.UI.WebControls.PortalModuleControl> LoadedModules = new Dictionary<int, ZenreNo.UI.WebControls.PortalModuleControl>();

        /// <summary>
        /// Cache filled by the ToolTipManager getter. Because it is protected, a derived page can
        /// assign it directly and skip the FindControl search.
        /// </summary>
        protected RadToolTipManager _ToolTipManager;

        /// <summary>
        /// Cache filled by the ToolTipManagerBottom getter, with the same rules as _ToolTipManager.
        /// </summary>
        protected RadToolTipManager _ToolTipManagerBottom;
        
        protected bool HasDeleteExtender = true;

        /// <summary>
        /// Holds the result of RadAjaxManager.GetCurrent once it is non-null. While it stays null,
        /// the lookup is repeated on each read of AjaxManager.
        /// </summary>
        private RadAjaxManager _AjaxManager;
        
        /// <summary>
        /// Cache for WinManager. It is filled by the getter's search or replaced by the setter.
        /// </summary>
        private RadWindowManager _WinManager;

        /// <summary>
        /// Set when a confirm registration cannot be completed yet, either because the page has no
        /// form or script manager, or because the RadWindow variant lacks one of its managers.
        /// OnLoad reads it and calls RegisterClientConfirm again once the page has a form.
        /// </summary>
        private bool shouldRegisterConfirm;

        /// <summary>
        /// Core object created on first use by CheckLicense, IsDemo or DemoInfo, and shared by all
        /// three.
        /// </summary>
        private ZenreNo.Core.ZenreNo _Adn;

        /// <summary>
        /// Public backing field of GlobalPane. GetPane searches below this control.
        /// </summary>
        public System.Web.UI.Control _GlobalPane;

        protected bool HasCancelExtender;

        protected bool HasUpdateExtender;

        protected bool HasCustomExtender;

        /// <summary>
        /// Lock object held while GetReturnStk adds a new page entry to the session's return-URL
        /// list.
        /// </summary>
        private object LockPage = new object();
        
        
        /// <summary>
        /// Set by RegisterStatusScript only after the init call has been queued on the ajax
        /// manager. Until then, each call registers the include again.
        /// </summary>
        private bool _StatusScriptRegistered;

        /// <summary>
        /// Set by RegisterClientRadConfirm once the RadWindow confirm script has been queued, so
        /// later calls return at once.
        /// </summary>
        private bool RadConfirmRegistered;

        /// <summary>
        /// Cache for portalSettings. It is filled from HttpContext.Items on the first read outside
        /// design mode.
        /// </summary>
        private ZenreNo.Configuration.PortalSettings _portalSettings;

        /// <summary>
        /// When true and ViewState holds no referrer, UrlReferrer returns the URL built for this
        /// page's own ID instead of an empty string.
        /// </summary>
        protected bool DefaultUrlReferrerToPageID = false;

        /// <summary>
        /// CSS files registered by controls, keyed by lower-cased key. BuildHtmlHead emits one
        /// stylesheet link per value; the initial capacity of 3 only sizes the table.
        /// </summary>
        private System.Collections.Hashtable _cssFileList = new System.Collections.Hashtable(3);

        /// <summary>
        /// Start of the head-metadata caches. Each getter fills its field on the first read that
        /// finds a non-empty value; an empty result is not remembered, so the settings lookup
        /// repeats on the next read.
        /// </summary>
        private string _PageTitle = string.Empty;

        private string _PageKeyPhrase = string.Empty;

        private string _PageMetaKeyWords = string.Empty;

        private string _PageMetaDescription = string.Empty;

        private string _IE8BrowserMode = string.Empty;

        private string _PageMetaRobots = string.Empty;

        private string _PageMetaExpires = string.Empty;

        private string _PageMetaRefresh = string.Empty;

        private string _PageEncoding = string.Empty;

        /// <summary>
        /// Window feature string passed to link_popup by the parameterless GetPopupCommand, and
        /// derived pages may change it. It requests an 800 by 600 resizable window with toolbar,
        /// menu bar and scroll bars, placed 15 pixels from the top-left corner.
        /// </summary>
        protected string _popUpOptions = "toolbar=1,location=0,directories=0,status=0,menubar=1,scrollbars=1,resizable=1,width=800,height=600,screenX=15,screenY=15,top=15,left=15";
        
        /// <summary>
        /// A value of 0 means the ID is not resolved yet. PageID retries the resolution on every
        /// read while the value stays 0.
        /// </summary>
        private int _pageID;

        /// <summary>
        /// Page settings cache: null until Settings is read or assigned, and reset to null by
        /// ResetSettings. OnPreInit tests this field directly, not the property, when it chooses
        /// the theme source.
        /// </summary>
        private ZenreNo.Configuration.SettingsDictionary _Settings;
        
        /// <summary>
        /// RegisterClientConfirm reads this at call time, so it must be set before confirm
        /// attributes are attached to controls.
        /// </summary>
        public bool useRadConfirm
        {
            get
            {
                return _useRadConfirm;
            }
            set
            {
                _useRadConfirm = value;
            }
        }

        /// <summary>
        /// Nome del windowManager da utilizzare.
        /// </summary>
        public virtual string RadWindowManagerName
        {
            get
            {
                return _RadWindowManagerName;
            }
            set
            {
                _RadWindowManagerName = value;
            }
        }
        
        /// <summary>
        /// Resolves the RadWindowManager by RadWindowManagerName on first read and caches a found
        /// manager. A miss leaves the field null, so both searches run again on the next read. A
        /// control with that ID but of another type makes the direct cast throw
        /// InvalidCastException.
        /// </summary>
        public RadWindowManager WinManager
        {
            get
            {
                if (_WinManager == null) {
                    // The master page is searched only when the page declares one and Master
                    // returns an instance.
                    if (!string.IsNullOrEmpty(MasterPageFile) && (Master != null)) {
                        _WinManager = (RadWindowManager)Master.FindControl(RadWindowManagerName);
                        // Every verbose trace in this class sits behind a TraceVerbose check, so
                        // the string formatting costs nothing while the switch is off.
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[V]ADNPage WinManager GET from MasterPageFile: {0}, found: {1}",
                                                                             MasterPageFile, 
                                                                             _ToolTipManager != null), 
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                    // Fallback when there is no master page or the master has no control with that
                    // ID: the search then runs in the page itself.
                    if (_WinManager == null) {
                        _WinManager = (RadWindowManager)this.FindControl(RadWindowManagerName);
                    }
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                         "[V]ADNPage WinManager GET found: {0}.",
                                                                         _WinManager != null),
                                                         PageTraceSwitch.Sw.Info);
                    }
                }
                return _WinManager;
            }
            // Replaces the cache directly, so later reads skip the FindControl search entirely.
            set
            {
                _WinManager = value;
                if (PageTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage WinManager SET ID: {0}.",
                                                                     _WinManager.ID), 
                                                       PageTraceSwitch.Sw.Info);
                }
            }
        }
            
        /// <summary>
        /// The name is read only while the cache is empty, so changing it after the first
        /// successful lookup has no effect.
        /// </summary>
        public virtual string ToolTipManagerName
        {
            get {
                return _ToolTipManagerName;
            }
            set
            {
                _ToolTipManagerName = value;
            }
        }

        /// <summary>
        /// Name used by ToolTipManagerBottom; the same caching rule applies.
        /// </summary>
        public virtual string ToolTipManagerBottomName
        {
            get {
                return _ToolTipManagerBottomName;
            }
            set {
                _ToolTipManagerBottomName = value;
            }
        }
        
        /// <summary>
        /// Restituisce <c>true</c> se è definito/usato un ToopTipManager per la pagina (o i suoi controlli) in uso.
        /// </summary>
        public bool HasToolTipManager
        {
            // Reading this triggers the lazy lookup in ToolTipManager, including its master-page
            // search.
            get {
                return ToolTipManager != null;
            }
        }

        /// <summary>
        /// Restituisce <c>true</c> se è definito/usato un ToopTipManagerBottom per la pagina o i suoi controlli.
        /// </summary>
        public bool HasToolTipManagerBottom
        {
            // Reading this triggers the lazy lookup in ToolTipManagerBottom.
            get {
                return ToolTipManagerBottom != null;
            }
        }

        /// <summary>
        /// Restituisce il riferimento al controllo ToolTipManager utilizzato.
        /// </summary>
        public virtual RadToolTipManager ToolTipManager
        {
            // Uses the same two-step search as WinManager: master page first when MasterPageFile
            // is set and Master exists, then the page. Only a non-null result is kept, so on a
            // page without the control both searches repeat on every read.
            get {
                if (_ToolTipManager == null) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                         "[V]ADNPage ToolTipManager GET BEG ToolTipManagerName: {0}",
                                                                         ToolTipManagerName), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                    if (!string.IsNullOrEmpty(MasterPageFile) && (Master != null)) {
                        _ToolTipManager = (RadToolTipManager)Master.FindControl(ToolTipManagerName);
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[V]ADNPage ToolTipManager GET from MasterPageFile: {0}, found: {1}",
                                                                             MasterPageFile, 
                                                                             _ToolTipManager != null), 
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }

                    if (_ToolTipManager == null) {
                        _ToolTipManager = (RadToolTipManager)this.FindControl(ToolTipManagerName);
                    }
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage ToolTipManager GET ToolTipManagerName: {0}, found: {1}",
                                                                         ToolTipManagerName, _ToolTipManager != null), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                }
                return _ToolTipManager;
            }
        }

        /// <summary>
        /// Restituisce il riferimento al controllo ToolTipManagerBottom utilizzato.
        /// </summary>
        public virtual RadToolTipManager ToolTipManagerBottom
        {
            get {
                // Same search as ToolTipManager, driven by ToolTipManagerBottomName and cached in
                // _ToolTipManagerBottom.
                if (_ToolTipManagerBottom == null) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                         "[V]ADNPage ToolTipManagerBottom GET BEG ToolTipManagerBottom: {0}", 
                                                                         ToolTipManagerBottomName), PageTraceSwitch.Sw.Info);
                    }

                    if (!string.IsNullOrEmpty(MasterPageFile) && (Master != null)) {
                        _ToolTipManagerBottom = (RadToolTipManager)Master.FindControl(ToolTipManagerBottomName);
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[V]ADNPage ToolTipManager GET from MasterPageFile: {0}, found: {1}",
                                                                             MasterPageFile, 
                                                                             _ToolTipManagerBottom != null), 
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                    if (_ToolTipManagerBottom == null) {
                        _ToolTipManagerBottom = (RadToolTipManager)this.FindControl(ToolTipManagerBottomName);
                    }
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage ToolTipManagerBottom GET ToolTipManagerBottomName: {0}, found: {1}",
                                                                         ToolTipManagerBottomName, 
                                                                         _ToolTipManagerBottom != null), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                    
                }
                return _ToolTipManagerBottom;
            }
        }

        /// <summary>
        /// Aggiunge un controllo come ToolTipTarget, baso sulla sua posizione.
        /// </summary>
        /// <param name="CtlName">Nome (ID) del controllo da aggiungere come Target.</param>
        /// <param name="Pos">Posizione del controllo target, <c>TootipPos</c></param>
        public void AddToolTipTarget(string CtlName, bool isClientID, TootipPos Pos)
        {
            // A Bottom position goes to the bottom manager when one is found. Every other
            // position, and a Bottom position on a page without the bottom manager, goes to the
            // main manager. With neither manager the call does nothing.
            if ((Pos == TootipPos.Bottom) && (ToolTipManagerBottom != null)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage AddToolTipTarget CtlName: {0}, isClientID: {1}",
                                                                     CtlName, 
                                                                     isClientID),
                                                       PageTraceSwitch.Sw.Info);
                }
                // isClientID tells TargetControls.Add whether CtlName is a rendered client ID or a
                // server control ID.
                ToolTipManagerBottom.TargetControls.Add(CtlName, isClientID);
            } else if (ToolTipManager != null) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage AddToolTipTarget CtlName: {0}, isClientID: {1}",
                                                                     CtlName, 
                                                                     isClientID), 
                                                       PageTraceSwitch.Sw.Info);
                }

                ToolTipManager.TargetControls.Add(CtlName, isClientID);
            }

        }

        /// <summary>
        /// Aggiunge un controllo come ToolTipTarget, baso sulla sua posizione.
        /// </summary>
        /// <param name="CtlName">Nome (ID) del controllo da aggiungere come Target.</param>
        /// <param name="Pos">Posizione del controllo target, <c>TootipPos</c></param>
        public void AddToolTipTarget(string CtlName, TootipPos Pos)
        {
            // Treats CtlName as a server control ID, not a client ID.
            AddToolTipTarget(CtlName, false, Pos);
        }

        public bool HasScriptManager
        {
            get {
                // ScriptManager.GetCurrent returns the ScriptManager registered for this page,
                // including one declared on a master page. Many Register* helpers below branch on
                // this result.
                ScriptManager sm = ScriptManager.GetCurrent(this);
                if (sm != null) {
                    return true;
                }
                return false;
            }
        }

        public ScriptManager PageScriptManager
        {
            get {
                return ScriptManager.GetCurrent(this);
            }
        }

        public bool IsInAsyncPostBack
        {
            get {
                // False both when the page has no ScriptManager and on a first request or a full
                // postback.
                ScriptManager sm = ScriptManager.GetCurrent(this);
                return sm != null && sm.IsInAsyncPostBack;
            }
        }

        public void Redirect(string url, bool endResponse)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage Redirect BEG url: '{0}', endResponse: {1}.", 
                                                                 url, endResponse),
                                                   PageTraceSwitch.Sw.Info);
            }

            // Only an asynchronous postback on a page with a RadAjaxManager redirects through the
            // manager. An app-relative URL such as '~/x.aspx' is first resolved for the client,
            // which cannot interpret '~'.
            if (IsInAsyncPostBack && (AjaxManager != null)) {
                if (url.StartsWith("~/")) {
                    url = ResolveClientUrl(url);
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage Redirect by AjaxManager url: {0}.", 
                                                                     url), 
                                                       PageTraceSwitch.Sw.Info);
                }
                try {
                    AjaxManager.Redirect(url);
                } catch (System.Threading.ThreadAbortException) {
                    throw;
                } catch (Exception ex) {
                    if (PageTraceSwitch.Sw.TraceError) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[E]ADNPage Redirect by Ajax ex: {0}", 
                                                                         ex), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                    Response.Redirect(url, endResponse);
                }
            } else {
                // This branch covers full postbacks, first requests and pages without an ajax
                // manager.
                Response.Redirect(url, endResponse);
            }
            
        }

        public bool HasAjaxManager
        {
            get {
                return AjaxManager != null;
            }
        }

        public RadAjaxManager AjaxManager
        {
            get {
                // HasAjaxManager, Redirect, AddAjaxSetting, RegisterStatusScript and the confirm
                // methods all reach the manager through this property.
                if (_AjaxManager == null) {
                    _AjaxManager = RadAjaxManager.GetCurrent(this);
                }
                return _AjaxManager;
            }
        }

        /// <summary>
        /// Registers an ajax setting in which ajaxifiedControl's requests update updatedControl. On
        /// a page without a RadAjaxManager the call is silently dropped after the trace.
        /// </summary>
        public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("[V]ADNPage AddAjaxSetting PageID: {0}, HasAjaxManager: {1}, ajaxifiedControl: {2}, updatedControl: {3}",
                                                                 this.PageID, HasAjaxManager, ajaxifiedControl, updatedControl),
                                                   PageTraceSwitch.Sw.Info);
            }
            if (!HasAjaxManager) {
                return;
            }
            AjaxManager.AjaxSettings.AddAjaxSetting(ajaxifiedControl, updatedControl);
        }

        public virtual string ValidationGroup
        {
            get {
                // Kept in ViewState, so it survives postbacks of this page. An unset value reads
                // as an empty string.
                string val = (string) this.ViewState["ValidationGroup"];
                if (val != null) {
                    return val;
                }
                return string.Empty;
            }
            set {
                this.ViewState["ValidationGroup"] = value;
            }
        }

        /// <summary>
        /// Page.GetValidators returns the validators in the named group; the empty group selects
        /// validators that have no group.
        /// </summary>
        internal virtual bool RequiresValidation()
        {
            return GetValidators(ValidationGroup).Count > 0;
        }

        internal virtual bool RequiresValidation(string validationGroup)
        {
            return GetValidators(validationGroup).Count > 0;
        }

        /// <summary>
        /// Builds options for a client-side submit that posts back to control with argument.
        /// </summary>
        internal PostBackOptions GetPostBackOptions(Control control, string argument, 
                                                    string validationGroup, string postBackUrl)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage GetPostBackOptions BEG argument: {0}, validationGroup: {1}, postBackUrl: {2}", 
                                                                 argument, validationGroup, postBackUrl), 
                                                   PageTraceSwitch.Sw.Info);
            }
            PostBackOptions options1 = new PostBackOptions(control, argument);
            options1.ClientSubmit = true;

            bool requiresValidation = RequiresValidation(validationGroup);
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage GetPostBackOptions RequiresValidation: {0}", 
                                                                 requiresValidation),
                                                   PageTraceSwitch.Sw.Info);
            }

            // Validation is requested only when the group actually has validators, so a group with
            // none never blocks the postback on the client.
            if (requiresValidation) {
                options1.PerformValidation = true;
                options1.ValidationGroup = validationGroup;
            }
            // A null or empty postBackUrl keeps the form's own action; any other value becomes the
            // post target.
            if (!string.IsNullOrEmpty(postBackUrl))
            {
                options1.ActionUrl = postBackUrl;
            }
            return options1;
        }

        /// <summary>
        /// The page itself is the postback target, so the argument later arrives in
        /// RaisePostBackEvent, validated against the page's ValidationGroup.
        /// </summary>
        protected virtual string GetPostbackEventReference(string arg)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage GetPostbackEventReference BEG arg: {0}", 
                                                                 arg),
                                                   PageTraceSwitch.Sw.Info);
            }

            string res = this.ClientScript.GetPostBackEventReference(GetPostBackOptions(this, arg, this.ValidationGroup, null));
            // Every double-quote character becomes a single quote, so the reference can sit inside
            // a double-quoted HTML attribute such as onclick.
            res = res.Replace("\"", "'");
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                 "[V]ADNPage GetPostbackEventReference BEG eventReference: {0}",
                                                                 res),
                                                   PageTraceSwitch.Sw.Info);
            }

            return res;
        }

        /// <summary>
        /// Receives postbacks aimed at the page, such as those built by GetPostbackEventReference.
        /// The base version only traces the argument, so derived pages override it to act on the
        /// argument.
        /// </summary>
        public virtual void RaisePostBackEvent(string eventArgument)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                 "[V]ADNPage RaisePostBackEvent eventArgument: {0}", 
                                                                 eventArgument.ToString()),
                                                   PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Creates the shared core object on first use and reports whether its License is valid.
        /// OnInit reads it through DoCheckLicense but only traces the result.
        /// </summary>
        protected virtual bool CheckLicense 
        {
            get {
                if (_Adn == null) {
                    _Adn = new ZenreNo.Core.ZenreNo();
                }
                return (_Adn != null && _Adn.License.IsValid);
            }
        }

        protected bool DoCheckLicense()
        {
            return CheckLicense;
        }

        /// <summary>
        /// True when the shared core object reports demo mode. It shares the lazily created object
        /// with CheckLicense and DemoInfo.
        /// </summary>
        public virtual bool IsDemo
        {
            get {
                if (_Adn == null) {
                    _Adn = new ZenreNo.Core.ZenreNo();
                }
                return (_Adn == null || _Adn.DemoMode);
            }
        }

        /// <summary>
        /// Returns License.Info of the shared core object, creating that object first if needed.
        /// </summary>
        public virtual string DemoInfo
        {
            get {
                if (_Adn == null) {
                    _Adn = new ZenreNo.Core.ZenreNo();
                }
                if (_Adn != null) {
                    return _Adn.License.Info;
                }
                return string.Empty;
            }
        }
        
        /// <summary>Restituice il valore che indica se la pagina corrente è in modalità design (progettazione).</summary>
        /// <returns>true se la pagina è in modalità progettazione; altrimenti, false.</returns>
        protected bool IsDesignMode
        {
            // True inside a designer, and also whenever HttpContext.Current is null, for example
            // on a thread without a request. portalSettings, PageID, the head properties and the
            // query date use it to avoid touching request state.
            get {
                return (Site != null && Site.DesignMode) || HttpContext.Current == null;
            }
        }

        /// <summary>
        /// Restituisce <c>true</c> se la pagina è in caricamento veloce. In questo stato non viene utilizzato 
        /// tutto la workload della pagina, solamente il minimo indispensable per effettuare il rendering dei 
        /// testi o piccole immagini.
        /// </summary>
        /// <value>true se la pagina da inizializzare è eseguita in caricamento veloce (fastload); altrimenti, 
        ///  false.</value>
        public virtual bool FastLoadPage
        {
            // The base page answers false. A derived page returning true skips theme handling,
            // LoadSettings, the module cookie, ADNGlobal.js, the form action and referrer
            // handling, the deferred confirm and the whole head building.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Restituisce/imposta il valore che indica il tema CSS.
        /// </summary>
        public override string Theme
        {
            // When no theme is set on a normal page, the portal's current page theme is written
            // into base.Theme on first read, so later reads return it directly. That assignment is
            // subject to the framework's rule that Theme may only be set up to PreInit; OnPreInit
            // assigns the theme in that stage.
            get {
                string val = base.Theme;
                if (!FastLoadPage && string.IsNullOrEmpty(val)) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine("[V]ADNPage Theme GET not set, before call GetCurrentPageTheme.",
                                                           PageTraceSwitch.Sw.Info);
                    }
                    string defTheme = portalSettings.GetCurrentPageTheme();
                    if (!string.IsNullOrEmpty(defTheme)) {
                        base.Theme = defTheme;
                    }
                    val = base.Theme;
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage Theme GET setting theme: {0}",
                                                                         defTheme), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                }
                if (PageThemesTrace.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage Theme GET theme: '{0}'", 
                                                                     val,
                                                                     PageThemesTrace.Sw.Info), 
                                                       PageThemesTrace.Sw.Info);
                }
                return val;
            }
            // Ignored on fast-load pages and when the value is unchanged, so assigning the same
            // theme again later in the life cycle never reaches base.Theme.
            set {
                if (FastLoadPage || (base.Theme == value)) {
                    return;
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage Theme SET old theme: '{0}', new Theme: '{1}'", 
                                                                     base.Theme, value), 
                                                       PageTraceSwitch.Sw.Info);
                }
                base.Theme = value;
            }
        }

        /// <summary>
        /// Restituisce/imposta il valore che indica il tema dei fogli di stile di stile.
        /// </summary>
        /// <remarks>
        /// Il valore è utilizzato per il supporto customizzazione e se necessario se è impstato 
        /// portalSettings.UseStyleSheetTheme, viene gestito automaticamente.
        /// </remarks>
        public override string StyleSheetTheme
        {
            // Returns a theme only when portal settings exist, UseStyleSheetTheme is on and the
            // page is not fast-load. An explicitly set base value wins; otherwise the portal's
            // CurrentPageTheme is used. In every other case the result is an empty string, even if
            // a base value was assigned.
            get {
                string val = string.Empty;
                if (!FastLoadPage && (portalSettings != null) && portalSettings.UseStyleSheetTheme) {
                    if (!string.IsNullOrEmpty(base.StyleSheetTheme)) {
                        val = base.StyleSheetTheme;
                    } else {
                        val = portalSettings.CurrentPageTheme;
                    }
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage StyleSheetTheme GET : {0}",
                                                                     val), 
                                                       PageTraceSwitch.Sw.Info);
                }

                return val;
            }
        }

        public bool IsMonitoring
        {
            get {
                // True only when monitoring is enabled in configuration and the application's
                // monitoring object exists.
                return (Config.IsMonitoringEnabled && (InitApplication.MonInitObject != null));
            }
        }

        /// <summary>
        /// Restituisce il controllo che comprende la struttra dell'utente.
        /// </summary>
        /// <value>
        /// Restituisce il controllo che comprende la struttra dell'utente o
        /// <c>null</c> se non è definita.
        /// </value>
        /// <remarks>
        /// Tipicamente sarà il controllo Panes.
        /// </remarks>
        public virtual System.Web.UI.Control GlobalPane
        {
            get {
                return _GlobalPane;
            }
            set {
                _GlobalPane = value;
            }
        }

        /// <summary>
        /// Returns null when there is no GlobalPane.
        /// </summary>
        public virtual System.Web.UI.Control GetPane(string paneID)
        {
            if (GlobalPane == null) {
                return null;
            }
            // For a ZenreNoPanesBase using panels, the exact lower-case IDs 'leftpane',
            // 'contentpane' and 'rightpane' map to the first child control of the matching pane,
            // which must exist. An empty pane makes Controls[0] throw.
            if ((GlobalPane as ZenreNoPanesBase) != null) {
                ZenreNoPanesBase AdnGlobPane = (ZenreNoPanesBase)GlobalPane;
                if (AdnGlobPane.UsePanels) {
                    switch (paneID) {
                        case "leftpane":
                            return AdnGlobPane.LeftPane.Controls[0];
                        case "contentpane":
                            return AdnGlobPane.ContentPane.Controls[0];
                        case "rightpane":
                            return AdnGlobPane.RightPane.Controls[0];
                    }
                }
            }
            // Any other ID, or any other kind of global pane, is resolved with FindControl below
            // the global pane, which yields null when nothing matches.
            return GlobalPane.FindControl(paneID);
        }
        
        /// <summary>
        /// Factory hook: a derived page can override it to supply a customised ImageButton. The
        /// base version only sets the ID.
        /// </summary>
        protected virtual ImageButton NewImageButton(string btnID)
        {
            return new ImageButton() { ID = btnID };
        }

        /// <summary>
        /// Registra (se non ancora registrato) il file java script gestore dello stato di errore (ADNToStatus.js)
        /// </summary>
        /// <remarks>
        /// Viene registrato solamente se ha può utilizzare l'AjaxManager.
        /// </remarks>
        public void RegisterStatusScript()
        {
            // Returns at once only after a run that had an ajax manager.
            if (_StatusScriptRegistered) {
                return;
            }

            // pPath is the absolute URL of the script under the portal scripts folder. mPath maps
            // it to disk but is used only in the trace.
            string pPath = Path.ToAbsolute(Config.PortalScriptsPath + "/ADNToStatus.js");
            string mPath = MapPath(pPath);

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RegisterStatusScript pPath: {0}.", 
                                                                 mPath),
                                                   PageTraceSwitch.Sw.Info);
            }

            // The include is registered on every call until the flag is set. A repeated
            // registration with the same type and key does not emit the script twice.
            this.RegisterADNClientScriptInclude(this.GetType(), "ADNToStatus", pPath);
            // The InitADNStatus() call is queued only through the RadAjaxManager's
            // ResponseScripts, and only then is the method marked done. Without a manager, later
            // calls go through the registration again.
            if (HasAjaxManager) {
                string scrpt = "InitADNStatus();";
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage RegisterStatusScript ResponseScripts.Add script: {0}",
                                                                     scrpt), 
                                                       PageTraceSwitch.Sw.Info);
                }
                AjaxManager.ResponseScripts.Add(scrpt);
                _StatusScriptRegistered = true;
            }
        }

        /// <summary>
        /// Verifica la registrazione del java script che implementa il dialog di conferma.
        /// </summary>
        /// <remarks>
        /// Verifica mediante <c>useRadConfirm</c> se utilizzare il dialog di conferma più sofisticato 
        /// basato su un dialong RadWindow o il normale confirm di JavaScript
        /// </remarks>
        public void RegisterClientConfirm()
        {
            // Read once so the trace and the early return use the same value.
            bool isAsync = this.IsInAsyncPostBack;
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                 "[V]ADNPage RegisterClientConfirm() BEG AsyncPostBack: {0}, useRadConfirm: {1}",
                                                                 isAsync, 
                                                                 useRadConfirm),
                                                   PageTraceSwitch.Sw.Info);
            }
            // Nothing is registered during an asynchronous postback.
            if (isAsync) {
                return;
            }
            // Chooses between the RadWindow dialog and the plain confirm, using the type of the
            // derived page as the registration type.
            if (useRadConfirm) {
                RegisterClientRadConfirm(this.GetType());
            } else {
                RegisterClientConfirm(this.GetType());   
            }
        }
        
        /// <summary>
        /// Registra il client-script-block che implementa il metodo di standard java script per la pagina 
        /// visualizzata dal client.
        /// </summary>
        /// <param name="cs"></param>
        public void RegisterClientConfirm(System.Type cs)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RegisterClientConfirm BEG type: {0}, HasScriptManager: {1}.",
                                                                 cs, HasScriptManager),
                                                   PageTraceSwitch.Sw.Info);
            }

            // Before the form's init it is not yet known whether the page has a ScriptManager, so
            // the registration is deferred. OnLoad calls RegisterClientConfirm again when the flag
            // is set and the page has a form; without a ScriptManager it then uses ClientScript.
            if (PageScriptManager == null && Form == null) {
                // OnLoad later reads this flag and repeats the call.
                shouldRegisterConfirm = true;
                return;
            }
            // The script is registered only when the browser reports an EcmaScriptVersion with
            // major version 1 or higher.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                // Has the same signature as the RadWindow version, so the onclick text built by
                // setClientConfirmAttributes works with either. This variant ignores everything
                // except msg and returns the user's choice, which lets the click proceed or stops
                // it.
                string script = "function clientConfirm(ajaxManId,msg, event, oWidth, oHeight, callerObj, oTitle)" +
                    "{\nvar agree=confirm(msg); if (agree) return true; return false;}";

                // With a ScriptManager, its registration is used so the block also reaches
                // partial-page updates. Otherwise the classic API is used with an explicit
                // duplicate check.
                if (HasScriptManager) {
                    ScriptManager.RegisterClientScriptBlock(this, cs, "clientConfirm", script, true);
                } else {
                    if (!IsPageClientScriptBlockRegistered(cs, "clientConfirm")) {
                        this.RegisterPageClientScriptBlock(cs, "clientConfirm", script, true);
                    }
                }
            }
        }

        /// <summary>
        /// Registra il client-script-block che implementa il metodo 
        /// </summary>
        /// <param name="cs"></param>
        public void RegisterClientRadConfirm(System.Type cs)
        {
            // Both values are read up front for the trace and the checks below.
            bool hasScriptManager = HasScriptManager;
            bool hasAjax = (AjaxManager != null);

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RegisterClientRadConfirm BEG type: {0}, HasScriptManager: {1}, hasAjax: {2}, RadConfirmRegistered: {3}.",
                                                                 cs, hasScriptManager, hasAjax, RadConfirmRegistered),
                                                   PageTraceSwitch.Sw.Info);
            }
           
            // Registers at most once per page instance.
            if (RadConfirmRegistered) {
                return;
            }
            // The RadWindow confirm needs both managers. When either is missing, the flag asks
            // OnLoad to retry through RegisterClientConfirm, which lands here again.
            if ((!hasScriptManager) || (!hasAjax)) {
                shouldRegisterConfirm = true;
                return;
            }
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                // The flag is set before the script reference is added, so a later failure in this
                // block does not lead to a second attempt.
                RadConfirmRegistered = true;
                // TelerikConfirm.js from the portal scripts folder is added as a ScriptManager
                // script reference, and ConfirmLoadHandler() is queued in the ajax manager's
                // response scripts.
                ScriptReference com_script = new ScriptReference(Config.PortalScriptsPath + "/TelerikConfirm.js");
                PageScriptManager.Scripts.Add(com_script);
                string scrpt = "ConfirmLoadHandler();";
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage RegisterClientRadConfirm ResponseScripts.Add script: {0}",
                                                                     scrpt), 
                                                       PageTraceSwitch.Sw.Info);
                }
                AjaxManager.ResponseScripts.Add(scrpt);
            }
        }

        /// <summary>
        /// Imposta l'attributo che implementa la richiesta di conferma utilizzando il meccanismo standard (confirm).
        /// </summary>
        /// <param name="Btn">Controllo da "compiere"/impostare richiesta di conferma. Può essere anche un <c>Button</c>.</param>
        /// <param name="msg">Messaggio di richiesta conferma.</param>
        /// <param name="title">Titolo da visualizzare per la conferma.</param>
        public void setClientConfirmAttributes(WebControl Btn, string msg, string title)
        {
            // Only a Button has OnClientClick; any other web control gets the text through its
            // onclick attribute.
            bool isButton = (Btn as Button) != null;
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage setClientConfirmAttributes WebControl BEG Btn.ID: {0}, isButton: {1}", 
                                                                 Btn.ID, isButton), 
                                                   PageTraceSwitch.Sw.Info);
            }

            // clientID is the ajax manager's client ID, or empty when there is no manager. It
            // becomes the first argument of the client-side clientConfirm.
            RadAjaxManager ajaxManager = AjaxManager;
            string clientID = string.Empty;
            if (ajaxManager != null) {
                clientID = ajaxManager.ClientID;
            }
            // Example: msg 'Delete item?', title 'Confirm' and manager client ID 'ram1' give
            // return clientConfirm('ram1', 'Delete item?', event, null, null,null,'Confirm'); msg
            // and title are inserted verbatim between single quotes, so they must already be
            // encoded for a JavaScript string.
            string clConfirm = string.Format("return clientConfirm('{0}', '{1}', event, null, null,null,'{2}');", 
                                             clientID, msg, title);

            // For a Button, the confirm text is placed in front of any OnClientClick it already
            // has.
            if ( isButton ) {
                Button btn = (Button) Btn;
                if (!string.IsNullOrEmpty(btn.OnClientClick)) {
                    btn.OnClientClick = clConfirm + btn.OnClientClick;
                } else {
                    btn.OnClientClick = clConfirm;
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage setClientConfirmAttributes Btn.OnClientClick: [{0}]", 
                                                                     btn.OnClientClick),
                                                       PageTraceSwitch.Sw.Info);
                }

            } else {
                // For any other web control, the onclick attribute is set to the confirm text,
                // replacing whatever was there.
                if (Btn.Attributes["onclick"] != null) {
                    Btn.Attributes["onclick"] = clConfirm;
                } else {
                    Btn.Attributes.Add("onclick", clConfirm);
                }
            }
            // Makes sure the clientConfirm function itself is emitted; during an asynchronous
            // postback this step registers nothing.
            RegisterClientConfirm();
        }

        /// <summary>
        /// Imposta l'attributo che implementa la richiesta di conferma utilizzando il meccanismo standard (confirm).
        /// </summary>
        /// <param name="Btn">Controllo modulo da "compiere"/impostare richiesta di conferma.</param>
        /// <param name="msg">Messaggio di richiesta conferma.</param>
        /// <param name="title">Titolo da visualizzare per la conferma.</param>
        public void setClientConfirmAttributes(ZenreNo.UI.WebControls.ModuleButton Btn, string msg, string title)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage setClientConfirmAttributes ModuleButton BEG Btn.ID: {0}",
                                                                 Btn.ID), 
                                                   PageTraceSwitch.Sw.Info);
            }
            // Builds the same confirm text as the WebControl overload.
            RadAjaxManager ajaxManager = AjaxManager;
            string clientID = string.Empty;
            if (ajaxManager != null) {
                clientID = ajaxManager.ClientID;
            }
            string clConfirm = string.Format("return clientConfirm('{0}', '{1}', event, null, null,null,'{2}');", 
                                             clientID, msg, title);

            // Unlike the WebControl overload, an existing onclick is kept after the confirm text
            // instead of being replaced.
            if (Btn.Attributes["onclick"] != null) {
                Btn.Attributes["onclick"] = clConfirm + Btn.Attributes["onclick"];
            } else {
                Btn.Attributes.Add("onclick", clConfirm);
            }

            // Emits the clientConfirm function or defers it, exactly as the WebControl overload
            // does.
            RegisterClientConfirm();
        }
                
        /// <summary>Definisce se la chiave specificata per gli script client di una pagina viene registrata come 
        /// blocco di script client.
        /// </summary>
        /// <returns>Restituisce true se la chiave è registrata come blocco di script client; in caso contrario, false.</returns>
        /// <param name="cs">Type che rappresenta il tipo di Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per il blocco dello script client.</param>
        public bool IsPageClientScriptBlockRegistered(System.Type cs, string key)
        {
            // Thin wrapper over ClientScript. It sees only registrations made through
            // ClientScript, not those made through ScriptManager.
            return ClientScript.IsClientScriptBlockRegistered(cs, key);
        }

        /// <summary>Determina se una determinata chiave viene registrata come avvio dello script per una pagina.</summary>
        /// <returns>true se la chiave è il blocco di avvio dello script registrato, altrimenti false.</returns>
        /// <param name="cs">Tipo il cui avvio dello script ha la chiave.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per il blocco dello script client.</param>
        public bool IsPageStartupScriptRegistered(System.Type cs, string key)
        {
            // Like the block check, this sees only ClientScript registrations.
            return ClientScript.IsStartupScriptRegistered(cs, key);
        }

        /// <summary>Definisce se la chiave specificata della pagina è registrata per un blocco di script client di riferimento esterno.</summary>
        /// <returns>Restituisce true se la chiave da cercare è registrata per un blocco dello script client di riferimento esterno; in caso contrario, false.</returns>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per il blocco dello script client.</param>
        public bool IsPageClientScriptIncludeRegistered(System.Type cs, string key)
        {
            // Checks only includes registered through ClientScript.
            return ClientScript.IsClientScriptIncludeRegistered(cs, key);
        }
        
        /// <summary>Inserisce un blocco di dichiarazioni di array nella posizione superiore di <form> (nell'ordine in cui sono stati inviati) nella pagina.</summary>
        /// <param name="arrayValue">Elemento aggiunto all'array.</param>
        /// <param name="arrayName">Nome dell'array nella pagina.</param>
        public void RegisterPageArrayDeclaration(string arrayName, string arrayValue)
        {
            // Classic API only; this method never looks for a ScriptManager.
            ClientScript.RegisterArrayDeclaration(arrayName, arrayValue);
        }

        /// <summary>Inserisce blocchi di script client nella parte superiore di un <form> (nell'ordine in cui sono stati inviati) nella pagina.</summary>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave identificativa univoca per lo script client.</param>
        /// <param name="src">Blocco dello script client registrato.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public void RegisterPageClientScriptBlock(System.Type cs, string key, string src, bool addTags)
        {
            // Registers through ClientScript only when the browser reports script support and the
            // type and key are new. Otherwise the call is skipped silently.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && !IsPageClientScriptBlockRegistered(cs, key)) {
                ClientScript.RegisterClientScriptBlock(cs, key, src, addTags);
            }            
        }

        /// <summary>Inserisce un riferimento a uno script client esterno a un'immagine nella pagina.
        /// </summary>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per il blocco di script client di riferimento esterno.</param>
        /// <param name="filePath">URL del documento di script client, rappresentato da ~.</param>
        public void RegisterPageClientScriptInclude(System.Type cs, string key, string filePath)
        {
            // Same rules as RegisterPageClientScriptBlock, applied to an external script file.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && !IsPageClientScriptIncludeRegistered(cs, key)) {
                ClientScript.RegisterClientScriptInclude(cs, key, filePath);
            }
        }

        /// <summary>Inserisce blocchi di avvio dello script client nella parte inferiore di <Form> (nell'ordine in cui sono stati inviati) nella pagina.</summary>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="scrpt">Blocco di script di avvio.</param>
        /// <param name="addTags">true se il tag di script HTML viene fornito; in caso contrario, false.</param>
        public void RegisterPageStartupScript(System.Type cs, string key, string scrpt, bool addTags)
        {
            // Same rules, for a startup script emitted at the end of the form.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && !IsPageStartupScriptRegistered(cs, key)) {
                ClientScript.RegisterStartupScript(cs, key, scrpt, addTags);
            }            
        }
                
        /// <summary>Dichiara una variabile di array lato client come inclusa nella pagina specificata, utilizzando la dichiarazione di stile script di inizializzazione degli array di Microsoft AJAX.</summary>
        /// <param name="arrayName">Nome della variabile di array.</param>
        /// <param name="arrayValue">Elemento aggiunto all'array.</param>
        public void RegisterAsyncArrayDeclaration(string arrayName, string arrayValue)
        {
            // Does nothing on a page without a ScriptManager. Unlike the other async helpers, it
            // does not check EcmaScriptVersion.
            if (HasScriptManager) {
                ScriptManager.RegisterArrayDeclaration(this, arrayName, arrayValue);
            }
        }

        /// <summary>Dichiara una variabile di array lato client come inclusa nel controllo specificato, utilizzando la dichiarazione di stile script di inizializzazione degli array di Microsoft AJAX.</summary>
        /// <param name="arrayValue">Elemento aggiunto all'array.</param>
        /// <param name="arrayName">Nome della variabile di array.</param>
        /// <param name="ctl">Controllo ASP.NET al quale sono associati la dichiarazione dell'array e lo script client.</param>
        public void RegisterAsyncArrayDeclaration(Control ctl, string arrayName, string arrayValue)
        {
            // Ties the declaration to ctl; without a ScriptManager the call does nothing.
            if (HasScriptManager) {
                ScriptManager.RegisterArrayDeclaration(ctl, arrayName, arrayValue);
            }
        }

        /// <summary>Inserisce un blocco di script client asincrono nella parte superiore <b>&lt;form&gt;</b> della pagina o del controllo specificati.</summary>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="src">Blocco dello script client.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public void RegisterAsyncClientScriptBlock(System.Type cs, string key, string src, bool addTags)
        {
            // Registered through ScriptManager only, so on a page without one the script is
            // dropped. The RegisterADN* methods fall back to ClientScript instead.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterClientScriptBlock(this, cs, key, src, addTags);
            }
        }

        /// <summary>Registra la posizione di uno script in un file esterno come parte dello script client nella parte superiore della pagina.</summary>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="filePath">URL dello script del documento client.</param>
        public void RegisterAsyncClientScriptInclude(System.Type cs, string key, string filePath)
        {
            // Same as the block variant: no ScriptManager means no registration.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterClientScriptInclude(this, cs, key, filePath);
            }
        }

        /// <summary>Inserisce un blocco di script all'avvio client nella parte inferiore <Form> della pagina .</summary>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="scrpt">Blocco di script di avvio.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public void RegisterAsyncStartupScript(System.Type cs, string key, string scrpt, bool addTags)
        {
            // Same rule: dropped when the page has no ScriptManager or the browser reports no
            // script support.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterStartupScript(this, cs, key, scrpt, addTags);
            }
        }
        
        /// <summary>Inserisce un blocco di script client asincrono nella parte superiore <b>&lt;form&gt;</b> della pagina o del controllo specificati.</summary>
        /// <param name="ctl">Controllo ASP.NET al quale è associato lo script client restituito.</param>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="src">Blocco dello script client.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public void RegisterAsyncClientScriptBlock(Control ctl, System.Type cs, string key, string src, bool addTags)
        {
            // Binding the script to ctl lets ScriptManager emit it when the region containing ctl
            // is refreshed by a partial update.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterClientScriptBlock(ctl, cs, key, src, addTags);
            }
        }

        /// <summary>Registra la posizione di uno script in un file esterno come parte dello script client nella parte superiore della pagina.</summary>
        /// <param name="ctl">Controllo ASP.NET al quale sono associati lo script client e il riferimento allo script client esterno da importare.</param>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="filePath">URL dello script del documento client.</param>
        public void RegisterAsyncClientScriptInclude(Control ctl, System.Type cs, string key, string filePath)
        {
            // The include is tied to ctl; without a ScriptManager nothing is registered.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterClientScriptInclude(ctl, cs, key, filePath);
            }
        }

        /// <summary>Inserisce un blocco di script all'avvio client nella parte inferiore <Form> della pagina.</summary>
        /// <param name="ctl">Controllo ASP.NET con cui è associato lo script dell'applicazione client.</param>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="scrpt">Blocco di script di avvio.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public void RegisterAsyncStartupScript(Control ctl, System.Type cs, string key, string scrpt, bool addTags)
        {
            // The startup script is tied to ctl; without a ScriptManager nothing is registered.
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1 && HasScriptManager) {
                ScriptManager.RegisterStartupScript(ctl, cs, key, scrpt, addTags);
            }
        }

        /// <summary>
        /// Dichiara una variabile di array lato client come inclusa nella pagina specificata. 
        /// Impiega l'API asincrona se disponibile, altrimenti la classica.
        /// </summary>
        /// <param name="arrayValue">Elemento aggiunto all'array.</param>
        /// <param name="arrayName">Nome della variabile di array.</param>
        public void RegisterADNArrayDeclaration(string arrayName, string arrayValue)
        {
            // Uses the ScriptManager API when present, otherwise the classic page API.
            if (HasScriptManager) {
                ScriptManager.RegisterArrayDeclaration(this, arrayName, arrayValue);
            } else {
                ClientScript.RegisterArrayDeclaration(arrayName, arrayValue);
            }
        }

        /// <summary>
        /// Dichiara una variabile di array lato client come inclusa nel controllo specificato. 
        /// Impiega l'API asincrona se disponibile, altrimenti la classica.
        /// </summary>
        /// <param name="arrayValue">Elemento aggiunto all'array.</param>
        /// <param name="arrayName">Nome della variabile di array.</param>
        /// <param name="ctl">Controllo ASP.NET al quale sono associati la dichiarazione dell'array e lo script client.</param>
        public void RegisterADNArrayDeclaration(Control ctl, string arrayName, string arrayValue)
        {
            // On the ClientScript path, ctl plays no part.
            if (HasScriptManager) {
                ScriptManager.RegisterArrayDeclaration(ctl, arrayName, arrayValue);
            } else {
                ClientScript.RegisterArrayDeclaration(arrayName, arrayValue);
            }
        }

        /// <summary>
        /// Inserisce blocchi di script client nella parte superiore di un <form> (nell'ordine in cui sono stati inviati) nella pagina.
        /// Impiega l'API asincrona se disponibile, altrimenti la classica.
        /// </summary>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave identificativa univoca per lo script client.</param>
        /// <param name="src">Blocco dello script client registrato.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public bool RegisterADNClientScriptBlock(System.Type cs, string key, string src, bool addTags)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RegisterADNClientScriptBlock BEG key: {0}, src: {1}, addTags: {2}", 
                                                                 key, src, addTags), 
                                                   PageTraceSwitch.Sw.Info);
            }
            // The result is true whenever the browser reports script support, whether or not a new
            // registration happened, and false only when scripts are not supported.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                // ScriptManager skips a duplicate type and key by itself; the ClientScript branch
                // checks explicitly.
                if (HasScriptManager) {
                    ScriptManager.RegisterClientScriptBlock(this, cs, key, src, addTags);
                } else if (!IsPageClientScriptBlockRegistered(cs, key)) {
                    ClientScript.RegisterClientScriptBlock(cs, key, src, addTags);
                }
            }
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RegisterADNClientScriptBlock END Ok: {0}", res),
                                                   PageTraceSwitch.Sw.Info);
            }
            return res;
        }

        /// <summary>
        /// Registra un riferimento a uno script esterno come parte dello script client nella parte superiore di un <form>
        /// (nell'ordine in cui sono stati inviati) nella pagina.
        /// </summary>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="fileUrl">URL dello script del documento client.</param>
        public bool RegisterADNClientScriptInclude(string key, string fileUrl)
        {
            // Uses the runtime type of the page as the registration type, so the same key used
            // from two page classes registers separately.
            return RegisterADNClientScriptInclude(this.GetType(), key, fileUrl);
        }
        
        /// <summary>
        /// Registra un riferimento a uno script esterno come parte dello script client nella parte superiore di un <form>
        /// (nell'ordine in cui sono stati inviati) nella pagina.
        /// </summary>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="fileUrl">URL dello script del documento client.</param>
        public bool RegisterADNClientScriptInclude(System.Type cs, string key, string fileUrl)
        {
            // Returns true on script-capable browsers even if the include was already present.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                if (HasScriptManager) {
                    ScriptManager.RegisterClientScriptInclude(this, cs, key, fileUrl);
                } else if (!IsPageClientScriptIncludeRegistered(cs, key)) {
                    ClientScript.RegisterClientScriptInclude(cs, key, fileUrl);
                }
            }
            return res;
        }

        /// <summary>
        /// Registra blocchi di avvio dello script client nella parte inferiore di <Form> (nell'ordine in 
        /// cui sono stati inviati) nella pagina.
        /// Impiega l'API asincrona se disponibile, altrimenti la classica.
        /// </summary>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="scrpt">Blocco di script di avvio.</param>
        /// <param name="addTags">true se il tag di script HTML viene fornito; in caso contrario, false.</param>
        public bool RegisterADNStartupScript(System.Type cs, string key, string scrpt, bool addTags)
        {
            // Same dual path and return rule as RegisterADNClientScriptBlock, for startup scripts.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                if (HasScriptManager) {
                    ScriptManager.RegisterStartupScript(this, cs, key, scrpt, addTags);
                } else if (!IsPageStartupScriptRegistered(cs, key)) {
                    ClientScript.RegisterStartupScript(cs, key, scrpt, addTags);
                }
            }
            return res;
        }
        
        /// <summary>
        /// Inserisce un blocco di script client nell'elemento HTML <head> della pagina.
        /// Impiega l'API asincrona se disponibile, altrimenti la classica.
        /// </summary>
        /// <param name="ctl">Controllo ASP.NET al quale è associato lo script client restituito.</param>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="src">Blocco dello script client.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public bool RegisterADNClientScriptBlock(System.Web.UI.Control ctl, System.Type cs, string key, string src, bool addTags)
        {
            // Unlike the page overload, the ClientScript branch has no explicit duplicate check.
            // It relies on ClientScript ignoring a type and key it already holds.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                if (HasScriptManager) {
                    ScriptManager.RegisterClientScriptBlock(ctl, cs, key, src, addTags);
                } else {
                    ClientScript.RegisterClientScriptBlock(cs, key, src, addTags);
                }
            }
            return res;
        }

        /// <summary>Registra un riferimento a uno script esterno come parte dello script client nella parte superiore della pagina.
        /// Dual API: cerca di utilizzare l'API asincrona se disponibile e se non utilizza quella classica.
        /// </summary>
        /// <param name="ctl">Controllo ASP.NET al quale sono associati lo script client e il riferimento allo script client esterno da importare.</param>
        /// <param name="cs">Type che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="filePath">URL dello script del documento client.</param>
        public bool RegisterADNClientScriptInclude(System.Web.UI.Control ctl, System.Type cs, string key, string filePath)
        {
            // Same dual path. Under ClientScript, ctl is not used and duplicates are ignored by
            // ClientScript itself.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                if (HasScriptManager) {
                    ScriptManager.RegisterClientScriptInclude(ctl, cs, key, filePath);
                } else {
                    ClientScript.RegisterClientScriptInclude(cs, key, filePath);
                }
            }
            return res;
        }

        /// <summary>
        /// Inserisce un blocco di script all'avvio client nella parte inferiore <Form> della pagina.
        /// </summary>
        /// <param name="ctl">Controllo ASP.NET con cui è associato lo script dell'applicazione client.</param>
        /// <param name="cs">Tipo che rappresenta il Control.Type che registra lo script client.</param>
        /// <param name="key">Stringa che rappresenta la chiave univoca per lo script client.</param>
        /// <param name="scrpt">Blocco di script di avvio.</param>
        /// <param name="addTags">true se viene fornito il tag di script client HTML; in caso contrario, false.</param>
        public bool RegisterADNStartupScript(Control ctl, System.Type cs, string key, string scrpt, bool addTags)
        {
            // Dual path for startup scripts tied to ctl, with the same return rule.
            bool res = false;
            Version ver = Request.Browser.EcmaScriptVersion;
            if (ver.Major >= 1) {
                res = true;
                if (HasScriptManager) {
                    ScriptManager.RegisterStartupScript(ctl, cs, key, scrpt, addTags);
                } else if (!IsPageStartupScriptRegistered(cs, key)) {
                    ClientScript.RegisterStartupScript(cs, key, scrpt, addTags);
                }
            }
            return res;
        }
        
        /// <summary>
        /// Loads the user control at controlPath, gives it an ID, calls its Page_PreInit and
        /// records it in LoadedModules. The control is not added to any control tree here; the
        /// caller has to place it.
        /// </summary>
        public virtual PortalModuleControl LoadPortalModule(string controlPath, int wPortalID, 
                                                            ModuleConfiguration wModuleConfiguration, 
                                                            bool readOnly)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage LoadPortalModule controlPath: {0},wPortalID : {1}, readOnly: {2}.",
                                                                 controlPath,
                                                                 wPortalID,
                                                                 readOnly), 
                                                   ModuleTraceSwitch.Sw.Info);
            }

            bool hasMConfig = (wModuleConfiguration != null);
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage LoadPortalModule ModuleConfiguration != null: {0}.",
                                                                 hasMConfig), 
                                                   ModuleTraceSwitch.Sw.Info);
            }
            PortalModuleControl module = null;
            try {
                // A control that is not a PortalModuleControl makes the cast throw. As with a load
                // failure, the exception is traced and rethrown.
                module = ((PortalModuleControl) LoadControl(controlPath));
            } catch (Exception ex) {
                if (ModuleTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[E]ADNPage LoadPortalModule controlPath : {0}, ex : {1}", 
                                                                     controlPath, ex), 
                                                       ModuleTraceSwitch.Sw.Info);
                }
                throw;
            }
            module.PortalID = wPortalID;
            int idxNm = 0;
            // module naming
            string namePrfx = "Mdl";
            // With a configuration, the ID uses the module ID and up to five title characters,
            // with spaces turned into underscores. For example, title 'News Archive' with ID 42
            // gives prefix 'News_' and the ID 'M_News__42'. Without a configuration the ID is
            // 'M_Mdl_0'.
            if (hasMConfig)
            {
                module.ModuleBaseConfiguration = wModuleConfiguration;
                idxNm = wModuleConfiguration.ModuleID;
                namePrfx = wModuleConfiguration.ModuleTitle.Substring(0, Math.Min(wModuleConfiguration.ModuleTitle.Length, 5)).Replace(' ', '_');
            }
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage LoadPortalModule before change ID: [{0}].", 
                                                                 module.ID),
                                                   ModuleTraceSwitch.Sw.Info);
            }
            string newID = string.Format("M_{0}_{1}", namePrfx, idxNm);
            // Setting the ID here fixes the control's naming before it joins any control tree.
            module.ID = newID;
            module.ReadOnly = readOnly;
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage LoadPortalModule after change ID: [{0}], idxNm: {1}.",
                                                                 module.ID, idxNm), 
                                                   ModuleTraceSwitch.Sw.Info);
            }
            
            try
            {
                // Page_PreInit receives this page as sender. The module enters LoadedModules only
                // if that call succeeds. A second module under the same key, such as two modules
                // without configuration under key 0, makes Add throw, which is traced and
                // rethrown.
                module.Page_PreInit(this, new EventArgs());
                LoadedModules.Add(idxNm, module);
            }
            catch (Exception ex)
            {
                if (ModuleTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[E]ADNPage LoadPortalModule controlPath : {0}, ex : {1}",
                                                                     controlPath, 
                                                                     ex), 
                                                       ModuleTraceSwitch.Sw.Info);
                }
                throw;
            }
           
            return module;
        }

        public Stack<string> ReturnUrlStk
        {
            get {
                // Obtaining the stack creates the session list and this page's entry when they are
                // missing.
                Stack<string> urlStk = this.GetReturnStk(this.PageID);
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage ReturnUrlStk GET PageID: '{0}', Count: {1}.", 
                                                                     PageID, urlStk.Count),
                                                       PageTraceSwitch.Sw.Info);
                }

                return urlStk;
            }
        }

        public Stack<string> GetReturnStk(int PgId)
        {
            // The session holds one SortedList that maps each page ID to a Stack of URLs.
            object htmlStk = Session[SessionReturnUrl];
            if (htmlStk == null) {
                // The second read inside the lock keeps a list created by another thread between
                // the two reads from being replaced by a new one.
                lock (this.Session.SyncRoot) {
                    htmlStk = Session[SessionReturnUrl];
                    if (htmlStk == null) {
                        htmlStk = new SortedList<int, Stack<string>>();
                        Session[SessionReturnUrl] = htmlStk;
                    }
                }
            }
            SortedList<int, Stack<string>> htmlList = (SortedList<int, Stack<string>>)htmlStk;
            // A missing page entry is added under LockPage with an empty stack.
            if (!htmlList.ContainsKey(PgId)) {
                lock (LockPage) {
                    htmlList.Add(PgId, new Stack<string>());
                }
            }
            // Returns the live stack stored in session, so pushes and pops by callers change the
            // stored history directly.
            return htmlList[PgId];
        }

        public void ForceReturnUrl4Page(int PgId, string RetUrl)
        {
            // Unlike the ReturnUrl setter, this push neither trims the stack nor compares with the
            // top, so the same URL can be stored twice in a row.
            Stack<string> retStk = GetReturnStk(PgId);
            retStk.Push(RetUrl);
        }

        public virtual string ReturnUrl
        {
            get
            {
                // Order of preference: the referrer saved in ViewState, then the popped top of
                // this page's stack, then the portal default URL from HttpUrlBuilder.BuildUrl().
                string curUrlReferrer = UrlReferrer;
                string newReturnUrl = string.Empty;

                Stack<string> urlStk = ReturnUrlStk;

                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage ReturnUrl GET UrlReferrer: '{0}', ReturnUrlStk.Count: {1}.", 
                                                                     curUrlReferrer, urlStk.Count),
                                                       PageTraceSwitch.Sw.Info);
                }

                // Each read pops one entry when the stack is not empty, even when the referrer is
                // the value returned, so every read consumes a stored URL.
                if (urlStk.Count > 0) {
                    newReturnUrl = urlStk.Pop();
                }
                
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage ReturnUrl GET Stack.Url: '{0}', Count: {1}.",
                                                                     newReturnUrl, urlStk.Count), 
                                                       PageTraceSwitch.Sw.Info);
                }

                // A non-empty ViewState referrer wins over the popped entry.
                if (curUrlReferrer != string.Empty) {
                    return curUrlReferrer;
                } else {
                    if (newReturnUrl == string.Empty) {
                        return HttpUrlBuilder.BuildUrl();
                    } else {
                        return newReturnUrl;
                    }
                }
            }
            set 
            {

                Stack<string> urlStk = ReturnUrlStk;

                int count = urlStk.Count;
                // Trims a long history: with 11 or more entries the stack is rebuilt from its five
                // most recent URLs. ToArray lists the top first, so pushing indices 4 down to 0
                // puts the newest back on top. For example, 11 entries become 5, and pushing value
                // then gives 6.
                if (count > 10) {
                    string[] urlArray = urlStk.ToArray();
                    urlStk.Clear();
                    for (int i = 4; i >= 0; i--) {
                        urlStk.Push(urlArray[i]);
                    }
                }

                // Pushes value unless it equals the current top, so saving the same URL twice in a
                // row stores it once.
                if (urlStk.Count == 0 || urlStk.Peek() != value) {
                    urlStk.Push(value);
                }

                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage ReturnUrl SET: '{0}', Count: {1}.", 
                                                                     value, urlStk.Count), 
                                                       PageTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// Records where the user came from, for later use by ReturnUrl and
        /// RedirectBackToReferringPage. OnLoad calls it only on a non-postback request of a page
        /// with a form.
        /// </summary>
        public virtual void SaveUrlReferrer()
        {
            // No Referer header: nothing is stored.
            if (Request.UrlReferrer == null) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage SaveUrlReferrer UrlReferrer Null for type: {0}, PageId: {1}.",
                                                                     this, PageID), 
                                                       PageTraceSwitch.Sw.Info);
                }
                return;
            }
            // Only referrers on the same host are kept; the host comparison ignores case.
            if (!string.Equals(Request.UrlReferrer.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage SaveUrlReferrer UrlReferrer not stored, different host: '{0}', PageId: {1}.",
                                                                     Request.UrlReferrer.Host, PageID), 
                                                       PageTraceSwitch.Sw.Info);
                }
                return;
            }
            string curUrlReferrer = Request.UrlReferrer.ToString();
            // modulePath drops leading '~' and '/' characters, for example '~/Mods' becomes
            // 'Mods', so it can match inside an absolute referrer URL.
            string modulePath = Config.ModulesPath.TrimStart(new char[] {'~','/'});
                        
            // Referrers pointing into the modules folder, or to the module settings, layout,
            // property, custom property, logon or profile-edit pages, are not stored, so ReturnUrl
            // does not lead back to them. The modules-folder test is case-sensitive, the others
            // ignore case, and the profile test is skipped when that setting is empty.
            if (curUrlReferrer == string.Empty ||
                curUrlReferrer.IndexOf(modulePath) != -1 ||
                curUrlReferrer.IndexOf(Config.ModuleSettingsPage, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                curUrlReferrer.IndexOf(Config.PageLayoutPage, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                curUrlReferrer.IndexOf(Config.ModulePropertyPage, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                curUrlReferrer.IndexOf(Config.PortalLogonDirectory + "/", StringComparison.InvariantCultureIgnoreCase) != -1 ||
                curUrlReferrer.IndexOf(Config.ModuleCustomPropertyPage,StringComparison.InvariantCultureIgnoreCase) != -1 ||
                (portalSettings.DefaultEditProfilePageUrl.Length != 0 && curUrlReferrer.IndexOf(portalSettings.DefaultEditProfilePageUrl,StringComparison.InvariantCultureIgnoreCase) != -1)
                ) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage SaveUrlReferrer UrlReferrer not stored, contains propertyPage: '{0}', PageId: {1}.", 
                                                                     curUrlReferrer, PageID), 
                                                       PageTraceSwitch.Sw.Info);
                }
                return;
            }
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage SaveUrlReferrer UrlReferrer: '{0}'.", 
                                                                 curUrlReferrer), 
                                                   PageTraceSwitch.Sw.Info);
            }

            // Stored in two places: in ViewState for this page's postbacks, and on the session
            // stack for this page ID.
            UrlReferrer = curUrlReferrer;
            ReturnUrl = curUrlReferrer;
        }

        protected override void OnPreInit(System.EventArgs e)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage OnPreInit BEG FastLoadPage: {0}.", 
                                                                 FastLoadPage),
                                                   PageTraceSwitch.Sw.Info);
            }

            // Publishes the page in Context.Items under 'ADNPage', so code without a page
            // reference can reach it during this request.
            Context.Items["ADNPage"] = this;

            // Reads base.Theme rather than the overridden Theme getter, so the getter's own
            // fallback is not triggered here.
            string cThm = base.Theme;
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage OnPreInit tm: '{0}'.", 
                                                                 cThm),
                                                   PageTraceSwitch.Sw.Info);
            }
            // A theme is chosen only for pages that are not fast-load and have no declared theme.
            if (!FastLoadPage && string.IsNullOrEmpty(cThm)) {
                string defTheme = string.Empty;
                int curPageID = this.PageID;
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage OnPreInit PageID: {0}, ActivePageSettings null: {1}", 
                                                                     curPageID, portalSettings.ActivePageSettings == null),
                                                       PageTraceSwitch.Sw.Info);
                }
                // The active page, or a page whose settings were never loaded into _Settings (that
                // field is filled only by the Settings getter or setter), uses the portal's
                // current page theme. Otherwise the page's PAGE_CUSTOMTHEME setting, trimmed, is
                // used, with the portal's CurrentTheme as the fallback.
                if ((curPageID == portalSettings.ActivePageSettings.PageID) || (_Settings == null)) {
                    defTheme = portalSettings.GetCurrentPageTheme();                    
                } else {
                    if (Settings.ContainsKeyNotEmpty("PAGE_CUSTOMTHEME")) {
                        try {
                            defTheme = Settings["PAGE_CUSTOMTHEME"].Value.Trim();
                            if (PageTraceSwitch.Sw.TraceVerbose) {
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                                 "[V]ADNPage OnPreInit local Theme: {0}", 
                                                                                 defTheme), 
                                                                   PageTraceSwitch.Sw.Info);
                            }
                        } catch (Exception ex) {
                            if (PageTraceSwitch.Sw.TraceError) {
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                                 "[E]ADNPage OnPreInit ex: {0}",
                                                                                 ex),
                                                                   PageTraceSwitch.Sw.Info);
                            }
                            throw;
                        }
                    } else {
                        defTheme = portalSettings.CurrentTheme;
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                             "[V]ADNPage OnPreInit no customTheme using portal CurrentTheme: {0}", 
                                                                             defTheme),
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                }
                // An empty choice leaves base.Theme unset.
                if (!string.IsNullOrEmpty(defTheme)) {
                    base.Theme = defTheme;
                }
                // This trace goes through the overridden Theme getter, which may consult portal
                // settings when no theme was set.
                if (PageTraceSwitch.Sw.TraceInfo) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[I]ADNPage OnPreInit Installing Theme: [{0}]",
                                                                     this.Theme),
                                                       PageTraceSwitch.Sw.Info);
                }

            }
            // The theme is assigned before base.OnPreInit, within the PreInit stage where the
            // framework still accepts Theme assignments.
            base.OnPreInit(e);
            if (PageTraceSwitch.Sw.TraceInfo) {
                System.Diagnostics.Trace.WriteLine("[I]ADNPage OnPreInit END.", PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Only wraps the framework's culture setup with traces of Culture and UICulture before and
        /// after.
        /// </summary>
        protected override void InitializeCulture()
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage InitializeCulture BEG Culture: {0}, UICulture: {1}.", 
                                                                 Culture, UICulture),
                                                   PageTraceSwitch.Sw.Info);
            }
            base.InitializeCulture();
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage InitializeCulture END Culture: {0}, UICulture: {1}.",
                                                                 Culture, UICulture), 
                                                   PageTraceSwitch.Sw.Info);
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]ADNPage OnInit BEG.", PageTraceSwitch.Sw.Info);
            }
            // LoadSettings, a hook for derived pages, and the module cookie run before base.OnInit
            // raises the page's Init event.
            if (!FastLoadPage) {
                
                LoadSettings();
                ModuleGuidInCookie();
            }

            base.OnInit(e);

            // ADNGlobal.js is included only when the file exists on disk under the portal scripts
            // path, and this check runs on every init.
            if (!FastLoadPage) {
                string pPath = Path.ToAbsolute(Config.PortalScriptsPath + "/ADNGlobal.js");
                string mPath = MapPath(pPath);

                if (System.IO.File.Exists(mPath)) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage OnInit pPath: {0}, Registering: {1}",
                                                                         mPath, pPath), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                    RegisterADNClientScriptInclude(this.GetType(), "ADNGlobal", pPath);
                }
            }

            // The license check creates the shared core object. Its outcome is only traced and
            // does not stop the request.
            bool chkIsValid = DoCheckLicense();
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage OnInit END License: {0}, Demo: {1}", 
                                                                 chkIsValid, IsDemo), 
                                                   PageTraceSwitch.Sw.Info);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Writes a fixed marker into application state under the Telerik key on every load.
            Application[TelerikKey] = "ZenreNo v1";

            // Without a form, the action rewrite, the referrer saving and the deferred confirm
            // below are all skipped.
            bool hasForm = (Form != null);
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage OnLoad BEG IsPostBack: {0}, IsInAsyncPostBack: {1}, Form null: {2}, Form.Action: '{3}'.",
                                                                 IsPostBack, IsInAsyncPostBack, !hasForm, 
                                                                 hasForm ? Form.Action : string.Empty),
                                                   PageTraceSwitch.Sw.Info);
            }
            if (!FastLoadPage) {
                // A URL placed in Context.Items under HTTP_XW_ORIGINAL_URL becomes the form
                // action, so postbacks are sent to that URL instead of the form's default action.
                object httpRequest=HttpContext.Current.Items["HTTP_XW_ORIGINAL_URL"];
                if (httpRequest != null) {
                    if (hasForm) {
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[V]ADNPage OnLoad HTTP_XW_ORIGINAL_URL: {0}.",
                                                                             httpRequest),
                                                               PageTraceSwitch.Sw.Info);
                        }
                        Form.Action = (string) httpRequest;
                    }
                }
                // The referrer is saved only on the first request; on a postback the browser's
                // referrer would be this page itself.
                if (!IsPostBack) {
                    if (hasForm) {
                        SaveUrlReferrer();
                    }
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage OnLoad shouldRegisterConfirm: {0}.", 
                                                                     shouldRegisterConfirm),
                                                       PageTraceSwitch.Sw.Info);
                }
                // Finishes the confirm registration that RegisterClientConfirm deferred before the
                // form's init, or RegisterClientRadConfirm because a manager was missing.
                if (hasForm) {
                    if (shouldRegisterConfirm) {
                        this.RegisterClientConfirm();
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[V]ADNPage OnLoad after registerClientConfirm RadConfirmRegistered: {0}.", 
                                                                             RadConfirmRegistered),
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                }
            }
            // Base OnLoad runs last, so the page's Load handlers see the referrer and confirm
            // registration already in place.
            base.OnLoad(e);

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]ADNPage OnLoad END.", PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Builds the head late, so properties and CSS registrations made during Load and event
        /// handling are included.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            
            bool hasForm = (Form != null);
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage OnPreRender BEG IsPostBack: {0}, IsInAsyncPostBack: {1}, Form.Action: '{2}'.",
                                                                 IsPostBack, IsInAsyncPostBack, 
                                                                 hasForm ? Form.Action : string.Empty),
                                                   PageTraceSwitch.Sw.Info);
            }
            if (!FastLoadPage) {
                this.BuildHtmlHead();

                // CSS links are merged only when the site setting SITESETTINGS_COMBINE_CSS is
                // true. This runs after BuildHtmlHead so that the links it added are included too.
                if (this.portalSettings.CustomSettings["SITESETTINGS_COMBINE_CSS"].ToBool()) {
                    CombineCssLinks();
                }
            }

            base.OnPreRender(e);

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]ADNPage OnPreRender END.", PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Replaces the current theme's separate stylesheet links with a single request to the
        /// adncss.axd handler. The first matching link is rewritten and later matches are removed.
        /// </summary>
        private void CombineCssLinks()
        {
            string cThm = Theme;
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage CombineCssLinks BEG Theme: {0}.", 
                                                                 cThm), 
                                                   PageTraceSwitch.Sw.Info);
            }
            bool fndCss = false;
            // ToList copies the links first, so removing controls inside the loop does not disturb
            // the enumeration.
            foreach (HtmlLink ctl in Page.Header.Controls.OfType<HtmlLink>().ToList()) {
                AttributeCollection atrCol = ctl.Attributes;                
                string htRef = atrCol["href"];
                string htType = atrCol["type"];
                bool isCss = htType.EqualsIgnoreCase("text/css");
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage CombineCssLinks href: {0}, type: {1}, isCss: {2}.", 
                                                                     htRef, htType, 
                                                                     isCss),
                                                       PageTraceSwitch.Sw.Info);
                }
                // Links that are not text/css, or whose href is not app-relative (starting with
                // '~'), are left as they are.
                if (!isCss || !htRef.StartsWith("~")) {
                    continue;
                }

                string path = ResolveUrl(htRef);
                string file = System.IO.Path.GetFileName(htRef);
                string eFile = Server.UrlEncode(htRef);

                // Only links whose resolved path contains App_Themes/<current theme> are merged;
                // the match ignores case.
                if (path.ContainsIgnoreCase(string.Format("App_Themes/{0}", cThm))) {
                    if (!fndCss) {
                        // Example: theme 'Blue' with '~/App_Themes/Blue/a.css' and
                        // '~/App_Themes/Blue/b.css' keeps a single link whose file name becomes
                        // 'adncss.axd?t=Blue'. '&c=1' is added when client CSS caching is on and
                        // '&p=1' when CSS compression is on, and the b.css link is removed.
                        string adnCssPath = string.Format("adncss.axd?t={0}", cThm);

                        if (portalSettings.CustomSettings["SITESETTINGS_CLIENT_CACHE_CSS"].ToBool()) {
                            adnCssPath += "&c=1";
                        }
                        if (portalSettings.CustomSettings["SITESETTINGS_COMPRESS_CSS"].ToBool()) {
                            adnCssPath += "&p=1";
                        }
                        // Replace swaps every occurrence of the file name in the resolved path,
                        // not only the last path segment.
                        atrCol["href"] = path.Replace(file, adnCssPath);
                        fndCss = true;
                    } else {
                        // Later theme stylesheets are dropped from the header; the handler request
                        // written above stands in for them.
                        ctl.Parent.Controls.Remove(ctl);
                    }
                }

            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            bool hasForm = (Form != null);
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage Render BEG IsPostBack: {0}, IsInAsyncPostBack: {1}, Form.Action: '{2}'.", 
                                                                 IsPostBack, IsInAsyncPostBack, 
                                                                 hasForm ? Form.Action : string.Empty), 
                                                   PageTraceSwitch.Sw.Info);
            }
            try {
                // Delegates to the framework; any rendering exception is traced and rethrown
                // unchanged.
                base.Render(writer);
            } catch (Exception ex) {
                if (PageTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[E]ADNPage Render ex :{0}", 
                                                                     ex),
                                                       PageTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]ADNPage Render END.", PageTraceSwitch.Sw.Info);
            }
        }
        
        public ZenreNo.Configuration.PortalSettings portalSettings
        {
            get {
                // Read from HttpContext.Items under 'PortalSettings' and cached once non-null. In
                // design mode, or before that item exists, the result is null, while members such
                // as OnPreInit, PageTitle and Settings expect it to be present.
                if ((_portalSettings == null) && !IsDesignMode) {
                    _portalSettings = (ZenreNo.Configuration.PortalSettings)(HttpContext.Current.Items["PortalSettings"]);
                }
                return _portalSettings;
            }
            set {
                _portalSettings = value;
            }
        }

        public bool IsCssFileRegistered(string key)
        {
            // Keys compare case-insensitively, because both this check and RegisterCssFile
            // lower-case them.
            if (_cssFileList.ContainsKey(key.ToLower())) {
                return true;
            }
            return false;
        }

        public void RegisterCssFile(string key, string file)
        {
            // Hashtable.Add throws ArgumentException on a key that is already present, so callers
            // check IsCssFileRegistered first. BuildHtmlHead uses the file value verbatim as href,
            // and a value starting with '~' can later be merged by CombineCssLinks.
            _cssFileList.Add(key.ToLower(), file);
        }

        public void ClearCssFileList()
        {
            // Clearing after BuildHtmlHead has run does not remove links already added to the
            // header.
            _cssFileList.Clear();
        }
        
        public string PageTitle 
        {
            get 
            {
                // Resolved once and cached in _PageTitle. Lookup order: the page setting named
                // after the content culture, then its parent culture, then PAGETITLE, then the
                // site setting SITESETTINGS_PAGE_TITLE, then the portal title.
                if (string.IsNullOrEmpty(_PageTitle)) {
                    if (IsDesignMode) {
                        return string.Empty;
                    }
                    CultureInfo cCult = portalSettings.PortalContentLanguage;
                    // "en-US" => "EN_US"
                    string cultName = cCult.Name.ToUpper().Replace('-','_');
                    string parentName = string.Empty;
                    // For 'it-IT' the culture keys are 'IT_IT' and then 'IT'. A neutral culture
                    // such as 'it' has no parent step, so only 'IT' is tried.
                    bool isNeutral = cCult.IsNeutralCulture;
                    if (!isNeutral) {
                        cCult = cCult.Parent;
                        parentName = cCult.Name.ToUpper().Replace('-','_');
                    }

                    if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(cultName)) {
                        _PageTitle = portalSettings.ActivePageSettings.Settings[cultName].Value;
                    } else if (!isNeutral && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(parentName)) {
                        _PageTitle = portalSettings.ActivePageSettings.Settings[parentName].Value;
                    } else if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGETITLE")) {
                        _PageTitle = portalSettings.ActivePageSettings.Settings["PAGETITLE"].Value;
                    } else if (portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_TITLE")) {
                        _PageTitle = portalSettings.CustomSettings["SITESETTINGS_PAGE_TITLE"].Value;
                    } else {
                        _PageTitle = portalSettings.PortalTitle;
                    }
                }
                return _PageTitle;
            }
            set
            {
                // An explicit title set before PreRender wins, since BuildHtmlHead reads this
                // property. Assigning an empty string turns the settings lookup back on.
                _PageTitle = value;
            }
        }

        public string PageKeyPhrase 
        {
            get 
            {
                // Uses Control.DesignMode rather than IsDesignMode, and in that case returns the
                // literal 'PAGEKEYPHRASE'.
                if (DesignMode) {
                    return "PAGEKEYPHRASE";
                }
                if (!string.IsNullOrEmpty(_PageKeyPhrase)) {
                    return _PageKeyPhrase;
                }

                // Uses the same culture fallback as PageTitle, with keys prefixed
                // 'PAGEKEYPHRASE_': for 'it-IT', 'PAGEKEYPHRASE_IT_IT' and then
                // 'PAGEKEYPHRASE_IT'.
                CultureInfo cCult = portalSettings.PortalContentLanguage;                
                string cultName = "PAGEKEYPHRASE_" + cCult.Name.ToUpper().Replace('-', '_');
                string parentName = string.Empty;
                bool isNeutral = cCult.IsNeutralCulture;
                if (!isNeutral) {
                    cCult = cCult.Parent;
                    parentName = "PAGEKEYPHRASE_" + cCult.Name.ToUpper().Replace('-', '_');
                }

                if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(cultName)) {
                    _PageKeyPhrase = portalSettings.ActivePageSettings.Settings[cultName].Value;
                } else if (!isNeutral && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(parentName)) {
                    _PageKeyPhrase = portalSettings.ActivePageSettings.Settings[parentName].Value;
                } else if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEKEYPHRASE")) {
                    _PageKeyPhrase = portalSettings.ActivePageSettings.Settings["PAGEKEYPHRASE"].ToString();
                } else if ( portalSettings.CustomSettings.ContainsKey("SITESETTINGS_PAGE_KEY_PHRASE")) {
                    _PageKeyPhrase = portalSettings.CustomSettings["SITESETTINGS_PAGE_KEY_PHRASE"].ToString();
                }
                // With no match the field stays empty and the lookup runs again on the next read.
                return _PageKeyPhrase;
            }
        }

        public string PageMetaKeyWords
        {
            get {
                // Same fallback chain with 'PAGEMETAKEYWORDS_' keys, then PAGEMETAKEYWORDS, then
                // SITESETTINGS_PAGE_META_KEYWORDS. An empty result means BuildHtmlHead emits no
                // keywords meta tag.
                if (string.IsNullOrEmpty(_PageMetaKeyWords)) {
                    if (IsDesignMode) {
                        return string.Empty;
                    }
                    CultureInfo cCult = portalSettings.PortalContentLanguage;                    
                    string cultName = "PAGEMETAKEYWORDS_" + cCult.Name.ToUpper().Replace('-', '_');
                    string parentName = string.Empty;
                    bool isNeutral = cCult.IsNeutralCulture;
                    if (!isNeutral) {
                        cCult = cCult.Parent;
                        parentName = "PAGEMETAKEYWORDS_" + cCult.Name.ToUpper().Replace('-', '_');
                    }

                    if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(cultName)) {
                        _PageMetaKeyWords = portalSettings.ActivePageSettings.Settings[cultName].Value;
                    } else if (!isNeutral && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(parentName)) {
                        _PageMetaKeyWords = portalSettings.ActivePageSettings.Settings[parentName].Value;
                    } else if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEMETAKEYWORDS")) {
                        _PageMetaKeyWords = portalSettings.ActivePageSettings.Settings["PAGEMETAKEYWORDS"].Value;
                    } else if (portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_KEYWORDS")) {
                        _PageMetaKeyWords = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_KEYWORDS"].Value;
                    } else {
                        _PageMetaKeyWords = string.Empty;
                    }
                }
                return _PageMetaKeyWords;
            }
        }

        public string PageMetaDescription
        {
            get {
                // Same chain with 'PAGEMETADESCRIPTION_' keys, PAGEMETADESCRIPTION and
                // SITESETTINGS_PAGE_META_DESCRIPTION. It feeds the description meta tag.
                if (string.IsNullOrEmpty(_PageMetaDescription)) {
                    if (IsDesignMode) {
                        return string.Empty;
                    }
                    CultureInfo cCult = portalSettings.PortalContentLanguage;
                    string cultName = "PAGEMETADESCRIPTION_" + cCult.Name.ToUpper().Replace('-', '_');
                    string parentName = string.Empty;
                    bool isNeutral = cCult.IsNeutralCulture;
                    if (!isNeutral) {
                        cCult = cCult.Parent;
                        parentName = "PAGEMETADESCRIPTION_" + cCult.Name.ToUpper().Replace('-', '_');
                    }

                    if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(cultName)) {
                        _PageMetaDescription = portalSettings.ActivePageSettings.Settings[cultName].Value;
                    } else if (!isNeutral && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty(parentName)) {
                        _PageMetaDescription = portalSettings.ActivePageSettings.Settings[parentName].Value;
                    } else if (portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEMETADESCRIPTION")) {
                        _PageMetaDescription = portalSettings.ActivePageSettings.Settings["PAGEMETADESCRIPTION"].Value;
                    } else if (portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_DESCRIPTION")) {
                        _PageMetaDescription = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_DESCRIPTION"].Value;
                    } else {
                        _PageMetaDescription = string.Empty;
                    }
                }
                return _PageMetaDescription;
            }
        }

        public string IE8BrowserMode
        {
            get {
                // The page setting PAGEIE8BROWSERMODE comes first, then the site setting.
                // BuildHtmlHead writes the value after 'IE=' in an X-UA-Compatible tag, so 'Edge'
                // gives 'IE=Edge'.
                if (string.IsNullOrEmpty(_IE8BrowserMode)) {
                    if (!IsDesignMode && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEIE8BROWSERMODE")) {
                        _IE8BrowserMode = portalSettings.ActivePageSettings.Settings["PAGEIE8BROWSERMODE"].Value;
                    } else if (!IsDesignMode && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_IE8BROWSERMODE")) {
                        _IE8BrowserMode = portalSettings.CustomSettings["SITESETTINGS_PAGE_IE8BROWSERMODE"].Value;
                    } else {
                        _IE8BrowserMode = string.Empty;
                    }
                }
                return _IE8BrowserMode;
            }
        }

        public string PageMetaRobots
        {
            get {
                // The page setting comes first, then the site setting. The value becomes the
                // content of the robots meta tag.
                if (string.IsNullOrEmpty(_PageMetaRobots)) {
                    if (!IsDesignMode && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEMETAROBOTS")) {
                        _PageMetaRobots = portalSettings.ActivePageSettings.Settings["PAGEMETAROBOTS"].Value;
                    } else if (!IsDesignMode && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_ROBOTS")) {
                        _PageMetaRobots = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_ROBOTS"].Value;
                    } else {
                        _PageMetaRobots = string.Empty;
                    }
                }
                return _PageMetaRobots;
            }
        }

        public string PageMetaExpires
        {
            get {
                // Page, then site, setting for the expires meta tag.
                if (string.IsNullOrEmpty(_PageMetaExpires)) {
                    if (!IsDesignMode && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEMETAEXPIRES")) {
                        _PageMetaExpires = portalSettings.ActivePageSettings.Settings["PAGEMETAEXPIRES"].Value;
                    } else if (!IsDesignMode && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_EXPIRES")) {
                        _PageMetaExpires = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_EXPIRES"].Value;
                    } else {
                        _PageMetaExpires = string.Empty;
                    }
                }
                return _PageMetaExpires;
            }
        }

        public string PageMetaRefresh
        {
            get {
                // Page, then site, setting. The value becomes the content of an http-equiv refresh
                // tag.
                if (string.IsNullOrEmpty(_PageMetaRefresh)) {
                    if (!IsDesignMode && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEMETAREFRESH")) {
                        _PageMetaRefresh = portalSettings.ActivePageSettings.Settings["PAGEMETAREFRESH"].Value;
                    } else if (!IsDesignMode && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_REFRESH")) {
                        _PageMetaRefresh = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_REFRESH"].Value;
                    } else {
                        _PageMetaRefresh = string.Empty;
                    }
                }
                return _PageMetaRefresh;
            }
        }

        public string PageEncoding
        {
            get {
                // Page, then site, setting. It goes into an http-equiv Content-Type tag, so it
                // must be a full content-type value such as 'text/html; charset=utf-8'.
                if (string.IsNullOrEmpty(_PageEncoding)) {
                    if (!IsDesignMode && portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEENCODING")) {
                        _PageEncoding= portalSettings.ActivePageSettings.Settings["PAGEENCODING"].Value;
                    } else if (!IsDesignMode && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PAGE_META_ENCODING")) {
                        _PageEncoding = portalSettings.CustomSettings["SITESETTINGS_PAGE_META_ENCODING"].Value;
                    } else {
                        _PageEncoding = string.Empty;
                    }
                }
                return _PageEncoding;
            }
        }        

        protected virtual string UrlReferrer
        {
            get 
            {                
                // Kept in ViewState, so it survives postbacks of this page but not a new GET
                // request.
                string curUrl = string.Empty;
                if (this.ViewState["UrlReferrer"] != null) {
                    curUrl = (string) this.ViewState["UrlReferrer"];
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage UrlReferrer GET from ViewState url: {0}", 
                                                                         curUrl),
                                                           PageTraceSwitch.Sw.Info);
                    }
                } else {
                    // Without a stored value, the result is the URL built for this page's ID when
                    // DefaultUrlReferrerToPageID is set, and empty otherwise.
                    if (DefaultUrlReferrerToPageID) {
                        curUrl = HttpUrlBuilder.BuildUrl(this.PageID);
                    }
                    
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage UrlReferrer GET DefaultUrlReferrerToPageID: {0}, url: '{1}'", 
                                                                         DefaultUrlReferrerToPageID, curUrl),
                                                           PageTraceSwitch.Sw.Info);
                    }
                }
                return curUrl;
            }
            set
            {
                this.ViewState["UrlReferrer"] = value;
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage UrlReferrer SET: '{0}'", 
                                                                     value), 
                                                       PageTraceSwitch.Sw.Info);
                }
            }        
        }

        public virtual int PageID
        {
            get {
                // Resolved lazily, first from Portal.PageID, where any exception is traced and
                // swallowed, then from the active page settings. A result of 0 is not cached, so
                // resolution is retried on each read; in design mode the value stays 0.
                if ((_pageID == 0) && !IsDesignMode) {
                    try {
                        _pageID = Portal.PageID;
                    } catch (Exception ex) {
                        if (PageTraceSwitch.Sw.TraceError) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[E]ADNPage PageID GET ex: {0}", 
                                                                             ex),
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                    if ((_pageID == 0) && (portalSettings != null) && (portalSettings.ActivePageSettings != null)) {
                        _pageID = portalSettings.ActivePageSettings.PageID;
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                             "[V]ADNPage PageID GET not found in query set from ActivePageSettings.PageID: {0}", 
                                                                             _pageID),
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                }
                return _pageID;
            }
        }

        public void ResetSettings(bool resetCache)
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage ResetSettings BEG PageID: '{0}'", 
                                                                 this.PageID),
                                                       PageTraceSwitch.Sw.Info);
            }

            // Drops the cached page settings, so the next Settings read loads them again.
            this.Settings = null;

            // The active page's settings object is reset only when it belongs to this page.
            if (portalSettings != null && portalSettings.ActivePageSettings != null && portalSettings.ActivePageSettings.PageID == this.PageID) {
                portalSettings.ActivePageSettings.Reset(resetCache);
            }

            // With resetCache, the cached tab settings entry for this page ID is removed as well.
            if (resetCache && ZenreNo.Settings.Cache.CurrentCache.Exists(ZenreNo.Settings.Cache.Key.TabSettings(this.PageID))) {
                ZenreNo.Settings.Cache.CurrentCache.Remove(ZenreNo.Settings.Cache.Key.TabSettings(this.PageID));
            }

            // HttpUrlBuilder is also cleared for this page ID on every reset.
            HttpUrlBuilder.Clear(this.PageID);
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage ResetSettings END PageID: '{0}'", 
                                                                 this.PageID),
                                                   PageTraceSwitch.Sw.Info);
            }
        }

        public SettingsDictionary Settings
        {
            get  {
                if (_Settings == null) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                         "[V]ADNPage Settings GET is null, getting from PortalSettings for PageID: '{0}'",
                                                                         this.PageID),
                                                       PageTraceSwitch.Sw.Info);
                    }

                    // For a positive PageID that differs from the active page, custom settings are
                    // fetched for that ID.
                    if (this.PageID > 0) {
                        if (this.PageID != this.portalSettings.ActivePageSettings.PageID) {
                            if (PageTraceSwitch.Sw.TraceVerbose) {
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                                 "[V]ADNPage Settings GET PageID: '{0}' != portalSettings.ActivePageSettings.PageID: '{1}'",
                                                                                 this.PageID, 
                                                                                 this.portalSettings.ActivePageSettings.PageID),
                                                               PageTraceSwitch.Sw.Info);
                            }
                            _Settings = portalSettings.ActivePageSettings.GetPageCustomSettings(this.PageID);
                        } else {
                            // For the active page, its own dictionary is shared rather than copied
                            // here, so changes made through Settings show up in portalSettings
                            // too.
                            _Settings = portalSettings.ActivePageSettings.Settings;
                        }
                    } else {
                        // PageID 0 yields a new empty dictionary, which is cached until
                        // ResetSettings or a new assignment.
                        _Settings = new SettingsDictionary();
                        if (PageTraceSwitch.Sw.TraceVerbose) {
                            System.Diagnostics.Trace.WriteLine("[V]ADNPage Settings GET PageID == 0 creating empty dictionary.",
                                                               PageTraceSwitch.Sw.Info);
                        }
                    }
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage Settings GET PageID: {0}, pageSettings.Count: '{1}'", 
                                                                     this.PageID, _Settings.Count),
                                                       PageTraceSwitch.Sw.Info);
                }
                return _Settings;
            }
            set  {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage Settings SET PageID: {0}, value is null: {1}", 
                                                                     this.PageID, value == null), 
                                                       PageTraceSwitch.Sw.Info);
                    if (value != null) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage Settings SET PageID: {0}, pageSettings.Count: '{1}'.", 
                                                                         this.PageID, value.Count),
                                                           PageTraceSwitch.Sw.Info);
                    }
                }
                // Assigning null makes the next read load the settings again; ResetSettings relies
                // on this.
                _Settings = value;
            }
        }

        /// <summary>
        /// Recupera tutti i parametri necessari a definire la configurazione dei 
        /// settaggi personalizzati (Custom Settings).
        /// </summary>
        /// <remarks>
        /// Da sovrascrivere per implementare la personalizzazione.
        /// </remarks>
        protected virtual void LoadSettings()
        {
        }

        public void RedirectBackToReferringPage()
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage RedirectBackToReferringPage UrlReferrer: {0}", 
                                                                 UrlReferrer),
                                                   PageTraceSwitch.Sw.Info);
            }
            try {
                // Reading ReturnUrl pops the stored URL for this page. When the result is empty,
                // the ViewState referrer is used instead.
                string redirectUrl = this.ReturnUrl;
                if (redirectUrl == string.Empty) {
                    redirectUrl = UrlReferrer;
                }
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage RedirectBackToReferringPage redirectUrl: '{0}'", 
                                                                     redirectUrl),
                                                       PageTraceSwitch.Sw.Info);
                }
                // endResponse is true, so a successful Response.Redirect ends the request by
                // throwing ThreadAbortException.
                Redirect(redirectUrl, true);
            } catch (System.Threading.ThreadAbortException) {
                // The abort is rethrown untouched so the request ends normally; any other failure
                // is traced and rethrown.
                throw;
            } catch (Exception ex) {
                if (PageTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[E]ADNPage RedirectBackToReferringPage UrlReferrer: {0}, ex: {1}", 
                                                                     UrlReferrer, ex), 
                                                       PageTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// Restituisce un parametro di tipo PopUp per la pagina utilizzando 
        /// solamente le caratteristiche default o personalizzati da <see cref="_popUpOptions"/>.
        /// </summary>
        /// <returns></returns>
        public virtual string GetPopupCommand()
        {
            // Uses the page's _popUpOptions, which derived pages can change.
            return GetPopupCommand(_popUpOptions);
        }

        public virtual string GetPopupCommand(string popUpOptions)
        {
            string jPath = Path.ToAbsolute(Config.PortalScriptsPath + "/popup.js");
            // popup.js is registered once under the key 'adn_popup'.
            this.RegisterADNClientScriptInclude("adn_popup", jPath);
            // Returns onclick text whose 'return false' stops the element's own navigation. The
            // options are inserted verbatim between single quotes.
            return string.Format("link_popup(this, '{0}');return false;", popUpOptions);
        }

        /// <summary>Inserisce le tag per la testata.
        /// </summary>
        protected virtual void BuildHtmlHead()
        {
            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage BuildHtmlHead BEG Title: {0}.", 
                                                                 this.PageTitle), 
                                                   PageTraceSwitch.Sw.Info);
            }
            // Requires the page to have a server-side head, since Header is used directly. The
            // title comes from PageTitle with its fallback chain.
            Header.Title = this.PageTitle;

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                 "[V]ADNPage BuildHtmlHead Request.Browser.Type: '{0}', Request.Browser.Version: '{1}', IE8BrowserMode: '{2}'.", 
                                                                 Request.Browser.Type, Request.Browser.Version, IE8BrowserMode), 
                                                   PageTraceSwitch.Sw.Info);
            }
            HtmlMeta htmlMeta = null;
            // Any browser type containing 'IE' (upper-cased before the search) is checked for
            // version 8 or later.
            if (Request.Browser.Type.ToUpper().IndexOf("IE") > -1) {
                
                double browserVersion = 0;
                try {
                    // A version such as '8.0' parses with the invariant culture to 8.
                    browserVersion = Double.Parse(Request.Browser.Version, CultureInfo.InvariantCulture);
                } catch (Exception ex) {
                    if (PageTraceSwitch.Sw.TraceError || GlobalTraceSwitch.Sw.TraceError) {
                        string msg= string.Format(CultureInfo.InvariantCulture, 
                                                  "[V]ADNPage Request.Browser.Version: '{0}', ex: {1}.", 
                                                  Request.Browser.Version, ex);
                        System.Diagnostics.Trace.WriteLine(msg,PageTraceSwitch.Sw.TraceError ? PageTraceSwitch.Sw.Info : GlobalTraceSwitch.Sw.Info);
                    }
                    // If parsing fails, a version string containing '8' anywhere counts as 8; any
                    // other unparsable version stays 0 and gets no compatibility tag.
                    if (Request.Browser.Version.IndexOf("8") > -1) {
                        browserVersion = 8;
                    }
                }
                // The X-UA-Compatible tag is added only for version 8 or later and only when a
                // browser mode is configured.
                if (browserVersion >= 8 && !string.IsNullOrEmpty(IE8BrowserMode)) {
                    if (PageTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                         "[V]ADNPage BuildHtmlHead IE8 detected IE8BrowserMode: IE={0}", 
                                                                         IE8BrowserMode), 
                                                           PageTraceSwitch.Sw.Info);
                    }
                    htmlMeta = new HtmlMeta();
                    htmlMeta.HttpEquiv = "X-UA-Compatible";
                    htmlMeta.Content = string.Format("IE={0}", IE8BrowserMode);
                    if (Header.Controls.Count > 0) {
                        // il primo deve essere il tag title
                        Header.Controls.AddAt(1, htmlMeta);
                    } else {
                        Header.Controls.Add(htmlMeta);
                    }
                    
                }
            }

            // A generator meta tag is added on every build.
            htmlMeta = new HtmlMeta();
            htmlMeta.Name = "generator";
            htmlMeta.Content = "ZenreNo - http://www.vendor.example";
            Header.Controls.Add(htmlMeta);
            
            // Each optional meta tag from here on is added only when its property yields a
            // non-empty value, in a fixed order: keywords, description, robots, expires, refresh,
            // Content-Type.
            if (!string.IsNullOrEmpty(this.PageMetaKeyWords)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead PageMetaKeyWords: {0}", 
                                                                     this.PageMetaKeyWords),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.Name = "keywords";
                htmlMeta.Content = this.PageMetaKeyWords;
                Header.Controls.Add(htmlMeta);
            }

            if (!string.IsNullOrEmpty(this.PageMetaDescription)) {

                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                     "[V]ADNPage BuildHtmlHead PageMetaDescription: {0}",
                                                                     this.PageMetaDescription),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.Name = "description";
                htmlMeta.Content = this.PageMetaDescription;
                Header.Controls.Add(htmlMeta);
            }

            if (!string.IsNullOrEmpty(this.PageMetaRobots)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead PageMetaRobots: {0}", 
                                                                     this.PageMetaRobots),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.Name = "robots";
                htmlMeta.Content = this.PageMetaRobots;
                Header.Controls.Add(htmlMeta);
            }

            if (!string.IsNullOrEmpty(this.PageMetaExpires)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead PageMetaExpires: {0}", 
                                                                     this.PageMetaExpires),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.Name = "expires";
                htmlMeta.Content = this.PageMetaExpires;
                Header.Controls.Add(htmlMeta);
            }

            if (!string.IsNullOrEmpty(this.PageMetaRefresh)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead PageMetaRefresh: {0}",
                                                                     this.PageMetaRefresh),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.HttpEquiv = "refresh";
                htmlMeta.Content = this.PageMetaRefresh;
                Header.Controls.Add(htmlMeta);
            }

            if (!string.IsNullOrEmpty(this.PageEncoding)) {
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead PageEncoding: {0}",
                                                                     this.PageEncoding),
                                                       PageTraceSwitch.Sw.Info);
                }
                htmlMeta = new HtmlMeta();
                htmlMeta.HttpEquiv = "Content-Type";
                htmlMeta.Content = this.PageEncoding;
                Header.Controls.Add(htmlMeta);
            }

            // Favicon link: portalicon.ico under the application root combined with the portal's
            // path.
            HtmlLink htmlLink = new HtmlLink();
            htmlLink.Href = string.Format("{0}/portalicon.ico", 
                                          Path.WebPathCombine(new string[] { Path.ApplicationRoot, 
                                                                             portalSettings.PortalPath } ));
            htmlLink.Attributes.Add("rel", "SHORTCUT ICON");
            Header.Controls.Add(htmlLink);
            
            // One stylesheet link per registered CSS file. Hashtable enumeration order is not the
            // registration order, so the relative order of these links is not guaranteed.
            foreach (string val in _cssFileList.Values) {
                htmlLink = new HtmlLink();
                htmlLink.Href = string.Format("{0}", val);
                htmlLink.Attributes.Add("rel", "stylesheet");
                htmlLink.Attributes.Add("type", "text/css");
                Header.Controls.Add(htmlLink);
                if (PageTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                     "[V]ADNPage BuildHtmlHead Added css file: {0}",
                                                                     val),
                                                       PageTraceSwitch.Sw.Info);
                }
            }

            if (PageTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]ADNPage BuildHtmlHead END.", PageTraceSwitch.Sw.Info);
            }
        }

        protected virtual System.Collections.ArrayList AllowedModules
        {
            get {
                // The base page returns null; derived pages can override it to supply a list.
                return null;
            }
        }

        protected virtual void ModuleGuidInCookie()
        {
            // Writes a cookie listing the GUIDs of the active page's modules, each upper-cased and
            // followed by '@', so two modules give 'GUID1@GUID2@'. A page without modules writes
            // an empty value.
            Guid mguid = Guid.Empty;
            ModulesDB MdlDB = new ModulesDB();
            StringBuilder strBuild = new StringBuilder();
            if (portalSettings.ActivePageSettings.Modules.Count > 0) {
                foreach (ModuleConfiguration mdl in portalSettings.ActivePageSettings.Modules) {
                    try {
                        // mguid is not reset for each module. When this lookup throws, continue
                        // skips the append, so the previous module's value is not repeated.
                        mguid = MdlDB.GetModuleGuid(mdl.ModuleID);
                    } catch (Exception ex) {
                        if (PageTraceSwitch.Sw.TraceError) {
                            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                             "[E]ADNPage.ModuleGuidInCookie ModuleID : {0}, ex : {1}", 
                                                                             mdl.ModuleID, ex), 
                                                               PageTraceSwitch.Sw.Info);
                        }
                        continue;
                    }
                    // Guid.Empty results are left out of the list.
                    if (mguid != Guid.Empty) {
                        strBuild.AppendFormat("{0}@", mguid.ToString().ToUpper());
                    }
                }
            }
            HttpCookie cookie = new HttpCookie("SELTATIXSecurity", strBuild.ToString());
            // TimeSpan(0, 2, 0, 0) is zero days and two hours, so the cookie expires two hours
            // from the server's current time.
            cookie.Expires = DateTime.Now.Add(new TimeSpan(0, 2, 0, 0));
            Response.AppendCookie(cookie);
        }

        /// <summary>
        /// Raised by the QueryDate setter with the old and new dates.
        /// </summary>
        public event QueryDateChangedEventHandler QueryDateChangedEvent;
        
        protected virtual void OnQueryDateChanged(QueryDateChangedEventArgs e)
        {
            // Handlers are invoked with the event arguments only; no sender is passed.
            if (QueryDateChangedEvent != null) {
                QueryDateChangedEvent(e);
            }
        }

        public bool ExistQueryDate
        {
            get {
                // True when ViewState holds a date, or when the QueryDateModule cookie parses as a
                // date with the invariant culture. A successful parse is stored in ViewState, so
                // this read also primes QueryDate.
                if (IsDesignMode) {
                    return false;
                }
                object objDate = this.ViewState["QueryDate"];
                if ((objDate == null) || !(objDate is DateTime)) {
                    string valDate = string.Empty;
                    if (Request.Cookies["QueryDateModule"] != null) {                        
                        valDate = Request.Cookies["QueryDateModule"].Value;
                        try {
                            DateTime newDate = DateTime.Parse(valDate, CultureInfo.InvariantCulture);
                            this.ViewState["QueryDate"] = newDate;
                            return true;
                        } catch (Exception ex) {
                            // An unparsable cookie is traced and gives false.
                            if (PageTraceSwitch.Sw.TraceError) {
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                                 "[E]Parse failed for Date : '{0}', ex : {1}", 
                                                                                 valDate, ex), 
                                                                   PageTraceSwitch.Sw.Info);
                            }
                        }
                    }
                    return false;
                } else {
                    return true;
                }
            }
        }

        /// <summary>
        /// Imposta/recupera la data che deve essere utilizzata in visualizzazione/elaborazione.
        /// </summary>
        public DateTime QueryDate
        {
            get
            {
                // Design mode gives DateTime.MinValue. Otherwise the sources are the same as in
                // ExistQueryDate: the ViewState value first, then the parsed cookie, which is then
                // stored in ViewState.
                if (IsDesignMode) {
                    return DateTime.MinValue;
                }
                object objDate = this.ViewState["QueryDate"];
                if ((objDate == null) || !(objDate is DateTime)) {
                    string valDate = string.Empty;
                    if (Request.Cookies["QueryDateModule"] != null) {                        
                        valDate = Request.Cookies["QueryDateModule"].Value;
                        try {
                            DateTime newDate = DateTime.Parse(valDate, CultureInfo.InvariantCulture);
                            this.ViewState["QueryDate"] = newDate;
                            return newDate;
                        } catch (Exception ex) {
                            if (PageTraceSwitch.Sw.TraceError) {
                                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                                                                 "[E]Parse failed for Date : '{0}', ex : {1}", 
                                                                                 valDate, ex), 
                                                                   PageTraceSwitch.Sw.Info);
                            }
                        }
                    }
                    // With neither source available the result is DateTime.Now, which is not
                    // stored, so repeated reads return different times.
                    return DateTime.Now;
                } else {
                    return (DateTime) objDate;
                }
            }
            set
            {
                // The old value is read through the getter first, which may itself load it from
                // the cookie.
                QueryDateChangedEventArgs e = new QueryDateChangedEventArgs(this.QueryDate, value);
                this.ViewState["QueryDate"] = value;
                // The cookie keeps the invariant short date pattern (month/day/year), so the time
                // of day is lost across requests, while ViewState keeps the full value.
                HttpCookie cookie = new HttpCookie("QueryDateModule", value.ToString("d", CultureInfo.InvariantCulture));
                cookie.Expires = DateTime.Now.Add(new TimeSpan(0, 2, 0, 0));
                Response.AppendCookie(cookie);
                // Unlike the sort and filter setters, this event fires on every assignment,
                // including unchanged values and first requests.
                OnQueryDateChanged(e);
            }
        }

        /// <summary>
        /// Raised by the SortOrder setter, and only on postbacks.
        /// </summary>
        public event SortOrderChangedEventHandler SortOrderChangedEvent;

        protected virtual void OnSortOrderChanged(SortOrderChangedEventArgs e)
        {
            if (SortOrderChangedEvent != null) {
                SortOrderChangedEvent(e);
            }
            
        }

        public string SortOrder
        {
            get 
            {
                // An unset sort order reads as an empty string.
                object sortVal = this.ViewState["SortOrder"];
                if (sortVal == null) {
                    return string.Empty;
                }
                return (string) sortVal;
            }
            set
            {
                // An unchanged value is ignored, so no event fires.
                if (this.SortOrder == value) {
                    return;
                }
                SortOrderChangedEventArgs e = new SortOrderChangedEventArgs(this.SortOrder, value);
                this.ViewState["SortOrder"] = value;
                // The new value is stored in every case, but the event fires only on postbacks, so
                // an initial value set on the first request raises nothing.
                if (this.IsPostBack) {
                    OnSortOrderChanged(e);
                }
            }
        }

        public string SortOrderList
        {
            get 
            {
                // Plain ViewState value with no change event; unset reads as an empty string.
                object sortVal = this.ViewState["SortOrderList"];
                if (sortVal == null) {
                    return string.Empty;
                }
                return (string) sortVal;
            }
            set
            {
                this.ViewState["SortOrderList"] = value;
            }
        }

        public event FilterChangedEventHandler FilterChangedEvent;
        
        protected virtual void OnFilterChanged(FilterChangedEventArgs e)
        {
            if (FilterChangedEvent != null) {
                FilterChangedEvent(e);
            }
            
        }


        public string Filter
        {
            get 
            {
                // An unset filter reads as an empty string.
                object filterVal = this.ViewState["Filter"];
                if (filterVal == null) {
                    return string.Empty;
                }
                return (string) filterVal;
            }
            set
            {
                // Same rules as SortOrder: an unchanged value is ignored, the value is stored, and
                // FilterChangedEvent fires only on postbacks.
                if (this.Filter == value) {
                    return;
                }
                FilterChangedEventArgs e = new FilterChangedEventArgs(this.Filter, value);
                this.ViewState["Filter"] = value;
                if (this.IsPostBack) {
                    OnFilterChanged(e);
                }
            }
        }

        public event PageSizeChangedEventHandler PageSizeChangedEvent;
        
        protected virtual void OnPageSizeChanged(PageSizeChangedEventArgs e)
        {
            if (PageSizeChangedEvent != null) {
                PageSizeChangedEvent(e);
            }
            
        }

        public virtual int PageSize
        {
            get 
            {
                // An unset page size reads as 0.
                object pageSize = this.ViewState["PageSize"];
                if (pageSize == null) {
                    return 0;
                }
                return (int) pageSize;
            }
            set
            {
                // An unchanged value is ignored; PageSizeChangedEvent fires only on postbacks.
                if (this.PageSize == value) {
                    return;
                }
                PageSizeChangedEventArgs e = new PageSizeChangedEventArgs(this.PageSize, value);
                this.ViewState["PageSize"] = value;
                if (this.IsPostBack) {
                    OnPageSizeChanged(e);
                }
            }
        }

        public event SortDirectionChangedEventHandler SortDirectionChangedEvent;
        
        protected virtual void OnSortDirectionChanged(SortDirectionChangedEventArgs e)
        {
            if (SortDirectionChangedEvent != null) {
                SortDirectionChangedEvent(e);
            }
            
        }

        public virtual string SortDirection
        {
            get 
            {
                // An unset sort direction reads as an empty string.
                object sortDir = this.ViewState["SortDirection"];
                if (sortDir == null) {
                    return string.Empty;
                }
                return (string) sortDir;
            }
            set
            {
                // An unchanged value is ignored; SortDirectionChangedEvent fires only on
                // postbacks.
                if (this.SortDirection == value) {
                    return;
                }
                SortDirectionChangedEventArgs e = new SortDirectionChangedEventArgs(this.SortDirection, value);
                this.ViewState["SortDirection"] = value;
                if (this.IsPostBack) {
                    this.OnSortDirectionChanged(e);
                }
            }
        }
    }
}
