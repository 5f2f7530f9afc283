/*
 * Makes sure each request to this page carries its own page id in the query string before normal
 * page initialization runs. OnInit calls FindPageIdInQueryString, and when no pageid value matches
 * it rebuilds the URL with pageid placed first, keeps the other parameters and redirects.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI;
using ZenreNo.Diagnostics;
using ZenreNo.Security;
using ZenreNo.Configuration;
namespace ZenreNo.UI
{
	public class StaticStdAuxPage : StdAuxPage
	{
		protected StaticStdAuxPage()
		{
		}
		protected StaticStdAuxPage(bool HasUpd, bool HasCancel, bool HasSaveClose, bool HasDelete) : base (HasUpd, HasCancel, HasSaveClose, HasDelete)
		{}
		/// <summary>
		/// Returns true if any of possibly several pageid values equals PageID's string form; for
		/// example ?pageid=3&amp;pageid=7 matches PageID 7, while a missing key gives false.
		/// </summary>
		public bool FindPageIdInQueryString()
		{
			if (Request.QueryString != null && Request.QueryString.HasKeys() && Request.QueryString["pageid"] != null)
			{
				string[] ss = Request.QueryString.GetValues("pageid");
				foreach (string s in ss)
					if (s == this.PageID.ToString())
						return true;
			}
			return false;
		}
		protected override void OnInit(EventArgs e)
		{
			if (PageTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]StaticStdAuxPage OnInit BEG IsPostBack: {0}, QueryString: '{1}'", IsPostBack, Request.Url.Query), PageTraceSwitch.Sw.Info);
				if (!FindPageIdInQueryString())
				{
					string host = Request.Url.Host;
					Uri hostUrl = null;

					if (Request.Url.IsDefaultPort)
						hostUrl = new Uri(string.Format("{0}://{1}", Request.Url.Scheme, host));
					else
						hostUrl = new Uri(String.Format("{0}://{1}:{2}", Request.Url.Scheme, host, Request.Url.Port));

					string path = Request.Url.AbsolutePath; ;
					string qs = String.Format("?{0}={1}", "pageid", PageID);
					// For /a.aspx?x=1 and PageID 5, the result is /a.aspx?pageid=5&x=1.
					if (!String.IsNullOrEmpty(Request.Url.Query))
						qs += "&" + Request.Url.Query.Substring(1);	//togliamo il ? iniziale!

					string strUrl = new Uri(hostUrl, path + qs).ToString();
					if (PageTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]StaticStdAuxPage OnInit missing PageId redirecting to: '{0}'", strUrl), PageTraceSwitch.Sw.Info);
					Redirect(strUrl, true);
					// Returning here skips base.OnInit, so the base page initializes only on the
					// redirected request.
					return;
				}

			base.OnInit(e);
		
			if (PageTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]StaticStdAuxPage OnInit END Request.IsAuthenticated: {0}", Request.IsAuthenticated), PageTraceSwitch.Sw.Info);
		}
	}
}
