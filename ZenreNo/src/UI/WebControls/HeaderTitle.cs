/*
 * Shows the portal's site title beside an optional "secured by" script in a one-row table, and
 * hides itself when the portal runs under CRM. OnInit chooses between hiding the control and an
 * early DataBind. CreateChildControls then rebuilds the table, reading the portal settings stored
 * in HttpContext.Current.Items under "PortalSettings". The Title label is the only state kept
 * between these phases: CssClass and Text write straight into it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ZenreNo.Configuration;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
    public class HeaderTitle : PlaceHolder
    {
        private Label Title = new Label();

        private bool _dataBindOnInit = true;
        /// <summary>
        /// If true the DataBind of the control control is called during the phase of the OnInit Event 
        /// </summary>
        [DefaultValue(true)]
        public bool DataBindOnInit { get { return _dataBindOnInit; } set { _dataBindOnInit = value; } }
        [DefaultValue(true)]
        private bool _ShowSiteTitle = true;
        public bool ShowSiteTitle { get { return _ShowSiteTitle; } set { _ShowSiteTitle = value; } }
        public string CssClass { get { return (Title != null) ? Title.CssClass : string.Empty; } set { if (Title != null) { Title.CssClass = value; } } }
        /// <summary>
        /// At runtime with ShowSiteTitle true, CreateChildControls replaces this with the portal
        /// name. With ShowSiteTitle false the label is never added, so an assigned value shows only
        /// in the designer.
        /// </summary>
        public string Text { get { return (Title != null) ? Title.Text : string.Empty; } set { if (Title != null) { Title.Text = value; } } }
        public HeaderTitle()
            : base()
        {
            // View state is off, so Text, CssClass and both flags must be set again on every
            // request, for example in markup.
            EnableViewState = false;
        }

        protected override void OnInit(EventArgs e)
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderTitle OnInit BEG DataBindOnInit: {0}", DataBindOnInit), WebControlsTraceSwitch.Sw.Info);
            // When this static flag is true, the control is hidden and DataBind is skipped even if
            // DataBindOnInit is true.
            if (PortalSettings.IsUnderCRM)
            {
                Visible = false;
            }
            else if (DataBindOnInit)
            {
                DataBind();
            }
            base.OnInit(e);
            if (WebControlsTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderTitle OnInit END."), WebControlsTraceSwitch.Sw.Info);
        }

        protected override void CreateChildControls()
        {
            if (WebControlsTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderTitle CreateChildControls BEG DesignMode: {0}, ShowSiteTitle: {1}."
                , DesignMode
                , ShowSiteTitle
                ), WebControlsTraceSwitch.Sw.Info);
            // Clearing first keeps a repeated call from adding a second table.
            Controls.Clear();

            var SecuredByTable = new HtmlTable();
            SecuredByTable.CellPadding = 0;
            SecuredByTable.CellSpacing = 0;
            var row2 = new HtmlTableRow();
            var textCell = new HtmlTableCell();
            var iconCell = new HtmlTableCell();
            if (!DesignMode)
            {
                // Requires an entry stored earlier in the request; without it the cast yields null
                // and the reads below fail.
                var portalSettings = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                if (ShowSiteTitle)
                {
                    Title.Text = portalSettings.PortalName;
                }
                Title.Visible = ShowSiteTitle;
                // The script is added only over HTTPS and only when the custom setting exists with
                // a non-empty value. Literal writes the text as-is, so the setting may hold raw
                // markup.
                if (Page.Request.IsSecureConnection == true && portalSettings.CustomSettings.ContainsKeyNotEmpty("SITESETTINGS_PORTAL_SECUREDBY_SCRIPT"))
                {
                    var lblSecuredBy = new Literal();
                    lblSecuredBy.Text = portalSettings.CustomSettings["SITESETTINGS_PORTAL_SECUREDBY_SCRIPT"].Value;
                    iconCell.Controls.Add(lblSecuredBy);
                }
            }
            if (ShowSiteTitle)
            {
                textCell.Controls.Add(Title);
                row2.Cells.Add(textCell);
            }
            // The icon cell is always added, even when empty, so the row has one cell without the
            // title and two with it, title first.
            row2.Cells.Add(iconCell);
            SecuredByTable.Rows.Add(row2);

            Controls.Add(SecuredByTable);


            // Marks children as built so EnsureChildControls does not run this again in the same
            // request.
            ChildControlsCreated = true;
            if (WebControlsTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]HeaderTitle CreateChildControls END."), WebControlsTraceSwitch.Sw.Info);
        }
    }
}
