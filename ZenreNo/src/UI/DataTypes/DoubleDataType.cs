/*
 * Holds a double value as a string for the numeric editor. The setter only checks that the text
 * parses as an invariant-culture double, traces and rethrows any parse error, and stores the
 * accepted text unchanged instead of reformatting it as the base setter does.
 */
using System;
using System.Web.UI;
using System.Globalization;
using System.Diagnostics;

using ZenreNo.Diagnostics;

namespace ZenreNo.UI.DataTypes
{
    public class DoubleDataType : NumericDataType
    {
        /// <summary>
        /// Defines default column type during creation
        /// </summary>
        public DoubleDataType()
        {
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
                    // The parsed number is discarded, so the call only validates: "abc" or null
                    // throws here, while "1.50" is kept as "1.50", not "1.5".
                    double.Parse(value, CultureInfo.InvariantCulture); // throws convertion exception ...
                }
                catch (Exception ex)
                {
                    if (DataTypeTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                                "DoubleDataType Set Value: {0}, ex: {1}", 
                                value, ex),
                                DataTypeTraceSwitch.Sw.Info);
                    throw;
                }
                // Reached only when parsing succeeded, so a rejected value leaves the previous
                // value in place.
                innerValue = value;
            }
        }

        /// <summary>
        /// Class name
        /// </summary>
        public override string Description
        {
            get
            {
                return @"Double";
            }
        }
    }
}
