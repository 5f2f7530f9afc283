/*
 * Edits an integer-typed property through a RadTreeComboModules tree combo. Each display option is
 * kept in a field. Once InitializeComponents has built the control, setting an option also pushes
 * it to that control straight away; before that, the constructor of the control copies the fields.
 * EditControl builds the control lazily on first read. DataBind pushes the width and Val into the
 * control and binds it. The Val setter stores the value and, if a control already exists, rebinds
 * at once.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.UI.WebControls;
using Telerik.Web.UI;

namespace ZenreNo.UI.DataTypes
{
  public class ModuleTreeDataType : BaseDataType
  {
    /// <summary>
    /// The combo height defaults to 200px until a caller sets it.
    /// </summary>
    private Unit _ComboHeight = new Unit("200px");
    public Unit ComboHeight
    {
      get { return _ComboHeight; }
      set
      {
        _ComboHeight = value;
        // _IsInitialized is set only by InitializeComponents. Before that, only the field changes,
        // and InitializeComponents later copies it into the new control.
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.Height = value;
        }
      }
    }

    /// <summary>
    /// The combo selects its first item unless this is set to false.
    /// </summary>
    private bool _SelectFirst = true;
    public bool SelectFirst
    {
      get { return _SelectFirst; }
      set
      {
        _SelectFirst = value;
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.SelectFirst = value;
        }
      }
    }

    private bool _IncludeAdmin;
    public bool IncludeAdmin
    {
      get { return _IncludeAdmin; }
      set
      {
        _IncludeAdmin = value;
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.IncludeAdmin = value;
        }
      }
    }

    /// <summary>
    /// SkipList and UnSelectables default to empty and are passed through as-is. Their format is
    /// for RadTreeComboModules to interpret.
    /// </summary>
    private string _SkipList = string.Empty;
    public string SkipList
    {
      get { return _SkipList; }
      set
      {
        _SkipList = value;
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.SkipList = value;
        }
      }
    }

    private string _UnSelectables = string.Empty;
    public string UnSelectables
    {
      get { return _UnSelectables; }
      set
      {
        _UnSelectables = value;
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.UnSelectables = value;
        }
      }
    }

    public override Unit controlWidth
    {
      get
      {
        return base.controlWidth;
      }
      // The base stores the width. The combo gets it now if it is built, and again on every
      // DataBind.
      set
      {
        base.controlWidth = value;
        if (_IsInitialized)
        {
          var rtvm = (RadTreeComboModules)EditControl;
          rtvm.Width = value;
        }
      }
    }

    public ModuleTreeDataType()
    {
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]ModuleTreeDataType Ctor BEG.", DataTypeTraceSwitch.Sw.Info);
      }
      // The stored value is of integer type, though Val keeps it as text.
      InnerDataType = PropertiesDataType.Integer;
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]ModuleTreeDataType Ctor END.", DataTypeTraceSwitch.Sw.Info);
      }
    }

    protected override void InitializeComponents()
    {
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleTreeDataType InitializeComponents BEG UseRadControl: {0}", _UsesRadControl), DataTypeTraceSwitch.Sw.Info);
      }

      // The object initializer copies the current field values, so options set before the control
      // exists take effect here.
      var rtvm = new RadTreeComboModules
                   {
                     Width = controlWidth,
                     Height = ComboHeight,
                     SelectFirst = SelectFirst,
                     IncludeAdmin = IncludeAdmin,
                     SkipList = SkipList,
                     UnSelectables = UnSelectables
                   };

      if (ReadOnly)
      {
        rtvm.Enabled = false;
      }
      // The control is not bound here. Binding happens through DataBind or the Val setter.
      innerControl = rtvm;
      _IsInitialized = true;
    }

    public override void DataBind()
    {
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]ModuleTreeDataType DataBind BEG.", DataTypeTraceSwitch.Sw.Info);
      }
      try
      {
        // Reading EditControl builds the combo if needed, so DataBind works without any earlier
        // initialization. Val is assigned as the selected value before the combo binds, so the
        // selection is applied during binding.
        var rtvm = (RadTreeComboModules) EditControl;
        rtvm.Width = controlWidth;
        rtvm.SelectedTreeViewValue = Val;
        rtvm.DataBind();
      }
      catch (Exception ex)
      {
        if (DataTypeTraceSwitch.Sw.TraceError)
        {
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ModuleTreeDataType DataBind ex: {0}", ex), DataTypeTraceSwitch.Sw.Info);
        }
        throw;
      }
      if (DataTypeTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]ModuleTreeDataType DataBind END.", DataTypeTraceSwitch.Sw.Info);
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
        {
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleTreeDataType Val SET BEG value: [{0}]", value), DataTypeTraceSwitch.Sw.Info);
        }
        innerValue = value;
        if (DataTypeTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleTreeDataType Val SET innerControl is NULL: {0}", innerControl == null), DataTypeTraceSwitch.Sw.Info);
        }
        // With no control yet, only the value is kept. A later DataBind, after EditControl has
        // built the combo, applies it.
        if (innerControl == null)
        {
          return;
        }
        // With a control present, every assignment triggers a full DataBind of the combo.
        DataBind();
        if (DataTypeTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine("[V]ModuleTreeDataType Val SET END.", DataTypeTraceSwitch.Sw.Info);
        }
      }
    }

    public override Control EditControl
    {
      get
      {
        if (innerControl == null)
        {
          InitializeComponents();
        }
        return innerControl;
      }
      set
      {
        if (DataTypeTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine("[V]ModuleTreeDataType EditControl SET BEG.", DataTypeTraceSwitch.Sw.Info);
        }

        // Only a RadTreeComboModules is accepted. Its SelectedValue becomes the stored value
        // without rebinding. _IsInitialized is not touched here, so option setters push to this
        // control only if InitializeComponents had already run.
        if (value is RadTreeComboModules)
        {
          innerControl = value;
          var rtvm = (RadTreeComboModules)innerControl;
          innerValue = rtvm.SelectedValue;
          if (DataTypeTraceSwitch.Sw.TraceVerbose)
          {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ModuleTreeDataType EditControl SET END innerValue: {0}.", innerValue), DataTypeTraceSwitch.Sw.Info);
          }
        }
        else
        {
          // The message embeds the given value's ToString(). A null value shows as an empty name
          // between the quotes.
          string msgErr = string.Format("[E]ModuleTreeDataType EditControl Set: a RadTreeComboModules value is required, a '{0}' is given.", value);
          if (DataTypeTraceSwitch.Sw.TraceError)
          {
            Trace.WriteLine(msgErr, DataTypeTraceSwitch.Sw.Info);
          }
          throw new ArgumentException(msgErr, "EditControl");
        }
      }
    }
  }
}
