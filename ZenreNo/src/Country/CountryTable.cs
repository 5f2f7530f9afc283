/*
 * Keeps a lazily built, process-wide cache of country records and answers lookups and listings
 * from it. The first call to any lookup fills the full table from the resource store and then
 * derives a second table that holds only the top-level entries marked as inhabited. Both tables
 * stay in static fields for the life of the process. Name lookups walk the full table and its
 * nested child arrays depth first. The listing methods either copy and sort a cached table or
 * build new records from a semicolon-separated filter, and one helper picks the sort comparer from
 * the requested field.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

using ZenreNo.Diagnostics;


namespace ZenreNo.Country
{
	#region "CountryTable"
	/// <summary>
	/// Internal class to hold all of the country names
	/// </summary>
	internal class CountryTable
	{
		// Memembers 		
		private static CountryStoreResources _CountryStoreResources =  new CountryStoreResources();
		// internal country info CountryTable used by GetCountries
		private static CountryInfo[]	_countryTable;
        /// <summary>
        /// Holds only the top-level entries of the full table whose Inhabited flag is set. Child
        /// entries are not scanned, so an inhabited child of an uninhabited parent is absent here.
        /// It is derived from the full table, so it is filled after that table.
        /// </summary>
        private static CountryInfo[] _inhabitedCountryTable;


        /// <summary>
        /// Fills both static tables with double-checked locking. The outer null test skips the lock
        /// once a table exists, and the repeated test under the lock stops two threads that both
        /// saw null from loading twice. The full table must be set first because the inhabited
        /// table is built from it. Every caller reaches this only while the full table is still
        /// null.
        /// </summary>
        private static void InitializeStore()
        {
            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable InitializeStore _countryTable null:{0}, _inhabitedCountryTable null:{1}", _countryTable == null, _inhabitedCountryTable == null),
                    CountryTraceSwitch.Sw.Info);

            if (_countryTable == null)
            {
                lock (typeof(CountryTable))
                {
                    if (_countryTable == null)
                    {
                        _countryTable = _CountryStoreResources.GetCountries(CountryTypes.AllCountries);
                    }
                }
            }

            if (_inhabitedCountryTable == null)
            {
                lock (typeof(CountryTable))
                {
                    if (_inhabitedCountryTable == null)
                    {
                        _inhabitedCountryTable = getUninhabitedCountries();
                    }
                }
            }

        }

        /// <summary>
        /// Copies the inhabited entries of the full table, in their original order, into a typed
        /// array so the cast on return succeeds. It needs the full table loaded, because the
        /// foreach throws on null. An empty full table yields an empty array.
        /// </summary>
        private static CountryInfo[] getUninhabitedCountries()
        {
            ArrayList up = new ArrayList();
            foreach (CountryInfo ci in _countryTable)
            {
                if (ci.Inhabited)
                    up.Add(ci);
            }
            return (CountryInfo[])up.ToArray(typeof(CountryInfo));
        }

		/// <summary>
		/// Searches the whole table, nested children included, after making sure it is loaded.
		/// Returns null when nothing matches.
		/// </summary>
		internal static CountryInfo GetCountryInfoFromName(string Name)
		{   
			if (_countryTable == null)
                InitializeStore();

			return RecurseGetCountryInfoFromName(Name, _countryTable);
		}

		/// None of herarchical approaches were better than linear because 
		/// there is a mix of root countries and and subcountries mixed
		/// at the same level
        internal static CountryInfo RecurseGetCountryInfoFromName(string Name, CountryInfo[] c)
		{
            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable RecurseGetCountryInfoFromName Name: {0}, CountryInfo[] is null:{1}", Name, c == null),
                    CountryTraceSwitch.Sw.Info);

			// A null array ends this search with null.
			if (c == null) 
				return null;

			// Look through each element
			for (int i = 0; i < c.Length; i++) 
			{
                CountryInfo ci = c[i];
                if (CountryTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[V]CountryTable RecurseGetCountryInfoFromName Name: {0}, c[{1}].Name: {2}", Name, i, ci.Name),
                        CountryTraceSwitch.Sw.Info);

                // Matching is an exact, case-sensitive comparison against the name, the
                // three-letter ISO code and the English name. Name must therefore be non-null
                // whenever the array has entries.
                if (Name.Equals(ci.Name)
                    || Name.Equals(ci.ThreeLetterISOCountryName)
                    || Name.Equals(ci.EnglishName))
                {
                    if (CountryTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(
                            String.Format(CultureInfo.InvariantCulture, "[V]CountryTable RecurseGetCountryInfoFromName found Name: {0}, c[{1}].Name: {2}", Name, i, ci.Name),
                            CountryTraceSwitch.Sw.Info);
                    return ci;
                }

                // Each entry is tested before its children, and a child subtree is searched
                // completely before the next sibling. For [A with children [B], C] the test order
                // is A, B, C, and the first hit wins.
                if (ci.Childs != null)
                {
                    CountryInfo tmp = RecurseGetCountryInfoFromName(Name, ci.Childs);
                    if (tmp != null)
                        return tmp;
                }
				
			}

            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable RecurseGetCountryInfoFromName Name: {0} not found", Name),
                    CountryTraceSwitch.Sw.Info);

			// Return null to indicate not found
			return null;
		}

		/// <summary>
		/// Returns an array of CountryInfo representing the kind
		/// of countries called for by the types parameter
		/// </summary>
		/// <params name="types">What types of countries you want back</params>
		/// <returns>An array of CountryInfo objects listing the countries</returns>
		internal static CountryInfo [] GetCountries(CountryTypes types, CountryFields sortBY)
		{
            if (_countryTable == null)
                InitializeStore();

            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable GetCountries types: {0}, sortBY: {1}", types, sortBY),
                    CountryTraceSwitch.Sw.Info);

            CountryInfo[] result;
			// InhabitedCountries selects the inhabited table, and every other types value,
			// including unlisted ones, falls to the full table. The copy made below is shallow, so
			// the CountryInfo objects are still shared with the cache.
			switch (types) 
			{
				case CountryTypes.InhabitedCountries:
					result = _inhabitedCountryTable;
					break;
				case CountryTypes.AllCountries:
					// Fall thru...
				default:
                    result = _countryTable;
					break;
			}
            // A copy of the cached table is sorted, so each caller of GetCountries gets its own
            // array and the shared table keeps its order.
            result = (CountryInfo[])result.Clone();
            sortCountries(result, sortBY);
            return result;
		}

        /// <summary>
        /// Builds fresh CountryInfo records from the names in the filter rather than reading the
        /// cached tables, then sorts them like GetCountries does.
        /// </summary>
        public static CountryInfo[] GetCountriesFiltered(string filter, CountryFields sortBY)
        {
            if (_countryTable == null)
                InitializeStore();

            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable GetCountriesFiltered filter: {0}, sortBY: {1}", filter, sortBY),
                    CountryTraceSwitch.Sw.Info);

            ArrayList myCountryTable = new ArrayList();

			// Empty pieces are dropped, so "a;;b;" yields the two names a and b. A null filter
			// throws from Split.
			string[] countriesNames = filter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (string countryName in countriesNames)
            {
                // A name whose constructor throws is traced and skipped, so the result can be
                // shorter than the list of names, or empty.
                try
                {
                    CountryInfo ci = new CountryInfo(countryName);
                    myCountryTable.Add(ci);
                }
                catch (Exception ex)
                {
                    if (CountryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "GetCopuntriesFiltered countryName:{0}, ex:{1}", countryName, ex), CountryTraceSwitch.Sw.Info);
                }
            }
            CountryInfo[] result = (CountryInfo[])myCountryTable.ToArray(typeof(CountryInfo));
            sortCountries(result, sortBY);
            return result;
        }



        /// <summary>
        /// Returns the same kind of records keyed by the chosen field instead of as an array. The
        /// SortedList orders them by key with the default string comparer, so sortBY picks the key
        /// rather than driving a separate sort.
        /// </summary>
        public static SortedList<string, CountryInfo> GetDicCountriesFiltered(string filter, CountryFields sortBY)
        {
            if (_countryTable == null)
                InitializeStore();

            if (CountryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture, "[V]CountryTable GetCountriesFiltered filter: {0}, sortBY: {1}", filter, sortBY),
                    CountryTraceSwitch.Sw.Info);

            SortedList<string, CountryInfo> myCountryTable = new SortedList<string, CountryInfo>();

            string[] countriesNames = filter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string countryName in countriesNames)
            {
                try
                {
                    CountryInfo ci = new CountryInfo(countryName);
                    // None is keyed like DisplayName. A sortBY value not listed here adds nothing,
                    // so that record is left out. A key already present makes Add throw
                    // ArgumentException, which the catch below traces, so of two records with the
                    // same key only the first is kept.
                    switch (sortBY)
                    {                        	
                        case CountryFields.Name:
                            myCountryTable.Add(ci.Name, ci);
                            break;
                        case CountryFields.None:
                        case CountryFields.DisplayName:
                            myCountryTable.Add(ci.DisplayName, ci);
                            break;
                        case CountryFields.EnglishName:
                            myCountryTable.Add(ci.EnglishName, ci);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (CountryTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "GetCopuntriesFiltered countryName: {0}, ex: {1}", countryName, ex), CountryTraceSwitch.Sw.Info);
                }
            }
            return myCountryTable;
        }

        /// <summary>
        /// Sorts the array in place with the comparer for the chosen field. None and any unlisted
        /// value leave the current order. Array.Sort is not stable, so records with equal keys may
        /// change their relative order.
        /// </summary>
        private static void sortCountries(CountryInfo[] countryTable, CountryFields sortBY)
        {
            switch (sortBY)
            {
                case CountryFields.Name:
                    Array.Sort(countryTable, new CountryInfoNameComparer());
                    break;
                case CountryFields.DisplayName:
                    Array.Sort(countryTable, new CountryInfoDisplayNameComparer());
                    break;
                case CountryFields.EnglishName:
                    Array.Sort(countryTable, new CountryInfoEnglishNameComparer());
                    break;
                case CountryFields.None:
                    break;
            }

        }

	}

	#endregion

}
