// Stand-in for Telerik.Web.UI's RadComboBox (not served by NuGet): a select list that posts its value
// back; load on demand is a text field whose posted text raises ItemsRequested.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using Telerik.Web;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A select list that posts its chosen value back on a normal postback; with load on demand on,
    /// text posted from an extra text box raises ItemsRequested before the posted value is matched
    /// to an item. View state keeps only each item's text and value, the selected index and the set
    /// text, so DataItem is lost after a postback.
    /// </summary>
    public enum RadComboBoxSort { None, Ascending, Descending }

    public class RadComboBoxItem : ControlItem, INamingContainer, IDataItemContainer
    {
        public RadComboBoxItem() { }
        public RadComboBoxItem(string text, string value) { Text = text; Value = value; }

        public RadComboBox ComboBoxParent { get { return OwnerControl as RadComboBox; } }
        public object DataItem { get; set; }
        int IDataItemContainer.DataItemIndex { get { return Index; } }
        int IDataItemContainer.DisplayIndex { get { return Index; } }

        /// <summary>A combo has one selected item: selecting this one clears the others.</summary>
        public override bool Selected
        {
            get { return base.Selected; }
            set
            {
                if (value && ComboBoxParent != null)
                    ComboBoxParent.ClearSelection();
                base.Selected = value;
            }
        }
    }

    public class RadComboBoxItemCollection : ItemList<RadComboBoxItem>
    {
        public RadComboBoxItemCollection(RadComboBox owner) : base(owner) { }

        public RadComboBoxItem FindItemByValue(string value) { return FindByValue(value); }

        protected override void InsertItem(int index, RadComboBoxItem item)
        {
            base.InsertItem(index, item);
            ITemplate template = ((RadComboBox)_owner).ItemTemplate;
            if (template != null && item.Controls.Count == 0)
                template.InstantiateIn(item);
        }
    }

    public class RadComboBoxItemsRequestedEventArgs : EventArgs
    {
        public string Text { get; set; }
    }

    public delegate void RadComboBoxItemsRequestedEventHandler(object sender, RadComboBoxItemsRequestedEventArgs e);

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string value) { Text = text; Value = value; }

        public string Text { get; private set; }
        public string Value { get; private set; }
    }

    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    /// <summary>Validators (a required setting's) check the selected value.</summary>
    [ValidationProperty("SelectedValue")]
    public class RadComboBox : RadWebControl, IPostBackDataHandler
    {
        private readonly RadComboBoxItemCollection _items;
        private string _text;

        public RadComboBox() { _items = new RadComboBoxItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadComboBoxItemCollection Items { get { return _items; } }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadComboBoxItem))]
        public ITemplate ItemTemplate { get; set; }

        public bool AutoPostBack { get; set; }
        public object DataSource { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public bool EnableLoadOnDemand { get; set; }
        public RadComboBoxSort Sort { get; set; }
        public bool SortCaseSensitive { get; set; }
        // Names of client-side handlers; the plain HTML stand-in has no client object to call them.
        public string OnClientItemsRequested { get; set; }
        public string OnClientSelectedIndexChanging { get; set; }
        public string OnClientDropDownOpened { get; set; }

        public event RadComboBoxItemsRequestedEventHandler ItemsRequested;
        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Items[i].Selected)
                        return i;
                return -1;
            }
            set
            {
                ClearSelection();
                if (value >= 0 && value < Items.Count)
                    Items[value].Selected = true;
            }
        }

        public RadComboBoxItem SelectedItem { get { int i = SelectedIndex; return i < 0 ? null : Items[i]; } }

        public string SelectedValue
        {
            get { return SelectedItem == null ? string.Empty : SelectedItem.Value; }
            set
            {
                RadComboBoxItem item = FindItemByValue(value);
                if (item != null)
                    item.Selected = true;
            }
        }

        /// <summary>The text shown: the selected item's, else the text set.</summary>
        public string Text
        {
            get { return SelectedItem != null ? SelectedItem.Text : _text ?? string.Empty; }
            set { _text = value; }
        }

        public void ClearSelection()
        {
            foreach (RadComboBoxItem item in Items)
                item.Selected = false;
        }

        public RadComboBoxItem FindItemByValue(string value) { return Items.FindItemByValue(value); }

        public void SortItems()
        {
            if (Sort == RadComboBoxSort.None)
                return;
            var sorted = new List<RadComboBoxItem>(Items);
            StringComparer cmp = SortCaseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase;
            // OrderBy keeps items with equal texts in their order
            var ordered = new List<RadComboBoxItem>(System.Linq.Enumerable.OrderBy(sorted, i => i.Text, cmp));
            if (Sort == RadComboBoxSort.Descending)
                ordered.Reverse();
            Items.Clear();
            foreach (RadComboBoxItem item in ordered)
                Items.Add(item);
        }

        /// <summary>With a DataSource the items are rebuilt from it; then the items' templates bind.</summary>
        public override void DataBind()
        {
            if (DataSource != null)
            {
                Items.Clear();
                foreach (object row in DataFieldReader.Rows(DataSource))
                    Items.Add(new RadComboBoxItem(DataFieldReader.Read(row, DataTextField), DataFieldReader.Read(row, DataValueField)) { DataItem = row });
            }
            base.DataBind();
        }

        protected override object SaveViewState()
        {
            var texts = new string[Items.Count];
            var values = new string[Items.Count];
            for (int i = 0; i < Items.Count; i++)
            {
                texts[i] = Items[i].Text;
                values[i] = Items[i].Value;
            }
            return new object[] { base.SaveViewState(), texts, values, SelectedIndex, _text };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            var texts = (string[])state[1];
            var values = (string[])state[2];
            Items.Clear();
            for (int i = 0; i < texts.Length; i++)
                Items.Add(new RadComboBoxItem(texts[i], values[i]));
            SelectedIndex = (int)state[3];
            _text = (string)state[4];
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // an empty list posts no value, yet text typed into the load-on-demand field must be read
            if (EnableLoadOnDemand && Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// Plain HTML only: a native select named by UniqueID, then an optional text input and the
        /// templated items in divs; the real RadComboBox renders its own input and drop-down with a
        /// client-side object, which is why the OnClient handler names do nothing here.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Input");
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, PostBackScript(string.Empty));
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            foreach (RadComboBoxItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                if (item.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            if (EnableLoadOnDemand)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$Text");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            if (ItemTemplate != null)
                foreach (RadComboBoxItem item in Items)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    item.RenderControl(writer);
                    writer.RenderEndTag();
                }
        }

        /// <summary>Text posted in the load-on-demand field asks for new items; the posted value selects
        /// an item. Nothing selected shows the first item, so posting that one back is no change.</summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string text = postCollection[postDataKey + "$Text"];
            // ItemsRequested is raised here during an ordinary full postback, whereas the real
            // RadComboBox raises it on an AJAX callback while the user types, without posting the
            // page.
            if (EnableLoadOnDemand && !string.IsNullOrEmpty(text) && ItemsRequested != null)
                ItemsRequested(this, new RadComboBoxItemsRequestedEventArgs { Text = text });
            RadComboBoxItem item = FindItemByValue(postCollection[postDataKey]);
            if (item == null)
                return false;
            int old = SelectedIndex;
            item.Selected = true;
            return SelectedIndex != old && !(old < 0 && SelectedIndex == 0);
        }

        protected virtual void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new RadComboBoxSelectedIndexChangedEventArgs(Text, SelectedValue));
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) { return LoadPostData(postDataKey, postCollection); }
        void IPostBackDataHandler.RaisePostDataChangedEvent() { RaisePostDataChangedEvent(); }
    }
}
