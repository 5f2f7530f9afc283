/*
 * A string-keyed set of SettingItem objects with a load status and a UTC creation time fixed at
 * construction. The lookup helpers upper-case the key they are given, so they find only entries
 * stored under upper-case keys, as AddUpper stores them. The typed readers return false and leave
 * the caller's value untouched when a key is missing or its value is empty or zero.
 */
using System;
using System.Collections.Generic;

namespace ZenreNo.Configuration
{
	public class SettingsDictionary : Dictionary<string, SettingItem>
	{
		#region Properties

		public SettingsStatus Status;

		/// <summary>
		/// Set once per instance, in UTC, and exposed read-only.
		/// </summary>
		private DateTime _ADNCreationDate = DateTime.UtcNow;

		public DateTime ADNCreationDate 
		{
			get 
			{
				return _ADNCreationDate;
			}
		}

		#endregion
		#region Constructors
		public SettingsDictionary()
		{

		}
		#endregion
		#region Metodos

		/// <summary>
		/// Each item with dependents is inserted before the earliest of its dependents already
		/// placed, or appended if none is placed yet; when inserted, the items it depends on that
		/// lie after it are moved before it. Items without dependents go last, in enumeration order.
		/// </summary>
		public List<SettingItem> CreateDependencyList()
		{
			List<SettingItem> lst = new List<SettingItem>();
			int maxDependency,minIndex;
			SettingItem item;
			foreach (KeyValuePair<string, SettingItem> kp in this)
			{
				item = kp.Value;
				
				if (item.DependentItems.Count > 0)
				{
					// Lowest index of an already placed dependent; Int32.MaxValue means none is
					// placed.
					maxDependency=Int32.MaxValue;
					foreach (SettingItem depItem in item.DependentItems)
					{
						minIndex = Int32.MaxValue;
						if (lst.Contains(depItem))
						{
							minIndex = lst.IndexOf(depItem);
						}

						if (minIndex < maxDependency)
						{
							maxDependency = minIndex;
						}
					}
					if (maxDependency < Int32.MaxValue)
					{
						// E.g. with B listing C and A listing B, enumerating B then A gives [B],
						// then [A,B] with A at B's index 0, and C is appended last: [A,B,C].
						lst.Insert(maxDependency, item);
						MovePrerequisitesBefore(lst, item, new List<SettingItem>());
					}
					else
					{
						lst.Add(item);
					}

				}

			}
			foreach (KeyValuePair<string, SettingItem> kp in this)
			{
				item = kp.Value;
				if (!lst.Contains(item))
				{
					lst.Add(item);
				}
			}
			return lst;
		}
		/// <summary>
		/// Path holds the items whose prerequisites are still being moved higher up the recursion;
		/// a candidate already on it stays put, which stops recursion on cyclic dependencies.
		/// </summary>
		private static void MovePrerequisitesBefore(List<SettingItem> lst, SettingItem item, List<SettingItem> path)
		{
			for (int i = lst.Count - 1; i > lst.IndexOf(item); i--)
			{
				SettingItem pre = lst[i];
				bool isPrerequisite = false;
				foreach (SettingItem depItem in pre.DependentItems)
				{
					if (item.Equals(depItem)) isPrerequisite = true;
				}
				if (isPrerequisite && !path.Contains(pre))
				{
					lst.RemoveAt(i);
					lst.Insert(lst.IndexOf(item), pre);
					path.Add(item);
					MovePrerequisitesBefore(lst, pre, path);
					path.Remove(item);
					// The list changed, so the scan restarts from its end.
					i = lst.Count;
				}
			}
		}
		public virtual void AddUpper(string key, SettingItem value)
		{
			this.Add(key.ToUpper(), value);
		}
		public virtual void AddSetting( SettingItem value)
		{
			this.Add(value.Key, value);
		}
		public bool ContainsUpperKey(string key)
		{
			string k = key.ToUpper();
			return base.ContainsKey(k);
		}
		public bool ContainsKeyNotEmpty(string key)
		{
			string k = key.ToUpper();
			return (base.ContainsKey(k) && !String.IsNullOrEmpty(this[k].Value));
		}
		public bool IsOkKey(string key)
		{
			string k = key.ToUpper();
			if (base.ContainsKey(k))
			{
				string val = this[k].Value;
				if (!String.IsNullOrEmpty(val))
				{
					// bool.Parse accepts only true or false, in any letter case; other text such
					// as yes throws FormatException.
					if (bool.Parse(val)) return true;
				}
			}
			return false;
		}
		public bool StringValue(string key, ref string val)
		{
			string k = key.ToUpper();
			
			if (base.ContainsKey(k))
			{
				string v = this[k].Value.Trim();
				if (!String.IsNullOrEmpty(v))
				{
					val = v;
					return true;
				}
			}
			return false;
		}
		public bool IntValue(string key, ref int val)
		{
			string k = key.ToUpper();
			if (base.ContainsKey(k))
			{
				int v = this[k].ToInt();
				// A stored 0 counts as unset.
				if (v !=0)
				{
					val = v;
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
