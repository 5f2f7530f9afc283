/*
 * Defines event-argument classes that carry data from page and list controls to their handlers.
 * TELVELORPageEventArgs pairs an action kind with the event that triggered it and holds mutable
 * flags with defaults for cancelling, cache flushing and redirecting. The other classes each carry
 * an old and a new value for a changed date, filter, sort order, sort direction or page size.
 * Constructors only copy their arguments into public fields and validate nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using ZenreNo.Settings;
using ZenreNo.Configuration;

namespace ZenreNo.UI
{
    public class TELVELORPageEventArgs : EventArgs
    {
        public PgEventType EvType;
        /// <summary>
        /// Defaults mean not cancelled, cache flushed and redirect on success, with RedirectUrl
        /// empty unless the four-argument constructor sets it.
        /// </summary>
        public bool Cancel = false;
        public bool FlushCache = true;
        public bool RedirectOnSuccess = true;
        public string RedirectUrl = string.Empty;
        public bool OverrideDemo = false;
        /// <summary>
        /// Holds the triggering event given to either constructor, and may be null.
        /// </summary>
        public EventArgs OrgEvent = null;

        public TELVELORPageEventArgs(PgEventType tp, EventArgs oe)
        {
            this.EvType = tp;
            this.OrgEvent = oe;
        }
        /// <summary>
        /// Overrides the redirect defaults, so a null urlRedirect replaces the empty-string default
        /// with null.
        /// </summary>
        public TELVELORPageEventArgs(PgEventType tp, EventArgs oe, bool redirect, string urlRedirect)
        {
            this.EvType = tp;
            this.OrgEvent = oe;
            this.RedirectOnSuccess = redirect;
            this.RedirectUrl = urlRedirect;
        }

        /// <summary>
        /// As a nested enum it is named TELVELORPageEventArgs.PgEventType from outside, and its
        /// default value (0) is unknown.
        /// </summary>
        public enum PgEventType
        {
            unknown,
            Add,
            Update,
            Delete,
            SaveAndClose,
            AdminProp,
            Cancel,
            Custom,
        }
    } // PageEventArgs

    public class QueryDateChangedEventArgs : EventArgs
    {
        public DateTime OldTime;
        public DateTime NewTime;

        /// <summary>
        /// Stores both values as given, with no check that they differ or that NewTime is later.
        /// </summary>
        public QueryDateChangedEventArgs(DateTime wOldTime, DateTime wNewTime)
        {
            OldTime = wOldTime;
            NewTime = wNewTime;
        }
    } // QueryDateChangedEventArgs

    public class FilterChangedEventArgs : EventArgs
    {
        public string OldFilter;
        public string NewFilter;

        public FilterChangedEventArgs(string wOld, string wNew)
        {
            OldFilter = wOld;
            NewFilter = wNew;
        }
    } // FilterChangedEventArgs

    public class SortOrderChangedEventArgs : EventArgs
    {
        public string OldSortOrder;
        public string NewSortOrder;

        public SortOrderChangedEventArgs(string wOld, string wNew)
        {
            OldSortOrder = wOld;
            NewSortOrder = wNew;
        }
    } // SortOrderChangedEventArgs

    public class SortDirectionChangedEventArgs : EventArgs
    {
        public string OldSortDirection;
        public string NewSortDirection;

        public SortDirectionChangedEventArgs(string wOld, string wNew)
        {
            OldSortDirection = wOld;
            NewSortDirection = wNew;
        }
    } // SortDirectionChangedEventArgs

    public class PageSizeChangedEventArgs : EventArgs
    {
        public int OldPageSize;
        public int NewPageSize;

        public PageSizeChangedEventArgs(int wOld, int wNew)
        {
            OldPageSize = wOld;
            NewPageSize = wNew;
        }
    } // PageSizeChangedEventArgs
} // ZenreNo.UI
