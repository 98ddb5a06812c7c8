using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        /// <summary>
        /// Whether the schedules carry compressed cycle data (CycleData); worked out from the first
        /// schedule seen.
        /// </summary>
        private bool hasCompressed;
        private bool hasCompressedCalculated;

        /// <summary>
        /// One entry of a schedule's compressed cycle data.
        /// </summary>
        private class CycleObject
        {
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalEnd { get; set; }
            public double Amount { get; set; }
        }

        /// <summary>
        /// OEE figures of the prepared production data over the given intervals. Each interval is
        /// split into periods of one kind (schedule, break, stop, setup, work time); their
        /// durations, stops, cycles, scraps and reworks are added up in total, per work time and
        /// per production unit.
        /// </summary>
        public CalculatedOEEDataItem Calculate(List<PreparedIntervalDataItem> intervals)
        {
            var started = DateTime.Now;
            var totalData = new CalculatedOEEDataItem();
            var factors = GetProductionDataFactors();
            foreach (var interval in intervals)
            {
                foreach (var OEEInterval in RSOEEIntervalGenerator.GenerateOEEIntervals(ProductionData, interval.IntervalStart, interval.IntervalEnd))
                    CalculateInterval(totalData, OEEInterval, factors);
            }
            TimeSpentCalculatingIntervals += (DateTime.Now - started).TotalSeconds;
            return totalData;
        }

        private void CalculateInterval(CalculatedOEEDataItem totalData, PreparedIntervalDataItem OEEInterval, List<dynamic> factors)
        {
            var data = new CalculatedOEEDataItem();
            var rawData = new CalculatedOEEDataItem();
            bool calculateManualProduction = !RSOEEDataItem.CalculateManualScrapInTime;

            // A stored calculation that covers exactly this period is taken as it is.
            if (OEEInterval.IsCalculated && OEEInterval.OEETotalData != null && OEEInterval.OEETotalData.IntervalStart == OEEInterval.IntervalStart && OEEInterval.OEETotalData.IntervalEnd == OEEInterval.IntervalEnd)
            {
                SummarizeOEETotalData(totalData, OEEInterval, data);
                AddToWorkTimes(data, totalData, data, OEEInterval, false);
                AddToProductionUnits(data, totalData, factors, OEEInterval);
                return;
            }

            // Only scheduled time that is neither excluded from OEE nor from reports counts.
            bool counted = OEEInterval.HasSchedule && !OEEInterval.ExcludeFromOEE && !OEEInterval.ExcludeFromReports;
            double duration = (OEEInterval.IntervalEnd - OEEInterval.IntervalStart).TotalSeconds;
            data.TotalDuration_data = duration;
            if (OEEInterval.HasBreak)
                data.BreakDuration_data = duration;
            if (counted)
                data.ScheduledDuration_data = duration;

            List<RSStopItem> stops = counted
                ? RSStopItem.ExtractStops((object)ProductionData.ProducingUnit, ProductionData, OEEInterval, 0, false, false, false, false)
                : new List<RSStopItem>();
            double setupTimeDuration = 0;
            if (counted && OEEInterval.IsSetup)
            {
                var setupStops = stops.Where(x => x.IsSetupStop).ToList();
                setupTimeDuration = setupStops.Sum(x => x.Duration);
                data.NumberOfSetupStops_data += setupStops.Count;
                data.SetupStopDuration_data += setupTimeDuration;
            }
            // Setup, excluded and unscheduled stop time; leaves the scheduled other stops.
            AddCompressedAttributes(data, OEEInterval, new CalculatedOEEDataItem(), ref stops, ref setupTimeDuration);
            // Excluded stops count as excluded time only, not as stop time too.
            stops = stops.Where(x => x.Category == null || !x.Category.ExcludeFromOEE).ToList();

            var noWorkTimeStops = stops.Where(x => x.IsNoWorkTimeStop).ToList();
            var productionStops = stops.Where(x => !x.IsNoWorkTimeStop).ToList();
            var microStops = productionStops.Where(x => x.IsMicroStop).ToList();
            data.NumberOfNoWorkTimeStops_data += noWorkTimeStops.Count;
            data.NoWorkTimeStopDuration_data += noWorkTimeStops.Sum(x => x.Duration);
            data.NumberOfMicroStops_data += microStops.Count;
            data.MicroStopDuration_data += microStops.Sum(x => x.Duration);
            // Micro stops are stop time too; MicrostopAsPerformanceLoss gives them back to availability.
            data.NumberOfProductionStops_data += productionStops.Count - microStops.Count;
            data.StopDuration_data += productionStops.Sum(x => x.Duration);

            // Cycles times units per cycle are the produced units.
            double cycles = ProducedUnitsInInterval(OEEInterval.IntervalStart, OEEInterval.IntervalEnd, OEEInterval).Values.SelectMany(x => x.Values).Sum();
            double scrapped = ScrappedUnitsInInterval(OEEInterval.IntervalStart, OEEInterval.IntervalEnd, OEEInterval).Values.SelectMany(x => x.Values).Sum();
            double reworked = ReworkedUnitsInInterval(OEEInterval.IntervalStart, OEEInterval.IntervalEnd).Values.SelectMany(x => x.Values).Sum();
            data.Cycles_Total_data = cycles;
            data.ProducedUnits_Total_data = cycles * OEEInterval.UnitsPerCycle;
            rawData.ScrappedUnits_Total_data = scrapped;
            rawData.ReworkedUnits_Total_data = reworked;
            if (counted)
            {
                data.Cycles_Scheduled_data = cycles;
                data.ProducedUnits_Scheduled_data = data.ProducedUnits_Total_data;
                rawData.ScrappedUnits_Scheduled_data = scrapped;
                rawData.ReworkedUnits_Scheduled_data = reworked;
            }
            data.ScrappedUnits_Total_data = rawData.ScrappedUnits_Total_data;
            data.ScrappedUnits_Scheduled_data = rawData.ScrappedUnits_Scheduled_data;
            data.ReworkedUnits_Total_data = rawData.ReworkedUnits_Total_data;
            data.ReworkedUnits_Scheduled_data = rawData.ReworkedUnits_Scheduled_data;

            // Manually reported quantities come as rates per second of production time.
            double runTime = data.ScheduledDuration_data - data.ExcludedDuration_data - data.StopDuration_data - data.SetupStopDuration_data - data.NoWorkTimeStopDuration_data;
            if (calculateManualProduction && runTime > 0)
            {
                data.ProducedUnits_Scheduled_data += OEEInterval.ManualProducedUnits * runTime;
                data.ProducedUnits_Total_data += OEEInterval.ManualProducedUnits * runTime;
                data.ScrappedUnits_Scheduled_data += OEEInterval.ManualScrappedUnits * runTime;
                data.ScrappedUnits_Total_data += OEEInterval.ManualScrappedUnits * runTime;
                data.ReworkedUnits_Scheduled_data += OEEInterval.ManualReworkedUnits * runTime;
                data.ReworkedUnits_Total_data += OEEInterval.ManualReworkedUnits * runTime;
            }

            if (OEEInterval.OptimalCycleTime > 0 && OEEInterval.UnitsPerCycle > 0)
            {
                double unitsPerSecond = OEEInterval.UnitsPerCycle / OEEInterval.OptimalCycleTime;
                double goalValueOEE = OEEInterval.GoalValueOEE > 0 ? OEEInterval.GoalValueOEE : ProductionData.GoalValueOEE;
                data.OptimalProducedUnits_data = Math.Max(runTime, 0) * unitsPerSecond;
                data.OptimalProducedUnitsNoMicroStop_data = Math.Max(runTime + data.MicroStopDuration_data, 0) * unitsPerSecond;
                data.ProducedUnitsMaxValue_data = data.ScheduledDuration_data * unitsPerSecond;
                data.ProducedUnitsGoalValue_data = data.ProducedUnitsMaxValue_data * goalValueOEE / 100;
                // Time the units are worth at the optimal rate.
                data.UsedEffectiveTime_data = data.ProducedUnits_Scheduled_data / unitsPerSecond;
                data.ScrappedEffectiveTime_data = data.ScrappedUnits_Scheduled_data / unitsPerSecond;
                data.ReworkedEffectiveTime_data = data.ReworkedUnits_Scheduled_data / unitsPerSecond;
            }

            AddToWorkTimes(data, totalData, rawData, OEEInterval, calculateManualProduction);
            AddToProductionUnits(data, totalData, factors, OEEInterval);
            SummarizeOEETotalData(totalData, new PreparedIntervalDataItem { OEETotalData = data }, new CalculatedOEEDataItem());

            totalData.LongestCycleTime_data = OEEInterval.LongestCycleTime;
            totalData.OptimalCycleTime_data = OEEInterval.OptimalCycleTime;
            foreach (var cycle in ProductionData.PreparedCycles.GetDataInInterval(OEEInterval.IntervalStart, OEEInterval.IntervalEnd).Cast<PreparedCycleDataItem>())
            {
                if (cycle.LongestMeasuredCycleTime > totalData.LongestMeasuredCycleTime_data)
                    totalData.LongestMeasuredCycleTime_data = cycle.LongestMeasuredCycleTime;
                if (cycle.ShortestMeasuredCycleTime > 0 && (totalData.ShortestMeasuredCycleTime_data == 0 || cycle.ShortestMeasuredCycleTime < totalData.ShortestMeasuredCycleTime_data))
                    totalData.ShortestMeasuredCycleTime_data = cycle.ShortestMeasuredCycleTime;
            }
        }

        /// <summary>
        /// The producing unit's production data factors (ProductionUnit, Factor, Articles), when its
        /// definition has them.
        /// </summary>
        private List<dynamic> GetProductionDataFactors()
        {
            object unit = ProductionData.ProducingUnit;
            if (unit == null || !TypeHelper.PropertyExists(unit, "ProductionDataFactors") || ProductionData.ProducingUnit.ProductionDataFactors == null)
                return new List<dynamic>();
            return ((IEnumerable<object>)ProductionData.ProducingUnit.ProductionDataFactors).Cast<dynamic>().ToList();
        }

        /// <summary>
        /// A schedule's CycleData: ';'-separated "startOffset|amount" entries, the offset in seconds
        /// from the schedule's start like its ProductionStopData; sorted by start.
        /// </summary>
        private static CycleObject[] GetCyclesFromSchedule(dynamic schedule)
        {
            DateTime start = schedule.IntervalStart;
            var cycles = new List<CycleObject>();
            foreach (string entry in ((string)schedule.CycleData).Split(';'))
            {
                var values = entry.Split('|');
                if (values.Length < 2 || values[0] == "")
                    continue;
                cycles.Add(new CycleObject
                {
                    IntervalStart = start.AddSeconds(double.Parse(values[0], CultureInfo.InvariantCulture)),
                    Amount = double.Parse(values[1], CultureInfo.InvariantCulture)
                });
            }
            return cycles.OrderBy(x => x.IntervalStart).ToArray();
        }

        /// <summary>
        /// The part of a cycle's amount that falls in the window, in proportion to the time.
        /// </summary>
        private static double extractIntersectingProducedUnits(CycleObject cycle, DateTime intervalStart, DateTime intervalEnd)
        {
            double cycleDuration = (cycle.IntervalEnd - cycle.IntervalStart).TotalSeconds;
            var start = cycle.IntervalStart > intervalStart ? cycle.IntervalStart : intervalStart;
            var end = cycle.IntervalEnd < intervalEnd ? cycle.IntervalEnd : intervalEnd;
            if (cycleDuration <= 0 || end <= start)
                return 0;
            return cycle.Amount * (end - start).TotalSeconds / cycleDuration;
        }
    }
}
