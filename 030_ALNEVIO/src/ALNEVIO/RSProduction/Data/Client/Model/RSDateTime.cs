using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// The time the program stamps its records with.
    /// </summary>
    public static class RSDateTime
    {
        /// <summary>
        /// A stored time (DateTime.ToBinary of a UTC value) in the reader's local time.
        /// </summary>
        public static DateTime DeserializeBinaryUTCDateTime(long value)
        {
            return DateTime.FromBinary(value).ToLocalTime();
        }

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
