using System;
using System.Globalization;

namespace ALNEVIO.RSProduction.Utils.Time
{
    /// <summary>
    /// Calendar groups of a date (its quarter and its ISO-8601 week) and durations as text.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The culture of the user's language (LocalizationService sets it); durations are written in it.
        /// </summary>
        public static CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        /// <summary>
        /// Nanoseconds since 1970-01-01 of a UTC time, as the time series line protocol takes them.
        /// </summary>
        public static string EpochAsString(this DateTime utcTime)
        {
            return ((utcTime.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) * 100).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 1 for January to March, up to 4 for October to December.
        /// </summary>
        public static int Quarter(this DateTime date)
        {
            return (date.Month - 1) / 3 + 1;
        }

        /// <summary>
        /// ISO-8601 week: weeks start on Monday and week 1 holds the year's first Thursday, so the
        /// first days of January can belong to week 52 or 53.
        /// </summary>
        public static int GetIso8601WeekOfYear(this DateTime date)
        {
            // The week's Thursday decides its year; move Monday to Wednesday up to it.
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(date);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                date = date.AddDays(3);
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// A duration in seconds as text: short "h:mm:ss" (hours run past 24), long "1 h 5 min 3 s".
        /// </summary>
        public static string FormatTimeSpan(this double seconds, bool longText = false)
        {
            return TimeSpan.FromSeconds(seconds).FormatTimeSpan(longText);
        }

        /// <summary>
        /// The date in the short date form of the user's culture.
        /// </summary>
        public static string GetShortDateString(this DateTime date)
        {
            return date.ToString("d", Culture);
        }

        /// <summary>
        /// The short form "h:mm:ss" takes the milliseconds as "h:mm:ss.fff" when showMilliseconds is set.
        /// </summary>
        public static string FormatTimeSpan(this TimeSpan span, bool longText = false, bool showMilliseconds = false)
        {
            var sign = span < TimeSpan.Zero ? "-" : "";
            span = span.Duration();
            var hours = (long)span.TotalHours;
            if (!longText && showMilliseconds)
                return string.Format("{0}{1}:{2:00}:{3:00}.{4:000}", sign, hours, span.Minutes, span.Seconds, span.Milliseconds);
            if (!longText)
                return string.Format("{0}{1}:{2:00}:{3:00}", sign, hours, span.Minutes, span.Seconds);
            var text = hours > 0 ? hours + " h " : "";
            if (hours > 0 || span.Minutes > 0)
                text += span.Minutes + " min ";
            return sign + text + Math.Round(span.Seconds + span.Milliseconds / 1000.0, 1).ToString(Culture) + " s";
        }

        /// <summary>
        /// The seven days of the week in the culture's order, beginning with its first day of the week.
        /// </summary>
        public static System.Collections.Generic.IList<DayOfWeek> GetDaysOrdered(CultureInfo culture)
        {
            var first = (int)culture.DateTimeFormat.FirstDayOfWeek;
            var days = new System.Collections.Generic.List<DayOfWeek>();
            for (int i = 0; i < 7; i++)
                days.Add((DayOfWeek)((first + i) % 7));
            return days;
        }
    }
}
