/*
 * Folds one prepared OEE interval into per-work-time totals held in totalData.WorkTimes, keyed by
 * work-time ID. For each work time in the interval that has production data, the code either
 * creates a CalculatedWorkTime or adds to the one already stored. Optimal, produced, goal and
 * maximum units are derived from the interval's durations and cycle counts together with the work
 * time's optimal cycle time and units per cycle. Rework and scrap come from rawData, and manual
 * production can be prorated onto the interval's run time. Calling it once per interval builds
 * running sums, so totalData has to carry over between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.ServiceModel;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        /// <summary>
        /// data holds this interval's durations and cycle counts, rawData supplies its rework and
        /// scrap, and totalData receives the results. The first interval seen for an ID assigns
        /// values and later intervals add to them, so any change to a formula has to be made in
        /// both branches.
        /// </summary>
        private void AddToWorkTimes(CalculatedOEEDataItem data, CalculatedOEEDataItem totalData, CalculatedOEEDataItem rawData, PreparedIntervalDataItem OEEInterval, bool CalculateManualProduction)
        {
            // workTime is dynamic, so its members are bound at run time and a missing member
            // throws instead of failing to compile.
            foreach (dynamic workTime in OEEInterval.WorkTimes)
            {
                // Work times without production data are skipped completely, so their durations
                // are not counted either.
                if (workTime.ProductionData != null)
                {
                    // A null result marks the first interval seen for this ID and selects the
                    // creating branch below.
                    var existingWorkTime = totalData.WorkTimes.ContainsKey(workTime.ID) ? totalData.WorkTimes[workTime.ID] : null;

                    // These stay zero unless CalculateManualScrapInTime is set, and they are only
                    // added inside blocks guarded by the same flag.
                    double raw_prodsch = 0;
                    double raw_rewsch = 0;
                    double raw_scrapsch = 0;

                    if (RSOEEDataItem.CalculateManualScrapInTime)
                    {


                        // The double cast lets the lambda read TimeStamp and Quantity dynamically.
                        // The window is half-open, so with an interval from 08:00 to 09:00 an
                        // entry stamped exactly 09:00 is left for the next interval.
                        raw_prodsch = ((IEnumerable<dynamic>)(IEnumerable<IRSProxyItem>)(workTime.ProducingUnitWorkTimeProducedUnits)).Where(x =>
                   x.TimeStamp >= OEEInterval.IntervalStart && x.TimeStamp < OEEInterval.IntervalEnd).Sum(x => (double)x.Quantity);

                        // Scrap entries are filtered by the same half-open window as the produced
                        // units.
                        raw_scrapsch = ((IEnumerable<dynamic>)(IEnumerable<IRSProxyItem>)(workTime.ProducingUnitWorkTimeScraps)).Where(x =>
                          x.TimeStamp >= OEEInterval.IntervalStart && x.TimeStamp < OEEInterval.IntervalEnd).Sum(x => (double)x.Quantity);

                        // Rework entries use the same window, so all three sums cover identical
                        // time.
                        raw_rewsch = ((IEnumerable<dynamic>)(IEnumerable<IRSProxyItem>)(workTime.ProducingUnitWorkTimeReworks)).Where(x =>
                          x.TimeStamp >= OEEInterval.IntervalStart && x.TimeStamp < OEEInterval.IntervalEnd).Sum(x => (double)x.Quantity);


                    }
                    // Takes the first manual record whose work-time ID matches and gives null when
                    // none does, which skips the proration below.
                    var manual = OEEInterval.WorkTimeManualProductiondata.FirstOrDefault(x => x.WorkTime.ID == workTime.ID);

                    if (existingWorkTime == null)
                    {
                        var tmpWt = new CalculatedWorkTime();

                        // A zero or negative optimal cycle time would break the division, so
                        // optimal units fall back to 0.
                        if (workTime.ProductionData.OptimalCycleTime > 0)
                        {
                            // Run time is scheduled time minus stop and setup-stop time, divided
                            // by the cycle time and multiplied by units per cycle. For example,
                            // 3600 s scheduled, 600 s stop, 300 s setup, a 30 s cycle and 2 units
                            // per cycle give 2700 / 30 * 2 = 180.
                            tmpWt.OptimalProducedUnits_data = (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data)
                               / workTime.ProductionData.OptimalCycleTime
                               * workTime.ProductionData.UnitsPerCycle;
                        }
                        else
                        {
                            tmpWt.OptimalProducedUnits_data = 0;
                        }

                        // Counted cycles become units through units per cycle, so 90 scheduled
                        // cycles at 2 units per cycle give 180 units.
                        tmpWt.ProducedUnits_Scheduled_data = data.Cycles_Scheduled_data * workTime.ProductionData.UnitsPerCycle;
                        tmpWt.ProducedUnits_Total_data = data.Cycles_Total_data * workTime.ProductionData.UnitsPerCycle;

                        // The goal and maximum values divide by OptimalCycleTime with the same guard
                        // as the optimal units. Example: 3600 s scheduled, 30 s cycle, 2
                        // units per cycle and a goal OEE of 85 give 3600 / 30 * 2 * 0.85 = 204
                        // goal units and 240 maximum units.
                        tmpWt.ProducedUnitsGoalValue_data = workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data
                            / workTime.ProductionData.OptimalCycleTime
                            * workTime.ProductionData.UnitsPerCycle
                            * ((OEEInterval.GoalValueOEE > 0 ? OEEInterval.GoalValueOEE : ProductionData.GoalValueOEE) / 100) : 0;

                        tmpWt.ProducedUnitsMaxValue_data = workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data
                            / workTime.ProductionData.OptimalCycleTime
                            * workTime.ProductionData.UnitsPerCycle : 0;

                        // Rework and scrap are copied from rawData as they are, without scaling by
                        // units per cycle.
                        tmpWt.ReworkedUnits_Scheduled_data = rawData.ReworkedUnits_Scheduled_data;
                        tmpWt.ReworkedUnits_Total_data = rawData.ReworkedUnits_Total_data;

                        tmpWt.ScrappedUnits_Scheduled_data = rawData.ScrappedUnits_Scheduled_data;
                        tmpWt.ScrappedUnits_Total_data = rawData.ScrappedUnits_Total_data;
                        // The manual rate is units per second of WorkTimeProductionTime, applied
                        // to this interval's run time. For example, 50 units over 10000 s with
                        // 2700 s of run time add 13.5. The check on WorkTimeProductionTime being
                        // above zero keeps the division defined.
                        if (manual != null && manual.WorkTimeProductionTime > 0 && CalculateManualProduction)
                        {
                            tmpWt.ProducedUnits_Scheduled_data += manual.ManualProducedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            tmpWt.ProducedUnits_Total_data += manual.ManualProducedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);

                            tmpWt.ReworkedUnits_Scheduled_data += manual.ManualReworkedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            tmpWt.ReworkedUnits_Total_data += manual.ManualReworkedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);

                            tmpWt.ScrappedUnits_Scheduled_data += manual.ManualScrappedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            tmpWt.ScrappedUnits_Total_data += manual.ManualScrappedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                        }
                        // Time-stamped quantities go to both the work time and totalData's own
                        // counters. Scheduled counters grow only when the interval has a schedule,
                        // while total counters always grow.
                        if (RSOEEDataItem.CalculateManualScrapInTime)
                        {
                            if (OEEInterval.HasSchedule)
                            {
                                tmpWt.ProducedUnits_Scheduled_data += raw_prodsch;
                                totalData.ProducedUnits_Scheduled_data += raw_prodsch;

                                tmpWt.ReworkedUnits_Scheduled_data += raw_rewsch;
                                totalData.ReworkedUnits_Scheduled_data += raw_rewsch;

                                tmpWt.ScrappedUnits_Scheduled_data += raw_scrapsch;
                                totalData.ScrappedUnits_Scheduled_data += raw_scrapsch;

                            }

                            tmpWt.ProducedUnits_Total_data += raw_prodsch;
                            tmpWt.ReworkedUnits_Total_data += raw_rewsch;
                            tmpWt.ScrappedUnits_Total_data += raw_scrapsch;

                            totalData.ProducedUnits_Total_data += raw_prodsch;
                            totalData.ReworkedUnits_Total_data += raw_rewsch;
                            totalData.ScrappedUnits_Total_data += raw_scrapsch;

                        }



                        // The first entry takes this interval's durations and stop counts as they
                        // are; later intervals add to them in the other branch.
                        tmpWt.BreakDuration_data = data.BreakDuration_data;
                        tmpWt.ExcludedDuration_data = data.ExcludedDuration_data;
                        tmpWt.NoWorkTimeStopDuration_data = data.NoWorkTimeStopDuration_data;
                        tmpWt.NumberOfMicroStops_data = data.NumberOfMicroStops_data;
                        tmpWt.NumberOfNoWorkTimeStops_data = data.NumberOfNoWorkTimeStops_data;
                        tmpWt.NumberOfProductionStops_data = data.NumberOfProductionStops_data;
                        tmpWt.NumberOfSetupStops_data = data.NumberOfSetupStops_data;
                        tmpWt.ScheduledDuration_data = data.ScheduledDuration_data;
                        tmpWt.SetupStopDuration_data = data.SetupStopDuration_data;
                        tmpWt.StopDuration_data = data.StopDuration_data;
                        tmpWt.TotalDuration_data = data.TotalDuration_data;
                        // The dynamic work-time object itself is kept so the entry can be traced
                        // back to its source.
                        tmpWt.WorkTime = workTime;
                        // The entry is added under the ID checked above, so a second occurrence of
                        // that ID in the same interval takes the accumulating branch.
                        totalData.WorkTimes.Add(workTime.ID, tmpWt);
                    }
                    else
                    {

                        // The same formulas as the creating branch are applied here, but every
                        // figure is added with += rather than assigned.
                        CalculatedWorkTime wt;
                        wt = existingWorkTime;
                        // The guard against a zero or negative cycle time adds 0 for this interval
                        // while keeping the earlier sum.
                        wt.OptimalProducedUnits_data += workTime.ProductionData.OptimalCycleTime > 0 ?
                            (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data)
                            / workTime.ProductionData.OptimalCycleTime
                            * workTime.ProductionData.UnitsPerCycle
                            : 0;

                        wt.ProducedUnits_Scheduled_data += data.Cycles_Scheduled_data
                            * workTime.ProductionData.UnitsPerCycle;

                        wt.ProducedUnits_Total_data += data.Cycles_Total_data
                            * workTime.ProductionData.UnitsPerCycle;

                        // The interval's goal OEE is used when it is positive; otherwise
                        // ProductionData.GoalValueOEE supplies the percentage.
                        wt.ProducedUnitsGoalValue_data += workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data / workTime.ProductionData.OptimalCycleTime
                            * workTime.ProductionData.UnitsPerCycle
                            * ((OEEInterval.GoalValueOEE > 0 ? OEEInterval.GoalValueOEE : ProductionData.GoalValueOEE) / 100) : 0;

                        wt.ProducedUnitsMaxValue_data += workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data / workTime.ProductionData.OptimalCycleTime
                            * workTime.ProductionData.UnitsPerCycle : 0;

                        wt.ReworkedUnits_Scheduled_data += rawData.ReworkedUnits_Scheduled_data;
                        wt.ReworkedUnits_Total_data += rawData.ReworkedUnits_Total_data;

                        wt.ScrappedUnits_Scheduled_data += rawData.ScrappedUnits_Scheduled_data;
                        wt.ScrappedUnits_Total_data += rawData.ScrappedUnits_Total_data;

                        // Proration here also needs run time minus no-work-time stops to be
                        // positive, although the amount added does not subtract those stops. For
                        // example, 3600 s scheduled, 600 s stop, 300 s setup and 2700 s of
                        // no-work-time stops leave 0, so nothing is added.
                        if (manual != null && manual.WorkTimeProductionTime > 0 && CalculateManualProduction && data.ScheduledDuration_data
                            - data.StopDuration_data  - data.NoWorkTimeStopDuration_data - data.SetupStopDuration_data > 0)
                        {
                            wt.ProducedUnits_Scheduled_data += manual.ManualProducedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            wt.ProducedUnits_Total_data += manual.ManualProducedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);

                            wt.ReworkedUnits_Scheduled_data += manual.ManualReworkedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            wt.ReworkedUnits_Total_data += manual.ManualReworkedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);

                            wt.ScrappedUnits_Scheduled_data += manual.ManualScrappedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                            wt.ScrappedUnits_Total_data += manual.ManualScrappedUnits / manual.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data - data.SetupStopDuration_data);
                        }

                        // Mirrors the creating branch: scheduled counters grow only with a
                        // schedule, total counters always, and totalData's own counters are
                        // updated alongside the entry.
                        if (RSOEEDataItem.CalculateManualScrapInTime)
                        {

                            if (OEEInterval.HasSchedule)
                            {

                                wt.ProducedUnits_Scheduled_data += raw_prodsch;
                                totalData.ProducedUnits_Scheduled_data += raw_prodsch;

                                wt.ReworkedUnits_Scheduled_data += raw_rewsch;
                                totalData.ReworkedUnits_Scheduled_data += raw_rewsch;

                                wt.ScrappedUnits_Scheduled_data += raw_scrapsch;
                                totalData.ScrappedUnits_Scheduled_data += raw_scrapsch;
                            }

                            wt.ProducedUnits_Total_data += raw_prodsch;
                            wt.ReworkedUnits_Total_data += raw_rewsch;
                            wt.ScrappedUnits_Total_data += raw_scrapsch;

                            totalData.ProducedUnits_Total_data += raw_prodsch;
                            totalData.ReworkedUnits_Total_data += raw_rewsch;
                            totalData.ScrappedUnits_Total_data += raw_scrapsch;

                        }

                        // Durations and stop counts are summed, so after several calls the entry
                        // holds totals over every interval passed in for this ID.
                        wt.BreakDuration_data += data.BreakDuration_data;
                        wt.ExcludedDuration_data += data.ExcludedDuration_data;
                        wt.NoWorkTimeStopDuration_data += data.NoWorkTimeStopDuration_data;
                        wt.NumberOfMicroStops_data += data.NumberOfMicroStops_data;
                        wt.NumberOfNoWorkTimeStops_data += data.NumberOfNoWorkTimeStops_data;
                        wt.NumberOfProductionStops_data += data.NumberOfProductionStops_data;
                        wt.NumberOfSetupStops_data += data.NumberOfSetupStops_data;
                        wt.ScheduledDuration_data += data.ScheduledDuration_data;
                        wt.SetupStopDuration_data += data.SetupStopDuration_data;
                        wt.StopDuration_data += data.StopDuration_data;
                        wt.TotalDuration_data += data.TotalDuration_data;
                    }
                }
            }
        }
    }
}
