/*
 * Adapts a SelListBox to the BaseDataType model as a list-typed property editor. The constructor
 * records the data source, the text and value field names and a 96% full width. The control itself
 * is created lazily the first time EditControl is read. Width and list height are kept in fields
 * and copied to the control at creation; later changes reach it only after InitializeComponents
 * has set _IsInitialized. The selected value lives in innerValue: setting Val, directly or through
 * ResetDataSource, rebinds the control through DataBind once a control exists, while assigning an
 * existing SelListBox to EditControl adopts its SelectedValue instead.
 */
namespace ZenreNo.UI.DataTypes
{
    #region Using Directives
    using System;
    using System.Globalization;
    using System.Diagnostics;

    using Telerik.Web.UI;

    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ZenreNo.Diagnostics;
    using ZenreNo.UI.WebControls;
    #endregion

    /// <summary>
    /// SelectList DataType
    /// </summary>
    public class SelListBoxDataType : BaseDataType
    {
        private string _dataValueField = string.Empty;
        private string _dataTextField = string.Empty;
        /// <summary>
        /// Default list height, used by InitializeComponents unless ListBoxHeight is set before the
        /// control is created.
        /// </summary>
        private Unit _ListBoxHeight = new Unit("200px");
        
        public Unit ListBoxHeight 
        {
            get
            {
                return this._ListBoxHeight;
            }
            
            set 
            {
                this._ListBoxHeight = value;
                // Before InitializeComponents has run there is no control to update, and the
                // stored height is copied to the control when it is created. The EditControl
                // setter does not set _IsInitialized, so a control adopted there is not updated by
                // this setter.
                if( this._IsInitialized )
                {
                    // The cast holds because InitializeComponents, the only place that sets
                    // _IsInitialized, always stores a SelListBox.
                    SelListBox cbo = (SelListBox)this.EditControl;
                    cbo.LbHeight = value;
                }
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
                // Same rule as ListBoxHeight: the width reaches an existing control only after
                // InitializeComponents. Before that, InitializeComponents and DataBind copy it
                // from the base.
                if( this._IsInitialized )
                {
                    SelListBox cbo = (SelListBox)this.EditControl;
                    cbo.Width = value;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// Initializes properties and DataSource
        /// </summary>
        /// <param name="dataSource">the DataSource</param>
        /// <param name="dataTextField">the Text to be displayed</param>
        /// <param name="dataValueField">the Value of each option</param>
        public SelListBoxDataType(object dataSource, string dataTextField, string dataValueField)
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SelListBoxDataType Ctor BEG.", DataTypeTraceSwitch.Sw.Info);
            }

            // Only stores the source and field names. Nothing is bound here, since no control
            // exists until EditControl is first read.
            this.InnerDataType = PropertiesDataType.List;
            this.InnerDataSource = dataSource;
            this.DataValueField = dataValueField;
            this.DataTextField = dataTextField;

            this.FullWidth = true;
            // Goes through the override setter, which stores the width in the base and touches the
            // control only once _IsInitialized is set.
            this.controlWidth = new Unit("96%");

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SelListBoxDataType Ctor END.", DataTypeTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// InitializeComponents
        /// </summary>
        protected override void InitializeComponents()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]SelListBoxDataType InitializeComponents BEG UseRadControl: {0}",
                    this._UsesRadControl), DataTypeTraceSwitch.Sw.Info);
            }

            SelListBox innerControl = new SelListBox();
            innerControl.Width = this.controlWidth;
            innerControl.LbHeight = this.ListBoxHeight;
            // ReadOnly is read only at creation, so changing it afterwards does not enable or
            // disable this control.
            if (this.ReadOnly)
            {
                innerControl.Enabled = false;
            }

            this.innerControl = innerControl;

            // From here on the ListBoxHeight and controlWidth setters write straight through to
            // the control.
            this._IsInitialized = true;
        }

        /// <summary>
        /// The DataValueField Property
        /// </summary>
        public override string DataValueField
        {
            get
            {
                return this._dataValueField;
            }
            set
            {
                this._dataValueField = value;
            }
        }

        /// <summary>
        /// The DataTextField Property
        /// </summary>
        public override string DataTextField
        {
            get 
            { 
                return this._dataTextField; 
            }
            set 
            { 
                this._dataTextField = value; 
            }
        }

        /// <summary>
        /// The DataSource Property
        /// </summary>
        public override object DataSource
        {
            get 
            { 
                return this.InnerDataSource; 
            }
            set 
            { 
                this.InnerDataSource = value; 
            }
        }

        public override void ResetDataSource(object newDataSrc, string SelVal)
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]SelListBoxDataType ResetDataSource : {0}, SelVal: {1}",
                    newDataSrc,
                    SelVal == null ? string.Empty : SelVal), DataTypeTraceSwitch.Sw.Info);
            }

            // The new source is only stored here. Binding happens through the Val assignment
            // below, and only if a control already exists.
            this.InnerDataSource = newDataSrc;

            //Reset Control Value
            if (!string.IsNullOrEmpty(SelVal))
            {
                // Null and empty are treated alike. For example, ResetDataSource(rows, null) sets
                // Val to string.Empty, which, if a control exists, binds rows with an empty
                // SelectedValue.
                this.Val = SelVal;
            }
            else
            {
                this.Val = string.Empty;
            }

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "[V]SelListBoxDataType ResetDataSource innerControl null: {0}",
                    this.innerControl == null), DataTypeTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// DataBind method.
        /// Binds the webcontrol to the DataSource
        /// </summary>
        public override void DataBind()
		{
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SelListBoxDataType DataBind BEG.", DataTypeTraceSwitch.Sw.Info);
            }
			
            try
            {
                // Reading EditControl creates the control when it is missing, so DataBind can run
                // before anything has requested the control.
                SelListBox cbo = (SelListBox)this.EditControl;
                cbo.Width = this.controlWidth;
                cbo.DataTextField = this.DataTextField;
                cbo.DataValueField = this.DataValueField;
                cbo.DataSource = this.DataSource;
                // The selection comes from innerValue, not from the control, and is assigned
                // before the control's own DataBind call.
                cbo.SelectedValue = this.Val;
                cbo.DataBind();
            }
            catch( Exception ex )
            {
                if( DataTypeTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[E]SelListBoxDataType DataBind ex: {0}",
                        ex), DataTypeTraceSwitch.Sw.Info);
                }
                
                // The bare throw keeps the original exception and stack trace for callers such as
                // the Val setter and ResetDataSource, after it has been logged.
                throw;
            }

            if (DataTypeTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]SelListBoxDataType DataBind END.", DataTypeTraceSwitch.Sw.Info);
            }
		}

        /// <summary>
        /// Val Property
        /// </summary>
        public override string Val
        {
            get
            {
                // Returns the stored value, not the control's live selection. It is refreshed from
                // the control only when a SelListBox is assigned to EditControl.
                return this.innerValue;
            }
            set
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[V]SelListBoxDataType Val SET BEG value: [{0}]", value), DataTypeTraceSwitch.Sw.Info);
                }

                // Stored first, so that a value set before the control exists is applied by the
                // next DataBind.
                this.innerValue = value;

                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "[V]SelListBoxDataType Val SET innerControl is NULL: {0}", this.innerControl == null), DataTypeTraceSwitch.Sw.Info);
                }

                //If is not initialized then return
                if (this.innerControl == null)
                {
                    // Without a control nothing is bound. Returning here also keeps the setter
                    // from creating one, as reading EditControl inside DataBind would.
                    return;
                }

                // Each assignment made while a control is present calls DataBind, so the whole
                // list is bound again with the new selection.
                this.DataBind();

                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine("[V]SelListBoxDataType Val SET END.", DataTypeTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// EditControl Property
        /// </summary>
        public override System.Web.UI.Control EditControl
        {
            get
            {
                // The first read builds the SelListBox through InitializeComponents; later reads
                // return that same instance.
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
                    Trace.WriteLine("[V]SelListBoxDataType EditControl SET BEG.", DataTypeTraceSwitch.Sw.Info);
                }

                // A null value also fails this test and ends in the ArgumentException below.
                if (value is SelListBox)
                {
                    this.innerControl = value;
                    SelListBox cbo = (SelListBox)this.innerControl;
                    // Adopting a control takes its current selection as the editor's value without
                    // rebinding it.
                    this.innerValue = cbo.SelectedValue;


                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(
                            CultureInfo.InvariantCulture,
                            "[V]SelListBoxDataType EditControl SET END innerValue: {0}.", this.innerValue), DataTypeTraceSwitch.Sw.Info);
                    }
                }
                else
                {
                    string error = string.Format(
                        "[E]SelListBoxDataType EditControl Set" +
                        ": a SelListBox value is required, a '{0}' is given.",
                        value);

                    if (DataTypeTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(error, DataTypeTraceSwitch.Sw.Info);
                    }
                    
                    // The parameter name reported is the property name, EditControl.
                    throw new ArgumentException(
                        error,
                        "EditControl");
                }
            }
        }
    }
}
