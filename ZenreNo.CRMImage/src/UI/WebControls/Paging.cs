/*
 * Keeps PageNumber, RecordsPerPage and RecordCount in view state so they survive postbacks.
 * RenderContents and RaisePostBackEvent both work from PageCount, which is derived from these
 * values, so RecordCount must be set before rendering for any links to appear.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZenreNo.UI.WebControls
{
    /// <summary>
    /// Pager of the image lists: one link per page of RecordCount rows shown RecordsPerPage at a
    /// time; a click posts back, sets PageNumber (from 1) and raises OnMove.
    /// </summary>
    public class Paging : WebControl, IPostBackEventHandler
    {
        public Paging() : base(HtmlTextWriterTag.Div) { }

        public int PageNumber
        {
            get { return (int?)ViewState["PageNumber"] ?? 1; }
            set { ViewState["PageNumber"] = value; }
        }

        public int RecordsPerPage
        {
            get { return (int?)ViewState["RecordsPerPage"] ?? 10; }
            set { ViewState["RecordsPerPage"] = value; }
        }

        public int RecordCount
        {
            get { return (int?)ViewState["RecordCount"] ?? 0; }
            set { ViewState["RecordCount"] = value; }
        }

        public int PageCount
        {
            // Ceiling division: 25 rows at 10 per page give (25 + 9) / 10 = 3 pages; 0 rows give 0
            // pages, and a page size of 0 or less counts as one page.
            get { return RecordsPerPage > 0 ? (RecordCount + RecordsPerPage - 1) / RecordsPerPage : 1; }
        }

        public event EventHandler OnMove;

        public void RaisePostBackEvent(string eventArgument)
        {
            int page;
            // Out-of-range or non-numeric arguments are ignored, so a stale link neither changes
            // the page nor raises OnMove.
            if (int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out page) && page >= 1 && page <= PageCount)
            {
                PageNumber = page;
                if (OnMove != null)
                    OnMove(this, EventArgs.Empty);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // With fewer than two pages nothing is rendered inside the div.
            if (PageCount < 2)
                return;
            for (int page = 1; page <= PageCount; page++)
            {
                string text = page.ToString(CultureInfo.InvariantCulture);
                // The current page is written as a plain span, not a link, so it cannot be posted
                // again.
                if (page != PageNumber)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, text));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                }
                else
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(text);
                writer.RenderEndTag();
                writer.Write(" ");
            }
        }
    }
}
