/*
 * Holds one speed-loss interval and works out its lost time. Calculate fetches an RSOEEDataItem
 * for ProducingUnit over IntervalStart to IntervalEnd, derives LostTime from that item's
 * production time and performance, and copies it into Duration, so those inputs and
 * PercentageMultiple must be set first.
 */
using System;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Library.Reports.Service
{
    public class SpeedLossItem
    {
        public object ProducingUnit { get; set; }
        public object Category { get; set; }
        public object Station { get; set; }
        public RSOEEDataItem OEEDataItem { get; set; }
        public double LostTime { get; set; }
        public object CategorizedStop { get; set; }
        public object SpeedLossCategoryItem { get; set; }
        public DateTime IntervalStart { get; set; }
        public DateTime IntervalEnd { get; set; }
        public bool IsMicroStop { get; set; }
        public double PercentageMultiple { get; set; }
        public string Comment { get; set; }
        public object OEEMetaDataItem { get; set; }
        public double Duration { get; set; }

        public void Calculate()
        {
            // The dynamic cast makes the GetRSOEEDataItem overload get chosen at run time from
            // ProducingUnit's actual type.
            OEEDataItem = RSOEEDataItem.GetRSOEEDataItem((dynamic)ProducingUnit, IntervalStart, IntervalEnd);

            LostTime = OEEDataItem.ProductionTimeDuration_data * ((100 - OEEDataItem.Performance_data) / 100) / PercentageMultiple;
            Duration = LostTime;
        }
    }
}
