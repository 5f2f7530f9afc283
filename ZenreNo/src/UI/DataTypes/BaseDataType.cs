using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.Settings;

namespace ZenreNo.UI.DataTypes
{
	/// <summary>Kind of value a setting holds (drives the range validator's type).</summary>
	public enum PropertiesDataType
	{
		String,
		Integer,
		Double,
		Currency,
		Date,
		Boolean,
		List,
		Unit
	}

	public enum DataTypeEventType
	{
		Changed,
		ReBound
	}

	/// <summary>Folder of the portal a file setting points into.</summary>
	public enum UploadFileType
	{
		Image,
		Media,
		Flash,
		SilverLight,
		Document,
		Template
	}

	public delegate void DataTypeEventHandler(object sender, DataTypeEventArgs e);
	public delegate void NeedDataEventHandler(BaseDataType sender, EventArgs e);
	public delegate void NeedDisplayTextEventHandler(object sender, WSListEventArgs e);

	/// <summary>
	/// A setting's value together with the control that edits it. The base edits text: a TextBox,
	/// or a RadTextBox when UseRadControl is set (Config.UseRadControlsForSettings by default).
	/// </summary>
	public partial class BaseDataType
	{
		protected Control innerControl;
		protected string innerValue = string.Empty;
		protected object InnerDataSource;
		protected PropertiesDataType InnerDataType = PropertiesDataType.String;
		protected bool _IsInitialized;
		protected bool _UsesRadControl = Config.UseRadControlsForSettings;
		private Unit _controlWidth = new Unit("100%");

		public bool HandleChanges;
		public bool ReadOnly;
		public bool FullWidth;

		/// <summary>Raised when the edited value changes (with HandleChanges) or the list is rebound.</summary>
		public event DataTypeEventHandler DataTypeEvent;

		public bool UseRadControl
		{
			get { return _UsesRadControl; }
			set { _UsesRadControl = value; }
		}

		public PropertiesDataType Type
		{
			get { return InnerDataType; }
		}

		protected PortalSettings portalSettings
		{
			get { return HttpContext.Current == null ? null : (PortalSettings)HttpContext.Current.Items["PortalSettings"]; }
		}

		protected void OnDataTypeEvent(DataTypeEventArgs e)
		{
			if (DataTypeEvent != null)
				DataTypeEvent(this, e);
		}

		protected void tx_TextChanged(object sender, EventArgs e)
		{
			string oldVal = Val;
			ReadDataFromEditControl();
			OnDataTypeEvent(new DataTypeEventArgs(DataTypeEventType.Changed, sender, e, oldVal, Val));
		}

		public virtual string Val
		{
			get { return innerValue; }
			set { innerValue = value; }
		}

		/// <summary>The value as it is stored.</summary>
		public virtual string Value2Save
		{
			get { return Val; }
		}

		public virtual string Description
		{
			get { return "Text"; }
		}

		public virtual object DataSource
		{
			get { return InnerDataSource; }
			set { InnerDataSource = value; }
		}

		public virtual string DataValueField { get { return string.Empty; } set { } }
		public virtual string DataTextField { get { return string.Empty; } set { } }
		public virtual string baseDirectory { get { return string.Empty; } set { } }
		public virtual string FullPath { get { return Val; } }
		public virtual bool HasCrmEntity { get { return false; } }
		public virtual string CrmEntity { get { return string.Empty; } set { } }
		public virtual bool SelfRangeValidator { get { return false; } }

		public virtual Unit controlWidth
		{
			get { return _controlWidth; }
			set { _controlWidth = value; }
		}

		/// <summary>The edit control, built on first use.</summary>
		public virtual Control EditControl
		{
			get
			{
				if (innerControl == null)
					InitializeComponents();
				return innerControl;
			}
			set
			{
				if (!(value is TextBox) && !(value is Telerik.Web.UI.RadTextBox))
					throw new ArgumentException(string.Format("[E]BaseDataType EditControl a text box is required, a '{0}' is given", value == null ? "null" : value.GetType().Name));
				innerControl = value;
				ReadDataFromEditControl();
			}
		}

		/// <summary>The edit control if it has been built, else null.</summary>
		internal Control InnerControl
		{
			get { return innerControl; }
		}

		/// <summary>Drops the edit control, so that the next page builds its own.</summary>
		internal void ResetControl()
		{
			innerControl = null;
			_IsInitialized = false;
		}

		protected virtual void InitializeComponents()
		{
			if (UseRadControl)
			{
				Telerik.Web.UI.RadTextBox tx = new Telerik.Web.UI.RadTextBox();
				tx.Width = controlWidth;
				if (HandleChanges)
				{
					tx.AutoPostBack = true;
					tx.TextChanged += tx_TextChanged;
				}
				tx.Enabled = !ReadOnly;
				innerControl = tx;
			}
			else
			{
				TextBox tx = new TextBox();
				tx.Width = controlWidth;
				if (HandleChanges)
				{
					tx.AutoPostBack = true;
					tx.TextChanged += tx_TextChanged;
				}
				tx.Enabled = !ReadOnly;
				innerControl = tx;
			}
			_IsInitialized = true;
		}

		/// <summary>Puts the value into the edit control.</summary>
		public virtual void DataBind()
		{
			Control c = EditControl;
			if (c is Telerik.Web.UI.RadTextBox)
				((Telerik.Web.UI.RadTextBox)c).Text = Value2Save;
			else if (c is TextBox)
				((TextBox)c).Text = Value2Save;
		}

		/// <summary>Reads the value back from the edit control.</summary>
		public virtual string ReadDataFromEditControl()
		{
			if (innerControl is Telerik.Web.UI.RadTextBox)
				Val = ((Telerik.Web.UI.RadTextBox)innerControl).Text;
			else if (innerControl is TextBox)
				Val = ((TextBox)innerControl).Text;
			return Val;
		}

		public virtual void ResetDataSource(object newDataSrc, string selVal)
		{
			InnerDataSource = newDataSrc;
			Val = selVal ?? string.Empty;
		}

		public virtual void SetMinValue(double minVal)
		{
		}

		public virtual void SetMaxValue(double maxVal)
		{
		}
	}
}
