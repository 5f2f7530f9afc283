/*
 * Holds iCalendar-style FREQ prefixes for recurrence rules as string constants; the class keeps no
 * state and its constructor does nothing.
 */
using System;

namespace ZenreNo.CRMWrapper
{
    public class RecurrencePattern
    {
        public const String dayly = "FREQ=DAILY;";
        public const String hourly = "FREQ=HOURLY;";
        public const String weekly = "FREQ=WEEKLY;";
        public const String monthly = "FREQ=MONTHLY;";
        public const String minutely = "FREQ=MINUTELY";

        public RecurrencePattern()
        {
        }
    }    
}
