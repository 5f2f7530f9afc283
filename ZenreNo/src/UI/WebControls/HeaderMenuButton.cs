/*
 * Renders a clickable image with a hidden sliding panel that holds a navigation menu. A page uses
 * it as a portal menu header button. Child controls are built once by CreateControlHierarchy,
 * either early in OnInit or on demand through EnsureChildControls. PrepareControlHierarchy styles
 * them in OnPreRender from the three optional Style properties, or from built-in defaults when a
 * style is empty. When the page has an AJAX manager, OnPreRender then emits a startup script and a
 * script include that wire the image, the menu and the auto-hide timer together on the client. The
 * three styles persist through a four-slot view state array.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Telerik.Web.UI;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace ZenreNo.UI.WebControls
{    
    /// <summary>
    /// Composite div control; menu operations such as ResetCache, Rebind and SelectMenuItem are
    /// forwarded to the inner menu, and the control registers itself with the request's
    /// PortalSettings during OnInit.
    /// </summary>
    public class HeaderMenuButton : CompositeControl, IPortalMenu
    {        
        /// <summary>
        /// Created lazily by the ImageStyle getter and null until first read, so view state save
        /// and track calls check it for null.
        /// </summary>
        private Style _ImageStyle;
        private Style _SlidingDivStyle;         
        private Style _PanelBarStyle;
        

        /// <summary>
        /// The three child controls are created once per control instance and reused each time
        /// CreateControlHierarchy rebuilds the Controls collection.
        /// </summary>
        System.Web.UI.WebControls.Image Img = new System.Web.UI.WebControls.Image();
        DivCtl SlidingDiv = new DivCtl();        
        RadPanelMenuNavigation mnu = new RadPanelMenuNavigation();
        /// <summary>
        /// When true, the menu gets client mouse handlers and the startup script sets a hide timer.
        /// </summary>
        bool _AutoHide = true;
        /// <summary>
        /// Written unchanged into the client script as timerlength; it is used only when AutoHide
        /// is true.
        /// </summary>
        int _HideTimeOut = 3000;
        bool _dataBindOnInit = true; 

        public HeaderMenuButton()
        {
            // View state is off for this control and the menu, so the Style view state handling
            // below only has an effect if a page turns it back on.
            EnableViewState = false;
            mnu.EnableViewState = false;
            // Static mode keeps this control's client ID equal to its server ID. Children left on
            // the default Inherit mode also keep IDs such as "tbimage", which the script in
            // OnPreRender looks up.
            this.ClientIDMode = ClientIDMode.Static;
        }

        
        [
        Description("The style to be applied to Image button"),
        Category("Style"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style ImageStyle
        {
            get
            {
                // Created on first read; if the control is already tracking view state, the new
                // style starts tracking too, so later changes are saved. Otherwise TrackViewState
                // picks it up later.
                if (_ImageStyle == null)
                {
                    _ImageStyle = new Style();
                    if (IsTrackingViewState)
                    {
                        ((IStateManager)_ImageStyle).TrackViewState();
                    }
                }

                return _ImageStyle;
            }
        }

        [
        Category("Style"),
        Description("The style to be applied to Sliding Div containing RadPanelMenuNavigation"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style SlidingDivStyle
        {
            get
            {
                // Same lazy pattern as ImageStyle: the style is created on first access and starts
                // tracking at once if the control is already tracking.
                if (_SlidingDivStyle == null)
                {
                    _SlidingDivStyle = new Style();
                    if (IsTrackingViewState)
                    {
                        ((IStateManager)_SlidingDivStyle).TrackViewState();
                    }
                }

                return _SlidingDivStyle;
            }
        }


        [
        Category("Style"),
        Description("The style to be applied to RadPanelMenuNavigation"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style PanelBarStyle
        {
            get
            {
                // Same lazy pattern; an empty result means PrepareControlHierarchy leaves the
                // menu's own style untouched.
                if (_PanelBarStyle == null)
                {
                    _PanelBarStyle = new Style();
                    if (IsTrackingViewState)
                    {
                        ((IStateManager)_PanelBarStyle).TrackViewState();
                    }
                }

                return _PanelBarStyle;
            }
        }

        [
        Category("Data"),
        PersistenceMode(PersistenceMode.Attribute)]
        public bool AutoHide
        {
            get
            {
                return _AutoHide;
            }
            set
            {
                _AutoHide = value;
            }
        }

        [
        Category("Data"),
        PersistenceMode(PersistenceMode.Attribute)]
        public int HideTimeOut
        {
            get
            {
                return _HideTimeOut;
            }
            set
            {
                _HideTimeOut = value;
            }
        }


        #region IWebMenu Members

        /// <summary>
        /// If true, the child controls are created in OnInit().
        /// This is necessary under .NET 2 to ensure that these controls are bound to
        /// the current navigation node AND together for proper databinding of breadcrumbs.
        /// </summary>
        [DefaultValue(true)]
        public bool DataBindOnInit
        {
            get
            {
                return _dataBindOnInit;
            }
            set { _dataBindOnInit =  value; }
        }
        #endregion

        protected override HtmlTextWriterTag TagKey
		{
			get
            {
                if (CoreTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]HeaderMenuButton TagKey GET.", CoreTraceSwitch.Sw.Info);
                }

				// The outer element that wraps the image and the sliding div is rendered as a div.
				return HtmlTextWriterTag.Div;
			}
		}

        public void ResetCache()
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton ResetCache BEG.", NavTraceSwitch.Sw.Info);

            // Forwarded directly to the inner menu; this control keeps no cache of its own.
            mnu.ResetCache();            
        }
        
        public void Rebind()
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton Rebind BEG.", NavTraceSwitch.Sw.Info);

            // Rebinds only the inner menu; the image and sliding div are not rebuilt.
            mnu.Rebind(); 

           if (NavTraceSwitch.Sw.TraceVerbose)
               Trace.WriteLine("[V]HeaderMenuButton Rebind END.", NavTraceSwitch.Sw.Info);
        }

        public bool SelectMenuItem(int wPageId)
        {
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderMenuButton SelectMenuItem BEG PageId: {0}.",
                    wPageId), NavTraceSwitch.Sw.Info);
            // The result is the menu's own answer for the page id, passed back unchanged to the
            // caller.
            bool bFound = mnu.SelectMenuItem(wPageId);
            if (NavTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderMenuButton SelectMenuItem END found: {0}.",
                    bFound), NavTraceSwitch.Sw.Info);

            return bFound;
        }

        #region IAjaxPortalMenu Members

        public Control AjaxControl
        {
            // The control itself is the unit registered for AJAX updates, not the inner menu.
            get { return this; }
        }
        #endregion
        #region IAJAXControl Members

        public bool ShouldRegisterInAjaxManager
        {
            // Constant true, so every instance asks to be registered in the AJAX manager.
            get { return true; }
        }
         #endregion
 

        protected override void OnInit(EventArgs e)
        {
            if (CoreTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]HeaderMenuButton OnInit BEG DataBindOnInit: {0}, PortalSettings.IsUnderCRM: {1}.",
                    DataBindOnInit, PortalSettings.IsUnderCRM), CoreTraceSwitch.Sw.Info);
                                    
            // Building children before base.OnInit means the menu already exists when init-time
            // binding runs. When this is false, children are first built later through
            // EnsureChildControls.
            if (DataBindOnInit)
            {
                EnsureChildControls();
            }                       

            base.OnInit(e);
            //Register this to the Portal Settings after the controls where created.
            if (!DesignMode){
            // Registration happens after child creation, so the portal sees a menu with its inner
            // control. The cast result is used without a null check, so the request must already
            // carry a "PortalSettings" item outside the designer.
            PortalSettings portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            portalSettings.AddPortalMenu(this);
             }


            if (CoreTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton OnInit END.", CoreTraceSwitch.Sw.Info);
        }

        #region Create Control Tree

        protected override void CreateChildControls()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                 "[V]HeaderMenuButton CreateChildControls BEG ChildControlsCreated: {0}",
                    ChildControlsCreated), WebControlsTraceSwitch.Sw.Info);

                // Each call rebuilds the whole tree; EnsureChildControls avoids repeat calls
                // because CreateControlHierarchy sets ChildControlsCreated.
                CreateControlHierarchy();

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                 "[V]HeaderMenuButton CreateChildControls END ChildControlsCreated: {0}",
                    ChildControlsCreated), WebControlsTraceSwitch.Sw.Info);

        }

        private void CreateControlHierarchy()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                 "[V]HeaderMenuButton CreateControlHierarchy BEG ChildControlsCreated: {0}",
                    ChildControlsCreated), WebControlsTraceSwitch.Sw.Info);

            // Clearing child view state and controls first lets the hierarchy be rebuilt without
            // duplicating children. The same field instances are then added back.
            this.ClearChildViewState();
            this.Controls.Clear();
         
            Img.SkinID = "FloatButton";
            Img.ID = "tbimage";
            Img.AlternateText = "Menu";
            // The image is added before the sliding div, so it renders first inside the outer div.
            this.Controls.Add(Img);

            SlidingDiv.ID = "slidingDiv";            

            mnu.ID = "NavMen";
            // These settings are applied on every rebuild, so values assigned to the menu
            // elsewhere before this call are overwritten.
            mnu.Bind = BindOption.BindOptionTop;

            mnu.UseTabNameInUrl = true;
            mnu.ShowImages = true;

            mnu.AutoBind = true;            
            mnu.ExpandMode = PanelBarExpandMode.SingleExpandedItem;
            mnu.EnableTheming = true;
            mnu.PersistStateInCookie = true;

            // The handler names are client function names passed to the menu as strings; with
            // AutoHide off, no mouse handlers are attached.
            if (AutoHide)
            {
                mnu.OnClientMouseOver = "PreventTimeOut";
                mnu.OnClientMouseOut = "HideMenu";
            }
            
            // The menu sits inside the sliding div, which is the element the default styles hide
            // and position.
            SlidingDiv.Controls.Add(mnu);
            this.Controls.Add(SlidingDiv);

            // Set explicitly because this method can also be reached from OnInit's
            // EnsureChildControls path.
            ChildControlsCreated = true;
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton CreateControlHierarchy END.", WebControlsTraceSwitch.Sw.Info);
        }
        #endregion

        #region Prepare Control Tree

        private void PrepareControlHierarchy()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                 "[V]HeaderMenuButton PrepareControlHierarchy BEG ChildControlsCreated: {0}",
                    ChildControlsCreated), WebControlsTraceSwitch.Sw.Info);
            // Guarantees the image, div and menu exist before styles are applied, whichever path
            // created them.
            EnsureChildControls();

            // Under CRM the whole control is hidden, and OnPreRender then skips its script output
            // because Visible is false.
            if (!PortalSettings.IsUnderCRM)
            {
                // An empty ImageStyle falls back to inline float:left and outline:0. Otherwise
                // MergeStyle copies only the properties not already set on the image.
                if (ImageStyle.IsEmpty)
                {
                
                    Img.Style.Add("float", "left");  
                    Img.Style.Add("outline", "0");
                
                }
                else
                {
                    Img.MergeStyle(ImageStyle);
                }


                if (WebControlsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                     "[V]HeaderMenuButton PrepareControlHierarchy SlidingDivStyle.IsEmpty: {0}, SlidingDivStyle: {1}",
                        SlidingDivStyle.IsEmpty, SlidingDivStyle), WebControlsTraceSwitch.Sw.Info);

                // Defaults example: an empty SlidingDivStyle gives an absolutely positioned,
                // initially hidden (display:none) panel at left 50px, top 0, 250px wide and 600px
                // high. The client script is then left to show it.
                if (SlidingDivStyle.IsEmpty)
                {
                    
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Position, "absolute");
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Display, "none");          
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Left, "50px");          
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Top, "0");          
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Width, "250px");          
                    SlidingDiv.Style.Add(HtmlTextWriterStyle.Height, "600px");              
                                        
                }
                else
                {
                    SlidingDiv.MergeStyle(SlidingDivStyle);
                }

                // The menu gets no defaults; its style changes only when PanelBarStyle has
                // something set.
                if (!PanelBarStyle.IsEmpty)
                {
                    mnu.MergeStyle(PanelBarStyle);
                }

                // Visible is set explicitly in both branches, so an earlier Visible=false on the
                // control is overridden when not under CRM.
                this.Visible = true;
            }
            else
            {
                //The menu is not displayed under CRM.                
               this.Visible = false;
            }
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton PrepareControlHierarchy END.", WebControlsTraceSwitch.Sw.Info);

        }
        #endregion

        #region LoadViewState

        /// <summary>
        /// Used to reload ViewState.
        /// </summary>
        /// <param name="savedState"></param>
        protected override void LoadViewState(object savedState)
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton LoadViewState BEG.", PageTraceSwitch.Sw.Info);
            
                // The state is expected as the four-slot array built by SaveViewState: base state
                // first, then ImageStyle, SlidingDivStyle and PanelBarStyle. Null slots are
                // skipped.
                if (savedState != null)
                {
                                        object[] stateArray = (object[])savedState;

                    // Load saved state
                    if (stateArray[0] != null) base.LoadViewState(stateArray[0]);
                    // These calls use the backing fields rather than the lazy getters.
                    if (stateArray[1] != null) ((IStateManager)_ImageStyle).LoadViewState(stateArray[1]);
                    if (stateArray[2] != null) ((IStateManager)_SlidingDivStyle).LoadViewState(stateArray[2]);
                    if (stateArray[3] != null) ((IStateManager)_PanelBarStyle).LoadViewState(stateArray[3]);
                }

                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]HeaderMenuButton LoadViewState END.", PageTraceSwitch.Sw.Info);
        }

        #endregion

        #region SaveViewState

        /// <summary>
        /// Used to save view state.
        /// </summary>
        /// <returns></returns>
        protected override object SaveViewState()
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton SaveViewState BEG.", PageTraceSwitch.Sw.Info);

                // Base state is always saved, even when all three styles were never created.
                object baseState = base.SaveViewState();

                // A style that was never read stays null and stores null in its slot, so
                // LoadViewState skips it.
                object imgl = (_ImageStyle != null) ? ((IStateManager)_ImageStyle).SaveViewState() : null;
                object mysd = (_SlidingDivStyle != null) ? ((IStateManager)_SlidingDivStyle).SaveViewState() : null;
                object mypb = (_PanelBarStyle != null) ? ((IStateManager)_PanelBarStyle).SaveViewState() : null;

                // The slot order here must match the indexes read in LoadViewState.
                object[] state = new object[4];

                state[0] = baseState;

                state[1] = imgl;
                state[2] = mysd;
                state[3] = mypb;

                if (PageTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]HeaderMenuButton SaveViewState END.", PageTraceSwitch.Sw.Info);

                return state;
        }

        #endregion

        #region TrackViewState

        /// <summary>
        /// This is where you enable tracking for any of your viewstateable elements.
        /// </summary>
        protected override void TrackViewState()
        {
            if (PageTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton TrackViewState BEG.", PageTraceSwitch.Sw.Info);

            // Only styles that already exist are switched to tracking here; ones created later
            // start tracking in their getters.
            base.TrackViewState();

            if (_ImageStyle != null) ((IStateManager)_ImageStyle).TrackViewState();
            if (_SlidingDivStyle != null) ((IStateManager)_SlidingDivStyle).TrackViewState();
            if (_PanelBarStyle != null) ((IStateManager)_PanelBarStyle).TrackViewState();            
        }
        #endregion

        #region OnPreRender

        /// <summary>
        /// Ensure that the control is rendered appropriately depending on the page mode.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                              "[V]HeaderMenuButton OnPreRender BEG IsPostBack: {0}, Visible: {1}",
                                              Page.IsPostBack, Visible), WebControlsTraceSwitch.Sw.Info);

            // Base pre-render runs first; then child creation and styling are completed before
            // Visible is checked below.
            base.OnPreRender(e);

            EnsureChildControls();            
            
            // PrepareControlHierarchy may set Visible to false (under CRM), so it must run before
            // the Visible test that guards script output.
            PrepareControlHierarchy();

            // Script output needs both a live page and an ADNPage with an AJAX manager; without a
            // manager, no script or include is added.
            if (!DesignMode && Visible)
            {
                if (((ADNPage)this.Page).HasAjaxManager)
                {
                    StringBuilder sb = new StringBuilder();
                    // The script stores the menu and image elements by client ID, which the static
                    // ID mode keeps predictable. Example: with AutoHide true and the default
                    // timeout it adds "timerlength = 3000;" and then calls SetUpAnimation only
                    // when the menu element is found.
                    sb.AppendFormat("panelDomElement = $get('{0}');\n",mnu.ClientID);
                    sb.AppendFormat("slider = $get('{0}');\n",Img.ClientID);
                    if (AutoHide)
                     sb.AppendFormat("timerlength = {0};\n",HideTimeOut);
                    sb.Append("if (panelDomElement){ SetUpAnimation();}\n");

                    string script = sb.ToString();
                    if (WebControlsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                      "[V]HeaderMenuButton OnPreRender ResponseScripts.Add script: {0}",
                                                      script), WebControlsTraceSwitch.Sw.Info);

                    ((RadAjaxControl)((ADNPage)Page).AjaxManager).ResponseScripts.Add(script);
                    
                    // The client functions the script and the mouse handlers refer to are expected
                    // from SlideButton.js under the portal scripts path, registered under the key
                    // "SlideButton" for this control type.
                    string url = Path.ToAbsolute(Config.PortalScriptsPath + "/SlideButton.js");
                    ((ADNPage)Page).RegisterADNClientScriptInclude(GetType(), "SlideButton", url);                    
                }

            }
            // Closing trace, written whether or not any script was registered.
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]HeaderMenuButton OnPreRender END.", WebControlsTraceSwitch.Sw.Info);
        }

        #endregion

    }
}
