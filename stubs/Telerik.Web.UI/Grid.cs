// Stand-in for Telerik.Web.UI's RadGrid (not served by NuGet): a table with one column per field of the
// data, bound from DataSource or, when that is empty, from NeedDataSource (on load, so rows exist when
// postback events come). A row click posts back as the "RowClick" command; rows listed in EditIndexes
// get an edit form whose Update/Cancel buttons raise ItemCommand and ItemUpdated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Builds a table whose rows come from DataSource, or from NeedDataSource when DataSource is
    /// null; when NeedDataSource is handled, it binds on load so rows exist before postback events
    /// arrive. Each row is a GridDataItem with one cell per property of the first row and a
    /// hashtable of its DataKeyNames values, and rows listed in EditIndexes also get an edit-form
    /// item. Row clicks and edit-form buttons both end in Command, which raises ItemCommand, and
    /// for Update also ItemUpdated, and may take the row out of edit mode. Only SelectedIndexes
    /// goes into view state.
    /// </summary>
    public abstract class GridItem : TableRow, INamingContainer
    {
        public GridTableView OwnerTableView { get; internal set; }
        public int ItemIndex { get; internal set; }
        public object DataItem { get; internal set; }

        public bool Selected
        {
            get { return OwnerTableView.OwnerGrid.SelectedIndexes.Contains(ItemIndex); }
            set
            {
                List<int> selected = OwnerTableView.OwnerGrid.SelectedIndexes;
                selected.Remove(ItemIndex);
                if (value)
                    selected.Add(ItemIndex);
            }
        }
    }

    public class GridEditableItem : GridItem
    {
        internal readonly Dictionary<string, TableCell> CellsByColumn = new Dictionary<string, TableCell>();

        /// <summary>The cell of the column with this unique name (the data field's name).</summary>
        public TableCell this[string columnUniqueName] { get { return CellsByColumn[columnUniqueName]; } }
    }

    public class GridDataItem : GridEditableItem
    {
        /// <summary>The edit form shown for this row while it is in edit mode, else null.</summary>
        public GridEditFormItem EditFormItem { get; internal set; }
    }

    public class GridEditFormItem : GridEditableItem { }

    public class GridTableView
    {
        internal GridTableView(RadGrid owner) { OwnerGrid = owner; }

        public RadGrid OwnerGrid { get; private set; }
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataKeyNames { get; set; } = new string[0];
        public List<GridDataItem> Items { get; } = new List<GridDataItem>();
        /// <summary>Per row, the values of the DataKeyNames fields by name.</summary>
        public List<Hashtable> DataKeyValues { get; } = new List<Hashtable>();
        internal readonly List<string> Columns = new List<string>();
    }

    /// <summary>Declared in markup for the edit forms; the stand-in's edit forms use plain text boxes.</summary>
    public class GridTextBoxColumnEditor : RadNonVisualControl { }

    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item) { Item = item; }

        public GridItem Item { get; private set; }
    }

    public class GridCommandEventArgs : CommandEventArgs
    {
        public GridCommandEventArgs(GridItem item, string commandName, object argument) : base(commandName, argument) { Item = item; }

        public GridItem Item { get; private set; }
    }

    public class GridUpdatedEventArgs : EventArgs
    {
        public GridUpdatedEventArgs(GridItem item) { Item = item; }

        public GridItem Item { get; private set; }
        public bool KeepInEditMode { get; set; }
    }

    public class GridNeedDataSourceEventArgs : EventArgs { }

    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);
    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);
    public delegate void GridUpdatedEventHandler(object sender, GridUpdatedEventArgs e);
    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);

    public class RadGrid : RadWebControl, IPostBackEventHandler
    {
        private bool _bound;

        public RadGrid() { MasterTableView = new GridTableView(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView { get; private set; }
        public object DataSource { get; set; }
        public List<GridDataItem> Items { get { return MasterTableView.Items; } }
        public List<int> SelectedIndexes { get; } = new List<int>();
        /// <summary>Rows shown with an edit form; set anew on each request.</summary>
        public List<int> EditIndexes { get; } = new List<int>();
        public List<GridDataItem> SelectedItems { get { return Items.FindAll(i => i.Selected); } }

        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridItemEventHandler ItemCreated;
        public event GridCommandEventHandler ItemCommand;
        public event GridUpdatedEventHandler ItemUpdated;

        public void Rebind() { DataBind(); }

        /// <summary>Builds the rows from DataSource, asking NeedDataSource for it when it is empty.</summary>
        public override void DataBind()
        {
            _bound = true;
            OnDataBinding(EventArgs.Empty);
            if (DataSource == null && NeedDataSource != null)
                NeedDataSource(this, new GridNeedDataSourceEventArgs());
            Controls.Clear();
            Items.Clear();
            MasterTableView.DataKeyValues.Clear();
            MasterTableView.Columns.Clear();
            if (DataSource == null)
                return;
            PropertyDescriptorCollection fields = null;
            foreach (object row in DataFieldReader.Rows(DataSource))
            {
                if (fields == null)
                {
                    // Columns always come from the first row's properties, and the same
                    // descriptors are applied to every later row; RadGrid can also use columns
                    // declared in markup, which this stub has no place for.
                    fields = TypeDescriptor.GetProperties(row);
                    foreach (PropertyDescriptor field in fields)
                        MasterTableView.Columns.Add(field.Name);
                }
                var item = new GridDataItem { OwnerTableView = MasterTableView, ItemIndex = Items.Count, DataItem = row };
                var keys = new Hashtable();
                foreach (string key in MasterTableView.DataKeyNames)
                    keys[key] = fields[key] == null ? null : fields[key].GetValue(row);
                MasterTableView.DataKeyValues.Add(keys);
                foreach (PropertyDescriptor field in fields)
                {
                    var cell = new TableCell { Text = System.Web.HttpUtility.HtmlEncode(Convert.ToString(field.GetValue(row))) };
                    item.Cells.Add(cell);
                    item.CellsByColumn[field.Name] = cell;
                }
                if (Page != null)
                    item.Attributes["onclick"] = PostBackScript("RowClick|" + item.ItemIndex);
                Items.Add(item);
                Controls.Add(item);
                Created(item);
                if (EditIndexes.Contains(item.ItemIndex))
                {
                    item.EditFormItem = EditForm(item, fields, row);
                    Controls.Add(item.EditFormItem);
                    Created(item.EditFormItem);
                }
            }
        }

        private void Created(GridItem item)
        {
            if (ItemCreated != null)
                ItemCreated(this, new GridItemEventArgs(item));
        }

        private GridEditFormItem EditForm(GridDataItem item, PropertyDescriptorCollection fields, object row)
        {
            var form = new GridEditFormItem { OwnerTableView = MasterTableView, ItemIndex = item.ItemIndex, DataItem = row };
            var cell = new TableCell { ColumnSpan = fields.Count };
            foreach (PropertyDescriptor field in fields)
            {
                cell.Controls.Add(new Label { Text = System.Web.HttpUtility.HtmlEncode(field.Name) });
                var box = new TextBox { ID = field.Name, Text = Convert.ToString(field.GetValue(row)) };
                cell.Controls.Add(box);
                form.CellsByColumn[field.Name] = cell;
            }
            cell.Controls.Add(new Button { ID = "UpdateButton", Text = "Update", CommandName = "Update" });
            cell.Controls.Add(new Button { ID = "CancelButton", Text = "Cancel", CommandName = "Cancel" });
            form.Cells.Add(cell);
            return form;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!_bound && NeedDataSource != null)
                DataBind();
        }

        protected override object SaveViewState() { return new object[] { base.SaveViewState(), SelectedIndexes.ToArray() }; }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            SelectedIndexes.Clear();
            SelectedIndexes.AddRange((int[])state[1]);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (string column in MasterTableView.Columns)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(column);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            foreach (Control item in Controls)
            {
                var gridItem = item as GridItem;
                if (gridItem != null && gridItem.Selected)
                    gridItem.CssClass = "rgSelectedRow";
                item.RenderControl(writer);
            }
            writer.RenderEndTag();
        }

        /// <summary>Commands bubbled up from the edit forms' buttons.</summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var command = args as CommandEventArgs;
            if (command == null)
                return false;
            Control c = source as Control;
            while (c != null && !(c is GridItem))
                c = c.Parent;
            if (c == null)
                return false;
            Command((GridItem)c, command.CommandName, command.CommandArgument);
            return true;
        }

        private void Command(GridItem item, string name, object argument)
        {
            var e = new GridCommandEventArgs(item, name, argument);
            if (ItemCommand != null)
                ItemCommand(this, e);
            if (name == "Update")
            {
                var updated = new GridUpdatedEventArgs(item);
                // ItemUpdated follows every Update command here, and no data is written anywhere;
                // in RadGrid it reports an automatic update done through a data source control.
                if (ItemUpdated != null)
                    ItemUpdated(this, updated);
                if (!updated.KeepInEditMode)
                    EditIndexes.Remove(item.ItemIndex);
            }
            else if (name == "Cancel")
                EditIndexes.Remove(item.ItemIndex);
        }

        /// <summary>A row click: "RowClick|row index".</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] parts = eventArgument.Split('|');
            int index;
            if (parts.Length == 2 && int.TryParse(parts[1], out index) && index >= 0 && index < Items.Count)
                Command(Items[index], parts[0], null);
        }
    }
}
