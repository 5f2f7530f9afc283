/*
 * Carries one setting-item event: its kind, a payload, and the data-type event arguments and
 * sender it came from, stored by the constructor in public fields without any check.
 */
using System;
using System.Web.Caching;
using System.Data.SqlClient;
using ZenreNo.UI.DataTypes;
using ZenreNo.Diagnostics;
using static ZenreNo.Settings.Cache;
using ZenreNo.Security;

namespace ZenreNo.Configuration
{
	public class SettingItemsEventArgs : EventArgs
	{
		public SettingItemsEventType EventType;
		public object Data;
		public object OrgDataTypeSender;
		public DataTypeEventArgs dataTypeEventArg;
		public SettingItemsEventArgs(SettingItemsEventType tp, object data, DataTypeEventArgs dTEventArg, object OrgDTSender)
		{
			this.EventType = tp;
			this.Data = data;
			this.dataTypeEventArg = dTEventArg;
			this.OrgDataTypeSender = OrgDTSender;

		}
	}
}
