/*
 * Implements a two-list picker: items that are bound or loaded into a source RadListBox are moved
 * by the user into a destination list, and the selection is exchanged as a semicolon-separated
 * string of item values, or of texts where the value is empty. The string lives in ViewState;
 * DataBind and the SelectedValue setter only mark it pending, and OnPreRender applies it by moving
 * matching source items to the destination. Reading SelectedValue afterwards rebuilds the string
 * from the destination items. Child controls are created in OnInit, so they exist before data
 * binding, file loading or selection.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Collections.Generic;
using System.Globalization;

using Telerik.Web.UI;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
    [ToolboxData("<{0}:SelListBox runat=server></{0}:SelListBox>")]
    public class SelListBox : CompositeControl
    {
        /// <summary>
        /// ViewState key for the last known selection string, written by the SelectedValue setter
        /// and refreshed by its getter.
        /// </summary>
        private const String SelListBoxSelectedValueStr = "SelListBoxSelectedValue";
        /// <summary>
        /// True between DataBind or a SelectedValue set and the next SetSelection. While it is set,
        /// SelectedValue returns the stored string, because LbDest does not yet reflect it.
        /// </summary>
        private bool _selectionPending;
        RadListBox LbSource;
        RadListBox LbDest;

        private Unit _LbHeight = Unit.Empty;
        /// <summary>
        /// Applied to both lists when they are created and again in OnPreRender, so a height set
        /// after OnInit still takes effect.
        /// </summary>
        public Unit LbHeight
        {
            get { return _LbHeight; }
            set { _LbHeight = value; }
        }

        private Unit _LbWidth = Unit.Empty;
        /// <summary>
        /// Used as each container's width only when SideBySide is false; Unit.Empty there means
        /// full width.
        /// </summary>
        public Unit LbWidth
        {
            get { return _LbWidth; }
            set { _LbWidth = value; }
        }


        private Boolean _SideBySide = true;
        /// <summary>
        /// When true, the two lists sit next to each other at 49% width each; when false, they
        /// stack.
        /// </summary>
        public Boolean SideBySide
        {
            get { return _SideBySide; }
            set { _SideBySide = value; }
        }
        
        /// <summary>
        /// Kept in ViewState so it survives postbacks; an unset field reads as an empty string.
        /// </summary>
        public string DataValueField
        {
            get
            {
                object obj2 = this.ViewState["DataValueField"];
                if (obj2 != null)
                {
                    return (string)obj2;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["DataValueField"] = value;
            }
        }

        public string DataTextField
        {
            get
            {
                object obj2 = this.ViewState["dataTextField"];
                if (obj2 != null)
                {
                    return (string)obj2;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["dataTextField"] = value;
            }
        }

        private object _DataSource;
        /// <summary>
        /// Not kept in ViewState, so it must be set again before each DataBind that should fill the
        /// source list.
        /// </summary>
        public object DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
        public override void DataBind()
        {
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox DataBind BEG.", SelListBoxTrace.Sw.Info);
            }
            // Children are ensured so LbSource exists, the data settings are copied to it, the
            // destination is emptied and the selection is marked pending, and then
            // DataBindChildren fills LbSource. OnPreRender later moves the stored selection out of
            // the freshly bound items.
            this.OnDataBinding(EventArgs.Empty);
            this.EnsureChildControls();
            
            LbSource.DataSource = DataSource;
            LbSource.DataTextField = DataTextField;
            LbSource.DataValueField = DataValueField;
            _selectionPending = true;
            LbDest.Items.Clear();
            this.DataBindChildren();
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox DataBind END.", SelListBoxTrace.Sw.Info);
            }
        }


        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        public SelListBox()
        {
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox Ctor Called.", SelListBoxTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Writes one item as a token followed by ';', using the text when the value is empty.
        /// Example: values "a" and "" (text "B") give "a;B;".
        /// </summary>
        private void AppendItem(RadListBoxItem nd, StringBuilder sb)
        {
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox AppendItem BEG nd.Text: '{0}', nd.Value: '{1}'.", nd.Text, nd.Value), SelListBoxTrace.Sw.Info);
            }
            if (nd.Value == string.Empty)
            {
                sb.AppendFormat("{0};",nd.Text);
            }
            else
            {
                sb.AppendFormat("{0};",nd.Value);
            }
        }

        private void SetSelection()
        {
            // Runs at most once per pending mark, so a second call in the same request does not
            // move items again.
            if (!_selectionPending)
            {
                return;
            }
            _selectionPending = false;
            string s = string.Empty;
            Object selectedObj = ViewState[SelListBoxSelectedValueStr];
            if(selectedObj != null)
            {
                s = (String)selectedObj;
            }
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,"[V]SelListBox SetSelection BEG selNodes: {0}", s), SelListBoxTrace.Sw.Info);
            }
            // Empty tokens, such as the one after the trailing ';', are dropped by
            // RemoveEmptyEntries.
            string[] selNodes = s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            RadListBoxItem nd;
            List<RadListBoxItem> ndList = new List<RadListBoxItem>();
            foreach (string ndtxt in selNodes)
            {
                // Each token is matched by value first and by text second, mirroring AppendItem's
                // fallback; tokens that match neither are skipped.
                nd = LbSource.FindItemByValue(ndtxt);
                if (SelListBoxTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox SetSelection ndtxt: {0}, found: {1}", ndtxt, nd != null), SelListBoxTrace.Sw.Info);
                }
                if (nd == null)
                {
                    nd = LbSource.FindItemByText(ndtxt);
                }
                if (nd != null)
                {
                    ndList.Add(nd);
                }
            }
            // The collected items are reversed, so they are handed to Transfer in the opposite
            // order of the stored string.
            ndList.Reverse();
            if (ndList.Count > 0)
            {
                LbSource.Transfer(ndList, LbSource, LbDest);
            }
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox SetSelection END LbDest.Items.Count: {0}", LbDest.Items.Count), SelListBoxTrace.Sw.Info);
            }
        }

        public string SelectedValue
        {
            get
            {
                if (SelListBoxTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox SelectedValue GET BEG ChildControlsCreated: {0}.", ChildControlsCreated), SelListBoxTrace.Sw.Info);
                }
                string res = string.Empty;
                // With children built and nothing pending, the result is rebuilt from LbDest's
                // current items and cached in ViewState. Otherwise the cached string is returned,
                // which is empty before the first set.
                if (ChildControlsCreated && !_selectionPending)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (RadListBoxItem nd in LbDest.Items)
                    {
                        AppendItem(nd, sb);
                    }
                    res = sb.ToString();
                    ViewState[SelListBoxSelectedValueStr] = res;
                }
                if (!ChildControlsCreated || _selectionPending)
                {
                    Object selectedObj = ViewState[SelListBoxSelectedValueStr];
                    if (selectedObj != null)
                    {
                        res = (String)selectedObj;
                    }
                }
                if (SelListBoxTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, @"[V]SelListBox SelectedValue GET END SelectedValue: '{0}'", res), SelListBoxTrace.Sw.Info);
                }
                return res;
            }
            set
            {
                if (SelListBoxTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox SelectedValue SET ChildControlsCreated: {0}, value: '{1}'", ChildControlsCreated, value), SelListBoxTrace.Sw.Info);
                }
                // Every current destination item is moved back to the source, so the next
                // SetSelection starts from an empty destination. The items are copied into a new
                // list first because Transfer changes LbDest.Items.
                ViewState[SelListBoxSelectedValueStr] = value;
                _selectionPending = true;
                if (ChildControlsCreated && LbDest.Items.Count > 0)
                {
                    LbDest.Transfer(new List<RadListBoxItem>(LbDest.Items), LbDest, LbSource);
                }
            }
        }


        public void LoadContentFile(string file)
        {
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox LoadContentFile BEG file: {0}", file), SelListBoxTrace.Sw.Info);
            }
            // LbSource is ensured before delegating, so this works before OnInit; loaded items go
            // into the source list only.
            this.EnsureChildControls();
            LbSource.LoadContentFile(file);

            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]SelListBox LoadContentFile END file: {0}", file), SelListBoxTrace.Sw.Info);
            }
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The trace category follows the WebControls switch when it is verbose, and the
            // SelListBox switch otherwise.
            if (WebControlsTraceSwitch.Sw.TraceVerbose || SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox Render BEG.", WebControlsTraceSwitch.Sw.TraceVerbose ? WebControlsTraceSwitch.Sw.Info : SelListBoxTrace.Sw.Info);
            }
            // In design mode the children are ensured first, so both lists appear on the design
            // surface.
            if (this.DesignMode)
            {
                this.EnsureChildControls();
            }
            try
            {
                base.Render(writer);
            }
            catch (Exception exc)
            {
                if (WebControlsTraceSwitch.Sw.TraceError)
                {
                    string msg = String.Format(CultureInfo.InvariantCulture, "[E]SelListBox Render ex: {0}", exc);
                    System.Diagnostics.Trace.WriteLine(msg, WebControlsTraceSwitch.Sw.TraceVerbose ? WebControlsTraceSwitch.Sw.Info : SelListBoxTrace.Sw.Info);
                }
                throw;
            }

            if (WebControlsTraceSwitch.Sw.TraceVerbose || SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox Render END.", WebControlsTraceSwitch.Sw.TraceVerbose ? WebControlsTraceSwitch.Sw.Info : SelListBoxTrace.Sw.Info);
            }

        }

        protected override void CreateChildControls()
        {
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox CreateChildControls BEG.", SelListBoxTrace.Sw.Info);
            }
            // Existing children and their saved child view state are dropped, so a repeated call
            // rebuilds the two lists from scratch.
            ClearChildViewState();
            Controls.Clear();
            HtmlGenericControl src = new HtmlGenericControl("div");
            // Side by side, each container takes 49% so both fit on one line; otherwise LbWidth,
            // or 100% when it is empty, makes them stack.
            if (SideBySide)
            {
                src.Style.Add(HtmlTextWriterStyle.Width, "49%");
            }
            else
            {
                if (LbWidth != Unit.Empty)
                {
                    src.Style.Add(HtmlTextWriterStyle.Width, LbWidth.ToString());
                }
                else
                {
                    src.Style.Add(HtmlTextWriterStyle.Width, "100%");
                }
            }
            src.Style.Add(HtmlTextWriterStyle.Position, "relative");
            src.Style.Add("float", "left");
            LbSource = new RadListBox();
            LbSource.ID = "RadLstSource";
            LbSource.Height = LbHeight;
            LbSource.Width = new Unit(100, UnitType.Percentage);
            LbSource.EnableDragAndDrop = true;
            LbSource.AllowReorder = true;
            LbSource.AllowDelete = false;
            LbSource.CausesValidation = false;
            // Transfer settings sit on the source list only. Move mode removes an item from the
            // source when it goes to the destination, and no postback happens on transfer or
            // reorder.
            LbSource.AllowTransfer = true;
            LbSource.AllowTransferOnDoubleClick = true;
            LbSource.AutoPostBack = false;
            LbSource.AutoPostBackOnTransfer = false;
            LbSource.AutoPostBackOnReorder = false;
            LbSource.SelectionMode = ListBoxSelectionMode.Multiple;
            LbSource.TransferMode = ListBoxTransferMode.Move;
            LbSource.ButtonSettings.Position = ListBoxButtonPosition.Right;
            LbSource.ButtonSettings.ShowTransferAll = true;
            src.Controls.Add(LbSource);




            HtmlGenericControl dest = new HtmlGenericControl("div");
            if (SideBySide)
            {
                dest.Style.Add(HtmlTextWriterStyle.Width, "49%");
            }
            else
            {
                if (LbWidth != Unit.Empty)
                {
                    dest.Style.Add(HtmlTextWriterStyle.Width, LbWidth.ToString());
                }
                else
                {
                    dest.Style.Add(HtmlTextWriterStyle.Width, "100%");
                }
            }
            dest.Style.Add(HtmlTextWriterStyle.Position, "relative");
            // Side by side, the destination floats right against the left-floated source; stacked,
            // it floats left and falls below the source.
            if (SideBySide)
            {
                dest.Style.Add("float", "right");
            }
            else
            {
                dest.Style.Add("float", "left");
            }
            LbDest = new RadListBox();
            LbDest.ID = "RadLstDest";
            LbDest.Height = LbHeight;
            LbDest.Width = new Unit(100, UnitType.Percentage);
            LbDest.EnableDragAndDrop = true;
            LbDest.CausesValidation = false;
            LbDest.AllowReorder = true;
            LbDest.AllowDelete = false;
            LbDest.AutoPostBack = false;
            LbDest.AutoPostBackOnTransfer = false;
            LbDest.AutoPostBackOnReorder = false;
            LbDest.SelectionMode = ListBoxSelectionMode.Multiple;

            // Points the source's transfer buttons at the destination list by its ID.
            LbSource.TransferToID = LbDest.ID;
            dest.Controls.Add(LbDest);

            this.Controls.Add(src);
            this.Controls.Add(dest);

            ChildControlsCreated = true;
            if (SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox CreateChildControls END.", SelListBoxTrace.Sw.Info);
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose || SelListBoxTrace.Sw.TraceVerbose)
            {
                string msg = String.Format(CultureInfo.InvariantCulture, "[V]SelListBox OnPreRender BEG IsPostBack: {0}", Page.IsPostBack);
                System.Diagnostics.Trace.WriteLine(msg, WebControlsTraceSwitch.Sw.TraceVerbose ? WebControlsTraceSwitch.Sw.Info : SelListBoxTrace.Sw.Info);
            }

            // The pending selection is applied here, after any DataBind during load or event
            // handling and before rendering.
            SetSelection();
            // Relative positioning is added only when the page has set none, so a caller's value
            // is kept.
            if (this.Style[HtmlTextWriterStyle.Position] == null)
            {
                this.Style.Add(HtmlTextWriterStyle.Position, "relative");
            }

            LbSource.Height = LbHeight;
            LbDest.Height = LbHeight;

            base.OnPreRender(e);
            if (WebControlsTraceSwitch.Sw.TraceVerbose || SelListBoxTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]SelListBox OnPreRender END.", WebControlsTraceSwitch.Sw.TraceVerbose ? WebControlsTraceSwitch.Sw.Info : SelListBoxTrace.Sw.Info);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Children are created during Init so the two lists can load their view state and
            // posted values on postback.
            this.EnsureChildControls();
            base.OnInit(e);
        }
    }
}
