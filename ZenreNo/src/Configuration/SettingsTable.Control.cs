/*
 * Renders a dictionary of setting items as a tabbed editing form: one tab and page view per group,
 * and one table row per setting holding a help icon, a label, the item's own edit control and any
 * validators. The dictionary is loaded lazily by the DataSource getter, which picks it by
 * TableType from the hosting page or the portal settings, or asks a NeedDataSource handler for it.
 * During OnInit, EnsureChildControls leads through CreateControlHierarchy to ProcessDataSource,
 * which sorts keys by group and order, and then to CreateGroupingTabs, which builds the controls
 * and records each edit control in EditControls under its setting key. DataBind pushes item values
 * into those controls and UpdateControls reads them back. OnLoad registers ajax dependencies and
 * tooltip targets with the host page, and OnUnload detaches validators and resets the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.UI.DataTypes;
using ZenreNo.Settings;
using ZenreNo.Helpers;


namespace ZenreNo.Configuration
{
    /// <summary>
    /// Is a naming container, so the FindControl lookup of validators in OnUnload searches the
    /// children this control builds.
    /// </summary>
    public class SettingsTable :
        WebControl,
    INamingContainer

	{
        #region Members.
        public int ObjectID = -1;

        /// <summary>
        /// View-state key for the number of settings built. CreateChildControls treats a missing
        /// entry as a first build and then asks CreateControlHierarchy to store the count.
        /// </summary>
        private const string strCtrlCount = "CtrlCount";
        #endregion Members.

        #region private Fields
        /// <summary>
        /// Maps setting key to edit control. Only rows whose edit control was obtained without
        /// error are added. UpdateControls and BindChildControls walk this table, and the
        /// EditControls property creates it on first access.
        /// </summary>
        private Hashtable _editControls;
        /// <summary>
        /// Chooses which source the DataSource getter loads when nothing has been assigned. Once a
        /// dictionary has been resolved, changing this value has no further effect.
        /// </summary>
        private SettingsTableType _TableType = SettingsTableType.Module;
        private bool _UseFieldSet = true;
        private bool _UseLegend = true;
        /// <summary>
        /// Width in pixels of the spacer div placed after the tab strip. It is used only with
        /// VerticalLeft orientation, and 0 leaves it out. The default 2 renders as a style width of
        /// 2px.
        /// </summary>
        private int _VSeparator = 2;
        private Telerik.Web.UI.TabStripAlign _Align;
        private Telerik.Web.UI.TabStripOrientation _Orientation;
        /// <summary>
        /// The G-prefixed padding and spacing apply to the outer layout table. The unprefixed pair
        /// below applies to each group's inner table.
        /// </summary>
        private int _GCellPadding;
        private int _GCellSpacing;
        private int _CellPadding;
        private int _CellSpacing;

        /// <summary>
        /// When true, the outer container is a Panel. Otherwise it is a div with class
        /// tabPanelGroup and display block.
        /// </summary>
        private bool _UseGenPanel;

        private bool _UseToolTips = true;

        /// <summary>
        /// Help images that have a description, collected while rows are built during OnInit.
        /// OnLoad registers them with the host page as tooltip targets on the first request only.
        /// </summary>
        private List<Control> TarGetToolTips = new List<Control>();

        /// <summary>
        /// Cached cast of Page to ADNPage. The Page setter clears it so it is derived again from
        /// the new page.
        /// </summary>
        private ADNPage _SettingsParentPage;

        private bool _UseAjax = true;

        /// <summary>
        /// Copied to the tab strip's CausesValidation when the strip is built.
        /// </summary>
        private bool _CausesValidation;

        /// <summary>
        /// Unit.Empty here means not set. The getters then substitute a Config value chosen by
        /// orientation and keep it in the field, so the fallback is computed only once.
        /// </summary>
        private System.Web.UI.WebControls.Unit _MPWidth = System.Web.UI.WebControls.Unit.Empty;
        private System.Web.UI.WebControls.Unit _MPHeight = System.Web.UI.WebControls.Unit.Empty;
        private System.Web.UI.WebControls.Unit _TabWidth = System.Web.UI.WebControls.Unit.Empty;
        private System.Web.UI.WebControls.Unit _TabHeight = System.Web.UI.WebControls.Unit.Empty;

        /// <summary>
        /// Filled by the DataSource getter or by direct assignment. While it is non-null, the
        /// getter no longer looks at TableType.
        /// </summary>
        private SettingsDictionary _DataSource;

        #endregion



        #region Public properties

        /// <summary>
        /// Kind of settings managed by this control.
        /// </summary>
        [Bindable(true)]
        [DefaultValue("Module")]
        [Description("Kind of settings managed by this table, determine the default datasource.")]
        [Category("Behavior")]
        public SettingsTableType TableType
        {
            get { return _TableType; }
            set { _TableType = value; }
        }


        [DefaultValue("true")]
        [Description("Should the PageView use fieldset html tag to enclose content.")]
        [Category("Behavior")]
        [Bindable(true)]
        public bool UseFieldSet
        {
            get { return _UseFieldSet; }
            set { _UseFieldSet = value; }
        }

        [Bindable(true)]
        [Description("Should the PageView use legend html tag to enclose content.")]
        [Category("Behavior")]
        [DefaultValue("true")]
        public bool UseLegend
        {
            get { return _UseLegend; }
            set { _UseLegend = value; }
        }



        /// <summary>
        /// Allows to transfer to RadTabStrip this parameter:     center, justify, left, right.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("TabStripAlign.Left")]
        [Description("Allows to transfer to RadTabStrip this parameter: center, justify, left, right.")]
        public Telerik.Web.UI.TabStripAlign Align
        {
            get { return _Align; }
            set { _Align = value; }
        }

        /// <summary>
        /// Allows to transfer to RadTabStrip this parameter: HorizontalTop, HorizontalBottom,VerticalLeft,VerticalRight.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("TabStripOrientation.HorizontalTop")]
        [Description(" Allows to transfer to RadTabStrip this parameter: HorizontalTop, HorizontalBottom,VerticalLeft,VerticalRight.")]
        public Telerik.Web.UI.TabStripOrientation Orientation
        {
            get { return _Orientation; }
            set { _Orientation = value; }
        }

        public int GCellPadding
        {
            get { return _GCellPadding; }
            set { _GCellPadding = value; }
        }

        public int GCellSpacing
        {
            get { return _GCellSpacing; }
            set { _GCellSpacing = value; }
        }

        public int VSeparator
        {
            get { return _VSeparator; }
            set { _VSeparator = value; }
        }

        public int CellPadding
        {
            get { return _CellPadding; }
            set { _CellPadding = value; }
        }

        public int CellSpacing
        {
            get { return _CellSpacing; }
            set { _CellSpacing = value; }
        }

        [Bindable(true)]
        [Description("Force usage of an .Net Panel to contain all controls when set true.")]
        [Category("Behavior")]
        [DefaultValue("false")]
        public bool UseGenPanel
        {
            get { return _UseGenPanel; }
            set { _UseGenPanel = value; }
        }


        /// <summary>
        /// Reassigning Page drops the cached ADNPage, so the next SettingsParentPage access
        /// re-derives it from the new page.
        /// </summary>
        public override Page Page
        {
            get
            {
                return base.Page;
            }
            set
            {
                base.Page = value;
                _SettingsParentPage = null;
            }
        }

        private ADNPage SettingsParentPage
        {
            get
            {

                // The cast is cached only when Page is an ADNPage. Otherwise null is returned and
                // the test repeats on every access, so a Page that becomes an ADNPage later is
                // still picked up.
                if (_SettingsParentPage == null && Page is ZenreNo.UI.ADNPage)
                {

                    _SettingsParentPage = (ADNPage)Page;
                }
                return _SettingsParentPage;

            }
        }

        [Description("When true, all settings item that require a postback are entered in the RadAjaxManer with tehre dependency to do Asynch postBack.")]
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("true")]
        public bool UseToolTips
        {
            get { return _UseToolTips; }
            set { _UseToolTips = value; }
        }

        [Category("Behavior")]
        [Bindable(true)]
        [Description("When true, all settings item that require a postback are entered in the RadAjaxManer with tehre dependency to do Asynch postBack.")]
        [DefaultValue("true")]
        public bool UseAjax
        {
            get { return _UseAjax; }
            set { _UseAjax = value; }
        }

        [Category("Behavior")]
        [DefaultValue("false")]
        [Description("Should the tabStrip posting cause validation.")]
        [Bindable(true)]
        public bool CausesValidation
        {
            get { return _CausesValidation; }
            set { _CausesValidation = value; }
        }


        [Description("The width for the multipage.")]
        [DefaultValue("Unit.Empty")]
        [Bindable(true)]
        [Category("Behavior")]
        public System.Web.UI.WebControls.Unit MPWidth
        {
            get
            {
                
                // Example: with Orientation VerticalLeft and nothing assigned, the first read
                // stores Config.SettingsGroupingVertWidth. A later switch to a horizontal
                // orientation keeps that width until Unit.Empty is assigned again.
                if (_MPWidth == System.Web.UI.WebControls.Unit.Empty)
                {
                    if (IsVertical )
                    {
                        _MPWidth = Config.SettingsGroupingVertWidth ;
                    }
                    else
                    {
                        _MPWidth = Config.SettingsGroupingWidth;
                    }
                }
                return _MPWidth;
            }
            set { _MPWidth = value; }
        }


        [Description("The height for the multipage.")]
        [Category("Behavior")]
        [DefaultValue("Unit.Empty")]
        [Bindable(true)]
        public System.Web.UI.WebControls.Unit MPHeight
        {
            get
            {
                // Same lazy fallback as MPWidth, using the Config height values.
                // CreateGroupingTabs applies a non-zero result to the multipage and to each page
                // view, and then gives fieldsets 100% height.
                if (_MPHeight == System.Web.UI.WebControls.Unit.Empty)
                {
                    if (IsVertical)
                    {
                        _MPHeight = Config.SettingsGroupingVertHeight ;
                    }
                    else
                    {
                        _MPHeight = Config.SettingsGroupingHeight ;
                    }
                }
                return _MPHeight;
            }
            set { _MPHeight = value; }
        }




        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("Unit.Empty")]
        [Description("The tabstrip width.")]
        public System.Web.UI.WebControls.Unit TabWidth
        {
            get
            {
                
                // Same lazy fallback as the multipage sizes, using the Config tab width values. A
                // zero or empty result leaves the strip's own width untouched.
                if (_TabWidth == System.Web.UI.WebControls.Unit.Empty)
                {
                    if (IsVertical )
                    {
                        _TabWidth = Config.SettingsGroupingTabVertWidth ;

                    }
                    else
                    {
                        _TabWidth = Config.SettingsGroupingTabWidth;
                    }
                }
                return _TabWidth;

            }
            set { _TabWidth = value; }
        }

        [DefaultValue("Unit.Empty")]
        [Category("Behavior")]
        [Description("The height for the tabstrip.")]
        [Bindable(true)]
        public System.Web.UI.WebControls.Unit TabHeight
        {
            get
            {
                // Falls back to the Config tab height that matches the orientation. Like the
                // others, it is stored on first read, so later orientation changes do not alter
                // it.
                if (_TabHeight == System.Web.UI.WebControls.Unit.Empty)
                {
                    if ( IsVertical) 
                    {
                        _TabHeight = Config.SettingsGroupingTabVertHeight ;
                    }
                    else
                    {
                        _TabHeight = Config.SettingsGroupingTabHeight;
                    }
                }

                return _TabHeight;
            }
            set { _TabHeight = value; }
        }








        [Browsable(false)]
        public bool IsVertical
        {
            get
            {
                // Only the two vertical orientations count, so HorizontalTop and HorizontalBottom
                // give false. The result selects the Config fallbacks above and the one-cell or
                // two-row layout in CreateGroupingTabs.
                return Orientation == Telerik.Web.UI.TabStripOrientation.VerticalLeft || Orientation == Telerik.Web.UI.TabStripOrientation.VerticalRight;
            }
        }


        /// <summary>
        /// key to create tag.
        /// </summary>
        [Browsable(false)]
        protected override HtmlTextWriterTag TagKey
        {
            get
            {

                // Renders the control's outer tag as a div instead of the span a WebControl uses
                // by default.
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Datasource containing Settings.
        /// </summary>
        [Browsable(false)]
        public SettingsDictionary DataSource
        {
            get
            {

                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataSource Get TableType: {0}, is null: {1}",
                        TableType, _DataSource == null), SettingsTableTrace.Sw.Info);
                }
                // In the designer no settings are loaded. Returning null makes DataBind treat the
                // table as having nothing to bind.
                if (DesignMode )
                {
                    return null;
                }



                // Resolution runs only while the field is null. If every path leaves it null, the
                // next access tries all of them again.
                if (_DataSource == null)
                {
                    try
                    {

                        // The current portal settings are read from the request's item bag under
                        // key PortalSettings. The Site and Portal cases dereference them, so they
                        // must be present for those table types.
                        PortalSettings portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];

                        switch (TableType)
                        {
                            case SettingsTableType.Module:
                                // Module settings come only from a StdAuxPage host. On any other
                                // host the source stays null and is left to a NeedDataSource
                                // handler.
                                if (SettingsParentPage != null && SettingsParentPage is StdAuxPage)
                                {                                    
                                    _DataSource = ((StdAuxPage)(SettingsParentPage)).moduleSettingsDic;
                                }
                                break;

                            case SettingsTableType.Page:
                                {
                                    // Page settings come from the host ADNPage's Settings. Without
                                    // an ADNPage host, nothing is resolved here.
                                    if (SettingsParentPage != null)
                                    {
                                        _DataSource = SettingsParentPage.Settings;
                                    }
                                    
                                    break;

                                }
                            // Site settings are the current portal's custom settings, independent
                            // of any request parameter.
                            case SettingsTableType.Site :
                                {
                                    _DataSource = portalSettings.CustomSettings;
                                    break;
                                }

                            case SettingsTableType.Portal:
                                {
                                    // Use the portal given in the request instead of the current portal.

                                    int PortalID = -1;
                                    // A PortalID request parameter can point at another portal.
                                    // Example: current portal 0 and PortalID=3 load new
                                    // PortalSettings(3).CustomSettings, while PortalID=0 or no
                                    // parameter keeps the current portal's. Non-numeric text makes
                                    // int.Parse throw, which the catch below traces and rethrows.
                                    object key = Page.Request.Params["PortalID"];
                                    if ( key != null)
                                    {                                    
                                        PortalID = int.Parse(key.ToString()) ;
                                    }

                                    _DataSource = portalSettings.CustomSettings;
                                    if (PortalID != -1 && PortalID != portalSettings.PortalID)
                                    {
                                        PortalSettings portalSettingsEx = new PortalSettings(PortalID);
                                        _DataSource = portalSettingsEx.CustomSettings;
                                    }                                    
                                    break;
                                }
                            case SettingsTableType.NewPage:
                                {
                                    if (SettingsParentPage != null)
                                    {
                                        // NewPage settings are a duplicate of the active page's
                                        // custom settings, taken from the host page's portal
                                        // settings. Nothing is resolved without an ADNPage host.
                                        _DataSource = SettingsParentPage.portalSettings.ActivePageSettings.GetDupPageCustomSettings();
                                    }

                                    break;
                                }
                            // Custom resolves nothing here. The dictionary must come from an
                            // assigned value or from a NeedDataSource handler.
                            case SettingsTableType.Custom:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {

                        if (SettingsTableTrace.Sw.TraceError)
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable DataSource Get ex: {0}",
                                ex), SettingsTableTrace.Sw.Info);
                        }
                        // The exception is traced and rethrown unchanged, so callers such as
                        // ProcessDataSource or DataBind receive the original error.
                        throw;
                    } 
                    if (SettingsTableTrace.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataSource Get NeedDataSource != null: {0}",
                            NeedDataSource != null), SettingsTableTrace.Sw.Info);
                    }
                    // Raised only when no source was found. The getter returns the field after the
                    // call, so the handler must assign DataSource on the sender. With no handler,
                    // or a handler that assigns nothing, null is returned.
                    if (_DataSource == null && NeedDataSource != null)
                    {

                        SettingsTableEventArgs args = new SettingsTableEventArgs(this);

                        NeedDataSource(this, args);
                    }

                    if (_DataSource != null && SettingsTableTrace.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataSource Get TableType: {0}, Count: {1}",
                            TableType, _DataSource.Count), SettingsTableTrace.Sw.Info);
                    }

                }

                return _DataSource;
            }
            set
            {

                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataSource Set IsNull: {0}",
                        value == null), SettingsTableTrace.Sw.Info);
                    if ( value != null)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataSource Set Count: {0}",
                        value.Count), SettingsTableTrace.Sw.Info);
                    }
                }

                // Assigning replaces whatever was resolved. The cached OrderedSettings is kept, so
                // an assignment after the first build does not reorder or rebuild the rows.
                _DataSource = value;
            }
        }
        #endregion Modifiable Properties





        #region Protected and private properties

        [Browsable(false)]
        protected Hashtable EditControls
        {
            get
            {
                // Created on first access. It is never cleared, so entries persist for the
                // lifetime of the control instance.
                if (_editControls == null)
                {
                    _editControls = new Hashtable();

                }

                return _editControls;

            }

        }
        #endregion protected and private properties

        #region Events

        /// <summary>
        /// Raised by the DataSource getter when TableType yields no dictionary. Handlers supply one
        /// by assigning DataSource.
        /// </summary>
        public event SettingsTableEventHandler NeedDataSource;
        /// <summary>
        /// Raised by UpdateControls after an item has read its value from its edit control.
        /// </summary>
        public event UpdateControlEventHandler UpdateControl;
        /// <summary>
        /// Raised once a row's edit control has been obtained and renamed, before it is placed in
        /// its cell.
        /// </summary>
        public event SettingsTableItemEventHandler ItemCreated;
        /// <summary>
        /// Raised by BindChildControls after each item's DataBind.
        /// </summary>
        public event SettingsTableItemEventHandler ItemDataBound;
        /// <summary>
        /// Raised for SettingsTableItemCommandEventArgs that child controls bubble up.
        /// </summary>
        public event SettingsTableItemCommandEventHandler ItemCommand;

        #endregion Events


        #region public methods

        /// <summary>
        /// Copies posted values from the edit controls back into the setting items. Each control is
        /// matched to its item through its ID, which CreateOneSettingRow set to the setting key.
        /// Items with StatusOk false or marked isDependant are skipped. A control whose ID is
        /// missing from the dictionary is only traced, whereas BindChildControls throws in the same
        /// case.
        /// </summary>
        public void UpdateControls()
        {

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable UpdateControls BEG Keys.Count: {0}",
                    EditControls.Keys.Count), SettingsTableTrace.Sw.Info);

            }
            try
            {

                Control editControl;
                SettingItem currentItem;
                foreach (string currentSetting in EditControls.Keys)
                {
                    if (!string.IsNullOrEmpty(currentSetting))
                    {
                        editControl = (Control)EditControls[currentSetting];
                        // Reading the DataSource property here triggers lazy loading. After that
                        // the field is read directly.
                        if (!string.IsNullOrEmpty(editControl.ID) && DataSource.ContainsKey(editControl.ID))
                        {
                            currentItem = _DataSource[editControl.ID];

                            if (SettingsTableTrace.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable UpdateControls ReadData key: {0}, currentItem.EnglishName: {1}, StatusOk: {2}, isDependant: {3}.",
                                    currentSetting, currentItem.EnglishName, currentItem.StatusOk, currentItem.isDependant), SettingsTableTrace.Sw.Info);
                            }

                            // Dependent items are neither read nor reported through UpdateControl.
                            if (currentItem.StatusOk && !currentItem.isDependant)
                            {
                                currentItem.ReadData(editControl);

                                if (SettingsTableTrace.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable UpdateControls key: {0}, currentItem.EnglishName: {1}, currentItem.Value: {2}",
                                        currentSetting,
                                        currentItem.EnglishName,
                                        currentItem.Value), SettingsTableTrace.Sw.Info);
                                }

                                OnUpdateControl(new SettingsTableItemEventArgs(currentItem, TableType)); ;
                            }

                        }
                        else
                        {
                            if (SettingsTableTrace.Sw.TraceError)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable UpdateControls key='{0}' no Setting.",
                                    currentSetting), SettingsTableTrace.Sw.Info);

                            }

                        }
                    }
                }


            }
            catch (Exception ex)
            {

                if (SettingsTableTrace.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable UpdateControls ex: {0}", ex), SettingsTableTrace.Sw.Info);
                }
                // Failures are traced and rethrown, so a single bad item stops the remaining items
                // from being read.
                throw;
            }


            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable UpdateControls END.", SettingsTableTrace.Sw.Info);
            }




        }

        #endregion




        #region protected overridable methods

        /// <summary>
        /// Overridable hook for subclasses. The base version raises UpdateControl only when a
        /// handler is attached.
        /// </summary>
        protected virtual void OnUpdateControl(SettingsTableItemEventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnUpdateControl CurrentItem: {0}",
                    e.CurrentItem.EnglishName), SettingsTableTrace.Sw.Info);
            }

            if (this.UpdateControl != null)
            {
                UpdateControl(this, e);
            }
        }

        /// <summary>
        /// Called from CreateOneSettingRow during the build. Subclasses can override it to adjust
        /// the edit control before it is placed in its cell.
        /// </summary>
        protected virtual void OnItemCreated(SettingsTableItemEventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnItemCreated CurrentItem: {0}",
                    e.CurrentItem.EnglishName), SettingsTableTrace.Sw.Info);
            }

            if (this.ItemCreated != null)
            {
                ItemCreated(this, e);
            }
        }

        /// <summary>
        /// Called from BindChildControls after an item's value has been bound to its control. The
        /// event is raised only if a handler is attached.
        /// </summary>
        protected virtual void OnItemDataBound(SettingsTableItemEventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnItemDataBound CurrentItem: {0}",
                    e.CurrentItem.EnglishName), SettingsTableTrace.Sw.Info);
            }

            if (this.ItemDataBound != null)
            {
                ItemDataBound(this, e);
            }

        }

        /// <summary>
        /// Called from OnBubbleEvent with the command args unchanged. The event is raised only if a
        /// handler is attached.
        /// </summary>
        protected virtual void OnItemCommand(SettingsTableItemCommandEventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnItemCommand Item: {0}",
                    e.Item.EnglishName), SettingsTableTrace.Sw.Info);
            }

            if (this.ItemCommand != null)
            {
                ItemCommand(this, e);
            }
        }



        #endregion

        #region protected control events

        /// <summary>
        /// Handles only SettingsTableItemCommandEventArgs: it raises ItemCommand and returns true,
        /// which stops further bubbling. Any other args return false, so ASP.NET passes them on to
        /// the parent control.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            bool isSettingCmd = args is SettingsTableItemCommandEventArgs;

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnBubbleEvent BEG isSettingCmd: {0}",
                    isSettingCmd), SettingsTableTrace.Sw.Info);
            }

            if (isSettingCmd)
            {
                OnItemCommand((SettingsTableItemCommandEventArgs)args);
                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SettingsTable OnBubbleEvent END True.", SettingsTableTrace.Sw.Info);
                }
                return true;
            }

            return false;
        }



        protected override void CreateChildControls()
        {

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateChildControls BEG ChildControlsCreated: {0}",
                    ChildControlsCreated), SettingsTableTrace.Sw.Info);
            }

            // Builds at most once per request. ChildControlsCreated is set by
            // CreateControlHierarchy outside design mode.
            if (!ChildControlsCreated)
            {
                // The cast to a nullable int gives null when the key is absent instead of
                // throwing. A missing entry means the count is stored after building, and a
                // present entry is not rewritten.
                int? ctrlCount = (int?)ViewState[strCtrlCount];

                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateChildControls CtrlCount defined: {0}",
                        ctrlCount.HasValue), SettingsTableTrace.Sw.Info);
                }

                CreateControlHierarchy(!ctrlCount.HasValue);
            }
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable CreateChildControls END.", SettingsTableTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Adds tracing around the base implementation only. Control state and child state are
        /// restored by the base.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable LoadViewState BEG savedState: {0}",
                    savedState), SettingsTableTrace.Sw.Info);
            }
            base.LoadViewState(savedState);

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable LoadViewState END.", SettingsTableTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Adds tracing around the base implementation. With verbose tracing, every view-state key
        /// and value is listed before saving.
        /// </summary>
        protected override object SaveViewState()
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable SaveViewState BEG ID: {0}, ViewState.Count: {1}",
                    ID, ViewState.Count), SettingsTableTrace.Sw.Info);
                foreach (string key in ViewState.Keys  )
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable SaveViewState key: '{0}', value: '{1}'",
                        key, ViewState[key]), SettingsTableTrace.Sw.Info);
 
                }
            }
            object retObject = base.SaveViewState();
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable SaveViewState END.", SettingsTableTrace.Sw.Info);
            }
            return retObject;
        }

        /// <summary>
        /// Traces whether tracking was already on, then defers to the base implementation.
        /// </summary>
        protected override void TrackViewState()
        {

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable TrackViewState BEG IsTrackingViewState: {0}.",
                    IsTrackingViewState), SettingsTableTrace.Sw.Info);
            }
            base.TrackViewState();
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable TrackViewState END.", SettingsTableTrace.Sw.Info);
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnUnload BEG  _DataSource null: {0}",
                    _DataSource == null), SettingsTableTrace.Sw.Info);
            }

            // Returns at once when no dictionary was loaded or no controls were built, since there
            // is nothing to detach.
            if (_DataSource == null || !ChildControlsCreated)
            {
                return;
            }
            
            SettingItem currentItem;
            string validatorid;
            Control foundControl;

            foreach (string currentSetting in _DataSource.Keys)
            {

                currentItem = _DataSource[currentSetting];
                // Items without an InnerControl are left untouched.
                if ( currentItem.InnerControl != null )
                {
                    if (currentItem.Required && currentItem.Ok4Validators)
                    {
                        // Uses the pattern CreateOneSettingRow gives required validators: control
                        // ID plus _req_validator. For example, a control ID Title gives
                        // Title_req_validator.
                        validatorid = currentItem.InnerControl.ID + "_req_validator";                        
                        foundControl = FindControl(validatorid);
                        if (foundControl != null && foundControl is RequiredFieldValidator)
                        {
                            if (SettingsTableTrace.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnUnload validator found: {0}",
                                    validatorid), SettingsTableTrace.Sw.Info);
                            } 
                            ((RequiredFieldValidator)foundControl).ControlToValidate = string.Empty;
                            ((RequiredFieldValidator)foundControl).Enabled = false;
                        }
                    }
                    // Called for every item with an InnerControl, whether or not it had a
                    // validator.
                    currentItem.ResetControl();
                }
            }
            base.OnUnload(e);
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable OnUnload END.", SettingsTableTrace.Sw.Info);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
          
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnLoad BEG IsPostBack: {0}",
                    Page.IsPostBack), SettingsTableTrace.Sw.Info);
            }
            
                   

            // The base load runs first, then registration with the host page follows.
            base.OnLoad(e);

            // Ajax and tooltip registration need an ADNPage host. On any other page both steps are
            // skipped.
            if (SettingsParentPage != null)
            {
                if (UseAjax)
                {
                    SettingItem currentItem;
                    // Walks settings in display order. Each item with HandleChanges registers its
                    // edit control as both trigger and updated target, then adds each dependent
                    // item's edit control as a further target, so a change refreshes them
                    // asynchronously.
                    foreach (string currentSetting in OrderedSettings.Values)
                    {
                        currentItem = DataSource[currentSetting];
                        if (currentItem.HandleChanges)
                        {
                            Control editControl = currentItem.EditControl;
                            SettingsParentPage.AddAjaxSetting(editControl, editControl);
                            foreach (SettingItem depItem in currentItem.DependentItems)
                            {
                                if (SettingsTableTrace.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnLoad AddAjaxSetting to: {0} for: {1}.",
                                        currentSetting, depItem.EnglishName), SettingsTableTrace.Sw.Info);
                                }

                                SettingsParentPage.AddAjaxSetting(editControl, depItem.EditControl);

                            }

                        }
                    }
                }

                // Tooltips are registered only on the first request. TarGetToolTips was filled
                // while rows were built in OnInit, and the help images have static client IDs of
                // hlpbtn_ plus the key.
                if (!Page.IsPostBack && UseToolTips)
                {
                    foreach (Control singleControl in TarGetToolTips)
                    {
                        SettingsParentPage.AddToolTipTarget(singleControl.ClientID,
                            true, TootipPos.Top);

                    }


                }
            } 

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable OnLoad END.", SettingsTableTrace.Sw.Info);
            }



            
        }

        protected override void OnInit(EventArgs e)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable OnInit BEG ChildControlsCreated: {0}.",
                    ChildControlsCreated), SettingsTableTrace.Sw.Info);
            }

            // Building in Init, before view state is loaded, means the edit controls already exist
            // when their saved state and posted values are applied.
            EnsureChildControls();



            base.OnInit(e);
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable OnInit END.", SettingsTableTrace.Sw.Info);
            }
        }




      

        /// <summary>
        /// Binds setting values into the edit controls. Child controls are ensured first. With no
        /// DataSource, it returns without raising DataBinding. Otherwise DataBinding is raised on
        /// request, and BindChildControls does the per-item work. The base implementation is not
        /// called.
        /// </summary>
        protected override void DataBind(Boolean raiseOnDataBinding)
        {

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataBind 2 BEG raiseOnDataBinding: {0}, ChildControlsCreated: {1}, IsTrackingViewState: {2}.",
                    raiseOnDataBinding, ChildControlsCreated, IsTrackingViewState), SettingsTableTrace.Sw.Info);
            }
            EnsureChildControls();
            Boolean dataSourceOk = (DataSource != null);

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable DataBind dataSource Ok: {0}, ChildContolCreated: {1}.",
                    dataSourceOk , ChildControlsCreated), SettingsTableTrace.Sw.Info);
            }
            if (!dataSourceOk )
            {
                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SettingsTable DataBind 2 END NO DataSource.", SettingsTableTrace.Sw.Info);
                }
                return;
            }
            
            if (raiseOnDataBinding)
            {
                OnDataBinding(EventArgs.Empty);

            }
            BindChildControls();

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable DataBind 2 END.", SettingsTableTrace.Sw.Info);
            }
        }

        #endregion

        #region protected main

        /// <summary>
        /// Pushes each item's value into its edit control through the item's DataBind, then raises
        /// ItemDataBound. It throws if the children were not built. It also throws for a control
        /// whose key has no setting, and every exception is traced and rethrown.
        /// </summary>
        protected void BindChildControls()
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable BindChildControls BEG ChildControlsCreated: {0}",
                    ChildControlsCreated), SettingsTableTrace.Sw.Info);
            }
            // In design mode nothing was built, so binding is skipped silently.
            if ( DesignMode )
            {
                return ;
            }

            if (!ChildControlsCreated)
            {
                if (SettingsTableTrace.Sw.TraceError)
                {
                    Trace.WriteLine("[E]SettingsTable BindChildControls ChildControls not created.", SettingsTableTrace.Sw.Info);
                }
                throw new Exception("[E]SettingsTable BindChildControls ChildControls not created.");
            }


            try
            { 
                Control editControl;
                SettingItem currentItem;
                SettingsTableItemEventArgs args;
                string strError;
                foreach (string currentSetting in EditControls.Keys)
                {
                    if (!string.IsNullOrEmpty(currentSetting))
                    {
                        editControl = (Control)EditControls[currentSetting];
                        // The control ID equals the setting key, so this lookup finds the item
                        // that produced the control.
                        if (!string.IsNullOrEmpty(editControl.ID) && DataSource.ContainsKey(editControl.ID))
                        {

                            currentItem =  _DataSource[editControl.ID];

                            if (SettingsTableTrace.Sw.TraceVerbose)
                            {
                                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable BindChildControls  before DataBind  key: {0}, currentItem.EnglishName: {1}, status: {2}.",
                                    currentSetting, currentItem.EnglishName, currentItem.StatusOk), SettingsTableTrace.Sw.Info);
                            }


                            // Items with StatusOk false are left unbound and raise no
                            // ItemDataBound.
                            if (currentItem.StatusOk)
                            {
                                currentItem.DataBind();

                                args = new SettingsTableItemEventArgs(currentItem, TableType);

                                OnItemDataBound(args);

                                if (SettingsTableTrace.Sw.TraceVerbose)
                                {
                                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable BindChildControls key: {0}, currentItem.EnglishName: {1}, after DataBind currentItem.Value: {2}",
                                        currentSetting, currentItem.EnglishName, currentItem.Value), SettingsTableTrace.Sw.Info);
                                }

                            }



                        }
                        else
                        {
                            strError = String.Format("[E]SettingsTable BindChildControls key='{0}' no Setting.",
                                    currentSetting);
                            if (SettingsTableTrace.Sw.TraceError)
                            {
                                Trace.WriteLine(strError, SettingsTableTrace.Sw.Info);

                            }
                            // Unlike UpdateControls, a control without a matching setting aborts
                            // binding. The catch below traces this error a second time before
                            // rethrowing.
                            throw new Exception(strError);

                        }
                    }
                }


            }
            catch (Exception ex)
            {

                if (SettingsTableTrace.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable BindChildControls ex: {0}", ex), SettingsTableTrace.Sw.Info);
                }
                throw;
            }


            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable BindChildControls END.", SettingsTableTrace.Sw.Info);
            }


        }

        #endregion




        #region protected virtual methods

        /// <summary>
        /// Rebuilds the child tree from scratch: child view state and existing children are
        /// discarded before CreateGroupingTabs runs. In design mode it returns before building and
        /// leaves ChildControlsCreated unset. Subclasses may override it to change the layout.
        /// </summary>
        protected virtual void CreateControlHierarchy(bool saveinViewState)
        {



            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateControlHierarchy BEG saveinViewState: {0}",
                    saveinViewState), SettingsTableTrace.Sw.Info);
            }
            if (DesignMode)
            {
                return;
            }
            ClearChildViewState();

            Controls.Clear();
            CreateGroupingTabs(saveinViewState, OrderedSettings);



            // Set even when CreateGroupingTabs built nothing because the ordered list was empty.
            // CreateChildControls therefore does not retry within the request.
            ChildControlsCreated = true;

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SettingsTable CreateControlHierarchy END.", SettingsTableTrace.Sw.Info);
            }

        }

        private SortedList<int, string> _OrderedSettings;
        /// <summary>
        /// Maps a numeric sort key to a setting key. It is computed from DataSource on first access
        /// and kept afterwards. Iterating its Values gives display order for building and for ajax
        /// registration.
        /// </summary>
        private SortedList<int, string> OrderedSettings
        {
            get
            {
                if (_OrderedSettings == null)
                {
                    _OrderedSettings = ProcessDataSource();

                }
                return _OrderedSettings;

            }

        }


        /// <summary>
        /// Sort items by group and create a new list ordered by group and the order.
        /// </summary>
        protected virtual SortedList<int, string> ProcessDataSource()
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable ProcessDataSource Settings null: {0}",
                    _DataSource == null), SettingsTableTrace.Sw.Info);
            }

            // Ascending keys give the display order: by group first, then by Order within the
            // group.
            SortedList<int, string> retMan = new SortedList<int, string>();


            int orderKey = 0;
            SettingItem currentItem;
            string strError;
            int multConst;
            foreach (string key in DataSource.Keys)
            {
                currentItem = _DataSource[key];
                // Each entry must carry its own dictionary key. A mismatch aborts the build with
                // ArgumentException.
                if (currentItem.Key != key)
                {
                    strError = string.Format("[E]SettingsTable ProcessDataSource Settings Settings[key].Key:{0} != key:{1}",
                        currentItem.Key,
                        key);

                    if (SettingsTableTrace.Sw.TraceError)
                    {
                        Trace.WriteLine(strError, SettingsTableTrace.Sw.Info);
                    }
                    throw new ArgumentException(strError);


                }
                // Example: Group 2 with Order 5 gives 205. A second item with the same Group and
                // Order finds 205 taken and is stored at 206, so ties keep dictionary enumeration
                // order.
                multConst = 100 * (int)currentItem.Group ;
                orderKey = multConst + currentItem.Order ;
                for (; retMan.ContainsKey(orderKey); orderKey++) { }

                retMan.Add(orderKey, key);

            }
            return retMan;
        }

        /// <summary>
        /// Builds the outer container, a layout table, a tab strip and a multipage. It then adds
        /// one tab, page view, fieldset and inner table for each run of equal Group in
        /// SettingsOrder, with one row per setting. An empty list returns before any control is
        /// added, and no count is saved.
        /// </summary>
        private void CreateGroupingTabs(bool saveinViewState, SortedList<int, string> SettingsOrder)
        {
            if (SettingsOrder.Count == 0)
            {
                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SettingsTable CreateGroupingTabs BEG SettingsOrder.Count == 0 exiting.", SettingsTableTrace.Sw.Info);
                }

                return;

            }


            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs BEG saveinViewState: {0}, UseAjax: {1}, Use Panel: {2}.",
                    saveinViewState, UseAjax, UseGenPanel), SettingsTableTrace.Sw.Info);
            }



            Control ourMain = null;
            Panel ourPanel = null;

            // The outer container is a Panel when requested, otherwise a block div with class
            // tabPanelGroup.
            if (UseGenPanel)
            {
                ourPanel = new Panel();
                ourMain = ourPanel;
            }
            else
            {
                ourMain = new HtmlGenericControl("div");
                ((HtmlGenericControl)ourMain).Attributes.Add("class", "tabPanelGroup");
                ((HtmlGenericControl)ourMain).Style.Add(HtmlTextWriterStyle.Display, "block");

            }
            ourMain.ID = "Stpg1";

            Control ourStripCol = null;
            Control ourPageCol = null;

            Table ourTable = new Table();

            ourTable.CellPadding = GCellPadding;
            ourTable.CellSpacing = GCellSpacing;
            ourTable.BorderWidth = 0;

            // The table always takes Width. Height is copied only when it is set and non-zero.
            ourTable.Width = Width;           
            
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs Table Width: {0}, Height: {1}, IsVertical: {2}",
                    Width, Height, IsVertical), SettingsTableTrace.Sw.Info);

            }
            if ( Height.IsEmpty == false && Height.Value != 0 )
            {
                ourTable.Height = Height;
            }
            ourTable.ID = "STbVert";

            TableRow tableRow = new TableRow();
            TableCell tableCell = new TableCell();

            // Vertical layouts put strip and multipage in one cell, with the strip floated left.
            // Horizontal layouts use two rows, strip above and pages below.
            if (IsVertical)
            {
                // An empty Width makes each layout cell 100% wide.
                tableCell.Width = Width == Unit.Empty ? Unit.Percentage(100) : Width;
                tableCell.VerticalAlign = VerticalAlign.Top;

                tableRow.Cells.Add(tableCell);
                ourStripCol = tableCell;
                ourPageCol = tableCell;
                

                ourTable.Rows.Add(tableRow);
            }
            else
            {
                tableCell.Width = Width == Unit.Empty ? Unit.Percentage(100) : Width;
                tableCell.VerticalAlign = VerticalAlign.Top;
                tableRow.Cells.Add(tableCell);
                ourStripCol = tableCell;

                ourTable.Rows.Add(tableRow);
                tableRow = new TableRow();
                tableCell = new TableCell();

                tableCell.Width = Width == Unit.Empty ? Unit.Percentage(100) : Width;
                tableCell.VerticalAlign = VerticalAlign.Top;
                tableRow.Cells.Add(tableCell);
                ourPageCol = tableCell;

                ourTable.Rows.Add(tableRow);
            }

            RadTabStrip ourStrip = new RadTabStrip();
            // The strip keeps no view state and does not post back on tab change, so tabs switch
            // in the browser against the multipage linked below. Each request rebuilds it with the
            // first tab selected.
            ourStrip.EnableViewState = false;
            ourStrip.ClientIDMode = System.Web.UI.ClientIDMode.Static; 

            ourStrip.ID = "SStrip";
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs SkinID: {0}",
                string.IsNullOrEmpty(SkinID) ? string.Empty : SkinID), SettingsTableTrace.Sw.Info);

            }
            // A SkinID, when given, is used both as the strip's skin name and as its theme SkinID.
            if (!string.IsNullOrEmpty(SkinID))
            {
                ourStrip.Skin = SkinID;
                ourStrip.SkinID = SkinID;
            }

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs tabStrip TabWidth.Value: {0}",
                TabWidth.Value), SettingsTableTrace.Sw.Info);
            }

            // Reading TabWidth and TabHeight may store the Config fallbacks. A zero or empty value
            // leaves the strip's own size untouched.
            if (TabWidth.IsEmpty == false && TabWidth.Value != 0)
            {
                ourStrip.Width = TabWidth;
            }
            if (IsVertical)
            {
                ourStrip.Style.Add("float", "left");
            }
            if (TabHeight.IsEmpty == false && TabHeight.Value != 0)
            {
                ourStrip.Height = TabHeight;
            }
            ourStrip.SelectedIndex = 0;
            ourStrip.AutoPostBack = false;
            ourStrip.CausesValidation = CausesValidation;

            ourStrip.Align = Align;
            ourStrip.Orientation = Orientation;
            
            
                
                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable createGroupingTabs RadTabStrip created Width: {0}, Heigth: {1}, Skin: {2}, Align: {3}, Orientation: {4}",
                        ourStrip.Width , ourStrip.Height, ourStrip.Skin , ourStrip.Align , ourStrip.Orientation ), SettingsTableTrace.Sw.Info);

                }




            ourStripCol.Controls.Add(ourStrip);

            // Only VerticalLeft gets the separator, placed after the strip in the same cell. A
            // VSeparator of 0 suppresses it.
            if (Orientation == Telerik.Web.UI.TabStripOrientation.VerticalLeft && VSeparator != 0  )
            {
                HtmlGenericControl vSep = new HtmlGenericControl("div");
                vSep.Style[HtmlTextWriterStyle.Width] = string.Format("{0}px", VSeparator);
                vSep.Style.Add("float", "left");
                vSep.ID = "SVSep";
                vSep.InnerHtml = "&nbsp;";
                vSep.Attributes.Add("class", "SettingTable_VSeparator");
                ourStripCol.Controls.Add(vSep);
            }

            

            RadMultiPage ourPage = new RadMultiPage();
            ourPage.EnableViewState = false ;            
            ourPage.ID = "SMultiPage";
            ourPage.ClientIDMode = System.Web.UI.ClientIDMode.Static;

            // With static client ID mode, the ClientID is SMultiPage, and the strip uses that ID
            // to find its pages.
            ourStrip.MultiPageID = ourPage.ClientID ;
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs RMP MPWidth.Value: {0}, MPHeight.Value: {1}",
                    MPWidth.Value, MPHeight.Value), SettingsTableTrace.Sw.Info);

            }
            // Zero or empty multipage sizes, even after the Config fallback, leave the multipage
            // unsized.
            if (MPWidth.IsEmpty == false && MPWidth.Value != 0)
            {
                ourPage.Width = MPWidth; 
            }
            if (MPHeight.IsEmpty == false && MPHeight.Value != 0)
            {
                ourPage.Height = MPHeight; 
            }
            // Both controls start on index 0, so the first tab shows the first page view.
            ourPage.SelectedIndex = ourStrip.SelectedIndex;
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable createGroupingTabs RadMultipage created Width: {0}, Heigth: {1}",
                    ourPage.Width , ourPage.Height ), SettingsTableTrace.Sw.Info);

            }

            ourPageCol.Controls.Add(ourPage);

            RadPageView ourPageView = null;
            RadTab ourTab = null;

            HtmlGenericControl ourFieldSet = null;
            Table ourInnerTable = null;
            // Starts at NONE, so the first item with any other group opens the first tab.
            SettingItemGroup currentGrouping = SettingItemGroup.NONE;
            foreach (string currentSetting in SettingsOrder.Values)
            {
                SettingItem currentItem = DataSource[currentSetting];


                // A group change first finishes the open tab: the tab joins the strip, the inner
                // table goes into the fieldset, the fieldset into its page view, and the page view
                // into the multipage. Example: groups 1, 1, 2 open a tab at the first item and
                // finish it when the third arrives.
                if (currentItem.Group != currentGrouping)
                {

                    if (ourFieldSet != null)
                    {
                        ourStrip.Tabs.Add(ourTab);
                        ourFieldSet.Controls.Add(ourInnerTable);
                        ourPageView.Controls.Add(ourFieldSet);
                        ourPage.PageViews.Add(ourPageView);

                        if (SettingsTableTrace.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable createGroupingTabs currentItem.Group:{0}",
                            currentItem.Group), SettingsTableTrace.Sw.Info);

                        }
                    }
                    ourFieldSet = CreateNewFieldSet(currentItem);
                    // Fieldsets and page views get full height only when the multipage height is
                    // non-zero.
                    if (MPHeight.Value != 0)
                    {
                        ourFieldSet.Style.Add(HtmlTextWriterStyle.Height, "100%");
                    }
                    ourTab = new RadTab();
                    // The tab caption is the group description of the group's first item.
                    ourTab.Text = currentItem.ExGroupDescription;
                    ourPageView = new RadPageView();
                    // Page view IDs come from the group's first setting key, for example
                    // PgV_Title, and are rendered as static client IDs.
                    ourPageView.ID = string.Format("PgV_{0}", currentSetting);
                    ourPageView.ClientIDMode = System.Web.UI.ClientIDMode.Static; 
                                        
                    // Horizontal page views stretch to 100%. Vertical ones keep their natural
                    // width beside the floated strip.
                    if (!IsVertical)
                    {                                                
                        ourPageView.Width = new Unit("100%");
                    }                    
                    if (MPHeight.Value != 0)
                    {
                        ourPageView.Height = MPHeight;
                    }
                    ourInnerTable = new Table();
                    ourInnerTable.CellPadding = CellPadding;
                    ourInnerTable.CellSpacing = CellSpacing;
                    ourInnerTable.CssClass = "SettingsTableGroup";
                    ourInnerTable.Style.Add(HtmlTextWriterStyle.Width, "100%");
                    // A fixed table layout at 100% width makes the percentage widths of the row
                    // cells set the column sizes.
                    ourInnerTable.Style.Add("table-layout", "fixed");


                    currentGrouping = currentItem.Group;

                }

                // A row is added even when its edit control fails. The result is used only for
                // tracing.
                bool built = CreateOneSettingRow(currentSetting, currentItem, ourInnerTable);

                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs currentSetting: {0}, Ok: {1}",
                        currentSetting, built), SettingsTableTrace.Sw.Info);
                }


            }





            // The last group is finished after the loop, because no further group change would
            // finish it.
            ourStrip.Tabs.Add(ourTab);
            ourFieldSet.Controls.Add(ourInnerTable);
            ourPageView.Controls.Add(ourFieldSet);
            ourPage.PageViews.Add(ourPageView);


            ourMain.Controls.Add(ourTable);
            base.Controls.Add(ourMain);
            
            // Stored only on a first build, as decided by CreateChildControls.
            if (saveinViewState)
            {
                ViewState[strCtrlCount] = SettingsOrder.Count;
            }

            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateGroupingTabs END saveinViewState: {0}, SettingsOrder.Count: {1}.",
                    saveinViewState, SettingsOrder.Count), SettingsTableTrace.Sw.Info);
            }




        }

        /// <summary>
        /// Creates the container for one group's rows. It is a fieldset with a legend showing the
        /// group description when both UseFieldSet and UseLegend are true, a fieldset without a
        /// legend when only UseFieldSet is, or otherwise a plain div. All IDs derive from the first
        /// item's Key and render as static client IDs.
        /// </summary>
        private HtmlGenericControl CreateNewFieldSet(SettingItem currentItem)
        {

            HtmlGenericControl newFieldSet = UseFieldSet ? new HtmlGenericControl("fieldset") : new HtmlGenericControl("div");
            newFieldSet.Attributes.Add("class", "SettingsTableFieldSet");
            newFieldSet.ID = string.Format("fieldSt_{0}", currentItem.Key);
            newFieldSet.ClientIDMode = System.Web.UI.ClientIDMode.Static;
            if (UseFieldSet && UseLegend)
            {

                HtmlGenericControl newLegend = new HtmlGenericControl("legend");
                newLegend.ID = string.Format("Legd_{0}", currentItem.Key);
                newLegend.ClientIDMode = System.Web.UI.ClientIDMode.Static;
                newLegend.Attributes.Add("class", "SettingsTableLegend");

                
                Label newLabel = new Label();
                newLabel.ID = string.Format("LegdTxt_{0}", currentItem.Key);
                newLabel.ClientIDMode = System.Web.UI.ClientIDMode.Static;
                newLabel.Text = currentItem.ExGroupDescription;
                newLabel.CssClass = "SettingsTableLegendText";
                newLegend.Controls.Add(newLabel);
                newFieldSet.Controls.Add(newLegend);


            }
            return newFieldSet;


 
        }

        /// <summary>
        /// Appends one setting to the group table: a 5% help cell, a 25% label cell and a 65% edit
        /// cell, or for FullWidth items a second row whose single cell spans all three columns. The
        /// edit control is renamed to the setting key, recorded in EditControls and followed by any
        /// required and range validators. Returns false when the control could not be obtained. The
        /// row is then still added without a control, and StatusOk is cleared.
        /// </summary>
        private bool CreateOneSettingRow(string currentSetting, SettingItem currentItem, Table _tbl)
        {
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow BEG currentSetting: {0}, currentItem.key: {1}",
                    currentSetting, currentItem.Key), SettingsTableTrace.Sw.Info);
            }
            TableRow ourRow = new TableRow();            
            ourRow.CssClass = "SettingsTableRow";
            TableCell tableCell = new TableCell();
            
            Image helpBtn = new Image();
            helpBtn.ID = ("hlpbtn_" + currentSetting);
            helpBtn.ClientIDMode = System.Web.UI.ClientIDMode.Static;
            helpBtn.SkinID = "Buttons_Help";
            string strHelp = currentItem.ExDescription;
            string strLabel = currentItem.ExName ;

            bool descr = (!string.IsNullOrEmpty(strHelp));
            // A description makes the help image carry it as alternate text and tooltip, and
            // enlists the image for tooltip registration when UseToolTips is true.
            if (descr)
            {

                helpBtn.AlternateText = strHelp;

                helpBtn.ToolTip = strHelp;
                if (UseToolTips )
                {
                    TarGetToolTips.Add(helpBtn);
                }



                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow currentSetting: {0}, Description: {1}", currentSetting, strHelp), SettingsTableTrace.Sw.Info);
                }


            }
            else
            {
                // Without a description, a 25-pixel spacer keeps the columns aligned.
                helpBtn.SkinID = "Spacer";
                helpBtn.Width = Unit.Pixel(25);
            }
            tableCell.Controls.Add(helpBtn);


            tableCell.Width = new Unit("5%"); ;            
            tableCell.CssClass = "SettingsTableHelpCell";
            ourRow.Cells.Add(tableCell);

            TableCell newEditCell = new TableCell();
            newEditCell.Width = new Unit("25%"); 
            newEditCell.CssClass = "SettingsTableLabelCell";

            Literal labelControl = new Literal();
            labelControl.Text = strLabel;
            newEditCell.Controls.Add(labelControl);

            ourRow.Cells.Add(newEditCell);


            TableCell newCell = new TableCell();
            newCell.Width = new Unit("65%");             
            newCell.CssClass = "SettingsTableCell";
            // For FullWidth items, the first row is closed with an empty edit cell. A new row is
            // started whose cell spans the help, label and edit columns at 100% width.
            if (currentItem.FullWidth)
            {
                ourRow.Cells.Add(newCell);
                _tbl.Rows.Add(ourRow);
                ourRow = new TableRow();
                ourRow.CssClass = "SettingsTableRow";
                newCell = new TableCell();
                newCell.ColumnSpan = 3;
                newCell.Width = new Unit("100%");
                newCell.CssClass = "SettingsTableCell";                
                
            }
            Control editControl = null;
            bool ok = false;
            try
            {
                editControl = currentItem.EditControl;
                // Naming the control after the key lets UpdateControls, BindChildControls and the
                // validators' ControlToValidate find it. With static client ID mode, the rendered
                // id is the key as well.
                editControl.ID = currentSetting;
                editControl.ClientIDMode = System.Web.UI.ClientIDMode.Static; 
                if (SettingsTableTrace.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow  editControl: {0}, ID: {1}, EnableViewState: {2}",
                        editControl , editControl.ID , editControl.EnableViewState), SettingsTableTrace.Sw.Info);

                }
                // View state stays enabled only for these two control types. Every other edit
                // control is rebuilt each request with view state off.
                if (editControl is RadTreeComboPages || editControl is SelListBox)
                {
                    editControl.EnableViewState = true;
                }
                else
                {
                    editControl.EnableViewState = false;
                }
             
                

                ok = true;
            }
            catch (Exception ex)
            {
                if (SettingsTableTrace.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable CreateOneSettingRow EditControl for: ['{0}'], ex : {1}",
                        currentItem.EnglishName, ex), SettingsTableTrace.Sw.Info);
                }
                // A failure keeps the control out of the cell and out of EditControls, and marks
                // the item StatusOk false.
                currentItem.StatusOk = false;
            }
            if (ok)
            {
                SettingsTableItemEventArgs args = new SettingsTableItemEventArgs(currentItem, TableType);
                // ItemCreated runs before the control enters the cell, so handlers can still
                // adjust it.
                OnItemCreated(args);


                newCell.Controls.Add(editControl);

                // For string data types, a 100% width is narrowed to 98% in the item's data type.
                // Other percentages and other unit types are kept.
                if (currentItem.DataType is StringDataType)
                {
                    if (currentItem.DataType.controlWidth.Type == UnitType.Percentage)
                    {
                        if (currentItem.DataType.controlWidth.Value == 100)
                        {
                            currentItem.DataType.controlWidth = new Unit("98%");
                        }
                    }
                }

                // Hashtable.Add throws if the key is already present. Keys come from one
                // dictionary, so each appears once per build.
                EditControls.Add(currentSetting, editControl);
                // Required items that are not fit for validators get no validator. The mismatch is
                // only traced.
                if (SettingsTableTrace.Sw.TraceError && currentItem.Required && !currentItem.Ok4Validators)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]SettingsTable Setting is boolean and can't be a required fied : {0}",
                        currentSetting), SettingsTableTrace.Sw.Info);
                }
                bool addBr = false;
                // The message puts the setting key, not its display name, in place of %1%. The
                // validator ID is the trimmed key plus _req_validator, the name OnUnload searches
                // for.
                if (currentItem.Required && currentItem.Ok4Validators && !currentItem.SelfRequiredValidator)
                {
                    RequiredFieldValidator reqValidator = new RequiredFieldValidator();
                    reqValidator.ErrorMessage = LocalizeHelper.Localize("SETTING_REQUIRED", "%1% is required!").Replace("%1%", currentSetting);
                    reqValidator.Text = "*";
                    reqValidator.ControlToValidate = currentSetting;
                    reqValidator.ID = currentSetting.Trim() + "_req_validator";
                    reqValidator.CssClass = "Error";
                    reqValidator.Display = ValidatorDisplay.Dynamic;
                    if (SettingsTableTrace.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow Adding required validator to : {0}",
                            currentSetting), SettingsTableTrace.Sw.Info);
                    }

                    newCell.Controls.Add(new LiteralControl("<br />"));
                    newCell.Controls.Add(reqValidator);
                    addBr = true;
                }

                // Runs only when the item has no range validator of its own and at least one bound
                // is non-zero.
                if (!currentItem.SelfRangeValidator)
                {
                    if (currentItem.MinValue != 0 || currentItem.MaxValue != 0)
                    {
                        RangeValidator rangeValidator = new RangeValidator();
                        // Data types not listed keep the validator's default comparison type.
                        switch (currentItem.DataTypeType)
                        {
                            case PropertiesDataType.String:
                                {
                                    rangeValidator.Type = ValidationDataType.String;
                                    break;
                                }
                            case PropertiesDataType.Integer:
                                {
                                    rangeValidator.Type = ValidationDataType.Integer;
                                    break;
                                }
                            case PropertiesDataType.Currency:
                                {
                                    rangeValidator.Type = ValidationDataType.Currency;
                                    break;
                                }
                            case PropertiesDataType.Date:
                                {
                                    rangeValidator.Type = ValidationDataType.Date;
                                    break;
                                }
                            case PropertiesDataType.Double:
                                {
                                    rangeValidator.Type = ValidationDataType.Double;
                                    break;
                                }
                        }
                        if (SettingsTableTrace.Sw.TraceVerbose)
                        {
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow Adding Range validator type: {0}",
                                rangeValidator.Type), SettingsTableTrace.Sw.Info);
                        }

                        // Examples: Min 1 and Max 0 set only MinimumValue with the
                        // equal-or-greater message. Min 1 and Max 10 set both bounds with the
                        // between message. Min 0 with Max 10, and Min 5 with Max 3, add no
                        // validator.
                        if (currentItem.MinValue != 0 && (currentItem.MaxValue == 0 || currentItem.MaxValue >= currentItem.MinValue))
                        {
                            rangeValidator.MinimumValue = currentItem.MinValue.ToString();
                            if (currentItem.MaxValue == 0)
                            {
                                rangeValidator.ErrorMessage = LocalizeHelper.Localize("SETTING_EQUAL_OR_GREATER", "%1% must be equal or greater than %2%!").Replace("%1%", currentSetting).Replace("%2%", currentItem.MinValue.ToString());
                            }
                            else
                            {
                                rangeValidator.MaximumValue = currentItem.MaxValue.ToString();
                                rangeValidator.ErrorMessage = LocalizeHelper.Localize("SETTING_BETWEEN", "%1% must be between %2% and %3%!").Replace("%1%", currentSetting).Replace("%2%", currentItem.MinValue.ToString()).Replace("%3%", currentItem.MaxValue.ToString());
                            }

                            rangeValidator.ControlToValidate = currentSetting;
                            rangeValidator.CssClass = "Error";
                            rangeValidator.Display = ValidatorDisplay.Dynamic;
                            // Only one line break separates the control from its validators, even
                            // when both validators are present.
                            if (!addBr)
                                newCell.Controls.Add(new LiteralControl("<br />"));
                            newCell.Controls.Add(rangeValidator);
                        }

                
                    
                    }
                }
               
                
            }

            // The edit cell is added in every case, left empty when the control failed.
            ourRow.Cells.Add(newCell);
            if (SettingsTableTrace.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SettingsTable CreateOneSettingRow END currentSetting: {0}",
                    currentSetting), SettingsTableTrace.Sw.Info);
            }

            _tbl.Rows.Add(ourRow);

            // The row is already in the table whatever the result, so callers use the flag for
            // reporting only.
            return ok;

        }
       
        #endregion
























	}
}
