// Stand-in for Telerik.Web.UI's RadMenu and RadPanelBar (not served by NuGet): nested lists of links;
// a panel item shows its sub-items when expanded, and the controls placed in it.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum ItemFlow { Horizontal, Vertical }

    public enum PanelBarExpandMode { MultipleExpandedItems, SingleExpandedItem, FullExpandedItem }

    public enum RadPanelItemImagePosition { Left, Right }

    public class RadMenuItem : ControlItem
    {
        public RadMenuItem() { Items = new ItemList<RadMenuItem>(this); }
        public RadMenuItem(string text) : this() { Text = text; }

        public ItemList<RadMenuItem> Items { get; private set; }
        public string NavigateUrl { get; set; }
        public string CssClass { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            NavigationRender.Item(writer, this, NavigateUrl, CssClass, null, false, RadPanelItemImagePosition.Left);
            RenderContent(writer);
            // Sub-items are always written as a visible nested list, whereas Telerik's menu shows
            // them as drop-downs that open on hover or click.
            NavigationRender.List(writer, Items, true);
            writer.RenderEndTag();
        }
    }

    public class RadPanelItem : ControlItem
    {
        public RadPanelItem() { Items = new ItemList<RadPanelItem>(this); }
        public RadPanelItem(string text) : this() { Text = text; }

        public ItemList<RadPanelItem> Items { get; private set; }
        public string NavigateUrl { get; set; }
        public string ImageUrl { get; set; }
        public RadPanelItemImagePosition ImagePosition { get; set; }
        public bool Expanded { get; set; }
        public Unit Width { get; set; }
        public Unit Height { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            if (!Height.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            NavigationRender.Item(writer, this, NavigateUrl, null, ImageUrl, Expanded, ImagePosition);
            RenderContent(writer);
            NavigationRender.List(writer, Items, Expanded);
            writer.RenderEndTag();
        }
    }

    internal static class NavigationRender
    {
        /// <summary>Opens the item's li and writes its link; the caller closes the li.</summary>
        public static void Item(HtmlTextWriter writer, ControlItem item, string url, string css, string image, bool expanded, RadPanelItemImagePosition imagePosition)
        {
            item.Attributes.AddAttributes(writer);
            string cls = (css + (item.Selected ? " rSelected" : string.Empty) + (expanded ? " rExpanded" : string.Empty)).Trim();
            if (cls.Length > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Class, cls);
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (!string.IsNullOrEmpty(url))
                writer.AddAttribute(HtmlTextWriterAttribute.Href, item.ResolveClientUrl(url));
            if (!string.IsNullOrEmpty(item.ToolTip))
                writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            if (!string.IsNullOrEmpty(image) && imagePosition == RadPanelItemImagePosition.Left)
                Image(writer, item, image);
            writer.WriteEncodedText(item.Text);
            if (!string.IsNullOrEmpty(image) && imagePosition == RadPanelItemImagePosition.Right)
                Image(writer, item, image);
            writer.RenderEndTag();
        }

        private static void Image(HtmlTextWriter writer, ControlItem item, string image)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Src, item.ResolveClientUrl(image));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        public static void List(HtmlTextWriter writer, IList items, bool shown)
        {
            if (items.Count == 0)
                return;
            if (!shown)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (ControlItem item in items)
                item.RenderControl(writer);
            writer.RenderEndTag();
        }

        public static T Find<T>(ItemList<T> items, string value, System.Func<T, ItemList<T>> children) where T : ControlItem
        {
            foreach (T item in items)
            {
                if (item.Value == value)
                    return item;
                T found = Find(children(item), value, children);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class RadMenu : RadWebControl
    {
        public RadMenu() { Items = new ItemList<RadMenuItem>(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ItemList<RadMenuItem> Items { get; private set; }
        public ItemFlow Flow { get; set; }

        /// <summary>Looks through all levels of items.</summary>
        public RadMenuItem FindItemByValue(string value) { return NavigationRender.Find(Items, value, i => i.Items); }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Items.Count > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rmRootGroup rm" + Flow);
            NavigationRender.List(writer, Items, true);
        }
    }

    public class RadPanelBar : RadWebControl
    {
        public RadPanelBar() { Items = new ItemList<RadPanelItem>(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ItemList<RadPanelItem> Items { get; private set; }
        /// <summary>
        /// ExpandMode and PersistStateInCookie are only stored. Items open or close solely by their
        /// Expanded flag and nothing on the page toggles them, whereas Telerik's panel bar expands
        /// items on click and, in SingleExpandedItem mode, collapses the others.
        /// </summary>
        public PanelBarExpandMode ExpandMode { get; set; }
        public bool PersistStateInCookie { get; set; }
        // Names of client-side handlers; the plain HTML stand-in has no client object to call them.
        public string OnClientMouseOver { get; set; }
        public string OnClientMouseOut { get; set; }

        /// <summary>Looks through all levels of items.</summary>
        public RadPanelItem FindItemByValue(string value) { return NavigationRender.Find(Items, value, i => i.Items); }

        public void ClearSelectedItems() { Clear(Items); }

        private static void Clear(ItemList<RadPanelItem> items)
        {
            foreach (RadPanelItem item in items)
            {
                item.Selected = false;
                Clear(item.Items);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            NavigationRender.List(writer, Items, true);
        }
    }
}
