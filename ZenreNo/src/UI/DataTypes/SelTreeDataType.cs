/*
 * Adapts a WebControls.SelTree as the edit control of a BaseDataType. It keeps the bound fields,
 * data source, tree name and selected value in this object and copies them onto the tree each time
 * it binds. The tree is built lazily: the EditControl getter calls InitializeComponents on first
 * use, and TreeHeight and controlWidth only reach the tree once _IsInitialized is set. Setting Val
 * while a control exists rebinds the whole tree through DataBind. So ResetDataSource, which
 * assigns Val after storing the new source, rebinds at once when a control already exists; before
 * that, source and value wait for the first DataBind.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.UI;
using ZenreNo.Diagnostics;


namespace ZenreNo.UI.DataTypes
{
    public class SelTreeDataType : BaseDataType
    {
        /// <summary>
        /// The value is stored first and pushed to the tree only after InitializeComponents has
        /// run; a value set earlier is picked up when the tree is created.
        /// </summary>
        public Unit TreeHeight
        {
            get { return _TreeHeight; }
            set
            {
                _TreeHeight = value;
                if (_IsInitialized)
                {
                    WebControls.SelTree Sel = ((WebControls.SelTree)EditControl);
                    Sel.TreeHeight = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as TreeHeight. DataBind also copies controlWidth onto the tree again, so
        /// the width is reapplied on every bind.
        /// </summary>
        public override Unit controlWidth 
        { 
            get 
            { 
                return base.controlWidth;           
            }

            set
            {
                base.controlWidth = value;
                if (_IsInitialized)
                {
                    WebControls.SelTree Sel = ((WebControls.SelTree)EditControl);
                    Sel.Width = value;
                }
            }
        }

        private string _dataValueField = string.Empty;
        private string _dataTextField = string.Empty;

        private string _dataFieldID = string.Empty;
        private string _dataFieldParentID = string.Empty;
        private string _NodeName = string.Empty;

        private int _MaxDataBindDepth = -1;

        /// <summary>
        /// Height given to the tree in InitializeComponents unless TreeHeight is set before the
        /// tree exists.
        /// </summary>
        private Unit _TreeHeight = new Unit("200px");

        /// <summary>
        /// Only the node name, data source and text/value fields come in here. DataFieldID,
        /// DataFieldParentID and MaxDataBindDepth keep their defaults unless set by property before
        /// DataBind copies them to the tree.
        /// </summary>
        public SelTreeDataType(string NodeName, object dataSource, string dataTextField, string dataValueField)
            : base()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine("[V]SelTreeDataType Ctor BEG.", DataTypeTraceSwitch.Sw.Info);
            
            InnerDataType = PropertiesDataType.List;
            
            InnerDataSource = dataSource;
            DataValueField = dataValueField;
            DataTextField = dataTextField;
            _NodeName = NodeName;
            FullWidth = true;
            // Goes through the overriding setter, which forwards to the tree only if it is already
            // initialized.
            controlWidth = new Unit("96%");
            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine("[V]SelTreeDataType Ctor END.", DataTypeTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Called from the EditControl getter when innerControl is null. A read-only data type
        /// yields a disabled tree. Setting _IsInitialized last lets the TreeHeight and controlWidth
        /// setters forward later changes.
        /// </summary>
        protected override void InitializeComponents()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType InitializeComponents BEG UseRadControl: {0}", _UsesRadControl), DataTypeTraceSwitch.Sw.Info);
            
            WebControls.SelTree Sel = new WebControls.SelTree();
            Sel.Width = this.controlWidth;
            Sel.TreeHeight = TreeHeight;
            Sel.Style.Add(HtmlTextWriterStyle.BorderStyle, "inset");
            Sel.Style.Add(HtmlTextWriterStyle.BorderWidth, "1");


            if (ReadOnly)
            {
                Sel.Enabled = false;
            }
            innerControl = Sel;
            _IsInitialized = true;
        }

        public override string DataValueField
        {
            get { return _dataValueField; }
            set { _dataValueField = value; }
        }

        public override string DataTextField
        {
            get { return _dataTextField; }
            set { _dataTextField = value; }
        }

        public string DataFieldID
        {
            get { return _dataFieldID; }
            set { _dataFieldID = value; }
        }

        public string DataFieldParentID
        {
            get { return _dataFieldParentID; }
            set { _dataFieldParentID = value; }
        }

        public int MaxDataBindDepth
        {
            get { return _MaxDataBindDepth; }
            set { _MaxDataBindDepth = value; }
        }

        /// <summary>
        /// DataSource and InnerDataSource are the same store; DataBind hands it to the tree.
        /// </summary>
        public override object DataSource
        {
            get { return InnerDataSource; }
            set { InnerDataSource = value; }
        }



        public override void ResetDataSource(object newDataSrc, string SelVal)
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                "[V]SelTreeDataType ResetDataSource : {0}, SelVal: {1}", newDataSrc, (SelVal == null ? string.Empty : SelVal)),
                DataTypeTraceSwitch.Sw.Info);
 
            InnerDataSource = newDataSrc;
            // Null and empty selections both become string.Empty. Assigning Val calls DataBind
            // when a control exists, so the new source is bound straight away; otherwise both wait
            // for the next DataBind.
            if (!string.IsNullOrEmpty(SelVal))
                Val = SelVal;
            else
                Val = string.Empty;

            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType ResetDataSource innerControl null: {0}", innerControl == null),
                DataTypeTraceSwitch.Sw.Info);
        }

        public override void DataBind()
        {
            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType DataBind BEG."),
              DataTypeTraceSwitch.Sw.Info);
            try
            {
                // Reading EditControl creates the tree if needed, so DataBind works even if the
                // control was never requested before.
                WebControls.SelTree Sel = ((WebControls.SelTree)EditControl);
                Sel.Width = this.controlWidth;
                Sel.DataTextField = DataTextField;
                Sel.DataValueField = DataValueField;

                Sel.DataFieldID = DataFieldID;
                Sel.DataFieldParentID = DataFieldParentID;

                Sel.MaxDataBindDepth = MaxDataBindDepth;

                // The name given to the constructor is passed to the tree as SelectedTreeName on
                // each bind.
                Sel.SelectedTreeName = _NodeName;

                Sel.DataSource = DataSource;
                Sel.DataBind();
                // The selection is restored from Val after binding, once the nodes built from
                // DataSource exist.
                Sel.SelectedValue = Val;
            }
            catch (Exception ex)
            {
                if (DataTypeTraceSwitch.Sw.TraceError == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]SelTreeDataType DataBind ex: {0}", ex), DataTypeTraceSwitch.Sw.Info);
                // Rethrown with a bare throw so the caller sees the original stack trace after the
                // error has been traced.
                throw;
            }

            if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType DataBind END."),
                DataTypeTraceSwitch.Sw.Info);
        }



        public override string Val
        {
            get { return innerValue; }
            set
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType Val SET BEG value: [{0}]", value), DataTypeTraceSwitch.Sw.Info);
                innerValue = value;
                if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType Val SET innerControl is NULL: {0}", innerControl == null), DataTypeTraceSwitch.Sw.Info);
                // Without a control, only innerValue is kept, and DataBind applies it later as
                // SelectedValue. With a control, every assignment rebinds the whole tree, not just
                // the selection.
                if (innerControl == null)
                {
                    return;
                }
                else
                {
                    DataBind();
                    if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine("[V]SelTreeDataType Val SET END.", DataTypeTraceSwitch.Sw.Info);
                }
            }
        }

        public override Control EditControl
        {
            get
            {
                if (innerControl == null)
                    InitializeComponents();
                return innerControl;
            }
            set
            {
                if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine("[V]SelTreeDataType EditControl SET BEG.", DataTypeTraceSwitch.Sw.Info);

                // Adopting an existing tree takes its current selection as the value without
                // rebinding. Any other control type is rejected with an ArgumentException naming
                // EditControl.
                if (value is WebControls.SelTree)
                {
                    innerControl = value;
                    WebControls.SelTree Sel = ((WebControls.SelTree)innerControl);
                    innerValue = Sel.SelectedValue;
                    if (DataTypeTraceSwitch.Sw.TraceVerbose == true) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]SelTreeDataType EditControl SET END innerValue: {0}.", innerValue), DataTypeTraceSwitch.Sw.Info);
                }
                else
                {
                    string exMess = string.Format("[E]SelTreeDataType EditControl Set: a SelTree value is required, a '{0}' is given.",
                       value);
                    if (DataTypeTraceSwitch.Sw.TraceError == true) Trace.WriteLine(exMess, DataTypeTraceSwitch.Sw.Info);
                    throw new ArgumentException(exMess, "EditControl");
                }
            }
        }

    }
}
