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

        /// <summary>
        /// The machine's time moved by the server's clock difference (SyncDifference), given in
        /// CurrentTimeZone.
        /// </summary>
        public static DateTime Now
        {
            get
            {
                DateTime now = DateTime.Now.AddSeconds(syncDifference);
                return ServerTimeZone == null ? now : TimeZoneInfo.ConvertTime(now, ServerTimeZone);
            }
        }

        /// <summary>
        /// The zone the server client is set to work in (its ServerTimeZone setting); null keeps
        /// the machine's local zone.
        /// </summary>
        public static TimeZoneInfo ServerTimeZone { get; set; }

        private static double syncDifference;

        /// <summary>
        /// Seconds the server's clock is ahead of this machine's (the data manager sets it on each
        /// server time update); each change is counted as a correction.
        /// </summary>
        public static double SyncDifference
        {
            get { return syncDifference; }
            set
            {
                LastCorrection = value - syncDifference;
                LastCorrectionDate = DateTime.Now;
                NumberOfCorrections++;
                syncDifference = value;
            }
        }

        public static long NumberOfCorrections { get; private set; }

        public static double LastCorrection { get; private set; }

        public static DateTime LastCorrectionDate { get; private set; }

        /// <summary>
        /// The zone RSDateTime.Now is given in: ServerTimeZone when set, else the machine's local zone.
        /// </summary>
        public static TimeZoneInfo CurrentTimeZone
        {
            get { return ServerTimeZone ?? TimeZoneInfo.Local; }
        }
    }
}
