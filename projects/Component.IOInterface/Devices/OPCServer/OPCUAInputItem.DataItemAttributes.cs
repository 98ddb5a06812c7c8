using System;
using System.Linq;

/// <summary>
/// OPC UA input adjusted from the Datatag SDK. key structural differences are that item reading is
/// at the group level which allows for grouping (waiting) of input items for the group read into read sessions,
/// and there are checks for queued writes and disconnects. The ValueType of the member should be checked before
/// comparison operations unless the devise has longs or ints, doublesp, floats, strings, which are pototentialy frequently used in comparisons.
/// 
/// </summary>
namespace Component.IOInterface.Devices.OPCServer
{
    /// <summary>
    /// The Datatag item we are going to manipulate
    /// </summary>
    public partial class OPCUAInputItem
    {
        #region Data item attributes
        /// <summary>
        /// The time item was last checked
        /// </summary>
        public DateTime LastChecked
        {
            // The local field keeps the full value, but the input only gets it to the minute, so
            // the two can differ by up to 59.999 seconds.
            set
            {
                // Store locally first, so this getter returns the exact time rather than the
                // truncated copy.
                lastChecked = value;
                // set the remote value
                this.OPCInput.LastChecked = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
            // Loaded lazily: only while the field still holds default(DateTime) is the input's
            // time taken, so a value set here always wins over the input.
            get
            {
                // see if we have the date time stuff
                if ((lastChecked == default(DateTime)) && (OPCInput.LastChecked != null))
                {
                    // YES - update it
                    lastChecked = OPCInput.LastChecked;
                }
                // return it
                return lastChecked;
            }
        }
        /// <summary>
        /// The time it was updated
        /// </summary>
        public DateTime LastUpdated
        {
            // Seconds and ticks are dropped for the input, e.g. 10:42:37.5 is written as 10:42:00;
            // the rebuilt DateTime also has Kind Unspecified.
            set
            {
                // Setting default(DateTime) makes the next get fall back to the input's value
                // again.
                lastUpdated = value;
                // set the remote value
                this.OPCInput.LastUpdated = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
            
            // A value taken from the input is already minute-truncated, so comparisons with exact
            // times can be off by under a minute.
            get
            {
                // see if we have the date time stuff
                if ((lastUpdated == default(DateTime)) && (OPCInput.LastUpdated != null))
                {
                    // YES - update it
                    lastUpdated = OPCInput.LastUpdated;
                }
                // return it
                return lastUpdated;
            }
        }
        /// <summary>
        /// The last time the tag state changed
        /// </summary>
        public DateTime LastStatusChange
        {
            // Same rule as the other times: exact locally, truncated to the minute on the input.
            set
            {
                lastStatusChange = value;
                // set the remote value
                this.OPCInput.LastStatusChange = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
            
            // After the first non-default value is cached, later changes to the input's time are
            // not seen here.
            get
            {
                // see if we have the date time stuff
                if ((lastStatusChange == default(DateTime)) && (OPCInput.LastStatusChange != null))
                {
                    // YES - update it
                    lastStatusChange = OPCInput.LastStatusChange;
                }
                // return it
                return lastStatusChange;
            }
        }
        /// <summary>
        /// when did we try to read last?
        /// </summary>
        public DateTime LastReadDateAttempt { set; get; }
        /// <summary>
        /// last time the value had an event occur
        /// </summary>
        public DateTime LastEventDate { set; get; }
        /// <summary>
        /// last time this was read
        /// </summary>
        private double LastReadTime { set; get; }
        /// <summary>
        /// number of times read
        /// </summary>
        private int NumberOfReads { set; get; }
        /// <summary>
        /// Late read 
        /// </summary>
        private bool LateRead { set; get; }
        /// <summary>
        /// mean read time
        /// </summary>
        private double MeanReadTime { set; get; }
        /// <summary>
        /// Number of exceptions during the read/write operations.
        /// </summary>
        private long ErrorCount { set; get; }
        /// <summary>
        /// Number of exceptions since last replacument
        /// </summary>
        private long ErrorSessionCount { set; get; }
        /// <summary>
        /// We can set our or client read date times also
        /// </summary>
        public DateTime SourceReadDate { set; get; }
        /// <summary>
        /// server read data
        /// </summary>
        public DateTime ServerReadDate { set; get; }
        /// <summary>
        /// OPCitem id
        /// </summary>
        public Guid ID
        {
            // There is no local copy; the identifier is read from the input on every call and has
            // no setter.
            get
            {
                return OPCInput.ID;
            }
        }
        #endregion // data item attributes
    }
}
