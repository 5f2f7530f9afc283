/*
 * Provides the shared numeric editor behaviour. The value is held as a string in innerValue. When
 * UseRadControl is set, a Telerik RadNumericTextBox is built lazily on the first read of
 * EditControl, filled from Value2Save by DataBind, and read back into innerValue by
 * ReadDataFromEditControl or the EditControl setter. When UseRadControl is off, the control
 * members defer to BaseDataType and the min and max setters do nothing. The formatting fields are
 * copied into the control only when it is created, so they must be set before EditControl is first
 * read; min and max limits likewise need an existing control.
 */
using System;
using System.Web.UI;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.Diagnostics;

using Telerik.Web.UI;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// Defines base attributes of all numeric data types in the system
    /// </summary>
    public class NumericDataType : BaseDataType
    {
        /// <summary>
        /// Copied into the Rad control's NumberFormat at creation: two digits after the decimal
        /// separator and digit groups of three.
        /// </summary>
        public int DecimalDigits = 2;
        public int GroupSizes = 3;
        /// <summary>
        /// Empty pattern and separator strings leave the Rad control's own defaults in place,
        /// because InitializeComponents assigns only non-empty ones.
        /// </summary>
        public string NegativePattern = string.Empty;
        public string PositivePattern = string.Empty;

        public string DecimalSeparator = string.Empty;
        public string GroupSeparator = string.Empty;

        /// <summary>
        /// Starts at "0" so Val returns a parseable number before any value is set or read from a
        /// control.
        /// </summary>
        public NumericDataType()
        {
            InnerDataType = PropertiesDataType.Double;
            innerValue = "0";
        }

        /// <summary>
        /// Initializes all child controls with settings applied
        /// </summary>
        protected override void InitializeComponents()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "[V]NumericDataType InitializeComponents Creating TextBox for datatype description: {0}, UseRadControl: {1}", 
                    Description, _UsesRadControl), 
                                                    DataTypeTraceSwitch.Sw.Info);
            // Without the Rad control the base class builds the editor; otherwise a
            // RadNumericTextBox is configured here and stored as innerControl.
            if (!UseRadControl)
            {
                base.InitializeComponents();
            }
            else
            {
                RadNumericTextBox tx = new RadNumericTextBox();
                tx.NumberFormat.DecimalDigits = DecimalDigits;
                tx.NumberFormat.GroupSizes = GroupSizes;

                if (!string.IsNullOrEmpty(NegativePattern)) tx.NumberFormat.NegativePattern = NegativePattern;
                if (!string.IsNullOrEmpty(PositivePattern)) tx.NumberFormat.PositivePattern = PositivePattern;
                if (!string.IsNullOrEmpty(GroupSeparator)) tx.NumberFormat.GroupSeparator = GroupSeparator;
                if (!string.IsNullOrEmpty(DecimalSeparator)) tx.NumberFormat.DecimalSeparator = DecimalSeparator;

                // Spin buttons, arrow keys and the mouse wheel each change the value by a step of
                // 1, so 2.50 becomes 3.50 on one up step.
                tx.ShowSpinButtons = true;
                tx.IncrementSettings.Step = 1;
                tx.IncrementSettings.InterceptArrowKeys = true;
                tx.IncrementSettings.InterceptMouseWheel = true;
                tx.Width = controlWidth;

                // With HandleChanges, every text change posts back and runs tx_TextChanged. The
                // handler is attached only here and in the EditControl setter.
                if (HandleChanges)
                {
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine("[V]NumericDataType InitializeComponents HandleChanges set", DataTypeTraceSwitch.Sw.Info);
                    tx.AutoPostBack = true;
                    tx.TextChanged += new EventHandler(tx_TextChanged);
                }
                // Read-only is shown by disabling the control.
                if (ReadOnly)
                    tx.Enabled = false;
                innerControl = tx;
                _IsInitialized = true;
            }
        }

        /// <summary>
        /// Pushes Value2Save into the Rad control's Text. innerControl must already exist and be a
        /// RadNumericTextBox, so calling this before EditControl or InitializeComponents fails with
        /// a null reference, which is traced and rethrown.
        /// </summary>
        public override void DataBind()
        {
            try
            {
                if (!UseRadControl)
                {
                    base.DataBind();
                }
                else
                {
                    ((RadNumericTextBox) innerControl).Text = Value2Save;
                }
            }
            catch (Exception ex)
            {
                if (DataTypeTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                    "[E]NumericDataType DataBind ex: {0}", ex),
                                    DataTypeTraceSwitch.Sw.Info);
                throw;
            }
        }

        /// <summary>
        /// Gets set of properties from edit control and stores it in object
        /// </summary>
        public override string ReadDataFromEditControl()
        {
            if (!UseRadControl)
            {
                return base.ReadDataFromEditControl();
            }
            else
            {
                // Reading EditControl builds the control if none exists yet, so this also
                // initializes the editor on first use.
                Control tmpControl = EditControl;

                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "[V]NumericDataType ReadDataFromEditControl BEG Control is null: {0}, Val: {1}.", 
                        (tmpControl == null), 
                        Val),
                        DataTypeTraceSwitch.Sw.Info);

                // With no control, the stored value is returned unchanged.
                if (tmpControl == null)
                    return Val;

                // The control's Text replaces innerValue as is, bypassing the Val setter, so it is
                // stored without the setter's invariant parsing and reformatting.
                if (tmpControl is RadNumericTextBox)
                {
                    RadNumericTextBox tx = (RadNumericTextBox)tmpControl;
                    innerValue = tx.Text;
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                            "[V]NumericDataType EditControl UseRadControl Set Value: {0}", 
                            innerValue),
                            DataTypeTraceSwitch.Sw.Info);
                }

                if (DataTypeTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                        "[V]NumericDataType ReadDataFromEditControl END InnerValue: {0}.",
                                        innerValue),
                                        DataTypeTraceSwitch.Sw.Info);

                // Val returns innerValue, so this is the text just read or the previous value when
                // the control was of another type.
                return Val;
            }
        }

        /// <summary>
        /// Returns true; range limits for this type are applied through SetMinValue and SetMaxValue
        /// below.
        /// </summary>
        public override bool SelfRangeValidator
        {
            get { return true; } 
        }

        /// <summary>
        /// Ignored without the Rad control or before it exists; the cast assumes innerControl is a
        /// RadNumericTextBox.
        /// </summary>
        public override void SetMinValue(double minVal)
        {
            if (!UseRadControl) return;
            if (innerControl == null) return;

            ((RadNumericTextBox)innerControl).MinValue = minVal;
        }

        /// <summary>
        /// Same rules as SetMinValue: no effect until the Rad control has been created.
        /// </summary>
        public override void SetMaxValue(double maxVal)
        {
            if (!UseRadControl) return;
            if (innerControl == null) return;
            ((RadNumericTextBox)innerControl).MaxValue = maxVal;
        }

        /// <summary>
        /// Sets edit controls 
        /// </summary>
        public override System.Web.UI.Control EditControl
        {
            get
            {
                if (!UseRadControl)
                {
                    return base.EditControl;
                }
                else
                {
                    bool iCtrlDefined = (innerControl != null);
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, 
                                "[V]NumericDataType EditControl GET iCtrlDefined : {0}", 
                                iCtrlDefined), 
                                DataTypeTraceSwitch.Sw.Info);
                    // The control is built only on the first read, so later reads return the same
                    // instance with any limits set on it.
                    if (!iCtrlDefined)
                        InitializeComponents();
                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, 
                                "[V]NumericDataType EditControl Get Value2Save: {0}", 
                                Value2Save),
                                DataTypeTraceSwitch.Sw.Info);
            
                    return innerControl;
                }
            }

            set
            {
                if (!UseRadControl)
                {
                    base.EditControl = value;
                }
                else
                {
                    bool iCtrlDefined = (innerControl != null);

                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                                        string.Format(CultureInfo.InvariantCulture, 
                                                "[V]NumericDataType EditControl SET iCtrlDefined : {0}", 
                                                iCtrlDefined), 
                                                DataTypeTraceSwitch.Sw.Info);
                    // Equality decides whether the value is a new control. Only a different
                    // control is adopted and wired with AutoPostBack and tx_TextChanged, so
                    // setting the same control again does not attach the handler a second time.
                    bool iCtrlEqual = (iCtrlDefined && innerControl.Equals(value));

                    if (DataTypeTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                                        string.Format(CultureInfo.InvariantCulture, 
                                                        "[V]NumericDataType EditControl SET innerControl equal to value : {0}", 
                                                        iCtrlEqual), 
                                                        DataTypeTraceSwitch.Sw.Info);
                    // Only a RadNumericTextBox is accepted; a control of any other type is traced
                    // and raises ArgumentException, leaving innerControl and innerValue unchanged.
                    if (value is RadNumericTextBox)
                    {
                        if (!iCtrlEqual)
                        {
                            innerControl = (Control)value;
                            if (HandleChanges)
                            {
                                RadNumericTextBox tx = (RadNumericTextBox)value;
                                tx.AutoPostBack = true;
                                tx.TextChanged += new EventHandler(tx_TextChanged);
                            }
                        }
                        // Whether newly adopted or already held, the control's current Text
                        // becomes innerValue without parsing.
                        innerValue = ((RadNumericTextBox)innerControl).Text;
                        if (DataTypeTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                "[V]NumericDataType EditControl UseRadControl Set Value: {0}", 
                                innerValue),
                                DataTypeTraceSwitch.Sw.Info);
                    }
                    else
                    {
                        string error = string.Format("[E]NumericDataType Set UseRadControl EditControl: {0}, not RadNumericTextBox", value.GetType());
                        if (DataTypeTraceSwitch.Sw.TraceError)
                            Trace.WriteLine(error, DataTypeTraceSwitch.Sw.Info);
                        throw new ArgumentException(error);
                    }
                }
            }
        }

        /// <summary>
        /// Sets or gets inner value as is from control
        /// </summary>
        public override string Val
        {
            get
            {
                return innerValue;
            }
            // Parses and formats with the invariant culture, so "1.5" stays "1.5" under a
            // comma-decimal culture. An unparsable value is traced and
            // dropped, leaving the previous value in place.
            set
            {
                try
                {
                    // The round trip normalizes the form of the value: "1.50" is stored as "1.5"
                    // and "1e3" as "1000".
                    innerValue = double.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    if (DataTypeTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                "NumericDataType Set Value: {0}, ex: {1}", 
                                value, ex),
                                DataTypeTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// Class name
        /// </summary>
        public override string Description
        {
            get
            {
                return @"Numeric";
            }
        }
    }
}
