/*
 * Represents an uploaded-file field whose value is a path relative to a portal upload directory,
 * edited through a FileExplorerTextBox. The UploadFileType given at construction picks which
 * portal virtual path serves as the upload directory. The Val setter strips that directory prefix
 * when present. FullPath adds the prefix back and caches the result until Val changes. EditControl
 * creates the control on demand and pushes the directory and value into it, and its setter copies
 * the control's text back through Val.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.Settings;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.DataTypes
{
	public class UploadedFileDataType2 : BaseDataType
	{
		/// <summary>
		/// The parameterless constructor leaves this at the enum's zero value; UploadDirectory maps
		/// any value it does not list to the image path.
		/// </summary>
		private UploadFileType _FileType;
		/// <summary>
		/// Null means FullPath must be rebuilt from Val on the next read.
		/// </summary>
		private string _innerFullPath;
		
		public UploadedFileDataType2()
		{
			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]UploadedFileDataType2 Ctor BEG.", DataTypeTraceSwitch.Sw.Info);
		}

		public UploadedFileDataType2(UploadFileType FType)
		{
			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 Ctor FType: {0}.", FType), DataTypeTraceSwitch.Sw.Info);

			_FileType=FType;
		}

		public override string Description
		{
			get
			{
				return "A file that can be uploaded to server";
			}
		}

		protected override void  InitializeComponents()
		{
			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]UploadedFileDataType2 InitializeComponents BEG.", DataTypeTraceSwitch.Sw.Info);

			FileExplorerTextBox upload = new FileExplorerTextBox();
			// AllowEditTextBox lets the path be typed as well as picked.
			upload.AllowEditTextBox = true;
			upload.Width = controlWidth;
			innerControl = upload;
			
			// Marks the control as built once innerControl holds the new text box.
			_IsInitialized = true;

			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]UploadedFileDataType2 InitializeComponents END.", DataTypeTraceSwitch.Sw.Info);
		}

		public override void DataBind()
		{
			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]UploadedFileDataType2 DataBind BEG.", DataTypeTraceSwitch.Sw.Info);

			try
			{
				// Requires InitializeComponents to have run. If innerControl is null, the first
				// property assignment throws, and the exception is traced and rethrown.
				FileExplorerTextBox upload = (FileExplorerTextBox)innerControl;
				upload.UploadDirectory = UploadDirectory;
				upload.FileType        = _FileType;
				upload.Text            = Val;
				
				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 DataBind upload.UploadDirectory: {0}, upload.Text: {1}.", upload.UploadDirectory, upload.Text), DataTypeTraceSwitch.Sw.Info);
			}
			catch(Exception ex)
			{
				if (DataTypeTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]UploadedFileDataType2 DataBind ex: {0}", ex), DataTypeTraceSwitch.Sw.Info);

				throw;
			}

			if (DataTypeTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]UploadedFileDataType2 DataBind END.", DataTypeTraceSwitch.Sw.Info);
		}
		
		protected string UploadDirectory
		{
			get
			{
				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine("[V]UploadedFileDataType2 UploadDirectory GET BEG.", DataTypeTraceSwitch.Sw.Info);

				// Recomputed on every read, with no caching. When portalSettings is null the
				// result is an empty string.
				string _Path=string.Empty;
				try
				{
					if (portalSettings != null)
					{
						switch(_FileType)
						{
							case UploadFileType.Image :
							// Image shares its branch with default, so unlisted file types also
							// use DefaultImageVirtualPath.
							default :
							{
								_Path=portalSettings.DefaultImageVirtualPath;
								break;
							}
							case UploadFileType.Media :
							{
								_Path=portalSettings.DefaultMediaVirtualPath;
								break;
							}
							case UploadFileType.Flash :
							{
								_Path=portalSettings.DefaultFlashVirtualPath;
								break;
							}
							case UploadFileType.SilverLight :
							{
								_Path=portalSettings.DefaultSilverlightVirtualPath;
								break;
							}
							case UploadFileType.Document :
							{
								_Path=portalSettings.DefaultDocumentVirtualPath;
								break;
							}
							case UploadFileType.Template:
							{
								_Path=portalSettings.DefaultTemplateVirtualPath;
								break;
							}
						}
					}
				}
				catch(Exception ex)
				{
					if (DataTypeTraceSwitch.Sw.TraceError)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]UploadedFileDataType2 UploadDirectory ex : {0}", ex), DataTypeTraceSwitch.Sw.Info);

					throw;
				}

				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 UploadDirectory GET END _Path: {0}", _Path), DataTypeTraceSwitch.Sw.Info);

				return _Path;
			}
		}

		public override string FullPath
		{
			get
			{
				if(_innerFullPath == null)
				{
					string val = Val;
					// Val is normally already stripped of the prefix, so it gets combined, e.g.
					// "logo.png" joined with the image directory. A value that still starts with
					// the directory is used as is. An empty UploadDirectory matches any value and
					// leaves it unchanged.
					if(!val.StartsWith(UploadDirectory))
					{
						_innerFullPath = Path.WebPathCombine(UploadDirectory, val);
					}
					else
						_innerFullPath = val;
				}

				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 FullPath GET _innerFullPath: {0}", _innerFullPath), DataTypeTraceSwitch.Sw.Info);

				return _innerFullPath;
			}
		}

		public override Control EditControl
		{
			// Returns an edit control inheriting from control
			get
			{	
				if(innerControl==null)
				{
					InitializeComponents();
				}

				// Every read refreshes the directory, text and width from the current state, so
				// changes to Val since the last read appear in the control.
				FileExplorerTextBox upload=(FileExplorerTextBox)innerControl;
				upload.UploadDirectory=UploadDirectory;
				upload.Text = Val;
				if(((FileExplorerTextBox)innerControl).Width!=controlWidth) { ((FileExplorerTextBox)innerControl).Width=controlWidth; }

				return innerControl;
			}
			set
			{	
				// Only a FileExplorerTextBox is accepted; any other control type is traced and
				// rejected with an ArgumentException.
				if (value is FileExplorerTextBox)
				{
					if (innerControl!=value)
					{
						innerControl=value;
					}
					FileExplorerTextBox upload=(FileExplorerTextBox)innerControl;
					if (DataTypeTraceSwitch.Sw.TraceVerbose)
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 EditControl SET BEG UploadDirectory: {0}, Text: {1}.", upload.UploadDirectory, upload.Text), DataTypeTraceSwitch.Sw.Info);

					// Passing through the Val setter strips the upload directory prefix and clears
					// the cached FullPath.
					Val = upload.Text;
				}
				else
				{
					string str="[E]UploadedFileDataType2 EditControl an FileExplorerTextBox value is required, a '" + value.GetType().Name + "' is given.";
					if (DataTypeTraceSwitch.Sw.TraceError)
						Trace.WriteLine(str, DataTypeTraceSwitch.Sw.Info);

					throw new ArgumentException(str,"EditControl");
				}
			}
		}

		public override string Val
		{
			get
			{
				return innerValue;
			}
			set
			{
				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 Val SET BEG value: {0}", value), DataTypeTraceSwitch.Sw.Info);

				// StartsWith here is case-sensitive. With UploadDirectory "/Images/",
				// "/Images/a.png" is stored as "a.png", while "b.png" is stored unchanged.
				if(!value.StartsWith(UploadDirectory))
				{
					innerValue=value;
				}
				else
				{
					innerValue = value.Substring(UploadDirectory.Length);
				}
				_innerFullPath = null; //recompute the full path when asked next time

				if (DataTypeTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]UploadedFileDataType2 Val SET END innerValue: {0}", innerValue), DataTypeTraceSwitch.Sw.Info);
			}
		}

	}
}
