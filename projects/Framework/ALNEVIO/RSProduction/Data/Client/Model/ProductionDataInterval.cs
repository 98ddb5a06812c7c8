/*
 * Describes a producing unit's interval that may still be running.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    using System;

    public class ProductionDataInterval
    {
        public DateTime IntervalStart { get; set; }

        private DateTime? intervalEnd;
        public DateTime? IntervalEnd
        {
            get
            {
                // An unset end reads as RSDateTime.Now, so the getter never yields null; IsOngoing
                // checks the backing field instead.
                if (intervalEnd == null)
                    return RSDateTime.Now;
                return intervalEnd;
            }
            set
            {
                intervalEnd = value;
            }
        }

        public dynamic ProducingUnit { get; set; }

        public bool IsOngoing { get { return intervalEnd == null; } }
    }
}
