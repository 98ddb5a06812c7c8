/*
 * Folds one interval's stop list into two running OEE totals: the overall result and the
 * per-interval result. It adds setup-stop counts, setup durations and excluded durations, and
 * subtracts unscheduled stop time from scheduled duration. Only scheduled intervals that count
 * toward OEE and reports are touched. Through ref parameters, callers get back the setup duration
 * and a stop list trimmed to scheduled, non-setup stops.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client;
using System.Windows;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        #region OEE attributes
        private static void AddCompressedAttributes(CalculatedOEEDataItem data, PreparedIntervalDataItem OEEInterval, CalculatedOEEDataItem intervalData, ref List<RSStopItem> Stops, ref double setupTimeDuration)
        {
            if (OEEInterval.HasSchedule && !OEEInterval.ExcludeFromOEE && !OEEInterval.ExcludeFromReports)
            {
                double unscheduledDuration;
                // Setup stops are tallied only outside setup intervals; in a setup interval
                // setupTimeDuration keeps whatever value the caller passed in.
                if (!OEEInterval.IsSetup)
                {
                    List<RSStopItem> setupStops = Stops.Where(x => x.IsSetupStop).ToList<RSStopItem>();
                    setupTimeDuration = setupStops.Sum(x => (double?)x.Duration).GetValueOrDefault();

                    data.NumberOfSetupStops_data += setupStops.Count;
                    data.SetupStopDuration_data += setupTimeDuration;


                    intervalData.NumberOfSetupStops_data += setupStops.Count;
                    intervalData.SetupStopDuration_data += setupStops.Sum(x => (double?)x.Duration).GetValueOrDefault();
                }
                //add stops excluded from OEE
                if (!OEEInterval.ExcludeFromOEE)
                {
                    // Stops without a category never count as excluded; category-excluded stops of
                    // 5 and 10 add 15 to both totals.
                    double excludedDuration = Stops.Where(x => x.Category != null && x.Category.ExcludeFromOEE).Sum(x => (double?)x.Duration).GetValueOrDefault();
                    data.ExcludedDuration_data += excludedDuration;
                    intervalData.ExcludedDuration_data += excludedDuration;
                }
                else
                {
                    double excludedDuration = Stops.Where(x => x.Category != null && !x.Category.ExcludeFromOEE).Sum(x => (double?)x.Duration).GetValueOrDefault();
                    data.ExcludedDuration_data -= excludedDuration;
                    intervalData.ExcludedDuration_data -= excludedDuration;
                }

                // Unscheduled stop time leaves scheduled duration, so 480 scheduled with a 30
                // unscheduled stop becomes 450.
                unscheduledDuration = Stops.ToList<RSStopItem>().Where(x => !x.IsScheduled).Sum(x => (double?)x.Duration).GetValueOrDefault();
                data.ScheduledDuration_data -= unscheduledDuration;
                intervalData.ScheduledDuration_data -= unscheduledDuration;
                // This runs last because the sums above still need the setup and unscheduled stops
                // in the list.
                Stops = Stops.Where(x => !x.IsSetupStop && x.IsScheduled).ToList();
            }
        }
        #endregion
    }
}
