/*
 * Renders a Telerik combo box whose drop-down holds a tree of the current portal's pages, so a
 * page is picked by clicking a tree node instead of a list item. OnInit creates a
 * PageComboTemplate and, on a first request or with view state off, one empty combo item that
 * hosts it. InstantiateIn builds a div wrapping a RadTreeView, and the tree's DataBinding handler
 * fills it from PagesDB, applies the exclusion, skip and selection rules, and copies the chosen
 * node into that single item. OnPreRender registers the client scripts the tree and combo call by
 * name, each read from a format file when present and otherwise built inline. Defining TRACE keeps
 * the Trace.WriteLine calls active, since they are conditional on that symbol, and each call is
 * further gated by the levels of RadTreeComboPagesTrace.Sw.
 */
#define TRACE
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;
using ZenreNo.Configuration;
using ZenreNo.Settings;
using Telerik.Web.UI;
using ZenreNo.Helpers;

namespace ZenreNo.UI.WebControls
{
    /// <summary>
    /// The combo keeps one item whose template holds the tree. The public properties below are read
    /// by the template while the tree is data-bound, so they must be set before that happens.
    /// </summary>
    [ToolboxData("<{0}:RadTreeComboPages runat='server'></{0}:RadTreeComboPages>")]
    public class RadTreeComboPages : RadComboBox
    {
        /// <summary>
        /// When true, a localized node with value "0" is inserted at the top of the tree after all
        /// pages are loaded.
        /// </summary>
        private bool _IncludeDefaultWelcome;
        /// <summary>
        /// Defaults to true, so when no value is preset the first page row that passes the flag
        /// filter becomes the selection.
        /// </summary>
        private bool _SelectFirst = true;
        /// <summary>
        /// Zero means no page is excluded by flags; the bit test is in RadTree1_DataBinding.
        /// </summary>
        private TELVELORPageFlags _ExcludeFlags;
        /// <summary>
        /// Defaults to true; when false, the root-level node with value "10" is removed after
        /// loading.
        /// </summary>
        private bool _IncludeAdmin = true;
        /// <summary>
        /// Semicolon-separated node values; each matching node and its subtree is removed after the
        /// tree is built.
        /// </summary>
        private string _SkipList = String.Empty;
        /// <summary>
        /// Semicolon-separated node values whose clicks are ignored on the client; UnSelectable
        /// splits them and makeScript turns them into guards.
        /// </summary>
        private string _UnSelectables = String.Empty;
        /// <summary>
        /// Empty keeps the tree's own skin, because PageComboTemplate only applies a non-empty
        /// value.
        /// </summary>
        private string _TreeViewSkin = String.Empty;

		public RadTreeComboPages() : base()
		{
            // Outside an HTTP request, such as at design time, PortalID keeps its -1 default.
            if (HttpContext.Current == null) return;

            // Obtain PortalSettings from Current Context
            PortalSettings portalSettings = (PortalSettings) HttpContext.Current.Items["PortalSettings"];
            // The template copies PortalID when InitItemTemplate runs during OnInit, so a later
            // change does not reach the tree.
            PortalID = portalSettings.PortalID;
        }

        /// <summary>
        /// Indicate whether to include "Welcome" page in the tree.
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [System.ComponentModel.DefaultValue("False")]
        public bool IncludeDefaultWelcome
        {
            get { return _IncludeDefaultWelcome; }
            set { _IncludeDefaultWelcome = value; }
        }

