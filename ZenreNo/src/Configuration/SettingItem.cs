using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using ZenreNo.Helpers;
using ZenreNo.UI.DataTypes;

namespace ZenreNo.Configuration
{
	/// <summary>Setting groups; the value is the group's order base and what is stored as SettingGroup.</summary>
	public enum SettingItemGroup
	{
		NONE = 0,
		MODULE_SPECIAL_SETTINGS = 1,
		MODULE_SPECIAL_SETTINGS1 = 2,
		MODULE_SPECIAL_SETTINGS2 = 3,
		THEME_SETTINGS = 100000,
		LAYOUT_SETTINGS = 110000,
		ADVANCED_LAYOUT_SETTINGS = 115000,
		SECURITY_USER_SETTINGS = 120000,
		CULTURE_SETTINGS = 130000,
		BUTTON_DISPLAY_SETTINGS = 140000,
		SETTING_MANAGT_SETTINGS = 150000,
		META_SETTINGS = 160000,
		MISC_SETTINGS = 170000,
		NAVIGATION_SETTINGS = 180000,
		CRM_SETTINGS = 200000,
		CRM_ECOMMERCE_SETTINGS = 300000,
		CRM_IMAGE_SETTINGS = 400000,
		CRM_ADDRESS_SETTINGS = 410000,
		CUSTOM_USER_SETTINGS = 1000000
	}

	/// <summary>Owner kind of a setting (module, page or portal); None until a dictionary claims it.</summary>
	public enum SettingsType
	{
		None,
		Module,
		Page,
		Portal
	}

	public enum SettingsStatus
	{
		NotLoaded,
		Loading,
		Loaded
	}

	/// <summary>Which settings a SettingsTable edits by default.</summary>
	public enum SettingsTableType
	{
		Module,
		Page,
		Site,
		Portal,
		NewPage,
		Custom
	}

	public enum SettingItemsEventType
	{
		Changed,
		ReBound
	}

	/// <summary>Which pages a navigation control or site map lists.</summary>
	public enum BindOption
	{
		BindOptionTop,
		BindOptionCurrentChilds,
		BindOptionSubtabSibling,
		BindOptionChildren,
		BindOptionSiblings,
		BindOptionDefinedParent,
		BindOptionTabSibling,
		BindOptionMenus,
		Definition
	}

	/// <summary>What owns a module's settings (the module control).</summary>
	public interface ISettingsOwner
	{
		/// <summary>The resource group of the owner's own settings (their ExtendedGroupName).</summary>
		string ExtendedResourcesGroup { get; }
	}

	/// <summary>Adds the default settings of a kind of module to its dictionary.</summary>
	public interface ISettingsInitializer
	{
		void InitSettings(ModuleSettingsDictionary bSettings);
		void InitSettings(ModuleSettingsDictionary bSettings, ISettingsOwner pm);
	}

	public class ModuleSettingsCreatedEventArgs : EventArgs
	{
		public ModuleSettingsDictionary BaseSettings;
		public ISettingsOwner Owner;

		public ModuleSettingsCreatedEventArgs(ModuleSettingsDictionary baseSettings, ISettingsOwner owner)
		{
			BaseSettings = baseSettings;
			Owner = owner;
		}
	}

	public class PageSettingsCreatedEventArgs : EventArgs
	{
		public PageSettingsDictionary BaseSettings;

		public PageSettingsCreatedEventArgs(PageSettingsDictionary baseSettings)
		{
			BaseSettings = baseSettings;
		}
	}

	public class PortalSettingsCreatedEventArgs : EventArgs
	{
		public PortalSettingsDictionary BaseSettings;

		public PortalSettingsCreatedEventArgs(PortalSettingsDictionary baseSettings)
		{
			BaseSettings = baseSettings;
		}
	}

	public delegate void ModuleSettingsCreatedEventHandler(ModuleSettingsCreatedEventArgs e);
	public delegate void PageSettingsCreatedEventHandler(PageSettingsCreatedEventArgs e);
	public delegate void PortalSettingsCreatedEventHandler(PortalSettingsCreatedEventArgs e);
	public delegate void SettingsTableEventHandler(object sender, SettingsTableEventArgs e);
	public delegate void UpdateControlEventHandler(object sender, SettingsTableItemEventArgs e);
	public delegate void SettingsTableItemEventHandler(object sender, SettingsTableItemEventArgs e);
	public delegate void SettingsTableItemCommandEventHandler(object sender, SettingsTableItemCommandEventArgs e);

	/// <summary>An entry of a list setting: the stored value and the text shown.</summary>
	public class SettingOption
	{
		private readonly int _val;
		private readonly string _name;

		public SettingOption(int val, string name)
		{
			_val = val;
			_name = name;
		}

		public int Val { get { return _val; } }
		public string Name { get { return _name; } }
	}

	/// <summary>A module of the portal as listed for choice (title and id).</summary>
	public class ModuleItem
	{
		public int ID { get; set; }
		public string Title { get; set; } = string.Empty;
	}

