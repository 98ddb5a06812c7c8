

/*
 * Folds one prepared interval's totals into two running accumulators at once.
 * SummarizeOEETotalData reads OEEInterval.OEETotalData and adds 28 of its counters and durations
 * into both data and intervalData. The two targets are updated with the same fields in the same
 * order, so both grow by identical amounts per call. Nothing here clears or initialises the
 * accumulators, so the caller decides what they start from and when a new total begins.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        /// <summary>
        /// Adds the interval's totals into data and again into intervalData; it returns nothing and
        /// changes only those two objects. If OEEInterval or its OEETotalData is null, the first
        /// read throws before either target is touched. Passing the same object as both data and
        /// intervalData adds every field twice. Each field is summed on its own, so repeated calls
        /// simply keep adding.
        /// </summary>
        private static void SummarizeOEETotalData(CalculatedOEEDataItem data, PreparedIntervalDataItem OEEInterval, CalculatedOEEDataItem intervalData)
        {
            // Plain field-by-field addition: if data.StopDuration_data holds 120 and the
            // interval's total holds 30, it becomes 150 after this method. The source object is
            // only read, never written.
            data.BreakDuration_data += OEEInterval.OEETotalData.BreakDuration_data;
            data.Cycles_Scheduled_data += OEEInterval.OEETotalData.Cycles_Scheduled_data;
            data.Cycles_Total_data += OEEInterval.OEETotalData.Cycles_Total_data;
            data.ExcludedDuration_data += OEEInterval.OEETotalData.ExcludedDuration_data;
            data.GoalValueTimeFactor_data += OEEInterval.OEETotalData.GoalValueTimeFactor_data;
            data.NoWorkTimeStopDuration_data += OEEInterval.OEETotalData.NoWorkTimeStopDuration_data;
            data.NumberOfMicroStops_data += OEEInterval.OEETotalData.NumberOfMicroStops_data;
            data.NumberOfNoWorkTimeStops_data += OEEInterval.OEETotalData.NumberOfNoWorkTimeStops_data;
            data.NumberOfProductionStops_data += OEEInterval.OEETotalData.NumberOfProductionStops_data;
            data.NumberOfSetupStops_data += OEEInterval.OEETotalData.NumberOfSetupStops_data;
            data.OptimalProducedUnits_data += OEEInterval.OEETotalData.OptimalProducedUnits_data;
            data.ProducedUnits_Scheduled_data += OEEInterval.OEETotalData.ProducedUnits_Scheduled_data;
            data.ProducedUnits_Total_data += OEEInterval.OEETotalData.ProducedUnits_Total_data;
            data.ProducedUnitsGoalValue_data += OEEInterval.OEETotalData.ProducedUnitsGoalValue_data;
            data.ProducedUnitsMaxValue_data += OEEInterval.OEETotalData.ProducedUnitsMaxValue_data;
            data.ReworkedUnits_Scheduled_data += OEEInterval.OEETotalData.ReworkedUnits_Scheduled_data;
            data.ReworkedUnits_Total_data += OEEInterval.OEETotalData.ReworkedUnits_Total_data;
            data.ScheduledDuration_data += OEEInterval.OEETotalData.ScheduledDuration_data;
            data.ScrappedUnits_Scheduled_data += OEEInterval.OEETotalData.ScrappedUnits_Scheduled_data;
            data.ScrappedUnits_Total_data += OEEInterval.OEETotalData.ScrappedUnits_Total_data;
            data.SetupStopDuration_data += OEEInterval.OEETotalData.SetupStopDuration_data;
            data.StopDuration_data += OEEInterval.OEETotalData.StopDuration_data;
            data.TotalDuration_data += OEEInterval.OEETotalData.TotalDuration_data;
            data.UsedEffectiveTime_data += OEEInterval.OEETotalData.UsedEffectiveTime_data;

            // These four fields follow the same pattern as the block above. A field added to the
            // totals type is only accumulated if a line for it appears both here and in the
            // intervalData block below.
            data.ScrappedEffectiveTime_data += OEEInterval.OEETotalData.ScrappedEffectiveTime_data;
            data.ReworkedEffectiveTime_data += OEEInterval.OEETotalData.ReworkedEffectiveTime_data;
            data.MicroStopDuration_data += OEEInterval.OEETotalData.MicroStopDuration_data;
            data.OptimalProducedUnitsNoMicroStop_data += OEEInterval.OEETotalData.OptimalProducedUnitsNoMicroStop_data;

            // The same sums go into intervalData. Starting from a zeroed item, it holds the totals
            // of the intervals summed into it since it was last cleared; data grows in step.
            intervalData.BreakDuration_data += OEEInterval.OEETotalData.BreakDuration_data;
            intervalData.Cycles_Scheduled_data += OEEInterval.OEETotalData.Cycles_Scheduled_data;
            intervalData.Cycles_Total_data += OEEInterval.OEETotalData.Cycles_Total_data;
            intervalData.ExcludedDuration_data += OEEInterval.OEETotalData.ExcludedDuration_data;
            intervalData.GoalValueTimeFactor_data += OEEInterval.OEETotalData.GoalValueTimeFactor_data;
            intervalData.NoWorkTimeStopDuration_data += OEEInterval.OEETotalData.NoWorkTimeStopDuration_data;
            intervalData.NumberOfMicroStops_data += OEEInterval.OEETotalData.NumberOfMicroStops_data;
            intervalData.NumberOfNoWorkTimeStops_data += OEEInterval.OEETotalData.NumberOfNoWorkTimeStops_data;
            intervalData.NumberOfProductionStops_data += OEEInterval.OEETotalData.NumberOfProductionStops_data;
            intervalData.NumberOfSetupStops_data += OEEInterval.OEETotalData.NumberOfSetupStops_data;
            intervalData.OptimalProducedUnits_data += OEEInterval.OEETotalData.OptimalProducedUnits_data;
            intervalData.ProducedUnits_Scheduled_data += OEEInterval.OEETotalData.ProducedUnits_Scheduled_data;
            intervalData.ProducedUnits_Total_data += OEEInterval.OEETotalData.ProducedUnits_Total_data;
            intervalData.ProducedUnitsGoalValue_data += OEEInterval.OEETotalData.ProducedUnitsGoalValue_data;
            intervalData.ProducedUnitsMaxValue_data += OEEInterval.OEETotalData.ProducedUnitsMaxValue_data;
            intervalData.ReworkedUnits_Scheduled_data += OEEInterval.OEETotalData.ReworkedUnits_Scheduled_data;
            intervalData.ReworkedUnits_Total_data += OEEInterval.OEETotalData.ReworkedUnits_Total_data;
            intervalData.ScheduledDuration_data += OEEInterval.OEETotalData.ScheduledDuration_data;
            intervalData.ScrappedUnits_Scheduled_data += OEEInterval.OEETotalData.ScrappedUnits_Scheduled_data;
            intervalData.ScrappedUnits_Total_data += OEEInterval.OEETotalData.ScrappedUnits_Total_data;
            intervalData.SetupStopDuration_data += OEEInterval.OEETotalData.SetupStopDuration_data;
            intervalData.StopDuration_data += OEEInterval.OEETotalData.StopDuration_data;
            intervalData.TotalDuration_data += OEEInterval.OEETotalData.TotalDuration_data;
            intervalData.UsedEffectiveTime_data += OEEInterval.OEETotalData.UsedEffectiveTime_data;

            // Mirrors the four extra fields added to data above, so the two accumulators keep the
            // same set of summed fields. Dropping a line from only one block makes their totals
            // drift apart.
            intervalData.ScrappedEffectiveTime_data += OEEInterval.OEETotalData.ScrappedEffectiveTime_data;
            intervalData.ReworkedEffectiveTime_data += OEEInterval.OEETotalData.ReworkedEffectiveTime_data;
            intervalData.MicroStopDuration_data += OEEInterval.OEETotalData.MicroStopDuration_data;
            intervalData.OptimalProducedUnitsNoMicroStop_data += OEEInterval.OEETotalData.OptimalProducedUnitsNoMicroStop_data;
 }
    }
}
