using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ZenreNo.Country
{
	public enum CountryTypes
	{
		AllCountries,
		InhabitedCountries
	}

	public enum CountryFields
	{
		None,
		Name,
		DisplayName,
		EnglishName
	}

	/// <summary>
	/// The country store: one CountryInfo per region the framework knows (named by its two-letter
	/// ISO code), and the localized names asked for as "COUNTRY_&lt;Name&gt;" or by ISO code.
	/// </summary>
	public class CountryStoreResources
	{
		public CountryInfo[] GetCountries(CountryTypes types)
		{
			SortedDictionary<string, CountryInfo> countries = new SortedDictionary<string, CountryInfo>(StringComparer.Ordinal);
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				RegionInfo ri;
				try
				{
					ri = new RegionInfo(ci.Name);
				}
				catch (ArgumentException)
				{
					continue;
				}
				// Every region that has a culture is inhabited, so both lists are the same.
				if (ri.TwoLetterISORegionName.Length == 2 && !countries.ContainsKey(ri.TwoLetterISORegionName))
					countries.Add(ri.TwoLetterISORegionName, new CountryInfo(ri.TwoLetterISORegionName, null, ri.EnglishName, true,
						ri.TwoLetterISORegionName, ri.ThreeLetterISORegionName, ri.GeoId));
			}
			CountryInfo[] res = new CountryInfo[countries.Count];
			countries.Values.CopyTo(res, 0);
			return res;
		}

		public string GetValue(string key)
		{
			return GetValue(key, Thread.CurrentThread.CurrentUICulture);
		}

		/// <summary>
		/// The region's name as the framework localizes it, or "" for an unknown key. The framework
		/// gives one display language, so the culture does not change the result.
		/// </summary>
		public string GetValue(string key, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(key))
				return string.Empty;
			if (key.StartsWith("COUNTRY_", StringComparison.Ordinal))
				key = key.Substring(8);
			try
			{
				return new RegionInfo(key).DisplayName;
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}
	}
}
