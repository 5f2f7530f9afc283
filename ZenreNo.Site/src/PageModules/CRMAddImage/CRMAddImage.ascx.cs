/*
 * Runs a three-step admin wizard that adds an image page to a CRM entity form as an IFrame. In
 * step one the admin picks an entity and an optional existing module. In step two the entity form
 * is shown as a tree, and the admin picks a target tab and section, or leaves the "New Tab" / "New
 * Section" defaults. Step three shows a summary. The update event then creates a portal page, adds
 * a module to it, links that module's settings to the chosen module, and inserts an IFrame
 * pointing at the page into the form. Tab strip tabs and multipage views share indices, and the
 * Next buttons and tab clicks move between them.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
using System.Globalization;
using CrmSdk.CRM4;
using ZenreNo.Helpers;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.UI.WebControls;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMImage.UI.WebControls;
using ZenreNo.Core;
using Telerik.Web.UI;

namespace ZenreNo.PageModules.CRMAddImage {
    /// <summary>
    /// Admin module control. The CRM wrapper it calls through comes from
    /// PortalCrmImageModuleControl.
    /// </summary>
    public class CRMAddImage : PortalCrmImageModuleControl {

        protected ScriptManagerProxy SCMPFastAddPage;
        protected RadFormDecorator FormDecorator1;
        protected RadTabStrip RadTabStrip1;
        protected RadMultiPage RadMultiPage1;
        protected RadPageView RadPageView1;
        protected Literal LitPage1;
        protected RadComboBox RadComboEntities;
        protected Literal Literal2;
        protected RadComboBox ComboModules;
        protected ImageButton BtnNext;
        protected RadPageView PageView2;
        protected Literal Literal1;
        protected RadTreeView RadFormTree;
        protected RadComboBox RadComboTab;
        protected RadComboBox RadComboSection;
        protected ImageButton BtnNext2;
        protected RadPageView PageView3;
        protected System.Web.UI.WebControls.Panel PnSummary;
        protected System.Web.UI.WebControls.ImageButton updateBtn;
        protected System.Web.UI.WebControls.ImageButton ResetBtn;
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;

        /// <summary>
        /// Per-instance cache of entity metadata. Because the control is recreated on each request,
        /// the cache lives for one request only.
        /// </summary>
        private ArrayList _AllEntities;

        public override PortalModuleControl.VersionType ModuleType {
            get { return VersionType.Built_In; }
        }

        public override Boolean AdminModule {
            get { return true; }

        }

        /// <summary>
        /// Fixed identifier this module type reports to the portal.
        /// </summary>
        public override System.Guid GuidID {
            get {
                return new System.Guid("{59490794-4C15-476a-B2AD-1B973258295E}");
            }
        }



        /// <summary>
        /// Returns the cached list when one exists, so the useAll argument only takes effect on the
        /// first call in a request.
        /// </summary>
        private ArrayList GetAllEntities(bool useAll) {
            if (_AllEntities == null) {
                _AllEntities = MetadataCache.GetAllEntities(Wrapper, useAll);
            }
            return _AllEntities;
        }

        /// <summary>
        /// Localized labels that double as markers. FillTreeView seeds each combo with one of them
        /// as an empty-valued item, and the update handler compares combo text against them to
        /// choose the insertion mode. They are resolved once, when the control is constructed.
        /// </summary>
        string StrNewTab = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_NEWTAB", "New Tab");
        string StrNewSection = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_NEWSECTION", "New Section");
        /// <summary>
        /// Constructeur
        /// </summary>
        public CRMAddImage()
            : base() {
            // Sets the validation group that the Page.IsValid check in the update handler works
            // with.
            ValidationGroup = "Main";
        }

        /// <summary>
        /// Page_Load, Activation Handler de la page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e) {
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage Page_Load BEG IsPostBack: {0}", IsPostBack), ModuleTraceSwitch.Sw.Info);
            }
            // Combos are filled only on the first request; on postbacks their items and selection
            // come back from view state.
            if (!IsPostBack) {
                BindComboModules();
                ArrayList als = GetAllEntities(true);
                RadComboEntities.DataTextField = "displayName";
                RadComboEntities.DataValueField = "entityName";
                // The entity list is sorted ascending and case-insensitively by display name.
                // SortItems is called after data binding because sorting applies to items that
                // already exist.
                RadComboEntities.Sort = RadComboBoxSort.Ascending;
                RadComboEntities.SortCaseSensitive = false;
                RadComboEntities.DataSource = als;
                DataBind();
                RadComboEntities.DataBind();
                RadComboEntities.SortItems();
            }
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage Page_Load END IsPostBack: {0}", IsPostBack), ModuleTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// BindComboModules
        /// </summary>
        private void BindComboModules() {
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]CRMAddImage BindComboModules BEG.", PageTraceSwitch.Sw.Info);
            }
            ModulesDB db = new ModulesDB();
            // Module definition whose instances are offered as the settings source for the new
            // Image Book module.
            System.Guid ImgDefGuid = new System.Guid("{D76D2022-5C9F-4923-B187-A65D9DC04A06}");
            try {
                // Looks up modules of that definition in the current portal, passing this module's
                // own ID along.
                ArrayList mods = db.FindModulesByGuid(portalSettings.PortalID, ImgDefGuid, ModuleID);
                ModuleItem nomod = new ModuleItem();
                nomod.Title = "No Module";
                nomod.ID = 0;
                // The placeholder is inserted at index 0 with ID 0. The combo therefore always has
                // an entry, and choosing it makes int.Parse in the update handler yield 0.
                mods.Insert(0, nomod);
                ComboModules.DataTextField = "Title";
                ComboModules.DataValueField = "ID";
                ComboModules.DataSource = mods;
                ComboModules.DataBind();
            }
            catch (Exception ex) {
                if (ModuleTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMAddImage BindComboModules ex : {0}", ex), ModuleTraceSwitch.Sw.Info);
                }
                // The error is traced, then rethrown unchanged so the page's normal error handling
                // still sees it.
                throw;
            }
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine("[V]CRMAddImage BindComboModules END.", PageTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Recherche des sections dans un onglet donnee
        /// </summary>
        /// <param name="TabId"></param>
        /// <param name="ndu"></param>
        private void FindSectionsInTab(string TabId, NodeUtil ndu, bool add) {
            // Walks the form tree depth-first. The add flag is passed by value, so enabling it for
            // one matched tab affects only that tab's subtree. Section nodes are added to the
            // section combo only while add is true.
            for (int i = 0; i < ndu.Nodes.Count; i++) {
                NodeUtil nd = ndu.Nodes[i];
                RadTreeNode riTree = new RadTreeNode(nd.Text);
                if (nd.Type == NodeType.Section) {
                    if (add) {
                        // Strips the label wrapper, for example "Section 'Notes'" becomes "Notes'"
                        // after Replace and "Notes" after Trim.
                        string s1 = nd.Text.Replace("Section '", string.Empty);
                        string t = s1.Trim('\'');
                        // The item value is the id of the section node.
                        RadComboSection.Items.Add(new RadComboBoxItem(t, nd.Id));
                    }
                }
                // On the tab whose Id equals TabId, its children are scanned with add set to true.
                // The loop then breaks, so later siblings at this level are not searched. Outer
                // recursion levels still continue with their own siblings.
                if (nd.Type == NodeType.Tab && TabId == nd.Id) {
                    add = true;
                    FindSectionsInTab(TabId, nd, add);
                    add = false;
                    break;
                }
                else {
                    FindSectionsInTab(TabId, nd, add);
                }
            }
        }

        /// <summary>
        /// FillTreeView
        /// </summary>
        /// <param name="fTree"></param>
        private void FillTreeView(TreeUtil fTree) {
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage FillTreeView BEG fTree: {0}", fTree.Node.Text), ModuleTraceSwitch.Sw.Info);
            }
            // Rebuilds everything derived from the form. The tree and both combos are cleared, so
            // leftovers from a previously chosen entity never mix in.
            RadFormTree.UnselectAllNodes();
            RadFormTree.Nodes.Clear();
            RadTreeNode root = new RadTreeNode(fTree.Node.Text, fTree.Node.Id);
            RadFormTree.Nodes.Add(root);
            root.Expanded = true;
            RadComboTab.ClearSelection();
            RadComboTab.Items.Clear();
            // The "New Tab" entry has an empty value and starts selected. As a result, leaving the
            // combo untouched means "create a new tab" in the update handler. The section combo is
            // seeded the same way.
            RadComboBoxItem rcItem = new RadComboBoxItem(StrNewTab, string.Empty);
            RadComboTab.Items.Add(rcItem);
            rcItem.Selected = true;
            RadComboSection.ClearSelection();
            RadComboSection.Items.Clear();
            rcItem = new RadComboBoxItem(StrNewSection, string.Empty);
            RadComboSection.Items.Add(rcItem);
            rcItem.Selected = true;
            // Recursively adds the form's children under the root and also fills the tab combo
            // with every Tab node it meets.
            FillNodes(root, fTree.Node);
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage FillTreeView END Nodes.Count: {0}", RadFormTree.Nodes.Count), ModuleTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Fill Tree Nodes
        /// </summary>
        /// <param name="nd0"></param>
        /// <param name="ndu"></param>
        private void FillNodes(RadTreeNode nd0, NodeUtil ndu) {
            // Copies the utility tree into the RadTreeView one level at a time. Each node keeps
            // its Id as the tree node value.
            for (int i = 0; i < ndu.Nodes.Count; i++) {
                NodeUtil nd = ndu.Nodes[i];
                RadTreeNode riTree = new RadTreeNode(nd.Text, nd.Id);
                if (nd.Type == NodeType.Tab) {
                    // Turns "Tab 'General'" into "General" for the combo text. The combo value
                    // keeps the node Id, and the update handler passes that Id as tabId.
                    string s1 = nd.Text.Replace("Tab '", string.Empty);
                    string t = s1.Trim('\'');
                    RadComboTab.Items.Add(new RadComboBoxItem(t, nd.Id));
                }

                nd0.Nodes.Add(riTree);
                // Only form and tab nodes are expanded, so sections and their contents show
                // collapsed.
                if (nd.Type == NodeType.Form || nd.Type == NodeType.Tab) {
                    riTree.Expanded = true;
                }
                FillNodes(riTree, nd);
            }
        }

        /// <summary>
        /// FillTree
        /// </summary>
        private void FillTree() {
            // The entity combo's value field is the entity name, so this is the name of the
            // selected entity.
            string entityName = RadComboEntities.SelectedValue;
            // A new form utility is created on every call; nothing about the form is kept between
            // postbacks.
            CrmUtil4Form cu4f = new CrmUtil4Form((CrmWrapper4)Wrapper, entityName);
            cu4f.ExportXml();
            // Each run rebuilds the whole tree and resets both the tab and section combos to their
            // "New" entries.
            TreeUtil fTree = cu4f.BuildTree(true, true);
            FillTreeView(fTree);
        }

        /// <summary>
        /// FillSummary
        /// </summary>
        private void FillSummary(bool init) {
            // Builds one HTML line per choice from localized format strings, using the combos'
            // visible text. Each argument pair fills {0} with the text and {1} with "<br />".
            StringBuilder sb = new StringBuilder();
            string fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUMMARYFMT1", "Entity : {0}{1}");
            sb.AppendFormat(fmt, RadComboEntities.Text, "<br />");
            fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUMMARYFMT3", "Tab : {0}{1}");
            sb.AppendFormat(fmt, RadComboTab.Text, "<br />");
            fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUMMARYFMT4", "Section : {0}{1}");
            sb.AppendFormat(fmt, RadComboSection.Text, "<br />");
            fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUMMARYFMT6", "Click on Update Button to proceed.");
            sb.Append(fmt);
            Literal l = new Literal();
            l.Text = sb.ToString();
            // The literal is added dynamically, so it appears only in this response and is not
            // recreated on later postbacks.
            PnSummary.Controls.Add(l);
        }

        /// <summary>
        /// RadTabStrip1 TabClick
        /// </summary>
        private void RadTabStrip1_TabClick(object sender, RadTabStripEventArgs e) {
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage RadTabStrip1_TabClick  BEG TabIndex: {0}.", e.Tab.TabIndex), ModuleTraceSwitch.Sw.Info);
            }
            // When the currently selected tab's index is greater than the clicked tab's index,
            // nothing is rebuilt. Otherwise tab 1 refills the tree and tab 2 refills the summary.
            if (RadTabStrip1.SelectedTab.Index > e.Tab.Index) {
                return;
            }
            switch (e.Tab.Index) {
                case 1:
                    FillTree();
                    break;
                case 2:
                    FillSummary(true);
                    break;
                default:
                    break;
            }
        }

        private void RadComboTab_SelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs e) {
            // Wraps the selected tab text back into the "Tab '...'" form, which is then passed to
            // FindSectionsInTab as the id to match against node Ids.
            string tabName = String.Format("Tab '{0}'", RadComboTab.SelectedItem.Text);
            // Changing the tab always resets the section list to the "New Section" entry alone, so
            // a section from another tab cannot stay selected.
            RadComboSection.ClearSelection();
            RadComboSection.Items.Clear();
            RadComboBoxItem rcItem = new RadComboBoxItem(StrNewSection, string.Empty);
            RadComboSection.Items.Add(rcItem);
            rcItem.Selected = true;
            if (tabName != StrNewTab) {
                string entityName = RadComboEntities.SelectedValue;
                CrmUtil4Form cu4f = new CrmUtil4Form((CrmWrapper4)Wrapper, entityName);
                cu4f.ExportXml();
                TreeUtil fTree = cu4f.BuildTree(true, true);
                FindSectionsInTab(tabName, fTree.Node, false);
            }
        }

        /// <summary>
        /// Creates the IFrame page and inserts the IFrame into the entity form
        /// </summary>
        private void CRMAddImage_ADNUpdateModule(object sender, ModuleEventArgs e) {
            // Cancelling the event keeps the portal from treating the update as done when
            // validation failed or no module entry is selected.
            if (!Page.IsValid || ComboModules.SelectedIndex == -1) {
                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine("[V]CRMAddImage CRMAddImage_ADNUpdateModule : Page not valid", ModuleTraceSwitch.Sw.Info);
                }
                e.Cancel = true;
                return;
            }
            string entityName;
            try {
                // The entity combo's Text holds the display name, used in titles and messages.
                // SelectedValue holds the entity name that the CRM form utility is built with.
                entityName = RadComboEntities.Text;
                string entityId = RadComboEntities.SelectedValue;
                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage CRMAddImage_ADNUpdateModule BEG Build Entity: {0}", entityId), ModuleTraceSwitch.Sw.Info);
                }

                PagesDB db = new PagesDB();
                // The portal custom setting IMG_IFRAMEPAGEMENU gives the parent page under which
                // the new IFrame page is created.
                int iframePageId = portalSettings.CustomSettings["IMG_IFRAMEPAGEMENU"].ToInt();
                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage CRMAddImage_ADNUpdateModule IFramePageId: {0}", iframePageId), ModuleTraceSwitch.Sw.Info);
                }
                // The page and its module are written to the portal database before the CRM form
                // is changed. The failure paths below do not remove them.
                int newPageId = db.AddPage(portalSettings.PortalID, iframePageId, string.Format("IFrame for {0}", entityName),
                    "DefaultSkin", 10, 3, 0, 0, 0, 0, 0, DBAllUser);
                ModulesDB mdb = new ModulesDB();
                // Looks up the module definition to instantiate on the new page from a fixed GUID,
                // then adds one module of it to the page's "contentpane".
                Int32 modDefId = mdb.GetModuleDefinitionByGuid(portalSettings.PortalID, new Guid("{661EC290-CADF-4341-976F-854D366B0C3B}"));
                Int32 newModuleId = mdb.AddModule(newPageId, 1, 0, "contentpane", string.Format("Image Book for {0}", entityName), modDefId,
                    0, DBAdmin2, DBAllUser2, DBAdmin2, DBAdmin2,
                    DBAdmin2, DBAdmin2, DBAdmin2, false, false);

                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage CRMAddImage_ADNUpdateModule created moduleDefId: {0}, ModuleID: {1}.", modDefId, newModuleId), ModuleTraceSwitch.Sw.Info);
                }

                // Links the new module's settings to the module chosen in step one. The
                // placeholder's value 0 is passed as is.
                mdb.UpdateModuleSettingsID(newModuleId, int.Parse(ComboModules.SelectedValue));
                string tabName = RadComboTab.Text;
                string sectionName = RadComboSection.Text;
                string tabId = RadComboTab.SelectedValue;
                string sectionId = RadComboSection.SelectedValue;

                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage CRMAddImage_ADNUpdateModule PageId: {0}, Tab: {1}, Section: {2}, ,TabId: {3}, SectionId: {4}", newPageId, tabName, sectionName, tabId, sectionId), ModuleTraceSwitch.Sw.Info);
                }

                // The IFrame URL points at the new page and carries ucrm=1 as a custom attribute.
                string newURl = HttpUrlBuilder.BuildUrlWithCustomAttributes(newPageId, string.Format("{0}=1", "ucrm"));
                if (ModuleTraceSwitch.Sw.TraceVerbose) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage CRMAddImage_ADNUpdateModule Url: {0}", newURl), ModuleTraceSwitch.Sw.Info);
                }
                CrmUtil4Form cu4f = new CrmUtil4Form((CrmWrapper4)Wrapper, entityId);
                cu4f.entityDisplayName = entityName;

                bool success = false;
                // Picks the insertion mode from the combo text. When the tab text equals the "New
                // Tab" label, a new tab is created. Otherwise, when the section text equals "New
                // Section", a new section is made in tabId. In all other cases the IFrame goes
                // into the existing sectionId.
                if (tabName == StrNewTab) {
                    success = cu4f.AddNewIframe(newURl, true);
                }
                else if (sectionName == StrNewSection) {
                    success = cu4f.AddNewIframe(tabId, newURl, true);
                }
                else {
                    success = cu4f.AddNewIframe(tabId, sectionId, newURl, true);
                }
                if (success) {
                    // On success the summary is re-rendered, followed by the LCID and the tab,
                    // section and control names reported by the form utility.
                    FillSummary(false);
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("LCID : {0}{1}{1}", cu4f.LCID, "<br />");
                    string fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUCCESSMSGFMT1", "IFrame successfully Created in Tab: {0}, Section: {1}, Control: {2}.<br />");
                    sb.AppendFormat(fmt, cu4f.iFrameTabName, cu4f.iFrameSectionName, cu4f.iFrameName);
                    fmt = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "CRMADDIMAGE_SUCCESSMSGFMT2", "Entity {0} published.");
                    sb.AppendFormat(fmt, entityName);
                    Literal l1 = new Literal();
                    l1.Text = sb.ToString();
                    PnSummary.Controls.Add(l1);
                    // Disabling Update stops the same wizard run from creating a second page and
                    // IFrame. The Reset button turns it back on.
                    updateBtn.Enabled = false;
                }
                else {
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("Error creating IFrame : {0}", "");
                    Literal l2 = new Literal();
                    l2.Text = sb1.ToString();
                    PnSummary.Controls.Add(l2);
                }
            }

            catch (System.Web.Services.Protocols.SoapException ex) {
                if (ModuleTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMAddImage CRMAddImage_ADNUpdateModule soap ex :{0}", ex), ModuleTraceSwitch.Sw.Info);
                }
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Error: <br />{0}<br />", ErrorCodes.GetErrorMessage(ex));
                PnSummary.Controls.Add(new System.Web.UI.LiteralControl((sb.ToString())));
                e.Cancel = true;
                return;
            }
            catch (Exception ex) {
                if (ModuleTraceSwitch.Sw.TraceError) {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMAddImage CRMAddImage_ADNUpdateModule ex :{0}", ex), ModuleTraceSwitch.Sw.Info);
                }
                throw;
            }
        }

        /// <summary>
        /// ResetBtn_Click
        /// </summary>
        private void ResetBtn_Click(object sender, ImageClickEventArgs e) {
            // Returns the wizard to step one and disables steps two and three, so they must be
            // reached again through Next. The entity and module combos keep their selection, while
            // the tree and the tab and section combos are emptied.
            PnSummary.Controls.Clear();
            RadTab newTab = RadTabStrip1.Tabs[0];
            newTab.Enabled = true;
            newTab.Selected = true;

            RadPageView newPage = RadMultiPage1.PageViews[0];
            newPage.Selected = true;

            newTab = RadTabStrip1.Tabs[1];
            newTab.Enabled = false;

            newTab = RadTabStrip1.Tabs[2];
            newTab.Enabled = false;

            RadFormTree.UnselectAllNodes();
            RadFormTree.Nodes.Clear();
            RadComboTab.ClearSelection();
            RadComboTab.Items.Clear();
            RadComboSection.ClearSelection();
            RadComboSection.Items.Clear();
            updateBtn.Enabled = true;
        }

        /// <summary>
        /// BtnNext_Click
        /// </summary>
        private void BtnNext_Click(object sender, ImageClickEventArgs e) {
            // The Next handler is shared by both Next buttons. It enables and selects the
            // following tab and page view at tabIndex + 1, then fills that step. From step 0 it
            // builds the tree; from step 1 it builds the summary.
            int tabIndex = RadTabStrip1.SelectedIndex;
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage BtnNext_Click  BEG TabIndex: {0}.", tabIndex), ModuleTraceSwitch.Sw.Info);
            }
            RadTab newTab = RadTabStrip1.Tabs[tabIndex + 1];
            newTab.Enabled = true;
            newTab.Selected = true;

            RadPageView newPage = RadMultiPage1.PageViews[tabIndex + 1];
            newPage.Selected = true;

            if (tabIndex == 0) {
                FillTree();
            }
            else if (tabIndex == 1) {
                FillSummary(true);
            }
            if (ModuleTraceSwitch.Sw.TraceVerbose) {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMAddImage BtnNext_Click  END New Tab Index: {0}.", newTab.Index), ModuleTraceSwitch.Sw.Info);
            }
        }


        /// <summary>
        /// Button skins depend on the neutral culture, for example "fr" gives "Update_fr". ASP.NET
        /// only accepts SkinID changes during PreInit, which is why they are set here.
        /// </summary>
        public override void Page_PreInit(Object sender, EventArgs e) {
            base.Page_PreInit(sender, e);
            string curLcid = LocalizeHelper.GetCurrentNeutralCultureName();
            updateBtn.SkinID = "Update_" + curLcid;
            ResetBtn.SkinID = "Reset_" + curLcid;
            BtnNext.SkinID = "setupnext_" + curLcid;
            BtnNext2.SkinID = "setupnext_" + curLcid;
        }


        /// <summary>
        /// Wiring handlers first means they are in place before base.OnInit runs and before Load
        /// and the update event are raised.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // Ne pas supprimer l'appel initialisation des composants
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Both Next buttons share one click handler, which tells the steps apart by the tab
        /// strip's selected index.
        /// </summary>
        private void InitializeComponent() {
            Load += new EventHandler(this.Page_Load);
            ADNUpdateModule += new PortalModuleEventHandler(this.CRMAddImage_ADNUpdateModule);
            ResetBtn.Click += new ImageClickEventHandler(this.ResetBtn_Click);
            RadTabStrip1.TabClick += new RadTabStripEventHandler(this.RadTabStrip1_TabClick);
            BtnNext.Click += new ImageClickEventHandler(this.BtnNext_Click);
            BtnNext2.Click += new ImageClickEventHandler(this.BtnNext_Click);
            RadComboTab.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.RadComboTab_SelectedIndexChanged);
        }
    }
}
