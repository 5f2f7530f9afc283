// Stand-in for Telerik.Web.UI's RadListBox (not served by NuGet): a multiple select list; with
// AllowTransfer, links post back and move the selected (or all) items to the list named by
// TransferToID or back. Items are kept in view state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Xml;
using Telerik.Web;

namespace Telerik.Web.UI
{
    public enum ListBoxSelectionMode { Single, Multiple }

    public enum ListBoxTransferMode { Move, Copy }

    public enum ListBoxButtonPosition { Left, Right, Top, Bottom }

    public class ListBoxButtonSettings
    {
        /// <summary>
        /// Position is not read: the transfer links always follow the select, whereas Telerik
        /// places its buttons on the side Position names.
        /// </summary>
        public ListBoxButtonPosition Position { get; set; }
        public bool ShowTransferAll { get; set; }
    }

    public class RadListBoxItem : ControlItem
    {
        public RadListBoxItem() { }
        public RadListBoxItem(string text, string value) { Text = text; Value = value; }
    }

    public class RadListBoxItemCollection : ItemList<RadListBoxItem>
    {
        public RadListBoxItemCollection(RadListBox owner) : base(owner) { }
    }

    public class RadListBox : RadWebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        public RadListBox()
        {
            Items = new RadListBoxItemCollection(this);
            ButtonSettings = new ListBoxButtonSettings();
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadListBoxItemCollection Items { get; private set; }
        public ListBoxButtonSettings ButtonSettings { get; private set; }
        /// <summary>
        /// AllowDelete and AllowReorder render no buttons here, and AllowTransferOnDoubleClick and
        /// EnableDragAndDrop add no behaviour. Telerik's list box shows delete and reorder buttons
        /// and supports those gestures when they are set.
        /// </summary>
        public bool AllowDelete { get; set; }
        public bool AllowReorder { get; set; }
        public bool AllowTransfer { get; set; }
        public bool AllowTransferOnDoubleClick { get; set; }
        /// <summary>
        /// AutoPostBack adds no change handler to the select, and no selection-changed event
        /// exists, so a new selection only reaches Items with the next post. Telerik's list box
        /// posts back on a selection change when AutoPostBack is set and raises
        /// SelectedIndexChanged.
        /// </summary>
        public bool AutoPostBack { get; set; }
        public bool AutoPostBackOnReorder { get; set; }
        public bool AutoPostBackOnTransfer { get; set; }
        public bool CausesValidation { get; set; }
        public bool EnableDragAndDrop { get; set; }
        public ListBoxSelectionMode SelectionMode { get; set; }
        public ListBoxTransferMode TransferMode { get; set; }
        public string TransferToID { get; set; }
        public object DataSource { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }

        public RadListBoxItem FindItemByValue(string value)
        {
            foreach (RadListBoxItem item in Items)
                if (item.Value == value)
                    return item;
            return null;
        }

        public RadListBoxItem FindItemByText(string text)
        {
            foreach (RadListBoxItem item in Items)
                if (item.Text == text)
                    return item;
            return null;
        }

        /// <summary>Moves (or, in Copy mode, copies) the items from source to the top of destination,
        /// one after the other, so the last one given ends up first.</summary>
        public void Transfer(IList<RadListBoxItem> items, RadListBox source, RadListBox destination)
        {
            foreach (RadListBoxItem item in new List<RadListBoxItem>(items))
            {
                RadListBoxItem moved = item;
                if (TransferMode == ListBoxTransferMode.Copy)
                    moved = new RadListBoxItem(item.Text, item.Value);
                else
                    source.Items.Remove(item);
                moved.Selected = false;
                destination.Items.Insert(0, moved);
            }
        }

        /// <summary>Items from an xml file: each element with a Text attribute below the root.</summary>
        public void LoadContentFile(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file.StartsWith("~") || file.StartsWith("/") ? HttpContext.Current.Server.MapPath(file) : file);
            Items.Clear();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                if (node is XmlElement)
                    Items.Add(new RadListBoxItem(((XmlElement)node).GetAttribute("Text"), ((XmlElement)node).GetAttribute("Value")));
        }

        public override void DataBind()
        {
            if (DataSource != null)
            {
                Items.Clear();
                foreach (object row in DataFieldReader.Rows(DataSource))
                    Items.Add(new RadListBoxItem(DataFieldReader.Read(row, DataTextField), DataFieldReader.Read(row, DataValueField)));
            }
            base.DataBind();
        }

        protected override object SaveViewState()
        {
            var texts = new string[Items.Count];
            var values = new string[Items.Count];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = Items[i].Text;
                values[i] = Items[i].Value;
            }
            return new object[] { base.SaveViewState(), texts, values };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            var texts = (string[])state[1];
            var values = (string[])state[2];
            Items.Clear();
            for (int i = 0; i < texts.Length; i++)
                Items.Add(new RadListBoxItem(texts[i], values[i]));
        }

        private RadListBox TransferTo
        {
            get { return string.IsNullOrEmpty(TransferToID) || NamingContainer == null ? null : NamingContainer.FindControl(TransferToID) as RadListBox; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Size, "8");
            if (SelectionMode == ListBoxSelectionMode.Multiple)
                writer.AddAttribute("multiple", "multiple");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            foreach (RadListBoxItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            if (AllowTransfer && TransferTo != null)
            {
                RenderButton(writer, "t", "&gt;");
                if (ButtonSettings.ShowTransferAll)
                    RenderButton(writer, "ta", "&gt;&gt;");
                RenderButton(writer, "b", "&lt;");
                if (ButtonSettings.ShowTransferAll)
                    RenderButton(writer, "ba", "&lt;&lt;");
            }
        }

        private void RenderButton(HtmlTextWriter writer, string argument, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + PostBackScript(argument));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.Write(text);
            writer.RenderEndTag();
        }

        /// <summary>The posted selection marks the selected items.</summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var selected = new List<string>(postCollection.GetValues(postDataKey) ?? new string[0]);
            foreach (RadListBoxItem item in Items)
                item.Selected = selected.Contains(item.Value);
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        /// <summary>A transfer link: "t"/"ta" move the selected/all items to the other list, "b"/"ba" back.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            RadListBox other = TransferTo;
            if (other == null)
                return;
            bool back = eventArgument.StartsWith("b");
            RadListBox from = back ? other : this;
            var items = new List<RadListBoxItem>();
            foreach (RadListBoxItem item in from.Items)
                if (item.Selected || eventArgument.EndsWith("a"))
                    items.Add(item);
            items.Reverse();
            Transfer(items, from, back ? this : other);
        }
    }
}
