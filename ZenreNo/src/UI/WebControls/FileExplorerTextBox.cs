/*
 * A composite ASP.NET server control that pairs a single-line text box with a button opening a
 * modal Telerik RadWindow, which loads a file explorer page so a file path can be chosen.
 * CreateControlHierarchy builds three children in a fixed order: box, button, window. During
 * PreRender, PrepareControlHierarchy reads the box's text and builds the window's URL from
 * UploadDirectory, FileTypes and the box's client ID. OnPreRender then registers the client
 * scripts that show the window and write a chosen file into the box. Btn_Text holds the text while
 * no children exist. FileTypes and UploadDirectory fill themselves from FileType and the request's
 * PortalSettings when empty, and stay cached once filled.
 */
namespace ZenreNo.UI.WebControls
{
	using System;
	using System.CodeDom;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.WebControls;

	using ZenreNo.Configuration;
	using ZenreNo.Diagnostics;
	using ZenreNo.Settings;
	using ZenreNo.UI.DataTypes;

	using Telerik.Web.UI;

	/// <summary>
	/// Text box with a browse button opening a file explorer window.
	/// </summary>
	public class FileExplorerTextBox : CompositeControl
	{
		#region Child Controls

		/// <summary>
		/// The explorer window, created in CreateControlHierarchy; its client ID is baked into the
		/// open-dialog script in OnPreRender.
		/// </summary>
		private RadWindow rdwnd = null;
		/// <summary>
		/// Typed as WebControl because it holds either a RadTextBox or a TextBox, chosen by
		/// Config.UseRadControlsForSettings, and every use casts it back on that same setting.
		/// </summary>
		private WebControl inputTb = null;
		/// <summary>
		/// Its client click calls the per-instance open script and returns false, so clicking it
		/// does not post back.
		/// </summary>
		private Button BrowseBtn = null;

		#endregion

		#region Private Fields

		/// <summary>
		/// Drives the defaults that FileTypes and UploadDirectory fall back to when their own
		/// fields are empty.
		/// </summary>
		private UploadFileType _FileType;

		/// <summary>
		/// Copied into the RadWindow only when the children are created, so later changes to the
		/// window size have no effect once the hierarchy exists.
		/// </summary>
		private Unit _WindowWidth = new Unit("530px");
		private Unit _WindowHeight = new Unit("550px");

		private bool Btn_AllowDelete;
		private bool Btn_AllowEditTextBox;
		private bool Btn_AllowRename;
		/// <summary>
		/// Caption of the browse button, applied in OnPreRender.
		/// </summary>
		private string Btn_Value = " ... ";
		/// <summary>
		/// Holds the text while the box doesn't exist, and seeds the box when it is created.
		/// </summary>
		private string Btn_Text = string.Empty;
		/// <summary>
		/// Empty means no directory has been resolved yet; the UploadDirectory getter fills it
		/// lazily from PortalSettings.
		/// </summary>
		private string Btn_UploadDirectory = string.Empty;
		private int Btn_MaxWidth = -1;
		private int Btn_MaxHeight = -1;
		private int Btn_TotalWidth = -1;
		private int Btn_TotalHeight = -1;
		private int Btn_MinWidth = -1;
		private int Btn_MinHeight = -1;
		private int Btn_MaxBytes = -1;
		/// <summary>
		/// Empty means not yet resolved; the FileTypes getter fills it from FileType on first read.
		/// </summary>
		private string Btn_FileTypes = string.Empty;
		private bool Btn_AllowUpload = true;
		private bool Btn_AllowEdit = true;
		private bool Btn_AllowCreateDirectory = true;

		#endregion
		
