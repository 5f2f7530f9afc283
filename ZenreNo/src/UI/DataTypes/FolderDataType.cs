/*
 * Offers the subfolders of a base directory as a list value, and lets the user type a new folder
 * name that is created on disk when the edited control is assigned back. The constructor and the
 * baseDirectory setter both run ResetDirectories, so the default folder exists under the base
 * before anything lists it. DataBind reads the immediate subdirectories through the DataSource
 * getter, binds them to a lazily built FolderInput and then selects the current Val. Assigning a
 * FolderInput to EditControl reads the user's input back, with a typed new folder taking
 * precedence over the list selection. FullPath joins the chosen name to the base directory.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Collections;
using System.Globalization;

using ZenreNo.Diagnostics;

namespace ZenreNo.UI.DataTypes
{
    public class FolderDataType : BaseDataType 
    {
        

        string _dataValueField;
        string _dataTextField;
        string _baseDirectory;
        /// <summary>
        /// Folder name relative to _baseDirectory, kept without leading backslashes so Path.Combine
        /// keeps it under the base.
        /// </summary>
        string _defaultDirectory;

        public FolderDataType(string baseDirectory, string defaultDirectory):base()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType Ctor BEG baseDirectory:{0}", baseDirectory), DataTypeTraceSwitch.Sw.Info);
            }
            // Trailing backslashes are cut from the base and leading ones from the default folder.
            // Example: base "C:\sites\" and default "\docs" become "C:\sites" and "docs"; without
            // the leading trim, Path.Combine would treat "\docs" as rooted and drop the base.
            char[] trimDirChars = new char[] { '\\' };
            this._baseDirectory = baseDirectory.TrimEnd(trimDirChars);
            this._defaultDirectory = defaultDirectory.TrimStart(trimDirChars);
            this.InnerDataType = PropertiesDataType.List;
            // This runs last, so a failure to create the folders surfaces from the constructor as
            // an ArgumentException.
            ResetDirectories();
        }

        /// <summary>
        /// this function takes the default value and try to create the directory from it 
        /// </summary>
        private void ResetDirectories()
        {
            // With no default folder nothing is created and only the end trace is written. When
            // the combined default path already exists nothing is created either; otherwise the
            // base is created first, then the default folder inside it.
            if (this._defaultDirectory != null)
            {
                try
                {
                    if (!Directory.Exists(Path.Combine(this._baseDirectory, _defaultDirectory)))
                    {
                        if (!Directory.Exists(this._baseDirectory))
                        {
                            if (DataTypeTraceSwitch.Sw.TraceVerbose)
                            {
                                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType ResetDirectories Creating baseDirectory:{0}", _baseDirectory), DataTypeTraceSwitch.Sw.Info);
                            }

                            Directory.CreateDirectory(this._baseDirectory);
                        }
                        String dirPath = Path.Combine(this._baseDirectory, this._defaultDirectory);
                        if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType ResetDirectories Creating DefaultDirectory:{0}", dirPath), DataTypeTraceSwitch.Sw.Info);
                        }
                        Directory.CreateDirectory(dirPath);
                    }
                }
                catch (Exception exc)
                {
                    // Any failure, such as access denied or an invalid path, is traced and
                    // rethrown as an ArgumentException whose message carries both paths and the
                    // original exception text; the original is not attached as InnerException.
                    string msg =
                        String.Format("[E]FolderDataType ResetDirectories Cannot create the default directory baseDirectory:{0}, defaultDirectory:{1} ex : {2}", this._baseDirectory, this._defaultDirectory, exc);
                    if (DataTypeTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(msg, DataTypeTraceSwitch.Sw.Info);
                    }
                    throw new ArgumentException(msg, "FolderDataType");

                }
            }
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType ResetDirectories END BaseDirectory:{0}", _baseDirectory), DataTypeTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// return the full path including the base directory;
        /// </summary>
        public override string FullPath
        {
            // Val is joined to the base directory as it stands. Example: base "C:\sites" and Val
            // "docs" give "C:\sites\docs".
            get { return Path.Combine(this._baseDirectory, this.Val); }
        }

        /// <summary>
        /// Builds the control that EditControl hands out on first access; a read-only value gets a
        /// disabled control. Setting _IsInitialized lets later controlWidth changes reach the
        /// control directly.
        /// </summary>
        protected override void InitializeComponents()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType InitializeComponents BEG ReadOnly: {0}", ReadOnly), DataTypeTraceSwitch.Sw.Info);
            }
            FolderInput folderInput = new FolderInput();
            folderInput.Width =this.controlWidth;
            if(this.ReadOnly)
            {
                folderInput.Enabled = false;
            }
            this.innerControl = folderInput;
            this._IsInitialized = true;
        }

        public override string baseDirectory
        {
            // Changing the base re-runs ResetDirectories, so the default folder is created under
            // the new base and a failure throws from this setter. Unlike the constructor, this
            // path does not trim trailing backslashes.
            set
            {
                this._baseDirectory = value;
                ResetDirectories();

            }
            get
            {
                return _baseDirectory;

            }
        }

        public override string DataValueField
        {
            set
            {
                this._dataValueField = value;
            }
            get
            {
                return this._dataValueField;
        }
        }
        public override string DataTextField
        {
            get
            {
                return _dataTextField;
            }
            set
            {
                this._dataTextField = value;
            }
        }
        public override object DataSource
        {
            set
            {
                this.InnerDataSource = value;
            }
            get
            {
                // The list is rebuilt from disk on every read and replaces whatever
                // InnerDataSource held. Each immediate subdirectory becomes a ListItem whose text
                // and value are both the folder name; nested folders are not listed, and a missing
                // base makes GetDirectories throw DirectoryNotFoundException.
                ArrayList folderlist = new ArrayList();
                DirectoryInfo dirInfo = new DirectoryInfo(_baseDirectory);
                foreach (DirectoryInfo di in dirInfo.GetDirectories())
                {
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType DataSource Adding Directory:{0}", di.Name), DataTypeTraceSwitch.Sw.Info);
                    }
                    folderlist.Add(new ListItem(di.Name, di.Name));
                }
                this.InnerDataSource = folderlist;
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType DataSource END Cnt:{0}", folderlist.Count), DataTypeTraceSwitch.Sw.Info);
                }
                return this.InnerDataSource;
            }
        }

        public override string Val
        {
            get
            {
                return this.innerValue;
            }
            set
            {
                this.innerValue = value;
            }
        }

        public override Unit controlWidth
        {
            get
            {
                
                return base.controlWidth;
            }
            set
            {
                
                base.controlWidth = value;
                // Before InitializeComponents has run, only the base value is stored, because
                // going through EditControl here would build the control early;
                // InitializeComponents picks up the stored width later.
                if(this._IsInitialized)
                {
                    FolderInput txtBox = (FolderInput)this.EditControl;
                    txtBox.Width = value;
                }
            
            }
        }


        public override void DataBind()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]FolderDataType DataBind BEG.", DataTypeTraceSwitch.Sw.Info);
            }
            try
            {
                // The data source is read from disk just before binding, and SelectedValue is set
                // only after DataBind so that the item for Val already exists. Exceptions are
                // traced and rethrown unchanged.
                FolderInput folderInput = (FolderInput)this.EditControl;
                folderInput.Width = this.controlWidth;
                folderInput.DataTextField = this.DataTextField;
                folderInput.DataValueField = this.DataValueField;
                folderInput.DataSource = this.DataSource;
                folderInput.DataBind();
                folderInput.SelectedValue = this.Val;
            }
            catch(Exception exc)
            {
                if (DataTypeTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]FolderDataType DataBind ex: {0}", exc), DataTypeTraceSwitch.Sw.Info);
                }
                throw;
            }
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]FolderDataType DataBind END.", DataTypeTraceSwitch.Sw.Info);
            }
        }
        public override Control EditControl
        {
            get
            {
                // The control is built on first access, so the getter does not return null.
                if (this.innerControl == null)
                {
                    this.InitializeComponents();
                }
                return this.innerControl;
            }
            set
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]FolderDataType EditControl SET BEG.", DataTypeTraceSwitch.Sw.Info);
                }
                // This setter is how the edited value comes back to this object; anything other
                // than a FolderInput is rejected with an ArgumentException.
                if (value is FolderInput)
                {
                    this.innerControl = value;
                    FolderInput folderInput = (FolderInput)this.innerControl;
                    string newFolder = folderInput.NewFolder;
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType EditControl SET newFolder: {0}.", newFolder), DataTypeTraceSwitch.Sw.Info);
                    }
                    // A typed new folder name takes precedence; an empty one falls back to the
                    // list's SelectedValue.
                    if (!string.IsNullOrEmpty(newFolder))
                    {
                        try
                        {

                            // Both paths are normalized and the base gets exactly one trailing
                            // separator, so the prefix check accepts only folders inside the base.
                            // Example: with base "C:\sites", the prefix is "C:\sites\"; newFolder
                            // "..\other" resolves to "C:\other" and is rejected, and "..\sites2\x"
                            // fails too because of the separator. Case is ignored.
                            string combinedValue = Path.GetFullPath(Path.Combine(this._baseDirectory, newFolder));
                            string baseFullPath = Path.GetFullPath(this._baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                            if (!combinedValue.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new ArgumentException("The folder must be located inside the base directory.", "EditControl");
                            }
                            if (!Directory.Exists(combinedValue))
                            {
                                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                                {
                                    System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType EditControl SET Creating path: {0}.", combinedValue), DataTypeTraceSwitch.Sw.Info);
                                }
                                Directory.CreateDirectory(Path.Combine(this._baseDirectory, newFolder));
                            }
                            // The name is kept as typed, not as the normalized full path, so
                            // FullPath recombines it with the base.
                            this.innerValue = newFolder;
                        }
                        catch (Exception exc)
                        {
                            // Failures, including the outside-the-base rejection above, are only
                            // traced: innerValue keeps its previous value and the setter returns
                            // normally.
                            if (DataTypeTraceSwitch.Sw.TraceError)
                            {
                                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]FolderDataType EditControl SET unable to create dir baseDirectory:{0}, Folder : {1}, ex: {2}", _baseDirectory, newFolder, exc), DataTypeTraceSwitch.Sw.Info);
                            }
                        }
                    }
                    else
                    {
                        // no folder in the txtbox
                        this.innerValue = folderInput.SelectedValue;
                    }
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]FolderDataType EditControl SET END innerValue: {0}.", innerValue), DataTypeTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    string msg = String.Format("[E]FolderDataType EditControl Set: a Panel value is required, a '{0}' is given.", value.GetType().Name);
                    if (DataTypeTraceSwitch.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(msg, DataTypeTraceSwitch.Sw.Info);
                    }
                    throw new ArgumentException(msg, "EditControl");
                }
            }
        }
    }
}
