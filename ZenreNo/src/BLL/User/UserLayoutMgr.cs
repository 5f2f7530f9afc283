/*
 * Keeps one user's module settings in a hashtable keyed by integer module ID, and lets the whole
 * set travel through .NET serialization. On save, each entry is written under its key's decimal
 * text. On load, those names are parsed back to ints, so lookups by int module ID still match. Add
 * replaces any existing entry for the same module ID. Lookups cast the stored value and give null
 * for an ID that is not present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Web.Caching;

using ZenreNo.BLL.UserConfig;
using ZenreNo.Settings;
using static ZenreNo.Settings.Cache;

namespace ZenreNo.BLL.User
{
	/// <summary>
	/// Класс описывает пользовательский интерфейс.
	///  - хранит в себе пользовательские настройки модулей
	/// </summary>
	[Serializable]
	public class UserLayoutMgr : ISerializable
	{

		private Hashtable modules_ = null;

		#region constructors
		/// <summary>
		/// default constructor
		/// </summary>
		public UserLayoutMgr()
		{
			modules_ = new Hashtable();
		}

		/// <summary>
		/// serialization constructor
		/// </summary>
		public UserLayoutMgr(SerializationInfo info, StreamingContext context)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			modules_ = new Hashtable();
			while (enumerator.MoveNext())
			{
				// int.Parse throws FormatException if any stored name is not a whole number, and
				// the constructor then fails.
				modules_.Add(int.Parse(enumerator.Name), enumerator.Value);
			}
		}
		#endregion

		#region ISerializable Members

		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (modules_ != null)
			{
				foreach (Int32 key in modules_.Keys)
				{
					try
					{
						// A failure while writing one entry is swallowed, so that module is left
						// out of the stream and is missing after reload.
						info.AddValue(key.ToString(), modules_[key]);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns the live table, not a copy, so changes made through it change this manager
		/// directly.
		/// </summary>
		public Hashtable Modules
		{
			get { return modules_; }
		}

		/// <param name="moduleID"></param>
		/// <returns></returns>
		public UserModuleSettings UserLayout(int moduleID)
		{
			return (UserModuleSettings)modules_[moduleID];
		}

		/// <param name="moduleID"></param>
		/// <returns></returns>
		public UserModuleSettings this[int moduleID]
		{
			get
			{
				return (UserModuleSettings)modules_[moduleID];
			}
		}

		/// <param name="moduleID"></param>
		/// <returns></returns>
		public bool Contains(int moduleID)
		{
			return modules_.Contains(moduleID);
		}

		/// <param name="layout"></param>
		public void Add(UserModuleSettings layout)
		{
			// The Hashtable indexer gives null for a missing key, so a null here means the module
			// ID is not yet stored.
			if (modules_[layout.ModuleID] != null)
			{
				modules_[layout.ModuleID] = layout;
			}
			else
			{
				modules_.Add(layout.ModuleID, layout);
			}
		}

		/// <param name="moduleID"></param>
		public void Remove(int moduleID)
		{
			modules_.Remove(moduleID);
		}
	}
}