	/// <summary>
	/// One setting: its key, its value (kept by its data type, which also edits it), how it is
	/// shown (names, group, order) and how it is checked (required, range).
	/// </summary>
	public class SettingItem
	{
		protected SettingItemGroup m_Group = SettingItemGroup.NONE;
		protected bool _CouldOverride;
		protected string _localizedGroupDescription = string.Empty;
		private readonly BaseDataType _dataType;
		private readonly List<SettingItem> _dependentItems = new List<SettingItem>();

		public string Key;
		public string EnglishName = string.Empty;
		public string Description = string.Empty;
		public string ResourceFile = string.Empty;
		public string ResourceItem = string.Empty;
		public int Order;
		/// <summary>Id of the module, page or portal the value was read for.</summary>
		public int ParentDBId;
		public int MinValue;
		public int MaxValue;
		public SettingsType Type = SettingsType.None;
		public bool Required;
		public bool StatusOk = true;
		/// <summary>Set on an item whose value another item drives; the table does not read it back.</summary>
		public bool isDependant;
		public bool SelfRequiredValidator;

		public SettingItem(string key, BaseDataType dt)
		{
			Key = key;
			_dataType = dt;
			_dataType.DataTypeEvent += DataType_DataTypeEvent;
		}

		public SettingItem(string key, BaseDataType dt, string value) : this(key, dt)
		{
			Value = value;
		}

		public SettingItem(string key, BaseDataType dt, bool readOnly) : this(key, dt)
		{
			dt.ReadOnly = readOnly;
		}

		public BaseDataType DataType { get { return _dataType; } }
		public PropertiesDataType DataTypeType { get { return _dataType.Type; } }

		public string Value
		{
			get { return _dataType.Val; }
			set { _dataType.Val = value; }
		}

		public virtual SettingItemGroup Group
		{
			get { return m_Group; }
			set { m_Group = value; }
		}

		public virtual string GroupName
		{
			get { return m_Group.ToString(); }
		}

		public virtual string ExGroupDescription
		{
			get
			{
				if (_localizedGroupDescription == string.Empty)
					_localizedGroupDescription = LocalizeHelper.Localize(GroupName, GroupName);
				return _localizedGroupDescription;
			}
		}

		/// <summary>The name shown, localized under the key.</summary>
		public string ExName
		{
			get { return Localized(Key, EnglishName); }
		}

		/// <summary>The help text shown, localized under key + "_DESCRIPTION".</summary>
		public string ExDescription
		{
			get { return Localized(Key + "_DESCRIPTION", Description); }
		}

		private string Localized(string key, string def)
		{
			if (string.IsNullOrEmpty(ResourceFile))
				return LocalizeHelper.Localize(key, def);
			if (string.IsNullOrEmpty(ResourceItem))
				return LocalizeHelper.Localize(ResourceFile, key, def);
			return LocalizeHelper.Localize(ResourceFile, ResourceItem, key, def);
		}

		/// <summary>Whether a linked module's value may replace this one.</summary>
		public bool CouldOverride
		{
			get { return _CouldOverride; }
			set { _CouldOverride = value; }
		}

		/// <summary>Items rebound when this one changes.</summary>
		public ICollection<SettingItem> DependentItems { get { return _dependentItems; } }

		/// <summary>Whether a change of the edited value posts back (and rebinds the dependent items).</summary>
		public bool HandleChanges
		{
			get { return _dataType.HandleChanges; }
			set { _dataType.HandleChanges = value; }
		}

		/// <summary>A check box cannot be left empty, so a required validator makes no sense on it.</summary>
		public bool Ok4Validators { get { return !(_dataType is BooleanDataType); } }
		public bool SelfRangeValidator { get { return _dataType.SelfRangeValidator; } }
		public bool FullWidth { get { return _dataType.FullWidth; } }
		public Control EditControl { get { return _dataType.EditControl; } }
		public Control InnerControl { get { return _dataType.InnerControl; } }

		public void SetValueFromDB(string value)
		{
			Value = value;
		}

		public void DataBind()
		{
			_dataType.DataBind();
		}

		/// <summary>Reads the value back from the given edit control.</summary>
		public void ReadData(Control editControl)
		{
			if (editControl != _dataType.InnerControl)
				_dataType.EditControl = editControl;
			_dataType.ReadDataFromEditControl();
		}

		public void ResetControl()
		{
			_dataType.ResetControl();
		}

		public int ToInt()
		{
			int i;
			return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
		}

		public bool ToBool()
		{
			bool b;
			return bool.TryParse(Value, out b) && b;
		}

		public override string ToString()
		{
			return Value;
		}

		/// <summary>The value as a full path, as its data type builds it (a folder under the portal, ...).</summary>
		public string FullPath { get { return _dataType.FullPath; } }

		/// <summary>The value as a size ("200", "200px", "50%").</summary>
		public System.Web.UI.WebControls.Unit ToUnit()
		{
			return System.Web.UI.WebControls.Unit.Parse(Value, CultureInfo.InvariantCulture);
		}

		private void DataType_DataTypeEvent(object sender, DataTypeEventArgs e)
		{
			foreach (SettingItem dep in _dependentItems)
				dep.DataBind();
		}
	}
}
