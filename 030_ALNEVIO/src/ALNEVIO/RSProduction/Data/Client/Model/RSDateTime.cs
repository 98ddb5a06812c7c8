using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// The time the program stamps its records with.
    /// </summary>
    public static class RSDateTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// The zone RSDateTime.Now is given in: the machine's local zone.
        /// </summary>
        public static TimeZoneInfo CurrentTimeZone
        {
            get { return TimeZoneInfo.Local; }
        }
    }
}
