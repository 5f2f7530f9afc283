/*
 * An editor for whole-number properties. It either falls back to the base numeric control or
 * builds a Telerik RadNumericTextBox limited to integers. The Val setter normalizes whatever it
 * receives through int.Parse before storing it as text.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using ZenreNo.Diagnostics;
using ZenreNo.UI.Design.WebControls;
using Telerik.Web.UI;

namespace ZenreNo.UI.DataTypes
{
  public class IntegerDataType : NumericDataType
  {
    /// <summary>
    /// Implicit type conversion by constructors.
    /// </summary>
    public IntegerDataType()
    {
      InnerDataType = PropertiesDataType.Integer;
    }

    protected override void InitializeComponents()
    {
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]IntegerDataType InitializeComponents Creating TextBox for datatype description: {0}, UseRadControl: {1}", Description, _UsesRadControl), DataTypeTraceSwitch.Sw.Info);
      }
      // Without the Rad control, the base class builds the control and handles _IsInitialized, so
      // this method returns at once.
      if (!UseRadControl)
      {
        base.InitializeComponents();
        return;
      }

      // The bounds lie one inside the Int32 range on each side (-2147483647 against -2147483648,
      // and 2147483646 against 2147483647). DecimalDigits 0 keeps the display whole, and spin
      // buttons, arrow keys and the mouse wheel all step by 1.
      var tb = new RadNumericTextBox
      {
        MinValue = -2147483647,
        MaxValue = 2147483646,
        NumberFormat = { DecimalDigits = 0 },
        ShowSpinButtons = true,
        IncrementSettings = { Step = 1, InterceptArrowKeys = true, InterceptMouseWheel = true },
        Width = controlWidth
      };
      // With HandleChanges set, each edit posts back and raises tx_TextChanged.
      if (HandleChanges)
      {
        if (DataTypeTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine("[V]IntegerDataType InitializeComponents HandleChanges set", DataTypeTraceSwitch.Sw.Info);
        }
        tb.AutoPostBack = true;
        tb.TextChanged += tx_TextChanged;
      }
      if (ReadOnly)
      {
        tb.Enabled = false;
      }
      innerControl = tb;
      _IsInitialized = true;
    }

    public override string Val
    {
      get
      {
        return innerValue;
      }
      set
      {
        try
        {
          // Null or empty becomes "0". Parsing also normalizes the text: " 007" is stored as "7"
          // and "-5" stays "-5". Text that is not a number, or out of range such as "2147483648",
          // throws. The error is traced and rethrown, and innerValue keeps its previous value.
          innerValue = (int.Parse(string.IsNullOrEmpty(value) ? "0" : value)).ToString();
        }
        catch (Exception ex)
        {
          if (GlobalTraceSwitch.Sw.TraceError)
          {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]IntegerDataType Set value: {0}, ex: {1}", value, ex), DataTypeTraceSwitch.Sw.Info);
          }
          throw;
        }
      }
    }

    public override string Description
    {
      get { return "Integer"; }
    }
  }
}
