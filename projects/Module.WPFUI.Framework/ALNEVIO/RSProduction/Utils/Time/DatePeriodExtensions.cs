// The last date of the week, month and quarter a date lies in, which the production overview
// steps its data intervals by.
using System;

namespace ALNEVIO.RSProduction.Utils.Time
{
    public static class DatePeriodExtensions
    {
        /// <summary>
        /// The last day (at midnight) of the date's week; weeks start on the culture's first day.
        /// </summary>
        public static DateTime getLastDateOfWeek(this DateTime date)
        {
            int first = (int)DateTimeExtensions.Culture.DateTimeFormat.FirstDayOfWeek;
            int offset = ((int)date.DayOfWeek - first + 7) % 7;
            return date.Date.AddDays(6 - offset);
        }

        public static DateTime getLastDateOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        public static DateTime getLastDateOfQuarter(this DateTime date)
        {
            int lastMonth = date.Quarter() * 3;
            return new DateTime(date.Year, lastMonth, DateTime.DaysInMonth(date.Year, lastMonth));
        }
    }
}
