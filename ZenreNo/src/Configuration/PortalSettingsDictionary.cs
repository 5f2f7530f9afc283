/*
 * Holds a portal's settings: items added without a type are tagged as portal settings, and
 * GetPortalCustomSettings overlays per-portal values onto the defaults already held. The values
 * come from the shared cache when it has an entry for the portal, otherwise from a database
 * reader. After a database read, this dictionary is inserted into the cache with dependencies on
 * the file at PortalSettings.webConfigPath and on the cache key from Key.PortalBaseSettings.
 * Either way, values reach the items through SetValueFromDB in the order built by
 * CreateDependencyList. OnPortalSettingsCreated raises a static event, so every subscriber hears
 * about every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Caching;
using System.Data.SqlClient;
using System.Globalization;
using ZenreNo.UI.DataTypes;
using ZenreNo.Diagnostics;
using static ZenreNo.Settings.Cache;
using ZenreNo.Security;

namespace ZenreNo.Configuration
{
	public class PortalSettingsDictionary : SettingsDictionary
	{
		#region Events
		public static event PortalSettingsCreatedEventHandler PortalSettingsCreatedEvent;

		public void OnPortalSettingsCreated(PortalSettingsCreatedEventArgs e)
		{
			if (SettingsTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]PortalSettingsDictionary OnPortalSettingsCreated BEG count: {0}.",
					e.BaseSettings.Count), SettingsTraceSwitch.Sw.Info);
			}

			// With no subscribers nothing is raised; the counts traced before and after show
			// whether handlers changed e.BaseSettings.
			if (PortalSettingsCreatedEvent != null)
			{
				PortalSettingsCreatedEvent(e);
			}
			if (SettingsTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]PortalSettingsDictionary OnPortalSettingsCreated END count: {0}.",
					e.BaseSettings.Count), SettingsTraceSwitch.Sw.Info);
			}
		}
		#endregion
		#region Metodos

		public override void AddUpper(string key, SettingItem value)
		{
			// Only an unset type is replaced, so an item already typed keeps it; the upper-cased
			// key is what the base class's lookup helpers search for.
			if (value.Type == SettingsType.None)
			{
				value.Type = SettingsType.Portal;
			}
			this.Add(key.ToUpper(), value);
		}
		public override void AddSetting( SettingItem value)
		{
			if (value.Type == SettingsType.None)
			{
				value.Type = SettingsType.Portal;
			}
			// The item's own Key is used unchanged, so the upper-casing helpers find it only if
			// that key is already upper case.
			this.Add( value.Key, value);
		}
		public PortalSettingsDictionary GetPortalCustomSettings(int portalID)
		{
			if (SettingsTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]PortalSettingsDictionary GetPortalCustomSettings BEG portalID: {0}.",
					portalID), SettingsTraceSwitch.Sw.Info);
			}
			string key = Key.PortalSettings(portalID);

			List<SettingItem> lstAppl = CreateDependencyList();
			if (ZenreNo.Settings.Cache.CurrentCache.Exists(key))
			{
				if (SettingsTraceSwitch.Sw.TraceVerbose)
				{
					Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]PortalSettingsDictionary GetPortalCustomSettings found in cache portalID: {0}, ApplyLst.Count: {1}.",
						portalID, lstAppl.Count), SettingsTraceSwitch.Sw.Info);
				}
				PortalSettingsDictionary existingSttngs = 
					(PortalSettingsDictionary)ZenreNo.Settings.Cache.CurrentCache.Get(key); 
				// Neither class overrides Equals, so this holds only when the cached object is
				// this very instance.
				if (existingSttngs.Equals(this))
				{
					if (SettingsTraceSwitch.Sw.TraceVerbose)
					{
						Trace.WriteLine(
							String.Format(CultureInfo.InvariantCulture,
							"[V]PortalSettingsDictionary GetPortalCustomSettings END this = value in cache portalID: {0}, ApplyLst.Count: {1}.",
							portalID, lstAppl.Count), SettingsTraceSwitch.Sw.Info);
					}
					return this;
				}

				int i;
				SettingItem si;
				for (i = 0; i < lstAppl.Count; i++)
				{
					si = lstAppl[i];
					
					// Every item is stamped as a portal item owned by portalID, whether or not the
					// cache holds a value for it.
					si.Type = SettingsType.Portal;
					si.ParentDBId = portalID;
					// The cached copy is keyed in upper case, so the item key is upper-cased
					// for the lookup.
					string uKey = si.Key.ToUpper();
					if (existingSttngs.ContainsKey(uKey))
					{
						si.SetValueFromDB(existingSttngs[uKey].Value);
						if (SettingsTraceSwitch.Sw.TraceVerbose)
						{
							Trace.WriteLine(
								String.Format(CultureInfo.InvariantCulture,
								"[V]PortalSettingsDictionary GetPortalCustomSettings key: {0} initialized.",
								si.Key), SettingsTraceSwitch.Sw.Info);
						}
					}

				}

				if (SettingsTraceSwitch.Sw.TraceVerbose)
				{
					Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]PortalSettingsDictionary GetPortalCustomSettings END loaded from cache portalID: {0}.",
						portalID), SettingsTraceSwitch.Sw.Info);
				}
				return this;

			}//if item is in cache.
			///Pick from DB.
			PortalsDB pdb = new PortalsDB();
			Dictionary<string, string> pDict = new Dictionary<string, string>();
			SqlDataReader dr = null;
			string settName;
			object obj;
			string val;
			string sKey;
			try
			{
				dr = pdb.GetPortalCustomSettings(portalID);
				while (dr.Read())//For each custom settings belonging to this portalID.
				{
					settName = (string)dr["SettingName"];
					obj = dr["SettingValue"];
					// Null values are skipped, so the default already held stays in force.
					if (obj != DBNull.Value)
					{
						val = obj.ToString();
						sKey = settName.ToUpper();
						// Names this dictionary does not define, and values equal to the current
						// one, are ignored.
						if (ContainsKey(sKey))
						{
							if (!val.Equals(base[sKey].Value))
							{
								if (SettingsTraceSwitch.Sw.TraceVerbose)
								{
									Trace.WriteLine(
										String.Format(CultureInfo.InvariantCulture,
										"[V]PortalSettingsDictionary GetPortalCustomSettings {0}: replacing '{1}' by '{2}'",
										 sKey, base[sKey].Value,val), SettingsTraceSwitch.Sw.Info);
								}
								// The key is rewritten in upper case so the pDict lookup by si.Key
								// below matches; a repeated name with another differing value
								// makes pDict.Add throw.
								base[sKey].Key = sKey;
								pDict.Add(sKey, val);
								
							}
						}

					}
				}
				if (SettingsTraceSwitch.Sw.TraceVerbose)
				{
					Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[V]PortalSettingsDictionary GetPortalCustomSettings Inserting in cache portalID: {0}",
						portalID), SettingsTraceSwitch.Sw.Info);
				}
				// The cached entry is dropped when that file changes or the base-settings cache
				// entry changes.
				CacheDependency cDep = new CacheDependency(
					new string[]{PortalSettings.webConfigPath}, 
					new string[]{Key.PortalBaseSettings(portalID)});
				using (cDep)
				{
					ZenreNo.Settings.Cache.CurrentCache.InsertLong(
									Key.PortalSettings(portalID),
									this,
									cDep);
				}
				if (pDict.Count > 0)
				{
					// Values go in dependency order, not reader order: if A lists B as a
					// dependent, A gets its value before B.
					for (int i = 0; i < lstAppl.Count; i++)
					{
						SettingItem si = lstAppl[i];
						
						if (pDict.ContainsKey(si.Key))
						{
							si.SetValueFromDB(pDict[si.Key]);
						}
					}
				}
				Status = SettingsStatus.Loaded;
			}
			catch (Exception ex)
			{
				if (SettingsTraceSwitch.Sw.TraceError)
				{
					Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture,
						"[E]PortalSettingsDictionary GetPortalCustomSettings PortalID: {0}, ex: {1}",
						portalID, ex), SettingsTraceSwitch.Sw.Info);
				}
				throw;
			}
			finally
			{
				// dr is still null when the reader call itself threw.
				if (dr != null)
				{
					if (!dr.IsClosed)
					{
						dr.Close();
					}
				}
			}
			if (SettingsTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"[V]PortalSettingsDictionary GetPortalCustomSettings END loaded from DB portalID: {0}." ,portalID), SettingsTraceSwitch.Sw.Info);
			}
			return this;
		}
		#endregion
	}
}