		public FileExplorerTextBox()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox Ctor Called.", WebControlsTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// The file type chosen here decides which default search patterns and portal directory the
		/// control picks up later.
		/// </summary>
		public FileExplorerTextBox(UploadFileType FType)
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox Ctor BEG FileType: {0}.",
					FType),
					WebControlsTraceSwitch.Sw.Info);

			this.FileType = FType;

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox Ctor END.", WebControlsTraceSwitch.Sw.Info);
		}

		#region Properties

		/// <summary>
		/// Gets/sets the WindowWidth.
		/// </summary>
		public Unit WindowWidth
		{
			get { return _WindowWidth; }
			set { _WindowWidth = value; }
		}

		/// <summary>
		/// Gets/sets the WindowHeight.
		/// </summary>
		public Unit WindowHeight
		{
			get { return _WindowHeight; }
			set { _WindowHeight = value; }
		}
		
		/// <summary>
		/// Get/Set Default file type.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("Image"),
		Description("Get/Set Default file type.")
		]
		public UploadFileType FileType
		{
			get { return _FileType; }
			set { _FileType = value; }
		}

		/// <summary>
		/// Gets/sets the AllowCreateDirectory.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("false"),
		Description("Gets/sets the AllowCreateDirectory.")
		]
		public bool AllowCreateDirectory
		{
			get { return Btn_AllowCreateDirectory; }
			set { Btn_AllowCreateDirectory = value; }
		}

		/// <summary>
		/// Gets/sets the AllowDelete.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("false"),
		Description("Gets/sets the AllowDelete.")
		]
		public bool AllowDelete
		{
			get { return Btn_AllowDelete; }
			set { Btn_AllowDelete = value; }
		}

		/// <summary>
		/// Gets/sets the AllowEdit.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("false"),
		Description("Gets/sets the AllowEdit.")
		]
		public bool AllowEdit
		{
			get { return Btn_AllowEdit; }
			set { Btn_AllowEdit = value; }
		}

		/// <summary>
		/// Gets/sets the AllowEditTextBox.
		/// </summary>
		[
		Description("Gets/sets the AllowEditTextBox.")
		]
		public bool AllowEditTextBox
		{
			get { return Btn_AllowEditTextBox; }
			set { Btn_AllowEditTextBox = value; }
		}

		/// <summary>
		/// Gets/sets the AllowRename.
		/// </summary>
		[
		Description("Gets/sets the AllowRename.")
		]
		public bool AllowRename
		{
			get { return Btn_AllowRename; }
			set { Btn_AllowRename = value; }

		}

		/// <summary>
		/// Gets/sets the AllowUpload.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("true"),
		Description("Gets/sets the AllowUpload.")
		]
		public bool AllowUpload
		{
			get { return Btn_AllowUpload; }
			set { Btn_AllowUpload = value; }
		}
		
		/// <summary>
		/// Gets/sets the Text.
		/// </summary>
		[
		Description("Gets/sets the Text.")
		]
		public string Text
		{
			get
			{
				// Count > 2 means all three children were added, with the box at index 0, so the
				// live box text is read; otherwise the stored Btn_Text is returned.
				if (this.ChildControlsCreated && (this.Controls.Count > 2))
				{
					if (Config.UseRadControlsForSettings)
						return ((RadTextBox)this.Controls[0]).Text;
					else
						return ((TextBox)this.Controls[0]).Text;
				}
				else
					return this.Btn_Text;
			}
			set
			{
				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox Text SET value: {0}, Controls.Count: {1}.",
						value, Controls.Count),
						WebControlsTraceSwitch.Sw.Info);

				// The value is always kept in Btn_Text, so a Text set before the children exist
				// still reaches the box when CreateControlHierarchy copies Btn_Text into it.
				this.Btn_Text = value;

				if (this.ChildControlsCreated && (this.Controls.Count > 2))
				{
					if (Config.UseRadControlsForSettings)
						((RadTextBox)this.Controls[0]).Text = value;
					else
						((TextBox)this.Controls[0]).Text = value;
				}
			}
		}

		/// <summary>
		/// Sets the FileTypes.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("jpg,gif,png"),
		Description("Sets the FileTypes.")
		]
		public string FileTypes
		{
			get
			{
				// The default is picked only when no list is stored, and is then kept, so changing
				// FileType after a read doesn't change the list unless it is reset to empty first.
				// For example, with FileType Image the first read stores and returns
				// "*.jpg,*.gif,*.png".
				if (String.IsNullOrEmpty(Btn_FileTypes))
				{
					switch (this.FileType)
					{
						case DataTypes.UploadFileType.Image:
							Btn_FileTypes = "*.jpg,*.gif,*.png";
							break;
						case DataTypes.UploadFileType.Media:
							Btn_FileTypes = "*.wmv,*.wma,*.*";
							break;
						case DataTypes.UploadFileType.Flash:
							Btn_FileTypes = "*.swf,*.*";
							break;
						case DataTypes.UploadFileType.SilverLight:
							Btn_FileTypes = "*.xap,*.*";
							break;
						case DataTypes.UploadFileType.Document:
							Btn_FileTypes = "*.*";
							break;
						case DataTypes.UploadFileType.Template:
							Btn_FileTypes = "*.*";
							break;
						default:
							Btn_FileTypes = "*.*";
							break;
					}
				}

				// Reading UploadDirectory can overwrite this list for non-image types, so the
				// value seen here depends on whether that getter ran first.
				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox FileTypes GET value: {0}.", Btn_FileTypes),
						WebControlsTraceSwitch.Sw.Info);

				return Btn_FileTypes;
			}
			set
			{
				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox FileTypes SET value: {0}.", value),
						WebControlsTraceSwitch.Sw.Info);

				Btn_FileTypes = value;
			}
		}

		/// <summary>
		/// Gets/sets the MaxBytes.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the MaxBytes.")
		]
		public int MaxBytes
		{
			get { return Btn_MaxBytes; }
			set { Btn_MaxBytes = value; }
		}

		/// <summary>
		/// Gets/sets the MaxHeight.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the MaxHeight.")
		]
		public int MaxHeight
		{
			get { return Btn_MaxHeight; }
			set { Btn_MaxHeight = value; }
		}

		/// <summary>
		/// Gets/sets the MaxWidth.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the MaxWidth.")
		]
		public int MaxWidth
		{
			get { return Btn_MaxWidth; }
			set { Btn_MaxWidth = value; }
		}

		/// <summary>
		/// Gets/sets the MinHeight.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the MinHeight.")
		]
		public int MinHeight
		{
			get { return Btn_MinHeight; }
			set { Btn_MinHeight = value; }
		}

		/// <summary>
		/// Gets/sets the MinWidth.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the MinWidth.")
		]
		public int MinWidth
		{
			get { return Btn_MinWidth; }
			set { Btn_MinWidth = value; }
		}

		/// <summary>
		/// Gets/sets the TotalHeight.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the TotalHeight.")
		]
		public int TotalHeight
		{
			get { return Btn_TotalHeight; }
			set
			{
				// One total height pins both the minimum and maximum to the same value, giving an
				// exact height; setting MinHeight or MaxHeight later changes those limits without
				// changing this value.
				Btn_TotalHeight = value;
				Btn_MinHeight = value;
				Btn_MaxHeight = value;
			}
		}

		/// <summary>
		/// Gets/sets the TotalWidth.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("-1"),
		Description("Gets/sets the TotalWidth.")
		]
		public int TotalWidth
		{
			get { return Btn_TotalWidth; }
			set
			{
				// Same as TotalHeight: both width limits become the given value, so only that
				// exact width qualifies.
				Btn_TotalWidth = value;
				Btn_MinWidth = value;
				Btn_MaxWidth = value;
			}
		}
		
		/// <summary>
		/// Gets/sets the UploadDirectory.
		/// </summary>
		[
		Category("Data"),
		Bindable(true),
		DefaultValue("images/"),
		Description("Gets/sets the UploadDirectory.")
		]
		public string UploadDirectory
		{
			get
			{
				// Defaults are looked up only when nothing is stored and the current request
				// carries a PortalSettings item; outside a request, or without that item, an empty
				// string comes back unchanged.
				if (String.IsNullOrEmpty(Btn_UploadDirectory)
					&& (HttpContext.Current != null)
					&& (HttpContext.Current.Items["PortalSettings"] != null))
				{
					PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];

					// Image and any unlisted type share the image path and leave FileTypes alone;
					// the other types also replace FileTypes, even one set explicitly, with that
					// type's patterns.
					switch (this.FileType)
					{
						case DataTypes.UploadFileType.Image :
						default:
							Btn_UploadDirectory = ps.DefaultImageVirtualPath;
							break;
						case DataTypes.UploadFileType.Media:
							FileTypes = "*.wmv,*.wma,*.*";
							Btn_UploadDirectory = ps.DefaultMediaVirtualPath;
							break;
						case DataTypes.UploadFileType.Flash:
							FileTypes = "*.swf,*.*";
							Btn_UploadDirectory = ps.DefaultFlashVirtualPath;
							break;
						case DataTypes.UploadFileType.SilverLight:
							FileTypes = "*.xap,*.*";
							Btn_UploadDirectory = ps.DefaultSilverlightVirtualPath;
							break;
						case DataTypes.UploadFileType.Document:
							FileTypes = "*.*";
							Btn_UploadDirectory = ps.DefaultDocumentVirtualPath;
							break;
						case DataTypes.UploadFileType.Template:
							FileTypes = "*.*";
							Btn_UploadDirectory = ps.DefaultTemplateVirtualPath;
							break;
					}
				}

				// The getter never adds a trailing slash; only the setter does, which is why
				// PrepareControlHierarchy adds one itself before building the selected path.
				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox UploadDirectory GET FileType: {0}, Btn_UploadDirectory: {1}.",
						this.FileType, Btn_UploadDirectory),
						WebControlsTraceSwitch.Sw.Info);

				return Btn_UploadDirectory;
			}
			set
			{
				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox UploadDirectory SET BEG value: [{0}]", value),
						WebControlsTraceSwitch.Sw.Info);

				// An empty value resets to the portal default for FileType, but only inside a
				// request that carries PortalSettings; otherwise the stored directory is left as
				// it was.
				if ((String.IsNullOrEmpty(value)) && (HttpContext.Current != null))
				{
					if (HttpContext.Current.Items["PortalSettings"] != null)
					{
						PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];

						switch (this.FileType)
						{
							case DataTypes.UploadFileType.Image:
							default:
								Btn_UploadDirectory = ps.DefaultImageVirtualPath;
								break;
							case DataTypes.UploadFileType.Media:
								// These patterns come without the "*." prefix, unlike the getter's
								// list, for example "wmv,wma,*" here against "*.wmv,*.wma,*.*"
								// there.
								FileTypes = "wmv,wma,*";
								Btn_UploadDirectory = ps.DefaultMediaVirtualPath;
								break;
							case DataTypes.UploadFileType.Flash:
								FileTypes = "swf,*";
								Btn_UploadDirectory = ps.DefaultFlashVirtualPath;
								break;
							case DataTypes.UploadFileType.SilverLight:
								FileTypes = "xap,*";
								Btn_UploadDirectory = ps.DefaultSilverlightVirtualPath;
								break;
							case DataTypes.UploadFileType.Document:
								FileTypes = "*";
								Btn_UploadDirectory = ps.DefaultDocumentVirtualPath;
								break;
							case DataTypes.UploadFileType.Template:
								FileTypes = "*";
								Btn_UploadDirectory = ps.DefaultTemplateVirtualPath;
								break;
						}
					}
				}
				else
					Btn_UploadDirectory = value;

				// Ensures a trailing slash on whatever was stored, for example "images" becomes
				// "images/", while an empty value stays empty.
				if ((Btn_UploadDirectory != string.Empty)
					&& (!Btn_UploadDirectory.EndsWith("/")))
				{
					Btn_UploadDirectory += "/";
				}

				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox UploadDirectory SET val: {0}", Btn_UploadDirectory),
						WebControlsTraceSwitch.Sw.Info);
			}
		}
		
		/// <summary>
		/// Gets/sets the Value.
		/// </summary>
		[
		Category("Appearance"),
		Bindable(true),
		DefaultValue(" ... "),
		Description("Gets/sets the Value.")
		]
		public string Value
		{
			// Caption of the browse button, copied onto it in OnPreRender.
			get { return Btn_Value; }
			set { Btn_Value = value; }
		}

		#endregion

		/// <summary>
		/// Creates the child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox CreateChildControls BEG ChildControlsCreated: {0}",
					this.ChildControlsCreated),
					WebControlsTraceSwitch.Sw.Info);
			
			//Clean old child controls and add new ones in CreateControlHierarchy:
			CreateControlHierarchy();

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox CreateChildControls END ChildControlsCreated: {0}",
					this.ChildControlsCreated),
					WebControlsTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox OnPreRender BEG ChildControlsCreated: {0}",
					this.ChildControlsCreated),
					WebControlsTraceSwitch.Sw.Info);

			base.OnPreRender(e);

			// The children and the PrepareControlHierarchy step must exist first, because the
			// script below reads the window's client ID and the button is configured after it.
			EnsureChildControls();
			PrepareControlHierarchy();

			StringBuilder sb = new StringBuilder();
			// Each instance gets its own function named after its client ID, and a matching
			// registration key, so several of these controls on one page open their own windows.
			// $find resolves the window's client object by its ID.
			sb.Append(string.Format("function OpenFileExplorerDialog_{0}(){{\n", this.ClientID));
			sb.Append(string.Format("var wnd = $find('{0}');\n", rdwnd.ClientID));
			sb.Append(string.Format("wnd.show();\n}}\n"));

			string ClientScriptStr = sb.ToString();

			((ADNPage)this.Page).RegisterADNClientScriptBlock(this.GetType(), "OpenFileExplorer" + this.ClientID, ClientScriptStr, true);

			BrowseBtn.OnClientClick = string.Format("OpenFileExplorerDialog_{0}(); return false;", this.ClientID);
			BrowseBtn.Text = this.Value;

			// One shared helper registered under a fixed key, so it is emitted once per page
			// whatever the number of instances. It looks up the box by id, with $find for a
			// Telerik client object and getElementById as fallback, then uses set_value when
			// present and the DOM value property otherwise.
			ClientScriptStr = "function OnFileSelected(wnd, fileSelected,tbId){\n"
				+ "var textbox = $find(tbId) || document.getElementById(tbId);\n"
				+ "if(textbox.set_value) textbox.set_value(fileSelected); else textbox.value= fileSelected;\n"
				+ "}\n";

			((ADNPage)this.Page).RegisterADNClientScriptBlock(this.GetType(), "FileExplorer", ClientScriptStr, true);

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox OnPreRender END.", WebControlsTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Renders the control.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox Render BEG.", WebControlsTraceSwitch.Sw.Info);

			// Ensure to render child controls in Design
			if (this.DesignMode == true)
			{
				EnsureChildControls();
			}

			try
			{
				base.Render(writer);
			}
			catch (Exception ex)
			{
				if (WebControlsTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]FileExplorerTextBox Render ex: {0}",ex),
						WebControlsTraceSwitch.Sw.Info);
				// Rethrows with the original stack after tracing, so rendering errors still reach
				// the page.
				throw;
			}
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox Render END.", WebControlsTraceSwitch.Sw.Info);
		}
		
		#region Private Methods

		/// <summary>
		/// Prepares the control before its rendering.
		/// </summary>
		private void PrepareControlHierarchy()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox PrepareControlHierarchy BEG ChildControlsCreated: {0}",
					this.ChildControlsCreated),
					WebControlsTraceSwitch.Sw.Info);

			// Called again although OnPreRender already ensured the children; EnsureChildControls
			// does nothing once they exist.
			EnsureChildControls();

			if (Config.UseRadControlsForSettings)
			{
				RadTextBox tb = (RadTextBox)this.inputTb;
				// Copies the box's current text, which may have come from a postback, into
				// Btn_Text so the selected-file path below reflects what the user typed or picked.
				this.Btn_Text = tb.Text;
				if (!this.Width.IsEmpty)
					tb.Width = new Unit(3.0 * this.Width.Value / 4.0, this.Width.Type);
			}
			else
			{
				TextBox tb = (TextBox)this.inputTb;
				this.Btn_Text = tb.Text;
				if (!this.Width.IsEmpty)
					tb.Width = new Unit(3.0 * this.Width.Value / 4.0, this.Width.Type);
			}

			// Query values pass through HtmlEncode. senderTbId carries the box's client ID, the
			// same kind of id that OnFileSelected looks up.
			string NavigateTo = string.Format("{0}RadExplorer.aspx?ViewPath={1}&searchPat={2}&senderTbId={3}",
				Config.PortalFileExplorerPath,
				HttpUtility.HtmlEncode(this.UploadDirectory),
				HttpUtility.HtmlEncode(this.FileTypes),
				HttpUtility.HtmlEncode(inputTb.ClientID));
			
			// Preselects the current file only when there is text, joining directory and name, for
			// example "images/" and "logo.png" give Sel=images/logo.png.
			if (!string.IsNullOrEmpty(Btn_Text))
			{
				string dir = this.UploadDirectory;

				// UploadDirectory's getter may return a path without the trailing slash, so one is
				// added here before joining.
				if (!dir.EndsWith("/"))
					dir += "/";

				string path = string.Format("{0}{1}", dir, Btn_Text);

				NavigateTo += string.Format("&Sel={0}", this.Page.Server.HtmlEncode(path));
			}

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"[V]FileExplorerTextBox PrepareControlHierarchy NavigateUrl: '{0}'.",
				NavigateTo),
				WebControlsTraceSwitch.Sw.Info);

			// The window's URL is set anew each request from current settings, not kept from
			// creation time.
			rdwnd.NavigateUrl = NavigateTo;

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox PrepareControlHierarchy END.", WebControlsTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Create control hierarchy.
		/// </summary>
		private void CreateControlHierarchy()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]FileExplorerTextBox CreateControlHierarchy BEG ChildControlsCreated: {0}",
					this.ChildControlsCreated),
					WebControlsTraceSwitch.Sw.Info);
			// Any exception here is traced and swallowed, so a failed build can leave fewer than
			// three children, and the Text property then falls back to Btn_Text.
			try
			{
				// Child controls are created dynamically. So no need of view state
				this.ClearChildViewState();
				// Clearing first lets the hierarchy be rebuilt from scratch without duplicate
				// children.
				this.Controls.Clear();

				if (Config.UseRadControlsForSettings)
				{
					inputTb = new RadTextBox();
					((RadTextBox)inputTb).TextMode = InputMode.SingleLine;
					((RadTextBox)inputTb).Text = this.Btn_Text;
				}
				else
				{
					inputTb = new TextBox();
					((TextBox)inputTb).TextMode = TextBoxMode.SingleLine;
					((TextBox)inputTb).Text = this.Btn_Text;
				}
				// Fixed IDs give stable client IDs inside this naming container, which the scripts
				// and postback data rely on. The box must be added first, because Text reads
				// Controls[0].
				inputTb.ID = "src";
				this.Controls.Add(inputTb);

				BrowseBtn = new Button();
				BrowseBtn.ID = "upl";

				this.Controls.Add(BrowseBtn);

				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox CreateControlHierarchy BEG Btn.ClientID: {0}",
						BrowseBtn.ClientID),
						WebControlsTraceSwitch.Sw.Info);

				// Size comes from WindowWidth and WindowHeight as they are at this moment.
				rdwnd = new RadWindow();
				rdwnd.ID = "ExplorerWindow";
				rdwnd.Width = this.WindowWidth;
				rdwnd.Height = this.WindowHeight;
				rdwnd.VisibleStatusbar = false;

				if (WebControlsTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[V]FileExplorerTextBox CreateControlHierarchy BEG WindowWidth: {0}, WindowHeight: {1}",
						WindowWidth,WindowHeight),
						WebControlsTraceSwitch.Sw.Info);

				rdwnd.Modal = true;
				// Only close and move are allowed: the window can't be resized, minimized or
				// maximized, and being modal it blocks the page while open.
				rdwnd.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move;
				this.Controls.Add(rdwnd);

				this.ChildControlsCreated = true;
			}
			catch (Exception ex)
			{
				if (WebControlsTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"[E]FileExplorerTextBox CreateControlHierarchy ex: {0}.", ex),
						WebControlsTraceSwitch.Sw.Info);
			}

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]FileExplorerTextBox CreateControlHierarchy END.", WebControlsTraceSwitch.Sw.Info);
		}
		#endregion
	}
}
