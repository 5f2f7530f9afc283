/*
 * A list-valued data type that edits its value through a Telerik RadComboBox and can show each
 * dropdown item as a one-row table of columns. The constructor stores the data source and field
 * names. In multi-column mode it also stores parallel lists of column widths and data field names.
 * EditControl builds the combo box lazily via InitializeComponents, and DataBind then fills it
 * from DataSource and reselects the item matching Val. The selected item's value is mirrored in
 * innerValue: ReadDataFromEditControl reads it back, the Val setter pushes it to the control, and
 * a selection change compares old and new values to raise a Changed event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Globalization;
using Telerik.Web.UI;
using ZenreNo.Diagnostics;
using System.Collections.Generic;

namespace ZenreNo.UI.DataTypes
{
    public class TMultiColumnDataType:ListDataType
    {
        /// <summary>
        /// Column widths as ints, converted to pixel Units when assigned to cells; the i-th width
        /// belongs to the i-th entry of colNameindex.
        /// </summary>
        List<int> colSzArray;
        /// <summary>
        /// Data item field names, one per column, evaluated with DataBinder.Eval against each bound
        /// item.
        /// </summary>
        List<string> colNameindex; 
        /// <summary>
        /// When true, items render through TableTemplate; otherwise the combo box shows
        /// DataTextField as plain text.
        /// </summary>
        bool multiCol;  

        public TMultiColumnDataType(object dataSource, string dataTextField, string dataValueField,List<int> colSzAr,List<string> colSInd, bool multi):base()
        {
            InnerDataType = PropertiesDataType.List;
            InnerDataSource = dataSource;
            DataValueField = dataValueField;
            DataTextField = dataTextField;
            colSzArray = colSzAr;
            colNameindex = colSInd;
            multiCol = multi;
            // The lists are checked only in multi-column mode because only then are they used. For
            // example, 3 names with 2 widths is rejected here, where InstantiateIn would otherwise
            // fail indexing colSzArray[2].
            if (multi)
            {
                if (colNameindex.Count != colSzArray.Count)
                {
                    string msg = String.Format("[E]TMultiColumnDataType Constructor colNameindex.Count:{0} != colSzArray.Count: {1}", colNameindex.Count, colSzArray.Count);
                    if (DataTypeTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, DataTypeTraceSwitch.Sw.Info);
                    throw new ArgumentException(msg);
                }
            }
        }

        public override object DataSource
        {
            get
            {
                // OnNeedData runs when no source is held, so a source can be supplied on demand;
                // the result is whatever InnerDataSource holds afterwards.
                if (InnerDataSource == null)
                {
                    OnNeedData(new EventArgs());
                }

                return InnerDataSource;
            }
        }
        /// <summary>
        /// Creates and configures the combo box without binding it; DataBind must run afterwards to
        /// fill its items.
        /// </summary>
        protected override void InitializeComponents()
        {
            RadComboBox cbc = new RadComboBox();
            cbc.Width  = controlWidth;

            if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]TMultiColumnDataType InitializeComponents multiCol:{0}.", multiCol), DataTypeTraceSwitch.Sw.Info);

            if (multiCol)
            {
                // The template is set before any binding so every item created by DataBind is
                // rendered as a column table.
                cbc.ItemTemplate = new TableTemplate(InnerDataSource,colSzArray,colNameindex);
            }

            if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]TMultiColumnDataType InitializeComponents HandleChanges: {0}",HandleChanges), DataTypeTraceSwitch.Sw.Info);

            // AutoPostBack makes a selection post the page back, so dd_SelectedIndexChanged runs
            // on the server.
            if (HandleChanges)
            {
                cbc.AutoPostBack = true;
                cbc.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(dd_SelectedIndexChanged);
            }
            if (ReadOnly)
            {
                cbc.Enabled = false;
            }

            // innerControl is assigned last, so EditControl keeps treating the control as absent
            // until it is fully configured.
            innerControl = cbc;
        }

        private void dd_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {         
            if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]TMultiColumnDataType dd_SelectedIndexChanged sender: {0}", sender), DataTypeTraceSwitch.Sw.Info);

            // The value is captured before and after reading the control, so the Changed event
            // carries both for handlers to compare.
            string oldIVal = Val;
            ReadDataFromEditControl();
            string newIVal = Val;
            OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, oldIVal, newIVal));
        }
        public override void DataBind()
        {
            try
            {
                RadComboBox cbc = (RadComboBox)innerControl;
                // Clearing items and selection first makes repeated DataBind calls start from an
                // empty list with no stale selection.
                cbc.Items.Clear();
                cbc.ClearSelection();
                cbc.DataSource = DataSource;
                cbc.DataValueField = DataValueField;
                cbc.DataTextField = DataTextField;
                cbc.DataBind();

                // The selection is restored from Val only after binding, because the Val setter
                // cannot select items that do not exist yet; an unmatched value leaves nothing
                // selected.
                RadComboBoxItem itm = cbc.FindItemByValue(Val);

                if (itm != null)
                {

                    itm.Selected = true;
                    
                }
            }
            catch (Exception ex) 
            {
                if (DataTypeTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]TMultiColumnDataType DataBind ex: {0}", ex), DataTypeTraceSwitch.Sw.Info);
                // The exception is logged and rethrown with its original stack trace.
                throw;
            }
        }

        public override string ReadDataFromEditControl()
        {
            Control editControl = EditControl;

            if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ListDataType ReadDataFromEditControl BEG Control is null: {0}, Val: {1}.", editControl == null, Val), DataTypeTraceSwitch.Sw.Info);

            // A control of any other type leaves innerValue unchanged; with no selected item the
            // value becomes an empty string, not null.
            if (editControl is RadComboBox)
            {
                RadComboBox cbc = (RadComboBox)editControl;
                if (cbc.SelectedItem != null)
                {
                    innerValue = cbc.SelectedItem.Value;
                }
                else
                {
                    innerValue = string.Empty;
                }
            }

            if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ListDataType ReadDataFromEditControl END InnerValue: {0}.", innerValue), DataTypeTraceSwitch.Sw.Info);

            return Val;
        }
        public override Control EditControl
        {
            get
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]TMultiColumnDataType EditControl GET.", DataTypeTraceSwitch.Sw.Info);
                if (innerControl == null)
                {
                    InitializeComponents();
                }
                return innerControl;
            }

            set
            {
                if (value is RadComboBox)
                {
                    // An assigned combo box replaces the internal one. innerValue is then taken
                    // from its current selection, so Val reflects the new control at once.
                    if (value != innerControl) innerControl = value;
                    RadComboBox cbc = (RadComboBox)innerControl;
                    if (HandleChanges)
                    {
                        cbc.AutoPostBack = true;
                        cbc.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(dd_SelectedIndexChanged);
                    }

                    if (cbc.SelectedItem != null) innerValue = cbc.SelectedItem.Value;
                    else innerValue = String.Empty;

                    return;
                }

                string msg = string.Format("[E]TMultiColumnDataType EditControl RadCombobox values is required :{0} ", value.GetType().Name);
                if (DataTypeTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, DataTypeTraceSwitch.Sw.Info);
                throw new ArgumentException(msg);

            }
        }

        public override string Val
        {
            get
            {
                return innerValue;
            }
            set
            {
                innerValue = value;
                
                // Before the control exists the value is only stored; DataBind selects the
                // matching item later.
                if (innerControl == null) 
                {
                    return; 
                }

                if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]TMultiColumnDataType Value Set value: {0}", value), DataTypeTraceSwitch.Sw.Info);

                // An unknown value leaves the current selection as is while innerValue still
                // changes. For example, setting "7" with no item "7" stores "7" and selects
                // nothing new.
                RadComboBoxItem itm = ((RadComboBox)innerControl).FindItemByValue(value);
                if (itm != null)
                {
                    itm.Selected = true;
                }
            }
        }
        public override string Description
        {
            get
            {
                return "Telerik Combobox List";
            }
        }
        /// <summary>
        /// Item template that builds one table row per combo item, with one label per column, and
        /// fills the labels when the table data-binds.
        /// </summary>
        class TableTemplate : ITemplate
        {
            List<int> colSzArray; 
            List<string> colNameArray;

            public TableTemplate(object InnerDataSource, List<int> colSzAr, List<string> colSInd)
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]TMultiColumnDataType TableTemplate Ctor.", DataTypeTraceSwitch.Sw.Info);

                colSzArray = colSzAr;
                colNameArray = colSInd; 
            }

            public void InstantiateIn(Control container)
            {
                Table tab = new Table();
                // Prefixing the container's ClientID gives each item's table a distinct ID.
                tab.ID = "tab_" + container.ClientID;
                tab.CellPadding = 2;
                tab.CellSpacing = 0;
                TableRow row = new TableRow();

                if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]TMultiColumnDataType TableTemplate InstantiateIn colSzindex  : {0}", colNameArray.Count), DataTypeTraceSwitch.Sw.Info);

                // The loop runs over the name list and indexes widths by the same i, relying on
                // the equal-count check made in the constructor.
                for (int i = 0; i < colNameArray.Count; i++)
                {
                    TableCell cell = new TableCell();
                    cell.Width = colSzArray[i];

                    Label itmLbl = new Label();
                    itmLbl.ID = String.Format("Lbl_{0}", i);
                    cell.Controls.Add(itmLbl);

                    row.Controls.Add(cell);
                }
                tab.Controls.Add(row);
                // Field values are unknown when the template is instantiated; they are filled when
                // the table binds and the item's DataItem is available.
                tab.DataBinding += new EventHandler(tab_DataBinding);
                container.Controls.Add(tab);
            }

            void tab_DataBinding(object sender, EventArgs e)
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose) Trace.WriteLine("[V]TMultiColumnDataType TableTemplate tab_DataBinding BEG.", DataTypeTraceSwitch.Sw.Info);
                Table tab = (Table)sender;

                TableRow row = tab.Rows[0];
                // The binding container is the RadComboBoxItem the template was instantiated in,
                // and its DataItem is the current data source row.
                RadComboBoxItem container = (RadComboBoxItem)tab.BindingContainer;

                for (int i = 0; i < row.Cells.Count; i++)
                {
                    // Labels are found by position as the only control of each cell, in the order
                    // InstantiateIn added them.
                    Label itmLbl = (Label)row.Cells[i].Controls[0];

                    // With names {"Code","Name"} and a row where Code is 5 and Name is "Box", the
                    // labels show "5" and "Box".
                    itmLbl.Text = DataBinder.Eval(container.DataItem, colNameArray[i]).ToString();
                }
            }

        }
      
    }
}
