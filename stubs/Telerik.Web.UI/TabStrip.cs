// Stand-in for Telerik.Web.UI's RadTabStrip and RadMultiPage (not served by NuGet): tabs are links that
// post back; a click selects the tab and the page view of the same index, and raises TabClick. All page
// views render, the unselected ones hidden, so their fields are posted too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum TabStripAlign { Left, Center, Right, Justify }

    public enum TabStripOrientation { HorizontalTop, HorizontalBottom, VerticalLeft, VerticalRight }

    public class RadTab : ControlItem
    {
        public bool Enabled { get; set; } = true;
        /// <summary>The tab order number given to the tab.</summary>
        public short TabIndex { get; set; }

        private RadTabStrip Strip { get { return OwnerControl as RadTabStrip; } }

        public override bool Selected
        {
            get { return Strip != null && Strip.SelectedIndex == Index; }
            set
            {
                if (Strip != null && value)
                    Strip.SelectedIndex = Index;
                else if (Strip != null && Selected)
                    Strip.SelectedIndex = -1;
            }
        }
    }

    public class RadTabStripEventArgs : EventArgs
    {
        public RadTabStripEventArgs(RadTab tab) { Tab = tab; }

        public RadTab Tab { get; private set; }
    }

    public delegate void RadTabStripEventHandler(object sender, RadTabStripEventArgs e);

    public class RadTabStrip : RadWebControl, IPostBackEventHandler
    {
        private readonly ItemList<RadTab> _tabs;

        public RadTabStrip() { _tabs = new ItemList<RadTab>(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ItemList<RadTab> Tabs { get { return _tabs; } }

        public int SelectedIndex { get { return (int?)ViewState["SelectedIndex"] ?? -1; } set { ViewState["SelectedIndex"] = value; } }
        public RadTab SelectedTab { get { int i = SelectedIndex; return i >= 0 && i < Tabs.Count ? Tabs[i] : null; } }
        public string MultiPageID { get; set; }
        /// <summary>
        /// AutoPostBack is not read: every enabled tab is a postback link, whereas Telerik's tab
        /// strip switches tabs on the client and posts back only when AutoPostBack is true.
        /// </summary>
        public bool AutoPostBack { get; set; }
        /// <summary>
        /// CausesValidation is not read, so a tab click never runs page validation; Telerik
        /// validates before the postback when it is true.
        /// </summary>
        public bool CausesValidation { get; set; }
        public TabStripAlign Align { get; set; }
        public TabStripOrientation Orientation { get; set; }

        public event RadTabStripEventHandler TabClick;

        /// <summary>The multi-page named by MultiPageID, looked up from this control's naming containers outwards.</summary>
        private RadMultiPage MultiPage
        {
            get
            {
                if (string.IsNullOrEmpty(MultiPageID))
                    return null;
                for (Control c = NamingContainer; c != null; c = c.NamingContainer)
                {
                    var page = c.FindControl(MultiPageID) as RadMultiPage;
                    if (page != null)
                        return page;
                }
                return null;
            }
        }

        /// <summary>Tabs built in markup come back each request; what code changed on them is kept here.</summary>
        protected override object SaveViewState()
        {
            var enabled = new bool[Tabs.Count];
            for (int i = 0; i < enabled.Length; i++)
                enabled[i] = Tabs[i].Enabled;
            return new object[] { base.SaveViewState(), enabled };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            var enabled = (bool[])state[1];
            for (int i = 0; i < enabled.Length && i < Tabs.Count; i++)
                Tabs[i].Enabled = enabled[i];
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rts" + Orientation + " rts" + Align);
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadTab tab in Tabs)
            {
                if (tab.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtsSelected");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                bool link = tab.Enabled && IsEnabled;
                if (link)
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + PostBackScript(tab.Index.ToString()));
                if (!string.IsNullOrEmpty(tab.ToolTip))
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, tab.ToolTip);
                writer.RenderBeginTag(link ? HtmlTextWriterTag.A : HtmlTextWriterTag.Span);
                writer.WriteEncodedText(tab.Text);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>A tab click: the argument is the tab's index.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (!int.TryParse(eventArgument, out index) || index < 0 || index >= Tabs.Count || !Tabs[index].Enabled)
                return;
            SelectedIndex = index;
            RadMultiPage page = MultiPage;
            if (page != null)
                page.SelectedIndex = index;
            if (TabClick != null)
                TabClick(this, new RadTabStripEventArgs(Tabs[index]));
        }
    }

    /// <summary>The page views of a multi-page: its child controls that are page views.</summary>
    public class RadPageViewCollection : IEnumerable<RadPageView>
    {
        private readonly RadMultiPage _owner;

        public RadPageViewCollection(RadMultiPage owner) { _owner = owner; }

        private List<RadPageView> Views
        {
            get
            {
                var views = new List<RadPageView>();
                foreach (Control c in _owner.Controls)
                    if (c is RadPageView)
                        views.Add((RadPageView)c);
                return views;
            }
        }

        public int Count { get { return Views.Count; } }
        public RadPageView this[int index] { get { return Views[index]; } }
        public void Add(RadPageView view) { _owner.Controls.Add(view); }
        public int IndexOf(RadPageView view) { return Views.IndexOf(view); }
        public IEnumerator<RadPageView> GetEnumerator() { return Views.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class RadMultiPage : RadWebControl
    {
        public RadMultiPage() { PageViews = new RadPageViewCollection(this); }

        public RadPageViewCollection PageViews { get; private set; }
        public int SelectedIndex { get { return (int?)ViewState["SelectedIndex"] ?? -1; } set { ViewState["SelectedIndex"] = value; } }
    }

    /// <summary>A page of a multi-page; only the selected one shows.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class RadPageView : RadWebControl
    {
        private RadMultiPage MultiPage { get { return Parent as RadMultiPage; } }
        public int Index { get { return MultiPage == null ? -1 : MultiPage.PageViews.IndexOf(this); } }

        public bool Selected
        {
            get { return MultiPage != null && MultiPage.SelectedIndex == Index; }
            set
            {
                if (MultiPage != null && value)
                    MultiPage.SelectedIndex = Index;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!Selected)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }
    }
}
