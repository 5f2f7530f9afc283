// Stand-in for Telerik.Web.UI (RadControls for ASP.NET AJAX, not served by NuGet): the bases shared by
// the stand-in controls. Controls render plain HTML and raise their server events on a normal postback.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A control rendered as a div; Skin only names a css class.</summary>
    public class RadWebControl : WebControl
    {
        public RadWebControl() : base(HtmlTextWriterTag.Div) { }

        public string Skin { get { return (string)ViewState["Skin"] ?? string.Empty; } set { ViewState["Skin"] = value; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(Skin) && string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, GetType().Name + "_" + Skin);
        }

        /// <summary>A call of __doPostBack(this, argument), for links and client events.</summary>
        protected string PostBackScript(string argument)
        {
            return Page == null ? string.Empty : Page.ClientScript.GetPostBackEventReference(this, argument);
        }
    }

    /// <summary>A control that is declared on the page but shows nothing in plain HTML.</summary>
    public abstract class RadNonVisualControl : RadWebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>An item of a list control (combo item, tab, node, menu item ...). Items are child
    /// controls of their owner, so templates and other controls can be placed inside them.</summary>
    public abstract class ControlItem : Control
    {
        private AttributeCollection _attributes;
        internal IList OwnerList;
        internal Control OwnerControl;

        public string Text { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public virtual bool Selected { get; set; }
        public string ToolTip { get; set; }
        public AttributeCollection Attributes
        {
            get { return _attributes ?? (_attributes = new AttributeCollection(new StateBag(true))); }
        }

        /// <summary>Position of the item in the list that holds it, -1 when it is in none.</summary>
        public int Index { get { return OwnerList == null ? -1 : OwnerList.IndexOf(this); } }

        /// <summary>Renders the controls placed in the item (not its sub-items).</summary>
        protected void RenderContent(HtmlTextWriter writer)
        {
            foreach (Control c in Controls)
                if (!(c is ControlItem))
                    c.RenderControl(writer);
        }
    }

    /// <summary>The items of one owner; an item added here leaves the list it was in and becomes a
    /// child control of the owner.</summary>
    public class ItemList<T> : Collection<T> where T : ControlItem
    {
        protected readonly Control _owner;

        public ItemList(Control owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            if (item.OwnerList != null)
                item.OwnerList.Remove(item);
            base.InsertItem(index, item);
            item.OwnerList = this;
            item.OwnerControl = _owner;
            _owner.Controls.Add(item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                Detach(item);
            base.ClearItems();
        }

        private static void Detach(T item)
        {
            item.OwnerList = null;
            item.OwnerControl = null;
            if (item.Parent != null)
                item.Parent.Controls.Remove(item);
        }

        protected T FindByValue(string value)
        {
            foreach (T item in this)
                if (item.Value == value)
                    return item;
            return null;
        }

        protected T FindByText(string text)
        {
            foreach (T item in this)
                if (item.Text == text)
                    return item;
            return null;
        }
    }
}

// The portal's code imports these namespaces; the types it takes from them live here.
namespace Telerik.Web
{
    /// <summary>Reads a data source and its items' fields the way the list controls bind them.</summary>
    public static class DataFieldReader
    {
        public static IEnumerable Rows(object dataSource)
        {
            var listSource = dataSource as System.ComponentModel.IListSource;
            return listSource != null ? listSource.GetList() : dataSource as IEnumerable ?? new object[0];
        }

        public static string Read(object dataItem, string field)
        {
            if (string.IsNullOrEmpty(field))
                return Convert.ToString(dataItem);
            return Convert.ToString(DataBinder.Eval(dataItem, field));
        }
    }
}