        /// <summary>
        /// Indicate whether to select the first page when no value is selected.
        /// </summary>
        [System.ComponentModel.DefaultValue("True")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public bool SelectFirst
        {
            get { return _SelectFirst; }
            set { _SelectFirst = value; }
        }

        /// <summary>
        /// Page flags of the pages to be excluded from the tree.
        /// </summary>
        public TELVELORPageFlags ExcludeFlags
        {
            get { return _ExcludeFlags; }
            set { _ExcludeFlags = value; }
        }

        /// <summary>
        /// Indicate whether to include Admin Page in the tree.
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [System.ComponentModel.DefaultValue("True")]
        public bool IncludeAdmin
        {
            get { return _IncludeAdmin; }
            set { _IncludeAdmin = value; }
        }

        /// <summary>
        /// The page keys of the pages to be ommited.
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [System.ComponentModel.DefaultValue("")]
        public String SkipList
        {
            get { return _SkipList; }
            set { _SkipList = value; }
        }

        /// <summary>
        /// The list of the Page Keys which cannot be chosen.
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        [System.ComponentModel.DefaultValue("")]
        public string UnSelectables
        {
            get { return _UnSelectables; }
            set { _UnSelectables = value; }
        }
        
        /// <summary>
        /// RadTreeView Skin
        /// </summary>
        [System.ComponentModel.DefaultValue("Web20")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string TreeViewSkin
        {
            get { return _TreeViewSkin; }
            set { _TreeViewSkin = value; }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages Visible SET value: {0}.", value ), RadTreeComboPagesTrace.Sw.Info);

                base.Visible = value;
                // Before InstantiateIn has run, RadTree1 is null and only the combo itself
                // changes; afterwards the tree inside the item follows the same value.
                if (ItemTemplate != null && ((PageComboTemplate)ItemTemplate).RadTree1 != null) 
                    ((PageComboTemplate)ItemTemplate).RadTree1.Visible = value;
            }
        }

        /// <summary>
        /// Defaults to -1 and is overwritten by the constructor inside a request; it can still be
        /// reassigned before OnInit.
        /// </summary>
        public int PortalID = -1;
        /// <summary>
        /// Splits UnSelectables on ';' and drops empty entries, so "5;;12;" yields {"5","12"},
        /// while null or empty yields an empty array. The split is redone on every access.
        /// </summary>
        protected virtual String[] UnSelectable
        {
            get
            {
                if (String.IsNullOrEmpty(UnSelectables))
                    return new string[] {};

                return UnSelectables.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Reads scriptname from the portal scripts folder and uses its whole text as a
        /// String.Format pattern with {0}=nm, {1}=ClientID, {2}=gscript and {3}=param2. A missing
        /// file returns an empty string, which every caller treats as the signal to build the
        /// script inline.
        /// </summary>
        protected virtual string LoadScript(String nm, String scriptname, String gscript, String param2)
        {
            var aspxPath = String.Format("{0}/{1}", Config.PortalScriptsPath, scriptname);
            // MapPathSecure turns the virtual path under Config.PortalScriptsPath into the
            // physical file path checked below.
            var scriptPath = MapPathSecure(aspxPath);
            var s = String.Empty;
            System.IO.TextReader tr = null;
            try
            {
                var exists = System.IO.File.Exists(scriptPath);
                if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[V]RadTreeComboPages LoadScript scriptPath: {0}, exists: {1}", scriptPath, exists),
                        RadTreeComboPagesTrace.Sw.Info);
                if (exists)
                {
                    tr = new System.IO.StreamReader(scriptPath);
                    var fmt = tr.ReadToEnd();
                    if (RadTreeComboPagesTrace.Sw.TraceVerbose) 
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]RadTreeComboPages LoadScript fmt: [{0}]", fmt), RadTreeComboPagesTrace.Sw.Info);
                    // Literal braces in a script file must be doubled ({{ and }}); otherwise
                    // String.Format throws a FormatException, which the catch below traces and
                    // rethrows.
                    s = String.Format(fmt, nm, ClientID, gscript, param2);
                    if (RadTreeComboPagesTrace.Sw.TraceVerbose) 
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]RadTreeComboPages LoadScript src: [{0}]", s ), RadTreeComboPagesTrace.Sw.Info);
                }
            }
            catch (Exception e) 
            {
                if (RadTreeComboPagesTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                        "[E]RadTreeComboPages LoadScript ex: {0}", e), RadTreeComboPagesTrace.Sw.Info);
                throw;
            }
            finally {
                // The reader is closed whether reading and formatting succeed or throw.
                if (tr != null) tr.Close();
            }
            
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages LoadScript script: [{0}].", s ), RadTreeComboPagesTrace.Sw.Info);

