/*
 * Represents one image item in an image book web control. It builds the shared query string for
 * the image's edit and view pages from the item's metadata, and holds the repeat direction, column
 * count and thumbnail layout settings. The thumbnail layout folder path is built and cached on
 * first read. During Init the Load handler is wired, and Load then data-binds the control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI.WebControls;

using ZenreNo.Helpers;
using ZenreNo.Diagnostics;
using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.Core;
using ZenreNo.Settings;

namespace ZenreNo.CRMImage.UI.WebControls
{
	/// <summary>
	/// Summary description for CRMImageItem.
	/// </summary>
	public class CRMImageBookImageItem : ZenreNo.CRMImage.UI.WebControls.CRMImageItem
	{
		/// <summary>
		/// Repeat settings default to a horizontal direction and a single column until a caller
		/// sets them.
		/// </summary>
		private RepeatDirection _RepeatDirection = RepeatDirection.Horizontal ;
		public RepeatDirection RepeatDirection
			{
			get { return _RepeatDirection ; }
			set { _RepeatDirection = value ; }
			}
		private int _RepeatColumns = 1 ;
		public int RepeatColumns
			{
			get { return _RepeatColumns ; }
			set { _RepeatColumns = value ; }
			}

		/// <summary>
		/// Starts empty and is appended to the thumbnail layout folder path, so it must be set
		/// before that path is first read.
		/// </summary>
		private string _ThumbnailLayout = string.Empty ;
		public string ThumbnailLayout
			{
			get { return _ThumbnailLayout ; }
			set { _ThumbnailLayout = value ; }
			}

		/// <summary>
		/// Both values come from the item's metadata by key, so each read goes back through
		/// GetMetadata and nothing is cached here.
		/// </summary>
		public string DBEntityName { get { return GetMetadata("DBEntityName");  } }
		public string AttachedName { get { return GetMetadata("AttachedName"); } }

		public override string StdArgString
			{
			get {
				// The eight keys come out in a fixed order. The typename key is filled from the
				// RequestEntityName metadata, while the DBEntityName key gets the DBEntityName
				// property. With ImageDBID 5 and PageNum 2, the string starts "ImageDBID=5&" and
				// includes "&PageNum=2&".
				string ret = string.Format(
					"ImageDBID={0}&ItemCrmID={1}&typename={2}&id={3}&mid={4}&DBEntityName={5}&PageNum={6}&ParentPageNum={7}",
						GetMetadata("ImageDBID"), GetMetadata("ItemCrmID"), GetMetadata("RequestEntityName"),
							GetMetadata("EntityID"), GetMetadata("ModuleID"), DBEntityName,
							GetMetadata("PageNum"), GetMetadata("ParentPageNum")) ;
				if (CrmImageTrace.Sw.TraceVerbose)
					System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]CRMImageBookImageItem StdArgString GET: {0}", ret), CrmImageTrace.Sw.Info) ;
				return ret ;
				}
			}

		/// <summary>
		/// Edit links go to the image book's own edit page, while view links go to the shared image
		/// view page; both carry the same StdArgString arguments.
		/// </summary>
		public override string imageEdit { get { return HttpUrlBuilder.BuildUrl(Config.ModulesPath + "/CRMImageBook/CRMImageBookEdit.aspx", StdArgString); } }
		public override string imageView { get { return HttpUrlBuilder.BuildUrl(Config.ModulesPath + "/CRMImage/CRMImageView.aspx", StdArgString); } }

		/// <summary>
		/// the module URl
		/// </summary>
		private string layoutThumbnailModule
			{
			get
				{
				// The path is built only while the cache is empty and is kept for later reads, so
				// ThumbnailLayout changes made after the first read are not seen.
				if (string.IsNullOrEmpty(_layoutThumbnailModule))
					{
					_layoutThumbnailModule = Config.ModulesPath + "/CRMImageBook/Layout/Thumbnails/"
					+ ThumbnailLayout ;
					if (ModuleTraceSwitch.Sw.TraceVerbose)
						System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
							"[V]CRMImageBookImageItem layoutModule: {0}", _layoutThumbnailModule), ModuleTraceSwitch.Sw.Info) ;
					}
				return _layoutThumbnailModule ;
				}
			}
		private string _layoutThumbnailModule = string.Empty ;

		private void CRMImageBookImageItem_Load(object sender, EventArgs e)
			{
			if (ModuleTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]CRMImageBookImageItem CRMImageBookImageItem_Load BEG.", ModuleTraceSwitch.Sw.Info) ;
			// Binds on every Load, postbacks included, so bound expressions are evaluated again on
			// each request.
			this.DataBind() ;
			if (ModuleTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]CRMImageBookImageItem CRMImageBookImageItem_Load END.", ModuleTraceSwitch.Sw.Info) ;
			}

		#region Web Form Designer generated code
		/// <summary>
		/// Init event: place the UI delegation
		/// </summary>
		/// <param name="e">Arg</param>
		protected override void OnInit(EventArgs e)
			{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler is attached during Init, before
			// the Load event is raised.
			base.OnInit(e);
			}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.Load += new EventHandler(this.CRMImageBookImageItem_Load) ;
			}
		#endregion

		}
	}
