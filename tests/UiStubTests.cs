using System.Collections.Specialized;
using System.IO;
using System.Web.UI;
using Telerik.Web.UI;
using Xunit;

namespace ZenreNo.Tests
{
    public class UiStubTests
    {
        [Fact]
        public void ComboAndTabStripRenderAndRaiseTheirEventsOnPostBack()
        {
            var page = new Page();
            var combo = new RadComboBox { ID = "cbo", AutoPostBack = true };
            combo.Items.Add(new RadComboBoxItem("One", "1"));
            combo.Items.Add(new RadComboBoxItem("Two", "2"));
            combo.SelectedIndex = 0;
            var strip = new RadTabStrip { ID = "tabs", MultiPageID = "pages", SelectedIndex = 0 };
            strip.Tabs.Add(new RadTab { Text = "A" });
            strip.Tabs.Add(new RadTab { Text = "B" });
            var pages = new RadMultiPage { ID = "pages" };
            pages.PageViews.Add(new RadPageView());
            pages.PageViews.Add(new RadPageView());
            page.Controls.Add(combo);
            page.Controls.Add(strip);
            page.Controls.Add(pages);

            string changedTo = null;
            combo.SelectedIndexChanged += (s, e) => changedTo = e.Value;
            IPostBackDataHandler handler = combo;
            Assert.False(handler.LoadPostData("cbo", new NameValueCollection { { "cbo", "1" } }));
            Assert.True(handler.LoadPostData("cbo", new NameValueCollection { { "cbo", "2" } }));
            handler.RaisePostDataChangedEvent();
            Assert.Equal("2", changedTo);
            Assert.Equal("Two", combo.Text);

            RadTab clicked = null;
            strip.TabClick += (s, e) => clicked = e.Tab;
            ((IPostBackEventHandler)strip).RaisePostBackEvent("1");
            Assert.Same(strip.Tabs[1], clicked);
            Assert.True(pages.PageViews[1].Selected);

            var html = new StringWriter();
            var writer = new HtmlTextWriter(html);
            combo.RenderControl(writer);
            strip.RenderControl(writer);
            pages.RenderControl(writer);
            string s = html.ToString();
            Assert.Matches("<select name=\"cbo\"[^>]*onchange=\"__doPostBack\\((&#39;|')cbo", s);
            Assert.Matches("<option value=\"2\" selected=\"selected\">\\s*Two\\s*</option>", s);
            Assert.Matches("<li class=\"rtsSelected\"><a href=\"javascript:__doPostBack\\((&#39;|')tabs(&#39;|'),(&#39;|')1(&#39;|')\\)\">B</a>", s);
            Assert.Matches("<div style=\"display:none;\">\\s*</div><div>", s);
        }
    }
}
