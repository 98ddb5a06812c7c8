/*
 * Keeps timing and counter state for one input item. The three status timestamps are read lazily
 * from InputEntity into a backing field and written back to InputEntity truncated to the minute.
 * The remaining timestamps and counters are plain in-memory auto-properties.
 */
using System;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        public DateTime LastChecked
        {
            get
            {
                // Loads from the entity only while the backing field still holds default(DateTime)
                // and the entity has a value. Setting the property to default therefore makes the
                // next read reload the entity's value.
                if (lastChecked == default(DateTime) && InputEntity.LastChecked != null)
                    lastChecked = (DateTime)InputEntity.LastChecked;
                return lastChecked;
            }
            set
            {
                lastChecked = value;
                // The backing field keeps full precision, but the entity gets seconds and ticks
                // zeroed. Setting 10:15:42 returns 10:15:42 from this object while the entity
                // stores 10:15:00.
                InputEntity.LastChecked =
                    new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                if (lastUpdated == default(DateTime) && InputEntity.LastUpdated != null)
                    lastUpdated = (DateTime)InputEntity.LastUpdated;
                return lastUpdated;
            }
            set
            {
                lastUpdated = value;
                InputEntity.LastUpdated = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
        }

        public DateTime LastStatusChange
        {
            get
            {
                if (lastStatusChange == default(DateTime) && InputEntity.LastStatusChange != null)
                    lastStatusChange = (DateTime)InputEntity.LastStatusChange;
                return lastStatusChange;
            }
            set
            {
                lastStatusChange = value;
                InputEntity.LastStatusChange =
                    new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
        }

        public DateTime LastReadDateAttempt { get; set; }
        public DateTime LastEventDate { get; set; }
        private double LastReadTime { get; set; }
        private int NumberOfReads { get; set; }
        private bool LateRead { get; set; }
        private double MeanReadTime { get; set; }
        private long ErrorCount { get; set; }
        private long ErrorSessionCount { get; set; }
        public DateTime SourceReadDate { get; set; }
        public DateTime ServerReadDate { get; set; }
        /// <summary>
        /// Not cached here; reads InputEntity on each access.
        /// </summary>
        public Guid ID => InputEntity.ID;
    }
}
