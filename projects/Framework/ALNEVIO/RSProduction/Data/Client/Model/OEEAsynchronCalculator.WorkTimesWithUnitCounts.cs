/*
 * Adds one interval's calculated figures onto per-work-time totals kept in totalData.WorkTimes,
 * creating a CalculatedWorkTime the first time a work time ID appears. For each work time that has
 * production data, it derives unit counts from durations, optimal cycle time and units per cycle.
 * It then adds rework and scrap from rawData, optionally prorates manually entered counts, and
 * sums durations and stop counts.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        /// <summary>
        /// Durations and cycles are taken from data, while rework and scrap come from rawData. Each
        /// call adds onto existing entries, so totals build up across repeated calls for the same
        /// work time.
        /// </summary>
        private void AddToWorkTimes(CalculatedOEEDataItem data, CalculatedOEEDataItem totalData, CalculatedOEEDataItem rawData, PreparedIntervalDataItem OEEInterval, bool CalculateManualProduction, Dictionary<Guid, Dictionary<Guid, double>> ProducedUnits, Dictionary<Guid, Dictionary<Guid, double>> ScrappedUnits, Dictionary<Guid, Dictionary<Guid, double>> ReworkedUnits)
        {
            foreach (dynamic workTime in OEEInterval.WorkTimes)
            {
                // Work times without production data are skipped and get no entry in totalData.
                if (workTime.ProductionData != null)
                {
                    // An existing entry is reused so that figures from earlier calls are kept and
                    // added to.
                    dynamic tmp = totalData.WorkTimes.ContainsKey(workTime.ID) ? totalData.WorkTimes[workTime.ID] : null;
                    // wmd stays null when no manual record matches this work time, which later
                    // skips the manual block.
                    WorkTimeManualData wmd = OEEInterval.WorkTimeManualProductiondata.FirstOrDefault(x => x.WorkTime.ID == workTime.ID);
                    if (tmp == null)
                    {
                        tmp = new CalculatedWorkTime();
                        tmp.WorkTime = workTime;
                        totalData.WorkTimes.Add(workTime.ID, tmp);
                    }

                    // Run time is scheduled minus stop duration. For example, (3600 - 600) / 30 *
                    // 2 gives 100 units, and a cycle time of zero or less adds 0.
                    tmp.OptimalProducedUnits_data += workTime.ProductionData.OptimalCycleTime > 0 ? (data.ScheduledDuration_data - data.StopDuration_data) / workTime.ProductionData.OptimalCycleTime * workTime.ProductionData.UnitsPerCycle : 0;
                    tmp.ProducedUnits_Scheduled_data += data.Cycles_Scheduled_data * workTime.ProductionData.UnitsPerCycle;
                    tmp.ProducedUnits_Total_data += data.Cycles_Total_data * workTime.ProductionData.UnitsPerCycle;
                    // Like the optimal figure, a zero cycle time adds 0 instead of dividing. The
                    // interval goal percentage wins when
                    // positive, else ProductionData's is used, e.g. 85 becomes 0.85.
                    tmp.ProducedUnitsGoalValue_data += workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data / workTime.ProductionData.OptimalCycleTime * workTime.ProductionData.UnitsPerCycle * ((OEEInterval.GoalValueOEE > 0 ? OEEInterval.GoalValueOEE : ProductionData.GoalValueOEE) / 100) : 0;
                    // Unlike the optimal figure, stops are not subtracted here, so the same
                    // example gives 3600 / 30 * 2 = 240.
                    tmp.ProducedUnitsMaxValue_data += workTime.ProductionData.OptimalCycleTime > 0 ? data.ScheduledDuration_data / workTime.ProductionData.OptimalCycleTime * workTime.ProductionData.UnitsPerCycle : 0;

                    // These counts are copied from rawData unchanged and are not multiplied by
                    // units per cycle.
                    tmp.ReworkedUnits_Scheduled_data += rawData.ReworkedUnits_Scheduled_data;
                    tmp.ReworkedUnits_Total_data += rawData.ReworkedUnits_Total_data;
                    tmp.ScrappedUnits_Scheduled_data += rawData.ScrappedUnits_Scheduled_data;
                    tmp.ScrappedUnits_Total_data += rawData.ScrappedUnits_Total_data;

                    // The positive production time check keeps the division below from dividing by
                    // zero. The run-time test also subtracts no-work-time and setup stops, but the
                    // scaling below subtracts only StopDuration.
                    if (wmd != null && wmd.WorkTimeProductionTime > 0 && CalculateManualProduction && data.ScheduledDuration_data - data.StopDuration_data - data.NoWorkTimeStopDuration_data - data.SetupStopDuration_data > 0)
                    {
                        // Manual counts become a rate per unit of production time, scaled to run
                        // time. For example, 50 units over 1000 with a run time of 3000 adds 150.
                        tmp.ProducedUnits_Scheduled_data += wmd.ManualProducedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                        tmp.ProducedUnits_Total_data += wmd.ManualProducedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                        tmp.ReworkedUnits_Scheduled_data += wmd.ManualReworkedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                        tmp.ReworkedUnits_Total_data += wmd.ManualReworkedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                        tmp.ScrappedUnits_Scheduled_data += wmd.ManualScrappedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                        tmp.ScrappedUnits_Total_data += wmd.ManualScrappedUnits / wmd.WorkTimeProductionTime * (data.ScheduledDuration_data - data.StopDuration_data);
                    }

                    tmp.BreakDuration_data += data.BreakDuration_data;
                    tmp.ExcludedDuration_data += data.ExcludedDuration_data;
                    tmp.NoWorkTimeStopDuration_data += data.NoWorkTimeStopDuration_data;
                    tmp.NumberOfMicroStops_data += data.NumberOfMicroStops_data;
                    tmp.NumberOfNoWorkTimeStops_data += data.NumberOfNoWorkTimeStops_data;
                    tmp.NumberOfProductionStops_data += data.NumberOfProductionStops_data;
                    tmp.NumberOfSetupStops_data += data.NumberOfSetupStops_data;
                    tmp.ScheduledDuration_data += data.ScheduledDuration_data;
                    tmp.SetupStopDuration_data += data.SetupStopDuration_data;
                    tmp.StopDuration_data += data.StopDuration_data;
                    tmp.TotalDuration_data += data.TotalDuration_data;
                }
            }
        }
    }
}
