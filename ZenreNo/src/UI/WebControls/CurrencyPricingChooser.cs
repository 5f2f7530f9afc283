/*
 * Builds a two-part picker in which a currency combo box drives a second combo box of price levels
 * for that currency, with both lists fetched through CrmHelper. The current choice is kept in
 * ViewState as a single "currencyId;pricelevelId" string, exposed through SelectedItem. On the
 * first request, Page_Load calls DataBind, which fills the currencies through LoadCurrencies and
 * then the matching price levels through LoadPriceLevels. When the user changes currency in the
 * browser, a registered client script asks the pricing box to load on demand. The server answers
 * in BoxPricing_ItemsRequested, which rebinds the price levels for the currency value it receives.
 */
namespace ZenreNo.UI.WebControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web;
    using Telerik.Web.UI;
    using System.Collections.Generic;
    using ZenreNo.CRMWrapper;
    using ZenreNo.Diagnostics;
    using ZenreNo.Helpers;
    using System.Data.SqlClient;
    using ZenreNo.Utility;
    using System.Resources;
    using System.Globalization;
    using System.Text;

    [ToolboxData("<{0}:CurrencyPricingChooser runat=server></{0}:CurrencyPricingChooser>")]
    public class CurrencyPricingChooser : CompositeControl
    {
        #region Members
        /// <summary>
        /// Both combo boxes are null until CreateChildControls runs, so every member that touches
        /// them first calls EnsureChildControls or checks ChildControlsCreated.
        /// </summary>
        RadComboBox BoxCurrency;
        RadComboBox BoxPricing;

        /// <summary>
        /// When true, CurrencyList fetches all transaction currencies by itself the first time it
        /// is read.
        /// </summary>
        private bool _LoadDefaultList = true;
        
        /// <summary>
        /// When true, LoadPriceLevels adds a "No selection" price level with an empty Guid id.
        /// </summary>
        private bool _AddEmptyItem;
        public bool LoadDefaultList
        {
            get
            {
                return _LoadDefaultList;
            }
            set
            {
                _LoadDefaultList = value;
            }
        }

        public bool AddEmptyItem
        {
            get
            {
                return _AddEmptyItem;
            }
            set
            {
                _AddEmptyItem = value;
            }
        }

        /// <summary>
        /// Index of the currency chosen when no selection is stored; LoadCurrencies resets it to 0
        /// when it is not below the item count.
        /// </summary>
        private int _CurrencyIndex;

        public int CurrencyIndex
        {
            get
            {
                return _CurrencyIndex;
            }
            set
            {
                _CurrencyIndex = value;
            }
        }
        
        /// <summary>
        /// The value has the form "currencyId;pricelevelId". When both boxes have a selection, the
        /// getter rebuilds this string from them and writes it back to ViewState. When only a
        /// currency is selected, it returns "currencyId;" without storing it. In every other case
        /// it returns the stored value, or an empty string.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                if (WebControlsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser SelectedItem GET ChildControlsCreated: {0}, BoxCurrency.SelectedIndex: {1}, BoxPricing.SelectedIndex: {2}.", ChildControlsCreated, ChildControlsCreated ? this.BoxCurrency.SelectedIndex : -2, ChildControlsCreated ? this.BoxPricing.SelectedIndex : -2), WebControlsTraceSwitch.Sw.Info);

                // Read before the child check, because before CreateChildControls the stored value
                // is the only source.
                var v = (string)ViewState["SelectedItem"];

                if (ChildControlsCreated)
                {
                    var sel = v == null ? string.Empty : v;
                    if (this.BoxCurrency.SelectedIndex != -1 )
                    {
                        if (this.BoxPricing.SelectedIndex != -1)
                        {
                            sel = string.Format("{0};{1}", this.BoxCurrency.SelectedValue, BoxPricing.SelectedValue);
                            ViewState["SelectedItem"] = sel;
                        }
                        else
                            sel = string.Format("{0};", this.BoxCurrency.SelectedValue);
                    }

                    if (WebControlsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser SelectedItem GET value: '{0}'.", sel), WebControlsTraceSwitch.Sw.Info);

                    return sel;
                }

                return v != null ? v : string.Empty;
            }

            // A null or empty value clears the stored selection. Any other value is stored first,
            // so a later LoadCurrencies can apply it. If the boxes already exist, it is also
            // pushed into them at once.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (WebControlsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser SelectedItem SET value: '{0}'.", value), WebControlsTraceSwitch.Sw.Info);

                    ViewState["SelectedItem"] = value;

                    // Before the children exist, storing the value is enough, because
                    // LoadCurrencies reads it when binding.
                    if (!ChildControlsCreated)
                        return;


                    // RemoveEmptyEntries lets "A;" split to one entry, so only the currency is
                    // applied.
                    var v = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    if (WebControlsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser SelectedItem SET v.Length: '{0}'.", v.Length), WebControlsTraceSwitch.Sw.Info);

                    if (v.Length > 0)
                    {
                        // A new currency needs its price levels rebound before a price level can
                        // be looked up. For example, setting "A;B" while C is shown selects A,
                        // loads A's levels, then selects B.
                        if (BoxCurrency.SelectedValue != v[0])
                        {
                            var currencyItem = BoxCurrency.FindItemByValue(v[0]);
                            if (currencyItem != null)
                            {
                                currencyItem.Selected = true;
                                // ViewState already holds the new value here, so LoadPriceLevels
                                // may select the price level by itself. The lookup below repeats
                                // that choice.
                                LoadPriceLevels(v[0]);

                                if (v.Length == 2)
                                {
                                    currencyItem = BoxPricing.FindItemByValue(v[1]);
                                    if (currencyItem != null)
                                    {
                                        currencyItem.Selected = true;
                                    }
                                }
                            }
                            
                        }
                        else if (v.Length == 2 && BoxPricing.SelectedValue != v[1])
                        {
                            var currencyItem = BoxPricing.FindItemByValue(v[1]);
                            if (currencyItem != null)
                            {
                                currencyItem.Selected = true;
                            }
                        }
                    }

                    return;
                }

                ViewState["SelectedItem"] = string.Empty;
            }
        }

        /// <summary>
        /// A plain field, so it starts false on every request. It stops DataBind from loading the
        /// lists twice within one request.
        /// </summary>
        private bool _IsDatabound;

        public bool IsDatabound
        {
            get
            {
                return _IsDatabound;
            }
        }

        SortedList<string, ADNDynTransactionCurrency> _CurrencyList; 

        /// <summary>
        /// Loaded lazily, only while the field is null and LoadDefaultList is true. Otherwise it
        /// returns whatever was assigned, which may be null. The base currency id filled in by the
        /// helper is not kept.
        /// </summary>
        public SortedList<string, ADNDynTransactionCurrency> CurrencyList
        {
            get
            {
                if (_CurrencyList == null && LoadDefaultList)
                {
                    // Passed by reference only because the helper signature asks for it; the value
                    // it returns is discarded.
                    var base_currencyid = Guid.Empty;
                    _CurrencyList = CrmHelper.GetTransactionCurrencies0(ref base_currencyid);
                }

                return _CurrencyList;
            }

            set
            {
                _CurrencyList = value;
            }
        }

        /// <summary>
        /// Emits two browser functions. The first, named nm, runs when the currency selection is
        /// changing. It shows "Loading..." in the pricing box and calls requestItems with the new
        /// currency value, which reaches the server as e.Text in BoxPricing_ItemsRequested. If no
        /// item is chosen, it clears the box instead. ItemsLoaded then shows and highlights the
        /// first returned item and opens the drop-down.
        /// </summary>
        protected virtual string makeScript(string nm)
        {
            var script = new StringBuilder();
            script.AppendFormat("function {0}(sender, args)\n{{", nm);
            script.AppendFormat("var Combo2  = $find('{0}');\n", BoxPricing.ClientID);
            script.Append("var item    = args.get_item();Combo2.set_text('Loading...');\n");
            // An index below zero means no currency item, so the pricing box is emptied rather
            // than requested.
            script.Append("if (item.get_index() >= 0){   Combo2.requestItems(item.get_value(), false);}\n");
            script.Append("else { Combo2.set_text(' ');Combo2.clearItems();}\n");
            script.Append("}\n");
            // This name is fixed, unlike the nm function, so every instance on a page emits and
            // uses the same ItemsLoaded.
            script.Append("function ItemsLoaded(combo, args)\n{");
            script.Append("if (combo.get_items().get_count() > 0)\n{");
            script.Append("combo.set_text(combo.get_items().getItem(0).get_text());\n");
            script.Append("combo.get_items().getItem(0).highlight();\n}\n");
            script.Append("combo.showDropDown();\n");
            script.Append("}\n");
            var s = script.ToString();
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser makeScript script={0}.", s), WebControlsTraceSwitch.Sw.Info);
            
            return s;
        }

        /// <summary>
        /// ClientID makes the handler name unique per instance, so several choosers on one page do
        /// not overwrite each other's script.
        /// </summary>
        protected virtual string makeScriptName()
        {
            return string.Format("OnClientSelectedIndexChanging_{0}", ClientID);
        }
        #endregion Members

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencyPricingChooser" /> class.
        /// </summary>
        public CurrencyPricingChooser()
        {
            // Same values as the field defaults; repeated here only so the trace below can report
            // them.
            LoadDefaultList = true;
            AddEmptyItem = false;
            CurrencyIndex = 0;
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser Ctor Called LoadDefaultList: {0}, AddEmptyItem: {1}, CurrencyIndex: {2}.", LoadDefaultList, AddEmptyItem, CurrencyIndex), WebControlsTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Lets code that builds the control supply the three settings at once instead of setting
        /// the properties.
        /// </summary>
        public CurrencyPricingChooser(bool loadDefaultList, bool addEmptyItem, int currencyIndex)
        {
            
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser Ctor Called LoadDefaultList: {0}, addEmptyItem: {1}, CurrencyIndex: {2}.", LoadDefaultList, addEmptyItem, currencyIndex), WebControlsTraceSwitch.Sw.Info);
            LoadDefaultList = loadDefaultList;
            AddEmptyItem = addEmptyItem;
            CurrencyIndex = currencyIndex;
        }


        #endregion Ctor

        #region Event handlers

        /// <summary>
        /// Wired to Load in InitializeComponent rather than by page auto-wiring.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser Page_Load BEG IsPostBack: {0}.", Page.IsPostBack), WebControlsTraceSwitch.Sw.Info);
            
            EnsureChildControls();
            // The Ajax setting links the two boxes so the currency box can update the pricing box.
            // It is added only on ADNPage pages, and only while the control is visible.
            if (Page is ADNPage && Visible)
            {
                ((ADNPage)Page).AddAjaxSetting(BoxCurrency, BoxPricing);
            }

            // On postbacks the boxes keep their items through their own state, and the client
            // script fills pricing on demand, so only the first request binds.
            if (!Page.IsPostBack)
                DataBind();

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser Page_Load END IsPostBack: {0}.", Page.IsPostBack), WebControlsTraceSwitch.Sw.Info);
        }
        #endregion Event handlers

        #region CreateChildControls

        protected override void CreateChildControls()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser CreateChildControls BEG.", WebControlsTraceSwitch.Sw.Info); 
            // Clearing first keeps a repeated call from adding a second pair of boxes.
            Controls.Clear();

            BoxCurrency = new RadComboBox();
            BoxCurrency.ID = "BoxCurrency";
            BoxCurrency.CssClass = "BoxCurrency";
            BoxCurrency.Width = new Unit("29%");
            // This name is replaced in OnPreRender by the per-instance script name.
            BoxCurrency.OnClientSelectedIndexChanging = "LoadComboPricing";
            Controls.Add(BoxCurrency);

            BoxPricing = new RadComboBox();
            BoxPricing.ID = "BoxPricing";
            BoxPricing.CssClass = "BoxPricing";
            BoxPricing.Width = new Unit("70%");
            // Calls the shared ItemsLoaded function emitted by makeScript once on-demand items
            // arrive.
            BoxPricing.OnClientItemsRequested = "ItemsLoaded";
            BoxPricing.ItemTemplate = new PricingTemplate();
            BoxPricing.DataTextField = "name";
            BoxPricing.DataValueField = "pricelevelid";
            // Load-on-demand is what lets the client's requestItems call raise ItemsRequested on
            // the server.
            BoxPricing.EnableLoadOnDemand = true;
            BoxPricing.ItemsRequested += new RadComboBoxItemsRequestedEventHandler(BoxPricing_ItemsRequested);
            Controls.Add(BoxPricing);
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser CreateChildControls END.", WebControlsTraceSwitch.Sw.Info); 
        }

        /// <summary>
        /// Binding runs at most once per request. The children are created first, so LoadCurrencies
        /// has boxes to fill.
        /// </summary>
        public override void DataBind()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser DataBind BEG IsDatabound: {0}", IsDatabound), WebControlsTraceSwitch.Sw.Info);

            if (IsDatabound)
                return;

            EnsureChildControls();
            base.DataBind();

            LoadCurrencies();

            _IsDatabound = true;

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser DataBind END IsDatabound: {0}", IsDatabound), WebControlsTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Binds the currencies in CurrencyList key order, then picks one. With no stored
        /// selection, it selects the item at CurrencyIndex and loads its price levels. With a
        /// stored currency found in the list, it selects that currency and loads its levels. Any
        /// other stored value leaves no currency selected and no levels loaded.
        /// </summary>
        private void LoadCurrencies()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadCurrencies BEG CurrencyList.Count: {0}.", CurrencyList.Count), WebControlsTraceSwitch.Sw.Info); 

            EnsureChildControls();

            BoxCurrency.DataSource = CurrencyList.Values;
            BoxCurrency.DataTextField = "currencyname";
            BoxCurrency.DataValueField = "transactioncurrencyid";
            BoxCurrency.DataBind();

            // Read through the property, so once children exist it may reflect the current box
            // selections rather than only ViewState.
            var selItem = SelectedItem;

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadCurrencies SelectedItem: {0}.", selItem), WebControlsTraceSwitch.Sw.Info);

            if (BoxCurrency.Items.Count > 0)
            {
                if (selItem == string.Empty)
                {
                    // Clamps an out-of-range index. For example, CurrencyIndex 5 with 3 currencies
                    // becomes 0.
                    if (CurrencyIndex >= BoxCurrency.Items.Count)
                    {
                        CurrencyIndex = 0;
                    }

                    var itemOne = BoxCurrency.Items[CurrencyIndex];
                    itemOne.Selected = true;
                    LoadPriceLevels(itemOne.Value);
                    return;
                }
                var v = selItem.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                if (WebControlsTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadCurrencies v.Length: {0}.", v.Length), WebControlsTraceSwitch.Sw.Info);

                if (v.Length > 0)
                {
 
                    var currencyItem = BoxCurrency.FindItemByValue(v[0]);

                    if (WebControlsTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadCurrencies v[0]: {0}, it != null: {1}.", v[0], currencyItem != null), WebControlsTraceSwitch.Sw.Info);
 

                    if (currencyItem != null)
                    {
                        currencyItem.Selected = true;
                        LoadPriceLevels(v[0]);
                        return;
                    }
                }
                else
                {
                    if (CurrencyIndex >= BoxCurrency.Items.Count)
                    {
                        CurrencyIndex = 0;
                    }

                    var itemOne = BoxCurrency.Items[CurrencyIndex];
                    itemOne.Selected = true;
                }
            }
        }

        /// <summary>
        /// Rebinds the pricing box to the price lists of one currency and selects an entry from the
        /// stored selection. selCurrencyID must be Guid text, because new Guid throws
        /// FormatException on anything else.
        /// </summary>
        private void LoadPriceLevels(string selCurrencyID)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadPriceLevels BEG selCurrencyID: {0}.", selCurrencyID), WebControlsTraceSwitch.Sw.Info); 

            EnsureChildControls();

            var guid = new Guid(selCurrencyID);
            Guid basePriceListId = Guid.Empty;
            var PricelevelList = CrmHelper.GetPriceListsByCurrency(guid, ref basePriceListId);

            // The ContainsKey test keeps a second call from adding the " " key twice, which
            // SortedList.Add would reject with an exception.
            if (AddEmptyItem && !PricelevelList.ContainsKey(" "))
            {
                //empty pricelevel item
                var emptyPricelevel = new ADNDynPricelevel(CrmHelper.ResetWrapper, Guid.Empty);
                emptyPricelevel.pricelevelid = Guid.Empty;
                emptyPricelevel.name = "No selection";
                emptyPricelevel.description = emptyPricelevel.name;
                emptyPricelevel.begindate = CRMUtil.minDateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
                emptyPricelevel.enddate = CRMUtil.maxDateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
                // Borrows the property descriptors of the first real price level so the
                // placeholder binds with the same fields. With no real levels, the placeholder
                // gets null.
                emptyPricelevel.PropertyDescriptorCollection = PricelevelList.Count > 0 ? PricelevelList.Values[0].PropertyDescriptorCollection : null;
                // The placeholder is keyed " " and carries Guid.Empty as its id.
                PricelevelList.Add(" ", emptyPricelevel); 
            }

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadPriceLevels PricelevelList.Count: {0}.", PricelevelList.Count), WebControlsTraceSwitch.Sw.Info);

            BoxPricing.DataTextField = "name";
            BoxPricing.DataValueField = "pricelevelid";
            BoxPricing.DataSource = PricelevelList.Values;
            BoxPricing.DataBind();

            // The stored selection is read from ViewState, because the rebind has just reset the
            // selection in BoxPricing.
            var selItem = (string)ViewState["SelectedItem"] ?? string.Empty;

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser LoadPriceLevels SelectedItem: {0}.", selItem), WebControlsTraceSwitch.Sw.Info);

            // An empty stored value selects the first price level. A stored pair for this currency
            // selects the stored level, or nothing if that level is gone. Any other stored value
            // selects the first level. For example, a stored "A;B" while loading currency C
            // selects C's first level.
            if (BoxPricing.Items.Count > 0)
            {
                if (selItem == string.Empty)
                {
                    //No selection => set default
                    var itemOne = BoxPricing.Items[0];
                    itemOne.Selected = true;
                    return;
                }

                var v = selItem.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                if (v.Length == 2 && selCurrencyID == v[0])
                {
                    var priceLevelItem = BoxPricing.FindItemByValue(v[1]);

                    if (priceLevelItem != null)
                    {
                        priceLevelItem.Selected = true;
                        return;
                    }
                } 
                else
                {
                    BoxPricing.Items[0].Selected = true;
                }
            }
        }

        /// <summary>
        /// e.Text carries the currency value sent by the client's requestItems call, not text the
        /// user typed.
        /// </summary>
        void BoxPricing_ItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            LoadPriceLevels(e.Text);
        }

        #endregion CreateChildControls

        #region Render

        /// <summary>
        /// Replaces the client handler name with the per-instance one, then registers that script
        /// under the same name. On pages that are not ADNPage, no script is registered here, so the
        /// handler name refers to a function this control does not emit.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CurrencyPricingChooser OnPreRender BEG IsPostBack: {0}", Page.IsPostBack), WebControlsTraceSwitch.Sw.Info); 
            EnsureChildControls();
            var nm = makeScriptName();
            BoxCurrency.OnClientSelectedIndexChanging = nm;

            if (Page is ADNPage)
            {
                ((ADNPage)Page).RegisterADNClientScriptBlock(GetType(), nm, makeScript(nm), true);
            }

            base.OnPreRender(e);
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser OnPreRender END.", WebControlsTraceSwitch.Sw.Info); 
        }

        /// <summary>
        /// Writes the control's own attributes, then a div with class CurrencyPricingChooser, then
        /// both boxes in order. All of this goes inside the outer tag that base.Render writes.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser RenderContents BEG.", WebControlsTraceSwitch.Sw.Info); 
            try
            {
                AddAttributesToRender(writer);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "CurrencyPricingChooser", false);
                writer.RenderBeginTag(HtmlTextWriterTag.Div); // Begin Div

                BoxCurrency.RenderControl(writer);
                BoxPricing.RenderControl(writer);
                
                writer.RenderEndTag(); // End Div
            }
            catch (Exception e)
            {
                if (WebControlsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CurrencyPricingChooser RenderContents ex: {0}", e), WebControlsTraceSwitch.Sw.Info); 
                throw;
            }

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser RenderContents END.", WebControlsTraceSwitch.Sw.Info); 
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser Render BEG.", WebControlsTraceSwitch.Sw.Info); 
            
            // At design time the normal page lifecycle may not have built the children, so they
            // are created here before rendering.
            if (DesignMode)
            {
                EnsureChildControls();
            }
            
            try
            {
                base.Render(writer);
            }
            catch (Exception e)
            {
                if (WebControlsTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CurrencyPricingChooser Render ex: {0}", e), WebControlsTraceSwitch.Sw.Info); 
                throw;
            }

            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser Render END.", WebControlsTraceSwitch.Sw.Info); 
        }
        #endregion Render

        #region OnInit

        /// <summary>
        /// Load is hooked before base.OnInit runs, so Page_Load runs when the Load event fires
        /// later.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser OnInit BEG.", WebControlsTraceSwitch.Sw.Info); 
            InitializeComponent();
            base.OnInit(e);
            if (WebControlsTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CurrencyPricingChooser OnInit END.", WebControlsTraceSwitch.Sw.Info); 
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion OnInit

        #region Pricing item template
        /// <summary>
        /// Item template for the pricing box. Each price level is shown as a one-row table with
        /// four label cells: name, begin date, end date and description. The cells are 100, 50, 50
        /// and 200 pixels wide.
        /// </summary>
        class PricingTemplate : ITemplate
        {
            public PricingTemplate()
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]PricingTemplate Ctor.", DataTypeTraceSwitch.Sw.Info); 
            }

            public void InstantiateIn(Control container)
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]PricingTemplate InstantiateIn BEG.", DataTypeTraceSwitch.Sw.Info);

                Table tab = new Table();
                // The container's ClientID gives each item's table its own id.
                tab.ID = "tab_" + container.ClientID;

                tab.CellPadding = 2;
                tab.CellSpacing = 0;

                TableRow RowCaptions = new TableRow();

                TableCell TableCellOne = new TableCell();
                TableCellOne.Width = new Unit(100, UnitType.Pixel);
                Label LblOne = new Label();
                LblOne.ID = "LblName";
                TableCellOne.Controls.Add(LblOne);
                RowCaptions.Controls.Add(TableCellOne);

                TableCell TableCellTwo = new TableCell();
                TableCellTwo.Width = new Unit(50, UnitType.Pixel);
                Label LblTwo = new Label();
                LblTwo.ID = "LbBegindate";
                TableCellTwo.Controls.Add(LblTwo);
                RowCaptions.Controls.Add(TableCellTwo);

                TableCell TableCellThree = new TableCell();
                TableCellThree.Width = new Unit(50, UnitType.Pixel);
                Label LblThree = new Label();
                LblThree.ID = "LbEnddate";
                TableCellThree.Controls.Add(LblThree);
                RowCaptions.Controls.Add(TableCellThree);

                TableCell TableCellFour = new TableCell();
                TableCellFour.Width = new Unit(200, UnitType.Pixel);
                Label LblFour = new Label();
                LblFour.ID = "LbDescription";
                TableCellFour.Controls.Add(LblFour);

                
                RowCaptions.Controls.Add(TableCellFour);

                tab.Controls.Add(RowCaptions);
                // Labels are filled when the table is data-bound, because only then does the
                // containing item carry its DataItem.
                tab.DataBinding += new EventHandler(tab_DataBinding);
                container.Controls.Add(tab);
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]PricingTemplate InstantiateIn END.", DataTypeTraceSwitch.Sw.Info); 
            }
            /// <summary>
            /// Finds each label by cell position, so the cell order built in InstantiateIn must
            /// match the order of fields read here. The binding container is cast to
            /// RadComboBoxItem, so this template only works inside a RadComboBox.
            /// </summary>
            void tab_DataBinding(object sender, EventArgs e)
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]PricingTemplate tab_DataBinding BEG.", DataTypeTraceSwitch.Sw.Info); 
                Table tab = (Table)sender;
                TableRow rowOne = tab.Rows[0];

                RadComboBoxItem reComboBoxItem = (RadComboBoxItem)tab.BindingContainer;

                Label lb = (Label)rowOne.Cells[0].Controls[0];
                lb.Text = DataBinder.Eval(reComboBoxItem.DataItem, "name").ToString();

                lb = (Label)rowOne.Cells[1].Controls[0];
                lb.Text = DataBinder.Eval(reComboBoxItem.DataItem, "begindate").ToString();

                lb = (Label)rowOne.Cells[2].Controls[0];
                lb.Text = DataBinder.Eval(reComboBoxItem.DataItem, "enddate").ToString();

                lb = (Label)rowOne.Cells[3].Controls[0];
                lb.Text = DataBinder.Eval(reComboBoxItem.DataItem, "description").ToString();
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine("[V]PricingTemplate tab_DataBinding END.", DataTypeTraceSwitch.Sw.Info); 
            }
        }

        #endregion Pricing item template
    }
}
