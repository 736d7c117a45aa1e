using System;

namespace Fensanix.Foundation.Utilities
{
    /// <summary>
    /// A date as ISO 8601 week-numbering year and week.
    /// </summary>
    public struct ISOWeekDate
    {
        public int Year;
        public int WeekNr;
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// ISO 8601: weeks start on Monday and week 1 holds the year's first Thursday, so the
        /// first days of January may belong to the previous year's last week.
        /// </summary>
        public static void GetISOWeekDate(DateTime date, out ISOWeekDate weekDate)
        {
            int dayOfWeek = ((int)date.DayOfWeek + 6) % 7; // Monday = 0
            DateTime thursday = date.Date.AddDays(3 - dayOfWeek);
            weekDate.Year = thursday.Year;
            weekDate.WeekNr = (thursday.DayOfYear - 1) / 7 + 1;
        }
    }
}
