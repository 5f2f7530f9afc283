using System;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.UI.WebControls;

namespace ZenreNo.UI.DataTypes
{
	/// <summary>A yes/no setting edited with a check box; the value is "True" or "False".</summary>
	public class BooleanDataType : BaseDataType
	{
		public BooleanDataType()
		{
			InnerDataType = PropertiesDataType.Boolean;
			innerValue = bool.FalseString;
		}

		public override string Description
		{
			get { return "Boolean"; }
		}

		public override string Val
		{
			get { return innerValue; }
			set
			{
				bool b;
				innerValue = (bool.TryParse(value, out b) && b) ? bool.TrueString : bool.FalseString;
			}
		}

		protected override void InitializeComponents()
		{
			CheckBox cb = new CheckBox();
			if (HandleChanges)
			{
				cb.AutoPostBack = true;
				cb.CheckedChanged += tx_TextChanged;
			}
			cb.Enabled = !ReadOnly;
			innerControl = cb;
			_IsInitialized = true;
		}

		public override Control EditControl
		{
			get { return base.EditControl; }
			set
			{
				if (!(value is CheckBox))
					throw new ArgumentException("[E]BooleanDataType EditControl a CheckBox is required");
				innerControl = value;
				ReadDataFromEditControl();
			}
		}

		public override void DataBind()
		{
			((CheckBox)EditControl).Checked = Val == bool.TrueString;
		}

		public override string ReadDataFromEditControl()
		{
			if (innerControl is CheckBox)
				Val = ((CheckBox)innerControl).Checked.ToString();
			return Val;
		}
	}

	/// <summary>A size ("100px", "50%"); text that does not parse as a Unit is refused.</summary>
	public class UnitDataType : BaseDataType
	{
		public UnitDataType()
		{
			InnerDataType = PropertiesDataType.Unit;
			controlWidth = new Unit("100px");
		}

		public override string Description
		{
			get { return "Unit"; }
		}

		public override string Val
		{
			get { return innerValue; }
			set { innerValue = Unit.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); }
		}
	}

	/// <summary>A choice among the objects of a list, shown by their text field.</summary>
	public class CustomListDataType : ListDataType
	{
		public CustomListDataType(ArrayList list, string dataTextField, string dataValueField)
		{
			InnerDataSource = list;
			DataTextField = dataTextField;
			DataValueField = dataValueField;
		}

		public override object DataSource
		{
			get { return InnerDataSource; }
			set { InnerDataSource = value; }
		}

		/// <summary>A list from a table: its entries bind by "Key" and "Value".</summary>
		public CustomListDataType(Hashtable list, string dataTextField, string dataValueField)
		{
			InnerDataSource = list;
			DataTextField = dataTextField;
			DataValueField = dataValueField;
		}
	}

	/// <summary>Several choices among the items of a list, kept ';'-joined.</summary>
	public class MultiSelectListDataType : SelListBoxDataType
	{
		public MultiSelectListDataType(CultureInfo[] list, string dataTextField, string dataValueField)
			: base(list, dataTextField, dataValueField)
		{
		}
	}

	/// <summary>
	/// The HTML editor chosen by the portal setting SITESETTINGS_DEFAULT_EDITOR ("FCKeditor" or
	/// "FreeTextBox"), sized by SITESETTINGS_EDITOR_WIDTH and SITESETTINGS_EDITOR_HEIGHT.
	/// </summary>
	public class HtmlEditorDataType : ListDataType
	{
		public const string FCKeditor = "FCKeditor";
		public const string FreeTextBox = "FreeTextBox";

		public HtmlEditorDataType() : base(FCKeditor + ";" + FreeTextBox)
		{
			innerValue = FCKeditor;
		}

		public IHtmlEditor GetEditor(PlaceHolder placeHolder, Page page)
		{
			PortalSettings ps = portalSettings;
			string editor = Val;
			SettingsDictionary cs = ps == null ? null : ps.CustomSettings;
			if (cs != null)
				cs.StringValue("SITESETTINGS_DEFAULT_EDITOR", ref editor);
			IHtmlEditor ed;
			if (editor == FreeTextBox)
				ed = new ZenreNo.UI.WebControls.FreeTextBox();
			else
				ed = new FCKTextBoxV2();
			string w = "100%", h = "300px";
			if (cs != null)
			{
				cs.StringValue("SITESETTINGS_EDITOR_WIDTH", ref w);
				cs.StringValue("SITESETTINGS_EDITOR_HEIGHT", ref h);
			}
			ed.Width = Unit.Parse(w, CultureInfo.InvariantCulture);
			ed.Height = Unit.Parse(h, CultureInfo.InvariantCulture);
			placeHolder.Controls.Add((Control)ed);
			return ed;
		}
	}
}
