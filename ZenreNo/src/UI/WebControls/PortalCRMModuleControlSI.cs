using System;
using ZenreNo.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.UI.DataTypes;

namespace ZenreNo.UI.WebControls
{
	/// <summary>
	/// The settings of a CRM module: those of every module, then the CRM entity it shows, the
	/// entity's property it displays, and whether it takes the page's entity instead.
	/// </summary>
	public class PortalCRMModuleControlSI : PortalModuleControlSI
	{
		public PortalCRMModuleControlSI()
		{
		}

		public PortalCRMModuleControlSI(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
		{
			InitSettings(bSettings, pm);
		}

		public override void InitSettings(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
		{
			base.InitSettings(bSettings, pm);
			int order = (int)SettingItemGroup.CRM_SETTINGS;
			AddCrm(bSettings, StStr.ModuleSettingsCRMEntityNameSettings, new StringDataType(), "CRM entity", order + 10);
			AddCrm(bSettings, StStr.ModuleSettingsCRMEntityDisplayProperty, new StringDataType(), "CRM entity property displayed", order + 20);
			AddCrm(bSettings, StStr.ModuleSettingsCRMDefault2PageEntityName, new BooleanDataType(), "Use the page's CRM entity", order + 30);
		}

		private static void AddCrm(ModuleSettingsDictionary bSettings, string key, BaseDataType dt, string name, int order)
		{
			SettingItem si = new SettingItem(key, dt);
			si.Group = SettingItemGroup.CRM_SETTINGS;
			si.Order = order;
			si.EnglishName = name;
			si.Type = SettingsType.Module;
			bSettings.AddSetting(si);
		}
	}
}
