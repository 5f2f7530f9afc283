using System;
using System.Web.UI;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.Diagnostics;

namespace ZenreNo.UI.DataTypes
{
	public class DecimalDataType : NumericDataType
	{
	    public DecimalDataType()
	    {
	        // Values are decimals, so the column type is Double, as in the base class.
	        InnerDataType = PropertiesDataType.Double;
	    }

        /// <summary>
        /// Sets or gets inner value as is from control
        /// </summary>
        public override string Val
        {
            get
            {
                return innerValue;
            }
            set
            {
                try
                {
                    // Parsed and formatted with the invariant culture. A bad
                    // value is rethrown, as in DoubleDataType, rather than swallowed as in the
                    // base class.
                    innerValue = Decimal.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // The error trace is gated by the global switch while the message goes to the
                    // data type switch category.
                    if (GlobalTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                        "[E]DecimalDataType Set value: {0}, ex: {1}", 
                                        value, ex),
                                        DataTypeTraceSwitch.Sw.Info);
                    throw;
                }

            }
        }

        /// <summary>
		/// Class name
		/// </summary>
		public override string Description
		{
			get
			{
				return @"Decimal";
			}
		}
    }
}
