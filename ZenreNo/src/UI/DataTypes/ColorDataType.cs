/*
 * A color-valued property data type whose value is kept as an HTML color string in innerValue and
 * edited either through the base class's editor or, when UseRadControl is set, through a Telerik
 * RadColorPicker. DataBind pushes the string into the picker with ColorTranslator.FromHtml, and
 * ReadDataFromEditControl pulls it back with ColorTranslator.ToHtml. The EditControl getter
 * creates the picker on first use by calling InitializeComponents, while its setter adopts a
 * picker supplied from outside. When HandleChanges is set, the picker posts back and
 * tx_ColorChanged raises a Changed event carrying the old and new strings.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Drawing;
using Telerik.Web.UI;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// Represents color picker data type
    /// </summary>
    public class ColorDataType : BaseDataType
    {
        /// <summary>
        /// Starts from "Transparent", a named color that ColorTranslator.FromHtml accepts, so
        /// DataBind works before any value is assigned.
        /// </summary>
        public ColorDataType() 
        {
            InnerDataType = PropertiesDataType.Unit;
            innerValue = "Transparent";
        }
        /// <summary>
        /// defaultValue is stored without checking, so it must be a form FromHtml can parse, such
        /// as "#FF0000" or "Red"; otherwise the first DataBind on the picker path logs and
        /// rethrows.
        /// </summary>
        public ColorDataType(string defaultValue)
        {
            InnerDataType = PropertiesDataType.Unit;
            innerValue = defaultValue;
        }

        protected override void InitializeComponents()
        {
            if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
          WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType InitializeComponents Creating ColorPicker for datatype description: {0}, UseRadControl: {1}", Description, _UsesRadControl), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }

            // On the non-picker path, building the editor is left entirely to the base class, and
            // this method does not set _IsInitialized itself.
            if (!UseRadControl)
            {
                //validators are not needed, just textbox
                base.InitializeComponents();
                return;
            }

            RadColorPicker iCtrl = new RadColorPicker();
            iCtrl.Width = controlWidth;
            if (HandleChanges) 
            {
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine("[V]ColorDataType InitializeComponents HandleChanges set", Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                // AutoPostBack makes a color change submit the page, which is what lets the
                // server-side ColorChanged handler run.
                iCtrl.AutoPostBack = true;
                iCtrl.ColorChanged += new EventHandler(tx_ColorChanged);
            }
            if (ReadOnly) iCtrl.Enabled = false;
            // Storing the picker in innerControl is what stops the EditControl getter from
            // creating a new one on later calls.
            innerControl = iCtrl;
            _IsInitialized = true;
        }


        /// <summary>
        /// Val is captured before and after ReadDataFromEditControl, so picking red over the
        /// default gives the event old "Transparent" and new "Red".
        /// </summary>
        void tx_ColorChanged(object sender, EventArgs e)
        {
            if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType tx_ColorChanged sender: {0}", sender), Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }

            string oldVal = Val;
            ReadDataFromEditControl();
            string NewVal = Val;
            OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, oldVal, NewVal));
        }

        public override void DataBind()
        {
            try
            {
                if (!UseRadControl)
                {
                    base.DataBind();
                    return;
                }
                // Uses innerControl directly rather than EditControl, so the picker must already
                // exist; if it does not, the null dereference is logged below and rethrown.
                RadColorPicker tx = ((RadColorPicker)this.innerControl);
                // Parses Value2Save rather than Val, so the picker shows whatever Value2Save
                // yields.
                tx.SelectedColor = ColorTranslator.FromHtml(this.Value2Save);           
            }
            catch (Exception ex)
            {
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceError)
{
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
               "[E]ColorDataType DataBind ex: {0}", ex), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
                }
                // A bare throw keeps the original stack trace after the error is logged.
                throw;
            }
        }


        public override string ReadDataFromEditControl()
        {
            if (!UseRadControl)
            {
                return base.ReadDataFromEditControl();
            }
            // Going through EditControl creates the picker if none exists yet, so the null check
            // below only covers a getter that still yields nothing; in that case Val is returned
            // unchanged.
            Control innerControl = this.EditControl;
            if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType ReadDataFromEditControl BEG Control is null: {0}, Val: {1}.", innerControl == null, this.Val), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            if (innerControl == null) return Val;
            // Any control other than a picker leaves innerValue untouched, and the current Val is
            // returned.
            if (innerControl is RadColorPicker)
            {
                RadColorPicker ctrl = (RadColorPicker)innerControl;
                // ToHtml returns a name for known colors (e.g. "Red") and "#RRGGBB" otherwise, so
                // the stored string may change form after a round trip.
                innerValue = ColorTranslator.ToHtml(ctrl.SelectedColor);
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl UseRadControl Set Value: {0}", innerValue), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            }
            if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType ReadDataFromEditControl END InnerValue: {0}.", innerValue), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
            return Val;
        }

        public override System.Web.UI.Control EditControl
        {
            get
            {
                if (!UseRadControl)
                {
                    return base.EditControl;
                }
                // A null innerControl triggers lazy creation, which also wires the change handler
                // when HandleChanges is set.
                bool iCtrlDefined = (innerControl != null);
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl GET iCtrlDefined : {0}", iCtrlDefined), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                if (!iCtrlDefined)
                {
                    InitializeComponents();
               
                }

                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl Get Value2Save: {0}", Value2Save), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }

                return innerControl;
            }
            set
            {
                if (!UseRadControl)
                {
                    base.EditControl = value;
                    return;
                }
                bool iCtrlDefined = (innerControl != null);
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl SET iCtrlDefined : {0}", iCtrlDefined), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                // Reference comparison decides whether the incoming picker is the one already
                // held, so handlers are rewired only for a new instance.
                bool iCtrlEqual = (iCtrlDefined && innerControl.Equals(value));
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl SET innerControl equal to value : {0}", iCtrlEqual), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                if (value is RadColorPicker)
                {
                    if (!iCtrlEqual)
                    {
                        innerControl = value;
                        if (HandleChanges)
                        {
                            RadColorPicker ctrl = (RadColorPicker)value;
                            ctrl.AutoPostBack = true;
                            EventHandler tmpE = new EventHandler(tx_ColorChanged);
                            // Removing before adding keeps a single subscription, because
                            // delegates built from the same method and target compare equal.
                            ctrl.ColorChanged -= tmpE;
                            ctrl.ColorChanged += tmpE;
                        }

                    }
                    // innerValue is refreshed from the picker even when the same instance is
                    // assigned again.
                    this.innerValue = ColorTranslator.ToHtml(((RadColorPicker)innerControl).SelectedColor);
                    if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
{
            System.Diagnostics.Trace.
               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
               "[V]ColorDataType EditControl UseRadControl Set Value: {0}", innerValue), 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                    return;
                }
                // Any value that is not a RadColorPicker is rejected with an ArgumentException
                // after being traced.
                string errMsg = string.Format("[E]ColorDataType Set UseRadControl EditControl: {0}, not RadNumericTextBox", value.GetType());
                if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceError)
{
            System.Diagnostics.Trace.
               WriteLine(errMsg, 
               Diagnostics.DataTypeTraceSwitch.Sw.Info);
            }
                throw new ArgumentException(errMsg);
            }
        }

        /// <summary>
        /// Reads and writes innerValue directly with no parsing, so an unparseable color string
        /// only shows up later in DataBind.
        /// </summary>
        public override string Val
        {
            get
            {
                return this.innerValue;
            }
            set
            {
                try
                {
                    innerValue = value;
                }
                catch (Exception ex)
                {
                    if   (Diagnostics.DataTypeTraceSwitch.Sw.TraceError)
                    {
                                System.Diagnostics.Trace.
                               WriteLine(System.String.Format(CultureInfo.InvariantCulture, 
                               "ColorDataType Set Value: {0}, ex: {1}", value, ex), 
                               Diagnostics.DataTypeTraceSwitch.Sw.Info);
                    }
                }
            }
        }
        /// <summary>
        /// A fixed label, also written into the InitializeComponents trace output.
        /// </summary>
        public override string Description
        {
            get { return "Color"; }
        }
    }
}
