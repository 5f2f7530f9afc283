namespace ZenreNo.Country
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Globalization;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using ZenreNo.Utilities;

    #region TypeConverterNameValue
    /// <summary>
    /// Parses "key=value;key=value" text into a NameValueCollection, for use as a TypeConverter on
    /// settings.
    /// </summary>
    public class TypeConverterNameValue : TypeConverter
    {
        #region CanConvertFrom
        /// <summary>
        /// Determines whether this instance can convert from the specified context, representing a type.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert from the specified context; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            if (sourceType == typeof(NameValueCollection))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }
        #endregion
        /// <summary>
        /// Converts from string to NameValueCollection.
        /// </summary>
        /// <param name="value">A string in format key=value;key=value.</param>
        /// <param name="itemsSeparator">Items separator, ';' character.</param>
        /// <param name="keyValueSeparator">Key value separator, '=' character.</param>
        /// <returns>A NameValueCollection type containing the results.</returns>
        public NameValueCollection ConvertFromString(string value, char[] itemsSeparator, char[] keyValueSeparator)
        {
            if (value == null)
                return null;

            // The Equals test compares array references; the next line catches the common case of
            // two distinct one-character arrays holding the same character.
            if (itemsSeparator.Equals(keyValueSeparator))
                throw new ArgumentException("keyValueSeparator and itemsSeparator cannot have the same value", "keyValueSeparator");
            if (itemsSeparator.Length == 1 && keyValueSeparator.Length == 1 && itemsSeparator[0] == keyValueSeparator[0])
                throw new ArgumentException("keyValueSeparator and itemsSeparator cannot have the same value", "keyValueSeparator");

            // Remove items final char separator that would generate an empty string item.
            value = value.TrimEnd(itemsSeparator);

            // Generate items
            string[] items = value.Split(itemsSeparator);

            // Temp variable for each single item.
            string[] keyValueItems;
            var dicValues = new NameValueCollection();

            // Let's process all items converting them key value pairs.
            foreach (string itemString in items)
            {
                // Empty items, as from ";;", are skipped.
                if (itemString != string.Empty)
                {
                    keyValueItems = itemString.Split(keyValueSeparator);
                    // Items with more than one separator, such as "a=b=c", give three parts and
                    // are dropped silently.
                    if (keyValueItems.Length == 2)
                    {
                        // value = item value
                        dicValues.Add(keyValueItems[0], keyValueItems[1]);
                    }
                    // A key with no "=" is stored with an empty string value, not null, despite
                    // the comment below.
                    if (keyValueItems.Length == 1)
                    {
                        // Only KEY have been passed.
                        // value = null
                        dicValues.Add(keyValueItems[0], string.Empty);
                    }

                }
            }

            return dicValues;
        }
        #region ConvertFromString
        public NameValueCollection ConvertFromString(string value)
        {
            // Using ';' and '=' as separators
            string NameValueitemsSeparator = ";";
            string NameValuekeyValueSeparator = "=";

            char[] itemsSeparator = NameValueitemsSeparator.ToCharArray();
            char[] keyValueSeparator = NameValuekeyValueSeparator.ToCharArray();

            return this.ConvertFromString(value,
                                            itemsSeparator,
                                            keyValueSeparator
                                            );
        }
        #endregion
    }
    #endregion
    #region CountryInfoEnglishNameComparer
    /// <summary>
    /// Compare CountryInfo on the basis of English Name.
    /// </summary>
    class CountryInfoEnglishNameComparer : IComparer
    {
        #region Compare
        /// <summary>
        /// Compare two CountryInfo on the basis of English Name.
        /// </summary>
        /// <param name="obj1">First CountryInfo to compare.</param>
        /// <param name="obj2">Second CountryInfo to compare.</param>
        /// <returns>
        /// Standard IComparer value: -1 if obj1 is "smaller" than obj2, 0 if they are equal, 1 otherwise.
        /// </returns>
        public int Compare(object obj1, object obj2)
        {
            if (obj1 is CountryInfo && obj2 is CountryInfo)
            {
                var c1 = (CountryInfo)obj1;
                var c2 = (CountryInfo)obj2;

                // The comparison uses the current culture's case rules, while
                // CountryInfoNameComparer below fixes the UI culture explicitly.
                CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();
                return comparer.Compare(c1.EnglishName, c2.EnglishName);
            }

            // Mixed or null elements make a sort fail with this exception, not skip the element.
            throw new ArgumentException("[E]CountryInfoEnglishNameComparer Compare object is not a CountryInfo");
        }
        #endregion
    }
    #endregion
    #region CountryInfoNameComparer
    /// <summary>
    /// Compare two countries on the basis of localized name.
    /// </summary>
    class CountryInfoNameComparer : IComparer
    {
        #region Compare
        /// <summary>
        /// Compare two countries.
        /// </summary>
        /// <param name="obj1">The first CountryInfo to compare.</param>
        /// <param name="obj2">The second CountryInfo to compare.</param>
        /// <returns>
        /// Standard IComparer value: -1 if obj1 is "smaller" than obj2, 0 if they are equal, 1 otherwise.
        /// </returns>
        public int Compare(object obj1, object obj2)
        {
            if (obj1 is CountryInfo && obj2 is CountryInfo)
            {
                var c1 = (CountryInfo)obj1;
                var c2 = (CountryInfo)obj2;

                // Uses the UI culture so localized names order the way the user's language
                // expects.
                return new CaseInsensitiveComparer(Thread.CurrentThread.CurrentUICulture).Compare(c1.Name, c2.Name);
            }

            throw new ArgumentException("[E]CountryInfoNameComparer Compare object is not a CountryInfo");
        }
        #endregion
    }
    #endregion
    #region CountryInfoDisplayNameComparer
    /// <summary>
    /// Compare countries in the basis of DisplayName.
    /// </summary>
    class CountryInfoDisplayNameComparer : IComparer
    {
        /// <summary>
        /// Sorts by DisplayName, which may load the localized resource on first access for each
        /// country.
        /// </summary>
        public int Compare(object obj1, object obj2)
        {
            if (obj1 is CountryInfo && obj2 is CountryInfo)
            {
                var c1 = (CountryInfo)obj1;
                var c2 = (CountryInfo)obj2;

                return new CaseInsensitiveComparer().Compare(c1.DisplayName, c2.DisplayName);
            }

            throw new ArgumentException("object is not a CountryInfo");
        }
    }
    #endregion
    [Serializable]
    public class CountryInfo
    {
        #region Data

        private string m_name;
        private CountryInfo m_parent;
        private CountryInfo[] m_childs;
        private string m_displayName;
        private string m_englishName;
        private string m_threeLetterISOCountryName;
        private string m_twoLetterISOCountryName;
        private int m_countryCode;
        private bool m_inhabited;

        #endregion

        #region Constructors

        /// <summary>
        /// The default instance is the root "World" node, with code 0 and empty ISO names.
        /// </summary>
        public CountryInfo()
        {
            this.m_countryCode = 0;
            this.m_name = string.Empty;
            this.m_displayName = string.Empty;
            this.m_twoLetterISOCountryName = string.Empty;
            this.m_threeLetterISOCountryName = string.Empty;
            this.m_englishName = "World";
            this.m_parent = null;
            this.m_childs = null;
            this.m_inhabited = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the Country.</param>
        public CountryInfo(string name)
        {
            // An empty name is reported as ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name", "Country cannot be null");
            // Copies the fields from the table entry, so changes to this instance do not affect
            // the table entry; Childs is the same array reference, though, and is shared.
            CountryInfo ci = CountryTable.GetCountryInfoFromName(name);
            if (ci == null) throw new ArgumentOutOfRangeException("name", name, "Invalid country");

            this.m_countryCode = ci.CountryCode;
            this.m_name = ci.Name;
            this.m_twoLetterISOCountryName = ci.TwoLetterISOCountryName;
            this.m_threeLetterISOCountryName = ci.ThreeLetterISOCountryName;
            this.m_englishName = ci.EnglishName;
            this.m_parent = ci.GetParentCountryInfo();
            this.m_childs = ci.Childs;
            this.m_inhabited = ci.Inhabited;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the Country.</param>
        /// <param name="parent">The name of the parent country if this country is a sub-country</param>
        /// <param name="englishName">The name of the country set my Microsoft.</param>
        /// <param name="inhabited">The country isinhabited.</param>
        /// <param name="twoLetterISOCountryName">Two letters ISO Name</param>
        /// <param name="threeLetterISOCountryName">Three letters ISO Name.</param>
        /// <param name="countryCode">The GEO-ID of the country.</param>
        internal CountryInfo(string name, CountryInfo parent, string englishName, bool inhabited,
                            string twoLetterISOCountryName, string threeLetterISOCountryName, int countryCode)
        {
            this.m_name = name;
            this.m_parent = parent;
            this.m_englishName = englishName;
            this.m_inhabited = inhabited;
            this.m_twoLetterISOCountryName = twoLetterISOCountryName;
            this.m_threeLetterISOCountryName = threeLetterISOCountryName;
            this.m_countryCode = countryCode;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the childs.
        /// </summary>
        /// <value>The childs.</value>
        public CountryInfo[] Childs
        {
            get { return this.m_childs; }
            set { this.m_childs = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the parent country info.
        /// </summary>
        /// <param name="parent">The parent.</param>
        internal void SetParentCountryInfo(CountryInfo parent)
        {
            this.m_parent = parent;
        }

        /// <summary>
        /// Gets the parent country info.
        /// </summary>
        /// <returns></returns>
        public CountryInfo GetParentCountryInfo()
        {
            return this.m_parent;
        }

        /// <summary>
        /// Gets the child country info.
        /// </summary>
        /// <param name="childName">Name of the child.</param>
        /// <returns></returns>
        public CountryInfo GetChildCountryInfo(string childName)
        {
            // Searches only this node's subtree; returns whatever the table search gives when
            // Childs is null or no name matches.
            return CountryTable.RecurseGetCountryInfoFromName(childName, this.Childs);
        }


        /// <summary>
        /// Gets the countries.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <returns></returns>
        public static CountryInfo[] GetCountries(CountryTypes types)
        {
            // Defaults to sorting by localized DisplayName; the filtered overloads below default
            // to no sorting.
            return CountryTable.GetCountries(types, CountryFields.DisplayName);
        }

        /// <summary>
        /// Gets the countries CountryInfos.
        /// </summary>
        /// <param name="types">The CountryInfo types.</param>
        /// <param name="sortBY">CountryInfo fields to sort by.</param>
        /// <returns></returns>
        public static CountryInfo[] GetCountries(CountryTypes types, CountryFields sortBY)
        {
            return CountryTable.GetCountries(types, sortBY);
        }

        /// <summary>
        /// Gets the countries.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static CountryInfo[] GetCountries(string filter)
        {
            return CountryTable.GetCountriesFiltered(filter, CountryFields.None);
        }

        /// <summary>
        /// Gets the countries.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="sortBY">The sortBY.</param>
        /// <returns></returns>
        public static CountryInfo[] GetCountries(string filter, CountryFields sortBY)
        {
            return CountryTable.GetCountriesFiltered(filter, sortBY);
        }


        /// <summary>
        /// Gets the countries as dictionary.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="sortBY">The sortBY.</param>
        /// <returns></returns>
        public static SortedList<string, CountryInfo> GetDicCountries(string filter, CountryFields sortBY)
        {
            return CountryTable.GetDicCountriesFiltered(filter, sortBY);
        }

        #endregion

        #region PublicProperties

        public string EnglishName
        {
            get { return this.m_englishName; }
            set { this.m_englishName = value; }
        }

        public string ThreeLetterISOCountryName
        {
            get { return this.m_threeLetterISOCountryName; }
            set { this.m_threeLetterISOCountryName = value; }
        }

        public string TwoLetterISOCountryName
        {
            get { return this.m_twoLetterISOCountryName; }
            set { this.m_twoLetterISOCountryName = value; }
        }

        public int CountryCode
        {
            get { return this.m_countryCode; }
            set { this.m_countryCode = value; }
        }

        public bool Inhabited
        {
            get { return this.m_inhabited; }
            set { this.m_inhabited = value; }
        }
        /// <summary>
        /// Gets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName
        {
            get
            {
                // return disambiguazion language string for thread language    
                if (string.IsNullOrEmpty(this.m_displayName))
                {
                    // The localized name is cached in the instance the first time it is read, so a
                    // later change of UI culture still returns the first language read.
                    this.m_displayName = new CountryStoreResources().GetValue("COUNTRY_" + this.Name);

                    if (string.IsNullOrEmpty(this.m_displayName))
                    {
                        // Falls back to the English name when no resource is found for this
                        // country.
                        this.m_displayName = this.m_englishName;
                    }
                }
                return this.m_displayName;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }
        #endregion

        #region GetDisplayName
        /// <summary>
        /// Gets the name of the display.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns></returns>
        public string GetDisplayName(CultureInfo c)
        {
            // Unlike DisplayName, this looks up the resource by two-letter ISO code for an
            // explicit culture and does not cache or fall back.
            return (new CountryStoreResources()).GetValue(this.m_twoLetterISOCountryName, c);
        }
        #endregion

        public override string ToString()
        {
            return (this.m_name);
        }

        public static CountryInfo CurrentCountry
        {
            get
            {
                try
                {
                    RegionInfo ri = new RegionInfo(Thread.CurrentThread.CurrentCulture.LCID);
                    // The constructor never returns null, so this fallback is never taken; a
                    // neutral culture throws instead and is handled below.
                    if (ri == null)
                    {
                        ri = RegionInfo.CurrentRegion;
                    }
                    // Looks the country up by its three-letter ISO region name, so Name values
                    // must match those codes for this to succeed.
                    return new CountryInfo(ri.ThreeLetterISORegionName);
                }

                catch (ArgumentException)
                {
                    // CurrentCulture is a neutral culture hich doesn't have a RegionInfo.
                    return null;
                }
            }
        }
    }
}