            return s;
        }

        /// <summary>
        /// Builds the client node-clicking handler named nm that RadTree1.OnClientNodeClicking
        /// points to. Its body copies the clicked node's value and text into combo item 0, commits
        /// the change and closes the drop-down.
        /// </summary>
        protected virtual String makeScript(String nm)
        {
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages makeScript BEG nm: [{0}]", nm), RadTreeComboPagesTrace.Sw.Info);

            String ret = string.Empty;
            try
            {
                StringBuilder sb = new StringBuilder();
                // The guard text declares node first, and both the file pattern (as {2}) and the
                // inline fallback place it before any other use of node. For UnSelectables "5;12"
                // it becomes: var node = args.get_node();if (node.get_value() == '5') return;if
                // (node.get_value() == '12') return;
                sb.Append("var node = args.get_node();");
                for (int i = 0; i < UnSelectable.Length; i++)
                {
                    sb.AppendFormat("if (node.get_value() == '{0}') return;", UnSelectable[i]);
                }
                string ush = sb.ToString();

                ret = LoadScript(nm, "RadTreeCombo.ajs", ush, string.Empty);
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) 
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]RadTreeComboPages makeScript src: [{0}]", ret), RadTreeComboPagesTrace.Sw.Info);

                // This inline fallback addresses the combo by this control's ClientID and relies
                // on the template item being at index 0, where InitializeComponent adds it.
                if (String.IsNullOrEmpty(ret))
                {
                    sb = new StringBuilder();
                    sb.AppendFormat("function {0}(sender, args)\n{{", nm);
                    sb.Append(ush);
                    sb.AppendFormat("var comboBox = $find('{0}');\n", this.ClientID);
                    sb.Append("var cboItem=comboBox.get_items().getItem(0);\n");
                    sb.Append("comboBox.trackChanges();\n");
                    sb.Append("cboItem.set_value(node.get_value());\n");
                    sb.Append("cboItem.set_text(node.get_text());\n");
                    sb.Append("cboItem.select();\n");
                    sb.Append("comboBox.commitChanges();\n");
                    sb.Append("comboBox.hideDropDown();\n");
                    sb.Append("comboBox.attachDropDown();}\n");
                    ret = sb.ToString();
                }
            }
            catch (Exception e) 
            {
                if (RadTreeComboPagesTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                        "[E]RadTreeComboPages makeScript ex: {0}", e), RadTreeComboPagesTrace.Sw.Info);
                throw;
            }
            
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages makeScript script: [{0}].", ret ), RadTreeComboPagesTrace.Sw.Info);

            return ret;
        }

        /// <summary>
        /// Builds the drop-down-opened handler, which finds the tree by treeName inside item 0 and
        /// scrolls its selected node into view. treeName must equal the ID that InstantiateIn gives
        /// RadTree1.
        /// </summary>
        protected virtual String makeOnClientDropDownOpened(String nm, String treeName)
        {
            String ret = string.Empty;
            try
            {
                ret = LoadScript(nm, "ClientDropDownOpened.ajs", String.Empty, treeName);
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                        "[V]RadTreeComboPages makeOnClientDropDownOpened src: [{0}]", ret ), RadTreeComboPagesTrace.Sw.Info);
                if (String.IsNullOrEmpty(ret))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("function {0}(sender, eventArgs)\n{{", nm);
                    sb.AppendFormat("var tree = sender.get_items().getItem(0).findControl('{0}');\n", treeName);
                    sb.Append("var selectedNode = tree.get_selectedNode();\nif (selectedNode) selectedNode.scrollIntoView();\n}");
                    ret = sb.ToString();
                }
            }
            catch (Exception e)
            {
                if (RadTreeComboPagesTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                        "[E]RadTreeComboPages makeOnClientDropDownOpened ex: {0}", e), RadTreeComboPagesTrace.Sw.Info);
                throw;
            }
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages makeOnClientDropDownOpened script={0}.", ret), RadTreeComboPagesTrace.Sw.Info);
            return ret;
        }

        /// <summary>
        /// Builds the shared StopPropagation function. The file is formatted with empty arguments,
        /// so its text cannot refer to a particular control.
        /// </summary>
        protected virtual String makeStopPropagation()
        {
            string ret = string.Empty;
            try
            {
                ret = LoadScript(String.Empty, "StopPropagation.ajs", String.Empty, String.Empty);
                if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "[V]RadTreeComboPages makeStopPropagation src: [{0}]", ret),
                        RadTreeComboPagesTrace.Sw.Info);

                if (String.IsNullOrEmpty(ret))
                {
                    StringBuilder sb = new StringBuilder();
                    // The fallback accepts either the event argument or window.event, sets
                    // cancelBubble, and calls stopPropagation only when the browser provides it.
                    sb.Append("function StopPropagation(e)\n{");
                    sb.Append(
                        "if (!e)\n{e = window.event;}\n e.cancelBubble = true;if (e.stopPropagation)\n{e.stopPropagation();}\n}\n");
                    ret = sb.ToString();
                }
            }
            catch (Exception e)
            {
                if (RadTreeComboPagesTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                        "[E]RadTreeComboPages makeStopPropagation ex: {0}", e), RadTreeComboPagesTrace.Sw.Info);
                throw;
            }

            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages makeStopPropagation script={0}.", ret), RadTreeComboPagesTrace.Sw.Info);
            return ret;
        }

        protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages LoadPostData BEG postDataKey: {0}", postDataKey), RadTreeComboPagesTrace.Sw.Info);

            // Post data handling is left entirely to the base combo; this override only adds
            // tracing around it.
            bool ret = base.LoadPostData(postDataKey, postCollection);

            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages LoadPostData END ret: {0}", ret ), RadTreeComboPagesTrace.Sw.Info);

            return ret;
        }

        /// <summary>
        /// Raises the System.Web.UI.Control.Init event. This method is used primarily by control developers.
        /// </summary>
        /// <param name="e"> An System.EventArgs that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages OnInit BEG IsPostBack: {0}", Page.IsPostBack ), RadTreeComboPagesTrace.Sw.Info);
            // InitializeComponent runs before base.OnInit, so the ItemTemplate and, on a first
            // request, the single item exist before the base control initializes.
            InitializeComponent();
            base.OnInit(e);
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                "[V]RadTreeComboPages OnInit END.", RadTreeComboPagesTrace.Sw.Info);
        }

        protected virtual String makeScriptName()
        {
            // Embedding ClientID gives each instance on a page its own function name.
            // InstantiateIn calls the same method to wire the tree, so both sides always agree.
            return String.Format("nodeClicking_{0}", ClientID);
        }

        protected virtual String makeDropDownOpenedName()
        {
            // The result serves both as the OnClientDropDownOpened value and as the registration
            // key in OnPreRender.
            return String.Format("OnClientDropDownOpenedHandler_{0}", ClientID);
        }

        /// <summary>
        /// Registers all client scripts before the base control renders. It assumes Page derives
        /// from ADNPage and that ItemTemplate is a PageComboTemplate whose InstantiateIn has
        /// already created div1; otherwise a cast or the div1 access throws.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                        "[V]RadTreeComboPages OnPreRender BEG IsPostBack: {0}, Visible: {1}", Page.IsPostBack, Visible ), 
                        RadTreeComboPagesTrace.Sw.Info);

            HtmlGenericControl ctrl = ((PageComboTemplate)ItemTemplate).div1;
            // At startup StopPropagation becomes the div's click handler, so clicks inside the
            // tree panel stop at the div and do not bubble to the combo's elements. The function
            // itself comes from the block registered just below.
            string scrFunc = String.Format("document.getElementById('{0}').onclick = StopPropagation;", ctrl.ClientID);
            ((ADNPage)Page).RegisterADNStartupScript(typeof(Page), String.Format("attachHandler_{0}", ctrl.ClientID), scrFunc, true);

            // first register the global script block
            string nm = makeScriptName();
            ((ADNPage)Page).RegisterADNClientScriptBlock(GetType(), nm, makeScript(nm), true);
            ((ADNPage)Page).RegisterADNClientScriptBlock(GetType(), "StopPropagation", makeStopPropagation(), true);

            // Setting OnClientDropDownOpened makes the combo call the handler that is registered
            // under that same name. nm1 rebuilds the tree ID that InstantiateIn assigned.
            OnClientDropDownOpened = makeDropDownOpenedName();
            string nm1 = String.Format("RadTree_{0}", ClientID);
            ((ADNPage)Page).RegisterADNClientScriptBlock(GetType(), OnClientDropDownOpened, makeOnClientDropDownOpened(OnClientDropDownOpened, nm1), true);

            base.OnPreRender(e);
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                "[V]RadTreeComboPages OnPreRender END.", RadTreeComboPagesTrace.Sw.Info);
        }

        protected virtual void InitItemTemplate()
        {
            // A new template is created on each call, copying the current PortalID and
            // TreeViewSkin, so a selVal stored on an earlier template is lost.
            ItemTemplate = new PageComboTemplate(PortalID, TreeViewSkin);
        }

        /// <summary>
        /// First sets the template. It then adds one empty combo item on a first request or
        /// whenever view state is disabled; on a postback with view state enabled, no item is added
        /// here. Every client script addresses item 0, so that item must exist.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                "[V]RadTreeComboPages InitializeComponent BEG EnableViewState: {0}, Page.IsPostBack: {1}.",
                EnableViewState, Page.IsPostBack), RadTreeComboPagesTrace.Sw.Info);

            InitItemTemplate();

            if (!(EnableViewState && Page.IsPostBack))
            {
                if ( RadTreeComboPagesTrace.Sw.TraceVerbose ) Trace.WriteLine(
                    "[V]RadTreeComboPages InitializeComponent Adding first RadComboItem BEG.", RadTreeComboPagesTrace.Sw.Info);
                // creating first Combo Item
                RadComboBoxItem cboItem = new RadComboBoxItem();
                this.Items.Add(cboItem);
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                    "[V]RadTreeComboPages InitializeComponent Adding first RadComboItem END.", RadTreeComboPagesTrace.Sw.Info);
            }

            if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                "[V]RadTreeComboPages InitializeComponent END.", RadTreeComboPagesTrace.Sw.Info);
        }

        /// <summary>
        /// Accesses submitted value of the RadTreeView
        /// </summary>
        public virtual String SelectedTreeViewValue
        {
            get
            {
				// Returns null while no template exists; otherwise returns the template's selVal,
				// which starts as an empty string.
				if(ItemTemplate != null)
					return ((PageComboTemplate)ItemTemplate).selVal;
				return null;
            }
            set
            {
				// A value set while ItemTemplate is null is dropped. To affect which node is
				// selected, it has to be set after OnInit and before the tree is data-bound.
				if(ItemTemplate != null)
				{
                	((PageComboTemplate)ItemTemplate).selVal = value;
                	if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]RadTreeComboPages SelectedTreeViewValue SET value: {0}", value), RadTreeComboPagesTrace.Sw.Info);
				}
            }
        }

        /// <summary>
        /// Implements container around the set of RadTreeView's nodes
        /// </summary>
        protected class PageComboTemplate : ITemplate
        {
            /// <summary>
            /// The item the template was instantiated in. Its ComboBoxParent is how the template
            /// reaches the owning control's settings and script names.
            /// </summary>
            protected RadComboBoxItem ComboItem;
            /// <summary>
            /// RadTree1 and div1 stay null until InstantiateIn runs; the outer control reads them
            /// in Visible and OnPreRender.
            /// </summary>
            public RadTreeView      RadTree1;
            public HtmlGenericControl div1;
            public int PortalID = -1;
            public string Skin = String.Empty;
            /// <summary>
            /// Node value to preselect; an empty value lets SelectFirst decide.
            /// </summary>
            public string selVal = String.Empty;

            /// <summary>
            /// Source of the page rows read during data binding.
            /// </summary>
            private PagesDB pagesDB = new PagesDB();

            public PageComboTemplate(int pID, string wskin)
            {
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages PageComboTemplate Ctor PortalID: {0}, Skin: {1}", pID, wskin), RadTreeComboPagesTrace.Sw.Info);

                PortalID = pID;
                // With an empty skin, Skin stays String.Empty and InstantiateIn leaves the tree's
                // skin untouched.
                if (wskin != String.Empty) Skin = wskin;
            }

            protected virtual void InstallDataBinder()
            {
                // The tree is filled only when data binding runs on it, and all page loading
                // happens in this handler.
                RadTree1.DataBinding +=new EventHandler(RadTree1_DataBinding);
            }

            public void InstantiateIn(Control container)
            {
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages PageComboTemplate InstantiateIn BEG container: {0}", container), RadTreeComboPagesTrace.Sw.Info);

                // Only a RadComboBoxItem is accepted because settings are read through its
                // ComboBoxParent; any other container makes this throw.
                if (container is RadComboBoxItem)
                    ComboItem = container as RadComboBoxItem;
                else
                {
                    if (RadTreeComboPagesTrace.Sw.TraceError) Trace.WriteLine(
                        "[E]RadTreeComboPages PageComboTemplate InstantiateIn container is not RadComboBoxItem", RadTreeComboPagesTrace.Sw.Info);
                    throw new Exception("[E]RadTreeComboPages PageComboTemplate InstantiateIn container is not RadComboBoxItem");
                }

                // we create div1 in order to attach StopPropagation handler to it.
                div1 = new HtmlGenericControl("div");
                div1.ID = "div1";
                RadTree1 = new RadTreeView();
                // This ID must match the "RadTree_" plus ClientID name that OnPreRender passes to
                // the drop-down-opened script, which looks the tree up with findControl.
                RadTree1.ID = "RadTree_" + ((RadTreeComboPages)ComboItem.ComboBoxParent).ClientID;
                RadTree1.ClientIDMode = System.Web.UI.ClientIDMode.Predictable;
                RadTree1.Height = ((RadTreeComboPages)ComboItem.ComboBoxParent).Height;
                // Node clicks call the function named by makeScriptName, and OnPreRender registers
                // the script under that same name.
                RadTree1.OnClientNodeClicking = ((RadTreeComboPages)ComboItem.ComboBoxParent).makeScriptName();
				if(Skin != String.Empty) RadTree1.Skin = Skin;
                // Editing, drag and drop and multiple selection are turned off, so a click can
                // only pick one node.
                RadTree1.AllowNodeEditing = false;
                RadTree1.EnableDragAndDrop = false;
                RadTree1.EnableDragAndDropBetweenNodes = false;
                RadTree1.MultipleSelect = false;

                InstallDataBinder();

                // The tree sits inside div1, which OnPreRender wires to StopPropagation.
                div1.Controls.Add(RadTree1);
                container.Controls.Add(div1);

                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages PageComboTemplate InstantiateIn END container: {0}", container), RadTreeComboPagesTrace.Sw.Info);
            }

            /// <summary>
            /// happens before RadTree1 is rendered.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            void RadTree1_DataBinding(object sender, EventArgs e)
            {
                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding BEG sender: {0}", sender), RadTreeComboPagesTrace.Sw.Info);
                RadTreeView rt = (RadTreeView)sender;
                RadTreeComboPages rtp = (RadTreeComboPages)ComboItem.ComboBoxParent;
                // selectFirst is true only when SelectFirst is on and no value is preset, and it
                // is cleared after the first node is selected; autoSelect keeps the starting value
                // for the fallback step. With SelectFirst on and selVal empty, the first kept row
                // is selected; with selVal "7", only the node with value "7" is.
                bool selectFirst = (rtp.SelectFirst) && (String.IsNullOrEmpty(selVal));
                bool autoSelect = selectFirst;
                bool doSelected = !string.IsNullOrEmpty(selVal);
                System.Data.SqlClient.SqlDataReader dr = null;
                try
                {
                    // Rows are handled in the order the reader returns them. A node is attached to
                    // its parent only if the parent's row came earlier and was kept; otherwise it
                    // goes to the root.
                    dr = pagesDB.GetAllPortalPages(PortalID);
                    while (dr.Read())
                    {
                        TELVELORPageFlags tabLayout = 0;
                        // A null TabLayout counts as no flags, so that page is never excluded by
                        // flags.
                        if (dr["TabLayout"] != DBNull.Value)
                        {
                            tabLayout = (TELVELORPageFlags)dr["TabLayout"];
                        }
                        // A row is kept when no exclusion flags are set, the page has no flags, or
                        // the two share no bits. For example, ExcludeFlags 6 and TabLayout 4 share
                        // bit 4, so the page is skipped, while TabLayout 1 would be kept.
                        if (rtp.ExcludeFlags == 0 || tabLayout == 0 || (rtp.ExcludeFlags & tabLayout) == 0)
                        {
                            int pKey = (int)dr["TabID"];
                            // A null parent becomes 0. No node has value "0" during this loop,
                            // because the welcome node is added only afterwards, so such pages
                            // land at the root.
                            int pKeyp = Convert.IsDBNull(dr["ParentTabID"]) ? 0 : (int)dr["ParentTabID"];
                            RadTreeNode nd = new RadTreeNode((string)dr["PageKeyPhrase"], pKey.ToString());
                            RadTreeNode nodep = rt.FindNodeByValue(pKeyp.ToString());
                            nd.AllowDrag = false;
                            nd.AllowDrop = false;
                            nd.AllowEdit = false;
                            // Nodes start expanded so the whole hierarchy is visible when the
                            // drop-down opens.
                            nd.Expanded = true;
                            // Selecting a node also writes its text and value into the combo item,
                            // so the closed combo shows the current page without any client script
                            // running.
                            if ( (doSelected && nd.Value == selVal) || selectFirst)
                            {
                                selectFirst = false;
                                nd.Selected = true;
                                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture,
                                        "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding selected nd.Text: {0}, ComboItem != null: {1}", 
                                        nd.Text, (ComboItem != null) ), RadTreeComboPagesTrace.Sw.Info);

                                if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                                    Trace.WriteLine(
                                        String.Format(CultureInfo.InvariantCulture,
                                                      "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding Combo Ok nd.Text: {0}.", nd.Text),
                                        RadTreeComboPagesTrace.Sw.Info);
                                ComboItem.Text = nd.Text;
                                ComboItem.Value = nd.Value;
                                ComboItem.Selected = true;
                            }
                            if (nodep != null)
                            {
                                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture,
                                        "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding Adding {0} to {1}", nd.Text, nodep.Text),
                                    RadTreeComboPagesTrace.Sw.Info);
                                nodep.Nodes.Add(nd);
                            }
                            else
                            {
                                if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture,
                                        "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding Adding {0} to root", nd.Text),
                                    RadTreeComboPagesTrace.Sw.Info);
                                rt.Nodes.Add(nd);
                            }
                        }
                    }
                    if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding IncludeAdmin: {0}", rtp.IncludeAdmin),
                        RadTreeComboPagesTrace.Sw.Info);
                    if (!rtp.IncludeAdmin)
                    {
                        // The node with value "10" is looked up through the root collection and
                        // removed from it together with its children.
                        RadTreeNode ndAdmin = rt.Nodes.FindNodeByValue("10");
                        if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                            Trace.WriteLine("[V]RadTreeComboPages PageComboTemplate removing Admin Page",
                                            RadTreeComboPagesTrace.Sw.Info);
                        if (ndAdmin != null)
                            rt.Nodes.Remove(ndAdmin);
                    }
                    if (RadTreeComboPagesTrace.Sw.TraceVerbose) Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                            "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding SkipList: [{0}]", rtp.SkipList.ToString()),
                            RadTreeComboPagesTrace.Sw.Info);
                    if (!string.IsNullOrEmpty(rtp.SkipList))
                    {
                        // Each entry is matched anywhere in the tree and removed from its owner's
                        // collection, which also drops its descendants. An entry that matches no
                        // node is ignored.
                        string[] spl = rtp.SkipList.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < spl.Length; i++)
                        {
                            if (!String.IsNullOrEmpty(spl[i]))
                            {
                                RadTreeNode ndSkp = rt.FindNodeByValue(spl[i]);
                                if (ndSkp != null)
                                {
                                    if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                                        Trace.WriteLine(
                                            String.Format(CultureInfo.InvariantCulture,
                                                "[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding Removing PageID: {0}",
                                                spl[i]), RadTreeComboPagesTrace.Sw.Info);
                                    ndSkp.Owner.Nodes.Remove(ndSkp);
                                }
                            }
                        }
                    }

                    // When the automatically chosen page was removed above, the first remaining
                    // root node takes its place, or the welcome entry if the tree is empty.
                    if (autoSelect && rt.FindNodeByValue(ComboItem.Value) == null)
                    {
                        // Example: SelectFirst picked page "3" and SkipList removed it. If roots
                        // remain, selectFirst becomes false and the first root is selected. If the
                        // tree is empty, selectFirst stays true, the combo item is blanked, and
                        // the welcome node can take the selection.
                        selectFirst = rt.Nodes.Count == 0;
                        ComboItem.Text = selectFirst ? String.Empty : rt.Nodes[0].Text;
                        ComboItem.Value = selectFirst ? String.Empty : rt.Nodes[0].Value;
                        ComboItem.Selected = !selectFirst;
                        if (!selectFirst) rt.Nodes[0].Selected = true;
                    }

                    // The welcome node is inserted at index 0 only after filtering, so SkipList,
                    // IncludeAdmin and the fallback above never affect it.
                    if (rtp.IncludeDefaultWelcome)
                    {
                        // get welcome page text
                        string welcomeText = LocalizeHelper.Localize("SITE_WELCOME_PAGE", "Site Welcome Page");

                        // add welcome page node
                        RadTreeNode nd = new RadTreeNode(welcomeText, "0");
                        // selectFirst can be true here only when auto-selection was requested and
                        // the tree ended up empty. Otherwise the welcome node is selected only
                        // when selVal is "0".
                        if ((doSelected && nd.Value == selVal) || selectFirst)
                        {
                            nd.Selected = true;
                            ComboItem.Text = nd.Text;
                            ComboItem.Value = nd.Value;
                            ComboItem.Selected = true;
                        }
                        rt.Nodes.Insert(0, nd);
                    }

                    if (RadTreeComboPagesTrace.Sw.TraceVerbose)
                        Trace.WriteLine("[V]RadTreeComboPages PageComboTemplate RadTree1_DataBinding Ok",
                                        RadTreeComboPagesTrace.Sw.Info);
                }
                catch (Exception ee)
                {
                    if (RadTreeComboPagesTrace.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, 
                            "[E]RadTreeComboPages PageComboTemplate RadTree1_DataBinding ex:{0}", ee), 
                            RadTreeComboPagesTrace.Sw.Info);
                    // The exception is rethrown after tracing, and the finally block closes the
                    // reader whether loading succeeds or fails.
                    throw;
                }
                finally { if (dr != null) dr.Close(); }
            }
        }

    }
}
