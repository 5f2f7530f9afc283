/*
 * Setting item for module-specific settings that can always be overridden and that is grouped
 * under a name of its own. Each constructor passes through to SettingItem and sets _CouldOverride,
 * and the four-argument one also takes the group name. Group accepts only the three
 * MODULE_SPECIAL_SETTINGS values. ExGroupDescription builds its localized caption from the group
 * name, the resource file and the resource item.
 */
using System;
using ZenreNo.UI.DataTypes;
using ZenreNo.Helpers;

namespace ZenreNo.Configuration
{
	public class SettingItemSpecial : SettingItem
	{
		private string _ExtendedGroupName = "MODULE_SPECIAL_SETTINGS";
		/// <summary>
		/// Null or empty values are ignored, so the name can never be blanked out.
		/// </summary>
		public string ExtendedGroupName { get { return _ExtendedGroupName; } set { if (!String.IsNullOrEmpty(value)) { _ExtendedGroupName = value; } } }

		public override SettingItemGroup Group
		{
			get { return m_Group; }
			set
			{
				// Any other group is silently ignored, and the previous value stays.
				switch (value)
				{
					case SettingItemGroup.MODULE_SPECIAL_SETTINGS:
					case SettingItemGroup.MODULE_SPECIAL_SETTINGS1:
					case SettingItemGroup.MODULE_SPECIAL_SETTINGS2:
						m_Group = value;
						break;
				}
			}
		}

        public override string GroupName
        {
            get { return _ExtendedGroupName; }
        }

		/// <summary>
		/// default override value for specials
		/// </summary>
		/// <param name="key"></param>
		/// <param name="dt"></param>
		/// <param name="val"></param>
		public SettingItemSpecial(string key, BaseDataType dt, string val)
			: base(key, dt, val)
		{
			_CouldOverride = true;
		}

		/// <param name="key"></param>
		/// <param name="dt"></param>
		/// <param name="rdOnly"></param>
		public SettingItemSpecial(string key, BaseDataType dt, bool rdOnly)
			: base(key, dt, rdOnly)
		{
			_CouldOverride = true;
		}

		public SettingItemSpecial(string key, BaseDataType dt)
			: base(key, dt)
		{
			_CouldOverride = true;
		}

		/// <summary>
		/// Can specify extended group name for save time
		/// </summary>
		/// <param name="extGrp"></param>
		/// <param name="key"></param>
		/// <param name="dt"></param>
		public SettingItemSpecial(string extGrp, string key, BaseDataType dt)
			: base(key, dt)
		{
			ExtendedGroupName = extGrp;
			_CouldOverride = true;
		}

		public override string ExGroupDescription
		{
			get
			{
				// Only a non-empty description is cached, so an empty lookup result is retried on
				// every read.
				if (_localizedGroupDescription != String.Empty)
				{
					return _localizedGroupDescription;
				}
				else
				{
					// With the default name, the tag is
					// "MODULE_SPECIAL_SETTINGS_MODULE_SPECIAL_SETTINGS".
					string tag = "MODULE_SPECIAL_SETTINGS_" + ExtendedGroupName;

					if (String.IsNullOrEmpty(ResourceFile))
					{
						_localizedGroupDescription = LocalizeHelper.Localize(tag);
					}
					else
					{
						if (String.IsNullOrEmpty(this.ResourceItem))
						{
							_localizedGroupDescription = LocalizeHelper.Localize(ResourceFile, tag, String.Empty);
						}
						else
						{
							_localizedGroupDescription = LocalizeHelper.Localize(ResourceFile, ResourceItem, tag, String.Empty);
						}

						// A miss in the given resource file falls back to the lookup by tag alone.
						if (_localizedGroupDescription == String.Empty)
						{
							_localizedGroupDescription = LocalizeHelper.Localize(tag);
						}
					}

					// If no lookup matched, the base class description is used.
					if (_localizedGroupDescription == String.Empty)
					{
						return base.ExGroupDescription;
					}
					else
					{
						return _localizedGroupDescription;
					}
				}
			}
		}
	}
}
