/*
 * Presents a list-valued property as a single-choice drop-down, either an ASP.NET DropDownList or
 * a Telerik RadComboBox depending on UseRadControl. The items come from a semicolon-separated
 * string, a FileInfo array or the field names of an enum given to a constructor, or, when no
 * source is set, from whoever handles NeedDataEvent the first time DataSource is read. The chosen
 * value lives in innerValue, exposed as Val. Setting Val rebuilds the control's items through
 * DataBind and reselects the matching item. A selection change reads the control back and raises a
 * Changed event carrying the old and new values.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using Telerik.Web.UI;
using System.Collections.Generic;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// Datatype for data lists. The simplest example is 2 column dataset. The First colum holds the text for listbox item, and the second, its associated data value.
    /// </summary>
    public class ListDataType : BaseDataType
    {
        /// <summary>
        /// Sorts items
        /// </summary>
        protected Telerik.Web.UI.RadComboBoxSort _sortOrder;

        /// <summary>
        /// if true sorting items in the ListBox is case sensitive
        /// </summary>
        protected bool _SortCaseSensitive;

        /// <summary>
        /// A data list must have a DataValueField
        /// </summary>
        protected string _dataValueField = string.Empty;

        /// <summary>
        /// A Special text to display instead of the valuefield.
        /// </summary>
        protected string _dataTextField = string.Empty;

        /// <summary>
        /// CRM Entityname to query CRM for value
        /// </summary>
        protected string _CrmEntity = string.Empty;

        /// <summary>
        /// Event raised when an object requests its data source
        /// </summary>
        public event NeedDataEventHandler NeedDataEvent;

        /// <summary>
        /// Sorts items
        /// </summary>
        public Telerik.Web.UI.RadComboBoxSort SortOrder
        { get { return _sortOrder; } set { _sortOrder = value; } }

        /// <summary>
        /// if true sorting items in the ListBox is case sensitive
        /// </summary>
        public bool SortCaseSensitive
        { get { return _SortCaseSensitive; } set { _SortCaseSensitive = value; } }

        /// <summary>
        /// indicates wether this field is based on an entity in CRM
        /// </summary>
        public override bool HasCrmEntity { get { return !string.IsNullOrEmpty(this._CrmEntity); } }
        /// <summary>
        /// Internal CRM entityname for derived entity field
        /// </summary>
        public override string CrmEntity { get { return this._CrmEntity; } set { this._CrmEntity = value; } }
        /// <summary>
        /// Gets/Sets he datavaluefield for list.
        /// Behaves like the standard DataValueField of regular list datasources.
        /// </summary>
        public override string DataValueField { get { return _dataValueField; } set { _dataValueField = value; } }
        /// <summary>
        /// Gets/Sets he datatextfield for list.
        /// Behaves like the standard DataTextField of regular list datasources.
        /// </summary>
        public override string DataTextField { get { return _dataTextField; } set { _dataTextField = value; } }
      
        /// <summary>
        /// Default Constructor. 
        /// </summary>		
        public ListDataType()
        {
            // No source is set here, so the first read of DataSource raises NeedDataEvent to ask
            // for one.
            InnerDataType = PropertiesDataType.List;
        }

        /// <summary>
        /// Constructor with semicolon separated values
        /// </summary>
        /// <param name="CsvList">semicolon separated list of values</param>
        public ListDataType(string CsvList)
        {
            InnerDataType = PropertiesDataType.List;
            // The string is kept whole and split on ';' at every read of DataSource; for example
            // "Red;Green;Blue" binds as three items.
            InnerDataSource = CsvList;
        }

        /// <summary>
        /// Constructor with file list for attachments
        /// </summary>
        /// <param name="fileList"></param>
        public ListDataType(FileInfo[] fileList)
        {
            InnerDataType = PropertiesDataType.List;
            // The array is handed to the control unchanged, so DataValueField and DataTextField
            // can name FileInfo properties for binding.
            InnerDataSource = fileList;
        }


        /// <summary>
        /// Constructor with Enum type. each option will display as one ListItem.
        /// Each Value is the enum name.
        /// </summary>
        /// <param name="type">an enumerator type</param>
        public ListDataType(Type type)
        {
            InnerDataType = PropertiesDataType.List;
            List<string> lst = new List<string>();

            // For an enum, GetFields returns the public static member constants plus the instance
            // field value__ that holds the underlying number.
            foreach (System.Reflection.FieldInfo fld in type.GetFields())
            {
                // Skipping value__ leaves only the member names; for example an enum with members
                // A and B yields the list "A", "B".
                if (fld.Name != "value__")
                {
                    lst.Add(fld.Name);
                }
            }
            // A List<string> is returned as-is by DataSource, so the enum names are both text and
            // value of each item.
            InnerDataSource = lst;
        }

        /// <summary>
        /// Initiates the needed controls.
        /// </summary>
        protected override void InitializeComponents()
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType InitializeComponents BEG description: {0}, UseRadControl: {1}", this.Description,this._UsesRadControl), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // The same UseRadControl flag decides the casts in DataBind, ReadDataFromEditControl
            // and the EditControl setter, so it must not change after the control is created.
            if (!this.UseRadControl)
            {
                DropDownList list = new DropDownList();
                list.Width = this.controlWidth;
                if (this.HandleChanges)
                {
                    if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine("[V]ListDataType InitializeComponents HandleChanges set", ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                    }
                    // AutoPostBack makes a selection change post back at once, so the server-side
                    // handler below runs and raises the Changed event.
                    list.AutoPostBack = true;
                    list.SelectedIndexChanged += new EventHandler(this.dd_SelectedIndexChanged);
                }
                // Reading DataSource here may raise NeedDataEvent; the items themselves are only
                // created when DataBind is called.
                list.DataSource = this.DataSource;
                list.DataValueField = this.DataValueField;
                list.DataTextField = this.DataTextField;

                // A read-only field still shows its value but the user cannot change the
                // selection.
                if (this.ReadOnly)
                    list.Enabled = false;
                this.innerControl = list;
            }
            else
            {
                RadComboBox list = new RadComboBox();
                list.Width = this.controlWidth;
                // The sort mode is stored on the combo; DataBind calls SortItems only when it is
                // not None.
                list.Sort = this.SortOrder;
                list.SortCaseSensitive = this.SortCaseSensitive;
                if (this.HandleChanges)
                {
                    if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine("[V]ListDataType InitializeComponents HandleChanges set", ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                    }
                    list.AutoPostBack = true;
                    // The Rad handler mirrors dd_SelectedIndexChanged but receives RadComboBox
                    // event arguments.
                    list.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.dd_RadSelectedIndexChanged);
                }
                list.DataSource = this.DataSource;
                list.DataValueField = this.DataValueField;
                list.DataTextField = this.DataTextField;

                if (this.ReadOnly)
                    list.Enabled = false;
                this.innerControl = list;
            }
            // Marks the instance as having built its control, whichever kind was chosen.
            this._IsInitialized = true;
        }

        /// <summary>
        /// Called when an item in the list has been changed 
        /// </summary>
        private void dd_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType dd_SelectedIndexChanged sender: {0}", sender), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // The old value must be captured before ReadDataFromEditControl overwrites innerValue
            // with the newly selected item's value, or empty when nothing is selected.
            string oldVal = this.Val;
            this.ReadDataFromEditControl();
            string newVal = this.Val;

            // The event carries both values and is raised without comparing them, so listeners
            // must check for equality themselves if that matters.
            this.OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, oldVal, newVal));
        }
        /// <summary>
        /// Called when an item in the list has been changed 
        /// </summary>
        private void dd_RadSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType dd_RadSelectedIndexChanged sender: {0}", sender), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // Same sequence as the DropDownList handler: capture, read back, then report old and
            // new values.
            string oldVal = this.Val;
            this.ReadDataFromEditControl();
            string newVal = this.Val;

            this.OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, oldVal, newVal));
        }
        
        /// <summary>
        /// Fires the <b>NeedDataEvent</b>
        /// </summary>
        /// <param name="ev">EventArgs</param>
        public void OnNeedData(EventArgs ev)
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType OnNeedData BEG NeedDataEvent null: {0}", this.NeedDataEvent == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // With no subscriber nothing happens, InnerDataSource stays null and the DataSource
            // getter then returns null.
            if (this.NeedDataEvent != null)
            {
                // A handler is expected to supply data, for example by assigning DataSource, which
                // fills InnerDataSource before the getter checks it again.
                this.NeedDataEvent(this, ev);
            }

            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ListDataType OnNeedData END.", ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
        }

        #region IDataType members

        /// <summary>
        /// Gets/Sets the datasource of the object.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                        "[V]ListDataType DataSource GET InnerDataSource null: {0}", this.InnerDataSource == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // The source is requested only while it is null, so NeedDataEvent is raised once
                // at most per read and stops being raised after a handler supplies data.
                if (this.InnerDataSource == null)
                    this.OnNeedData(new EventArgs());

                // A second null check is needed because the handler invoked above may have just
                // filled InnerDataSource.
                if (this.InnerDataSource != null)
                {
                    // File arrays and string lists are already enumerable item sets and pass
                    // through untouched.
                    if (this.InnerDataSource is FileInfo[])
                    {
                        return this.InnerDataSource;
                    }
                    else if(this.InnerDataSource is List<string>)
                    {
                        return this.InnerDataSource;
                    }

                    // Any other object is turned into text and split on ';' into a new array on
                    // each read; empty entries are kept, so "a;b;" gives "a", "b" and an empty
                    // item.
                    return this.InnerDataSource.ToString().Split(new char[] { ';' });
                }
                return null;
            }
            set
            {
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                        "[V]ListDataType DataSource SET value null: {0}", value == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // Assigning does not rebind; the control shows the new source only after the next
                // DataBind, for example through setting Val.
                this.InnerDataSource = value;
            }
        }

        /// <summary>
        /// resets the datasource of the control to a new value, and bind if a bound control
        /// </summary>
        /// <param name="newDataSrc">new datasource</param>
        /// <param name="SelVal">new selected value of the control</param>
        public override void ResetDataSource(object newDataSrc, string SelVal)
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType ResetDataSource BEG newDataSrc: {0}, SelVal: {1}", newDataSrc, SelVal == null?string.Empty:SelVal), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // The new source replaces the old one completely; nothing is merged.
            this.InnerDataSource = newDataSrc;

            // Both null and empty SelVal clear the selection value.
            if (!String.IsNullOrEmpty(SelVal))
            {
                // Setting Val rebinds the control when it exists, so the items come from
                // newDataSrc and the item matching SelVal is selected; without a control only
                // innerValue changes.
                this.Val = SelVal;
            }
            else
            {
                this.Val = string.Empty;
            }

            // The ReBound event is raised only when change handling is on, matching how selection
            // events are wired in InitializeComponents.
            if (this.HandleChanges)
                this.OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.ReBound, this));

            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                    "[V]ListDataType ResetDataSource END innerControl null: {0}", this.innerControl == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Fill the base control with the current datasource
        /// </summary>
        public override void DataBind()
        {
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                    "[V]ListDataType DataBind BEG for: {0}, UseRadControl: {1}", this, this.UseRadControl), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            try
            {
                if (!this.UseRadControl)
                {
                    // DataBind needs innerControl to exist and to be of the type matching
                    // UseRadControl; otherwise the cast or the next call throws, and the catch
                    // below logs and rethrows.
                    DropDownList editControl = (DropDownList)this.innerControl;
                    editControl.ClearSelection();
                    // Clearing first makes the list hold exactly the current source's items after
                    // each rebind, never leftovers from an earlier source.
                    editControl.Items.Clear();
                    editControl.DataSource = this.DataSource;
                    editControl.DataValueField = this.DataValueField;
                    editControl.DataTextField = this.DataTextField;
                    editControl.DataBind();
                    // The stored Val is matched against item values, not texts. If it is absent,
                    // for example empty or missing from a new source, no item is marked. The
                    // DropDownList then reports its first item as selected, and a later read-back
                    // stores that item's value.
                    ListItem oldItem = editControl.Items.FindByValue(this.Val);
                    if (oldItem != null)
                    {
                        oldItem.Selected = true;
                    }
                    if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                            "[V]ListDataType DataBind select: [{0}], Success: {1}", this.Val, oldItem != null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    RadComboBox editControl = (RadComboBox)this.innerControl;
                    editControl.ClearSelection();
                    editControl.Items.Clear();
                    // The Rad branch sets the field names before assigning the source; both are in
                    // place before DataBind runs.
                    editControl.DataValueField = this.DataValueField;
                    editControl.DataTextField = this.DataTextField;
                    editControl.DataSource = this.DataSource;
                    editControl.DataBind();
                    // Sorting happens after binding and before the value lookup, so the lookup
                    // works on the final item set regardless of order.
                    if (editControl.Sort != RadComboBoxSort.None)
                        editControl.SortItems();

                    // FindItemByValue returns null when no item has that value, leaving the combo
                    // without a selection.
                    RadComboBoxItem oldItem = editControl.Items.FindItemByValue(this.Val);
                    if (oldItem != null)
                    {
                        oldItem.Selected = true;
                    }
                    if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ListDataType Rad DataBind select: [{0}], Success: {1}", this.Val, oldItem != null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[E]ListDataType DataBind ex: {0}", ex), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // A bare throw rethrows the original exception with its stack trace after logging
                // it.
                throw;
            }
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ListDataType DataBind END.", ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
        }

        #endregion

        #region ICustomEditable Members

        /// <summary>
        /// Reads the current value of an edit control.
        /// </summary>
        public override string ReadDataFromEditControl()
        {
            // Reading EditControl creates the control through InitializeComponents on first use,
            // so this call can have that side effect.
            Control c = this.EditControl;
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType ReadDataFromEditControl BEG Control is null: {0}, Val: {1}.", c == null, this.Val), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            if (c == null)
                return Val;

            if (!this.UseRadControl)
            {
                // If the control is not a DropDownList, innerValue is left as it was.
                if (c is DropDownList)
                {
                    DropDownList EditControl = (DropDownList)c;
                    if (EditControl.SelectedItem != null)
                    {
                        // The item's Value, not its text, becomes the field value.
                        this.innerValue = EditControl.SelectedItem.Value;
                    }
                    else
                    {
                        // No selected item means an empty value rather than null.
                        this.innerValue = string.Empty;
                    }
                }
            }
            else
            {
                if (c is RadComboBox)
                {
                    RadComboBox EditControl = (RadComboBox)c;
                    if (EditControl.SelectedItem != null)
                    {
                        this.innerValue = EditControl.SelectedItem.Value;
                    }
                    else
                    {
                        // An empty combo or one with no selection clears the value in the same way
                        // as the DropDownList branch.
                        this.innerValue = string.Empty;
                    }
                }
            }
            if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]ListDataType ReadDataFromEditControl END InnerValue: {0}.", this.innerValue), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            // The return is Val, which now equals the value just read from the control.
            return Val;
        }

        ///<summary>
        /// Gets/Sets an edit control by a WebControl for use with input functions.
        ///</summary>
        public override Control EditControl
        {
            get
            {
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ListDataType EditControl GET innerControl is NULL: {0}.", this.innerControl == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // Lazy creation means callers never need to call InitializeComponents themselves
                // before using the control.
                if (this.innerControl == null)
                {
                    InitializeComponents();
                }

                return innerControl;
            }
            set
            {
                // Computed before any change, so assigning the same instance again neither
                // replaces innerControl nor counts as a new control.
                bool IsEqual = ((this.innerControl != null) && this.innerControl.Equals(value));
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                        "[V]ListDataType EditControl SET innerControl is NULL: {0}", this.innerControl == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);   
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                        "[V]ListDataType EditControl SET innerControl equal to value : {0}", IsEqual), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }

                if (!this.UseRadControl)
                {
                    if (value is DropDownList)
                    {
                        DropDownList dd = (DropDownList)value;
                        // An externally supplied list adopts this field's binding names so a later
                        // DataBind fills it correctly.
                        dd.DataValueField = this.DataValueField;
                        dd.DataTextField = this.DataTextField;
                        // The handler is attached only when AutoPostBack is still false; because
                        // attaching sets it to true, assigning the same control twice does not
                        // subscribe twice. A control that already posts back gets no handler from
                        // here.
                        if (this.HandleChanges && !dd.AutoPostBack)
                        {
                            dd.AutoPostBack = true;
                            dd.SelectedIndexChanged += new EventHandler(this.dd_SelectedIndexChanged);
                        }
                        // The adopted control's current selection overrides any value stored
                        // earlier through Val.
                        if (dd.SelectedItem != null)
                        {
                            this.innerValue = dd.SelectedItem.Value;
                        }
                        else
                        {
                            this.innerValue = string.Empty;
                        }

                        if (!IsEqual)
                            this.innerControl = value;

                        // The early return keeps a matching control from reaching the exception
                        // below.
                        return;
                    }
                }
                else
                {
                    if (value is RadComboBox)
                    {
                        RadComboBox dd = (RadComboBox)value;
                        dd.DataValueField = this.DataValueField;
                        dd.DataTextField = this.DataTextField;
                        // Same guard as for the DropDownList: AutoPostBack true marks the Rad
                        // handler as already attached by an earlier assignment.
                        if (this.HandleChanges && !dd.AutoPostBack)
                        {
                            dd.AutoPostBack = true;
                            dd.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(this.dd_RadSelectedIndexChanged);
                        }
                        if (dd.SelectedItem != null)
                        {
                            this.innerValue = dd.SelectedItem.Value;
                        }
                        else
                        {
                            this.innerValue = string.Empty;
                        }

                        // The combo becomes the inner control only if it differs from the one
                        // already held.
                        if (!IsEqual)
                            this.innerControl = value;

                        return;
                    }
                }

                // Reached when the assigned control does not match UseRadControl, for example a
                // RadComboBox while UseRadControl is false.
                string s = string.Format("[E]ListDataType EditControl A DropDownList values is required, a '{0} is given", value.GetType().Name);
                
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(s, ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // The mismatch is traced when error tracing is on and then reported to the caller
                // as an ArgumentException.
                throw new ArgumentException(s);
            }
        }

        /// <summary>
        /// Gets/Sets the visible value of the underlying control
        /// </summary>
        public override string Val
        {
            get
            {
                // The getter returns the stored value without consulting the control;
                // ReadDataFromEditControl refreshes it from the user's selection.
                return this.innerValue;
            }
            set
            {
                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ListDataType Val SET BEG value: [{0}]", value), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // The value is stored before binding because DataBind selects the item whose value
                // equals innerValue.
                this.innerValue = value;


                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "[V]ListDataType Val SET innerControl is NULL: {0}", this.innerControl == null), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }

                // With no control yet, the value is only stored; it takes effect when a later
                // DataBind fills a control.
                if (this.innerControl == null)
                {
                    return;
                }

                // Rebinds every item from DataSource, which may raise NeedDataEvent, then selects
                // the match; for example with source "Red;Green;Blue", setting "Green" selects the
                // second item, while "Pink" selects none.
                this.DataBind();

                if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]ListDataType Val END.", ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }

            }
        }

        #endregion

    }
}
